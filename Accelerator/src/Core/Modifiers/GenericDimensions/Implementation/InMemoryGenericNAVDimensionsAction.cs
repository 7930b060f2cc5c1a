/*
 * Builds a text script that adds dimension columns to customer, ledger and fact tables and fills
 * them from dimension value data, for an installation step that runs only when generic dimension
 * links exist. The two-output Execute checks the repository's link list, calls
 * CreateGenericDimensions, and returns the script that method left in the sqlScript field, so that
 * field is the only state passed between them. The script is assembled in one StringBuilder in a
 * fixed order: header, dCustomer column, finance ledger columns, one IMPORT per checked dimension,
 * then one add-and-update block per link. Which parts appear depends on global registries for
 * product generation, version name and active business areas.
 */
using System;
using System.Linq;
using System.Text;
using Accelerator.Core.InstallationActions;
using Accelerator.Core.GenericDimensions;
using System.Globalization;
using Accelerator.Core.SSIS.Repository;
using Accelerator.Registry;

namespace Accelerator.Core.Modifiers.GenericDimensions.Implementation
{
    public class InMemoryGenericNAVDimensionsAction : IInstallAction
    {
        /// <summary>
        /// The single-output form does no work and always reports success with an empty message;
        /// script generation happens only through the two-output overload.
        /// </summary>
        public ActionStatus Execute(out string message)
        {
            message = "";
            return ActionStatus.Success;
        }

        public ActionStatus Execute(out string message, out string script)
        {
            ActionStatus status = ActionStatus.Success;
            message = "";
            script = "";

            // With no links nothing is built: status stays Success and both message and script are
            // empty, even if some dimensions are checked.
            if (GenericNAVDimensionRepository.Instance.GenericNAVDimensionLinks.Count > 0)
            {
                status = CreateGenericDimensions(out message);
                // sqlScript is read after CreateGenericDimensions; if that call failed, the field
                // keeps whatever it held before, an empty string on a new instance, so the caller
                // gets no partial script.
                script = sqlScript;
            }


            return status;
        }

        /// <summary>
        /// Written only at the end of a successful CreateGenericDimensions and read by Execute
        /// right after; a later successful run replaces it.
        /// </summary>
        private string sqlScript = "";

