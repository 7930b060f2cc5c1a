/*
 * Extends an in-memory data warehouse model with generic dimension support: it adds lookup columns
 * to fact tables, adds one table per checked dimension, and can add an item variant table. Execute
 * runs the steps in a fixed order, and each step only starts once the step before it has returned
 * Success. Every step reads from shared singletons: GenericNAVDimensionRepository supplies the
 * dimension settings, DatawarehouseFactory holds the table model being changed, and
 * SsisTransformationRepository holds the interim transfer mappings. Changes are made in place on
 * those shared models, and progress and errors are written to GlobalsRegistry.XmlLog.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Accelerator.Core.InstallationActions;
using Accelerator.Utilities;
using Accelerator.Core.Datawarehouse.Implementation;
using Accelerator.Core.Datawarehouse;
using Accelerator.Core.DW;
using Accelerator.Core.SSIS.Model;
using Accelerator.Core.SSIS.Repository;
using Accelerator.Core.TransferModels;
using Accelerator.Core.GenericDimensions;

namespace Accelerator.Core.Modifiers.GenericDimensions.Implementation
{
    /// <summary>
    /// Runs as an IModifyTask; the caller gets the outcome through the returned ActionStatus, since
    /// every exception is caught inside the class.
    /// </summary>
    public class AddNAVGenericDimensionTables : IModifyTask 
    {
        /// <summary>
        /// Reset to an empty list at the start of each Execute call, and appended to the caller's
        /// model list once the fact table step succeeds.
        /// </summary>
        List<TransferModel> tmpModels;
        #region Implementation of IModifyTask
        
        /// <summary>
        /// Returns Error if any step fails. Column and table additions made before a failure stay
        /// in the shared warehouse model and are not undone.
        /// </summary>
        public ActionStatus Execute(List<TransferModel> models) 
        {
            ActionStatus actionStatus = ActionStatus.Success;
            try
            {
                // Resetting here keeps a second Execute call on the same instance from appending
                // the previous run's entries again.
                this.tmpModels = new List<TransferModel>();
                // First alter fact tables
                ActionStatus modifyTableActionStatus = this.ModifyFactTables(models);

                // Create generic dimension tables
                if (modifyTableActionStatus == ActionStatus.Success)
                {
                    // Dimension tables are only built after the fact tables were altered without
                    // error, so a failure there skips both table steps.
                    actionStatus = this.AddDimensionTables();
                    if(actionStatus == ActionStatus.Success)
                    {
                        // The variant table step is skipped when a dimension table could not be
                        // created.
                        actionStatus = this.AddVariantTable();
                    }
                }

                // Only the fact table status is checked here, so models are appended even when
                // AddDimensionTables or AddVariantTable returned Error.
                if (modifyTableActionStatus == ActionStatus.Success)
                {
                    models.AddRange(this.tmpModels);
                }
                else
                {
                    // ModifyFactTables has already logged its own exception; this throw only sends
                    // control to the catch below, which turns it into Error.
                    throw new Exception("Could not build DW tables");
                }
            }
            catch (Exception)
            {
                // The exception detail is dropped here, and the caller sees only the Error status.
                actionStatus = ActionStatus.Error;
            }
            return actionStatus;
        }

        /// <summary>
        /// When IncludeGenericDimensions is off, returns Success and changes nothing.
        /// </summary>
        private ActionStatus ModifyFactTables(List<TransferModel> models) 
        {
            ActionStatus actionStatus = ActionStatus.Success;
            if(GlobalsRegistry.IncludeGenericDimensions) 
            {
                if (actionStatus == ActionStatus.Success) 
                {
                    try 
                    {
                        // Each link names one fact table. Its warehouse table, interim table and
                        // interim transformation are all looked up by that same name.
                        for (int i = 0; i < GenericNAVDimensionRepository.Instance.GenericNAVDimensionLinks.Count; i++) 
                        {
                            DynamicNAVGenericDimensionLinkInfo factLookup = GenericNAVDimensionRepository.Instance.GenericNAVDimensionLinks[i];
                            IDWTable factTable = DatawarehouseFactory.Instance.Datawarehouse.FindTable(factLookup.FactTable);
                            // The transformation repository first maps the fact table name to a
                            // table name, and that name is then looked up in the warehouse. The
                            // result is null when no interim table exists.
                            IDWTable factInterimTable = DatawarehouseFactory.Instance.Datawarehouse.FindTable(SsisTransformationRepository.Instance.FindViaTableName(factLookup.FactTable));
                            ModelTransformation factInterimTransformation = SsisTransformationRepository.Instance.FindViaTransformationFromName(factLookup.FactTable);
                            // A link whose fact table is not in the warehouse is skipped without
                            // any log entry.
                            if (factTable != null) 
                            {
                                GlobalsRegistry.XmlLog.Log("Modify warehouse model - Fact table: " + factLookup.FactTable, LogType.Normal, false, true);
                                foreach(GenericDimension dim in GenericNAVDimensionRepository.Instance.GenericNAVDimensions) 
                                {
                                    // A dimension applies to this fact table only when it is
                                    // checked and its Facttables contains the fact table name.
                                    // Nothing here removes duplicates, so two matching dimensions
                                    // with the same FactColumnName add two columns with that name.
                                    if(dim.IsChecked && dim.Facttables.Contains(factLookup.FactTable)) 
                                    {
                                        // The lookup column holds the dimension code as text, so
                                        // it uses the same nvarchar(100) as the Code column of the
                                        // dimension tables.
                                        var factLookupColumn = new DWColumn();
                                        factLookupColumn.Name = dim.FactColumnName;
                                        factLookupColumn.DataType = "nvarchar";
                                        factLookupColumn.Length = 100;
                                        factLookupColumn.Identity = false;
                                        factTable.Columns.Add(factLookupColumn);
                                        // The interim side needs both the table and its
                                        // transformation. If only one of them exists, only the
                                        // fact table gets the column.
                                        if (factInterimTable != null && factInterimTransformation != null) 
                                        {
                                            var factInterimLookupColumn = new DWColumn();
                                            factInterimLookupColumn.Name = factLookupColumn.Name;
                                            factInterimLookupColumn.DataType = factLookupColumn.DataType;
                                            factInterimLookupColumn.Length = factLookupColumn.Length;
                                            factInterimLookupColumn.Identity = factLookupColumn.Identity;
                                            factInterimTable.Columns.Add(factInterimLookupColumn);

                                            // The transfer maps a source column to a destination
                                            // column with the same name, so the interim table
                                            // already needs to carry that column.
                                            var factInterimLookupTransfer = new ModelColumnTransformation();
                                            factInterimLookupTransfer.FromColumn = new ModelColumn {
                                                Name              = factInterimLookupColumn.Name,
                                                Preformatted      = false
                                            };
                                            // DT_WSTR with length 100 is the SSIS counterpart of
                                            // the nvarchar(100) warehouse column defined above.
                                            factInterimLookupTransfer.ToColumn = new ModelDestinationColumn { 
                                                DataType = SSISVirtualRuntimeDataType.DT_WSTR, 
                                                Length   = 100, 
                                                Name     = factInterimLookupColumn.Name 
                                            };
                                            factInterimTransformation.Transfers.Add(factInterimLookupTransfer);
                                        }
                                    }
                                }
                            }   
                        }
                    }
                    catch (Exception e) 
                    {
                        // Columns added to earlier fact tables before the exception stay in the
                        // model.
                        actionStatus = ActionStatus.Error;
                        GlobalsRegistry.XmlLog.LogException("Error creating DW", e);
                    }
                    // Writes an empty log line to separate this step's entries from the next
                    // step's output.
                    GlobalsRegistry.XmlLog.Log("", LogType.Normal, false, true);
                }
            }
            return actionStatus;
        }

        /// <summary>
        /// Only IsChecked selects dimensions here. Unlike ModifyFactTables, this method does not
        /// check the IncludeGenericDimensions flag.
        /// </summary>
        private ActionStatus AddDimensionTables() 
        {
            ActionStatus actionStatus = ActionStatus.Success;
            try
            {
                foreach (GenericDimension dim in GenericNAVDimensionRepository.Instance.GenericNAVDimensions)
                {
                    if (dim.IsChecked)
                    {
                        IDWTable table = new DWTable();
                        table.Name = dim.TableName;
                        
                        // The table is registered before its columns are filled in. Columns and
                        // the index are then added through the same reference.
                        DatawarehouseFactory.Instance.Datawarehouse.Tables.Add(table);

                        GlobalsRegistry.XmlLog.Log("Create warehouse model table: " + table.Name, LogType.Normal, false, true);

                        // Company plus Code form the key used by the index below. Name,
                        // Indentation, DimensionValueType and ParentCode carry the dimension
                        // value's attributes.
                        IDWColumn companyColumn = new DWColumn();
                        companyColumn.Name = "Company";
                        companyColumn.Identity = false;
                        companyColumn.DataType = "int";
                        table.Columns.Add(companyColumn);

                        IDWColumn codeColumn = new DWColumn();
                        codeColumn.Name = "Code";
                        codeColumn.Identity = false;
                        codeColumn.DataType = "nvarchar";
                        codeColumn.Length = 100;
                        table.Columns.Add(codeColumn);

                        IDWColumn nameColumn = new DWColumn();
                        nameColumn.Name = "Name";
                        nameColumn.Identity = false;
                        nameColumn.DataType = "nvarchar";
                        nameColumn.Length = 100;
                        table.Columns.Add(nameColumn);

                        IDWColumn indentationColumn = new DWColumn();
                        indentationColumn.Name = "Indentation";
                        indentationColumn.Identity = false;
                        indentationColumn.DataType = "int";
                        table.Columns.Add(indentationColumn);

                        IDWColumn dimensionValueTypeColumn = new DWColumn();
                        dimensionValueTypeColumn.Name = "DimensionValueType";
                        dimensionValueTypeColumn.DataType = "int";
                        dimensionValueTypeColumn.Identity = false;
                        table.Columns.Add(dimensionValueTypeColumn);

                        IDWColumn parentColumns = new DWColumn();
                        parentColumns.Identity = false;
                        parentColumns.Name = "ParentCode";
                        parentColumns.DataType = "nvarchar";
                        parentColumns.Length = 100;
                        table.Columns.Add(parentColumns);

                        // The index name comes from dim.Name, while the table name comes from
                        // dim.TableName.
                        IDWIndex index = new DWIndex();
                        index.Name = dim.Name + " Index";

                        // Both columns are key columns rather than included ones, in the order
                        // Company then Code.
                        IDWIndexColumn ic1 = DWIndexColumn.Convert(companyColumn);
                        ic1.IsIncluded = false;
                        IDWIndexColumn ic2 = DWIndexColumn.Convert(codeColumn);
                        ic2.IsIncluded = false;

                        index.Columns.Add(ic1);
                        index.Columns.Add(ic2);

                        table.Indexes.Add(index);
                    }
                }
            }
            catch (Exception e)
            {
                actionStatus = ActionStatus.Error;
                GlobalsRegistry.XmlLog.LogException("Error creating DW", e);
            }
            return actionStatus;
        }

        private ActionStatus AddVariantTable() {
            ActionStatus actionStatus = ActionStatus.Success;
            try {
                // The version check ignores case under the invariant culture, so a name such as
                // "LSBI 2" matches and "NAV 2" does not. The table is only built when at least one
                // variant is also checked.
                if(GlobalsRegistry.VersionName.StartsWith("lsbi", true, CultureInfo.InvariantCulture) && GenericNAVDimensionRepository.Instance.HasCheckedVariants()) { 
                    IDWTable table = new DWTable();
                    // The table name is fixed, so this method adds at most one table per run.
                    table.Name = "wdItemVariantDimensions";
                        
                    DatawarehouseFactory.Instance.Datawarehouse.Tables.Add(table);

                    GlobalsRegistry.XmlLog.Log("Create warehouse model table: " + table.Name, LogType.Normal, false, true);

                    IDWColumn companyColumn = new DWColumn();
                    companyColumn.Name = "Company";
                    companyColumn.Identity = false;
                    companyColumn.DataType = "int";
                    table.Columns.Add(companyColumn);

                    IDWColumn itemNoColumn = new DWColumn();
                    itemNoColumn.Name = "ItemNo";
                    itemNoColumn.Identity = false;
                    itemNoColumn.DataType = "nvarchar";
                    itemNoColumn.Length = 100;
                    table.Columns.Add(itemNoColumn);

                    IDWColumn codeColumn = new DWColumn();
                    codeColumn.Name = "Code";
                    codeColumn.Identity = false;
                    codeColumn.DataType = "nvarchar";
                    codeColumn.Length = 100;
                    table.Columns.Add(codeColumn);

                    IDWColumn descriptionColumn = new DWColumn();
                    descriptionColumn.Name = "Description";
                    descriptionColumn.Identity = false;
                    descriptionColumn.DataType = "nvarchar";
                    descriptionColumn.Length = 255;
                    table.Columns.Add(descriptionColumn);

                    // The descriptionColumn variable is reused for the later columns. The index
                    // below only uses companyColumn, itemNoColumn and codeColumn, so reusing it
                    // does not affect the index.
                    descriptionColumn = new DWColumn();
                    descriptionColumn.Name = "Description2";
                    descriptionColumn.Identity = false;
                    descriptionColumn.DataType = "nvarchar";
                    descriptionColumn.Length = 255;
                    table.Columns.Add(descriptionColumn);

                    // Each checked variant adds one nvarchar(255) column named by its ColumnName.
                    // With three checked variants, for example, the table gets 5 + 3 = 8 columns.
                    foreach(LSBIItemVariant lsbiItemVariant in GenericNAVDimensionRepository.Instance.LSBIItemVariants) {
                        if(lsbiItemVariant.IsChecked) {
                            descriptionColumn = new DWColumn();
                            descriptionColumn.Name = lsbiItemVariant.ColumnName;
                            descriptionColumn.Identity = false;
                            descriptionColumn.DataType = "nvarchar";
                            descriptionColumn.Length = 255;
                            table.Columns.Add(descriptionColumn);
                        }
                    }

                    // The index is named from table.Name, which gives "wdItemVariantDimensions
                    // Index".
                    IDWIndex index = new DWIndex();
                    index.Name = table.Name + " Index";

                    // The key order is Company, then ItemNo, then Code, and all three are key
                    // columns rather than included ones.
                    IDWIndexColumn ic1 = DWIndexColumn.Convert(companyColumn);
                    ic1.IsIncluded = false;
                    IDWIndexColumn ic2 = DWIndexColumn.Convert(itemNoColumn);
                    ic2.IsIncluded = false;
                    IDWIndexColumn ic3 = DWIndexColumn.Convert(codeColumn);
                    ic3.IsIncluded = false;

                    index.Columns.Add(ic1);
                    index.Columns.Add(ic2);
                    index.Columns.Add(ic3);

                    table.Indexes.Add(index);
                }
            }
            catch (Exception e) {
                actionStatus = ActionStatus.Error;
                GlobalsRegistry.XmlLog.LogException("Error creating DW", e);
            }
            return actionStatus;
        }
        #endregion
    }
}
