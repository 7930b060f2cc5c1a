// Stand-in: replaces the SSIS Package class and its connection, logging, configuration and
// Foreach-loop collections (Microsoft.SqlServer.Dts.Runtime in Microsoft.SqlServer.ManagedDTS).
// A package persists as XML with the root element DTS:Executable.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Microsoft.SqlServer.Dts.StandIn;

namespace Microsoft.SqlServer.Dts.Runtime
{
    /// <summary>
    /// The IDTSEvents arguments of SaveToXML and LoadFromXML are never read, while SSIS reports
    /// load and save errors and warnings through them.
    /// </summary>
    public class Package : DtsContainer, IDTSSequence
    {
        private Executables executables;
        private PrecedenceConstraints constraints;
        private Connections connections;
        private Configurations configurations;
        private LogProviders logProviders;
        private LoggingOptions loggingOptions;
        private readonly DtsErrors errors = new DtsErrors();

        public Package()
        {
            Name = "Package";
            Reset();
        }

        public Executables Executables
        {
            get { return executables; }
        }

        public PrecedenceConstraints PrecedenceConstraints
        {
            get { return constraints; }
        }

        public Connections Connections
        {
            get { return connections; }
        }

        public Configurations Configurations
        {
            get { return configurations; }
        }

        public LogProviders LogProviders
        {
            get { return logProviders; }
        }

        public LoggingOptions LoggingOptions
        {
            get { return loggingOptions; }
        }

        public DtsErrors Errors
        {
            get { return errors; }
        }

        public DTSLoggingMode LoggingMode { get; set; }
        public bool EnableConfigurations { get; set; }
        public DateTime CreationDate { get; set; }
        public int LocaleID { get; set; }

        internal override string ExecutableType
        {
            get { return "Package"; }
        }

        public void SaveToXML(out string packageXml, IDTSEvents events)
        {
            packageXml = ToXml().OuterXml;
        }

        public void LoadFromXML(XmlNode node, IDTSEvents events)
        {
            XmlElement e = node is XmlDocument ? ((XmlDocument)node).DocumentElement : (XmlElement)node;
            if (e == null || e.LocalName != "Executable" || e.NamespaceURI != DtsXml.Namespace || DtsXml.Get(e, "ExecutableType") != ExecutableType)
                throw new ArgumentException("The XML is not a package: the root element must be DTS:Executable of type Package.");
            Reset();
            ReadXml(e, new DtsLoadContext());
        }

        internal XmlDocument ToXml()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("DTS", "Executable", DtsXml.Namespace);
            doc.AppendChild(root);
            WriteXml(root);
            return doc;
        }

        private void Reset()
        {
            executables = new Executables(this);
            constraints = new PrecedenceConstraints(executables);
            connections = new Connections();
            configurations = new Configurations();
            logProviders = new LogProviders();
            loggingOptions = new LoggingOptions(logProviders);
            errors.Clear();
            LoggingMode = DTSLoggingMode.UseParentSetting;
            EnableConfigurations = false;
            CreationDate = DateTime.Now;
            LocaleID = CultureInfo.CurrentCulture.LCID;
        }

