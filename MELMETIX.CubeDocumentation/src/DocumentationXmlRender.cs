/*
 * Builds the intermediate XML: a documentation root stamped with the creation time, which the
 * factory's SaveToXml then fills. The factory must already be loaded when SaveToXml is called.
 */
using System;
using System.Xml;
using System.Reflection;
using System.Linq;
using MELMETIX.CubeDocumentation.Properties;

//warning CS1591: Missing XML comment for publicly visible type or member
#pragma warning disable 1591

namespace MELMETIX.CubeDocumentation
{
    public class DocumentationXmlRender
    {
        private DocumentationFactory factory;

        public DocumentationXmlRender(DocumentationFactory factory)
        {
            this.factory = factory;
        }
        public XmlDocument SaveToXml()
        {
            XmlDocument xmldoc = new XmlDocument();
            XmlNode node = xmldoc.CreateElement("documentation");
            XmlAttribute xmlExportDate = xmldoc.CreateAttribute("created");
            // DateTime.ToString uses the current culture, so the timestamp format depends on
            // machine settings.
            xmlExportDate.Value = System.DateTime.Now.ToString();
            node.Attributes.Append(xmlExportDate);
            xmldoc.AppendChild(node);

            factory.SaveToXml(node);
            return xmldoc;
        }
    }
}
