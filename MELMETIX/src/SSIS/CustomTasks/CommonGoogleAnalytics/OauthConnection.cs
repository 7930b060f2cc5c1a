/*
 * Google sign-in for an installed program (OAuth 2.0 authorization-code grant with the
 * out-of-band redirect: the approval page shows the code in its title). RequestAuth gives the
 * address of the approval page; ProcessUserAuthorization trades the code for an access and a
 * refresh token; ConnectionRefresh gets a new access token from the refresh token. Each returns
 * a new connection; a refusal or an unreachable service comes back in Error, not as an exception.
 * Addresses and the OAuth client come from GoogleSettings.
 */
using System;
using System.Net;
using MELMETIX.SSIS.CustomTasks.Models;

namespace MELMETIX.SSIS.CustomTasks.CommonGoogleAnalytics
{
    public class OauthConnection
    {
        private const string RedirectUri = "urn:ietf:wg:oauth:2.0:oob";
        private const string Scope = "https://www.googleapis.com/auth/analytics.readonly";

        public OauthConnection()
        {
            state = new OauthState();
        }

        public OauthState state { get; private set; }

        public GoogleError Error { get; private set; }

        public Uri authURI { get; private set; }

        public static OauthConnection RequestAuth()
        {
            OauthConnection connection = new OauthConnection();
            connection.authURI = new Uri(GoogleSettings.AuthUri + "?" + ServiceRequest.Form("response_type", "code",
                "client_id", GoogleSettings.ClientId, "redirect_uri", RedirectUri, "scope", Scope, "access_type", "offline"));
            return connection;
        }

        public static OauthConnection ProcessUserAuthorization(OauthConnection connection, string authCode)
        {
            return RequestToken(new OauthConnection(), ServiceRequest.Form("grant_type", "authorization_code", "code", authCode,
                "client_id", GoogleSettings.ClientId, "client_secret", GoogleSettings.ClientSecret, "redirect_uri", RedirectUri));
        }

        public static OauthConnection ConnectionRefresh(OauthConnection connection)
        {
            OauthConnection refreshed = new OauthConnection();
            refreshed.state.RefreshToken = connection.state.RefreshToken;
            return RequestToken(refreshed, ServiceRequest.Form("grant_type", "refresh_token", "refresh_token", connection.state.RefreshToken,
                "client_id", GoogleSettings.ClientId, "client_secret", GoogleSettings.ClientSecret));
        }

        private static OauthConnection RequestToken(OauthConnection connection, string form)
        {
            try
            {
                ServiceResponse response = ServiceRequest.Send("POST", GoogleSettings.TokenUri, null, form, null);
                if (!response.IsSuccess)
                {
                    connection.Error = new GoogleError() { ErrorReason = response.ErrorReason, DisplayMessage = response.ErrorMessage };
                    return connection;
                }
                connection.state.AccessToken = Convert.ToString(response.Json["access_token"]);
                if (response.Json.ContainsKey("refresh_token"))
                {
                    connection.state.RefreshToken = Convert.ToString(response.Json["refresh_token"]);
                }
            }
            catch (WebException ex)
            {
                connection.Error = new GoogleError() { ErrorReason = ex.Status.ToString(), DisplayMessage = ex.Message };
            }
            return connection;
        }
    }
}
