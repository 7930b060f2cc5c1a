/*
 * Supplies ODBC connection settings for a data source reached by DSN name; the in-memory, server
 * and database connection strings are all the same DSN, UID and PWD string.
 */
using System.Data.Odbc;
using System.Data.Common;
using Accelerator.Registry;
using Microsoft.Win32;
using System.Data.OleDb;

namespace Accelerator.Drivers
{
    public class ErpDB2Driver : ErpDriver
	{
		public string DSN;
        public string UserName;
        public string Password;
        public string Schema;

        public ErpDB2Driver()
            : base(typeof(OdbcConnection))
		{ }

        public override string InMemoryDatabaseConnectionString()
        {
            return ServerConnectionString();
        }

        public override string ServerConnectionString()
        {
            // For DSN X, user u and password p this yields "DSN=X;UID=u;PWD=p".
            string result = "DSN=" + DSN
                + ";UID=" + UserName
                + ";PWD=" + Password;
            return result;
        }

        public override string DatabaseConnectionString()
        {
            return ServerConnectionString();
        }
    }
}
