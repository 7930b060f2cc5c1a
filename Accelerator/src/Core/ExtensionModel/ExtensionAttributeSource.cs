/*
 * Holds where an attribute's data comes from: a table and column name as plain strings, plus the
 * matching ErpTable and ErpColumn objects. Each of the four is set on its own, and nothing keeps
 * them in step.
 */
using System;
using System.Xml.Serialization;

namespace Accelerator.Core.ExtensionModel
{
    [Serializable()]
	public class ExtensionAttributeSource
	{
		private string tablename;
		private string columnname;
		private ErpTable table;
		private ErpColumn column;

		public ErpColumn Column
		{
			get { return column; }
			set { column = value; }
		}

		public ErpTable Table
		{
			get { return table; }
			set { table = value; }
		}
		
        public string TableName
		{
			get { return tablename; }
			set { tablename= value; }
		}

		public string ColumnName
		{
			get { return columnname; }
			set {columnname= value; }
		}	
	}
}
