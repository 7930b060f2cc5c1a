/*
 * The tokens of a Google sign-in: the short-lived access token sent with API calls and the
 * refresh token that gets a new access token without asking the user again.
 */
namespace MELMETIX.SSIS.CustomTasks.CommonGoogleAnalytics
{
    public class OauthState
    {
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }
    }
}
