/*
 * Presents the tables reached through D365DataProvider as ErpTable objects, creating a fresh
 * provider for each piece of work instead of keeping one open. The constructor makes no remote
 * call. The table list is fetched on the first ReadTable, and GetTables only reports what is
 * already cached, so it returns an empty list until ReadTable has run. Loading columns also
 * queries SQLDICTIONARY to flag whether the table has a DATAAREAID field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.API;
using MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.Models;

namespace Accelerator.ERP_Database.Specific
{
    public class ErpD365FODatabase : ErpDatabase
    {
        /// <summary>
        /// ReadTables, ReadColumns and DataAreaSpecificTable each assign this field, and ReadTables
        /// and ReadColumns set it back to null when they finish. PreviewTable declares a local with
        /// the same name and leaves this field alone.
        /// </summary>
        private D365DataProvider d365Provider;
        public D365ConnectionDetails ConnectionDetails { get; set; }
        public ErpD365FODatabase(D365ConnectionDetails connectionDetails)
        {
            this.ConnectionDetails = connectionDetails;
        }
        /// <summary>
        /// Reads only the cached Tables list without contacting the service.
        /// </summary>
        public override List<string> GetTables(bool includeViews)
        {
            List<string> tables = new List<string>();

            foreach (var row in this.Tables)
            {
                tables.Add(row.Name);
            }

            return tables;
        }

        public override ErpTable ReadTable(string TableName)
        {
            if (this.Tables.Count == 0)
            {
                ReadTables();
            }

            // Case-insensitive name match. There is no remote lookup for a single table, so a name
            // missing from the full list gives null.
            ErpTable t = this.Tables.Where(x => string.Equals(x.Name, TableName.ToLower(), StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

            if (t != null && t.Columns.Count == 0)
            {
                ReadColumns(t);
            }

            return t;
        }

        /// <summary>
        /// Every table gets Id 0, and the raw AxTableInfo is stored in ExtendedErpMetaData. Tables
        /// is appended to, not cleared, and no connection is released here.
        /// </summary>
        public void ReadTables()
        {
            d365Provider = new D365DataProvider(ConnectionDetails);
            AxTableInfo[] axTables = d365Provider.GetAllTables();
            if (axTables.Length > 0)
            {
                foreach (AxTableInfo row in axTables)
                {
                    ErpTable newTable = new ErpTable();
                    newTable.Name = row.Name;
                    newTable.LogicalName = newTable.Name;
                    newTable.Id = 0;
                    newTable.ExtendedErpMetaData = row;
                    this.Tables.Add(newTable);
                }
            }
            d365Provider = null;
        }

        private void ReadColumns(ErpTable table)
        {
            if (d365Provider == null)
                d365Provider = new D365DataProvider(ConnectionDetails);

            var columns = d365Provider.GetTableColumns(table.Name);
            if (columns.Count > 0)
            {
                // Runs only when the table has at least one column. DataAreaSpecificTable replaces
                // d365Provider with its own instance, which is cleared at the end of this method.
                table.D365FODataAreaSpecific = DataAreaSpecificTable(table.Name);

                foreach (TableColumn row in columns)
                {

                    ErpSourceColumn newColumn = new ErpSourceColumn();
                    newColumn.BaseName = row.Name;
                    newColumn.Name = row.Name;
                    Type type = Type.GetType(row.Type);
                    newColumn.DataType = ErpDatabase.ConvertOdbcDbType(type, 0, 0, row.StringLength);
                    newColumn.D365FOColumn = row;
                    table.Columns.Add(newColumn);
                }
            }
            d365Provider = null;
        }

        /// <summary>
        /// Returns true only when SQLDICTIONARY has exactly one row for the table itself (name
        /// equal to TableName, fieldId 0) and exactly one row named DATAAREAID under that row's
        /// tabId. Either query returning zero or several rows gives false.
        /// </summary>
        public bool DataAreaSpecificTable(string TableName)
        {
            bool dataAreaSpecific = false;

            d365Provider = new D365DataProvider(ConnectionDetails);
            FilterCondition f1 = new FilterCondition(false);
            // The name is sent as a quoted constant with each single quote doubled, so Cust'Tab
            // becomes 'Cust''Tab'.
            f1 = FilterCondition.CreateConstFilterCondition("name", "=", ("'" + (TableName ?? string.Empty).Replace("'", "''") + "'"));

            FilterCondition f2 = new FilterCondition(false);
            f2 = FilterCondition.CreateConstFilterCondition("fieldId", "=", "0");

            D365Query query = new D365Query()
            {
                TableName = "SQLDICTIONARY",
                Columns = new List<TableColumn>()
                {
                    new TableColumn("tabId")
                },
                WhereConditions = new List<FilterCondition>()
                {
                    f1, f2
                }
            };

            var ds = d365Provider.GetData(query);
            if (ds.Rows.Count == 1)
            {
                f1 = new FilterCondition(false);
                f1 = FilterCondition.CreateConstFilterCondition("name", "=", "'DATAAREAID'");

                f2 = new FilterCondition(false);
                // The tabId from the first result goes in unquoted, as a numeric constant.
                f2 = FilterCondition.CreateConstFilterCondition("tabId", "=", (ds.Rows[0]["tabId"].ToString()));


                query = new D365Query()
                {
                    TableName = "SQLDICTIONARY",
                    Columns = new List<TableColumn>()
                {
                    new TableColumn("tabId")
                },
                    WhereConditions = new List<FilterCondition>()
                {
                    f1, f2
                }
                };

                ds = d365Provider.GetData(query);
                if (ds.Rows.Count == 1)
                {
                    dataAreaSpecific = true;
                }
            }

            return dataAreaSpecific;
        }
        /// <summary>
        /// The provider is opened only after the column list is built, and only that local provider
        /// is released in finally. An unknown table with no columnName returns the empty DataTable
        /// created at the start.
        /// </summary>
        public override DataTable PreviewTable(string tableName, string columnName)
        {
            D365DataProvider d365Provider = null;
            DataTable result = new DataTable();
            try
            {
                List<TableColumn> columns = new List<TableColumn>();
                if (columnName != null)
                {
                    columns.Add(new TableColumn(columnName));
                }
                else
                {
                    var axTable = ReadTable(tableName);
                    if (axTable == null)
                        return result;
                    foreach (var col in axTable.Columns)
                    {
                        columns.Add(new TableColumn(col.Name));
                    }
                }
                d365Provider = new D365DataProvider(ConnectionDetails);
                // Limited to 100 rows from offset 0, with no filters and a default-constructed
                // ValidTimeState.
                result = d365Provider.GetData(tableName, columns, 100, 0, new List<FilterCondition>(), new ValidTimeState());
            }
            finally
            {
                if (d365Provider != null)
                    d365Provider.ReleaseConnection();
            }
            return result;
        }
    }
}
