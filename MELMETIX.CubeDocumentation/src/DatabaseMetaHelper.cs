using System;
using System.Data.SqlClient;

namespace MELMETIX.CubeDocumentation
{
    public class DatabaseMetaHelper
    {
        private const string CONNECTIONSTRING = "";
        private SqlConnection conn;

        /// <summary>
        /// DatabaseMetaHelper.
        /// </summary>
        public DatabaseMetaHelper()
        {
            conn = new SqlConnection();
            conn.ConnectionString = CONNECTIONSTRING;
        }

        /// <summary>
        /// Get enriched measure meta data command.
        /// </summary>
        /// <param name="reference">The reference.</param>
        /// <returns>The enriched meta data description.</returns>
        public string GetEnrichedMeasureText(string reference)
        {
            return String.Empty;
        }
    }
}
