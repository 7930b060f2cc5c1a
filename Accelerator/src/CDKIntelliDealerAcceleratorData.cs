/*
 * Reads the company list for a CDK IntelliDealer source on DB2 from the table PFWTAB.
 * ReadCompanies clears and then fills the shared CompanyRegistry, while ReadCompaniesList returns
 * a new list and leaves the registry alone. Both follow the same steps. They open the connection
 * and read one row to learn which column-name spelling the table uses, then close it. They reopen
 * it and select the rows whose file column equals "CMBR". For each row, ReadName runs a
 * parameterized lookup through erpDb.GetConnection() while the company reader is still open, to
 * get the company and division names.
 */
using System;
using System.Management.Instrumentation;

using System.Data.Common;

using System.Data;
using System.Collections.Generic;


using Microsoft.SqlServer.Dts.Pipeline.Wrapper;  // MainPipe.


using Accelerator.Drivers;
using Accelerator.Registry;

using System.Web;

using Accelerator.Data.CDK;

namespace Accelerator
{
    public class CDKIntelliDealerAcceleratorData : AcceleratorData
    {

        public MainPipe DataFlow;

        public bool containsVirtualCompanies = false;
        public bool useExcelTemplate = true;

        public string excelCustomDataFileName;
        public List<object> selectedOrganizationalUnits = new List<object>();


        public Accelerator.Data.CDK.CDKOrganizationStructure oranizationalStructure;


        /// <summary>
        /// Treats the settings as valid when ReadTable can build a PFWTAB table in the schema.
        /// ReadTable returns null when its query throws.
        /// </summary>
        public override bool CheckDatabase(string Server, string UserName, string Password, string Schema)
        {
            ErpDB2Database db = new ErpDB2Database(Server, UserName, Password, Schema);
            return (db.ReadTable("PFWTAB") != null);
        }

        /// <summary>
        /// Delegates to the database wrapper, which reports the outcome through message.
        /// </summary>
        public bool TestConnection(string Server, string UserName, string Password, string Schema, out string message)
        {
            ErpDB2Database db = new ErpDB2Database(Server, UserName, Password, Schema);
            return db.TestConnection(out message);
        }

