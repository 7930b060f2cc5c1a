/*
 * Builds and reads SSIS package objects for a data transfer setup, and turns the package's data
 * pumps or XML transfer definitions into ModelTransformation lists. A single shared instance is
 * made in the static constructor, which loads the package file and fills the regular and internal
 * pump lists, except on the "InMemory" platform, where nothing is loaded. The connection helpers
 * mostly use a get-or-create pattern keyed on the connection manager name, so repeat calls reuse
 * an existing connection. Transformation requests go through GetAllTransformationsForBaseGeneric,
 * which picks pumps, TransfersXml or InMemoryXml as the source. CustomTransfersModification then
 * applies exclusions and, for the base list only, extra tables.
 */
namespace Accelerator.Core.SSIS.Wrapper
{
    using Accelerator.Core.Datawarehouse;
    using Accelerator.Core.DW;
    using Accelerator.Core.SSIS.Model;
    using Accelerator.Core.SSIS.SsisWriter;
    using Accelerator.Core.TransferModels;
    using Accelerator.ERP_Database.Specific;
    using Accelerator.Registry;
    using Accelerator.MELMETIX_Settings;
    using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
    using Microsoft.SqlServer.Dts.Runtime;
    using Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml;
    using MELMETIX.SSIS.CustomTasks.ConnectionDynamics365BC;
    using MELMETIX.SSIS.CustomTasks.ConnectionDynamics365FO;
    using MELMETIX.SSIS.CustomTasks.ConnectionDynamicsCRMOnline;
    using MELMETIX.SSIS.CustomTasks.ConnectionGoogleAnalytics;

    public class SSISWrapperFacade
    {
        #region Constructors (2)

        private SSISWrapperFacade()
        {
            // The pump lists must exist before LoadPackage runs, because LoadDataPumps and
            // LoadInternalDataPumps append to them during construction.
            this.dataPumps = new List<SsisDataPump>();
            this.internalDataPumps = new List<SsisDataPump>();
            this.transformations = new List<ModelTransformation>();

            // The package file is resolved through CascadingFolder, and its full path is passed on
            // to LoadPackage.
            string packageFilePath = CascadingFolder.Instance.GetFile("SSISPackage.dtsx").FullName;

            // Any load failure is shown to the user and rethrown; since this runs inside the
            // static constructor, the first access to Instance then fails with a
            // TypeInitializationException wrapping it.
            this.LoadPackage(packageFilePath);
        }

        /// <summary>
        /// Runs once, before the first use of the type, so every caller of Instance shares the one
        /// facade and the one loaded package.
        /// </summary>
        static SSISWrapperFacade()
        {
            instance = new SSISWrapperFacade();
        }

        #endregion Constructors

        #region Methods (28)

        /// <summary>
        /// Scans the package's connections in order and returns the first one whose name matches
        /// exactly (ordinal, case-sensitive), or null when none does.
        /// </summary>
        public ConnectionManager GetConnection(string name, Package package)
        {
            // Stays null unless a name matches, which is how callers tell that they must create
            // the connection.
            ConnectionManager connectionManager = null;
            foreach (ConnectionManager connection in package.Connections)
            {
                if (connection.Name == name)
                {
                    connectionManager = connection;
                    break;
                }
            }
            return connectionManager;
        }

        /// <summary>
        /// Get-or-create for the data mart OLE DB connection: a connection already present under
        /// this name is returned as is, and its connection string is not refreshed.
        /// </summary>
        public ConnectionManager CreateDestinationConnection(string name, Package package)
        {
            ConnectionManager connectionManager = this.GetConnection(name, package);
            if (connectionManager == null)
            {
                // "OLEDB" is the creation name SSIS uses to make an OLE DB connection manager; the
                // name is set after the string, once the object exists.
                connectionManager = package.Connections.Add("OLEDB");
                connectionManager.ConnectionString = ConnectionStringRegistry.Instance.DataMartConnectionString;
                connectionManager.Name = name;
            }
            return connectionManager;
        }

        /// <summary>
        /// Same get-or-create rule as the destination connection, but the string comes from the
        /// source system database held in GlobalsRegistry.Data.
        /// </summary>
        public ConnectionManager CreateSystemConnection(string name, Package package)
        {
            ConnectionManager connectionManager = this.GetConnection(name, package);
            if (connectionManager == null)
            {
                connectionManager = package.Connections.Add("OLEDB");
                connectionManager.ConnectionString = GlobalsRegistry.Data.SourceSystemDatabase.DatabaseConnectionString();
                connectionManager.Name = name;
            }
            return connectionManager;
        }

        /// <summary>
        /// ADO.NET variant of the destination connection; it uses the ".Net" form of the data mart
        /// connection string that the registry keeps for ADO.NET.
        /// </summary>
        public ConnectionManager CreateDestinationNETConnection(string name, Package package)
        {
            ConnectionManager connectionManager = this.GetConnection(name, package);
            if (connectionManager == null)
            {
                connectionManager = package.Connections.Add("ADO.NET:SQL");
                connectionManager.ConnectionString = ConnectionStringRegistry.Instance.DataMartConnectionStringNet;
                connectionManager.Name = name;
            }
            return connectionManager;
        }

