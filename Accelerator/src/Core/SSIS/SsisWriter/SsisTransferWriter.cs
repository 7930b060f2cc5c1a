/*
 * Generates SSIS data flows that copy source tables into warehouse tables for a transfer model.
 * WriteTransfers walks the model's transformations and, when serialize is set or grouping is on,
 * replaces the template data flow task given to the constructor with new data flow tasks in the
 * same parent container, rewiring precedence constraints so the new tasks take the template's
 * place in the control flow. WriteSingleTransfer then builds each transformation inside whichever
 * pipe mainPipe currently points at. It adds a platform-specific source, a Data Conversion that
 * emits "<column> (Converted)" outputs, an optional derived company column and an OLE DB fast-load
 * destination, and matches columns by name. The fields mainPipe, taskHost, previousTaskHost and
 * dataflowCount carry state from one call to the next, so WriteSingleTransfer depends on
 * WriteTransfers having pointed mainPipe at the right pipe first. After the transformations,
 * WriteCustomSQLTransfer may append an extra fixed-SQL transfer.
 */
namespace Accelerator.Core.SSIS.SsisWriter
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Accelerator.Core.InstallationActions;
    using Accelerator.Core.SSIS.Model;
    using Accelerator.Core.SSIS.Wrapper;
    using Accelerator.Core.TransferModels;
    using Accelerator.Core.GenericDimensions;
    using Accelerator.Core.DW;
    using Accelerator.Core.Datawarehouse;
    using Accelerator.Registry;
    using Accelerator.Utilities;
    using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
    using Microsoft.SqlServer.Dts.Runtime;
    using Microsoft.SqlServer.Dts.Runtime.Wrapper;
    using DataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType;

    using MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.Models;
    using MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.Mapping;

    using MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.Models;
    using MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core;
	
    /// <summary>
    /// The helpers that add or remove tasks and constraints all branch on the runtime type of
    /// mainPipeParent and handle Package, ForEachLoop and Sequence. For any other container type
    /// they change nothing, and the two finders return null.
    /// </summary>
    public class SsisTransferWriter
    {
        /// <summary>
        /// indicates the number of dataflow (or package) count.
        /// </summary>
        private int dataflowCount = 0;
        /// <summary>
        /// indicates a main pipe which is a bag of all pipes
        /// </summary>
        private MainPipe mainPipe = null;
        /// <summary>
        /// indiates the previous dataflow/pipe
        /// </summary>
        private TaskHost taskHost;
        /// <summary>
        /// Last data flow task created by WriteTransfers, or null before the first one. Each new
        /// task gets a precedence constraint from it, and the renaming code in WriteSingleTransfer
        /// and WriteCustomSQLTransfer renames it in preference to the template taskHost.
        /// </summary>
        private TaskHost previousTaskHost = null;
        /// <summary>
        /// indicates the package class/type
        /// </summary>
        private Microsoft.SqlServer.Dts.Runtime.Package package = null;
        /// <summary>
        /// Only the Serialized value is tested, and it names each data flow after its
        /// transformation. Any other value falls through to the "Transfer tables N" naming, which
        /// applies only when ConcurrentTableTransfers is above zero. Whether new tasks are created
        /// at all is decided separately, by the serialize argument of WriteTransfers.
        /// </summary>
        private PackageWriteStyle packageWriteStyle;
        /// <summary>
        /// Parent container of the template task, captured once in the constructor so it stays
        /// known after the template is removed. All task and constraint edits go to this
        /// container's Executables and PrecedenceConstraints.
        /// </summary>
        private DtsContainer mainPipeParent;
        private ISsisTypeWriter ssisTypeWriter;

        /// <summary>
        /// Initializes the new instance of the <see cref="SsisTransferWriter"/> class
        /// </summary>
        /// <param name="mainPipe">indicates the bag of all pipes in package</param>
        /// <param name="packageWriteStyle">indicates how package will be generated</param>
        /// <param name="package">indicates the package</param>
        /// <param name="ssisTypeWriter">indicates the package class/type</param>
        public SsisTransferWriter(TaskHost mainPipe, PackageWriteStyle packageWriteStyle, Package package, ISsisTypeWriter ssisTypeWriter)
        {
            this.package = package;
            this.ssisTypeWriter = ssisTypeWriter;
            this.packageWriteStyle = packageWriteStyle;
            // Casting InnerObject to MainPipe requires the passed task host to wrap a data flow
            // task, otherwise the cast throws InvalidCastException. Until WriteTransfers creates
            // its own tasks, components are added to this pipe.
            this.mainPipe = (MainPipe)mainPipe.InnerObject;
            this.mainPipeParent = mainPipe.Parent;
            // The template task is kept so WriteTransfers can find its predecessor and successor
            // constraints and remove it once the first replacement task exists.
            this.taskHost = mainPipe;
        }

        /// <summary>
        /// write a single transfer (eg. pump)
        /// </summary>
        /// <param name="transformation"> who need to be created</param>
        /// <param name="model">indicates Transfer model</param>
        /// <returns>The status of writing a single transfer. </returns>
        private ActionStatus WriteSingleTransfer(ModelTransformation transformation, TransferModel model)
        {
            // Builds one complete source-to-destination flow in the current mainPipe. result is
            // assigned only once, so the method returns Success whenever it returns, and problems
            // surface as exceptions from the SSIS calls.
            GlobalsRegistry.XmlLog.Log("Creating transformation: " + transformation.TransformationName, LogType.Normal, true, true);

            // Rename DataFlow Task
            if (packageWriteStyle == PackageWriteStyle.Serialized)
            {
                if (this.previousTaskHost != null)
                    this.previousTaskHost.Name = transformation.TransformationName;
                else
                    this.taskHost.Name = transformation.TransformationName;
            }
            else if (GlobalsRegistry.Instance.ConcurrentTableTransfers > 0)
            {
                if (this.previousTaskHost != null)
                    this.previousTaskHost.Name = "Transfer tables " + dataflowCount;
                else
                    this.taskHost.Name = "Transfer tables " + dataflowCount;
            }
            var result = ActionStatus.Success;

            // The two PopEntry calls just before the return balance this entry and the one logged
            // for the transformation at the top. Each per-column entry in the loop below is popped
            // immediately.
            GlobalsRegistry.XmlLog.Log(transformation.SourceTable.Name + " -> " + transformation.TargetTable.Name, LogType.Normal, true, false);

            foreach (ModelColumnTransformation col in transformation.Transfers)
            {
                GlobalsRegistry.XmlLog.Log(col.FromColumn.Name + " -> " + col.ToColumn.Name, LogType.Normal, true, false);
                GlobalsRegistry.XmlLog.PopEntry();
            }

            Translator.TranslateUI("createPump", new LangContext[1]);

            // The source component is added to the pipe before its class is chosen. For SqlServer
            // and Oracle the OLE DB source suffix follows PlatformVersion, from .1 for
            // SqlServer2005 up to .7 for SqlServer2019, and a version outside that list assigns no
            // class ID. The other platforms use custom reader components named by
            // assembly-qualified type, and the final else covers every remaining platform value,
            // Cside included.
            IDTSComponentMetaData90 src = this.mainPipe.ComponentMetaDataCollection.New();
            if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.SqlServer || PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.Oracle)
            {
                if(AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2005)
                    src.ComponentClassID = "DTSAdapter.OLEDBSource.1";
                else
                    if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2008)
                        src.ComponentClassID = "DTSAdapter.OLEDBSource.2";
                    else 
                        if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2012)
                            src.ComponentClassID = "DTSAdapter.OLEDBSource.3";
                        else
                            if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2014)
                                src.ComponentClassID = "DTSAdapter.OLEDBSource.4";
                            else
                                if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2016)
                                    src.ComponentClassID = "DTSAdapter.OLEDBSource.5";
                                else
                                    if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2017)
                                        src.ComponentClassID = "DTSAdapter.OLEDBSource.6";
                                    else
                                        if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2019)
                                            src.ComponentClassID = "DTSAdapter.OLEDBSource.7";
            }
            else if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.CRMOnline)
            {
                src.ComponentClassID = "MELMETIX.SSIS.CustomTasks.DataReaderDynamicsCRMOnline.CRMOnlineReader, MELMETIX.SSIS.CustomTasks.DataReaderDynamicsCRMOnline, Version=1.0.0.0, Culture=neutral, PublicKeyToken=787d85345114c88c";
            }
            else if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.Google)
            {
                src.ComponentClassID = "MELMETIX.SSIS.CustomTasks.DataReaderGoogleAnalytics.Task, MELMETIX.SSIS.CustomTasks.DataReaderGoogleAnalytics, Version=1.0.0.0, Culture=neutral, PublicKeyToken=256e9ef55fd09825";
            }
            else if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.D365FOCloud) { 
                src.ComponentClassID = "MELMETIX.SSIS.CustomTasks.DataReaderDynamics365FO.D365FODataReader, MELMETIX.SSIS.CustomTasks.DataReaderDynamics365FO, Version=1.0.0.0, Culture=neutral, PublicKeyToken=467c0a490a367c0c";
            }
            else if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.D365BCCloud)
            {
                src.ComponentClassID = "MELMETIX.SSIS.CustomTasks.DataReaderDynamics365BC.D365BCDataReader, MELMETIX.SSIS.CustomTasks.DataReaderDynamics365BC, Version=1.0.0.0, Culture=neutral, PublicKeyToken=34d4c1b5a99369f4";
            }
            else
            {
                src.ComponentClassID = "MELMETIX.SSIS.CustomTasks.DataReaderNAVNative.NAVReader, MELMETIX.SSIS.CustomTasks.DataReaderNAVNative, Version=1.0.0.0, Culture=neutral, PublicKeyToken=787d85345114c88c";
            }
            // Instantiate and ProvideComponentProperties must follow the ComponentClassID
            // assignment. They create the default outputs, the runtime connection slot and the
            // custom properties, such as "Query" or "Entity", that the platform branches below
            // read and write by name.
            CManagedComponentWrapper srcDesignTime = src.Instantiate();
            srcDesignTime.ProvideComponentProperties();
            // External metadata validation is switched on only for ErpDatabasePlatform.Google;
            // every other source is built with it off.
            src.ValidateExternalMetadata = PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.Google ? true : false;
            ConnectionManager connection = SSISWrapperFacade.Instance.CreateSourceConnection(model, package);
            // For the product Id tested here, the connection's InitialCatalog is bound by
            // expression to User::DatabaseName and validation is delayed. The database is then
            // resolved from the variable when the package runs rather than fixed at design time.
            if (GlobalsRegistry.Product.Id == "great plains")
            {
                connection.DelayValidation = true;
                connection.SetExpression("InitialCatalog", "@[User::DatabaseName]");
            }

            // For D365FOCloud the connection's Company property follows User::ParentDataAreaID,
            // again with delayed validation, so the company is taken from the variable at run
            // time.
            if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.D365FOCloud)
            {
                connection.DelayValidation = true;
                connection.SetExpression("Company", "@[User::ParentDataAreaID]");
            }

            // ProvideComponentProperties created one runtime connection slot. Both the manager ID
            // and its converted design-time interface are set, so the component can acquire the
            // connection when its metadata is reinitialized further down.
            src.RuntimeConnectionCollection[0].ConnectionManagerID = connection.ID;
            src.RuntimeConnectionCollection[0].ConnectionManager = DtsConvert.ToConnectionManager90(connection);
            src.Name = transformation.TransformationName;

            if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.D365FOCloud)
            {
                // D365FOCloud sources take a query object serialized into the "Query" property
                // instead of SQL. Only non-preformatted from-columns are requested. Each is looked
                // up in the ERP table read from the company's ERP database, and its D365FOColumn
                // definition is added, so preformatted expressions never reach this source.
                QueryMapper queryMapper = new QueryMapper();
                D365Query query = new D365Query();
                query.TableName = transformation.SourceTable.Name;
                query.Columns = new List<MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.Models.TableColumn>();

                ErpTable erpTable = model.Company.ErpDatabase.ReadTable(transformation.SourceTable.Name);

                foreach (ModelColumnTransformation col in transformation.Transfers)
                {
                    if (!col.FromColumn.Preformatted)
                    {
                        var necessaryColumn = ((ErpSourceColumn)erpTable.FindColumn(col.FromColumn.Name)).D365FOColumn;
                        query.Columns.Add(necessaryColumn);
                    }
                }

                // The WhereConditions list is created only when there are where items, and items
                // whose ColumnOperator is null are skipped. Parameterized items refer to a package
                // variable named by ColumnValue, so a value of "FromDate" becomes
                // "User::FromDate". All other items are passed as constants.
                if (transformation.WhereItems.Count > 0)
                {
                    query.WhereConditions = new List<MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.Models.FilterCondition>();

                    foreach (ModelWhereItem whr in transformation.WhereItems)
                    {
                        if (whr.ColumnOperator != null)
                        {
                            MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.Models.FilterCondition condition; 
                            if (whr.WhereType == WhereType.Parameterized)
                            {
                                condition = MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.Models.FilterCondition.CreateVariableFilterCondition(whr.ColumnName, whr.ColumnOperator, "User::" + whr.ColumnValue);
                            }
                            else
                            {
                                condition = MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.Models.FilterCondition.CreateConstFilterCondition(whr.ColumnName, whr.ColumnOperator, whr.ColumnValue);
                            }
                            query.WhereConditions.Add(condition);
                        }
                    }
                }

                // For a valid-time-state table, the valid-time mode depends on whether both
                // validFrom and validTo are transferred. With both, the query asks for the range
                // from the fixed start date up to the value of User::ValidTimeStateEndDate. With
                // either one missing, QueryType is "current".
                if (((AxTableInfo)erpTable.ExtendedErpMetaData).IsValidTimeStateTable)
                {
                    query.ValidTimeState = new MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.Models.ValidTimeState();
                    if (transformation.IsColumnPumped("validFrom") && transformation.IsColumnPumped("validTo"))
                    {
                        query.ValidTimeState.QueryType = "range";
                        query.ValidTimeState.RangeIsDateTime = true;
                        query.ValidTimeState.RangeFromDate = "1900-01-01T00:00:00";
                        query.ValidTimeState.RangeToIsVariable = true;
                        query.ValidTimeState.RangeToVariableQualifiedName = "User::ValidTimeStateEndDate";
                    }
                    else
                    {
                        query.ValidTimeState.QueryType = "current";
                    }
                }

                string encodedQuery = queryMapper.Serialize(query);
                src.CustomPropertyCollection["Query"].Value = encodedQuery;
            }
            else if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.D365BCCloud)
            {
                // D365BCCloud follows the same query-object pattern, using D365BCColumn
                // definitions and its own QueryMapper. Parameterized where items, however, are
                // resolved through the transformation's parameter mappings instead of using
                // ColumnValue directly.
                MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.Mapping.QueryMapper queryMapper = new MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.Mapping.QueryMapper();
                D365BCQuery query = new D365BCQuery();
                query.TableName = transformation.SourceTable.Name;
                query.Columns = new List<MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.Models.TableColumn>();

                ErpTable erpTable = model.Company.ErpDatabase.ReadTable(transformation.SourceTable.Name);

                foreach (ModelColumnTransformation col in transformation.Transfers)
                {
                    if (!col.FromColumn.Preformatted)
                    {
                        var necessaryColumn = ((ErpSourceColumn)erpTable.FindColumn(col.FromColumn.Name)).D365BCColumn;
                        query.Columns.Add(necessaryColumn);
                    }
                }

                if (transformation.WhereItems.Count > 0)
                {
                    query.WhereConditions = new List<MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.Models.FilterCondition>();

                    foreach (ModelWhereItem whr in transformation.WhereItems)
                    {
                        if (whr.ColumnOperator != null)
                        {
                            MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.Models.FilterCondition condition = null;
                            // The first mapping whose ParameterName equals ColumnValue supplies a
                            // package variable, looked up by VariableName, and the condition uses
                            // "User::" plus that variable's name. For example, ColumnValue "p1"
                            // mapped to variable "StartDate" gives "User::StartDate". With no
                            // matching mapping, condition stays null and the null check below
                            // drops the item.
                            if (whr.WhereType == WhereType.Parameterized)
                            {
                                Variable variable = null;
                                foreach (var par in transformation.ParameterMappings)
                                {
                                    if (par.ParameterName == whr.ColumnValue)
                                    {
                                        GlobalsRegistry.XmlLog.Log("Parameter: " + par.VariableName, Utilities.LogType.Normal, true, false);
                                        GlobalsRegistry.XmlLog.PopEntry();

                                        string variableId = par.VariableId;
                                        variable = this.package.Variables[par.VariableName];
                                    }
                                    if (variable != null)
                                    {
                                        condition = MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.Models.FilterCondition.CreateVariableFilterCondition(whr.ColumnName, whr.ColumnOperator, "User::" + variable.Name);
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                condition = MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.Models.FilterCondition.CreateConstFilterCondition(whr.ColumnName, whr.ColumnOperator, whr.ColumnValue);
                            }
                            if (condition != null)
                            {
                                query.WhereConditions.Add(condition);
                            }
                        }
                    }
                }

                string encodedQuery = queryMapper.Serialize(query);
                src.CustomPropertyCollection["Query"].Value = encodedQuery;
            }
            else if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.CRMOnline)
            {
                // CRMOnline sources take the entity name and a semicolon-separated, lower-cased
                // list of non-preformatted columns; for example, Name and AccountId give
                // "name;accountid". The separator is added only once the list is non-empty, so
                // there is no leading semicolon.
                src.CustomPropertyCollection["Entity"].Value = transformation.SourceTable.Name;
                var attributesProperty = src.CustomPropertyCollection["Attributes"];
                string columns = string.Empty;
                foreach (ModelColumnTransformation col in transformation.Transfers)
                {
                    if (!col.FromColumn.Preformatted)
                    {
                        if (columns != string.Empty)
                            columns += ";";
                        columns += col.FromColumn.Name;
                    }
                }
                attributesProperty.Value = columns.ToLower();

                // BatchSize is fixed at 1000 for this source, independent of
                // CompanyRegistry.BatchSize, which the ErpDatabasePlatform.Google branch uses.
                src.CustomPropertyCollection["BatchSize"].Value = 1000;

                {
                    // Each where item becomes "column,eq,value", and items are joined by
                    // semicolons, so StateCode=0 and OwnerId=X give "statecode,eq,0;ownerid,eq,X".
                    // The operator is written as eq whatever ColumnOperator holds, and only the
                    // column name is lower-cased. Criteria is left untouched when there are no
                    // where items.
                    string criteria = "";
                    bool first = true;
                    if (transformation.WhereItems.Count > 0)
                        foreach (ModelWhereItem whr in transformation.WhereItems)
                        {
                            if (!first)
                            {
                                criteria += ";";
                            }
                            first = false;
                            criteria += string.Format("{0},{1},{2}", whr.ColumnName.ToLower(), "eq", whr.ColumnValue);
                        }
                    if (!string.IsNullOrEmpty(criteria))
                        src.CustomPropertyCollection["Criteria"].Value = criteria;
                }

            }
            else if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.Google)
            {
                // ErpDatabasePlatform.Google sources are configured only through named custom
                // properties. Each is looked up by the exact name written here, including
                // "Mesures" and "nrOfDaysToLoopOver".
                var dimensionsProperty = src.CustomPropertyCollection["Dimensions"];
                var metricsProperty = src.CustomPropertyCollection["Mesures"];
                var systemColumnsProperty = src.CustomPropertyCollection["systemColumns"];
                var templateNameProperty = src.CustomPropertyCollection["TemplateName"];
                var maxRowsProperty = src.CustomPropertyCollection["MaxRows"];
                var numberOfDaysProperty = src.CustomPropertyCollection["nrOfDaysToLoopOver"];

                string dimensions = "";
                string metrics = "";
                string systemColumns = "";
                // Columns with an empty FromColumn name are skipped. Dimensions and measures go to
                // their own comma lists. Any other column except ProfileId goes to the
                // system-column list, because ProfileId is placed first in systemColumns
                // separately below.
                foreach (ModelColumnTransformation col in transformation.Transfers)
                {
                    if (col.FromColumn.Name != "")
                        if (col.Type == ModelColumnTransformation.ModelColumnTranformationType.Dimension)
                        {
                            if (dimensions != string.Empty)
                                dimensions += ",";
                            dimensions += col.FromColumn.Name;
                        }
                        else if (col.Type == ModelColumnTransformation.ModelColumnTranformationType.Measure)
                        {
                            if (metrics != string.Empty)
                                metrics += ",";
                            metrics += col.FromColumn.Name;
                        }
                        else if (col.FromColumn.Name != "ProfileId")
                        {
                            if (systemColumns != string.Empty)
                                systemColumns += ",";
                            systemColumns += col.FromColumn.Name;
                        }
                }
                dimensionsProperty.Value = dimensions;
                metricsProperty.Value = metrics;
                // systemColumns lists the columns in output order: ProfileId, the dimensions, any
                // system columns, then the metrics. With dimensions "ga:date", no system columns
                // and metrics "ga:sessions", the value is "ProfileId,ga:date,ga:sessions".
                systemColumnsProperty.Value = "ProfileId," + dimensions + (string.IsNullOrEmpty(systemColumns) ? "" : "," + systemColumns) + "," + metrics;
                templateNameProperty.Value = "Custom";

                // MaxRows takes the company batch size as text. nrOfDaysToLoopOver takes the daily
                // increment only when the "ga:Date" column is transferred, and "0" otherwise.
                maxRowsProperty.Value = CompanyRegistry.Instance.BatchSize.ToString();

                numberOfDaysProperty.Value = (transformation.IsColumnPumped("ga:Date") ? CompanyRegistry.Instance.DailyIncrement.ToString() : "0");

                // Where items build no filter expression here. Each one sets the custom property
                // named by its ColumnName to the variable reference "User::" plus ColumnValue.
                foreach (ModelWhereItem whr in transformation.WhereItems)
                {
                    src.CustomPropertyCollection[whr.ColumnName].Value = "User::" + whr.ColumnValue;
                }
            }
            else
            {
                // All remaining platforms get a SQL command. When SsisWriterType is DynamicsGP,
                // the column list leaves out preformatted columns; otherwise it includes every
                // column. Preformatted columns are inserted as written. Plain names are
                // double-quoted and, under the Product.Id and Generation test also used in
                // SpecificJoinExpression, qualified with the first from-table, e.g.
                // "CUSTTABLE"."ACCOUNTNUM".
                if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.SqlServer || PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.Oracle)
                    srcDesignTime.SetComponentProperty("AccessMode", 2); //Use SQL Command
                string selectColumns = "";
                foreach (ModelColumnTransformation col in transformation.Transfers)
                {
                    if (!col.FromColumn.Preformatted || PlatformRegistry.Instance.SsisWriterType != SsisWriterType.DynamicsGP)
                    {
                        selectColumns += (selectColumns == "" ? "" : ",");
                        if (col.FromColumn.Preformatted)
                            selectColumns += string.Format("{0}", col.FromColumn.Name);
                        else
                        {
                            if (GlobalsRegistry.Product.Id == "dynamicsax" && GlobalsRegistry.Product.Generation > 1)
                                selectColumns += string.Format("\"{0}\".",transformation.FromTables[0]);
                            selectColumns += string.Format("\"{0}\"", col.FromColumn.Name);
                        }
                    }
                }
                // Each from-table is double-quoted, prefixed with the quoted DatabaseSchema when
                // one is set, and separated from the next by ", ". For example, schema dbo and
                // tables A and B give from "dbo"."A", "dbo"."B".
                string sql = "select " + selectColumns + " from ";
                foreach (string fromTable in transformation.FromTables)
                {
                    if (AcceleratorRegistry.Instance.DatabaseSchema != null)
                        sql += string.Format("\"{0}\".\"{1}\"", AcceleratorRegistry.Instance.DatabaseSchema, fromTable);
                    else
                        sql += string.Format("\"{0}\"", fromTable);
                    if (fromTable != transformation.FromTables[transformation.FromTables.Count - 1])
                        sql += ", ";
                }

                // SpecificJoinExpression is given only the first from-table and may append joins
                // plus its own where clause. whereAdded then makes the transformation's where
                // items continue with " and " instead of opening a new " where ".
                bool whereAdded = false;
                sql += this.SpecificJoinExpression(transformation.FromTables[0], out whereAdded);

                string parameterMapping = "";
                if (transformation.WhereItems.Count > 0)
                {
                    if (whereAdded)
                        sql += " and ";
                    else
                        sql += " where ";
                    // Hardcoded items are appended as raw SQL. Parameterized items become "column"
                    // operator ? and add a parameter-mapping entry. Any other type appends its
                    // ColumnValue unquoted after the operator. Items are joined with " AND ", with
                    // none after the last item, and each logged where entry is popped at the end
                    // of its iteration.
                    foreach (ModelWhereItem whr in transformation.WhereItems)
                    {
                        GlobalsRegistry.XmlLog.Log("where " + whr.ColumnName + " " + whr.ColumnOperator + " " + whr.ColumnValue, Utilities.LogType.Normal, true, false);
                        if (whr.WhereType == WhereType.Hardcoded)
                            sql += whr.ColumnValue;
                        else
                        {
                            if (whr.WhereType == WhereType.Parameterized)
                            {
                                if (GlobalsRegistry.Product.Id == "dynamicsax" && GlobalsRegistry.Product.Generation > 1)
                                    sql += string.Format("\"{3}\".\"{0}\" {1} {2}", whr.ColumnName, whr.ColumnOperator, "?", transformation.FromTables[0]);
                                else
                                    sql += string.Format("\"{0}\" {1} {2}", whr.ColumnName, whr.ColumnOperator, "?");
                                
                                // For every mapping whose ParameterName equals the item's
                                // ColumnValue, an entry "ColumnValue",<variable ID>; is appended,
                                // using the ID of the package variable named by VariableName.
                                // Entries therefore follow the where-item order in which the ?
                                // markers are written.
                                foreach (var par in transformation.ParameterMappings)
                                {
                                    if (par.ParameterName == whr.ColumnValue)
                                    {
                                        GlobalsRegistry.XmlLog.Log("Parameter: " + par.VariableName, Utilities.LogType.Normal, true, false);
                                        GlobalsRegistry.XmlLog.PopEntry();

                                        string variableId = par.VariableId;
                                        Variable variable = this.package.Variables[par.VariableName];
                                        parameterMapping += string.Format("\"{0}\",{1};", whr.ColumnValue, variable.ID);
                                    }
                                }
                            }
                            else
                                sql += string.Format("\"{0}\" {1} {2}", whr.ColumnName, whr.ColumnOperator, whr.ColumnValue);
                        }
                        if (whr != transformation.WhereItems[transformation.WhereItems.Count - 1])
                            sql += " AND ";
                        GlobalsRegistry.XmlLog.PopEntry();
                    }
                }

                // ParameterMapping is set only when at least one mapping was found. SqlCommand is
                // set last, after the whole statement has been assembled.
                if (parameterMapping != "")
                    srcDesignTime.SetComponentProperty("ParameterMapping", parameterMapping);
                srcDesignTime.SetComponentProperty("SqlCommand", sql);
            }

            IDTSComponentMetaData90 currentSource = null;
            IDTSComponentMetaData90 derivedCompany = null;
            CManagedComponentWrapper derivedInstance = null;
            // A derived column carrying the company ID is added for D365BCCloud and CRMOnline,
            // which take the model's company ID, and for the DynamicsGP writer, which takes the
            // User::Company variable. These are the same three cases that later route rows through
            // the derived component.
            if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.D365BCCloud)
            {
                derivedCompany = CreateDerivedTask(transformation, out derivedInstance, model.Company.Id);
            }
            else if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.CRMOnline)
                derivedCompany = CreateDerivedTask(transformation, out derivedInstance, model.Company.Id);
            else if (PlatformRegistry.Instance.SsisWriterType == SsisWriterType.DynamicsGP) //DynamicsGP DMA
                derivedCompany = CreateDerivedTask(transformation, out derivedInstance, "Company");
            else if (PlatformRegistry.Instance.SsisWriterType == SsisWriterType.DynamicsAX && GlobalsRegistry.Instance.IncrementalUpdate &&
                transformation.IsColumnPumped("modifieddatetime") &&
                transformation.IsColumnPumped("recid"))
            {
                // Applies to the DynamicsAX writer with incremental update when both
                // modifieddatetime and recid are transferred. The target name gets a "_Stage"
                // suffix before the destination is created below, so CUSTTABLE, for example, is
                // loaded into [dbo].[CUSTTABLE_Stage]. The rename changes the model's TargetTable
                // in place.
                transformation.TargetTable.Name = transformation.TargetTable.Name + "_Stage";
            }
            CManagedComponentWrapper convertInstance = null;
            // The conversion and destination components are created before the source metadata
            // exists. Their columns are filled in only after the source is reinitialized and the
            // paths are attached.
            IDTSComponentMetaData90 convert = CreateConvertTask(transformation, out convertInstance);

            IDTSComponentMetaData90 currentDestination = null;
            CManagedComponentWrapper destinationInstance = null;
            CManagedComponentWrapper currentDestinationInstance = null;
            IDTSComponentMetaData90 destination = CreateDestinationTask(transformation, out destinationInstance);

            // ReinitializeMetaData builds the source's output columns from the query or properties
            // set above, which needs the connection acquired first. The conversion's virtual input
            // can list those columns only after this step.
            srcDesignTime.AcquireConnections(null);

            // For the Cside platform, an exception while reading metadata is caught and not
            // rethrown. Every output column is then set to ignore errors and truncation. On other
            // platforms the exception propagates to the caller.
            if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.Cside)
                try
                {
                    srcDesignTime.ReinitializeMetaData();
                }
                catch (Exception ex)
                {
                }
            else
                srcDesignTime.ReinitializeMetaData();
                

            if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.Cside)
                foreach (IDTSOutput90 output in src.OutputCollection)
                    foreach (IDTSOutputColumn90 column in output.OutputColumnCollection)
                    {
                        column.ErrorRowDisposition = DTSRowDisposition.RD_IgnoreFailure;
                        column.TruncationRowDisposition = DTSRowDisposition.RD_IgnoreFailure;
                    }

            // Connections are released once metadata is read. The first path then joins source
            // output 0 to the conversion input, and GetVirtualInput exposes the upstream columns
            // that can be selected.
            srcDesignTime.ReleaseConnections();
            IDTSPath90 srcPath = this.mainPipe.PathCollection.New();
            srcPath.AttachPathAndPropagateNotifications(src.OutputCollection[0], convert.InputCollection[0]);
            IDTSInput90 convertInput = convert.InputCollection[0];
            IDTSVirtualInput90 convertVirtualInput = convertInput.GetVirtualInput();

            // Each transfer with a target column picks its source column in the conversion.
            // FromColumn is cloned so the ErpDatabasePlatform.Google name translation does not
            // alter the model. A virtual column matches by case-insensitive name or, for a
            // preformatted column, by the alias suffix, so an expression ending in as "Code"
            // matches virtual column Code. Transfers with no matching column get no converted
            // output.
            foreach (ModelColumnTransformation col in transformation.Transfers)
                if (col.ToColumn.Name != "")
                {
                    ModelColumn fromColumn = (ModelColumn)col.FromColumn.Clone();

                    if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.Google)
                    {
                        if (col.Type == ModelColumnTransformation.ModelColumnTranformationType.Measure)
                            fromColumn.Name = model.Company.ErpDatabase.TranslateMeasure(col.FromColumn.Name);
                        else if (col.Type == ModelColumnTransformation.ModelColumnTranformationType.Dimension)
                            fromColumn.Name = model.Company.ErpDatabase.TranslateDimension(col.FromColumn.Name);
                    }

                    foreach (IDTSVirtualInputColumn90 virColumn in convertVirtualInput.VirtualInputColumnCollection)
                    {
                        if (string.Compare(virColumn.Name, fromColumn.Name, true) == 0 ||
                            fromColumn.Preformatted && fromColumn.Name.EndsWith(" as \"" + virColumn.Name + "\""))
                        {
                            // The matched column becomes a read-only input, and a new output named
                            // "<name> (Converted)" is added. It is typed from the target column's
                            // data type, length, precision and scale with code page 0. Conversion
                            // errors redirect the row, and truncations are ignored.
                            convertInstance.SetUsageType(convertInput.ID, convertVirtualInput, virColumn.LineageID, DTSUsageType.UT_READONLY);
                            IDTSOutputColumn90 convertedValue = convert.OutputCollection[0].OutputColumnCollection.New();

                            convertedValue.Name = virColumn.Name + " (Converted)";
                            convertedValue.SetDataTypeProperties(
                                ErpDatabase.ConvertFromVirtualRuntimeDataType(col.ToColumn.DataType),
                                col.ToColumn.Length, col.ToColumn.Precision,
                                col.ToColumn.Scale, 0);
                            convertedValue.ErrorRowDisposition = DTSRowDisposition.RD_RedirectRow;
                            convertedValue.TruncationRowDisposition = DTSRowDisposition.RD_IgnoreFailure;

                            // SourceInputColumnLineageID links the new output to the input column
                            // it converts, and ContainsID marks the value as holding a lineage ID.
                            // FastParse is switched off for this output.
                            IDTSCustomProperty90 convertedLineageID = convertedValue.CustomPropertyCollection.New();
                            convertedLineageID.ContainsID = true;
                            convertedLineageID.Name = "SourceInputColumnLineageID";
                            convertedLineageID.Value = virColumn.LineageID;

                            IDTSCustomProperty90 fastParse = convertedValue.CustomPropertyCollection.New();
                            fastParse.Name = "FastParse";
                            fastParse.Value = false;
                            // Only the first matching virtual column is used for each transfer.
                            break;
                        }
                    }
                }
            // Once all outputs exist, the conversion's metadata is reinitialized. The destination
            // then reads the target table's columns as external metadata over its own connection,
            // which must happen before its input columns can be bound.
            convertInstance.ReinitializeMetaData();

            destinationInstance.AcquireConnections(null);
            destinationInstance.ReinitializeMetaData();
            destinationInstance.ReleaseConnections();

            srcPath = this.mainPipe.PathCollection.New();
            // CRMOnline, DynamicsGP and D365BCCloud rows pass through the derived company
            // component between conversion and destination; these are exactly the cases that
            // created derivedCompany above. On the other platforms, conversion output 0 connects
            // straight to the destination.
            if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.CRMOnline ||
                    PlatformRegistry.Instance.SsisWriterType == SsisWriterType.DynamicsGP ||
                    PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.D365BCCloud)
            {
                srcPath.AttachPathAndPropagateNotifications(convert.OutputCollection[0], derivedCompany.InputCollection[0]);
                srcPath = this.mainPipe.PathCollection.New();
                srcPath.AttachPathAndPropagateNotifications(derivedCompany.OutputCollection[0], destination.InputCollection[0]);

            }
            else if (PlatformRegistry.Instance.SsisWriterType == SsisWriterType.DynamicsAX && currentSource != null)
            {
                //Route the data through the derived transform
                srcPath.AttachPathAndPropagateNotifications(convert.OutputCollection[0], currentSource.InputCollection[0]);
                srcPath = this.mainPipe.PathCollection.New();
                srcPath.AttachPathAndPropagateNotifications(currentSource.OutputCollection[1], destination.InputCollection[0]);
                //Route the deleted rows to the derived transform
                srcPath = this.mainPipe.PathCollection.New();
                srcPath.AttachPathAndPropagateNotifications(currentSource.OutputCollection[0], currentDestination.InputCollection[0]);
            }
            else
            {
                srcPath.AttachPathAndPropagateNotifications(convert.OutputCollection[0], destination.InputCollection[0]);
            }

            // Destination columns are selected per transfer. A non-preformatted column comes from
            // the "<name> (Converted)" output whose upstream component is the conversion, so
            // ACCOUNTNUM maps through "ACCOUNTNUM (Converted)". A preformatted column is matched
            // by its alias suffix, which selects the unconverted column carrying that alias name.
            IDTSInput90 destinationInput = destination.InputCollection[0];
            IDTSVirtualInput90 destinationVirtualInput = destinationInput.GetVirtualInput();
            IDTSInputColumn90 destinationColumn;
            IDTSExternalMetadataColumn90 externalColumn;
            string lookupColumn = string.Empty;
            foreach (ModelColumnTransformation col in transformation.Transfers)
                if (col.ToColumn.Name != "") //Check if this is a valid column otherwise Warehouse Writer will crash
                {
                    ModelColumn fromColumn = (ModelColumn)col.FromColumn.Clone();

                    if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.Google)
                    {
                        if (col.Type == ModelColumnTransformation.ModelColumnTranformationType.Measure)
                            fromColumn.Name = model.Company.ErpDatabase.TranslateMeasure(col.FromColumn.Name);
                        if (col.Type == ModelColumnTransformation.ModelColumnTranformationType.Dimension)
                            fromColumn.Name = model.Company.ErpDatabase.TranslateDimension(col.FromColumn.Name);
                    }

                    foreach (IDTSVirtualInputColumn90 virColumn in destinationVirtualInput.VirtualInputColumnCollection)
                    {
                        lookupColumn = fromColumn.Name + " (Converted)";

                        if (fromColumn.Preformatted)
                        {
                            if (!fromColumn.Name.EndsWith(" as \"" + virColumn.Name + "\""))
                                continue;

                            destinationInstance.SetUsageType(destinationInput.ID, destinationVirtualInput, virColumn.LineageID,
                                DTSUsageType.UT_READONLY);
                            break;
                        }
                        else if (string.Compare(virColumn.Name, lookupColumn, true) == 0
                            && string.Compare(virColumn.UpstreamComponentName, convert.Name, true) == 0)
                        {
                            destinationInstance.SetUsageType(destinationInput.ID, destinationVirtualInput, virColumn.LineageID,
                                DTSUsageType.UT_READONLY);
                            break;
                        }
                    }

                    // The selected input column is then bound to a target column. Preformatted
                    // sources compare the alias with the external column name, ignoring case;
                    // others compare ToColumn's name case-insensitively. For example, ACCOUNTNUM
                    // to AccountNo binds input "ACCOUNTNUM (Converted)" to external column
                    // AccountNo. Input columns with no matching external column stay unbound.
                    foreach (IDTSInputColumn90 column in destinationInput.InputColumnCollection)
                    {
                        if (string.Compare(column.Name, lookupColumn, true) == 0 ||
                            fromColumn.Preformatted && lookupColumn.EndsWith(" as \"" + column.Name + "\" (Converted)"))
                        {
                            foreach (IDTSExternalMetadataColumn90 external in destinationInput.ExternalMetadataColumnCollection)
                            {
                                if (fromColumn.Preformatted)
                                {
                                    if (!fromColumn.Name.ToLower().EndsWith(" as \"" + external.Name.ToLower() + "\""))
                                        continue;

                                    column.ExternalMetadataColumnID = external.ID;
                                    break;
                                }
                                if (string.Compare(external.Name, col.ToColumn.Name, true) == 0)
                                {
                                    column.ExternalMetadataColumnID = external.ID;
                                    break;
                                }
                            }

                            break;
                        }
                    }
                }

            if (PlatformRegistry.Instance.SsisWriterType == SsisWriterType.DynamicsAX && currentSource != null)
            {
                currentDestinationInstance.AcquireConnections(null);
                currentDestinationInstance.ReinitializeMetaData();
                currentDestinationInstance.ReleaseConnections();

                destinationInput = currentDestination.InputCollection[0];
                destinationVirtualInput = destinationInput.GetVirtualInput();
                lookupColumn = string.Empty;
                foreach (ModelColumnTransformation col in transformation.Transfers)
                    if (col.ToColumn.Name != "")
                    {
                        foreach (IDTSVirtualInputColumn90 virColumn in destinationVirtualInput.VirtualInputColumnCollection)
                        {
                            lookupColumn = col.FromColumn.Name + " (Converted)";

                            if (col.FromColumn.Preformatted)
                            {
                                if (!col.FromColumn.Name.EndsWith(" as \"" + virColumn.Name + "\""))
                                    continue;

                                currentDestinationInstance.SetUsageType(destinationInput.ID, destinationVirtualInput, virColumn.LineageID,
                                    DTSUsageType.UT_READONLY);
                                break;
                            }
                            else if (string.Compare(virColumn.Name, lookupColumn, true) == 0
                                && string.Compare(virColumn.UpstreamComponentName, convert.Name, true) == 0)
                            {
                                currentDestinationInstance.SetUsageType(destinationInput.ID, destinationVirtualInput, virColumn.LineageID,
                                    DTSUsageType.UT_READONLY);
                                break;
                            }
                        }

                        foreach (IDTSInputColumn90 column in destinationInput.InputColumnCollection)
                        {
                            if (string.Compare(column.Name, lookupColumn, true) == 0 ||
                                col.FromColumn.Preformatted && lookupColumn.EndsWith(" as \"" + column.Name + "\" (Converted)"))
                            {
                                foreach (IDTSExternalMetadataColumn90 external in destinationInput.ExternalMetadataColumnCollection)
                                {
                                    if (col.FromColumn.Preformatted)
                                    {
                                        if (!col.FromColumn.Name.ToLower().EndsWith(" as \"" + external.Name.ToLower() + "\""))
                                            continue;

                                        column.ExternalMetadataColumnID = external.ID;
                                        break;
                                    }
                                    if (string.Compare(external.Name, col.ToColumn.Name, true) == 0)
                                    {
                                        column.ExternalMetadataColumnID = external.ID;
                                        break;
                                    }
                                }

                                break;
                            }
                        }
                    }
            }

            GlobalsRegistry.XmlLog.PopEntry();

            GlobalsRegistry.XmlLog.PopEntry();

            return result;
        }

        /// <summary>
        /// create a derived company column task.
        /// </summary>
        /// <param name="transformation">previous transformation/transfer</param>
        /// <param name="derivedInstance">derived instance</param>
        /// <param name="variableName">variable name</param>
        /// <returns>The derived company column task.</returns>
        private IDTSComponentMetaData90 CreateDerivedTask(ModelTransformation transformation, out CManagedComponentWrapper derivedInstance, string variableName)
        {
            // Adds a derived column whose value is the named package variable, so "Company" gives
            // the expression @[User::Company]. Expression and FriendlyExpression carry the same
            // text. The base task types the column as a four-byte integer, so the variable's value
            // is expected to fit that type.
            IDTSOutputColumn90 outputColumn;
            IDTSComponentMetaData90 derivedCompany = CreateDerivedBaseTask(transformation, out derivedInstance, out outputColumn);

            IDTSCustomProperty90 expression = outputColumn.CustomPropertyCollection.New();
            expression.Name = "Expression";
            expression.Value = "@[User::" + variableName + "]";

            IDTSCustomProperty90 friendlyExpression = outputColumn.CustomPropertyCollection.New();
            friendlyExpression.Name = "FriendlyExpression";
            friendlyExpression.Value = "@[User::" + variableName + "]";

            return derivedCompany;
        }

        /// <summary>
        /// Overload for a company ID known while the package is built. The expression is the ID's
        /// decimal text, so 12 gives "12" and every row receives the same constant.
        /// </summary>
        private IDTSComponentMetaData90 CreateDerivedTask(ModelTransformation transformation, out CManagedComponentWrapper derivedInstance, int companyId)
        {
            IDTSOutputColumn90 outputColumn;
            IDTSComponentMetaData90 derivedCompany = CreateDerivedBaseTask(transformation, out derivedInstance, out outputColumn);

            IDTSCustomProperty90 expression = outputColumn.CustomPropertyCollection.New();
            expression.Name = "Expression";
            expression.Value = companyId.ToString();

            IDTSCustomProperty90 friendlyExpression = outputColumn.CustomPropertyCollection.New();
            friendlyExpression.Name = "FriendlyExpression";
            friendlyExpression.Value = companyId.ToString();

            return derivedCompany;
        }

        /// <summary>
        /// Creates the derived column component shared by both overloads, with the class suffix
        /// following PlatformVersion as for the other components, and adds one output column named
        /// by CompanyIdColumnName. The caller supplies the expression properties. Errors and
        /// truncations both redirect the row.
        /// </summary>
        private IDTSComponentMetaData90 CreateDerivedBaseTask(ModelTransformation transformation, out CManagedComponentWrapper derivedInstance, out IDTSOutputColumn90 outputColumn)
        {
            IDTSComponentMetaData90 derivedCompany = this.mainPipe.ComponentMetaDataCollection.New();
            
            if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2005)
                    derivedCompany.ComponentClassID = "DTSTransform.DerivedColumn.1";
                else
                    if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2008)
                        derivedCompany.ComponentClassID = "DTSTransform.DerivedColumn.2";
                    else 
                        if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2012)
                            derivedCompany.ComponentClassID = "DTSTransform.DerivedColumn.3";
                        else
                            if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2014)
                                derivedCompany.ComponentClassID = "DTSTransform.DerivedColumn.4";
                            else
                                if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2016)
                                    derivedCompany.ComponentClassID = "DTSTransform.DerivedColumn.5";
                                else
                                    if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2017)
                                        derivedCompany.ComponentClassID = "DTSTransform.DerivedColumn.6";
                                    else
                                        if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2019)
                                            derivedCompany.ComponentClassID = "DTSTransform.DerivedColumn.7";

            derivedInstance = derivedCompany.Instantiate();
            derivedInstance.ProvideComponentProperties();
            derivedCompany.Name = string.Format("Derived Company Column for {0}", transformation.TransformationName);
            derivedCompany.Description = "Adding the company column to the solution";

            outputColumn = derivedCompany.OutputCollection[0].OutputColumnCollection.New();
            outputColumn.SetDataTypeProperties(DataType.DT_I4, 0, 0, 0, 0);
            outputColumn.ErrorRowDisposition = DTSRowDisposition.RD_RedirectRow;
            outputColumn.TruncationRowDisposition = DTSRowDisposition.RD_RedirectRow;
            outputColumn.ErrorOrTruncationOperation = "Computation";
            outputColumn.Name = AcceleratorRegistry.Instance.CompanyIdColumnName;

            return derivedCompany;
        }

        /// <summary>
        /// Removes the template data flow task from whichever container holds it; the container
        /// type tested decides which Executables collection is used.
        /// </summary>
        private void RemoveOriginalDataFlowTask()
        {
            if (this.mainPipeParent is Package)
                this.package.Executables.Remove(this.taskHost);
            else if (this.mainPipeParent is ForEachLoop)
                ((ForEachLoop)this.mainPipeParent).Executables.Remove(this.taskHost);
            else if (this.mainPipeParent is Sequence)
                ((Sequence)this.mainPipeParent).Executables.Remove(this.taskHost);
        }

        /// <summary>
        /// Adds a precedence constraint in the parent container so that second runs after first.
        /// </summary>
        private void AddPreviousPrecedenceConstraint(Executable first, Executable second)
        {
            if (this.mainPipeParent is Package)
                this.package.PrecedenceConstraints.Add(first, second);
            else if (this.mainPipeParent is ForEachLoop)
                ((ForEachLoop)this.mainPipeParent).PrecedenceConstraints.Add(first, second);
            else if (this.mainPipeParent is Sequence)
                ((Sequence)this.mainPipeParent).PrecedenceConstraints.Add(first, second);
        }

        /// <summary>
        /// Returns the task that must finish before the given one. It takes the
        /// PrecedenceExecutable of the first constraint in the parent whose constrained task is the
        /// argument, compared by reference, and ignores later matches. It returns null when there
        /// is no such constraint or the parent is not a Package, ForEachLoop or Sequence.
        /// </summary>
        private Executable FindPreviousExecutable(Executable executable)
        {
            Executable previousExecutable = null;
            if (this.mainPipeParent is Package)
            {
                var enumerator = package.PrecedenceConstraints.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    if (current.ConstrainedExecutable == executable)
                    {
                        previousExecutable = current.PrecedenceExecutable;
                        break;
                    }
                }
            }
            else if (this.mainPipeParent is ForEachLoop)
            {
                var enumerator = ((ForEachLoop)mainPipeParent).PrecedenceConstraints.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    if (current.ConstrainedExecutable == executable)
                    {
                        previousExecutable = current.PrecedenceExecutable;
                        break;
                    }
                }
            }
            else if (this.mainPipeParent is Sequence)
            {
                var enumerator = ((Sequence)mainPipeParent).PrecedenceConstraints.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    if (current.ConstrainedExecutable == executable)
                    {
                        previousExecutable = current.PrecedenceExecutable;
                        break;
                    }
                }
            }

            return previousExecutable;
        }

        /// <summary>
        /// Mirror of FindPreviousExecutable: it returns the constrained task of the first
        /// constraint that starts from the given task, or null when there is none.
        /// </summary>
        private Executable FindNextExecutable(Executable executable)
        {
            Executable nextExecutable = null;
            if (this.mainPipeParent is Package)
            {
                var enumerator = package.PrecedenceConstraints.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    if (current.PrecedenceExecutable == executable)
                    {
                        nextExecutable = current.ConstrainedExecutable;
                        break;
                    }
                }
            }
            else if (this.mainPipeParent is ForEachLoop)
            {
                var enumerator = ((ForEachLoop)mainPipeParent).PrecedenceConstraints.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    if (current.PrecedenceExecutable == executable)
                    {
                        nextExecutable = current.ConstrainedExecutable;
                        break;
                    }
                }
            }
            else if (this.mainPipeParent is Sequence)
            {
                var enumerator = ((Sequence)mainPipeParent).PrecedenceConstraints.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    if (current.PrecedenceExecutable == executable)
                    {
                        nextExecutable = current.ConstrainedExecutable;
                        break;
                    }
                }
            }

            return nextExecutable;
        }

        /// <summary>
        /// write transfers (eg. pumps)
        /// </summary>
        /// <param name="model">indicates Transfer model</param>
        /// <param name="serialize">is the transfers serialize (sequence container), otherwise concurrent execution (for each loop).</param>
        /// <returns>The status of writing transfers. </returns>
        public ActionStatus WriteTransfers(TransferModel model, bool serialize)
        {
            // Builds the data flow tasks for all transformations and returns the status of the
            // last transfer written. The loop stops at the first Error.
            Executable nextExecutable = null;
            TaskHost dataFlowTaskHost = null;
            var result = ActionStatus.Success;

            // A .NET connection manager for the target is created up front. It is named after the
            // target connection with a ".NET" suffix and pointed at the data mart's .NET
            // connection string.
            string connectionName = GlobalsRegistry.Data.SsisTargetConnectionName + ".NET";
            ConnectionManager destinationConnectionNET = SSISWrapperFacade.Instance.CreateDestinationNETConnection(connectionName, package);
            destinationConnectionNET.ConnectionString = ConnectionStringRegistry.Instance.DataMartConnectionStringNet;

            // concurrentLimit is the number of transformations grouped into one data flow task;
            // zero or less disables grouping.
            int concurrentLimit = GlobalsRegistry.Instance.ConcurrentTableTransfers;
            int concurrentCount = 0;

            // The template's successor is read now, before the template is removed, and is
            // reconnected after the last new task at the end.
            if (concurrentLimit > 0)
                nextExecutable = this.FindNextExecutable(this.taskHost);

            foreach (ModelTransformation t in model.Transformations)
            {
                // A new task is started for every transformation when serialize is true, and
                // otherwise at the start of each group. With a limit of 3 and seven
                // transformations, tasks start before the 1st, 4th and 7th and hold 3, 3 and 1
                // transformations. With serialize false and no limit, no task is created and every
                // transformation goes into the template's pipe.
                if (serialize || (concurrentLimit > 0 && concurrentCount == 0))
                {
                    dataFlowTaskHost = SsisStructureWriter.Instance.CreateDataFlowTask(mainPipeParent, t.TransformationName);

                    // The template's predecessor, if any, is connected to the new task. On the
                    // first pass the template still exists; on later passes taskHost is null.
                    var previousExecutable = this.FindPreviousExecutable(this.taskHost);
                    if (previousExecutable != null)
                        this.AddPreviousPrecedenceConstraint(previousExecutable, dataFlowTaskHost);

                    // The template is removed only after a replacement task exists, and taskHost
                    // is cleared so the removal happens once.
                    if (this.taskHost != null)
                    {
                        this.RemoveOriginalDataFlowTask();
                        this.taskHost = null;
                    }

                    // Tasks are chained in creation order, so each task starts after the previous
                    // one finishes. Transformations inside one group share a pipe and run in the
                    // same data flow.
                    if (this.previousTaskHost != null)
                    {
                        if (this.mainPipeParent is Package)
                            this.package.PrecedenceConstraints.Add(this.previousTaskHost, dataFlowTaskHost);
                        else if (this.mainPipeParent is ForEachLoop)
                            ((ForEachLoop)this.mainPipeParent).PrecedenceConstraints.Add(this.previousTaskHost, dataFlowTaskHost);
                        else if (this.mainPipeParent is Sequence)
                            ((Sequence)this.mainPipeParent).PrecedenceConstraints.Add(this.previousTaskHost, dataFlowTaskHost);
                    }

                    // The new task becomes the tail of the chain, and its pipe becomes the target
                    // of the following WriteSingleTransfer calls.
                    this.previousTaskHost = dataFlowTaskHost;
                    this.mainPipe = (MainPipe)dataFlowTaskHost.InnerObject;
                    dataflowCount++;
                }

                result = WriteSingleTransfer(t, model);

                // concurrentCount wraps to zero when a group is full, so the next transformation
                // opens a new task; with no limit the counter just keeps growing.
                concurrentCount++;
                if (concurrentLimit > 0 && concurrentCount == concurrentLimit)
                    concurrentCount = 0;

                if (result == ActionStatus.Error)
                    break;
            }

            // After a successful run, the last created task is linked to the template's former
            // successor, restoring the control-flow order around the replaced template. This
            // applies only when grouping is on, since nextExecutable is looked up only then.
            if (result == ActionStatus.Success && concurrentLimit > 0 && nextExecutable != null)
            {
                if (this.mainPipeParent is Package)
                    this.package.PrecedenceConstraints.Add(dataFlowTaskHost, nextExecutable);
                else if (this.mainPipeParent is ForEachLoop)
                    ((ForEachLoop)this.mainPipeParent).PrecedenceConstraints.Add(dataFlowTaskHost, nextExecutable);
                else if (this.mainPipeParent is Sequence)
                    ((Sequence)this.mainPipeParent).PrecedenceConstraints.Add(dataFlowTaskHost, nextExecutable);
            }

            // An extra fixed-SQL transfer is added when the version name starts with the prefix
            // tested here, ignoring case, and the repository returns non-empty SQL for the
            // company.
            if (result == ActionStatus.Success && GlobalsRegistry.VersionName.StartsWith("lsbi", true, CultureInfo.InvariantCulture))
            {
                string itemItemVariantSQL = GenericNAVDimensionRepository.Instance.LSBIItemVariantSQL(model.Company);
                if (!string.IsNullOrEmpty(itemItemVariantSQL))
                {
                    // The task is created with the same rules and wiring as in the main loop. When
                    // grouping is on, it is also linked to the template's former successor,
                    // because it runs after the last transformation task.
                    if (serialize || (concurrentLimit > 0 && concurrentCount == 0))
                    {
                        dataFlowTaskHost = SsisStructureWriter.Instance.CreateDataFlowTask(mainPipeParent, "Item Variant Query");
                        var previousExecutable = this.FindPreviousExecutable(this.taskHost);
                        if (previousExecutable != null)
                            this.AddPreviousPrecedenceConstraint(previousExecutable, dataFlowTaskHost);

                        if (this.taskHost != null)
                        {
                            this.RemoveOriginalDataFlowTask();
                            this.taskHost = null;
                        }

                        if (this.previousTaskHost != null)
                        {
                            if (this.mainPipeParent is Package)
                                this.package.PrecedenceConstraints.Add(this.previousTaskHost, dataFlowTaskHost);
                            else if (this.mainPipeParent is ForEachLoop)
                                ((ForEachLoop)this.mainPipeParent).PrecedenceConstraints.Add(this.previousTaskHost, dataFlowTaskHost);
                            else if (this.mainPipeParent is Sequence)
                                ((Sequence)this.mainPipeParent).PrecedenceConstraints.Add(this.previousTaskHost, dataFlowTaskHost);
                        }

                        this.previousTaskHost = dataFlowTaskHost;
                        this.mainPipe = (MainPipe)dataFlowTaskHost.InnerObject;
                        dataflowCount++;

                        if (concurrentLimit > 0 && nextExecutable != null)
                            this.AddPreviousPrecedenceConstraint(dataFlowTaskHost, nextExecutable);
                    }
                    // The rows go to the wdItemVariantDimensions warehouse table, and this call's
                    // result replaces the status from the transformation loop.
                    result = WriteCustomSQLTransfer(model, itemItemVariantSQL, "wdItemVariantDimensions");
                    concurrentCount++;
                    if (concurrentLimit > 0 && concurrentCount == concurrentLimit)
                        concurrentCount = 0;
                }
            }

            return result;
        }

        /// <summary>
        /// indicates create the convert task.
        /// </summary>
        /// <param name="transformation">previous transformation/transfer</param>
        /// <param name="convertComponent">the instantiated component created</param>
        /// <returns>The convert task.</returns>
        private IDTSComponentMetaData90 CreateConvertTask(ModelTransformation transformation, out CManagedComponentWrapper convertComponent)
        {
            // Adds a Data Conversion component whose class suffix follows PlatformVersion.
            // Destination mapping compares UpstreamComponentName with convert.Name, so the name
            // "Convert <transformation>" set below is what those comparisons see.
            IDTSComponentMetaData90 convert = this.mainPipe.ComponentMetaDataCollection.New();
            
            if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2005)
                    convert.ComponentClassID = "DTSTransform.DataConvert.1";
                else
                    if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2008)
                        convert.ComponentClassID = "DTSTransform.DataConvert.2";
                    else 
                        if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2012)
                            convert.ComponentClassID = "DTSTransform.DataConvert.3";
                        else
                            if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2014)
                                convert.ComponentClassID = "DTSTransform.DataConvert.4";
                            else
                                if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2016)
                                    convert.ComponentClassID = "DTSTransform.DataConvert.5";
                                else
                                    if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2017)
                                        convert.ComponentClassID = "DTSTransform.DataConvert.6";
                                    else
                                        if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2019)
                                            convert.ComponentClassID = "DTSTransform.DataConvert.7";

            convertComponent = convert.Instantiate();
            convertComponent.ProvideComponentProperties();
            convert.Name = string.Format("Convert {0}", transformation.TransformationName);
            convert.Description = "";

            // Extra custom properties listed on the transformation are added as name/value pairs,
            // so an item named X with value Y becomes a new custom property X holding Y on the
            // component.
            foreach(var item in transformation.ConvertCustomProperties)
            {
                IDTSCustomProperty90 property = convert.CustomPropertyCollection.New();
                property.Name = item.Name;
                property.Value = item.Value;
            }

            return convert;
        }

        /// <summary>
        /// Adds a quality-check component named "Quality Check &lt;transformation&gt;". It is
        /// instantiated with its default properties, but no connection or path is attached here.
        /// </summary>
        private IDTSComponentMetaData90 CreateQualityCheckTask(ModelTransformation transformation, out CManagedComponentWrapper qcComponent)
        {
            IDTSComponentMetaData90 qualityCheck = this.mainPipe.ComponentMetaDataCollection.New();
            qualityCheck.ComponentClassID = "MELMETIX.SSIS.CustomTasks.QualityCheckPipeline.QualityCheckPipeline, MELMETIX.SSIS.CustomTasks.QualityCheckPipeline, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=1909459b721807fa";
            qcComponent = qualityCheck.Instantiate();
            qcComponent.ProvideComponentProperties();
            qualityCheck.Name = string.Format("Quality Check {0}", transformation.TransformationName);

            return qualityCheck;
        }

        private IDTSComponentMetaData90 CreateDestinationTask(ModelTransformation transformation, out CManagedComponentWrapper destinationComponent)
        {
            // Adds an OLE DB destination, with the class suffix chosen by PlatformVersion. It
            // writes to the dbo table named by the transformation's target, including any "_Stage"
            // suffix the caller added.
            IDTSComponentMetaData90 destination = this.mainPipe.ComponentMetaDataCollection.New();
            if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2005)
                destination.ComponentClassID = "DTSAdapter.OLEDBDestination.1";
            else
                if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2008)
                    destination.ComponentClassID = "DTSAdapter.OLEDBDestination.2";
                else
                    if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2012)
                        destination.ComponentClassID = "DTSAdapter.OLEDBDestination.3";
                    else
                        if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2014)
                            destination.ComponentClassID = "DTSAdapter.OLEDBDestination.4";
                        else
                            if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2016)
                                destination.ComponentClassID = "DTSAdapter.OLEDBDestination.5";
                            else
                                if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2017)
                                    destination.ComponentClassID = "DTSAdapter.OLEDBDestination.6";
                                else
                                    if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2019)
                                        destination.ComponentClassID = "DTSAdapter.OLEDBDestination.7";

            destinationComponent = destination.Instantiate();
            destinationComponent.ProvideComponentProperties();
            // Whichever branch supplies the connection manager, its connection string is reset to
            // the data mart string, so a manager already in the package is repointed as well.
            ConnectionManager destinationConnection = SSISWrapperFacade.Instance.CreateDestinationConnection(GlobalsRegistry.Data.SsisTargetConnectionName, package);

            // the SSIS wrapper will return null if the connection manager already exists, so check if it already exists
            if (destinationConnection == null)
            {
                destinationConnection = SSISWrapperFacade.Instance.GetConnection(GlobalsRegistry.Data.SsisTargetConnectionName, package);
                destinationConnection.ConnectionString = ConnectionStringRegistry.Instance.DataMartConnectionString;
            }
            else
            {
                destinationConnection.ConnectionString = ConnectionStringRegistry.Instance.DataMartConnectionString;
            }
            destination.RuntimeConnectionCollection[0].ConnectionManagerID = destinationConnection.ID;
            destination.RuntimeConnectionCollection[0].ConnectionManager = DtsConvert.ToConnectionManager90(destinationConnection);

            // Fast load keeps neither source identity values nor nulls, commits at most 200000
            // rows per batch and takes a table lock. The component is named after the target
            // table.
            destinationComponent.SetComponentProperty("OpenRowset", "[dbo].[" + transformation.TargetTable.Name + "]");
            destinationComponent.SetComponentProperty("FastLoadKeepIdentity", false);
            destinationComponent.SetComponentProperty("FastLoadKeepNulls", false);
            destinationComponent.SetComponentProperty("FastLoadMaxInsertCommitSize", 200000);
            destinationComponent.SetComponentProperty("FastLoadOptions", "TABLOCK");
            destinationComponent.SetComponentProperty("AccessMode", 3); //Fast Load
            destination.Name = transformation.TargetTable.Name;

            return destination;
        }

        private static string EscapeSqlLiteral(string value)
        {
            // Doubles every single quote so a company code can sit inside a quoted SQL literal;
            // "A'B" becomes "A''B", and null stays null.
            return value == null ? null : value.Replace("'", "''");
        }
        
        /// <summary>
        /// Adds joins and a company filter for two specific tables, and only under the Product.Id
        /// and Generation above 1 test. The returned text starts with a newline so it can follow
        /// the from-list directly, and whereAdded is set for either table. Any other table, or any
        /// other product, yields an empty string with whereAdded false.
        /// </summary>
        private string SpecificJoinExpression(string tableName, out bool whereAdded)
        {
            whereAdded = false;
            string sqlExtraJoins = "";

            if (GlobalsRegistry.Product.Id == "dynamicsax" && GlobalsRegistry.Product.Generation > 1)
            {
                if (tableName == "GENERALJOURNALACCOUNTENTRY")
                {
                    whereAdded = true;
                    if (GlobalsRegistry.Product.Generation > 2)
                    {
                        // Generation above 2 joins on PARTITION as well as RECID and filters
                        // DIRPARTYTABLE by relation type: 9027 when Generation is above 3, else
                        // 41. It then filters by each registered company's DATAAREA and PARTITION
                        // pair. Companies C1 in partition 5 and C2 in partition 6 give ((DATAAREA
                        // = 'C1' and PARTITION = 5) or (DATAAREA = 'C2' and PARTITION = 6)).
                        int relationType = GlobalsRegistry.Product.Generation > 3 ? 9027 : 41;

                        sqlExtraJoins += "\nINNER JOIN\n";
                        sqlExtraJoins += "\"GENERALJOURNALENTRY\"\n";
                        sqlExtraJoins += "on\n";
                        sqlExtraJoins += "\"GENERALJOURNALACCOUNTENTRY\".\"PARTITION\" = \"GENERALJOURNALENTRY\".\"PARTITION\"\n";
                        sqlExtraJoins += "and\n";
                        sqlExtraJoins += "\"GENERALJOURNALACCOUNTENTRY\".\"GENERALJOURNALENTRY\" = \"GENERALJOURNALENTRY\".\"RECID\"\n";
                        sqlExtraJoins += "INNER JOIN\n";
                        sqlExtraJoins += "\"LEDGER\"\n";
                        sqlExtraJoins += "on\n";
                        sqlExtraJoins += "\"GENERALJOURNALENTRY\".\"PARTITION\" = \"LEDGER\".\"PARTITION\"\n";
                        sqlExtraJoins += "and\n";
                        sqlExtraJoins += "\"GENERALJOURNALENTRY\".\"LEDGER\" = \"LEDGER\".\"RECID\"\n";
                        sqlExtraJoins += "INNER JOIN\n";
                        sqlExtraJoins += "\"DIRPARTYTABLE\"\n";
                        sqlExtraJoins += "on\n";
                        sqlExtraJoins += "\"LEDGER\".\"PARTITION\" = \"DIRPARTYTABLE\".\"PARTITION\"\n";
                        sqlExtraJoins += "and\n";
                        sqlExtraJoins += "\"LEDGER\".\"PRIMARYFORLEGALENTITY\" = \"DIRPARTYTABLE\".\"RECID\"\n";
                        sqlExtraJoins += "where\n";
                        sqlExtraJoins += "\"DIRPARTYTABLE\".\"INSTANCERELATIONTYPE\" = " + relationType + "\n";
                        sqlExtraJoins += "and\n";
                        sqlExtraJoins += "(";

                        int companyCounter2 = 0;
                        foreach (var company in CompanyRegistry.Instance.Companies)
                        {
                            if (companyCounter2 > 0)
                                sqlExtraJoins += "or\n";

                            sqlExtraJoins += "(\"DIRPARTYTABLE\".\"DATAAREA\" = '" + EscapeSqlLiteral(company.Code) + "'\n";
                            sqlExtraJoins += "and\n";
                            sqlExtraJoins += "\"DIRPARTYTABLE\".\"PARTITION\" = " + company.PartitionID + ")\n";

                            companyCounter2++;
                        }

                        sqlExtraJoins += ")";
                    }
                    else if (GlobalsRegistry.Product.Generation == 2) //Pre R3
                    {
                        // Generation 2 joins without PARTITION, goes through COMPANYINFO, and
                        // filters with an IN list of company codes, e.g. where "DATAAREA" in
                        // ('C1','C2').
                        sqlExtraJoins += "\nINNER JOIN\n";
                        sqlExtraJoins += "\"GENERALJOURNALENTRY\"\n";
                        sqlExtraJoins += "on\n";
                        sqlExtraJoins += "\"GENERALJOURNALACCOUNTENTRY\".\"GENERALJOURNALENTRY\" = \"GENERALJOURNALENTRY\".\"RECID\"\n";
                        sqlExtraJoins += "INNER JOIN\n";
                        sqlExtraJoins += "\"LEDGER\"\n";
                        sqlExtraJoins += "on\n";
                        sqlExtraJoins += "\"GENERALJOURNALENTRY\".\"LEDGER\" = \"LEDGER\".\"RECID\"\n";
                        sqlExtraJoins += "INNER JOIN\n";
                        sqlExtraJoins += "\"COMPANYINFO\"\n";
                        sqlExtraJoins += "on\n";
                        sqlExtraJoins += "\"LEDGER\".\"PRIMARYFORLEGALENTITY\" = \"COMPANYINFO\".\"RECID\"\n";
                        sqlExtraJoins += "where \"DATAAREA\" in\n";
                        sqlExtraJoins += "(";
                        int companyCounter = 0;
                        foreach (var company in CompanyRegistry.Instance.Companies)
                        {
                            if (companyCounter > 0)
                                sqlExtraJoins += ",";

                            sqlExtraJoins += "'" + EscapeSqlLiteral(company.Code) + "'";

                            companyCounter++;
                        }
                        sqlExtraJoins += ")";
                    }
                }

                // The budget line table uses the same two layouts, joining through
                // BUDGETTRANSACTIONHEADER and its PRIMARYLEDGER instead of the journal entry.
                if (tableName == "BUDGETTRANSACTIONLINE")
                {
                    whereAdded = true;
                    if (GlobalsRegistry.Product.Generation > 2)
                    {
                        int relationType = GlobalsRegistry.Product.Generation > 3 ? 9027 : 41;
                        sqlExtraJoins += "\nINNER JOIN\n";
                        sqlExtraJoins += "\"BUDGETTRANSACTIONHEADER\"\n";
                        sqlExtraJoins += "on\n";
                        sqlExtraJoins += "\"BUDGETTRANSACTIONLINE\".\"PARTITION\" = \"BUDGETTRANSACTIONHEADER\".\"PARTITION\"\n";
                        sqlExtraJoins += "and\n";
                        sqlExtraJoins += "\"BUDGETTRANSACTIONLINE\".\"BUDGETTRANSACTIONHEADER\" = \"BUDGETTRANSACTIONHEADER\".\"RECID\"\n";
                        sqlExtraJoins += "INNER JOIN\n";
                        sqlExtraJoins += "\"LEDGER\"\n";
                        sqlExtraJoins += "on\n";
                        sqlExtraJoins += "\"BUDGETTRANSACTIONHEADER\".\"PARTITION\" = \"LEDGER\".\"PARTITION\"\n";
                        sqlExtraJoins += "and\n";
                        sqlExtraJoins += "\"BUDGETTRANSACTIONHEADER\".\"PRIMARYLEDGER\" = \"LEDGER\".\"RECID\"\n";
                        sqlExtraJoins += "INNER JOIN\n";
                        sqlExtraJoins += "\"DIRPARTYTABLE\"\n";
                        sqlExtraJoins += "on\n";
                        sqlExtraJoins += "\"LEDGER\".\"PARTITION\" = \"DIRPARTYTABLE\".\"PARTITION\"\n";
                        sqlExtraJoins += "and\n";
                        sqlExtraJoins += "\"LEDGER\".\"PRIMARYFORLEGALENTITY\" = \"DIRPARTYTABLE\".\"RECID\"\n";
                        sqlExtraJoins += "where\n";
                        sqlExtraJoins += "\"DIRPARTYTABLE\".\"INSTANCERELATIONTYPE\" = " + relationType + "\n";
                        sqlExtraJoins += "and\n";
                        sqlExtraJoins += "(";

                        int companyCounter2 = 0;
                        foreach (var company in CompanyRegistry.Instance.Companies)
                        {
                            if (companyCounter2 > 0)
                                sqlExtraJoins += "or\n";

                            sqlExtraJoins += "(\"DIRPARTYTABLE\".\"DATAAREA\" = '" + EscapeSqlLiteral(company.Code) + "'\n";
                            sqlExtraJoins += "and\n";
                            sqlExtraJoins += "\"DIRPARTYTABLE\".\"PARTITION\" = " + company.PartitionID + ")\n";

                            companyCounter2++;
                        }

                        sqlExtraJoins += ")";
                    }
                    else if (GlobalsRegistry.Product.Generation == 2) //Pre R3
                    {
                        sqlExtraJoins += "\nINNER JOIN\n";
                        sqlExtraJoins += "\"BUDGETTRANSACTIONHEADER\"\n";
                        sqlExtraJoins += "on\n";
                        sqlExtraJoins += "\"BUDGETTRANSACTIONLINE\".\"BUDGETTRANSACTIONHEADER\" = \"BUDGETTRANSACTIONHEADER\".\"RECID\"\n";
                        sqlExtraJoins += "INNER JOIN\n";
                        sqlExtraJoins += "\"LEDGER\"\n";
                        sqlExtraJoins += "on\n";
                        sqlExtraJoins += "\"BUDGETTRANSACTIONHEADER\".\"PRIMARYLEDGER\" = \"LEDGER\".\"RECID\"\n";
                        sqlExtraJoins += "INNER JOIN\n";
                        sqlExtraJoins += "\"COMPANYINFO\"\n";
                        sqlExtraJoins += "on\n";
                        sqlExtraJoins += "\"LEDGER\".\"PRIMARYFORLEGALENTITY\" = \"COMPANYINFO\".\"RECID\"\n";
                        sqlExtraJoins += "where \"DATAAREA\" in\n";
                        sqlExtraJoins += "(";
                        int companyCounter = 0;
                        foreach (var company in CompanyRegistry.Instance.Companies)
                        {
                            if (companyCounter > 0)
                                sqlExtraJoins += ",";

                            sqlExtraJoins += "'" + EscapeSqlLiteral(company.Code) + "'";

                            companyCounter++;
                        }
                        sqlExtraJoins += ")";
                    }
                }
            }

            return sqlExtraJoins;
        }

        /// <summary>
        /// Builds source, conversion and destination for a fixed SQL statement, taking the column
        /// list from the warehouse table named destinationTable rather than from a transformation.
        /// If that table is not found, nothing is built and Success is returned. Any exception
        /// while building turns the result into Error.
        /// </summary>
        private ActionStatus WriteCustomSQLTransfer(TransferModel model, string sql, string destinationTable)
        {
            var result = ActionStatus.Success;

            IDTSComponentMetaData90 currentSource = null;
            CManagedComponentWrapper currentSourceInstance = null;
            IDTSComponentMetaData90 currentConvert = null;
            CManagedComponentWrapper currentConvertInstance = null;
            IDTSComponentMetaData90 currentDestination = null;
            CManagedComponentWrapper currentDestinationInstance = null;

            IDWTable sourceTable = DatawarehouseFactory.Instance.Datawarehouse.FindTable(destinationTable);

            if (sourceTable != null)
            {
                try
                {
                    // Naming follows the same rules as WriteSingleTransfer, with the fixed name
                    // "Item Variant Query" in serialized style.
                    if (packageWriteStyle == PackageWriteStyle.Serialized)
                    {
                        if (this.previousTaskHost != null)
                            this.previousTaskHost.Name = "Item Variant Query";
                        else
                            this.taskHost.Name = "Item Variant Query";
                    }
                    else if (GlobalsRegistry.Instance.ConcurrentTableTransfers > 0)
                    {
                        if (this.previousTaskHost != null)
                            this.previousTaskHost.Name = "Transfer tables " + dataflowCount;
                        else
                            this.taskHost.Name = "Transfer tables " + dataflowCount;
                    }


                    //Create Query Task
                    currentSource = this.mainPipe.ComponentMetaDataCollection.New();
                    // Unlike WriteSingleTransfer, the source is an OLE DB source with a SQL
                    // command whatever the ERP platform, and external metadata validation is off.
                    if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2005)
                        currentSource.ComponentClassID = "DTSAdapter.OLEDBSource.1";
                    else
                        if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2008)
                            currentSource.ComponentClassID = "DTSAdapter.OLEDBSource.2";
                        else
                            if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2012)
                                currentSource.ComponentClassID = "DTSAdapter.OLEDBSource.3";
                            else
                                if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2014)
                                    currentSource.ComponentClassID = "DTSAdapter.OLEDBSource.4";
                                else
                                    if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2016)
                                        currentSource.ComponentClassID = "DTSAdapter.OLEDBSource.5";
                                    else
                                        if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2017)
                                            currentSource.ComponentClassID = "DTSAdapter.OLEDBSource.6";
                                        else
                                            if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2019)
                                                currentSource.ComponentClassID = "DTSAdapter.OLEDBSource.7";

                    currentSourceInstance = currentSource.Instantiate();
                    currentSourceInstance.ProvideComponentProperties();
                    currentSource.ValidateExternalMetadata = false;


                    // The source connection is obtained the same way as in WriteSingleTransfer,
                    // but without the expression bindings applied there.
                    ConnectionManager connection = SSISWrapperFacade.Instance.CreateSourceConnection(model, package);
                    currentSource.RuntimeConnectionCollection[0].ConnectionManagerID = connection.ID;
                    currentSource.RuntimeConnectionCollection[0].ConnectionManager = DtsConvert.ToConnectionManager90(connection);
                    currentSource.Name = "Item Variant Query";

                    currentSourceInstance.SetComponentProperty("AccessMode", 2); //Use SQL Command	
                    currentSourceInstance.SetComponentProperty("SqlCommand", sql);

                    // The conversion component gets no extra custom properties here, unlike the
                    // one from CreateConvertTask.
                    currentConvert = this.mainPipe.ComponentMetaDataCollection.New();
                    if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2005)
                        currentConvert.ComponentClassID = "DTSTransform.DataConvert.1";
                    else
                        if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2008)
                            currentConvert.ComponentClassID = "DTSTransform.DataConvert.2";
                        else
                            if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2012)
                                currentConvert.ComponentClassID = "DTSTransform.DataConvert.3";
                            else
                                if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2014)
                                    currentConvert.ComponentClassID = "DTSTransform.DataConvert.4";
                                else
                                    if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2016)
                                        currentConvert.ComponentClassID = "DTSTransform.DataConvert.5";
                                    else
                                        if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2017)
                                            currentConvert.ComponentClassID = "DTSTransform.DataConvert.6";
                                        else
                                            if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2019)
                                                currentConvert.ComponentClassID = "DTSTransform.DataConvert.7";
                    currentConvertInstance = currentConvert.Instantiate();
                    currentConvertInstance.ProvideComponentProperties();
                    currentConvert.Name = string.Format("Convert {0}", "Item Variant Query");
                    currentConvert.Description = "";

                    currentDestination = this.mainPipe.ComponentMetaDataCollection.New();
                    if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2005)
                        currentDestination.ComponentClassID = "DTSAdapter.OLEDBDestination.1";
                    else
                        if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2008)
                            currentDestination.ComponentClassID = "DTSAdapter.OLEDBDestination.2";
                        else
                            if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2012)
                                currentDestination.ComponentClassID = "DTSAdapter.OLEDBDestination.3";
                            else
                                if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2014)
                                    currentDestination.ComponentClassID = "DTSAdapter.OLEDBDestination.4";
                                else
                                    if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2016)
                                        currentDestination.ComponentClassID = "DTSAdapter.OLEDBDestination.5";
                                    else
                                        if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2017)
                                            currentDestination.ComponentClassID = "DTSAdapter.OLEDBDestination.6";
                                        else
                                            if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2019)
                                                currentDestination.ComponentClassID = "DTSAdapter.OLEDBDestination.7";

                    currentDestinationInstance = currentDestination.Instantiate();
                    currentDestinationInstance.ProvideComponentProperties();
                    // The destination connection is set up as in CreateDestinationTask. Here,
                    // however, FastLoadMaxInsertCommitSize is 0, which SSIS treats as committing
                    // all rows in one batch, and no TABLOCK option is set.
                    ConnectionManager destinationConnection = SSISWrapperFacade.Instance.CreateDestinationConnection(GlobalsRegistry.Data.SsisTargetConnectionName, package);

                    // the SSIS wrapper will return null if the connection manager already exists, so check if it already exists
                    if (destinationConnection == null)
                    {
                        destinationConnection = SSISWrapperFacade.Instance.GetConnection(GlobalsRegistry.Data.SsisTargetConnectionName, package);
                        destinationConnection.ConnectionString = ConnectionStringRegistry.Instance.DataMartConnectionString;
                    }
                    else
                    {
                        destinationConnection.ConnectionString = ConnectionStringRegistry.Instance.DataMartConnectionString;
                    }
                    currentDestination.RuntimeConnectionCollection[0].ConnectionManagerID = destinationConnection.ID;
                    currentDestination.RuntimeConnectionCollection[0].ConnectionManager = DtsConvert.ToConnectionManager90(destinationConnection);

                    currentDestinationInstance.SetComponentProperty("OpenRowset", "[dbo].[" + destinationTable + "]");
                    currentDestinationInstance.SetComponentProperty("FastLoadKeepIdentity", false);
                    currentDestinationInstance.SetComponentProperty("FastLoadKeepNulls", false);
                    currentDestinationInstance.SetComponentProperty("FastLoadMaxInsertCommitSize", 0);
                    currentDestinationInstance.SetComponentProperty("AccessMode", 3); //Fast Load
                    currentDestination.Name = destinationTable;


                    // Source metadata is read from the SQL statement before the path to the
                    // conversion is attached, so the conversion's virtual input can list the query
                    // columns.
                    currentSourceInstance.AcquireConnections(null);
                    currentSourceInstance.ReinitializeMetaData();
                    currentSourceInstance.ReleaseConnections();

                    //Route the data through the derived transform
                    IDTSPath90 srcPath = this.mainPipe.PathCollection.New();
                    srcPath.AttachPathAndPropagateNotifications(currentSource.OutputCollection[0], currentConvert.InputCollection[0]);
                    IDTSInput90 convertInput = currentConvert.InputCollection[0];
                    IDTSVirtualInput90 convertVirtualInput = convertInput.GetVirtualInput();
                    // Each warehouse column picks the source column of the same name, ignoring
                    // case, and gets a "<name> (Converted)" output typed from the warehouse
                    // column. A null length, precision or scale becomes 0, so a column with no
                    // defined length gets length 0. Warehouse columns absent from the query get no
                    // output.
                    foreach (IDWColumn col in sourceTable.Columns)
                    {
                        foreach (IDTSVirtualInputColumn90 virColumn in convertVirtualInput.VirtualInputColumnCollection)
                            if (string.Compare(virColumn.Name, col.Name, true) == 0)
                            {
                                currentConvertInstance.SetUsageType(convertInput.ID, convertVirtualInput, virColumn.LineageID, DTSUsageType.UT_READONLY);
                                IDTSOutputColumn90 convertedValue = currentConvert.OutputCollection[0].OutputColumnCollection.New();
                                convertedValue.Name = virColumn.Name + " (Converted)";
                                convertedValue.SetDataTypeProperties(
                                    ErpDatabase.ConvertToDataType(col.DataType),
                                    (col.Length == null ? 0 : (int)col.Length),
                                    (col.Precision == null ? 0 : (int)col.Precision),
                                    (col.Scale == null ? 0 : (int)col.Scale), 0);
                                convertedValue.ErrorRowDisposition = DTSRowDisposition.RD_RedirectRow;
                                convertedValue.TruncationRowDisposition = DTSRowDisposition.RD_IgnoreFailure;

                                IDTSCustomProperty90 convertedLineageID = convertedValue.CustomPropertyCollection.New();
                                convertedLineageID.ContainsID = true;
                                convertedLineageID.Name = "SourceInputColumnLineageID";
                                convertedLineageID.Value = virColumn.LineageID;

                                IDTSCustomProperty90 fastParse = convertedValue.CustomPropertyCollection.New();
                                fastParse.Name = "FastParse";
                                fastParse.Value = false;
                                break;
                            }
                    }

                    IDTSInput90 destinationInput;
                    IDTSVirtualInput90 destinationVirtualInput;
                    string lookupColumn = string.Empty;

                    //Set Convert
                    currentConvertInstance.ReinitializeMetaData();

                    //Set Destination
                    currentDestinationInstance.AcquireConnections(null);
                    currentDestinationInstance.ReinitializeMetaData();
                    currentDestinationInstance.ReleaseConnections();

                    //Route the data through the derived transform
                    srcPath = this.mainPipe.PathCollection.New();
                    srcPath.AttachPathAndPropagateNotifications(currentConvert.OutputCollection[0], currentDestination.InputCollection[0]);

                    destinationInput = currentDestination.InputCollection[0];
                    destinationVirtualInput = destinationInput.GetVirtualInput();
                    lookupColumn = string.Empty;
                    // For each warehouse column, the converted output from the conversion is
                    // selected and bound to the destination's external column of the same name,
                    // ignoring case; ItemNo, for example, is written from "ItemNo (Converted)"
                    // into ItemNo.
                    foreach (IDWColumn col in sourceTable.Columns)
                    {
                        foreach (IDTSVirtualInputColumn90 virColumn in destinationVirtualInput.VirtualInputColumnCollection)
                        {
                            lookupColumn = col.Name + " (Converted)";
                            if (string.Compare(virColumn.Name, lookupColumn, true) == 0 && string.Compare(virColumn.UpstreamComponentName, currentConvert.Name, true) == 0)
                            {
                                currentDestinationInstance.SetUsageType(destinationInput.ID, destinationVirtualInput, virColumn.LineageID, DTSUsageType.UT_READONLY);
                                break;
                            }
                        }

                        foreach (IDTSInputColumn90 column in destinationInput.InputColumnCollection)
                            if (string.Compare(column.Name, lookupColumn, true) == 0)
                            {
                                foreach (IDTSExternalMetadataColumn90 external in destinationInput.ExternalMetadataColumnCollection)
                                {
                                    if (string.Compare(external.Name, col.Name, true) == 0)
                                    {
                                        column.ExternalMetadataColumnID = external.ID;
                                        break;
                                    }
                                }
                                break;
                            }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while building the flow reaches the caller only as the Error
                    // status.
                    result = ActionStatus.Error;
                }
            }

            return result;
        }
    }
}
