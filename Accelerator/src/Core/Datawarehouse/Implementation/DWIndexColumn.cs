/*
 * Column that can belong to an index, holding the same definition fields as IDWColumn plus an
 * included flag. Convert copies a plain column's definition into a new index column. Clone makes a
 * copy of every field. IsIncluded and Included read and write the same field, so setting one
 * changes the other.
 */
using System;
using Accelerator.Core.DW;

namespace Accelerator.Core.Datawarehouse.Implementation
{
    public class DWIndexColumn : IDWIndexColumn, IDWColumn, ICloneable
    {
		private string name;
		private string datatype;
		private Type systemdatatype;
		private int? length;
		private int? precision;
		private int? scale;
		private string defaultValue;
		private bool? identity;
		private int? seed;
		/// <summary>
		/// Starts as false rather than null, so new, converted and default-constructed columns all
		/// report false.
		/// </summary>
		private bool? included = false;

		/// <summary>
		/// Alias of Included, backed by the same field.
		/// </summary>
		public bool? IsIncluded
		{
			get
			{
				return this.included;
			}
			set
			{
				this.included = value;
			}
		}

		#region IDWColumn Members
		public string DataType
		{
			get
			{
				return this.datatype;
			}
			set
			{
				this.datatype = value;
			}
		}
		public Type SystemDataType
        {
			get
			{
				return this.systemdatatype;
			}
			set
			{
				this.systemdatatype = value;
			}
		}

		public string DefaultValue
		{
			get
			{
				return this.defaultValue;
			}
			set
			{
				this.defaultValue = value;
			}
		}


		public int? Length
		{
			get
			{
				return this.length;
			}
			set
			{
				this.length = value;
			}
		}

		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		public int? Precision
		{
			get
			{
				return this.precision;
			}
			set
			{
				this.precision = value;
			}
		}

		public int? Scale
		{
			get
			{
				return this.scale;
			}
			set
			{
				this.scale = value;
			}
		}

		public bool? Identity
		{
			get
			{
				return this.identity;
			}
			set
			{
				this.identity = value;
			}
		}

		public int? Seed
		{
			get
			{
				return this.seed;
			}
			set
			{
				this.seed = value;
			}
		}

		#endregion

		public bool? Included
		{
			get
			{
				return this.included;
			}
			set
			{
				this.included = value;
			}
		}
		/// <summary>
		/// Copies eight definition fields but not SystemDataType, so the result's SystemDataType is
		/// null and its included flag is false. col must not be null.
		/// </summary>
		public static DWIndexColumn Convert(IDWColumn col)
        {
			return  new DWIndexColumn
			{
				datatype = col.DataType,
				defaultValue = col.DefaultValue,
				identity = col.Identity,
				length = col.Length,
				name = col.Name,
				precision = col.Precision,
				scale = col.Scale,
				seed = col.Seed,
			};
		}

        public object Clone()
        {
			// Copies all ten fields, including systemdatatype and included. The Type reference is
			// shared with the original, not duplicated.
			return new DWIndexColumn
			{
				datatype = this.datatype,
				systemdatatype = this.systemdatatype,
				defaultValue = this.defaultValue,
				identity = this.identity,
				included = this.included,
				length = this.length,
				name = this.name,
				precision = this.precision,
				scale = this.scale,
				seed = this.seed,
			};
		}
    }
}
