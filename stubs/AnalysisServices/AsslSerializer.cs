// Stand-in for the Analysis Services management library (AMO): reads and writes the object model as ASSL XML.
// Each public settable property (and each collection) of a model class is an element of the same name;
// collection items use the collection's item element name; a subclass of the declared type carries xsi:type.
// Elements the model does not know are kept and written back unchanged. Scripter writes the XMLA Create.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace Microsoft.AnalysisServices
{
    internal static class AsslSerializer
    {
        internal const string EngineNamespace = "http://schemas.microsoft.com/analysisservices/2003/engine";
        internal const string XsiNamespace = "http://www.w3.org/2001/XMLSchema-instance";

        private static readonly Dictionary<Type, List<PropertyInfo>> properties = new Dictionary<Type, List<PropertyInfo>>();
        private static readonly Dictionary<Type, object> defaults = new Dictionary<Type, object>();

        private static List<PropertyInfo> Properties(Type type)
        {
            lock (properties)
            {
                List<PropertyInfo> result;
                if (!properties.TryGetValue(type, out result))
                {
                    List<Type> chain = new List<Type>();
                    for (Type t = type; t != typeof(object); t = t.BaseType)
                    {
                        chain.Insert(0, t);
                    }
                    result = new List<PropertyInfo>();
                    foreach (Type t in chain)
                    {
                        foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).OrderBy(p => p.MetadataToken))
                        {
                            if (p.GetIndexParameters().Length > 0)
                            {
                                continue;
                            }
                            if (typeof(ModelComponentCollection).IsAssignableFrom(p.PropertyType) || (p.GetSetMethod() != null && IsValueProperty(p.PropertyType)))
                            {
                                result.Add(p);
                            }
                        }
                    }
                    properties[type] = result;
                }
                return result;
            }
        }

        private static bool IsValueProperty(Type type)
        {
            return type == typeof(string) || type == typeof(bool) || type == typeof(int) || type == typeof(long) || type.IsEnum
                || type == typeof(DataSet) || typeof(ModelComponent).IsAssignableFrom(type);
        }

        private static object DefaultInstance(Type type)
        {
            lock (defaults)
            {
                object result;
                if (!defaults.TryGetValue(type, out result))
                {
                    result = Activator.CreateInstance(type, true);
                    defaults[type] = result;
                }
                return result;
            }
        }

        internal static void Write(XmlWriter writer, ModelComponent component, string elementName, Type declaredType)
        {
            writer.WriteStartElement(elementName, EngineNamespace);
            if (writer.LookupPrefix(XsiNamespace) == null)
            {
                writer.WriteAttributeString("xmlns", "xsi", null, XsiNamespace);
            }
            if (component.GetType() != declaredType || declaredType.IsAbstract)
            {
                writer.WriteAttributeString("xsi", "type", XsiNamespace, component.GetType().Name);
            }
            object defaultInstance = DefaultInstance(component.GetType());
            foreach (PropertyInfo p in Properties(component.GetType()))
            {
                object value = p.GetValue(component, null);
                if (value is ModelComponentCollection)
                {
                    ModelComponentCollection collection = (ModelComponentCollection)value;
                    if (collection.Count == 0 && collection.unmodelled.Count == 0)
                    {
                        continue;
                    }
                    writer.WriteStartElement(p.Name, EngineNamespace);
                    for (int i = 0; i <= collection.items.Count; i++)
                    {
                        foreach (KeyValuePair<int, XmlElement> item in collection.unmodelled)
                        {
                            if (item.Key == i || (i == collection.items.Count && item.Key > i))
                            {
                                item.Value.WriteTo(writer);
                            }
                        }
                        if (i < collection.items.Count)
                        {
                            Write(writer, collection.items[i], collection.itemElementName, collection.ItemType);
                        }
                    }
                    writer.WriteEndElement();
                }
                else if (value is ModelComponent)
                {
                    Write(writer, (ModelComponent)value, p.Name, p.PropertyType);
                }
                else if (value is DataSet)
                {
                    writer.WriteStartElement(p.Name, EngineNamespace);
                    ((DataSet)value).WriteXmlSchema(writer);
                    writer.WriteEndElement();
                }
                else if (value is string)
                {
                    if (((string)value).Length > 0)
                    {
                        writer.WriteElementString(p.Name, EngineNamespace, (string)value);
                    }
                }
                else if (value != null && !value.Equals(p.GetValue(defaultInstance, null)))
                {
                    writer.WriteElementString(p.Name, EngineNamespace, Format(value));
                }
            }
            foreach (XmlElement element in component.unmodelled)
            {
                element.WriteTo(writer);
            }
            writer.WriteEndElement();
        }

        private static string Format(object value)
        {
            if (value is bool)
            {
                return XmlConvert.ToString((bool)value);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        // Returns null when the element is of a type this model does not know.
        internal static ModelComponent Read(XmlElement element, Type declaredType)
        {
            Type type = declaredType;
            string xsiType = element.GetAttribute("type", XsiNamespace);
            if (xsiType.Length > 0)
            {
                type = typeof(ModelComponent).Assembly.GetType(typeof(ModelComponent).Namespace + "." + xsiType.Substring(xsiType.IndexOf(':') + 1));
                if (type == null || !declaredType.IsAssignableFrom(type))
                {
                    return null;
                }
            }
            if (type.IsAbstract)
            {
                return null;
            }
            ModelComponent component = (ModelComponent)Activator.CreateInstance(type, true);
            Dictionary<string, PropertyInfo> byName = Properties(type).ToDictionary(p => p.Name);
            foreach (XmlNode node in element.ChildNodes)
            {
                XmlElement child = node as XmlElement;
                if (child == null)
                {
                    continue;
                }
                PropertyInfo property;
                if (child.NamespaceURI != EngineNamespace || !byName.TryGetValue(child.LocalName, out property) || !ReadProperty(component, property, child))
                {
                    component.unmodelled.Add(child);
                }
            }
            return component;
        }

        private static bool ReadProperty(ModelComponent component, PropertyInfo property, XmlElement element)
        {
            Type type = property.PropertyType;
            if (typeof(ModelComponentCollection).IsAssignableFrom(type))
            {
                ModelComponentCollection collection = (ModelComponentCollection)property.GetValue(component, null);
                foreach (XmlNode node in element.ChildNodes)
                {
                    XmlElement child = node as XmlElement;
                    if (child == null)
                    {
                        continue;
                    }
                    ModelComponent item = child.NamespaceURI == EngineNamespace && child.LocalName == collection.itemElementName ? Read(child, collection.ItemType) : null;
                    if (item == null)
                    {
                        collection.unmodelled.Add(new KeyValuePair<int, XmlElement>(collection.items.Count, child));
                    }
                    else
                    {
                        collection.Attach(item);
                    }
                }
                return true;
            }
            if (typeof(ModelComponent).IsAssignableFrom(type))
            {
                ModelComponent value = Read(element, type);
                if (value == null)
                {
                    return false;
                }
                value.parent = component;
                property.SetValue(component, value, null);
                return true;
            }
            if (type == typeof(DataSet))
            {
                XmlElement schema = element.SelectSingleNode("*[local-name()='schema' and namespace-uri()='http://www.w3.org/2001/XMLSchema']") as XmlElement;
                if (schema == null)
                {
                    return false;
                }
                DataSet dataSet = new DataSet();
                dataSet.ReadXmlSchema(new XmlNodeReader(schema));
                property.SetValue(component, dataSet, null);
                return true;
            }
            if (element.SelectSingleNode("*") != null)
            {
                return false;
            }
            string text = element.InnerText;
            try
            {
                object value;
                if (type == typeof(string))
                {
                    value = text;
                }
                else if (type == typeof(bool))
                {
                    value = XmlConvert.ToBoolean(text.Trim().ToLowerInvariant());
                }
                else if (type.IsEnum)
                {
                    value = Enum.Parse(type, text.Trim(), false);
                }
                else
                {
                    value = Convert.ChangeType(text.Trim(), type, CultureInfo.InvariantCulture);
                }
                property.SetValue(component, value, null);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
        }

        internal static ModelComponent Copy(ModelComponent component)
        {
            XmlDocument document = new XmlDocument();
            using (XmlWriter writer = document.CreateNavigator().AppendChild())
            {
                Write(writer, component, component.GetType().Name, component.GetType());
            }
            return Read(document.DocumentElement, component.GetType());
        }
    }

    /// <summary>
    /// Only ScriptCreate is present here, while the AMO Scripter also has other script writers such
    /// as ScriptAlter and ScriptDelete. This ScriptCreate writes one Create element for each
    /// object, with ParentObject holding the IDs of its major-object ancestors below the Server,
    /// outermost first.
    /// </summary>
    public class Scripter
    {
        // Writes an XMLA Create of each object; includeParent names the objects it belongs to.
        public void ScriptCreate(MajorObject[] objects, XmlWriter writer, bool includeParent)
        {
            foreach (MajorObject major in objects)
            {
                writer.WriteStartElement("Create", AsslSerializer.EngineNamespace);
                if (includeParent && !(major is Database))
                {
                    writer.WriteStartElement("ParentObject", AsslSerializer.EngineNamespace);
                    List<MajorObject> ancestors = new List<MajorObject>();
                    for (ModelComponent c = major.parent; c != null && !(c is Server); c = c.parent)
                    {
                        if (c is MajorObject)
                        {
                            ancestors.Insert(0, (MajorObject)c);
                        }
                    }
                    foreach (MajorObject ancestor in ancestors)
                    {
                        writer.WriteElementString(ancestor.GetType().Name + "ID", AsslSerializer.EngineNamespace, ancestor.ID);
                    }
                    writer.WriteEndElement();
                }
                writer.WriteStartElement("ObjectDefinition", AsslSerializer.EngineNamespace);
                if (major.ownerCollection != null)
                {
                    AsslSerializer.Write(writer, major, major.ownerCollection.itemElementName, major.ownerCollection.ItemType);
                }
                else
                {
                    AsslSerializer.Write(writer, major, major.GetType().Name, major.GetType());
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
