/*
 * The period table settings a PeriodTableTask carries. OutputColumns are the columns of the period
 * table with their display formats, and DateColumn is the one of them that holds the date.
 * InputColumns name the table columns whose dates the period table must cover. With SpanDates set,
 * the span starts at SpanFromDate (SpanFromMode StartDate) and ends SpanToMonths months ahead
 * (SpanToMode Months).
 */
using System;
using System.Collections.Generic;
using System.Xml;

using MELMETIX.Corelib;

namespace MELMETIX.SSIS.CustomTasks.PeriodTable
{
    public enum PeriodTableSpanMode
    {
        StartDate,
        Months
    }

    public class PeriodTableInputColumn
    {
        public string Table;
        public string Name;
    }

    public class PeriodTableOutputColumn
    {
        public string Name;
        public string Format;
    }

    public class PeriodTableData
    {
        public string PeriodTableName;
        public string Language;
        public PeriodTableOutputColumn DateColumn;
        public List<PeriodTableInputColumn> InputColumns = new List<PeriodTableInputColumn>();
        public List<PeriodTableOutputColumn> OutputColumns = new List<PeriodTableOutputColumn>();
        public bool SpanDates;
        public PeriodTableSpanMode SpanFromMode;
        public DateTime SpanFromDate;
        public PeriodTableSpanMode SpanToMode;
        public int SpanToMonths;

        /// <summary>
        /// Paths are relative to Node, the periodtable element. DateColumn is the output column
        /// named by the datecolumn attribute, or null when no output column has that name.
        /// </summary>
        public void LoadFromXml(XmlNode Node)
        {
            PeriodTableName = XmlEx.Value(Node, "@name", "");
            Language = XmlEx.Value(Node, "@language", "");
            SpanDates = XmlConvert.ToBoolean(XmlEx.Value(Node, "span/@dates"));
            SpanFromMode = (PeriodTableSpanMode)Enum.Parse(typeof(PeriodTableSpanMode), XmlEx.Value(Node, "span/@frommode"));
            SpanFromDate = XmlConvert.ToDateTime(XmlEx.Value(Node, "span/@fromdate"), XmlDateTimeSerializationMode.RoundtripKind);
            SpanToMode = (PeriodTableSpanMode)Enum.Parse(typeof(PeriodTableSpanMode), XmlEx.Value(Node, "span/@tomode"));
            SpanToMonths = XmlConvert.ToInt32(XmlEx.Value(Node, "span/@tomonths"));
            InputColumns.Clear();
            foreach (XmlNode ColumnNode in Node.SelectNodes("inputcolumn"))
            {
                PeriodTableInputColumn NewColumn = new PeriodTableInputColumn();
                NewColumn.Table = XmlEx.Value(ColumnNode, "@table");
                NewColumn.Name = XmlEx.Value(ColumnNode, "@name");
                InputColumns.Add(NewColumn);
            }
            OutputColumns.Clear();
            DateColumn = null;
            string DateColumnName = XmlEx.Value(Node, "@datecolumn", null);
            foreach (XmlNode ColumnNode in Node.SelectNodes("outputcolumn"))
            {
                PeriodTableOutputColumn NewColumn = new PeriodTableOutputColumn();
                NewColumn.Name = XmlEx.Value(ColumnNode, "@name");
                NewColumn.Format = XmlEx.Value(ColumnNode, "@format", "");
                OutputColumns.Add(NewColumn);
                if (NewColumn.Name == DateColumnName)
                {
                    DateColumn = NewColumn;
                }
            }
        }

        /// <summary>
        /// Appends periodtable to Doc and returns it, so the task can add its names to it.
        /// </summary>
        public XmlNode SaveToXml(XmlDocument Doc)
        {
            XmlNode NodeMain = XmlEx.AddTag(Doc, "periodtable");
            XmlEx.AddAttribute(NodeMain, "name", PeriodTableName ?? "");
            XmlEx.AddAttribute(NodeMain, "language", Language ?? "");
            if (DateColumn != null)
            {
                XmlEx.AddAttribute(NodeMain, "datecolumn", DateColumn.Name);
            }
            XmlNode NodeSpan = XmlEx.AddTag(NodeMain, "span");
            XmlEx.AddAttribute(NodeSpan, "dates", XmlConvert.ToString(SpanDates));
            XmlEx.AddAttribute(NodeSpan, "frommode", SpanFromMode.ToString());
            XmlEx.AddAttribute(NodeSpan, "fromdate", XmlConvert.ToString(SpanFromDate, XmlDateTimeSerializationMode.RoundtripKind));
            XmlEx.AddAttribute(NodeSpan, "tomode", SpanToMode.ToString());
            XmlEx.AddAttribute(NodeSpan, "tomonths", XmlConvert.ToString(SpanToMonths));
            foreach (PeriodTableInputColumn column in InputColumns)
            {
                XmlNode NodeColumn = XmlEx.AddTag(NodeMain, "inputcolumn");
                XmlEx.AddAttribute(NodeColumn, "table", column.Table);
                XmlEx.AddAttribute(NodeColumn, "name", column.Name);
            }
            foreach (PeriodTableOutputColumn column in OutputColumns)
            {
                XmlNode NodeColumn = XmlEx.AddTag(NodeMain, "outputcolumn");
                XmlEx.AddAttribute(NodeColumn, "name", column.Name);
                XmlEx.AddAttribute(NodeColumn, "format", column.Format ?? "");
            }
            return NodeMain;
        }
    }
}
