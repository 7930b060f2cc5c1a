/*
 * Wraps a SQL Server driver as an ErpDatabase and reads catalog metadata through OLE DB. The first
 * constructor copies the connection settings into the driver, registers it with SetDriver, then
 * queries the database collation once and keeps an empty string if that fails. The two connection
 * tests each open a separate OleDbConnection and report only whether Open succeeded. GetTables
 * lists table and view names, while ReadTable resolves one table and caches it in Tables, loading
 * its columns on first use. TableAdoName and ColumnAdoName turn those names into bracketed SQL
 * identifiers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using Accelerator.Drivers;
using Accelerator.Registry;

namespace Accelerator
{
    public class ErpSqlServerDatabase : ErpDatabase
    {
        /// <summary>
        /// If the second constructor gets a driver that is not an ErpSqlServerDriver, this default
        /// instance stays in place, so the property getters return its values instead of throwing.
        /// </summary>
        private Accelerator.Drivers.ErpSqlServerDriver driver = new Accelerator.Drivers.ErpSqlServerDriver();
        
        public ErpSqlServerDatabase(string Server, string Database, bool IntegratedSecurity, string UserName, string Password)
        {
            driver = new ErpSqlServerDriver();
            driver.Server = Server;
            driver.Database = Database;
            driver.IntegratedSecurity = IntegratedSecurity;
            driver.UserName = UserName;
            driver.Password = Password;
            // The driver is registered here, before the collation query below runs through
            // GetConnection.
            SetDriver(driver);

            if (!string.IsNullOrEmpty(Database))
            {
                try
                {
                    DbCommand sqlCommand = GetConnection().CreateCommand();
                    sqlCommand.CommandType = CommandType.Text;
                    // Single quotes in the database name are doubled so the name stays inside the
                    // SQL literal, for example a'b becomes a''b.
                    sqlCommand.CommandText = string.Format("select DATABASEPROPERTYEX ( '{0}' , '{1}' ) as Collation", Database.Replace("'", "''"), "collation");
                    GetConnection().Open();
                    // ExecuteScalar returns DBNull when DATABASEPROPERTYEX yields NULL, for
                    // example for an unknown database, and the string cast then throws into the
                    // catch below.
                    collation = (string)sqlCommand.ExecuteScalar();
                }
                catch
                {
                    // Any failure, such as a cast, login or network error, leaves collation empty
                    // instead of failing construction.
                    collation = "";
                }
                finally
                {
                    // Runs on both the success and failure paths, so the shared connection is not
                    // left open after construction.
                    GetConnection().Close();
                }
            }
            else
            {
                collation = "";
            }

        }

        public string DatabaseName
        {
            get { return driver.Database; }
        }

        public string ServerName
        {
            get { return driver.Server; }
        }

        public bool WindowsSecurity
        {
            get { return driver.IntegratedSecurity; }
        }        

        public string Username
        {
            get { return driver.UserName; }
        }

        public string Password
        {
            get { return driver.Password; }
        }

        /// <summary>
        /// This constructor skips the collation lookup.
        /// </summary>
        public ErpSqlServerDatabase(ErpDriver driver)
        {
            this.driver = driver as ErpSqlServerDriver ?? this.driver;
            SetDriver(driver);
        }


        /// <summary>
        /// Returns true only if Open succeeds on a fresh connection built from
        /// ServerConnectionString. Every exception is swallowed and reported as false.
        /// </summary>
        public bool TestServerConnection()
        {
            bool result = false;
            OleDbConnection connection = new OleDbConnection();
            try
            {
                connection.ConnectionString = ServerConnectionString();
                connection.Open();
                result = true;
            }
            catch (Exception)
            {
            }
            finally
            {
                if (connection != null)
                    if (connection.State == ConnectionState.Open)
                        connection.Close();
            }

            return result;
        }

        /// <summary>
        /// Same check as TestServerConnection, but it uses DatabaseConnectionString, so it also
        /// tests access to the configured database.
        /// </summary>
        public bool TestDatabaseConnection()
        {
            bool result = false;
            OleDbConnection connection = new OleDbConnection();
            try
            {
                connection.ConnectionString = DatabaseConnectionString();
                connection.Open();
                result = true;
            }
            catch (Exception)
            {
            }
            finally
            {
                if (connection != null)
                    if (connection.State == ConnectionState.Open)
                        connection.Close();
            }

            return result;
        }

        
        public override List<string> GetTables(bool includeViews)
        {
            List<string> result = new List<string>();            
            // OLE DB "Tables" restrictions are catalog, schema, name and type, so only index 3 is
            // filled to filter by TABLE or VIEW.
            string[] restrictions = new string[4];
            restrictions[3] = "TABLE";

            DataTable results = ExecuteSchemaQuery("Tables", restrictions);
            foreach (DataRow row in results.Rows)
            {
                string tableName = row["TABLE_NAME"].ToString();
                result.Add(tableName);
            }

            if (includeViews)
            {
                // The same restriction array is reused with only the type changed, so views are
                // appended after the tables.
                restrictions[3] = "VIEW";
                results = ExecuteSchemaQuery("Tables", restrictions);
                foreach (DataRow row in results.Rows)
                {
                    string tableName = row["TABLE_NAME"].ToString();
                    result.Add(tableName);
                }
            }
            // Sorting after the merge interleaves views with tables alphabetically. Names found
            // under more than one schema appear more than once.
            result.Sort();
            return result;
        }

        public override ErpTable ReadTable(string TableName)
        {
            ErpTable result = null;

            // The cache lookup matches names exactly and is case-sensitive. A table cached by an
            // earlier call skips the schema query.
            foreach (ErpTable t in Tables)
            {
                if (t.Name == TableName)
                {
                    result = t;
                    break;
                }
            }

            if (result == null)
            {
                try
                {
                    GetConnection();
                    GetConnection().Open();
                    DataTable results;
                    // When a registry schema is set, the lookup is limited to that schema.
                    // Otherwise every schema is searched by name.
                    if (AcceleratorRegistry.Instance.DatabaseSchema != null)
                    {
                        results = GetConnection().GetSchema("Tables", new string[] { null, AcceleratorRegistry.Instance.DatabaseSchema, TableName, null });
                    }
                    else
                    {
                        results = GetConnection().GetSchema("Tables", new string[] { null, null, TableName, null });
                    }
                    if (results.Rows.Count > 0)
                    {
                        for (int i = 0; i < results.Rows.Count; i++)
                        {
                            DataRow row = results.Rows[i];
                            // Rows from the SYS schema are skipped in any letter case, and the
                            // first other match wins, so with two user schemas only one is taken.
                            if (row["TABLE_SCHEMA"].ToString().ToUpper() != "SYS")
                            {
                                result = new ErpTable();
                                result.Catalog = row["TABLE_CATALOG"].ToString();
                                result.Schema = row["TABLE_SCHEMA"].ToString();
                                result.Name = row["TABLE_NAME"].ToString();
                                result.LogicalName = result.Name;                               
                                this.Tables.Add(result);
                                break;
                            }
                        }
                    }
                }
                finally
                {
                    GetConnection().Close();
                }
            }

            // Columns are loaded only while the table has none, so a cached table with columns is
            // not queried again.
            if (result != null)
                if (result.Columns.Count == 0)
                {
                    try
                    {
                        GetConnection().Open();

                        DataTable columns = GetConnection().GetSchema("Columns", new string[] { null, result.Schema, result.Name, null });                        

                        foreach (DataRow row in columns.Rows)
                        {
                            ErpSourceColumn srcColumn = new ErpSourceColumn();
                            srcColumn.Name = row["COLUMN_NAME"].ToString();
                            srcColumn.BaseName = row["COLUMN_NAME"].ToString();
                            // DATA_TYPE holds a numeric OleDbType code. It is turned into the enum
                            // member by looking up its name and parsing that name back.
                            OleDbType dbType = (OleDbType)Enum.Parse(typeof(OleDbType), Enum.GetName(typeof(OleDbType), row["DATA_TYPE"]), true);
                            // Missing precision, scale or length metadata becomes 0 before the
                            // type conversion.
                            int NumericPrecision = row["NUMERIC_PRECISION"] is DBNull ? 0 : Convert.ToInt32(row["NUMERIC_PRECISION"]);
                            int NumericScale = row["NUMERIC_SCALE"] is DBNull ? 0 : Convert.ToInt32(row["NUMERIC_SCALE"]);
                            int CharacterMaximumLength = row["CHARACTER_MAXIMUM_LENGTH"] is DBNull ? 0 : Convert.ToInt32(row["CHARACTER_MAXIMUM_LENGTH"].ToString());
                            srcColumn.DataType = ConvertOleDbType(dbType, NumericPrecision, NumericScale, CharacterMaximumLength);
                            result.Columns.Add(srcColumn);
                        }
                    }
                    finally
                    {
                        GetConnection().Close();
                    }
                }
            return result;
        }

        public override string TableAdoName(string TableName)
        {
            ErpTable table = ReadTable(TableName);
            // Builds a three-part name from the resolved table, for example catalog Sales, schema
            // dbo and table Orders give [Sales].[dbo].[Orders].
            return string.Format("[{0}].[{1}].[{2}]", table.Catalog, table.Schema, table.Name);
        }

        public override string ColumnAdoName(string ColumnName)
        {            
            // The name is wrapped as given without a lookup, so Qty becomes [Qty].
            return "[" + ColumnName + "]";
        }
    }
}
