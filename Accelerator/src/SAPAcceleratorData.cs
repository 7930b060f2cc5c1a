/*
 * Checks that a SQL Server database holds the SRGC table and turns its rows into companies.
 * ReadCompanies reads distinct database and company names from SRGC and keeps only rows whose
 * database exists on the same server. Each kept company gets its own ErpSqlServerDatabase built
 * from the source server and login settings. The shared CompanyRegistry list is emptied before
 * reading.
 */
using System;
using System.Collections.Generic;
using Accelerator;
using System.Management;
using System.Data.OleDb;
using Accelerator.Core.InstallationActions;
using Microsoft.SqlServer.Dts.Runtime;
using Accelerator.ERP_Database;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Accelerator.Core.SSIS.Wrapper;
using Accelerator.Registry;


namespace Accelerator
{
    using System;
    using System.Collections.Generic;
    using Accelerator.ERP_Database;

    public class SAPAcceleratorData : AcceleratorData
    {

        public override bool CheckDatabase(ErpDatabase database)
        {
            bool connectionEstablished = true;
            OleDbConnection conn = null;

            try
            {
                // A database that is not an ErpSqlServerDatabase throws here; the catch turns that
                // into a false result.
                var db = (ErpSqlServerDatabase)database; 
                db.GetConnection();

                conn = (OleDbConnection)db.GetConnection();
                conn.Open();

                using (OleDbCommand cmd = conn.CreateCommand())
                {
                    // With 1=0 no rows come back; the reader only has to open without error for
                    // the table to count as present.
                    cmd.CommandText = "select * from SRGC where 1=0";
                    using (OleDbDataReader dr = cmd.ExecuteReader())
                    {
                        dr.Read();
                    }
                }
            }
            catch
            {
                connectionEstablished = false;
            }
            finally
            {
                // Closes the connection whether the probe succeeded or failed.
                if (conn != null)
                {
                    conn.Close();
                }
            }
            return connectionEstablished;
        }


        /// <summary>
        /// Linear search over the server's database names with an exact, case-sensitive comparison;
        /// it stops at the first match and returns false for an empty list.
        /// </summary>
        private bool CheckIfDatabaseExists(string dbname, ErpSqlServerDatabase db)
        {
            bool found = false;
            int i = 0;

            List<string> dbNames = db.GetDatabaseNames();
            
            while (!found && i < dbNames.Count)
            {
                if (dbname == dbNames[i])
                {
                    found = true;
                }
                i++;
            }
            return found;
        }


        public override List<AcceleratorCompany> ReadCompanies(ErpDatabase database)
        {
            var retVal = new List<AcceleratorCompany>();

            // Empties the registry's shared company list; this method does not refill it, so
            // callers get the companies only through the returned list.
            Accelerator.Registry.CompanyRegistry.Instance.Companies.Clear();

            OleDbConnection conn = null;

            try
            {
                var db = (ErpSqlServerDatabase)database; 
                var data = database.ExecuteSql("select distinct dbName, cmpName from SRGC");
                // Ids count only kept rows: for rows A (exists), B (missing), C (exists), A gets 0
                // and C gets 1.
                var i = 0;
                foreach (System.Data.DataRow  row in data.Rows)
                {
                    string dbname = (string)row[0];
                    if ( CheckIfDatabaseExists( dbname, db ))
                    {
                        // The new database object points at the company's own database but reuses
                        // the server name, security mode and credentials of the source.
                        AcceleratorCompany company = new AcceleratorCompany(
                            new ErpSqlServerDatabase(
                                db.ServerName,
                                dbname,
                                db.WindowsSecurity,
                                db.Username,
                                db.Password
                                ));
                        company.Id = i;
                        company.DatabaseName = dbname;
                        company.Name = (string)row[1];
                        retVal.Add(company);
                        i++;
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
            return retVal;
        }
    }
}
