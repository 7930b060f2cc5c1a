/*
 * Models a cube with its measure groups, calculations and dimensions, and writes it as a cube
 * element whose first child is a dimension-by-measure matrix. Before writing,
 * UpdateDimensionUsages gives each visible dimension a used or unused relation for every measure
 * and calculation that passes the visibility filter. The matrix then lists the dimensions with
 * used relations, plus every measure and calculation sorted by translated name with its related
 * dimensions. IncludeHiddenElements widens this to hidden measures and calculations, but never to
 * hidden dimensions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Security;
using System.Security.Permissions;
using System.Data;
using Microsoft.AnalysisServices;

//warning CS1591: Missing XML comment for publicly visible type or member
#pragma warning disable 1591

namespace MELMETIX.CubeDocumentation
{
    public class DocumentationCube : DocumentationItem
    {
        private List<DocumentationMeasureGroup> measuregroups;
        private List<DocumentationDimension> dimensions;
        private List<DocumentationCalculation> calculations;
        private String uniqueid;

        public List<DocumentationDimension> Dimensions
        {
            get { return dimensions; }
            set { dimensions = value; }
        }

        public List<DocumentationMeasureGroup> MeasureGroups
        {
            get { return measuregroups; }
            set { measuregroups = value; }
        }

        public List<DocumentationCalculation> Calculations
        {
            get { return calculations; }
            set { calculations = value; }
        }
        public String UniqueId
        {
            get { return uniqueid; }
            set { uniqueid = value; }
        }

        public DocumentationCube()
        {
            measuregroups = new List<DocumentationMeasureGroup>();
            calculations = new List<DocumentationCalculation>();
            // Each instance gets a new GUID, written as the unique attribute, so the value differs
            // from run to run.
            uniqueid = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// When true, hidden measures and calculations are listed, related and written. Hidden
        /// dimensions stay excluded. Measure groups have their own flag for the measures they
        /// write.
        /// </summary>
        public Boolean IncludeHiddenElements { get; set; }

        /// <summary>
        /// Returns (Name, TranslatedName) pairs for the included measures and calculations, sorted
        /// by Name.
        /// </summary>
        public List<DoubleStringObject> AllMeasuresAndCalculations
        {
            get { return BuildAllMeasuresAndCalculations(false); }
        }

        /// <summary>
        /// Measures come group by group, then calculations, and duplicates are kept. The stable
        /// OrderBy uses the default culture-aware string comparison: on the translated name when
        /// orderByTranslatedName is true, otherwise on the name.
        /// </summary>
        private List<DoubleStringObject> BuildAllMeasuresAndCalculations(Boolean orderByTranslatedName)
        {
            List<DoubleStringObject> returnList = new List<DoubleStringObject>();
            foreach (DocumentationMeasureGroup measureGroup in measuregroups)
            {
                foreach (DocumentationMeasure measure in measureGroup.Measures)
                {
                    if (measure.Visible || IncludeHiddenElements)
                        returnList.Add(new DoubleStringObject(measure.Name, measure.TranslatedName));
                }
            }
            foreach (DocumentationCalculation calculation in calculations)
            {
                if (calculation.Visible || IncludeHiddenElements)
                    returnList.Add(new DoubleStringObject(calculation.Name, calculation.TranslatedName));
            }
            if (orderByTranslatedName)
                returnList = returnList.OrderBy(x => x.String2).ToList();
            else
                returnList = returnList.OrderBy(x => x.String1).ToList();
            return returnList;
        }

        /// <summary>
        /// Returns the first measure, in group order, whose name matches ignoring case, or null.
        /// The inner break ends the measure loop, and the check below ends the group loop.
        /// </summary>
        public DocumentationMeasure FindMeasure(String name)
        {
            DocumentationMeasure foundMeasure = null;
            foreach (DocumentationMeasureGroup measureGroup in measuregroups)
            {
                foreach (DocumentationMeasure measure in measureGroup.Measures)
                {
                    if (measure.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        foundMeasure = measure;
                        break;
                    }
                }
                if (foundMeasure != null)
                {
                    break;
                }
            }
            return foundMeasure;
        }

        /// <summary>
        /// Unlike FindMeasure, the name must match exactly, including case. Returns null when none
        /// matches.
        /// </summary>
        public DocumentationCalculation FindCalculation(String name)
        {
            DocumentationCalculation foundCalculation = null;
            foreach (DocumentationCalculation calculation in calculations)
            {
                if (calculation.Name == name)
                {
                    foundCalculation = calculation;
                    break;
                }
            }
            return foundCalculation;
        }


        /// <summary>
        /// Matches the ID exactly, while FindDimension matches by name ignoring case.
        /// </summary>
        public DocumentationDimension FindDimensionByID(String id)
        {
            DocumentationDimension foundDimension = null;
            foreach (DocumentationDimension dimension in dimensions)
            {
                if (dimension.ID == id)
                {
                    foundDimension = dimension;
                    break;
                }
            }
            return foundDimension;
        }

        public DocumentationDimension FindDimension(String name)
        {
            DocumentationDimension foundDimension = null;
            foreach (DocumentationDimension dimension in dimensions)
            {
                if (dimension.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    foundDimension = dimension;
                    break;
                }
            }
            return foundDimension;
        }


        /// <summary>
        /// Measure group IDs match ignoring case here, while dimension IDs are compared exactly
        /// elsewhere.
        /// </summary>
        private DocumentationMeasureGroup FindMeasureGroupByID(String measureGroupID)
        {
            DocumentationMeasureGroup foundMeasureGroup = null;
            foreach (DocumentationMeasureGroup measureGroup in measuregroups)
            {
                if (measureGroup.ID.Equals(measureGroupID, StringComparison.InvariantCultureIgnoreCase))
                {
                    foundMeasureGroup = measureGroup;
                    break;
                }
            }
            return foundMeasureGroup;
        }


        public override void SaveToXml(XmlNode sourceNode)
        {
            // Relations must be filled before the matrix is written, because the matrix reads
            // them. They are appended, not replaced, so each call adds a further set.
            UpdateDimensionUsages();

            XmlNode newchildnode;
            newchildnode = sourceNode.OwnerDocument.CreateElement("cube");
            sourceNode.AppendChild(newchildnode);
            DocumentationUtilities.WriteDecoration(newchildnode, this.Name, this.Description, this.Visible, this.TranslatedName);


            XmlAttribute cubeuniqueid = sourceNode.OwnerDocument.CreateAttribute("unique");
            cubeuniqueid.Value = this.uniqueid;
            newchildnode.Attributes.Append(cubeuniqueid);


            // Child order inside the cube element is matrix, measuregroups, calculations,
            // dimensions.
            XmlNode matrixnode = sourceNode.OwnerDocument.CreateElement("matrix");
            newchildnode.AppendChild(matrixnode);
            SaveMatrixToXml(matrixnode);

            XmlNode measuregroupresult = sourceNode.OwnerDocument.CreateElement("measuregroups");
            newchildnode.AppendChild(measuregroupresult);

            // Every measure group is written whatever its Visible flag; each group filters its own
            // measures.
            foreach (DocumentationMeasureGroup meas in this.MeasureGroups)
            { meas.SaveToXml(measuregroupresult); }

            {

                XmlNode calcresult = sourceNode.OwnerDocument.CreateElement("calculations");
                newchildnode.AppendChild(calcresult);

                // Calculations are filtered here by the cube's flag, whereas measures are filtered
                // by their group's flag.
                foreach (DocumentationCalculation calc in this.Calculations)
                {
                    if (calc.Visible || IncludeHiddenElements)
                        calc.SaveToXml(calcresult);
                }

                XmlNode result = sourceNode.OwnerDocument.CreateElement("dimensions");
                newchildnode.AppendChild(result);

                foreach (DocumentationDimension con in this.dimensions)
                { con.SaveToXml(result); }
            }
        }

        /// <summary>
        /// Returns false both when no group has that ID and when the group lacks the dimension.
        /// </summary>
        private Boolean DimensionExistsInMeasureGroup(String cubeDimensionID, String measureGroupID)
        {
            Boolean retVal = false;
            DocumentationMeasureGroup measureGroup = this.FindMeasureGroupByID(measureGroupID);
            if (measureGroup != null)
            {
                if (measureGroup.DimensionExistsByID(cubeDimensionID))
                {
                    retVal = true;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns true only if the dimension is in every listed group, and stops at the first
        /// miss. An empty list returns true. For example, with groups A and B and the dimension
        /// only in A, A gives true, B gives false, and the result is false.
        /// </summary>
        private Boolean DimensionExistsInMeasureGroups(String cubeDimensionID, List<String> measureGroups)
        {
            Boolean retVal = true;
            for (int i = 0; (i < measureGroups.Count && retVal != false); i++)
            {
                retVal = DimensionExistsInMeasureGroup(cubeDimensionID, measureGroups[i]);
            }
            return retVal;
        }

        /// <summary>
        /// Only visible dimensions receive relations, even when IncludeHiddenElements is set. Each
        /// relation is keyed by the plain Name of the measure or calculation, not its translated
        /// name.
        /// </summary>
        public void UpdateDimensionUsages()
        {
            foreach (DocumentationDimension dimension in dimensions)
            {
                if (dimension.Visible)
                {
                    foreach (DocumentationMeasureGroup measureGroup in measuregroups)
                    {
                        foreach (DocumentationMeasure measure in measureGroup.Measures)
                        {
                            if (measure.Visible || IncludeHiddenElements)
                            {
                                // A measure relates to the dimension when its own group lists that
                                // dimension ID.
                                if (measureGroup.DimensionExistsByID(dimension.ID))
                                {
                                    dimension.MeasureRelations.Add(new DocumentationDimensionMeasureRelation(measure.Name, true));
                                }
                                else
                                {
                                    dimension.MeasureRelations.Add(new DocumentationDimensionMeasureRelation(measure.Name, false));
                                }
                            }
                        }
                    }
                    foreach (DocumentationCalculation calculation in calculations)
                    {
                        if (calculation.Visible || IncludeHiddenElements)
                        {
                            // A calculation relates when all its related groups hold the
                            // dimension, or when its associated group does. With no related groups
                            // the first test is already true, so the calculation is marked as
                            // related.
                            if (DimensionExistsInMeasureGroups(dimension.ID, calculation.RelatedMeasureGroups) ||
                                (calculation.AssociatedMeasureGroup != null && DimensionExistsInMeasureGroup(dimension.ID, calculation.AssociatedMeasureGroup)))
                            {
                                dimension.MeasureRelations.Add(new DocumentationDimensionMeasureRelation(calculation.Name, true));
                            }
                            else
                            {
                                dimension.MeasureRelations.Add(new DocumentationDimensionMeasureRelation(calculation.Name, false));
                            }
                        }
                    }
                }
            }
        }

        private void SaveMatrixToXml(XmlNode node)
        {
            XmlNode dimensionsNode = node.OwnerDocument.CreateElement("dimensions");
            node.AppendChild(dimensionsNode);

            foreach (DocumentationDimension dimension in dimensions)
            {
                // Matrix columns are the visible dimensions for which HasUsedMeasureRelations is
                // true, labelled by translated name.
                if (dimension.Visible && dimension.HasUsedMeasureRelations())
                {
                    XmlNode newchildnode = node.OwnerDocument.CreateElement("dimension");
                    XmlAttribute nodeName = node.OwnerDocument.CreateAttribute("name");
                    nodeName.Value = dimension.TranslatedName;
                    newchildnode.Attributes.Append(nodeName);
                    dimensionsNode.AppendChild(newchildnode);
                }
            }

            XmlNode measuresNode = node.OwnerDocument.CreateElement("measures");
            node.AppendChild(measuresNode);

            // Rows are sorted and labelled by translated name (String2). Relations are looked up
            // by String1, the plain name, because UpdateDimensionUsages stored them by name.
            foreach (DoubleStringObject measureCalc in this.BuildAllMeasuresAndCalculations(true))
            {
                XmlNode measureNode = node.OwnerDocument.CreateElement("measure");
                XmlAttribute measureName = node.OwnerDocument.CreateAttribute("name");
                measureName.Value = measureCalc.String2;
                measureNode.Attributes.Append(measureName);
                measuresNode.AppendChild(measureNode);

                foreach (DocumentationDimension dimension in dimensions)
                {
                    // Each row lists, in dimension list order, the visible dimensions that hold a
                    // relation for this name.
                    if (dimension.Visible && dimension.HasMeasureRelation(measureCalc.String1))
                    {
                        XmlNode dimensionRelationNode = node.OwnerDocument.CreateElement("dimensionrelation");
                        XmlAttribute dimName = node.OwnerDocument.CreateAttribute("name");
                        dimName.Value = dimension.TranslatedName;
                        dimensionRelationNode.Attributes.Append(dimName);
                        measureNode.AppendChild(dimensionRelationNode);
                    }
                }
            }
        }

    }
}
