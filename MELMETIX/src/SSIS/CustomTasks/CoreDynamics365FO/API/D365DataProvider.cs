/*
 * Reads a Finance and Operations environment through its OData service at <AosUri>/data. The
 * client application signs in with the client-credentials grant at the Azure AD tenant's token
 * endpoint (<authority>/oauth2/token; the authority is AdTenant when that is an address, else the
 * public Azure AD authority followed by the tenant) and sends the token as a bearer token.
 * Tables and their columns come from the service's $metadata document; rows are read across
 * companies. ReleaseConnection forgets the token and closes the provider's open connections.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Xml;
using MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.Models;
using MELMETIX.SSIS.CustomTasks.Models;

namespace MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.API
{
    /// <summary>
    /// Holds one access token and one parsed $metadata document per instance. Both are fetched on
    /// first use and reused for later calls. Connect resets only the token, while ReleaseConnection
    /// resets both.
    /// </summary>
    public class D365DataProvider
    {
        private D365ConnectionDetails connectionDetails;
        /// <summary>
        /// Null until Authorization first signs in. After that the same token goes with every
        /// request until Connect or ReleaseConnection clears it.
        /// </summary>
        private string accessToken;
        /// <summary>
        /// The parsed $metadata document, loaded once by Metadata() and shared by GetAllTables,
        /// GetTableColumns and ReadColumns. Only ReleaseConnection clears it.
        /// </summary>
        private XmlDocument metadata;
        /// <summary>
        /// A fresh id for each provider, set as ConnectionGroupName on its data requests so that
        /// ReleaseConnection can close only this provider's pooled connections.
        /// </summary>
        private readonly string connectionGroup = Guid.NewGuid().ToString();

        public D365DataProvider(D365ConnectionDetails connectionDetails)
        {
            this.connectionDetails = connectionDetails;
        }

        /// <summary>
        /// Signs in and reads the service document; a refused sign-in or an unreachable service
        /// gives IsSuccess false.
        /// </summary>
        public ConnectResult Connect(D365ConnectionDetails connectionDetails)
        {
            // Replaces the details given to the constructor and drops any cached token, so the
            // test signs in again with the new credentials.
            this.connectionDetails = connectionDetails;
            accessToken = null;
            ConnectResult result = new ConnectResult();
            try
            {
                // Arguments are evaluated before the call. A failed sign-in in Authorization()
                // throws UnauthorizedAccessException, a refused read throws
                // InvalidOperationException, and a transport failure throws WebException. The
                // catch below turns each of these into IsSuccess false.
                ServiceRequest.GetJson(DataUri(""), Authorization(), connectionGroup);
                result.IsSuccess = true;
            }
            catch (Exception)
            {
                result.IsSuccess = false;
            }
            return result;
        }

        public void ReleaseConnection()
        {
            // With both caches cleared, the next call signs in again and downloads $metadata
            // again.
            accessToken = null;
            metadata = null;
            if (connectionDetails != null)
            {
                // Only this provider's group on the AosUri service point is closed. The token
                // request is sent with a null group, so its connections are not included.
                ServiceRequest.CloseConnections(connectionDetails.AosUri, connectionGroup);
            }
        }

        public AxTableInfo[] GetAllTables()
        {
            List<AxTableInfo> tables = new List<AxTableInfo>();
            // Matches EntitySet elements by local name, so the namespace of the EDMX and schema
            // elements does not matter.
            foreach (XmlElement entitySet in Metadata().SelectNodes("//*[local-name()='EntitySet']"))
            {
                List<TableColumn> columns = ReadColumns(entitySet);
                AxTableInfo table = new AxTableInfo();
                table.Name = entitySet.GetAttribute("Name");
                // A table is valid-time-state only when its columns include both validFrom and
                // validTo, ignoring case. For example, columns {ID, ValidFrom, ValidTo} give true
                // and {ID, validFrom} gives false.
                table.IsValidTimeStateTable = columns.Exists(c => string.Equals(c.Name, "validFrom", StringComparison.OrdinalIgnoreCase))
                    && columns.Exists(c => string.Equals(c.Name, "validTo", StringComparison.OrdinalIgnoreCase));
                tables.Add(table);
            }
            return tables.ToArray();
        }

        public List<TableColumn> GetTableColumns(string tableName)
        {
            foreach (XmlElement entitySet in Metadata().SelectNodes("//*[local-name()='EntitySet']"))
            {
                // The first entity set whose name matches, ignoring case, wins. An unknown name
                // returns an empty list instead of throwing.
                if (string.Equals(entitySet.GetAttribute("Name"), tableName, StringComparison.OrdinalIgnoreCase))
                {
                    return ReadColumns(entitySet);
                }
            }
            return new List<TableColumn>();
        }

        public DataTable GetData(D365Query query)
        {
            // top and skip of 0 read every row, following all pages.
            return GetData(query.TableName, query.Columns, 0, 0, query.WhereConditions, query.ValidTimeState);
        }

        /// <summary>
        /// Reads the rows meeting all filters into a table with one column per requested column,
        /// named as requested. top 0 reads all rows.
        /// </summary>
        public DataTable GetData(string tableName, List<TableColumn> columns, int top, int skip, List<FilterCondition> filters, ValidTimeState validTimeState)
        {
            List<string> names = new List<string>();
            foreach (TableColumn column in columns)
            {
                names.Add(column.Name);
            }
            List<string[]> conditions = new List<string[]>();
            // filters may be null here, although columns may not be.
            if (filters != null)
            {
                foreach (FilterCondition filter in filters)
                {
                    conditions.Add(new string[] { filter.ColumnName, filter.Operator, filter.ColumnValue });
                }
            }
            // "current" keeps rows valid at this moment by adding validFrom <= now and validTo >=
            // now. now is UTC text in the form yyyy-MM-ddTHH:mm:ssZ, which ODataLiteral passes
            // through unquoted as a date-time literal.
            if (validTimeState != null && validTimeState.QueryType == "current")
            {
                string today = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
                conditions.Add(new string[] { "validFrom", "<=", today });
                conditions.Add(new string[] { "validTo", ">=", today });
            }
            else if (validTimeState != null && validTimeState.QueryType == "range")
            {
                // "range" bounds only the end: rows whose validTo is on or after RangeFromDate.
                // That value goes through ODataLiteral, so it stays unquoted only if it is a
                // number, already quoted, or starts like yyyy-MM-ddT. Any other QueryType adds no
                // condition.
                conditions.Add(new string[] { "validTo", ">=", validTimeState.RangeFromDate });
            }

            // The table name is escaped as a path segment. cross-company=true opens the query
            // string, and each option from QueryOptions then starts with '&'. Column and filter
            // names are sent unchanged, so they must be the entity's property names.
            string url = DataUri(Uri.EscapeDataString(tableName)) + "?cross-company=true" + ServiceRequest.QueryOptions(names, conditions, top, skip);
            // Unlike Business Central, the same names serve both as the DataTable column names and
            // as the JSON properties that are read.
            return ServiceRequest.ReadRows(url, Authorization(), connectionGroup, names, names);
        }

        private string DataUri(string path)
        {
            // Trailing slashes are trimmed, so an AosUri with or without one gives a single slash
            // before data.
            return connectionDetails.AosUri.TrimEnd('/') + "/data/" + path;
        }

        private string Authorization()
        {
            if (accessToken == null)
            {
                // An AdTenant that is an absolute URI is used as the authority itself. A tenant id
                // or domain is appended to the public Azure AD host, and null becomes empty,
                // leaving the bare host.
                string authority = connectionDetails.AdTenant ?? "";
                if (!Uri.IsWellFormedUriString(authority, UriKind.Absolute))
                {
                    authority = "https://login.microsoftonline.com/" + authority;
                }
                // Client-credentials grant: the app id, secret and resource are posted as a
                // URL-encoded form. There is no Authorization header and no connection group.
                ServiceResponse response = ServiceRequest.Send("POST", authority.TrimEnd('/') + "/oauth2/token", null,
                    ServiceRequest.Form("grant_type", "client_credentials", "client_id", connectionDetails.AdClientAppId,
                        "client_secret", connectionDetails.AdClientAppSecret, "resource", connectionDetails.AdResource), null);
                // A refused sign-in throws with the service's error_description, which Connect
                // turns into IsSuccess false. Other callers see the exception.
                if (!response.IsSuccess)
                {
                    throw new UnauthorizedAccessException(response.ErrorMessage);
                }
                // Json parses the body again, and access_token is kept as plain text for later
                // requests.
                accessToken = Convert.ToString(response.Json["access_token"]);
            }
            return "Bearer " + accessToken;
        }

        private XmlDocument Metadata()
        {
            if (metadata == null)
            {
                // Uses Send rather than GetJson because $metadata is XML and Json would not parse
                // it. Send still sends its usual Accept: application/json header.
                ServiceResponse response = ServiceRequest.Send("GET", DataUri("$metadata"), Authorization(), null, connectionGroup);
                if (!response.IsSuccess)
                {
                    throw new InvalidOperationException(response.ErrorMessage);
                }
                metadata = new XmlDocument();
                // LoadXml throws XmlException if the body is not well-formed XML.
                metadata.LoadXml(response.Body);
            }
            return metadata;
        }

        private List<TableColumn> ReadColumns(XmlElement entitySet)
        {
            string typeName = entitySet.GetAttribute("EntityType");
            // The EntityType attribute is namespace-qualified, and only the text after the last
            // dot is kept: Ns.Customer becomes Customer. A name with no dot gives LastIndexOf -1
            // and is kept whole.
            typeName = typeName.Substring(typeName.LastIndexOf('.') + 1);
            List<TableColumn> columns = new List<TableColumn>();
            // Finds the EntityType by its short name in any schema and reads only its direct
            // Property children, so navigation properties are not columns.
            foreach (XmlElement property in Metadata().SelectNodes("//*[local-name()='EntityType'][@Name='" + typeName + "']/*[local-name()='Property']"))
            {
                TableColumn column = new TableColumn(property.GetAttribute("Name"));
                column.Type = ClrTypeName(property.GetAttribute("Type"));
                int length;
                // A missing MaxLength, or a non-numeric value such as Max, fails TryParse and
                // gives 0.
                column.StringLength = int.TryParse(property.GetAttribute("MaxLength"), out length) ? length : 0;
                columns.Add(column);
            }
            return columns;
        }

        /// <summary>
        /// Edm.Date and Edm.DateTimeOffset both become DateTime. Every other name, including
        /// Edm.String and enum types, becomes System.String.
        /// </summary>
        private static string ClrTypeName(string edmType)
        {
            switch (edmType)
            {
                case "Edm.Int16":
                    return "System.Int16";
                case "Edm.Int32":
                    return "System.Int32";
                case "Edm.Int64":
                    return "System.Int64";
                case "Edm.Decimal":
                    return "System.Decimal";
                case "Edm.Double":
                    return "System.Double";
                case "Edm.Boolean":
                    return "System.Boolean";
                case "Edm.Byte":
                    return "System.Byte";
                case "Edm.Date":
                case "Edm.DateTimeOffset":
                    return "System.DateTime";
                case "Edm.TimeOfDay":
                    return "System.TimeSpan";
                case "Edm.Guid":
                    return "System.Guid";
                case "Edm.Binary":
                    return "System.Byte[]";
                default:
                    return "System.String";
            }
        }
    }
}
