/*
 * Maps a source parameter name to a variable name and id, with a Clone that copies all three
 * strings.
 */
using System;

namespace Accelerator.Core.SSIS.Model
{
    [Serializable]
    public class SourceParameterMapping : ICloneable
    {
        private string parameterName;
        /// <summary>
        /// The fields are spelled "variabel"; the public properties use VariableName and
        /// VariableId.
        /// </summary>
        private string variabelName;
        private string variabelId;

        public string ParameterName { get => parameterName; set => parameterName = value; }
        public string VariableName { get => variabelName; set => variabelName = value; }
        public string VariableId { get => variabelId; set => variabelId = value; }

        public object Clone()
        {
            SourceParameterMapping result = new SourceParameterMapping();

            result.parameterName = this.parameterName;
            result.variabelName = this.variabelName;
            result.variabelId = this.variabelId;

            return result;
        }
    }
}
