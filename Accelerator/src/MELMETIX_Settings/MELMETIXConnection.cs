/*
 * Holds one named database connection's settings: a connection name, a server, a database and a
 * flag for non-empty queries. All four are set once in the constructor and exposed through
 * read-only properties.
 */
namespace Accelerator.MELMETIX_Settings
{
    public class MELMETIXConnection
    {
        #region Members

        private string name;
        private string server;
        private string database;
        private bool nonempty;

        #endregion

        #region Public methods

        /// <summary>
        /// The database name comes before the server name in the arguments, unlike the field order,
        /// so callers must pass them in this order.
        /// </summary>
        public MELMETIXConnection(string connectionName, string databaseName, string serverName, bool nonEmpty)
        {
            this.name = connectionName;
            this.server = serverName;
            this.database = databaseName;
            this.nonempty = nonEmpty;
        }

        #endregion

        #region Properties

        public string ConnectionName
        {
            get
            {
                return this.name;
            }
        }

        public string ServerName
        {
            get
            {
                return this.server;
            }
        }

        public string DatabaseName
        {
            get
            {
                return this.database;
            }
        }

        public bool NonEmptyQueries
        {
            get
            {
                return this.nonempty;
            }
        }

        #endregion

    }
}
