/*
 * Prepares the "Create Company" SQL task for the CRM setup. The script truncates the company table
 * and inserts one row for each registered company, taking the table and column names from
 * AcceleratorRegistry. The statement is stored on the task and runs only with the package; an
 * exception becomes Error with its message.
 */
using System;
using MELMETIX.Corelib;

using Accelerator.Core.SSIS.Wrapper;
using Accelerator.Registry;

namespace Accelerator.Core.InstallationActions.SpecificActions
{
    public partial class MSCRMConfigureSsisPackage : IInstallAction
    {
        private ActionStatus ConfigureSsisPackage(out string Message)
        {
            ActionStatus result = ActionStatus.Success;

            Message = "";
            try
            {
                // Generate Dimension Tables
                if (result == ActionStatus.Success)
                {
                    Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask.ExecuteSQLTask sqlTask;

                    sqlTask = SsisPackageWrapper.Instance.GetSqlTask("Create Company");
                    string sqlStatement = "-- Created by the Accelerator\n";
                    sqlStatement += String.Format("truncate table [{0}];\n", AcceleratorRegistry.Instance.CompanyTableName);
                    foreach (AcceleratorCompany AcceleratorCompany in CompanyRegistry.Instance.Companies)
                    {
                        // The ID is written bare from Id.ToString(), so Id 7 yields values (7, N
                        // followed by the quoted name), and only the name is quoted and marked as
                        // Unicode.
                        sqlStatement += String.Format("insert into [{2}] ([{3}], [{4}]) values ({0}, N{1})\n",
                            AcceleratorCompany.Id.ToString(), // {0}
                            StringEx.Quote(AcceleratorCompany.Name, Convert.ToChar("'")), // {1}
                            AcceleratorRegistry.Instance.CompanyTableName, // {2}
                            AcceleratorRegistry.Instance.CompanyIdColumnName, // {3}
                            AcceleratorRegistry.Instance.CompanyNameColumnName); // {4}
                    }
                    sqlTask.SqlStatementSource = sqlStatement;
                }
            }
            catch (Exception e)
            {
                result = ActionStatus.Error;
                Message = e.Message;
            }

            return result;
        }
    }
}
