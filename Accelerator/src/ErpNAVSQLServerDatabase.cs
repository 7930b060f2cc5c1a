/*
 * Reads table and column metadata from a NAV or Business Central database on SQL Server and keeps
 * every table it finds in the inherited Tables list, so repeated lookups skip the database. The
 * constructor sets up an ErpSqlServerDriver, reads the database collation and decides where object
 * metadata lives. For BC that is the NAV App Object Metadata and/or Application Object Metadata
 * table; otherwise it is a translated object table whose name may be overridden from
 * [$ndo$dbproperty]. Lookups by table id query that object table through ApplicationDatabase, add
 * the company prefix, rename characters with ReplaceInvalidCharacters, resolve BC app-id suffixes
 * with CheckActualTableName and finish in ReadTable. Most queries open the shared connection from
 * GetConnection and close it in a finally block, one query at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Data.OleDb;
using System.Data;

using Accelerator.Core;
using Accelerator.Core.ProductRename.Service.NAV;
using Accelerator.Drivers;
using Accelerator.Registry;

namespace Accelerator
{
    /// <summary>
    /// NAV-specific SQL Server database. Its object metadata can sit in a separate database given
    /// through ApplicationDatabase, and its name caches and identifier rules belong to each
    /// instance.
    /// </summary>
    public class ErpNAVSQLServerDatabase : ErpNAVDatabase
    {
        /// <summary>
        /// Characters the database's identifier settings mark as invalid, read lazily from
        /// [$ndo$dbproperty] by ReplaceInvalidCharacters.
        /// </summary>
        private string illegalCharacters = string.Empty;
        /// <summary>
        /// Set on the first ReplaceInvalidCharacters call, so the settings query runs at most once,
        /// even when it returns no row or fails.
        /// </summary>
        private bool identifiersChecked = false;
        /// <summary>
        /// App id that CheckActualTableName prefers when a BC table name exists with several
        /// $-suffixed variants.
        /// </summary>
        private string bcBaseApplicationID = "";
        /// <summary>
        /// Database that holds the object metadata; null means this instance plays that role, as
        /// the ApplicationDatabase getter shows.
        /// </summary>
        private ErpNAVSQLServerDatabase applicationDatabase = null;
        /// <summary>
        /// Every table name, filled by CheckActualTableName on first BC use and kept for the life
        /// of the instance, so tables created later are not seen.
        /// </summary>
        List<string> allTableNames = null;

        /// <summary>
        /// Identifier conversion rule read together with illegalCharacters; it decides which
        /// characters ReplaceInvalidCharacters swaps for underscores.
        /// </summary>
        private ConvertIdentifierRule convertidentifiers;

        public string BCBaseApplicationID { get =>  bcBaseApplicationID; set => bcBaseApplicationID = value; }

        public ErpNAVSQLServerDatabase(string Server, string Database, bool IntegratedSecurity, string UserName, string Password)
            : base(Server, Database, IntegratedSecurity, UserName, Password)
        {
            
            ErpSqlServerDriver erpDataDriver = new ErpSqlServerDriver();
            erpDataDriver.Server = Server;
            erpDataDriver.Database = Database;
            erpDataDriver.IntegratedSecurity = IntegratedSecurity;
            erpDataDriver.UserName = UserName;
            erpDataDriver.Password = Password;

            this.SetDriver(erpDataDriver);

            // The collation comes from DATABASEPROPERTYEX, with the database name embedded after
            // doubling single quotes. Any failure leaves collation null instead of stopping
            // construction.
            try
            {
                DbCommand sqlCmd = GetConnection().CreateCommand();
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.CommandText = string.Format("select DATABASEPROPERTYEX ( '{0}' , '{1}' ) as Collation", Database.Replace("'", "''"), "collation");
                GetConnection().Open();
                collation = (string)sqlCmd.ExecuteScalar();
            }
            catch
            {
                collation = null;
            }
            finally
            {
                GetConnection().Close();
            }

            // Records whether a BC metadata table was found; when one was, the legacy column
            // discovery at the end of the constructor is skipped.
            bool newMetadataTableExist = false;
            // During construction applicationDatabase is still null, so ApplicationDatabase
            // returns this. Every ApplicationDatabase.NavisionObjectTable assignment in the
            // constructor therefore updates this same object.
            this.NavisionObjectTable = new ERPNavisionNAVObjectTable();

            if (GlobalsRegistry.Product.Generation >= ERPGeneration.BC)
            {
                // Each BC metadata table is probed with a 'where 1=0' select: it returns no rows,
                // but its schema table proves the table and the three columns exist. A missing
                // table throws, the exception is caught, and that table is simply not added.
                List<string> metadataTables = new List<string>();
                DbCommand cmd = ApplicationDatabase.GetConnection().CreateCommand();
                cmd.CommandText = "select [Object ID],[Object Name],[Object Type] from [NAV App Object Metadata] where 1=0";
                cmd.CommandType = CommandType.Text;
                try
                {
                    ApplicationDatabase.GetConnection().Open();
                    DataTable t = cmd.ExecuteReader().GetSchemaTable();
                    if (t.Rows.Count>0)
                    {
                        newMetadataTableExist = true;
                        metadataTables.Add("NAV App Object Metadata");
                    }
                }
                catch { }
                finally { ApplicationDatabase.GetConnection().Close(); }

                cmd = ApplicationDatabase.GetConnection().CreateCommand();
                cmd.CommandText = "select [Object ID],[Object Name],[Object Type] from [Application Object Metadata] where 1=0";
                cmd.CommandType = CommandType.Text;
                try
                {
                    ApplicationDatabase.GetConnection().Open();
                    DataTable t = cmd.ExecuteReader().GetSchemaTable();
                    if (t.Rows.Count > 0)
                    {
                        newMetadataTableExist = true;
                        metadataTables.Add("Application Object Metadata");
                    }
                }
                catch { }
                finally { ApplicationDatabase.GetConnection().Close(); }
                // On a BC product with neither metadata table present, construction fails with the
                // exception in the else branch.
                if (metadataTables.Count > 0)
                {
                    //set application database and company NavisionObjectTable NavisionObjectName to true
                    this.NavisionObjectTable.IdValue = 1;//Table
                    this.NavisionObjectTable.IdColumnName = "Object ID";
                    this.NavisionObjectTable.NameColumnName = "Object Name";
                    this.NavisionObjectTable.TypeColumnName = "Object Type";
                    ApplicationDatabase.NavisionObjectTable.IdValue = 1;//Table
                    ApplicationDatabase.NavisionObjectTable.IdColumnName = "Object ID";
                    ApplicationDatabase.NavisionObjectTable.NameColumnName = "Object Name";
                    ApplicationDatabase.NavisionObjectTable.TypeColumnName = "Object Type";
                    // A single table is used by name. With both, the object table becomes a
                    // derived-table query, and IsQuery tells the id lookups not to wrap it in
                    // brackets.
                    if (metadataTables.Count == 1)
                    {
                        //Object ID, Object Name, Object type
                        this.NavisionObjectTable.Name = metadataTables[0];
                        ApplicationDatabase.NavisionObjectTable.Name = metadataTables[0];
                    }
                    else
                    {
                        //ugly union
                        string unionQuery = "";
                        // With both tables the result is '(select distinct ... from [NAV App
                        // Object Metadata] where [Object Type]=1 union select distinct ... from
                        // [Application Object Metadata] where [Object Type]=1) TMP'; union also
                        // drops rows that appear in both.
                        foreach (var item in metadataTables)
                        {
                            // The ' union ' separator is added only before the second and later
                            // selects.
                            unionQuery += unionQuery != "" ? " union " : "";
                            unionQuery += string.Format("select distinct [Object ID],[Object Type],[Object Name] from [{0}] where [Object Type]=1", item);
                        }
                        unionQuery = "(" + unionQuery + ") TMP";
                        this.NavisionObjectTable.Name = unionQuery;
                        this.NavisionObjectTable.IsQuery = true;
                        ApplicationDatabase.NavisionObjectTable.Name = unionQuery;
                        ApplicationDatabase.NavisionObjectTable.IsQuery = true;
                    }
                }
                else
                    throw new System.Exception("Metadata table(s) not found:\n\n[NAV App Object Metadata]\n[Application Object Metadata]");
            }

            // When no name was set above, the object table name comes from the translated solution
            // text NavisionSQLTableObject.
            if (string.IsNullOrEmpty(NavisionObjectTable.Name))
            {
                NavisionObjectTable.Name = Translator.TranslateSolution("NavisionSQLTableObject", new LangContext[1]);

                //override on 2010 and new DW that can have it placed in different Database
                if (GlobalsRegistry.Product.VersionName == "3.70" ||
                    GlobalsRegistry.Product.VersionName == "4.00" ||
                    GlobalsRegistry.Product.VersionName == "5.00" ||
                    GlobalsRegistry.Product.VersionName == "2009" ||
                    GlobalsRegistry.Product.Generation > ERPGeneration.Nav5)
                {
                    // The override is read only when [$ndo$dbproperty] exists and has an
                    // identifiers column. Unlike the BC probes, a failure of this query propagates
                    // out of the constructor.
                    if (ApplicationDatabase.ReadTable("$ndo$dbproperty") != null && ApplicationDatabase.ColumnExists("$ndo$dbproperty", "identifiers"))
                    {
                        try
                        {
                            DbCommand sqlCmd = ApplicationDatabase.GetConnection().CreateCommand();
                            sqlCmd.CommandType = CommandType.Text;
                            sqlCmd.CommandText = string.Format("select {0} from {1}",
                                "identifiers", "[$ndo$dbproperty]");

                            ApplicationDatabase.GetConnection().Open();
                            string identifiers = (string)sqlCmd.ExecuteScalar();
                            
                            // The name is taken from the identifiers text after the key
                            // 2000000001=, first in quoted form, then as an unquoted value ended
                            // by a comma. It is applied only when exactly one match is found.
                            Regex test = new Regex(".*2000000001=\"(.+?)\"");
                            MatchCollection myResults = test.Matches(identifiers);
                            if (myResults.Count == 0)
                            {
                                Regex myRegex = new Regex(".*2000000001=(.+?),");
                                myResults = myRegex.Matches(identifiers);
                            }
                            if (myResults.Count == 1 && myResults[0].Success)
                            {
                                ApplicationDatabase.NavisionObjectTable.Name = myResults[0].Groups[1].Value;
                            }
                        }
                        finally
                        {
                            ApplicationDatabase.GetConnection().Close();
                        }
                    }
                }
            }

            //if BC newnew doesn't exist, reading old ones
            if (!newMetadataTableExist && ApplicationDatabase.NavisionObjectTable != null && ApplicationDatabase.ReadTable(ApplicationDatabase.NavisionObjectTable.Name) != null)
            {
                DbCommand cmd = ApplicationDatabase.GetConnection().CreateCommand();
                cmd.CommandText = string.Format("select * from {0} where 1=0", TableAdoName(ApplicationDatabase.NavisionObjectTable.Name));
                cmd.CommandType = CommandType.Text;
                try
                {
                    ApplicationDatabase.GetConnection().Open();
                    DataTable t = cmd.ExecuteReader().GetSchemaTable();
                    if (t.Rows.Count > 0)
                    {
                        ApplicationDatabase.NavisionObjectTable.IdColumnName = t.Rows[3]["ColumnName"].ToString();
                        ApplicationDatabase.NavisionObjectTable.NameColumnName = t.Rows[4]["ColumnName"].ToString();
                        ApplicationDatabase.NavisionObjectTable.TypeColumnName = t.Rows[1]["ColumnName"].ToString();
                    }
                }
                finally { ApplicationDatabase.GetConnection().Close(); }
            }
        }

        /// <summary>
        /// Returns the separate metadata database when one was set, otherwise this instance.
        /// Object-id lookups and identifier settings are read through it.
        /// </summary>
        public ErpNAVSQLServerDatabase ApplicationDatabase
        {
            get
            {
                if (applicationDatabase != null)
                    return applicationDatabase;
                return this;
            }
            set
            {
                applicationDatabase = value;
            }
        }

        /// <summary>
        /// Lists names from the Tables schema restricted to type TABLE, in the order the provider
        /// returns them.
        /// </summary>
        public override List<string> GetTables(bool includeViews)
        {
            List<string> tables = new List<string>();
            DataTable dt = ExecuteSchemaQuery("Tables", null, null, null, "TABLE");
            foreach (DataRow r in dt.Rows)
            {
                string name = r["TABLE_NAME"].ToString();
                tables.Add(name);
            }

            return tables;
        }

        /// <summary>
        /// Maps a NAV table id and a SQL column position to a column name. It resolves the table
        /// through ReadTableById, gets its object id from sysobjects, then reads the name from
        /// syscolumns by colid. With no sysobjects match, id stays -1 and no name is found. Any
        /// exception, including an unresolved (null) table, yields an empty string.
        /// </summary>
        public string ColumnAdoNameByColId(int tableid, int columid, AcceleratorCompany company)
        {
            ErpTable table = ReadTableById(tableid, company);
            string columnName = string.Empty;

            try
            {
                DbCommand sqlCmd = GetConnection().CreateCommand();
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.CommandText = string.Format("select [id] from [sysobjects] where [name] = '{0}'", table.Name.Replace("'", "''"));

                GetConnection().Open();

                int id = -1;
                // With several matching rows the last id read wins.
                DbDataReader r = sqlCmd.ExecuteReader();
                while(r.Read())
                {
                    id = r.GetInt32(0);
                }

                // The reader still holds the connection, so it is closed before the second command
                // runs on it.
                GetConnection().Close();

                //Get the column name
                sqlCmd = GetConnection().CreateCommand();
                sqlCmd.CommandText = string.Format("select [name] from [syscolumns] where [id] = {0} and [colid] = {1}", id, columid);
                sqlCmd.CommandType = CommandType.Text;

                GetConnection().Open();

                DbDataReader reader = sqlCmd.ExecuteReader();
                while(reader.Read())
                {
                    columnName = reader.GetString(0);
                }
            }
            catch(Exception ex)
            {

            }
            finally
            {
                GetConnection().Close();
            }

            return columnName;
        }

        /// <summary>
        /// Returns the text inside the last bracket pair: for '[dbo].[Customer]', the last '[' is
        /// at index 6, so pos is 7 and the length is 16-7-1 = 8, giving 'Customer'. Such names must
        /// end with ']', because the last character is always dropped; names without '[' come back
        /// unchanged.
        /// </summary>
        private string ExtractTablename(string fullname)
        {
            string tablename = fullname;
            if (fullname.Contains("["))
            {
                int pos = fullname.LastIndexOf("[") + 1;
                tablename = fullname.Substring(pos, fullname.Length - pos - 1);
            }
            return tablename;
        }

        /// <summary>
        /// The same cache-then-schema lookup as ReadTable, but without company stripping,
        /// CheckActualTableName or the second attempt. A table found in the schema is added to
        /// Tables, and its columns are loaded only while Columns is empty.
        /// </summary>
        public ErpTable ReadTableHack(string TableName)
        {
            ErpTable table = null;
            foreach (ErpTable Table in this.Tables)
            {
                // Matching on NAVSQLcompanyTableNameLookup lets a BC name without its app-id
                // suffix hit a cached table.
                if (Table.Name == TableName || Table.NAVSQLcompanyTableNameLookup == TableName)
                {
                    table = Table;
                    break;
                }
            }

            if (table == null)
            {
                try
                {
                    this.GetConnection().Open();

                    TableName = ExtractTablename(TableName);

                    DbCommand sqlCmd = this.GetConnection().CreateCommand();
                    sqlCmd.CommandText = String.Format("select * from [{0}] where 1=0", TableName.Replace("]", "]]"));

                    // Schema restrictions are catalog, schema, table and type. Only the first row
                    // is used, views are ignored, and lookup failures are swallowed and leave
                    // table null.
                    DataTable t = this.GetConnection().GetSchema("Tables", new string[] { null, null, TableName, null });
                    if (t.Rows.Count > 0)
                    {
                        DataRow r = t.Rows[0];
                        if (r["TABLE_TYPE"].ToString() == "TABLE")
                        {
                            table = new ErpTable();
                            table.Catalog = r["TABLE_CATALOG"].ToString();
                            table.Schema = r["TABLE_SCHEMA"].ToString();
                            table.Name = r["TABLE_NAME"].ToString();
                            table.LogicalName = ErpLogicalName(table.Name);
                            table.NAVSQLcompanyTableNameLookup = companyTableNameLookup(table.Name);
                            this.Tables.Add(table);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    this.GetConnection().Close();
                }
            }

            // Column load failures are not caught and reach the caller, though the connection is
            // still closed.
            if (table != null && table.Columns.Count == 0)
            {
                try
                {
                    this.GetConnection().Open();
                    DataTable schema = this.GetConnection().GetSchema("Columns", new string[] { null, null, table.Name, null });
                    foreach (DataRow r in schema.Rows)
                    {
                        ErpSourceColumn col = new ErpSourceColumn();
                        col.Name = r["COLUMN_NAME"].ToString();
                        col.BaseName = r["COLUMN_NAME"].ToString();
                        // SqlColId is the 1-based position of the row in the schema result (the
                        // third row gets 3); it is not read from the database.
                        col.SqlColId = schema.Rows.IndexOf(r) + 1;
                        // DATA_TYPE holds the OLE DB type code, which is turned into its enum name
                        // and parsed back to OleDbType. ConvertOleDbType then maps it, with
                        // precision, scale and length (0 when DBNull), to the column DataType.
                        OleDbType type = (OleDbType)Enum.Parse(typeof(OleDbType), System.Enum.GetName(typeof(OleDbType), r["DATA_TYPE"]), true);
                        int precision = r["NUMERIC_PRECISION"] is DBNull ? 0 : Convert.ToInt32(r["NUMERIC_PRECISION"]);
                        int scale = r["NUMERIC_SCALE"] is DBNull ? 0 : Convert.ToInt32(r["NUMERIC_SCALE"]);
                        int length = r["CHARACTER_MAXIMUM_LENGTH"] is DBNull ? 0 : Convert.ToInt32(r["CHARACTER_MAXIMUM_LENGTH"]);
                        col.DataType = ConvertOleDbType(type, precision, scale, length);

                        table.Columns.Add(col);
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
        /// Checks a column name on the table resolved by id, which ReadTable loads with its columns
        /// when it is not yet cached.
        /// </summary>
        public bool ColumnExistsByName(int tableid, string columnname, AcceleratorCompany company)
        {
            ErpTable table = ReadTableById(tableid, company);
            return table.ColumnExist(columnname);
        }

        /// <summary>
        /// Finds a table by physical name, by its suffix-less NAVSQLcompanyTableNameLookup, or by
        /// the company-stripped name. Only on a miss is the database queried, and the result is
        /// cached in Tables together with its columns.
        /// </summary>
        public override ErpTable ReadTable(string TableName)
        {
            string strippedTableName = CompanyRegistry.Instance.StripCompanyName(TableName);
            ErpTable table = null;
            foreach (ErpTable Table in this.Tables)
            {
                if (Table.Name == TableName || Table.NAVSQLcompanyTableNameLookup == TableName || Table.Name == strippedTableName)
                {
                    table = Table;
                    break;
                }
            }
            
             if (table == null)
            {
                try
                {
                    // Brackets are removed, then on BC the name is widened to its actual app-id
                    // form, e.g. 'Company$Customer' may become 'Company$Customer$<app id>'.
                    TableName = ExtractTablename(TableName);
                    TableName = CheckActualTableName(TableName);

                    this.GetConnection().Open();

                    // Failures in this lookup are swallowed and leave table null; column load
                    // failures further down are not caught.
                    DataTable schElem = this.GetConnection().GetSchema("Tables", new string[] { null, null, TableName, null });

                    //if not found lets check without extensions as this case happen in BC extensions
                    if (schElem.Rows.Count > 0)
                    {
                        DataRow r = schElem.Rows[0];
                        if (r["TABLE_TYPE"].ToString() == "TABLE")
                        {
                            table = new ErpTable();
                            table.Catalog = r["TABLE_CATALOG"].ToString();
                            table.Schema = r["TABLE_SCHEMA"].ToString();
                            // Both derived names are stored so that later cache lookups can match
                            // on the logical or suffix-less form.
                            table.Name = r["TABLE_NAME"].ToString();
                            table.LogicalName = ErpLogicalName(table.Name);
                            table.NAVSQLcompanyTableNameLookup = companyTableNameLookup(table.Name);
                            this.Tables.Add(table);
                        }
                    }
                    else
                    {
                        // Second try with the company-stripped name, which was taken from the
                        // original argument before ExtractTablename and CheckActualTableName.
                        schElem = this.GetConnection().GetSchema("Tables", new string[] { null, null, strippedTableName, null });

                        if (schElem.Rows.Count > 0)
                        {
                            DataRow r = schElem.Rows[0];
                            if (r["TABLE_TYPE"].ToString() == "TABLE")
                            {
                                table = new ErpTable();
                                table.Catalog = r["TABLE_CATALOG"].ToString();
                                table.Schema = r["TABLE_SCHEMA"].ToString();
                                table.Name = r["TABLE_NAME"].ToString();
                                table.LogicalName = ErpLogicalName(table.Name);
                                table.NAVSQLcompanyTableNameLookup = companyTableNameLookup(table.Name);
                                this.Tables.Add(table);
                            }
                        }
                    }
                }
                catch (Exception ex) { }
                finally
                {
                    this.GetConnection().Close();
                }
            }

            // Columns are loaded only while the list is empty, so a cached table is read from the
            // schema once.
            if (table != null && table.Columns.Count == 0)
            {
                try
                {
                    this.GetConnection().Open();
                    DataTable schema = this.GetConnection().GetSchema("Columns", new string[] { null, null, table.Name, null });
                    foreach (DataRow r in schema.Rows)
                    {
                        ErpSourceColumn col = new ErpSourceColumn();
                        col.Name = r["COLUMN_NAME"].ToString();
                        col.BaseName = r["COLUMN_NAME"].ToString();
                        col.SqlColId = schema.Rows.IndexOf(r) + 1;
                        OleDbType type = (OleDbType)Enum.Parse(typeof(OleDbType), System.Enum.GetName(typeof(OleDbType), r["DATA_TYPE"]), true);
                        int precision = r["NUMERIC_PRECISION"] is DBNull ? 0 : Convert.ToInt32(r["NUMERIC_PRECISION"]);
                        int scale = r["NUMERIC_SCALE"] is DBNull ? 0 : Convert.ToInt32(r["NUMERIC_SCALE"]);
                        int length = r["CHARACTER_MAXIMUM_LENGTH"] is DBNull ? 0 : Convert.ToInt32(r["CHARACTER_MAXIMUM_LENGTH"]);
                        col.DataType = ConvertOleDbType(type, precision, scale, length);

                        table.Columns.Add(col);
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
        /// Resolves a NAV table id to a physical table name. A cached table with that Id wins;
        /// otherwise the object table is queried through ApplicationDatabase and the name is
        /// normalised and resolved. The id is not stored on the table, and null is returned when no
        /// object row is found.
        /// </summary>
        public override string ReadTableNameById(int tableId, AcceleratorCompany company)
        {
            string name = null;
            foreach (ErpTable Table in this.Tables)
            {
                if (Table.Id == tableId)
                {
                    name = Table.Name;
                    break;
                }
            }

            if (name == null)
            {
                string tableName = "";
                try
                {
                    ApplicationDatabase.GetConnection().Open();

                    DbCommand cmd = ApplicationDatabase.GetConnection().CreateCommand();
                    cmd.Connection = ApplicationDatabase.GetConnection();
                    // A query-type object table is already '(...) TMP' and must not be bracketed.
                    // With the BC settings and id 18 the command is: select [Object Name] from
                    // [NAV App Object Metadata] where [Object Type] = 1 and [Object ID] = 18.
                    string tableOrQuery = (ApplicationDatabase.NavisionObjectTable.IsQuery) ? ApplicationDatabase.NavisionObjectTable.Name : ("[" + ApplicationDatabase.NavisionObjectTable.Name + "]");
                    cmd.CommandText = string.Format(
                        "select [{0}] from {1} where [{2}] = {5} and [{3}] = {4}",
                        ApplicationDatabase.NavisionObjectTable.NameColumnName, tableOrQuery, ApplicationDatabase.NavisionObjectTable.TypeColumnName, ApplicationDatabase.NavisionObjectTable.IdColumnName,
                        tableId, ApplicationDatabase.NavisionObjectTable.IdValue.ToString()/*ErpObjectValue.Table*/);

                    cmd.CommandType = CommandType.Text;

                    DbDataReader r = cmd.ExecuteReader();
                    // If several rows match, the last one read decides the name; with a company,
                    // 'Customer' becomes '<company name>$Customer'.
                    while (r.Read())
                    {
                        if (company == null)
                        {
                            tableName = r.GetString(0);
                        }
                        else
                        {
                            //when called from npxml, company is null. Otherwise table name needs company begin added before translation.
                            tableName = company.Name + "$" + r.GetString(0);
                        }
                    }
                }
                finally
                {
                    ApplicationDatabase.GetConnection().Close();
                }

                // The name is cleaned with the metadata database's identifier rules and, on BC,
                // given its app-id suffix before ReadTable. If ReadTable finds nothing, the
                // computed name is still returned.
                if (!string.IsNullOrEmpty(tableName))
                {
                    tableName = ApplicationDatabase.ReplaceInvalidCharacters(tableName, false);
                    tableName = CheckActualTableName(tableName);

                    ErpTable table = this.ReadTable(tableName);
                    if (table == null)
                    {
                        name = tableName;
                    }
                    else
                        name = table.Name;
                }
            }

            return name;
        }

        /// <summary>
        /// BC only: returns partTableName$bcBaseApplicationID when that table exists, otherwise the
        /// first table whose name starts with partTableName$, otherwise the input unchanged.
        /// Example: 'Customer' with tables 'Customer$a1' and 'Customer$b2' and app id 'b2' gives
        /// 'Customer$b2'; with any other app id it gives whichever of the two comes first in
        /// GetTables order.
        /// </summary>
        private string CheckActualTableName(string partTableName)
        {
            if (GlobalsRegistry.Product.Generation < ERPGeneration.BC)
                return partTableName;

            if (string.IsNullOrEmpty(partTableName)) return partTableName;

            if (allTableNames == null)
            {
                allTableNames = GetTables(false);
            }

            if (allTableNames.Contains(partTableName + "$" + this.bcBaseApplicationID)) return partTableName + "$" + this.bcBaseApplicationID;

            foreach (string item in allTableNames)
            {
                if (item.StartsWith(partTableName + "$"))
                {
                    return item;
                }
            }

            return partTableName;
        }

        /// <summary>
        /// Works like ReadTableNameById but returns the ErpTable itself. When no object row
        /// matched, ReadTable is called with an empty name.
        /// </summary>
        public override ErpTable ReadTableById(int tableId, AcceleratorCompany company)
        {
            ErpTable table = null;
            foreach (ErpTable Table in this.Tables)
            {
                if (Table.Id == tableId)
                {
                    table = Table;
                    break;
                }
            }

            if (table == null)
            {
                string tableName = "";
                try
                {
                    ApplicationDatabase.GetConnection().Open();

                    DbCommand cmd = ApplicationDatabase.GetConnection().CreateCommand();
                    cmd.Connection = ApplicationDatabase.GetConnection();
                    string tableOrQuery = (ApplicationDatabase.NavisionObjectTable.IsQuery) ? ApplicationDatabase.NavisionObjectTable.Name : ("[" + ApplicationDatabase.NavisionObjectTable.Name + "]");
                    cmd.CommandText = string.Format(
                        "select [{0}] from {1} where [{2}] = {5} and [{3}] = {4}",
                        ApplicationDatabase.NavisionObjectTable.NameColumnName, tableOrQuery, ApplicationDatabase.NavisionObjectTable.TypeColumnName, ApplicationDatabase.NavisionObjectTable.IdColumnName,
                        tableId, ApplicationDatabase.NavisionObjectTable.IdValue.ToString()/*ErpObjectValue.Table*/
                        );
                    cmd.CommandType = CommandType.Text;

                    DbDataReader r = cmd.ExecuteReader();
                    while(r.Read())
                    {
                        if (company == null)
                            tableName = r.GetString(0);
                        else
                            //when called from npxml, company is null. Otherwise table name needs company begin added before translation.
                            tableName = company.Name + "$" + r.GetString(0);
                    }
                }
                finally
                {
                    ApplicationDatabase.GetConnection().Close();
                }

                tableName = ApplicationDatabase.ReplaceInvalidCharacters(tableName, false);
                table = this.ReadTable(tableName);
                if (table != null)
                {
                    // Storing the id is what lets the cache loop above answer the next call for
                    // this id; names found through ReadTableNameById are not tagged this way.
                    table.Id = tableId;
                }
            }

            return table;
        }

        private void LoadInvalidCharacters()
        {
        }

        /// <summary>
        /// Maps the numeric convertidentifiers setting: 1 gives ConvertAll, 2 gives
        /// ConvertTableKeepColumn, and any other value gives DontConvert.
        /// </summary>
        private ConvertIdentifierRule GetRule(int id)
        {
            ConvertIdentifierRule rule = ConvertIdentifierRule.DontConvert;
            if (id == 1)
                rule = ConvertIdentifierRule.ConvertAll;
            else
                if (id == 2) rule = ConvertIdentifierRule.ConvertTableKeepColumn;
            return rule;
        }

        /// <summary>
        /// Turns a NAV object name into its SQL identifier form by replacing characters with '_'.
        /// Which characters depends on the database platform, the identifier settings in
        /// [$ndo$dbproperty] and the product version; column selects the rules for column names
        /// instead of table names.
        /// </summary>
        public string ReplaceInvalidCharacters(string text, bool column)
        {
            string value = text;
            PlatformRegistry pr = PlatformRegistry.Instance;

            if (pr.DatabasePlatform == ErpDatabasePlatform.SqlServer)
            {
                // Settings are read once from the metadata database. The flag is set before the
                // query, so a failing or empty query is not retried.
                if ((illegalCharacters == string.Empty) && (!identifiersChecked))
                {
                    identifiersChecked = true;
                    DataTable props = ApplicationDatabase.Driver.ExecuteSQL("SELECT convertidentifiers, invalididentifierchars FROM [$ndo$dbproperty]", Int32.MaxValue);
                    if ((props != null) && (props.Rows.Count > 0))
                    {
                        DataRow r = props.Rows[0];
                        int i = System.Convert.ToInt32(r[0]);
                        convertidentifiers = GetRule(i);
                        illegalCharacters = r[1].ToString();
                    }
                }

                {
                    // ConvertAll replaces each invalid character in turn: with invalid characters
                    // '.' and '/', 'Sales/Purch. Line' becomes 'Sales_Purch_ Line'.
                    if (convertidentifiers == ConvertIdentifierRule.ConvertAll)
                    {
                        foreach (char c in illegalCharacters.ToCharArray())
                        {
                            value = value.Replace(c, '_');
                        }
                    }
                    else if (convertidentifiers == ConvertIdentifierRule.ConvertTableKeepColumn)
                    {
                        // Under ConvertTableKeepColumn only table names change: single quotes,
                        // double quotes and dots become '_', while column names stay as they are.
                        if (column == false)
                        {
                            value = value.Replace("'", "_");
                            value = value.Replace("\"", "_");
                            if (!column)
                            {
                                value = value.Replace(".", "_");
                            }
                        }
                    }
                }

                //added for 3.01 and 3.10
                if ((GlobalsRegistry.Product.VersionName == "3.01") ||
                    (GlobalsRegistry.Product.VersionName == "3.10"))
                {
                    // These versions apply the same replacements whatever the stored rule is,
                    // replacing dots only in table names.
                    value = value.Replace("'", "_");
                    value = value.Replace("\"", "_");

                    if (!column)
                    {
                        value = value.Replace(".", "_");
                    }
                }

                // Version 2.60 additionally replaces only double quotes here.
                if (GlobalsRegistry.Product.VersionName == "2.60")
                {
                    value = value.Replace("\"", "_");
                }
            }
            else if (pr.DatabasePlatform == ErpDatabasePlatform.D365BCCloud)
            {
                // D365BCCloud ignores the stored settings: 'Sales Header' becomes 'Sales_Header'.
                value = value.Replace(" ", "_");
                value = value.Replace(".", "_");
                value = value.Replace("/", "_");
            }
            else
            {
                // On other platforms single quotes are always replaced; dots are replaced except
                // on 2.60, and slashes except on 2.60, 3.01 and 3.10.
                value = value.Replace("'", "_");

                if (GlobalsRegistry.Product.VersionName != "2.60")
                {
                    value = value.Replace(".", "_");
                    if ((GlobalsRegistry.Product.VersionName != "3.01") && (GlobalsRegistry.Product.VersionName != "3.10")) value = value.Replace("/", "_");
                }
            }

            return value;
        }

        /// <summary>
        /// Derives the logical table name. On BC with one '$', the part before it is kept
        /// ('Customer$app' gives 'Customer'); with several, the part between the first and last '$'
        /// is kept ('Company$Customer$app' gives 'Customer'). Before BC, every occurrence of the
        /// first registered company's safe name plus '$' is removed. Null gives an empty string.
        /// </summary>
        public string ErpLogicalName(string tableName)
        {
            if (tableName != null)
            {
                if (GlobalsRegistry.Product.Generation >= ERPGeneration.BC)
                {
                    if (tableName.IndexOf("$") >= 0 && tableName.IndexOf("$") == tableName.LastIndexOf("$"))
                        return tableName.Substring(0, tableName.IndexOf("$"));
                    return tableName.Substring(tableName.IndexOf("$") + 1, tableName.LastIndexOf("$") - tableName.IndexOf("$") - 1);
                }
                else
                {
                    string safeCompanyName = RenameHelper.MakeSafeName(CompanyRegistry.Instance.Companies[0], CompanyRegistry.Instance.Companies[0].Name, false);
                    return tableName.Replace(safeCompanyName + "$", "");
                }
            }
            return "";
        }

        /// <summary>
        /// On BC the name is cut at its last '$', dropping the app-id suffix
        /// ('Company$Customer$app' gives 'Company$Customer'). Earlier generations keep the name
        /// unchanged, and null gives an empty string.
        /// </summary>
        public string companyTableNameLookup(string tableName)
        {
            if (tableName != null)
            {
                if (GlobalsRegistry.Product.Generation >= ERPGeneration.BC)
                    return tableName.Substring(0, tableName.LastIndexOf("$"));
                return tableName;
            }
            return "";
        }
    }
}
