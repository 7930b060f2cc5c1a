/*
 * When incremental update is on, prepares the warehouse for incremental loads. It handles each
 * transformation in the first transfer model that pumps both modifieddatetime and recid. For such
 * a transformation, it makes sure the target warehouse table has single-column indexes on RecID
 * and ModifiedDatetime. It then adds a staging table named after the target with the suffix
 * _Stage. The staging table copies the definition of each target column that one of the
 * transformation's transfers writes to, and it gets its own RecID index. Execute only wraps this
 * work and maps an escaped exception to Error.
 */
namespace Accelerator.Core.Modifiers.GenericDimensions.Axapta.Implementation
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using InstallationActions;
    using TransferModels;
    using DW;
    using Datawarehouse.Implementation;
    using Datawarehouse;
    using SSIS.Model;
    using Utilities;

    public class AddAXIncrementalStagingTables : IModifyTask
    {
        #region IModifyTask Members

        public ActionStatus Execute(List<TransferModel> models)
        {
            ActionStatus result = ActionStatus.Success;

            try
            {
                result = AddStagingTables();
            }
            catch (Exception e)
            {
                result = ActionStatus.Error;
            }


            return result;
        }

        #endregion

        private ActionStatus AddStagingTables()
        {
            ActionStatus result = ActionStatus.Success;

            try
            {
                foreach (ModelTransformation transformation in TransferModelRepository.Instance.TransferModels[0].Transformations)
                {
                    // The incremental flag is tested per transformation. When it is off, nothing
                    // is added and the result is Success.
                    if (GlobalsRegistry.Instance.IncrementalUpdate && transformation.IsColumnPumped("modifieddatetime") && transformation.IsColumnPumped("recid"))
                    {
                        // The target table must already exist in the warehouse model. If it does
                        // not, the null reference fails inside the try, and the method logs and
                        // returns Error.
                        IDWTable sourceTable = DatawarehouseFactory.Instance.Datawarehouse.FindTable(transformation.TargetTable.Name);
                        sourceTable.EnsureSingleColumnIndex("RecID");
                        sourceTable.EnsureSingleColumnIndex("ModifiedDatetime");


                        IDWTable table = new DWTable();
                        // Example: a target fact table fSales gets a staging table fSales_Stage.
                        table.Name = sourceTable.Name + "_Stage";
                        DatawarehouseFactory.Instance.Datawarehouse.Tables.Add(table);
                        GlobalsRegistry.XmlLog.Log("Create warehouse model table: " + table.Name, LogType.Normal, false, true);


                        foreach (ModelColumnTransformation columnTransform in transformation.Transfers)
                        {
                            // Transfers whose destination column is not in the target table are
                            // left out of the staging table. Matched columns copy identity, type,
                            // length, precision and scale, so their definitions match the target.
                            IDWColumn sourceColumn = sourceTable.FindColumn(columnTransform.ToColumn.Name);

                            if (sourceColumn != null)
                            {

                                IDWColumn column = new DWColumn();
                                column.Name = sourceColumn.Name;
                                column.Identity = sourceColumn.Identity;
                                column.DataType = sourceColumn.DataType;
                                column.Length = sourceColumn.Length;
                                column.Precision = sourceColumn.Precision;
                                column.Scale = sourceColumn.Scale;
                                table.Columns.Add(column);

                                // The recid test ignores case. The index column is converted from
                                // the target table's column. In the example above the index would
                                // be named fSales_Stage_RecID_Index.
                                if (sourceColumn.Name.ToLower() == "recid")
                                {
                                    IDWIndex index = new DWIndex();
                                    index.Name = table.Name + "_RecID_Index";
                                    IDWIndexColumn indexColumn = DWIndexColumn.Convert(sourceColumn);
                                    indexColumn.IsIncluded = false;
                                    index.Columns.Add(indexColumn);
                                    table.Indexes.Add(index);
                                }


                            }                            
                        }

                        

                    }
                }
            }
            catch (Exception e)
            {
                result = ActionStatus.Error;
                GlobalsRegistry.XmlLog.LogException("Error creating DW", e);
            }

            GlobalsRegistry.XmlLog.Log("", LogType.Normal, false, true);

            return result;
        }
    }
}
