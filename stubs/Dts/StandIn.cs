// Stand-in: helpers of the SSIS object-model stand-in (no counterpart in the real assemblies):
// object factories by creation name, XML persistence helpers, ids and snapshot enumerators.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;

namespace Microsoft.SqlServer.Dts.StandIn
{
    /// <summary>
    /// Supplies the machinery behind the object graph. DtsFactory turns creation names into
    /// containers, task hosts and connection inner objects, and for names it does not build itself
    /// it searches by reflection through loaded assemblies, loading each DLL of the base directory
    /// once. DtsXml writes and reads attributes and child elements in one fixed namespace and
    /// stores each value with its TypeCode, so ReadValue can convert the text back.
    /// SnapshotEnumerator copies its items when it is created, so later changes to a collection do
    /// not affect an enumeration already in progress.
    /// </summary>
    public abstract class SnapshotEnumerator<T> : IEnumerator
    {
        private readonly T[] items;
        private int position = -1;

        protected internal SnapshotEnumerator(IEnumerable<T> items)
        {
            this.items = new List<T>(items).ToArray();
        }

        public T Current
        {
            get
            {
                if (position < 0 || position >= items.Length)
                    throw new InvalidOperationException("The enumerator is not positioned on an element.");
                return items[position];
            }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            if (position < items.Length)
                position++;
            return position < items.Length;
        }

        public void Reset()
        {
            position = -1;
        }
    }

    internal class DtsLoadContext
    {
        public readonly Dictionary<string, ConnectionManager> Connections = new Dictionary<string, ConnectionManager>();
    }

    internal static class DtsIds
    {
        public static string NewId()
        {
            return "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";
        }
    }

    internal static class DtsFactory
    {
        private static readonly HashSet<string> scannedFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Builds only the stock containers and tasks listed in the switch directly. Any other name
        /// must match the full name of a non-abstract Task subclass in a loaded assembly or a DLL
        /// in the base directory, which differs from the real runtime, where any task installed on
        /// the machine can be created from its creation name.
        /// </summary>
        public static DtsContainer CreateExecutable(string moniker)
        {
            switch ((moniker ?? "").ToUpperInvariant())
            {
                case "STOCK:SEQUENCE":
                    return new Sequence();
                case "STOCK:FOREACHLOOP":
                    return new ForEachLoop();
                case "STOCK:SQLTASK":
                    return new TaskHost(moniker, new Tasks.ExecuteSQLTask.ExecuteSQLTask());
                case "STOCK:EXECUTEPACKAGETASK":
                    return new TaskHost(moniker, new Tasks.ExecutePackageTask.ExecutePackageTask());
                case "DTS.PIPELINE":
                    return new TaskHost(moniker, new MainPipe());
            }
            Type type = ResolveType(moniker, typeof(Task));
            if (type == null)
                throw new ArgumentException("No task is registered under the creation name '" + moniker + "'.", "moniker");
            return new TaskHost(moniker, Activator.CreateInstance(type));
        }

        public static object CreateConnectionInnerObject(string connectionType)
        {
            // For OLEDB, FILE, ADO.NET and MSOLAP this gives no inner object at all, whereas the
            // real runtime supplies a native connection object for these built-in types.
            string upper = (connectionType ?? "").ToUpperInvariant();
            if (upper == "OLEDB" || upper == "FILE" || upper.StartsWith("ADO.NET", StringComparison.Ordinal) || upper.StartsWith("MSOLAP", StringComparison.Ordinal))
                return null;
            foreach (Type type in AllTypes())
            {
                if (!typeof(ConnectionManagerBase).IsAssignableFrom(type) || type.IsAbstract)
                    continue;
                foreach (DtsConnectionAttribute attribute in type.GetCustomAttributes(typeof(DtsConnectionAttribute), false))
                    if (attribute.ConnectionType == connectionType)
                        return Activator.CreateInstance(type);
            }
            throw new ArgumentException("No connection manager is registered under the type '" + connectionType + "'.", "connectionType");
        }

        public static object CreateInstance(string name, Type baseType)
        {
            Type type = ResolveType(name, baseType);
            if (type == null)
                throw new ArgumentException("The type '" + name + "' was not found.", "name");
            return Activator.CreateInstance(type);
        }

        public static Type ResolveType(string name, Type baseType)
        {
            Type type = null;
            try
            {
                type = Type.GetType(name, false);
            }
            catch (Exception)
            {
                type = null;
            }
            if (type != null && baseType.IsAssignableFrom(type) && !type.IsAbstract)
                return type;
            string fullName = name.Split(',')[0].Trim();
            foreach (Type candidate in AllTypes())
                if (candidate.FullName == fullName && baseType.IsAssignableFrom(candidate) && !candidate.IsAbstract)
                    return candidate;
            return null;
        }

        private static IEnumerable<Type> AllTypes()
        {
            LoadBaseDirectoryAssemblies();
            List<Type> types = new List<Type>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                try
                {
                    types.AddRange(assembly.GetTypes());
                }
                catch (ReflectionTypeLoadException ex)
                {
                    foreach (Type t in ex.Types)
                        if (t != null)
                            types.Add(t);
                }
                catch (Exception)
                {
                }
            }
            return types;
        }

