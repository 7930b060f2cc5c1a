/*
 * The license step returns Warning with a fixed message when DebugRegistry disables the suite
 * configuration; otherwise it always returns Success with an empty message and does no other work.
 */
using Accelerator.Registry;

namespace Accelerator.Core.InstallationActions
{
    public class ApplyBIALicense : IInstallAction
    {
        public ActionStatus Execute(out string message)
        {
            if (DebugRegistry.Instance.DisableMELMETIXConfig)
            {
                message = "MELMETIX Suite not configured - debugging mode";
                return ActionStatus.Warning;
            }

            return InstApplyBiaLicense(out message);            
        }

        private ActionStatus InstApplyBiaLicense(out string Message)
        {
			Message = "";
			return ActionStatus.Success;
        }
    }
}
