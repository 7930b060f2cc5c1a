/*
 * Turns one cube measure into XML for the documentation output. SaveToXml appends a "measure"
 * element under the given node and fills it in a fixed order: the shared name, visible and
 * description attributes from DocumentationUtilities.WriteDecoration; then the aggregation,
 * display folder, source column and source table attributes; then an optional metadescription
 * attribute from DatabaseMetaHelper; and last an "expression" child element. The properties are
 * plain get/set wrappers that have no checks.
 */
using System;
using System.Linq;
using System.Xml;

namespace MELMETIX.CubeDocumentation
{
    public class DocumentationMeasure : DocumentationItem
    {
        /// <summary>
        /// Written as it stands into the "aggregation" attribute, with no check of its value.
        /// </summary>
        private string aggregationType;
        public string AggregationType
        {
            get
            {
                return aggregationType;
            }
            set
            {
                aggregationType = value;
            }
        }

        private string expression;
        public string Expression
        {
            get
            {
                return expression;
            }
            set
            {
                expression = value;
            }
        }

        private string displayFolder;
        /// <summary>
        /// Gets or sets the display folder.
        /// </summary>
        /// <value>The display folder.</value>
        public string DisplayFolder
        {
            get
            {
                return displayFolder;
            }
            set
            {
                displayFolder = value;
            }
        }

        private string sourceColumn;
        /// <summary>
        /// Gets or sets the source column.
        /// </summary>
        /// <value>The source column.</value>
        public string SourceColumn
        {
            get
            {
                return sourceColumn;
            }
            set
            {
                sourceColumn = value;
            }
        }

        private string sourceTable;
        /// <summary>
        /// Gets or sets the source table.
        /// </summary>
        /// <value>The source table.</value>
        public string SourceTable
        {
            get
            {
                return sourceTable;
            }
            set
            {
                sourceTable = value;
            }
        }

        /// <summary>
        /// Backs MeasureReference. A null or empty value means SaveToXml adds no metadescription
        /// attribute and creates no DatabaseMetaHelper.
        /// </summary>
        private string measureKey;
        /// <summary>
        /// Gets or sets the measure's reference, used for lookup of enriched (metadata) description.
        /// </summary>
        /// <value>The measure reference.</value>
        public string MeasureReference
        {
            get
            {
                return measureKey;
            }
            set
            {
                measureKey = value;
            }
        }

        private string measureGroup;
        /// <summary>
        /// Gets or sets the measure group.
        /// </summary>
        /// <value>The measure group.</value>
        public string MeasureGroup
        {
            get
            {
                return measureGroup;
            }
            set
            {
                measureGroup = value;
            }
        }

        /// <summary>
        /// Saves to XML.
        /// </summary>
        /// <param name="sourceNode">The source node.</param>
        public override void SaveToXml(XmlNode sourceNode)
        {
            // sourceNode must be a node inside a document, not the XmlDocument itself, because
            // XmlDocument.OwnerDocument is null and every Create call here would throw.
            XmlNode measureNode = sourceNode.OwnerDocument.CreateElement("measure");
            sourceNode.AppendChild(measureNode);

            // The "name" attribute gets TranslatedName. Name is passed, but the shown helper does
            // not write it.
            DocumentationUtilities.WriteDecoration(measureNode, this.Name, this.Description, this.Visible, this.TranslatedName);

            XmlAttribute aggregationAttribute = sourceNode.OwnerDocument.CreateAttribute("aggregation");
            aggregationAttribute.Value = this.aggregationType;
            measureNode.Attributes.Append(aggregationAttribute);

            XmlAttribute displayFolderAttribute = sourceNode.OwnerDocument.CreateAttribute("displayfolder");
            displayFolderAttribute.Value = this.displayFolder;
            measureNode.Attributes.Append(displayFolderAttribute);

            XmlAttribute sourceColumnAttribute = sourceNode.OwnerDocument.CreateAttribute("sourcecolumn");
            // A measure with no source column, such as a null or "" value, is written as
            // sourcecolumn="Rows". A value like "Amount" is written unchanged.
            if (this.sourceColumn == null || this.sourceColumn == "")
                sourceColumnAttribute.Value = "Rows";
            else
                sourceColumnAttribute.Value = this.sourceColumn;
            measureNode.Attributes.Append(sourceColumnAttribute);

            XmlAttribute sourceTableAttribute = sourceNode.OwnerDocument.CreateAttribute("sourcetable");
            // A null source table becomes "", so the attribute is always present, even when it is
            // empty.
            if (this.sourceTable == null || this.sourceTable == "")
                sourceTableAttribute.Value = "";
            else
                sourceTableAttribute.Value = this.sourceTable;
            measureNode.Attributes.Append(sourceTableAttribute);

            // A new DatabaseMetaHelper, and so a new SqlConnection object, is created for each
            // measure that has a reference.
            if (String.IsNullOrEmpty(this.measureKey) == false)
            {
                DatabaseMetaHelper databaseMetaHelper = new DatabaseMetaHelper();
                XmlAttribute measureMetaDescriptionAttribute = sourceNode.OwnerDocument.CreateAttribute("metadescription");
                measureMetaDescriptionAttribute.Value = databaseMetaHelper.GetEnrichedMeasureText(this.measureKey);
                measureNode.Attributes.Append(measureMetaDescriptionAttribute);
            }

            // The expression element is appended after all the attributes are set, so it is the
            // last child of the measure element.
            XmlNode expressionNode = sourceNode.OwnerDocument.CreateElement("expression");
            expressionNode.InnerText = this.expression;
            measureNode.AppendChild(expressionNode);
        }
    }
}
