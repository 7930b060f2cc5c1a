/*
 * Holds one source-to-destination column pair and writes it into a documentation XML tree.
 * SaveToXml appends a "transfer" element under the given node, runs the decoration helper on that
 * element with the source column, and records both columns as "source" and "target" attributes.
 */
using System.Xml;
namespace MELMETIX.CubeDocumentation
{
    public class DocumentationColumnTransformation : DocumentationItem
    {
        private string sourceColumn;
        private string destinationColumn;

        public string SourceColumn { get
        {
            return sourceColumn;
        }
        set { sourceColumn = value; } }
        public string DestinationColumn { get { return destinationColumn; } set { destinationColumn = value; } }

        override public void SaveToXml(XmlNode sourceNode)
        {

            // The element and attributes are created through sourceNode.OwnerDocument, so
            // sourceNode must be a node inside a document; an XmlDocument itself has a null
            // OwnerDocument.
            XmlNode transformation = sourceNode.OwnerDocument.CreateElement("transfer");

            DocumentationUtilities.WriteDecoration(transformation, sourceColumn, "", true, sourceColumn);
            sourceNode.AppendChild(transformation);
            XmlAttribute sourceCol = sourceNode.OwnerDocument.CreateAttribute("source");
            sourceCol.Value = sourceColumn;
            XmlAttribute destCol = sourceNode.OwnerDocument.CreateAttribute("target");
            destCol.Value = destinationColumn;
            transformation.Attributes.Append(sourceCol);
            transformation.Attributes.Append(destCol);
        }
    }
}
