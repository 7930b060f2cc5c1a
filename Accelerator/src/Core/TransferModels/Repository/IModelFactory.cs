using System.Collections.Generic;

namespace Accelerator.Core.TransferModels.Repository
{
    /// <summary>
    /// Classes that implement this interface generate transferModels
    /// for the given companies.
    /// </summary>
    public interface IModelFactory
    {
        List<TransferModel> CreateModels(List<AcceleratorCompany> companies);
    }
}
