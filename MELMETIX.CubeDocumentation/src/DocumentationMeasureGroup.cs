/*
 * Holds a measure group's measures and the dimensions it uses. SaveToXml writes a measuregroup
 * element containing the measures that pass this group's own visibility flag. DimensionExistsByID
 * lets DocumentationCube decide which dimensions apply to each measure and calculation.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Reflection;

//warning CS1591: Missing XML comment for publicly visible type or member
#pragma warning disable 1591

namespace MELMETIX.CubeDocumentation
{
    public class DocumentationMeasureGroup : DocumentationItem
    {
        private List<DocumentationMeasure> measures;
        private List<DocumentationDimension> dimensions;

        public List<DocumentationMeasure> Measures
        {
            get { return measures; }
            set { measures = value; }
        }

        public List<DocumentationDimension> Dimensions
        {
            get { return dimensions; }
            set { dimensions = value; }
        }

        public DocumentationMeasureGroup()
        {
            measures = new List<DocumentationMeasure>();
        }

        /// <summary>
        /// Separate from the cube's flag of the same name; only this flag decides which hidden
        /// measures are written here.
        /// </summary>
        public Boolean IncludeHiddenElements { get; set; }

        public override void SaveToXml(XmlNode sourceNode)
        {
            XmlNode newchildnode;
            newchildnode = sourceNode.OwnerDocument.CreateElement("measuregroup");
            sourceNode.AppendChild(newchildnode);

            DocumentationUtilities.WriteDecoration(newchildnode, this.Name, this.Description, this.Visible, this.TranslatedName);


            foreach (DocumentationMeasure meas in this.measures)
            {
                if (meas.Visible || IncludeHiddenElements)
                    meas.SaveToXml(newchildnode);
            }
        }

        /// <summary>
        /// Compares IDs exactly, including case, and stops at the first match.
        /// </summary>
        public Boolean DimensionExistsByID(String id)
        {
            Boolean retVal = false;
            foreach (DocumentationDimension dim in this.dimensions)
            {
                if (dim.ID == id)
                {
                    retVal = true;
                    break;
                }
            }
            return retVal;
        }
    }
}
