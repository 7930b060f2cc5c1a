/*
 * Rename service that changes nothing: PerformRename reports success without touching the models,
 * and table and column names come back as given.
 */
using System.Collections.Generic;
using Accelerator.Core.ProductRename.Service;
using Accelerator.Core.TransferModels;
using Accelerator.Core.InstallationActions;
using Accelerator.Core.SSIS.Model;

namespace Accelerator.Core.Modifiers.PreModifiers.RenameModifier.Implementation
{
    public class NoRenameService : IProductRenameService
    {
        public ActionStatus PerformRename(List<TransferModel> models)
        {
            return ActionStatus.Success;
        }

        /// <summary>
        /// The company argument is ignored; the name is returned exactly as passed.
        /// </summary>
        public string RenameTable(string w1Name, AcceleratorCompany company)
        {
            //for "Generic Dimension" package
            return w1Name;
        }

        public string RenameColumn(string companyName, string tableName, string columnName)
        {
            return columnName;
        }
    }
}
