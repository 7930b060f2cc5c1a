/*
 * Runs a fresh AddCompanyModifier over the given models and returns its status; an exception from
 * the modifier is swallowed and reported only as Error, so the caller never sees it or its
 * message.
 */
using System;
using System.Collections.Generic;
using Accelerator.Core.ProductRename.Service;
using Accelerator.Core.TransferModels;
using Accelerator.Core.InstallationActions;
using Accelerator.Core.PostModifiers;

namespace Accelerator.Core.Modifiers.PostModifiers
{
    public class AddCompanyService : IModifyTask
    {
        public ActionStatus Execute(List<TransferModel> models)
        {
            ActionStatus result = ActionStatus.Success;

            try
            {
                AddCompanyModifier modifier = new AddCompanyModifier();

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
