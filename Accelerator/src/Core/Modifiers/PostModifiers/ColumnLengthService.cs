/*
 * Runs a fresh ColumnLengthModifier over the given models and returns its status; an exception
 * from the modifier is swallowed and reported only as Error, with nothing logged or rethrown to
 * the caller.
 */
using System;
using System.Collections.Generic;
using Accelerator.Core.ProductRename.Service;
using Accelerator.Core.TransferModels;
using Accelerator.Core.InstallationActions;
using Accelerator.Core.PostModifiers;

namespace Accelerator.Core.Modifiers.PostModifiers 
{
    public class ColumnLengthService : IModifyTask
    {
        public ActionStatus Execute(List<TransferModel> models)
        {
            ActionStatus result = ActionStatus.Success;

            try
            {
                ColumnLengthModifier modifier = new ColumnLengthModifier();

                result = modifier.Execute(models);
            }
            catch (Exception ex)
            {
                result = ActionStatus.Error;
            }

            return result;
        }
    }
}
