/*
 * Represents a dimension attribute or hierarchy level. It writes an attribute element carrying
 * source table, source column, type, usage and pumped flag, followed by a relations element.
 * Related attributes are the same type, so each is written by this same method, nested inside that
 * relations element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

//warning CS1591: Missing XML comment for publicly visible type or member
#pragma warning disable 1591

namespace MELMETIX.CubeDocumentation
{
    public class DocumentationAttribute : DocumentationItem
    {
        private string sourceTable;
        private Boolean pumped;
        private string sourceColumn;
        private string type;
        private string usage;
        private string displayFolder;
        /// <summary>
        /// Starts empty. Each entry is written as a nested attribute element under relations.
        /// </summary>
        private List<DocumentationAttribute> relationships;

        public DocumentationAttribute()
        {
            relationships = new List<DocumentationAttribute>();
        }

        public String SourceTable
        {
            get { return sourceTable; }
            set { sourceTable = value; }
        }
        public Boolean Pumped
        {
            get { return pumped; }
            set { pumped = value; }
        }
        public String SourceColumn
        {
            get { return sourceColumn; }
            set { sourceColumn = value; }
        }

        public String Type
        {
            get { return type; }
            set { type = value; }
        }

        public String Usage
        {
            get { return usage; }
            set { usage = value; }
        }

        public String DisplayFolder
        {
            get { return displayFolder; }
            set { displayFolder = value; }
        }

        public List<DocumentationAttribute> Relationships
        {
            get { return relationships; }
            set { relationships = value; }
        }

        public override void SaveToXml(XmlNode sourceNode)
        {
            XmlNode newchildnode;
            newchildnode = sourceNode.OwnerDocument.CreateElement("attribute");
            sourceNode.AppendChild(newchildnode);

            DocumentationUtilities.WriteDecoration(newchildnode, this.Name, this.Description, this.Visible, this.TranslatedName);
    
            XmlAttribute source = sourceNode.OwnerDocument.CreateAttribute("sourcetable");
            source.Value = this.sourceTable;
            newchildnode.Attributes.Append(source);

            XmlAttribute columnsource = sourceNode.OwnerDocument.CreateAttribute("sourcecolumn");
            columnsource.Value = this.sourceColumn;
            newchildnode.Attributes.Append(columnsource);           

            XmlAttribute typeAttribute = sourceNode.OwnerDocument.CreateAttribute("type");
            typeAttribute.Value = this.type;
            newchildnode.Attributes.Append(typeAttribute);

            XmlAttribute usageAttribute = sourceNode.OwnerDocument.CreateAttribute("usage");
            usageAttribute.Value = this.usage;
            newchildnode.Attributes.Append(usageAttribute);

            XmlAttribute pumpedValue = sourceNode.OwnerDocument.CreateAttribute("pumped");
            // Boolean.ToString gives "True" or "False", which is lowered here to "true" or
            // "false".
            pumpedValue.Value = this.pumped.ToString().ToLower();
            newchildnode.Attributes.Append(pumpedValue);


            // The relations element is written even with no relationships, so every attribute
            // element has one, possibly empty.
            XmlNode relationsnode = sourceNode.OwnerDocument.CreateElement("relations");
            newchildnode.AppendChild(relationsnode);

            // Each related attribute writes a full attribute element, including its own relations,
            // inside this one.
            foreach (DocumentationAttribute con in this.relationships)
            { con.SaveToXml(relationsnode); }
        }
    }
}
