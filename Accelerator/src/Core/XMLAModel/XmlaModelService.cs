/*
 * Singleton of lookups over the cubes and shared dimensions held by XmlaModelRepository. Name
 * searches return the first exact, case-sensitive match or null, and the business-area checks
 * build on them, counting a cube or dimension only when a business area marked Included has the
 * same LicenseKey. The fact-table methods look only at cubes whose business area is included.
 */
using System.Collections.Generic;

namespace Accelerator.Core.XMLAModel
{
    public class XmlaModelService
    {
        private static XmlaModelService instance;
        private XmlaModelService()
        {
        }

        static XmlaModelService()
        {
            instance = new XmlaModelService();
        }

        public static XmlaModelService Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Matches on InternalName rather than Name; returns the first shared dimension with that
        /// exact internal name, or null.
        /// </summary>
        public XmlaDimension FindDimensionFromInternalName(string tablename)
        {
            XmlaDimension dimension = null;
            foreach (XmlaDimension internalDimension in XmlaModelRepository.Instance.SharedDimensions)
            {
                if (internalDimension.InternalName == tablename)
                {
                    dimension = internalDimension;
                    break;
                }
            }
            return dimension;
        }

        public XmlaCube FindCubeFromName(string cubename)
        {
            XmlaCube cube = null;
            foreach (XmlaCube internalCube in XmlaModelRepository.Instance.Cubes)
            {
                if (internalCube.Name == cubename)
                {
                    cube = internalCube;
                    break;
                }
            }
            return cube;
        }

        /// <summary>
        /// False when no cube has that name. Otherwise true if any included business area has the
        /// same LicenseKey as the cube's own business area.
        /// </summary>
        public bool IsCubeInBusinessAreas(string cubename)
        {
            XmlaCube cube = FindCubeFromName(cubename);
            bool isInBusinessArea = false;
            if (cube != null)
            {
                foreach (BusinessArea businessArea in Accelerator.Registry.BusinessAreasRegistry.Instance.BusinessAreas)
                {
                    if (businessArea.Included && businessArea.LicenseKey == cube.BusinessArea.LicenseKey)
                    {
                        isInBusinessArea = true;
                        break;
                    }
                }
            }
            return isInBusinessArea;
        }

        public XmlaDimension FindSharedDimensionFromName(string dimensionname)
        {
            XmlaDimension dimension = null;
            foreach (XmlaDimension internalDimension in XmlaModelRepository.Instance.SharedDimensions)
            {
                if (internalDimension.Name == dimensionname)
                {
                    dimension = internalDimension;
                    break;
                }
            }
            return dimension;
        }

        /// <summary>
        /// A shared dimension can belong to several business areas. It counts as included if any
        /// included registry area shares a LicenseKey with any of them; the flag check after the
        /// inner loop ends the outer loop as well.
        /// </summary>
        public bool IsSharedDimensionInBusinessAreas(string dimensionname)
        {
            XmlaDimension sharedDimension = FindSharedDimensionFromName(dimensionname);
            bool isInBusinessArea = false;
            if (sharedDimension != null)
            {
                foreach (BusinessArea businessArea in Accelerator.Registry.BusinessAreasRegistry.Instance.BusinessAreas)
                {
                    foreach (BusinessArea sharedBusinessArea in sharedDimension.BusinessAreas)
                    {
                        if (businessArea.Included && businessArea.LicenseKey == sharedBusinessArea.LicenseKey)
                        {
                            isInBusinessArea = true;
                            break;
                        }
                    }
                    if (isInBusinessArea)
                    {
                        break;
                    }
                }
            }
            return isInBusinessArea;
        }

        /// <summary>
        /// Collects the distinct non-null DbFactTable names of all measure groups in cubes whose
        /// business area is Included, in first-seen order; Contains keeps duplicates out.
        /// </summary>
        public List<string> GetFactTablesUsedInCubes()
        {
            List<string> factTables = new List<string>();
            foreach (XmlaCube cube in XmlaModelRepository.Instance.Cubes)
            {
                if (cube.BusinessArea.Included)
                {
                    foreach (XmlaMeasureGroup measureGroup in cube.MeasureGroups)
                    {
                        if (measureGroup.DbFactTable != null && !factTables.Contains(measureGroup.DbFactTable))
                        {
                            factTables.Add(measureGroup.DbFactTable);
                        }
                    }
                }
            }
            return factTables;
        }

        /// <summary>
        /// True as soon as a measure group in an included cube names this fact table exactly; the
        /// break on the flag stops the search across cubes once a match is found.
        /// </summary>
        public bool IsFactTableInUsedCube(string FactTable)
        {
            bool isFactTableInUsedCube = false;
            foreach (XmlaCube cube in XmlaModelRepository.Instance.Cubes)
            {
                if (cube.BusinessArea.Included)
                {
                    foreach (XmlaMeasureGroup measureGroup in cube.MeasureGroups)
                    {
                        if (measureGroup.DbFactTable == FactTable)
                        {
                            isFactTableInUsedCube = true;
                            break;
                        }
                    }
                }
                if (isFactTableInUsedCube)
                {
                    break;
                }
            }
            return isFactTableInUsedCube;
        }
    }
}
