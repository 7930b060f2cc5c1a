/*
 * Execute hands the whole step to ConfigureSsisPackage and returns its status and message
 * unchanged.
 */
namespace Accelerator.Core.InstallationActions.SpecificActions
{
    public partial class MSCRMConfigureSsisPackage : IInstallAction
    {
        public ActionStatus Execute(out string message)
        {
            return ConfigureSsisPackage(out message);
        }
    }
}
