/*
 * Validates an ERP source and loads its companies from the DATAAREA table, which is joined with
 * PARTITIONS when the product generation is above 2. There are two ways in. The first is an
 * ErpDatabase chosen from PlatformRegistry's platform setting and queried with an OLE DB command.
 * The second is a D365DataProvider that is connected, queried with D365Query objects and released
 * in a finally block. The ReadCompanies overloads clear and refill the shared CompanyRegistry,
 * while the ReadCompaniesList overloads build and return a separate list and leave the registry
 * alone. Every loader lowercases the company code and uses the code as the name when the name is
 * empty.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Data.SqlClient;
using Microsoft.Win32;
using Accelerator.Registry;
using MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.API;
using MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.Models;
using Accelerator.ERP_Database.Specific;
using MELMETIX.SSIS.CustomTasks.CoreDynamics365FO;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using System.Data.OleDb;

namespace Accelerator
{
    public class DynamicsAXAcceleratorData : AcceleratorData
    {
        public MainPipe DataFlow;
        public bool containsVirtualCompanies = false;

        /// <summary>
        /// Succeeds only if DATAAREA and USERINFO can both be read, and PARTITIONS too when the
        /// product generation is above 2. Each check runs only if the earlier ones passed, so the
        /// first table that cannot be read stops the sequence. Any platform other than SQL Server
        /// is opened as Oracle, which takes no integrated-security flag.
        /// </summary>
        public override bool CheckDatabase(string Server, string Database, bool IntegratedSecurity, string UserName, string Password)
        {
            ErpDatabase erpDb;
            bool checkStatus = true;
            if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.SqlServer)
            {
                erpDb = new ErpSqlServerDatabase(Server, Database, IntegratedSecurity, UserName, Password);
            }
            else
            {
                erpDb = new ErpOracleDatabase(Server, Database, UserName, Password);
            }
            checkStatus = erpDb.ReadTable("DATAAREA") != null;
            if (checkStatus) checkStatus = erpDb.ReadTable("USERINFO") != null;

            if (checkStatus && GlobalsRegistry.Product.Generation > 2)
            {
                checkStatus = erpDb.ReadTable("PARTITIONS") != null;
            }

            return checkStatus;
        }

        /// <summary>
        /// Reports success when all three D365Query requests finish without an exception. The
        /// returned tables are not inspected, so an empty DATAAREA still passes. Unlike the SQL
        /// overload, PARTITIONS is queried whatever the product generation is. Any exception,
        /// including one from Connect, yields false.
        /// </summary>
        public bool CheckDatabase(D365ConnectionDetails connectionDetails)
        {
            bool checkStatus = true;
            D365DataProvider DataProvider = null;
            try
            {
                ErpD365FODatabase D365Database = new ErpD365FODatabase(connectionDetails);
                DataProvider = new D365DataProvider(connectionDetails);
                DataProvider.Connect(connectionDetails);

                D365Query resultSet = new D365Query
                {
                    TableName = "DATAAREA",
                    Columns = new List<TableColumn>
                    {
                        new TableColumn("ID"),
                        new TableColumn("NAME"),
                        new TableColumn("RECID"),
                        new TableColumn("PARTITION")
                    },
                    WhereConditions = new List<FilterCondition>(),
                };
                DataProvider.GetData(resultSet);

                resultSet = new D365Query
                {
                    TableName = "USERINFO",
                    Columns = new List<TableColumn>
                    {
                        new TableColumn("ID"),
                        new TableColumn("NAME"),
                        new TableColumn("RECID")
                    },
                    WhereConditions = new List<FilterCondition>(),
                };
                DataProvider.GetData(resultSet);

                resultSet = new D365Query
                {
                    TableName = "PARTITIONS",
                    Columns = new List<TableColumn>
                    {
                        new TableColumn("PARTITIONKEY"),
                        new TableColumn("NAME"),
                        new TableColumn("RECID")
                    },
                    WhereConditions = new List<FilterCondition>(),
                };
                DataProvider.GetData(resultSet);

            }
            catch (Exception ex)
            {
                checkStatus = false;
            }
            finally
            {
                // DataProvider is still null if its constructor threw, and then there is nothing
                // to release. Otherwise the connection is released whether or not a query failed.
                if (DataProvider != null)
                {
                    DataProvider.ReleaseConnection();
                }

            }
            return checkStatus;
        }

        /// <summary>
        /// Replaces the contents of CompanyRegistry with one entry per DATAAREA row. The registry
        /// is cleared before any connection is attempted, so a failing connection or query leaves
        /// it empty or partly filled. The exception then propagates after the connection is closed.
        /// </summary>
        public override void ReadCompanies(string Server, string Database, bool IntegratedSecurity, string UserName, string Password)
        {
            CompanyRegistry.Instance.Companies.Clear();
            ErpDatabase erpDb;
            if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.SqlServer)
            {
                erpDb = new ErpSqlServerDatabase(Server, Database, IntegratedSecurity, UserName, Password);
            }
            else
            {
                erpDb = new ErpOracleDatabase(Server, Database, UserName, Password);
            }
            try
            {
                erpDb.GetConnection();
                System.Data.Common.DbCommand dbCommand = new OleDbCommand();
                // The command, Open and Close each call GetConnection again, so they act on one
                // connection only if GetConnection returns the same object every time.
                dbCommand.Connection = erpDb.GetConnection();
                // A timeout of 0 lets the command run without a time limit.
                dbCommand.CommandTimeout = 0;
                dbCommand.CommandType = CommandType.Text;
                if (GlobalsRegistry.Product.Generation > 2)
                {
                    // Selects ID, ISVIRTUAL, DATAAREA.NAME, PARTITIONS.NAME aliased as
                    // PARTITIONNAME, and PARTITION, joining DATAAREA.PARTITION to
                    // PARTITIONS.RECID. Placeholder 1 appears once per table, so both NAME columns
                    // are qualified. Because this is an inner join, companies whose partition has
                    // no PARTITIONS row are left out. The table names are bracketed literals here
                    // rather than TableAdoName output.
                    dbCommand.CommandText =
                        string.Format(
                            "select {0}, {6}," +
                            "{4}.{1}, {5}.{1} as PARTITIONNAME, {2} from {4} inner join {5} on {4}.{2} = {5}.{3}",
                            erpDb.ColumnAdoName("ID"), //0
                            erpDb.ColumnAdoName("NAME"), //1
                            erpDb.ColumnAdoName("PARTITION"), //2
                            erpDb.ColumnAdoName("RECID"), //3
                            "[DATAAREA]", //4
                            "[PARTITIONS]", //5
                            erpDb.ColumnAdoName("ISVIRTUAL") //6
                    );
                }
                else
                {
                    // Earlier generations read ID, NAME and ISVIRTUAL from DATAAREA alone, with
                    // the table name taken from TableAdoName. This result has no partition
                    // columns.
                    dbCommand.CommandText =
                        string.Format("select {0}, {1}, {2} from {3}",
                                          erpDb.ColumnAdoName("ID"), //0
                                          erpDb.ColumnAdoName("NAME"), //1
                                          erpDb.ColumnAdoName("ISVIRTUAL"), //2
                                          erpDb.TableAdoName("DATAAREA"));
                }

                erpDb.GetConnection().Open();
                System.Data.Common.DbDataReader reader = dbCommand.ExecuteReader();
                while (reader.Read())
                {
                    AcceleratorCompany company = null;
                    if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.Oracle)
                    {
                        company = new AcceleratorCompany(erpDb);
                    }
                    else if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.SqlServer)
                    {
                        company = new AcceleratorCompany(erpDb);
                    }

                    // Codes are lowercased, so an ID of "ABC" is stored as "abc".
                    company.Code = reader["ID"].ToString().ToLower();
                    company.Name = reader["NAME"].ToString();

                    // Virtual and partition data are filled only when the product id is
                    // "dynamicsax". For other products these properties keep whatever
                    // AcceleratorCompany sets.
                    if (GlobalsRegistry.Product.Id == "dynamicsax")
                    {
                        // Any ISVIRTUAL text other than "0" counts as virtual, so "1" gives true
                        // and "0" gives false. Partition fields are read only for generation above
                        // 2, the only case in which the query returns PARTITION and PARTITIONNAME.
                        company.IsVirtual = (reader["ISVIRTUAL"].ToString() == "0" ? false : true);
                        if (GlobalsRegistry.Product.Generation > 2)
                        {
                            company.PartitionID = reader["PARTITION"].ToString();
                            company.PartitionName = reader["PARTITIONNAME"].ToString();
                        }
                    }
                    // An empty name is replaced by the already lowercased code. A row with ID
                    // "ABC" and NAME "" is therefore registered with the name "abc".
                    if (company.Name == "")
                    { company.Name = company.Code; }


                    CompanyRegistry.Instance.AddCompany(company);
                }
                // The reader is closed only on the success path; the finally block closes the
                // connection in every case.
                reader.Close();
            }
            finally
            {
                erpDb.GetConnection().Close();

            }
        }

        /// <summary>
        /// Loads companies through the D365 provider. PARTITIONS is fetched first, then DATAAREA,
        /// and each company is matched to its partition in memory instead of through a join.
        /// CompanyRegistry is cleared before connecting, so a failure leaves it empty or partial,
        /// and the exception propagates after the provider is released. ISVIRTUAL and the partition
        /// fields are set here for every product, unlike on the SQL path.
        /// </summary>
        public void ReadCompanies(D365ConnectionDetails connectionDetails)
        {
            CompanyRegistry.Instance.Companies.Clear();
            D365DataProvider DataProvider = null;
            try
            {
                ErpDatabase ERPDatabase = new ErpD365FODatabase(connectionDetails);
                DataProvider = new D365DataProvider(connectionDetails);
                DataProvider.Connect(connectionDetails);

                D365Query resultSet = new D365Query
                {
                    TableName = "PARTITIONS",
                    Columns = new List<TableColumn>
                    {
                        new TableColumn("PARTITIONKEY"),
                        new TableColumn("NAME"),
                        new TableColumn("RECID")
                    },
                    WhereConditions = new List<FilterCondition>(),
                };
                DataTable partition = DataProvider.GetData(resultSet);

                resultSet = new D365Query
                {
                    TableName = "DATAAREA",
                    Columns = new List<TableColumn>
                    {
                        new TableColumn("ID"),
                        new TableColumn("NAME"),
                        new TableColumn("RECID"),
                        new TableColumn("PARTITION"),
                        new TableColumn("ISVIRTUAL"),
                    },
                    WhereConditions = new List<FilterCondition>(),
                };
                DataTable company = DataProvider.GetData(resultSet);

                AcceleratorCompany ac = new AcceleratorCompany();

                foreach (DataRow comp in company.Rows)
                {
                    ac = new AcceleratorCompany(ERPDatabase);
                    ac.Code = comp["ID"].ToString().ToLower();
                    ac.Name = comp["NAME"].ToString();
                    ac.IsVirtual = (comp["ISVIRTUAL"].ToString() == "0" ? false : true);
                    // A linear scan compares each partition's RECID with the company's PARTITION
                    // as strings, and the first match wins. For example, a company with PARTITION
                    // "22" and a partition row with RECID "22" and NAME "P1" gets PartitionID "22"
                    // and PartitionName "P1". Without a match, both fields stay unset and the
                    // company is still added.
                    foreach (DataRow part in partition.Rows)
                    {
                        if (part["RECID"].ToString() == comp["PARTITION"].ToString())
                        {
                            ac.PartitionID = comp["PARTITION"].ToString();
                            ac.PartitionName = part["NAME"].ToString();
                            break;
                        }
                    }
                    if (ac.Name == "")
                    { ac.Name = ac.Code; }

                    CompanyRegistry.Instance.AddCompany(ac);
                }

            }
            finally
            {
                if (DataProvider != null)
                {
                    DataProvider.ReleaseConnection();
                }
            }

        }

        /// <summary>
        /// Runs the same queries and partition matching as ReadCompanies(D365ConnectionDetails).
        /// The difference is that the companies go into a new list that is returned, and
        /// CompanyRegistry is neither cleared nor filled. An exception propagates after the
        /// provider is released, so no partial list is ever returned.
        /// </summary>
        public List<AcceleratorCompany> ReadCompaniesList(D365ConnectionDetails connectionDetails)
        {
            List<AcceleratorCompany> CompanyList = new List<AcceleratorCompany>();

            D365DataProvider DataProvider = null;
            try
            {
                ErpDatabase ERPDatabase = new ErpD365FODatabase(connectionDetails);
                DataProvider = new D365DataProvider(connectionDetails);
                DataProvider.Connect(connectionDetails);

                D365Query resultSet = new D365Query
                {
                    TableName = "PARTITIONS",
                    Columns = new List<TableColumn>
                    {
                        new TableColumn("PARTITIONKEY"),
                        new TableColumn("NAME"),
                        new TableColumn("RECID")
                    },
                    WhereConditions = new List<FilterCondition>(),
                };
                DataTable partition = DataProvider.GetData(resultSet);

                resultSet = new D365Query
                {
                    TableName = "DATAAREA",
                    Columns = new List<TableColumn>
                    {
                        new TableColumn("ID"),
                        new TableColumn("NAME"),
                        new TableColumn("RECID"),
                        new TableColumn("PARTITION"),
                        new TableColumn("ISVIRTUAL"),
                    },
                    WhereConditions = new List<FilterCondition>(),
                };
                DataTable company = DataProvider.GetData(resultSet);

                AcceleratorCompany ac = new AcceleratorCompany();
               

                foreach (DataRow comp in company.Rows)
                {
                    ac = new AcceleratorCompany(ERPDatabase);
                    ac.Code = comp["ID"].ToString().ToLower();
                    ac.Name = comp["NAME"].ToString();
                    ac.IsVirtual = (comp["ISVIRTUAL"].ToString() == "0" ? false : true);
                    foreach (DataRow part in partition.Rows)
                    {
                        if (part["RECID"].ToString() == comp["PARTITION"].ToString())
                        {
                            ac.PartitionID = comp["PARTITION"].ToString();
                            ac.PartitionName = part["NAME"].ToString();
                            break;
                        }
                    }
                    if (ac.Name == "")
                    { ac.Name = ac.Code; }


                    CompanyList.Add(ac);
                }
            }
            finally
            {
                if (DataProvider != null)
                {
                    DataProvider.ReleaseConnection();
                }
            }
            return CompanyList;
        }
        /// <summary>
        /// Runs the same DATAAREA query and row mapping as the SQL ReadCompanies, but against a
        /// caller-supplied ErpDatabase. The companies are returned as a new list, and
        /// CompanyRegistry is not touched. The connection obtained from erpDb is closed on exit,
        /// even when the query throws.
        /// </summary>
        public List<AcceleratorCompany> ReadCompaniesList(ErpDatabase erpDb)
        {
            List<AcceleratorCompany> CompanyList = new List<AcceleratorCompany>();

            try
            {
                erpDb.GetConnection();
                System.Data.Common.DbCommand dbCommand = new OleDbCommand();
                dbCommand.Connection = erpDb.GetConnection();
                dbCommand.CommandTimeout = 0;
                dbCommand.CommandType = CommandType.Text;
                if (GlobalsRegistry.Product.Generation > 2)
                {
                    dbCommand.CommandText =
                        string.Format(
                            "select {0}, {6}," +
                            "{4}.{1}, {5}.{1} as PARTITIONNAME, {2} from {4} inner join {5} on {4}.{2} = {5}.{3}",
                            erpDb.ColumnAdoName("ID"), //0
                            erpDb.ColumnAdoName("NAME"), //1
                            erpDb.ColumnAdoName("PARTITION"), //2
                            erpDb.ColumnAdoName("RECID"), //3
                            "[DATAAREA]", //4
                            "[PARTITIONS]", //5
                            erpDb.ColumnAdoName("ISVIRTUAL") //6
                        );
                }
                else
                {
                    dbCommand.CommandText =
                        string.Format("select {0}, {1}, {2} from {3}",
                                          erpDb.ColumnAdoName("ID"), //0
                                          erpDb.ColumnAdoName("NAME"), //1
                                          erpDb.ColumnAdoName("ISVIRTUAL"), //2
                                          erpDb.TableAdoName("DATAAREA"));
                }

                erpDb.GetConnection().Open();
                System.Data.Common.DbDataReader reader = dbCommand.ExecuteReader();
                while (reader.Read())
                {
                    AcceleratorCompany company = null;
                    if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.Oracle)
                    {
                        company = new AcceleratorCompany(erpDb);
                    }
                    else if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.SqlServer)
                    {
                        company = new AcceleratorCompany(erpDb);
                    }

                    company.Code = reader["ID"].ToString().ToLower();
                    company.Name = reader["NAME"].ToString();

                    if (GlobalsRegistry.Product.Id == "dynamicsax")
                    {
                        company.IsVirtual = (reader["ISVIRTUAL"].ToString() == "0" ? false : true);
                        if (GlobalsRegistry.Product.Generation > 2)
                        {
                            company.PartitionID = reader["PARTITION"].ToString();
                            company.PartitionName = reader["PARTITIONNAME"].ToString();
                        }
                    }
                    if (company.Name == "")
                    { company.Name = company.Code; }


                    CompanyList.Add(company);
                }
                reader.Close();
            }
            finally
            {
                erpDb.GetConnection().Close();

            }
            return CompanyList;
        }
    }
}
