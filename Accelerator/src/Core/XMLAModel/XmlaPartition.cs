/*
 * Holds one partition's name, id, source type, data source view id and table id. Because the
 * constructor is private, a partition is created through CreatePartition rather than the
 * CreateInstance name the other XMLA types use.
 */
namespace Accelerator.Core.XMLAModel
{
	public class XmlaPartition
	{
		string name;
		string id;
		SourceType sourceType;
		string datasourceViewId;
		string tableId;

		public string Name
		{
			get { return name; }
			set { name = value; }
		}
		public string Id
		{
			get { return id; }
			set { id = value; }
		}
		public SourceType SourceType
		{
			get { return sourceType; }
			set { sourceType = value; }
		}
		public string DatasourceViewId
		{
			get { return datasourceViewId; }
			set { datasourceViewId = value; }
		}
		public string TableId
		{
			get { return tableId; }
			set { tableId = value; }
		}

		private XmlaPartition()
		{
		}

		public static XmlaPartition CreatePartition()
		{
			return new XmlaPartition();
		}
	}
}
