/*
 * Shared base for ERP databases whose metadata lives in a Field table and in the server's system
 * catalog. It resolves numeric table and column ids to names and caches resolved tables in Tables.
 * Table lookups check Tables first, otherwise query Field and convert names through MakeODBCName;
 * ReadTableById then calls the abstract ReadTable to fill in columns. Column-name lookups by id
 * either scan a resolved table's source columns or query sysobjects for the object id and then
 * syscolumns for the name. Each query opens the connection from GetConnection and closes it in a
 * finally block, and failures are logged or swallowed into an empty or null result.
 */
using System;
using System.Text;
using System.Data.Odbc;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;

namespace Accelerator
{
    /// <summary>
    /// Holds the name of an object table, the names of its id, name and type columns, an id value
    /// and a query flag, with no logic of its own.
    /// </summary>
    public class ERPNavisionNAVObjectTable
    {
        private string name;
        private string idColumnName;
        private string nameColumnName;
        private string typeColumnName;
        private int idValue;
        private bool isQuery;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string IdColumnName
        {
            get { return idColumnName; }
            set { idColumnName = value; }
        }

        public string NameColumnName
        {
            get { return nameColumnName; }
            set { nameColumnName = value; }
        }

        public string TypeColumnName
        {
            get { return typeColumnName; }
            set { typeColumnName = value; }
        }

        public int IdValue
        {
            get { return idValue; }
            set { idValue = value; }
        }

        public bool IsQuery
        {
            get { return isQuery; }
            set { isQuery = value; }
        }
    }

    public abstract class ErpNAVDatabase : ErpDatabase
    {
        public ERPNavisionNAVObjectTable NavisionObjectTable;

