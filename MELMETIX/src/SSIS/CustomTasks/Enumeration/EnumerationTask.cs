/*
 * SSIS task that carries the enumerations of a package: for each data warehouse table, the ids of
 * an option field and the texts shown for them. The task owns one EnumerationData, which the
 * runtime persists through LoadFromXML and SaveToXML, so the texts travel with the package XML.
 */
using System;
using System.Xml;

using Microsoft.SqlServer.Dts.Runtime;

namespace MELMETIX.SSIS.CustomTasks.Enumeration
{
    [DtsTask(DisplayName = "Enumeration Task")]
    public class EnumerationTask : Microsoft.SqlServer.Dts.Runtime.Task, IDTSComponentPersist
    {
        public EnumerationData EnumData;

        public EnumerationTask()
        {
            EnumData = new EnumerationData();
        }

        public void LoadFromXML(XmlElement node, IDTSInfoEvents infoEvents)
        {
            EnumData.LoadFromXml(node);
        }

        public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
        {
            EnumData.SaveToXml(doc);
        }
    }
}
