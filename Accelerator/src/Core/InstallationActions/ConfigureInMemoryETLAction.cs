/*
 * Builds two XML artifacts in a fixed order and records their identity in
 * GlobalsRegistry.Instance. The project document is filled first: transfer nodes are copied out of
 * InMemoryXml, period operations are appended from resource templates, and the result is saved.
 * Only after that is the import document written, pointing at the saved project by path and id. A
 * new Guid ties the two together, so every run produces a new id. Any exception stops the sequence
 * where it happens, is logged, and becomes an Error status whose message is the exception text.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace Accelerator.Core.InstallationActions
{
    /// <summary>
    /// The InMemory ETL step. Writes the ETL project (InMemoryETLFolder\package.improj) with the transfers of
    /// inMemory.xml and the period operations, and the import file (InMemoryDataFolder\database.imp) that builds the
    /// database from that project. The import script and the project id are kept for the publishing schedule.
    /// </summary>
    public class ConfigureInMemoryETLAction : IInstallAction
    {
        public ActionStatus Execute(out string message)
        {
            return InstConfigureInMemoryETL(out message);
        }

        private ActionStatus InstConfigureInMemoryETL(out string Message)
        {
            ActionStatus sRet = ActionStatus.Success;
            Message = "";

            try
            {
                // One Guid is made per run, and the same string goes into the project's id
                // attribute, the ProjectId element of the import file and InMemoryProjectId, so
                // all three must come from this one variable.
                string projectId = Guid.NewGuid().ToString();
                string projectFile = Path.Combine(GlobalsRegistry.Data.InMemoryETLFolder, GlobalsRegistry.Data.SsisTargetPackageName + ".improj");

                XmlDocument project = new XmlDocument();
                project.AppendChild(project.CreateXmlDeclaration("1.0", "UTF-8", "yes"));
                XmlElement root = project.CreateElement("ETLProject");
                root.SetAttribute("id", projectId);
                root.SetAttribute("name", GlobalsRegistry.Data.SsisTargetPackageName);
                root.SetAttribute("database", GlobalsRegistry.Data.SsdeDatabaseName);
                project.AppendChild(root);

                XmlElement transfers = project.CreateElement("transfers");
                root.AppendChild(transfers);
                // The union XPath returns source and internal transfer nodes together in document
                // order, not grouped by branch. ImportNode with a deep copy is needed because
                // nodes owned by InMemoryXml cannot be appended to a different XmlDocument.
                foreach (XmlNode transfer in GlobalsRegistry.Instance.InMemoryXml.SelectNodes("inMemoryModel/etl/transfers/sourcetransfers/transfer | inMemoryModel/etl/transfers/internaltransfers/transfer"))
                {
                    transfers.AppendChild(project.ImportNode(transfer, true));
                }

                XmlElement operations = project.CreateElement("operations");
                root.AppendChild(operations);
                // Period and PeriodCalendar are always added, in that order; each template goes
                // into a CDATA section, so its text is stored without XML escaping.
                AddOperation(operations, "Period", Properties.Resources.InMemoryPeriodTemplate);
                AddOperation(operations, "PeriodCalendar", Properties.Resources.InMemoryPeriodCalendarTemplate);
                // PeriodFiscal is the only conditional operation; it comes last and is added only
                // when AcceleratorTimeRegistry enables the shifted calendar.
                if (AcceleratorTimeRegistry.Instance.UseShiftedCalendar)
                {
                    AddOperation(operations, "PeriodFiscal", Properties.Resources.InMemoryPeriodFiscalTemplate);
                }

                // CreateDirectory does nothing when the folder already exists and creates missing
                // parents, so Save does not fail on a folder that is not there yet.
                Directory.CreateDirectory(GlobalsRegistry.Data.InMemoryETLFolder);
                project.Save(projectFile);

                XmlDocument import = new XmlDocument();
                XmlElement importRoot = import.CreateElement("ImportFile");
                import.AppendChild(importRoot);
                AddElement(importRoot, "Database", GlobalsRegistry.Data.SsdeDatabaseName);
                AddElement(importRoot, "ProjectFile", projectFile);
                AddElement(importRoot, "ProjectId", projectId);
                AddElement(importRoot, "DataFolder", GlobalsRegistry.Data.InMemoryDataFolder);

                // Unlike the project, the import document has no XML declaration, so OuterXml
                // starts directly with the ImportFile element; the same text is written to disk
                // and kept in the registry.
                StringBuilder script = new StringBuilder(import.OuterXml);

                Directory.CreateDirectory(GlobalsRegistry.Data.InMemoryDataFolder);
                File.WriteAllText(Path.Combine(GlobalsRegistry.Data.InMemoryDataFolder, GlobalsRegistry.Data.SsdeDatabaseName + ".imp"), script.ToString());

                // These are assigned only after both files are written; if anything above throws,
                // the registry keeps its earlier values, even though the project file may already
                // be on disk.
                GlobalsRegistry.Instance.InMemoryDeployScript = script;
                GlobalsRegistry.Instance.InMemoryProjectId = projectId;
            }
            catch (Exception ex)
            {
                GlobalsRegistry.XmlLog.LogException("Error", ex);
                Message = ex.Message;
                sRet = ActionStatus.Error;
            }

            return sRet;
        }

        /// <summary>
        /// The element is created through the parent's owner document, so it belongs to the project
        /// document and can be appended there.
        /// </summary>
        private static void AddOperation(XmlElement operations, string name, string template)
        {
            XmlElement operation = operations.OwnerDocument.CreateElement("operation");
            operation.SetAttribute("name", name);
            operation.AppendChild(operations.OwnerDocument.CreateCDataSection(template));
            operations.AppendChild(operation);
        }

        /// <summary>
        /// InnerText escapes characters such as &amp; and &lt;, so folder paths and names are
        /// stored as text and not parsed as markup.
        /// </summary>
        private static void AddElement(XmlElement parent, string name, string text)
        {
            XmlElement element = parent.OwnerDocument.CreateElement(name);
            element.InnerText = text;
            parent.AppendChild(element);
        }
    }
}
