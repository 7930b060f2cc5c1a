// Stand-in for the Analysis Services management library (AMO): the server, kept as a folder store.
//
// Setting: "AnalysisServicesStore" - read from the environment variable of that name, else from the
// appSettings key of that name. It names the store root folder; server X ("Data Source=X" or just "X")
// is the sub-folder X of that root, which must exist for Connect to succeed.
// Per server folder:
//   <DatabaseID>.xmla   one XMLA Create script per stored database (written by Scripter on Update)
//   server.xml          optional server facts: <Server><Version/><Edition/><ProductName/><ProductLevel/>
//                       <ServerProperties><ServerProperty><Name/><Value/></ServerProperty>...</ServerProperties></Server>
//                       (defaults below where absent)
//   processing.log      one line per Process call
//   Backup\             the default BackupDir, made on Connect
// No engine runs: processing is recorded only. A backup (.abf) is a database as the store keeps it (the file
// <DatabaseID>.xmla); Restore adds it to the store under the name given, as its ID and name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Text;
using System.Xml;

namespace Microsoft.AnalysisServices
{
    public class Server : NamedComponent
    {
        private DatabaseCollection databases;
        private ServerPropertyCollection serverProperties;
        internal ServerStore Store;

        public Server()
        {
            databases = new DatabaseCollection(this);
            serverProperties = new ServerPropertyCollection();
        }

        public bool Connected
        {
            get { return Store != null; }
        }

        public DatabaseCollection Databases
        {
            get { return databases; }
        }

        public ServerPropertyCollection ServerProperties
        {
            get { return serverProperties; }
        }

        public string Version { get; private set; }

        public ServerEdition Edition { get; private set; }

        public string ProductName { get; private set; }

        public string ProductLevel { get; private set; }

        /// <summary>
        /// Only the Data Source or Server key is read, and every other key of the connection
        /// string, credentials included, is ignored. AMO uses those keys for the connection.
        /// </summary>
        public void Connect(string connectionString)
        {
            string serverName = connectionString.Trim();
            if (serverName.Contains("="))
            {
                serverName = null;
                foreach (string part in connectionString.Split(';'))
                {
                    string[] pair = part.Split(new char[] { '=' }, 2);
                    string key = pair[0].Trim().Replace(" ", "");
                    if (pair.Length == 2 && (key.Equals("DataSource", StringComparison.OrdinalIgnoreCase) || key.Equals("Server", StringComparison.OrdinalIgnoreCase)))
                    {
                        serverName = pair[1].Trim();
                    }
                }
                if (string.IsNullOrEmpty(serverName))
                {
                    throw new ArgumentException("The connection string has no Data Source.");
                }
            }
            ServerStore store = ServerStore.Open(serverName);
            databases.Clear();
            foreach (Database database in store.Load())
            {
                databases.Attach(database);
            }
            ReadFacts(store);
            Directory.CreateDirectory(serverProperties["BackupDir"].Value);
            Name = serverName;
            ID = serverName;
            Store = store;
        }

        private void ReadFacts(ServerStore store)
        {
            XmlDocument settings = store.ReadSettings();
            // AMO reports version, edition, product name and level from the server itself. Here
            // they come from server.xml, or else from these fixed defaults, and an edition name
            // outside this stub's four values makes Enum.Parse throw.
            Version = Fact(settings, "Version", "15.0.2000.5");
            Edition = (ServerEdition)Enum.Parse(typeof(ServerEdition), Fact(settings, "Edition", "Developer"), true);
            ProductName = Fact(settings, "ProductName", "Microsoft SQL Server Analysis Services");
            ProductLevel = Fact(settings, "ProductLevel", "RTM");
            serverProperties.items.Clear();
            if (settings != null)
            {
                foreach (XmlElement property in settings.SelectNodes("/Server/ServerProperties/ServerProperty"))
                {
                    serverProperties.Set(property["Name"].InnerText, property["Value"] == null ? "" : property["Value"].InnerText);
                }
            }
            serverProperties.SetDefault("CollationName", "Latin1_General_CI_AS");
            serverProperties.SetDefault("Language", "1033");
            serverProperties.SetDefault("BackupDir", Path.Combine(store.Folder, "Backup"));
        }

        private static string Fact(XmlDocument settings, string name, string defaultValue)
        {
            XmlNode node = settings == null ? null : settings.SelectSingleNode("/Server/" + name);
            return node == null ? defaultValue : node.InnerText.Trim();
        }

        public void Disconnect()
        {
            Store = null;
        }

