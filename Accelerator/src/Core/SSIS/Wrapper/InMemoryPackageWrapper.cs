/*
 * Singleton that holds the in-memory platform's XML and pump lists. InitializeWrapper must run
 * first: it loads Transfers.xml and inMemory.xml from the package file's folder, loads
 * TransferModifiers.xml from the product version folder, and resets the pump and package-name
 * lists, so the properties return null before that call. ReplaceSqlInSqlTasks rewrites the SQL in
 * the given XML nodes for the selected business areas.
 */
using System.Collections.Generic;
using Accelerator.Core.SSIS.Model;
using System.Xml;
using System.IO;
using Accelerator.Data;
using Accelerator.Registry;

namespace Accelerator.Core.SSIS.Wrapper
{
    public class InMemoryPackageWrapper
    {
        private static InMemoryPackageWrapper instance;
        private XmlDocument transferXml;
        private XmlDocument transferModifiersXml;
        private List<SsisPump> pumps;
        private List<SsisPump> internalPumps;
        private List<string> finalPackageNamesList;

        private InMemoryPackageWrapper()
        {
        }

        static InMemoryPackageWrapper()
        {
            instance = new InMemoryPackageWrapper();
        }

        public static InMemoryPackageWrapper Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// packagename is a file path used only to find its folder. A missing XML file is skipped,
        /// not reported, and leaves that document as it was, which is null on the first call.
        /// </summary>
        public void InitializeWrapper(string packagename)
        {
            FileInfo fi = new FileInfo(packagename);

            if (File.Exists(Path.Combine(fi.DirectoryName, "Transfers.xml")))
            {
                transferXml = new XmlDocument();
                transferXml.Load(Path.Combine(fi.DirectoryName, "Transfers.xml"));
            }

            if (File.Exists(Path.Combine(fi.DirectoryName, "inMemory.xml")))
            {
                // inMemory.xml goes into GlobalsRegistry, not into this wrapper, so other code
                // reads it from there.
                GlobalsRegistry.Instance.InMemoryXml = new XmlDocument();
                GlobalsRegistry.Instance.InMemoryXml.Load(Path.Combine(fi.DirectoryName, "inMemory.xml"));
            }

            if (File.Exists(Path.Combine(GlobalsRegistry.Product.VersionDirectory.FullName, "TransferModifiers.xml")))
            {
                transferModifiersXml = new XmlDocument();
                transferModifiersXml.Load(Path.Combine(GlobalsRegistry.Product.VersionDirectory.FullName, "TransferModifiers.xml"));
            }

            // Each call replaces these lists with empty ones, discarding pumps added before.
            pumps = new List<SsisPump>();
            internalPumps = new List<SsisPump>();
            finalPackageNamesList = new List<string>();
        }

        public List<SsisPump> Pumps { get => pumps; set => pumps = value; }
        public XmlDocument TransfersXml { get => transferXml; set => transferXml = value; }
        public XmlDocument TransferModifiersXml { get => transferModifiersXml; set => transferModifiersXml = value; }
        public List<SsisPump> InternalPumps { get => internalPumps; set => internalPumps = value; }
        public List<string> FinalPackageNameList => finalPackageNamesList;

        /// <summary>
        /// For each node, the "sql" attribute is rewritten through RemoveBusinessAreaComments using
        /// the registered business areas, and the new text is stored in the XML. Nodes whose SQL
        /// ends up null or empty are then removed from the caller's list, but they stay in the XML
        /// document. Every node must have a "sql" attribute.
        /// </summary>
        public void ReplaceSqlInSqlTasks(List<XmlNode> sqlNodes)
        {
            List<XmlNode> removeNodes = new List<XmlNode>();
            foreach (XmlNode sqlNode in sqlNodes)
            {
                string sql = sqlNode.Attributes["sql"].Value.ToString();
                sql = SsisSqlHelper.Instance.RemoveBusinessAreaComments(sql, BusinessAreasRegistry.Instance.BusinessAreasAsStrings);
                sqlNode.Attributes["sql"].Value = sql;
                if (string.IsNullOrEmpty(sql))
                {
                    removeNodes.Add(sqlNode);
                }
            }

            // Removal happens after the first loop because changing a List<T> while a foreach
            // walks it throws InvalidOperationException.
            foreach (XmlNode node in removeNodes)
            {
                sqlNodes.Remove(node);
            }
        }
    }
}
