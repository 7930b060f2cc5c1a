/*
 * Describes one dimension: its internal and public names, the in-memory table and display-folder
 * modifiers, its business areas, attributes and hierarchies, and a dimension type that defaults to
 * Regular. The private constructor, reached through CreateInstance, starts the three lists empty
 * and sets the table modifier to an empty string, while the display-folder modifier stays null.
 * KeyAttributeDisplayFolder searches the attributes for the folder in which the key attribute is
 * shown.
 */
using System.Collections.Generic;

using Accelerator.Core.ExtensionModel;

namespace Accelerator.Core.XMLAModel
{
	public class XmlaDimension
	{
		string internalName;
		string name;
		string displayName;
		bool visible;
		string inMemoryTableModifier;
		string inMemoryDisplayFolderModifier;
		List<BusinessArea> businessareas;
		List<XmlaAttribute> attributes;
		List<XmlaHierarchy> hierarchies;
		BIADimensionType dimensionType = BIADimensionType.Regular;

		private XmlaDimension()
		{
			attributes = new List<XmlaAttribute>();
			businessareas = new List<BusinessArea>();
			hierarchies = new List<XmlaHierarchy>();
			inMemoryTableModifier = "";
		}

		public static XmlaDimension CreateInstance()
		{
			return new XmlaDimension();
		}

		public BIADimensionType DimensionType
		{
			get { return dimensionType; }
			set { dimensionType = value; }
		}
		/// <summary>
		/// Falls back to name when displayName is null or empty.
		/// </summary>
		string HandleDisplayName()
		{
			string result = this.name;
			if (!string.IsNullOrEmpty(this.displayName))
				result = this.displayName;
			return result;
		}

		public string InternalName
		{
			get { return internalName; }
			set { internalName = value; }
		}
		public string Name
		{
			get { return name; }
			set { name = value; }
		}
		public string InMemoryTableModifier
		{
			get { return inMemoryTableModifier; }
			set { inMemoryTableModifier = value; }
		}
		public string InMemoryDisplayFolderModifier
		{
			get { return inMemoryDisplayFolderModifier; }
			set { inMemoryDisplayFolderModifier = value; }
		}
		public string DisplayName
		{
			get { return HandleDisplayName(); }
			set { displayName = value; }
		}
		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}
		public List<XmlaAttribute> Attributes
		{
			get { return attributes; }
			set { attributes = value; }
		}
		public List<BusinessArea> BusinessAreas
		{
			get { return businessareas; }
			set { businessareas = value; }
		}
		public List<XmlaHierarchy> Hierarchies
		{
			get { return hierarchies; }
			set { hierarchies = value; }
		}
		/// <summary>
		/// Returns the display folder of the first attribute whose usage is Key, in list order. It
		/// returns null when no attribute is a key or when that attribute has no folder. Key
		/// attributes after the first are ignored.
		/// </summary>
		public XmlaDisplayfolder KeyAttributeDisplayFolder()
		{
			XmlaDisplayfolder result = null;
			foreach (XmlaAttribute attr in this.attributes)
			{
				if (attr.Usage == UsageType.Key)
				{
					result = attr.DisplayFolder;
					break;
				}
			}
			return result;
		}
	}
}
