/*
 * Describes one measure group: a name, the database fact table exposed as DbFactTable, a separate
 * logical fact table name, visibility, and lists of partitions and measures. Both lists are
 * created with each instance, and only CreateInstance can make one, so they start empty rather
 * than null.
 */
using System.Collections.Generic;

using Accelerator.Core.ExtensionModel;

namespace Accelerator.Core.XMLAModel
{
	public class XmlaMeasureGroup
	{
		string name;
		string factTable;
		bool visible;

		private XmlaMeasureGroup()
		{

		}

		List<XmlaPartition> partitions = new List<XmlaPartition>();
		List<XmlaMeasure> measures = new List<XmlaMeasure>();

		public string Name
		{
			get { return name; }
			set { name = value; }
		}
		public string DbFactTable
		{
			get { return factTable; }
			set { factTable = value; }
		}
		public string LogicalFactTableName { get; set; }
		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}
		public List<XmlaPartition> Partitions
		{
			get { return partitions; }
			set { partitions = value; }
		}
		public List<XmlaMeasure> Measures
		{
			get { return measures; }
			set { measures = value; }
		}

		public static XmlaMeasureGroup CreateInstance()
		{
			return new XmlaMeasureGroup();
		}
	}
}