        /// <summary>
        /// Prepares a log folder, adds a file connection for the log, switches package logging on
        /// and attaches a text file log provider that matches the platform version. File
        /// connections are always added, never looked up, so calling this twice on one package adds
        /// a second log connection.
        /// </summary>
        public ConnectionManager CreateLoggingConnection(Package package)
        {
            // The log folder is built as "<parent of the server data directory>\BIA\Logs", so it
            // sits beside the data directory and not inside it.
            DirectoryInfo loggingFolderParent = new DirectoryInfo(MELMETIXSuiteSettings.Instance.ANTServerDataDirectory.Parent.FullName + "\\BIA");
            DirectoryInfo loggingFolder = new DirectoryInfo(loggingFolderParent.FullName + "\\Logs");
            // The parent folder is checked and created first, then the Logs folder under it, so
            // both exist before the file connection points into them.
            if (loggingFolderParent.Exists == false)
            {
                loggingFolderParent.Create();
            }
            if (loggingFolder.Exists == false)
            {
                loggingFolder.Create();
            }


            // The connection is named "SSISLog.txt", but the file it points to is named after
            // SsisTargetPackageName with a ".txt" extension, so each target package writes its own
            // log file.
            ConnectionManager loggingConnectionManager = this.CreateFileConnection(package, "SSISLog.txt", loggingFolder + "\\" + GlobalsRegistry.Data.SsisTargetPackageName + ".txt");

            package.LoggingMode = DTSLoggingMode.Enabled;
            package.LoggingOptions.EventFilterKind = DTSEventFilterKind.Exclusion;
            package.LoggingOptions.EventFilter = new[] { "OnError", "OnTaskFailed" };

            // Each SqlServerVersion from SqlServer2005 to SqlServer2019 selects text file provider
            // suffix .1 to .7 in turn; any other version leaves logProvider null.
            LogProvider logProvider = null;
            if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2005)
            {
                logProvider = package.LogProviders.Add("DTS.LogProviderTextFile.1");
            }
            else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2008)
            {
                logProvider = package.LogProviders.Add("DTS.LogProviderTextFile.2");
            }
            else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2012)
            {
                logProvider = package.LogProviders.Add("DTS.LogProviderTextFile.3");
            }
            else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2014)
            {
                logProvider = package.LogProviders.Add("DTS.LogProviderTextFile.4");
            }
            else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2016)
            {
                logProvider = package.LogProviders.Add("DTS.LogProviderTextFile.5");
            }
            else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2017)
            {
                logProvider = package.LogProviders.Add("DTS.LogProviderTextFile.6");
            }
            else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2019)
            {
                logProvider = package.LogProviders.Add("DTS.LogProviderTextFile.7");
            }

            // With no matching provider, logging mode and the event filter are already set and the
            // file connection already added, but no provider is selected; the connection is still
            // returned.
            if (logProvider == null)
            {
                return loggingConnectionManager;
            }

            // A text file log provider finds its output through ConfigString, which holds the name
            // of the file connection manager created above.
            logProvider.ConfigString = loggingConnectionManager.Name;
            logProvider.Description = "Writes log entries for events to a CSV file";
            logProvider.Name = "SSISLog";

            package.LoggingOptions.SelectedLogProviders.Add(logProvider);

            return loggingConnectionManager;
        }

        /// <summary>
        /// Chooses how the source connection is built from the runtime type of the company's ERP
        /// database, checking the specific cloud types first and then the connection type name. The
        /// result is null when the database is none of the four types and its connection type is
        /// neither OleDbConnection nor OdbcConnection.
        /// </summary>
        public ConnectionManager CreateSourceConnection(TransferModel model, Package package)
        {
            ConnectionManager connectionManager = null;

            if (model.Company.ErpDatabase is ErpCrmCloudDatabase)
            {
                // The null connectionManager passed in is only a starting value; each helper
                // overwrites it with its own lookup.
                connectionManager = CreateCloudConnectionManager(model, package, connectionManager);
            }
            else if (model.Company.ErpDatabase is ErpD365FODatabase)
            {
                connectionManager = CreateD365FOConnectionManager(model, package, connectionManager);
            }
            else if (model.Company.ErpDatabase is ErpD365BCDatabase)
            {
                connectionManager = CreateD365BCConnectionManager(model, package, connectionManager);
            }
            else if (model.Company.ErpDatabase is ErpGoogleAnalyticsDatabase)
            {
                connectionManager = CreateGoogleConnectionManager(model, package, connectionManager);
            }
            else if (model.Company.ErpDatabase.ConnectionType.Name == "OleDbConnection")
            {
                // Looks first for a plain "Source" connection and then for "Source (<company
                // name>)", so one package can hold either a shared source or one per company.
                string name = "Source";

                connectionManager = GetConnection(name, package);

                if (connectionManager == null)
                {
                    name = name + " (" + model.Company.Name + ")";
                    connectionManager = GetConnection(name, package);

                    if (connectionManager == null)
                    {
                        // Nothing found under either name, so a new OLE DB connection is made from
                        // the company's ERP connection string.
                        connectionManager = package.Connections.Add("OLEDB");
                        connectionManager.ConnectionString = model.Company.ErpDatabase.DatabaseConnectionString();
                        
                        // The DynamicsGP writer keeps the single name "Source"; every other writer
                        // adds the company. For company "Alpha" that gives "Source (Alpha)".
                        if (PlatformRegistry.Instance.SsisWriterType == SsisWriterType.DynamicsGP)
                        {
                            connectionManager.Name = "Source";
                        }
                        else
                        {
                            connectionManager.Name = "Source" + " (" + model.Company.Name + ")";
                        }
                    }
                }
                else
                {
                    // A plain "Source" already exists: for writers other than DynamicsGP it is
                    // renamed to the company form, and in every case its connection string is set
                    // again from the current company. A connection found under the company name on
                    // the second lookup is returned unchanged.
                    if (PlatformRegistry.Instance.SsisWriterType != SsisWriterType.DynamicsGP)
                    {
                        name = name + " (" + model.Company.Name + ")";
                    }
                    connectionManager.Name = name;
                    connectionManager.ConnectionString = model.Company.ErpDatabase.DatabaseConnectionString();
                }
            }
            else if (model.Company.ErpDatabase.ConnectionType.Name == "OdbcConnection")
            {
                // ODBC sources are named by company Id and not company name: Id 7 gives "Source
                // (BA7)".
                int companyId = model.Company.Id;

                string sufix = "BA" + companyId.ToString();
                string connectionMangerName = "Source" + " (" + sufix + ")";

                // FindConnection returns the last connection with this name, not the first.
                connectionManager = FindConnection(connectionMangerName, package);
                if (connectionManager == null)
                {
                    connectionManager = package.Connections.Add("ADO.NET");
                    // The plain ERP connection string is used for product versions "4.00", "5.00"
                    // and "2009", or when either force flag is set; all other cases add the extra
                    // "Ole DB Services" setting.
                    if (GlobalsRegistry.Product.Version == "4.00" || GlobalsRegistry.Product.Version == "5.00" || GlobalsRegistry.Product.Version == "2009" || AcceleratorRegistry.Instance.ForceNODBC || AcceleratorRegistry.Instance.ForceDODBC)
                    {
                        connectionManager.ConnectionString = model.Company.ErpDatabase.DatabaseConnectionString();
                    }
                    else
                    {
                        connectionManager.ConnectionString = model.Company.ErpDatabase.DatabaseConnectionString() + ";Ole DB Services=-2";
                    }
                    // The qualifier is the assembly-qualified type name of the ODBC connection
                    // class, taken from the registered System.Data.Odbc provider factory.
                    string retType = DbProviderFactories.GetFactory("System.Data.Odbc").CreateConnection().GetType().AssemblyQualifiedName;

                    if (AcceleratorRegistry.Instance.PlatformVersion < SqlServerVersion.SqlServer2012)
                    {
                        retType = retType.Replace("4.0.0.0", "2.0.0.0");
                    }

                    connectionManager.SetQualifier(retType);
                    // The name matches the one used in the lookup above, so a later call for the
                    // same company finds and reuses this connection.
                    connectionManager.Name = "Source (" + sufix + ")";
                }
            }
            return connectionManager;
        }

        /// <summary>
        /// Source connection for an ErpCrmCloudDatabase, using the same two-step "Source" then
        /// "Source (&lt;company&gt;)" lookup as the OLE DB path. Only a newly created connection
        /// gets the server, user, password, organisation, URL and install mode; a found plain
        /// "Source" is renamed and its connection string reset.
        /// </summary>
        private ConnectionManager CreateCloudConnectionManager(TransferModel model, Package package, ConnectionManager connectionManager)
        {
            string name = "Source";

            connectionManager = GetConnection(name, package);
            if (connectionManager == null)
            {
                name = name + " (" + model.Company.Name + ")";
                connectionManager = GetConnection(name, package);
                if (connectionManager == null)
                {
                    // The creation name must give an inner object of type CRMConnect; any other
                    // type makes the cast below throw InvalidCastException.
                    connectionManager = package.Connections.Add("MELMETIX - Dynamics CRM Online");

                    ErpCrmCloudDatabase erpCloudDatabase = (ErpCrmCloudDatabase)model.Company.ErpDatabase;

                    MELMETIX.SSIS.CustomTasks.ConnectionDynamicsCRMOnline.CRMConnect ssisCloudInnerConnection = (MELMETIX.SSIS.CustomTasks.ConnectionDynamicsCRMOnline.CRMConnect)connectionManager.InnerObject;

                    ssisCloudInnerConnection.ServerName = erpCloudDatabase.ServerAddress;
                    ssisCloudInnerConnection.UserName = erpCloudDatabase.Username;
                    // The password goes in through SetEncryptedPassword and is not assigned as a
                    // plain property like the other settings.
                    ssisCloudInnerConnection.SetEncryptedPassword(erpCloudDatabase.Password);
                    ssisCloudInnerConnection.Organization = erpCloudDatabase.OrganisationId;
                    ssisCloudInnerConnection.Uri = erpCloudDatabase.Url;
                    ssisCloudInnerConnection.InstallMode = erpCloudDatabase.InstallMode;

                    connectionManager.Name = "Source" + " (" + model.Company.Name + ")";
                }
            }
            else
            {
                name = name + " (" + model.Company.Name + ")";
                connectionManager.Name = name;
                connectionManager.ConnectionString = model.Company.ErpDatabase.DatabaseConnectionString();
            }

            return connectionManager;
        }

        /// <summary>
        /// Source connection for an ErpD365FODatabase with the same two-step lookup. Unlike the
        /// cloud and OLE DB paths, a connection found under either name is returned untouched: it
        /// is neither renamed nor updated from the current company.
        /// </summary>
        private ConnectionManager CreateD365FOConnectionManager(TransferModel model, Package package, ConnectionManager connectionManager)
        {
            string name = "Source";

            connectionManager = GetConnection(name, package);
            if (connectionManager == null)
            {
                name = name + " (" + model.Company.Name + ")";
                connectionManager = GetConnection(name, package);
                if (connectionManager == null)
                {
                    connectionManager = package.Connections.Add("MELMETIX - Dynamics 365 FO");

                    ErpD365FODatabase erpD365FODatabase = (ErpD365FODatabase)model.Company.ErpDatabase;
                    // The inner object is cast to D365FOConnectionManager, so the creation name
                    // above must produce that type.
                    D365FOConnectionManager ssisCloudInnerConnection = (D365FOConnectionManager)connectionManager.InnerObject;

                    ssisCloudInnerConnection.Company = erpD365FODatabase.ConnectionDetails.Company;
                    ssisCloudInnerConnection.AosUri = erpD365FODatabase.ConnectionDetails.AosUri;
                    ssisCloudInnerConnection.AdResource = erpD365FODatabase.ConnectionDetails.AdResource;
                    ssisCloudInnerConnection.AdTenant = erpD365FODatabase.ConnectionDetails.AdTenant;
                    ssisCloudInnerConnection.AdClientAppId = erpD365FODatabase.ConnectionDetails.AdClientAppId;
                    ssisCloudInnerConnection.AdClientAppSecret = erpD365FODatabase.ConnectionDetails.AdClientAppSecret;
                    ssisCloudInnerConnection.AntServer = erpD365FODatabase.ConnectionDetails.AntServer;
                    // The batch size is a fixed value passed as a string, not read from the
                    // company's connection details.
                    ssisCloudInnerConnection.RecIdBatchSize = "30000";

                    connectionManager.Name = "Source" + " (" + model.Company.Name + ")";
                }
            }

            return connectionManager;
        }

        /// <summary>
        /// Source connection for an ErpD365BCDatabase; it mirrors the D365FO helper, so settings
        /// are copied only when a new connection is created, and a found connection is returned as
        /// is.
        /// </summary>
        private ConnectionManager CreateD365BCConnectionManager(TransferModel model, Package package, ConnectionManager connectionManager)
        {
            string name = "Source";

            connectionManager = GetConnection(name, package);
            if (connectionManager == null)
            {
                name = name + " (" + model.Company.Name + ")";
                connectionManager = GetConnection(name, package);
                if (connectionManager == null)
                {
                    connectionManager = package.Connections.Add("MELMETIX - Dynamics 365 BC");

                    ErpD365BCDatabase erpD365BCDatabase = (ErpD365BCDatabase)model.Company.ErpDatabase;
                    D365BCConnectionManager ssisCloudInnerConnection = (D365BCConnectionManager)connectionManager.InnerObject;
                    ssisCloudInnerConnection.Company = erpD365BCDatabase.ConnectionDetails.Company;
                    ssisCloudInnerConnection.AosUri = erpD365BCDatabase.ConnectionDetails.AosUri;
                    ssisCloudInnerConnection.Tenant = erpD365BCDatabase.ConnectionDetails.Tenant;
                    ssisCloudInnerConnection.Username = erpD365BCDatabase.ConnectionDetails.Username;
                    ssisCloudInnerConnection.Password = erpD365BCDatabase.ConnectionDetails.Password;
                    // Same fixed string batch size as the D365FO connection.
                    ssisCloudInnerConnection.RecIdBatchSize = "30000";
                    ssisCloudInnerConnection.MELMETIXServer = erpD365BCDatabase.ConnectionDetails.MELMETIXServer;
                    

                    connectionManager.Name = "Source" + " (" + model.Company.Name + ")";
                }
            }

            return connectionManager;
        }

        /// <summary>
        /// Source connection for an ErpGoogleAnalyticsDatabase. It only ever uses the plain name
        /// "Source", with no company suffix, so one such connection serves every company in the
        /// package.
        /// </summary>
        private ConnectionManager CreateGoogleConnectionManager(TransferModel model, Package package, ConnectionManager connectionManager)
        {
            string name = "Source";

            connectionManager = GetConnection(name, package);
            if (connectionManager == null)
            {
                connectionManager = GetConnection(name, package);
                if (connectionManager == null)
                {
                    connectionManager = package.Connections.Add("MELMETIX - Google Analytics");

                    // The name is set right after creation, before the inner object is set up.
                    connectionManager.Name = "Source";

                    ErpGoogleAnalyticsDatabase erpGoogleAnalyticsDatabase = (ErpGoogleAnalyticsDatabase)model.Company.ErpDatabase;
                    GAConnect ssisCloudInnerConnection = (GAConnect)connectionManager.InnerObject;
                    // The refresh token comes from the saved connection state of the database
                    // object, and the quota user from the model's company.
                    ssisCloudInnerConnection.RefreshToken = erpGoogleAnalyticsDatabase.GoogleConnection.state.RefreshToken;
                    ssisCloudInnerConnection.quotaUser = model.Company.GoogleQuotaUser;
                    string SelectedProfiles = "";
                    // SelectedProfiles is a comma-separated list of the Ids of every company in
                    // CompanyRegistry, not only the model's company: Ids 3 and 5 give "3,5". With
                    // no companies it stays an empty string.
                    foreach(var comp in CompanyRegistry.Instance.Companies)
                    {
                        if (SelectedProfiles != "")
                        {
                            SelectedProfiles += ",";
                        }
                        SelectedProfiles += comp.Id;
                    }
                    ssisCloudInnerConnection.SelectedProfiles = SelectedProfiles;
                }
            }

            return connectionManager;
        }

        /// <summary>
        /// Unlike GetConnection this loop does not stop at a match, so with duplicate names it
        /// returns the last matching connection; it returns null when none match.
        /// </summary>
        private ConnectionManager FindConnection(string name, Package package)
        {
            ConnectionManager connectionManager = null;
            foreach (ConnectionManager connection in package.Connections)
            {
                if (connection.Name == name)
                {
                    connectionManager = connection;
                }
            }
            return connectionManager;
        }

        /// <summary>
        /// Always adds a new FILE connection without checking the name, so callers decide whether a
        /// duplicate is acceptable.
        /// </summary>
        public ConnectionManager CreateFileConnection(Package package, string name, string path)
        {
            ConnectionManager connectionManager = package.Connections.Add("FILE");
            connectionManager.ConnectionString = path;
            connectionManager.Name = name;
            return connectionManager;
        }

        /// <summary>
        /// Get-or-create with a caller-supplied OLE DB string; when the name already exists, the
        /// given connectionString is ignored and the existing connection is kept.
        /// </summary>
        public ConnectionManager CreateSQLDataSourceConnection(Package package, string name, string connectionString)
        {
            ConnectionManager connectionManager = null;
            connectionManager = this.GetConnection(name, package);
            if (connectionManager == null)
            {
                connectionManager = package.Connections.Add("OLEDB");
                connectionManager.ConnectionString = connectionString;
                connectionManager.Name = name;
            }
            return connectionManager;
        }

        /// <summary>
        /// Turns every pre-transfer Execute SQL task the package wrapper reports into a
        /// PreTransferTask that holds the task's SQL text and its parameter bindings. Tasks and
        /// parameters keep their package order.
        /// </summary>
        public List<PreTransferTask> GetPreTransferTask()
        {
            List<PreTransferTask> list = new List<PreTransferTask>();

            List<ExecuteSQLTask> tasks = this.PackageWrapper.GetPreTransferSQLTasks();

            foreach (ExecuteSQLTask task in tasks)
            {
                PreTransferTask modelTask = new PreTransferTask();

                modelTask.Data = task.SqlStatementSource;

                foreach (IDTSParameterBinding p in task.ParameterBindings)
                {
                    PreTransferTaskParameter parameter = new PreTransferTaskParameter();

                    parameter.Name = p.ParameterName.ToString();
                    // The Id holds the bound SSIS variable name, while Name holds the parameter
                    // name as text.
                    parameter.Id = p.DtsVariableName;  
                    parameter.DataType = p.DataType;
                    parameter.ParameterSize = p.ParameterSize;
                    // Only Input counts as In; every other direction, ReturnValue included, is
                    // classed as Out and goes to OutParameters.
                    parameter.Direction = (p.ParameterDirection == ParameterDirections.Input) ? PreTransferParameterDirection.In : PreTransferParameterDirection.Out;

                    if (parameter.Direction == PreTransferParameterDirection.In)
                    {
                        modelTask.InParameters.Add(parameter);
                    }
                    else
                    {
                        modelTask.OutParameters.Add(parameter);
                    }
                }
                list.Add(modelTask);

            }

            return list;
        }

        

        /// <summary>
        /// Company transformations: built from the regular pumps (or the XML definitions), then
        /// modified with both exclusions and extra tables from the modifiers XML.
        /// </summary>
        public List<ModelTransformation> GetAllTransformationsForBase(AcceleratorCompany company)
        {
            List<ModelTransformation> toReturn = GetAllTransformationsForBaseGeneric(company, dataPumps, false);
            return CustomTransfersModification(true, toReturn);
        }

        /// <summary>
        /// Internal transformations use no company and the internal pumps, and get exclusions only;
        /// add is false, so extra tables are never appended here.
        /// </summary>
        public List<ModelTransformation> GetAllInternalTransformationsForBase()
        {
            List<ModelTransformation> toReturn = GetAllTransformationsForBaseGeneric(null, internalDataPumps, true);
            return CustomTransfersModification(false, toReturn);
        }

        /// <summary>
        /// Builds transformations from one of three sources. Pumps are used when neither
        /// TransfersXml nor InMemoryXml is set, or for internal pumps on any platform other than
        /// "InMemory". Otherwise TransfersXml is used if present, else InMemoryXml. Since these
        /// branches together cover every case, exactly one runs.
        /// </summary>
        private List<ModelTransformation> GetAllTransformationsForBaseGeneric(AcceleratorCompany company, List<SsisDataPump> dataPumps, bool internalPumps)
        {
            List<ModelTransformation> transformations = new List<ModelTransformation>();

            if ((this.PackageWrapper.TransfersXml == null && GlobalsRegistry.Instance.InMemoryXml == null) || (internalPumps == true && AcceleratorRegistry.Instance.PlatformName != "InMemory"))
            {
                foreach (SsisDataPump pump in dataPumps)
                {
                    ModelTransformation transformation = new ModelTransformation();

                    // The transformation is added to the list before it is filled; later steps
                    // change the same object through the reference.
                    transformations.Add(transformation);

                    transformation.TransformationName = pump.SourceName;

                    ModelTable sourceTable = new ModelTable();
                    // The source name is passed through RemoveSQLDelimiters, but the target name
                    // is used exactly as the pump gives it.
                    sourceTable.Name = pump.SourceTableName.RemoveSQLDelimiters();
                    transformation.SourceTable = sourceTable;

                    transformation.ParameterMappings = pump.sourceParameterMappings;

                    transformation.ConvertCustomProperties = pump.ConvertCustomProperties;

                    ModelTable targetTable = new ModelTable();
                    targetTable.Name = pump.TargetTableName;
                    transformation.TargetTable = targetTable;

                    //extract query from staticQuery component
                    string fromPart = pump.SourcePump.StartComponent.CustomPropertyCollection[@"SqlCommand"].Value.ToString();

                    //cleanup of query for safer processing
                    if (!string.IsNullOrEmpty(fromPart))
                        fromPart = fromPart.Replace("\n", " ");

                    //extract where clause from query
                    string where = "";
                    // Newlines were turned into spaces, so a WHERE on a new line still matches.
                    // The clause is the trimmed text after the last " WHERE": for "SELECT a FROM t
                    // WHERE b = ?" the result is "b = ?".
                    if (fromPart.ToUpper().Contains(" WHERE "))
                        where = fromPart.Substring(fromPart.ToUpper().LastIndexOf(" WHERE") + " WHERE".Length).Trim();

                    // When the pump has a query, its FROM tables are parsed out by SQLHelper; with
                    // no query the source table itself is the only FROM table. Under NAV data that
                    // name is first passed through MakeSafeName for the company.
                    if (!string.IsNullOrEmpty(fromPart))
                    {
                        SQLHelper sqlh = new SQLHelper(fromPart);
                        transformation.FromTables.AddRange(sqlh.FromTables);
                    }
                    else
                    {
                        if (GlobalsRegistry.Data is DynamicsNAVAcceleratorData)
                        {
                            DynamicsNAVAcceleratorData navData = (DynamicsNAVAcceleratorData)GlobalsRegistry.Data;
                            transformation.FromTables.Add(navData.MakeSafeName(transformation.SourceTable.Name, company, false));
                        }
                        else
                        {
                            transformation.FromTables.Add(transformation.SourceTable.Name);
                        }
                    }

                    SsisWhereParser sqlParser = new SsisWhereParser();
                    // An empty where string is passed on as is, and the parser decides what items,
                    // if any, it yields.
                    transformation.WhereItems = sqlParser.LoadWhereItems(where.Trim());

                    //Fix: When in NAV Native mode, and where has something like WHERE "Setup Status" = ?, we cannot use the ? here, as where != Source query!
                    int i = 0;
                    // The k-th parameterized where item takes the k-th parameter mapping's name:
                    // "a = ? AND b = ?" with mappings p1, p2 gives a = p1 and b = p2. There must
                    // be at least as many mappings as parameterized items.
                    foreach (ModelWhereItem item in transformation.WhereItems)
                    {
                        if (item.WhereType == WhereType.Parameterized)
                        {
                            item.ColumnValue = transformation.ParameterMappings[i].ParameterName;
                            i++;
                        }
                    }

                    // Each pump column transformation becomes a source-to-target column pair. Type
                    // details come from the end component's first input: its external metadata
                    // column with the same name as the target column.
                    foreach (SsisDataTransformation dT in pump.Transformations)
                    {

                        ModelColumn sourceColumn = new ModelColumn();
                        sourceColumn.Name = dT.SourceColumnName;

                        ModelDestinationColumn targetColumn = new ModelDestinationColumn();
                        targetColumn.Name = dT.TargetColumnName;

                        //find real data in external columns
                        foreach (IDTSExternalMetadataColumn90 ec in pump.SourcePump.EndComponent.InputCollection[0].ExternalMetadataColumnCollection)
                        {
                            if (ec.Name == targetColumn.Name)
                            {
                                // This branch uses ConvertToVirtualRuntimeDataType on the SSIS
                                // type, while the XML branches convert warehouse column types with
                                // ConvertToRuntimeDataType. When no external column matches, the
                                // type fields keep their defaults.
                                targetColumn.DataType = ErpDatabase.ConvertToVirtualRuntimeDataType(ec.DataType);
                                targetColumn.Length = ec.Length;
                                targetColumn.Precision = ec.Precision;
                                targetColumn.Scale = ec.Scale;
                                break;
                            }
                        }

                        ModelColumnTransformation columnTranformation = new ModelColumnTransformation();
                        columnTranformation.FromColumn = sourceColumn;
                        columnTranformation.ToColumn = targetColumn;
                        transformation.Transfers.Add(columnTranformation);
                    }
                }
            }
            else if (this.PackageWrapper.TransfersXml != null)
            {

                // Each tables/table node becomes a transformation only when the warehouse already
                // has a table of that name; other tables are skipped silently.
                foreach (XmlNode table in PackageWrapper.TransfersXml.SelectNodes("tables/table"))
                {
                    if (DatawarehouseFactory.Instance.Datawarehouse.ExistsTable(table.Attributes["name"].Value.ToString()))
                    {
                        ModelTransformation transformation = new ModelTransformation();

                        transformations.Add(transformation);

                        // Table "Sales" gives "SalesQuery", made unique against the list. The new
                        // transformation is already in the list, but its name is still unset, so
                        // it never collides with itself.
                        transformation.TransformationName = TransformationSafeName(transformations, table.Attributes["name"].Value.ToString() + "Query");

                        ModelTable sourceTable = new ModelTable();
                        // Without a sourcename attribute the source table is "<name>Query", so
                        // "Sales" reads from "SalesQuery" and writes to "Sales".
                        sourceTable.Name = table.Attributes["sourcename"] == null ? table.Attributes["name"].Value.ToString() + "Query" : table.Attributes["sourcename"].Value.ToString();
                        transformation.SourceTable = sourceTable;

                        ModelTable targetTable = new ModelTable();
                        targetTable.Name = table.Attributes["name"].Value.ToString();
                        transformation.TargetTable = targetTable;

                        transformation.FromTables.Add(sourceTable.Name);  

                        foreach(XmlNode column in table.SelectNodes("column"))
                        {
                            ModelColumn modelSourceColumn = new ModelColumn();
                            // The source column comes from the GoogleName attribute and is null
                            // when that is absent; DbName is required and names the warehouse
                            // column.
                            modelSourceColumn.Name = column.Attributes["GoogleName"] == null ? null : column.Attributes["GoogleName"].Value.ToString();

                            ModelDestinationColumn modelDestinationColumn = new ModelDestinationColumn();
                            modelDestinationColumn.Name = column.Attributes["DbName"].Value.ToString();

                            // The target table is looked up again for each column. Missing tables
                            // or columns leave type details at their defaults, and null length,
                            // precision or scale become 0.
                            IDWTable targetTbl = DatawarehouseFactory.Instance.Datawarehouse.FindTable(targetTable.Name);
                            if (targetTbl != null)
                            {
                                IDWColumn destinationColumn = targetTbl.FindColumn(modelDestinationColumn.Name);
                                if (destinationColumn != null)
                                {
                                    modelDestinationColumn.DataType = ErpDatabase.ConvertToRuntimeDataType(destinationColumn.DataType);
                                    modelDestinationColumn.Length = destinationColumn.Length == null ? 0 : (int)destinationColumn.Length;
                                    modelDestinationColumn.Precision = destinationColumn.Precision == null ? 0 : (int)destinationColumn.Precision;
                                    modelDestinationColumn.Scale = destinationColumn.Scale == null ? 0 : (int)destinationColumn.Scale;
                                }
                            }

                            ModelColumnTransformation columnTranformation = new ModelColumnTransformation();
                            // The optional "type" attribute sets the column role through
                            // GetModelColumnType; a missing attribute gives None.
                            columnTranformation.Type = GetModelColumnType(column.Attributes["type"] == null ? null : column.Attributes["type"].Value.ToString());
                            columnTranformation.FromColumn = modelSourceColumn;
                            columnTranformation.ToColumn = modelDestinationColumn;
                            transformation.Transfers.Add(columnTranformation);
                        }
                        // Each variables/variable node becomes a parameterized "=" where item: the
                        // column named by "name", bound to the SSIS variable named by
                        // "ssisvariable".
                        XmlNode variablesNode = table.SelectSingleNode("variables");
                        if(variablesNode != null)
                        {
                            List<ModelWhereItem> watermarkVariables = new List<ModelWhereItem>();
                            foreach (XmlNode variable in variablesNode.SelectNodes("variable"))
                            {
                                ModelWhereItem whereItem = new ModelWhereItem();

                                whereItem.WhereType = WhereType.Parameterized;
                                whereItem.ColumnOperator = "=";
                                whereItem.ColumnName = variable.Attributes["name"].Value.ToString();
                                whereItem.ColumnValue = variable.Attributes["ssisvariable"].Value.ToString();

                                watermarkVariables.Add(whereItem);
                            }
                            transformation.WhereItems.AddRange(watermarkVariables);
                        }
                    }

                }

                
            }
            else if(GlobalsRegistry.Instance.InMemoryXml != null)
            {
                // The InMemory model keeps internal and source transfers under separate nodes, and
                // internalPumps picks which list is read.
                XmlNodeList tables;
                if(internalPumps)
                {
                    tables = GlobalsRegistry.Instance.InMemoryXml.SelectNodes("inMemoryModel/etl/transfers/internaltransfers/transfer");
                }
                else
                {
                    tables = GlobalsRegistry.Instance.InMemoryXml.SelectNodes("inMemoryModel/etl/transfers/sourcetransfers/transfer");
                }

                foreach (XmlNode table in tables)
                {
                    if (DatawarehouseFactory.Instance.Datawarehouse.ExistsTable(table.Attributes["destination"].Value.ToString()))
                    {
                        ModelTransformation transformation = new ModelTransformation();

                        transformations.Add(transformation);

                        // The name uses the source attribute when present, else the destination:
                        // source "Orders" gives "OrdersQuery" and source table "Orders"; with only
                        // destination "Fact", both become "FactQuery".
                        transformation.TransformationName = TransformationSafeName(transformations, (table.Attributes["source"] == null ? table.Attributes["destination"].Value.ToString() : table.Attributes["source"].Value.ToString()) + "Query");

                        ModelTable sourceTable = new ModelTable();
                        sourceTable.Name = table.Attributes["source"] == null ? table.Attributes["destination"].Value.ToString() + "Query" : table.Attributes["source"].Value.ToString();
                        transformation.SourceTable = sourceTable;

                        ModelTable targetTable = new ModelTable();
                        targetTable.Name = table.Attributes["destination"].Value.ToString();
                        transformation.TargetTable = targetTable;

                        transformation.FromTables.Add(sourceTable.Name);

                        // Columns map the source attribute (null if absent) to the destination
                        // attribute. Type details come from the warehouse column as in the
                        // TransfersXml branch, but no column role is set.
                        foreach (XmlNode column in table.SelectNodes("columns/column"))
                        {
                            ModelColumn modelSourceColumn = new ModelColumn();
                            modelSourceColumn.Name = column.Attributes["source"] == null ? null : column.Attributes["source"].Value.ToString();

                            ModelDestinationColumn modelDestinationColumn = new ModelDestinationColumn();
                            modelDestinationColumn.Name = column.Attributes["destination"].Value.ToString();

                            IDWTable targetTbl = DatawarehouseFactory.Instance.Datawarehouse.FindTable(targetTable.Name);
                            if (targetTbl != null)
                            {
                                IDWColumn destinationColumn = targetTbl.FindColumn(modelDestinationColumn.Name);
                                if (destinationColumn != null)
                                {
                                    modelDestinationColumn.DataType = ErpDatabase.ConvertToRuntimeDataType(destinationColumn.DataType);
                                    modelDestinationColumn.Length = destinationColumn.Length == null ? 0 : (int)destinationColumn.Length;
                                    modelDestinationColumn.Precision = destinationColumn.Precision == null ? 0 : (int)destinationColumn.Precision;
                                    modelDestinationColumn.Scale = destinationColumn.Scale == null ? 0 : (int)destinationColumn.Scale;
                                }
                            }

                            ModelColumnTransformation columnTranformation = new ModelColumnTransformation();
                            columnTranformation.FromColumn = modelSourceColumn;
                            columnTranformation.ToColumn = modelDestinationColumn;
                            transformation.Transfers.Add(columnTranformation);
                        }

                        // Where items here are fixed values taken from the operator, column and
                        // value attributes, unlike the parameterized items of the other branches.
                        foreach (XmlNode whereItemNode in table.SelectNodes("whereitems/whereitem"))
                        {
                            ModelWhereItem whereitem = new ModelWhereItem();
                            whereitem.WhereType = WhereType.FixedValue;
                            whereitem.ColumnOperator = whereItemNode.Attributes["operator"].Value.ToString();
                            whereitem.ColumnName = whereItemNode.Attributes["column"].Value.ToString();
                            whereitem.ColumnValue = whereItemNode.Attributes["value"].Value.ToString();
                            transformation.WhereItems.Add(whereitem);
                        }
                    }

                }
            }

            return transformations;
        }

        /// <summary>
        /// Returns the name unchanged when it is free; otherwise it appends " 1", " 2" and so on
        /// until a free one is found. If "SalesQuery" and "SalesQuery 1" exist, "SalesQuery 2" is
        /// returned. Comparison is exact and case-sensitive.
        /// </summary>
        public string TransformationSafeName(List<ModelTransformation> transformations, string name)
        {
            string returnValue = name;

            int i = 1;

            if (TransformationExistsByName(transformations, name))
            {

                returnValue = name + " " + i.ToString();

                while (TransformationExistsByName(transformations, returnValue))
                {
                    i++;
                    returnValue = name + " " + i.ToString();
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Linear scan that stops at the first transformation with exactly this name.
        /// </summary>
        private bool TransformationExistsByName(List<ModelTransformation> transformations, string name)
        {
            bool retval = false;

            foreach (ModelTransformation transformation in transformations)
            {
                if (transformation.TransformationName == name)
                {
                    retval = true;

                    break;
                }
            }

            return retval;
        }

        /// <summary>
        /// Maps the XML "type" text to a column role: "dimension" gives Dimension, "metric" gives
        /// Measure, and null or any other text, including other casings, gives None.
        /// </summary>
        private ModelColumnTransformation.ModelColumnTranformationType GetModelColumnType(string input)
        {
            ModelColumnTransformation.ModelColumnTranformationType columnType;

            if(input == null)
            {
                columnType = ModelColumnTransformation.ModelColumnTranformationType.None;
            }
            else if (input == "dimension")
            {
                columnType = ModelColumnTransformation.ModelColumnTranformationType.Dimension;
            }
            else if (input == "metric")
            {
                columnType = ModelColumnTransformation.ModelColumnTranformationType.Measure;
            }
            else
            {
                columnType = ModelColumnTransformation.ModelColumnTranformationType.None;
            }

            return columnType;
        }

        /// <summary>
        /// Loads the package file into the shared SsisPackageWrapper and fills both pump lists; on
        /// the "InMemory" platform it does nothing, so the lists stay empty.
        /// </summary>
        private void LoadPackage(string packageFileName)
        {
            try
            {
                if (AcceleratorRegistry.Instance.PlatformName != "InMemory")
                {
                    Microsoft.SqlServer.Dts.Runtime.Application app = new Microsoft.SqlServer.Dts.Runtime.Application();

                    // The wrapper must be set up with the SSIS Application and file path, then
                    // loaded, before the pump loaders read its Pumps, InternalPumps and
                    // TransfersXml.
                    SsisPackageWrapper.Instance.InitializeWrapper(app, packageFileName);
                    SsisPackageWrapper.Instance.Load();

                    LoadDataPumps();
                    LoadInternalDataPumps();
                }
            }
            catch (Exception ex)
            {
                // The message shows only the exception message; the caption is translated through
                // Translator.
                MessageBox.Show(string.Format("An error occurred loading the package:\n\n{0}\n\nThe application will now be closed. We appologize for any inconvenience this may cause", ex.Message),
                                Translator.TranslateUI("error", LangContext.General),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                // A bare throw rethrows the same exception with its stack trace, so the failure
                // still reaches the static constructor after the user has seen the message.
                throw;
            }
        }

        /// <summary>
        /// When the package carries TransfersXml, the work goes to LoadDataPumpsFromXML and the
        /// package's own pumps are not added to dataPumps.
        /// </summary>
        private void LoadDataPumps()
        {

            if (SsisPackageWrapper.Instance.TransfersXml != null)
            {
                LoadDataPumpsFromXML(SsisPackageWrapper.Instance.TransfersXml);
                return;
            }

            foreach (SsisPump pump in SsisPackageWrapper.Instance.Pumps)
            {
                // Each package pump is wrapped in an SsisDataPump, and the list keeps the order
                // the wrapper gives.
                SsisDataPump dataPump = new SsisDataPump(pump);
                dataPumps.Add(dataPump);
            }
        }

        private void LoadDataPumpsFromXML(XmlDocument xml)
        {
            
        }

        /// <summary>
        /// Internal pumps are always read from the package, whether or not TransfersXml is present.
        /// </summary>
        private void LoadInternalDataPumps()
        {

            foreach (SsisPump pump in SsisPackageWrapper.Instance.InternalPumps)
            {
                SsisDataPump dataPump = new SsisDataPump(pump);
                internalDataPumps.Add(dataPump);
            }
        }

        private static DataRow GetODBCFactory()
        {
            DataRow retRow = null;
            DataTable tbl = DbProviderFactories.GetFactoryClasses();

            foreach (DataRow row in tbl.Rows)
            {
                if (AcceleratorRegistry.Instance.PlatformVersion >= SqlServerVersion.SqlServer2012)
                {
                    break;//take first factory!
                }
                if (row[tbl.Columns["InvariantName"]].ToString() == "System.Data.Odbc")
                {
                    if (row[tbl.Columns["AssemblyQualifiedName"]].ToString().Contains("Version=2.0.0.0"))
                    {
                        retRow = row;
                        break;
                    }
                }
            }
            return retRow;
        }

        /// <summary>
        /// Changes the list in place and returns the same list. With no TransferModifiersXml it is
        /// returned unchanged. Exclusions run first: whole tables, then single columns. Extra
        /// tables are added only when add is true.
        /// </summary>
        private List<ModelTransformation> CustomTransfersModification(bool add, List<ModelTransformation> transformations)
        {
            if (this.PackageWrapper.TransferModifiersXml != null)
            {
                XmlNode excludeNode = PackageWrapper.TransferModifiersXml.SelectSingleNode("Transfers/exclude");

                if (excludeNode != null)
                {
                    foreach (XmlNode table in excludeNode.SelectNodes("table"))
                    {
                        int x = 0;
                        // The index moves on only when nothing was removed, so the element that
                        // slides into position x after a RemoveAt is still checked.
                        while (x < transformations.Count)
                        {
                            // A transformation is dropped when either its target or its source
                            // table name equals the excluded name.
                            if (transformations[x].TargetTable.Name == table.Attributes["name"].Value.ToString() || transformations[x].SourceTable.Name == table.Attributes["name"].Value.ToString())
                            {
                                transformations.RemoveAt(x);
                            }
                            else
                            {
                                x++;
                            }
                        }
                    }
                    foreach (XmlNode column in excludeNode.SelectNodes("column"))
                    {
                        for (int i = 0; i < transformations.Count; i++)
                        {
                            // Column exclusions apply to every transformation whose target or
                            // source table matches "intable", and remove each transfer whose
                            // destination column has the excluded name.
                            if (transformations[i].TargetTable.Name == column.Attributes["intable"].Value.ToString() || transformations[i].SourceTable.Name == column.Attributes["intable"].Value.ToString())
                            {
                                int x = 0;
                                while (x < transformations[i].Transfers.Count)
                                {
                                    if (transformations[i].Transfers[x].ToColumn.Name == column.Attributes["name"].Value.ToString())
                                    {
                                        transformations[i].Transfers.RemoveAt(x);
                                    }
                                    else
                                    {
                                        x++;
                                    }
                                }
                            }
                        }
                    }
                }

                if (add)
                {
                    XmlNode addNode = PackageWrapper.TransferModifiersXml.SelectSingleNode("Transfers/extra");

                    if (addNode != null)
                    {
                        //extra tables
                        foreach (XmlNode table in addNode.SelectNodes("table"))
                        {
                            // An extra table with no "area" attribute is always added; one with an
                            // area is added only when BusinessAreasRegistry reports that area as
                            // active.
                            XmlAttribute area = table.Attributes["area"];
                            if (area == null || BusinessAreasRegistry.Instance.IsBusinessAreaActive(area.Value.ToString()))
                            {
                                ModelTransformation transformation = new ModelTransformation();

                                transformations.Add(transformation);

                                // Unlike the XML branches above, extra tables are added without
                                // checking that the target exists in the warehouse; the name is
                                // the source attribute, made unique.
                                transformation.TransformationName = TransformationSafeName(transformations, table.Attributes["source"].Value.ToString());

                                ModelTable sourceTable = new ModelTable();
                                sourceTable.Name = table.Attributes["source"].Value.ToString();
                                transformation.SourceTable = sourceTable;

                                ModelTable targetTable = new ModelTable();
                                targetTable.Name = table.Attributes["destination"].Value.ToString();
                                transformation.TargetTable = targetTable;

                                transformation.FromTables.Add(sourceTable.Name);

                                foreach (XmlNode column in table.SelectNodes("column"))
                                {
                                    ModelColumn modelSourceColumn = new ModelColumn();
                                    // Both source and destination attributes are required here,
                                    // and column roles are always None.
                                    modelSourceColumn.Name = column.Attributes["source"].Value.ToString();

                                    ModelDestinationColumn modelDestinationColumn = new ModelDestinationColumn();
                                    modelDestinationColumn.Name = column.Attributes["destination"].Value.ToString();

                                    IDWTable targetTbl = DatawarehouseFactory.Instance.Datawarehouse.FindTable(targetTable.Name);
                                    if (targetTbl != null)
                                    {
                                        IDWColumn destinationColumn = targetTbl.FindColumn(modelDestinationColumn.Name);
                                        if (destinationColumn != null)
                                        {
                                            modelDestinationColumn.DataType = ErpDatabase.ConvertToRuntimeDataType(destinationColumn.DataType);
                                            modelDestinationColumn.Length = destinationColumn.Length == null ? 0 : (int)destinationColumn.Length;
                                            modelDestinationColumn.Precision = destinationColumn.Precision == null ? 0 : (int)destinationColumn.Precision;
                                            modelDestinationColumn.Scale = destinationColumn.Scale == null ? 0 : (int)destinationColumn.Scale;
                                        }
                                    }

                                    ModelColumnTransformation columnTranformation = new ModelColumnTransformation();
                                    columnTranformation.Type = ModelColumnTransformation.ModelColumnTranformationType.None;
                                    columnTranformation.FromColumn = modelSourceColumn;
                                    columnTranformation.ToColumn = modelDestinationColumn;
                                    transformation.Transfers.Add(columnTranformation);
                                }
                                // Each where item registers a watermark: the where condition, an
                                // SSIS variable with value 0, a source parameter mapping and an
                                // output parameter for the watermarks service. Each call of this
                                // method makes these registrations again.
                                XmlNodeList wheres = table.SelectNodes("whereitems/whereitem");
                                List<ModelWhereItem> watermarkVariables = new List<ModelWhereItem>();
                                foreach (XmlNode where in wheres)
                                {
                                    ModelWhereItem whereItem = new ModelWhereItem();

                                    whereItem.WhereType = WhereType.Parameterized;
                                    whereItem.ColumnOperator = where.Attributes["operator"].Value.ToString();
                                    whereItem.ColumnName = where.Attributes["column"].Value.ToString();
                                    // For variable "LastId", the where item's value is "LastId"
                                    // and the output parameter binds to "User::LastId".
                                    whereItem.ColumnValue = where.Attributes["variable"].Value.ToString();

                                    watermarkVariables.Add(whereItem);

                                    SsisVariable variable = new SsisVariable();
                                    variable.Name = whereItem.ColumnValue;
                                    variable.Value = 0;

                                    SsisVariableRepository.Instance.AddVarible(variable);

                                    SourceParameterMapping mapping = new SourceParameterMapping();
                                    mapping.VariableName = whereItem.ColumnValue;
                                    // Variable and parameter names are both the where item's
                                    // variable, so later parameter lookups by name find it under
                                    // either.
                                    mapping.ParameterName = whereItem.ColumnValue;

                                    transformation.ParameterMappings.Add(mapping);

                                    SsisParameterMapping sqlTaskParameter = new SsisParameterMapping();

                                    sqlTaskParameter.VariableName = "User::" + whereItem.ColumnValue;
                                    sqlTaskParameter.DataType = 11;
                                    sqlTaskParameter.Direction = ParameterDirections.Output;
                                    sqlTaskParameter.ParameterName = whereItem.ColumnValue;
                                    SsisWatermarksParameterService.Instance.AddParameter(sqlTaskParameter);
                                }
                                transformation.WhereItems.AddRange(watermarkVariables);
                            }
                        }
                    }
                }
            }

            return transformations;
        }

        #endregion Methods

        #region Fields (4)

        /// <summary>
        /// Regular pumps filled by LoadDataPumps at construction and read by
        /// GetAllTransformationsForBase.
        /// </summary>
        private List<SsisDataPump> dataPumps;
        private List<ModelTransformation> transformations;
        /// <summary>
        /// Set once by the static constructor and never replaced.
        /// </summary>
        private static SSISWrapperFacade instance;
        /// <summary>
        /// Internal pumps filled by LoadInternalDataPumps and read by
        /// GetAllInternalTransformationsForBase.
        /// </summary>
        private List<SsisDataPump> internalDataPumps;

        #endregion Fields

        #region Properties (2)

        public static SSISWrapperFacade Instance { get { return instance; } }

        /// <summary>
        /// Always returns the shared SsisPackageWrapper singleton, the same object LoadPackage set
        /// up and loaded.
        /// </summary>
        public SsisPackageWrapper PackageWrapper
        {
            get
            {
                return SsisPackageWrapper.Instance;
            }
        }

        #endregion Properties
    }
}
