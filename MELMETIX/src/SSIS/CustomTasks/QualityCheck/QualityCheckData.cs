/*
 * The configuration a QualityCheckTask carries. Tables lists the checked tables with their key
 * columns, update columns and relations; Values lists the replacement values the update columns
 * point to. SaveToXml writes one qualitycheck element; an update column names its value by Name,
 * and LoadFromXml links it back to the loaded value of that name, so columns sharing one value
 * share it again after a load.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using MELMETIX.Corelib;

namespace MELMETIX.SSIS.CustomTasks.QualityCheck
{
    /// <summary>
    /// Save writes each member by its name and Load parses it back with a case-sensitive
    /// Enum.Parse, so renaming or removing a member makes saved packages that use the old name fail
    /// to load with an ArgumentException.
    /// </summary>
    public enum QualityCheckValueType
    {
        Number,
        Text,
        DateTime,
        NumericValue,
        ShortValue,
        LongValue,
        AlwaysOverwrite,
        OverwriteAllowEmpty
    }

    /// <summary>
    /// A named replacement value that update columns hold by reference. Name is the only key the
    /// XML uses to link a column to it, so names should be unique within Values.
    /// </summary>
    public class QualityCheckValue
    {
        public string Name;
        /// <summary>
        /// Always written, in XmlConvert's culture-independent format.
        /// </summary>
        public decimal NumericValue;
        /// <summary>
        /// ByteValue, ShortValue and LongValue stay null when unset. Save then omits their
        /// attributes and Load turns a missing attribute back into null, so null survives a save
        /// and reload.
        /// </summary>
        public string ByteValue;
        public string ShortValue;
        public string LongValue;
        /// <summary>
        /// Always written, even when unset, in which case DateTime.MinValue is saved and read back.
        /// </summary>
        public DateTime DateValue;
    }

    public class QualityCheckUpdateColumn
    {
        public string Name;
        /// <summary>
        /// May be null, in which case no value attribute is saved. After a reload it is the entry
        /// of Values with the saved name, not the original object.
        /// </summary>
        public QualityCheckValue Value;
        public QualityCheckValueType ValueType;
    }

    public class QualityCheckRelationKeyPair
    {
        public string FromColumn;
        public string ToColumn;
    }

    public class QualityCheckRelationTable
    {
        public string Name;
        public List<QualityCheckRelationKeyPair> KeyPairs = new List<QualityCheckRelationKeyPair>();
    }

    public class QualityCheckTable
    {
        public string Name;
        public bool ReferentialOnly;
        public List<string> KeyColumns = new List<string>();
        public List<QualityCheckUpdateColumn> UpdateColumns = new List<QualityCheckUpdateColumn>();
        public List<QualityCheckRelationTable> Relations = new List<QualityCheckRelationTable>();
    }

    public class QualityCheckData
    {
        public List<QualityCheckTable> Tables = new List<QualityCheckTable>();
        public List<QualityCheckValue> Values = new List<QualityCheckValue>();

        /// <summary>
        /// Clears both lists first, so a load replaces the current settings rather than adding to
        /// them. Values must be filled before the tables are read, because each update column looks
        /// its value up in Values by name.
        /// </summary>
        public void LoadFromXml(XmlNode Node)
        {
            Tables.Clear();
            Values.Clear();
            foreach (XmlNode ValueNode in Node.SelectNodes("value"))
            {
                QualityCheckValue NewValue = new QualityCheckValue();
                NewValue.Name = XmlEx.Value(ValueNode, "@name");
                // XmlConvert parses the culture-independent form written by Save, so "12.5" reads
                // the same whatever the machine's culture is.
                NewValue.NumericValue = XmlConvert.ToDecimal(XmlEx.Value(ValueNode, "@numeric"));
                NewValue.ByteValue = XmlEx.Value(ValueNode, "@byte", null);
                NewValue.ShortValue = XmlEx.Value(ValueNode, "@short", null);
                NewValue.LongValue = XmlEx.Value(ValueNode, "@long", null);
                // RoundtripKind keeps the DateTimeKind that Save wrote. A UTC value written with a
                // trailing Z reads back as UTC, and an unspecified one reads back as unspecified.
                NewValue.DateValue = XmlConvert.ToDateTime(XmlEx.Value(ValueNode, "@date"), XmlDateTimeSerializationMode.RoundtripKind);
                Values.Add(NewValue);
            }
            foreach (XmlNode TableNode in Node.SelectNodes("table"))
            {
                QualityCheckTable NewTable = new QualityCheckTable();
                NewTable.Name = XmlEx.Value(TableNode, "@name");
                NewTable.ReferentialOnly = XmlConvert.ToBoolean(XmlEx.Value(TableNode, "@referentialonly"));
                foreach (XmlNode KeyNode in TableNode.SelectNodes("keycolumn"))
                {
                    NewTable.KeyColumns.Add(XmlEx.Value(KeyNode, "@name"));
                }
                foreach (XmlNode ColumnNode in TableNode.SelectNodes("updatecolumn"))
                {
                    QualityCheckUpdateColumn NewColumn = new QualityCheckUpdateColumn();
                    NewColumn.Name = XmlEx.Value(ColumnNode, "@name");
                    // A valuetype name not in QualityCheckValueType throws here and aborts the
                    // whole load.
                    NewColumn.ValueType = (QualityCheckValueType)Enum.Parse(typeof(QualityCheckValueType), XmlEx.Value(ColumnNode, "@valuetype"));
                    // A missing value attribute passes null, which matches nothing unless a loaded
                    // value itself has a null name. An unknown name also gives null. With
                    // duplicate names the first value in document order wins, so two distinct
                    // values sharing a name collapse into one after a reload.
                    NewColumn.Value = FindValue(XmlEx.Value(ColumnNode, "@value", null));
                    NewTable.UpdateColumns.Add(NewColumn);
                }
                foreach (XmlNode RelationNode in TableNode.SelectNodes("relation"))
                {
                    QualityCheckRelationTable NewRelation = new QualityCheckRelationTable();
                    NewRelation.Name = XmlEx.Value(RelationNode, "@name");
                    foreach (XmlNode PairNode in RelationNode.SelectNodes("keypair"))
                    {
                        QualityCheckRelationKeyPair NewPair = new QualityCheckRelationKeyPair();
                        NewPair.FromColumn = XmlEx.Value(PairNode, "@from");
                        NewPair.ToColumn = XmlEx.Value(PairNode, "@to");
                        NewRelation.KeyPairs.Add(NewPair);
                    }
                    NewTable.Relations.Add(NewRelation);
                }
                Tables.Add(NewTable);
            }
        }

        public void SaveToXml(XmlDocument Doc)
        {
            // Values are written before tables, matching the order in which LoadFromXml needs
            // them.
            XmlNode NodeMain = XmlEx.AddTag(Doc, "qualitycheck");
            foreach (QualityCheckValue value in Values)
            {
                XmlNode NodeValue = XmlEx.AddTag(NodeMain, "value");
                XmlEx.AddAttribute(NodeValue, "name", value.Name);
                XmlEx.AddAttribute(NodeValue, "numeric", XmlConvert.ToString(value.NumericValue));
                AddOptionalAttribute(NodeValue, "byte", value.ByteValue);
                AddOptionalAttribute(NodeValue, "short", value.ShortValue);
                AddOptionalAttribute(NodeValue, "long", value.LongValue);
                XmlEx.AddAttribute(NodeValue, "date", XmlConvert.ToString(value.DateValue, XmlDateTimeSerializationMode.RoundtripKind));
            }
            foreach (QualityCheckTable table in Tables)
            {
                XmlNode NodeTable = XmlEx.AddTag(NodeMain, "table");
                XmlEx.AddAttribute(NodeTable, "name", table.Name);
                XmlEx.AddAttribute(NodeTable, "referentialonly", XmlConvert.ToString(table.ReferentialOnly));
                foreach (string key in table.KeyColumns)
                {
                    XmlEx.AddAttribute(XmlEx.AddTag(NodeTable, "keycolumn"), "name", key);
                }
                foreach (QualityCheckUpdateColumn column in table.UpdateColumns)
                {
                    XmlNode NodeColumn = XmlEx.AddTag(NodeTable, "updatecolumn");
                    XmlEx.AddAttribute(NodeColumn, "name", column.Name);
                    XmlEx.AddAttribute(NodeColumn, "valuetype", column.ValueType.ToString());
                    // Only the value's name is stored. If the referenced object is not also in
                    // Values, Load will not find it again and the column comes back with no value,
                    // or with another value of the same name.
                    if (column.Value != null)
                    {
                        XmlEx.AddAttribute(NodeColumn, "value", column.Value.Name);
                    }
                }
                foreach (QualityCheckRelationTable relation in table.Relations)
                {
                    XmlNode NodeRelation = XmlEx.AddTag(NodeTable, "relation");
                    XmlEx.AddAttribute(NodeRelation, "name", relation.Name);
                    foreach (QualityCheckRelationKeyPair pair in relation.KeyPairs)
                    {
                        XmlNode NodePair = XmlEx.AddTag(NodeRelation, "keypair");
                        XmlEx.AddAttribute(NodePair, "from", pair.FromColumn);
                        XmlEx.AddAttribute(NodePair, "to", pair.ToColumn);
                    }
                }
            }
        }

        /// <summary>
        /// Linear search with ordinal string equality. It returns the first match, or null when no
        /// value has that name.
        /// </summary>
        private QualityCheckValue FindValue(string Name)
        {
            QualityCheckValue found = null;
            foreach (QualityCheckValue value in Values)
            {
                if (value.Name == Name)
                {
                    found = value;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Only null is skipped. An empty string is still written as an empty attribute.
        /// </summary>
        private static void AddOptionalAttribute(XmlNode Node, string Name, string Value)
        {
            if (Value != null)
            {
                XmlEx.AddAttribute(Node, Name, Value);
            }
        }
    }
}
