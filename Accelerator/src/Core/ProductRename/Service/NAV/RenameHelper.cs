/*
 * Translates table and column names between the W1 names used in transfer models and the names in
 * a company's database. It relies on the ID tables from NavisionIDService and on platform-specific
 * name cleaning. Column translation first finds the table's ID entry, then asks the company
 * database for the column's current name by ID, or checks that the name exists. When no ID entry
 * exists, it reads the table directly from SQL Server. MakeSafeName and MakeODBCName supply the
 * character replacement that every comparison depends on.
 */
using System;
using System.Text.RegularExpressions;

using Accelerator.ERP_Database.Specific;
using Accelerator.Registry;
using Accelerator.Data;

namespace Accelerator.Core.ProductRename.Service.NAV
{
    public class RenameHelper
    {
        /// <summary>
        /// Returns the column's name in the company's table, or null when the table or column
        /// cannot be found. D365BCCloud names come back as the database returns them; others pass
        /// through MakeSafeName in column mode.
        /// </summary>
        public static string FindTranslatedNavisionColumnName(AcceleratorCompany company, string tablename, string columnName)
        {
            tablename = MakeSafeName(company, tablename, false);
            columnName = MakeSafeName(company, columnName, true);

            string tableNameForLookup = string.Empty;
            // The company prefix is stripped at the last '$', together with any brackets, so
            // "[Acme$Customer]" becomes "Customer". A name without '$' is used as is.
            if (tablename.StartsWith("["))
            {
                tableNameForLookup = Regex.Replace(tablename, @"\[(?<company>.+)\$(?<tablename>.+)]", "${tablename}");
            }
            else
            {
                tableNameForLookup = Regex.Replace(tablename, @"(?<company>.+)\$(?<tablename>.+)", "${tablename}");
            }

            NavisionIdTable navIdTable = NavisionIDService.Instance.FindNavisionIdTableFromW1Name(company, tableNameForLookup);
            if (navIdTable != null) 
            {
                NavisionIDColumn column = navIdTable.FindColumnFromW1Name(company, MakeSafeName(company, columnName, true));
                string name = string.Empty;
                if (column == null) // if we can't find the column, we need to find the table so we can search it for a column that contains the dimension id
                {
                    // On SQL Server with column identifiers off, the name is still accepted if the
                    // company table really has a column by that name; every other platform yields
                    // an empty name here.
                    if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.SqlServer && GlobalsRegistry.SqlUseColumnIdentifier == false)
                    {
                        string cname = MakeSafeName(company, company.Name, false);
                        if (company.ErpDatabase.ColumnExists(string.Format("{0}${1}", cname, tableNameForLookup), columnName))
                            name = columnName;
                        else
                            name = "";
                    }
                    else name = "";
                }
                else if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.SqlServer)
                {
                    // With SqlUseColumnIdentifier on, the name is read by table ID and SQL column
                    // ID. Otherwise the given name is kept only if the company table has it.
                    if (GlobalsRegistry.SqlUseColumnIdentifier == true)
                    {
                        name = ((ErpNAVSQLServerDatabase)company.ErpDatabase).ColumnNameById(navIdTable.Id, column.SqlColumnId, company);
                    }
                    else
                    {
                        string cname = MakeSafeName(company, company.Name, false);
                        if (company.ErpDatabase.ColumnExists(string.Format("{0}${1}", cname, tableNameForLookup), columnName))
                            name = columnName;
                        else
                            name = "";
                    }
                }
                else if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.D365BCCloud)
                {
                    // D365BCCloud, and the native database in the last branch, look the name up by
                    // the column's ID rather than its SQL column ID.
                    name = ((ErpD365BCDatabase)company.ErpDatabase).ColumnNameById(navIdTable.Id, column.Id, company);
                }
                else
                {
                    name = ((ErpNAVNativeDatabase)company.ErpDatabase).ColumnNameById(navIdTable.Id, column.Id, company);
                }

                // An empty name from any branch means the column is not there, and it is reported
                // as null.
                if (name != "")
                {
                    if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.D365BCCloud)
                        return name;
                    else
                        return MakeSafeName(company, name, true);
                }
                else
                    return null;
            }
            else // Not found by ID: read the table from the SQL Server database
            {
                // Only a SQL Server database can be searched without an ID entry; any other
                // database type gives null.
                ErpNAVSQLServerDatabase sqlDatabase = company.ErpDatabase as ErpNAVSQLServerDatabase;
                if (sqlDatabase == null)
                    return null;
                // The table is read as company$table, e.g. "Acme$Customer", and its column is
                // looked up by the safe column name.
                ErpTable tmptable = sqlDatabase.ReadTable(MakeSafeName(company, company.Name + "$" + tableNameForLookup, false));
                if (tmptable != null)
                {
                    ErpColumn col = tmptable.FindColumn(MakeSafeName(company, columnName, true));
                    if (col != null)
                        return col.Name;
                    else
                        return null;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Changes names only when the global data object is DynamicsNAVAcceleratorData. SQL Server
        /// databases use their own invalid-character replacement, where the column flag selects the
        /// column rules. ErpD365BCDatabase uses MakeODBCName instead. In every other case the name
        /// is returned unchanged.
        /// </summary>
        public static string MakeSafeName(AcceleratorCompany company, string oldname, bool column = false)
        {
            string newname = oldname;
            if (GlobalsRegistry.Data is DynamicsNAVAcceleratorData)
            {
                if (company.ErpDatabase is ErpNAVSQLServerDatabase)
                {
                    newname = ((ErpNAVSQLServerDatabase)company.ErpDatabase).ReplaceInvalidCharacters(oldname, column);
                }
                if (company.ErpDatabase is ErpD365BCDatabase)
                {
                    newname = MakeODBCName(oldname);
                }
            }
            return newname;
        }

        

        /// <summary>
        /// Replaces characters depending on the platform. On Cside, spaces and dots become '_'
        /// unless the product is "financials" with neither ODBC force flag set. On D365BCCloud,
        /// slashes and percent signs are replaced too. For example, "G/L Entry" becomes "G_L_Entry"
        /// on D365BCCloud but "G/L_Entry" on Cside.
        /// </summary>
        public static string MakeODBCName(string inputName)
        {
            string newname = inputName;
            if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.Cside && (GlobalsRegistry.Product.Id != "financials" || AcceleratorRegistry.Instance.ForceNODBC || AcceleratorRegistry.Instance.ForceDODBC))
            {

                newname = inputName.Replace(" ", "_");
                newname = newname.Replace(".", "_");
            }
            else if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.D365BCCloud)
            {
                newname = inputName.Replace(" ", "_");
                newname = newname.Replace(".", "_");
                newname = newname.Replace("/", "_");
                newname = newname.Replace("%", "_");
            }
            return newname;
        }

    }
}
