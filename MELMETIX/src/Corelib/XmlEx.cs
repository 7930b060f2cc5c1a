/*
 * Small helpers for building and querying XmlDocument trees, used by the task's persistence and by
 * the license lookup. AddTag, AddAttribute and AddText append new nodes and return them, so calls
 * can work down a tree. The Value overloads read the Value of the first node an XPath selects;
 * this is only useful for text and attribute nodes, since an element's Value is null.
 */
using System;
using System.Text;
using System.Xml;

namespace MELMETIX.Corelib
{
    public class XmlEx
    {
        public static void Save(XmlDocument XmlDoc, String FileName)
        {
            // The file is written as UTF-16 with two-space indentation.
            using (XmlTextWriter Writer = new XmlTextWriter(FileName, Encoding.Unicode))
            {
                Writer.Indentation = 2;
                Writer.Formatting = System.Xml.Formatting.Indented;
                XmlDoc.Save(Writer);
                Writer.Close();
            }
        }

        public static XmlNode AddTag(XmlNode Node, string Tag)
        {
            // A document's OwnerDocument is null, so the document itself must create the element.
            if (Node is XmlDocument)
            {
                return Node.AppendChild(((XmlDocument)Node).CreateElement(Tag));
            }
            else
            {
                return Node.AppendChild(Node.OwnerDocument.CreateElement(Tag));
            }
        }

        public static XmlAttribute AddAttribute(XmlNode Node, String Name, String Value)
        {
          // Node must be an element; other node types have no attribute collection.
          XmlAttribute NewAttr = Node.OwnerDocument.CreateAttribute(Name);
          NewAttr.Value = Value;
          Node.Attributes.Append(NewAttr);
          return NewAttr;
        }

        public static XmlNode AddText(XmlNode Node, string Text)
        {
            return Node.AppendChild(Node.OwnerDocument.CreateTextNode(Text));
        }
        public static string Value(XmlNode Node, string XPath)
        {
            return Value(Node, XPath, true);
        }
        public static string Value(XmlNode Node, string XPath, bool ExceptionIfNotExists)
        {
            string Result = "";
            XmlNode child = Node.SelectSingleNode(XPath);
            if (child != null)
            {
                Result = child.Value;
            }
            else
            {
                // The two-argument overload passes true, so a missing node throws instead of
                // returning an empty string.
                if (ExceptionIfNotExists)
                {
                    throw new Exception("XPath expression "+XPath+" not found");
                }
            }
            return Result;
        }
        public static string Value(XmlNode Node, string XPath, string Default)
        {
            string Result = "";
            XmlNode child = Node.SelectSingleNode(XPath);
            if (child != null)
            {
                Result = child.Value;
            }
            else
            {
                Result = Default;
            }
            return Result;
        }
        /// <summary>
        /// Copies the element name, the attributes and only the first text child. With Recursive
        /// set, element children are cloned in turn, while comments and other non-element nodes are
        /// skipped.
        /// </summary>
        public static XmlNode Clone(XmlNode SourceNode, XmlNode TargetNode, bool Recursive)
        {
            XmlNode Result = XmlEx.AddTag(TargetNode, SourceNode.Name);
            foreach (XmlAttribute Attrib in SourceNode.Attributes)
            {
                XmlEx.AddAttribute(Result, Attrib.Name, Attrib.Value);
            }
            if (SourceNode.SelectSingleNode("text()") != null )
            {
              XmlEx.AddText(Result, SourceNode.SelectSingleNode("text()").Value);
            }

            if (Recursive)
            {
                foreach (XmlNode iNode in SourceNode.ChildNodes)
                {
                    if (iNode.NodeType == XmlNodeType.Element)
                    {
                        XmlEx.Clone(iNode, Result, true);
                    }
                }
            }

            return Result;
        }
    }
}
