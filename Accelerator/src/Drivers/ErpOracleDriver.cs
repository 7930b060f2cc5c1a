/*
 * Supplies an OLE DB connection string for the Oracle provider; the database connection uses the
 * same string as the server connection.
 */
using System.Data.Common;
using System.Data.OleDb;
using Accelerator.Registry;

namespace Accelerator.Drivers
{
    public class ErpOracleDriver : ErpDriver
    {
        public string Server;
        public string Database;
        public string UserName;
        public string Password;
        
        public ErpOracleDriver()
            : base(typeof(OleDbConnection))
		{ }

        public override string ServerConnectionString()
        {
            // Server becomes the Data Source value: user u, password p and server S give
            // "Provider=ORAOLEDB.ORACLE;User ID=u;Password=p;Persist Security Info=True;Data
            // Source=S".
            string result = "Provider=ORAOLEDB.ORACLE"
                + ";User ID=" + UserName
                + ";Password=" + Password
                + ";Persist Security Info=True"
                + ";Data Source=" + Server;
            return result;
        }

        public override string DatabaseConnectionString()
        {
            return ServerConnectionString();
        }
    }
}
