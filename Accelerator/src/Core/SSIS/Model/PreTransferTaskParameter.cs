/*
 * Describes one parameter of a pre-transfer task: direction, id, name, an integer data type code
 * and a size, with a Clone that copies each value.
 */
using System;

namespace Accelerator.Core.SSIS.Model
{
    [Serializable]
    public class PreTransferTaskParameter : ICloneable
    {
        private PreTransferParameterDirection direction;
        private string id;
        private string name;
        /// <summary>
        /// The data type is stored as a plain int; this class gives it no meaning.
        /// </summary>
        private int dataType;

        public PreTransferParameterDirection Direction { get => direction; set => direction = value; }
        public string Id { get => id; set => id = value; }
        public int DataType { get => dataType; set => dataType = value; }
        private int parameterSize;
        public int ParameterSize { get => parameterSize; set => parameterSize = value; }
        public string Name { get => name; set => name = value; }

        public object Clone()
        {
            PreTransferTaskParameter result = new PreTransferTaskParameter();

            result.direction = this.direction;
            result.id = this.id;
            result.Name = this.Name;
            result.dataType = this.dataType;
            result.parameterSize = this.parameterSize;

            return result;
        }
    }
}