        // Runs an XMLA Create of a database; errors come back as messages of the result.
        public XmlaResultCollection Execute(string command)
        {
            if (!Connected)
            {
                throw new InvalidOperationException("The server is not connected.");
            }
            XmlaResultCollection results = new XmlaResultCollection();
            XmlaResult result = new XmlaResult();
            results.Add(result);
            try
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(command);
                XmlElement definition = ServerStore.DatabaseDefinition(document);
                if (definition == null)
                {
                    result.Messages.Add("Only an XMLA Create command with the definition of a database can be run on this server.");
                    return results;
                }
                Database database = (Database)AsslSerializer.Read(definition, typeof(Database));
                if (string.IsNullOrEmpty(database.ID) || string.IsNullOrEmpty(database.Name))
                {
                    result.Messages.Add("The database definition must have an ID and a Name.");
                    return results;
                }
                string refusal = Add(database, document.DocumentElement.GetAttribute("AllowOverwrite") == "true");
                if (refusal != null)
                {
                    result.Messages.Add(refusal);
                }
            }
            catch (Exception ex)
            {
                result.Messages.Add(ex.Message);
            }
            return results;
        }

        public void Restore(string file, string databaseName, bool allowOverwrite)
        {
            if (!Connected)
            {
                throw new InvalidOperationException("The server is not connected.");
            }
            Database database = ServerStore.Read(file);
            database.ID = databaseName;
            database.Name = databaseName;
            string refusal = Add(database, allowOverwrite);
            if (refusal != null)
            {
                throw new InvalidOperationException(refusal);
            }
        }

