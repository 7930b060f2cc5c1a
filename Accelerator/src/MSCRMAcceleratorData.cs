    /*
     * Checks whether a database holds CRM organization data and lists its organizations as
     * companies. For the CRMOnline platform in PlatformRegistry, both methods skip SQL: the check
     * passes at once and the list comes from the cloud database object. Otherwise both query the
     * OrganizationBase table through ErpDatabase.ExecuteSql.
     */
    using System;
    using System.Collections.Generic;
    using Accelerator;
using Microsoft.SqlServer.Dts.Runtime;
using Accelerator.ERP_Database;
using Accelerator.ERP_Database.Specific;
using Accelerator.Registry;

    namespace Accelerator
    {
        public class MSCRMAcceleratorData : AcceleratorData
        {
            public override bool CheckDatabase(ErpDatabase database)
            {
                // On the online platform the database is not probed, so any database passes.
                if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.CRMOnline)
                {
                    return true;
                }
                bool tableFound = false;
                try
                {
                    // The 1=0 filter returns no rows, so the query only shows that the table can
                    // be read; a non-null result counts as found and any exception as not found.
                    tableFound = database.ExecuteSql("select [Name] from [OrganizationBase] where 1=0") != null;
                }
                catch
                {
                    tableFound = false;
                    
                }

                return tableFound;
            }

            public override List<AcceleratorCompany> ReadCompanies(ErpDatabase database)
            {
                if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.CRMOnline)
                {
                    // Only ErpCrmCloudDatabase can read online organizations; any other database
                    // type here raises ArgumentException.
                    var db = database as ErpCrmCloudDatabase;
                    if (db != null)
                        return db.ReadOrganizations();

                    throw new ArgumentException("database is of wrong format");
                }
                var retVal = new List<AcceleratorCompany>();
                try
                {
                    var data = database.ExecuteSql("select distinct [Name] from [OrganizationBase]");
                    if (data != null)
                    {
                        // Ids follow row order from 0, so two organizations get Ids 0 and 1, and
                        // all companies share the passed database object; a null result leaves the
                        // list empty.
                        var i = 0;
                        foreach (var row in data.Rows)
                        {
                            var name = (string)((System.Data.DataRow)row)["Name"];
                            var company = new AcceleratorCompany(database)
                                {
                                    Id = i, 
                                    Name = name
                                   
                                };
                            
                            retVal.Add(company);
                            i++;
                        }
                    }
                }
                catch
                {
                    throw;
                }

                return retVal;
            }
        }
    }
