/*
 * Writes the connection details as a connection string (Key=Value pairs, quoted where needed).
 */
using System.Data.Common;
using MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.Models;

namespace MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.API
{
    /// <summary>
    /// Writes a set of Finance and Operations connection details as one connection string.
    /// </summary>
    public class D365ConnectionStringBuilder
    {
        /// <summary>
        /// Each of the eight fields becomes a Key=Value pair keyed by the property name the FO
        /// connection manager uses. DbConnectionStringBuilder quotes values that contain ';', '='
        /// or quotes, so a secret with those characters reads back unchanged. Assigning a null
        /// value removes that key, so null fields are left out.
        /// </summary>
        public string BuildConnectionString(D365ConnectionDetails connectionDetails)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder["AosUri"] = connectionDetails.AosUri;
            builder["AdResource"] = connectionDetails.AdResource;
            builder["AdTenant"] = connectionDetails.AdTenant;
            builder["AdClientAppId"] = connectionDetails.AdClientAppId;
            builder["AdClientAppSecret"] = connectionDetails.AdClientAppSecret;
            builder["Company"] = connectionDetails.Company;
            builder["AntServer"] = connectionDetails.AntServer;
            builder["RecIdBatchSize"] = connectionDetails.RecIdBatchSize;
            return builder.ConnectionString;
        }
    }
}