        public override void ReadCompanies(string Server, string UserName, string Password, string Schema)
        {
            // The registry is emptied before any query runs, so it stays empty if a column is
            // missing or a query throws.
            CompanyRegistry.Instance.Companies.Clear();
            ErpDB2Database erpDb = new ErpDB2Database(Server, UserName, Password, Schema);

            try
            {
                erpDb.GetConnection();

                DbCommand dbCommand = erpDb.GetConnection().CreateCommand();
                dbCommand.Connection = erpDb.GetConnection();
                // A timeout of 0 lets the command run with no time limit.
                dbCommand.CommandTimeout = 0;
                dbCommand.CommandType = CommandType.Text;
                int i = 0;

                string columnCompanyCode = "";
                string columnDivisionCode = "";
                string columnCompanyName = "";
                string columnData = "";
                string columnFileName = "";

                dbCommand.CommandText = string.Format(
                    "SELECT * FROM {0}.{1}",
                    erpDb.ColumnAdoName(Schema),
                    erpDb.ColumnAdoName("PFWTAB"));


                erpDb.GetConnection().Open();
                DbDataReader dataReader = dbCommand.ExecuteReader();
                dataReader.Read();


                // Each of the five column roles accepts two spellings, with or without an
                // underscore after TB, for example TBBR or TB_BR. The loop stops as soon as all
                // five have been found.
                for (; i < dataReader.FieldCount; i++)
                {
                    if (dataReader.GetName(i) == "TBBR" || dataReader.GetName(i) == "TB_BR") { columnCompanyCode = dataReader.GetName(i); }
                    if (dataReader.GetName(i) == "TBDATA" || dataReader.GetName(i) == "TB_DATA") { columnData = dataReader.GetName(i); }
                    if (dataReader.GetName(i) == "TBFILE" || dataReader.GetName(i) == "TB_FILE") { columnFileName = dataReader.GetName(i); }
                    if (dataReader.GetName(i) == "TBDIV" || dataReader.GetName(i) == "TB_DIV") { columnDivisionCode = dataReader.GetName(i); }
                    if (dataReader.GetName(i) == "TBCO" || dataReader.GetName(i) == "TB_CO") { columnCompanyName = dataReader.GetName(i); }

                    if ((!string.IsNullOrEmpty(columnCompanyCode))
                        && (!string.IsNullOrEmpty(columnData))
                        && (!string.IsNullOrEmpty(columnFileName))
                        && (!string.IsNullOrEmpty(columnDivisionCode))
                        && (!string.IsNullOrEmpty(columnCompanyName)))
                    {
                        break;
                    }
                }

                // The probe reader and the connection are closed here; the company query below
                // opens the connection again.
                dataReader.Close();
                erpDb.GetConnection().Close();

                // If any role is still unnamed, the method returns without an error and the
                // registry stays empty.
                if ((string.IsNullOrEmpty(columnCompanyCode))
                        || (string.IsNullOrEmpty(columnData))
                        || (string.IsNullOrEmpty(columnFileName))
                        || (string.IsNullOrEmpty(columnDivisionCode))
                        || (string.IsNullOrEmpty(columnCompanyName))
                        )
                {
                    return;
                }


                // Placeholders {6} and {7} are the division and company columns, so the select
                // list is branch, data, division, company. The file-column filter "CMBR" is a
                // literal in the SQL text, not a parameter.
                dbCommand.CommandText = string.Format(
                    "SELECT {0}, {1}, {6}, {7} FROM {2}.{3} WHERE {4} = '{5}'",
                    erpDb.ColumnAdoName(columnCompanyCode),
                    erpDb.ColumnAdoName(columnData),
                    erpDb.ColumnAdoName(Schema),
                    erpDb.ColumnAdoName("PFWTAB"),
                    erpDb.ColumnAdoName(columnFileName),
                    "CMBR",
                    erpDb.ColumnAdoName(columnDivisionCode),
                    erpDb.ColumnAdoName(columnCompanyName));

                erpDb.GetConnection().Open();

                DbDataReader dataReaderCompanies = dbCommand.ExecuteReader();
                while (dataReaderCompanies.Read())
                {
                    AcceleratorCompany company = null;

                    company = new AcceleratorCompany(erpDb);
                    company.Code = dataReaderCompanies[columnCompanyCode].ToString();
                    // Name is the first 15 characters of the data column, trimmed. If the data
                    // column holds "MAIN STORE" followed by padding, the name is "MAIN STORE". If
                    // that trims to empty, the branch code is used, below.
                    company.Name = dataReaderCompanies[columnData].ToString().Substring(0, 15).Trim();

                    // The company column's value is both the stored company code and the key of
                    // the COTAB lookup; in the same way, the division column feeds the DIVTAB
                    // lookup.
                    company.intellidealerCompanyCode = dataReaderCompanies[columnCompanyName].ToString();
                    company.intellidealerCompanyName = ReadName(dataReaderCompanies[columnCompanyName].ToString(), columnData, columnFileName, columnCompanyName, "COTAB", Schema, erpDb);

                    company.intellidealerDivisionCode = dataReaderCompanies[columnDivisionCode].ToString();
                    company.intellidealerDivisionName = ReadName(dataReaderCompanies[columnDivisionCode].ToString(), columnData, columnFileName, columnDivisionCode, "DIVTAB", Schema, erpDb);

                    // ErpDB2Database stores its Server argument as the driver DSN, so every
                    // company read in one call gets the same tenant name.
                    company.TenantName = ((ErpDB2Driver)erpDb.Driver).DSN;
                    if (string.IsNullOrEmpty(company.Name)) company.Name = company.Code;

                    CompanyRegistry.Instance.AddCompany(company);
                }
                dataReaderCompanies.Close();
            }

            finally
            {
                // Runs on every exit, including the early return when a column is missing and any
                // thrown exception.
                erpDb.GetConnection().Close();
            }
        }

