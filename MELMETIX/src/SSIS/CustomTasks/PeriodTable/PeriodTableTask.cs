/*
 * SSIS task that carries the settings of a period (date) table: the table and its output columns
 * with their formats, the input columns whose dates the table must cover, the span of dates and
 * the month and day names used when Language is "Custom". The settings are persisted through
 * LoadFromXML and SaveToXML in one periodtable element, so they travel with the package XML.
 */
using System;
using System.Xml;

using Microsoft.SqlServer.Dts.Runtime;
using MELMETIX.Corelib;

namespace MELMETIX.SSIS.CustomTasks.PeriodTable
{
    [DtsTask(DisplayName = "Period Table Task")]
    public class PeriodTableTask : Microsoft.SqlServer.Dts.Runtime.Task, IDTSComponentPersist
    {
        public PeriodTableData PeriodData;
        /// <summary>
        /// January first; the month properties read and write these entries.
        /// </summary>
        public string[] MonthNames = new string[12];
        /// <summary>
        /// Monday first; the day properties read and write these entries.
        /// </summary>
        public string[] DayNames = new string[7];

        public PeriodTableTask()
        {
            PeriodData = new PeriodTableData();
        }

        public string January { get { return MonthNames[0]; } set { MonthNames[0] = value; } }
        public string February { get { return MonthNames[1]; } set { MonthNames[1] = value; } }
        public string March { get { return MonthNames[2]; } set { MonthNames[2] = value; } }
        public string April { get { return MonthNames[3]; } set { MonthNames[3] = value; } }
        public string May { get { return MonthNames[4]; } set { MonthNames[4] = value; } }
        public string June { get { return MonthNames[5]; } set { MonthNames[5] = value; } }
        public string July { get { return MonthNames[6]; } set { MonthNames[6] = value; } }
        public string August { get { return MonthNames[7]; } set { MonthNames[7] = value; } }
        public string September { get { return MonthNames[8]; } set { MonthNames[8] = value; } }
        public string October { get { return MonthNames[9]; } set { MonthNames[9] = value; } }
        public string November { get { return MonthNames[10]; } set { MonthNames[10] = value; } }
        public string December { get { return MonthNames[11]; } set { MonthNames[11] = value; } }

        public string Monday { get { return DayNames[0]; } set { DayNames[0] = value; } }
        public string Tuesday { get { return DayNames[1]; } set { DayNames[1] = value; } }
        public string Wednesday { get { return DayNames[2]; } set { DayNames[2] = value; } }
        public string Thursday { get { return DayNames[3]; } set { DayNames[3] = value; } }
        public string Friday { get { return DayNames[4]; } set { DayNames[4] = value; } }
        public string Saturday { get { return DayNames[5]; } set { DayNames[5] = value; } }
        public string Sunday { get { return DayNames[6]; } set { DayNames[6] = value; } }

        /// <summary>
        /// Names are read by their number attribute; a name missing from the XML stays null.
        /// </summary>
        public void LoadFromXML(XmlElement node, IDTSInfoEvents infoEvents)
        {
            PeriodData.LoadFromXml(node);
            MonthNames = new string[12];
            DayNames = new string[7];
            foreach (XmlNode NameNode in node.SelectNodes("month"))
            {
                MonthNames[int.Parse(XmlEx.Value(NameNode, "@number")) - 1] = XmlEx.Value(NameNode, "text()", "");
            }
            foreach (XmlNode NameNode in node.SelectNodes("day"))
            {
                DayNames[int.Parse(XmlEx.Value(NameNode, "@number")) - 1] = XmlEx.Value(NameNode, "text()", "");
            }
        }

        /// <summary>
        /// Null names are not written.
        /// </summary>
        public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
        {
            XmlNode NodeMain = PeriodData.SaveToXml(doc);
            for (int i = 0; i < MonthNames.Length; i++)
            {
                AddName(NodeMain, "month", i + 1, MonthNames[i]);
            }
            for (int i = 0; i < DayNames.Length; i++)
            {
                AddName(NodeMain, "day", i + 1, DayNames[i]);
            }
        }

        private static void AddName(XmlNode Node, string Tag, int Number, string Name)
        {
            if (Name != null)
            {
                XmlNode NodeName = XmlEx.AddTag(Node, Tag);
                XmlEx.AddAttribute(NodeName, "number", Number.ToString());
                XmlEx.AddText(NodeName, Name);
            }
        }
    }
}
