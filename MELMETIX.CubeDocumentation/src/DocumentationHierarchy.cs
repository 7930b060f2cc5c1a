/*
 * Writes a hierarchy as a hierarchy element with its display folder, plus a levels element holding
 * one attribute element per level in list order. A hierarchy with no levels writes nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

//warning CS1591: Missing XML comment for publicly visible type or member
#pragma warning disable 1591

namespace MELMETIX.CubeDocumentation
{
    public class DocumentationHierarchy : DocumentationItem
    {
        private String displayFolder;
        private List<DocumentationAttribute> levels;

        public String DisplayFolder
        {
            get { return displayFolder; }
            set { displayFolder = value; }
        }

        public List<DocumentationAttribute> Levels
        {
            get { return levels; }
            set { levels = value; }
        }

        public override void SaveToXml(XmlNode sourceNode)
        {
            // An empty level list leaves no hierarchy element in the output at all.
            if (levels.Count > 0)
            {
                XmlNode newchildnode;
                newchildnode = sourceNode.OwnerDocument.CreateElement("hierarchy");
                DocumentationUtilities.WriteDecoration(newchildnode, this.Name, this.Description, this.Visible, this.TranslatedName);
                sourceNode.AppendChild(newchildnode);

                XmlAttribute folder = sourceNode.OwnerDocument.CreateAttribute("displayfolder");
                folder.Value = this.displayFolder;
                newchildnode.Attributes.Append(folder);

                XmlNode result = sourceNode.OwnerDocument.CreateElement("levels");
                newchildnode.AppendChild(result);

                // Levels are attribute items, so each one also writes its own relations element.
                foreach (DocumentationAttribute con in this.levels)
                {
                    con.SaveToXml(result);
                }
            }
        }
    }
}