        /// <summary>
        /// Any exception while building, including one from an empty TransferModels list at index
        /// 0, is logged and turns into ActionStatus.Error; message is left empty on every path.
        /// </summary>
        private ActionStatus CreateGenericDimensions(out string message)
        {
            message = "";
            ActionStatus status = ActionStatus.Success;
            StringBuilder scriptBuilder = new StringBuilder();
            
            try
            {
                scriptBuilder.AppendLine("/* Created by BI Accelerator */");

                bool firstSource;
                // Only whether some transformation targets dCustomer matters here; firstSource and
                // the found object are not used beyond the null check.
                var generalLedgerTable = Core.TransferModels.TransferModelRepository.Instance.TransferModels[0].FindTransformationFromDestinationTable("dCustomer", out firstSource);
                
                if (generalLedgerTable != null)
                {
                    scriptBuilder.AppendLine("ALTER TABLE [dCustomer] add column [DimensionSetID] = { 0 }");
                    scriptBuilder.AppendLine("");
                }

                // Ledger columns are added when the product generation is above Nav5 or the
                // version name begins with lsbi in any letter case, and only if the FINANCE
                // business area is also active.
                if (GlobalsRegistry.Product.Generation > ERPGeneration.Nav5 || GlobalsRegistry.VersionName.StartsWith("lsbi", true, CultureInfo.InvariantCulture))
                {
                    if(Registry.BusinessAreasRegistry.Instance.IsBusinessAreaActive("FINANCE"))
                    {
                        // Each detailed entry copies DimensionSetID from its parent ledger entry,
                        // matched on Company and the entry number, so the parent table must
                        // already carry that column.
                        scriptBuilder.AppendLine("ALTER TABLE [fDetailedVendorLedgEntry] add column [DimensionSetID] = { 0 }");
                        scriptBuilder.AppendLine("{");
                        scriptBuilder.AppendLine("UPDATE");
                        scriptBuilder.AppendLine("[fDetailedVendorLedgEntry] a");
                        scriptBuilder.AppendLine("INNER JOIN");
                        scriptBuilder.AppendLine("[fVendorLedgerEntry] b");
                        scriptBuilder.AppendLine("on");
                        scriptBuilder.AppendLine("a.[Company] = b.[Company]");
                        scriptBuilder.AppendLine("and");
                        scriptBuilder.AppendLine("a.[VendorLedgerEntryNo] = b.[EntryNo]");
                        scriptBuilder.AppendLine("set");
                        scriptBuilder.AppendLine("[DimensionSetID] = b.[DimensionSetID]\n");
                        scriptBuilder.AppendLine("}");
                        scriptBuilder.AppendLine("");

                        scriptBuilder.AppendLine("ALTER TABLE [fDetailedCustLedgEntry] add column [DimensionSetID] = { 0 }");
                        scriptBuilder.AppendLine("{");
                        scriptBuilder.AppendLine("UPDATE");
                        scriptBuilder.AppendLine("[fDetailedCustLedgEntry] a");
                        scriptBuilder.AppendLine("INNER JOIN");
                        scriptBuilder.AppendLine("[fCustLedgerEntry] b");
                        scriptBuilder.AppendLine("on");
                        scriptBuilder.AppendLine("a.[Company] = b.[Company]");
                        scriptBuilder.AppendLine("and");
                        scriptBuilder.AppendLine("a.[CustLedgerEntryNo] = b.[EntryNo]");
                        scriptBuilder.AppendLine("set");
                        scriptBuilder.AppendLine("[DimensionSetID] = b.[DimensionSetID]\n");
                        scriptBuilder.AppendLine("}");
                        scriptBuilder.AppendLine("");
                    }
                }

                foreach (GenericDimension dimension in GenericNAVDimensionRepository.Instance.GenericNAVDimensions)
                {
                    if (dimension.IsChecked)
                    {
                        scriptBuilder.AppendLine("IMPORT " + dimension.TableName + "=");
                        // Single quotes in the code are doubled, so a code such as O'NE lands in
                        // the filter as 'O''NE'; a null code becomes an empty string.
                        scriptBuilder.AppendLine("me.{select [Company], [Code], [Name], [Indentation], [DimensionValueType] from [tDimensionValue] where [DimensionCode] = '" + (dimension.Code ?? "").Replace("'", "''") + "'}");
                        scriptBuilder.AppendLine("");
                        
                    }
                }

                // Each link yields one block: added columns for the checked dimensions that list
                // this fact table, then one update joining the fact table to a pivoted subquery
                // over the link's dimension value table.
                foreach (DynamicNAVGenericDimensionLinkInfo link in GenericNAVDimensionRepository.Instance.GenericNAVDimensionLinks)
                {
                    string updates = "";
                    SsisTransformationRepository.Instance.FindViaTableName(link.FactTable);
                    string factName = link.FactTable;

                    scriptBuilder.AppendLine("");

                    foreach (GenericDimension currDim in GenericNAVDimensionRepository.Instance.GenericNAVDimensions)
                    {
                        if ((currDim.IsChecked) && (currDim.Facttables.Contains(link.FactTable)))
                        {
                            
                            // New columns start with an empty string value until the update below
                            // overwrites them.
                            scriptBuilder.AppendLine("ALTER TABLE [" + factName + "] add column [" + currDim.FactColumnName + "] = { '' }");
                            
                        }
                    }

                    scriptBuilder.AppendLine("{");
                    scriptBuilder.AppendLine("update");
                    scriptBuilder.AppendLine("[" + factName + "] " + factName);
                    scriptBuilder.AppendLine("left join");
                    scriptBuilder.AppendLine("(select");
                    scriptBuilder.Append(string.Format(" [{0}]", AcceleratorRegistry.Instance.CompanyIdColumnName));
                    //columns from dimvalue
                    foreach (GenericDimensionLinkKey key in link.Keys)
                    {
                        scriptBuilder.Append(string.Format(",[{0}]", key.ValueTableKey));
                    }
                    scriptBuilder.AppendLine("");
                    foreach (GenericDimension currDim in GenericNAVDimensionRepository.Instance.GenericNAVDimensions)
                    {
                        if ((currDim.IsChecked) && (currDim.Facttables.Contains(link.FactTable)))
                        {
                            // Grouping by company and the value table keys leaves one row per key
                            // set; max over the case picks that group's value code for each
                            // dimension code, so dimension AREA becomes a column named by its
                            // FactColumnName.
                            scriptBuilder.AppendLine(string.Format(" ,max(case when [DimensionCode] = '{0}' then [DimensionValueCode] else null end) as [{1}]", (currDim.Code ?? "").Replace("'", "''"), currDim.FactColumnName));
                        }
                    }
                    scriptBuilder.AppendLine(" from");
                    scriptBuilder.AppendLine(string.Format(" [{0}]", link.DimensionValueTable));
                    scriptBuilder.Append(string.Format(" group by {0}", AcceleratorRegistry.Instance.CompanyIdColumnName));
                    //columns from dimvalue
                    foreach (GenericDimensionLinkKey key in link.Keys)
                    {
                        scriptBuilder.Append(string.Format(",[{0}]", key.ValueTableKey));
                    }
                    scriptBuilder.AppendLine(") as [" + link.FactTable + "_DimensionsQuery]");
                    scriptBuilder.AppendLine("on");
                    // The alias is the fact table name plus _DimensionsQuery; with fact fSales,
                    // company column Company and one key pair DimSetID/SetID, the condition reads
                    // [fSales].[Company] = [fSales_DimensionsQuery].[Company], then and, then
                    // [fSales].[DimSetID] = [fSales_DimensionsQuery].[SetID].
                    string condition = string.Format("[{0}].[{1}] = [{2}].[{3}]", factName, AcceleratorRegistry.Instance.CompanyIdColumnName, link.FactTable + "_DimensionsQuery", AcceleratorRegistry.Instance.CompanyIdColumnName);
                    foreach (GenericDimensionLinkKey key in link.Keys)
                    {
                        condition += "\nand\n";
                        condition += string.Format("[{0}].[{1}]", factName, key.FactTableKey);
                        condition += " = ";
                        condition += string.Format("[{0}].[{1}]", link.FactTable + "_DimensionsQuery", key.ValueTableKey);
                    }
                    scriptBuilder.AppendLine(condition);

                    scriptBuilder.Append("set\n");

                    foreach (GenericDimension currDim in GenericNAVDimensionRepository.Instance.GenericNAVDimensions)
                    {
                        if ((currDim.IsChecked) && (currDim.Facttables.Contains(link.FactTable)))
                        {
                            // Assignments are comma-joined, so the separator goes in only before
                            // the second and later ones.
                            if (updates != "")
                            {
                                updates += ",\n";
                            }
                            updates += string.Format(" [{0}]", currDim.FactColumnName);
                            updates += " = ";
                            // Because the join is a left join, fact rows with no matching
                            // dimension values get n/a instead of null.
                            updates += string.Format("isnull([{0}].[{1}],'n/a')", link.FactTable + "_DimensionsQuery", currDim.FactColumnName);
                        }
                    }

                    scriptBuilder.Append(updates);
                    scriptBuilder.AppendLine("");
                    scriptBuilder.AppendLine("}");
                    scriptBuilder.AppendLine("");
                }

                sqlScript = scriptBuilder.ToString();
            }
            catch (Exception ex)
            {
                status = ActionStatus.Error;
                GlobalsRegistry.XmlLog.LogException("Error", ex);
            }

            return status;
        }
    }
}
