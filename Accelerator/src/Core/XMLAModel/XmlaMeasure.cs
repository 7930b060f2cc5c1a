/*
 * Plain holder for one measure: its id, name, display name, data types, source column mode, source
 * table and column ids, format string, visibility and display folder. Instances come only from
 * CreateInstance because the constructor is private. DisplayName is returned as stored, without
 * the fallback to Name that dimensions, attributes and hierarchies use, so it can read null.
 */
namespace Accelerator.Core.XMLAModel
{
	public class XmlaMeasure
	{
		string id;
		string name;
		string displayName;
		string datatype;
		string sourceColumnMode;
		string sourceDataType;
		/// <summary>
		/// The source table and column ids are plain strings and are not checked against any table
		/// or column here.
		/// </summary>
		string sourceTableId;
		string sourceColumnId;
		string formatString;
		XmlaDisplayfolder displayFolder;
		bool visible;

		private XmlaMeasure()
		{
		}

		public string Id
		{
			get { return id; }
			set { id = value; }
		}
		public string Name
		{
			get { return name; }
			set { name = value; }
		}
		public string DisplayName
		{
			get { return displayName; }
			set { displayName = value; }
		}
		public string DataType
		{
			get { return datatype; }
			set { datatype = value; }
		}
		public string SourceDataType
		{
			get { return sourceDataType; }
			set { sourceDataType = value; }
		}
		public string SourceColumnMode
		{
			get { return sourceColumnMode; }
			set { sourceColumnMode = value; }
		}
		public string SourceTableId
		{
			get { return sourceTableId; }
			set { sourceTableId = value; }
		}
		public string SourceColumnId
		{
			get { return sourceColumnId; }
			set { sourceColumnId = value; }
		}
		public string FormatString
		{
			get { return formatString; }
			set { formatString = value; }
		}
		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}
		public XmlaDisplayfolder DisplayFolder
		{
			get { return displayFolder; }
			set { displayFolder = value; }
		}

		public static XmlaMeasure CreateInstance()
		{
			return new XmlaMeasure();
		}
	}
}
