/*
 * Builds connection strings for a SQL Server ERP database from its server, database and login
 * fields. The OLE DB forms add the SQLOLEDB provider, and the in-memory forms leave the provider
 * out. The SQLServer forms use the keywords of the SQL Server client. Each database variant
 * appends Initial Catalog to its matching server string.
 */
using System.Data.OleDb;

namespace Accelerator.Drivers
{
    public class ErpSqlServerDriver : ErpDriver
    {
        public string Server;
        public string Database;
        public string UserName;
        public string Password;
        public bool IntegratedSecurity;

        #region Constructors

        /// <summary>
        /// Passes the OleDbConnection type to the base ErpDriver constructor.
        /// </summary>
        public ErpSqlServerDriver() : base(typeof(OleDbConnection)){}

        #endregion

        #region Implementation of IErpDriver

        /// <summary>
        /// Integrated security uses SSPI; otherwise the user ID and password are included, with
        /// Persist Security Info set. For Server "srv" with integrated security the result is
        /// "Provider=SQLOLEDB;Integrated Security=SSPI;Data Source=srv".
        /// </summary>
        public override string ServerConnectionString()
        {
            string connectionString = "Provider=SQLOLEDB";
            if (IntegratedSecurity)
            {
                connectionString += ";Integrated Security=SSPI";
            }
            else
            {
                connectionString += ";User ID=" + UserName;
                connectionString += ";Password=" + Password;
                connectionString += ";Persist Security Info=True";
            }

            connectionString += ";Data Source=" + Server;

            return connectionString;
        }

        /// <summary>
        /// For Server "srv" with integrated security this yields "Integrated Security=SSPI;Persist
        /// Security Info=False;Data source=srv".
        /// </summary>
        public override string InMemoryServerConnectionString()
        {
            string connectionString = "";
            if (IntegratedSecurity)
            {
                connectionString += ((connectionString == "")? "" : ";");
                connectionString += "Integrated Security=SSPI";
                connectionString += ";Persist Security Info=False";
            }
            else
            {
                connectionString += ";User ID=" + UserName;
                connectionString += ";Password=" + Password;
                connectionString += ";Persist Security Info=True";
            }

            connectionString += ";Data source=" + Server;
            return connectionString;
        }
        
        /// <summary>
        /// Appends Initial Catalog, so Database "erp" turns the OLE DB server string into one
        /// ending in ";Initial Catalog=erp".
        /// </summary>
        public override string DatabaseConnectionString()
        {
            return ServerConnectionString() + ";Initial Catalog=" + Database;
        }

        public override string InMemoryDatabaseConnectionString()
        {
            return InMemoryServerConnectionString() + ";Initial Catalog=" + Database;
        }

        /// <summary>
        /// Uses "Integrated Security=true" and "server=" instead of the OLE DB keywords. The result
        /// starts with ';', e.g. ";Integrated Security=true;server=srv" for Server "srv".
        /// </summary>
        public string SQLServerConnectionString()
        {
            string connectionParams = "";
            if (IntegratedSecurity)
                connectionParams += ";Integrated Security=true";
            else
            {
                connectionParams += ";User ID=" + UserName;
                connectionParams += ";Password=" + Password;
                connectionParams += ";Persist Security Info=True";
            }

            connectionParams += ";server=" + Server;

            return connectionParams;
        }

        public string SQLServerDatabaseConnectionString()
        {
            return SQLServerConnectionString() + ";Initial Catalog=" + Database;
        }
        #endregion
    }
}
