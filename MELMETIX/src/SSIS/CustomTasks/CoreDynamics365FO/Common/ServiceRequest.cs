/*
 * Sends one HTTP request to a cloud service and reads its JSON answer. A refused request (any
 * status outside 2xx) comes back as a ServiceResponse with IsSuccess false and the service's own
 * error text; only transport failures (no answer at all) throw. Requests of one data provider
 * share a connection group, so the provider can close its kept-alive connections when released.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;

namespace MELMETIX.SSIS.CustomTasks.Models
{
    /// <summary>
    /// One HTTP answer kept as status code and raw body text. Json, ErrorMessage and ErrorReason
    /// parse Body again on each read.
    /// </summary>
    internal class ServiceResponse
    {
        public int StatusCode { get; set; }

        public string Body { get; set; }

        public bool IsSuccess
        {
            // Any status from 200 through 299 counts as accepted.
            get { return StatusCode >= 200 && StatusCode < 300; }
        }

        public Dictionary<string, object> Json
        {
            // MaxJsonLength is raised to int.MaxValue so that large pages are not rejected by the
            // default limit. The as-cast gives null when the top-level JSON is an array or a
            // scalar. Text that is not JSON throws ArgumentException.
            get { return new JavaScriptSerializer() { MaxJsonLength = int.MaxValue }.DeserializeObject(Body) as Dictionary<string, object>; }
        }

        /// <summary>
        /// The service's error text: an OAuth error_description, an OData/REST error.message or
        /// the plain error code, else the status code.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                // For example, {"error":"invalid_client","error_description":"D"} gives D,
                // {"error":{"code":"C","message":"M"}} gives M, and {"error":"invalid_grant"}
                // gives invalid_grant. A non-JSON body, no error key, or an error object without
                // message gives, for example, "HTTP 503".
                Dictionary<string, object> json = SafeJson();
                if (json != null && json.ContainsKey("error"))
                {
                    if (json.ContainsKey("error_description"))
                    {
                        return Convert.ToString(json["error_description"]);
                    }
                    Dictionary<string, object> error = json["error"] as Dictionary<string, object>;
                    if (error == null)
                    {
                        return Convert.ToString(json["error"]);
                    }
                    if (error.ContainsKey("message"))
                    {
                        return Convert.ToString(error["message"]);
                    }
                }
                return "HTTP " + StatusCode;
            }
        }

        /// <summary>
        /// The machine-readable reason: the OAuth error code or the first errors[].reason of a
        /// REST error.
        /// </summary>
        public string ErrorReason
        {
            get
            {
                // With no parseable JSON or no error key there is no reason, so null is returned.
                Dictionary<string, object> json = SafeJson();
                if (json == null || !json.ContainsKey("error"))
                {
                    return null;
                }
                Dictionary<string, object> error = json["error"] as Dictionary<string, object>;
                if (error == null)
                {
                    // When error is a plain string, as in the OAuth {"error":"invalid_grant"},
                    // that string is the reason.
                    return Convert.ToString(json["error"]);
                }
                object[] errors = error.ContainsKey("errors") ? error["errors"] as object[] : null;
                // For a REST error such as {"error":{"errors":[{"reason":"R"}]}}, the first
                // entry's reason R wins. Otherwise error.code is used, or null if there is none.
                if (errors != null && errors.Length > 0 && errors[0] is Dictionary<string, object>)
                {
                    return Convert.ToString(((Dictionary<string, object>)errors[0])["reason"]);
                }
                return error.ContainsKey("code") ? Convert.ToString(error["code"]) : null;
            }
        }

        /// <summary>
        /// Lets the error properties read a non-JSON body, such as an HTML error page, as null
        /// instead of throwing.
        /// </summary>
        private Dictionary<string, object> SafeJson()
        {
            try
            {
                return Json;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Static helpers shared by the data providers for requests, query strings and paged row reads.
    /// </summary>
    internal static class ServiceRequest
    {
        public static ServiceResponse Send(string method, string url, string authorization, string formBody, string connectionGroup)
        {
            // Every request asks for JSON and joins the given connection group. A null group uses
            // the default pool.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Accept = "application/json";
            request.ConnectionGroupName = connectionGroup;
            if (authorization != null)
            {
                // The header is sent only when given; the token request passes null.
                request.Headers[HttpRequestHeader.Authorization] = authorization;
            }
            if (formBody != null)
            {
                // The body is UTF-8, and ContentLength comes from the byte count, not the
                // character count, so non-ASCII values are measured correctly. It is set before
                // the request stream is opened.
                byte[] bytes = Encoding.UTF8.GetBytes(formBody);
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = bytes.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }

            HttpWebResponse response;
            try
            {
                // GetResponse throws WebException for 4xx and 5xx statuses. When that exception
                // carries a response, the response is read like any other, so callers get the
                // status and the error body.
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                if (ex.Response == null)
                {
                    // No response at all, as with a DNS failure, timeout or refused connection, is
                    // rethrown to the caller.
                    throw;
                }
                response = (HttpWebResponse)ex.Response;
            }

            // Disposing the response and its reader frees the connection for reuse within its
            // group.
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return new ServiceResponse() { StatusCode = (int)response.StatusCode, Body = reader.ReadToEnd() };
            }
        }

        /// <summary>
        /// Like Send, but a refused request throws with the service's error text.
        /// </summary>
        public static Dictionary<string, object> GetJson(string url, string authorization, string connectionGroup)
        {
            ServiceResponse response = Send("GET", url, authorization, null, connectionGroup);
            if (!response.IsSuccess)
            {
                throw new InvalidOperationException(response.ErrorMessage);
            }
            return response.Json;
        }

        /// <summary>
        /// Closes the group's kept-alive connections on the service point for the URL's scheme,
        /// host and port. A URL that is not absolute, or is null, does nothing.
        /// </summary>
        public static void CloseConnections(string url, string connectionGroup)
        {
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                ServicePointManager.FindServicePoint(uri).CloseConnectionGroup(connectionGroup);
            }
        }

        /// <summary>
        /// Arguments alternate name, value. For example, Form("a","x y","b",null) gives
        /// a=x%20y&amp;b=. Values are escaped and null becomes empty, while names are written as
        /// given.
        /// </summary>
        public static string Form(params string[] namesAndValues)
        {
            StringBuilder body = new StringBuilder();
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                if (body.Length > 0)
                {
                    body.Append('&');
                }
                body.Append(namesAndValues[i]).Append('=').Append(Uri.EscapeDataString(namesAndValues[i + 1] ?? ""));
            }
            return body.ToString();
        }

        /// <summary>
        /// Builds the OData query options. Filter values are literals as the callers write them:
        /// quoted strings ('x', with '' for a quote), numbers, (a,b) lists and date-times
        /// (yyyy-MM-ddT...) pass as they are, any other text is quoted. SQL comparison operators become their OData names.
        /// </summary>
        public static string QueryOptions(IList<string> fields, IList<string[]> filters, int top, int skip)
        {
            // Every option starts with '&' because the caller's URL already contains '?'. Options
            // with nothing to add are left out, so zero fields, zero filters, or top or skip of 0
            // or less add nothing.
            StringBuilder query = new StringBuilder();
            if (fields.Count > 0)
            {
                // For fields [ID, Name] this gives &$select=ID%2CName, because EscapeDataString
                // also escapes the comma.
                query.Append("&$select=").Append(Uri.EscapeDataString(string.Join(",", fields)));
            }
            List<string> clauses = new List<string>();
            foreach (string[] filter in filters)
            {
                // For example, ("No","=","'A'") and ("Qty",">","5") become "No eq 'A' and Qty gt
                // 5" before escaping. All clauses are joined with and.
                clauses.Add(filter[0] + " " + ODataOperator(filter[1]) + " " + ODataLiteral(filter[2]));
            }
            if (clauses.Count > 0)
            {
                query.Append("&$filter=").Append(Uri.EscapeDataString(string.Join(" and ", clauses)));
            }
            if (top > 0)
            {
                query.Append("&$top=").Append(top);
            }
            if (skip > 0)
            {
                query.Append("&$skip=").Append(skip);
            }
            return query.ToString();
        }

        private static string ODataOperator(string op)
        {
            switch (op.Trim().ToLowerInvariant())
            {
                case "=":
                case "==":
                    return "eq";
                case "<>":
                case "!=":
                    return "ne";
                case ">":
                    return "gt";
                case ">=":
                    return "ge";
                case "<":
                    return "lt";
                case "<=":
                    return "le";
                default:
                    // An operator not in the list is passed on trimmed and lower-cased, so "EQ"
                    // becomes "eq" and "LIKE" becomes "like".
                    return op.Trim().ToLowerInvariant();
            }
        }

        private static string ODataLiteral(string value)
        {
            string text = (value ?? "").Trim();
            decimal number;
            // Kept as written: "'x'", "(1,2)", text starting yyyy-MM-ddT, and numbers such as 12.5
            // or -3 (NumberStyles.Number also accepts signs and group separators).
            if (text.StartsWith("'") || text.StartsWith("(") || Regex.IsMatch(text, @"^\d{4}-\d{2}-\d{2}T")
                || decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
            {
                return text;
            }
            // Anything else is quoted with inner quotes doubled: O'Neil becomes 'O''Neil', true
            // becomes 'true', and null or blank becomes ''.
            return "'" + text.Replace("'", "''") + "'";
        }

        /// <summary>
        /// Reads the rows of an OData answer ("value" array, following @odata.nextLink pages) into
        /// a table whose columns carry the requested names; fieldNames gives the property read for
        /// each column.
        /// </summary>
        public static DataTable ReadRows(string url, string authorization, string connectionGroup, IList<string> columnNames, IList<string> fieldNames)
        {
            // Columns are typed object, so each value keeps the type the JSON parser gave it, with
            // dates remaining strings. The invariant locale keeps later formatting independent of
            // the machine's culture.
            DataTable table = new DataTable();
            table.Locale = CultureInfo.InvariantCulture;
            foreach (string name in columnNames)
            {
                table.Columns.Add(name, typeof(object));
            }
            // Reads page after page, with the same authorization and group, until an answer
            // carries no @odata.nextLink.
            while (url != null)
            {
                Dictionary<string, object> json = GetJson(url, authorization, connectionGroup);
                // Every answer must hold a value array. Otherwise the key lookup or the cast
                // throws.
                foreach (object item in (object[])json["value"])
                {
                    Dictionary<string, object> row = (Dictionary<string, object>)item;
                    DataRow dataRow = table.NewRow();
                    for (int i = 0; i < fieldNames.Count; i++)
                    {
                        object value;
                        // Column i is filled from property fieldNames[i], so both lists must line
                        // up. A missing or null property becomes DBNull.
                        dataRow[i] = row.TryGetValue(fieldNames[i], out value) && value != null ? value : DBNull.Value;
                    }
                    table.Rows.Add(dataRow);
                }
                object next;
                url = json.TryGetValue("@odata.nextLink", out next) ? Convert.ToString(next) : null;
            }
            return table;
        }
    }
}
