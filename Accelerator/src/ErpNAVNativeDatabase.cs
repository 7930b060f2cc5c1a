/*
 * Database over the native driver. It wires an ErpNavisionNativeDriver into the base, exposes
 * driver settings, and implements ReadTable, which the base's id lookups call to load columns.
 * ReadTable resolves a table from the Tables cache or the Field table, loads enabled field ids and
 * names from Field, then issues a schema-only select to attach a data type to each column. A table
 * unknown to Field is read straight from the database schema instead. GetTables and TableAdoName
 * build on the same Field queries and on ReadTable.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Odbc;
using System.Data;
using Accelerator.Registry;
using Accelerator.Drivers;
using System.Data.SqlClient;
using System.Data.Common;

namespace Accelerator
{
    public class ErpNAVNativeDatabase : ErpNAVDatabase
    {
        /// <summary>
        /// Builds its own driver from the connection settings and installs it as base.driver, since
        /// the base constructor keeps none of these values.
        /// </summary>
        public ErpNAVNativeDatabase(string server, string database, bool integratedSecurity, string username, string password)
            : base(server, database, integratedSecurity, username, password)
        {
            ErpNavisionNativeDriver nativeDriver = new ErpNavisionNativeDriver();

            nativeDriver.Server = server;
            nativeDriver.Database = database;
            nativeDriver.IntegratedSecurity = integratedSecurity;
            nativeDriver.UserName = username;
            nativeDriver.Password = password;

            base.driver = nativeDriver;
        }

        /// <summary>
        /// Uses an existing driver as is, so settings such as DSNId already set on it carry over.
        /// </summary>
        public ErpNAVNativeDatabase(ErpNavisionNativeDriver driver)
            : base(driver.Server, driver.Database, driver.IntegratedSecurity, driver.UserName, driver.Password)
        {
            base.driver = driver;
        }

        public int DSNId
        {
            get { return ((ErpNavisionNativeDriver)driver).DSNId; }
            set { ((ErpNavisionNativeDriver)driver).DSNId = value; }
        }

        /// <summary>
        /// Inverted view of the driver's Local flag: true here means Local is false, and setting it
        /// stores the negation.
        /// </summary>
        public bool CsideServerOption
        {
            get { return !((ErpNavisionNativeDriver)driver).Local; }
            set { ((ErpNavisionNativeDriver)driver).Local = !value; }
        }

        public void CreateDSN(bool serverDsn)
        {
            ((ErpNavisionNativeDriver)driver).CreateDSN(serverDsn);
        }

        /// <summary>
        /// Replaces the base's sysobjects lookup with a scan of the table's ErpSourceColumn entries
        /// for a matching Id. Any failure, including an unresolved table or no matching column
        /// (which leaves column null), is caught and returns null rather than the base's empty
        /// string.
        /// </summary>
        public override string ColumnNameById(int tableid, int columnid, AcceleratorCompany company)
        {
            try
            {
                ErpTable table = ReadTableById(tableid, company);
                bool found = false;
                int i = 0;
                ErpColumn column = null;
                while (!found && i < table.Columns.Count)
                {
                    if (table.Columns[i] is ErpSourceColumn && ((ErpSourceColumn)table.Columns[i]).Id == columnid)
                    {
                        found = true;
                        column = table.Columns[i];
                    }
                    i++;
                }
                return column.Name;
            }
            catch (Exception)
            {
                return null;
            }


        }

        /// <summary>
        /// GetColumnById returns null when no source column has that id, and IndexOf of null is -1
        /// unless the list holds a null entry, so a missing column or an unresolved table gives
        /// false.
        /// </summary>
        public bool ColumnExistsById(int tableid, int columnid, AcceleratorCompany company)
        {
            bool columnExists = false;
            ErpTable table = ReadTableById(tableid, company);
            if (table != null)
            {
                columnExists = table.Columns.IndexOf(GetColumnById(table, columnid)) != (-1);
            }

            return columnExists;
        }

        /// <summary>
        /// Get the names of all the tables in the database.
        /// </summary>
        public override List<string> GetTables(bool includeViews)
        {
            // includeViews is not used; the list comes from the distinct table names in Field.
            return ExecuteFieldTableQuery();

        }

        public void LogToEventViewer(string message)
        {
            // Writes an information entry to the Application event log, registering the source
            // first if it does not exist. Creating an event source can need administrative rights,
            // and every failure here is swallowed.
            try
            {
                string sourceName = "Fabrikam BI Accelerator";
                string logName = "Application";

                if (!System.Diagnostics.EventLog.SourceExists(sourceName))
                    System.Diagnostics.EventLog.CreateEventSource(sourceName, logName);

                System.Diagnostics.EventLog.WriteEntry(sourceName, message, System.Diagnostics.EventLogEntryType.Information);

            }
            catch
            {
                //xml log should take over this, so do not show error.
            }
        }
        /// <summary>
        /// return the erp table from it's actal database name
        /// </summary>
        /// <param name="TableName">the erp validation name</param>
        /// <returns>the table object</returns>
        public override ErpTable ReadTable(string TableName)
        {
            // A cached table matches when its Name equals TableName after MakeODBCName conversion;
            // the matched Name is then converted once more in place.
            ErpTable returnTable = null;
            //Check exsisting tables list
            foreach (ErpTable existingTable in this.Tables)
            {
				if (existingTable.Name == Core.ProductRename.Service.NAV.RenameHelper.MakeODBCName(TableName))
				{
                    returnTable = existingTable;
                    returnTable.Name = returnTable.Name;
                    returnTable.Name =  Core.ProductRename.Service.NAV.RenameHelper.MakeODBCName(returnTable.Name); 
                    break;
                }
            }
            //if Not in exsisting tables, perform a query for Navision meta field table
            if (returnTable == null)
            {
                try
                {
                    this.GetConnection().Open();

                    DbCommand cmdGetTables = this.GetConnection().CreateCommand();
                    cmdGetTables.Connection = this.GetConnection();
                    
                    // The Field query matches TableName as given, not its converted form, with
                    // quotes doubled to keep it inside the literal. Both Name and LogicalName of a
                    // table found here get the converted form, unlike ReadTableById, which keeps
                    // the stored name as LogicalName.
                    cmdGetTables.CommandText = String.Format("select distinct \"TableNo\", \"TableName\" from \"Field\" where \"TableName\" = '{0}'", (TableName ?? string.Empty).Replace("'", "''"));

                    cmdGetTables.CommandType = System.Data.CommandType.Text;
                    DbDataReader rdrTables = cmdGetTables.ExecuteReader();

                    while (rdrTables.Read())
                    {
                        returnTable = new ErpTable();
                        returnTable.Id = rdrTables.GetInt32(0);
                        returnTable.Name = Core.ProductRename.Service.NAV.RenameHelper.MakeODBCName(rdrTables.GetString(1));
                        returnTable.LogicalName = returnTable.Name;
                        this.Tables.Add(returnTable);
                    }
                }
                catch (Exception ex)
                {

                }
                finally
                {
                    // Query failures above are swallowed, leaving returnTable null so that the
                    // schema fallback further down is tried.
                    this.GetConnection().Close();

                }

            }
            // Columns are loaded only for a table that has none yet, so a cached table that
            // already has columns returns without further queries.
            if (returnTable != null && returnTable.Columns != null && returnTable.Columns.Count == 0)
            {
                ErpTable existingReturnTable = this.Tables[this.Tables.IndexOf(returnTable)];
                if (existingReturnTable.Columns == null || existingReturnTable.Columns.Count == 0)
                {
                    DbCommand cmdcol = this.GetConnection().CreateCommand();
                    cmdcol.Connection = this.GetConnection();
                    cmdcol.CommandType = System.Data.CommandType.Text;
                    // The field-number column is read as "No." when the product id is financials
                    // and neither force flag is set, and as "No_" otherwise. Only fields with
                    // Enabled = 1 become columns.
                    if (GlobalsRegistry.Product.Id == "financials" && !AcceleratorRegistry.Instance.ForceNODBC && !AcceleratorRegistry.Instance.ForceDODBC)
                    {
                        cmdcol.CommandText = String.Format("select \"No.\", \"FieldName\" from \"Field\" where \"TableNo\" = {0} and \"Enabled\" = 1", existingReturnTable.Id);
                    }
                    else
                    {
                        cmdcol.CommandText = String.Format("select \"No_\", \"FieldName\" from \"Field\" where \"TableNo\" = {0} and \"Enabled\" = 1", existingReturnTable.Id);
                    }
                    // This block has no catch, so a failure loading fields propagates after the
                    // connection is closed.
                    try
                    {
                        this.GetConnection().Open();

                        DbDataReader rdrcols = cmdcol.ExecuteReader();

                        while (rdrcols.Read())
                        {
                            ErpSourceColumn column = new ErpSourceColumn();
                            column.Id = rdrcols.GetInt32(0);
                            column.Name = rdrcols.GetString(1);
                            // BaseName keeps the field name as stored, which HandleBaseName in
                            // ErpSourceColumn returns, while Name gets the converted form used in
                            // the select list below.
                            column.BaseName = rdrcols.GetString(1);
                            column.Name = Core.ProductRename.Service.NAV.RenameHelper.MakeODBCName(column.Name);
                            existingReturnTable.Columns.Add(column);
                        }
                    }
                    finally
                    {
                        this.GetConnection().Close();
                    }
                }

                // Builds, for example, select "A", "B" from "T" where 1=0 for columns A and B of
                // table T. The false predicate returns no rows, and SchemaOnly below asks only for
                // column metadata.
                string selectQuery = "select ";

                foreach (ErpColumn column in existingReturnTable.Columns)
                {
                    selectQuery += String.Format("\"{0}\"", column.Name);
                    if (column != existingReturnTable.Columns[existingReturnTable.Columns.Count - 1])
                    {
                        selectQuery += ", ";
                    }
                }
                selectQuery += String.Format(" from \"{0}\"", existingReturnTable.Name);
                selectQuery += " where 1=0";
                DbCommand cmd = this.GetConnection().CreateCommand();
                cmd.CommandText = selectQuery;
                try
                {
                    this.GetConnection().Open();

                    DataTable tableSchema = cmd.ExecuteReader(CommandBehavior.SchemaOnly).GetSchemaTable();
                    int iColumn = 0;
                    // Schema rows are matched to Columns by position, so the select list above
                    // must keep the Columns order. Precision also stands in for column size, and a
                    // null precision or scale counts as 0.
                    foreach (DataRow column in tableSchema.Rows)
                    {
                        Type t = (Type)column["DataType"];
                        int precision = column["NumericPrecision"] is System.DBNull ? 0 : Convert.ToInt32(column["NumericPrecision"]);
                        int scale = column["NumericScale"] is System.DBNull ? 0 : Convert.ToInt32(column["NumericScale"]);
                        int columnSize = precision;

                        existingReturnTable.Columns[iColumn].DataType = ErpDatabase.ConvertOdbcDbType(t, precision, scale, columnSize);
                        iColumn++;
                    }
                }
                catch (Exception)
                {
                    // Schema failures are rethrown after the finally block closes the connection.
                    throw;
                }
                finally
                {
                    this.GetConnection().Close();
                }
            }

            // Fallback for a name that Field does not know: the table's own schema is read with
            // select *, with any double quotes in the name doubled. A table with at least one
            // column is cached with Id -1, and its source columns also get Id -1, since no Field
            // numbers exist for them.
            if (returnTable == null)
            {
                // possible FinancialsExtensions table read the columns directly
                string selectQuery = string.Format("select * from \"{0}\" where 1=0", (TableName ?? string.Empty).Replace("\"", "\"\""));
                DbCommand cmd = this.GetConnection().CreateCommand();
                cmd.CommandText = selectQuery;
                try
                {
                    this.GetConnection().Open();

                    DataTable tableSchema = cmd.ExecuteReader(CommandBehavior.SchemaOnly).GetSchemaTable();
                    if (tableSchema.Rows.Count > 0)
                    {
                        returnTable = new ErpTable();
                        returnTable.Id = -1;
                        returnTable.Name = TableName;
                        returnTable.LogicalName = returnTable.Name;
                        this.Tables.Add(returnTable);

                        foreach (DataRow column in tableSchema.Rows)
                        {
                            ErpSourceColumn dbcolumn = new ErpSourceColumn();
                            dbcolumn.Id = -1;
                            dbcolumn.Name = column["ColumnName"].ToString();
                            dbcolumn.BaseName = column["ColumnName"].ToString();

                            Type t = (Type)column["DataType"];
                            int precision = column["NumericPrecision"] is System.DBNull ? 0 : Convert.ToInt32(column["NumericPrecision"]);
                            int scale = column["NumericScale"] is System.DBNull ? 0 : Convert.ToInt32(column["NumericScale"]);
                            int columnSize = precision;
                            dbcolumn.DataType = ErpDatabase.ConvertOdbcDbType(t, precision, scale, columnSize);
                            returnTable.Columns.Add(dbcolumn);
                        }
                    }
                }
                catch (Exception)
                {

                }
                finally
                {
                    // Failures in this fallback are swallowed, so the method returns null when
                    // neither Field nor the schema query finds the table.
                    this.GetConnection().Close();
                }
            }

            return returnTable;

        }
        /// <summary>
        /// Lists every table name in Field in MakeODBCName form. Because the query is distinct over
        /// number and name pairs, a name stored under two table numbers appears twice. Errors are
        /// rethrown once the connection is closed.
        /// </summary>
        public List<string> ExecuteFieldTableQuery()
        {

            List<string> returnTables = new List<string>();

            try
            {
                this.GetConnection().Open();

                DbCommand cmdGetTables = this.GetConnection().CreateCommand();
                cmdGetTables.Connection = this.GetConnection();
                
                cmdGetTables.CommandText = String.Format("select distinct \"TableNo\", \"TableName\" from \"Field\"");
                cmdGetTables.CommandType = System.Data.CommandType.Text;
                DbDataReader rdrTables = cmdGetTables.ExecuteReader();

                while (rdrTables.Read())
                {
                    string tableName = Core.ProductRename.Service.NAV.RenameHelper.MakeODBCName(rdrTables.GetString(1));
                    returnTables.Add(tableName);
                }

            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                this.GetConnection().Close();
            }



            return returnTables;
        }

        /// <summary>
        /// return the ado.net pooler name of a table by it's database name
        /// </summary>
        /// <param name="TableName">the actual table name</param>
        /// <returns>the ado.net pooler name of the table</returns>
        public override string TableAdoName(string TableName)
        {
            // Unlike the base lookups, a missing table raises ArgumentException instead of
            // returning an empty value; a found table's Name is returned wrapped in double quotes.
            ErpTable table = ReadTable(TableName);
            if (table == null)
                throw new ArgumentException("Table not found: " + TableName, "TableName");
			return "\"" + table.Name + "\"";
        }
    }
}
