/*
 * An error Google answered with: ErrorReason is its code (an OAuth error such as "invalid_grant"
 * or an API reason such as "insufficientPermissions"), DisplayMessage its text for the user.
 */
namespace MELMETIX.SSIS.CustomTasks.CommonGoogleAnalytics
{
    public class GoogleError
    {
        public string ErrorReason { get; set; }

        public string DisplayMessage { get; set; }
    }
}
