// Stand-in: replaces the cloud services the wizard's Dynamics 365 Finance and Operations,
// Business Central and Google Analytics clients talk to (Azure AD token endpoint, the two OData
// services, Google's OAuth token endpoint and Analytics API), which cannot be reached here.
// Usage: CloudServices <port> <data folder>. Listens on http://127.0.0.1:<port>/ and answers from
// the data folder's files (layout in README.md); prints "listening" once ready and stops when
// its standard input closes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace CloudServices
{
    public class Program
    {
        private static string dataFolder;
        // Issued access tokens: Azure AD token -> tenant, Google token -> user.
        private static readonly Dictionary<string, string> aadTokens = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> googleTokens = new Dictionary<string, string>();
        private static readonly JavaScriptSerializer json = new JavaScriptSerializer() { MaxJsonLength = int.MaxValue };

        public static void Main(string[] args)
        {
            dataFolder = Path.GetFullPath(args[1]);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("listening");
            listener.BeginGetContext(OnRequest, listener);
            Console.In.ReadToEnd();
            listener.Stop();
        }

        private static void OnRequest(IAsyncResult result)
        {
            HttpListener listener = (HttpListener)result.AsyncState;
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnRequest, listener);
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                lock (json)
                {
                    Handle(context.Request, context.Response);
                }
            }
            catch (Exception ex)
            {
                Reply(context.Response, 500, ODataError("InternalError", ex.Message));
            }
        }

        private static void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            if (request.HttpMethod == "POST" && path.EndsWith("/oauth2/token"))
            {
                AadToken(path.Substring(1, path.Length - "/oauth2/token".Length - 1), ReadForm(request), response);
            }
            else if (request.HttpMethod == "POST" && path.EndsWith("/token"))
            {
                GoogleToken(ReadForm(request), response);
            }
            else if (path.StartsWith("/data"))
            {
                FinanceAndOperations(path.Substring("/data".Length).Trim('/'), request, response);
            }
            else if (path.Contains("/ODataV4/Company('"))
            {
                BusinessCentral(path.Substring(path.IndexOf("/ODataV4/Company('") + "/ODataV4/Company('".Length), request, response);
            }
            else if (path.EndsWith("/management/accountSummaries"))
            {
                AccountSummaries(request, response);
            }
            else if (path.EndsWith("/metadata/ga/columns"))
            {
                ServeFile(Path.Combine(dataFolder, "google", "columns.json"), "application/json", response);
            }
            else
            {
                Reply(response, 404, ODataError("NotFound", "No service at " + path));
            }
        }

        // Azure AD client-credentials grant; clients are listed in aad/<tenant>/clients.json as
        // [{ "client_id", "client_secret", "resource" }].
        private static void AadToken(string tenant, Dictionary<string, string> form, HttpListenerResponse response)
        {
            foreach (Dictionary<string, object> client in ReadArray(Path.Combine(dataFolder, "aad", tenant, "clients.json")))
            {
                if (Text(client, "client_id") == Value(form, "client_id") && Text(client, "client_secret") == Value(form, "client_secret")
                    && Text(client, "resource") == Value(form, "resource") && Value(form, "grant_type") == "client_credentials")
                {
                    // The token is a random hex string kept in memory and accepted until the
                    // process exits, whatever expires_in says. Azure AD issues signed tokens that
                    // expire and are checked against the resource they were issued for. Here, any
                    // token from aadTokens opens Finance and Operations regardless of tenant or
                    // resource.
                    string token = Guid.NewGuid().ToString("N");
                    aadTokens[token] = tenant;
                    Reply(response, 200, new Dictionary<string, object>() { { "token_type", "Bearer" }, { "expires_in", 3600 }, { "access_token", token } });
                    return;
                }
            }
            Reply(response, 401, new Dictionary<string, object>() { { "error", "invalid_client" }, { "error_description", "The client id, secret or resource is not valid for tenant " + tenant + "." } });
        }

        // Finance and Operations OData: fo/$metadata.xml is the metadata document, fo/<Table>.json
        // the rows of each table; a bearer token from AadToken is required.
        private static void FinanceAndOperations(string entitySet, HttpListenerRequest request, HttpListenerResponse response)
        {
            string authorization = request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("Bearer ") || !aadTokens.ContainsKey(authorization.Substring("Bearer ".Length)))
            {
                Reply(response, 401, ODataError("Unauthorized", "The bearer token is missing or not valid."));
                return;
            }
            string folder = Path.Combine(dataFolder, "fo");
            if (entitySet == "")
            {
                List<object> sets = new List<object>();
                foreach (string file in Directory.GetFiles(folder, "*.json"))
                {
                    string name = Path.GetFileNameWithoutExtension(file);
                    sets.Add(new Dictionary<string, object>() { { "name", name }, { "kind", "EntitySet" }, { "url", name } });
                }
                Reply(response, 200, new Dictionary<string, object>() { { "value", sets } });
            }
            else if (entitySet == "$metadata")
            {
                ServeFile(Path.Combine(folder, "$metadata.xml"), "application/xml", response);
            }
            else
            {
                Query(Path.Combine(folder, entitySet + ".json"), request, response);
            }
        }

        // Business Central OData V4 with basic authentication: users and their web service keys in
        // bc/<tenant>/users.json as [{ "username", "key" }], rows in bc/<tenant>/<company>/<Service>.json.
        private static void BusinessCentral(string rest, HttpListenerRequest request, HttpListenerResponse response)
        {
            int end = rest.IndexOf("')");
            string company = rest.Substring(0, end).Replace("''", "'");
            string service = rest.Substring(end + 2).Trim('/');
            string tenant = request.QueryString["tenant"] ?? "";
            string tenantFolder = Path.Combine(dataFolder, "bc", tenant);

            string authorization = request.Headers["Authorization"] ?? "";
            string user = null;
            if (authorization.StartsWith("Basic "))
            {
                string[] pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring("Basic ".Length))).Split(new char[] { ':' }, 2);
                foreach (Dictionary<string, object> entry in ReadArray(Path.Combine(tenantFolder, "users.json")))
                {
                    if (pair.Length == 2 && Text(entry, "username") == pair[0] && Text(entry, "key") == pair[1])
                    {
                        user = pair[0];
                    }
                }
            }
            if (user == null)
            {
                Reply(response, 401, ODataError("Authentication_InvalidCredentials", "The server has rejected the client credentials."));
                return;
            }
            string companyFolder = Path.Combine(tenantFolder, company);
            if (!Directory.Exists(companyFolder))
            {
                Reply(response, 404, ODataError("BadRequest_NotFound", "Cannot find company " + company + "."));
                return;
            }
            if (service == "")
            {
                Reply(response, 200, new Dictionary<string, object>() { { "Name", company } });
            }
            else
            {
                Query(Path.Combine(companyFolder, service + ".json"), request, response);
            }
        }

        // Google OAuth token endpoint. google/clients.json: [{ "client_id", "client_secret" }];
        // google/grants.json: [{ "code", "refresh_token", "user" }] - the authorization codes users
        // approved and the refresh token each one yields.
        private static void GoogleToken(Dictionary<string, string> form, HttpListenerResponse response)
        {
            bool knownClient = false;
            foreach (Dictionary<string, object> client in ReadArray(Path.Combine(dataFolder, "google", "clients.json")))
            {
                knownClient |= Text(client, "client_id") == Value(form, "client_id") && Text(client, "client_secret") == Value(form, "client_secret");
            }
            if (!knownClient)
            {
                Reply(response, 401, new Dictionary<string, object>() { { "error", "invalid_client" }, { "error_description", "The OAuth client was not found." } });
                return;
            }
            string grantType = Value(form, "grant_type");
            string key = grantType == "authorization_code" ? "code" : "refresh_token";
            foreach (Dictionary<string, object> grant in ReadArray(Path.Combine(dataFolder, "google", "grants.json")))
            {
                // Authorization codes can be redeemed any number of times here, by any listed
                // client, and redirect_uri is never checked. Google's codes are single-use and are
                // redeemed by the client they were issued to, with a matching redirect_uri.
                if ((grantType == "authorization_code" || grantType == "refresh_token") && Text(grant, key) == Value(form, key))
                {
                    // As with the Azure AD tokens, this access token never expires in the stub
                    // despite the expires_in of 3600 in the reply.
                    string token = Guid.NewGuid().ToString("N");
                    googleTokens[token] = Text(grant, "user");
                    Dictionary<string, object> answer = new Dictionary<string, object>() { { "access_token", token }, { "token_type", "Bearer" }, { "expires_in", 3600 } };
                    if (grantType == "authorization_code")
                    {
                        answer["refresh_token"] = Text(grant, "refresh_token");
                    }
                    Reply(response, 200, answer);
                    return;
                }
            }
            Reply(response, 400, new Dictionary<string, object>() { { "error", "invalid_grant" }, { "error_description", "The " + key.Replace('_', ' ') + " is not valid." } });
        }

        // Analytics Management API: google/accountSummaries/<user>.json is the user's account
        // summaries document; a user without one has no access to any account.
        private static void AccountSummaries(HttpListenerRequest request, HttpListenerResponse response)
        {
            string authorization = request.Headers["Authorization"] ?? "";
            string user;
            if (!authorization.StartsWith("Bearer ") || !googleTokens.TryGetValue(authorization.Substring("Bearer ".Length), out user))
            {
                Reply(response, 401, GoogleApiError(401, "authError", "Invalid Credentials"));
                return;
            }
            string file = Path.Combine(dataFolder, "google", "accountSummaries", user + ".json");
            if (!File.Exists(file))
            {
                Reply(response, 403, GoogleApiError(403, "insufficientPermissions", "User does not have any Google Analytics account."));
                return;
            }
            // The stored document is sent whole, so the Management API's max-results and
            // start-index paging parameters have no effect here.
            ServeFile(file, "application/json", response);
        }

        // Answers an OData query ($select, $filter, $skip, $top) over the rows of a table file.
        private static void Query(string file, HttpListenerRequest request, HttpListenerResponse response)
        {
            if (!File.Exists(file))
            {
                Reply(response, 404, ODataError("NotFound", "Resource not found for the segment '" + Path.GetFileNameWithoutExtension(file) + "'."));
                return;
            }
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            foreach (Dictionary<string, object> row in ReadArray(file))
            {
                rows.Add(row);
            }
            try
            {
                rows = ODataQuery.Apply(rows, request.QueryString["$select"], request.QueryString["$filter"], request.QueryString["$skip"], request.QueryString["$top"]);
            }
            catch (FormatException ex)
            {
                Reply(response, 400, ODataError("BadRequest", ex.Message));
                return;
            }
            // The reply carries only "value", without the "@odata.context" annotation that OData
            // v4 services include in their JSON responses.
            Reply(response, 200, new Dictionary<string, object>() { { "value", rows } });
        }

        private static object ODataError(string code, string message)
        {
            return new Dictionary<string, object>() { { "error", new Dictionary<string, object>() { { "code", code }, { "message", message } } } };
        }

        private static object GoogleApiError(int code, string reason, string message)
        {
            Dictionary<string, object> error = new Dictionary<string, object>() { { "domain", "global" }, { "reason", reason }, { "message", message } };
            return new Dictionary<string, object>() { { "error", new Dictionary<string, object>() { { "errors", new object[] { error } }, { "code", code }, { "message", message } } } };
        }

        private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                foreach (string pair in reader.ReadToEnd().Split('&'))
                {
                    string[] parts = pair.Split(new char[] { '=' }, 2);
                    if (parts.Length == 2)
                    {
                        form[Uri.UnescapeDataString(parts[0].Replace('+', ' '))] = Uri.UnescapeDataString(parts[1].Replace('+', ' '));
                    }
                }
            }
            return form;
        }

        private static IEnumerable<object> ReadArray(string file)
        {
            if (!File.Exists(file))
            {
                return new object[0];
            }
            return (object[])json.DeserializeObject(File.ReadAllText(file));
        }

        private static string Text(Dictionary<string, object> entry, string key)
        {
            object value;
            return entry.TryGetValue(key, out value) ? Convert.ToString(value) : null;
        }

        private static string Value(Dictionary<string, string> form, string key)
        {
            string value;
            return form.TryGetValue(key, out value) ? value : null;
        }

        private static void ServeFile(string file, string contentType, HttpListenerResponse response)
        {
            if (!File.Exists(file))
            {
                Reply(response, 404, ODataError("NotFound", "Resource not found."));
                return;
            }
            Write(response, 200, contentType, File.ReadAllText(file));
        }

        private static void Reply(HttpListenerResponse response, int status, object body)
        {
            Write(response, status, "application/json", json.Serialize(body));
        }

        private static void Write(HttpListenerResponse response, int status, string contentType, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            response.StatusCode = status;
            response.ContentType = contentType + "; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
        }
    }
}
