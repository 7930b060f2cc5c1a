/*
 * Initializes the install by updating the model through SDEModelService. In demo mode it skips the
 * update and returns Success with an empty message.
 */
using Accelerator.Core.ExtensionModel;


namespace Accelerator.Core.InstallationActions
{
    public class InitializeAction:IInstallAction
    {
        #region IInstallAction Members

        public ActionStatus Execute(out string message)
        {
            return InstInitialize(out message);
        }

        #endregion

        private ActionStatus InstInitialize(out string Message)
        {
            ActionStatus result = ActionStatus.Success;
            Message = "";

            SDEModelService modelService = new SDEModelService();
            if (!GlobalsRegistry.DemoMode)
                result = modelService.UpdateModel(out Message);


            return result;
        }
    }
}
