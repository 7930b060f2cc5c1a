/*
 * Loads an SSIS package from disk and edits it in memory before it is saved to the SSIS package
 * store. The single shared instance is filled by InitializeWrapper and then by Load, so those two
 * calls must come first. Load finds the named containers (Initialize, Transfers, Post Process,
 * Process Cubes) and keeps references to them, then walks each data flow backwards from its OLE DB
 * destinations to build pump chains. Other methods use those references to find SQL and custom
 * tasks. They rewrite truncate and business-area SQL, remove executables while reconnecting their
 * precedence constraints, and build OLE DB source-to-destination data flows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Globalization;

using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask;
using MELMETIX.SSIS.CustomTasks.QualityCheck;
using Accelerator.Core.Datawarehouse;


namespace Accelerator.Core.SSIS.Wrapper
{
    public class SsisPackageWrapper
    {
        #region Private Variables
        /// <summary>
        /// The one shared object; the private constructor means every caller reaches the same
        /// package state through Instance.
        /// </summary>
        private static SsisPackageWrapper instance;
        /// <summary>
        /// Package loaded by InitializeWrapper; Load, the lookup methods and
        /// ConfigureIncrementalTransfers all search or change this object.
        /// </summary>
        Package package;
        Microsoft.SqlServer.Dts.Runtime.Application ssisApplication;
        /// <summary>
        /// Top-level sequence named Initialize, found by Load; GetSqlTask and the task-list methods
        /// search it first.
        /// </summary>
        Sequence initialize;
        /// <summary>
        /// Data flow host whose destinations LoadPumps turns into pumps; it is found either inside
        /// the Transfer loop or at package level.
        /// </summary>
        TaskHost transfer;
        /// <summary>
        /// Stays as it was when the package folder has no Transfers.xml, so a second
        /// InitializeWrapper call keeps an earlier document.
        /// </summary>
        XmlDocument transferXml;
        /// <summary>
        /// Read from the product version directory rather than from the package folder.
        /// </summary>
        XmlDocument transferModifiersXml;
        /// <summary>
        /// Post Process sequence; Load dereferences it without a null check, so a package without
        /// it fails during Load.
        /// </summary>
        Sequence postProcess;
        Sequence processCubes;
        Sequence transfersSequence;
        ConnectionManager sourceConnection;
        ConnectionManager targetConnection;
        ConnectionManager targetConnectionNet;
        /// <summary>
        /// Create Generic Dimensions task, looked up only among the direct children of PostProcess.
        /// </summary>
        TaskHost createGenericDimensions;
        /// <summary>
        /// Truncate Generic Dimensions task, taken from the Initialize sequence.
        /// </summary>
        TaskHost truncateGenericDimensions;
        /// <summary>
        /// Delete task found inside the Incremental Update - Deletes loop.
        /// </summary>
        TaskHost deleteFromGenericDimension;
        /// <summary>
        /// Data flow that moves stage tables to final tables; ConfigureIncrementalTransfers
        /// rebuilds it and LoadInternalPumps reads its destinations.
        /// </summary>
        TaskHost incrementalMoveToFinal;

        /// <summary>
        /// Pumps from the main Transfer data flow, one per OLE DB destination whose table exists in
        /// the warehouse.
        /// </summary>
        List<SsisPump> pumps;
        /// <summary>
        /// Pumps built from the incremental stage-to-final data flow, kept apart so LoadPump knows
        /// which path collection to walk.
        /// </summary>
        List<SsisPump> internalPumps;

        /// <summary>
        /// ForEach loop named Transfer; its variable mappings and its precedence constraints are
        /// read by Load and GetPreTransferSQLTasks.
        /// </summary>
        ForEachLoop transferLoop;
        /// <summary>
        /// SQL task that updates incremental watermarks; Load copies its parameter bindings into
        /// the watermark parameter service.
        /// </summary>
        ExecuteSQLTask incUpdateWatermarks;
        ForEachLoop incrementalUpdateLoop;

        /// <summary>
        /// Names of packages saved to the server, without duplicates, in the order they were first
        /// saved.
        /// </summary>
        List<string> finalPackageNamesList;

        #endregion

        #region Constructors
        /// <summary>
        /// Private so that the static constructor is the only place an instance is created.
        /// </summary>
        SsisPackageWrapper()
        {
        }

        /// <summary>
        /// Runs once, before Instance is first read, so Instance is never null.
        /// </summary>
        static SsisPackageWrapper()
        {
            instance = new SsisPackageWrapper();
        }
        #endregion

        #region Public Properties
        public static SsisPackageWrapper Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Must run before Load, because it loads the package and creates the pump lists. Repeated
        /// calls replace the package and start with empty lists, dropping any pumps loaded earlier.
        /// </summary>
        public void InitializeWrapper( Microsoft.SqlServer.Dts.Runtime.Application app, string packagename )
        {
            ssisApplication = app;

            package = ssisApplication.LoadPackage( packagename, null );

            // Only the directory of the package path is used, to find the side files that sit next
            // to the package.
            FileInfo info = new FileInfo( packagename );
            // Transfers.xml is optional; when it is absent TransfersXml keeps its previous value,
            // which is null on the first call.
            if (File.Exists( Path.Combine( info.DirectoryName, "Transfers.xml" ) )){
                transferXml = new XmlDocument();
                transferXml.Load( Path.Combine( info.DirectoryName, "Transfers.xml" ) );
            }
            // The in-memory document is stored in the global registry instead of in this wrapper,
            // so other components read it from there.
            if (File.Exists( Path.Combine( info.DirectoryName, "inMemory.xml" ) )){
                GlobalsRegistry.Instance.InMemoryXml = new XmlDocument();
                GlobalsRegistry.Instance.InMemoryXml.Load( Path.Combine( info.DirectoryName, "inMemory.xml" ) );
            }

            // TransferModifiers.xml comes from the product version directory, not from the package
            // folder, and is also optional.
            if (File.Exists( Path.Combine( GlobalsRegistry.Product.VersionDirectory.FullName, "TransferModifiers.xml" ) )){
                transferModifiersXml = new XmlDocument();
                transferModifiersXml.Load( Path.Combine( GlobalsRegistry.Product.VersionDirectory.FullName, "TransferModifiers.xml" ) );
            }

            package.CreationDate = DateTime.Now;

            // Fresh lists are needed before Load, since LoadPumps and LoadInternalPumps add to
            // them without creating them.
            pumps = new List<SsisPump>();
            internalPumps = new List<SsisPump>();
            finalPackageNamesList = new List<string>();
        }

        public ConnectionManager TargetConnection
        {
            get { return targetConnection; }
            set { targetConnection = value; }
        }

        public ConnectionManager SourceConnection
        {
            get { return sourceConnection; }
            set { sourceConnection = value; }
        }

        public ConnectionManager TargetConnectionNET
        {
            get { return targetConnectionNet; }
            set { targetConnectionNet = value; }
        }

        public ForEachLoop IncrementalUpdateLoop
        {
            get { return incrementalUpdateLoop; }
            set { incrementalUpdateLoop = value; }
        }

        public ExecuteSQLTask IncUpdateWatermarks
        {
            get { return incUpdateWatermarks; }
            set { incUpdateWatermarks = value; }
        }

        public TaskHost IncrementalMoveToFinal
        {
            get { return incrementalMoveToFinal; }
            set { incrementalMoveToFinal = value; }
        }

        public ForEachLoop TransferLoop
        {
            get { return transferLoop; }
            set { transferLoop = value; }
        }

        public TaskHost CreateGenericDimensions
        {
            get { return createGenericDimensions; }
            set { createGenericDimensions = value; }
        }

        public TaskHost TruncateGenericDimensions
        {
            get { return truncateGenericDimensions; }
            set { truncateGenericDimensions = value; }
        }

        public TaskHost DeleteFromGenericDimension
        {
            get { return deleteFromGenericDimension; }
            set { deleteFromGenericDimension = value; }
        }

        public Package Package
        {
            get { return package; }
            set { package = value; }
        }

        public Microsoft.SqlServer.Dts.Runtime.Application SsisApplication
        {
            get { return ssisApplication; }
            set { ssisApplication = value; }
        }

        public Sequence Initialize
        {
            get { return initialize; }
            set { initialize = value; }
        }

        public TaskHost Transfer
        {
            get { return transfer; }
            set { transfer = value; }
        }

        public Sequence PostProcess
        {
            get { return postProcess; }
            set { postProcess = value; }
        }

        public Sequence ProcessCubes
        {
            get { return processCubes; }
            set { processCubes = value; }
        }

        public Sequence TransfersSequence
        {
            get { return transfersSequence; }
            set { transfersSequence = value; }
        }

        public List<SsisPump> Pumps
        {
            get { return pumps; }
            set { pumps = value; }
        }

        public XmlDocument TransfersXml
        {
            get { return transferXml; }
            set { transferXml = value; }
        }

        public XmlDocument TransferModifiersXml
        {
            get { return transferModifiersXml; }
            set { transferModifiersXml = value; }
        }

        public List<SsisPump> InternalPumps
        {
            get { return internalPumps; }
            set { internalPumps = value; }
        }

        /// <summary>
        /// Read-only view of the saved package names; entries are added only through
        /// AddtoFinalPackageNamesList.
        /// </summary>
        public List<string> FinalPackageNameList
        {
            get
            {
                return finalPackageNamesList;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Walks a container tree depth-first and changes every Execute SQL task in it. A task
        /// named Truncate tables keeps only the statements for tables that exist. Any other SQL
        /// task has the comments for business areas removed, and a task left empty is removed and
        /// its neighbours are linked. Sequences and ForEach loops are recursed with themselves as
        /// the container for their own constraints.
        /// </summary>
        public void ReplaceSqlInSqlTasks( Executables executables, IDTSSequence container )
        {
            // The children are copied into a list first because tasks may be removed from the
            // container while the loop runs, which would upset a live enumerator.
            List<Executable> executablesSnapshot = new List<Executable>();
            foreach (Executable item in executables){
                executablesSnapshot.Add( item );
            }
            List<Executable>.Enumerator executablesEnum = executablesSnapshot.GetEnumerator();
            while (executablesEnum.MoveNext()){
                Executable exec = executablesEnum.Current;

                if (exec is TaskHost && ( (TaskHost)exec ).InnerObject is ExecuteSQLTask){
                    TaskHost th = (TaskHost)exec;
                    ExecuteSQLTask execTask = (ExecuteSQLTask)th.InnerObject;

                    // The name must match exactly, including case.
                    if (th.Name == "Truncate tables"){
                        string sql = "";
                        // For example "truncate table A\ntruncate table B" splits into " A\n" and
                        // " B", giving table names A and B after trimming. The split is
                        // case-sensitive, so "TRUNCATE TABLE" text is not split.
                        string[] sqlSplit = execTask.SqlStatementSource.Split( new string[] { "truncate table" }, StringSplitOptions.RemoveEmptyEntries );
                        foreach (string t in sqlSplit){
                            string tableName = t.Trim();
                            tableName = tableName.Replace( "\n", "" );
                            // Statements for tables that are not base tables in the warehouse are
                            // dropped, so the task only truncates what exists.
                            if (DatawarehouseFactory.Instance.Datawarehouse.ExistsBaseTable( tableName )){
                                sql += "truncate table " + tableName + "\n";
                            }
                        }

                        // If no table exists the statement becomes an empty string but the task is
                        // kept.
                        execTask.SqlStatementSource = sql;
                    }
                    else{
                        string sql = execTask.SqlStatementSource;
                        // Strips the SQL sections marked for business areas, using the list of
                        // business area names from the registry.
                        sql = Data.SsisSqlHelper.Instance.RemoveBusinessAreaComments( sql, Registry.BusinessAreasRegistry.Instance.BusinessAreasAsStrings );
                        execTask.SqlStatementSource = sql;

                        // An empty statement means every section belonged to removed business
                        // areas, so the task is removed and the chain around it is closed.
                        if (string.IsNullOrEmpty( execTask.SqlStatementSource )){
                            // Change the precedence constraints
                            Executable precedence = null;
                            // Only the first constraint that leads into the task is used, so a
                            // task with several predecessors is relinked from one of them only.
                            foreach (PrecedenceConstraint pc in container.PrecedenceConstraints){
                                if (pc.ConstrainedExecutable == th){
                                    precedence = pc.PrecedenceExecutable;
                                    break;
                                }
                            }

                            // Likewise only the first successor is taken.
                            Executable constraint = null;
                            foreach (PrecedenceConstraint pc in container.PrecedenceConstraints){
                                if (pc.PrecedenceExecutable == th){
                                    constraint = pc.ConstrainedExecutable;
                                    break;
                                }
                            }

                            // Removed from the container passed in, which is the direct parent,
                            // since that parent also owns the constraints searched above.
                            container.Executables.Remove( exec );

                            // When the task sat at the start or end of a chain there is nothing to
                            // bridge, so no constraint is added.
                            if (precedence != null && constraint == null
                                || precedence == null && constraint != null){
                                // ignore
                            }
                            else if (precedence != null && constraint != null){
                                // Links the former predecessor straight to the former successor,
                                // so A→task→B becomes A→B.
                                container.PrecedenceConstraints.Add( precedence, constraint );
                            }
                        }
                    }
                }

                // A removed task is a TaskHost, so these container checks never see an executable
                // that was just removed.
                if (exec is Sequence){
                    ReplaceSqlInSqlTasks( ((Sequence)exec).Executables, ((Sequence)exec) );
                }

                if (exec is ForEachLoop){
                    ReplaceSqlInSqlTasks( ((ForEachLoop)exec).Executables, ((ForEachLoop)exec) );
                }
            }
        }
        /// <summary>
        /// Removes one executable and bridges its first predecessor to its first successor, using
        /// the same rules as the empty-SQL case in ReplaceSqlInSqlTasks. The executable must be a
        /// direct child of the given container.
        /// </summary>
        public void RemoveExecutableFromContainer(IDTSSequence container, Executable executable)
        {
            // Change the precedence constraints
            Executable precedence = null;
            foreach (PrecedenceConstraint pc in container.PrecedenceConstraints)
            {
                if (pc.ConstrainedExecutable == executable)
                {
                    precedence = pc.PrecedenceExecutable;
                    break;
                }
            }

            Executable constraint = null;
            foreach (PrecedenceConstraint pc in container.PrecedenceConstraints)
            {
                if (pc.PrecedenceExecutable == executable)
                {
                    constraint = pc.ConstrainedExecutable;
                    break;
                }
            }

            container.Executables.Remove(executable);

            if (precedence != null && constraint == null
                || precedence == null && constraint != null)
            {
                // ignore
            }
            else if (precedence != null && constraint != null)
            {
                container.PrecedenceConstraints.Add(precedence, constraint);
            }
        }

        /// <summary>
        /// Rewrites every Truncate tables task in the tree so that, during an incremental update,
        /// tables with an incremental transfer are truncated under their stage name. No executable
        /// is removed here, so the live enumerator is walked directly.
        /// </summary>
        public void ReplaceDynamicsAXIncrementalTables(Executables executables, IDTSSequence container)
        {
            ExecutableEnumerator executablesEnum = executables.GetEnumerator();
            while (executablesEnum.MoveNext()){
                Executable exec = executablesEnum.Current;

                if (exec is TaskHost && ( (TaskHost)exec ).InnerObject is ExecuteSQLTask){
                    TaskHost th = (TaskHost)exec;
                    ExecuteSQLTask execTask = (ExecuteSQLTask)th.InnerObject;
                  
                    // Other SQL tasks are left as they are; only the task with this exact name is
                    // rewritten.
                    if (th.Name == "Truncate tables"){
                        string sql = "";
                        string[] sqlSplit = execTask.SqlStatementSource.Split(new string[] { "truncate table" }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string t in sqlSplit){
                            string tableName = t.Trim();
                            tableName = tableName.Replace("\n", "");
                            // For example "truncate table CUSTTABLE" becomes "truncate table
                            // CUSTTABLE_Stage" when incremental update is on and the repository
                            // marks CUSTTABLE. Unlike ReplaceSqlInSqlTasks, table existence is not
                            // checked.
                            if (GlobalsRegistry.Instance.IncrementalUpdate && TransferModels.TransferModelRepository.Instance.AXIncrementalTransfer(tableName))
                                sql += "truncate table " + tableName + "_Stage\n";
                            else
                                sql += "truncate table " + tableName + "\n";
                        }

                        execTask.SqlStatementSource = sql;
                    }
                }

                if (exec is Sequence){
                    ReplaceDynamicsAXIncrementalTables(((Sequence)exec).Executables, ((Sequence)exec));
                }

                if (exec is ForEachLoop){
                    ReplaceDynamicsAXIncrementalTables(((ForEachLoop)exec).Executables, ((ForEachLoop)exec));
                }
            }
        }

        /// <summary>
        /// Depth-first search for a task host by ID through sequences and ForEach loops. It returns
        /// the first match or null. Containers are searched inside but their own IDs are not
        /// compared.
        /// </summary>
        public TaskHost FindTaskHostFromId( Executables executables, string id )
        {
            TaskHost th = null;
            ExecutableEnumerator executablesEnum = executables.GetEnumerator();
            while (executablesEnum.MoveNext()){
                Executable exec = executablesEnum.Current;

                // A task host that does not match ends its own step; only containers are searched
                // further.
                if (exec is TaskHost){
                    TaskHost execTask = (TaskHost)exec;
                    if (execTask.ID == id){
                        th = execTask;
                        break;
                    }
                    continue;
                }

                // A match found inside a child container stops the outer loop as well.
                if (exec is Sequence){
                   th = FindTaskHostFromId( ((Sequence)exec).Executables, id );
                   if (th != null) break;
                }

                if (exec is ForEachLoop){
                    th = FindTaskHostFromId( ((ForEachLoop)exec).Executables, id );
                    if (th != null) break;
                }
            }

            return th;
        }

        /// <summary>
        /// Rebuilds the stage-to-final data flow from scratch, with one OLE DB source and one
        /// destination per internal transformation. It does nothing when Load found no such task.
        /// Each pair reads the source table and fast-loads the target table, mapping columns by the
        /// transformation's column transfers.
        /// </summary>
        public void ConfigureIncrementalTransfers()
        {
            if(incrementalMoveToFinal != null){
                MainPipe dataFlow = (MainPipe)incrementalMoveToFinal.InnerObject;

                // Clear Source Destination paths
                dataFlow.PathCollection.RemoveAll();
                // Everything previously in the data flow is removed, so running this twice does
                // not leave duplicate components.
                dataFlow.ComponentMetaDataCollection.RemoveAll();

                // Each transformation adds two components and one path; an empty list leaves the
                // data flow empty.
                foreach(Accelerator.Core.SSIS.Model.ModelTransformation transformation in Accelerator.Core.SSIS.Repository.SsisTransformationRepository.Instance.InternalTransformations){
                    IDTSComponentMetaData90 source = dataFlow.ComponentMetaDataCollection.New();
                    // The version number in the class ID follows the platform version, 2005 giving
                    // .1 up to 2019 giving .7. An unlisted version leaves the class ID unset.
                    if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2005)
                        source.ComponentClassID = "DTSAdapter.OLEDBSource.1";
                    else if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2008)
                        source.ComponentClassID = "DTSAdapter.OLEDBSource.2";
                    else if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2012)
                        source.ComponentClassID = "DTSAdapter.OLEDBSource.3";
                    else if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2014)
                        source.ComponentClassID = "DTSAdapter.OLEDBSource.4";
                    else if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2016)
                        source.ComponentClassID = "DTSAdapter.OLEDBSource.5";
                    else if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2017)
                        source.ComponentClassID = "DTSAdapter.OLEDBSource.6";
                    else if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2019)
                        source.ComponentClassID = "DTSAdapter.OLEDBSource.7";

                    // ProvideComponentProperties creates the default properties that the
                    // SetComponentProperty calls below change.
                    CManagedComponentWrapper sourceWrapper = source.Instantiate();
                    sourceWrapper.ProvideComponentProperties();
                    // Validation against the table is turned off so the package still validates
                    // while the table is missing or differs.
                    source.ValidateExternalMetadata = false;
                    // A connection named Destination is preferred; otherwise the configured target
                    // connection name is used.
                    ConnectionManager targetSourceConnection = SSISWrapperFacade.Instance.GetConnection( "Destination", package );
                    if (targetSourceConnection == null)
                        targetSourceConnection = SSISWrapperFacade.Instance.GetConnection( GlobalsRegistry.Data.SsisTargetConnectionName, package );
                    // The component's first runtime connection is bound by ID and by the converted
                    // connection object, both of which the pipeline reads.
                    source.RuntimeConnectionCollection[0].ConnectionManagerID = targetSourceConnection.ID;
                    source.RuntimeConnectionCollection[0].ConnectionManager = DtsConvert.ToConnectionManager90(targetSourceConnection);
                    source.Name = transformation.TransformationName;

                    // The source reads the whole table by name in the dbo schema.
                    sourceWrapper.SetComponentProperty( "OpenRowset", "[dbo].[" + transformation.SourceTable.Name + "]" );

                    // The destination class ID follows the same version table as the source.
                    IDTSComponentMetaData90 destination = dataFlow.ComponentMetaDataCollection.New();
                    if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2005)
                        destination.ComponentClassID = "DTSAdapter.OLEDBDestination.1";
                    else if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2008)
                        destination.ComponentClassID = "DTSAdapter.OLEDBDestination.2";
                    else if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2012)
                        destination.ComponentClassID = "DTSAdapter.OLEDBDestination.3";
                    else if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2014)
                        destination.ComponentClassID = "DTSAdapter.OLEDBDestination.4";
                    else if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2016)
                        destination.ComponentClassID = "DTSAdapter.OLEDBDestination.5";
                    else if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2017)
                        destination.ComponentClassID = "DTSAdapter.OLEDBDestination.6";
                    else if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2019)
                        destination.ComponentClassID = "DTSAdapter.OLEDBDestination.7";
                    CManagedComponentWrapper destWrapper = destination.Instantiate();
                    destWrapper.ProvideComponentProperties();
                    // This local hides the targetConnection field, so the TargetConnection
                    // property is not changed here.
                    ConnectionManager targetConnection = SSISWrapperFacade.Instance.GetConnection( "Destination", package );
                    if (targetConnection == null)
                    {
                        targetConnection = SSISWrapperFacade.Instance.GetConnection( GlobalsRegistry.Data.SsisTargetConnectionName, package );
                        // On both branches the connection string is set to the data mart, so the
                        // destination always writes there.
                        targetConnection.ConnectionString = Registry.ConnectionStringRegistry.Instance.DataMartConnectionString;
                    }
                    else
                    {
                        targetConnection.ConnectionString = Registry.ConnectionStringRegistry.Instance.DataMartConnectionString;
                    }
                    
                    destination.RuntimeConnectionCollection[0].ConnectionManagerID = targetConnection.ID;
                    destination.RuntimeConnectionCollection[0].ConnectionManager = DtsConvert.ToConnectionManager90(targetConnection);
                    // With AccessMode 3 the destination uses the fast-load mode of the OLE DB
                    // destination.
                    destWrapper.SetComponentProperty( "OpenRowset",  "[dbo].[" + transformation.TargetTable.Name + "]" );
                    destWrapper.SetComponentProperty( "FastLoadKeepIdentity", false );
                    destWrapper.SetComponentProperty( "FastLoadKeepNulls", false );
                    destWrapper.SetComponentProperty( "AccessMode", 3 );
                    // Commits every 200000 rows instead of holding the whole load in one batch.
                    destWrapper.SetComponentProperty("FastLoadMaxInsertCommitSize", 200000);
                    // TABLOCK takes a table lock for the bulk insert.
                    destWrapper.SetComponentProperty("FastLoadOptions", "TABLOCK");
                    destination.Name = transformation.TargetTable.Name;

                    // The source's output columns are read from the table here, so they exist
                    // before the path is attached and can be passed on to the destination.
                    sourceWrapper.AcquireConnections( null );
                    sourceWrapper.ReinitializeMetaData();
                    sourceWrapper.ReleaseConnections();

                    // Attaching the path makes the source output columns appear as virtual input
                    // columns of the destination.
                    dataFlow.PathCollection.New().AttachPathAndPropagateNotifications( source.OutputCollection[0], destination.InputCollection[0] );

                    // Reinitializing the destination reads the target table and fills its external
                    // metadata columns, which the mapping loop below matches against.
                    destWrapper.AcquireConnections(null);
                    destWrapper.ReinitializeMetaData();

                    destWrapper.ReleaseConnections();

                    // The virtual input lists every upstream column; only the columns selected
                    // below become real input columns.
                    IDTSInput90 input = destination.InputCollection[0];
                    IDTSVirtualInput90 vInput = input.GetVirtualInput();
                    
                    string fromColName = String.Empty;

                    // Source columns not named in a column transfer stay unselected and are not
                    // loaded.
                    foreach (Accelerator.Core.SSIS.Model.ModelColumnTransformation trans in transformation.Transfers){
                        // Matching on the source column name is case-sensitive; selecting a column
                        // as read-only creates a matching input column.
                        foreach (IDTSVirtualInputColumn90 vColumn in vInput.VirtualInputColumnCollection){
                            fromColName = trans.FromColumn.Name;
                            if (trans.FromColumn.Name == vColumn.Name){
                                destWrapper.SetUsageType(input.ID, vInput, vColumn.LineageID, DTSUsageType.UT_READONLY);
                                break;
                            }
                        }
                        //Match input column to external metadata column
                        foreach (IDTSInputColumn90 inputColumn in input.InputColumnCollection){
                            // Only the input column created for this transfer is mapped.
                            if (inputColumn.Name != fromColName) continue;

                            // Target columns are matched without regard to case, so ToColumn
                            // "Name" maps to external column "NAME".
                            foreach (IDTSExternalMetadataColumn90 eColumn in input.ExternalMetadataColumnCollection){
                                if (String.Compare(eColumn.Name, trans.ToColumn.Name, true) == 0){
                                    inputColumn.ExternalMetadataColumnID = eColumn.ID;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a parameterised source query for one D365 table and then writes the transfer
        /// through WriteSimpleTableTransfer with fast load on. Rows are filtered by data area when
        /// the transformation is data-area specific and by partition otherwise.
        /// </summary>
        public void WriteSimpleTableTransferD365FOCloud( Package package, TaskHost dataFlowHost, Accelerator.Core.SSIS.Model.ModelTransformation transformation, bool fastLoad )
        {
            //sql command 
            string sql = "";
            // Picks the filter column: DataAreaID for data-area specific tables, Partition for all
            // others.
            string parameterLocation = transformation.d365FODataAreaSpecific == true ? "DataAreaID" : "Partition";

            // The DPARTITIONS table is filtered on PartitionKey; the check ignores case.
            if (transformation.TargetTable.Name.ToUpper() == "DPARTITIONS")
            {
                parameterLocation = "PartitionKey";
            }

                // Builds a bracketed column list, for example columns A and B give "[A],[B]".
                foreach (Accelerator.Core.SSIS.Model.ModelColumnTransformation trans in transformation.Transfers)
                {
                sql += String.IsNullOrEmpty(sql) ? "[" + trans.FromColumn.Name + "]" : ",[" + trans.FromColumn.Name + "]";
                }

            // With the example columns and source table T this gives "select [A],[B] from T where
            // ".
            sql = "select " + sql + " from " + transformation.SourceTable.Name + " where ";

            // The result is "select [A],[B] from T where [DataAreaID] = ?", with one positional
            // parameter.
            sql = sql + "[" + parameterLocation + "] = ?";

            
            // The parameter is bound to ParentDataAreaID or ParentPartitionID, chosen by the same
            // flag as the filter column; for DPARTITIONS the partition variable is used.
            Variable v = transformation.d365FODataAreaSpecific == true ? GetPackageVariableByName(package, "ParentDataAreaID") : GetPackageVariableByName(package, "ParentPartitionID");

            // Formats the parameter mapping as the quoted variable name, a comma, the variable ID
            // and a semicolon, with one entry for the single "?".
            String parameters = String.Format("\"{0}\",{1};", v.Name, v.ID);

            // The fast-load argument of this method is not passed on; the call always asks for
            // fast load.
            WriteSimpleTableTransfer(package, dataFlowHost, transformation, true, sql, parameters);

        }

        /// <summary>
        /// Linear search of the package's variables by exact, case-sensitive name; returns null
        /// when no variable has that name.
        /// </summary>
        private Variable GetPackageVariableByName( Package package, string variableName )
        {
            Variable variableToReturn = null;
            
            VariableEnumerator variableEnumerator = package.Variables.GetEnumerator();
            while (variableEnumerator.MoveNext())
            {
                Variable variable = variableEnumerator.Current;
                if (variable.Name == variableName)
                {
                    return variable;
                }
            }
            
            return variableToReturn;
        }

        /// <summary>
        /// Adds one OLE DB source and one OLE DB destination to an existing data flow, joins them
        /// and maps columns by the transformation's transfers. The source runs the given SQL with
        /// parameters, or reads the whole source table when the statement is null or empty.
        /// Existing components are kept, so each call adds one more pair.
        /// </summary>
        public void WriteSimpleTableTransfer(Package package, TaskHost dataFlowHost, Accelerator.Core.SSIS.Model.ModelTransformation transformation, bool fastLoad, string sourceSqlStatement, string parameters)
        {
            MainPipe dataFlow = (MainPipe)dataFlowHost.InnerObject;

            IDTSComponentMetaData90 source = dataFlow.ComponentMetaDataCollection.New();
            if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2005)
                source.ComponentClassID = "DTSAdapter.OLEDBSource.1";
            else if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2008)
                source.ComponentClassID = "DTSAdapter.OLEDBSource.2";
            else if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2012)
                source.ComponentClassID = "DTSAdapter.OLEDBSource.3";
            else if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2014)
                source.ComponentClassID = "DTSAdapter.OLEDBSource.4";
            else if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2016)
                source.ComponentClassID = "DTSAdapter.OLEDBSource.5";
            else if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2017)
                source.ComponentClassID = "DTSAdapter.OLEDBSource.6";
            else if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2019)
                source.ComponentClassID = "DTSAdapter.OLEDBSource.7";
            CManagedComponentWrapper sourceWrapper = source.Instantiate();
            sourceWrapper.ProvideComponentProperties();
            source.ValidateExternalMetadata = false;
            // Unlike ConfigureIncrementalTransfers, both ends use the connection returned by
            // CreateDestinationConnection for the configured target name.
            ConnectionManager targetSourceConnection = SSISWrapperFacade.Instance.CreateDestinationConnection(GlobalsRegistry.Data.SsisTargetConnectionName, package );
            source.RuntimeConnectionCollection[0].ConnectionManagerID = targetSourceConnection.ID;
            source.RuntimeConnectionCollection[0].ConnectionManager = DtsConvert.ToConnectionManager90(targetSourceConnection);
            source.Name = transformation.SourceTable.Name;
            
            // A statement switches the source to SQL command mode and binds the parameters;
            // without one the source reads the table by name.
            if(!String.IsNullOrEmpty(sourceSqlStatement))
            {
                sourceWrapper.SetComponentProperty( "SqlCommand", sourceSqlStatement );
                // Parameter mappings apply only in SQL command mode, so the access mode is set
                // before the mapping string.
                sourceWrapper.SetComponentProperty( "AccessMode", 2 ); //AccessMode.AM_SQLCOMMAND
                sourceWrapper.SetComponentProperty( "ParameterMapping", parameters );
            }
            else
                sourceWrapper.SetComponentProperty( "OpenRowset", "[dbo].[" + transformation.SourceTable.Name + "]" );  

            IDTSComponentMetaData90 destination = dataFlow.ComponentMetaDataCollection.New();
            if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2005)
                    destination.ComponentClassID = "DTSAdapter.OLEDBDestination.1";
            else if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2008)
                destination.ComponentClassID = "DTSAdapter.OLEDBDestination.2";
            else if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2012)
                destination.ComponentClassID = "DTSAdapter.OLEDBDestination.3";
            else if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2014)
                destination.ComponentClassID = "DTSAdapter.OLEDBDestination.4";
            else if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2016)
                destination.ComponentClassID = "DTSAdapter.OLEDBDestination.5";
            else if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2017)
                destination.ComponentClassID = "DTSAdapter.OLEDBDestination.6";
            else if (Registry.AcceleratorRegistry.Instance.PlatformVersion == Registry.SqlServerVersion.SqlServer2019)
                destination.ComponentClassID = "DTSAdapter.OLEDBDestination.7";
            CManagedComponentWrapper destWrapper = destination.Instantiate();
            destWrapper.ProvideComponentProperties();
            // This local hides the targetConnection field, so the property is left as it was.
            ConnectionManager targetConnection = SSISWrapperFacade.Instance.CreateDestinationConnection(GlobalsRegistry.Data.SsisTargetConnectionName , package );
            destination.RuntimeConnectionCollection[0].ConnectionManagerID = targetConnection.ID;
            destination.RuntimeConnectionCollection[0].ConnectionManager = DtsConvert.ToConnectionManager90(targetConnection);
            destWrapper.SetComponentProperty( "OpenRowset", "[dbo].[" + transformation.TargetTable.Name + "]" );
            // Fast load uses 200000-row commits and a table lock.
            if (fastLoad){
                destWrapper.SetComponentProperty( "FastLoadKeepIdentity", false );
                destWrapper.SetComponentProperty( "FastLoadKeepNulls", false );
                destWrapper.SetComponentProperty( "AccessMode", 3 );
                destWrapper.SetComponentProperty("FastLoadMaxInsertCommitSize", 200000);
                destWrapper.SetComponentProperty("FastLoadOptions", "TABLOCK");
            }
            else if (Registry.PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.SqlServer){
                destWrapper.SetComponentProperty( "FastLoadKeepIdentity", false );
                destWrapper.SetComponentProperty( "FastLoadKeepNulls", false );
                destWrapper.SetComponentProperty( "FastLoadMaxInsertCommitSize", 0 );
                destWrapper.SetComponentProperty( "AccessMode", 3 );
            }
            destination.Name = transformation.TargetTable.Name;

            // Source metadata must be read before the path is attached, so its columns flow to the
            // destination's virtual input.
            sourceWrapper.AcquireConnections(null);
            sourceWrapper.ReinitializeMetaData();
            sourceWrapper.ReleaseConnections();

            // Joins the first output of the source to the first input of the destination.
            dataFlow.PathCollection.New().AttachPathAndPropagateNotifications(source.OutputCollection[0], destination.InputCollection[0]);

            destWrapper.AcquireConnections( null );
            // Reads the target table's columns into external metadata, which the matching below
            // relies on.
            destWrapper.ReinitializeMetaData();

            destWrapper.ReleaseConnections();

            IDTSInput90 input = destination.InputCollection[0];
            IDTSVirtualInput90 vInput = input.GetVirtualInput();

            string fromColName = String.Empty;

            // Selects each transferred source column by exact name, then links its input column to
            // the target column whose name matches ToColumn in any case.
            foreach (Accelerator.Core.SSIS.Model.ModelColumnTransformation trans in transformation.Transfers){
                foreach (IDTSVirtualInputColumn90 vColumn in vInput.VirtualInputColumnCollection){
                    fromColName = trans.FromColumn.Name;
                    if (trans.FromColumn.Name == vColumn.Name){
                        destWrapper.SetUsageType(input.ID, vInput, vColumn.LineageID, DTSUsageType.UT_READONLY);
                        break;
                    }
                }
                //Match input column to external metadata column
                foreach (IDTSInputColumn90 inputColumn in input.InputColumnCollection){
                    if (inputColumn.Name != fromColName) continue;

                    foreach (IDTSExternalMetadataColumn90 eColumn in input.ExternalMetadataColumnCollection){
                        if (String.Compare(eColumn.Name, trans.ToColumn.Name, true) == 0){
                            inputColumn.ExternalMetadataColumnID = eColumn.ID;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the named containers and tasks in the loaded package and stores references to
        /// them, then fills the parameter, loop-variable and variable repositories and builds both
        /// pump lists. It must follow InitializeWrapper. It needs a Post Process sequence, and
        /// every child of Initialize must be a task host.
        /// </summary>
        public void Load()
        {
            try{
                ExecutableEnumerator parentExecutablesEnum = Package.Executables.GetEnumerator();
                while (parentExecutablesEnum.MoveNext()){
                    Executable exec = parentExecutablesEnum.Current;

                    if (exec is Sequence){
                        // Sequence names are compared without regard to case, but the task names
                        // inside them are compared exactly.
                        if (String.Compare( ( (Sequence)exec ).Name, "Initialize", true ) == 0){
                            Initialize = (Sequence)exec;
                            ExecutableEnumerator executablesEnum = ( (Sequence)exec ).Executables.GetEnumerator();
                            while (executablesEnum.MoveNext()){
                                Executable childExec = executablesEnum.Current;

                                // Every child of Initialize is cast to TaskHost, so a nested
                                // container there makes Load throw.
                                if (( (TaskHost)childExec ).Name == "Truncate Generic Dimensions"){
                                    TruncateGenericDimensions = (TaskHost)childExec;
                                    break;
                                }
                            }
                        }
                        else if (String.Compare( ( (Sequence)exec ).Name, "Post Process", true ) == 0
                                   || String.Compare( ( (Sequence)exec ).Name, "PostProcess", true ) == 0){
                            // Both "Post Process" and "PostProcess" are accepted as names.
                            PostProcess = (Sequence)exec;
                            
                            ExecutableEnumerator executablesEnum = ( (Sequence)exec ).Executables.GetEnumerator();
                            while (executablesEnum.MoveNext()){
                                Executable childExec = executablesEnum.Current;

                                // Inside the deletes loop every child is cast to TaskHost.
                                if (childExec is ForEachLoop && ( (ForEachLoop)childExec ).Name == "Incremental Update - Deletes"){
                                    IncrementalUpdateLoop = (ForEachLoop)childExec;
                                    ExecutableEnumerator executablesEnum2 = ( (ForEachLoop)childExec ).Executables.GetEnumerator();
                                    while (executablesEnum2.MoveNext()){
                                        Executable forLoopExec = executablesEnum2.Current;

                                        // No break here, so the last task with this name wins.
                                        if (( (TaskHost)forLoopExec ).Name == "Delete from Generic Dimension Relation tables"){
                                            DeleteFromGenericDimension = (TaskHost)forLoopExec;
                                        }
                                    }
                                }
                                else if (childExec is TaskHost && ( (TaskHost)childExec ).Name == "Incremental Update - Transfer Stage to Final tables"){
                                    // The stage-to-final data flow; when this task is absent,
                                    // ConfigureIncrementalTransfers and LoadInternalPumps do
                                    // nothing.
                                    incrementalMoveToFinal = (TaskHost)childExec;
                                }
                            }
                        }
                        else if (String.Compare( ( (Sequence)exec ).Name, "Process Cubes", true ) == 0){
                            // Only the reference is kept; nothing inside Process Cubes is
                            // searched.
                            ProcessCubes = (Sequence)exec;
                        }
                        else if (String.Compare( ( (Sequence)exec ).Name, "Transfers", true ) == 0){
                            // Inside the Transfers sequence only a ForEach loop named exactly
                            // Transfer is searched.
                            TransfersSequence = (Sequence)exec;
                            ExecutableEnumerator executablesEnum = ( (Sequence)exec ).Executables.GetEnumerator();
                            while (executablesEnum.MoveNext()){
                                Executable childExec = executablesEnum.Current;

                                // Every child of the Transfer loop is cast to TaskHost below.
                                if (childExec is ForEachLoop && ( (ForEachLoop)childExec ).Name == "Transfer"){
                                    TransferLoop = (ForEachLoop)childExec;
                                    ExecutableEnumerator executablesEnum2 = TransferLoop.Executables.GetEnumerator();
                                    while (executablesEnum2.MoveNext()){
                                        // A task whose name starts with Incremental Update is
                                        // assumed to be an Execute SQL task, since its inner
                                        // object is cast without a check.
                                        TaskHost forLoopExec = (TaskHost)executablesEnum2.Current;
                                        if (String.Compare( forLoopExec.Name, "Transfer all tables", true ) == 0){
                                            Transfer = forLoopExec;
                                        }

                                        // The prefix test ignores case under the invariant
                                        // culture.
                                        if (forLoopExec.Name.StartsWith( "Incremental Update", true, CultureInfo.InvariantCulture )){
                                            IncUpdateWatermarks = (ExecuteSQLTask)forLoopExec.InnerObject;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (exec is TaskHost){
                        TaskHost th = (TaskHost)exec;
                        // A top-level task named Transfer is also accepted as the main data flow;
                        // when both exist, whichever Load meets last is kept.
                        if (th.Name == "Transfer"){
                            Transfer = th;
                        }
                    }
                }

                // Searched separately, after the top-level scan, so PostProcess must already be
                // set; only direct children are checked.
                parentExecutablesEnum = PostProcess.Executables.GetEnumerator();
                while (parentExecutablesEnum.MoveNext()){
                    Executable exec = parentExecutablesEnum.Current;

                    if (exec is TaskHost && String.Compare(( (TaskHost)exec ).Name, "Create Generic Dimensions", true ) == 0){
                        CreateGenericDimensions = (TaskHost)exec;
                        break;
                    }
                }

                // Copies each parameter binding of the watermark task into the shared parameter
                // service for later rewriting.
                if (IncUpdateWatermarks != null){
                    foreach (IDTSParameterBinding parameter in IncUpdateWatermarks.ParameterBindings){
                        SsisParameterMapping mapping = new SsisParameterMapping();
                        mapping.VariableName = parameter.DtsVariableName;
                        mapping.DataType = parameter.DataType;
                        mapping.Direction = parameter.ParameterDirection;
                        mapping.ParameterName = (string)parameter.ParameterName;
                        SsisWatermarksParameterService.Instance.AddParameter( mapping );
                    }
                }

                // Copies each loop variable mapping, the variable name and its column index, into
                // the shared loop variable service.
                if (TransferLoop != null){
                    ForEachVariableMappingEnumerator vmEnum = TransferLoop.VariableMappings.GetEnumerator();
                    while (vmEnum.MoveNext()){
                        ForEachVariableMapping vm = vmEnum.Current;
                        SsisVariableMapping variableMapping = new SsisVariableMapping();
                        variableMapping.VariableName = vm.VariableName;
                        variableMapping.Index = vm.ValueIndex;
                        SsisTransferLoopVariableService.Instance.AddVariable( variableMapping );
                    }
                }

                // Only user variables are recorded; system variables are skipped.
                VariableEnumerator variableEnum = package.Variables.GetEnumerator();
                while (variableEnum.MoveNext()){
                    Variable variable = variableEnum.Current;
                    if (variable.SystemVariable == false){
                        Accelerator.Core.SSIS.SsisWriter.SsisVariable v = new Core.SSIS.SsisWriter.SsisVariable();
                        v.Name = variable.Name;
                        v.Value = variable.Value;
                        SsisVariableRepository.Instance.AddVarible( v );
                    }
                }
                // Pumps are loaded last, because they need Transfer and incrementalMoveToFinal,
                // which are set above.
                LoadPumps();
                LoadInternalPumps();
            }
            catch (Exception){
                throw;
            }
        }
        /// <summary>
        /// Builds pumps for the stage-to-final data flow in the same way LoadPumps does for
        /// Transfer, but it checks tables with ExistsTable and adds to internalPumps.
        /// </summary>
        public void LoadInternalPumps()
        {
            // Nothing is loaded when the package has no stage-to-final data flow.
            if (incrementalMoveToFinal == null) return;
            foreach (IDTSComponentMetaData90 metaData in ( (MainPipe)  incrementalMoveToFinal.InnerObject ).ComponentMetaDataCollection){
                if (metaData.ObjectType == DTSObjectType.OLEDBDestination){
                    SsisPump pump = new SsisPump();
                    pump.EndComponent = metaData;

                    // The OpenRowset value holds the bracketed target name, for example
                    // "[dbo].[Customers]".
                    string tableName = (string)metaData.CustomPropertyCollection["OpenRowset"].Value;
                    int pos = tableName.LastIndexOf("[");
                    // Takes the text after the last "[" and drops the final "]": for
                    // "[dbo].[Customers]" pos is 6, the length is 17, and Substring(7, 9) gives
                    // "Customers".
                    tableName = tableName.Substring( pos + 1, tableName.Length - pos - 2 );
                    // Destinations for tables that are not in the warehouse get no pump.
                    if (DatawarehouseFactory.Instance.Datawarehouse.ExistsTable( tableName )){
                        pump.Components.Add( metaData );
                        LoadPump( pump, true );
                        internalPumps.Add( pump );
                    }
                }
            }
        }

        /// <summary>
        /// Turns each OLE DB destination of the Transfer data flow into a pump, as long as its
        /// target table exists, and adds it to Pumps. It does nothing when Load found no Transfer
        /// task.
        /// </summary>
        protected void LoadPumps()
        {
            if(Transfer != null){
                foreach(IDTSComponentMetaData90 metaData in ((MainPipe) Transfer.InnerObject).ComponentMetaDataCollection){
                    if(metaData.ObjectType == DTSObjectType.OLEDBDestination){
                        SsisPump pump = new SsisPump();
                        pump.EndComponent = metaData;

                        string tableName = (string)metaData.CustomPropertyCollection["OpenRowset"].Value;
                        int pos = tableName.LastIndexOf("[");
                        tableName = tableName.Substring(pos+1, tableName.Length - pos - 2);
                        if (DatawarehouseFactory.Instance.Datawarehouse.ExistsTable(tableName))
                        {
                            pump.Components.Add(metaData);
                            LoadPump(pump, false);
                            Pumps.Add(pump);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks a pump backwards from its end component to its first component. Each step adds the
        /// upstream component to the front of pump.Components. The flag picks the data flow whose
        /// paths are searched.
        /// </summary>
        protected void LoadPump( SsisPump pump, bool internalPumps )
        {
            IDTSComponentMetaData90 endComponent = pump.EndComponent;
            // Ends only when a component with no incoming path is reached; components are matched
            // by name, so names must be unique in the data flow.
            while (pump.StartComponent == null){
                bool found = false;
                // For a component with several inputs, only the first matching path is followed.
                foreach (IDTSPath90 path in ((IDTSPipeline90)(internalPumps ? (MainPipe) incrementalMoveToFinal.InnerObject : (MainPipe) Transfer.InnerObject)).PathCollection){
                    // For example, with Source → Derived → Dest the list grows from [Dest] to
                    // [Derived, Dest] and then to [Source, Derived, Dest], and Source has no
                    // incoming path so it becomes StartComponent.
                    if (path.EndPoint.Component.Name == endComponent.Name){
                        endComponent = path.StartPoint.Component;
                        found = true;
                        break;
                    }
                }

                // The end component is already in the list from the caller, so only upstream
                // components are inserted here.
                if (found){
                    pump.Components.Insert( 0, endComponent );
                }
                else{
                    pump.StartComponent = endComponent;
                }
            }
        }

        public string GetStartTableForTransformation(string transformationName)
        {
            FindPump(transformationName);
            return "";
        }

        /// <summary>
        /// Returns the first pump whose start component has exactly this name, or null when none
        /// does; only Pumps is searched, not InternalPumps.
        /// </summary>
        private SsisPump FindPump( string name )
        {
            SsisPump foundPump = null;
            foreach (SsisPump pump in pumps){
                if (pump.StartComponent.Name == name){
                    foundPump = pump;
                    break;
                }
            }
            return foundPump;
        }

        /// <summary>
        /// Collects the Execute SQL tasks chained before the Transfer task inside the Transfer
        /// loop, nearest first. The result is empty when there is no Transfer loop.
        /// </summary>
        public List<ExecuteSQLTask> GetPreTransferSQLTasks()
        {
            List<ExecuteSQLTask> sqlTasks = new List<ExecuteSQLTask>();
            if(TransferLoop != null){
                TaskHost transferTask = Transfer;

                // The chain is followed in a single pass over the constraints, so a predecessor is
                // found only if its constraint comes after the one for the task it leads to.
                foreach (PrecedenceConstraint pc in TransferLoop.PrecedenceConstraints){
                    if(pc.ConstrainedExecutable is TaskHost && (TaskHost)pc.ConstrainedExecutable == transferTask){
                        // Each predecessor in the chain is cast to an Execute SQL task, so the
                        // chain must hold only such tasks.
                        sqlTasks.Add( (ExecuteSQLTask)( (TaskHost)pc.PrecedenceExecutable ).InnerObject );
                        transferTask = (TaskHost)pc.PrecedenceExecutable;
                    }
                }
            }
            return sqlTasks;
        }

        /// <summary>
        /// Finds an Execute SQL task by name, ignoring case, among the direct children of
        /// Initialize first and then of PostProcess. Returns null when neither holds one.
        /// </summary>
        public ExecuteSQLTask GetSqlTask( string Name )
        {
            ExecuteSQLTask foundSqlTask = null;
            // Every child of Initialize is cast to TaskHost.
            ExecutableEnumerator exec = Initialize.Executables.GetEnumerator();
            while (exec.MoveNext()){
                TaskHost task = (TaskHost)exec.Current;

                if (task.InnerObject is ExecuteSQLTask && String.Compare( task.Name, Name, true ) == 0){
                    foundSqlTask = (ExecuteSQLTask)task.InnerObject;
                    break;
                }
            }

            // PostProcess is searched only when Initialize has no match, so a name found in
            // Initialize wins.
            if (foundSqlTask == null){
                exec = PostProcess.Executables.GetEnumerator();
                while (exec.MoveNext()){
                    Executable task = exec.Current;

                    // ForEach loops in PostProcess are skipped, and their contents are not
                    // searched.
                    if (task is ForEachLoop){
                        continue;
                    }

                    TaskHost taskHost = (TaskHost)task;
                    if (taskHost.InnerObject is ExecuteSQLTask && String.Compare( taskHost.Name, Name, true ) == 0){
                        foundSqlTask = (ExecuteSQLTask)taskHost.InnerObject;
                        break;
                    }
                }
            }

            return foundSqlTask;
        }

        /// <summary>
        /// Same search as GetSqlTask, but returns the task host, so callers can reach its name,
        /// constraints or container.
        /// </summary>
        public TaskHost GetSqlTaskHost( string Name )
        {
            TaskHost foundSqlTask = null;
            ExecutableEnumerator exec = Initialize.Executables.GetEnumerator();
            while (exec.MoveNext()){
                TaskHost task = (TaskHost)exec.Current;

                if (task.InnerObject is ExecuteSQLTask && String.Compare( task.Name, Name, true ) == 0){
                    foundSqlTask = task;
                    break;
                }
            }

            if (foundSqlTask == null){
                exec = PostProcess.Executables.GetEnumerator();
                while (exec.MoveNext()){
                    Executable task = exec.Current;

                    if (task is ForEachLoop){
                        continue;
                    }

                    TaskHost taskHost = (TaskHost)task;
                    if (taskHost.InnerObject is ExecuteSQLTask && String.Compare( taskHost.Name, Name, true ) == 0){
                        foundSqlTask = taskHost;
                        break;
                    }
                }
            }

            return foundSqlTask;
        }

        /// <summary>
        /// Searches the direct task hosts of PostProcess for a quality check task with exactly this
        /// name. Returns null when there is none.
        /// </summary>
        public QualityCheckTask GetQualityTask( string name )
        {
            QualityCheckTask foundQualityTask = null;
            ExecutableEnumerator exec = PostProcess.Executables.GetEnumerator();
            while (exec.MoveNext()){
                Executable task = exec.Current;

                if (task is TaskHost){
                    TaskHost taskHost = (TaskHost)task;
                    // There is no break, so when several tasks share the name the last one is
                    // returned.
                    if (taskHost.InnerObject is QualityCheckTask && taskHost.Name == name){
                        foundQualityTask = (QualityCheckTask)taskHost.InnerObject;
                    }
                }
            }

            return foundQualityTask;
        }

        /// <summary>
        /// Returns the top-level sequence with exactly this name, or null. The package is reached
        /// through the facade's wrapper, and the last match wins.
        /// </summary>
        public Sequence GetSequence(string name)
        {
            Sequence found = null;
            ExecutableEnumerator exec = SSISWrapperFacade.Instance.PackageWrapper.Package.Executables.GetEnumerator();
            while (exec.MoveNext()){
                Executable task = exec.Current;
                if(task is Sequence && ((Sequence)task).Name ==  name)
                {
                    found = (Sequence)task;
                }
            }

            return found;
        }
        /// <summary>
        /// Returns the top-level task host with exactly this name, or null; nested executables are
        /// not searched and the last match wins.
        /// </summary>
        public TaskHost GetMainPipe(string name)
        {
            TaskHost found = null;
            ExecutableEnumerator exec = SSISWrapperFacade.Instance.PackageWrapper.Package.Executables.GetEnumerator();
            while (exec.MoveNext()){
                Executable task = exec.Current;
                if(task is TaskHost && ((TaskHost)task).Name == name){
                    found = (TaskHost)task;
                }
            }

            return found;
        }

        /// <summary>
        /// Gathers every quality check task that is a direct child of Initialize or PostProcess,
        /// Initialize first; tasks inside PostProcess loops are not included.
        /// </summary>
        public List<QualityCheckTask> GetQualityCheckTasks()
        {
            List<QualityCheckTask> tasks = new List<QualityCheckTask>();
            ExecutableEnumerator exec = Initialize.Executables.GetEnumerator();
            while (exec.MoveNext()){
                TaskHost task = (TaskHost)exec.Current;

                if (task.InnerObject is QualityCheckTask){
                    tasks.Add( (QualityCheckTask)task.InnerObject );
                }
            }

            exec = PostProcess.Executables.GetEnumerator();
            while (exec.MoveNext()){
                Executable task = exec.Current;

                if (task is ForEachLoop){
                    continue;
                }

                TaskHost taskHost = (TaskHost)task;
                if (taskHost.InnerObject is QualityCheckTask){
                    tasks.Add( (QualityCheckTask)taskHost.InnerObject );
                }
            }
            return tasks;
        }

        /// <summary>
        /// Gathers every period table task among the direct children of Initialize and PostProcess,
        /// in the same order and with the same loop skipping as GetQualityCheckTasks.
        /// </summary>
        public List<MELMETIX.SSIS.CustomTasks.PeriodTable.PeriodTableTask> GetPeriodTableTasks()
        {
            List<MELMETIX.SSIS.CustomTasks.PeriodTable.PeriodTableTask> tasks = new List<MELMETIX.SSIS.CustomTasks.PeriodTable.PeriodTableTask>();
            ExecutableEnumerator exec = Initialize.Executables.GetEnumerator();
            while (exec.MoveNext()){
                TaskHost task = (TaskHost)exec.Current;

                if (task.InnerObject is MELMETIX.SSIS.CustomTasks.PeriodTable.PeriodTableTask){
                    tasks.Add( (MELMETIX.SSIS.CustomTasks.PeriodTable.PeriodTableTask)task.InnerObject );
                }
            }

            exec = PostProcess.Executables.GetEnumerator();
            while (exec.MoveNext()){
                Executable task = exec.Current;

                if (task is ForEachLoop){
                    continue;
                }

                TaskHost taskHost = (TaskHost)task;
                if (taskHost.InnerObject is MELMETIX.SSIS.CustomTasks.PeriodTable.PeriodTableTask){
                    tasks.Add( (MELMETIX.SSIS.CustomTasks.PeriodTable.PeriodTableTask)taskHost.InnerObject );
                }
            }
            return tasks;
        }

        /// <summary>
        /// Returns at most two enumeration tasks: the first found in Initialize and the first found
        /// in PostProcess.
        /// </summary>
        public List<MELMETIX.SSIS.CustomTasks.Enumeration.EnumerationTask> GetEnumerationTasks()
        {
            List<MELMETIX.SSIS.CustomTasks.Enumeration.EnumerationTask> tasks = new List<MELMETIX.SSIS.CustomTasks.Enumeration.EnumerationTask>();
            ExecutableEnumerator exec = Initialize.Executables.GetEnumerator();
            while (exec.MoveNext()){
                TaskHost task = (TaskHost)exec.Current;

                if (task.InnerObject is MELMETIX.SSIS.CustomTasks.Enumeration.EnumerationTask){
                    tasks.Add( (MELMETIX.SSIS.CustomTasks.Enumeration.EnumerationTask)task.InnerObject );
                    // Stops at the first match, unlike the other task-list methods.
                    break;
                }
            }

            exec = PostProcess.Executables.GetEnumerator();
            while (exec.MoveNext()){
                Executable task = exec.Current;

                if (task is ForEachLoop){
                    continue;
                }

                TaskHost taskHost = (TaskHost)task;
                if (taskHost.InnerObject is MELMETIX.SSIS.CustomTasks.Enumeration.EnumerationTask){
                    tasks.Add( (MELMETIX.SSIS.CustomTasks.Enumeration.EnumerationTask)taskHost.InnerObject );
                    break;
                }
            }

            return tasks;
        }

        /// <summary>
        /// Returns the first executable constrained to run before the given one inside PostProcess,
        /// or null when it has no predecessor there.
        /// </summary>
        public Executable GetPreviousPostprocessExecutable( Microsoft.SqlServer.Dts.Runtime.Executable exec )
        {
            foreach (PrecedenceConstraint pc in postProcess.PrecedenceConstraints){
                if (pc.ConstrainedExecutable == exec){
                    return pc.PrecedenceExecutable;
                }
            }

            return null;
        }

        /// <summary>
        /// Creates a ForEach enumerator host of ADO or item type from the enumerators registered
        /// with the SSIS application. It writes the list of available enumerator names to the event
        /// log first. A matching enumerator must be installed, because forEachInfo stays null when
        /// none matches.
        /// </summary>
        public ForEachEnumeratorHost CreateForeachEnumeratorHost( ForeachType type )
        {
            // Collects one line per registered enumerator name, to be written to the event log.
            string message = "";
            if( SsisApplication == null)
            {
                LogToEventViewer("SSIS Application is null");
            } else if(SsisApplication.ForEachEnumeratorInfos== null) {
                LogToEventViewer("ForeachEnumeratorInfos is null");
            }
            else {
                foreach (ForEachEnumeratorInfo info in SsisApplication.ForEachEnumeratorInfos) {
                    message += "\n" + info.CreationName;
                }
            }
            
            ForEachEnumeratorInfo forEachInfo = null;
            // The first enumerator whose creation name contains the type's key, in any case, is
            // used.
            foreach (ForEachEnumeratorInfo info in SsisApplication.ForEachEnumeratorInfos){
                if ( ( type == ForeachType.ADO && info.CreationName.ToLower().Contains( "foreachadoenumerator" ) )
                  || ( type == ForeachType.Item && info.CreationName.ToLower().Contains( "foreachitemenumerator" ) ) ){
                    forEachInfo = info;
                    break;
                }
            }

            // The collected names are logged even when a match was found.
            LogToEventViewer(message);
            ForEachEnumeratorHost host = forEachInfo.CreateNew();
            // The host is marked as a collection enumerator before it is returned.
            host.CollectionEnumerator = true;
            return host;
        }

        /// <summary>
        /// Writes an information entry to the Application log under a fixed source, creating the
        /// source if needed. Any failure, such as lacking rights to create the source, is swallowed
        /// so logging never stops the caller.
        /// </summary>
        public void LogToEventViewer(string message)
        {
            try {
                string source = "Example Warehouse Loader";
                string log = "Application";
                // The source must exist before WriteEntry can use it.
                if (!EventLog.SourceExists( source )){
                    EventLog.CreateEventSource( source, log );
                }

                EventLog.WriteEntry( source, message, EventLogEntryType.Information );
            }catch{
                //Ignore
            }

        }

        /// <summary>
        /// Adds a package name unless it is already in the list; the comparison is exact and
        /// case-sensitive.
        /// </summary>
        public void AddtoFinalPackageNamesList(string packageName)
        {
            bool packageExist = false;
            foreach (string s in finalPackageNamesList)
            {
                if (s == packageName)
                {
                    packageExist = true;
                }
            }

            if(!packageExist)
            {
                finalPackageNamesList.Add(packageName);
            };

            
        }

        /// <summary>
        /// Saves the package to the File System folder of the local SSIS package store under the
        /// given name. It tries "localhost" first and then the machine name. Returns false after
        /// logging when both attempts fail, and records the name only on success.
        /// </summary>
        public bool SavePackageToServer( Package package, string name )
        {
            bool toReturn = true;
            package.LocaleID = CultureInfo.CurrentCulture.LCID;
            try{
                // The package is stored under the "File System\" root of the package store.
                ssisApplication.SaveToDtsServer( package, null, "File System\\" + name, "localhost" );
            }
            catch (Exception localHostException){
                try {
                    // Runs only when the localhost save threw; the first exception is not logged.
                    ssisApplication.SaveToDtsServer( package, null, "File System\\" + name, System.Environment.MachineName );
                }
                catch (Exception e){
                    // Only the second exception is logged, with the package name.
                    GlobalsRegistry.XmlLog.LogException("Error saving SSIS package " + name + ". ", e );
                    toReturn = false;
                }
            }

            // Names are recorded only for packages that were actually saved.
            if (toReturn)
                AddtoFinalPackageNamesList( name );
            
            return toReturn;
        }

        /// <summary>
        /// Loads a package from the File System folder of the local package store, trying
        /// "localhost" and then the machine name. Returns null after logging when both attempts
        /// fail.
        /// </summary>
        public Package LoadPackageFromServer( string name )
        {
            Package package = null;

            try{
                package = ssisApplication.LoadFromDtsServer( "File System\\" + name, "localhost", null );
            }
            catch (Exception localHostException){
                // Runs only when loading through localhost threw.
                try {
                    package = ssisApplication.LoadFromDtsServer( "File System\\" + name, System.Environment.MachineName, null );
                }
                catch (Exception e){
                    // Only the second failure is logged; the caller gets null and must check for
                    // it.
                    GlobalsRegistry.XmlLog.LogException("Error loading SSIS package " + name + ". ", e );
                    package = null;
                }
            }

            return package;
        }
        #endregion
    }
}
