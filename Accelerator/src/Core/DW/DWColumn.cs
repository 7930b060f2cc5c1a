#region

using System;

#endregion

namespace Accelerator.Core.DW
{
    /// <summary>
    ///     Struct representation of a datawarehouse table column
    /// </summary>
    public class DWColumn : IDWColumn, ICloneable
    {
        /// <summary>
        ///     Internaly used length object
        /// </summary>
        private int? length;

        /// <summary>
        ///     Internaly used name object
        /// </summary>
        private string name;

        /// <summary>
        ///     Internaly used precision object
        /// </summary>
        private int? precision;

        /// <summary>
        ///     Internaly used scale object
        /// </summary>
        private int? scale;

        /// <summary>
        ///     Internaly used sql datatype object
        /// </summary>
        private string datatype;

        /// <summary>
        ///     Internaly used system.tyoe object
        /// </summary>
        private Type systemdatatype;

        /// <summary>
        ///     Internaly used default value object
        /// </summary>
        private string defaultValue;

        /// <summary>
        ///     Internaly used identity object
        /// </summary>
        private bool? identity;

        /// <summary>
        ///     Internaly used seed object
        /// </summary>
        private int? seed;

        /// <summary>
        ///     Name of the column
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        ///     DataType of the column
        /// </summary>
        public string DataType
        {
            get { return datatype; }
            set { datatype = value; }
        }

        /// <summary>
        ///     Length of the column
        /// </summary>
        public int? Length
        {
            get { return length; }
            set { length = value; }
        }

        /// <summary>
        ///     Precision of the column
        /// </summary>
        public int? Precision
        {
            get { return precision; }
            set { precision = value; }
        }

        /// <summary>
        ///     Scale of the column
        /// </summary>
        public int? Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        /// <summary>
        ///     Default value of the column
        /// </summary>
        public string DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        /// <summary>
        ///     Determines of identity is incrementing
        /// </summary>
        public bool? Identity
        {
            get { return identity; }
            set { identity = value; }
        }

        /// <summary>
        ///     Identity seed
        /// </summary>
        public int? Seed
        {
            get { return seed; }
            set { seed = value; }
        }

        /// <summary>
        ///     .NET datatype of the column
        /// </summary>
        public Type SystemDataType
        {
            get { return systemdatatype ?? ConvertInternalDBTypeToType(datatype); }
            set { systemdatatype = value; }
        }

        #region ICloneable Members

        /// <summary>
        ///     Creates a copy of the current class
        /// </summary>
        /// <returns>An object of the current class</returns>
        public object Clone()
        {
            var column = new DWColumn();
            column.DataType = datatype;
            column.SystemDataType = systemdatatype;
            column.defaultValue = defaultValue;
            column.identity = identity;
            column.length = length;
            column.name = name;
            column.precision = precision;
            column.scale = scale;
            column.seed = seed;

            return column;
        }

        /// <summary>
        ///     Converts the AAX datatype to the pr. table datatype
        /// </summary>
        /// <param name="type">Internal datatype</param>
        /// <returns>The datatype of the table column</returns>
        private Type ConvertInternalDBTypeToType(string type)
        {
            Type returntype;
            switch(type)
            {
                case "nvarchar":
                    returntype = Type.GetType("System.String");
                    break;
                case "int":
                    returntype = Type.GetType("System.Int32");
                    break;
                case "bigint":
                    returntype = Type.GetType("System.Int64");
                    break;
                case "binary":
                    returntype = Type.GetType("System.Byte[]");
                    break;
                case "decimal":
                    returntype = Type.GetType("System.Decimal");
                    break;
                case "datetime":
                    returntype = Type.GetType("System.DateTime");
                    break;
                case "bit":
                    returntype = Type.GetType("System.Boolean");
                    break;
                case "smallint":
                    returntype = Type.GetType("System.Int32");
                    break;
                case "uniqueidentifier":
                    returntype = Type.GetType("System.String");
                    break;
                case "float":
                    returntype = Type.GetType("System.Decimal");
                    break;
                default:
                    throw new Exception("BIA: Unknown datatype: " + type.ToString());
            }

            return returntype;
        }

        #endregion
    }
}
