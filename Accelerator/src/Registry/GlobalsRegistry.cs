/*
 * Holds the wizard's shared state in two forms: static properties that the pages set and read,
 * such as Data, Product and the upgrade choices, and instance properties reached through the
 * Instance singleton. The build's identity comes from assembly metadata and the assembly version.
 * The product and language catalogue and the country list are read from XML files in the program
 * folder on first use and then kept for the life of the process. Local SQL Server and Analysis
 * Services instances are found in the registry, and their service logon accounts are read from the
 * services key. Several members read Data, so Data must be set before they are used.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using Accelerator.MELMETIX_Settings;
using Accelerator.melmetix.com.license;
using Microsoft.SqlServer.Management.Common;
using Microsoft.Win32;
using Server = Microsoft.SqlServer.Management.Smo.Server;

namespace Accelerator
{
    /// <summary>
    /// Settings shared by the whole wizard: the build's identity and product catalogue, loaded from
    /// AcceleratorCommon.xml and Countries.xml in the program folder, the choices made on the pages,
    /// and helpers computed from them.
    /// </summary>
    public class GlobalsRegistry
    {
        /// <summary>
        /// Both file names are resolved against EnvironmentSettings.Instance.AcceleratorDirectory,
        /// so the files must sit beside the program and not in the working directory.
        /// </summary>
        private const string CommonFileName = "AcceleratorCommon.xml";
        private const string CountriesFileName = "Countries.xml";
        /// <summary>
        /// Key phrase given to SymmetricKey by EncryptString and DecryptString. Text encrypted
        /// under one phrase can only be decrypted with that same phrase, so changing it leaves
        /// passwords already stored in project files unreadable.
        /// </summary>
        private const string PassPhrase = "{00000000-0000-0000-0000-000000000000}";
        /// <summary>
        /// ContainsIllegalChars and IllegalCharsString both read this string, so a character added
        /// here is refused and listed in the message at once. ReplaceIllegalChars does not use it;
        /// it delegates to FileFolderRegistry.
        /// </summary>
        private const string IllegalChars = ".,;'`:/\\*|?\"&%$!+=()[]{}<>";

        /// <summary>
        /// Every entry is upper case because IsMemberPropertyReservedWord upper-cases its input
        /// before the lookup; a new entry in lower case would never match.
        /// </summary>
        private static readonly string[] memberPropertyReservedWords = new string[]
        {
            "CAPTION", "CATALOG_NAME", "CHILDREN_CARDINALITY", "CUBE_NAME", "CUSTOM_ROLLUP", "CUSTOM_ROLLUP_PROPERTIES",
            "DESCRIPTION", "DIMENSION_UNIQUE_NAME", "HIERARCHY_UNIQUE_NAME", "ID", "IS_DATAMEMBER", "IS_PLACEHOLDERMEMBER",
            "KEY", "LCID", "LEVEL", "LEVEL_NUMBER", "LEVEL_UNIQUE_NAME", "MEMBER_CAPTION", "MEMBER_GUID", "MEMBER_KEY",
            "MEMBER_NAME", "MEMBER_ORDINAL", "MEMBER_TYPE", "MEMBER_UNIQUE_NAME", "MEMBER_VALUE", "NAME", "PARENT_COUNT",
            "PARENT_LEVEL", "PARENT_UNIQUE_NAME", "SCHEMA_NAME", "SKIPPED_LEVELS", "UNARY_OPERATOR", "UNIQUE_NAME", "VALUE"
        };

        /// <summary>
        /// Created when the type is initialised. The protected constructor exists so that
        /// Accelerator.Registry.GlobalsRegistry can derive from this class.
        /// </summary>
        private static readonly GlobalsRegistry instance = new GlobalsRegistry();
        /// <summary>
        /// These static caches are filled on first read and never cleared, so a file or registry
        /// change made while the wizard runs is not seen.
        /// </summary>
        private static XmlDocument acceleratorCommonXml;
        private static List<AccProduct> products;
        private static List<AccLanguage> productLanguages;
        private static List<InstanceInfo> sqlServerInstanceInfos;
        private static List<InstanceInfo> analysisServicesInstanceInfos;
        private static string versionName;

        /// <summary>
        /// Instance-level cache, filled on first read of Countries.
        /// </summary>
        private List<CountryInfo> countries;
        /// <summary>
        /// Defaults before any page sets them: an empty package folder, no navigation bar, and
        /// backup on.
        /// </summary>
        private string ssisPackageFolder = "";
        private bool installNavigationBar = false;
        private bool backupMELMETIX = true;

        protected GlobalsRegistry()
        {
        }

        public static GlobalsRegistry Instance
        {
            get { return instance; }
        }

        #region Settings set by the pages

        /// <summary>
        /// Static settings shared by every page; until a page assigns them they hold the type
        /// defaults, null or false.
        /// </summary>
        public static Utilities.XmlLog XmlLog { get; set; }
        public static AcceleratorData Data { get; set; }
        public static AccProduct Product { get; set; }
        public static bool IncludeGenericDimensions { get; set; }
        public static bool CompleteShowStatistics { get; set; }
        public static bool SqlUseColumnIdentifier { get; set; }
        public static string pageTag { get; set; }
        public static string UpgradeVersion { get; set; }
        public static string UpgradeFolder { get; set; }
        public static string UpgradeCabFileUrl { get; set; }
        public static string LicenseKey { get; set; }

        /// <summary>
        /// Null when Data is null or holds another kind of AcceleratorData; the same holds for
        /// CDKIntelliDealerData.
        /// </summary>
        public static DynamicsAXAcceleratorData AxaptaData
        {
            get { return Data as DynamicsAXAcceleratorData; }
        }

        public static CDKIntelliDealerAcceleratorData CDKIntelliDealerData
        {
            get { return Data as CDKIntelliDealerAcceleratorData; }
        }

        #endregion

        #region Build identity and catalogue

        /// <summary>
        /// AcceleratorCommon.xml from the program folder.
        /// </summary>
        public static XmlDocument AcceleratorCommonXml
        {
            get
            {
                // If Load throws, the exception reaches the caller and the field stays null, so
                // the next read tries to load the file again.
                if (acceleratorCommonXml == null)
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(Path.Combine(EnvironmentSettings.Instance.AcceleratorDirectory.FullName, CommonFileName));
                    acceleratorCommonXml = document;
                }
                return acceleratorCommonXml;
            }
        }

        /// <summary>
        /// Build id such as bianav2019: the product line, the SQL Server version and possibly "inmemory".
        /// It is compiled into the program (the VersionName assembly metadata), so no file beside it changes the build.
        /// </summary>
        public static string VersionName
        {
            get
            {
                // BuildMetadata returns null when the metadata is absent; the field then stays
                // null and the lookup runs again on each read.
                if (versionName == null)
                {
                    versionName = BuildMetadata("VersionName");
                }
                return versionName;
            }
        }

        /// <summary>
        /// A value of the build, from the assembly metadata that Accelerator.csproj sets.
        /// </summary>
        private static string BuildMetadata(string key)
        {
            // The false argument is ignored for assemblies. When several attributes share the key,
            // the first one found wins.
            foreach (AssemblyMetadataAttribute metadata in typeof(GlobalsRegistry).Assembly.GetCustomAttributes(typeof(AssemblyMetadataAttribute), false))
            {
                if (metadata.Key == key)
                {
                    return metadata.Value;
                }
            }
            return null;
        }

        public static string PlatformIndependentVersionName
        {
            get
            {
                // Removes every year token and "inmemory" wherever they occur in the name, so
                // "bianav2019inmemory" becomes "bianav". Products and DemoMode both compare
                // against this result.
                return VersionName.Replace("2005", "").Replace("2008", "").Replace("2012", "").Replace("2014", "").Replace("2016", "").Replace("2017", "").Replace("2019", "").Replace("inmemory", "");
            }
        }

        public static bool DemoMode
        {
            // The comparison ignores case and looks only at the end of the stripped name, so a
            // name ending in "Demo2019" also counts.
            get { return PlatformIndependentVersionName.EndsWith("demo", StringComparison.OrdinalIgnoreCase); }
        }

        public static string MainProductName
        {
            get { return AcceleratorCommonXml.DocumentElement.GetAttribute("mainproductname"); }
        }

        /// <summary>
        /// 2: the licence is checked on the requirements page. Compiled in like VersionName.
        /// </summary>
        public static int LicenseNavigationVersion
        {
            // Throws when the metadata is missing or is not an integer in invariant form.
            get { return int.Parse(BuildMetadata("LicenseNavigationVersion"), CultureInfo.InvariantCulture); }
        }

        public static int Major
        {
            get { return AssemblyVersion.Major; }
        }

        public static int Minor
        {
            get { return AssemblyVersion.Minor; }
        }

        public static int Build
        {
            get { return AssemblyVersion.Build; }
        }

        public static string VersionText
        {
            get { return Major + "." + Minor + ".0." + Build; }
        }

        private static Version AssemblyVersion
        {
            get { return typeof(GlobalsRegistry).Assembly.GetName().Version; }
        }

        /// <summary>
        /// The products of this build: the catalogue entries whose line is the platform independent version name.
        /// </summary>
        public static List<AccProduct> Products
        {
            get
            {
                if (products == null)
                {
                    List<AccProduct> list = new List<AccProduct>();
                    // An element without an attribute yields "" from GetAttribute, so a product
                    // with no line attribute matches only an empty platform independent name.
                    foreach (XmlElement node in AcceleratorCommonXml.SelectNodes("/accelerator/products/product"))
                    {
                        // The comparison ignores case under the invariant culture; products of
                        // other lines are skipped.
                        if (string.Compare(node.GetAttribute("line"), PlatformIndependentVersionName, true, CultureInfo.InvariantCulture) == 0)
                        {
                            AccProduct product = new AccProduct();
                            product.Id = node.GetAttribute("id");
                            product.Version = node.GetAttribute("version");
                            product.Name = node.GetAttribute("name");
                            product.VersionName = node.GetAttribute("versionname");
                            product.Folder = node.GetAttribute("folder");
                            product.SubFolder = node.GetAttribute("subfolder");
                            list.Add(product);
                        }
                    }
                    // The list is assigned only after it is complete, so an exception during
                    // reading leaves the cache null.
                    products = list;
                }
                return products;
            }
        }

        public static List<AccLanguage> ProductLanguages
        {
            get
            {
                if (productLanguages == null)
                {
                    List<AccLanguage> list = new List<AccLanguage>();
                    // Unlike Products, languages are not filtered by line; each language element
                    // in the catalogue is listed.
                    foreach (XmlElement node in AcceleratorCommonXml.SelectNodes("/accelerator/productlanguages/language"))
                    {
                        AccLanguage language = new AccLanguage();
                        language.Code = node.GetAttribute("code");
                        language.Name = node.GetAttribute("name");
                        list.Add(language);
                    }
                    productLanguages = list;
                }
                return productLanguages;
            }
        }

        #endregion

        #region Local SQL Server and Analysis Services instances

        public static List<InstanceInfo> SqlServerInstanceInfos
        {
            get
            {
                if (sqlServerInstanceInfos == null)
                {
                    // The arguments are the subkey under Instance Names, the service name of the
                    // default instance, and the prefix put before a named instance's name to form
                    // its service name.
                    sqlServerInstanceInfos = FindInstances("SQL", "MSSQLSERVER", "MSSQL$");
                }
                return sqlServerInstanceInfos;
            }
        }

        public static List<InstanceInfo> AnalysisServicesInstanceInfos
        {
            get
            {
                if (analysisServicesInstanceInfos == null)
                {
                    analysisServicesInstanceInfos = FindInstances("OLAP", "MSSQLServerOLAPService", "MSOLAP$");
                }
                return analysisServicesInstanceInfos;
            }
        }

        /// <summary>
        /// Reads the instances of one kind (SQL or OLAP) from the registry: Instance Names\kind lists name = id,
        /// and id\Setup holds the version. The default instance MSSQLSERVER gets Instance null.
        /// </summary>
        private static List<InstanceInfo> FindInstances(string kind, string defaultServiceName, string namedServicePrefix)
        {
            List<InstanceInfo> list = new List<InstanceInfo>();
            // The key is opened read-only. A null valueName means the key only has to exist for
            // the native branch to be taken.
            RegistryKey names = OpenSoftwareSubkey(global::Microsoft.Win32.Registry.LocalMachine, @"Microsoft\Microsoft SQL Server\Instance Names\" + kind, false, null);
            if (names != null)
            {
                foreach (string name in names.GetValueNames())
                {
                    InstanceInfo info = new InstanceInfo();
                    // In both kinds the default instance is the value named MSSQLSERVER, compared
                    // without regard to case.
                    bool isDefault = string.Compare(name, "MSSQLSERVER", true) == 0;
                    info.Instance = isDefault ? null : name;
                    // The instance id is the data stored under the name. A Setup key without a
                    // Version value makes OpenSoftwareSubkey try the Wow6432Node copy; if neither
                    // has it, Version is left unset.
                    RegistryKey setup = OpenSoftwareSubkey(global::Microsoft.Win32.Registry.LocalMachine, @"Microsoft\Microsoft SQL Server\" + names.GetValue(name) + @"\Setup", false, "Version");
                    if (setup != null)
                    {
                        info.Version = (string)setup.GetValue("Version");
                        setup.Close();
                    }
                    // A named instance SQLEXPRESS of kind SQL gives the service
                    // "MSSQL$SQLEXPRESS"; the default instance gives defaultServiceName.
                    info.ServiceAccount = ServiceStartName(isDefault ? defaultServiceName : namedServicePrefix + name);
                    list.Add(info);
                }
                names.Close();
            }
            return list;
        }

        /// <summary>
        /// The logon account of a Windows service, as the service control manager keeps it in the registry; "" if absent.
        /// </summary>
        private static string ServiceStartName(string serviceName)
        {
            using (RegistryKey service = global::Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + serviceName))
            {
                // Returns "" both when the service key is missing and when ObjectName is absent or
                // is not a string.
                return service == null ? "" : (service.GetValue("ObjectName") as string ?? "");
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Encrypts a password for a project file; DecryptString reverses it.
        /// </summary>
        public static string EncryptString(string clearText)
        {
            // A new SymmetricKey is built from the same phrase on each call, so every encryption
            // and decryption uses one shared key.
            return new SymmetricKey(PassPhrase).EncryptStringBase64(clearText);
        }

        public static string DecryptString(string cipherText)
        {
            return new SymmetricKey(PassPhrase).DecryptStringBase64(cipherText);
        }

        public static bool ContainsIllegalChars(string name)
        {
            return name.IndexOfAny(IllegalChars.ToCharArray()) >= 0;
        }

        public static string IllegalCharsString()
        {
            StringBuilder text = new StringBuilder();
            foreach (char c in IllegalChars)
            {
                // Each character is followed by a space, and the trailing space is trimmed, which
                // gives ". , ; ' ` : / \ * | ? ..." for showing in a message.
                text.Append(c).Append(' ');
            }
            return text.ToString().Trim();
        }

        public static string ReplaceIllegalChars(string name)
        {
            return Registry.FileFolderRegistry.Instance.MakeSafeFilename(name);
        }

        public static bool IsMemberPropertyReservedWord(string name)
        {
            // "Caption" becomes "CAPTION" and is found; the comparison ignores culture-specific
            // casing.
            return Array.IndexOf(memberPropertyReservedWords, name.ToUpperInvariant()) >= 0;
        }

        public static Server GetSmoServer()
        {
            // Reads the connection settings from Data, so Data must be set first.
            return GetSmoServer(Data.SsdeInstanceName, Data.SsdeIntegratedSecurity, Data.SsdeUserName, Data.SsdePassword);
        }

        public static Server GetSmoServer(string instanceName, bool integratedSecurity, string userName, string password)
        {
            if (integratedSecurity)
            {
                // Connects with the Windows identity of the running process; userName and password
                // are ignored.
                return new Server(instanceName);
            }
            // Connects with a SQL Server login made of userName and password.
            return new Server(new ServerConnection(instanceName, userName, password));
        }

        /// <summary>
        /// Opens SOFTWARE\subPath, or SOFTWARE\Wow6432Node\subPath when the first is missing or lacks valueName;
        /// null when neither has it.
        /// </summary>
        public static RegistryKey OpenSoftwareSubkey(RegistryKey root, string subPath, bool writable, string valueName)
        {
            // The native SOFTWARE branch is tried first, and Wow6432Node only when the first
            // branch gives no usable key.
            foreach (string prefix in new string[] { @"SOFTWARE\", @"SOFTWARE\Wow6432Node\" })
            {
                RegistryKey key = root.OpenSubKey(prefix + subPath, writable);
                if (key != null)
                {
                    if (valueName == null || key.GetValue(valueName) != null)
                    {
                        // The caller owns the returned key and must close it, as FindInstances
                        // does.
                        return key;
                    }
                    // A key that exists but lacks valueName is closed before the next branch is
                    // tried.
                    key.Close();
                }
            }
            return null;
        }

        #endregion

        #region Instance settings

        public string EMConnectionName { get; set; }
        public string SssaJobName { get; set; }
        public string BusinessAreasProductId { get; set; }
        public string AntserverFileVersion { get; set; }
        public int AntserverBuildNumber { get; set; }
        public string NotificationEmail { get; set; }
        public bool AddNewConnection { get; set; }
        public bool DeleteExistingAnalysis { get; set; }
        public bool InstallSampleAnalysis { get; set; }
        public bool InstallSampleAnalysisInFolder { get; set; }
        public bool OverwriteExistingAnalysis { get; set; }
        public bool MergeCubes { get; set; }
        public bool MergeCubesKeepBase { get; set; }
        public int ConcurrentTableTransfers { get; set; }
        public bool Executable32Selected { get; set; }
        public bool LoadedFromProject { get; set; }
        public bool InstallWithoutData { get; set; }
        public FileInfo ProjectFileToLoad { get; set; }
        public XmlDocument InMemoryXml { get; set; }
        public XmlDocument InMemoryDataModel { get; set; }
        public string InMemoryDataModelFileName { get; set; }
        public DirectoryInfo InMemorySchedulerFolder { get; set; }
        public DirectoryInfo InMemoryDataFolder { get; set; }
        public string InMemorySchedulerExecutable { get; set; }
        public string InMemoryImportExecutable { get; set; }
        public string InMemoryExcelAssembly { get; set; }
        public string InMemoryDatabaseExecutable { get; set; }
        public FileVersionInfo InMemorySchedulerVersion { get; set; }
        public FileVersionInfo InMemoryDatabaseVersion { get; set; }
        public object InMemoryDeployScript { get; set; }
        public string InMemoryProjectId { get; set; }

        public bool InstallNavigationBar
        {
            get { return installNavigationBar; }
            set { installNavigationBar = value; }
        }

        public bool BackupMELMETIX
        {
            get { return backupMELMETIX; }
            set { backupMELMETIX = value; }
        }

        public string SSISPackageFolder
        {
            get { return ssisPackageFolder; }
            set { ssisPackageFolder = value; }
        }

        /// <summary>
        /// The same setting as Data.IncrementalUpdate, which Accelerator.xml fills.
        /// </summary>
        public bool IncrementalUpdate
        {
            // This property has no field of its own; it reads and writes Data, so it throws while
            // Data is null.
            get { return Data.IncrementalUpdate; }
            set { Data.IncrementalUpdate = value; }
        }

        public bool x86Mode
        {
            // True for any 32-bit process, also when it runs on 64-bit Windows.
            get { return !Environment.Is64BitProcess; }
        }

        /// <summary>
        /// The 32-bit DTExec.exe of the chosen SQL Server version, or null when it is not installed.
        /// </summary>
        public string Executable32
        {
            get
            {
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                // With PlatformVersion 2016 this becomes "...\Microsoft SQL
                // Server\130\DTS\Binn\DTExec.exe" under the x86 Program Files folder.
                string file = Path.Combine(folder, @"Microsoft SQL Server\" + SqlServerFolderNumber() + @"\DTS\Binn\DTExec.exe");
                return File.Exists(file) ? file : null;
            }
        }

        private static string SqlServerFolderNumber()
        {
            // PlatformVersion is matched against the SqlServerVersion year constants.
            switch (Registry.AcceleratorRegistry.Instance.PlatformVersion)
            {
                case Registry.SqlServerVersion.SqlServer2008:
                    return "100";
                case Registry.SqlServerVersion.SqlServer2012:
                    return "110";
                case Registry.SqlServerVersion.SqlServer2014:
                    return "120";
                case Registry.SqlServerVersion.SqlServer2016:
                    return "130";
                case Registry.SqlServerVersion.SqlServer2017:
                    return "140";
                case Registry.SqlServerVersion.SqlServer2019:
                    return "150";
                default:
                    // SqlServer2005 and any value not listed above both fall here.
                    return "90";
            }
        }

        public bool CustomScriptPackageInitialize
        {
            // This property and the two that follow always return false; no setting changes them.
            get { return false; }
        }

        public bool CustomScriptPackagePostProcess
        {
            get { return false; }
        }

        public bool CustomScriptPackageTransfer
        {
            get { return false; }
        }

        /// <summary>
        /// Countries.xml from the program folder, sorted by name.
        /// </summary>
        public List<CountryInfo> Countries
        {
            get
            {
                if (countries == null)
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(Path.Combine(EnvironmentSettings.Instance.AcceleratorDirectory.FullName, CountriesFileName));
                    List<CountryInfo> list = new List<CountryInfo>();
                    foreach (XmlElement node in document.SelectNodes("/countries/country"))
                    {
                        // Country codes are upper-cased so they compare uniformly; names are kept
                        // as written in the file.
                        list.Add(new CountryInfo { ISOCode = node.GetAttribute("code").ToUpperInvariant(), Name = node.GetAttribute("name") });
                    }
                    // The sort uses the current culture, so the order of accented names follows
                    // the thread's culture.
                    list.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCulture));
                    countries = list;
                }
                return countries;
            }
        }

        /// <summary>
        /// Data warehouse name from an ERP name: each run of letters and digits starts with a capital and the
        /// other characters are dropped, "Sell-to Customer No." gives "SellToCustomerNo".
        /// </summary>
        public string ToCamelCase(string name)
        {
            StringBuilder result = new StringBuilder();
            bool startOfWord = true;
            foreach (char c in name)
            {
                if (char.IsLetterOrDigit(c))
                {
                    // Trace for "no.2 item": n becomes N, then o; the "." starts a new word; 2
                    // stays 2; the space starts a new word; i becomes I, then tem. The result is
                    // "No2Item". Empty input gives "".
                    result.Append(startOfWord ? char.ToUpperInvariant(c) : c);
                    startOfWord = false;
                }
                else
                {
                    startOfWord = true;
                }
            }
            return result.ToString();
        }

        public string ResolveActualTableName(string tableName, AcceleratorCompany company)
        {
            // First removes any company part from tableName, then qualifies the bare name for the
            // given company, using two AcceleratorCompany methods.
            return company.MakeQualifiedName(company.StripCompanyName(tableName));
        }

        public string GetExePath()
        {
            return EnvironmentSettings.Instance.AcceleratorDirectory.FullName;
        }

        /// <summary>
        /// Logon account of the Analysis Services service of Data.AnalysisServicesInstanceName.
        /// </summary>
        public string GetASLogonAccount()
        {
            string instanceName = Data.AnalysisServicesInstanceName;
            // "SERVER\INST" gives the service "MSOLAP$INST"; a name without a backslash is treated
            // as the default instance.
            int separator = instanceName.IndexOf('\\');
            if (separator < 0)
            {
                return ServiceStartName("MSSQLServerOLAPService");
            }
            return ServiceStartName("MSOLAP$" + instanceName.Substring(separator + 1));
        }

        public bool IncludesProductLanguage(string code)
        {
            // Codes are compared without regard to case.
            return ProductLanguages.Exists(l => string.Compare(l.Code, code, true) == 0);
        }

        #endregion
    }
}

namespace Accelerator.Registry
{
    /// <summary>
    /// The name under which two callers reach Accelerator.GlobalsRegistry.
    /// </summary>
    public class GlobalsRegistry : Accelerator.GlobalsRegistry
    {
        /// <summary>
        /// No object of this class is created. Its static members are the base class's, so
        /// GlobalsRegistry.Instance returns the base singleton.
        /// </summary>
        private GlobalsRegistry()
        {
        }
    }
}
