/*
 * Models a cube being extended: its fact tables, cube dimensions, calculations, standard measures,
 * and the measures and calculations the user selected. Instances come from CreateInstance, which
 * fills the four lists that the private constructor leaves unset. Lookups scan the lists in order
 * and return the first match. Fact-table lookups go through GetUniqueFactTables, which keeps only
 * extendable tables and drops repeats of the same source table and data source. Generic-dimension
 * detection is worked out on each read from GlobalsRegistry and the fact tables' columns, and
 * dimension usage is checked against the shared dimensions in SDEModelRepository.
 */
using Accelerator.Core.DSVModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Accelerator.Core.TransferModels;
using Accelerator.Utilities;

namespace Accelerator.Core.ExtensionModel
{
    public class ExtensionCube
    {
        private String name;
        private String displayName;
        private BusinessArea businessArea;
        private List<ExtensionTable> factTables;
        private List<ExtensionCubeDimension> dimensions;
        private List<ExtensionCalculation> calculations;
        private List<ExtensionSelectedMeasure> selectedExtensionMeasures;
        private List<UserDefinedCalculation> selectedExtensionCalculations;
        private List<ExtensionMeasure> standardMeasures;
        private bool hasGenericDimensions;
        private bool hasLSBIVariants;
        #region Properties
        public List<ExtensionSelectedMeasure> SelectedExtensionMeasures
        {
            get { return selectedExtensionMeasures; }
            set { selectedExtensionMeasures = value; }
        }
        public List<UserDefinedCalculation> SelectedExtensionCalculations
        {
            get { return selectedExtensionCalculations; }
            set { selectedExtensionCalculations = value; }
        }
        public List<ExtensionMeasure> StandardMeasures
        {
            get { return standardMeasures; }
            set { standardMeasures = value; }
        }
        public ExtensionCubeOrigin ExtensionCubeOrigion { get; set; }
        /// <summary>
        /// Sets the origin to AutoCreated and starts both selection lists empty. factTables,
        /// dimensions, calculations and standardMeasures stay null here. Because the constructor is
        /// private, outside code can only get a cube through CreateInstance, which assigns them.
        /// </summary>
        private ExtensionCube()
        {
            this.ExtensionCubeOrigion = ExtensionCubeOrigin.AutoCreated;
            hasGenericDimensions = false;
            hasLSBIVariants = false;
            selectedExtensionMeasures = new List<ExtensionSelectedMeasure>();
            selectedExtensionCalculations = new List<UserDefinedCalculation>();
        }
        public static ExtensionCube CreateInstance()
        {
            // The object initializer runs after the constructor, so the returned cube has all six
            // lists non-null and an AutoCreated origin.
            ExtensionCube me = new ExtensionCube()
            {
                factTables = new List<ExtensionTable>(),
                dimensions = new List<ExtensionCubeDimension>(),
                calculations = new List<ExtensionCalculation>(),
                standardMeasures = new List<ExtensionMeasure>()
            };
            
            return me;
        }
        public List<ExtensionCalculation> Calculations
        {
            get { return calculations; }
            set { calculations = value; }
        }
        /// <summary>
        /// Searches the dimensions by the technical name
        /// </summary>
        /// <param name="name">Name of the extensionDimension we want to find</param>
        /// <returns> The specified dimension or null</returns>
        public ExtensionCubeDimension FindDimension(String name)
        {
            ExtensionCubeDimension returnValue = null;
            foreach (ExtensionCubeDimension cubeDim in this.dimensions)
            {
                // The match is exact and case-sensitive, unlike the calculation and measure name
                // checks below, which ignore case.
                if (cubeDim.Name == name)
                {
                    returnValue = cubeDim;
                    break;
                }
            }
            return returnValue;
        }
        /// <summary>
        /// Searches the factTables by the logical name
        /// </summary>
        /// <param name="name">Name of the fact table we want to find</param>
        /// <returns> The specified fact table or null</returns>
        public ExtensionTable FindExtensionFactTableByLogicalName(String name, ExtensionDataSource dataSource)
        {
            ExtensionTable returnValue = null;
            // Only extendable, de-duplicated fact tables are searched. A non-extendable table with
            // the requested logical name and data source is therefore not found, and null is
            // returned.
            foreach (ExtensionTable extTable in this.GetUniqueFactTables())
            {
                if (extTable.ErpSourceTable.LogicalName == name && extTable.DataSource == dataSource)
                {
                    returnValue = extTable;
                    break;
                }
            }
            return returnValue;
        }
        /// <summary>
        /// Removes the first fact table with the given logical name and data source
        /// </summary>
        /// <param name="name">Name of the fact table we want to remove</param>
        /// <returns> null</returns>
        public ExtensionTable RemoveExtensionFactTableByLogicalName(String name, ExtensionDataSource dataSource)
        {
            ExtensionTable returnValue = null;
            // This walks every fact table, extendable or not, and skips entries that have no ERP
            // source table.
            foreach (ExtensionTable extTable in this.FactTables)
            {
                if (extTable.ErpSourceTable != null)
                {
                    if (extTable.ErpSourceTable.LogicalName == name && extTable.DataSource == dataSource)
                    {
                        FactTables.Remove(extTable);
                        // Leaving the loop right after Remove keeps the foreach valid, because
                        // another step over the modified list would throw
                        // InvalidOperationException. Only the first matching table is removed, and
                        // null is returned either way.
                        break;
                    }
                }
            }
            return returnValue;
        }
        // we do not want to be able to select the same table from a set of tables with the same logical name - we only want the extendable instances to be shown in the UI
        public List<ExtensionTable> GetUniqueFactTables()
        {
            List<ExtensionTable> fts = new List<ExtensionTable>();

            // Example: A (extendable, source X, data source D), B (extendable, source X, data
            // source D) and C (not extendable) yield just [A]. The first table for each source
            // name and data source pair wins, and order is kept.
            foreach (ExtensionTable ft in factTables)
            {
                if (ft.IsExtendable)
                {
                    if (!ExistsExtensionTableInList(fts, ft))
                    {
                        fts.Add(ft);
                    }
                }
            }
            return fts;
        }

