/*
 * Builds the SQL for the "Create Generic Dimensions" task of the SSIS package as one script. The
 * script first fills one gdDimension table per generic dimension from tDimensions. Then, for each
 * of five project transaction sources known to GenericAXDimensionRepository, it copies the
 * dimension columns from the source table onto its split or transaction table, matching rows by
 * wID. Sources the repository has no info for are left out. The script is stored on the task, not
 * run here, and any exception becomes Error with its message.
 */
using System;
using Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask;
using Accelerator.Core.GenericDimensions;
using Accelerator.Core.GenericDimensions.Implementation;
using Accelerator.Core.SSIS.Wrapper;
using Accelerator.Registry;

namespace Accelerator.Core.InstallationActions.SpecificActions.AXActions
{
    public class GenerateGenericDimensionsAction : IInstallAction
    {
        #region IInstallAction Members

        public ActionStatus Execute(out string message)
        {
            return GenerateGenericDimensions(out message);
        }

        #endregion

        private ActionStatus GenerateGenericDimensions(out string message)
        {
            message = "";
            ActionStatus result = ActionStatus.Success;

            try
            {
                // Generate Dimension Tables
                if (result == ActionStatus.Success)
                {
                    ExecuteSQLTask sqlTask;

                    // Create Dimension values
                    sqlTask = SsisPackageWrapper.Instance.GetSqlTask("Create Generic Dimensions");
                    string sqlStatement = "-- Created by the Accelerator\n";
                    // Table numbers start at 1 but DimensionCode values start at 0: with a count
                    // of 3, gdDimension1 takes DimensionCode 0, gdDimension2 takes code 1 and
                    // gdDimension3 takes code 2. A count of 0 adds no inserts.
                    for (int i = 0; i < GenericAXDimensionRepository.Instance.GenericDimensionCount; i++)
                    {
                        sqlStatement += String.Format("insert into [gdDimension{0}] ([Code], [Name], [DataAreaID])\n", (i + 1).ToString());
                        sqlStatement += String.Format("(select [Num], [Description], [DataAreaID] from [tDimensions] where [DimensionCode] = {0});\n", i);
                    }

                    // Link Dimension Tables to Transaction Sources
                    // Project Budget
                    DynamicsAXGenericDimensionInfo gadi;
                    // A null result means this source has no generic dimension info, so its update
                    // is left out of the script.
                    gadi = GenericAXDimensionRepository.Instance.GetGenericDimensionInfoBySource("PROJBUDGETEMPL");
                    if (gadi != null)
                    {
                        // Uses the T-SQL UPDATE ... FROM form, pairing each split row with the
                        // budget row that has the same wID.
                        sqlStatement += "update [fProjBudgetEmplSplit]\nset ";
                        // Builds one comma-separated set list in which the first column has no
                        // number suffix, so a DimensionCount of 3 gives [Dimension], [Dimension2]
                        // and [Dimension3] on both sides.
                        for (int i = 1; i <= gadi.DimensionCount; i++)
                        {
                            if (i > 1)
                                sqlStatement += ", ";
                            sqlStatement += String.Format("[fProjBudgetEmplSplit].[Dimension{0}]=[fProjBudgetEmpl].[Dimension{0}]", (i == 1 ? "" : i.ToString()));
                        }
                        sqlStatement += "\n";
                        sqlStatement += "from [fProjBudgetEmpl]\n";
                        sqlStatement += "where [fProjBudgetEmpl].[wID]=[fProjBudgetEmplSplit].[wID];\n";
                    }

                    // Project Forecast
                    gadi = GenericAXDimensionRepository.Instance.GetGenericDimensionInfoBySource("PROJFORECASTEMPL");
                    if (gadi != null)
                    {
                        sqlStatement += "update [fProjForecastEmplSplit]\nset ";
                        for (int i = 1; i <= gadi.DimensionCount; i++)
                        {
                            if (i > 1)
                                sqlStatement += ", ";
                            sqlStatement += String.Format("[fProjForecastEmplSplit].[Dimension{0}]=[fProjForecastEmpl].[Dimension{0}]", (i == 1 ? "" : i.ToString()));
                        }
                        sqlStatement += "\n";
                        sqlStatement += "from [fProjForecastEmpl]\n";
                        sqlStatement += "where [fProjForecastEmpl].[wID]=[fProjForecastEmplSplit].[wID];\n";
                    }

                    // Project Invoice Item
                    gadi = GenericAXDimensionRepository.Instance.GetGenericDimensionInfoBySource("PROJINVOICEITEM");
                    if (gadi != null)
                    {
                        // All three invoice sources write into fProjInvoiceTrans. Each update
                        // touches only rows whose wID matches a row in its own source table, and
                        // the three run in the order item, employee, cost.
                        sqlStatement += "update [fProjInvoiceTrans]\nset ";
                        for (int i = 1; i <= gadi.DimensionCount; i++)
                        {
                            if (i > 1)
                                sqlStatement += ", ";
                            sqlStatement += String.Format("[fProjInvoiceTrans].[Dimension{0}]=[fProjInvoiceItem].[Dimension{0}]", (i == 1 ? "" : i.ToString()));
                        }
                        sqlStatement += "\n";
                        sqlStatement += "from [fProjInvoiceItem]\n";
                        sqlStatement += "where [fProjInvoiceItem].[wID]=[fProjInvoiceTrans].[wID];\n";
                    }

                    // Project Invoice Empl
                    gadi = GenericAXDimensionRepository.Instance.GetGenericDimensionInfoBySource("PROJINVOICEEMPL");
                    if (gadi != null)
                    {
                        sqlStatement += "update [fProjInvoiceTrans]\nset ";
                        for (int i = 1; i <= gadi.DimensionCount; i++)
                        {
                            if (i > 1)
                                sqlStatement += ", ";
                            sqlStatement += String.Format("[fProjInvoiceTrans].[Dimension{0}]=[fProjInvoiceEmpl].[Dimension{0}]", (i == 1 ? "" : i.ToString()));
                        }
                        sqlStatement += "\n";
                        sqlStatement += "from [fProjInvoiceEmpl]\n";
                        sqlStatement += "where [fProjInvoiceEmpl].[wID]=[fProjInvoiceTrans].[wID];\n";
                    }

                    // Project Invoice Cost
                    gadi = GenericAXDimensionRepository.Instance.GetGenericDimensionInfoBySource("PROJINVOICECOST");
                    if (gadi != null)
                    {
                        sqlStatement += "update [fProjInvoiceTrans]\nset ";
                        for (int i = 1; i <= gadi.DimensionCount; i++)
                        {
                            if (i > 1)
                                sqlStatement += ", ";
                            sqlStatement += String.Format("[fProjInvoiceTrans].[Dimension{0}]=[fProjInvoiceCost].[Dimension{0}]", (i == 1 ? "" : i.ToString()));
                        }
                        sqlStatement += "\n";
                        sqlStatement += "from [fProjInvoiceCost]\n";
                        sqlStatement += "where [fProjInvoiceCost].[wID]=[fProjInvoiceTrans].[wID];\n";
                    }

                    // The whole script, with its inserts and updates together, replaces the task's
                    // statement in one assignment.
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
