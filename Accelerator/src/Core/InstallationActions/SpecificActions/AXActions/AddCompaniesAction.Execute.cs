/*
 * Execute passes straight through to AddCompanies and returns its status and message unchanged.
 */
namespace Accelerator.Core.InstallationActions.SpecificActions.AXActions
{
    public partial class AddCompaniesAction : IInstallAction
    {
        public ActionStatus Execute(out string message)
        {
            return AddCompanies(out message);
        }
    }
}
