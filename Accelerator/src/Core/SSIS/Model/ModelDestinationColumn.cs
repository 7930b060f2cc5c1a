/*
 * Target-column description holding name, length, scale, precision and an
 * SSISVirtualRuntimeDataType, with a Clone that copies all five values.
 */
using System;

namespace Accelerator.Core.SSIS.Model
{
    [Serializable]
    public class ModelDestinationColumn : ICloneable
    {
        private string name;
        private int length;
        private int scale;
        private int precision;
        private SSISVirtualRuntimeDataType dataType;

        public string Name { get => name; set => name = value; }
        public int Length { get => length; set => length = value; }
        public int Scale { get => scale; set => scale = value; }
        public int Precision { get => precision; set => precision = value; }
        public SSISVirtualRuntimeDataType DataType { get => dataType; set => dataType = value; }

        /// <summary>
        /// Some values are copied through fields and others through properties; every setter is a
        /// plain assignment, so the copy is the same either way.
        /// </summary>
        public object Clone()
        {
            ModelDestinationColumn result = new ModelDestinationColumn();
            result.name = this.name;
            result.Length = this.Length;
            result.Scale = this.Scale;
            result.precision = this.precision;
            result.DataType = this.dataType;

            return result;
        }
    }
}
