/*
 * Where the Google services are and which OAuth client the program signs in as. Each value is
 * read from the appSettings key of the same name in the program's .config file, else from the
 * environment variable of that name, else the default below:
 *   GoogleOAuthClientId, GoogleOAuthClientSecret - the OAuth client (no default; must be set)
 *   GoogleOAuthAuthUri     - authorization page (https://accounts.google.com/o/oauth2/auth)
 *   GoogleOAuthTokenUri    - token endpoint (https://oauth2.googleapis.com/token)
 *   GoogleAnalyticsApiUri  - Analytics API v3 root (https://www.googleapis.com/analytics/v3/)
 */
using System;
using System.Configuration;

namespace MELMETIX.SSIS.CustomTasks.CommonGoogleAnalytics
{
    internal static class GoogleSettings
    {
        public static string ClientId
        {
            get { return Get("GoogleOAuthClientId", ""); }
        }

        public static string ClientSecret
        {
            get { return Get("GoogleOAuthClientSecret", ""); }
        }

        public static string AuthUri
        {
            get { return Get("GoogleOAuthAuthUri", "https://accounts.google.com/o/oauth2/auth"); }
        }

        public static string TokenUri
        {
            get { return Get("GoogleOAuthTokenUri", "https://oauth2.googleapis.com/token"); }
        }

        public static string ApiUri
        {
            get { return Get("GoogleAnalyticsApiUri", "https://www.googleapis.com/analytics/v3/").TrimEnd('/') + "/"; }
        }

        private static string Get(string key, string defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            if (string.IsNullOrEmpty(value))
            {
                value = Environment.GetEnvironmentVariable(key);
            }
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }
}