		/// <summary>
		/// Entries already in the list without an ERP source table never match. The candidate's
		/// ErpSourceTable is read only when an entry has one, but in that case it must be set.
		/// </summary>
		private Boolean ExistsExtensionTableInList(List<ExtensionTable> tables, ExtensionTable table)
		{
			Boolean returnValue = false;
			foreach (ExtensionTable existingTable in tables)
			{
				if (existingTable.ErpSourceTable!= null && existingTable.ErpSourceTable.Name == table.ErpSourceTable.Name && existingTable.DataSource == table.DataSource)
				{
					returnValue = true;
					break;
				}
			}
			return returnValue;
		}

		public bool ExistsCalculationByName(String name)
		{
			Boolean returnValue = false;
			foreach(ExtensionCalculation calc in this.calculations)
			{
				// Uses invariant culture and ignores case, so "Sales" and "SALES" count as the
				// same calculation. Every calculation's Name must be non-null.
				if(calc.Name.Equals(name,StringComparison.InvariantCultureIgnoreCase))
				{
					returnValue = true;
					break;
				}
			}
			return returnValue;
		}
		public bool ExistsMeasureByName(String name)
		{
			Boolean returnValue = false;
			foreach (ExtensionMeasure measure in this.standardMeasures)
			{
				if (measure.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
				{
					returnValue = true;
					break;
				}
			}
			return returnValue;
		}

        public List<ExtensionCubeDimension> Dimensions
        {
            get { return dimensions; }
            set { dimensions = value; }
        }

        public String Name
        {
            get { return name; }
            set { name = value; }
        }
        public String DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }

        public BusinessArea BusinessArea
        {
            get { return businessArea; }
            set { businessArea = value; }
        }
        public List<ExtensionTable> FactTables
        {
            get { return factTables; }
            set { factTables = value; }
        }

        public Boolean HasGenericDimensions
        {
            // The getter calls checkGenericDimensions, which starts from the stored flag and can
            // only turn it from false to true. Setting true makes the getter always return true,
            // while setting false does not stop detection from returning true.
            get { return checkGenericDimensions(); }
            set { hasGenericDimensions = value; }
        }
        public Boolean HasLSBIVariants
        {
            get { return hasLSBIVariants; }
            set { hasLSBIVariants = value; }
        }
        #endregion
        private Boolean checkGenericDimensions()
        {
            Boolean result = hasGenericDimensions;
            // Detection runs only for user-created cubes, and only for dynamicsnav after
            // generation Nav5 or for dynamicsax of any generation. In all other cases the stored
            // flag is returned unchanged.
            if ((GlobalsRegistry.Product.Id == "dynamicsnav" && GlobalsRegistry.Product.Generation > ERPGeneration.Nav5 && ExtensionCubeOrigion == ExtensionCubeOrigin.UserCreated) ||
                (GlobalsRegistry.Product.Id == "dynamicsax" && ExtensionCubeOrigion == ExtensionCubeOrigin.UserCreated))
            {
                foreach (ExtensionTable table in factTables)
                {
                    foreach (ErpColumn col in table.ErpSourceTable.Columns)
                    {
                        // Only ErpSourceColumn instances count, and names are lower-cased before
                        // comparison. The names checked are "dimension set id" for dynamicsnav,
                        // "defaultdimension" or "ledgerdimension" for dynamicsax, and "dimension"
                        // for dynamicsax generation 1. Every fact table must have an
                        // ErpSourceTable at this point.
                        if ((col is ErpSourceColumn && GlobalsRegistry.Product.Id == "dynamicsnav" && col.Name.ToLower() == "dimension set id") ||
                            (col is ErpSourceColumn && GlobalsRegistry.Product.Id == "dynamicsax" && (col.Name.ToLower() == "defaultdimension" || col.Name.ToLower() == "ledgerdimension")) ||
                            (col is ErpSourceColumn && GlobalsRegistry.Product.Id == "dynamicsax" && GlobalsRegistry.Product.Generation == 1 && col.Name.ToLower() == "dimension"))
                        {
                            result = true;
                            break;
                        }
                    }
                    // The inner break leaves only the column loop, so this check ends the table
                    // loop at the first hit.
                    if (result)
                    {
                        break;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Returns true when some shared dimension in SDEModelRepository has a usage of a cube with
        /// this cube's name and a fact table with the given table's source name and data source.
        /// The test does not read the loop's current table ft. However, when the cube has no
        /// extendable fact tables, the loop body never runs and the result is false.
        /// </summary>
        public Boolean hasDimensionsForFactTable(ExtensionTable table)
        {
            Boolean returnvalue = false;

            foreach (ExtensionTable ft in this.GetUniqueFactTables())
            {
                foreach (ExtensionSharedDimension extDim in SDEModelRepository.Instance.SharedDimensions)
                {
                    foreach (ExtensionCubeUsage usage in extDim.CubeUsages)
                    {
                        // Cubes are matched by name, not by reference. Each usage needs Cube,
                        // FactTable and its ErpSourceTable set, and the given table needs an
                        // ErpSourceTable too.
                        if (usage.Cube.Name == this.name && usage.FactTable.ErpSourceTable.Name == table.ErpSourceTable.Name && usage.FactTable.DataSource == table.DataSource )
                        {
                            return true;
                        }
                    }
                }
            }

            return returnvalue;        
        }
    }
}
