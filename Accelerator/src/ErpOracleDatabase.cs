/*
 * Gives an Oracle-backed ErpDatabase its schema access. The constructor configures an
 * ErpOracleDriver; the overrides list schemas and tables, describe a table and its columns through
 * the connection's schema collections, and quote names for SQL. ReadTable caches each table it
 * finds in the inherited Tables list and fills its columns once, and TableAdoName builds on that
 * cache. ReadTable and GetDatabaseNames open the connection themselves and close it in finally
 * blocks.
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
    public class ErpOracleDatabase : ErpDatabase
    {
        public ErpOracleDatabase(string Server, string Database, string UserName, string Password)
            : base()
        {
            ErpOracleDriver erpDataDriver = new ErpOracleDriver();
            erpDataDriver.Server = Server;
            erpDataDriver.Database = Database;
            erpDataDriver.UserName = UserName;
            erpDataDriver.Password = Password;

            this.SetDriver(erpDataDriver);
        }

        /// <summary>
        /// Lists schema names from the OLE DB Schemata rowset. The cast requires the driver's
        /// connection to be an OleDbConnection, and errors are rethrown after the connection has
        /// been closed.
        /// </summary>
        public override List<string> GetDatabaseNames()
        {
            List<string> databaseNames = new List<string>();

            var conn = (OleDbConnection)GetConnection();

            try
            {
                conn.Open();

                DataTable schemaTable = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Schemata, new object[1]);

                if (schemaTable != null)
                {
                    foreach (DataRow row in schemaTable.Rows)
                    {
                        databaseNames.Add(row["SCHEMA_NAME"].ToString());
                    }
                }
            }
            catch { throw; }
            finally
            {
                conn.Close();
            }

            return databaseNames;
        }

        public override List<string> GetTables(bool includeViews)
        {
            List<string> tables = new List<string>();
            // Restricted to the configured DatabaseSchema. Column 3 of the OLE DB Tables rowset is
            // TABLE_TYPE, so views are kept only when includeViews is set; the list is sorted by
            // name before returning.
            DataTable dt = ExecuteSchemaQuery("Tables", null, AcceleratorRegistry.Instance.DatabaseSchema, null, null);

            foreach (DataRow r in dt.Rows)
            {
                string name = r["TABLE_NAME"].ToString();

                string tableType = r[3].ToString();
                if (tableType == "TABLE" || (includeViews && tableType == "VIEW"))
                    tables.Add(name);
            }

            tables.Sort();
            return tables;
        }

        /// <summary>
        /// Matches cached tables by exact name; otherwise the table is looked up in the schema
        /// named by the driver's Database property, with no table-type filter, and cached with
        /// LogicalName equal to Name. Columns are loaded once while the list is empty, and failures
        /// reach the caller after the connection is closed.
        /// </summary>
        public override ErpTable ReadTable(string TableName)
        {
            ErpTable table = null;
            foreach (ErpTable Table in this.Tables)
            {
                if (Table.Name == TableName)
                {
                    table = Table;
                    break;
                }
            }

            if (table == null)
            {
                try
                {
                    DbConnection conn = this.GetConnection();

                    conn.Open();

                    DataTable schElem = this.GetConnection().GetSchema("Tables", new string[] { null, ((ErpOracleDriver)this.Driver).Database, TableName, null });

                    if (schElem != null && schElem.Rows.Count > 0)
                    {
                        DataRow r = schElem.Rows[0];
                        table = new ErpTable();
                        table.Catalog = r["TABLE_CATALOG"].ToString();
                        table.Schema = r["TABLE_SCHEMA"].ToString();
                        table.Name = r["TABLE_NAME"].ToString();
                        table.LogicalName = table.Name;
                        this.Tables.Add(table);
                    }
                }
                finally
                {
                    this.GetConnection().Close();
                }
            }

            if (table != null && table.Columns.Count == 0)
            {
                try
                {
                    DbConnection conn = this.GetConnection();

                    conn.Open();

                    DataTable schColumns = this.GetConnection().GetSchema("Columns", new string[] { null, ((ErpOracleDriver)this.Driver).Database, table.Name, null });

                    if (schColumns != null)
                    {

                        foreach (DataRow r in schColumns.Rows)
                        {
                            ErpSourceColumn col = new ErpSourceColumn();
                            col.Name = r["COLUMN_NAME"].ToString();
                            col.BaseName = r["COLUMN_NAME"].ToString();
                            // DATA_TYPE is converted to int before the enum name lookup, then
                            // mapped with precision, scale and length (0 when DBNull) by
                            // ConvertOleDbType.
                            OleDbType type = (OleDbType)Enum.Parse(typeof(OleDbType), Enum.GetName(typeof(OleDbType), Convert.ToInt32(r["DATA_TYPE"])), true);
                            int precision = r["NUMERIC_PRECISION"] is DBNull ? 0 : Convert.ToInt32(r["NUMERIC_PRECISION"]);
                            int scale = r["NUMERIC_SCALE"] is DBNull ? 0 : Convert.ToInt32(r["NUMERIC_SCALE"]);
                            int length = r["CHARACTER_MAXIMUM_LENGTH"] is DBNull ? 0 : Convert.ToInt32(r["CHARACTER_MAXIMUM_LENGTH"]);
                            col.DataType = ConvertOleDbType(type, precision, scale, length);

                            table.Columns.Add(col);
                        }
                    }
                }
                finally
                {
                    this.GetConnection().Close();
                }
            }

            return table;
        }

        /// <summary>
        /// Quotes schema and name as ReadTable read them: table ORDERS in schema SALES gives
        /// "SALES"."ORDERS".
        /// </summary>
        public override string TableAdoName(string TableName)
        {
            ErpTable table = ReadTable(TableName);
            return string.Format("\"{0}\".\"{1}\"", table.Schema, table.Name);
        }

        /// <summary>
        /// Wraps the name in double quotes exactly as given, so Oracle matches its case: Amount
        /// becomes "Amount".
        /// </summary>
        public override string ColumnAdoName(string ColumnName)
        {
            return "\"" + ColumnName + "\"";
        }
    }
}
