/*
 * Describes one XMLA dimension attribute: its names, description, key and name source columns,
 * visibility, usage, type and display folder. It also defines the small type that records one
 * source column. Both types can only be created through CreateInstance, because their constructors
 * are private.
 */
using System.Collections.Generic;

using Accelerator.Core.ExtensionModel;

namespace Accelerator.Core.XMLAModel
{
	public class XmlaAttribute
	{
		string name;
		string displayName;
		string description;
		List<XmlaAttributeSource> keyColumns;
		XmlaAttributeSource nameColumn;
		bool visible;
		UsageType usage;
		string type;
		XmlaDisplayfolder displayFolder;

		private XmlaAttribute()
		{
			// The key column list starts empty so callers can add to it without a null check, but
			// the setter can still replace it, even with null.
			keyColumns = new List<XmlaAttributeSource>();
		}

		public static XmlaAttribute CreateInstance()
		{
			return new XmlaAttribute();
		}

		/// <summary>
		/// Falls back to the plain name when the display name is null or empty. For example, name
		/// "Customer" with displayName "" reads back as "Customer".
		/// </summary>
		string HandleDisplayName()
		{
			string result = name;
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
		public string Description
		{
			get { return description; }
			set { description = value; }
		}
		public List<XmlaAttributeSource> KeyColumns
		{
			get { return keyColumns; }
			set { keyColumns = value; }
		}
		public XmlaAttributeSource NameColumn
		{
			get { return nameColumn; }
			set { nameColumn = value; }
		}
		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}
		public UsageType Usage
		{
			get { return usage; }
			set { usage = value; }
		}
		public string Type
		{
			get { return type; }
			set { type = value; }
		}
		public XmlaDisplayfolder DisplayFolder
		{
			get { return displayFolder; }
			set { displayFolder = value; }
		}
	}

	public class XmlaAttributeSource
	{
		private XmlaAttributeSource()
		{

		}

		public static XmlaAttributeSource CreateInstance()
		{
			return new XmlaAttributeSource();
		}

		public string SourceTableName { get; set; }
		public string SourceColumnName { get; set; }
		public string DataType { get; set; }
		public string Type { get; set; }
		public UsageType UsageType { get; set; }
	}
}
