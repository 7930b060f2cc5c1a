/*
 * Prepares the "Create Company" SQL task of the SSIS package. The generated script empties
 * dDataArea and inserts one row for each registered company, with its code and name. The script is
 * only stored on the task here and runs when the package runs; an exception becomes Error with its
 * message.
 */
using System;
using Microsoft.Win32;
using Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask;
using MELMETIX.Corelib;
using Accelerator.Core.SSIS.Wrapper;
using Accelerator.Registry;

namespace Accelerator.Core.InstallationActions.SpecificActions.AXActions
{
    public partial class AddCompaniesAction : IInstallAction
    {
        private ActionStatus AddCompanies(out string message)
        {
            ActionStatus result = ActionStatus.Success;

            message = "";
            try
            {
                // Generate Dimension Tables
                if (result == ActionStatus.Success)
                {
                    ExecuteSQLTask sqlTask;

                    sqlTask = SsisPackageWrapper.Instance.GetSqlTask("Create Company");
                    string sqlStatement = "-- Created by the Accelerator\n";
                    sqlStatement += "truncate table [dDataArea];\n";
                    foreach (AcceleratorCompany AcceleratorCompany in CompanyRegistry.Instance.Companies)
                    {
                        // Code and name both go through StringEx.Quote with a single quote, and
                        // the N before the name makes it a Unicode string literal in T-SQL.
                        sqlStatement += String.Format("insert into [dDataArea] ([ID], [Name]) values ({0}, N{1})\n", StringEx.Quote(AcceleratorCompany.Code, Convert.ToChar("'")), StringEx.Quote(AcceleratorCompany.Name, Convert.ToChar("'")));
                    }
                    sqlTask.SqlStatementSource = sqlStatement;
                }
            }
            catch (Exception e)
            {
                message = e.Message;
                result = ActionStatus.Error;
            }

            return result;
        }
    }
}
