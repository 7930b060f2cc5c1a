/*
 * Writes the source-system part of a project into the project XML and restores it from that XML
 * into the shared registries. To save, CreateSourceSystemBlob adds a source element with a
 * datamart part and a sourcesystem part. Both are built from GlobalsRegistry, PlatformRegistry,
 * CompanyRegistry and BusinessAreasRegistry, and credentials are encrypted on the way out. To
 * load, LoadProjectSourceSystem clears the registries, then runs product, datamart and
 * ERP-database preloads that parse and test connections into private fields. Only then does it
 * create the product data object and push companies, business areas and datamart settings into the
 * registries. Both paths share the one instance's fields, above all Databases, so each attribute
 * name written on one side must match the name read on the other.
 */
using Accelerator.ERP_Database.Specific;
using Accelerator.Registry;
using Accelerator.MELMETIX_Settings;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace Accelerator.Utilities
{
    /// <summary>
    /// Exposes logic for using the project file for storage for the target solution (i.e. "Source System" configuration of integration solution) 
    /// instead of the default SSIS project file.
    /// </summary>
    public class SolutionSpecificProjectHelper
    {
        #region Singleton

        /// <summary>
        /// The one instance, created by the static constructor; every caller shares its fields, so
        /// values parsed by one load or save stay in place for the next call unless that call
        /// overwrites them.
        /// </summary>
        private static SolutionSpecificProjectHelper instance;

        static SolutionSpecificProjectHelper()
        {
            instance = new SolutionSpecificProjectHelper();
        }

        /// <summary>
        /// Helper to build and load the target solution description persisted to the project file instead of the normal SSIS project file structure
        /// </summary>
        public static SolutionSpecificProjectHelper Instance
        {
            get { return instance; }
        }
        #endregion Singleton

        /// <summary>
        /// ERP databases known to this instance, identified by UniqueID. The loader fills it in
        /// PreloadErpDatabases, and LoadSolution finds entries through GetDatabaseFromList or takes
        /// the first entry directly. The writer clears it and reuses it in AddUniqueDatabase as the
        /// set of databases already written.
        /// </summary>
        private List<ErpDatabase> Databases = new List<ErpDatabase>();
        /// <summary>
        /// The project document being written; AddNode and AddAttribute create every element and
        /// attribute through it, so CreateSourceSystemBlob must assign it before any builder runs.
        /// </summary>
        private XmlDocument document;

        #region helper properties

        /// <summary>
        /// Product whose VersionName equals the project's productversion attribute;
        /// PreloadProductSettings finds it, and it only becomes current in
        /// InitializeGeneralSolutionOptions.
        /// </summary>
        private AccProduct product;
        /// <summary>
        /// License keys of the business areas saved in the project, in document order;
        /// LoadBusinessAreas checks each one against the registry and marks the matching areas as
        /// included.
        /// </summary>
        private List<string> businessAreaLicenseKeys;
        /// <summary>
        /// Companies assembled by LoadSolution, recreated on each load and then handed to
        /// CompanyRegistry as its whole company list.
        /// </summary>
        private List<AcceleratorCompany> companyList;

        /// <summary>
        /// Start date for incremental loads, parsed from yyyyMMdd text or set to the fixed default
        /// 19900101 when the project has no such attribute.
        /// </summary>
        private DateTime incrementalStartDate;
        /// <summary>
        /// Value of the tableloadinterval attribute, 3 when absent, later stored as
        /// GlobalsRegistry.Data.TableLoadIntervalSizeIndex.
        /// </summary>
        private int tableLoadInterval;

        // CDK GM Companies specifics
        private bool useExcelTemplate;
        /// <summary>
        /// Path of the custom spreadsheet that biacdk uses when useExcelTemplate is false;
        /// LoadSolution rejects the project if that file no longer exists.
        /// </summary>
        private string excelFileName;

        // Datamart server specifics
        private string sqlInstance;
        /// <summary>
        /// Datamart SQL Server settings read by PreloadDataMart. The user name and password stay
        /// empty strings when integrated security is on, because the writer leaves both attributes
        /// out in that case.
        /// </summary>
        private bool sqlIntegratedSecurity;
        private string sqlUserName;
        private string sqlPassword;
        private string asInstance;

        // MelmetixInMemory Datamart server specifics
        private string inMemoryServer;
        /// <summary>
        /// Port of the InMemory datamart server, converted with Convert.ToInt32, so a non-numeric
        /// port attribute throws out of the load.
        /// </summary>
        private int inMemoryPort;
        private string inMemoryUsername;
        private string inMemoryPassword;
        /// <summary>
        /// Solution language taken from the sourcesystem element and applied as
        /// AcceleratorRegistry.SolutionLocale.
        /// </summary>
        private string solutionLanguage;
        /// <summary>
        /// Source platform, parsed case-insensitively from the platform attribute. It decides how
        /// each database element is read in PreloadErpDatabases and which company branch
        /// LoadSolution takes.
        /// </summary>
        private ErpDatabasePlatform erpPlatform;
        /// <summary>
        /// Database architecture from the architecture attribute. In the bianav and lsbi SQL Server
        /// case, MultipleDatabases and SingleDatabase read companies from the company's own
        /// database, and any other value also pulls in a separate application database.
        /// </summary>
        private Pages.ErpDatabaseArchitecture erpArchitecture;
        /// <summary>
        /// Flags from the Cside database elements; each such element overwrites them, so the last
        /// element read supplies the values LoadSolution later copies into AcceleratorRegistry.
        /// </summary>
        private bool erpForceDODBC;
        private bool erpForceNODBC;
        /// <summary>
        /// Column identifier flag, applied to GlobalsRegistry.SqlUseColumnIdentifier only in the
        /// bianav and lsbi SQL Server branch of LoadSolution.
        /// </summary>
        private bool useColumnIdentifier;
        /// <summary>
        /// When true for biagp, only the system database element is loaded, and every company then
        /// comes from that database rather than from the saved company elements. A missing
        /// attribute counts as false.
        /// </summary>
        private bool dynamicCompanies;
        /// <summary>
        /// The biagp system database, taken from the database element that carries an issystem
        /// attribute; it stays out of Databases and becomes
        /// GlobalsRegistry.Data.SourceSystemDatabase in LoadSolution.
        /// </summary>
        private ErpSqlServerDatabase gpSystemDatabase;

        #endregion helper properties

        #region Target Solution Project Loader

        /// <summary>
        /// Create and build the Target Solution information to be stored on the project
        /// </summary>
        /// <param name="project">XmlDocument representing the project file</param>
        /// <returns>ErrorObject with Error = false if the Target Solution Information can be loaded; ErrorObject with Error = true if not.</returns>
        public ErrorObject CreateSourceSystemBlob(XmlDocument project)
        {
            try
            {
                // Stored before building because AddNode and AddAttribute create nodes through
                // this field, and a created node must belong to the document it is appended to.
                document = project;

                // information on the target solution
                XmlNode node = project.SelectSingleNode("biaproject");

                // create the indicated nodes
                XmlNode sourceNode = AddNode("source", node);
                // The datamart element goes in before the sourcesystem element, which fixes the
                // order of the two children under source; the loader finds both by path, so the
                // order does not affect reading.
                BuildDataMartNode(sourceNode);
                BuildSourceSystemNode(sourceNode);
            }
            catch (Exception ex)
            {
                // Any exception from the builders becomes an error result carrying its message;
                // elements appended before the exception stay in the document.
                return new ErrorObject(Translator.TranslateUI("saveProjectFail", new LangContext[1]) + ":\n\n" + ex.Message);
            }

            return new ErrorObject();
        }

        /// <summary>
        /// Load the Target Solution information from the project file
        /// </summary>
        /// <param name="projectFile">FileInfo representing the project file</param>
        /// <returns>ErrorObject with Error = false if the Target Solution Information can be loaded; ErrorObject with Error = true if not.</returns>
        public ErrorObject LoadProjectSourceSystem(FileInfo projectFile)
        {
            // The file is parsed before any registry is touched, so a missing file or malformed
            // XML throws out of this method and leaves the registries unchanged.
            XmlDocument project = new XmlDocument();
            project.Load(projectFile.FullName);

            // Clearing first keeps a previously open project's values out of the registries while
            // this project is checked.
            ResetRegistries();

            // Each stage runs only if the one before it succeeded: product and area keys, then
            // datamart servers, then ERP databases, and last the registry updates in
            // LoadSourceSystem. The first error result ends the chain and is returned.
            ErrorObject error = PreloadProductSettings(project);

            if (error.Error == false)
            {
                error = PreloadDataMart(project);
                if (error.Error == false)
                {
                    error = PreloadErpDatabases(project);
                    if (error.Error == false)
                    {
                        error = LoadSourceSystem(project);
                    }
                }
            }

            // A failed stage may already have replaced the data object, companies or platform
            // settings, so the registries are cleared again after an error result. Only error
            // results reach this reset; an exception thrown by a stage leaves the method before
            // it.
            if (error.Error == true)
            {
                ResetRegistries();
            }

            return error;
        }

        /// <summary>
        /// Rejects projects whose version attribute is below 2.0, finds the matching product by its
        /// version name, and collects the business area license keys. Nothing is written to a
        /// registry here; the results wait in the product and businessAreaLicenseKeys fields.
        /// </summary>
        private ErrorObject PreloadProductSettings(XmlDocument project)
        {
            // Parsed with the en-US culture, so the decimal point is a dot on any machine. "1.9"
            // gives 1.9 and fails, while "2.0" or "2.1" passes. A missing version attribute
            // throws.
            if (Convert.ToDecimal(project.SelectSingleNode("biaproject").Attributes["version"].Value.ToString(), new CultureInfo("en-US")) < 2.0M)
            {
                return new ErrorObject(Translator.TranslateUI("openProjectInsufficientVersion", new LangContext[1]));
            }

            // Find product matching the product version name stored in the project file
            string productVersionName = project.SelectSingleNode("biaproject").Attributes["productversion"].Value.ToString();
            // The first product with an equal VersionName wins; the comparison is exact and
            // case-sensitive.
            bool found = false;
            foreach (AccProduct p in GlobalsRegistry.Products)
            {
                if (p.VersionName == productVersionName)
                {
                    found = true;
                    product = p;
                    break;
                }
            }
            if (!found)
            {
                return new ErrorObject(Translator.TranslateUI("openProjectCouldNotValidate", new LangContext[1]));
            }

            // A new list is made on every load, so keys from an earlier project never carry over;
            // a project without area elements gives an empty list.
            businessAreaLicenseKeys = new List<string>();
            XmlNodeList areaKeyNodes = project.SelectNodes("biaproject/source/sourcesystem/areas/area");
            foreach (XmlNode areaKeyNode in areaKeyNodes)
            {
                businessAreaLicenseKeys.Add(areaKeyNode.Attributes["licensekey"].Value.ToString());
            }

            return new ErrorObject();
        }

        /// <summary>
        /// Reads and checks the datamart connection for the installed platform. For InMemory only
        /// the server credentials are validated. Otherwise the SQL Server and Analysis Services
        /// instances go through a chain of checks, and the first failure returns an error that
        /// usually names the instance.
        /// </summary>
        private ErrorObject PreloadDataMart(XmlDocument project)
        {
            // The platform comes from the running installation, not from the project, so a project
            // saved under the other platform lacks the expected element and fails validation.
            if (AcceleratorRegistry.Instance.PlatformName == "InMemory")
            {
                XmlNode inMemoryServerNode = project.SelectSingleNode("biaproject/source/datamart/inmemory");
                if (inMemoryServerNode is null)
                {
                    return new ErrorObject(Translator.TranslateUI("openProjectCouldNotValidate", new LangContext[1]));
                }
                else
                {
                    inMemoryServer = inMemoryServerNode.Attributes["servername"].Value.ToString();
                    inMemoryPort = Convert.ToInt32(inMemoryServerNode.Attributes["port"].Value.ToString());
                    inMemoryUsername = inMemoryServerNode.Attributes["username"].Value.ToString();
                    // The password was stored through GlobalsRegistry.EncryptString by
                    // BuildDataMartNode and is turned back with DecryptString before the server is
                    // validated.
                    inMemoryPassword = GlobalsRegistry.DecryptString(inMemoryServerNode.Attributes["encryptedpassword"].Value.ToString());

                    if (!PlatformSettings.Instance.ValidateInMemoryServer(inMemoryServer, inMemoryPort, inMemoryUsername, inMemoryPassword))
                    {
                        return new ErrorObject(Translator.TranslateUI("ConnectInMemoryError", new LangContext[1]));
                    }
                }
            }
            else
            {
                XmlNode sqlServerNode = project.SelectSingleNode("biaproject/source/datamart/sqlserver");
                if (sqlServerNode is null)
                {
                    return new ErrorObject(Translator.TranslateUI("openProjectCouldNotValidate", new LangContext[1]));
                }
                else
                {
                    // BuildDataMartNode writes the analysisservices element next to sqlserver; its
                    // servername becomes asInstance below.
                    XmlNode analysisServicesInstance = project.SelectSingleNode("biaproject/source/datamart/analysisservices");

                    sqlInstance = sqlServerNode.Attributes["servername"].Value.ToString();
                    sqlIntegratedSecurity = Convert.ToBoolean(sqlServerNode.Attributes["integratedsecurity"].Value.ToString());
                    // With integrated security the username and encryptedpassword attributes are
                    // never written, so they are read only when the flag is false and are
                    // otherwise set to empty strings.
                    sqlUserName = sqlIntegratedSecurity ? "" : sqlServerNode.Attributes["username"].Value.ToString();
                    sqlPassword = sqlIntegratedSecurity ? "" : GlobalsRegistry.DecryptString(sqlServerNode.Attributes["encryptedpassword"].Value.ToString());
                    asInstance = analysisServicesInstance.Attributes["servername"].Value.ToString();

                    // The order matters: each later check runs only after the earlier ones passed,
                    // so the service pack checks only ever see a server already found running and
                    // on the expected platform. Those service pack checks apply only when the
                    // installed platform version is SqlServer2005.
                    if (!PlatformSettings.Instance.IsSQLServerRunning(sqlInstance, sqlIntegratedSecurity, sqlUserName, sqlPassword))
                    {
                        return new ErrorObject(Translator.TranslateUI("sqlServerNotRunning", new LangContext[1]) + ": " + sqlInstance);
                    }
                    else if (!PlatformSettings.Instance.ValidateSingleSqlInstanceServer(sqlInstance, sqlIntegratedSecurity, sqlUserName, sqlPassword))
                    {
                        return new ErrorObject(Translator.TranslateUI("ReqSqlServerWrongPlatform", new LangContext[1]) + ": " + sqlInstance);
                    }
                    else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2005 && !PlatformSettings.Instance.ValidateSql2005ServicePack(sqlInstance, sqlIntegratedSecurity, sqlUserName, sqlPassword))
                    {
                        return new ErrorObject(Translator.TranslateUI("ReqSqlWrongSP", new LangContext[1]) + ": " + sqlInstance);
                    }
                    else if (!PlatformSettings.Instance.IsAnalysisServicesRunning(asInstance))
                    {
                        return new ErrorObject(Translator.TranslateUI("AsNotRunning", new LangContext[1]) + ": " + asInstance);
                    }
                    else if (!PlatformSettings.Instance.ValidateSingleASInstanceServer(asInstance))
                    {
                        return new ErrorObject(Translator.TranslateUI("ReqASWrongPlatform", new LangContext[1]));
                    }
                    else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2005 && !PlatformSettings.Instance.ValidateAS2005ServicePack(asInstance))
                    {
                        return new ErrorObject(Translator.TranslateUI("ReqAsWrongSP", new LangContext[1]) + ": " + asInstance);
                    }
                    else if (PlatformSettings.Instance.GetDatabase(sqlInstance, "msdb", sqlIntegratedSecurity, sqlUserName, sqlPassword) == null)
                    {
                        // SSIS DB exists?
                        return new ErrorObject(Translator.TranslateUI("msdbConnectError", new LangContext[1]));
                    }
                }
            }

            return new ErrorObject();
        }

        /// <summary>
        /// Parses the sourcesystem attributes into fields and builds one ERP database object for
        /// each accepted database element. Connectivity is tested only for SQL Server and for the
        /// biaax Oracle case. Databases is cleared first so it holds only this project's entries,
        /// and the first failing database ends the loop with an error.
        /// </summary>
        private ErrorObject PreloadErpDatabases(XmlDocument project)
        {
            Databases.Clear();

            // language, architecture, platform and columnidentifier are required: a missing one
            // throws when its Value is read, and a name that matches no enum member makes
            // Enum.Parse throw.
            solutionLanguage = project.SelectSingleNode("biaproject/source/sourcesystem").Attributes["language"].Value.ToString();
            erpArchitecture = (Pages.ErpDatabaseArchitecture)Enum.Parse(typeof(Pages.ErpDatabaseArchitecture), project.SelectSingleNode("biaproject/source/sourcesystem").Attributes["architecture"].Value.ToString(), true);
            erpPlatform = (ErpDatabasePlatform)Enum.Parse(typeof(ErpDatabasePlatform), project.SelectSingleNode("biaproject/source/sourcesystem").Attributes["platform"].Value.ToString(), true);
            useColumnIdentifier = Convert.ToBoolean(project.SelectSingleNode("biaproject/source/sourcesystem").Attributes["columnidentifier"].Value.ToString());
            // Each optional attribute below falls back to a default when absent, so a project
            // without it still opens.
            if (project.SelectSingleNode("biaproject/source/sourcesystem").Attributes["dynamiccompanies"] != null)
            {
                dynamicCompanies = Convert.ToBoolean(project.SelectSingleNode("biaproject/source/sourcesystem").Attributes["dynamiccompanies"].Value.ToString());
            }
            else
            {
                dynamicCompanies = false;
            }
            // The text must be exactly eight digits in yyyyMMdd form, which is the format
            // BuildSourceSystemNode writes; any other layout, such as one with separators, makes
            // ParseExact throw.
            if (project.SelectSingleNode("biaproject/source/sourcesystem").Attributes["incrementalstartdate"] != null)
            {
                incrementalStartDate = DateTime.ParseExact(project.SelectSingleNode("biaproject/source/sourcesystem").Attributes["incrementalstartdate"].Value.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture);
            }
            else
            {
                incrementalStartDate = DateTime.ParseExact("19900101", "yyyyMMdd", CultureInfo.InvariantCulture); // use fixed "magic" date in case it has not been set on the project
            }
            // The attribute is converted with Convert.ToInt32; when it is absent the interval
            // index is 3.
            if (project.SelectSingleNode("biaproject/source/sourcesystem").Attributes["tableloadinterval"] != null)
            {
                tableLoadInterval = Convert.ToInt32(project.SelectSingleNode("biaproject/source/sourcesystem").Attributes["tableloadinterval"].Value);
            }
            else
            {
                tableLoadInterval = 3;
            }
            if (project.SelectSingleNode("biaproject/source/sourcesystem").Attributes["useexceltemplate"] != null) // CDK-specific
            {
                useExcelTemplate = Convert.ToBoolean(project.SelectSingleNode("biaproject/source/sourcesystem").Attributes["useexceltemplate"].Value);
            }
            else
            {
                useExcelTemplate = true; // default to using template from the installation
            }
            // Without an excelfilename attribute the template is turned back on, whatever
            // useexceltemplate said. The writer only emits the file name when the template is off,
            // so a saved custom file reads back as useexceltemplate False together with its name.
            if (project.SelectSingleNode("biaproject/source/sourcesystem").Attributes["excelfilename"] != null)
            {
                excelFileName = project.SelectSingleNode("biaproject/source/sourcesystem").Attributes["excelfilename"].Value;
            }
            else
            {
                excelFileName = "";
                useExcelTemplate = true;
            }

            // Check databases
            XmlNodeList databaseNodes = project.SelectNodes("biaproject/source/sourcesystem/databases/database");
            // Each database element becomes a platform-specific ERP database object, and its
            // databaseid becomes UniqueID so company elements can find it later through
            // GetDatabaseFromList.
            foreach (XmlNode databaseNode in databaseNodes)
            {
                XmlAttribute attrIsSystem = databaseNode.Attributes["issystem"];

                // Every element is taken for products other than biagp. For biagp an element is
                // taken if it has an issystem attribute or dynamic companies are off. Example:
                // biagp with dynamiccompanies True skips every element without issystem, so only
                // the system database is read.
                if ((string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biagp", true) != 0) || ((string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biagp", true) == 0) && ((attrIsSystem != null) || !dynamicCompanies)))
                {
                    string databaseID = "";
                    string databaseName = "";
                    string databaseServer = "";
                    string username = "";
                    string password = "";
                    bool integratedSecurity = false;

                    // SQL Server and Oracle share the name, server and credential attributes;
                    // which object is built from them depends on the platform.
                    if ((erpPlatform == ErpDatabasePlatform.SqlServer) || (erpPlatform == ErpDatabasePlatform.Oracle))
                    {
                        databaseID = databaseNode.Attributes["databaseid"].Value.ToString();
                        databaseName = databaseNode.Attributes["name"].Value.ToString();
                        databaseServer = databaseNode.Attributes["servername"].Value.ToString();

                        // A missing integratedsecurity attribute counts as false. Oracle always
                        // reads a user name and password, even when the flag is true.
                        integratedSecurity = (databaseNode.Attributes["integratedsecurity"] != null) && Convert.ToBoolean(databaseNode.Attributes["integratedsecurity"].Value.ToString());
                        if (!integratedSecurity || (erpPlatform == ErpDatabasePlatform.Oracle))
                        {
                            username = databaseNode.Attributes["username"].Value.ToString();
                            password = GlobalsRegistry.DecryptString(databaseNode.Attributes["encryptedpassword"].Value.ToString());
                        }

                        if (erpPlatform == ErpDatabasePlatform.SqlServer)
                        {
                            ErpSqlServerDatabase dbSqlServer = new ErpSqlServerDatabase(databaseServer, databaseName, integratedSecurity, username, password);
                            dbSqlServer.UniqueID = databaseNode.Attributes["databaseid"].Value.ToString();

                            // A failed connection ends the load with an error naming the database.
                            // For biagp, a passing database with an issystem attribute becomes the
                            // system database instead of joining Databases; every other passing
                            // database is appended.
                            if (!dbSqlServer.TestDatabaseConnection())
                            {
                                return new ErrorObject(Translator.TranslateUI("QueryDataSourceError", new LangContext[1]) + ": " + databaseName);
                            }
                            else if ((string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biagp", true) == 0) && (attrIsSystem != null))
                            {
                                gpSystemDatabase = dbSqlServer;
                            }
                            else
                            {
                                Databases.Add(dbSqlServer);
                            }
                        }
                        else if ((erpPlatform == ErpDatabasePlatform.Oracle)
                                && (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biaax", true) == 0))
                        {
                            // Oracle databases are built only for biaax; for any other product
                            // this element's attributes are read and nothing is added.
                            ErpOracleDatabase dbErpOracle = new ErpOracleDatabase(databaseServer, databaseName, username, password);
                            dbErpOracle.UniqueID = databaseNode.Attributes["databaseid"].Value.ToString();

                            // The biaax data object checks the database before it is accepted; a
                            // failed check returns an error naming the database.
                            if (!((AcceleratorData)GlobalsRegistry.AxaptaData).CheckDatabase(dbErpOracle))
                            {
                                return new ErrorObject(Translator.TranslateUI("DynamicsAXPage5", new LangContext[1]) + ": " + databaseName);
                            }
                            else
                            {
                                Databases.Add(dbErpOracle);
                            }
                        }
                    }
                    else if (erpPlatform == ErpDatabasePlatform.Cside)
                    {
                        // programfolder, company, local, username, encryptedpassword, forcedodbc
                        // and forcenodbc are required, while nettype, server and database become
                        // empty strings when absent. No connection is tested here; LoadSolution
                        // tests it for each company.
                        string programFolder = databaseNode.Attributes["programfolder"].Value.ToString();
                        string company = databaseNode.Attributes["company"].Value.ToString();
                        bool local = Convert.ToBoolean(databaseNode.Attributes["local"].Value.ToString());
                        string netType = databaseNode.Attributes["nettype"] == null ? "" : databaseNode.Attributes["nettype"].Value.ToString();
                        string server = databaseNode.Attributes["server"] == null ? "" : databaseNode.Attributes["server"].Value.ToString();
                        string database = databaseNode.Attributes["database"] == null ? "" : databaseNode.Attributes["database"].Value.ToString();
                        username = databaseNode.Attributes["username"].Value.ToString();
                        password = GlobalsRegistry.DecryptString(databaseNode.Attributes["encryptedpassword"].Value.ToString());

                        erpForceDODBC = Convert.ToBoolean(databaseNode.Attributes["forcedodbc"].Value.ToString());
                        erpForceNODBC = Convert.ToBoolean(databaseNode.Attributes["forcenodbc"].Value.ToString());

                        // The driver carries every connection value. ErpNAVNativeDatabase wraps
                        // it, and LoadSolution later reads the company name back from this driver.
                        Accelerator.Drivers.ErpNavisionNativeDriver dbCSide = new Drivers.ErpNavisionNativeDriver
                        {
                            ProgramFolder = programFolder,
                            Company = company,
                            Local = local,
                            NetType = netType,
                            Server = server,
                            Database = database,
                            UserName = username,
                            Password = password
                        };
                        ErpNAVNativeDatabase dbERPCSide = new ErpNAVNativeDatabase(dbCSide);
                        dbERPCSide.UniqueID = databaseNode.Attributes["databaseid"].Value.ToString();
                        Databases.Add(dbERPCSide);
                    }
                    else if (erpPlatform == ErpDatabasePlatform.CRMOnline)
                    {
                        // Any exception while reading the attributes or building the cloud
                        // database becomes one cloud connection error, so a missing attribute and
                        // a failing constructor look the same to the user.
                        try
                        {
                            databaseID = databaseNode.Attributes["databaseid"].Value.ToString();

                            // Credentials
                            username = databaseNode.Attributes["username"].Value.ToString();
                            password = GlobalsRegistry.DecryptString(databaseNode.Attributes["encryptedpassword"].Value.ToString());

                            string url = databaseNode.Attributes["url"].Value.ToString();
                            string serverAddress = databaseNode.Attributes["serveraddress"].Value.ToString();
                            string installMode = databaseNode.Attributes["installmode"].Value.ToString();

                            ErpCrmCloudDatabase dbErpCrmCloud = new ErpCrmCloudDatabase(serverAddress, username, password, null, installMode);
                            dbErpCrmCloud.UniqueID = databaseNode.Attributes["databaseid"].Value.ToString();
                            Databases.Add(dbErpCrmCloud);
                        }
                        catch (Exception)
                        {
                            return new ErrorObject(Translator.TranslateUI("UnableToConnectToCloud", new LangContext[1]));
                        }
                    }
                    else if (erpPlatform == ErpDatabasePlatform.DB2)
                    {
                        // servername holds the DSN and schema holds the database name;
                        // AddUniqueDatabase stores the same driver values under these names. No
                        // connection is tested here.
                        databaseID = databaseNode.Attributes["databaseid"].Value.ToString();
                        username = databaseNode.Attributes["username"].Value.ToString();
                        password = GlobalsRegistry.DecryptString(databaseNode.Attributes["encryptedpassword"].Value.ToString());
                        string dsn = databaseNode.Attributes["servername"].Value.ToString();
                        string database = databaseNode.Attributes["schema"].Value.ToString();

                        ErpDB2Database dbErpDB2 = new ErpDB2Database(dsn, username, password, database);
                        dbErpDB2.UniqueID = databaseNode.Attributes["databaseid"].Value.ToString();
                        Databases.Add(dbErpDB2);
                    }
                    else if (erpPlatform == ErpDatabasePlatform.D365FOCloud)
                    {
                        // AddUniqueDatabase stores all five connection values encrypted, and all
                        // five are decrypted here. Company stays empty, AntServer gets the current
                        // machine name, and the batch size is passed as the string "30000".
                        databaseID = databaseNode.Attributes["databaseid"].Value.ToString();
                        string AOSUri = GlobalsRegistry.DecryptString(databaseNode.Attributes["aosuri"].Value.ToString());
                        string ADResource = GlobalsRegistry.DecryptString(databaseNode.Attributes["adresource"].Value.ToString());
                        string ADTenant = GlobalsRegistry.DecryptString(databaseNode.Attributes["adtenant"].Value.ToString());
                        string ADClientAppId = GlobalsRegistry.DecryptString(databaseNode.Attributes["clientappid"].Value.ToString());
                        string ADClientAppSecret = GlobalsRegistry.DecryptString(databaseNode.Attributes["clientappsecret"].Value.ToString());


                        ErpD365FODatabase dbErpD365FO = new ErpD365FODatabase(
                            new MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.Models.D365ConnectionDetails
                            {
                                Company = "",
                                AosUri = AOSUri,
                                AdResource = ADResource,
                                AdTenant = ADTenant,
                                AdClientAppId = ADClientAppId,
                                AdClientAppSecret = ADClientAppSecret,
                                AntServer = Environment.MachineName,
                                RecIdBatchSize = (30000).ToString()
                            });
                        dbErpD365FO.UniqueID = databaseNode.Attributes["databaseid"].Value.ToString();
                        Databases.Add(dbErpD365FO);
                    }
                    else if (erpPlatform == ErpDatabasePlatform.D365BCCloud)
                    {
                        // Only the password is decrypted, because AddUniqueDatabase stores the
                        // other values as plain text. The password is kept in an attribute named
                        // password rather than encryptedpassword.
                        databaseID = databaseNode.Attributes["databaseid"].Value.ToString();

                        string aosUri = databaseNode.Attributes["aosuri"].Value.ToString();
                        string tenant = databaseNode.Attributes["tenant"].Value.ToString();
                        string company = databaseNode.Attributes["company"].Value.ToString();
                        string bcUserName = databaseNode.Attributes["username"].Value.ToString();
                        string bcPassword = GlobalsRegistry.DecryptString(databaseNode.Attributes["password"].Value.ToString());
                        string melmetixServer = databaseNode.Attributes["targitserver"].Value.ToString();

                        MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.Models.D365BCConnectionDetails connectionDetails = new MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.Models.D365BCConnectionDetails
                        {
                            AosUri = aosUri,
                            Tenant = tenant,
                            Company = company,
                            Username = bcUserName,
                            Password = bcPassword,
                            RecIdBatchSize = (30000).ToString(),
                            MELMETIXServer = melmetixServer
                        };

                        // The connection details are set through the property rather than a
                        // constructor; LoadSolution later reads them back to connect.
                        ErpD365BCDatabase dbErpD365BC = new ErpD365BCDatabase();
                        dbErpD365BC.ConnectionDetails = connectionDetails;
                        dbErpD365BC.UniqueID = databaseNode.Attributes["databaseid"].Value.ToString();
                        Databases.Add(dbErpD365BC);
                    }
                }
            }

            return new ErrorObject();
        }

        /// <summary>
        /// Pushes the preloaded state into the registries in three steps that must stay in this
        /// order. The product data object comes first, because LoadSolution fills and casts the
        /// GlobalsRegistry.Data object it creates. The business areas follow, then the companies
        /// and datamart settings. The first error is returned unchanged.
        /// </summary>
        private ErrorObject LoadSourceSystem(XmlDocument project)
        {
            // Initialize default accelerator data 
            ErrorObject solutionOptionsLoaded = InitializeGeneralSolutionOptions();
            if (solutionOptionsLoaded.Error)
            {
                return solutionOptionsLoaded;
            }

            // Load business areas
            ErrorObject businessAreasLoaded = LoadBusinessAreas();
            if (businessAreasLoaded.Error)
            {
                return businessAreasLoaded;
            }

            // Runs only after the areas were accepted, so a license failure never touches the
            // company registry.
            ErrorObject solutionLoaded = LoadSolution(project);
            if (solutionLoaded.Error)
            {
                return solutionLoaded;
            }

            return new ErrorObject();
        }

        /// <summary>
        /// Sets the datamart globals, company list, platform settings and ODBC flags back to
        /// neutral values. It runs before a load and again after a failed one. It writes to
        /// whatever GlobalsRegistry.Data object is current, and a later successful
        /// InitializeGeneralSolutionOptions replaces that object.
        /// </summary>
        private void ResetRegistries()
        {
            // allocate blank database globals
            GlobalsRegistry.Data.SsdeInstanceName = null;
            GlobalsRegistry.Data.SsdeIntegratedSecurity = true;
            GlobalsRegistry.Data.SsdeUserName = null;
            GlobalsRegistry.Data.SsdePassword = null;
            GlobalsRegistry.Data.AnalysisServicesInstanceName = null;
            GlobalsRegistry.Data.Tempdb = null;
            GlobalsRegistry.Data.InMemoryDataFolder = null;
            GlobalsRegistry.Data.InMemoryLogFolder = null;
            GlobalsRegistry.Data.InMemoryPassword = null;
            GlobalsRegistry.Data.InMemoryPort = -1;
            GlobalsRegistry.Data.InMemoryServer = null;
            GlobalsRegistry.Data.InMemoryUserName = null;

            //erp data
            CompanyRegistry.Instance.Companies.Clear();
            // SqlServer and no architecture are the neutral platform values; a successful load
            // overwrites both in InitializeGeneralSolutionOptions.
            PlatformRegistry.Instance.DatabasePlatform = ErpDatabasePlatform.SqlServer;
            PlatformRegistry.Instance.Architecture = Pages.ErpDatabaseArchitecture.None;
            GlobalsRegistry.SqlUseColumnIdentifier = false;
            AcceleratorRegistry.Instance.ForceDODBC = false;
            AcceleratorRegistry.Instance.ForceNODBC = false;
            GlobalsRegistry.Product = GlobalsRegistry.Products[0];  // best guess as we may not know what product is involved
        }

        /// <summary>
        /// Makes the preloaded product current, then picks the data object and the SSIS writer type
        /// from the platform-independent version name, and last applies the preloaded platform and
        /// architecture. Replacing GlobalsRegistry.Data drops any values set on the previous
        /// object, so LoadSolution has to fill in the datamart settings afterwards.
        /// </summary>
        private ErrorObject InitializeGeneralSolutionOptions()
        {
            try
            {
                // Set before the version-name comparisons below and before any other registry
                // write in this method.
                GlobalsRegistry.Product = product;
                AcceleratorRegistry.Instance.SolutionLocale = solutionLanguage;

                // The comparisons ignore letter case and are tried from top to bottom, and the
                // first match wins; for example "BIANAV" and "lsbi" both select the same data
                // object and writer type.
                if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biaax", true) == 0)
                {
                    GlobalsRegistry.Data = new DynamicsAXAcceleratorData();
                    PlatformRegistry.Instance.SsisWriterType = Accelerator.Core.SSIS.SsisWriter.SsisWriterType.DynamicsAX;
                }
                else if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "bianav", true) == 0 || string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "lsbi", true) == 0)
                {
                    GlobalsRegistry.Data = new DynamicsNAVAcceleratorData();
                    PlatformRegistry.Instance.SsisWriterType = Accelerator.Core.SSIS.SsisWriter.SsisWriterType.TypeA;
                }
                else if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biasapbo", true) == 0)
                {
                    GlobalsRegistry.Data = new SAPAcceleratorData();
                    PlatformRegistry.Instance.SsisWriterType = Accelerator.Core.SSIS.SsisWriter.SsisWriterType.TypeC;
                }
                else if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biaso", true) == 0)
                {
                    GlobalsRegistry.Data = new SOAcceleratorData();
                    PlatformRegistry.Instance.SsisWriterType = Accelerator.Core.SSIS.SsisWriter.SsisWriterType.TypeB;
                }
                else if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biacrm", true) == 0)
                {
                    GlobalsRegistry.Data = new MSCRMAcceleratorData();
                    PlatformRegistry.Instance.SsisWriterType = Accelerator.Core.SSIS.SsisWriter.SsisWriterType.TypeB;
                }
                else if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biagoogleanalytics", true) == 0)
                {
                    GlobalsRegistry.Data = new GoogleAnalyticsAcceleratorData();
                    PlatformRegistry.Instance.SsisWriterType = Accelerator.Core.SSIS.SsisWriter.SsisWriterType.TypeD;
                }
                else if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biagp", true) == 0)
                {
                    GlobalsRegistry.Data = new GPAcceleratorData();
                    PlatformRegistry.Instance.SsisWriterType = Accelerator.Core.SSIS.SsisWriter.SsisWriterType.DynamicsGP;
                }
                else if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biasl", true) == 0)
                {
                    GlobalsRegistry.Data = new SLAcceleratorData();
                    PlatformRegistry.Instance.SsisWriterType = Accelerator.Core.SSIS.SsisWriter.SsisWriterType.TypeA;
                }
                else if (GlobalsRegistry.PlatformIndependentVersionName.EndsWith("demo"))
                {
                    // Unlike the other tests this is a case-sensitive suffix check. It comes
                    // before the biacdk test, so any name ending in lower-case demo selects the
                    // demo data object.
                    GlobalsRegistry.Data = new DemoAcceleratorData();
                    PlatformRegistry.Instance.SsisWriterType = Accelerator.Core.SSIS.SsisWriter.SsisWriterType.TypeA;
                }
                else if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biacdk", true) == 0)
                {
                    GlobalsRegistry.Data = new CDKIntelliDealerAcceleratorData();
                    PlatformRegistry.Instance.SsisWriterType = Accelerator.Core.SSIS.SsisWriter.SsisWriterType.TypeA;
                }
                else
                {
                    // An unknown name throws; the catch below turns that, and any other exception
                    // in this method, into the generic validation error.
                    throw new Exception("Unknown product ID: " + GlobalsRegistry.VersionName);
                }

                // Applied last, so an unknown product leaves the platform and architecture at the
                // values ResetRegistries set.
                PlatformRegistry.Instance.DatabasePlatform = erpPlatform;
                PlatformRegistry.Instance.Architecture = erpArchitecture;
            }
            catch (Exception)
            {
                return new ErrorObject(Translator.TranslateUI("openProjectCouldNotValidate", new LangContext[1]));
            }

            return new ErrorObject();
        }

        /// <summary>
        /// Reloads the area registry, then checks every saved license key: the key must exist and
        /// be licensed, or the load stops. Areas whose key was saved are then marked as included.
        /// </summary>
        private ErrorObject LoadBusinessAreas()
        {
            BusinessAreasRegistry.Instance.Reload();

            // The first unknown key returns a validation error and the first known but unlicensed
            // key returns the license error; later keys are not examined.
            foreach (string businessAreaLicenseKey in businessAreaLicenseKeys)
            {
                if (BusinessAreasRegistry.Instance.FindBusinessArea(businessAreaLicenseKey) == null)
                {
                    return new ErrorObject(Translator.TranslateUI("openProjectCouldNotValidate", new LangContext[1]));
                }
                else if (BusinessAreasRegistry.Instance.IsBusinessAreaLicensed(businessAreaLicenseKey) == false)
                {
                    return new ErrorObject(Translator.TranslateUI("licenseNotValidForUseWithProject", new LangContext[1]));
                }
            }

            // For biacdk the number of saved keys may not exceed the licensed count. With 5 saved
            // keys and 3 licensed areas the error reports 3, and duplicate keys in the project
            // each count.
            if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biacdk", true) == 0)
            {
                // CDK specifics
                int licensedBusinessAreasCount = BusinessAreasRegistry.Instance.BusinessAreasLicensedCount();
                if (businessAreaLicenseKeys.Count > licensedBusinessAreasCount)
                {
                    return new ErrorObject(Translator.TranslateUI("numberOfLicensedBusinessAreas", new LangContext[1]) + ": " + licensedBusinessAreasCount.ToString());
                }
            }

            // Only matching areas are set to included; this loop sets no area to false.
            foreach (BusinessArea businessArea in BusinessAreasRegistry.Instance.BusinessAreas)
            {
                if (businessAreaLicenseKeys.Contains(businessArea.LicenseKey))
                {
                    businessArea.Included = true;
                }
            }

            return new ErrorObject();
        }

        /// <summary>
        /// Builds the company list for the current product and platform and installs it in
        /// CompanyRegistry. It then copies the preloaded datamart settings into the new
        /// GlobalsRegistry.Data and sets schedule, load interval index and incremental start date.
        /// TimeSpan.Parse reads the schedule text that BuildDataMartNode wrote with
        /// TimeSpan.ToString, so "02:30:00" becomes two and a half hours. Any company that cannot
        /// be matched or connected ends the load with an error.
        /// </summary>
        private ErrorObject LoadSolution(XmlDocument project)
        {
            // A fresh list for each load; every branch below either adds to it or replaces it.
            companyList = new List<AcceleratorCompany>();
            XmlNodeList companyNodes = project.SelectNodes("biaproject/source/sourcesystem/companies/company");

            // Product checks come first, so biagp and biacdk take their own paths on any platform;
            // the D365FOCloud platform test applies only to the remaining products.
            if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biagp", true) == 0)
            {
                List<AcceleratorCompany> sourceCompanies = new List<AcceleratorCompany>();
                // The system database kept aside by PreloadErpDatabases becomes the source system
                // database, and the companies are read from it rather than from each saved
                // database.
                GlobalsRegistry.Data.SourceSystemDatabase = gpSystemDatabase;

                // GP companies specifics
                Accelerator.Registry.CompanyRegistry.Instance.DynamicCompanies = dynamicCompanies;
                sourceCompanies = GlobalsRegistry.Data.ReadCompanies(GlobalsRegistry.Data.SourceSystemDatabase);
                // An empty company list from the system database is an error in both dynamic and
                // fixed mode. With dynamic companies every company read is used, and the saved
                // company elements are ignored.
                if (sourceCompanies.Count < 1)
                {
                    return new ErrorObject(Translator.TranslateUI("companyMissingGeneral", new LangContext[1]));
                }
                else if (dynamicCompanies)
                {
                    companyList = sourceCompanies;
                }
                else
                {
                    // Fixed mode: each saved company element must match a company read from the
                    // system database by name, database name and server name, taken from the
                    // loaded database whose UniqueID equals the element's databaseid.
                    foreach (XmlNode companyNode in companyNodes)
                    {
                        string uniqueID = companyNode.Attributes["databaseid"].Value.ToString();
                        string companyname = companyNode.Attributes["name"].Value.ToString();
                        ErpDatabase erpDatabase = GetDatabaseFromList(uniqueID);
                        AcceleratorCompany accCompany = GetCompanyFromListByDatabaseName(sourceCompanies, companyname, ((ErpSqlServerDatabase)erpDatabase).DatabaseName, ((ErpSqlServerDatabase)erpDatabase).ServerName);

                        if (accCompany == null)
                        {
                            return new ErrorObject(Translator.TranslateUI("companyNotFound", new LangContext[1]) + ": " + companyname);
                        }
                        else
                        {
                            // The tenant name is the system database's name, and UpdateCompany
                            // lays the element's saved attributes over the matched company before
                            // it is added.
                            accCompany.TenantName = GlobalsRegistry.Data.SourceSystemDatabase.DatabaseName;

                            // update with any company specific paramaters from the project
                            UpdateCompany(accCompany, companyNode);
                            companyList.Add(accCompany);
                        }
                    }
                }
            }
            else if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biacdk", true) == 0)
            {
                // A custom spreadsheet that no longer exists ends the load before any company is
                // read; with the template on, the file name is not checked.
                if ((useExcelTemplate == false) && !File.Exists(excelFileName))
                {
                    return new ErrorObject("File " + excelFileName + " was not found");
                }

                List<AcceleratorCompany> sourceCompanies = new List<AcceleratorCompany>();

                // CDK companies specifics
                Accelerator.Drivers.ErpDB2Driver cdkDriver = (Drivers.ErpDB2Driver)Databases[0].Driver;
                // The first database in the list is the source, and its driver is cast to the DB2
                // driver, so the project must hold at least one DB2 database element. Every
                // company read through this call is used.
                sourceCompanies = ((CDKIntelliDealerAcceleratorData)GlobalsRegistry.Data).ReadCompaniesList(cdkDriver.DSN, cdkDriver.UserName, cdkDriver.Password, cdkDriver.Schema);
                if (sourceCompanies.Count < 1)
                {
                    return new ErrorObject(Translator.TranslateUI("companyMissingGeneral", new LangContext[1]));
                }
                else
                {
                    companyList = sourceCompanies;
                }

                // read GM company names and codes, fill OrganizationalStructure                
                XmlNodeList organizationNodes = project.SelectNodes("biaproject/source/sourcesystem/organizationunits/organizationunit");
                // Organizational units are restored only when the project has any; otherwise the
                // data object's structure and selection are left as they are.
                if (organizationNodes.Count > 0)
                {
                    // The structure is built from the companies just read, and each saved unit
                    // must resolve within it by the company, division and branch codes the writer
                    // stored.
                    Accelerator.Data.CDK.CDKOrganizationStructure organizationStructure = new Data.CDK.CDKOrganizationStructure(sourceCompanies);
                    List<object> listOfselectedUnits = new List<object>();

                    foreach (XmlNode organizationNode in organizationNodes)
                    {
                        string type = organizationNode.Attributes["type"].Value.ToString();
                        // The type attribute picks which finder to call, and units are collected
                        // as plain objects in saved order. A unit that cannot be found, or a type
                        // other than company, division or branch, ends the load with an error
                        // naming it.
                        if (type == "company")
                        {
                            Accelerator.Data.CDK.CDKCompany intCompany = organizationStructure.FindCDKCompany(organizationNode.Attributes["company"].Value.ToString());
                            if (intCompany != null)
                            {
                                listOfselectedUnits.Add(intCompany);
                            }
                            else
                            {
                                return new ErrorObject("Company " + organizationNode.Attributes["company"].Value.ToString() + " was not found");
                            }
                        }
                        else if (type == "division")
                        {
                            Accelerator.Data.CDK.CDKDivision intDivision = organizationStructure.FindCDKDivision(organizationNode.Attributes["company"].Value.ToString(), organizationNode.Attributes["division"].Value.ToString());
                            if (intDivision != null)
                            {
                                listOfselectedUnits.Add(intDivision);
                            }
                            else
                            {
                                return new ErrorObject("Company " + organizationNode.Attributes["company"].Value.ToString() + ", Division " + organizationNode.Attributes["division"].Value.ToString() + " was not found");
                            }
                        }
                        else if (type == "branch")
                        {
                            AcceleratorCompany intBranch = organizationStructure.FindAcceleratorCompany(organizationNode.Attributes["company"].Value.ToString(), organizationNode.Attributes["division"].Value.ToString(), organizationNode.Attributes["branch"].Value.ToString());
                            if (intBranch != null)
                            {
                                listOfselectedUnits.Add(intBranch);
                            }
                            else
                            {
                                return new ErrorObject("Company " + organizationNode.Attributes["company"].Value.ToString() + ", Division " + organizationNode.Attributes["division"].Value.ToString() + ", Branch " + organizationNode.Attributes["branch"].Value.ToString() + " was not found");
                            }
                        }
                        else
                        {
                            return new ErrorObject("Error reading organizational units");
                        }
                    }

                    ((CDKIntelliDealerAcceleratorData)GlobalsRegistry.Data).oranizationalStructure = organizationStructure;
                    ((CDKIntelliDealerAcceleratorData)GlobalsRegistry.Data).selectedOrganizationalUnits = listOfselectedUnits;
                }

                // excel custom template file
                ((CDKIntelliDealerAcceleratorData)GlobalsRegistry.Data).useExcelTemplate = useExcelTemplate;
                ((CDKIntelliDealerAcceleratorData)GlobalsRegistry.Data).excelCustomDataFileName = excelFileName;
            }
            else if (erpPlatform == ErpDatabasePlatform.D365FOCloud)
            {
                // For D365FOCloud the first database in the list supplies the connection details,
                // and companies are read only after CheckDatabase succeeds.
                ErpD365FODatabase erpDatabase = (Databases[0] as ErpD365FODatabase);
                List<AcceleratorCompany> sourceCompanies = new List<AcceleratorCompany>();
                if (GlobalsRegistry.AxaptaData.CheckDatabase(erpDatabase.ConnectionDetails))
                {
                    sourceCompanies = GlobalsRegistry.AxaptaData.ReadCompaniesList(erpDatabase.ConnectionDetails);
                }
                else
                {
                    return new ErrorObject("Unable to connect");
                }

                // Each saved company is matched by code and, when the product generation needs it,
                // by partition; the first element without a match ends the load.
                foreach (XmlNode companyNode in companyNodes)
                {
                    string uniqueID = companyNode.Attributes["databaseid"].Value.ToString();
                    string companyname = companyNode.Attributes["name"].Value.ToString();
                    string companyDataArea = companyNode.Attributes["code"].Value.ToString();
                    string companyPartition = "";
                    // A missing partitionid counts as an empty string, which matches only
                    // companies whose PartitionID is also empty when partitions are compared.
                    if (companyNode.Attributes["partitionid"] != null)
                    {
                        companyPartition = companyNode.Attributes["partitionid"].Value.ToString();
                    }

                    AcceleratorCompany accCompany = GetAXCompanyFromList(sourceCompanies, companyDataArea, companyPartition);

                    if (accCompany == null)
                    {
                        return new ErrorObject(Translator.TranslateUI("companyNotFound", new LangContext[1]) + ": " + companyname);

                    }
                    else
                    {
                        // update with any company specific paramaters from the project
                        UpdateCompany(accCompany, companyNode);
                        companyList.Add(accCompany);
                    }
                }
            }
            else
            {
                // Every remaining product and platform resolves each company element on its own,
                // against the loaded database its databaseid names.
                foreach (XmlNode companyNode in companyNodes)
                {
                    string uniqueID = companyNode.Attributes["databaseid"].Value.ToString();
                    string companyname = companyNode.Attributes["name"].Value.ToString();

                    // Default used unless the company's database element carries a
                    // bcbaseapplicationid attribute; it is set again for each company element.
                    string bcBaseApplicationID = "437dbf0e-84ff-417a-965d-ed2bb9650972";

                    // GetDatabaseFromList returns null when no loaded database has that id.
                    ErpDatabase erpDatabase = GetDatabaseFromList(uniqueID);
                    // Assigned only in the application-database path below.
                    ErpSqlServerDatabase sourceSystemDatabase;
                    List<AcceleratorCompany> sourceCompanies = new List<AcceleratorCompany>();

                    // read versions 
                    if ((string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "bianav", true) == 0) || (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "lsbi", true) == 0))
                    {
                        // For bianav and lsbi the platform decides how companies are found. SQL
                        // Server reads them from the database, and D365BCCloud builds one company
                        // per element after a connection test. Any other platform wraps the native
                        // driver.
                        if (erpPlatform == ErpDatabasePlatform.SqlServer)
                        {
                            // Set here rather than in InitializeGeneralSolutionOptions, so the
                            // flag changes only for this product and platform and otherwise keeps
                            // the false value from ResetRegistries.
                            GlobalsRegistry.SqlUseColumnIdentifier = useColumnIdentifier;

                            ErpSqlServerDatabase dbNAV = erpDatabase as ErpSqlServerDatabase;

                            // check "bc-base" 
                            XmlNode navDatabaseNode = project.SelectSingleNode("biaproject/source/sourcesystem/databases/database[@databaseid=\"" + dbNAV.UniqueID + "\"]");
                            // Finds this database's element by an XPath attribute predicate on
                            // databaseid and takes its bcbaseapplicationid when present.
                            if (navDatabaseNode != null)
                            {
                                if (navDatabaseNode.Attributes["bcbaseapplicationid"] != null)
                                {
                                    bcBaseApplicationID = navDatabaseNode.Attributes["bcbaseapplicationid"].Value;
                                }
                            }

                            // MultipleDatabases and SingleDatabase read companies from the
                            // company's own database. Any other architecture uses the element's
                            // applicationdatabaseid to find a second loaded database and passes it
                            // along; AddUniqueDatabase writes that id only for MultiTenant.
                            if ((erpArchitecture == Pages.ErpDatabaseArchitecture.MultipleDatabases) || (erpArchitecture == Pages.ErpDatabaseArchitecture.SingleDatabase))
                            {
                                // read the normal case
                                sourceCompanies = ((DynamicsNAVAcceleratorData)GlobalsRegistry.Data).ReadSqlServerCompanies(dbNAV, null);
                            }
                            else
                            {
                                // read the single database case
                                string applicationDatabaseID = project.SelectSingleNode("biaproject/source/sourcesystem/databases/database[@databaseid=\"" + dbNAV.UniqueID + "\"]").Attributes["applicationdatabaseid"].Value.ToString();
                                // The application database is resolved through the same loaded
                                // list, so it must have its own database element with that id.
                                sourceSystemDatabase = GetDatabaseFromList(applicationDatabaseID) as ErpSqlServerDatabase;
                                sourceCompanies = ((DynamicsNAVAcceleratorData)GlobalsRegistry.Data).ReadSqlServerCompanies(dbNAV, sourceSystemDatabase);
                            }

                            AcceleratorCompany accCompany;
                            // The company must have the saved name and come from the same database
                            // the saved element points to, compared by UniqueID.
                            accCompany = GetCompanyFromListByDatabase(sourceCompanies, companyname, uniqueID);

                            if (accCompany == null)
                            {
                                return new ErrorObject(Translator.TranslateUI("companyNotFound", new LangContext[1]) + ": " + companyname);
                            }
                            else
                            {
                                // The tenant name is the company database's name. After
                                // UpdateCompany, the base application id chosen above is stored on
                                // the company's database object.
                                accCompany.TenantName = dbNAV.DatabaseName;

                                // update with any company specific paramaters from the project
                                UpdateCompany(accCompany, companyNode);
                                ((ErpNAVSQLServerDatabase)accCompany.ErpDatabase).BCBaseApplicationID = bcBaseApplicationID;

                                companyList.Add(accCompany);
                            }
                        }
                        else if (erpPlatform == ErpDatabasePlatform.D365BCCloud)
                        {
                            // The saved connection details serve both the connection test and the
                            // company's new database object.
                            MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.Models.D365BCConnectionDetails cd = (erpDatabase as Accelerator.ERP_Database.Specific.ErpD365BCDatabase).ConnectionDetails;
                            MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.API.D365BCDataProvider bcdp = new MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.API.D365BCDataProvider((erpDatabase as Accelerator.ERP_Database.Specific.ErpD365BCDatabase).ConnectionDetails);
                            // A failed connect result and an exception both count as not
                            // connected, and the connection is released on either path before
                            // going on.
                            bool cloudConnected = true;
                            try
                            {
                                if (!bcdp.Connect(cd).IsSuccess)
                                {
                                    cloudConnected = false;
                                }
                            }
                            catch (Exception)
                            {
                                cloudConnected = false;
                            }

                            if (!cloudConnected)
                            {
                                bcdp.ReleaseConnection();
                                return new ErrorObject(Translator.TranslateUI("UnableToConnectToCloud", new LangContext[1]));
                            }
                            else
                            {
                                bcdp.ReleaseConnection();

                                // No company list is read from the cloud here. The company gets a
                                // new database object sharing the saved details and UniqueID, and
                                // its id and name come straight from the company element.
                                AcceleratorCompany accCompany = new AcceleratorCompany(new ErpD365BCDatabase(cd)
                                {
                                    UniqueID = erpDatabase.UniqueID
                                });
                                // Convert.ToInt32 throws when the id attribute is missing or not
                                // an integer.
                                accCompany.Id = Convert.ToInt32(companyNode.Attributes["id"].Value);
                                accCompany.Name = companyNode.Attributes["name"].Value;

                                companyList.Add(accCompany);
                            }
                        }
                        else
                        {
                            // The flags from the last Cside database element are copied into the
                            // registry before the connection test below.
                            Accelerator.Registry.AcceleratorRegistry.Instance.ForceDODBC = erpForceDODBC;
                            Accelerator.Registry.AcceleratorRegistry.Instance.ForceNODBC = erpForceNODBC;

                            ErpNAVNativeDatabase dbNAV = erpDatabase as ErpNAVNativeDatabase;
                            string message;
                            AcceleratorCompany accCompany = new AcceleratorCompany(dbNAV);

                            // The saved id sets both the company id and the database's DSNId.
                            accCompany.Id = Convert.ToInt32(companyNode.Attributes["id"].Value);
                            (accCompany.ErpDatabase as ErpNAVNativeDatabase).DSNId = Convert.ToInt32(companyNode.Attributes["id"].Value);

                            // A failed test ends the load and shows the message it produced after
                            // the translated prefix.
                            if (dbNAV.TestConnection(out message) == false)
                            {
                                return new ErrorObject(Translator.TranslateUI("ODBCError5", new LangContext[1]) + "\n\n" + message);
                            }
                            // The company name comes from the driver's Company value, not from the
                            // company element.
                            accCompany.Name = ((Accelerator.Drivers.ErpNavisionNativeDriver)dbNAV.Driver).Company;

                            companyList.Add(accCompany);
                        }
                    }
                    // read AX architecture
                    else if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biaax", true) == 0)
                    {
                        // AX companies are matched by code and optional partition against the list
                        // read from the company's own SQL Server database.
                        string companyDataArea = companyNode.Attributes["code"].Value.ToString();
                        string companyPartition = "";
                        if (companyNode.Attributes["partitionid"] != null)
                        {
                            companyPartition = companyNode.Attributes["partitionid"].Value.ToString();
                        }
                        ErpSqlServerDatabase dbAX = erpDatabase as ErpSqlServerDatabase;

                        // The list is read again for every company element, even when several
                        // elements share one database.
                        sourceCompanies = GlobalsRegistry.AxaptaData.ReadCompaniesList(dbAX);

                        AcceleratorCompany accCompany = GetAXCompanyFromList(sourceCompanies, companyDataArea, companyPartition);

                        if (accCompany == null)
                        {
                            return new ErrorObject(Translator.TranslateUI("companyNotFound", new LangContext[1]) + ": " + companyname);
                        }
                        else
                        {
                            // update with any company specific paramaters from the project
                            UpdateCompany(accCompany, companyNode);
                            companyList.Add(accCompany);
                        }
                    }
                    // read CRM architectures
                    else if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biacrm", true) == 0)
                    {
                        // For SQL Server the saved element alone defines the company, and nothing
                        // is read from the database. For CRMOnline the companies are read from the
                        // cloud database and matched by name and database id.
                        if (erpPlatform == ErpDatabasePlatform.SqlServer)
                        {
                            AcceleratorCompany accCompany = new AcceleratorCompany(erpDatabase);
                            accCompany.Name = companyname;
                            UpdateCompany(accCompany, companyNode);

                            companyList.Add(accCompany);
                        }
                        else if (erpPlatform == ErpDatabasePlatform.CRMOnline)
                        {
                            ErpCrmCloudDatabase dbCRM = (erpDatabase as ErpCrmCloudDatabase);

                            // A new data object reads the companies here instead of
                            // GlobalsRegistry.Data.
                            sourceCompanies = new MSCRMAcceleratorData().ReadCompanies(dbCRM);

                            AcceleratorCompany accCompany = GetCompanyFromListByDatabase(sourceCompanies, companyname, uniqueID);

                            if (accCompany == null)
                            {
                                return new ErrorObject(Translator.TranslateUI("companyNotFound", new LangContext[1]) + ": " + companyname);
                            }
                            else
                            {
                                // update with any company specific paramaters from the project
                                UpdateCompany(accCompany, companyNode);
                                companyList.Add(accCompany);
                            }
                        }
                    }
                    // the other products keep each company on its own saved database
                    else
                    {
                        AcceleratorCompany accCompany = new AcceleratorCompany(erpDatabase);
                        accCompany.Name = companyname;
                        UpdateCompany(accCompany, companyNode);

                        companyList.Add(accCompany);
                    }
                }
            }

            // Replaces the registry's whole list with this load's companies.
            Accelerator.Registry.CompanyRegistry.Instance.Companies = companyList;

            // Only the installed platform's settings are copied from the fields PreloadDataMart
            // filled into the data object that InitializeGeneralSolutionOptions created.
            if (AcceleratorRegistry.Instance.PlatformName == "InMemory")
            {
                // update InMemory server information
                GlobalsRegistry.Data.InMemoryServer = inMemoryServer;
                GlobalsRegistry.Data.InMemoryPort = inMemoryPort;
                GlobalsRegistry.Data.InMemoryUserName = inMemoryUsername;
                GlobalsRegistry.Data.InMemoryPassword = inMemoryPassword;
            }
            else
            {
                // update sql server and analysis services information
                GlobalsRegistry.Data.SsdeInstanceName = sqlInstance;
                GlobalsRegistry.Data.SsdeIntegratedSecurity = sqlIntegratedSecurity;
                GlobalsRegistry.Data.SsdeUserName = sqlUserName;
                GlobalsRegistry.Data.SsdePassword = sqlPassword;
                GlobalsRegistry.Data.AnalysisServicesInstanceName = asInstance;

                // tempdb
                GlobalsRegistry.Data.Tempdb = PlatformSettings.Instance.GetDatabase(sqlInstance, "tempdb", GlobalsRegistry.Data.SsdeIntegratedSecurity, sqlUserName, sqlPassword);
                // Tempdb is looked up with the datamart credentials before the collations are
                // initialised; a collation failure ends the load with an error naming the
                // instance.
                if (!PlatformSettings.Instance.InitializeCollations())
                {
                    return new ErrorObject(Translator.TranslateUI("databaseSettingsInitializationError", new LangContext[1]) + ": " + sqlInstance);
                }
            }

            // schedule
            GlobalsRegistry.Data.Schedule = TimeSpan.Parse(project.SelectSingleNode("biaproject/source/datamart/schedules/schedule").Attributes["time"].Value.ToString());
            // load plan
            GlobalsRegistry.Data.TableLoadIntervalSizeIndex = tableLoadInterval;
            // incremental load start date
            GlobalsRegistry.Data.IncrementalStartDate = incrementalStartDate;

            return new ErrorObject();
        }

        #endregion Target Solution Project Loader

        #region Target Solution Project writer

        /// <summary>
        /// Writes the datamart element in the layout PreloadDataMart and LoadSolution read:
        /// inmemory, or sqlserver plus analysisservices, depending on the installed platform,
        /// followed by a single schedule.
        /// </summary>
        private void BuildDataMartNode(XmlNode node)
        {
            XmlNode datamart = AddNode("datamart", node);
            XmlNode sqlserver; // datamart server
            XmlNode analysisservices; // datamart AS2005
            // Uses the same installed-platform test as the loader, so a project saved here opens
            // on an installation with the same platform.
            if (AcceleratorRegistry.Instance.PlatformName == "InMemory")
            {
                // datamart inmemory specifics
                XmlNode inMemoryServer = AddNode("inmemory", datamart);
                AddAttribute("servername", GlobalsRegistry.Data.InMemoryServer, inMemoryServer);
                AddAttribute("port", GlobalsRegistry.Data.InMemoryPort.ToString(), inMemoryServer);
                AddAttribute("username", GlobalsRegistry.Data.InMemoryUserName, inMemoryServer);
                // Passwords pass through EncryptString, and the loader turns them back with
                // DecryptString.
                AddAttribute("encryptedpassword", GlobalsRegistry.EncryptString(GlobalsRegistry.Data.InMemoryPassword), inMemoryServer);
            }
            else
            {
                // datamart SQL Server specifics
                sqlserver = AddNode("sqlserver", datamart);
                AddAttribute("servername", GlobalsRegistry.Data.SsdeInstanceName, sqlserver);
                AddAttribute("integratedsecurity", GlobalsRegistry.Data.SsdeIntegratedSecurity.ToString(), sqlserver);
                // Credentials are written only for SQL authentication, which is why the loader
                // reads them only when integratedsecurity is false.
                if (GlobalsRegistry.Data.SsdeIntegratedSecurity == false)
                {
                    AddAttribute("username", GlobalsRegistry.Data.SsdeUserName, sqlserver);
                    AddAttribute("encryptedpassword", GlobalsRegistry.EncryptString(GlobalsRegistry.Data.SsdePassword), sqlserver);
                }
                // datamart AS specifics
                analysisservices = AddNode("analysisservices", datamart);
                AddAttribute("servername", GlobalsRegistry.Data.AnalysisServicesInstanceName, analysisservices);
            }

            // Schedules
            XmlNode scheduleParentNode = AddNode("schedules", datamart);
            XmlNode scheduleNode = AddNode("schedule", scheduleParentNode);
            // Written with TimeSpan.ToString, whose default constant format TimeSpan.Parse in
            // LoadSolution reads back.
            AddAttribute("time", GlobalsRegistry.Data.Schedule.ToString(), scheduleNode);
        }

        /// <summary>
        /// Writes the sourcesystem element: its attributes, the biacdk extras, the companies with
        /// their deduplicated databases, the biagp system database and the included business areas.
        /// Every attribute name here must match the one read in PreloadErpDatabases,
        /// PreloadProductSettings, LoadSolution or UpdateCompany.
        /// </summary>
        private void BuildSourceSystemNode(XmlNode node)
        {
            // Clearing resets the set AddUniqueDatabase uses to skip duplicates, so each save
            // writes each database once even after an earlier save or load filled the list.
            Databases.Clear();

            XmlNode sourcesystem = AddNode("sourcesystem", node);
            AddAttribute("language", AcceleratorRegistry.Instance.SolutionLocale, sourcesystem);
            AddAttribute("platform", PlatformRegistry.Instance.DatabasePlatform.ToString(), sourcesystem);
            AddAttribute("architecture", PlatformRegistry.Instance.Architecture.ToString(), sourcesystem);
            AddAttribute("columnidentifier", GlobalsRegistry.SqlUseColumnIdentifier.ToString(), sourcesystem);
            AddAttribute("dynamiccompanies", CompanyRegistry.Instance.DynamicCompanies.ToString(), sourcesystem);
            // Written as yyyyMMdd, the exact format ParseExact expects on load.
            AddAttribute("incrementalstartdate", GlobalsRegistry.Data.IncrementalStartDate.ToString("yyyyMMdd"), sourcesystem);
            AddAttribute("tableloadinterval", GlobalsRegistry.Data.TableLoadIntervalSizeIndex.ToString(), sourcesystem);
            if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biacdk", true) == 0)
            {
                // excel custom template file
                if (((CDKIntelliDealerAcceleratorData)GlobalsRegistry.Data).useExcelTemplate)
                {
                    // The file name is written only when the template is off; on load, a missing
                    // excelfilename turns the template back on.
                    AddAttribute("useexceltemplate", true.ToString(), sourcesystem);
                }
                else
                {
                    AddAttribute("useexceltemplate", false.ToString(), sourcesystem);
                    AddAttribute("excelfilename", ((CDKIntelliDealerAcceleratorData)GlobalsRegistry.Data).excelCustomDataFileName, sourcesystem);
                }

                // GM organization readout
                XmlNode organizationParentNode = AddNode("organizationunits", sourcesystem);
                // Each selected unit is written with its type and the codes its finder needs on
                // load: the company code, company and division codes, or for a branch the company,
                // division and branch codes.
                foreach (object unit in ((CDKIntelliDealerAcceleratorData)GlobalsRegistry.Data).selectedOrganizationalUnits)
                {
                    XmlNode organizationNode = AddNode("organizationunit", organizationParentNode);
                    if (unit is Data.CDK.CDKCompany)
                    {
                        AddAttribute("type", "company", organizationNode);
                        AddAttribute("company", ((Data.CDK.CDKCompany)unit).ID, organizationNode);
                    }
                    else if (unit is Data.CDK.CDKDivision)
                    {
                        AddAttribute("type", "division", organizationNode);
                        AddAttribute("company", ((Data.CDK.CDKDivision)unit).CompanyID, organizationNode);
                        AddAttribute("division", ((Data.CDK.CDKDivision)unit).ID, organizationNode);
                    }
                    else if (unit is AcceleratorCompany)
                    {
                        AddAttribute("type", "branch", organizationNode);
                        AddAttribute("company", ((AcceleratorCompany)unit).intellidealerCompanyCode, organizationNode);
                        AddAttribute("division", ((AcceleratorCompany)unit).intellidealerDivisionCode, organizationNode);
                        AddAttribute("branch", ((AcceleratorCompany)unit).Code, organizationNode);
                    }
                }
            }

            // The companies element is added before databases, and both are filled in one pass
            // over the registry's companies.
            XmlNode systemParentNode = AddNode("companies", sourcesystem);
            XmlNode databaseParentNode = AddNode("databases", sourcesystem);

            // For each company its database goes in first through AddUniqueDatabase, which writes
            // nothing when another company already used the same UniqueID; the company element
            // then records that id.
            foreach (AcceleratorCompany company in Accelerator.Registry.CompanyRegistry.Instance.Companies)
            {
                XmlNode systemNode = AddNode("company", systemParentNode);
                AddUniqueDatabase(company.ErpDatabase, databaseParentNode, true);

                AddAttribute("databaseid", company.ErpDatabase.UniqueID, systemNode);

                // Optional values are written only when not null or empty, and UpdateCompany reads
                // each one only when present, so an empty value comes back as absent.
                if (!string.IsNullOrEmpty(company.Code))
                {
                    AddAttribute("code", company.Code, systemNode);
                }
                if (!string.IsNullOrEmpty(company.Id.ToString()))
                {
                    AddAttribute("id", company.Id.ToString(), systemNode);
                }
                if (!string.IsNullOrEmpty(company.Name))
                {
                    AddAttribute("name", company.Name, systemNode);
                }
                if (!string.IsNullOrEmpty(company.DatabaseName))
                {
                    AddAttribute("databasename", company.DatabaseName, systemNode);
                }
                if (!string.IsNullOrEmpty(company.PartitionID))
                {
                    AddAttribute("partitionid", company.PartitionID, systemNode);
                }
                if (!string.IsNullOrEmpty(company.IsVirtual.ToString()))
                {
                    AddAttribute("isvirtual", company.IsVirtual.ToString(), systemNode);
                }
                if (!string.IsNullOrEmpty(company.GoogleAccountId))
                {
                    AddAttribute("googleaccountid", company.GoogleAccountId, systemNode);
                }
                if (!string.IsNullOrEmpty(company.GoogleAccountName))
                {
                    AddAttribute("googleAccountname", company.GoogleAccountName, systemNode);
                }
                if (!string.IsNullOrEmpty(company.GoogleQuotaUser))
                {
                    AddAttribute("googlequotauser", company.GoogleQuotaUser, systemNode);
                }
                if (!string.IsNullOrEmpty(company.InternalName))
                {
                    AddAttribute("internalname", company.InternalName, systemNode);
                }
                if (!string.IsNullOrEmpty(company.Uid))
                {
                    AddAttribute("uid", company.Uid, systemNode);
                }

                //CDK specifics
                if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biacdk", true) == 0)
                {
                    // Written only for biacdk, though UpdateCompany reads these two attributes for
                    // any product.
                    if (!string.IsNullOrEmpty(company.intellidealerCompanyCode))
                    {
                        AddAttribute("intellidealercompanycode", company.intellidealerCompanyCode, systemNode);
                    }
                    if (!string.IsNullOrEmpty(company.intellidealerDivisionCode))
                    {
                        AddAttribute("intellidealerdivisioncode", company.intellidealerDivisionCode, systemNode);
                    }
                }
            }

            // GP specifics
            if (string.Compare(GlobalsRegistry.PlatformIndependentVersionName, "biagp", true) == 0)
            {
                // The biagp system database joins the same databases element and is marked with an
                // issystem attribute, whose presence alone is what the loader checks.
                XmlNode databaseNode = AddUniqueDatabase(GlobalsRegistry.Data.SourceSystemDatabase, databaseParentNode, true);
                XmlAttribute att = databaseParentNode.OwnerDocument.CreateAttribute("issystem");
                att.Value = (true.ToString());
                databaseNode.Attributes.Append(att);
            }

            // BusinessAreas
            XmlNode areasParentNode = AddNode("areas", sourcesystem);
            // Only included areas are saved; their license keys become the list
            // PreloadProductSettings collects, and folder is written only when non-empty.
            foreach (BusinessArea businessArea in BusinessAreasRegistry.Instance.BusinessAreas)
            {
                if (businessArea.Included)
                {
                    XmlNode areaNode = AddNode("area", areasParentNode);
                    AddAttribute("licensekey", businessArea.LicenseKey, areaNode);
                    AddAttribute("name", businessArea.Name, areaNode);

                    if (!string.IsNullOrEmpty(businessArea.DocumentsFolder))
                    {
                        AddAttribute("folder", businessArea.DocumentsFolder, areaNode);
                    }
                }
            }
        }

        /// <summary>
        /// Writes a database element unless one with the same UniqueID was already written during
        /// this save. Returns the new element, or null for a duplicate. The attributes depend on
        /// the database's runtime type, and each type mirrors the branch of PreloadErpDatabases
        /// that reads it.
        /// </summary>
        private XmlNode AddUniqueDatabase(ErpDatabase database, XmlNode node, bool includeApplicationDatabase)
        {
            XmlNode systemNode = null;
            bool found = false;

            // A linear search by UniqueID through the databases written so far;
            // BuildSourceSystemNode clears this list at its start.
            foreach (ErpDatabase item in Databases)
            {
                if (item.UniqueID == database.UniqueID)
                {
                    found = true;
                    break;
                }
            }

            if (found == false)
            {
                // Recorded before the element is written, so the recursive call for an application
                // database already sees it.
                Databases.Add(database);

                systemNode = AddNode("database", node);
                AddAttribute("databaseid", database.UniqueID, systemNode);

                // Tested before the plain ErpSqlServerDatabase branch, so a database that passes
                // both tests gets the base application id and the application database handling.
                if (database is ErpNAVSQLServerDatabase)
                {
                    ErpNAVSQLServerDatabase db = database as ErpNAVSQLServerDatabase;
                    Accelerator.Drivers.ErpSqlServerDriver sqlDriver = db.Driver as Drivers.ErpSqlServerDriver;

                    AddAttribute("name", sqlDriver.Database, systemNode);
                    AddAttribute("servername", sqlDriver.Server, systemNode);
                    AddAttribute("integratedsecurity", sqlDriver.IntegratedSecurity.ToString(), systemNode);
                    AddAttribute("bcbaseapplicationid", db.BCBaseApplicationID, systemNode);
                    if (sqlDriver.IntegratedSecurity == false)
                    {
                        AddAttribute("username", sqlDriver.UserName, systemNode);
                        AddAttribute("encryptedpassword", GlobalsRegistry.EncryptString(sqlDriver.Password), systemNode);
                    }

                    // For MultiTenant the application database is referenced by id and written
                    // once as a sibling element. The recursive call passes false, so an
                    // application database never pulls in a further one.
                    if (PlatformRegistry.Instance.Architecture == Pages.ErpDatabaseArchitecture.MultiTenant && includeApplicationDatabase && db.ApplicationDatabase != null)
                    {
                        AddAttribute("applicationdatabaseid", db.ApplicationDatabase.UniqueID, systemNode);
                        AddUniqueDatabase(db.ApplicationDatabase, node, false);
                    }
                }
                else if (database is ErpSqlServerDatabase)
                {
                    Accelerator.Drivers.ErpSqlServerDriver sqlDriver = (((database as ErpSqlServerDatabase).Driver)) as Drivers.ErpSqlServerDriver;

                    AddAttribute("name", sqlDriver.Database, systemNode);
                    AddAttribute("servername", sqlDriver.Server, systemNode);
                    AddAttribute("integratedsecurity", sqlDriver.IntegratedSecurity.ToString(), systemNode);
                    if (sqlDriver.IntegratedSecurity == false)
                    {
                        AddAttribute("username", sqlDriver.UserName, systemNode);
                        AddAttribute("encryptedpassword", GlobalsRegistry.EncryptString(sqlDriver.Password), systemNode);
                    }
                }
                else if (database is ErpNAVNativeDatabase)
                {
                    // Besides the connection values, the ODBC flags are taken from the registry
                    // rather than the driver; the loader reads them back from each native database
                    // element.
                    Accelerator.Drivers.ErpNavisionNativeDriver sqlDriver = (((database as ErpNAVNativeDatabase).Driver)) as Drivers.ErpNavisionNativeDriver;

                    AddAttribute("integratedsecurity", sqlDriver.IntegratedSecurity.ToString(), systemNode);
                    AddAttribute("programfolder", sqlDriver.ProgramFolder, systemNode);
                    AddAttribute("local", sqlDriver.Local.ToString(), systemNode);
                    AddAttribute("company", sqlDriver.Company, systemNode);
                    AddAttribute("nettype", sqlDriver.NetType, systemNode);
                    AddAttribute("server", sqlDriver.Server, systemNode);
                    AddAttribute("username", sqlDriver.UserName, systemNode);
                    AddAttribute("encryptedpassword", GlobalsRegistry.EncryptString(sqlDriver.Password), systemNode);
                    AddAttribute("database", sqlDriver.Database, systemNode);

                    AddAttribute("forcedodbc", Accelerator.Registry.AcceleratorRegistry.Instance.ForceDODBC.ToString(), systemNode);
                    AddAttribute("forcenodbc", Accelerator.Registry.AcceleratorRegistry.Instance.ForceNODBC.ToString(), systemNode);
                }
                else if (database is ErpOracleDatabase)
                {
                    Accelerator.Drivers.ErpOracleDriver sqlDriver = (((database as ErpOracleDatabase).Driver)) as Drivers.ErpOracleDriver;

                    AddAttribute("servername", sqlDriver.Server, systemNode);
                    AddAttribute("name", sqlDriver.Database, systemNode);
                    AddAttribute("username", sqlDriver.UserName, systemNode);
                    AddAttribute("encryptedpassword", GlobalsRegistry.EncryptString(sqlDriver.Password), systemNode);
                }
                else if (database is Accelerator.ERP_Database.Specific.ErpCrmCloudDatabase)
                {
                    // The loader reads serveraddress, url, installmode, username and
                    // encryptedpassword from this element; version and organisationid are written
                    // as well.
                    Accelerator.ERP_Database.Specific.ErpCrmCloudDatabase dbCloud = database as Accelerator.ERP_Database.Specific.ErpCrmCloudDatabase;

                    AddAttribute("serveraddress", dbCloud.ServerAddress, systemNode);
                    AddAttribute("version", dbCloud.CRMVersion, systemNode);
                    AddAttribute("organisationid", dbCloud.OrganisationId, systemNode);
                    AddAttribute("url", dbCloud.Url, systemNode);
                    AddAttribute("installmode", dbCloud.InstallMode, systemNode);
                    AddAttribute("username", dbCloud.Credentials.UserName.UserName, systemNode);
                    AddAttribute("encryptedpassword", GlobalsRegistry.EncryptString(dbCloud.Credentials.UserName.Password), systemNode);
                }
                else if (database is Accelerator.ErpDB2Database)
                {
                    // The DSN goes under servername and the schema under schema, the names the DB2
                    // branch of the loader expects.
                    Accelerator.Drivers.ErpDB2Driver sqlDriver = (((database as ErpDB2Database).Driver)) as Drivers.ErpDB2Driver;

                    AddAttribute("servername", sqlDriver.DSN, systemNode);
                    AddAttribute("schema", sqlDriver.Schema, systemNode);
                    AddAttribute("username", sqlDriver.UserName, systemNode);
                    AddAttribute("encryptedpassword", GlobalsRegistry.EncryptString(sqlDriver.Password), systemNode);
                }
                else if (database is Accelerator.ERP_Database.Specific.ErpD365FODatabase)
                {
                    // All five values are encrypted, and the loader decrypts all five.
                    AddAttribute("aosuri", GlobalsRegistry.EncryptString((database as Accelerator.ERP_Database.Specific.ErpD365FODatabase).ConnectionDetails.AosUri), systemNode);
                    AddAttribute("adresource", GlobalsRegistry.EncryptString((database as Accelerator.ERP_Database.Specific.ErpD365FODatabase).ConnectionDetails.AdResource), systemNode);
                    AddAttribute("adtenant", GlobalsRegistry.EncryptString((database as Accelerator.ERP_Database.Specific.ErpD365FODatabase).ConnectionDetails.AdTenant), systemNode);
                    AddAttribute("clientappid", GlobalsRegistry.EncryptString((database as Accelerator.ERP_Database.Specific.ErpD365FODatabase).ConnectionDetails.AdClientAppId), systemNode);
                    AddAttribute("clientappsecret", GlobalsRegistry.EncryptString((database as Accelerator.ERP_Database.Specific.ErpD365FODatabase).ConnectionDetails.AdClientAppSecret), systemNode);
                }
                else if (database is Accelerator.ERP_Database.Specific.ErpD365BCDatabase)
                {
                    // Only the password is encrypted, under the attribute name password; the other
                    // values are stored as plain text.
                    AddAttribute("aosuri", (database as Accelerator.ERP_Database.Specific.ErpD365BCDatabase).ConnectionDetails.AosUri, systemNode);
                    AddAttribute("tenant", (database as Accelerator.ERP_Database.Specific.ErpD365BCDatabase).ConnectionDetails.Tenant, systemNode);
                    AddAttribute("company", (database as Accelerator.ERP_Database.Specific.ErpD365BCDatabase).ConnectionDetails.Company, systemNode);
                    AddAttribute("username", (database as Accelerator.ERP_Database.Specific.ErpD365BCDatabase).ConnectionDetails.Username, systemNode);
                    AddAttribute("password", GlobalsRegistry.EncryptString((database as Accelerator.ERP_Database.Specific.ErpD365BCDatabase).ConnectionDetails.Password), systemNode);
                    AddAttribute("targitserver", (database as Accelerator.ERP_Database.Specific.ErpD365BCDatabase).ConnectionDetails.MELMETIXServer, systemNode);
                }
            }

            // Null when the database had already been written.
            return systemNode;
        }

        /// <summary>
        /// Creates an element through the current project document, appends it as the last child of
        /// parent, and returns it for further nesting.
        /// </summary>
        private XmlNode AddNode(string name, XmlNode parent)
        {
            XmlNode systemNode;

            systemNode = document.CreateElement(name);
            parent.AppendChild(systemNode);

            return systemNode;
        }

        /// <summary>
        /// Creates an attribute through the current document and appends it to parent;
        /// XmlAttributeCollection.Append replaces any existing attribute of the same name instead
        /// of adding a second one.
        /// </summary>
        private void AddAttribute(string name, string value, XmlNode parent)
        {
            XmlAttribute attribute = document.CreateAttribute(name);
            attribute.Value = value;
            parent.Attributes.Append(attribute);
        }

        #endregion Target Solution Project writer

        #region Helper functions

        /// <summary>
        /// Returns the first loaded database whose UniqueID equals the id exactly, or null when
        /// none does.
        /// </summary>
        private ErpDatabase GetDatabaseFromList(string uniqueID)
        {
            ErpDatabase database = null;

            foreach (ErpDatabase compare in Databases)
            {
                if (compare.UniqueID == uniqueID)
                {
                    database = compare;
                    break;
                }
            }

            return database;
        }

        /// <summary>
        /// Returns the first company with the given name whose database has the given UniqueID, or
        /// null; both comparisons are exact and case-sensitive.
        /// </summary>
        private AcceleratorCompany GetCompanyFromListByDatabase(List<AcceleratorCompany> companies, string companyName, string databaseUniqueID)
        {
            AcceleratorCompany company = null;

            foreach (AcceleratorCompany compare in companies)
            {
                if ((compare.Name == companyName) && (compare.ErpDatabase.UniqueID == databaseUniqueID))
                {
                    return compare;
                }
            }

            return company;
        }

        /// <summary>
        /// Get the company from the stored info
        /// </summary>
        private AcceleratorCompany GetCompanyFromListByDatabaseName(List<AcceleratorCompany> companies, string companyName, string databaseName, string serverName)
        {
            AcceleratorCompany company = null;

            foreach (AcceleratorCompany compare in companies)
            {
                // A company matches when its name, its database name and its database's server
                // name are all equal; the company's database must be an ErpSqlServerDatabase for
                // the server comparison.
                if ((compare.Name == companyName) && (compare.DatabaseName == databaseName) && ((compare.ErpDatabase as ErpSqlServerDatabase).ServerName == serverName))
                {
                    return compare;
                }
            }

            return company;
        }

        /// <summary>
        /// Finds the first company whose Code equals the data area. For products of generation 2 or
        /// lower the partition is ignored. For later generations PartitionID must also match, so
        /// with partition "1" a company with that code in partition "2" is skipped. Returns null
        /// when nothing matches.
        /// </summary>
        private AcceleratorCompany GetAXCompanyFromList(List<AcceleratorCompany> companies, string dataArea, string partition)
        {
            AcceleratorCompany company = null;

            foreach (AcceleratorCompany compare in companies)
            {
                if (compare.Code == dataArea)
                {
                    if (GlobalsRegistry.Product.Generation <= 2)
                    {
                        // no partition detected
                        return compare;
                    }
                    else
                    {
                        if (compare.PartitionID == partition)
                        {
                            // partition detected
                            return compare;
                        }
                    }
                }
            }

            return company;
        }

        /// <summary>
        /// Lays the attributes present on a saved company element over a company object, and absent
        /// attributes leave the existing values as they are. It reads back the optional company
        /// attributes that BuildSourceSystemNode writes.
        /// </summary>
        private void UpdateCompany(AcceleratorCompany company, XmlNode companyNode)
        {
            if (companyNode.Attributes["code"] != null)
            {
                company.Code = companyNode.Attributes["code"].Value.ToString();
            }
            if (companyNode.Attributes["id"] != null)
            {
                // int.Parse throws a FormatException for a non-numeric id, and that exception
                // leaves LoadProjectSourceSystem uncaught.
                company.Id = int.Parse(companyNode.Attributes["id"].Value.ToString());
            }
            if (companyNode.Attributes["databasename"] != null)
            {
                company.DatabaseName = companyNode.Attributes["databasename"].Value.ToString();
            }
            if (companyNode.Attributes["partitionid"] != null)
            {
                company.PartitionID = companyNode.Attributes["partitionid"].Value.ToString();
            }
            if (companyNode.Attributes["isvirtual"] != null)
            {
                // Convert.ToBoolean accepts "True" or "False" in any letter case, the text that
                // bool.ToString writes.
                company.IsVirtual = Convert.ToBoolean(companyNode.Attributes["isvirtual"].Value.ToString());
            }
            if (companyNode.Attributes["googleaccountid"] != null)
            {
                company.GoogleAccountId = companyNode.Attributes["googleaccountid"].Value.ToString();
            }
            // This mixed-case attribute name must match the writer exactly, because XML attribute
            // names are case-sensitive.
            if (companyNode.Attributes["googleAccountname"] != null)
            {
                company.GoogleAccountName = companyNode.Attributes["googleAccountname"].Value.ToString();
            }
            if (companyNode.Attributes["googlequotauser"] != null)
            {
                company.GoogleQuotaUser = companyNode.Attributes["googlequotauser"].Value.ToString();
            }
            if (companyNode.Attributes["internalname"] != null)
            {
                company.InternalName = companyNode.Attributes["internalname"].Value.ToString();
            }
            if (companyNode.Attributes["uid"] != null)
            {
                company.Uid = companyNode.Attributes["uid"].Value.ToString();
            }

            // CDK company specifics
            if (companyNode.Attributes["intellidealercompanycode"] != null)
            {
                // Read for any product when present, although only biacdk saves these attributes.
                company.intellidealerCompanyCode = companyNode.Attributes["intellidealercompanycode"].Value.ToString();
            }
            if (companyNode.Attributes["intellidealerdivisioncode"] != null)
            {
                company.intellidealerDivisionCode = companyNode.Attributes["intellidealerdivisioncode"].Value.ToString();
            }
        }
        #endregion Helper functions
    }

}
