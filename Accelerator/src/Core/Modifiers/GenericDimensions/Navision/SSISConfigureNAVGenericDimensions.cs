/*
 * Builds a DynamicNAVGenericDimensionService and discards it, reporting Error if that construction
 * throws and Success otherwise.
 */
using System;
using System.Collections.Generic;

namespace Accelerator.Core.Modifiers.GenericDimensions.Navision
{
    using Accelerator.Core.GenericDimensions;
    using Accelerator.Core.InstallationActions;
    using Accelerator.Core.TransferModels;
    using System.Collections.Generic;
    using Utilities;

    public class SSISConfigureNAVGenericDimensions : IModifyTask
    {
        public ActionStatus Execute(List<TransferModel> models)
        {
            ActionStatus result = ActionStatus.Success;

            try
            {
                // The instance is not kept or passed on. Only the outcome of constructing it
                // affects the result.
                DynamicNAVGenericDimensionService genDimInfo = new DynamicNAVGenericDimensionService();        
            }
            catch (Exception e)
            {
                result = ActionStatus.Error;
            }

            return result;
        }
    }
}
