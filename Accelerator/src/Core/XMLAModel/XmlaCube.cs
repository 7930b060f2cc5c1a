/*
 * Describes one cube: its name, business area, dimensions, measure groups and calculations, plus
 * flags for generic dimensions, LSBI variants and visibility. CreateInstance is the only way to
 * make one, and it starts all three lists empty so callers can append to them directly.
 */
using System.Collections.Generic;

namespace Accelerator.Core.XMLAModel
{
	public class XmlaCube
	{
		string name;
		string displayName;
		BusinessArea businessArea;

		bool hasGenericDimensions;
		bool hasLSBIVariants;

		List<XmlaDimension> dimensions;
		List<XmlaMeasureGroup> measureGroups;
		List<XmlaCalculation> calculations;
		bool visible;

		private XmlaCube()
		{
			this.dimensions = new List<XmlaDimension>();
			this.measureGroups = new List<XmlaMeasureGroup>();
			calculations = new List<XmlaCalculation>();
		}

		public static XmlaCube CreateInstance()
		{
			return new XmlaCube();
		}

		public List<XmlaCalculation> Calculations
		{
			get { return calculations; }
			set { calculations = value; }
		}
		/// <summary>
		/// Returns displayName when it is non-null and non-empty, and otherwise returns name. For
		/// example, name "Sales" with no display name set reads back as "Sales".
		/// </summary>
		string HandleDisplayName()
		{
			string result = this.name;
			if (!string.IsNullOrEmpty(this.displayName))
				result = this.displayName;
			return result;
		}
		public string Name
		{
			get { return name; }
			set { name = value; }
		}
		public string DisplayName
		{
			get { return HandleDisplayName(); }
			set { displayName = value; }
		}
		public BusinessArea BusinessArea
		{
			get { return businessArea; }
			set { businessArea = value; }
		}
		public List<XmlaDimension> Dimensions
		{
			get { return dimensions; }
			set { dimensions = value; }
		}
		public List<XmlaMeasureGroup> MeasureGroups
		{
			get { return measureGroups; }
			set { measureGroups = value; }
		}
		public bool HasGenericDimensions
		{
			get { return hasGenericDimensions; }
			set { hasGenericDimensions = value; }
		}
		public bool HasLSBIVariants
		{
			get { return hasLSBIVariants; }
			set { hasLSBIVariants = value; }
		}
		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}
	}
}
