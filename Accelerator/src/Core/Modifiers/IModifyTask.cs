using Accelerator.Core.InstallationActions;
using Accelerator.Core.TransferModels;
using System.Collections.Generic;

namespace Accelerator.Core.Modifiers
{
    /// <summary>
    /// Operation interface for modifiers to perform an operation on a transferModel(s)
    /// </summary>
    public interface IModifyTask
    {
        ActionStatus Execute(List<TransferModel> models);
    }
}
