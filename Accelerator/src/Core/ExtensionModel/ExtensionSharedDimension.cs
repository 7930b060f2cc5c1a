/*
 * Models a shared dimension: its own attributes and hierarchies, selected ones added on top,
 * business areas, cube usages and the joins between its extension tables. AllAttributes and
 * AllHierarchies combine each own list with its selected list, and the key-table lookup, the
 * key-attribute lookup and the "All" name searches go through them. Table lists are derived from
 * the joins on each call. They are deduplicated either by reference or, for ERP-backed tables, by
 * ERP table name and data source. Instances come from CreateInstance, which creates all the list
 * fields empty and sets AutoCreated origin.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Accelerator.Core.XMLAModel;

namespace Accelerator.Core.ExtensionModel
{
	[Serializable()]
	public class ExtensionSharedDimension
	{
		private List<ExtensionAttribute> attributes;
		private List<ExtensionHierarchy> hierarchies;
		private List<ExtensionCubeUsage> cubeUsages;
		private List<BusinessArea> businessAreas;
		private string name;
		private ExtensionOrigin extensionDimensionOrigin;
		private string internalName;

		private string displayName;
		private string inMemoryTableModifier;
		private string inMemoryDisplayFolderModifier;

		//Stores the information about columns within cube to map dimension properties to cube columns.
		private List<string> cubeUIInformation;
		private List<string> cubeUIDisplayInformation;

		private List<ExtensionAttribute> selectedAttributes;
		private List<ExtensionHierarchy> selectedHierarchies;

		private bool active;

        private List<ExtensionJoin> relations;

        private BIADimensionType dimensionType;
		private bool AXshareddimension;

		
		/// <summary>
		/// Leaves displayName and inMemoryDisplayFolderModifier null, while inMemoryTableModifier
		/// starts as an empty string.
		/// </summary>
		private ExtensionSharedDimension()
		{
			attributes = new List<ExtensionAttribute>();
			hierarchies = new List<ExtensionHierarchy>();
			cubeUsages = new List<ExtensionCubeUsage>();
			businessAreas = new List<BusinessArea>();

			cubeUIInformation = new List<string>();
			cubeUIDisplayInformation = new List<string>();

			selectedAttributes = new List<ExtensionAttribute>();
			selectedHierarchies = new List<ExtensionHierarchy>();
		

            relations = new List<ExtensionJoin>();

            extensionDimensionOrigin = ExtensionOrigin.AutoCreated;

            inMemoryTableModifier = "";
		}

		public static ExtensionSharedDimension CreateInstance()
		{
			return new ExtensionSharedDimension();
		}

		public bool AXSharedDimension
		{
			get { return AXshareddimension; }
			set { AXshareddimension = value; }
		}

		public BIADimensionType DimensionType
		{
			get { return dimensionType; }
			set { dimensionType = value; }
		}
		public List<ExtensionCubeUsage> CubeUsages
		{
			get { return cubeUsages; }
			set { cubeUsages = value; }
		}

		
		/// <summary>
		/// Returns the SpecificExtensionTable of the first Key attribute, searching own attributes
		/// before selected ones; null when no attribute has Key usage.
		/// </summary>
		private ExtensionTable GetInnermostTable()
		{
			ExtensionTable table = null;
			foreach(ExtensionAttribute attribute in AllAttributes)
			{
				if(attribute.UsageType == UsageType.Key)
				{
					table = attribute.SpecificExtensionTable;
					break;
				}
			}
			
			return table;
		}

		/// <summary>
		/// Get the tables from the Extension.
		/// </summary>
		/// <returns></returns>
        public List<ExtensionTable> GetTables()
        {
            List<ExtensionTable> tables = new List<ExtensionTable>();
            // ExtensionTable has no Equals override, so Contains compares references: two distinct
            // objects for the same table both appear. Order is first appearance, source before
            // destination.
            foreach (ExtensionJoin join in relations)
            {
                if (!tables.Contains(join.SourceTable))
                    tables.Add(join.SourceTable);
                if (!tables.Contains(join.DestinationTable))
                    tables.Add(join.DestinationTable);
            }

            return tables;
        }

		public List<ExtensionTable> GetUniqueERPExtensionTables()
		{
			List<ExtensionTable> tables = new List<ExtensionTable>();
			// The key table goes in first, so it wins over any later join table with the same ERP
			// name and data source.
			if(KeyAttributeTable != null && KeyAttributeTable.ErpSourceTable !=null)
			{
				AddToUniqueListByNameAndSource(tables, KeyAttributeTable);
			}

			foreach (ExtensionJoin join in relations)
			{
				// Tables with no ErpSourceTable are skipped, which keeps the helper's name
				// comparison free of null ERP tables.
				if(join.SourceTable.ErpSourceTable !=null)
					AddToUniqueListByNameAndSource(tables, join.SourceTable);

				if(join.DestinationTable.ErpSourceTable !=null)
					AddToUniqueListByNameAndSource(tables, join.DestinationTable);
			}

			return tables;
		}		

		private void AddToUniqueListByNameAndSource(List<ExtensionTable> list, ExtensionTable table)
		{
			bool equal = false;
			foreach(ExtensionTable test in list)
			{
				// A match needs both the same ERP table name and the same DataSource compared with
				// ==; the same name from another data source is kept as a separate entry.
				if(test.ErpSourceTable.Name == table.ErpSourceTable.Name)
					if(test.DataSource==table.DataSource)
				{
					equal = true;
					break;
				}
			}
			if(!equal)
				list.Add(table);
		}





		private string HandleDisplayName()
		{
			// Falls back to name when displayName is null or empty; e.g. name "Customer" with
			// displayName "" gives "Customer".
			string result = name;
			if(!string.IsNullOrEmpty(displayName))
			{
				result = displayName;
			}

			return result;
		}

		/// <summary>
		/// Attribute exists by name?
		/// </summary>
		/// <param name="name">The name to check</param>
		/// <returns></returns>
		public bool AttributeExistsByName(string name)
		{
			bool result = false;
			// Searches only the own attributes list, not the selected ones, using a
			// case-insensitive invariant comparison.
			foreach(ExtensionAttribute tmp in attributes)
			{
				if(tmp.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
				{
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Attribute exists by name?
		/// </summary>
		/// <param name="name">The name to check</param>
		/// <returns></returns>
		public bool AttributeExistsByNameAll(string name)
		{
			bool result = false;
			// Unlike AttributeExistsByName, this also searches selected attributes through
			// AllAttributes.
			foreach(ExtensionAttribute tmp in AllAttributes)
			{
				if(tmp.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
				{
					result = true;
					break;
				}
			}
			return result;
		}

		public ExtensionAttribute GetAttributeByNameAll(string name)
		{
			// Returns the first case-insensitive match, own attributes before selected ones, or
			// null when none matches.
			ExtensionAttribute result = null;
			foreach(ExtensionAttribute tmp in AllAttributes)
			{
				if(tmp.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
				{
					result = tmp;
					break;
				}
			}
			return result;
		}




		public bool HierarchyExistsByName(string name)
		{
			bool result = false;
			// Checks only the own hierarchies, not SelectedExtensionHierarchies.
			foreach(ExtensionHierarchy tmp in hierarchies)
			{
				if(tmp.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
				{
					result = true;
					break;
				}
			}

			return result;
		}




		public bool HasActiveBusinessAreas()
		{
			bool result = false;
			// True as soon as one business area is included; an empty list gives false.
			foreach(BusinessArea area in BusinessAreas)
			{
				if(area.Included == true)
				{
					result = true;
					break;
				}
			}
			return result;
		}

		public List<ExtensionAttribute> SelectedExtensionAttributes
		{
			get{return selectedAttributes;}
			set{ selectedAttributes = value; }
		}

		public List<ExtensionHierarchy> SelectedExtensionHierarchies
		{
			get{return selectedHierarchies;}
			set{ selectedHierarchies = value; }
		}

		public List<ExtensionAttribute> AllAttributes
		{
			get
			{
				// Builds a new list on each read, so adding or removing items here does not change
				// the dimension; order is own attributes, then selected.
				List<ExtensionAttribute> returnList = new List<ExtensionAttribute>();
				returnList.AddRange(attributes);
				returnList.AddRange(selectedAttributes);
				return returnList;
			}
		}

		public List<ExtensionHierarchy> AllHierarchies
		{
			get
			{
				// Same as AllAttributes: a fresh combined copy, own hierarchies first.
				List<ExtensionHierarchy> returnList = new List<ExtensionHierarchy>();
				returnList.AddRange(hierarchies);
				returnList.AddRange(selectedHierarchies);
				return returnList;
			}
		}


		// Internal Information
		public List<string> CubeUIInformation
		{
			get{return cubeUIInformation;}
			set{cubeUIInformation = value;}
		}
		public ExtensionOrigin DimensionOrigin
		{
			get{return extensionDimensionOrigin;}
			set{extensionDimensionOrigin = value;}
		}
		// End Internal Information



		public List<string> CubeUIDisplayInformation
		{
			get{return cubeUIDisplayInformation;}
			set{cubeUIDisplayInformation = value;}
		}

		public string Name
		{
			get{return name;}
			set{name = value;}
		}

		public string DisplayName
		{
			// Reads go through HandleDisplayName, so the getter returns Name even after an empty
			// display name is set.
			get{return HandleDisplayName();}
			set{displayName = value;}
		}

		public string InMemoryTableModifier
		{
			get{ return inMemoryTableModifier;}
			set{ inMemoryTableModifier = value;}
		}

		public string InMemoryDisplayFolderModifier
		{
			get{ return inMemoryDisplayFolderModifier;}
			set{ inMemoryDisplayFolderModifier = value;}
		}

		
		public string InternalName
		{
			get{return internalName;}
			set{internalName = value;}
		}

		public List<ExtensionAttribute> Attributes
		{
			get{return attributes;}
			set{attributes = value;}
		}
		public List<ExtensionHierarchy> Hierarchies
		{
			get{return hierarchies;}
			set{hierarchies = value;}
		}

        public List<ExtensionJoin> Relations
        {
            get { return relations; }
            set { relations = value; }
        }

        public ExtensionTable KeyAttributeTable
		{
			// Recomputed on every read by scanning attributes, so it follows changes to key usage
			// at once.
			get{return GetInnermostTable();}
		}
		
		public List<BusinessArea> BusinessAreas
		{
			get{return businessAreas;}
			set{businessAreas = value;}
		}



        public ExtensionJoin FindJoinFromDestinationTable(string tableName) 
        {
            ExtensionJoin toReturn = null;
            foreach (ExtensionJoin join in Relations)
            {
                // Returns the first join whose destination ERP table name equals tableName
                // exactly, case-sensitively; joins without an ERP source table are skipped, and
                // null means no match.
                if (join.DestinationTable.ErpSourceTable != null && join.DestinationTable.ErpSourceTable.Name == tableName)
                {
                    toReturn = join;
                    break;
                }
            }
            return toReturn;
        }

        public ExtensionAttribute FindKeyExtensionSelectedAttribute()
        {
            ExtensionAttribute toReturn = null;
            // Same search as GetInnermostTable, but returns the Key attribute itself rather than
            // its table.
            foreach (ExtensionAttribute attr in this.AllAttributes)
            {
                if (attr.UsageType == UsageType.Key)
                {
                    toReturn = attr;
                    break;
                }
            }
            return toReturn;
        }
	
       
    }
}
