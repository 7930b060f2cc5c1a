/*
 * Runs the rename step for transfer models by choosing a product-specific rename service from the
 * global product ID and returning that service's status.
 */
using System;
using System.Collections.Generic;

using Accelerator.Core.TransferModels;
using Accelerator.Core.Modifiers;
using Accelerator.Core.Modifiers.PreModifiers.RenameModifier.Implementation;
using Accelerator.Core.ProductRename.Service.Implementation;
using Accelerator.Core.InstallationActions;

namespace Accelerator.Core.ProductRename.Service
{
    public class RenameService: IModifyTask
    {
        public ActionStatus Execute(List<TransferModel> models)
        {
            ActionStatus renameStatus = ActionStatus.Success;

            try
            {
                IProductRenameService service = null;

                // "financials" and "dynamicsnav" both use NAVRenameService, "ga" gets
                // NoRenameService, and any other ID falls back to GeneralRenameService.
                switch (GlobalsRegistry.Product.Id)
                {
                    case "financials":
                        service = new NAVRenameService();
                        break;
                    case "dynamicsnav":
                        service = new NAVRenameService();
                        break;
                    case "ga":
                        service = new NoRenameService();
                        break;
                    default:
                        service = new GeneralRenameService();
                        break;
                }

                renameStatus = service.PerformRename(models);
            }
            catch (Exception)
            {
                // An exception while choosing or running the service is reported as Error instead
                // of propagating.
                renameStatus = ActionStatus.Error;
            }

            return renameStatus;
        }
    }
}
