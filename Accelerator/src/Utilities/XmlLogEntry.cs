/*
 * Represents one node of the log tree that XmlLog builds, holding its text, type, creation time, a
 * random id and links to its parent and children. SaveToXml writes the entry as an "entry" element
 * and recurses into its children in list order, so saving the root writes the whole tree. Parent
 * and Children are plain settable properties, and XmlLog keeps them consistent by setting both
 * sides when it attaches an entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
namespace Accelerator.Utilities
{
    public class XmlLogEntry
    {
        private string id;
        private DateTime created;
        private LogType logType;
        private string text;
        private XmlLogEntry parent;

        private List<XmlLogEntry> children;

        /// <summary>
        /// Each entry gets a new GUID as its id and the local time of creation; the children list
        /// starts empty, never null.
        /// </summary>
        public XmlLogEntry()
        {
            this.id = Guid.NewGuid().ToString();
            this.created = DateTime.Now;
            this.children = new List<XmlLogEntry>();
        }
        public void SaveToXml(XmlNode node)
        {
            // A document has no OwnerDocument, so the root call creates the element from the
            // document itself and nested calls use the owner document.
            XmlNode entryNode = (node is XmlDocument) ? ((XmlDocument)node).CreateElement("entry") : node.OwnerDocument.CreateElement("entry");
            node.AppendChild(entryNode);
            XmlAttribute atr = entryNode.OwnerDocument.CreateAttribute("text");
            atr.Value = this.Text;
            entryNode.Attributes.Append(atr);
            atr = entryNode.OwnerDocument.CreateAttribute("id");
            atr.Value = this.id;
            entryNode.Attributes.Append(atr);
            atr = entryNode.OwnerDocument.CreateAttribute("date");
            // Short date and long time strings follow the current culture, so the same log can
            // show different formats on different machines.
            atr.Value = this.created.ToShortDateString();
            entryNode.Attributes.Append(atr);
            atr = entryNode.OwnerDocument.CreateAttribute("time");
            atr.Value = this.created.ToLongTimeString();
            entryNode.Attributes.Append(atr);
            atr = entryNode.OwnerDocument.CreateAttribute("type");
            atr.Value = this.LogType.ToString();
            entryNode.Attributes.Append(atr);
            foreach (XmlLogEntry child in children)
            {
                child.SaveToXml(entryNode);
            }
        }
        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        public DateTime Created
        {
            get
            {
                return created;
            }
            set
            {
                created = value;
            }
        }
        public LogType LogType
        {
            get
            {
                return logType;
            }
            set
            {
                logType = value;
            }
        }
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }
        public XmlLogEntry Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }
        /// <summary>
        /// Replacing the list does not update the children's Parent links.
        /// </summary>
        public List<XmlLogEntry> Children
        {
            get
            {
                return children;
            }
            set
            {
                children = value;
            }
        }
    }
}
