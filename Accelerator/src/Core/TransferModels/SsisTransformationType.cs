/*
 * Builds either one SSIS transfer for all companies or one for each.
 */
namespace Accelerator.Core.TransferModels
{

    public enum SsisTransformationType
    {
        OneTransferForAllCompanies,
        OneTransferForEachCompany
    }
}