        internal override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            DtsXml.Set(e, "CreationDate", CreationDate.ToString("o", CultureInfo.InvariantCulture));
            DtsXml.Set(e, "LocaleID", LocaleID.ToString(CultureInfo.InvariantCulture));
            DtsXml.Set(e, "LoggingMode", LoggingMode.ToString());
            DtsXml.Set(e, "EnableConfig", EnableConfigurations.ToString());
            connections.WriteXml(e);
            configurations.WriteXml(e);
            logProviders.WriteXml(e);
            loggingOptions.WriteXml(e);
            executables.WriteXml(e);
            constraints.WriteXml(e);
        }

        internal override void ReadXml(XmlElement e, DtsLoadContext context)
        {
            base.ReadXml(e, context);
            CreationDate = DateTime.Parse(DtsXml.Get(e, "CreationDate"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            LocaleID = DtsXml.GetInt(e, "LocaleID", LocaleID);
            LoggingMode = (DTSLoggingMode)Enum.Parse(typeof(DTSLoggingMode), DtsXml.Get(e, "LoggingMode"));
            EnableConfigurations = DtsXml.GetBool(e, "EnableConfig");
            connections.ReadXml(e, context);
            configurations.ReadXml(e);
            logProviders.ReadXml(e);
            loggingOptions.ReadXml(e);
            executables.ReadXml(e, context);
            constraints.ReadXml(e);
        }
    }

    public class ConnectionManager : DtsObject, IDTSConnectionManager90
    {
        private readonly string creationName;
        private readonly object innerObject;
        private string connectionString = "";
        private string qualifier;
        private readonly Dictionary<string, string> expressions = new Dictionary<string, string>();

        internal ConnectionManager(string creationName, object innerObject)
        {
            this.creationName = creationName;
            this.innerObject = innerObject;
            Name = creationName;
            Description = "";
            ID = DtsIds.NewId();
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public string ID { get; internal set; }
        public bool DelayValidation { get; set; }

        public object InnerObject
        {
            get { return innerObject; }
        }

        public string ConnectionString
        {
            get { return innerObject is ConnectionManagerBase ? ((ConnectionManagerBase)innerObject).ConnectionString : connectionString; }
            set
            {
                if (innerObject is ConnectionManagerBase)
                    ((ConnectionManagerBase)innerObject).ConnectionString = value;
                else
                    connectionString = value;
            }
        }

        /// <summary>
        /// Any expression is stored as given, null included; SSIS removes the existing expression
        /// of the property when the expression is null.
        /// </summary>
        public void SetExpression(string propertyName, string expression)
        {
            expressions[propertyName] = expression;
        }

        public void SetQualifier(string qualifier)
        {
            this.qualifier = qualifier;
        }

        internal void WriteXml(XmlElement e)
        {
            DtsXml.Set(e, "ObjectName", Name);
            DtsXml.Set(e, "DTSID", ID);
            DtsXml.Set(e, "Description", Description);
            DtsXml.Set(e, "CreationName", creationName);
            DtsXml.Set(e, "DelayValidation", DelayValidation.ToString());
            if (qualifier != null)
                DtsXml.Set(e, "Qualifier", qualifier);
            if (!(innerObject is ConnectionManagerBase))
                DtsXml.Set(e, "ConnectionString", connectionString);
            foreach (KeyValuePair<string, string> expression in expressions)
            {
                XmlElement x = DtsXml.Child(e, "PropertyExpression");
                DtsXml.Set(x, "Name", expression.Key);
                x.InnerText = expression.Value;
            }
            DtsXml.WriteObjectData(e, innerObject);
        }

        internal void ReadXml(XmlElement e, DtsLoadContext context)
        {
            Name = DtsXml.Get(e, "ObjectName");
            ID = DtsXml.Get(e, "DTSID");
            Description = DtsXml.Get(e, "Description");
            DelayValidation = DtsXml.GetBool(e, "DelayValidation");
            qualifier = e.HasAttribute("Qualifier", DtsXml.Namespace) ? DtsXml.Get(e, "Qualifier") : null;
            if (!(innerObject is ConnectionManagerBase))
                connectionString = DtsXml.Get(e, "ConnectionString");
            foreach (XmlElement x in DtsXml.Children(e, "PropertyExpression"))
                expressions[DtsXml.Get(x, "Name")] = x.InnerText;
            DtsXml.ReadObjectData(e, innerObject, context);
        }
    }

    public class Connections : IEnumerable
    {
        private readonly List<ConnectionManager> items = new List<ConnectionManager>();

        internal Connections()
        {
        }

        public ConnectionManager Add(string connectionType)
        {
            ConnectionManager connection = new ConnectionManager(connectionType, DtsFactory.CreateConnectionInnerObject(connectionType));
            items.Add(connection);
            return connection;
        }

        public void Remove(object index)
        {
            // An integer is turned into a string and matched only as an ID or a name, never as a
            // position, while SSIS also accepts the index of the connection manager in the
            // collection.
            ConnectionManager connection = index as ConnectionManager;
            if (connection == null)
            {
                string key = Convert.ToString(index);
                connection = items.Find(c => c.ID == key || c.Name == key);
            }
            if (connection == null || !items.Remove(connection))
                throw new ArgumentException("The connection manager was not found in the collection.", "index");
        }

        public ConnectionEnumerator GetEnumerator()
        {
            return new ConnectionEnumerator(items);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal void WriteXml(XmlElement parent)
        {
            XmlElement list = DtsXml.Child(parent, "ConnectionManagers");
            foreach (ConnectionManager c in items)
                c.WriteXml(DtsXml.Child(list, "ConnectionManager"));
        }

        internal void ReadXml(XmlElement parent, DtsLoadContext context)
        {
            items.Clear();
            XmlElement list = DtsXml.FirstChild(parent, "ConnectionManagers");
            if (list == null)
                return;
            foreach (XmlElement e in DtsXml.Children(list, "ConnectionManager"))
            {
                ConnectionManager c = Add(DtsXml.Get(e, "CreationName"));
                c.ReadXml(e, context);
                context.Connections[c.ID] = c;
            }
        }
    }

    public class ConnectionEnumerator : SnapshotEnumerator<ConnectionManager>
    {
        internal ConnectionEnumerator(IEnumerable<ConnectionManager> items)
            : base(items)
        {
        }
    }

    public class Configuration
    {
        internal Configuration()
        {
            Name = "";
            ConfigurationString = "";
            PackagePath = "";
        }

        public string Name { get; set; }
        public DTSConfigurationType ConfigurationType { get; set; }
        public string ConfigurationString { get; set; }
        public string PackagePath { get; set; }
    }

    public class Configurations : IEnumerable
    {
        private readonly List<Configuration> items = new List<Configuration>();

        internal Configurations()
        {
        }

        public Configuration Add()
        {
            Configuration configuration = new Configuration();
            items.Add(configuration);
            return configuration;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }

        internal void WriteXml(XmlElement parent)
        {
            XmlElement list = DtsXml.Child(parent, "Configurations");
            foreach (Configuration c in items)
            {
                XmlElement e = DtsXml.Child(list, "Configuration");
                DtsXml.Set(e, "ObjectName", c.Name);
                DtsXml.Set(e, "ConfigurationType", c.ConfigurationType.ToString());
                DtsXml.Set(e, "ConfigurationString", c.ConfigurationString);
                DtsXml.Set(e, "ConfigurationVariable", c.PackagePath);
            }
        }

        internal void ReadXml(XmlElement parent)
        {
            items.Clear();
            XmlElement list = DtsXml.FirstChild(parent, "Configurations");
            if (list == null)
                return;
            foreach (XmlElement e in DtsXml.Children(list, "Configuration"))
            {
                Configuration c = Add();
                c.Name = DtsXml.Get(e, "ObjectName");
                c.ConfigurationType = (DTSConfigurationType)Enum.Parse(typeof(DTSConfigurationType), DtsXml.Get(e, "ConfigurationType"));
                c.ConfigurationString = DtsXml.Get(e, "ConfigurationString");
                c.PackagePath = DtsXml.Get(e, "ConfigurationVariable");
            }
        }
    }

    public class LogProvider
    {
        internal LogProvider(string creationName)
        {
            CreationName = creationName;
            ID = DtsIds.NewId();
            Name = "";
            Description = "";
            ConfigString = "";
        }

        public string CreationName { get; private set; }
        public string ID { get; internal set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ConfigString { get; set; }
    }

    public class LogProviders : IEnumerable
    {
        private readonly List<LogProvider> items = new List<LogProvider>();

        internal LogProviders()
        {
        }

        public LogProvider Add(string logProviderClsid)
        {
            LogProvider provider = new LogProvider(logProviderClsid);
            items.Add(provider);
            return provider;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }

        internal LogProvider Find(string id)
        {
            return items.Find(p => p.ID == id);
        }

        internal void WriteXml(XmlElement parent)
        {
            XmlElement list = DtsXml.Child(parent, "LogProviders");
            foreach (LogProvider p in items)
            {
                XmlElement e = DtsXml.Child(list, "LogProvider");
                DtsXml.Set(e, "CreationName", p.CreationName);
                DtsXml.Set(e, "DTSID", p.ID);
                DtsXml.Set(e, "ObjectName", p.Name);
                DtsXml.Set(e, "Description", p.Description);
                DtsXml.Set(e, "ConfigString", p.ConfigString);
            }
        }

        internal void ReadXml(XmlElement parent)
        {
            items.Clear();
            XmlElement list = DtsXml.FirstChild(parent, "LogProviders");
            if (list == null)
                return;
            foreach (XmlElement e in DtsXml.Children(list, "LogProvider"))
            {
                LogProvider p = Add(DtsXml.Get(e, "CreationName"));
                p.ID = DtsXml.Get(e, "DTSID");
                p.Name = DtsXml.Get(e, "ObjectName");
                p.Description = DtsXml.Get(e, "Description");
                p.ConfigString = DtsXml.Get(e, "ConfigString");
            }
        }
    }

    public class SelectedLogProviders : IEnumerable
    {
        private readonly List<LogProvider> items = new List<LogProvider>();

        internal SelectedLogProviders()
        {
        }

        public void Add(LogProvider logProvider)
        {
            if (!items.Contains(logProvider))
                items.Add(logProvider);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }

        internal List<LogProvider> Items
        {
            get { return items; }
        }
    }

    public class LoggingOptions
    {
        private readonly LogProviders providers;
        private readonly SelectedLogProviders selected = new SelectedLogProviders();

        internal LoggingOptions(LogProviders providers)
        {
            this.providers = providers;
            EventFilter = new string[0];
        }

        public string[] EventFilter { get; set; }
        public DTSEventFilterKind EventFilterKind { get; set; }

        public SelectedLogProviders SelectedLogProviders
        {
            get { return selected; }
        }

        internal void WriteXml(XmlElement parent)
        {
            XmlElement e = DtsXml.Child(parent, "LoggingOptions");
            DtsXml.Set(e, "FilterKind", EventFilterKind.ToString());
            foreach (string filter in EventFilter)
                DtsXml.Child(e, "EventFilter").InnerText = filter;
            foreach (LogProvider p in selected.Items)
                DtsXml.Set(DtsXml.Child(e, "SelectedLogProvider"), "InstanceID", p.ID);
        }

        internal void ReadXml(XmlElement parent)
        {
            XmlElement e = DtsXml.FirstChild(parent, "LoggingOptions");
            if (e == null)
                return;
            EventFilterKind = (DTSEventFilterKind)Enum.Parse(typeof(DTSEventFilterKind), DtsXml.Get(e, "FilterKind"));
            List<string> filters = new List<string>();
            foreach (XmlElement f in DtsXml.Children(e, "EventFilter"))
                filters.Add(f.InnerText);
            EventFilter = filters.ToArray();
            foreach (XmlElement s in DtsXml.Children(e, "SelectedLogProvider"))
                selected.Add(providers.Find(DtsXml.Get(s, "InstanceID")));
        }
    }

    public class ForEachVariableMapping
    {
        internal ForEachVariableMapping()
        {
            VariableName = "";
            ValueIndex = 0;
        }

        public string VariableName { get; set; }
        public object ValueIndex { get; set; }
    }

    public class ForEachVariableMappings : IEnumerable
    {
        private readonly List<ForEachVariableMapping> items = new List<ForEachVariableMapping>();

        internal ForEachVariableMappings()
        {
        }

        public ForEachVariableMapping Add()
        {
            ForEachVariableMapping mapping = new ForEachVariableMapping();
            items.Add(mapping);
            return mapping;
        }

        public ForEachVariableMappingEnumerator GetEnumerator()
        {
            return new ForEachVariableMappingEnumerator(items);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal void WriteXml(XmlElement parent)
        {
            XmlElement list = DtsXml.Child(parent, "ForEachVariableMappings");
            foreach (ForEachVariableMapping m in items)
            {
                XmlElement e = DtsXml.Child(list, "ForEachVariableMapping");
                DtsXml.Set(e, "VariableName", m.VariableName);
                DtsXml.WriteValue(e, m.ValueIndex);
            }
        }

        internal void ReadXml(XmlElement parent)
        {
            items.Clear();
            XmlElement list = DtsXml.FirstChild(parent, "ForEachVariableMappings");
            if (list == null)
                return;
            foreach (XmlElement e in DtsXml.Children(list, "ForEachVariableMapping"))
            {
                ForEachVariableMapping m = Add();
                m.VariableName = DtsXml.Get(e, "VariableName");
                m.ValueIndex = DtsXml.ReadValue(e);
            }
        }
    }

    public class ForEachVariableMappingEnumerator : SnapshotEnumerator<ForEachVariableMapping>
    {
        internal ForEachVariableMappingEnumerator(IEnumerable<ForEachVariableMapping> items)
            : base(items)
        {
        }
    }

    public class ForEachEnumeratorHost
    {
        private readonly string creationName;
        private readonly object innerObject;

        internal ForEachEnumeratorHost(string creationName, object innerObject)
        {
            this.creationName = creationName;
            this.innerObject = innerObject;
        }

        public object InnerObject
        {
            get { return innerObject; }
        }

        public bool CollectionEnumerator { get; set; }

        internal void WriteXml(XmlElement e)
        {
            DtsXml.Set(e, "CreationName", creationName);
            DtsXml.Set(e, "CollectionEnumerator", CollectionEnumerator.ToString());
            DtsXml.WriteObjectData(e, innerObject);
        }

        internal static ForEachEnumeratorHost ReadXml(XmlElement e)
        {
            string name = DtsXml.Get(e, "CreationName");
            ForEachEnumeratorHost host = new ForEachEnumeratorHost(name, DtsFactory.CreateInstance(name, typeof(object)));
            host.CollectionEnumerator = DtsXml.GetBool(e, "CollectionEnumerator");
            DtsXml.ReadObjectData(e, host.innerObject, null);
            return host;
        }
    }

    public class ForEachEnumeratorInfo
    {
        private readonly Type type;

        internal ForEachEnumeratorInfo(Type type)
        {
            this.type = type;
        }

        public string CreationName
        {
            get { return type.AssemblyQualifiedName; }
        }

        public ForEachEnumeratorHost CreateNew()
        {
            return new ForEachEnumeratorHost(CreationName, Activator.CreateInstance(type));
        }
    }

    public class ForEachEnumeratorInfos : IEnumerable
    {
        private readonly List<ForEachEnumeratorInfo> items = new List<ForEachEnumeratorInfo>();

        /// <summary>
        /// Only the ADO and Item enumerators are listed, while SSIS lists every Foreach enumerator
        /// installed on the machine.
        /// </summary>
        internal ForEachEnumeratorInfos()
        {
            items.Add(new ForEachEnumeratorInfo(typeof(Enumerators.ADO.ForEachADOEnumerator)));
            items.Add(new ForEachEnumeratorInfo(typeof(Enumerators.Item.ForEachItemEnumerator)));
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public static class DtsConvert
    {
        /// <summary>
        /// Returns the same object, which implements IDTSConnectionManager90 itself; SSIS returns
        /// the native connection manager that stands behind the managed one.
        /// </summary>
        public static IDTSConnectionManager90 ToConnectionManager90(ConnectionManager connectionManager)
        {
            return connectionManager;
        }
    }
}
