/*
 * Holds a calculated member's expression, a modified form of that expression, its function and its
 * display folder, plus the measure groups it relates to. SaveToXml writes only the first four, as
 * attributes of a calculation element. The measure-group fields are not written here;
 * DocumentationCube reads them to decide which dimensions apply to each calculation.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Security;
using System.Security.Permissions;
using Microsoft.AnalysisServices;

//warning CS1591: Missing XML comment for publicly visible type or member
#pragma warning disable 1591

namespace MELMETIX.CubeDocumentation
{
    public class DocumentationCalculation : DocumentationItem
    {
        private String expression;
        private String modifiedExpression;
        private String function;
        private List<String> referencedMeasuresAndCalculations;
        /// <summary>
        /// DocumentationCube treats a dimension as applying only when every listed group contains
        /// it. An empty list therefore counts as applying to every visible dimension.
        /// </summary>
        private List<String> relatedMeasureGroups;
        /// <summary>
        /// A single group that DocumentationCube checks as an alternative when the related groups
        /// do not all hold the dimension. Null skips that check.
        /// </summary>
        private String associatedMeasureGroup;
        private String displayFolder;

        public DocumentationCalculation()
        {
            referencedMeasuresAndCalculations = new List<String>();
            relatedMeasureGroups = new List<String>();
        }

        public String Function
        {
            get { return function; }
            set { function = value; }
        }

        public String Expression
        {
            get { return expression; }
            set { expression = value; }
        }

        public String DisplayFolder
        {
            get { return displayFolder; }
            set { displayFolder = value; }
        }

        public String ModifiedExpression
        {
            get { return modifiedExpression; }
            set { modifiedExpression = value; }
        }

        public String AssociatedMeasureGroup
        {
            get { return associatedMeasureGroup; }
            set { associatedMeasureGroup = value; }
        }

        public List<String> ReferencedMeasuresAndCalculations
        {
            get { return referencedMeasuresAndCalculations; }
            set { referencedMeasuresAndCalculations = value; }
        }

        public List<String> RelatedMeasureGroups
        {
            get { return relatedMeasureGroups; }
            set { relatedMeasureGroups = value; }
        }

        public override void SaveToXml(XmlNode sourceNode)
        {
            XmlNode newchildnode;
            newchildnode = sourceNode.OwnerDocument.CreateElement("calculation");
            DocumentationUtilities.WriteDecoration(newchildnode, this.Name, this.Description, this.Visible, this.TranslatedName);
            sourceNode.AppendChild(newchildnode);

            // Visibility is not checked here; DocumentationCube decides which calculations reach
            // this method.
            XmlAttribute exp = sourceNode.OwnerDocument.CreateAttribute("expression");
            exp.Value = this.expression;
            newchildnode.Attributes.Append(exp);

            XmlAttribute modifiedExp = sourceNode.OwnerDocument.CreateAttribute("modifiedexpression");
            modifiedExp.Value = this.modifiedExpression;
            newchildnode.Attributes.Append(modifiedExp);

            XmlAttribute fun = sourceNode.OwnerDocument.CreateAttribute("function");
            fun.Value = this.function;
            newchildnode.Attributes.Append(fun);

            XmlAttribute folder = sourceNode.OwnerDocument.CreateAttribute("displayfolder");
            folder.Value = this.displayFolder;
            newchildnode.Attributes.Append(folder);
        }
    }
}
