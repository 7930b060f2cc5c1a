/*
 * SSIS task that carries the quality-check configuration of a package: the tables whose key and
 * update columns are checked, their relations and the replacement values. The task owns one
 * QualityCheckData, which the runtime persists through LoadFromXML and SaveToXML, so the settings
 * travel with the package XML.
 */
using System;
using System.Xml;

using Microsoft.SqlServer.Dts.Runtime;

namespace MELMETIX.SSIS.CustomTasks.QualityCheck
{
    [DtsTask(DisplayName = "Quality Check Task")]
    public class QualityCheckTask : Microsoft.SqlServer.Dts.Runtime.Task, IDTSComponentPersist
    {
        public QualityCheckData Data;

        public QualityCheckTask()
        {
            Data = new QualityCheckData();
        }

        public void LoadFromXML(XmlElement node, IDTSInfoEvents infoEvents)
        {
            Data.LoadFromXml(node);
        }

        public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
        {
            Data.SaveToXml(doc);
        }
    }
}
