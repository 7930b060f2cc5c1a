/*
 * Builds the generic-dimension structure in the in-memory warehouse model and in the transfer
 * models. Execute picks one of two chains by product generation, runs its steps in order and stops
 * at the first step that does not return Success. Above generation 1 it adds one table per checked
 * dimension from the V2 repository, adds a pump into each table from the dimension's values view,
 * then adds bigint key columns to the linked fact tables. At generation 1 or below it adds
 * numbered gdDimension lookup tables, adds nvarchar Dimension columns to fact tables, then adds
 * DIMENSION column transfers to the first transfer model. All steps share state through
 * singletons: the warehouse from DatawarehouseFactory, TransferModelRepository, the two generic
 * dimension repositories and GlobalsRegistry.
 */
namespace Accelerator.Core.Modifiers.GenericDimensions.Axapta.Implementation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Accelerator.Core.InstallationActions;
    using Accelerator.Core.TransferModels;
    using Accelerator.Core.DW;
    using Accelerator.Core.Datawarehouse;
    using Accelerator.Core.SSIS.Model;
    using Accelerator.Core.GenericDimensions;
    using Accelerator.Core.GenericDimensions.Implementation;
    using Accelerator.Core.Datawarehouse.Implementation;
    using Accelerator.Utilities;

    public class AddAXGenericDimensionTables : IModifyTask
    {
        #region IModifyTask Members

        /// <summary>
        /// The order inside each chain matters. AddDimensionDataPumpsV2 looks up the tables that
        /// AddDimensionTablesV2 created so it can copy their column types. Without those tables,
        /// every pump column keeps its default type. A step that fails leaves in place whatever the
        /// earlier steps added.
        /// </summary>
        public ActionStatus Execute(List<TransferModel> models)
        {
            ActionStatus result = ActionStatus.Success;

            try
            {
                // Example: at Generation 3 the V2 chain runs, and both AddDimensionTablesV2 and
                // AddDimensionDataPumpsV2 also add the Partition column, because both test
                // Generation > 2.
                if (GlobalsRegistry.Product.Generation > 1)
                {
                    result = AddDimensionTablesV2();
                    if (result == ActionStatus.Success)
                    {
                        result = AddDimensionDataPumpsV2();

                        if (result == ActionStatus.Success)
                        {
                            result = ModifyFactTablesV2(models);
                        }
                    }

                }
                else
                {
                    result = AddTables();

                    if (result == ActionStatus.Success)
                    {
                        result = ModifyFactTables(models);

                        if (result == ActionStatus.Success)
                        {
                            result = ModifyTransferModel();
                        }
                    }

                }
            }
            catch (Exception e)
            {
                // Any exception that escapes a step becomes Error here without being logged. The
                // steps log their own exceptions before returning Error.
                result = ActionStatus.Error;
            }



            return result;
        }
        #endregion


        /// <summary>
        /// Walks every DynamicsAXGenericDimensionInfo and finds the transformation in the
        /// repository's first transfer model whose target is that info's fact table. For each
        /// dimension index it appends a transfer from the ERP column to an nvarchar(100) warehouse
        /// column (DT_WSTR). Example: with GenericDimensionCount 3 the candidates are DIMENSION to
        /// Dimension, DIMENSION2_ to Dimension2, and DIMENSION3_ to Dimension3. Each transfer is
        /// added only if that source column is not already pumped and exists in the ERP source
        /// table.
        /// </summary>
        private ActionStatus ModifyTransferModel()
        {
            ActionStatus result = ActionStatus.Success;

            try
            {
                foreach (DynamicsAXGenericDimensionInfo info in GenericAXDimensionRepository.Instance.GenericDimensionInfos)
                {
                    ModelTransformation transformation = GetTransformationByTarget(info.TargetFactTableName);
                    // Infos whose fact table has no transformation in the first transfer model are
                    // skipped without error.
                    if (transformation == null)
                    {
                        continue;
                    }
                    // ReadTable may return null. The null test in the conditions below then
                    // suppresses every transfer for this transformation.
                    ErpTable table = TransferModelRepository.Instance.TransferModels[0].Company.ErpDatabase.ReadTable(transformation.SourceTable.Name);

                    for (int i = 0; i < GenericAXDimensionRepository.Instance.GenericDimensionCount; i++)
                    {
                        // The first dimension has no numeric suffix. From the second dimension on,
                        // the suffix is i + 1, so the second dimension gets the suffix 2.
                        if (i == 0)
                        {
                            ModelColumnTransformation cTransformation = new ModelColumnTransformation();
                            ModelColumn sourceColumn = new ModelColumn();
                            sourceColumn.Name = "DIMENSION";
                            ModelDestinationColumn destinationColumn = new ModelDestinationColumn();
                            destinationColumn.Name = "Dimension";
                            destinationColumn.DataType = SSISVirtualRuntimeDataType.DT_WSTR;
                            destinationColumn.Length = 100;

                            // transfer only if the column doesnt exist already in any filter and in the source table exists the column
                            if (!transformation.IsColumnPumped(sourceColumn.Name) && table!=null && table.ColumnExist(sourceColumn.Name))
                            {
                                cTransformation.FromColumn = sourceColumn;
                                cTransformation.ToColumn = destinationColumn;
                                transformation.Transfers.Add(cTransformation);
                            }
                        }
                        else
                        {
                            ModelColumnTransformation cTransformation = new ModelColumnTransformation();
                            ModelColumn sourceColumn = new ModelColumn();
                            // Example: i = 1 gives source DIMENSION2_ (with a trailing underscore)
                            // and destination Dimension2.
                            sourceColumn.Name = "DIMENSION" + (i + 1).ToString() + "_";
                            ModelDestinationColumn destinationColumn = new ModelDestinationColumn();
                            destinationColumn.Name = "Dimension" + (i + 1).ToString();
                            destinationColumn.DataType = SSISVirtualRuntimeDataType.DT_WSTR;
                            destinationColumn.Length = 100;


                            // transfer only if the column doesnt exist already in any filter and in the source table exists the column
                            if (!transformation.IsColumnPumped(sourceColumn.Name) && table!=null && table.ColumnExist(sourceColumn.Name))
                            {
                                cTransformation.FromColumn = sourceColumn;
                                cTransformation.ToColumn = destinationColumn;
                                transformation.Transfers.Add(cTransformation);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                result = ActionStatus.Error;
                GlobalsRegistry.XmlLog.LogException("Error updating transfer model", e);
            }


            return result;
        }

        /// <summary>
        /// Adds one warehouse table, named TableNameFromName, for each checked GenericDimension and
        /// skips unchecked ones. Each table has Code bigint, Value nvarchar(255) and Description
        /// nvarchar(255). It also has Partition bigint when the product generation is above 2. Each
        /// table gets a non-included index on Code then Value. If an exception stops the loop, the
        /// tables already added stay in the warehouse model.
        /// </summary>
        private ActionStatus AddDimensionTablesV2()
        {
            ActionStatus result = ActionStatus.Success;

            try
            {
                foreach (GenericDimension dimension in GenericAXDimensionRepositoryV2.Instance.GenericDimensions)
                {
                    if (dimension.IsChecked)
                    {


                        IDWTable table = new DWTable();
                        table.Name = dimension.TableNameFromName;
                        // The table is registered in the warehouse before its columns are filled.
                        // It is therefore visible to later lookups, such as the FindTable call in
                        // AddDimensionDataPumpsV2, even if this step fails partway through.
                        DatawarehouseFactory.Instance.Datawarehouse.Tables.Add(table);
                        GlobalsRegistry.XmlLog.Log("Create warehouse model table: " + table.Name, LogType.Normal, false, true);


                        IDWColumn column = new DWColumn();
                        column.Name = "Code";
                        column.Identity = false;
                        column.DataType = "bigint";
                        table.Columns.Add(column);


                        IDWColumn column1 = new DWColumn();
                        column1.Name = "Value";
                        column1.Identity = false;
                        column1.DataType = "nvarchar";
                        column1.Length = 255;
                        table.Columns.Add(column1);


                        IDWColumn column2 = new DWColumn();
                        column2.Name = "Description";
                        column2.Identity = false;
                        column2.DataType = "nvarchar";
                        column2.Length = 255;
                        table.Columns.Add(column2);


                        // This uses the same generation test as the PARTITION mapping in
                        // AddDimensionDataPumpsV2, so that mapping always finds a matching
                        // destination column.
                        if (GlobalsRegistry.Product.Generation > 2)
                        {
                            IDWColumn column3 = new DWColumn();
                            column3.Name = "Partition";
                            column3.Identity = false;
                            column3.DataType = "bigint";
                            column3.Length = 0;
                            table.Columns.Add(column3);
                        }

                        // The index name comes from dimension.Name, while the table name comes
                        // from TableNameFromName. Its columns are converted from the Code and
                        // Value definitions above, in that order.
                        IDWIndex index = new DWIndex();
                        index.Name = dimension.Name + " Index";

                        IDWIndexColumn iColumn = DWIndexColumn.Convert(column);
                        iColumn.IsIncluded = false;

                        IDWIndexColumn iColumn1 = DWIndexColumn.Convert(column1);
                        iColumn1.IsIncluded = false;

                        index.Columns.Add(iColumn);
                        index.Columns.Add(iColumn1);

                        table.Indexes.Add(index);




                    }
                }
            }
            catch (Exception e)
            {
                result = ActionStatus.Error;
                GlobalsRegistry.XmlLog.LogException("Error creating DW", e);
            }

            // A blank log line is written whether or not the step failed.
            GlobalsRegistry.XmlLog.Log("", LogType.Normal, false, true);

            return result;
        }

        /// <summary>
        /// For every checked dimension of type Existing, adds one transformation to every transfer
        /// model. Each transformation reads the dimension's values view and writes into the table
        /// AddDimensionTablesV2 made for it. Dimensions that are not Existing get a table but no
        /// pump.
        /// </summary>
        private ActionStatus AddDimensionDataPumpsV2()
        {
            ActionStatus result = ActionStatus.Success;

            try
            {
                foreach (GenericDimension dimension in GenericAXDimensionRepositoryV2.Instance.GenericDimensions)
                {
                    if ((dimension.IsChecked) && (dimension.AxDimensionMetadata.Type == AXDimensionType.Existing))
                    {
                        foreach (TransferModel model in TransferModelRepository.Instance.TransferModels)
                        {
                            ModelTransformation mTransformation = new ModelTransformation();
                            // TransformationSafeName receives the model's current transformations
                            // together with the view name, so the name is chosen against what this
                            // model already holds.
                            mTransformation.TransformationName = SSIS.Wrapper.SSISWrapperFacade.Instance.TransformationSafeName(model.Transformations, dimension.AxDimensionMetadata.ValuesViewName);


                            ModelTable sourceTable = new ModelTable();
                            sourceTable.Name = dimension.AxDimensionMetadata.ValuesViewName;
                            mTransformation.SourceTable = sourceTable;

                            ModelTable tableToAdd = new ModelTable();
                            tableToAdd.Name = dimension.TableNameFromName;
                            mTransformation.TargetTable = tableToAdd;
                            mTransformation.FromTables.Add(sourceTable.Name);

                            List<string> sourceColumns = new List<string>();
                            List<string> destinationColumns = new List<string>();


                            // The two lists are parallel, so entry i of sourceColumns feeds entry
                            // i of destinationColumns: KEY_ to Code, VALUE to Value, NAME to
                            // Description, and PARTITION to Partition at generation 3 and above.
                            sourceColumns.Add("KEY_");
                            destinationColumns.Add("Code");

                            sourceColumns.Add("VALUE");
                            destinationColumns.Add("Value");

                            sourceColumns.Add("NAME");
                            destinationColumns.Add("Description");

                            if (GlobalsRegistry.Product.Generation > 2)
                            {
                                sourceColumns.Add("PARTITION");
                                destinationColumns.Add("Partition");
                            }


                            for (int i = 0; i < sourceColumns.Count; i++)
                            {
                                ModelColumn sourceColumn = new ModelColumn();
                                sourceColumn.Name = sourceColumns[i];
                                ModelDestinationColumn destinationColumn = new ModelDestinationColumn();
                                destinationColumn.Name = destinationColumns[i];
                                // The destination type is copied from the warehouse column of the
                                // same name. A null Length, Precision or Scale becomes 0. If the
                                // table or column is missing, the destination column keeps
                                // whatever defaults ModelDestinationColumn has.
                                IDWTable table = DatawarehouseFactory.Instance.Datawarehouse.FindTable(tableToAdd.Name);

                                if (table != null)
                                {
                                    IDWColumn column = table.FindColumn(destinationColumn.Name);

                                    if (column != null)
                                    {
                                        destinationColumn.DataType = ErpDatabase.ConvertToRuntimeDataType(column.DataType);
                                        destinationColumn.Length = column.Length == null ? 0 : column.Length.Value;
                                        destinationColumn.Precision = column.Precision == null ? 0 : column.Precision.Value;
                                        destinationColumn.Scale = column.Scale == null ? 0 : column.Scale.Value;
                                    }
                                }

                                ModelColumnTransformation cTransformation = new ModelColumnTransformation();
                                cTransformation.Type = ModelColumnTransformation.ModelColumnTranformationType.None;
                                cTransformation.FromColumn = sourceColumn;
                                cTransformation.ToColumn = destinationColumn;
                                mTransformation.Transfers.Add(cTransformation);
                            }
                            // The transformation is attached to the model only after all of its
                            // column transfers are built.
                            model.Transformations.Add(mTransformation);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                result = ActionStatus.Error;
                GlobalsRegistry.XmlLog.LogException("Error creating dimensional data pumps", e);
            }


            return result;
        }

        /// <summary>
        /// Runs only when GlobalsRegistry.IncludeGenericDimensions is set; otherwise it returns
        /// Success and logs nothing. For each dimension link whose fact table exists in the
        /// warehouse, it adds a bigint column named FactColumnNameFromName for every checked
        /// dimension that lists that fact table. Links whose fact table is not in the warehouse are
        /// skipped.
        /// </summary>
        private ActionStatus ModifyFactTablesV2(List<TransferModel> models)
        {
            ActionStatus result = ActionStatus.Success;

            if (GlobalsRegistry.IncludeGenericDimensions && result == ActionStatus.Success)
            {

                try
                {
                    for (int i = 0; i < GenericAXDimensionRepositoryV2.Instance.GenericDimensionLinks.Count; i++)
                    {
                        DynamicAXGenericDimensionLinkInfo link = GenericAXDimensionRepositoryV2.Instance.GenericDimensionLinks[i];

                        IDWTable factTable = DatawarehouseFactory.Instance.Datawarehouse.FindTable(link.FactTable);
                        ModelTransformation mTransformation = SSIS.Repository.SsisTransformationRepository.Instance.FindViaTransformationFromName(link.FactTable);

                        if (factTable != null)
                        {
                            GlobalsRegistry.XmlLog.Log("Modify warehouse model - Fact table: " + link.FactTable, LogType.Normal, false, true);

                            foreach (GenericDimension dim in GenericAXDimensionRepositoryV2.Instance.GenericDimensions)
                            {
                                if (dim.IsChecked && dim.Facttables.Contains(link.FactTable))
                                {
                                    DWColumn column = new DWColumn();
                                    column.Name = dim.FactColumnNameFromName;
                                    column.DataType = "bigint";
                                    column.Identity = false;
                                    factTable.Columns.Add(column);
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
            }

            return result;
        }

        /// <summary>
        /// Runs only when GlobalsRegistry.IncludeGenericDimensions is set. It visits every
        /// warehouse table that HasGenericDimensions reports, plus three fixed project tables, and
        /// adds nvarchar(100) Dimension columns to them. For ordinary tables, a column is added
        /// only when the table lacks it and the ERP source table of the matching transformation in
        /// the first model has the corresponding DIMENSION column.
        /// </summary>
        private ActionStatus ModifyFactTables(List<TransferModel> models)
        {
            ActionStatus result = ActionStatus.Success;

            if (GlobalsRegistry.IncludeGenericDimensions && result == ActionStatus.Success)
            {

                try
                {
                    foreach (IDWTable table in DatawarehouseFactory.Instance.Datawarehouse.Tables)
                    {
                        if (this.HasGenericDimensions(table.Name) || table.Name == "fProjBudgetEmplSplit"
                            || table.Name == "fProjForecastEmplSplit" || table.Name == "fProjInvoiceTrans")
                        {
                            bool forceAdd = false;
                            // For these three tables, forceAdd adds every Dimension column without
                            // checking the warehouse table or the ERP source.
                            if (table.Name == "fProjBudgetEmplSplit" || table.Name == "fProjForecastEmplSplit" || table.Name == "fProjInvoiceTrans")
                            {
                                forceAdd = true;
                            }


                            bool isFullPump;
                            // If no transformation in models[0] writes into this table,
                            // sourceTable stays null and only forced columns are added.
                            ModelTransformation mt = models[0].FindTransformationFromDestinationTable(table.Name, out isFullPump);
                            ErpTable sourceTable = null;
                            if (mt != null)
                            {
                                sourceTable = models[0].Company.ErpDatabase.ReadTable(mt.SourceTable.Name);
                            }

                            for (int i = 0; i < GenericAXDimensionRepository.Instance.GenericDimensionCount; i++)
                            {

                                DWColumn col = new DWColumn();
                                col.Identity = false;
                                // Example: i = 0 gives Dimension from DIMENSION, and i = 2 gives
                                // Dimension3 from DIMENSION3_.
                                string name = i == 0 ? "Dimension" : "Dimension" + (i + 1).ToString();
                                string sourceColumnName = i == 0 ? "DIMENSION" : "DIMENSION" + (i + 1).ToString() + "_";

                                if (forceAdd || (table.FindColumn(name) == null && sourceTable != null && sourceTable.ColumnExist(sourceColumnName)))
                                {
                                    col.Name = name;
                                    col.DataType = "nvarchar";
                                    col.Length = 100;
                                    col.Precision = 0;
                                    col.Scale = 0;
                                    table.AddColumn(col);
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
            }

            return result;
        }


        /// <summary>
        /// Creates one lookup table for each dimension, numbered from 1: for example, a count of 2
        /// gives gdDimension1 and gdDimension2. Each table has Name, Code and DataAreaID columns,
        /// all nvarchar(100), and an index on DataAreaID then Code. A count of 0 adds nothing and
        /// still returns Success.
        /// </summary>
        private ActionStatus AddTables()
        {
            ActionStatus result = ActionStatus.Success;

            try
            {

                for (int i = 1; i <= GenericAXDimensionRepository.Instance.GenericDimensionCount; i++)
                {
                    string tablename = "gdDimension" + i.ToString();

                    GlobalsRegistry.XmlLog.Log("Create table: " + tablename, LogType.Normal, false, true);

                    DWTable table = new DWTable();
                    table.Name = string.Format("gdDimension{0}",i.ToString());
                    DatawarehouseFactory.Instance.Datawarehouse.Tables.Add(table);

                    DWColumn col1 = new DWColumn();
                    col1.Name = "Name";
                    col1.DataType = "nvarchar";
                    col1.Identity = false;
                    col1.Length = 100;
                    col1.Precision = 0;
                    col1.Scale = 0;
                    col1.Seed = 0;

                    DWColumn col2 = new DWColumn();
                    col2.Name = "Code";
                    col2.DataType = "nvarchar";
                    col2.Identity = false;
                    col2.Length = 100;
                    col2.Precision = 0;
                    col2.Scale = 0;
                    col2.Seed = 0;

                    DWColumn col3 = new DWColumn();
                    col3.Name = "DataAreaID";
                    col3.DataType = "nvarchar";
                    col3.Identity = false;
                    col3.Length = 100;
                    col3.Precision = 0;
                    col3.Scale = 0;
                    col3.Seed = 0;


                    table.Columns.Add(col1);
                    table.Columns.Add(col2);
                    table.Columns.Add(col3);

                    // DataAreaID is the leading index column, ahead of Code.
                    DWIndex index = new DWIndex();
                    index.Name = tablename + "_index";

                    DWIndexColumn iColumn1 = DWIndexColumn.Convert(col3);
                    iColumn1.IsIncluded = false;

                    DWIndexColumn iColumn2 = DWIndexColumn.Convert(col2);
                    iColumn2.IsIncluded = false;

                    index.Columns.Add(iColumn1);
                    index.Columns.Add(iColumn2);

                    table.Indexes.Add(index);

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

        /// <summary>
        /// Does a case-insensitive comparison against each info's TargetFactTableName and stops at
        /// the first match. It returns false when the repository holds no infos.
        /// </summary>
        protected bool HasGenericDimensions(string TargetFactTableName)
        {
            bool result = false;

            foreach (DynamicsAXGenericDimensionInfo info in GenericAXDimensionRepository.Instance.GenericDimensionInfos)
            {
                if (string.Compare(info.TargetFactTableName, TargetFactTableName, true) == 0)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the first transformation in the repository's first transfer model whose target
        /// table matches, ignoring case, or null if none matches.
        /// </summary>
        private ModelTransformation GetTransformationByTarget(string targetTableName)
        {
            ModelTransformation mTRansformation = null;

            foreach (ModelTransformation transformation in TransferModelRepository.Instance.TransferModels[0].Transformations)
            {
                if (string.Compare(targetTableName, transformation.TargetTable.Name, true) == 0)
                {
                    mTRansformation = transformation;
                    break;
                }
            }

            return mTRansformation;
        }
    }
}
