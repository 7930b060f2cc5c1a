using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace MELMETIX.CubeDocumentation
{
    /// <summary>
    /// Defines a cube MetaDataDimension.
    /// </summary>
    public class DocumentationDimension : DocumentationItem
    {
        private string sourceTableName;
        /// <summary>
        /// Gets or sets the name of the source table.
        /// </summary>
        /// <value>The name of the source table.</value>
        public string SourceTableName
        {
            get
            {
                return sourceTableName;
            }
            set
            {
                sourceTableName = value;
            }
        }

        private string expression;
        /// <summary>
        /// Gets or sets the expression.
        /// </summary>
        /// <value>The expression.</value>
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

        private List<DocumentationAttribute> attributes;
        /// <summary>
        /// Gets or sets the attributes.
        /// </summary>
        /// <value>The attributes.</value>
        public List<DocumentationAttribute> Attributes
        {
            get
            {
                return attributes;
            }
            set
            {
                attributes = value;
            }
        }

        private List<DocumentationHierarchy> hierarchies;
        public List<DocumentationHierarchy> Hierarchies
        {
            get
            {
                return hierarchies;
            }
            set
            {
                hierarchies = value;
            }
        }

        private List<DocumentationDimensionMeasureRelation> measureRelations;
        /// <summary>
        /// Gets or sets the measure relations.
        /// </summary>
        /// <value>The measure relations.</value>
        public List<DocumentationDimensionMeasureRelation> MeasureRelations
        {
            get
            {
                return measureRelations;
            }
            set
            {
                measureRelations = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentationDimension"/> class.
        /// </summary>
        public DocumentationDimension()
        {
            attributes = new List<DocumentationAttribute>();
            hierarchies = new List<DocumentationHierarchy>();
            measureRelations = new List<DocumentationDimensionMeasureRelation>();
        }

        /// <summary>
        /// Saves to XML.
        /// </summary>
        /// <param name="sourceNode">The source node.</param>
        public override void SaveToXml(XmlNode sourceNode)
        {
            XmlNode dimensionNode = sourceNode.OwnerDocument.CreateElement("dimension");
            sourceNode.AppendChild(dimensionNode);

            DocumentationUtilities.WriteDecoration(dimensionNode, this.Name, this.Description, this.Visible, this.TranslatedName);

            XmlAttribute sourceTableAttribute = sourceNode.OwnerDocument.CreateAttribute("sourcetable");
            sourceTableAttribute.Value = this.sourceTableName;
            dimensionNode.Attributes.Append(sourceTableAttribute);

            XmlNode expressionNode = sourceNode.OwnerDocument.CreateElement("expression");
            expressionNode.InnerText = this.expression;
            dimensionNode.AppendChild(expressionNode);

            XmlNode attributesNode = sourceNode.OwnerDocument.CreateElement("attributes");
            dimensionNode.AppendChild(attributesNode);
            foreach (DocumentationAttribute attribute in this.attributes)
                attribute.SaveToXml(attributesNode);
            
            XmlNode hierarchiesNode = sourceNode.OwnerDocument.CreateElement("hierarchies");
            dimensionNode.AppendChild(hierarchiesNode);
            foreach (DocumentationHierarchy hierarchy in Hierarchies)
                hierarchy.SaveToXml(hierarchiesNode);
        }

        /// <summary>
        /// Determines whether [has measure relation] [the specified measure name].
        /// </summary>
        /// <param name="measureName">Name of the measure.</param>
        /// <returns>
        ///   <c>true</c> if [has measure relation] [the specified measure name]; otherwise, <c>false</c>.
        /// </returns>
        public bool HasMeasureRelation(string measureName)
        {
            bool hasMeasureRelation = false;

            foreach (DocumentationDimensionMeasureRelation relation in this.measureRelations)
            {
                if (relation.MeasureName == measureName && relation.Used)
                {
                    hasMeasureRelation = true;
                    break;
                }
            }

            return hasMeasureRelation;
        }

        /// <summary>
        /// Determines whether once or more times the MetaDataDimension is used for a measure.
        /// </summary>
        /// <returns>True if the measure is used.</returns>
        public bool HasUsedMeasureRelations()
        {
            bool hasUsedMeasureRelations = false;

            foreach (DocumentationDimensionMeasureRelation relation in this.measureRelations)
            {
                if (relation.Used)
                {
                    hasUsedMeasureRelations = true;
                    break;
                }
            }

            return hasUsedMeasureRelations;
        }
    }
}