        /// <summary>
        /// Uses the same two queries and field mapping as ReadCompanies, but collects the companies
        /// into a new list instead of the registry. It returns an empty list when a column role is
        /// missing.
        /// </summary>
        public List<AcceleratorCompany> ReadCompaniesList(string Server, string UserName, string Password, string Schema)
        {
            List<AcceleratorCompany> companyList = new List<AcceleratorCompany>();

            ErpDB2Database erpDb = new ErpDB2Database(Server, UserName, Password, Schema);

            try
            {
                erpDb.GetConnection();

                DbCommand dbCommand = erpDb.GetConnection().CreateCommand();
                dbCommand.Connection = erpDb.GetConnection();
                dbCommand.CommandTimeout = 0;
                dbCommand.CommandType = CommandType.Text;
                int i = 0;

                string columnCompanyCode = "";
                string columnDivisionCode = "";
                string columnCompanyName = "";
                string columnData = "";
                string columnFileName = "";

                dbCommand.CommandText = string.Format(
                    "SELECT * FROM {0}.{1}",
                        erpDb.ColumnAdoName(Schema),
                        erpDb.ColumnAdoName("PFWTAB"));

                erpDb.GetConnection().Open();
                DbDataReader dataReader = dbCommand.ExecuteReader();
                dataReader.Read();


                for (; i < dataReader.FieldCount; i++)
                {
                    if (dataReader.GetName(i) == "TBBR" || dataReader.GetName(i) == "TB_BR") { columnCompanyCode = dataReader.GetName(i); }
                    if (dataReader.GetName(i) == "TBDATA" || dataReader.GetName(i) == "TB_DATA") { columnData = dataReader.GetName(i); }
                    if (dataReader.GetName(i) == "TBFILE" || dataReader.GetName(i) == "TB_FILE") { columnFileName = dataReader.GetName(i); }
                    if (dataReader.GetName(i) == "TBCO" || dataReader.GetName(i) == "TB_CO") { columnCompanyName = dataReader.GetName(i); }
                    if (dataReader.GetName(i) == "TBDIV" || dataReader.GetName(i) == "TB_DIV") { columnDivisionCode = dataReader.GetName(i); }

                    if ((!string.IsNullOrEmpty(columnCompanyCode))
                        && (!string.IsNullOrEmpty(columnData))
                        && (!string.IsNullOrEmpty(columnFileName))
                        && (!string.IsNullOrEmpty(columnDivisionCode))
                        && (!string.IsNullOrEmpty(columnCompanyName)))
                    {
                        break;
                    }
                }

                dataReader.Close();
                erpDb.GetConnection().Close();

                if ((string.IsNullOrEmpty(columnCompanyCode))
                        || (string.IsNullOrEmpty(columnData))
                        || (string.IsNullOrEmpty(columnFileName))
                        || (string.IsNullOrEmpty(columnDivisionCode))
                        || (string.IsNullOrEmpty(columnCompanyName))
                        )
                {
                    return companyList;
                }

                dbCommand.CommandText = string.Format(
                    "SELECT {0}, {1}, {6}, {7} FROM {2}.{3} WHERE {4} = '{5}'",
                    erpDb.ColumnAdoName(columnCompanyCode),
                    erpDb.ColumnAdoName(columnData),
                    erpDb.ColumnAdoName(Schema),
                    erpDb.ColumnAdoName("PFWTAB"),
                    erpDb.ColumnAdoName(columnFileName),
                    "CMBR",
                    erpDb.ColumnAdoName(columnDivisionCode),
                    erpDb.ColumnAdoName(columnCompanyName));

                erpDb.GetConnection().Open();

                DbDataReader dataReaderCompanies = dbCommand.ExecuteReader();
                while (dataReaderCompanies.Read())
                {
                    AcceleratorCompany company = null;

                    company = new AcceleratorCompany(erpDb);
                    company.Code = dataReaderCompanies[columnCompanyCode].ToString();
                    company.Name = dataReaderCompanies[columnData].ToString().Substring(0, 15).Trim();

                    company.intellidealerCompanyCode = dataReaderCompanies[columnCompanyName].ToString();
                    company.intellidealerCompanyName = ReadName(dataReaderCompanies[columnCompanyName].ToString(), columnData, columnFileName, columnCompanyName, "COTAB", Schema, erpDb);

                    company.intellidealerDivisionCode = dataReaderCompanies[columnDivisionCode].ToString();
                    company.intellidealerDivisionName = ReadName(dataReaderCompanies[columnDivisionCode].ToString(), columnData, columnFileName, columnDivisionCode, "DIVTAB", Schema, erpDb);

                    company.TenantName = ((ErpDB2Driver)erpDb.Driver).DSN;
                    if (string.IsNullOrEmpty(company.Name)) company.Name = company.Code;

                    companyList.Add(company);
                }

                dataReaderCompanies.Close();
            }

            finally
            {
                erpDb.GetConnection().Close();
            }
            return companyList;
        }

        /// <summary>
        /// Looks up one name in PFWTAB, where the file column must equal typeToRead and the key
        /// column must equal code. The result is the first 20 characters of the data column,
        /// trimmed. Any exception, including having no matching row to read, returns the code
        /// itself, so a name that cannot be read shows as its code.
        /// </summary>
        private string ReadName(string code, string dataColumn, string tableColumn, string column, string typeToRead, string dbSchema, ErpDB2Database erpDb)
        {
            try
            {
                DbCommand dbCommand = erpDb.GetConnection().CreateCommand();
                dbCommand.Connection = erpDb.GetConnection();
                dbCommand.CommandTimeout = 0;
                dbCommand.CommandType = CommandType.Text;

                // The two ? markers are positional: the first compares the file column and the
                // second compares the key column.
                dbCommand.CommandText = string.Format(
                        "SELECT {0} FROM {1}.{2} WHERE {3} = ? AND {4} = ?",
                        erpDb.ColumnAdoName(dataColumn),
                        erpDb.ColumnAdoName(dbSchema),
                        erpDb.ColumnAdoName("PFWTAB"),
                        erpDb.ColumnAdoName(tableColumn),
                        erpDb.ColumnAdoName(column));

                // The parameters are added in the same order as the ? markers, type first and then
                // code; swapping the two Add calls would swap the values in the query.
                DbParameter typeParameter = dbCommand.CreateParameter();
                typeParameter.Value = typeToRead;
                dbCommand.Parameters.Add(typeParameter);

                DbParameter codeParameter = dbCommand.CreateParameter();
                codeParameter.Value = code;
                dbCommand.Parameters.Add(codeParameter);

                // The connection is not opened here. This runs inside the caller's read loop,
                // after the caller has opened erpDb's connection.
                using (DbDataReader dataReader = dbCommand.ExecuteReader())
                {
                    dataReader.Read();
                    string name = dataReader[dataColumn].ToString().Substring(0, 20).Trim();
                    dataReader.Close();

                    return name;
                }
            }

            catch (Exception)
            {
                return code;
            }
        }

    }
}
