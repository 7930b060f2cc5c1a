using Accelerator.Core.InstallationActions;
using Accelerator.Core.TransferModels;
using System.Collections.Generic;

namespace Accelerator.Core.ProductRename.Service
{
    /// <summary>
    /// Operation interface for the product rename modifier
    /// </summary>
    public interface IProductRenameService
    {
        ActionStatus PerformRename(List<TransferModel> models);
    }
}
