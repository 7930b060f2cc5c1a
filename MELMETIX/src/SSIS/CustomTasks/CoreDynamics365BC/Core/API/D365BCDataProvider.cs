/*
 * Reads a Business Central company through its OData V4 web services at
 * <AosUri>/ODataV4/Company('<Company>')/<service>?tenant=<Tenant>, signing each request in with
 * the user name and web service access key (basic authentication). A table or field name is
 * turned into its service name the way the web services publish it: every run of characters
 * other than letters and digits becomes one underscore, and underscores at the ends are dropped
 * ("Table Metadata" -> Table_Metadata, "No." -> No). Tables are listed from the "Table Metadata"
 * system table and fields from the "Field" system table. ReleaseConnection closes the provider's
 * open connections.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.Models;
using MELMETIX.SSIS.CustomTasks.Models;

namespace MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.API
{
    public class D365BCDataProvider
    {
        private D365BCConnectionDetails connectionDetails;
        private readonly string connectionGroup = Guid.NewGuid().ToString();

        public D365BCDataProvider(D365BCConnectionDetails connectionDetails)
        {
            this.connectionDetails = connectionDetails;
        }

        /// <summary>
        /// Reads the company; refused credentials, an unknown company or an unreachable service
        /// give IsSuccess false.
        /// </summary>
        public ConnectResult Connect(D365BCConnectionDetails connectionDetails)
        {
            this.connectionDetails = connectionDetails;
            ConnectResult result = new ConnectResult();
            try
            {
                ServiceRequest.GetJson(CompanyUri("") + TenantOption(), Authorization(), connectionGroup);
                result.IsSuccess = true;
            }
            catch (Exception)
            {
                result.IsSuccess = false;
            }
            return result;
        }

        public void ReleaseConnection()
        {
            if (connectionDetails != null)
            {
                ServiceRequest.CloseConnections(connectionDetails.AosUri, connectionGroup);
            }
        }

        public D365BCTableInfo[] GetAllTables()
        {
            List<D365BCTableInfo> tables = new List<D365BCTableInfo>();
            DataTable rows = GetData("Table Metadata", new List<TableColumn>() { new TableColumn("ID"), new TableColumn("Name") }, 0, 0, new List<FilterCondition>());
            foreach (DataRow row in rows.Rows)
            {
                tables.Add(new D365BCTableInfo() { ID = Convert.ToInt32(row["ID"]), Name = Convert.ToString(row["Name"]) });
            }
            return tables.ToArray();
        }

        public List<TableColumn> GetTableColumns(string tableName)
        {
            List<TableColumn> fields = new List<TableColumn>() { new TableColumn("No."), new TableColumn("FieldName"), new TableColumn("Type"), new TableColumn("Len") };
            List<FilterCondition> filters = new List<FilterCondition>() { FilterCondition.CreateConstFilterCondition("TableName", "=", "'" + tableName.Replace("'", "''") + "'") };
            List<TableColumn> columns = new List<TableColumn>();
            foreach (DataRow row in GetData("Field", fields, 0, 0, filters).Rows)
            {
                TableColumn column = new TableColumn(Convert.ToString(row["FieldName"]));
                column.Id = Convert.ToInt32(row["No."]);
                column.Type = ClrTypeName(Convert.ToString(row["Type"]));
                column.StringLength = row["Len"] == DBNull.Value ? 0 : Convert.ToInt32(row["Len"]);
                columns.Add(column);
            }
            return columns;
        }

        /// <summary>
        /// Reads the rows meeting all filters into a table with one column per requested field,
        /// named as requested. top 0 reads all rows.
        /// </summary>
        public DataTable GetData(string tableName, List<TableColumn> columns, int top, int skip, List<FilterCondition> filters)
        {
            List<string> names = new List<string>();
            List<string> serviceNames = new List<string>();
            foreach (TableColumn column in columns)
            {
                names.Add(column.Name);
                serviceNames.Add(ServiceName(column.Name));
            }
            List<string[]> conditions = new List<string[]>();
            foreach (FilterCondition filter in filters)
            {
                conditions.Add(new string[] { ServiceName(filter.ColumnName), filter.Operator, filter.ColumnValue });
            }
            string url = CompanyUri("/" + ServiceName(tableName)) + TenantOption() + ServiceRequest.QueryOptions(serviceNames, conditions, top, skip);
            return ServiceRequest.ReadRows(url, Authorization(), connectionGroup, names, serviceNames);
        }

        private string CompanyUri(string path)
        {
            return connectionDetails.AosUri.TrimEnd('/') + "/ODataV4/Company('" + Uri.EscapeDataString(connectionDetails.Company.Replace("'", "''")) + "')" + path;
        }

        private string TenantOption()
        {
            return "?tenant=" + Uri.EscapeDataString(connectionDetails.Tenant ?? "");
        }

        private string Authorization()
        {
            return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(connectionDetails.Username + ":" + connectionDetails.Password));
        }

        private static string ServiceName(string name)
        {
            return Regex.Replace(name, "[^A-Za-z0-9]+", "_").Trim('_');
        }

        private static string ClrTypeName(string fieldType)
        {
            switch (fieldType)
            {
                case "Integer":
                    return "System.Int32";
                case "BigInteger":
                case "Duration":
                    return "System.Int64";
                case "Decimal":
                    return "System.Decimal";
                case "Boolean":
                    return "System.Boolean";
                case "Date":
                case "Time":
                case "DateTime":
                    return "System.DateTime";
                case "GUID":
                    return "System.Guid";
                case "BLOB":
                    return "System.Byte[]";
                default:
                    return "System.String";
            }
        }
    }
}
