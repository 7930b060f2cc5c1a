using System;
using System.Collections.Generic;
using Accelerator;
using System.Management;
using Microsoft.SqlServer.Dts.Runtime;
using CoreSSIS = Accelerator.Core.SSIS;
using System.ServiceProcess;
using Accelerator.Registry;
using Accelerator.Core.InstallationActions;
using Accelerator.ERP_Database;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Accelerator.Core.SSIS;
#if (SQL2005)
using MELMETIX.MelmetixDBLib;
#endif

namespace Accelerator
{
    public class GPAcceleratorData : AcceleratorData
    {
        
        public override bool CheckDatabase(ErpDatabase database)
        {
            bool connectionEstablished = true;
            System.Data.OleDb.OleDbConnection conn = null;

            try
            {
                var db = (ErpSqlServerDatabase)database; 
                db.GetConnection();

                conn = (System.Data.OleDb.OleDbConnection)db.GetConnection();
                conn.Open();

                System.Data.OleDb.OleDbCommand cmd = conn.CreateCommand();
                cmd.CommandText = "select * from SY01500 where 1=0";
                System.Data.OleDb.OleDbDataReader dr = cmd.ExecuteReader();
                dr.Read();
            }
            catch
            {
                connectionEstablished = false;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
            return connectionEstablished;
        }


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
            List<AcceleratorCompany> retVal = new List<AcceleratorCompany>();

            Accelerator.Registry.CompanyRegistry.Instance.Companies.Clear();

            System.Data.OleDb.OleDbConnection conn = null;

            try
            {
                var db = (ErpSqlServerDatabase)database;
                var data = database.ExecuteSql("select distinct INTERID, CMPNYNAM, CMPANYID from SY01500");

                foreach(System.Data.DataRow  row in data.Rows) 
                {
                    string dbname = (string)row[0];
                    dbname = dbname.Trim();
                    if ( CheckIfDatabaseExists( dbname, db ))
                    {
                        AcceleratorCompany company = new AcceleratorCompany(
                            new ErpSqlServerDatabase(
                                db.ServerName, 
                                dbname,
                                db.WindowsSecurity,
                                db.Username,
                                db.Password
                                ));
                        company.Id = Convert.ToInt32( (string)row[2] );
                        company.DatabaseName = dbname;
                        company.DatabaseName = company.DatabaseName.Trim();
                        company.Name = (string)row[1];
                        company.Name = company.Name.Trim();
                        retVal.Add(company);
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
