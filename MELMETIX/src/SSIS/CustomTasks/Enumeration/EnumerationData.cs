/*
 * The enumerations an EnumerationTask carries. Each Enumeration names the table it belongs to and
 * lists its values by ID with their Text. SaveToXml writes one enumerations element with an
 * enumeration element per entry; LoadFromXml reads that layout back.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using MELMETIX.Corelib;

namespace MELMETIX.SSIS.CustomTasks.Enumeration
{
    public class EnumerationValue
    {
        public string ID;
        public string Text;
    }

    public class Enumeration
    {
        public string Name;
        public string Table;
        public List<EnumerationValue> Values = new List<EnumerationValue>();
    }

    public class EnumerationData
    {
        public List<Enumeration> Enumerations = new List<Enumeration>();

        /// <summary>
        /// Paths are relative to Node, the enumerations element. A value without text gets "".
        /// </summary>
        public void LoadFromXml(XmlNode Node)
        {
            Enumerations.Clear();
            foreach (XmlNode EnumNode in Node.SelectNodes("enumeration"))
            {
                Enumeration NewEnum = new Enumeration();
                NewEnum.Name = XmlEx.Value(EnumNode, "@name");
                NewEnum.Table = XmlEx.Value(EnumNode, "@table");
                foreach (XmlNode ValueNode in EnumNode.SelectNodes("value"))
                {
                    EnumerationValue NewValue = new EnumerationValue();
                    NewValue.ID = XmlEx.Value(ValueNode, "@id");
                    NewValue.Text = XmlEx.Value(ValueNode, "text()", "");
                    NewEnum.Values.Add(NewValue);
                }
                Enumerations.Add(NewEnum);
            }
        }

        public void SaveToXml(XmlDocument Doc)
        {
            XmlNode NodeMain = XmlEx.AddTag(Doc, "enumerations");
            foreach (Enumeration enumeration in Enumerations)
            {
                XmlNode NodeEnum = XmlEx.AddTag(NodeMain, "enumeration");
                XmlEx.AddAttribute(NodeEnum, "name", enumeration.Name);
                XmlEx.AddAttribute(NodeEnum, "table", enumeration.Table);
                foreach (EnumerationValue value in enumeration.Values)
                {
                    XmlNode NodeValue = XmlEx.AddTag(NodeEnum, "value");
                    XmlEx.AddAttribute(NodeValue, "id", value.ID);
                    if (!string.IsNullOrEmpty(value.Text))
                    {
                        XmlEx.AddText(NodeValue, value.Text);
                    }
                }
            }
        }
    }
}
