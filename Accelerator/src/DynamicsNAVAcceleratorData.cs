/*
 * Serves NAV-style ERP sources. It cleans table, column and file names, maps a table name or id to
 * the name stored for a company, recognises a database by its $ndo$dbproperty table, and lists
 * companies. The database class is chosen from PlatformRegistry's platform: SQL Server,
 * D365BCCloud, or otherwise the native class. The name lookups cast the company's ErpDatabase to
 * that class. ReadCompanies fills the shared CompanyRegistry, while ReadSqlServerCompanies clears
 * it and returns its results in a separate list.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Data.SqlClient;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using Accelerator.Core.ProductRename.Service.NAV;
using Accelerator.Registry;
using Accelerator.ERP_Database.Specific;
using System.Data.OleDb;
namespace Accelerator
{
    public class DynamicsNAVAcceleratorData : AcceleratorData
    {
        /// <summary>
        /// A null company returns the name unchanged; otherwise the static overload does the work
        /// with the company's database.
        /// </summary>
        public string MakeSafeName(string oldname, AcceleratorCompany company, bool column)
        {

            string result = oldname;
            if (company != null)
                result = MakeSafeName(oldname, company.ErpDatabase, column);

            return result;
        }
        /// <summary>
        /// Cleaning applies only for version names 3.60, 3.70, 4.00, 5.00 and 2009, or for a
        /// generation above Nav5. It also applies only when the database is an
        /// ErpNAVSQLServerDatabase, whose ReplaceInvalidCharacters receives the column flag. In
        /// every other case the name is returned as given.
        /// </summary>
        public static string MakeSafeName(string oldname, ErpDatabase database, bool column)
        {
            string result = oldname;
            if (GlobalsRegistry.Product.VersionName == "3.60" || GlobalsRegistry.Product.VersionName == "3.70" || GlobalsRegistry.Product.VersionName == "4.00"  || GlobalsRegistry.Product.VersionName == "5.00" || GlobalsRegistry.Product.VersionName == "2009" || GlobalsRegistry.Product.Generation > ERPGeneration.Nav5)
            {
                if (database is ErpNAVSQLServerDatabase)
                    result = ((ErpNAVSQLServerDatabase)database).ReplaceInvalidCharacters(oldname, column);
            }
            return result;
        }

        /// <summary>
        /// Replaces each of 24 punctuation characters with an underscore and keeps everything else,
        /// including spaces. For example, "Sales (2).xls" becomes "Sales _2__xls". A null argument
        /// throws NullReferenceException on the first Replace.
        /// </summary>
        public static string MakeSafeFilename(string oldname)
        {
            oldname = oldname.Replace('.', '_');
            oldname = oldname.Replace(',', '_');
            oldname = oldname.Replace(';', '_');
            oldname = oldname.Replace('\'', '_');
            oldname = oldname.Replace('`', '_');
            oldname = oldname.Replace(':', '_');
            oldname = oldname.Replace('/', '_');
            oldname = oldname.Replace('\\', '_');
            oldname = oldname.Replace('*', '_');
            oldname = oldname.Replace('|', '_');
            oldname = oldname.Replace('?', '_');
            oldname = oldname.Replace('"', '_');
            oldname = oldname.Replace('&', '_');
            oldname = oldname.Replace('%', '_');
            oldname = oldname.Replace('$', '_');
            oldname = oldname.Replace('!', '_');
            oldname = oldname.Replace('+', '_');
            oldname = oldname.Replace('=', '_');
            oldname = oldname.Replace('(', '_');
            oldname = oldname.Replace(')', '_');
            oldname = oldname.Replace('[', '_');
            oldname = oldname.Replace(']', '_');
            oldname = oldname.Replace('{', '_');
            oldname = oldname.Replace('}', '_');

            return oldname;
        }

        /// <summary>
        /// Maps the W1 name to a NavisionIdTable, then reads that table's id from the named
        /// company's database and returns the stored name. If the read returns null, the trimmed
        /// input is returned instead.
        /// </summary>
        public string FindTranslatedNavisionTableName(string originalCompanyname, string tablename)
        {
            AcceleratorCompany ac = CompanyRegistry.Instance.FindCompany(originalCompanyname);
            NavisionIdTable navTable = null;
            if (tablename.Contains("$"))
            {
                // Keeps only the part after the last $ in a bracketed name, because the company
                // group is greedy. For example, "[Co$Customer]" gives "Customer" and "[A$B$C]"
                // gives "C". Text that does not match the pattern passes through unchanged.
                string tableLastName = Regex.Replace(tablename, @"\[(?<company>.+)\$(?<tablename>.+)]", "${tablename}");
                navTable = NavisionIDService.Instance.FindNavisionIdTableFromW1Name(ac, tableLastName);
            }
            else
            {
                navTable = NavisionIDService.Instance.FindNavisionIdTableFromW1Name(ac, tablename);
            }
            // Trimming happens after the lookup, so it affects only the fallback return value.
            tablename = tablename.Trim();
            // Every platform other than SQL Server and D365BCCloud is treated as native. The cast
            // throws if the company's ErpDatabase is of another class.
            var table = PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.SqlServer
                ? ((ErpNAVSQLServerDatabase) ac.ErpDatabase).ReadTableById(navTable.Id, ac)
                : PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.D365BCCloud ?
                  ((ERP_Database.Specific.ErpD365BCDatabase)ac.ErpDatabase).ReadTableById(navTable.Id, ac)
                : ((ErpNAVNativeDatabase) ac.ErpDatabase).ReadTableById(navTable.Id, ac);

            if (table == null)
            {
                return tablename;
            }
            else
            {
                return table.Name;
            }
        }

        /// <summary>
        /// The D365BCCloud and native paths return null for a missing table. The SQL Server path
        /// returns whatever ReadTableNameById gives.
        /// </summary>
        public string FindTranslatedNavisionTableNameById(AcceleratorCompany company, int tableid)
        {
            string tablename;
            if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.SqlServer)
                tablename = ((ErpNAVSQLServerDatabase)company.ErpDatabase).ReadTableNameById(tableid, company);
            else if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.D365BCCloud)
            {
                ErpTable erpTable = ((ERP_Database.Specific.ErpD365BCDatabase)company.ErpDatabase).ReadTableById(tableid, company);
                tablename = erpTable == null ? null : erpTable.Name;
            }

            else
            {
                ErpTable erpTable = ((ErpNAVNativeDatabase)company.ErpDatabase).ReadTableById(tableid, company);
                tablename = erpTable == null ? null : erpTable.Name;
            }
            return tablename;
        }

        public override bool CheckDatabase(ErpDatabase sourceDatabase)
        {
            return sourceDatabase.ReadTable("$ndo$dbproperty") != null;
        }

        /// <summary>
        /// Clears CompanyRegistry and refills it with companies bound to a new database object for
        /// the given connection. The company table and its name column are resolved by id: table
        /// 2000000006, column 2. Companies go straight into the Companies list rather than through
        /// AddCompany. The connection is closed in every case, and any exception is rethrown.
        /// </summary>
        public override void ReadCompanies(string Server, string Database, bool IntegratedSecurity, string UserName, string Password)
        {
            ErpDatabase erpDb = null;
            try
            {
                CompanyRegistry.Instance.Companies.Clear();
                if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.SqlServer)
                {
                    erpDb = new ErpNAVSQLServerDatabase(Server, Database, IntegratedSecurity, UserName, Password);
                }
                else
                {
                    erpDb = new ErpNAVNativeDatabase(Server, Database, IntegratedSecurity, UserName, Password);
                }

                System.Data.Common.DbCommand dbCommand = new OleDbCommand();

                dbCommand.Connection = erpDb.GetConnection();
                dbCommand.CommandTimeout = 0;
                dbCommand.CommandType = CommandType.Text;
                string tableName = ((ErpNAVDatabase)erpDb).TableAdoNameById(2000000006, null);
                string columnName = "";

                // From the BC generation on, an empty table name falls back to table Company with
                // column Name.
                if (GlobalsRegistry.Product.Generation >= ERPGeneration.BC && tableName == "")
                {
                    tableName = "Company";
                    columnName = "Name";
                }
                else
                {
                    columnName = ((ErpNAVDatabase)erpDb).ColumnAdoNameById(2000000006, 2, null);
                }
                DataTable companies = erpDb.ExecuteSql(
                    string.Format("select {0} from {1} order by {0}",
                                          columnName,//0
                                          tableName));//1
                // Rows arrive sorted by name and get Ids 0, 1, 2 in that order.
                int id = 0;
                foreach (DataRow companyReader in companies.Rows)
                {
                    AcceleratorCompany company = new AcceleratorCompany(erpDb);
                    // The cast requires a string; a NULL name raises InvalidCastException.
                    company.Name = (string)companyReader.ItemArray[0];
                    company.Id = id;
                    CompanyRegistry.Instance.Companies.Add(company);
                    id++;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (erpDb != null && erpDb.GetConnection() != null)
                    erpDb.GetConnection().Close();
            }
        }
        /// <summary>
        /// Lists companies from a NAV SQL Server source and can resolve the company table name
        /// through a separate application database. When applicationDatabase is null, the source
        /// serves both roles. CompanyRegistry is cleared but not refilled; the companies are only
        /// returned. Any exception is swallowed, so the result holds whatever was read before the
        /// failure, possibly nothing.
        /// </summary>
        public List<AcceleratorCompany> ReadSqlServerCompanies(ErpSqlServerDatabase sourceDatabase, ErpSqlServerDatabase applicationDatabase)
        {
            List<AcceleratorCompany> companyList = new List<AcceleratorCompany>();
            ErpDatabase sqlDatabase = null;
            ErpDatabase appDatabase = null;
            try
            {
                CompanyRegistry.Instance.Companies.Clear();
                sqlDatabase = new ErpNAVSQLServerDatabase(sourceDatabase.ServerName, sourceDatabase.DatabaseName, sourceDatabase.WindowsSecurity, sourceDatabase.Username, sourceDatabase.Password);
                appDatabase = applicationDatabase == null
                    ? sqlDatabase 
                    : new ErpNAVSQLServerDatabase(applicationDatabase.ServerName, applicationDatabase.DatabaseName, applicationDatabase.WindowsSecurity, applicationDatabase.Username, applicationDatabase.Password);


                sqlDatabase.UniqueID = sourceDatabase.UniqueID;
                if (applicationDatabase != null)
                {
                    appDatabase.UniqueID = applicationDatabase.UniqueID;
                }

                System.Data.Common.DbCommand dbCommand = new OleDbCommand();

                dbCommand.Connection = sqlDatabase.GetConnection();
                dbCommand.CommandTimeout = 0;
                dbCommand.CommandType = CommandType.Text;
                // The table name comes from the application database. The column is then resolved
                // by that table name against the source database, and the query runs on the source
                // with both names in brackets.
                string tableName = ((ErpNAVDatabase)appDatabase).TableAdoNameById(2000000006, null);
                string columnName = "";

                if (GlobalsRegistry.Product.Generation >= ERPGeneration.BC && tableName == "")
                {
                    tableName = "Company";
                    columnName = "Name";
                }
                else
                {
                    columnName = ((ErpNAVDatabase)sqlDatabase).ColumnAdoNameById(tableName, 2, null);
                }
                DataTable companies = sqlDatabase.ExecuteSql(
                    string.Format("select [{0}] from [{1}] order by [{0}]",
                                          columnName,//0
                                          tableName));//1
                int id = 0;
                foreach (DataRow companyReader in companies.Rows)
                {
                    AcceleratorCompany company = new AcceleratorCompany(sqlDatabase);
                    company.Name = (string)companyReader.ItemArray[0];
                    company.Id = id;
                    companyList.Add(company);
                    id++;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                sqlDatabase.GetConnection().Close();
            }
            return companyList;
        }
    }
}