        /// <summary>
        /// Keeps none of its arguments; the constructors in ErpNAVNativeDatabase assign the driver
        /// themselves after this runs.
        /// </summary>
        public ErpNAVDatabase(string Server, string Database, bool IntegratedSecurity, string UserName, string Password)
        { }
        /// <summary>
        /// return the ado.net pooler name of a table by it's id
        /// </summary>
        /// <param name="tableId">the table id</param>
        /// <returns>the ado.net pooler name of the table</returns>
        public virtual string TableAdoNameById(int tableId, AcceleratorCompany company)
        {
            // Delegates to ReadTableNameById; a null result is logged and turned into an empty
            // string, so callers get "" rather than null for an unknown id.
            string result = string.Empty;
            string tableName = ReadTableNameById(tableId, company);
            if (tableName == null)
            {
                GlobalsRegistry.XmlLog.Log("Could not locate table from id: " + tableId.ToString(), Utilities.LogType.Error, false, false);
            }
            else
            {
                result = tableName;
            }
            return result;
        }
        public abstract override ErpTable ReadTable(string TableName);
        /// <summary>
        /// Resolves the table by id and scans all of its columns. It returns name itself when any
        /// column's Name equals it exactly (case-sensitive), and an empty string when none does or
        /// the table id cannot be resolved.
        /// </summary>
        public virtual string ColumnNameByName(int tableid, string name, AcceleratorCompany company)
        {

            ErpTable table = ReadTableById(tableid, company);
            bool columnFound = false;
            int iColumn = 0;
            string columnname = "";


            if (table != null)
            {
                while (!columnFound && (iColumn < table.Columns.Count))
                {
                    if (table.Columns[iColumn].Name == name)
                    {
                        columnname = name;
                    }
                    iColumn = iColumn + 1;
                }
            }
            else
            {
                GlobalsRegistry.XmlLog.Log("Could not locate table from id: " + tableid.ToString(), Utilities.LogType.Error, false, false);
            }
            return columnname;
        }
        /// <summary>
        /// Makes two round trips: the table's object id is read from sysobjects by exact name, then
        /// the column name from syscolumns by that id and the column ordinal. If no object matches,
        /// tableId stays 0, the second query finds no row and the result is an empty string.
        /// </summary>
        public virtual string ColumnNameById(string tableName, int columnid, AcceleratorCompany company)
        {

            int tableId = 0;
            DbCommand cmdtable = GetConnection().CreateCommand();
            // Single quotes in the name are doubled so it stays inside the string literal; a null
            // name becomes an empty one.
            cmdtable.CommandText = string.Format("select [id] from [sysobjects] where [name] = '{0}'", (tableName ?? string.Empty).Replace("'", "''"));
            try
            {
                GetConnection().Open();
                using (DbDataReader myReader = cmdtable.ExecuteReader())
                while (myReader.Read())
                {
                    tableId = (int)myReader[0];
                }
            }
            catch (Exception ex)
            {
                GlobalsRegistry.XmlLog.Log("Could not read table id for: " + tableName + " " + ex.Message, Utilities.LogType.Error, false, false);
                return "";
            }
            finally
            {
                GetConnection().Close();
                cmdtable.Dispose();
            }

            DbCommand cmd = GetConnection().CreateCommand();
            cmd.CommandText = string.Format("select [name] from syscolumns where [id] = {0} and [colid] = {1}", tableId, columnid);
            string result = "";
            try
            {
                GetConnection().Open();
                using (DbDataReader myReader = cmd.ExecuteReader())
                while (myReader.Read())
                {
                    result = myReader.GetString(0);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                GetConnection().Close();
                cmd.Dispose();
            }
            return result;
        }
        /// <summary>
        /// return the erp validated column name by id number
        /// </summary>
        /// <param name="tableid">the id of the table</param>
        /// <param name="columnid">the id of the column</param>
        /// <returns>the actal column name from the database</returns>
        public virtual string ColumnNameById(int tableid, int columnid, AcceleratorCompany company)
        {


            // Unlike the name overload, this one first resolves the table through ReadTableById,
            // whose Name is already in MakeODBCName form, and that form is what gets looked up in
            // sysobjects. An unresolved id is logged and yields an empty string.
            ErpTable table = ReadTableById(tableid, company);
            if (table == null)
            {
                GlobalsRegistry.XmlLog.Log("Could not locate table from id: " + tableid.ToString(), Utilities.LogType.Error, false, false);
                return "";
            }
            int tableId = 0;
            DbCommand cmdtable = GetConnection().CreateCommand();
            cmdtable.CommandText = string.Format("select [id] from [sysobjects] where [name] = '{0}'", (table.Name ?? string.Empty).Replace("'", "''"));
            try
            {
                GetConnection().Open();
                using (DbDataReader myReader = cmdtable.ExecuteReader())
                while (myReader.Read())
                {
                    tableId = (int)myReader[0];
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                GetConnection().Close();
                cmdtable.Dispose();
            }

            DbCommand cmd = GetConnection().CreateCommand();
            cmd.CommandText = string.Format("select [name] from syscolumns where [id] = {0} and [colid] = {1}", tableId, columnid);
            string result = "";
            try
            {
                GetConnection().Open();
                using (DbDataReader myReader = cmd.ExecuteReader())
                while (myReader.Read())
                {
                    result = myReader.GetString(0);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                GetConnection().Close();
                cmd.Dispose();
            }
            return result;
        }

        /// <summary>
        /// return the erp validated column name by id number
        /// </summary>
        /// <param name="tableId">the id of the table</param>
        /// <param name="columnId">the id of the column</param>
        /// <returns>the actal column name from the database</returns>
        public virtual string ColumnAdoNameById(int tableId, int columnId, AcceleratorCompany company)
        {
            // ColumnNameById is virtual, so in ErpNAVNativeDatabase its override supplies the name
            // passed to ColumnAdoName here.
            return this.ColumnAdoName(this.ColumnNameById(tableId, columnId, company));
        }
        public virtual string ColumnAdoNameById(string tableName, int columnId, AcceleratorCompany company)
        {
            // This overload returns the raw name from the sysobjects and syscolumns lookup without
            // passing it through ColumnAdoName.
            return this.ColumnNameById(tableName, columnId, company);
        }
        /// <summary>
        /// return the erp validated table name by id number
        /// </summary>
        /// <param name="TableId">the id of the table</param>
        /// <returns>the actal table name from the database</returns>
        public virtual string ReadTableNameById(int TableId, AcceleratorCompany company)
        {
            // Returns null when the id is neither cached nor found in Field, including when the
            // query throws, because the exception is swallowed.
            string tableAdoName = null;
            //Check exsisting tables list
            foreach (ErpTable existingTable in this.Tables)
            {
                if (existingTable.Id == TableId)
                {
                    // A cached table yields its name converted by MakeODBCName, while a queried
                    // one below yields TableName exactly as stored in Field, so the two paths can
                    // return different forms of the same name.
                    tableAdoName = Core.ProductRename.Service.NAV.RenameHelper.MakeODBCName(existingTable.Name);
                    break;
                }
            }
            //if Not in exsisting tables, perform a query for Navision meta field table
            if (tableAdoName == null)
            {
                try
                {
                    // Nothing found by this query is added to Tables, so a repeated call for an
                    // uncached id queries again.
                    this.GetConnection().Open();

                    DbCommand cmdGetTables = this.GetConnection().CreateCommand();
                    cmdGetTables.Connection = this.GetConnection();
                    
                    cmdGetTables.CommandText = String.Format("select distinct \"TableNo\", \"TableName\" from \"Field\" where \"TableNo\" = {0}", TableId);

                    cmdGetTables.CommandType = System.Data.CommandType.Text;
                    using (DbDataReader rdrTables = cmdGetTables.ExecuteReader())

                    while (rdrTables.Read())
                    {
                        tableAdoName =  rdrTables.GetString(1) ;
                    }
                }
                catch (Exception)
                {

                }
                finally
                {
                    this.GetConnection().Close();

                }

            }
            return tableAdoName;

        }
        /// <summary>
        /// return the erp validated table name by id number
        /// </summary>
        /// <param name="TableId">the id of the table</param>
        /// <returns>the actal table name from the database</returns>
        public virtual ErpTable ReadTableById(int TableId, AcceleratorCompany company)
        {
            ErpTable returnTable = null;
            //Check exsisting tables list
            foreach (ErpTable existingTable in this.Tables)
            {
                if (existingTable.Id == TableId)
                {
                    returnTable = existingTable;
                    // The cached table's Name is overwritten in place with its MakeODBCName form,
                    // so every holder of that table sees the change.
                    returnTable.Name = Core.ProductRename.Service.NAV.RenameHelper.MakeODBCName(returnTable.Name);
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
                    
                    cmdGetTables.CommandText = String.Format("select distinct \"TableNo\", \"TableName\" from \"Field\" where \"TableNo\" = {0}", TableId);

                    cmdGetTables.CommandType = System.Data.CommandType.Text;
                    using (DbDataReader rdrTables = cmdGetTables.ExecuteReader())

                    while (rdrTables.Read())
                    {
                        // Each returned row creates and caches a table. LogicalName keeps the name
                        // as stored in Field, and Name gets the MakeODBCName form used by
                        // ReadTable and the sysobjects lookup.
                        returnTable = new ErpTable();
                        returnTable.Id = rdrTables.GetInt32(0);
                        returnTable.Name = rdrTables.GetString(1);
                        returnTable.LogicalName = returnTable.Name;
                        returnTable.Name = Core.ProductRename.Service.NAV.RenameHelper.MakeODBCName(rdrTables.GetString(1));
                        this.Tables.Add(returnTable);
                    }
                }
                catch (Exception ex)
                {
                    GlobalsRegistry.XmlLog.Log("Could not read table metadata for id: " + TableId.ToString() + " " + ex.Message, Utilities.LogType.Error, false, false);
                }
                finally
                {
                    this.GetConnection().Close();

                }

            }
            if (returnTable != null)
            {
                // IndexOf finds the very instance just cached or matched, since ErpTable defines
                // no Equals override. ReadTable is called only to load that table's columns, and
                // its return value is ignored.
                ErpTable existingReturnTable = this.Tables[this.Tables.IndexOf(returnTable)];
                this.ReadTable(existingReturnTable.Name);
            }

            return returnTable;
        }

        /// <summary>
        /// Linear search that considers only ErpSourceColumn entries and returns the first whose Id
        /// equals id. Calculated and denormalized columns never match, and a null table, a null
        /// column list or no match gives null.
        /// </summary>
        public ErpColumn GetColumnById(ErpTable table, int id)
        {
            bool found = false;
            int i = 0;
            ErpColumn column = null;
            if (table != null && table.Columns != null)
            {
                while (!found && i < table.Columns.Count)
                {
                    if (table.Columns[i] is ErpSourceColumn)
                    {
                        if (id == ((ErpSourceColumn)table.Columns[i]).Id)
                        {
                            found = true;
                            column = table.Columns[i] as ErpColumn;
                        }
                    }
                    i++;
                }
            }
            return column;
        }
    }
}
