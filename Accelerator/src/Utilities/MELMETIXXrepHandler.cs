/*
 * Loads an XML report and sets the root's default database, each main object's dbName and each
 * global-criteria dimension's database to the configured connection name. It then rewrites the
 * bracketed prefix of each criteria-bar dimension and saves over the same file.
 */
using System.Xml;

namespace Accelerator.Utilities
{
    public class MELMETIXXrepHandler : MELMETIXViewAndAnalysisHandler
    {
        public MELMETIXXrepHandler(string filename) : base(filename) { }
        public override void RewriteFile(string connectionname)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(this.filename);


            doc.SelectSingleNode("melmetixRSReport").Attributes["defaultDatabase"].Value = GlobalsRegistry.Instance.EMConnectionName;


            foreach (XmlNode node in doc.SelectNodes("melmetixRSReport/mainObject"))
            {
                node.Attributes["dbName"].Value = GlobalsRegistry.Instance.EMConnectionName;
            }


            foreach (XmlNode node in doc.SelectNodes("melmetixRSReport/globalCriteria/dimension"))
            {
                node.Attributes["database"].Value = GlobalsRegistry.Instance.EMConnectionName;
            }

            foreach (XmlNode node in doc.SelectNodes("melmetixRSReport/criteriaBar/dimension"))
            {
                string text = node.InnerText;
                int start = text.IndexOf('[');
                // Replaces the text from the first "[" up to, but not including, the first "]"
                // with "[" plus the connection name; for example, "[OldDb].[Dim]" becomes
                // "[Conn].[Dim]".
                int length = text.IndexOf(']') - start;
                text = text.Remove(start, length);
                text = text.Insert(start, "[" + GlobalsRegistry.Instance.EMConnectionName);
                node.InnerText = text;
            }
            doc.Save(this.filename);
        }
    }
}
