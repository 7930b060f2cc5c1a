/*
 * Builds an SsisPackage from the name and creation date of the package held by SSISWrapperFacade's
 * PackageWrapper, so that wrapper must already have a loaded package.
 */
using Accelerator.Core.SSIS.Model;
using Accelerator.Core.SSIS.Wrapper;

namespace Accelerator.Core.SSIS.Repository
{
    public class SSISPackageRepository
    {
        public SsisPackage GetPackage()
        {
            return new SsisPackage { PackageName = SSISWrapperFacade.Instance.PackageWrapper.Package.Name, CreatedDate = SSISWrapperFacade.Instance.PackageWrapper.Package.CreationDate };
        }
    }
}
