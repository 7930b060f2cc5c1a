/*
 * Presents the table catalogue reached through one D365BCDataProvider as ErpTable and
 * ErpSourceColumn objects, and fetches row data through the same provider. The connecting
 * constructor loads every table name and ID at once. ReadTable and ReadTableById first look in
 * that cached Tables list; on a miss they query "Table Metadata" for a single matching row and
 * append the result. A table's columns are read only the first time it is returned with none. Each
 * method that calls the provider releases its connection in a finally block, so the provider
 * object is reused while the connection is given back after every call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.API;
using MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.Models;

namespace Accelerator.ERP_Database.Specific
{
    public class ErpD365BCDatabase : ErpDatabase
    {
        /// <summary>
        /// Created from ConnectionDetails by whichever method first finds it null, including after
        /// the parameterless constructor; shared by all methods and never set back to null.
        /// </summary>
        private D365BCDataProvider d365BCProvider;
        public D365BCConnectionDetails ConnectionDetails { get; set; }
        /// <summary>
        /// Builds the provider straight away and loads the full table list, so constructing this
        /// object makes a remote call and any failure there propagates out of the constructor.
        /// </summary>
        public ErpD365BCDatabase(D365BCConnectionDetails connectionDetails)
        {
            this.ConnectionDetails = connectionDetails;
            this.d365BCProvider = new D365BCDataProvider(this.ConnectionDetails);
            ReadTables();
        }

        /// <summary>
        /// Loads no tables; ConnectionDetails should be set before any method reaches the provider,
        /// because the provider is created from that value on first use.
        /// </summary>
        public ErpD365BCDatabase()
        {
            this.ConnectionDetails = null;
        }

        /// <summary>
        /// Asks the service on every call instead of reading the cached Tables list, and returns
        /// names only.
        /// </summary>
        public override List<string> GetTables(bool includeViews)
        {
            List<string> tables = new List<string>();
            if (d365BCProvider == null)
                d365BCProvider = new D365BCDataProvider(ConnectionDetails);
            try
            {
                D365BCTableInfo[] bcTables = this.d365BCProvider.GetAllTables();
                if (bcTables.Length > 0)
                {
                    foreach (D365BCTableInfo row in bcTables)
                    {
                        tables.Add(row.Name);
                    }
                }
            }
            finally
            {
                d365BCProvider.ReleaseConnection();
            }
            return tables;
        }

        /// <summary>
        /// Looks up a table by name in up to three ways: the cache with both names passed through
        /// MakeODBCName, a one-row "Table Metadata" query filtered on Name, and a case-insensitive
        /// match on the raw name in the cache. It then loads columns if the table has none and
        /// returns null when nothing matches.
        /// </summary>
        public override ErpTable ReadTable(string TableName)
        {
            // An empty cache means nothing has been loaded yet, for example after the
            // parameterless constructor, so the full list is fetched before searching.
            if (this.Tables.Count == 0)
            {
                ReadTables();
            }


            ErpTable table = null;

            foreach (var row in this.Tables)
            {
                if (Accelerator.Core.ProductRename.Service.NAV.RenameHelper.MakeODBCName(row.Name) == Accelerator.Core.ProductRename.Service.NAV.RenameHelper.MakeODBCName(TableName))
                {
                    table = row;
                    table.Name = table.Name;
                    break;
                }
            }

            if (table == null)
            {
                try
                {
                    if (d365BCProvider == null)
                        d365BCProvider = new D365BCDataProvider(ConnectionDetails);

                    // Requests only the Name and ID fields, at most one row, with an exact match
                    // on the requested name.
                    var fc = new FilterCondition(false);
                    fc.ColumnName = "Name";
                    fc.Operator = "=";
                    fc.ColumnValue = TableName;
                    List<FilterCondition> fcs = new List<FilterCondition>();
                    fcs.Add(fc);

                    var selectedColumns = new TableColumn("Name");

                    var columns = new List<TableColumn>();
                    columns.Add(selectedColumns);
                    selectedColumns = new TableColumn("ID");
                    columns.Add(selectedColumns);

                    DataTable dt = d365BCProvider.GetData("Table Metadata", columns, 1, 0, fcs);
                    // Zero rows and several rows both count as not found; a found table is
                    // appended to the cache so later lookups hit it.
                    if (dt.Rows.Count == 1)
                    {
                        table = new ErpTable();
                        table.Id = Convert.ToInt32(dt.Rows[0]["ID"]);
                        table.Name = dt.Rows[0]["Name"].ToString();
                        table.LogicalName = table.Name;
                        this.Tables.Add(table);
                    }
                    else
                        table = null;
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    d365BCProvider.ReleaseConnection();
                }
            }

            // Last resort when both lookups found nothing: a case-insensitive comparison of the
            // raw names in the cache.
            ErpTable t = table ?? this.Tables.Where(x => string.Equals(x.Name, TableName.ToLower(), StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

            // Columns are loaded only once; a table whose column list is already filled is
            // returned as it is.
            if (t != null && t.Columns.Count == 0)
            {
                ReadColumns(t);
            }

            return t;
        }

        /// <summary>
        /// Appends one ErpTable per remote table and keeps the raw D365BCTableInfo in
        /// ExtendedErpMetaData. Tables is not cleared first, so calling this on a filled cache
        /// appends the same tables again.
        /// </summary>
        public void ReadTables()
        {
            if (d365BCProvider == null)
                d365BCProvider = new D365BCDataProvider(ConnectionDetails);
            try
            {
                D365BCTableInfo[] bcTables = d365BCProvider.GetAllTables();
                if (bcTables.Length > 0)
                {
                    foreach (D365BCTableInfo row in bcTables)
                    {
                        ErpTable newTable = new ErpTable();
                        newTable.Name = row.Name;
                        newTable.LogicalName = newTable.Name;
                        newTable.Id = row.ID;
                        newTable.ExtendedErpMetaData = row;
                        this.Tables.Add(newTable);
                    }
                }
            }
            finally
            {
                d365BCProvider.ReleaseConnection();
            }
        }

        /// <summary>
        /// Maps each remote column to an ErpSourceColumn: the provider's type string is resolved
        /// with Type.GetType and converted with zero precision and scale plus the column's string
        /// length, and the raw TableColumn is kept in D365BCColumn.
        /// </summary>
        private void ReadColumns(ErpTable table)
        {
            if (d365BCProvider == null)
                d365BCProvider = new D365BCDataProvider(ConnectionDetails);

            try
            {
                var columns = d365BCProvider.GetTableColumns(table.Name);
                if (columns.Count > 0)
                {
                    foreach (TableColumn row in columns)
                    {

                        ErpSourceColumn newColumn = new ErpSourceColumn();
                        newColumn.BaseName = row.Name;
                        newColumn.Name = row.Name;
                        newColumn.Id = row.Id;

                        // Type.GetType returns null for a name it cannot resolve, and that null is
                        // passed on to ConvertOdbcDbType.
                        Type type = Type.GetType(row.Type);
                        newColumn.DataType = ErpDatabase.ConvertOdbcDbType(type, 0, 0, row.StringLength);
                        newColumn.D365BCColumn = row;

                        table.Columns.Add(newColumn);
                    }
                }
            }
            finally
            {
                d365BCProvider.ReleaseConnection();
            }
        }

        /// <summary>
        /// Returns at most 100 rows from offset 0 with no filters. A null columnName selects every
        /// column of the table, which is read through ReadTable.
        /// </summary>
        public override DataTable PreviewTable(string tableName, string columnName)
        {
            DataTable result = new DataTable();
            if (d365BCProvider == null)
                d365BCProvider = new D365BCDataProvider(ConnectionDetails);
            try
            {
                List<TableColumn> columns = new List<TableColumn>();
                if (columnName != null)
                {
                    columns.Add(new TableColumn(columnName));
                }
                else
                {
                    // Requires tableName to be a known table, because ReadTable returns null for
                    // an unknown one and its Columns are read here.
                    var bcTable = ReadTable(tableName);
                    foreach (var col in bcTable.Columns)
                    {
                        columns.Add(new TableColumn(col.Name));
                    }
                }

                result = d365BCProvider.GetData(tableName, columns, 100, 0, new List<FilterCondition>());
            }
            finally
            {
                d365BCProvider.ReleaseConnection();
            }
            return result;
        }

        /// <summary>
        /// Uses 0 as the row limit, where PreviewTable passes 100, with every requested column name
        /// wrapped as a TableColumn and no filters.
        /// </summary>
        public DataTable ReadAllData(string tableName, List<string> columns)
        {
            DataTable result = new DataTable();
            List<TableColumn> columnsList = new List<TableColumn>();
            if (d365BCProvider == null)
                d365BCProvider = new D365BCDataProvider(ConnectionDetails);
            foreach (var col in columns)
            {
                columnsList.Add(new TableColumn(col));
            }
            try
            {
                result = d365BCProvider.GetData(tableName, columnsList, 0, 0, new List<FilterCondition>());
            }
            finally
            {
                d365BCProvider.ReleaseConnection();
            }
            return result;
        }
        /// <summary>
        /// Same lookup as ReadTable, but keyed on the numeric table ID: the cache is checked first,
        /// and on a miss "Table Metadata" is queried for the Name of the single row whose ID
        /// matches.
        /// </summary>
        public ErpTable ReadTableById(int TableId, AcceleratorCompany company)
        {
            ErpTable erpTable = null;

            foreach (var row in this.Tables)
            {
                if (row.Id == TableId)
                {
                    erpTable = row;
                    break;
                }
            }

            if (erpTable == null)
            {
                try
                {
                    if (d365BCProvider == null)
                        d365BCProvider = new D365BCDataProvider(ConnectionDetails);

                    var fc = new FilterCondition(false);
                    fc.ColumnName = "ID";
                    fc.Operator = "=";
                    fc.ColumnValue = TableId.ToString();
                    List<FilterCondition> fcs = new List<FilterCondition>();
                    fcs.Add(fc);

                    var selectedColumns = new TableColumn("Name");

                    var columns = new List<TableColumn>();
                    columns.Add(selectedColumns);

                    DataTable dt = d365BCProvider.GetData("Table Metadata", columns, 1, 0, fcs);
                    if (dt.Rows.Count == 1)
                    {
                        erpTable = new ErpTable();
                        erpTable.Id = TableId;
                        erpTable.Name = dt.Rows[0]["Name"].ToString();
                        erpTable.LogicalName = erpTable.Name;
                        this.Tables.Add(erpTable);
                    }
                    else
                        erpTable = null;
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    d365BCProvider.ReleaseConnection();
                }
            }

            // IndexOf finds this same object, so realErpTable is erpTable itself; the ReadTable
            // result is discarded and only its column loading matters.
            if (erpTable != null)
            {
                ErpTable realErpTable = this.Tables[this.Tables.IndexOf(erpTable)];
                ReadTable(realErpTable.Name); // Make sure we read the table columns
            }

            return erpTable;
        }

        /// <summary>
        /// Returns the name of the first ErpSourceColumn whose Id equals columnid in the table with
        /// ID tableid. When the table or the column is not found, a null is dereferenced, and that
        /// exception is caught like any other and turned into a null result.
        /// </summary>
        public string ColumnNameById(int tableid, int columnid, AcceleratorCompany company)
        {
            try
            {
                ErpTable erpTable = ReadTableById(tableid, company);

                bool found = false;
                int i = 0;
                ErpColumn returnColumn = null;
                while (!found && i < erpTable.Columns.Count)
                {
                    // Only ErpSourceColumn entries are compared; other column kinds are passed
                    // over.
                    if (erpTable.Columns[i] is ErpSourceColumn)
                    {
                        if (((ErpSourceColumn)erpTable.Columns[i]).Id == columnid)
                        {
                            found = true;
                            returnColumn = erpTable.Columns[i];
                        }
                    }
                    i++;
                }

                return returnColumn.Name;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