        private static void LoadBaseDirectoryAssemblies()
        {
            string directory = AppDomain.CurrentDomain.BaseDirectory;
            if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
                return;
            foreach (string file in Directory.GetFiles(directory, "*.dll"))
            {
                if (!scannedFiles.Add(file))
                    continue;
                try
                {
                    Assembly.LoadFrom(file);
                }
                catch (Exception)
                {
                }
            }
        }
    }

    internal static class DtsXml
    {
        public const string Namespace = "www.microsoft.com/SqlServer/Dts";
        public const string Prefix = "DTS";

        public static void Set(XmlElement e, string name, string value)
        {
            XmlAttribute attribute = e.OwnerDocument.CreateAttribute(Prefix, name, Namespace);
            attribute.Value = value ?? "";
            e.SetAttributeNode(attribute);
        }

        public static string Get(XmlElement e, string name)
        {
            return e.GetAttribute(name, Namespace);
        }

        public static int GetInt(XmlElement e, string name, int defaultValue)
        {
            string value = Get(e, name);
            return value == "" ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static bool GetBool(XmlElement e, string name)
        {
            string value = Get(e, name);
            return value != "" && bool.Parse(value);
        }

        public static XmlElement Child(XmlElement parent, string name)
        {
            XmlElement e = parent.OwnerDocument.CreateElement(Prefix, name, Namespace);
            parent.AppendChild(e);
            return e;
        }

        public static XmlElement FirstChild(XmlElement parent, string name)
        {
            List<XmlElement> children = Children(parent, name);
            return children.Count > 0 ? children[0] : null;
        }

        public static List<XmlElement> Children(XmlElement parent, string name)
        {
            List<XmlElement> children = new List<XmlElement>();
            foreach (XmlNode node in parent.ChildNodes)
                if (node is XmlElement && node.LocalName == name && node.NamespaceURI == Namespace)
                    children.Add((XmlElement)node);
            return children;
        }

        public static void WriteValue(XmlElement e, object value)
        {
            TypeCode code = value == null ? TypeCode.Empty : Type.GetTypeCode(value.GetType());
            Set(e, "DataType", code.ToString());
            if (code == TypeCode.DateTime)
                e.AppendChild(e.OwnerDocument.CreateTextNode(((DateTime)value).ToString("o", CultureInfo.InvariantCulture)));
            else if (code != TypeCode.Empty && code != TypeCode.Object && code != TypeCode.DBNull)
                e.AppendChild(e.OwnerDocument.CreateTextNode(Convert.ToString(value, CultureInfo.InvariantCulture)));
        }

        public static object ReadValue(XmlElement e)
        {
            if (e == null)
                return null;
            TypeCode code = (TypeCode)Enum.Parse(typeof(TypeCode), Get(e, "DataType"));
            string text = "";
            foreach (XmlNode node in e.ChildNodes)
                if (node is XmlText || node is XmlWhitespace || node is XmlSignificantWhitespace || node is XmlCDataSection)
                    text += node.Value;
            switch (code)
            {
                case TypeCode.Empty:
                    return null;
                case TypeCode.Object:
                    return new object();
                case TypeCode.DBNull:
                    return DBNull.Value;
                case TypeCode.String:
                    return text;
                case TypeCode.DateTime:
                    return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                default:
                    return Convert.ChangeType(text, code, CultureInfo.InvariantCulture);
            }
        }

        public static void WriteObjectData(XmlElement e, object inner)
        {
            if (inner == null)
                return;
            XmlElement data = Child(e, "ObjectData");
            if (inner is MainPipe)
            {
                ((MainPipe)inner).WriteXml(data);
            }
            else if (inner is IDTSComponentPersist)
            {
                XmlDocument doc = new XmlDocument();
                ((IDTSComponentPersist)inner).SaveToXML(doc, null);
                if (doc.DocumentElement != null)
                    data.AppendChild(e.OwnerDocument.ImportNode(doc.DocumentElement, true));
            }
            else if (inner is ConnectionManagerBase)
            {
                foreach (PropertyInfo property in PersistedProperties(inner.GetType()))
                {
                    XmlElement p = Child(data, "Property");
                    Set(p, "Name", property.Name);
                    WriteValue(p, property.GetValue(inner, null));
                }
            }
        }

        public static void ReadObjectData(XmlElement e, object inner, DtsLoadContext context)
        {
            XmlElement data = FirstChild(e, "ObjectData");
            if (inner == null || data == null)
                return;
            if (inner is MainPipe)
            {
                ((MainPipe)inner).ReadXml(data, context);
            }
            else if (inner is IDTSComponentPersist)
            {
                foreach (XmlNode node in data.ChildNodes)
                {
                    if (!(node is XmlElement))
                        continue;
                    XmlDocument doc = new XmlDocument();
                    doc.AppendChild(doc.ImportNode(node, true));
                    ((IDTSComponentPersist)inner).LoadFromXML(doc.DocumentElement, null);
                    break;
                }
            }
            else if (inner is ConnectionManagerBase)
            {
                foreach (XmlElement p in Children(data, "Property"))
                {
                    PropertyInfo property = inner.GetType().GetProperty(Get(p, "Name"));
                    if (property != null && property.CanWrite)
                        property.SetValue(inner, ReadValue(p), null);
                }
            }
        }

        private static IEnumerable<PropertyInfo> PersistedProperties(Type type)
        {
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length > 0 || property.GetGetMethod() == null || property.GetSetMethod() == null)
                    continue;
                if (property.PropertyType == typeof(string) || property.PropertyType == typeof(int) || property.PropertyType == typeof(bool))
                    yield return property;
            }
        }
    }
}
