/*
 * Builds the SSIS package from the transfer models. It first runs ConfigureSsisPackageAction, and
 * only on success writes the package and then configures the custom post-processing packages. Each
 * step runs only if the step before returned Success, and the first status that is not Success is
 * the one returned.
 */
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;

using Accelerator.Registry;
using MELMETIX.Corelib;
using Accelerator.Core.TransferModels;
using Accelerator.Core.SSIS.SsisWriter;

namespace Accelerator.Core.InstallationActions
{
    public class ImportSsisPackage : IInstallAction
    {
        #region IInstallAction Members

        public ActionStatus Execute(out string message)
        {
            ActionStatus result = ActionStatus.Success;

            ConfigureSsisPackageAction configurePackageAction = new ConfigureSsisPackageAction();
            result = configurePackageAction.Execute(out message);
            if(result == ActionStatus.Success)
            {
                result = InstImportSsisPackage(out message);
            }

            return result;
        }
        #endregion

        private ActionStatus InstImportSsisPackage(out string Message)
        {
            ActionStatus result = ActionStatus.Success;
            Message = "";

            SsisPackageWriter packageWriter = new SsisPackageWriter(TransferModelRepository.Instance.TransferModels);

            // The flag passed to WriteSsisPackage is true only for the Cside and Google database
            // platforms.
            if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.Cside || PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.Google)
            {
                result = packageWriter.WriteSsisPackage(true, out Message);
            }
            else
            {
                result = packageWriter.WriteSsisPackage(false, out Message);
            }
            
            if (result == ActionStatus.Success)
            {
               // This step returns no message, so Message keeps whatever WriteSsisPackage set.
               result = packageWriter.ConfigureCustomPostprocessingPackages();
            }


            return result;

        }
    }
}
