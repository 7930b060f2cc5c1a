/*
 * Configures an Analysis Services database that is already deployed, using AMO for the cube
 * objects and SMO count queries against the relational database to size them. Execute runs a
 * single pass. It connects, aligns collations with the server, and widens DSV string columns. For
 * products other than "ga" it then adds the extension DSV tables, measures, dimensions and cube
 * usages held in the SDEModelRepository singleton. After that it may create generic dimensions and
 * merge every cube into one "Master" cube, writes time-definition descriptions, sets attribute
 * counts and row estimates from queries, rebuilds aggregation designs and adds a role. Most
 * helpers search AMO collections or the DSV schema DataSet in a loop, matching tables by their
 * DbTableName and columns by their DbColumnName extended property.
 */
namespace Accelerator.Core.InstallationActions
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Accelerator.Core.DW;
    using Accelerator.Core.Datawarehouse;
    using Accelerator.Core.DSVModel;
    using Accelerator.Core.ExtensionModel;
    using Accelerator.Core.GenericDimensions;
    using Accelerator.Core.Modifiers.GenericDimensions.Axapta.Implementation;
    using Accelerator.Core.PostModifiers;
    using Accelerator.Core.XMLAModel;
    using Accelerator.Registry;
    using Accelerator.MELMETIX_Settings;
    using AmoDimension = Microsoft.AnalysisServices.Dimension;
    using AmoMeasureGroup = Microsoft.AnalysisServices.MeasureGroup;
    using AmoMeasures = Microsoft.AnalysisServices.Measure;
    using Microsoft.AnalysisServices;
    using System.Security.Principal;
    using Accelerator.Utilities;

    /// <summary>
    /// Install action with no fields. Every helper receives the AMO Database or the objects it
    /// needs as arguments, so the only shared state is the registry singletons and the live AMO
    /// object graph that each Update call sends to the server.
    /// </summary>
    public class ConfigureCubeDatabaseOLD : IInstallAction 
    {
        /// <summary>
        /// Returns Success or Error. On Error, message carries the text of the exception that
        /// stopped the run; on Success it is an empty string.
        /// </summary>
        public ActionStatus Execute(out string message)
        {
            return InstConfigureCubeDatabaseOLD(out message);
        }

        /// <summary>
        /// Adds a MeasureGroup replacement item onto the string if it is not already
        /// contained within it.
        /// </summary>
        /// <param name="groupReplacements"></param>
        /// <param name="sourceGroupID"></param>
        /// <param name="destinationGroupID"></param>
        private void AddUniqueMeasureGroupReplacement(List<DoubleStringObject> groupReplacements, string sourceGroupID, string destinationGroupID)
        {
            // Linear scan. A pair counts as present only when both IDs match, so one source ID can
            // be recorded against several different destination IDs. MergeCubes does this when it
            // splits a distinct-count measure into a separate group and then also maps the same
            // source to the group it merged into.
            bool contains = false;
            foreach (DoubleStringObject dso in groupReplacements)
            {
                if (dso.String1 == sourceGroupID && dso.String2 == destinationGroupID)
                {
                    contains = true;
                    break;
                }
            }
            if (!contains)
            {
                groupReplacements.Add(new DoubleStringObject(sourceGroupID, destinationGroupID));
            }
        }

        /// <summary>
        /// Retrieves the new measure group ID based on the old measure group ID.
        /// </summary>
        /// <param name="groupReplacements"></param>
        /// <param name="sourceGroupID"></param>
        /// <returns></returns>
        private string GetMeasureGroupReplacement(List<DoubleStringObject> groupReplacements, string sourceGroupID)
        {
            // Stays null when the source ID was never recorded; MergeCubes then assigns that null
            // to the calculation's associated measure group.
            string destinationGroupID = null;
            foreach (DoubleStringObject dso in groupReplacements)
            {
                // The first entry with a matching source wins, so for a source mapped to several
                // groups the earliest recorded destination is returned.
                if (dso.String1 == sourceGroupID)
                {
                    destinationGroupID = dso.String2;
                    break;
                }
            }
            return destinationGroupID;
        }

        /// <summary>
        /// Attempt to find the MeasureGroup which has the source table name.
        /// </summary>
        /// <param name="sourceTableName"></param>
        /// <param name="cube"></param>
        /// <returns></returns>
        private MeasureGroup FindMeasureGroupFromSourceTable(string sourceTableName, Cube cube)
        {
            MeasureGroup targetMG = null;

            // Returns on the first partition in any measure group whose source is a DSV table
            // binding with this table ID. Query-bound partitions never match, and null means no
            // measure group reads from the table.
            foreach (MeasureGroup mg in cube.MeasureGroups)
            {
                foreach (Partition p in mg.Partitions)
                {
                    if (p.Source is DsvTableBinding && ((DsvTableBinding)p.Source).TableID == sourceTableName)
                    {
                        return mg;
                    }
                }
            }

            return targetMG;
        }
        /// <summary>
        /// This method handles all
        /// configuration of the SSAS database
        /// </summary>
        /// <param name="Message"></param>
        /// <returns></returns>
        private ActionStatus InstConfigureCubeDatabaseOLD(out string Message)
        {
            // Defaults that hold unless one of the two catch blocks replaces them with the
            // exception message and Error.
            Message = "";
            ActionStatus Status = ActionStatus.Success;
            try
            {
                // The outer try covers creating and connecting the AMO server. Once the connection
                // is made, the inner try's finally disconnects whether or not configuration
                // succeeds.
                Microsoft.AnalysisServices.Server amoServer = new Microsoft.AnalysisServices.Server();
                amoServer.Connect(ConnectionStringRegistry.Instance.CubeConnectionString);

                try
                {
                    Microsoft.SqlServer.Management.Smo.Server smoServer = GlobalsRegistry.GetSmoServer();
                    // A ConnectTimeout of 0 removes the connect limit, and the 3600-second
                    // StatementTimeout gives each attribute and row count query below up to an
                    // hour.
                    smoServer.ConnectionContext.ConnectTimeout = 0;
                    smoServer.ConnectionContext.StatementTimeout = 3600;

                    // smoDatabase is the relational database that every count query runs against;
                    // amoDatabase is the cube database that all later steps change.
                    Microsoft.SqlServer.Management.Smo.Database smoDatabase = smoServer.Databases[GlobalsRegistry.Data.SsdeDatabaseName];
                    Microsoft.AnalysisServices.Database amoDatabase = amoServer.Databases[GlobalsRegistry.Data.SsasDatabaseName];

                    // The AS server's CollationName property is the target for the database, every
                    // dimension and every WChar key and name column. The "None" substitutions only
                    // affect log text; a null collation is still assigned as null.
                    string serverCollation = amoServer.ServerProperties["CollationName"].Value;
                    string ssdeCollation = serverCollation == null ? "None" : serverCollation;
                    string ssasCollation = amoDatabase.Collation == null ? "None" : amoDatabase.Collation;
                    GlobalsRegistry.XmlLog.Log("Changing Collation", LogType.Normal, false, false);
                    GlobalsRegistry.XmlLog.Log("Changing database collation: " + ssasCollation + " >> " + ssdeCollation, LogType.Normal, true, false);
                    GlobalsRegistry.XmlLog.PopEntry();

                    // Only the client-side object changes here; the value reaches the server with
                    // a later Update of the database.
                    amoDatabase.Collation = serverCollation;

                    // Runs before the extension steps so that attributes created there take the
                    // widened MaxLength as their DataSize.
                    this.RefreshDSVColumnLengths(amoDatabase);
                    // The order matters: measures and dimensions look up DSV tables and columns
                    // that ConfigureExtensionDSV adds, and ConfigureExtensionDimensions attaches
                    // usages to cubes, including any user-created cubes that
                    // ConfigureExtensionMeasures has just added.
                    if (GlobalsRegistry.Product.Id != "ga")
                    {
                        this.ConfigureExtensionDSV(amoDatabase);
                        this.ConfigureExtensionMeasures(amoDatabase);
                        this.ConfigureExtensionDimensions(amoDatabase);
                    }

                    GlobalsRegistry.XmlLog.PopEntry();


                    if (GlobalsRegistry.IncludeGenericDimensions)
                    {
                        // Product IDs other than the four listed here get no generic dimensions
                        // even when the flag is on.
                        switch (GlobalsRegistry.Product.Id)
                        {
                            case "dynamicsax":
                            case "axapta":
                                DynamicAXGenericDimensionService gdservice = new DynamicAXGenericDimensionService();
                                gdservice.CreateGenericDimensions(amoDatabase);
                                break;
                            case "financials":
                            case "dynamicsnav":
                                DynamicNAVGenericDimensionService gdservice2 = new DynamicNAVGenericDimensionService();
                                gdservice2.CreateGenericDimensions(amoDatabase);
                                break;
                        }
                    }
                    //Merge cubes
                    if (GlobalsRegistry.Instance.MergeCubes)
                    {
                        // Runs after the extension steps so that extension measures and
                        // calculations are carried into the merged cube. The source cubes are
                        // removed afterwards, so the cube loops below then see only the "Master"
                        // cube.
                        this.MergeCubesToMasterCube(amoDatabase);
                    }

                    foreach (Cube cube in amoDatabase.Cubes)
                    {
                        // The server's Language property is parsed as an integer; a value that is
                        // not numeric throws and ends the run through the inner catch.
                        cube.Language = int.Parse(amoServer.ServerProperties["Language"].Value);
                    }

                    GlobalsRegistry.XmlLog.Log("Preparing Dimensions", LogType.Normal, true, false);
                    // Each dimension is changed in memory and sent with its own Update at the end
                    // of this loop body, so a failure part way leaves earlier dimensions already
                    // saved on the server.
                    foreach (AmoDimension dimension in amoDatabase.Dimensions)
                    {
                        GlobalsRegistry.XmlLog.Log("Preparing dimension: " + dimension.Name, LogType.Normal, true, false);

                        // Kept for logging: it is reused as the "from" value in the name-column
                        // log line below, for every attribute of this dimension.
                        string olderCollation = dimension.Collation == null ? "None" : dimension.Collation;
                        GlobalsRegistry.XmlLog.Log("Changing dimension collation: " + olderCollation + " >> " + serverCollation, LogType.Normal, true, false);
                        GlobalsRegistry.XmlLog.PopEntry();

                        dimension.Collation = serverCollation;

                        // Only Time-type dimensions get the Timedef descriptions. Whether a
                        // wYearMonth attribute exists (case-insensitive) decides between the
                        // four-level template and the template that fills only the date level.
                        if (dimension.Type == DimensionType.Time)
                        {
                            bool hasYearMonth = this.DimensionContainsAttributeByName(dimension, "wYearMonth");
                            GlobalsRegistry.XmlLog.Log("Inserting time definitions (timedefs)", LogType.Normal, true, false);
                            GlobalsRegistry.XmlLog.PopEntry();

                            foreach (Hierarchy h in dimension.Hierarchies)
                            {
                                // Only a user hierarchy named exactly "Hierarchy" gets a
                                // description. With the shifted calendar on, ",Offset:-" plus
                                // ShiftedMonths goes inside the closing marker; for example,
                                // ShiftedMonths 3 ends the text with ",Offset:-3|#".
                                if (h.Name == "Hierarchy")
                                {
                                    if (!AcceleratorTimeRegistry.Instance.UseShiftedCalendar)
                                        h.Description = hasYearMonth ? "#|Timedef:&[<>].&[<YYYYQ>].&[<YYYYMM>].&[<YYYYMMDD>]|#" : "#|Timedef:&[<>].&[<>].&[<>].&[<YYYYMMDD>]|#";
                                    else
                                        h.Description = hasYearMonth ? "#|Timedef:&[<>].&[<YYYYQ>].&[<YYYYMM>].&[<YYYYMMDD>],Offset:-" + AcceleratorTimeRegistry.Instance.ShiftedMonths + "|#" : "#|Timedef:&[<>].&[<>].&[<>].&[<YYYYMMDD>],Offset:-" + AcceleratorTimeRegistry.Instance.ShiftedMonths + "|#";
                                }
                            }

                            foreach (DimensionAttribute attr in dimension.Attributes)
                            {
                                // Both the name and the attribute type must match. An attribute
                                // named "Year" whose type is not Years, Quarters, Months or Date
                                // keeps its description unchanged.
                                if (attr.Name == "Year" || attr.Name == "Quarter" || attr.Name == "Month" || attr.Name == "Date")
                                {
                                    if (attr.Type == AttributeType.Years || attr.Type == AttributeType.Quarters || attr.Type == AttributeType.Months)
                                    {
                                        if (!AcceleratorTimeRegistry.Instance.UseShiftedCalendar)
                                            attr.Description = "#|Timedef:&[<>]|#";
                                        else
                                            attr.Description = "#|Timedef:&[<>],Offset:-" + AcceleratorTimeRegistry.Instance.ShiftedMonths + "|#";
                                    }
                                    else if (attr.Type == AttributeType.Date)
                                    {
                                        if (!AcceleratorTimeRegistry.Instance.UseShiftedCalendar)
                                            attr.Description = "#|Timedef:&[<YYYYMMDD>]|#";
                                        else
                                            attr.Description = "#|Timedef:&[<YYYYMMDD>],Offset:-" + AcceleratorTimeRegistry.Instance.ShiftedMonths + "|#";
                                    }
                                }
                                else if (attr.Name == "wYearMonth" && attr.Type == AttributeType.Months)
                                {
                                    if (!AcceleratorTimeRegistry.Instance.UseShiftedCalendar)
                                        attr.Description = "#|Timedef:&[<YYYYMM>]|#";
                                    else
                                        attr.Description = "#|Timedef:&[<YYYYMM>],Offset:-" + AcceleratorTimeRegistry.Instance.ShiftedMonths + "|#";
                                }
                                else if (attr.Name == "wYearQuarter" && attr.Type == AttributeType.Quarters)
                                {
                                    if (!AcceleratorTimeRegistry.Instance.UseShiftedCalendar)
                                        attr.Description = "#|Timedef:&[<YYYYQ>]|#";
                                    else
                                        attr.Description = "#|Timedef:&[<YYYYQ>],Offset:-" + AcceleratorTimeRegistry.Instance.ShiftedMonths + "|#";
                                }
                                else if (attr.Name == "Calendar Year" || attr.Name == "Calendar Quarter" || attr.Name == "Calendar Month" || attr.Name == "Calendar Date")
                                {
                                    // With the shifted calendar off, the four "Calendar ..."
                                    // attributes are hidden; with it on, they keep their current
                                    // visibility.
                                    if (!AcceleratorTimeRegistry.Instance.UseShiftedCalendar)
                                        attr.AttributeHierarchyVisible = false;
                                }
                            }
                        }

                        GlobalsRegistry.XmlLog.Log("Update estimated count (attributes)", LogType.Normal, true, false);
                        // Sets an estimated member count for every attribute of every dimension,
                        // not only Time dimensions, from a distinct count run on the relational
                        // database.
                        foreach (DimensionAttribute attr in dimension.Attributes)
                        {
                            GlobalsRegistry.XmlLog.Log("Preparing Attribute: " + attr.Name, LogType.Normal, true, false);

                            // Build the count query: attrTable receives the FROM table and
                            // attrCountQuery the column list.
                            string attrCountQuery = "";
                            string attrTable = "";

                            //NameColumn Collation
                            if (attr.NameColumn != null && attr.NameColumn.DataType == OleDbType.WChar)
                            {

                                attr.NameColumn.Collation = serverCollation;

                                GlobalsRegistry.XmlLog.Log("Changing NameColumn collation: " + olderCollation + " >> " + serverCollation, LogType.Normal, true, false);
                                if (attr.NameColumn.Source is ColumnBinding)
                                {
                                    ColumnBinding colBinding = ((Microsoft.AnalysisServices.ColumnBinding)attr.NameColumn.Source);
                                    // DataTableCollection and DataColumnCollection indexers return
                                    // null for unknown names, which the null checks turn into
                                    // "leave the size alone".
                                    DataTable sourceTable = dimension.DataSourceView.Schema.Tables[colBinding.TableID];
                                    if (sourceTable != null)
                                    {
                                        DataColumn sourceColumn = sourceTable.Columns[colBinding.ColumnID];
                                        // Worked case: DSV MaxLength 255 and DataSize 100 give
                                        // DataSize 255; MaxLength 50 and DataSize 100 leave 100.
                                        if (sourceColumn != null && sourceColumn.MaxLength > attr.NameColumn.DataSize)
                                        {
                                            attr.NameColumn.DataSize = sourceColumn.MaxLength;
                                        }
                                    }
                                }
                                // Remove tells the server to drop characters that are invalid in
                                // XML from the member names it reads.
                                attr.NameColumn.InvalidXmlCharacters = Microsoft.AnalysisServices.InvalidXmlCharacters.Remove;
                                GlobalsRegistry.XmlLog.PopEntry();
                            }

                            //KeyColumns
                            foreach (DataItem key in attr.KeyColumns)
                            {
                                // Key columns of type WChar get the same collation, XML-character
                                // handling and widening as name columns. Here the logged "from"
                                // value is the key column's own earlier collation.
                                if (key.DataType == OleDbType.WChar)
                                {
                                    string olderCollationRefactored = key.Collation == null ? "None" : key.Collation;
                                    key.Collation = serverCollation;
                                    key.InvalidXmlCharacters = Microsoft.AnalysisServices.InvalidXmlCharacters.Remove;
                                    string messageRefactored = "Changing KeyColumn collation: " + olderCollationRefactored + " >> " + serverCollation;
                                    if (key.Source is Microsoft.AnalysisServices.ColumnBinding)
                                    {
                                        ColumnBinding colKeyBinding = ((ColumnBinding)key.Source);
                                        DataTable sourceTable = dimension.DataSourceView.Schema.Tables[colKeyBinding.TableID];
                                        if (sourceTable != null)
                                        {
                                            DataColumn sourceColumn = sourceTable.Columns[colKeyBinding.ColumnID];
                                            if (sourceColumn != null && sourceColumn.MaxLength > key.DataSize)
                                                key.DataSize = sourceColumn.MaxLength;
                                        }
                                    }
                                    GlobalsRegistry.XmlLog.Log(messageRefactored, LogType.Normal, false, false);
                                }
                            }

                            // Every key column is cast to ColumnBinding; a key column with another
                            // binding type throws an InvalidCastException and ends the run.
                            foreach (DataItem item in attr.KeyColumns)
                            {
                                ColumnBinding cb = (ColumnBinding)item.Source;
                                DataTable tableInfo = dimension.DataSourceView.Schema.Tables[cb.TableID];
                                // The FROM table comes from the first key column only, so all key
                                // columns are assumed to live in that table. The Console line
                                // prints the table, dimension and attribute for each attribute
                                // counted.
                                if (attrTable == "")
                                {
                                    attrTable = tableInfo.ExtendedProperties["DbTableName"].ToString();
                                    Console.WriteLine(tableInfo.ExtendedProperties["DbTableName"].ToString() + " " + dimension.Name + " " + attr.Name);
                                }
                                DataColumn columnInfo = tableInfo.Columns[cb.ColumnID];

                                // Columns are comma-separated in key-column order.
                                if (attrCountQuery != "")
                                    attrCountQuery += ",";
                                // A computed DSV column has no physical column, so its SQL
                                // expression is put in the query directly. With several key
                                // columns it gets an alias ("expr" plus the DSV column name) so
                                // that the derived table below has a name for every column.
                                if (columnInfo.ExtendedProperties["ComputedColumnExpression"] != null)
                                {
                                    attrCountQuery += columnInfo.ExtendedProperties["ComputedColumnExpression"].ToString();
                                    if (attr.KeyColumns.Count > 1)
                                        attrCountQuery = attrCountQuery + " as expr" + columnInfo.ColumnName;
                                }
                                else
                                    attrCountQuery += "[" + columnInfo.ExtendedProperties["DbColumnName"] + "]";
                            }


                            // Worked case: key columns [A] and [B] on table T give "select
                            // count(*) from (select distinct [A],[B] from [T]) as tmp"; a single
                            // key [A] gives "select count(distinct([A])) from [T]".
                            if (attr.KeyColumns.Count > 1)
                                attrCountQuery = "select count(*) from (select distinct " + attrCountQuery + " from [" + attrTable + "]) as tmp";
                            else
                                attrCountQuery = "select count(distinct(" + attrCountQuery + ")) from [" + attrTable + "]";

                            GlobalsRegistry.XmlLog.Log("Attribute count query: " + attrCountQuery, LogType.Normal, true, false);
                            DataSet queryResultTable = smoDatabase.ExecuteWithResults(attrCountQuery);

                            // The first cell is cast straight to int, which fits the int that SQL
                            // count returns. A count of 0, such as from an empty table, is stored
                            // as 1.
                            int intCount = (int)queryResultTable.Tables[0].Rows[0].ItemArray[0];
                            if (intCount == 0)
                                intCount = 1;

                            attr.EstimatedCount = intCount;

                            GlobalsRegistry.XmlLog.Log("Count: " + intCount, LogType.Normal, false, false);

                            GlobalsRegistry.XmlLog.PopEntry(); // Attribute Query
                            GlobalsRegistry.XmlLog.PopEntry(); // Attribute
                        }

                        // One Update per dimension sends its collation, descriptions, data sizes
                        // and estimated counts together.
                        dimension.Update();
                        GlobalsRegistry.XmlLog.PopEntry(); // Attributes
                        GlobalsRegistry.XmlLog.PopEntry(); // Dimension
                    }
                    GlobalsRegistry.XmlLog.PopEntry(); // Dimensions

                    GlobalsRegistry.XmlLog.Log("Update estimated rows/storage design (measure groups)", LogType.Normal, true, false);
                    // Second phase: for each cube, hide the calendar hierarchy when applicable,
                    // then estimate rows and rebuild the aggregation design of every measure
                    // group.
                    foreach (Cube cube in amoDatabase.Cubes)
                    {
                        //Hide Calendar Hierarchy when using shifted calendar
                        if (!AcceleratorTimeRegistry.Instance.UseShiftedCalendar)
                        {
                            foreach (CubeDimension cubeDimension in cube.Dimensions)
                            {
                                if (cubeDimension.Dimension.Type == DimensionType.Time)
                                {
                                    foreach (CubeHierarchy ch in cubeDimension.Hierarchies)
                                    {
                                        if (ch.Hierarchy.Name == "Calendar Hierarchy")
                                            ch.Visible = false;
                                    }
                                }
                                cube.Update();
                            }
                        }

                        GlobalsRegistry.XmlLog.Log("Cube: " + cube.Name, LogType.Normal, true, false);

                        foreach (MeasureGroup mg in cube.MeasureGroups)
                        {
                            GlobalsRegistry.XmlLog.Log("Storage design for: " + mg.Name, LogType.Normal, true, false);
                            
                            DataSet rowCountTable = null;
                            string queryCount;
                            // Only the first partition is consulted. A query binding is wrapped as
                            // a derived table, for example "select count(*) from (SELECT ... )
                            // TMP"; otherwise the partition is taken to be DSV-table bound, and
                            // the count runs on the table named by its DbTableName property.
                            if (mg.Partitions[0].Source is QueryBinding)
                            {
                                queryCount = (mg.Partitions[0].Source as QueryBinding).QueryDefinition;
                                queryCount = "select count(*) from (" + queryCount + ") TMP";
                            }
                            else
                            {
                                string tableName = cube.DataSourceView.Schema.Tables[((DsvTableBinding)mg.Partitions[0].Source).TableID].ExtendedProperties["DbTableName"].ToString();
                                queryCount = "select count(*) from [" + tableName + "]";
                            }
                            GlobalsRegistry.XmlLog.Log("Row count query: " + queryCount, LogType.Normal, true, false);
                            rowCountTable = smoDatabase.ExecuteWithResults(queryCount);
                            // Starts at 1 and stays 1 when the result has no rows or its first
                            // cell cannot be cast to int, since that exception is swallowed; a
                            // real count of 0 also becomes 1.
                            int intRowCount = 1;
                            if (rowCountTable.Tables[0].Rows.Count > 0)
                            {
                                try
                                {
                                    intRowCount = (int)rowCountTable.Tables[0].Rows[0].ItemArray[0];
                                }
                                catch (Exception)
                                {
                                }
                            }
                            if (intRowCount == 0)
                                intRowCount = 1;

                            // The measure group and its first partition both get the same
                            // estimate; only the group is updated here, and the partition goes
                            // with the cube update at the end.
                            mg.EstimatedRows = intRowCount;
                            mg.Update();
                            Partition partitionMG = mg.Partitions[0];
                            partitionMG.EstimatedRows = intRowCount;
                            GlobalsRegistry.XmlLog.Log("Rows: " + intRowCount, LogType.Normal, false, false);

                            //For aggregation design
                            if (partitionMG.AggregationDesign != null)
                            {
                                partitionMG.AggregationDesignID = "";
                                partitionMG.Update(UpdateOptions.AlterDependents);
                            }

                            // Iterates backwards because each Drop removes the design from the
                            // collection being indexed.
                            for (int i = mg.AggregationDesigns.Count - 1; i >= 0; i--)
                            {
                                //Drop old and create new
                                mg.AggregationDesigns[i].Drop();
                            }
                            // ExpandFull sends the group and its children, so the server holds the
                            // group with no aggregation designs before the new one is added.
                            mg.Update(UpdateOptions.ExpandFull);
                            AggregationDesign d = new AggregationDesign();
                            // The design is named "<measure group> AggregationDesign" and its ID
                            // is derived from that name; the object from the line above is
                            // replaced by the one Add returns.
                            d = mg.AggregationDesigns.Add(mg.Name + " AggregationDesign", Microsoft.AnalysisServices.Utils.GetSyntacticallyValidID(mg.Name + " AggregationDesign", typeof(AggregationDesign)));

                            // InitializeDesign must come before the DesignAggregations calls and
                            // FinalizeDesign after them.
                            d.InitializeDesign();

                            double lastPerfGain = 0.0d;
                            double expectedPerfGain = 0.0d;
                            Int64 storageAggregates = 0;
                            bool stopAggregations = false;

                            // Tuning constants for the loop below: minRowCounts 25, divideAtCount
                            // 4, weightDiff 20 and weightStart 100, all compared against
                            // storageAggregates and lastPerfGain.
                            int minRowCounts = 25;
                            int divideAtCount = 4;
                            int weightDiff = 20;
                            int weightStart = 100;

                            // stopCount counts consecutive steps in which storageAggregates did
                            // not rise above the best value seen so far.
                            int stopCount = 0;
                            long lastStorageAggregates = 0;

                            do
                            {
                                // Each pass runs one more design step. The loop exits when the
                                // server reports that it has finished, or when more than 100 steps
                                // in a row have not raised storageAggregates.
                                d.DesignAggregations(out lastPerfGain, out expectedPerfGain, out storageAggregates, out stopAggregations);
                                if (stopAggregations || stopCount > 100)
                                    break;
                                if (storageAggregates <= lastStorageAggregates)
                                    stopCount = stopCount + 1;
                                else
                                {
                                    lastStorageAggregates = storageAggregates;
                                    stopCount = 0;
                                }

                                // Early exit in the middle band: storageAggregates from 26 to 99
                                // with lastPerfGain * 4 below it. For example, 40 with a gain of 9
                                // stops (36 < 40), and a gain of 10 goes on.
                                if (storageAggregates > minRowCounts && storageAggregates < weightStart && lastPerfGain * divideAtCount < storageAggregates)
                                    break;

                            } while (storageAggregates < weightStart || !(lastPerfGain * (divideAtCount - ((storageAggregates - weightStart) / weightDiff)) < storageAggregates));

                            GlobalsRegistry.XmlLog.Log("Aggregation optimization: " + lastPerfGain.ToString("##.##0"), LogType.Normal, false, false);


                            GlobalsRegistry.XmlLog.PopEntry(); // Aggregation loop
                            GlobalsRegistry.XmlLog.PopEntry(); // Storage design

                            // Once finalized, the design ID is assigned to the first partition,
                            // which is the same object as partitionMG.
                            d.FinalizeDesign();

                            mg.Partitions[0].AggregationDesignID = d.ID;

                            // Earlier annotations on the partition are discarded. The gain is
                            // rounded by the "#" format, so 35.6 is stored as "36" and a gain of 0
                            // as an empty string.
                            partitionMG.Annotations.Clear();
                            partitionMG.Annotations.Add("AggregationPercent", lastPerfGain.ToString("#"));
                        }
                        GlobalsRegistry.XmlLog.PopEntry(); // MeasureGroups
                        // ExpandFull sends the partition estimates, design assignments and
                        // annotations of all groups in this cube.
                        cube.Update(UpdateOptions.ExpandFull);
                    }


                    // Runs after the cube loop so that CreateRole grants read permission on every
                    // cube that exists at the end, including the merged cube.
                    this.CreateRole(amoDatabase);

                    GlobalsRegistry.XmlLog.PopEntry(); // Cubes
                    GlobalsRegistry.XmlLog.PopEntry(); // Database
                    GlobalsRegistry.XmlLog.PopEntry(); // ConfigureCubeDatabase
                }
                catch (Exception e)
                {
                    // The inner catch logs and reports any failure after the connection is made;
                    // the finally below still disconnects.
                    GlobalsRegistry.XmlLog.LogException("Error", e);
                    Message = e.Message;
                    Status = ActionStatus.Error;
                }
                finally
                {
                    amoServer.Disconnect();
                }
            }
            catch (Exception ex)
            {
                // Reached when creating or connecting the AMO server fails, before anything is
                // changed.
                GlobalsRegistry.XmlLog.LogException("Error", ex);
                Message = ex.Message;
                Status = ActionStatus.Error;
            }

            return Status;
        }

        /// <summary>
        /// Creates a role in SSASManager.
        /// This stops most errors from popping up when deploying databases.
        /// </summary>
        /// <param name="amoDatabase"></param>
        private void CreateRole(Database amoDatabase)
        {
            // Every exception in role creation is swallowed, so the action can report Success even
            // when the role, its permissions or its member were not created, or were only partly
            // created.
            try
            {
                //Server account can be LocalSystem, [MachineName]\User or .\User
                string serverAccount = MELMETIXSuiteSettings.Instance.ANTServerLogonAccount;
                string roleMemberName;
                if (serverAccount == "LocalSystem")
                {
                    roleMemberName = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null).Translate(typeof(NTAccount)).Value.ToString();
                }
                else if (serverAccount.Contains("\\NetworkService"))
                {
                    roleMemberName = new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null).Translate(typeof(NTAccount)).Value.ToString();
                }
                else if (serverAccount.Contains("\\LocalService"))
                {
                    roleMemberName = new SecurityIdentifier(WellKnownSidType.LocalServiceSid, null).Translate(typeof(NTAccount)).Value.ToString();
                }
                else if (serverAccount.StartsWith(".", true, CultureInfo.InvariantCulture))
                {
                    roleMemberName = Environment.MachineName + "\\";
                    roleMemberName += serverAccount.Substring(1).TrimStart('\\');
                }
                else
                {
                    roleMemberName = serverAccount;
                }
                // The role must exist on the server before permissions can refer to its ID; its
                // member is added last and sent with a second role Update.
                Role role = amoDatabase.Roles.Add("MELMETIX");
                role.Update();
                
                DatabasePermission perm = amoDatabase.DatabasePermissions.Add(role.ID);
                // The database permission grants read, read-definition and administer rights to
                // the role.
                perm.Read = Microsoft.AnalysisServices.ReadAccess.Allowed;
                perm.ReadDefinition = Microsoft.AnalysisServices.ReadDefinitionAccess.Allowed;
                perm.Administer = true;
                perm.Update();

                //Grant access to all cubes
                foreach (Cube c in amoDatabase.Cubes)
                {
                    CubePermission p = c.CubePermissions.Add(role.ID);
                    p.Read = ReadAccess.Allowed;
                    p.Update();
                }
                role.Members.Add(new RoleMember(roleMemberName));
                role.Update();
            }
            catch (Exception) { }
            
        }

        /// <summary>
        /// This method handles the configuration
        /// of the measures and calculations defined
        /// as extension.
        /// </summary>
        /// <param name="amoDatabase"></param>
        private void ConfigureExtensionMeasures(Database amoDatabase)
        {
            
            // Adds the measures and calculations selected in the extension model to existing
            // cubes, and builds new cubes for extension cubes marked as user-created.
            GlobalsRegistry.XmlLog.Log("Preparing Extension Measure/Calculations", LogType.Normal, false, false);

            // Existing cubes are collected first, then cubes created for user-created extension
            // cubes are appended, so both go through the same loop below.
            List<Cube> allCubes = new List<Cube>();
            foreach (Cube cube in amoDatabase.Cubes)
            {
                allCubes.Add(cube);
            }
            foreach (ExtensionCube ec in SDEModelRepository.Instance.Cubes)
            {
                if (ec.ExtensionCubeOrigion == ExtensionCubeOrigin.UserCreated)
                {
                    // A new cube is bound to the first DSV with MOLAP storage and starts with no
                    // measure groups; the groups come from its selected measures below.
                    Cube newCube = amoDatabase.Cubes.Add(ec.Name);
                    newCube.Source = new DataSourceViewBinding(amoDatabase.DataSourceViews[0].ID);
                    newCube.StorageMode = StorageMode.Molap;
                    allCubes.Add(newCube);
                }
            }
            foreach (Cube cube in allCubes)
            {
                GlobalsRegistry.XmlLog.Log("Cube: " + cube.Name, LogType.Normal, true, false);
                // Each AMO cube is matched to its extension cube by name; its selected measures
                // are grouped by their source warehouse table.
                ExtensionCube extCube = SDEModelRepository.Instance.FindCube(cube.Name);

                foreach (String dsvTable in extCube.SelectedExtensionMeasures.Select(x => x.SourceTable.DSVTable.DBTableName).Distinct().ToList())
                {
                    // The DSV table is found by its DbTableName. An existing measure group that
                    // reads the same DSV table supplies the dimension usage that new groups copy.
                    DataTable dsvTable2 = this.GetDSVTableByName(amoDatabase.DataSourceViews[0], dsvTable);
                    MeasureGroup existingMeasureGroup = FindMeasureGroupFromSourceTable(dsvTable2.TableName, cube);
                    // All non-distinct measures of one table share a single group named "<table>
                    // Extension Measures". The group is created and wired to dimensions for the
                    // first such measure, and FindByName returns it for the rest.
                    extCube.SelectedExtensionMeasures.Where((sem) => { return sem.SourceTable.DSVTable.DBTableName == dsvTable && sem.Function != "DISTINCT"; }).ToList().ForEach((nondistinct) =>
                    {

                        string measureGroupName = string.Format("{0} Extension Measures", dsvTable);
                        MeasureGroup mg = cube.MeasureGroups.FindByName(measureGroupName);
                        if (mg == null)
                        {
                            GlobalsRegistry.XmlLog.Log("Creating Measuregroup: " + measureGroupName, LogType.Normal, true, false);
                            mg = cube.MeasureGroups.Add(measureGroupName);
                            Partition part = mg.Partitions.Add(dsvTable + " Partition", Microsoft.AnalysisServices.Utils.GetSyntacticallyValidID(dsvTable + " Partition", typeof(Partition)));
                            part.StorageMode = StorageMode.Molap;

                            part.Source = new DsvTableBinding(cube.DataSourceView.ID, dsvTable2.TableName);

                            // The new group copies every dimension usage of the existing group on
                            // the same table. When no group uses that table, it is attached only
                            // to the company dimension through AddCompanyDimension.
                            if (existingMeasureGroup != null)
                            {
                                foreach (MeasureGroupDimension sourceDim in existingMeasureGroup.Dimensions)
                                {
                                    GlobalsRegistry.XmlLog.Log("Attaching to dimension: " + sourceDim.Dimension.Name, LogType.Normal, true, false);
                                    MeasureGroupDimension clonedDim = sourceDim.Clone();
                                    mg.Dimensions.Add(clonedDim);
                                    GlobalsRegistry.XmlLog.PopEntry();
                                }
                            }
                            else
                            {
                                this.AddCompanyDimension(amoDatabase, cube, mg, dsvTable);
                            }
                            GlobalsRegistry.XmlLog.PopEntry(); // Measuregroup
                        }

                        GlobalsRegistry.XmlLog.Log("Creating Measure", LogType.Normal, true, false);
                        mg.Measures.Add(this.CreateMeasure(nondistinct, cube));
                        GlobalsRegistry.XmlLog.PopEntry(); // Measure
                    });

                    // Each distinct-count measure gets its own group named "<table> <measure>
                    // Extension", because Analysis Services allows at most one distinct-count
                    // measure per measure group.
                    extCube.SelectedExtensionMeasures.Where((sem) => { return sem.SourceTable.DSVTable.DBTableName == dsvTable && sem.Function == "DISTINCT"; }).ToList().ForEach((distinct) =>
                    {


                        string measureGroupName = string.Format("{0} {1} Extension", dsvTable, distinct.Name);
                        GlobalsRegistry.XmlLog.Log("Creating Measuregroup (for distinct): " + measureGroupName, LogType.Normal, true, false);
                        MeasureGroup mg = cube.MeasureGroups.Add(measureGroupName);
                        Partition part = mg.Partitions.Add(dsvTable + " Partition", Microsoft.AnalysisServices.Utils.GetSyntacticallyValidID(dsvTable + " Partition", typeof(Partition)));
                        part.StorageMode = StorageMode.Molap;

                        part.Source = new DsvTableBinding(cube.DataSourceView.ID, dsvTable2.TableName);

                        GlobalsRegistry.XmlLog.Log("Creating Distinct Measure", LogType.Normal, true, false);
                        mg.Measures.Add(this.CreateMeasure(distinct, cube));
                        GlobalsRegistry.XmlLog.PopEntry(); // Measure

                        if (existingMeasureGroup != null)
                        {
                            foreach (MeasureGroupDimension sourceDim in existingMeasureGroup.Dimensions)
                            {
                                GlobalsRegistry.XmlLog.Log("Attaching to dimension: " + sourceDim.Dimension.Name, LogType.Normal, true, false);
                                MeasureGroupDimension clonedDim = sourceDim.Clone();
                                mg.Dimensions.Add(clonedDim);
                                GlobalsRegistry.XmlLog.PopEntry();
                            }
                        }
                        else
                        {
                            this.AddCompanyDimension(amoDatabase, cube, mg, dsvTable);
                        }
                        GlobalsRegistry.XmlLog.PopEntry(); // Measuregroup
                    });
                }

                // The new groups and measures are sent before any calculations, which may refer to
                // them in MDX.
                cube.Update(UpdateOptions.ExpandFull);

                //Calculations
                if (extCube.SelectedExtensionCalculations.Count > 0)
                {
                    GlobalsRegistry.XmlLog.Log("Creating Calculations", LogType.Normal, true, false);
                    MdxScript script = null;
                    // Reuses the script with ID "MdxScript" and its first command; otherwise a new
                    // script and a command starting with "CALCULATE;" are created, and
                    // calculations are appended to that command.
                    if (cube.MdxScripts.Contains("MdxScript"))
                    {
                        script = cube.MdxScripts["MdxScript"];
                    }
                    else
                    {
                        script = cube.MdxScripts.Add();
                    }
                    Command command = null;
                    if (script.Commands.Count > 0)
                    {
                        command = script.Commands[0];
                    }
                    else
                    {
                        command = new Command("CALCULATE;");
                        script.Commands.Add(command);
                    }
                    string addScript = "";
                    foreach (UserDefinedCalculation udc in extCube.SelectedExtensionCalculations)
                    {
                        GlobalsRegistry.XmlLog.Log("Creating Calculation: " + udc.Name, LogType.Normal, true, false);

                        GlobalsRegistry.XmlLog.Log("Calculation Name: " + udc.Name, LogType.Normal, true, false);
                        GlobalsRegistry.XmlLog.Log("Calculation Display Name: " + udc.DisplayName, LogType.Normal, false, false);
                        GlobalsRegistry.XmlLog.Log("Calculation Format String: " + udc.FormatString, LogType.Normal, false, false);
                        GlobalsRegistry.XmlLog.Log("Calculation Expression: " + udc.Expression, LogType.Normal, false, false);

                        // Each calculation becomes a CREATE MEMBER statement. For example, name
                        // Margin with expression [Sales]-[Cost] and format "#,0" gives CREATE
                        // MEMBER CURRENTCUBE.[MEASURES].[Margin] AS [Sales]-[Cost], VISIBLE=1,
                        // FORMAT_STRING="#,0"; with the expression taken from
                        // GetTransformedExpression.
                        addScript += string.Format("\n\nCREATE MEMBER CURRENTCUBE.[MEASURES].[{0}] AS {1},\nVISIBLE=1,\nFORMAT_STRING=\"{2}\";", udc.Name, udc.GetTransformedExpression(), udc.FormatString);

                        GlobalsRegistry.XmlLog.PopEntry(); // Calculation details

                        // A display folder is carried as a CalculationProperty, added only when
                        // none exists yet for that member reference.
                        if (udc.DisplayFolder != null)
                        {
                            if (!script.CalculationProperties.Contains(string.Format("[MEASURES].[{0}]", udc.Name)))
                            {
                                CalculationProperty calcProp = new CalculationProperty(String.Format("[MEASURES].[{0}]", udc.Name), CalculationType.Member);
                                calcProp.DisplayFolder = udc.DisplayFolder.Name;
                                script.CalculationProperties.Add(calcProp);
                            }
                        }
                        GlobalsRegistry.XmlLog.PopEntry(); // Calculation
                    }
                    // All statements are appended in one step, then the script and the cube are
                    // updated.
                    command.Text += addScript;
                    script.Update();
                    cube.Update();
                    GlobalsRegistry.XmlLog.PopEntry(); // Calculations
                }

                GlobalsRegistry.XmlLog.PopEntry(); // Cube
            }
        }

        /// <summary>
        /// Generates a new measure ID for a specific cube based on the expected ID.
        /// Incremental numbering is used to generate new IDs.
        /// </summary>
        /// <param name="cube"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private string GenerateNewMeasureId(Cube cube, string name)
        {
            int number = 1;
            string newIdName = name;
            // Measure IDs must be unique across all measure groups of the cube, so every group is
            // checked for the syntactically valid form of the candidate. For example, if "Sales"
            // is taken the tries go "Sales 1", "Sales 2", and so on.
            while (cube.MeasureGroups.Cast<MeasureGroup>().Any(mg => mg.Measures.Contains(Microsoft.AnalysisServices.Utils.GetSyntacticallyValidID(newIdName, typeof(Measure)))))
            {
                newIdName = name + " " + number.ToString();
                number++;
            }
            return newIdName;
        }

        /// <summary>
        /// Prepares an aggregate function based on the string value.
        /// </summary>
        /// <param name="function"></param>
        /// <returns></returns>
        private AggregationFunction GetAggregateFunction(string function)
        {
            // The comparison ignores case, so "DISTINCT", "Min" and "RowCount" all match. Any
            // other text, including "sum" or an unknown value, gives Sum.
            AggregationFunction measureFunction = AggregationFunction.Sum;

            if (function.ToLower() == "distinct")
            {
                measureFunction = AggregationFunction.DistinctCount;
            }
            else if (function.ToLower() == "min")
            {
                measureFunction = AggregationFunction.Min;
            }
            else if (function.ToLower() == "max")
            {
                measureFunction = AggregationFunction.Max;
            }
            else if (function.ToLower() == "rowcount")
            {
                measureFunction = AggregationFunction.Count;
            }

            return measureFunction;
        }

        /// <summary>
        /// Creates an AMO Measure based on the Measure definition in
        /// the Accelerator Model and the Cube provided. This class
        /// handles extended attributes and values that override default
        /// ones.
        /// </summary>
        /// <param name="measure">Measure definition from Accelerator Model</param>
        /// <param name="cube">Cube to which the measure has to be created</param>
        /// <returns></returns>
        private Measure CreateMeasure(ExtensionSelectedMeasure measure, Cube cube)
        {
            // Only the ID gets a numeric suffix when needed; the measure name stays as the model
            // gives it.
            string newMeasureId = GenerateNewMeasureId(cube, measure.Name);

            Measure newMeasure = new Measure(measure.Name, Microsoft.AnalysisServices.Utils.GetSyntacticallyValidID(newMeasureId, typeof(Measure)));
            newMeasure.AggregateFunction = this.GetAggregateFunction(measure.Function);
            newMeasure.FormatString = measure.FormatString;
            newMeasure.Visible = measure.Visible;

            DataTable dsvSourceTable = this.GetDSVTableByName(cube.DataSourceView, measure.SourceTable.DSVTable.DBTableName);

            // A rowcount measure binds to the whole DSV table with a RowBinding and a BigInt data
            // type, so no source column is read.
            if (measure.Function.ToLower() == "rowcount")
            {
                newMeasure.DataType = MeasureDataType.BigInt;
                newMeasure.Source = new DataItem(new RowBinding(dsvSourceTable.TableName));
                newMeasure.Source.DataType = OleDbType.BigInt;
            }
            else
            {
                // Other measures bind to the DSV column whose DbColumnName matches the model
                // column, ignoring case. A WChar source gets the column's MaxLength as DataSize;
                // all other types get 0.
                DataColumn sourceColumn = this.GetDSVColumn(cube.DataSourceView, dsvSourceTable, measure.DSVColumn);
                newMeasure.Source = new DataItem(dsvSourceTable.TableName, sourceColumn.ColumnName, ErpDatabase.ConvertAttributeType(sourceColumn.DataType));
                if (newMeasure.Source.DataType == OleDbType.WChar)
                    newMeasure.Source.DataSize = sourceColumn.MaxLength;
                else
                    newMeasure.Source.DataSize = 0;
                // Distinct-count measures are typed Integer; all others are Numeric.
                newMeasure.DataType = MeasureDataType.Numeric;
                if (measure.Function.ToLower() == "distinct")
                    newMeasure.DataType = MeasureDataType.Integer;
            }

            if (measure.DisplayFolder != null)
            {
                newMeasure.DisplayFolder = measure.DisplayFolder.Name;
            }

            // The first log line opens an entry with the measure details, which the PopEntry below
            // closes.
            GlobalsRegistry.XmlLog.Log("Measure Name: " + measure.Name, LogType.Normal, true, false);
            GlobalsRegistry.XmlLog.Log("Measure Display Name: " + measure.DisplayName, LogType.Normal, false, false);
            GlobalsRegistry.XmlLog.Log("Measure Function: " + newMeasure.AggregateFunction.ToString(), LogType.Normal, false, false);
            GlobalsRegistry.XmlLog.Log("Measure Format String: " + newMeasure.FormatString, LogType.Normal, false, false);
            GlobalsRegistry.XmlLog.Log("Measure Source: " + string.Format("{0}.{1}", measure.SourceTable.DSVTable.DBTableName, measure.DSVColumn), LogType.Normal, false, false);

            GlobalsRegistry.XmlLog.PopEntry();

            return newMeasure;
        }

        /// <summary>
        /// This method handles the configuration
        /// of dimensions defined in the Extension
        /// model.
        /// </summary>
        /// <param name="amoDatabase"></param>
        private void ConfigureExtensionDimensions(Database amoDatabase)
        {
            GlobalsRegistry.XmlLog.Log("Preparing Extension Dimensions", LogType.Normal, false, false);
            GlobalsRegistry.XmlLog.Log("Creating extended dimension attributes", LogType.Normal, true, false);

            // Shared dimensions get the attributes and hierarchies selected in the extension
            // model; usages on cubes are wired afterwards.
            DataSourceView dsvView = amoDatabase.DataSourceViews[0];
            // The first Time-type dimension in the database serves as the template for
            // user-created regular dimensions.
            Dimension stdTimeDimension = this.GetStandardTimeDimension(amoDatabase);

            foreach (ExtensionSharedDimension esd in SDEModelRepository.Instance.SharedDimensions)
            {
                // A user-created regular dimension starts as a clone of the time dimension,
                // renamed with a valid name and ID, and the database is updated right after it is
                // added.
                if (esd.DimensionOrigin == ExtensionOrigin.UserCreated && esd.DimensionType == Core.XMLAModel.BIADimensionType.Regular)
                {
                    Dimension dimension = stdTimeDimension.Clone();
                    dimension.Name = Microsoft.AnalysisServices.Utils.GetSyntacticallyValidName(esd.Name, typeof(Microsoft.AnalysisServices.Dimension));
                    dimension.ID = Microsoft.AnalysisServices.Utils.GetSyntacticallyValidID(esd.Name, typeof(Dimension));
                    amoDatabase.Dimensions.Add(dimension);
                    amoDatabase.Update(UpdateOptions.ExpandFull);
                }
                else
                {
                    // Other shared dimensions get their selected attributes added to an existing
                    // AMO dimension of the same name, or to a new dimension built here.
                    ExtensionAttribute key = this.FindKeyAttribute(esd);
                    DimensionAttribute keyAttr = null;
                    bool dimUpdateRequired = false;

                    if (esd.SelectedExtensionAttributes.Count > 0)
                    {
                        dimUpdateRequired = true;
                        Dimension dimension = this.GetDimension(amoDatabase, esd.Name);
                        if (dimension == null)
                        {
                            // A new dimension gets a visible unknown member named "n/a", an all
                            // member named "All <name>", a binding to the first DSV and MOLAP
                            // storage. Its key attribute is added first, when the model defines
                            // one.
                            dimension = amoDatabase.Dimensions.Add(esd.Name, Microsoft.AnalysisServices.Utils.GetSyntacticallyValidID(esd.Name, typeof(Dimension)));
                            dimension.Type = DimensionType.Regular;
                            dimension.UnknownMember = UnknownMemberBehavior.Visible;
                            dimension.AttributeAllMemberName = "All " + esd.Name;
                            dimension.Source = new DataSourceViewBinding(amoDatabase.DataSourceViews[0].ID);
                            dimension.StorageMode = DimensionStorageMode.Molap;
                            dimension.UnknownMemberName = "n/a";
                            if (key != null)
                                keyAttr = this.AddAttribute(amoDatabase, dsvView, dimension, esd, key);
                        }
                        else
                        {
                            // For an existing dimension the AMO key attribute is located by its
                            // Key usage, so relationships and key selections below attach to it.
                            keyAttr = this.FindAmoKeyAttribute(dimension);
                        }
                        foreach (ExtensionAttribute selectedAttribute in esd.SelectedExtensionAttributes)
                        {
                            DimensionAttribute amoAttr = null;
                            // Non-key selections become new attributes. A name that is a reserved
                            // member-property word also gets a relationship from the key
                            // attribute, named with a trailing underscore.
                            if (selectedAttribute.UsageType != UsageType.Key)
                            {
                                amoAttr = this.AddAttribute(amoDatabase, dsvView, dimension, esd, selectedAttribute);
                                if (GlobalsRegistry.IsMemberPropertyReservedWord(selectedAttribute.Name) && keyAttr != null)
                                {
                                    keyAttr.AttributeRelationships.Add(amoAttr.ID).Name = amoAttr.Name + "_";
                                }
                            }
                            else
                            {
                                // A key selection is not added again; it reuses the key attribute,
                                // which stays null when none was found or created.
                                amoAttr = keyAttr;
                            }

                            // A separate sort column is modeled as a hidden attribute named
                            // "<name> SortOrderAttribute" whose only key column is the sort
                            // column. For example, "Status" gets "Status SortOrderAttribute", and
                            // Status is then ordered by that attribute's key.
                            if (selectedAttribute.OrderByColumn != null && selectedAttribute.OrderByColumn.ErpColumn != null)
                            {
                                ExtensionAttribute valueAttr = (ExtensionAttribute)selectedAttribute.Clone();
                                valueAttr.Columns.Clear();
                                valueAttr.Columns.Add(selectedAttribute.OrderByColumn);
                                valueAttr.Name = selectedAttribute.Name + " SortOrderAttribute";
                                valueAttr.DisplayName = selectedAttribute.DisplayName;
                                valueAttr.Visible = false;

                                // Clearing the enums makes AddAttribute give the sort attribute a
                                // formatted name column rather than an enum text column.
                                if (valueAttr.Enums != null)
                                    valueAttr.Enums.Clear();

                                DimensionAttribute valueDimAttr = this.AddAttribute(amoDatabase, dsvView, dimension, esd, valueAttr);
                                AttributeRelationship rel = amoAttr.AttributeRelationships.Add(valueDimAttr.ID);
                                rel.Name = valueDimAttr.Name + "_";
                                rel.Visible = false;
                                amoAttr.OrderBy = OrderBy.AttributeKey;
                                amoAttr.OrderByAttributeID = valueDimAttr.ID;
                            }
                        }
                    }

                    // Hierarchies are added only when the dimension already exists by name. Each
                    // level uses the attribute with exactly the level's name, in the order the
                    // model lists the levels.
                    if (esd.SelectedExtensionHierarchies.Count > 0)
                    {
                        dimUpdateRequired = true;
                        Dimension dimension = this.GetDimension(amoDatabase, esd.Name);
                        if (dimension != null)
                        {
                            foreach (ExtensionHierarchy selectedHierarchy in esd.SelectedExtensionHierarchies)
                            {
                                GlobalsRegistry.XmlLog.Log("Creating hierarchy: " + esd.Name + "." + selectedHierarchy.Name, LogType.Normal, true, false);
                                Hierarchy hierarchy = dimension.Hierarchies.Add(selectedHierarchy.Name, Microsoft.AnalysisServices.Utils.GetSyntacticallyValidID(selectedHierarchy.Name, typeof(Hierarchy)));
                                hierarchy.AllMemberName = "All " + selectedHierarchy.Name;
                                if (selectedHierarchy.DisplayFolder != null)
                                    hierarchy.DisplayFolder = selectedHierarchy.DisplayFolder.Name;
                                foreach (string level in selectedHierarchy.Levels)
                                {
                                    GlobalsRegistry.XmlLog.Log("Level: " + level, LogType.Normal, true, false);
                                    GlobalsRegistry.XmlLog.PopEntry();
                                    DimensionAttribute levelAttr = this.FindAttributeByName(dimension, level);
                                    hierarchy.Levels.Add(level).SourceAttributeID = levelAttr.ID;
                                }
                                GlobalsRegistry.XmlLog.PopEntry(); // Hierarchy
                            }
                        }
                    }
                    // One ExpandFull update per shared dimension that had attributes or
                    // hierarchies selected.
                    if (dimUpdateRequired)
                    {
                        amoDatabase.Update(UpdateOptions.ExpandFull);
                    }
                }
            }

            // Via-fact usages are wired before via-dimension usages, so that a via-dimension usage
            // can find an intermediate dimension that a via-fact usage has just attached to the
            // measure group.
            this.CreateViaFactCubeUsages(amoDatabase, dsvView);
            this.CreateViaDimensionCubeUsages(amoDatabase, dsvView);

            GlobalsRegistry.XmlLog.PopEntry(); // Extended dimension attributes
        }

        /// <summary>
        /// Creates the via fact cube usages.
        /// </summary>
        /// <param name="amoDatabase">The amo database.</param>
        /// <param name="dsvView">The DSV view.</param>
        private void CreateViaFactCubeUsages(Database amoDatabase, DataSourceView dsvView)
        {
            // Each shared dimension with cube usages triggers one ExpandFull database update after
            // all its via-fact usages are wired.
            foreach (ExtensionSharedDimension esd in SDEModelRepository.Instance.SharedDimensions)
            {
                if (esd.CubeUsages.Count > 0)
                {
                    ExtensionAttribute key = this.FindKeyAttribute(esd);
                    Dimension sourceDim = this.GetDimension(amoDatabase, esd.Name);

                    foreach (ExtensionCubeUsage vud in esd.CubeUsages)
                    {
                        if (vud.UsageType == ViaUsageType.ViaFact)
                        {
                            // The cube dimension is reused when the cube already has one with the
                            // usage's cube-dimension name. Otherwise a new one refers to the
                            // database dimension, with its name and ID taken from the shared
                            // dimension name.
                            Cube cube = this.GetCube(amoDatabase, vud.Cube.Name);
                            CubeDimension cubeDim;
                            if (cube.Dimensions.ContainsName(vud.CubeDimension.Name))
                            {
                                cubeDim = cube.Dimensions.GetByName(vud.CubeDimension.Name);
                            }
                            else
                            {
                                cubeDim = cube.Dimensions.Add(sourceDim.ID, esd.Name, Microsoft.AnalysisServices.Utils.GetSyntacticallyValidID(esd.Name, typeof(CubeDimension)));
                            }
                            // Every measure group that reads the fact table gets a regular
                            // dimension usage at the key attribute's granularity.
                            foreach (MeasureGroup mg in this.GetMeasureGroupsByFact(cube, vud.FactTable.DSVTable.DBTableName))
                            {
                                MeasureGroupAttribute attr = mg.Dimensions.Add(cubeDim.ID).Attributes.Add(sourceDim.KeyAttribute.ID);
                                attr.Type = MeasureGroupAttributeType.Granularity;
                                // The fact-side join columns come from the DSV relation's source
                                // table and source keys. WChar keys carry the column MaxLength as
                                // DataSize; other types get 0.
                                DataTable dsvTable = this.GetDSVTableByName(amoDatabase.DataSourceViews[0], vud.DsvRelation.SourceTable);
                                foreach (string keyName in vud.DsvRelation.SourceKeys)
                                {
                                    DataColumn column = this.GetDSVColumn(amoDatabase.DataSourceViews[0], dsvTable, keyName);
                                    DataItem keyDataItem = new DataItem(dsvTable.TableName, column.ColumnName, ErpDatabase.ConvertAttributeType(column.DataType));
                                    if (keyDataItem.DataType == OleDbType.WChar)
                                        keyDataItem.DataSize = column.MaxLength;
                                    else
                                        keyDataItem.DataSize = 0;
                                    attr.KeyColumns.Add(keyDataItem);
                                }
                            }
                        }
                    }
                    amoDatabase.Update(UpdateOptions.ExpandFull);
                }
            }
        }

        /// <summary>
        /// Creates the via dimension cube usages.
        /// </summary>
        /// <param name="amoDatabase">The amo database.</param>
        /// <param name="dsvView">The DSV view.</param>
        private void CreateViaDimensionCubeUsages(Database amoDatabase, DataSourceView dsvView)
        {
            // Each via-dimension usage becomes a reference dimension: the target dimension is
            // reached through an intermediate dimension that the measure group already uses.
            foreach (ExtensionSharedDimension esd in SDEModelRepository.Instance.SharedDimensions)
            {
                if (esd.CubeUsages.Count > 0)
                {
                    ExtensionAttribute key = this.FindKeyAttribute(esd);
                    Dimension dimension = this.GetDimension(amoDatabase, esd.Name);

                    foreach (ExtensionCubeUsage vud in esd.CubeUsages)
                    {
                        if (vud.UsageType == ViaUsageType.ViaDimension)
                        {
                            Cube cube = this.GetCube(amoDatabase, vud.Cube.Name);
                            CubeDimension viaCubeDim = this.GetCubeDimension(cube, vud.ViaDimension.Name);
                            ExtensionSharedDimension viaDim = SDEModelRepository.Instance.FindDimensionFromName(vud.ViaDimension.SharedDimension.Name);
                            // Name of the hidden join attribute on the via dimension. For example,
                            // via dimension "Customer", join table "T1" and cube dimension
                            // "Region" give "Customer_T1 to Region link".
                            string via_dimViaJoinToCubeDimName = vud.ViaDimension.Name + "_" + vud.Join.SourceTable.DSVTable.DBTableName + " to " + vud.CubeDimension.Name + " link";

                            // Only measure groups that read the fact table and already contain the
                            // via cube dimension are changed.
                            foreach (MeasureGroup mg in this.GetMeasureGroupsByFactAndCubeDimension(cube, vud.FactTable.DSVTable.DBTableName, viaCubeDim))
                            {
                                DimensionAttribute viaJoinAttr = this.FindAttributeByName(viaCubeDim.Dimension, via_dimViaJoinToCubeDimName);
                                if(viaJoinAttr == null)
                                {
                                    // When the via dimension lacks the join attribute, a hidden
                                    // regular attribute is built, keyed on the relation's source
                                    // table and source keys. With a null ErpColumn, AddAttribute
                                    // logs no column line and looks each key up in the DSV by its
                                    // name.
                                    ExtensionAttribute ea = new ExtensionAttribute();
                                    ea.Name = via_dimViaJoinToCubeDimName;
                                    ea.UsageType = UsageType.Regular;
                                    ea.Visible = false;
                                    ea.SpecificExtensionTable = new Core.ExtensionModel.ExtensionTable();
                                    ea.SpecificExtensionTable.DSVTable = new DSVModel.DSVTable();
                                    ea.SpecificExtensionTable.DSVTable.DBTableName = vud.DsvRelation.SourceTable;
                                    ea.SpecificExtensionTable.ErpSourceTable = vud.Join.SourceTable.ErpSourceTable;
                                    ea.SpecificExtensionTable.LogicalName = "";
                                    ea.SpecificExtensionTable.IsExtendable = true;
                                    ea.SpecificExtensionTable.TableState = ExternalTableState.Internal;
                                    ea.SpecificExtensionTable.Type = ExtensionType.Extended;
                                    
                                    foreach (string keyName in vud.DsvRelation.SourceKeys)
                                    {
                                        ExtensionColumn ec = new ExtensionColumn();
                                        ec.ErpColumn = null;
                                        ec.Name = keyName;

                                        ea.Columns.Add(ec);
                                    }
                                    viaJoinAttr = this.AddAttribute(amoDatabase, dsvView, viaCubeDim.Dimension, viaDim, ea);
                                }
                                
                                CubeDimension cubeDim;
                                if (cube.Dimensions.ContainsName(vud.CubeDimension.Name))
                                {
                                    cubeDim = cube.Dimensions.GetByName(vud.CubeDimension.Name);
                                }
                                else
                                {
                                    // The target cube dimension is reused by name or added,
                                    // referring to the shared dimension.
                                    cubeDim = cube.Dimensions.Add(dimension.ID, vud.CubeDimension.Name, Microsoft.AnalysisServices.Utils.GetSyntacticallyValidID(vud.CubeDimension.Name, typeof(CubeDimension)));
                                }

                                MeasureGroupDimension via_dim = this.FindMeasureGroupDimensionByName(mg, vud.ViaDimension.Name);
                                MeasureGroupDimension mgDim = this.FindMeasureGroupDimensionByName(mg, vud.CubeDimension.Name);

                                // The reference is created only when the via dimension is in the
                                // group and the target is not, so a group that already uses the
                                // target dimension keeps its existing usage.
                                if(via_dim != null && mgDim == null)
                                {
                                    // Materialization Regular means the link is resolved through
                                    // the intermediate dimension's join attribute, set as the
                                    // intermediate granularity.
                                    ReferenceMeasureGroupDimension rmgDim = new ReferenceMeasureGroupDimension();
                                    rmgDim.CubeDimensionID = cubeDim.ID;

                                    rmgDim.IntermediateCubeDimensionID = via_dim.CubeDimensionID;
                                    rmgDim.IntermediateGranularityAttributeID = viaJoinAttr.ID;
                                    rmgDim.Materialization = ReferenceDimensionMaterialization.Regular;

                                    mg.Dimensions.Add(rmgDim);
                                }                                
                            }
                        }
                    }
                    amoDatabase.Update(UpdateOptions.ExpandFull);
                }
            }
        }

        /// <summary>
        /// This method handles the core configuration
        /// of the extended DSV.
        /// </summary>
        /// <param name="amoDatabase"></param>
        private void ConfigureExtensionDSV(Database amoDatabase)
        {
            // Tables are ensured before relations because relations look up columns in tables that
            // may only now exist; a single ExpandFull update then sends the whole DSV.
            DataSourceView dsv = amoDatabase.DataSourceViews[0];

            foreach (Core.DSVModel.DSVTable table in ExtensionModel.SDEModelRepository.Instance.DSVTables)
            {
                this.EnsureDSVTable(amoDatabase.DataSourceViews[0], table);
            }
            foreach (DSVRelationship rel in SDEModelRepository.Instance.DSVRelations)
            {
                this.EnsureDSVRelation(amoDatabase.DataSourceViews[0], rel);
            }
            amoDatabase.Update(UpdateOptions.ExpandFull);
        }

        /// <summary>
        /// This method handles the refreshing of
        /// DSV columnn sizes to ensure that AS is
        /// capable of handling larger strings.
        /// </summary>
        /// <param name="amoDatabase"></param>
        private void RefreshDSVColumnLengths(Database amoDatabase)
        {
            // Only widens. A DSV string column whose warehouse column is nvarchar and longer gets
            // the warehouse length; for example, 500 in the warehouse and MaxLength 255 in the DSV
            // become 500.
            DataSourceView dsv = amoDatabase.DataSourceViews[0];

            bool doUpdate = false;

            foreach (IDWTable dwTable in DatawarehouseFactory.Instance.Datawarehouse.Tables)
            {
                foreach (IDWColumn dwColumn in dwTable.Columns)
                {
                    // Warehouse tables with no DSV table of the same DbTableName, and columns
                    // missing from the DSV, are skipped.
                    DataTable dataTable = this.GetDSVTableByName(dsv, dwTable.Name);
                    
                    if (dataTable != null)
                    {
                        DataColumn dsvColumn = this.GetDSVColumn(dsv, dataTable, dwColumn.Name);
                        if (dsvColumn != null && dsvColumn.DataType.FullName == "System.String" && dwColumn.DataType == "nvarchar")
                        {
                            if (dwColumn.Length > dsvColumn.MaxLength)
                            {
                                dsvColumn.MaxLength = (int)dwColumn.Length;
                                doUpdate = true;
                            }
                        }
                    }
                }
            }

            // The database is updated only when at least one column was widened.
            if (doUpdate)
            {
                amoDatabase.Update(UpdateOptions.ExpandFull);
            }
        }

        /// <summary>
        /// Finds a dimension attribute in the specific dimension
        /// based on the name.
        /// </summary>
        /// <param name="dimension"></param>
        /// <param name="attributeName"></param>
        /// <returns></returns>
        private DimensionAttribute FindAttributeByName(Dimension dimension, string attributeName)
        {
            DimensionAttribute attrFound = null;
            // Exact, case-sensitive match on the attribute name; returns the first hit, or null.
            foreach (DimensionAttribute attr in dimension.Attributes)
            {
                if (attr.Name == attributeName)
                {
                    attrFound = attr;
                    break;
                }
            }
            return attrFound;
        }

        /// <summary>
        /// Finds a dimension attribute in a specific dimension
        /// based on the ID of the dimension attribute.
        /// </summary>
        /// <param name="dimension"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        private DimensionAttribute FindAttributeByID(Dimension dimension, string ID)
        {
            DimensionAttribute attrFound = null;
            // Exact match on the attribute ID; returns the first hit, or null.
            foreach (DimensionAttribute attr in dimension.Attributes)
            {
                if (attr.ID == ID)
                {
                    attrFound = attr;
                    break;
                }
            }
            return attrFound;
        }

        /// <summary>
        /// Finds a MeasureGroupDimension in a MeasureGroup
        /// based on the CubeDimensionID.
        /// </summary>
        /// <param name="measureGroup"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        private MeasureGroupDimension FindMeasureGroupDimensionByCubeDimensionID(MeasureGroup measureGroup, string ID)
        {
            MeasureGroupDimension dimFound = null;
            // Returns the first usage whose cube dimension ID matches, or null.
            foreach (MeasureGroupDimension dim in measureGroup.Dimensions)
            {
                if (dim.CubeDimensionID == ID)
                {
                    dimFound = dim;
                    break;
                }
            }
            return dimFound;
        }

        /// <summary>
        /// Finds a MeasureGroupDimension in a MeasureGroup
        /// based on the ID of the underlying Dimension.
        /// </summary>
        /// <param name="measureGroup"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        private List<MeasureGroupDimension> FindMeasureGroupDimensionsByDimensionID(MeasureGroup measureGroup, string ID)
        {
            List<MeasureGroupDimension> dimMatch = new List<MeasureGroupDimension>();
            // Unlike the lookups above, collects every usage whose underlying database dimension
            // matches, since several cube dimensions can play the same dimension.
            foreach (MeasureGroupDimension dim in measureGroup.Dimensions)
            {
                if (dim.Dimension.ID == ID)
                {
                    dimMatch.Add(dim);
                }
            }
            return dimMatch;
        }

        /// <summary>
        /// Returns the last attribute with Key usage, because the loop does not stop at the first
        /// match; null when there is none.
        /// </summary>
        private DimensionAttribute FindAmoKeyAttribute(Dimension dimension)
        {
            DimensionAttribute attrFound = null;
            foreach (DimensionAttribute attr in dimension.Attributes)
            {
                if (attr.Usage == AttributeUsage.Key)
                {
                    attrFound = attr;
                }
            }
            return attrFound;
        }

        /// <summary>
        /// This method adds a new attribute to a specified dimension.
        /// </summary>
        /// <param name="amoDatabase"></param>
        /// <param name="dsvView"></param>
        /// <param name="dimension"></param>
        /// <param name="extensionDimension"></param>
        /// <param name="selectedAttribute"></param>
        /// <returns></returns>
        private DimensionAttribute AddAttribute(Database amoDatabase, DataSourceView dsvView, Dimension dimension, ExtensionSharedDimension extensionDimension, ExtensionAttribute selectedAttribute)
        {
            // Both log calls open entries, hence the two PopEntry calls after the column lines.
            GlobalsRegistry.XmlLog.Log("Creating attribute: " + extensionDimension.Name + "." + selectedAttribute.Name, LogType.Normal, true, false);
            GlobalsRegistry.XmlLog.Log("Extension table: " + selectedAttribute.SpecificExtensionTable.ErpSourceTable.Name, LogType.Normal, true, false);
            foreach (ExtensionColumn column in selectedAttribute.Columns)
            {
                if (column.ErpColumn != null)
                {
                    GlobalsRegistry.XmlLog.Log("Extension column: " + column.ErpColumn.Name, LogType.Normal, false, false);
                }
            }
            GlobalsRegistry.XmlLog.PopEntry();
            GlobalsRegistry.XmlLog.PopEntry();

            //Ensures unique attribute names
            int number = 1;
            // The ID gets " 1", " 2", and so on until it is free in the dimension, for example
            // "Color", then "Color 1". The attribute name stays unchanged.
            string newIdName = selectedAttribute.Name;
            while(dimension.Attributes.Contains(Microsoft.AnalysisServices.Utils.GetSyntacticallyValidID(newIdName, typeof(DimensionAttribute))))
            {
                newIdName = selectedAttribute.Name + " " + number.ToString();
                number++;
            }

            DimensionAttribute attr = dimension.Attributes.Add(selectedAttribute.Name, Microsoft.AnalysisServices.Utils.GetSyntacticallyValidID(newIdName, typeof(DimensionAttribute)));
            attr.Name = selectedAttribute.Name;
            // Only Key and Regular usage are produced, and the attribute type is always Regular;
            // members are ordered by key unless the caller changes OrderBy.
            attr.Usage = selectedAttribute.UsageType == UsageType.Key ? AttributeUsage.Key : AttributeUsage.Regular;
            attr.Type = AttributeType.Regular;
            attr.AttributeHierarchyVisible = selectedAttribute.Visible;
            attr.OrderBy = OrderBy.Key;

            // Display folder: the model's own folder, else an empty folder when no XMLA shared
            // dimension has this name, else that shared dimension's key-attribute folder if it has
            // one.
            if (selectedAttribute.DisplayFolder != null)
            {
                attr.AttributeHierarchyDisplayFolder = selectedAttribute.DisplayFolder.Name;
            }
            else if (XmlaModelService.Instance.FindSharedDimensionFromName(extensionDimension.Name) == null)
            {
                attr.AttributeHierarchyDisplayFolder = "";
            }
            else
            {
                XmlaDisplayfolder sdFolder = XmlaModelService.Instance.FindSharedDimensionFromName(extensionDimension.Name).KeyAttributeDisplayFolder();
                if (sdFolder != null)
                {
                    attr.AttributeHierarchyDisplayFolder = sdFolder.Name;
                }
            }
            
            //Key column
            DataTable dsvTable = this.GetDSVTable(amoDatabase.DataSourceViews[0], selectedAttribute.SpecificExtensionTable.DSVTable);

            // One key column per model column, found in the DSV by DbColumnName ignoring case. The
            // name column is set on every pass, so with several columns the last column's name
            // column is the one kept.
            foreach (ExtensionColumn col in selectedAttribute.Columns)
            {
                DataColumn column = this.GetDSVColumn(amoDatabase.DataSourceViews[0], dsvTable, col.Name);

                DataItem keyDataItem = new DataItem(dsvTable.TableName, column.ExtendedProperties["DbColumnName"].ToString());
                keyDataItem.DataType = ErpDatabase.ConvertAttributeType(column.DataType);

                if(keyDataItem.DataType == OleDbType.WChar)
                    keyDataItem.DataSize = column.MaxLength;
                else
                    keyDataItem.DataSize = 0;
                attr.KeyColumns.Add(keyDataItem);

                // Integer or BigInt keys with enum values get a CASE-built text column; other keys
                // get a formatted or plain name column.
                if ((keyDataItem.DataType == OleDbType.Integer || keyDataItem.DataType == OleDbType.BigInt) && selectedAttribute.Enums.Count() > 0)
                {
                    attr.NameColumn = this.AddEnumColumn(dsvView, dsvTable, column, selectedAttribute.Enums);
                }
                else
                {
                    attr.NameColumn = this.AddFormattedNameColumn(dsvView, dsvTable, column);
                }
            }

            return attr;
        }

        private ExtensionAttribute FindKeyAttribute(ExtensionSharedDimension inputDimension)
        {
            ExtensionAttribute foundAttribute = null;

            // Returns the first model attribute with Key usage, or null when the dimension defines
            // none.
            foreach (ExtensionAttribute ea in inputDimension.AllAttributes)
            {
                if (ea.UsageType == UsageType.Key)
                {
                    foundAttribute = ea;
                    break;
                }
            }

            return foundAttribute;
        }

        private void EnsureDSVTable(DataSourceView dsv, DSVModel.DSVTable table)
        {
            // A missing table is created with the extended properties that the other lookups rely
            // on (DbTableName, and DbColumnName on every column) and the schema name "dbo".
            DataTable dsvTable = this.GetDSVTable(dsv, table);
            if (dsvTable == null)
            {
                dsvTable = dsv.Schema.Tables.Add(table.DBTableName);
                dsvTable.ExtendedProperties.Add("TableType", "Table");
                dsvTable.ExtendedProperties.Add("DbSchemaName", "dbo");
                dsvTable.ExtendedProperties.Add("DbTableName", table.DBTableName);
                dsvTable.ExtendedProperties.Add("FriendlyName", table.DBTableName);

                // Columns come from the warehouse table of the same name; a string column with a
                // known length gets it as MaxLength.
                foreach (IDWColumn dsvColumn in DatawarehouseFactory.Instance.Datawarehouse.FindTable(table.DBTableName).Columns)
                {
                    if (this.GetDSVColumn(dsv, dsvTable, dsvColumn.Name) == null)
                    {
                        DataColumn newColumn = dsvTable.Columns.Add(dsvColumn.Name);
                        newColumn.DataType = dsvColumn.SystemDataType;
                        if (dsvColumn.Length != null && dsvColumn.SystemDataType.FullName == "System.String")
                        {
                            newColumn.MaxLength = (int)dsvColumn.Length;
                        }
                        newColumn.ExtendedProperties.Add("DbColumnName", dsvColumn.Name);
                    }
                }
            }
            else
            {
                // An existing table only gains the warehouse columns it lacks; existing columns
                // are not changed.
                foreach (IDWColumn dsvColumn in DatawarehouseFactory.Instance.Datawarehouse.FindTable(table.DBTableName).Columns)
                {
                    if (this.GetDSVColumn(dsv, dsvTable, dsvColumn.Name) == null)
                    {
                        DataColumn newColumn = dsvTable.Columns.Add(dsvColumn.Name);
                        newColumn.DataType = dsvColumn.SystemDataType;
                        if (dsvColumn.Length != null && dsvColumn.SystemDataType.FullName == "System.String")
                        {
                            newColumn.MaxLength = (int)dsvColumn.Length;
                        }
                        newColumn.ExtendedProperties.Add("DbColumnName", dsvColumn.Name);
                    }
                }
            }
        }

        private void EnsureDSVRelation(DataSourceView dsv, DSVRelationship relation)
        {
            DataRelation dataRelation = this.GetDSVRelation(dsv, relation);
            if (dataRelation == null)
            {
                // A relation from a table to itself is not created.
                if (relation.SourceTable != relation.DestinationTable)
                {
                    int keyCounter = 0;
                    // The destination table is the parent and the source table the child, pairing
                    // keys by position in the two key lists.
                    DataColumn[] parentKeys = new DataColumn[relation.DestinationKeys.Count];
                    DataColumn[] childKeys = new DataColumn[relation.SourceKeys.Count];
                    keyCounter = 0;
                    foreach (string sourceKey in relation.SourceKeys)
                    {
                        childKeys[keyCounter] = this.GetDSVColumn(dsv, this.GetDSVTableByName(dsv, relation.SourceTable), sourceKey);
                        keyCounter++;
                    }
                    keyCounter = 0;
                    foreach (string destinationKey in relation.DestinationKeys)
                    {
                        parentKeys[keyCounter] = this.GetDSVColumn(dsv, this.GetDSVTableByName(dsv, relation.DestinationTable), destinationKey);
                        keyCounter++;
                    }
                    int number = 1;
                    // The name gets "-Ext", then "-Ext-1", "-Ext-2", and so on until no relation
                    // has it. For example, source T1 and destination T2 give "T1-T2-Ext".
                    // createConstraints is false, and IsLogical marks the relation as a DSV-only
                    // join.
                    string newName = relation.SourceTable + "-" + relation.DestinationTable + "-Ext";
                    while(dsv.Schema.Relations.Contains(newName))
                    {
                        newName = relation.SourceTable + "-" + relation.DestinationTable + "-Ext-" + number.ToString();
                        number++;
                    }
                    DataRelation newDataRelation = dsv.Schema.Relations.Add(newName, parentKeys, childKeys, false);
                    newDataRelation.ExtendedProperties.Add("IsLogical", true);
                }
            }
        }

        private DataTable GetDSVTable(DataSourceView dsv, DSVModel.DSVTable table)
        {
            DataTable dataTable = null;
            foreach (DataTable dsvTable in dsv.Schema.Tables)
            {
                // Matches on the DbTableName extended property, which can differ from the DSV
                // table's own TableName; comparison is case-sensitive.
                if (dsvTable.ExtendedProperties["DbTableName"].ToString() == table.DBTableName)
                {
                    dataTable = dsvTable;
                    break;
                }
            }
            return dataTable;
        }

        private DataTable GetDSVTableByName(DataSourceView dsv, string table)
        {
            DataTable dataTable = null;
            foreach (DataTable dsvTable in dsv.Schema.Tables)
            {
                // Same lookup as GetDSVTable, taking a plain table name; returns null when no
                // table matches.
                if (dsvTable.ExtendedProperties["DbTableName"].ToString() == table)
                {
                    dataTable = dsvTable;
                    break;
                }
            }
            return dataTable;
        }

        private DataRelation GetDSVRelation(DataSourceView dsv, DSVRelationship relation)
        {
            DataRelation dataRelation = null;
            foreach (DataRelation dr in dsv.Schema.Relations)
            {
                // A relation matches when its child table is the source, its parent table is the
                // destination, and it has as many child columns as there are source keys.
                if (dr.ChildTable.ExtendedProperties["DbTableName"].ToString() == relation.SourceTable && dr.ParentTable.ExtendedProperties["DbTableName"].ToString() == relation.DestinationTable && dr.ChildColumns.Length == relation.SourceKeys.Count)
                {
                    bool destMatch = true;
                    bool sourceMatch = true;
                    // Every child column's DbColumnName must appear among the source keys, and
                    // every parent column's among the destination keys; key order does not matter.
                    foreach (DataColumn c in dr.ChildColumns)
                    {
                        if (!relation.SourceKeys.Contains(c.ExtendedProperties["DbColumnName"].ToString()))
                        {
                            sourceMatch = false;
                            break;
                        }
                    }
                    foreach (DataColumn c in dr.ParentColumns)
                    {
                        if (!relation.DestinationKeys.Contains(c.ExtendedProperties["DbColumnName"].ToString()))
                        {
                            destMatch = false;
                            break;
                        }
                    }
                    if (destMatch && sourceMatch)
                    {
                        dataRelation = dr;
                        break;
                    }
                }
            }
            return dataRelation;
        }

        private List<DataRelation> GetDSVRelationsFromDestination(DataSourceView dsv, string dbTableName)
        {
            List<DataRelation> relationFound = new List<DataRelation>();
            // Collects every relation whose parent (referenced) table has the given DbTableName.
            foreach (DataRelation dr in dsv.Schema.Relations)
            {
                if (dr.ParentTable.ExtendedProperties["DbTableName"].ToString() == dbTableName)
                {
                    relationFound.Add(dr);
                }
            }
            return relationFound;
        }

        private DataColumn GetDSVColumn(DataSourceView dsv, DataTable table, string column)
        {
            DataColumn dataColumn = null;
            foreach (DataColumn dc in table.Columns)
            {
                // Matches the DbColumnName property ignoring case, so "dataAreaId" finds
                // "DATAAREAID"; null when absent.
                if (dc.ExtendedProperties["DbColumnName"].ToString().Equals(column, StringComparison.InvariantCultureIgnoreCase))
                {
                    dataColumn = dc;
                    break;
                }
            }
            return dataColumn;
        }

        private DataColumn GetDSVColumn(Database amoDatabase, string tableName, string columnName)
        {
            DataColumn dataColumn = null;
            // Resolves the table by DbTableName in the first DSV, then the column in it; null when
            // either is missing.
            DataTable dataTable = this.GetDSVTableByName(amoDatabase.DataSourceViews[0], tableName);
            if (dataTable != null)
            {
                dataColumn = this.GetDSVColumn(amoDatabase.DataSourceViews[0], dataTable, columnName);
            }
            return dataColumn;
        }

        private Dimension GetDimension(Database amoDatabase, string dimensionName)
        {
            Dimension dimension = null;

            // Exact name match on database dimensions; null when absent.
            foreach (Dimension dim in amoDatabase.Dimensions)
            {
                if (dim.Name == dimensionName)
                {
                    dimension = dim;
                    break;
                }
            }

            return dimension;
        }

        private Dimension GetStandardTimeDimension(Database amoDatabase)
        {
            Dimension stdTimeDimension = null;

            // Returns the first Time-type dimension, or null when the database has none.
            foreach (Dimension dim in amoDatabase.Dimensions)
            {
                if (dim.Type == DimensionType.Time)
                {
                    stdTimeDimension = dim;
                    break;
                }
            }

            return stdTimeDimension;
        }

        private CubeDimension GetCubeDimension(Cube cube, string dimensionName)
        {
            CubeDimension cubeDimension = null;

            // Exact match on the cube dimension name within one cube.
            foreach (CubeDimension cd in cube.Dimensions)
            {
                if (cd.Name == dimensionName)
                {
                    cubeDimension = cd;
                    break;
                }
            }

            return cubeDimension;
        }

        private Cube GetCube(Database amoDatabase, string cubeName)
        {
            Cube cube = null;

            // Exact match on the cube name.
            foreach (Cube c in amoDatabase.Cubes)
            {
                if (c.Name == cubeName)
                {
                    cube = c;
                    break;
                }
            }

            return cube;
        }

        private List<MeasureGroup> GetMeasureGroupsByFact(Cube cube, string factTableName)
        {
            List<MeasureGroup> targetMeasureGroups = new List<MeasureGroup>();

            foreach (MeasureGroup mg in cube.MeasureGroups)
            {
                string tableName = null;
                // The fact table of a measure group is read from its first partition. For a DSV
                // table binding it is the table's DbTableName. For a query binding it is taken
                // from the table that the first measure's column or row binding names; any other
                // binding gives no match.
                if (mg.Partitions[0].Source is DsvTableBinding)
                {
                    tableName = cube.DataSourceView.Schema.Tables[((DsvTableBinding)mg.Partitions[0].Source).TableID].ExtendedProperties["DbTableName"].ToString();
                }
                else if (mg.Partitions[0].Source is QueryBinding)
                {
                    if (mg.Measures[0].Source.Source is ColumnBinding)
                    {
                        tableName = cube.DataSourceView.Schema.Tables[((ColumnBinding)mg.Measures[0].Source.Source).TableID].ExtendedProperties["DbTableName"].ToString();
                    }
                    else if (mg.Measures[0].Source.Source is RowBinding)
                    {
                        tableName = cube.DataSourceView.Schema.Tables[((RowBinding)mg.Measures[0].Source.Source).TableID].ExtendedProperties["DbTableName"].ToString();
                    }
                    else
                    {
                        tableName = null;
                    }
                }

                if (tableName != null && tableName == factTableName)
                {
                    targetMeasureGroups.Add(mg);
                }

            }

            return targetMeasureGroups;
        }

        private List<MeasureGroup> GetMeasureGroupsByFactAndCubeDimension(Cube cube, string factTableName, CubeDimension dimension)
        {
            List<MeasureGroup> targetMeasureGroups = new List<MeasureGroup>();

            foreach (MeasureGroup mg in cube.MeasureGroups)
            {
                string tableName = null;
                if (mg.Partitions[0].Source is DsvTableBinding)
                {
                    tableName = cube.DataSourceView.Schema.Tables[((DsvTableBinding)mg.Partitions[0].Source).TableID].ExtendedProperties["DbTableName"].ToString();
                }
                else if (mg.Partitions[0].Source is QueryBinding)
                {
                    if (mg.Measures[0].Source.Source is ColumnBinding)
                    {
                        tableName = cube.DataSourceView.Schema.Tables[((ColumnBinding)mg.Measures[0].Source.Source).TableID].ExtendedProperties["DbTableName"].ToString();
                    }
                    else if (mg.Measures[0].Source.Source is RowBinding)
                    {
                        tableName = cube.DataSourceView.Schema.Tables[((RowBinding)mg.Measures[0].Source.Source).TableID].ExtendedProperties["DbTableName"].ToString();
                    }
                    else
                    {
                        tableName = null;
                    }
                }

                // Same fact-table test as GetMeasureGroupsByFact, then the group must also use the
                // given cube dimension by ID.
                if (tableName != null && tableName == factTableName)
                {
                    foreach (MeasureGroupDimension mg_dim in mg.Dimensions)
                    {
                        if (mg_dim.CubeDimensionID == dimension.ID)
                        {
                            targetMeasureGroups.Add(mg);
                            break;
                        }
                    }
                }
            }

            return targetMeasureGroups;
        }

        /// <summary>
        /// Adds an attribute to the SSAS model with all formatting 
        /// using queries. This allows a developer to change the source data
        /// using Post Modification System without having to make
        /// configurations to SSAS.
        /// 
        /// This uses generic formatting on DateTimes and Double.
        /// </summary>
        /// <param name="dsv"></param>
        /// <param name="table"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        private DataItem AddFormattedNameColumn(DataSourceView dsv, DataTable table, DataColumn column)
        {
            //Only handles Date, Double

            DataColumn nameColumn;
            DataItem nameItem;
            // The computed name columns are reused when they already exist in the DSV table, so
            // repeated calls add each column only once.
            OleDbType oledbType = ErpDatabase.ConvertAttributeType(column.DataType);
            
            if (ErpDatabase.ConvertAttributeType(column.DataType) == OleDbType.Date)
            {
                string dateFormat = AcceleratorTimeRegistry.Instance.CalendarDateFormat;
                // Date keys get a computed column "dsvDateFormat<column>" that converts the date
                // to nvarchar(10) with the style from SQLDateFormatModifier; for example, a column
                // PostDate gives "dsvDateFormatPostDate".
                string nameColumnName = "dsvDateFormat" + column.ExtendedProperties["DbColumnName"].ToString();
                string dateExpression = "convert(nvarchar(10),[" + column.ExtendedProperties["DbColumnName"].ToString() + "]," + AcceleratorTimeRegistry.Instance.SQLDateFormatModifier() + ")";
                nameColumn = this.findDSVTableColumn(table, nameColumnName);
                if (nameColumn == null)
                {
                    nameColumn = new DataColumn();
                    nameColumn.ExtendedProperties.Add("ComputedColumnExpression", dateExpression);
                    nameColumn.DataType = typeof(String);
                    nameColumn.MaxLength = 10;
                    nameColumn.ColumnName = nameColumnName;
                    table.Columns.Add(nameColumn);
                }
                nameItem = new DataItem(table.TableName, nameColumnName);
                nameItem.DataType = OleDbType.WChar;
                nameItem.DataSize = 10;
            }
            else if (ErpDatabase.ConvertAttributeType(column.DataType) == OleDbType.Double)
            {
                string dateFormat = AcceleratorTimeRegistry.Instance.CalendarDateFormat;
                // Double keys get "dsvAmountFormat<column>", the value converted to money and then
                // to nvarchar(100).
                string nameColumnName = "dsvAmountFormat" + column.ExtendedProperties["DbColumnName"].ToString();
                string dateExpression = "convert(nvarchar(100),convert(money,[" + column.ExtendedProperties["DbColumnName"].ToString() + "]))";
                nameColumn = this.findDSVTableColumn(table, nameColumnName);
                if (nameColumn == null)
                {
                    nameColumn = new DataColumn();
                    nameColumn.ExtendedProperties.Add("ComputedColumnExpression", dateExpression);
                    nameColumn.DataType = typeof(String);
                    nameColumn.MaxLength = 100;                    
                    nameColumn.ColumnName = nameColumnName;
                    table.Columns.Add(nameColumn);
                }
                nameItem = new DataItem(table.TableName, nameColumnName);
                nameItem.DataType = OleDbType.WChar;
                nameItem.DataSize = 100;
            }
            else
            {
                // Other types bind the name straight to the key column. The DataSize comes from
                // MaxLength only when the key is WChar, otherwise 0, and the data type is then set
                // to WChar in every case.
                string nameColumnName = column.ExtendedProperties["DbColumnName"].ToString();
                nameItem = new DataItem(table.TableName, nameColumnName);
                nameItem.DataType = oledbType;
                if (nameItem.DataType == OleDbType.WChar)
                    nameItem.DataSize = column.MaxLength;
                else
                    nameItem.DataSize = 0;
                nameItem.DataType = OleDbType.WChar;
            }

            return nameItem;
        }

        private DataItem AddEnumColumn(DataSourceView dsv, DataTable table, DataColumn column, EnumContainer enums)
        {
            DataItem nameItem;
            DataColumn nameColumn;
            // Builds a CASE over the enum list. For example, values 0 "Open" and 1 "Closed" on
            // Status give "case when Status = 0 then 'Open' when Status = 1 then 'Closed' else
            // 'n/a' end".
            string nameColumnName = "dsvEnumText" + column.ExtendedProperties["DbColumnName"].ToString();
            string enumValue = "case";
            foreach (EnumItem item in enums)
            {
                // Single quotes in enum text are doubled for SQL, and a null value becomes an
                // empty string through the concatenation with "".
                enumValue += " when " + column.ExtendedProperties["DbColumnName"].ToString() + " = " + item.id.ToString() + " then '" + (item.value + "").Replace("'", "''") + "'";
            }
            enumValue += " else 'n/a' end";
            // The computed column is added only once per table and has a MaxLength of 100,
            // matching the DataSize of the returned item.
            nameColumn = this.findDSVTableColumn(table, nameColumnName);
            if (nameColumn == null)
            {
                nameColumn = new DataColumn();
                nameColumn.ExtendedProperties.Add("ComputedColumnExpression", enumValue);
                nameColumn.DataType = typeof(String);
                nameColumn.MaxLength = 100;
                nameColumn.ColumnName = nameColumnName;
                table.Columns.Add(nameColumn);
            }

            nameItem = new DataItem(table.TableName, nameColumnName) { DataType = OleDbType.WChar, DataSize = 100 };
            return nameItem;
        }

        private DataColumn findDSVTableColumn(DataTable table, string columnName)
        {
            DataColumn col = null;
            foreach (DataColumn tableCol in table.Columns)
            {
                // Compares the DSV column name, not DbColumnName, and is case-sensitive.
                if (columnName == tableCol.ColumnName)
                {
                    col = tableCol;
                    break;
                }
            }
            return col;
        }

        private MeasureGroupDimension FindMeasureGroupDimensionByName(MeasureGroup measureGroup, string dimensionName)
        {
            MeasureGroupDimension mgDim = null;
            foreach (MeasureGroupDimension m in measureGroup.Dimensions)
            {
                // Matches by the name of the usage's cube dimension; null when the group does not
                // use it.
                if (m.CubeDimension.Name == dimensionName)
                {
                    mgDim = m;
                    break;
                }
            }
            return mgDim;
        }

        private void AddCompanyDimension(Database amoDatabase, Cube cube, MeasureGroup measureGroup, string factTable)
        {
            // The company dimension comes from the registry name; its AMO key attribute supplies
            // the key columns that the fact table must mirror.
            ExtensionSharedDimension companyDim = SDEModelRepository.Instance.FindDimensionFromName(AcceleratorRegistry.Instance.CompanyDimensionName);
            ExtensionAttribute key = this.FindKeyAttribute(companyDim);
            Dimension sourceDim = this.GetDimension(amoDatabase, companyDim.Name);
            DimensionAttribute sourceKey = this.FindAmoKeyAttribute(sourceDim);

            CubeDimension cubeDim;
            // The cube dimension is reused by name or added, with the database dimension's name as
            // both its name and ID.
            if (cube.Dimensions.ContainsName(companyDim.Name))
            {
                cubeDim = cube.Dimensions.GetByName(companyDim.Name);
            }
            else
            {
                cubeDim = cube.Dimensions.Add(sourceDim.ID, sourceDim.Name, sourceDim.Name);
            }
            MeasureGroupAttribute attr = measureGroup.Dimensions.Add(cubeDim.ID).Attributes.Add(sourceDim.KeyAttribute.ID);
            attr.Type = MeasureGroupAttributeType.Granularity;
            foreach (DataItem item in sourceKey.KeyColumns)
            {
                DataTable dsvTable = this.GetDSVTableByName(amoDatabase.DataSourceViews[0], factTable);
                DataColumn column;
                // For "dynamicsax", the second dot-separated part of each key column's source
                // string decides the fact column. If that part is "partition" (any case), the fact
                // table's Partition column is used; otherwise DataAreaID is.
                if(GlobalsRegistry.Product.Id == "dynamicsax")
                {
                    if(item.Source.ToString().Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries)[1].ToLower() == "partition")
                    {
                        column = this.GetDSVColumn(amoDatabase.DataSourceViews[0], dsvTable, "Partition");
                    }
                    else
                    {
                        column = this.GetDSVColumn(amoDatabase.DataSourceViews[0], dsvTable, "DataAreaID");
                    }
                }
                else
                {
                    // Other products use the company column named by the AddCompanyModifier
                    // template.
                    AddCompanyModifier modifier = new AddCompanyModifier();
                    column = this.GetDSVColumn(amoDatabase.DataSourceViews[0], dsvTable, modifier.GetCompanyColumnTemplate().Name);
                }

                DataItem keyDataItem = new DataItem(dsvTable.TableName, column.ColumnName, ErpDatabase.ConvertAttributeType(column.DataType));
                if (keyDataItem.DataType == OleDbType.WChar)
                    keyDataItem.DataSize = column.MaxLength;
                else
                    keyDataItem.DataSize = 0;
                attr.KeyColumns.Add(keyDataItem);
            }
        }

        /// <summary>
        /// Merges all cubes into a single larger
        /// master cube.
        /// </summary>
        /// <param name="amoDatabase"></param>
        private void MergeCubesToMasterCube(Database amoDatabase)
        {
            // The source cubes are copied to a list first because MergeCubes adds the new cube to
            // the same collection and the originals are removed afterwards.
            List<Cube> cubes = new List<Cube>();
            foreach (Cube cube in amoDatabase.Cubes)
            {
                cubes.Add(cube);
            }
            // Only the cubes in the list are removed, so the "Master" cube that MergeCubes added
            // stays, and one ExpandFull update sends the whole change.
            MergeCubes(amoDatabase, cubes, "Master");
            foreach (Cube cube in cubes)
            {
                amoDatabase.Cubes.Remove(cube);
            }
            amoDatabase.Update(UpdateOptions.ExpandFull);
        }

        private void MergeCubes(Database amoDatabase, List<Cube> cubes, string mergedCubeName)
        {
            // Renames of measures and calculations collect here across all inbound cubes. They
            // rewrite MDX and drill-through bindings and are finally handed to the repository.
            List<CubeElementRenameItem> renameItems = new List<CubeElementRenameItem>();

            // The merged cube is bound to the first DSV and added before the loop, so the
            // similarity searches below see everything merged so far.
            Cube targetCube = new Cube(mergedCubeName);
            targetCube.Source = new DataSourceViewBinding(amoDatabase.DataSourceViews[0].ID);
            amoDatabase.Cubes.Add(targetCube);

            //Merge cubes
            foreach (Cube inboundCube in cubes)
            {
                List<DoubleStringObject> newMeasureIDs = new List<DoubleStringObject>();

                MdxScript mdxScript2_0 = null;
                // The merged cube's script and first command are found or created on each pass,
                // and calculations from every inbound cube are appended to that command.
                if (targetCube.MdxScripts.Contains("MdxScript"))
                {
                    mdxScript2_0 = targetCube.MdxScripts["MdxScript"];
                }
                else
                {
                    mdxScript2_0 = targetCube.MdxScripts.Add();
                }
                Command command2_0 = null;
                if (mdxScript2_0.Commands.Count > 0)
                {
                    command2_0 = mdxScript2_0.Commands[0];
                }
                else
                {
                    command2_0 = new Command("CALCULATE;");
                    mdxScript2_0.Commands.Add(command2_0);
                }

                List<DimensionReplaceItem> dimensionItems = new List<DimensionReplaceItem>();
                // A cube dimension with the same name and the same database dimension ID is
                // treated as already present; any other cube dimension is cloned into the merged
                // cube.
                foreach (CubeDimension cd in inboundCube.Dimensions)
                {
                    CubeDimension cdClone = cd.Clone();
                    CubeDimension similarDim = this.FindSimilarCubeDimension(targetCube, cdClone);
                    if (similarDim == null)
                    {
                        targetCube.Dimensions.Add(cdClone);
                    }
                    else
                    {
                        dimensionItems.Add(new DimensionReplaceItem(cdClone, similarDim));
                    }
                }


                foreach (MeasureGroup mg in inboundCube.MeasureGroups)
                {
                    List<MeasureReplaceItem> measureItems = new List<MeasureReplaceItem>();
                    MeasureGroup mgClone = mg.Clone();
                    // Measure groups are matched by source: the same DbTableName for table-bound
                    // groups, or identical query text for query-bound groups.
                    MeasureGroup similarMeasureGroup = this.FindSimilarMeasureGroup(targetCube, mgClone, CubeElementSearchType.Source);
                    if (similarMeasureGroup == null)
                    {
                        //Conflicts with ID or Name must be resolved
                        MeasureGroup checkingConflictMG = this.FindSimilarMeasureGroup(targetCube, mgClone, CubeElementSearchType.ID);
                        if (checkingConflictMG == null)
                            checkingConflictMG = this.FindSimilarMeasureGroup(targetCube, mgClone, CubeElementSearchType.Name);
                        // A new group whose ID or name collides is renamed with the cube name,
                        // then a number. For example, "Sales" from cube "Finance" becomes "Sales
                        // Finance", then "Sales Finance 1", "Sales Finance 2", and so on while a
                        // clash remains.
                        if (checkingConflictMG != null)
                        {
                            string originalGroupName = mgClone.Name;
                            mgClone.ID = Microsoft.AnalysisServices.Utils.GetSyntacticallyValidID(mgClone.Name + " " + inboundCube.Name, typeof(MeasureGroup));
                            mgClone.Name = mgClone.Name + " " + inboundCube.Name;
                            int tellingNumber = 1;
                            while(this.FindSimilarMeasureGroup(targetCube, mgClone, CubeElementSearchType.ID) != null || this.FindSimilarMeasureGroup(targetCube, mgClone, CubeElementSearchType.Name) != null)
                            {
                                mgClone.ID = Microsoft.AnalysisServices.Utils.GetSyntacticallyValidID(originalGroupName + " " + inboundCube.Name + " " + tellingNumber.ToString(), typeof(MeasureGroup));
                                mgClone.Name = originalGroupName + " " + inboundCube.Name + " " + tellingNumber.ToString();
                                tellingNumber++;
                            }
                        }
                        foreach (AmoMeasures measure in mgClone.Measures)
                        {
                            // Display folders are prefixed with the source cube name: a null
                            // folder becomes "Finance", and "Amounts" becomes "Finance\Amounts".
                            measure.DisplayFolder = measure.DisplayFolder == null ? inboundCube.Name : inboundCube.Name + @"\" + measure.DisplayFolder;
                            AmoMeasures checkingMeasure = this.FindSimilarMeasure(targetCube, measure, CubeElementSearchType.ID);

                            //Check if calculations have conflicting names
                            this.FindSimilarCalculation(measure.Name, command2_0.Text);


                            // An ID clash gives the measure a new ID "<name> - <cube>". Its name
                            // gets the same suffix when it equals the clashing measure's name
                            // (ignoring case) or collides with another measure or calculation;
                            // each change is recorded as a rename.
                            if (checkingMeasure != null)
                            {
                                Measure measureClone = measure.Clone();
                                measureClone.ID = Microsoft.AnalysisServices.Utils.GetSyntacticallyValidID(measure.Name.ToString() + " - " + inboundCube.Name, typeof(Measure));
                                if (checkingMeasure.Name.Equals(measureClone.Name, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    measureClone.Name = measureClone.Name + " - " + inboundCube.Name;
                                }
                                else if (this.FindSimilarMeasure(targetCube, measureClone, CubeElementSearchType.Name) != null || this.FindSimilarCalculation(measureClone.Name, command2_0.Text))
                                {
                                    measureClone.Name = measureClone.Name + " - " + inboundCube.Name;
                                }
                                measureItems.Add(new MeasureReplaceItem(measure, measureClone));
                                renameItems.Add(new CubeElementRenameItem(inboundCube.Name, measure.Name, measureClone.Name, CubeElementRenameItem.CubeElementType.Measure));
                            }
                            else if (this.FindSimilarMeasure(targetCube, measure, CubeElementSearchType.Name) != null || this.FindSimilarCalculation(measure.Name, command2_0.Text))
                            {
                                Measure measureClone = measure.Clone();
                                measureClone.Name = measureClone.Name + " - " + inboundCube.Name;
                                measureItems.Add(new MeasureReplaceItem(measure, measureClone));
                                renameItems.Add(new CubeElementRenameItem(inboundCube.Name, measure.Name, measureClone.Name, CubeElementRenameItem.CubeElementType.Measure));
                            }
                        }

                        // The swaps are applied after the loop because the measure collection
                        // cannot change while it is being enumerated.
                        foreach (MeasureReplaceItem mri in measureItems)
                        {
                            mgClone.Measures.Remove(mri.ChangeFrom);
                            mgClone.Measures.Add(mri.ChangeTo);
                        }

                        targetCube.MeasureGroups.Add(mgClone);
                        // Records the inbound group ID against its new group, so calculation
                        // properties can be moved to the right group later.
                        this.AddUniqueMeasureGroupReplacement(newMeasureIDs, mg.ID, mgClone.ID);
                    }
                    else
                    {
                        //Add all measures into the existing measuregroup - this to try using a single measuregroup for all measures
                        foreach (AmoMeasures measure in mgClone.Measures)
                        {
                            AmoMeasures checkingMeasure = this.FindSimilarMeasure(similarMeasureGroup, measure, CubeElementSearchType.Source);
                            if (checkingMeasure == null)
                            {
                                //No conflicting name
                                Measure measureClone = measure.Clone();
                                measureClone.DisplayFolder = measureClone.DisplayFolder == null ? inboundCube.Name : inboundCube.Name + @"\" + measureClone.DisplayFolder;
                                // A second distinct count cannot share the group, so it goes into
                                // a copy of the group that holds only this measure. The copy
                                // starts with the matched group's ID and name, so the loop renames
                                // it at least once; for example, "Sales" from cube "Finance"
                                // becomes "Sales Finance 1".
                                if (measureClone.AggregateFunction == AggregationFunction.DistinctCount && this.MeasureGroupContainsDistinctCount(similarMeasureGroup))
                                {
                                    int tellingNumber = 1;

                                    MeasureGroup separatedMeasureGroup = similarMeasureGroup.Clone();
                                    separatedMeasureGroup.Measures.Clear();
                                    separatedMeasureGroup.Measures.Add(measureClone);

                                    while (this.FindSimilarMeasureGroup(targetCube, separatedMeasureGroup, CubeElementSearchType.ID) != null || this.FindSimilarMeasureGroup(targetCube, separatedMeasureGroup, CubeElementSearchType.Name) != null)
                                    {
                                        separatedMeasureGroup.ID = Microsoft.AnalysisServices.Utils.GetSyntacticallyValidID(similarMeasureGroup.Name + " " + inboundCube.Name + " " + tellingNumber.ToString(), typeof(MeasureGroup));
                                        separatedMeasureGroup.Name = similarMeasureGroup.Name + " " + inboundCube.Name + " " + tellingNumber.ToString();
                                        tellingNumber++;
                                    }

                                    targetCube.MeasureGroups.Add(separatedMeasureGroup);
                                    this.AddUniqueMeasureGroupReplacement(newMeasureIDs, mg.ID, separatedMeasureGroup.ID);
                                }
                                else
                                {
                                    similarMeasureGroup.Measures.Add(measureClone);
                                }
                            }
                            else
                            {
                                // When the same source already exists under another name, a rename
                                // is recorded so that calculations using the inbound name point at
                                // the existing measure.
                                if (!checkingMeasure.Name.Equals(measure.Name, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    //Same source & conflicting name handling
                                    //If destination name do not match source name then update  and also update measure name within calculations
                                    measureItems.Add(new MeasureReplaceItem(measure, checkingMeasure));
                                    renameItems.Add(new CubeElementRenameItem(inboundCube.Name, measure.Name, checkingMeasure.Name, CubeElementRenameItem.CubeElementType.Measure));
                                }
                            }
                        }
                        // The inbound group maps to the group it was folded into.
                        this.AddUniqueMeasureGroupReplacement(newMeasureIDs, mg.ID, similarMeasureGroup.ID);
                    }
                }

                //Process calculations from inbound cube with resolution for conflicts
                string script2_0 = inboundCube.MdxScripts.Contains("MdxScript") ? inboundCube.MdxScripts["MdxScript"].Commands[0].Text : "";
                if (script2_0 != "")
                {
                    int createMemberIndex = script2_0.IndexOf("CREATE MEMBER");
                    script2_0 = createMemberIndex >= 0 ? script2_0.Substring(createMemberIndex) : "";

                    // Each recorded measure rename, including those recorded for cubes merged
                    // earlier, is applied to bracketed references ignoring case. Regex.Escape and
                    // the "$" to "$$" doubling keep the names literal in the pattern and the
                    // replacement.
                    foreach (CubeElementRenameItem renameItem in renameItems)
                    {
                        if (renameItem.Type == CubeElementRenameItem.CubeElementType.Measure)
                        {
                            script2_0 = Regex.Replace(script2_0, "\\[" + Regex.Escape(renameItem.From) + "\\]", "[" + renameItem.To.Replace("$", "$$") + "]", RegexOptions.IgnoreCase);
                        }
                    }
                    // Each calculation is located by its CREATE MEMBER header; its original
                    // calculation property, matched by member reference ignoring case, supplies
                    // its folder and measure group.
                    foreach (CalculationExpression expression in this.ResolveCalculations(script2_0))
                    {
                        CalculationProperty calcProp = null;
                        foreach (CalculationProperty property in inboundCube.MdxScripts["MdxScript"].CalculationProperties)
                        {
                            if (property.CalculationReference.Equals("[MEASURES].[" + expression.Name + "]", StringComparison.InvariantCultureIgnoreCase))
                            {
                                calcProp = property;
                                break;
                            }
                        }

                        // A calculation whose name clashes with one already merged, or with a
                        // measure of the merged cube, is renamed "<name> - <cube>" in the text,
                        // the rename list and the expression itself.
                        if (this.FindSimilarCalculation(expression.Name, command2_0.Text) || this.FindSimilarMeasureByName(targetCube, expression.Name) != null)
                        {
                            script2_0 = Regex.Replace(script2_0, "\\[" + Regex.Escape(expression.Name) + "\\]", "[" + (expression.Name + " - " + inboundCube.Name).Replace("$", "$$") + "]", RegexOptions.IgnoreCase);
                            renameItems.Add(new CubeElementRenameItem(inboundCube.Name, expression.Name, expression.Name + " - " + inboundCube.Name, CubeElementRenameItem.CubeElementType.Calculation));
                            expression.Name = expression.Name + " - " + inboundCube.Name;
                        }

                        CalculationProperty calcPropNew = new CalculationProperty("[MEASURES].[" + expression.Name + "]", CalculationType.Member);

                        // The folder gets the same cube-name prefix as measures. The associated
                        // measure group is mapped through newMeasureIDs and becomes null when its
                        // group was never recorded.
                        if (calcProp != null)
                        {
                            calcPropNew.DisplayFolder = calcProp.DisplayFolder == null ? inboundCube.Name : inboundCube.Name + @"\" + calcProp.DisplayFolder;
                            calcPropNew.AssociatedMeasureGroupID = calcProp.AssociatedMeasureGroupID == null ? null : this.GetMeasureGroupReplacement(newMeasureIDs, calcProp.AssociatedMeasureGroupID);
                        }
                        else
                        {
                            calcPropNew.DisplayFolder = inboundCube.Name;
                        }

                        mdxScript2_0.CalculationProperties.Add(calcPropNew);
                    }
                    // The resolved statements of this cube are appended to the merged cube's first
                    // command.
                    command2_0.Text += script2_0;
                }

                foreach (Microsoft.AnalysisServices.Action act in inboundCube.Actions)
                {
                    // Only drill-through actions are carried over, each renamed "<action> -
                    // <cube>" with an ID built from "<action>(<cube>)".
                    if (act is DrillThroughAction)
                    {
                        DrillThroughAction dta = (DrillThroughAction)act;
                        DrillThroughAction dtaClone = new DrillThroughAction(act.Name + " - " + inboundCube.Name, Microsoft.AnalysisServices.Utils.GetSyntacticallyValidID((act.Name + "(" + inboundCube.Name + ")"), typeof(DrillThroughAction)));
                        dtaClone.Type = dta.Type;
                        dtaClone.TargetType = dta.TargetType;

                        foreach (Binding binding in dta.Columns)
                        {
                            // A measure binding is remapped when a rename recorded for this cube
                            // names the measure it points to. The old measure is found by its old
                            // name in the inbound cube, and the binding is redirected to the
                            // measure with the new name in the merged cube; any other binding is
                            // cloned.
                            if (binding is MeasureBinding)
                            {
                                bool foundMeasure = false;
                                foreach (CubeElementRenameItem renameItem in renameItems)
                                {
                                    if (renameItem.Cube == inboundCube.Name)
                                    {
                                        Measure oldMeasure = this.FindMeasureByName(inboundCube, renameItem.From);
                                        if (oldMeasure != null)
                                        {
                                            if (((MeasureBinding)binding).MeasureID == oldMeasure.ID)
                                            {
                                                dtaClone.Columns.Add((Binding)new MeasureBinding(this.FindMeasureByName(targetCube, renameItem.To).ID));
                                                foundMeasure = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (!foundMeasure)
                                {
                                    dtaClone.Columns.Add(binding.Clone());
                                }
                            }
                            else
                            {
                                dtaClone.Columns.Add(binding.Clone());
                            }
                        }

                        targetCube.Actions.Add(dtaClone);
                    }
                }
            }
            // The renames are kept in the repository after the merge, and one ExpandFull update
            // sends the merged cube.
            SDEModelRepository.Instance.CubeElementsForRenaming.AddRange(renameItems);
            amoDatabase.Update(UpdateOptions.ExpandFull);
        }

        private bool MeasureGroupContainsDistinctCount(MeasureGroup group)
        {
            bool foundDistinctCount = false;
            // True as soon as one measure in the group uses DistinctCount.
            foreach (AmoMeasures measure in group.Measures)
            {
                if (measure.AggregateFunction == AggregationFunction.DistinctCount)
                {
                    foundDistinctCount = true;
                    break;
                }
            }
            return foundDistinctCount;
        }

        private CubeDimension FindSimilarCubeDimension(Cube cube, CubeDimension dimension)
        {
            CubeDimension matchedDimension = null;
            foreach (CubeDimension cd in cube.Dimensions)
            {
                // Both the cube dimension name and the database dimension ID must match.
                if (cd.Name == dimension.Name && cd.DimensionID == dimension.DimensionID)
                {
                    matchedDimension = cd;
                    break;
                }
            }
            return matchedDimension;
        }

        private CubeDimension FindSimilarCubeDimensionBySharedID(Cube cube, CubeDimension dimension)
        {
            CubeDimension matchedDimension = null;
            foreach (CubeDimension cd in cube.Dimensions)
            {
                // Matches on the database dimension ID alone, ignoring the cube dimension name.
                if (cd.DimensionID == dimension.DimensionID)
                {
                    matchedDimension = cd;
                    break;
                }
            }
            return matchedDimension;
        }

        private AmoMeasures FindSimilarMeasure(Cube cube, AmoMeasures measure, CubeElementSearchType type)
        {
            AmoMeasures matchedMeasure = null;
            foreach (MeasureGroup mg in cube.MeasureGroups)
            {
                foreach (AmoMeasures m in mg.Measures)
                {
                    // Name compares ignoring case and ID compares exactly; with Source neither
                    // branch applies, so this overload then returns null.
                    if (type == CubeElementSearchType.Name)
                    {
                        if (m.Name.Equals(measure.Name, StringComparison.InvariantCultureIgnoreCase))
                        {
                            matchedMeasure = m;
                            break;
                        }
                    }
                    else if (type == CubeElementSearchType.ID)
                    {
                        if (m.ID == measure.ID)
                        {
                            matchedMeasure = m;
                            break;
                        }
                    }
                }
                if (matchedMeasure != null)
                    break;
            }
            return matchedMeasure;
        }

        private AmoMeasures FindSimilarMeasure(MeasureGroup group, AmoMeasures measure, CubeElementSearchType type)
        {
            AmoMeasures matchedMeasure = null;
            foreach (AmoMeasures m in group.Measures)
            {
                // The search type is not used here. A match needs column bindings on the same DSV
                // table and column with the same aggregate function, so row-bound measures never
                // match.
                if (m.Source.Source is ColumnBinding && measure.Source.Source is ColumnBinding)
                {
                    if (((ColumnBinding)m.Source.Source).TableID == ((ColumnBinding)measure.Source.Source).TableID && ((ColumnBinding)m.Source.Source).ColumnID == ((ColumnBinding)measure.Source.Source).ColumnID && m.AggregateFunction == measure.AggregateFunction)
                    {
                        matchedMeasure = m;
                        break;
                    }
                }
            }
            return matchedMeasure;
        }

        private AmoMeasures FindSimilarMeasureByName(Cube cube, string name)
        {
            AmoMeasures matchedMeasure = null;
            foreach (MeasureGroup mg in cube.MeasureGroups)
            {
                foreach (AmoMeasures m in mg.Measures)
                {
                    // Exact, case-sensitive name match, unlike the Name search in
                    // FindSimilarMeasure.
                    if (m.Name == name)
                    {
                        matchedMeasure = m;
                        break;
                    }
                }
                if (matchedMeasure != null)
                    break;
            }
            return matchedMeasure;
        }

        private AmoMeasures FindMeasureByID(Cube cube, string ID)
        {
            AmoMeasures matchedMeasure = null;
            foreach (MeasureGroup mg in cube.MeasureGroups)
            {
                foreach (AmoMeasures m in mg.Measures)
                {
                    // Exact ID match across all groups of the cube; null when absent.
                    if (m.ID == ID)
                    {
                        matchedMeasure = m;
                        break;
                    }
                }
                if (matchedMeasure != null)
                    break;
            }
            return matchedMeasure;
        }

        private AmoMeasures FindMeasureByName(Cube cube, string name)
        {
            AmoMeasures matchedMeasure = null;
            foreach (MeasureGroup mg in cube.MeasureGroups)
            {
                foreach (AmoMeasures m in mg.Measures)
                {
                    // Exact name match across all groups; returns the first hit.
                    if (m.Name == name)
                    {
                        matchedMeasure = m;
                        break;
                    }
                }
                if (matchedMeasure != null)
                    break;
            }
            return matchedMeasure;
        }

        private MeasureGroup FindSimilarMeasureGroup(Cube cube, MeasureGroup group, CubeElementSearchType type)
        {
            MeasureGroup matchedGroup = null;

            // The group's first partition must be table- or query-bound whatever the search type,
            // because this value is computed before the type is checked. Table sources compare by
            // DbTableName and query sources by their full query text.
            string compareSource = group.Partitions[0].Source is DsvTableBinding ? cube.DataSourceView.Schema.Tables[((DsvTableBinding)group.Partitions[0].Source).TableID].ExtendedProperties["DbTableName"].ToString() : ((Microsoft.AnalysisServices.QueryBinding)group.Partitions[0].Source).QueryDefinition;

            foreach (MeasureGroup mg in cube.MeasureGroups)
            {
                if (type == CubeElementSearchType.Source)
                {
                    string checkSource = mg.Partitions[0].Source is DsvTableBinding ? cube.DataSourceView.Schema.Tables[((DsvTableBinding)mg.Partitions[0].Source).TableID].ExtendedProperties["DbTableName"].ToString() : ((Microsoft.AnalysisServices.QueryBinding)mg.Partitions[0].Source).QueryDefinition;
                    if (checkSource == compareSource)
                    {
                        matchedGroup = mg;
                        break;
                    }
                }
                else if (type == CubeElementSearchType.ID)
                {
                    if (mg.ID == group.ID)
                    {
                        matchedGroup = mg;
                        break;
                    }
                }
                else
                {
                    if (mg.Name == group.Name)
                    {
                        matchedGroup = mg;
                        break;
                    }
                }
            }

            return matchedGroup;
        }

        private List<CalculationExpression> ResolveCalculations(string command)
        {
            List<CalculationExpression> expressions = new List<CalculationExpression>();

            // Splits on the exact, case-sensitive CREATE MEMBER header. A piece that contains "]"
            // gives its name (the text before the first "]") and gets the header restored in front
            // of it. For example, "...[MEASURES].[Margin] AS [A]-[B];" gives "Margin".
            foreach (string singleExpression in command.Split(new string[] { "CREATE MEMBER CURRENTCUBE.[MEASURES].[" }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Text before the first header that has no "]", such as a plain "CALCULATE;", is
                // dropped.
                if (singleExpression.Contains("]"))
                {
                    string name = singleExpression.Substring(0, singleExpression.IndexOf("]"));
                    string exp = "CREATE MEMBER CURRENTCUBE.[MEASURES].[" + singleExpression;
                    expressions.Add(new CalculationExpression(name, exp));
                }
            }

            return expressions;
        }

        private bool FindSimilarCalculation(string calculationName, string cubeCalculationScript)
        {
            bool foundConflict = false;

            foreach (CalculationExpression expression in this.ResolveCalculations(cubeCalculationScript))
            {
                // A clash is a calculation of the same name, ignoring case.
                if (expression.Name.Equals(calculationName, StringComparison.InvariantCultureIgnoreCase))
                {
                    foundConflict = true;
                    break;
                }
            }

            return foundConflict;
        }

        private bool DimensionContainsAttributeByName(Dimension dim, string attributeName)
        {
            bool foundAttribute = false;

            foreach (DimensionAttribute attr in dim.Attributes)
            {
                // Compares the name ignoring case; returns on the first match.
                if (attr.Name.Equals(attributeName, StringComparison.InvariantCultureIgnoreCase))
                {
                    foundAttribute = true;
                    break;
                }
            }

            return foundAttribute;
        }

        private void ConfigureAXSharedVirtualDimensions(Database amoDatabase)
        {
            // Runs only for "dynamicsax" when the company registry has a virtual company, and only
            // for shared dimensions flagged as AX shared that exist in the database.
            if (GlobalsRegistry.Product.Id == "dynamicsax" && CompanyRegistry.Instance.ContainsVirtualCompany())
            {
                DataSourceView dsv = amoDatabase.DataSourceViews[0];

                foreach (ExtensionSharedDimension esd in SDEModelRepository.Instance.SharedDimensions)
                {
                    if (esd.AXSharedDimension == true)
                    {
                        Dimension amoDim = amoDatabase.Dimensions.FindByName(esd.Name);
                        if (amoDim != null)
                        {
                            //Adjust DSV
                            foreach (DataRelation d in this.GetDSVRelationsFromDestination(dsv, esd.KeyAttributeTable.DSVTable.DBTableName))
                            {
                                List<DataColumn> cols = new List<DataColumn>();
                                List<DataColumn> relCols = new List<DataColumn>();
                                bool match = false;

                                // Column pairs other than DATAAREAID are kept by position. When a
                                // DATAAREAID child column was present, the relation is replaced by
                                // one with the same name on the remaining columns, and the DSV is
                                // then updated.
                                for (int i = 0; i < d.ChildColumns.Count(); i++)
                                {
                                    if (!d.ChildColumns[i].ColumnName.ToUpper().Equals("DATAAREAID", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        cols.Add(d.ChildColumns[i]);
                                        relCols.Add(d.ParentColumns[i]);
                                    }
                                    else
                                    {
                                        match = true;
                                    }
                                }

                                if (match == true)
                                {
                                    string relName = d.RelationName;
                                    dsv.Schema.Relations.Remove(d);
                                    DataRelation dNew = dsv.Schema.Relations.Add(relName, relCols.ToArray(), cols.ToArray(), false);
                                    dNew.ExtendedProperties.Add("IsLogical", true);
                                }
                            }

                            dsv.Update();

                            //Adjust Dimension
                            Dimension dimNew = amoDim.Clone();
                            // A copy of the dimension gets " aaaaaaaa" appended to its ID and name
                            // and loses any DATAAREAID key column on its key attribute.
                            dimNew.ID = amoDim.ID + " aaaaaaaa";
                            dimNew.Name = amoDim.Name + " aaaaaaaa";
                            DataItem rem = null;
                            foreach (DataItem d in dimNew.KeyAttribute.KeyColumns)
                            {
                                if (d.Source is ColumnBinding)
                                {
                                    if (((ColumnBinding)d.Source).ColumnID.ToUpper().Equals("DATAAREAID"))
                                    {
                                        rem = d;
                                    }
                                }
                            }
                            if (rem != null)
                            {
                                dimNew.KeyAttribute.KeyColumns.Remove(rem);
                            }
                            amoDatabase.Dimensions.Add(dimNew);

                            foreach (Cube c in amoDatabase.Cubes)
                            {
                                foreach (CubeDimension cd in c.Dimensions)
                                {
                                    // Every cube dimension using the original gets a suffixed
                                    // copy. Regular usages get a copy that points at it, keeping
                                    // only granularity attributes with their non-DATAAREAID
                                    // column-bound keys. Reference usages are repointed at the
                                    // copy directly.
                                    if (cd.DimensionID == amoDim.ID)
                                    {
                                        CubeDimension cdNew = cd.Clone();
                                        cdNew.ID = cd.ID + " aaaaaaaa";
                                        cdNew.Name = cd.Name + " aaaaaaaa";
                                        c.Dimensions.Add(cdNew);

                                        foreach (MeasureGroup mg in c.MeasureGroups)
                                        {
                                            foreach (MeasureGroupDimension mgd in mg.Dimensions)
                                            {
                                                if (mgd.CubeDimensionID == cd.ID)
                                                {
                                                    if (mgd.GetType().Name == "RegularMeasureGroupDimension")
                                                    {
                                                        RegularMeasureGroupDimension rmgd = (RegularMeasureGroupDimension)mgd;
                                                        RegularMeasureGroupDimension rmgdCopy = (RegularMeasureGroupDimension)mgd.Clone();
                                                        rmgdCopy.CubeDimensionID = cdNew.ID;
                                                        foreach (MeasureGroupAttribute mga in rmgd.Attributes)
                                                        {
                                                            if (mga.Type == MeasureGroupAttributeType.Granularity)
                                                            {
                                                                MeasureGroupAttribute mgaTest = mga.Clone();
                                                                mgaTest.KeyColumns.Clear();
                                                                foreach (DataItem di in mga.KeyColumns)
                                                                {
                                                                    if (di.Source is ColumnBinding && !((ColumnBinding)di.Source).ColumnID.ToUpper().Equals("DATAAREAID"))
                                                                    {
                                                                        mgaTest.KeyColumns.Add(di.Clone());
                                                                    }
                                                                }
                                                                rmgdCopy.Attributes.Add(mgaTest);
                                                            }
                                                        }

                                                        mg.Dimensions.Add(rmgdCopy);

                                                    }
                                                    else if (mgd.GetType().Name == "ReferenceMeasureGroupDimension")
                                                    {
                                                        ReferenceMeasureGroupDimension rmgd = (ReferenceMeasureGroupDimension)mgd;
                                                        rmgd.CubeDimensionID = cdNew.ID;
                                                    }

                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// How the merge searches compare cube elements: by name, by ID, or by source (table or
        /// query for groups, column and aggregate function for measures).
        /// </summary>
        private enum CubeElementSearchType
        {
            Name,
            ID,
            Source
        }

        /// <summary>
        /// One calculation cut from an MDX script: Name is the member name inside the brackets, and
        /// Expression is the full CREATE MEMBER text. MergeCubes changes Name when a calculation is
        /// renamed.
        /// </summary>
        private class CalculationExpression
        {
            public string Name;
            public string Expression;

            public CalculationExpression(string name, string expression)
            {
                this.Name = name;
                this.Expression = expression;
            }
        }

        /// <summary>
        /// Replacement item for dimensions.
        /// </summary>
        private class DimensionReplaceItem
        {
            public CubeDimension ChangeFrom;
            public CubeDimension ChangeTo;

            public DimensionReplaceItem(CubeDimension changeFrom, CubeDimension changeTo)
            {
                this.ChangeFrom = changeFrom;
                this.ChangeTo = changeTo;
            }
        }
        /// <summary>
        /// Replacement item for measures.
        /// </summary>
        private class MeasureReplaceItem
        {
            public AmoMeasures ChangeFrom;
            public AmoMeasures ChangeTo;

            public MeasureReplaceItem(AmoMeasures changeFrom, AmoMeasures changeTo)
            {
                this.ChangeFrom = changeFrom;
                this.ChangeTo = changeTo;
            }
        }
    }
}
