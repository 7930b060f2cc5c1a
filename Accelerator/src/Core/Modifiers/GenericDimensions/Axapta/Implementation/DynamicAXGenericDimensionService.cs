/*
 * Builds Analysis Services generic dimensions from Dynamics AX dimension metadata, then writes the
 * matching SQL and quality-check settings into the SSIS package. CreateGenericDimensions stores
 * the AMO database in a field and then takes one of two paths. The newer path runs
 * CreateDataSourceView, CreateDimensions and CreateCubeDimensions in that order; the legacy path
 * builds numbered gdDimensionN tables inline. GlobalsRegistry.Product.Generation above 1 selects
 * the newer path in every method that branches. ConfigureSsisPackage separately fills the truncate
 * and create SQL tasks and the last quality-check task, reading GenericAXDimensionRepositoryV2 on
 * the newer path and GenericAXDimensionRepository on the legacy one. Later steps depend on earlier
 * ones: dimensions bind to DSV tables created first, and cube wiring finds dimensions by the
 * TranslatedName stored on each GenericDimension.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.OleDb;
using Accelerator.Utilities;
using Accelerator.Core.Datawarehouse;
using Accelerator.Core.InstallationActions;
using Accelerator.Core.SSIS.Wrapper;
using Microsoft.AnalysisServices;

namespace Accelerator.Core.Modifiers.GenericDimensions.Axapta.Implementation
{
    /// <summary>
    /// Holds no settings of its own beyond the database set by CreateGenericDimensions. Every
    /// dimension list is read from repository singletons, so the output follows whatever those
    /// repositories hold at call time.
    /// </summary>
    public class DynamicAXGenericDimensionService
    {
        /// <summary>
        /// AMO database being modified. CreateGenericDimensions assigns it first;
        /// CreateDataSourceView, CreateDimensions and CreateCubeDimensions read it, so they must
        /// not run before it is set.
        /// </summary>
        private Database amoDatabase;

        #region public

        /// <summary>
        /// Adds generic dimensions to the database and binds them into its cubes, saving changes to
        /// the server as it goes. On the legacy path, one dimension is created for each index up to
        /// GenericDimensionCount. Its DSV table gdDimensionN is created or reused, fact tables are
        /// related to it on DataAreaID plus the matching DimensionN column, and each cube measure
        /// group bound to such a fact table gets a granularity attribute on the new dimension.
        /// </summary>
        public void CreateGenericDimensions(Database database)
        {
            // Stored before either path runs, because the private builders read this field rather
            // than taking a parameter.
            amoDatabase = database;

            // All DSV work uses the first data source view, so the database must have at least
            // one.
            DataSourceView dataSourceView = amoDatabase.DataSourceViews[0];
            // Generation above 1 uses the newer repository. The three steps must run in this
            // order: dimensions bind to tables added by CreateDataSourceView, and cube wiring
            // finds dimensions by the TranslatedName that CreateDimensions assigns.
            if (GlobalsRegistry.Product.Generation > 1)
            {
                CreateDataSourceView();
                CreateDimensions();
                CreateCubeDimensions();
                return;
            }

            // Copied into a local list so that project split-table entries can be appended below
            // without altering the repository's own collection.
            List<Core.GenericDimensions.DynamicsAXGenericDimensionInfo> genericDimensionInfos = new List<Core.GenericDimensions.DynamicsAXGenericDimensionInfo>();
            foreach (Core.GenericDimensions.DynamicsAXGenericDimensionInfo info in Core.GenericDimensions.Implementation.GenericAXDimensionRepository.Instance.GenericDimensionInfos)
            {
                genericDimensionInfos.Add(info);
            }

            // With the PROJECT business area active, split and transaction fact tables get an
            // entry that reuses the dimension count of their source; a source missing from the
            // repository adds nothing. For example, a PROJBUDGETEMPL entry with DimensionCount 3
            // yields fProjBudgetEmplSplit with 3 dimension columns.
            if (Accelerator.Registry.BusinessAreasRegistry.Instance.IsBusinessAreaActive("PROJECT"))
            {
                Core.GenericDimensions.DynamicsAXGenericDimensionInfo sourceInfo = null;
                sourceInfo = GetDimensionInfoBySource("PROJBUDGETEMPL");
                if (sourceInfo != null)
                {
                    Core.GenericDimensions.DynamicsAXGenericDimensionInfo info = new Core.GenericDimensions.DynamicsAXGenericDimensionInfo();
                    info.DimensionCount = sourceInfo.DimensionCount;
                    info.TargetFactTableName = "fProjBudgetEmplSplit";
                    genericDimensionInfos.Add(info);
                }

                sourceInfo = GetDimensionInfoBySource("PROJFORECASTEMPL");
                if (sourceInfo != null)
                {
                    Core.GenericDimensions.DynamicsAXGenericDimensionInfo info = new Core.GenericDimensions.DynamicsAXGenericDimensionInfo();
                    info.DimensionCount = sourceInfo.DimensionCount;
                    info.TargetFactTableName = "fProjForecastEmplSplit";
                    genericDimensionInfos.Add(info);
                }

                sourceInfo = GetDimensionInfoBySource("PROJINVOICEITEM");
                if (sourceInfo != null)
                {
                    Core.GenericDimensions.DynamicsAXGenericDimensionInfo info = new Core.GenericDimensions.DynamicsAXGenericDimensionInfo();
                    info.DimensionCount = sourceInfo.DimensionCount;
                    info.TargetFactTableName = "fProjInvoiceTrans";
                    genericDimensionInfos.Add(info);
                }
            }

            // i is zero-based here, while table and column names are one-based: i = 0 maps to
            // gdDimension1 and fact column Dimension, and i = 1 maps to gdDimension2 and
            // Dimension2.
            for (int i = 0; i < Core.GenericDimensions.Implementation.GenericAXDimensionRepository.Instance.GenericDimensionCount; ++i)
            {
                string prefix = "gdDimension";
                string tableName = prefix + (i + 1).ToString();
                DataTable dataTable = null;
                // An existing table is reused and its metadata rewritten, so a second run on the
                // same DSV does not fail on a duplicate table name.
                if (dataSourceView.Schema.Tables.Contains(tableName))
                {
                    dataTable = dataSourceView.Schema.Tables[tableName];
                }
                else
                {
                    dataTable = dataSourceView.Schema.Tables.Add(tableName);
                }

                // Indexer assignment overwrites existing entries, whereas ExtendedProperties.Add
                // throws on a key that already exists; this keeps a reused table from failing
                // here.
                dataTable.ExtendedProperties["TableType"] = "Table";
                dataTable.ExtendedProperties["DbSchemaName"] = "dbo";
                dataTable.ExtendedProperties["DbTableName"] = tableName;

                // Each of the three columns is fetched if present or added otherwise, then forced
                // to a 100-character string, so a reused table ends with the same shape as a new
                // one.
                DataColumn dataAreaIDColumn = dataTable.Columns.Contains("DataAreaID") ? dataTable.Columns["DataAreaID"] : dataTable.Columns.Add("DataAreaID");
                dataAreaIDColumn.DataType = typeof(string);
                dataAreaIDColumn.MaxLength = 100;
                dataAreaIDColumn.ExtendedProperties["DbColumnName"] = "DataAreaID";

                DataColumn codeColumn = dataTable.Columns.Contains("Code") ? dataTable.Columns["Code"] : dataTable.Columns.Add("Code");
                codeColumn.DataType = typeof(string);
                codeColumn.MaxLength = 100;
                codeColumn.ExtendedProperties["DbColumnName"] = "Code";

                DataColumn nameColumn = dataTable.Columns.Contains("Name") ? dataTable.Columns["Name"] : dataTable.Columns.Add("Name");
                nameColumn.DataType = typeof(string);
                nameColumn.MaxLength = 100;
                nameColumn.ExtendedProperties["DbColumnName"] = "Name";

                // For each fact-table entry, only the first DSV table whose DbTableName equals the
                // target is used. The inner loop breaks after that table whatever the outcome, so
                // at most one DSV table per entry is related to this dimension.
                foreach (Core.GenericDimensions.DynamicsAXGenericDimensionInfo info in genericDimensionInfos)
                {
                    foreach (DataTable dataSourceViewTable in dataSourceView.Schema.Tables)
                    {
                        // i < DimensionCount limits the relation to dimensions the fact table
                        // carries. With DimensionCount 2, only i = 0 and i = 1 (Dimension and
                        // Dimension2) are linked.
                        if (dataSourceViewTable.ExtendedProperties["DbTableName"].ToString() == info.TargetFactTableName &&
                            i < info.DimensionCount)
                        {
                            // The first dimension's column has no number: i = 0 gives "Dimension",
                            // and i = 2 gives "Dimension3".
                            string columnName = (i == 0 ? "Dimension" : "Dimension" + (i + 1).ToString());
                            Core.DW.IDWTable dwTable = DatawarehouseFactory.Instance.Datawarehouse.FindTable(info.TargetFactTableName);
                            // The relation is built only when the warehouse table actually has
                            // that column, so no DSV relation is made for a dimension the
                            // warehouse table lacks.
                            if (dwTable != null && dwTable.FindColumn(columnName) != null)
                            {
                                DataColumn[] parentColumns = new DataColumn[2];
                                DataColumn[] childColumns = new DataColumn[2];

                                parentColumns[0] = dataSourceViewTable.Columns["DataAreaID"];
                                childColumns[0] = dataAreaIDColumn;

                                // The fact-side column is added to the DSV table as a
                                // 100-character string when the DSV does not list it yet, matching
                                // the Code column it joins to.
                                parentColumns[1] = dataSourceViewTable.Columns[columnName];
                                if (parentColumns[1] == null)
                                {
                                    parentColumns[1] = dataSourceViewTable.Columns.Add(columnName);

                                    parentColumns[1].DataType = typeof(string);
                                    parentColumns[1].MaxLength = 100;
                                    parentColumns[1].ExtendedProperties.Add("DbColumnName", columnName);
                                }
                                childColumns[1] = codeColumn;

                                // The composite key (DataAreaID, Code) is marked as the logical
                                // primary key once per gdDimension table; later fact tables in the
                                // loop reuse it.
                                if (!dataTable.Constraints.Contains(dataTable.TableName + "_PrimaryKey"))
                                {
                                    UniqueConstraint primaryKeyConstraint = dataTable.Constraints.Add(dataTable.TableName + "_PrimaryKey", childColumns, true) as UniqueConstraint;
                                    primaryKeyConstraint.ExtendedProperties.Add("IsLogical", true);
                                }

                                // Relations.Add takes parent columns before child columns, so the
                                // gdDimension key columns become the parent and the fact columns
                                // the child, despite the variable names. The relation is named
                                // factTable_gdDimensionN.
                                DataRelation dataRelation = dataSourceView.Schema.Relations.Add(dataSourceViewTable.TableName + "_" + dataTable.TableName, childColumns, parentColumns);
                                dataRelation.ExtendedProperties.Add("IsLogical", true);
                            }

                            break;
                        }
                    }
                }

                // The name is the translated word for Dimension followed by the one-based number;
                // if the translation returns "Dimension", i = 0 gives "Dimension 1".
                string dimensionName = Translator.TranslateSolution("Dimension", new LangContext[1]) + " " + (i + 1).ToString();
                // The ID is derived from the same name through Utils.GetSyntacticallyValidID, and
                // the dimension is bound to the first DSV, the one edited above.
                Dimension dimension = amoDatabase.Dimensions.Add(dimensionName, Utils.GetSyntacticallyValidID(dimensionName, typeof(Dimension)));
                dimension.Type = DimensionType.Regular;
                dimension.AttributeAllMemberName = "All " + dimensionName;
                dimension.Source = new DataSourceViewBinding(amoDatabase.DataSourceViews[0].ID);
                dimension.StorageMode = DimensionStorageMode.Molap;
                // Null keys go to the visible unknown member named "n/a", through the
                // NullProcessing.UnknownMember set on each key column below.
                dimension.UnknownMember = UnknownMemberBehavior.Visible;
                dimension.UnknownMemberName = "n/a";
                {
                    // A hidden key attribute with a composite key of DataAreaID then Code, so the
                    // same code in two companies stays two members; its displayed name is the code
                    // alone.
                    DimensionAttribute keyAttribute = dimension.Attributes.Add(dimensionName + " Key", Utils.GetSyntacticallyValidID(dimensionName + " Key", typeof(DimensionAttribute)));
                    keyAttribute.Usage = AttributeUsage.Key;
                    keyAttribute.AttributeHierarchyVisible = false;
                    keyAttribute.OrderBy = OrderBy.Key;
                    {
                        DataItem dataItem = new DataItem(dataTable.TableName, dataAreaIDColumn.ColumnName);
                        keyAttribute.KeyColumns.Add(dataItem);
                        dataItem.NullProcessing = NullProcessing.UnknownMember;

                        dataItem = new DataItem(dataTable.TableName, codeColumn.ColumnName);
                        keyAttribute.KeyColumns.Add(dataItem);
                        dataItem.NullProcessing = NullProcessing.UnknownMember;

                        keyAttribute.NameColumn = new DataItem(dataTable.TableName, codeColumn.ColumnName);

                        // A name attribute, keyed and labelled by the Name column and ordered by
                        // that key.
                        DimensionAttribute nameAttribute = dimension.Attributes.Add(dimensionName + " " + Translator.TranslateSolution("Name", new LangContext[1]), Utils.GetSyntacticallyValidID(dimensionName + " " + Translator.TranslateSolution("Name", new LangContext[1]), typeof(DimensionAttribute)));
                        nameAttribute.Usage = AttributeUsage.Regular;
                        nameAttribute.OrderBy = OrderBy.Key;
                        dataItem = new DataItem(dataTable.TableName, nameColumn.ColumnName);
                        nameAttribute.KeyColumns.Add(dataItem);
                        dataItem.NullProcessing = NullProcessing.UnknownMember;
                        nameAttribute.NameColumn = new DataItem(dataTable.TableName, nameColumn.ColumnName);

                        // A second visible attribute that exposes the Code column, captioned with
                        // the translated word for Number.
                        DimensionAttribute codeAttribute = dimension.Attributes.Add(dimensionName + " " + Translator.TranslateSolution("Number", new LangContext[1]), Utils.GetSyntacticallyValidID(dimensionName + " " + Translator.TranslateSolution("Number", new LangContext[1]), typeof(DimensionAttribute)));
                        codeAttribute.Usage = AttributeUsage.Regular;
                        codeAttribute.OrderBy = OrderBy.Key;
                        dataItem = new DataItem(dataTable.TableName, codeColumn.ColumnName);
                        codeAttribute.KeyColumns.Add(dataItem);
                        dataItem.NullProcessing = NullProcessing.UnknownMember;
                        codeAttribute.NameColumn = new DataItem(dataTable.TableName, codeColumn.ColumnName);


                        // The DSV is saved before the dimension so the server already holds the
                        // gdDimension table and relations the dimension binds to.
                        dataSourceView.Update();
                        dimension.Update();

                        //update cube dimensions
                        foreach (Cube cube in amoDatabase.Cubes)
                        {
                            // Only measure groups whose first partition is bound to a DSV table
                            // are considered; query-bound groups fail the cast and are skipped by
                            // the null check below.
                            foreach (MeasureGroup measureGroup in cube.MeasureGroups)
                            {
                                DsvTableBinding tableBinding = measureGroup.Partitions[0].Source as DsvTableBinding;
                                if (tableBinding == null)
                                {
                                    continue;
                                }
                                // The binding's table ID leads to the DbTableName extended
                                // property, the physical fact table name compared with the
                                // entries' targets.
                                DataTable factDataTable = amoDatabase.DataSourceViews[0].Schema.Tables[tableBinding.TableID];
                                string targetFactTableName = (string)factDataTable.ExtendedProperties["DbTableName"];

                                foreach (Core.GenericDimensions.DynamicsAXGenericDimensionInfo info in genericDimensionInfos)
                                {
                                    // The match ignores case. The first matching entry decides,
                                    // and the loop breaks even when the fact table lacks the
                                    // column.
                                    if (string.Compare(info.TargetFactTableName, targetFactTableName, true) == 0)
                                    {
                                        string columnName = (i == 0 ? "Dimension" : "Dimension" + (i + 1).ToString());
                                        // Presence is checked on the DSV fact table, which the
                                        // relation step above may just have extended with this
                                        // column.
                                        if (factDataTable.Columns[columnName] != null)
                                        {
                                            CubeDimension cubeDimension = null;
                                            // The cube dimension is reused by ID when another
                                            // measure group already added it, so each cube gets
                                            // one cube dimension per generic dimension.
                                            if (cube.Dimensions.Contains(dimension.ID))
                                            {
                                                cubeDimension = cube.Dimensions[dimension.ID];
                                            }
                                            else
                                            {
                                                cubeDimension = cube.Dimensions.Add(dimension.ID);
                                            }
                                            // The measure group joins on the dimension's key
                                            // attribute at granularity. Its key columns,
                                            // DataAreaID then DimensionN, line up in order with
                                            // the key attribute's DataAreaID and Code.
                                            MeasureGroupAttribute attr = measureGroup.Dimensions.Add(cubeDimension.ID).Attributes.Add(keyAttribute.ID);
                                            attr.Type = MeasureGroupAttributeType.Granularity;
                                            attr.KeyColumns.Add(new DataItem(amoDatabase.DataSourceViews[0].Schema.Tables[tableBinding.TableID].TableName, "DataAreaID"));
                                            attr.KeyColumns.Add(new DataItem(amoDatabase.DataSourceViews[0].Schema.Tables[tableBinding.TableID].TableName, columnName));
                                        }

                                        break;
                                    }
                                }
                            }

                            // Each cube is saved together with all its dependent objects, so the
                            // added cube dimension and measure group attributes reach the server
                            // in one call.
                            cube.Update(UpdateOptions.ExpandFull);
                        }
                    }
                }

            }

            // Final save of the DSV and the database after all dimensions; each dimension and cube
            // was already saved inside the loop.
            dataSourceView.Update();
            amoDatabase.Update();
        }

        /// <summary>
        /// Runs three package steps in a fixed order: the truncate SQL, then the create SQL, then
        /// the quality-check setup. A step runs only when the previous one returned Success;
        /// otherwise the result becomes Error and the remaining steps are skipped.
        /// ModifyQualityCheck's own result is returned as it is.
        /// </summary>
        public ActionStatus ConfigureSsisPackage()
        {
            ActionStatus status = TruncateGenericDimensions();
            if (status == ActionStatus.Success)
            {
                if (status == ActionStatus.Success)
                {
                    status = GenerateGenericDimensions();
                    if (status == ActionStatus.Success)
                    {
                        status = ModifyQualityCheck();
                    }
                    else
                    {
                        status = ActionStatus.Error;
                    }
                }
                else
                {
                    status = ActionStatus.Error;
                }
            }
            else
            {
                status = ActionStatus.Error;
            }

            return status;
        }

        #endregion

        #region private

        /// <summary>
        /// Doubles each closing bracket so a name can sit inside [ ] delimiters; for example, "a]b"
        /// becomes "a]]b". A null name is returned as null.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return name == null ? name : name.Replace("]", "]]");
        }

        /// <summary>
        /// Writes the SQL of the "Truncate Generic Dimensions" task. Any exception, including one
        /// from the task lookup, is logged and turned into Error.
        /// </summary>
        private ActionStatus TruncateGenericDimensions()
        {
            ActionStatus returnValue = ActionStatus.Success;
            try
            {
                Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask.ExecuteSQLTask task = SsisPackageWrapper.Instance.GetSqlTask("Truncate Generic Dimensions");
                // Starts with a header comment line; every statement below ends with its own
                // newline.
                string sql = "-- Created by the Accelerator" + '\n';
                if (GlobalsRegistry.Product.Generation > 1)
                {
                    // Newer path: one truncate per checked dimension, using its table name with
                    // brackets escaped.
                    foreach (Core.GenericDimensions.GenericDimension dimension in Core.GenericDimensions.GenericAXDimensionRepositoryV2.Instance.GenericDimensions)
                    {
                        if (dimension.IsChecked)
                        {
                            sql += string.Format("truncate table [{0}];\n", QuoteIdentifier(dimension.TableNameFromName));
                        }
                    }
                }
                else
                {
                    // The legacy path counts from 1, so a count of 2 yields "truncate table
                    // [gdDimension1];" and then "truncate table [gdDimension2];".
                    for (int i = 1; i <= Core.GenericDimensions.Implementation.GenericAXDimensionRepository.Instance.GenericDimensionCount; ++i)
                    {
                        sql += string.Format("truncate table [gdDimension{0}];\n", i);
                    }
                }

                // Assigned once at the end, so a failure while building leaves the task's previous
                // SQL in place.
                task.SqlStatementSource = sql;
            }
            catch (Exception ex)
            {
                returnValue = ActionStatus.Error;
                GlobalsRegistry.XmlLog.LogException("Error", ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Writes the SQL of the "Create Generic Dimensions" task, which fills the dimension tables
        /// and then writes dimension keys into the fact tables. Failures are logged and return
        /// Error without changing the task.
        /// </summary>
        private ActionStatus GenerateGenericDimensions()
        {
            ActionStatus returnValue = ActionStatus.Success;
            try
            {
                Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask.ExecuteSQLTask task = SsisPackageWrapper.Instance.GetSqlTask("Create Generic Dimensions");
                // The header has no trailing newline; each block below starts with its own "\n".
                string sql = "-- Created by the Accelerator";
                if (GlobalsRegistry.Product.Generation > 1)
                {
                    foreach (Core.GenericDimensions.GenericDimension dimension in Core.GenericDimensions.GenericAXDimensionRepositoryV2.Instance.GenericDimensions)
                    {
                        // Only checked dimensions of Custom type get an insert; other types are
                        // not filled by this script.
                        if (dimension.IsChecked && dimension.AxDimensionMetadata.Type == Core.GenericDimensions.AXDimensionType.Custom)
                        {
                            sql += "\n";
                            // Each insert copies the RecID, Value and Description of the financial
                            // tags whose attribute values belong to this dimension into the Code,
                            // Value and Description columns of the dimension table.
                            sql += string.Format("insert into\n[{0}] ([{1}],[{2}],[{3}])\n", QuoteIdentifier(dimension.TableNameFromName), "Code", "Value", "Description");
                            sql += string.Format("select\n[{0}].[{1}],[{0}].[{2}],[{0}].[{3}]\n", "tDimensionFinancialTag", "RecID", "Value", "Description");
                            sql += string.Format("from\n[{0}]\n", "tDimensionAttributeValue");
                            sql += string.Format("inner join\n[{0}]\n", "tDimensionFinancialTag");
                            sql += string.Format("on\n[{0}].[{1}]=[{2}].[{3}]\n", "tDimensionAttributeValue", "EntityInstance", "tDimensionFinancialTag", "RecID");
                            // From generation 3 on, the join also requires equal Partition
                            // columns, so a tag and its attribute value must come from the same
                            // partition.
                            if (GlobalsRegistry.Product.Generation > 2)
                            {
                                sql += string.Format("and\n[{0}].[{1}]=[{2}].[{1}]\n", "tDimensionAttributeValue", "Partition", "tDimensionFinancialTag");
                            }
                            // dimension.Code is written unquoted, as the DimensionAttribute number
                            // to filter on.
                            sql += string.Format("where\n[{0}].[{1}]={2}\n", "tDimensionAttributeValue", "DimensionAttribute", dimension.Code);
                            // Each insert ends with a GO line, which splits the script into
                            // separate batches.
                            sql += "GO\n";
                        }
                    }

                    // Collects one update statement for each link that has at least one checked
                    // dimension on its fact table.
                    StringBuilder dimensionsCommand = new StringBuilder();
                    foreach (Core.GenericDimensions.DynamicAXGenericDimensionLinkInfo link in Core.GenericDimensions.GenericAXDimensionRepositoryV2.Instance.GenericDimensionLinks)
                    {
                        // A first key named DefaultDimension, in any case, selects the value-set
                        // tables as the pivot source; any other key selects the value-combination
                        // tables.
                        bool oldestWay = (link.Keys[0].FactTableKey.Equals("DefaultDimension", StringComparison.InvariantCultureIgnoreCase) ? true : false);
                        string updateColumns = "";
                        Core.SSIS.Repository.SsisTransformationRepository.Instance.FindViaTableName(link.FactTable);
                        // Remembers where this link's text starts, so it can be cut off again when
                        // no column qualifies.
                        int linkStart = dimensionsCommand.Length;
                        dimensionsCommand.Append("\n");
                        dimensionsCommand.Append("update\n[" + link.FactTable + "]\n");
                        dimensionsCommand.Append("set\n");
                        foreach (Core.GenericDimensions.GenericDimension dimension in Core.GenericDimensions.GenericAXDimensionRepositoryV2.Instance.GenericDimensions)
                        {
                            // A dimension contributes a column to this update only when it is
                            // checked and lists the link's fact table.
                            if (dimension.IsChecked && dimension.Facttables.Contains(link.FactTable))
                            {
                                if (updateColumns != "")
                                {
                                    updateColumns += ",\n";
                                }
                                // Each assignment takes the pivoted value, or 0 when the join
                                // finds none. For fact table fSales and column Dept it reads
                                // "[fSales].[Dept] = isnull([fSales_DimensionsQuery].[Dept],0)".
                                updateColumns += string.Format("[{0}].[{1}]", link.FactTable, QuoteIdentifier(dimension.FactColumnNameFromName));
                                updateColumns += " = ";
                                updateColumns += string.Format("isnull([{0}].[{1}],0)", link.FactTable + "_DimensionsQuery", QuoteIdentifier(dimension.FactColumnNameFromName));
                            }
                        }
                        // With no qualifying column, the partly written "update ... set" is
                        // removed by resetting Length, so no empty update is emitted.
                        if (updateColumns == "")
                        {
                            dimensionsCommand.Length = linkStart;
                            continue;
                        }
                        dimensionsCommand.Append(updateColumns);
                        dimensionsCommand.Append("\nfrom\n");
                        dimensionsCommand.Append(string.Format("[{0}]", link.FactTable));
                        dimensionsCommand.Append("\nleft outer join\n");
                        if (oldestWay)
                        {
                            // The derived table exposes the set or combination RecID as SetID, the
                            // column the outer join matches on.
                            dimensionsCommand.Append("(select\ntDimensionAttributeValueSet.RecID AS SetID\n");
                        }
                        else
                        {
                            dimensionsCommand.Append("(select\ndDimensionAttributeValueCombination.RecID AS SetID\n");
                        }

                        foreach (Core.GenericDimensions.GenericDimension dimension in Core.GenericDimensions.GenericAXDimensionRepositoryV2.Instance.GenericDimensions)
                        {
                            if (dimension.IsChecked && dimension.Facttables.Contains(link.FactTable))
                            {
                                // Pivots attribute values into columns. Rows are grouped per set,
                                // and MAX keeps the EntityInstance of the row whose attribute
                                // RecID equals the dimension code, with NULL everywhere else,
                                // giving one column per dimension. The leading comma follows the
                                // SetID column.
                                dimensionsCommand.Append(string.Format(",MAX(CASE WHEN tDimensionAttribute.RecID = {0} THEN tDimensionAttributeValue.EntityInstance ELSE NULL END) AS [{1}]\n", dimension.Code, QuoteIdentifier(dimension.FactColumnNameFromName)));
                            }
                        }

                        if (oldestWay)
                        {
                            // Value-set chain: set, set item, attribute value, attribute, grouped
                            // by the set RecID.
                            dimensionsCommand.Append("from\n[tDimensionAttributeValueSet]");
                            dimensionsCommand.Append("\ninner join\n");
                            dimensionsCommand.Append("tDimensionAttributeValueSetItem");
                            dimensionsCommand.Append("\non\n");
                            dimensionsCommand.Append("tDimensionAttributeValueSet.RecID = tDimensionAttributeValueSetItem.DimensionAttributeValueSet");
                            dimensionsCommand.Append("\ninner join\n");
                            dimensionsCommand.Append("tDimensionAttributeValue");
                            dimensionsCommand.Append("\non\n");
                            dimensionsCommand.Append("tDimensionAttributeValue.RecID = tDimensionAttributeValueSetItem.DimensionAttributeValue");
                            dimensionsCommand.Append("\ninner join\n");
                            dimensionsCommand.Append("tDimensionAttribute");
                            dimensionsCommand.Append("\non\n");
                            dimensionsCommand.Append("tDimensionAttribute.RecID = tDimensionAttributeValue.DimensionAttribute");
                            dimensionsCommand.Append("\ngroup by\n");
                            dimensionsCommand.Append("tDimensionAttributeValueSet.RecID");
                        }
                        else
                        {
                            // Combination chain: combination, group combination, level value,
                            // attribute value, attribute, grouped by the combination RecID.
                            dimensionsCommand.Append("from\n[dDimensionAttributeValueCombination]");
                            dimensionsCommand.Append("\ninner join\n");
                            dimensionsCommand.Append("tDimensionAttributeValueGroupCombination");
                            dimensionsCommand.Append("\non\n");
                            dimensionsCommand.Append("dDimensionAttributeValueCombination.RecID = tDimensionAttributeValueGroupCombination.DimensionAttributeValueCombination");
                            dimensionsCommand.Append("\ninner join\n");
                            dimensionsCommand.Append("tDimensionAttributeLevelValue");
                            dimensionsCommand.Append("\non\n");
                            dimensionsCommand.Append("tDimensionAttributeLevelValue.DimensionAttributeValueGroup = tDimensionAttributeValueGroupCombination.DimensionAttributeValueGroup");
                            dimensionsCommand.Append("\ninner join\n");
                            dimensionsCommand.Append("tDimensionAttributeValue");
                            dimensionsCommand.Append("\non\n");
                            dimensionsCommand.Append("tDimensionAttributeValue.RecID = tDimensionAttributeLevelValue.DimensionAttributeValue");
                            dimensionsCommand.Append("\ninner join\n");
                            dimensionsCommand.Append("tDimensionAttribute");
                            dimensionsCommand.Append("\non\n");
                            dimensionsCommand.Append("tDimensionAttribute.RecID = tDimensionAttributeValue.DimensionAttribute");
                            dimensionsCommand.Append("\ngroup by\n");
                            dimensionsCommand.Append("dDimensionAttributeValueCombination.RecID");
                        }

                        // The derived table is aliased factTable_DimensionsQuery, the prefix used
                        // in the set assignments, and joined to SetID on the link's first key
                        // only. The left join keeps fact rows with no match, and isnull then sets
                        // their columns to 0.
                        dimensionsCommand.Append(")\nas [" + link.FactTable + "_DimensionsQuery]");
                        dimensionsCommand.Append("\non\n");
                        dimensionsCommand.Append(string.Format("[{0}].[{1}] = [{2}].[{3}]", link.FactTable, link.Keys[0].FactTableKey, link.FactTable + "_DimensionsQuery", "SetID"));
                        dimensionsCommand.Append("\ngo\n");
                    }
                    // All link updates come after all inserts, so the fact tables are updated
                    // after the dimension tables are filled.
                    sql += dimensionsCommand.ToString();
                }
                else
                {
                    // The legacy path fills gdDimensionN from tDimensions rows whose DimensionCode
                    // equals the zero-based index: gdDimension1 takes DimensionCode 0, and
                    // gdDimension2 takes 1.
                    for (int i = 0; i < Core.GenericDimensions.Implementation.GenericAXDimensionRepository.Instance.GenericDimensionCount; ++i)
                    {
                        sql += "\n";
                        sql += string.Format("insert into [gdDimension{0}] ([Code], [Name], [DataAreaID])\n", (i + 1).ToString());
                        sql += string.Format("(select [Num], [Description], [DataAreaID] from [tDimensions] where [DimensionCode] = {0});\n", i.ToString());
                    }

                    Core.GenericDimensions.DynamicsAXGenericDimensionInfo sourceInfo;

                    // Each project source that is present copies its Dimension columns into the
                    // target fact table for rows with an equal wID; a missing source adds nothing.
                    sourceInfo = GetDimensionInfoBySource("PROJBUDGETEMPL");
                    if (sourceInfo != null)
                    {
                        sql += "update [fProjBudgetEmplSplit]\n";
                        sql += "set ";
                        // Columns run from Dimension, Dimension2 up to DimensionCount, joined with
                        // ", ". A count of 2 gives "[T].[Dimension]=[S].[Dimension],
                        // [T].[Dimension2]=[S].[Dimension2]".
                        for (int i = 1; i <= sourceInfo.DimensionCount; ++i)
                        {
                            if (i > 1)
                            {
                                sql += ", ";
                            }

                            sql += string.Format("[fProjBudgetEmplSplit].[Dimension{0}]=[fProjBudgetEmpl].[Dimension{0}]", (i == 1 ? "" : i.ToString()));
                        }

                        sql += "\n";
                        sql += "from [fProjBudgetEmpl]\n";
                        sql += "where [fProjBudgetEmpl].[wID]=[fProjBudgetEmplSplit].[wID];\n";
                    }

                    sourceInfo = GetDimensionInfoBySource("PROJFORECASTEMPL");
                    if (sourceInfo != null)
                    {
                        sql += "update [fProjForecastEmplSplit]\n";
                        sql += "set ";
                        for (int i = 1; i <= sourceInfo.DimensionCount; ++i)
                        {
                            if (i > 1)
                            {
                                sql += ", ";
                            }

                            sql += string.Format("[fProjForecastEmplSplit].[Dimension{0}]=[fProjForecastEmpl].[Dimension{0}]", (i == 1 ? "" : i.ToString()));
                        }

                        sql += "\n";
                        sql += "from [fProjForecastEmpl]\n";
                        sql += "where [fProjForecastEmpl].[wID]=[fProjForecastEmplSplit].[wID];\n";
                    }

                    // Three sources (item, employee and cost) each update fProjInvoiceTrans from
                    // their own table; each statement touches only rows whose wID appears in that
                    // source.
                    sourceInfo = GetDimensionInfoBySource("PROJINVOICEITEM");
                    if (sourceInfo != null)
                    {
                        sql += "update [fProjInvoiceTrans]\n";
                        sql += "set ";
                        for (int i = 1; i <= sourceInfo.DimensionCount; ++i)
                        {
                            if (i > 1)
                            {
                                sql += ", ";
                            }

                            sql += string.Format("[fProjInvoiceTrans].[Dimension{0}]=[fProjInvoiceItem].[Dimension{0}]", (i == 1 ? "" : i.ToString()));
                        }

                        sql += "\n";
                        sql += "from [fProjInvoiceItem]\n";
                        sql += "where [fProjInvoiceItem].[wID]=[fProjInvoiceTrans].[wID];\n";
                    }

                    sourceInfo = GetDimensionInfoBySource("PROJINVOICEEMPL");
                    if (sourceInfo != null)
                    {
                        sql += "update [fProjInvoiceTrans]\n";
                        sql += "set ";
                        for (int i = 1; i <= sourceInfo.DimensionCount; ++i)
                        {
                            if (i > 1)
                            {
                                sql += ", ";
                            }

                            sql += string.Format("[fProjInvoiceTrans].[Dimension{0}]=[fProjInvoiceEmpl].[Dimension{0}]", (i == 1 ? "" : i.ToString()));
                        }

                        sql += "\n";
                        sql += "from [fProjInvoiceEmpl]\n";
                        sql += "where [fProjInvoiceEmpl].[wID]=[fProjInvoiceTrans].[wID];\n";
                    }

                    sourceInfo = GetDimensionInfoBySource("PROJINVOICECOST");
                    if (sourceInfo != null)
                    {
                        sql += "update [fProjInvoiceTrans]\n";
                        sql += "set ";
                        for (int i = 1; i <= sourceInfo.DimensionCount; ++i)
                        {
                            if (i > 1)
                            {
                                sql += ", ";
                            }

                            sql += string.Format("[fProjInvoiceTrans].[Dimension{0}]=[fProjInvoiceCost].[Dimension{0}]", (i == 1 ? "" : i.ToString()));
                        }

                        sql += "\n";
                        sql += "from [fProjInvoiceCost]\n";
                        sql += "where [fProjInvoiceCost].[wID]=[fProjInvoiceTrans].[wID];\n";
                    }
                }

                task.SqlStatementSource = sql;
            }
            catch (Exception ex)
            {
                returnValue = ActionStatus.Error;
                GlobalsRegistry.XmlLog.LogException("Error", ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Adds dimension tables, relations and fact-column update rules to the last quality-check
        /// task in the package. With no quality-check tasks, nothing changes and Success is
        /// returned. Exceptions are logged and return Error.
        /// </summary>
        private ActionStatus ModifyQualityCheck()
        {
            ActionStatus returnValue = ActionStatus.Success;
            try
            {
                List<MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckTask> tasks = SsisPackageWrapper.Instance.GetQualityCheckTasks();
                if (tasks.Count > 0)
                {
                    // Only the last task in the list is changed.
                    MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckTask qualityCheck = tasks[tasks.Count - 1];
                    List<MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckValue> metadataValues = new List<MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckValue>();

                    if (GlobalsRegistry.Product.Generation > 1)
                    {
                        foreach (Core.GenericDimensions.GenericDimension dimension in Core.GenericDimensions.GenericAXDimensionRepositoryV2.Instance.GenericDimensions)
                        {
                            if (dimension.IsChecked)
                            {
                                // One value per checked dimension, named after its table. The same
                                // object feeds every update rule for that dimension, and each rule
                                // reads a different field of it.
                                MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckValue checkValue = new MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckValue();
                                qualityCheck.Data.Values.Add(checkValue);
                                checkValue.Name = dimension.TableNameFromName;
                                // NumericValue 0 is the replacement written to fact columns, the
                                // same 0 that the create SQL's isnull writes for missing keys.
                                checkValue.NumericValue = 0;
                                checkValue.ByteValue = "-";
                                checkValue.ShortValue = Translator.TranslateSolution("GenericDimensionQualityCheckValueShort", new LangContext[1]);
                                checkValue.LongValue = dimension.Name + " " + Translator.TranslateSolution("GenericDimensionQualityCheckValueLong", new LangContext[1]);
                                checkValue.DateValue = new DateTime(1900, 1, 1);

                                MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckTable qualityCheckTable = new MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckTable();
                                // Dimension tables on the newer path are marked ReferentialOnly
                                // and keyed by Code alone.
                                qualityCheckTable.ReferentialOnly = true;
                                qualityCheck.Data.Tables.Add(qualityCheckTable);
                                qualityCheckTable.Name = dimension.TableNameFromName;
                                qualityCheckTable.KeyColumns.Add("Code");

                                MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckUpdateColumn updateColumn = new MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckUpdateColumn();
                                // Value and Description both take the value's LongValue, which is
                                // the dimension name followed by the translated long text.
                                updateColumn.Name = "Value";
                                updateColumn.Value = checkValue;
                                updateColumn.ValueType = MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckValueType.LongValue;
                                qualityCheckTable.UpdateColumns.Add(updateColumn);

                                updateColumn = new MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckUpdateColumn();
                                updateColumn.Name = "Description";
                                updateColumn.Value = checkValue;
                                updateColumn.ValueType = MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckValueType.LongValue;
                                qualityCheckTable.UpdateColumns.Add(updateColumn);

                                // For each link on one of this dimension's fact tables, a numeric
                                // update rule goes onto that fact table's quality-check table, but
                                // only if a table with exactly that name already exists. A
                                // relation from Code to the fact column is added to the dimension
                                // table either way.
                                foreach (Core.GenericDimensions.DynamicAXGenericDimensionLinkInfo link in Core.GenericDimensions.GenericAXDimensionRepositoryV2.Instance.GenericDimensionLinks)
                                {
                                    if (dimension.Facttables.Contains(link.FactTable))
                                    {
                                        foreach (MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckTable checkTable in qualityCheck.Data.Tables)
                                        {
                                            if (checkTable.Name == link.FactTable)
                                            {
                                                MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckUpdateColumn factUpdateColumn = new MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckUpdateColumn();
                                                factUpdateColumn.Name = dimension.FactColumnNameFromName;
                                                factUpdateColumn.Value = checkValue;
                                                factUpdateColumn.ValueType = MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckValueType.NumericValue;
                                                checkTable.UpdateColumns.Add(factUpdateColumn);
                                            }
                                        }

                                        MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckRelationTable relationTable = new MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckRelationTable();
                                        qualityCheckTable.Relations.Add(relationTable);
                                        relationTable.Name = link.FactTable;

                                        MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckRelationKeyPair keyPair = new MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckRelationKeyPair();
                                        keyPair.FromColumn = "Code";
                                        keyPair.ToColumn = dimension.FactColumnNameFromName;
                                        relationTable.KeyPairs.Add(keyPair);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // The legacy path rebuilds the entry list used by CreateGenericDimensions.
                        // Here the project split entries are added whenever their source exists;
                        // this path does not check the business area.
                        List<Core.GenericDimensions.DynamicsAXGenericDimensionInfo> genericDimensionInfos = new List<Core.GenericDimensions.DynamicsAXGenericDimensionInfo>();
                        foreach (Core.GenericDimensions.DynamicsAXGenericDimensionInfo info in Core.GenericDimensions.Implementation.GenericAXDimensionRepository.Instance.GenericDimensionInfos)
                        {
                            genericDimensionInfos.Add(info);
                        }

                        Core.GenericDimensions.DynamicsAXGenericDimensionInfo sourceInfo;
                        sourceInfo = GetDimensionInfoBySource("PROJBUDGETEMPL");
                        if (sourceInfo != null)
                        {
                            Core.GenericDimensions.DynamicsAXGenericDimensionInfo info = new Core.GenericDimensions.DynamicsAXGenericDimensionInfo();
                            info.DimensionCount = sourceInfo.DimensionCount;
                            info.TargetFactTableName = "fProjBudgetEmplSplit";
                            genericDimensionInfos.Add(info);
                        }

                        sourceInfo = GetDimensionInfoBySource("PROJFORECASTEMPL");
                        if (sourceInfo != null)
                        {
                            Core.GenericDimensions.DynamicsAXGenericDimensionInfo info = new Core.GenericDimensions.DynamicsAXGenericDimensionInfo();
                            info.DimensionCount = sourceInfo.DimensionCount;
                            info.TargetFactTableName = "fProjForecastEmplSplit";
                            genericDimensionInfos.Add(info);
                        }

                        sourceInfo = GetDimensionInfoBySource("PROJINVOICEITEM");
                        if (sourceInfo != null)
                        {
                            Core.GenericDimensions.DynamicsAXGenericDimensionInfo info = new Core.GenericDimensions.DynamicsAXGenericDimensionInfo();
                            info.DimensionCount = sourceInfo.DimensionCount;
                            info.TargetFactTableName = "fProjInvoiceTrans";
                            genericDimensionInfos.Add(info);
                        }

                        // One value and one table per gdDimension, counted from 1. metadataValues
                        // keeps the values in index order for the fact-table step below.
                        for (var i = 1; i <= Core.GenericDimensions.Implementation.GenericAXDimensionRepository.Instance.GenericDimensionCount; ++i)
                        {
                            MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckValue checkValue = new MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckValue();
                            qualityCheck.Data.Values.Add(checkValue);
                            metadataValues.Add(checkValue);
                            checkValue.Name = "gdDimension" + i.ToString();
                            // Legacy values use NumericValue -1, and legacy tables are keyed on
                            // DataAreaID plus Code.
                            checkValue.NumericValue = -1;
                            checkValue.ByteValue = "-";
                            checkValue.ShortValue = Translator.TranslateSolution("GenericDimensionQualityCheckValueShort", new LangContext[1]);
                            checkValue.LongValue = "Dimension " + i.ToString() + " " + Translator.TranslateSolution("GenericDimensionQualityCheckValueLong", new LangContext[1]);
                            checkValue.DateValue = new DateTime(1900, 1, 1);

                            MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckTable qualityCheckTable = new MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckTable();
                            qualityCheck.Data.Tables.Add(qualityCheckTable);
                            qualityCheckTable.Name = "gdDimension" + i.ToString();
                            qualityCheckTable.KeyColumns.Add("DataAreaID");
                            qualityCheckTable.KeyColumns.Add("Code");

                            MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckUpdateColumn updateColumn = new MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckUpdateColumn();
                            // Name takes the value's long text and Code takes its short text.
                            updateColumn.Name = "Name";
                            updateColumn.Value = checkValue;
                            updateColumn.ValueType = MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckValueType.LongValue;
                            qualityCheckTable.UpdateColumns.Add(updateColumn);

                            updateColumn = new MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckUpdateColumn();
                            updateColumn.Name = "Code";
                            updateColumn.Value = checkValue;
                            updateColumn.ValueType = MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckValueType.ShortValue;
                            qualityCheckTable.UpdateColumns.Add(updateColumn);

                            // Relations go from (DataAreaID, Code) of gdDimension i to
                            // (DataAreaID, DimensionN) of each fact table that carries at least i
                            // dimensions and whose warehouse table has that column.
                            foreach (Core.GenericDimensions.DynamicsAXGenericDimensionInfo info in genericDimensionInfos)
                            {
                                if (i <= info.DimensionCount)
                                {
                                    string columnName = (i == 1 ? "Dimension" : "Dimension" + i.ToString());
                                    Core.DW.IDWTable dwTable = DatawarehouseFactory.Instance.Datawarehouse.FindTable(info.TargetFactTableName);
                                    if (dwTable != null && dwTable.FindColumn(columnName) != null)
                                    {
                                        MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckRelationTable relationTable = new MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckRelationTable();
                                        qualityCheckTable.Relations.Add(relationTable);
                                        relationTable.Name = info.TargetFactTableName;

                                        MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckRelationKeyPair keyPair = new MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckRelationKeyPair();
                                        keyPair.FromColumn = "DataAreaID";
                                        keyPair.ToColumn = "DataAreaID";
                                        relationTable.KeyPairs.Add(keyPair);

                                        keyPair = new MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckRelationKeyPair();
                                        keyPair.FromColumn = "Code";
                                        keyPair.ToColumn = columnName;
                                        relationTable.KeyPairs.Add(keyPair);
                                    }
                                }
                            }
                        }

                        // For each fact-table entry, its quality-check table is found by name,
                        // ignoring case, or an empty one is added.
                        foreach (Core.GenericDimensions.DynamicsAXGenericDimensionInfo info in genericDimensionInfos)
                        {
                            MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckTable checkTable = null;
                            foreach (MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckTable table in qualityCheck.Data.Tables)
                            {
                                if (string.Compare(table.Name, info.TargetFactTableName, true) == 0)
                                {
                                    checkTable = table;
                                    break;
                                }
                            }

                            if (checkTable == null)
                            {
                                checkTable = new MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckTable();
                                qualityCheck.Data.Tables.Add(checkTable);
                                checkTable.Name = info.TargetFactTableName;
                            }

                            // metadataValues[i - 1] must exist, so DimensionCount has to stay
                            // within GenericDimensionCount. A larger count makes the index throw,
                            // and the method returns Error through the catch.
                            for (var i = 1; i <= info.DimensionCount; ++i)
                            {
                                MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckValue checkValue = null;
                                // Resolves the value by name among all values of the task, taking
                                // the first one with that name.
                                foreach (MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckValue value in qualityCheck.Data.Values)
                                {
                                    if (value.Name == metadataValues[i - 1].Name)
                                    {
                                        checkValue = value;
                                        break;
                                    }
                                }

                                string columnName = (i == 1 ? "Dimension" : "Dimension" + i.ToString());
                                Core.DW.IDWTable dwTable = DatawarehouseFactory.Instance.Datawarehouse.FindTable(checkTable.Name);
                                // An update rule is added only for columns present in the
                                // warehouse table; legacy fact columns take the ShortValue.
                                if (dwTable != null && dwTable.FindColumn(columnName) != null)
                                {
                                    MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckUpdateColumn updateColumn = new MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckUpdateColumn();
                                    updateColumn.Name = columnName;
                                    updateColumn.Value = checkValue;
                                    updateColumn.ValueType = MELMETIX.SSIS.CustomTasks.QualityCheck.QualityCheckValueType.ShortValue;
                                    checkTable.UpdateColumns.Add(updateColumn);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                returnValue = ActionStatus.Error;
                GlobalsRegistry.XmlLog.LogException("Error", ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Returns the first transformation of the first transfer model whose target table name
        /// matches, ignoring case, or null if none does. It needs at least one transfer model.
        /// </summary>
        private Core.SSIS.Model.ModelTransformation GetTransformationByTarget(string targetTableName)
        {
            Core.SSIS.Model.ModelTransformation transformation = null;
            foreach (Core.SSIS.Model.ModelTransformation modelTransformation in Core.TransferModels.TransferModelRepository.Instance.TransferModels[0].Transformations)
            {
                if (string.Compare(targetTableName, modelTransformation.TargetTable.Name, true) == 0)
                {
                    transformation = modelTransformation;
                    break;
                }
            }

            return transformation;
        }

        /// <summary>
        /// Returns the first legacy entry whose source fact table name matches exactly, case
        /// included, or null when none does. Callers use null to skip that project table.
        /// </summary>
        private Core.GenericDimensions.DynamicsAXGenericDimensionInfo GetDimensionInfoBySource(string sourceTableName)
        {
            Core.GenericDimensions.DynamicsAXGenericDimensionInfo genericDimensionInfo = null;
            foreach (Core.GenericDimensions.DynamicsAXGenericDimensionInfo info in Core.GenericDimensions.Implementation.GenericAXDimensionRepository.Instance.GenericDimensionInfos)
            {
                if (info.SourceFactTableName == sourceTableName)
                {
                    genericDimensionInfo = info;
                    break;
                }
            }

            return genericDimensionInfo;
        }

        /// <summary>
        /// Adds one DSV table per checked dimension, with a logical primary key on Code. It then
        /// links each fact table named by the dimension's links to that table through a bigint fact
        /// column, and saves. Tables and extended properties are added with Add, so the DSV must
        /// not already hold these names.
        /// </summary>
        private void CreateDataSourceView()
        {
            DataSourceView dataSourceView = amoDatabase.DataSourceViews[0];

            //add tables
            foreach (Core.GenericDimensions.GenericDimension dimension in Core.GenericDimensions.GenericAXDimensionRepositoryV2.Instance.GenericDimensions)
            {
                if (dimension.IsChecked)
                {
                    string tableName = dimension.TableNameFromName;
                    DataTable dataTable = dataSourceView.Schema.Tables.Add(tableName);

                    dataTable.ExtendedProperties.Add("TableType", "Table");
                    dataTable.ExtendedProperties.Add("DbSchemaName", "dbo");
                    dataTable.ExtendedProperties.Add("DbTableName", tableName);
                    // FriendlyName is set to the physical name as well.
                    dataTable.ExtendedProperties.Add("FriendlyName", tableName);

                    DataColumn codeColumn = dataTable.Columns.Add("Code");
                    // Code is a 64-bit integer, matching the RecID values the create SQL inserts
                    // and the BigInt key of the dimension.
                    codeColumn.DataType = typeof(long);
                    codeColumn.ExtendedProperties.Add("DbColumnName", "Code");

                    DataColumn valueColumn = dataTable.Columns.Add("Value");
                    valueColumn.DataType = typeof(string);
                    valueColumn.MaxLength = 255;
                    valueColumn.ExtendedProperties.Add("DbColumnName", "Value");

                    DataColumn descriptionColumn = dataTable.Columns.Add("Description");
                    descriptionColumn.DataType = typeof(string);
                    descriptionColumn.MaxLength = 255;
                    descriptionColumn.ExtendedProperties.Add("DbColumnName", "Description");

                    //autoset primary key
                    DataColumn[] primaryKeyColumns = new DataColumn[1];
                    primaryKeyColumns[0] = dataTable.Columns["Code"];

                    // The third argument marks the constraint as the table's primary key, which
                    // the relation step reads back through PrimaryKey.
                    UniqueConstraint primaryKeyConstraint = dataTable.Constraints.Add(dataTable.TableName + "_PrimaryKey", primaryKeyColumns, true) as UniqueConstraint;

                    primaryKeyConstraint.ExtendedProperties.Add("IsLogical", true);
                }
            }

            // For every link, and every checked dimension that lists the link's fact table, one
            // relation is added from the dimension's Code to the fact column.
            foreach (Core.GenericDimensions.DynamicAXGenericDimensionLinkInfo link in Core.GenericDimensions.GenericAXDimensionRepositoryV2.Instance.GenericDimensionLinks)
            {
                foreach (Core.GenericDimensions.GenericDimension dimension in Core.GenericDimensions.GenericAXDimensionRepositoryV2.Instance.GenericDimensions)
                {
                    if (dimension.IsChecked && dimension.Facttables.Contains(link.FactTable))
                    {
                        DataColumn dataColumn = null;
                        DataColumn[] parentColumns = new DataColumn[1];
                        // The dimension table's primary key (Code) becomes the parent side of the
                        // relation.
                        DataColumn[] childColumns = dataSourceView.Schema.Tables[dimension.TableNameFromName].PrimaryKey;

                        DataTable dataTable = null;
                        // The fact table is found by its DbTableName extended property, not by its
                        // DSV name, and the first match is used.
                        for (int j = 0; j < dataSourceView.Schema.Tables.Count; ++j)
                        {
                            dataTable = dataSourceView.Schema.Tables[j];

                            if (dataTable.ExtendedProperties["DbTableName"].ToString() == link.FactTable)
                            {
                                // The fact column is added as a bigint when absent and reused
                                // otherwise, so repeated matches on the same fact table share one
                                // column.
                                if (!dataTable.Columns.Contains(dimension.FactColumnNameFromName))
                                {
                                    dataColumn = dataTable.Columns.Add(dimension.FactColumnNameFromName);
                                    dataColumn.DataType = typeof(long);
                                    dataColumn.ExtendedProperties.Add("DbColumnName", dimension.FactColumnNameFromName);

                                    parentColumns[0] = dataColumn;
                                }
                                else
                                {
                                    parentColumns[0] = dataTable.Columns[dimension.FactColumnNameFromName];
                                }
                                break;
                            }
                        }

                        // The relation is named factTable_dimensionTable. By the argument order of
                        // Relations.Add, the parent is the dimension key and the child is the fact
                        // column.
                        DataRelation dataRelation = dataSourceView.Schema.Relations.Add(link.FactTable + "_" + dimension.TableNameFromName, childColumns, parentColumns);
                        dataRelation.ExtendedProperties.Add("IsLogical", true);
                    }
                }
            }

            dataSourceView.Update();
            amoDatabase.Update();
        }

        /// <summary>
        /// Creates one AMO dimension per checked generic dimension: a hidden bigint key on Code and
        /// visible Value and Description attributes, all under the analytical-dimensions display
        /// folder. It stores the created name in TranslatedName, which CreateCubeDimensions later
        /// uses to find the dimension.
        /// </summary>
        private void CreateDimensions()
        {
            GlobalsRegistry.XmlLog.Log("Creating Analytical dimensions", LogType.Normal, true, false);
            foreach (Core.GenericDimensions.GenericDimension dimension in Core.GenericDimensions.GenericAXDimensionRepositoryV2.Instance.GenericDimensions)
            {
                if (dimension.IsChecked)
                {
                    //Write progress:
                    string dimensionName = dimension.Name + " " + Translator.TranslateSolution("Dimension", new LangContext[1]);
                    // TranslatedName is the filename-safe form of the dimension name followed by
                    // the translated word for Dimension. It serves both as the AMO dimension name
                    // and as the lookup key when cubes are wired.
                    dimension.TranslatedName = Accelerator.Registry.FileFolderRegistry.Instance.MakeSafeFilename(dimensionName);
                    GlobalsRegistry.XmlLog.Log("Creating Dimension: " + dimension.TranslatedName, LogType.Notify, true, true);
                    Dimension bidimension = amoDatabase.Dimensions.Add(dimension.TranslatedName, Utils.GetSyntacticallyValidID(dimension.TranslatedName, typeof(Dimension)));
                    bidimension.Type = DimensionType.Regular;
                    bidimension.UnknownMember = UnknownMemberBehavior.Hidden;
                    // The All member caption uses the unsanitized name, while the dimension itself
                    // uses TranslatedName.
                    bidimension.AttributeAllMemberName = "All " + dimensionName;
                    bidimension.Source = new DataSourceViewBinding(amoDatabase.DataSourceViews[0].ID);
                    bidimension.StorageMode = DimensionStorageMode.Molap;
                    bidimension.UnknownMember = UnknownMemberBehavior.Visible;
                    bidimension.UnknownMemberName = "n/a";
                    // The key attribute name is built from the AMO dimension name; for a
                    // TranslatedName of "Department Dimension" it is "Department Dimension
                    // Dimension Key".
                    string attributeName = bidimension.Name + " Dimension Key";

                    DimensionAttribute keyAttribute = bidimension.Attributes.Add(attributeName, Utils.GetSyntacticallyValidID(attributeName, typeof(DimensionAttribute)));
                    keyAttribute.Usage = AttributeUsage.Key;
                    keyAttribute.Type = Microsoft.AnalysisServices.AttributeType.Dimension;
                    keyAttribute.AttributeHierarchyVisible = false;
                    keyAttribute.OrderBy = OrderBy.Key;

                    // The key is the bigint Code, and its name column reads the same Code as
                    // WChar, so members show the number as text.
                    DataItem keyColumn = new DataItem(dimension.TableNameFromName, "Code");
                    keyColumn.DataType = OleDbType.BigInt;
                    keyAttribute.KeyColumns.Add(keyColumn);

                    keyAttribute.NameColumn = new DataItem(dimension.TableNameFromName, "Code", OleDbType.WChar);

                    keyAttribute.AttributeHierarchyDisplayFolder = Translator.TranslateSolution("analyticalDimensions", new LangContext[1]);

                    //creating the value attribute
                    DimensionAttribute valueAttribute = bidimension.Attributes.Add("Value", Utils.GetSyntacticallyValidID("Value", typeof(DimensionAttribute)));
                    valueAttribute.Name = "Value";
                    valueAttribute.Usage = AttributeUsage.Regular;
                    valueAttribute.Type = Microsoft.AnalysisServices.AttributeType.Dimension;
                    valueAttribute.AttributeHierarchyVisible = true;
                    valueAttribute.OrderBy = OrderBy.Key;

                    // Value and Description each key and label on their own 255-character WChar
                    // column, matching the DSV column lengths.
                    keyColumn = new DataItem(dimension.TableNameFromName, "Value");
                    keyColumn.DataType = OleDbType.WChar;
                    keyColumn.DataSize = 255;
                    valueAttribute.KeyColumns.Add(keyColumn);

                    valueAttribute.NameColumn = new DataItem(dimension.TableNameFromName, "Value", OleDbType.WChar, 255);

                    valueAttribute.AttributeHierarchyDisplayFolder = Translator.TranslateSolution("analyticalDimensions", new LangContext[1]);

                    //creating the description attribute
                    DimensionAttribute descriptionAttribute = bidimension.Attributes.Add("Description", Utils.GetSyntacticallyValidID("Description", typeof(DimensionAttribute)));
                    descriptionAttribute.Name = "Description";
                    descriptionAttribute.Usage = AttributeUsage.Regular;
                    descriptionAttribute.Type = Microsoft.AnalysisServices.AttributeType.Dimension;
                    descriptionAttribute.AttributeHierarchyVisible = true;
                    descriptionAttribute.OrderBy = OrderBy.Key;

                    keyColumn = new DataItem(dimension.TableNameFromName, "Description");
                    keyColumn.DataType = OleDbType.WChar;
                    keyColumn.DataSize = 255;
                    descriptionAttribute.KeyColumns.Add(keyColumn);

                    descriptionAttribute.NameColumn = new DataItem(dimension.TableNameFromName, "Description", OleDbType.WChar, 255);

                    descriptionAttribute.AttributeHierarchyDisplayFolder = Translator.TranslateSolution("analyticalDimensions", new LangContext[1]);

                    // Each dimension is saved as soon as it is built.
                    bidimension.Update();

                    GlobalsRegistry.XmlLog.PopEntry();
                }
            }

            GlobalsRegistry.XmlLog.PopEntry();
            GlobalsRegistry.XmlLog.ClearNotification();

            // The whole database is saved with its dependent objects after all dimensions exist.
            amoDatabase.Update(UpdateOptions.ExpandFull);
        }

        /// <summary>
        /// For each extension-model cube, and each checked dimension whose checked UI cube names
        /// that cube, adds the dimension to the AMO cube of the same name. Every measure group
        /// whose fact table has a link is then joined to it. The database is saved once at the end.
        /// </summary>
        private void CreateCubeDimensions()
        {
            foreach (var cube in Core.ExtensionModel.SDEModelRepository.Instance.Cubes)
            {
                foreach (Core.GenericDimensions.GenericDimension dimension in Core.GenericDimensions.GenericAXDimensionRepositoryV2.Instance.GenericDimensions)
                {
                    if (dimension.IsChecked)
                    {
                        foreach (Core.GenericDimensions.UICube uicube in dimension.UICubes)
                        {
                            if (uicube.IsChecked && uicube.CubeName == cube.Name)
                            {
                                Cube aCube = FindCube(amoDatabase, cube.Name);
                                foreach (MeasureGroup measureGroup in aCube.MeasureGroups)
                                {
                                    string factTable = "";
                                    string viewTable = "";
                                    // A table-bound partition gives the DbTableName and the DSV
                                    // table name directly; any other source is cast to
                                    // QueryBinding and its query is parsed.
                                    if (measureGroup.Partitions[0].Source is DsvTableBinding)
                                    {
                                        factTable = aCube.DataSourceView.Schema.Tables[((DsvTableBinding)measureGroup.Partitions[0].Source).TableID].ExtendedProperties["DbTableName"].ToString();
                                        viewTable = aCube.DataSourceView.Schema.Tables[((DsvTableBinding)measureGroup.Partitions[0].Source).TableID].TableName;
                                    }
                                    else
                                    {
                                        //query binding
                                        string queryDefinition = ((QueryBinding)measureGroup.Partitions[0].Source).QueryDefinition;
                                        // The fact table is the text between the first FROM and
                                        // the first WHERE, or the end of the query; the +4 steps
                                        // over the keyword. For "SELECT * FROM [dbo].[fSales]
                                        // WHERE x=1" that text trims to "[dbo].[fSales]".
                                        int startPos = queryDefinition.ToUpper().IndexOf("FROM") + 4; //"FROM".Length;
                                        int endPos = queryDefinition.ToUpper().IndexOf("WHERE");
                                        if (endPos < 0)
                                        {
                                            endPos = queryDefinition.Length;
                                        }

                                        factTable = queryDefinition.Substring(startPos, endPos - startPos).Trim();
                                        // With brackets, only the last bracketed part is kept,
                                        // minus its closing bracket. "[dbo].[fSales]" has its last
                                        // '[' at index 6, so Substring(7, 14 - 6 - 2) gives
                                        // "fSales". An unbracketed name is kept whole.
                                        int pos = factTable.LastIndexOf("[");
                                        if (pos > -1)
                                        {
                                            factTable = factTable.Substring(pos + 1, factTable.Length - pos - 2);
                                        }

                                        // Maps the physical name back to the DSV table name, or to
                                        // "" if no table matches.
                                        viewTable = FindDataSourceViewTableName(amoDatabase, factTable);
                                    }

                                    // An empty fact table name skips the measure group.
                                    if (factTable != "")
                                    {
                                        foreach (var link in Core.GenericDimensions.GenericAXDimensionRepositoryV2.Instance.GenericDimensionLinks)
                                        {
                                            // The link's fact table is compared with the physical
                                            // name exactly, case included.
                                            if (link.FactTable == factTable)
                                            {
                                                CubeDimension aCubeDimension;
                                                // The lookup by TranslatedName relies on
                                                // CreateDimensions having run for this dimension.
                                                Dimension aDimension = amoDatabase.Dimensions.FindByName(dimension.TranslatedName);
                                                // The cube dimension is reused by name, so several
                                                // measure groups or links share one cube dimension.
                                                if (aCube.Dimensions.ContainsName(aDimension.Name))
                                                {
                                                    aCubeDimension = aCube.Dimensions.GetByName(aDimension.Name);
                                                }
                                                else
                                                {
                                                    aCubeDimension = aCube.Dimensions.Add(aDimension.ID);
                                                }
                                                // Granularity is the dimension's key attribute,
                                                // bound to the dimension's bigint fact column in the
                                                // measure group's DSV table.
                                                MeasureGroupAttribute measureGroupAttribute = measureGroup.Dimensions.Add(aCubeDimension.ID).Attributes.Add(aDimension.KeyAttribute.ID);
                                                measureGroupAttribute.Type = MeasureGroupAttributeType.Granularity;
                                                DataItem dataItem = new DataItem(viewTable, dimension.FactColumnNameFromName, OleDbType.BigInt);
                                                measureGroupAttribute.KeyColumns.Add(dataItem);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // One save with all dependent objects after every cube is wired.
            amoDatabase.Update(UpdateOptions.ExpandFull);
        }

        /// <summary>
        /// Returns the first cube whose name matches exactly, case included, or null if none does.
        /// </summary>
        private Cube FindCube(Database database, string name)
        {
            Cube returnValue = null;
            foreach (Cube cube in database.Cubes)
            {
                if (cube.Name == name)
                {
                    returnValue = cube;
                    break;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Returns the first measure group whose name matches exactly, case included, or null if
        /// none does.
        /// </summary>
        private MeasureGroup FindMeasureGroup(Cube cube, string name)
        {
            MeasureGroup returnValue = null;
            foreach (MeasureGroup measureGroup in cube.MeasureGroups)
            {
                if (measureGroup.Name == name)
                {
                    returnValue = measureGroup;
                    break;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Returns the DSV name of the first table in the first DSV whose DbTableName equals dbName
        /// exactly, or "" when none matches.
        /// </summary>
        private string FindDataSourceViewTableName(Database database, string dbName)
        {
            string returnValue = "";
            foreach (DataTable dataTable in database.DataSourceViews[0].Schema.Tables)
            {
                if (dataTable.ExtendedProperties["DbTableName"].ToString() == dbName)
                {
                    returnValue = dataTable.TableName;
                    break;
                }
            }

            return returnValue;
        }

        #endregion
    }
}
