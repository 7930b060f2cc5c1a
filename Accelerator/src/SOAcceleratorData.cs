/*
 * Recognises a CRM database by probing its conceptualdatabase table, then lists its companies.
 * CheckDatabase records in AcceleratorRegistry which schema held the table, and ReadCompanies
 * builds its query from that stored schema. The check must therefore succeed before companies are
 * read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Accelerator;
using Accelerator.Registry;
using System.Globalization;
using System.Xml.Serialization;
using Accelerator.ERP_Database.Specific;
using System.Data.OleDb;
namespace Accelerator
{
    public class SOAcceleratorData : AcceleratorData
    {
        /// <summary>
        /// Probes [conceptualdatabase] in the default schema, then in CRM5, CRM6 and CRM7, moving
        /// on only while a query returns null or no rows. The first table with rows decides the
        /// outcome. Its first row's name must start with the expected prefix, compared
        /// case-insensitively. If it does, DatabaseSchema is set to that schema, or to null for the
        /// default one. A table with rows but another name returns false without trying later
        /// schemas, and DatabaseSchema stays as it was.
        /// </summary>
        public override bool CheckDatabase(ErpDatabase database)
        {
            bool checkStatus = false;
            DataTable GenerationTest = null;
            try
            {
                GenerationTest = database.ExecuteSql("select [name] from [conceptualdatabase]");
                if (GenerationTest != null && GenerationTest.Rows.Count > 0)
                {
                    // A DBNull name makes this cast throw, and the catch turns that into false.
                    string name = (string)GenerationTest.Rows[0]["name"];
                    if (name != null)
                    {
                        if (name.StartsWith("SuperOffice", true, CultureInfo.InvariantCulture))
                        {
                            checkStatus = true;
                            AcceleratorRegistry.Instance.DatabaseSchema = null;
                        }
                    }
                    else
                    {
                        checkStatus = false;
                    }
                }
                else
                {
                    GenerationTest = database.ExecuteSql("select [name] from [CRM5].[conceptualdatabase]");
                    if (GenerationTest != null && GenerationTest.Rows.Count > 0)
                    {
                        string name = (string)GenerationTest.Rows[0]["name"];
                        if (name != null)
                        {
                            if (name.StartsWith("SuperOffice", true, CultureInfo.InvariantCulture))
                            {
                                checkStatus = true;
                                AcceleratorRegistry.Instance.DatabaseSchema = "CRM5";
                            }
                        }
                        else
                        {
                            checkStatus = false;
                        }
                    }
                    else
                    {
                        GenerationTest = database.ExecuteSql("select [name] from [CRM6].[conceptualdatabase]");
                        if (GenerationTest != null && GenerationTest.Rows.Count > 0)
                        {
                            string name = (string)GenerationTest.Rows[0]["name"];
                            if (name != null)
                            {
                                if (name.StartsWith("SuperOffice", true, CultureInfo.InvariantCulture))
                                {
                                    checkStatus = true;
                                    AcceleratorRegistry.Instance.DatabaseSchema = "CRM6";
                                }
                            }
                            else
                            {
                                checkStatus = false;
                            }
                        }
                        else
                        {
                            GenerationTest = database.ExecuteSql("select [name] from [CRM7].[conceptualdatabase]");
                            if (GenerationTest != null && GenerationTest.Rows.Count > 0)
                            {
                                string name = (string)GenerationTest.Rows[0]["name"];
                                if (name != null)
                                {
                                    if (name.StartsWith("SuperOffice", true, CultureInfo.InvariantCulture))
                                    {
                                        checkStatus = true;
                                        AcceleratorRegistry.Instance.DatabaseSchema = "CRM7";
                                    }
                                }
                                else
                                {
                                    checkStatus = false;
                                }
                            }
                        }
                    }

                }
            }
            catch
            {
                // Any exception, such as a failed query, ends the probing at once and returns
                // false.
                checkStatus = false;
            }

            return checkStatus;
        }

        /// <summary>
        /// Returns one company per distinct contact name that has at least one person linked to an
        /// associate. Contact is joined to person on contact_id, and associate to person on
        /// person_id. Every table is prefixed with DatabaseSchema, so with CRM7 the query reads
        /// CRM7.contact, CRM7.associate and CRM7.person. Ids run 0, 1, 2 in the order the rows
        /// arrive, and that order is up to the database. A null result gives an empty list, and
        /// exceptions propagate.
        /// </summary>
        public override List<AcceleratorCompany> ReadCompanies(ErpDatabase database)
        {
            List<AcceleratorCompany> companyList = new List<AcceleratorCompany>();
            try
            {
                //Retrieving companies
                DataTable Data = database.ExecuteSql("select distinct contact.name as companyname "
                                    + "from " + AcceleratorRegistry.Instance.DatabaseSchema + ".contact, "
                                    + AcceleratorRegistry.Instance.DatabaseSchema + ".associate, "
                                    + AcceleratorRegistry.Instance.DatabaseSchema + ".person "
                                    + "where associate.person_id = person.person_id "
                                    + "and contact.contact_id = person.contact_id"
                                    );
                if (Data != null)
                {
                    int companyId = 0;
                    foreach (DataRow companyRow in Data.Rows)
                    {
                        // A NULL contact name would fail this cast.
                        string companyName = (string)companyRow["companyname"];
                        AcceleratorCompany ac = new AcceleratorCompany(database);
                        ac.Id = companyId;
                        ac.Name = companyName;
                        companyList.Add(ac);
                        companyId++;
                    }
                }
            }
            catch
            {
                throw;
            }
            //End retrieve companies
            return companyList;

        }
    }
}
