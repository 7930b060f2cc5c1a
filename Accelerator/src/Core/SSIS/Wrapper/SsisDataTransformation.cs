/*
 * Mutable record of one column mapping in a pump: the source and target column names plus the
 * target's SSIS data type, length, precision and scale, filled by SsisDataPump's lineage trace or
 * by AddTransformation. Sizes default to 0 and Skipped to false.
 */
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Accelerator.Core.SSIS.Wrapper
{
	public class SsisDataTransformation
	{
		private string sourceColumnName;
		private string targetColumnName;
		private DataType dataType;
		private int length;
		private int scale;
		private int precision;
        private bool skipped = false;

		public string SourceColumnName
		{
			get { return sourceColumnName; }
			set { sourceColumnName = value; }
		}

		public string TargetColumnName
		{
			get { return targetColumnName; }
			set { targetColumnName = value; }
		}

		public DataType DataType
		{
			get { return dataType; }
			set { dataType = value; }
		}

		public int Length
		{
			get { return length; }
			set { length = value; }
		}

		public int Scale
		{
			get { return scale; }
			set { scale = value; }
		}

		public int Precision
		{
			get { return precision; }
			set { precision = value; }
		}

		public bool Skipped
		{
			get { return skipped; }
			set { skipped = value; }
		}
	}
}