        // Adds the database to the server and its store, in place of one with the same ID only where that is
        // allowed; otherwise says why not.
        private string Add(Database database, bool allowOverwrite)
        {
            Database existing = databases.Find(database.ID);
            if (existing != null)
            {
                if (!allowOverwrite)
                {
                    return "The database with the ID of '" + database.ID + "' already exists.";
                }
                databases.Remove(existing);
            }
            databases.Add(database);
            Store.Save(database);
            return null;
        }
    }

    internal class ServerStore
    {
        internal const string SettingName = "AnalysisServicesStore";

        private readonly string folder;

        private ServerStore(string folder)
        {
            this.folder = folder;
        }

        internal string Folder
        {
            get { return folder; }
        }

        internal static ServerStore Open(string serverName)
        {
            string root = Environment.GetEnvironmentVariable(SettingName);
            if (string.IsNullOrEmpty(root))
            {
                root = ConfigurationManager.AppSettings[SettingName];
            }
            if (string.IsNullOrEmpty(root))
            {
                throw new InvalidOperationException("A connection cannot be made to '" + serverName + "': no Analysis Services store is set (environment variable or appSettings key '" + SettingName + "').");
            }
            string folder = Path.Combine(root, FileName(serverName));
            if (!Directory.Exists(folder))
            {
                throw new InvalidOperationException("A connection cannot be made to '" + serverName + "': the store " + root + " has no folder for this server.");
            }
            return new ServerStore(folder);
        }

        // Keeps letters, digits, space, '-', '_' and '.'; any other character becomes %XXXX.
        private static string FileName(string name)
        {
            StringBuilder builder = new StringBuilder();
            foreach (char c in name)
            {
                if (char.IsLetterOrDigit(c) || c == ' ' || c == '-' || c == '_' || (c == '.' && builder.Length > 0))
                {
                    builder.Append(c);
                }
                else
                {
                    builder.Append('%').Append(((int)c).ToString("X4"));
                }
            }
            return builder.ToString();
        }

        private string DatabaseFile(Database database)
        {
            return Path.Combine(folder, FileName(database.ID) + ".xmla");
        }

        internal XmlDocument ReadSettings()
        {
            string file = Path.Combine(folder, "server.xml");
            if (!File.Exists(file))
            {
                return null;
            }
            XmlDocument settings = new XmlDocument();
            settings.Load(file);
            return settings;
        }

        internal List<Database> Load()
        {
            List<Database> result = new List<Database>();
            foreach (string file in Directory.GetFiles(folder, "*.xmla"))
            {
                result.Add(Read(file));
            }
            return result;
        }

        // A database kept as a file of the store, or as a backup.
        internal static Database Read(string file)
        {
            XmlDocument document = new XmlDocument();
            document.Load(file);
            XmlElement definition = DatabaseDefinition(document);
            if (definition == null)
            {
                throw new InvalidDataException("The file " + file + " holds no database definition.");
            }
            return (Database)AsslSerializer.Read(definition, typeof(Database));
        }

        // The database definition of an XMLA Create, or null.
        internal static XmlElement DatabaseDefinition(XmlDocument document)
        {
            XmlNamespaceManager namespaces = new XmlNamespaceManager(document.NameTable);
            namespaces.AddNamespace("xmla", AsslSerializer.EngineNamespace);
            return document.SelectSingleNode("/xmla:Create/xmla:ObjectDefinition/xmla:Database", namespaces) as XmlElement;
        }

        internal void Save(Database database)
        {
            string file = DatabaseFile(database);
            string temporary = file + ".tmp";
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(temporary, settings))
            {
                new Scripter().ScriptCreate(new MajorObject[] { database }, writer, true);
            }
            File.Copy(temporary, file, true);
            File.Delete(temporary);
        }

        internal void Delete(Database database)
        {
            File.Delete(DatabaseFile(database));
        }

        internal void RecordProcessing(MajorObject major, ProcessType type, ErrorConfiguration errorConfiguration)
        {
            Database database = major.FindAncestor<Database>();
            if (!File.Exists(DatabaseFile(database)))
            {
                throw new InvalidOperationException("The database '" + database.Name + "' does not exist on the server; update it before processing.");
            }
            string line = DateTime.Now.ToString("s") + "\t" + type + "\t" + major.GetType().Name + "\t" + database.ID + "\t" + major.ID;
            if (errorConfiguration != null)
            {
                // Only the key error limit and the two key error actions reach the log.
                // KeyNotFound, KeyDuplicate and the null-key options are ignored, while AMO
                // applies all of them when processing.
                line += "\tKeyErrorLimit=" + errorConfiguration.KeyErrorLimit + " KeyErrorLimitAction=" + errorConfiguration.KeyErrorLimitAction + " KeyErrorAction=" + errorConfiguration.KeyErrorAction;
            }
            File.AppendAllText(Path.Combine(folder, "processing.log"), line + Environment.NewLine);
        }
    }

    public class ServerProperty
    {
        internal ServerProperty(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Setting a value changes only this object, because this stub has no Server.Update and
        /// nothing writes server.xml. AMO sends changed properties to the server on Update.
        /// </summary>
        public string Value { get; set; }
    }

    public class ServerPropertyCollection : IEnumerable
    {
        internal readonly List<ServerProperty> items = new List<ServerProperty>();

        internal ServerPropertyCollection()
        {
        }

        // Null when the server has no property of that name.
        public ServerProperty this[string name]
        {
            get { return items.Find(p => p.Name == name); }
        }

        internal void Set(string name, string value)
        {
            items.RemoveAll(p => p.Name == name);
            items.Add(new ServerProperty(name, value));
        }

        internal void SetDefault(string name, string value)
        {
            if (this[name] == null)
            {
                items.Add(new ServerProperty(name, value));
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class XmlaResult
    {
        private XmlaMessageCollection messages = new XmlaMessageCollection();

        public XmlaMessageCollection Messages
        {
            get { return messages; }
        }
    }

    public class XmlaResultCollection : IEnumerable<XmlaResult>
    {
        private readonly List<XmlaResult> items = new List<XmlaResult>();

        internal void Add(XmlaResult result)
        {
            items.Add(result);
        }

        public int Count
        {
            get { return items.Count; }
        }

        public IEnumerator<XmlaResult> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class XmlaMessage
    {
        internal XmlaMessage(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }
    }

    public class XmlaMessageCollection : IEnumerable<XmlaMessage>
    {
        private readonly List<XmlaMessage> items = new List<XmlaMessage>();

        /// <summary>
        /// Every message here is a plain XmlaMessage with a description only. AMO returns XmlaError
        /// or XmlaWarning objects, so code that tests a message for those types finds neither.
        /// </summary>
        internal void Add(string description)
        {
            items.Add(new XmlaMessage(description));
        }

        public int Count
        {
            get { return items.Count; }
        }

        public IEnumerator<XmlaMessage> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class ErrorConfiguration
    {
        public long KeyErrorLimit { get; set; }

        public KeyErrorLimitAction KeyErrorLimitAction { get; set; }

        public KeyErrorAction KeyErrorAction { get; set; }

        public ErrorOption KeyNotFound { get; set; }

        public ErrorOption KeyDuplicate { get; set; }

        public ErrorOption NullKeyConvertedToUnknown { get; set; }

        public ErrorOption NullKeyNotAllowed { get; set; }
    }

    public static class Utils
    {
        private const string InvalidCharacters = ".,;'`:/\\*|?\"&%$!+=()[]{}<>";
        private const int MaximumLength = 100;

        public static string GetSyntacticallyValidID(string id, Type type)
        {
            return Valid(id);
        }

        public static string GetSyntacticallyValidName(string name, Type type)
        {
            return Valid(name);
        }

        // Drops control characters and the characters object names and IDs may not hold; at most 100 characters.
        private static string Valid(string text)
        {
            StringBuilder builder = new StringBuilder();
            foreach (char c in text ?? "")
            {
                if (!char.IsControl(c) && InvalidCharacters.IndexOf(c) < 0)
                {
                    builder.Append(c);
                }
            }
            string result = builder.ToString().Trim();
            return result.Length > MaximumLength ? result.Substring(0, MaximumLength).Trim() : result;
        }
    }
}
