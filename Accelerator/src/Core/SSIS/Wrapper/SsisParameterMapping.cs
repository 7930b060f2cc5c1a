/*
 * Holds one parameter binding: a variable name, an integer data type, a direction and a parameter
 * name. Two mappings are equal when their VariableName values match, so List.Contains in
 * SsisWatermarksParameterService keeps only the first mapping added for each variable.
 */
using Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask;
using System;

namespace Accelerator.Core.SSIS.Wrapper
{
    public class SsisParameterMapping
    {
        private string variableName;

        public string VariableName
        {
            get { return variableName; }
            set { variableName = value; }
        }
        private int dataType;

        public int DataType
        {
            get { return dataType; }
            set { dataType = value; }
        }
        private ParameterDirections direction;

        public ParameterDirections Direction
        {
            get { return direction; }
            set { direction = value; }
        }
        private string parameterName;

        public string ParameterName
        {
            get { return parameterName; }
            set { parameterName = value; }
        }
        public override bool Equals(object obj)
        {
            return ((SsisParameterMapping)obj).variableName.Equals(this.variableName);
        }
    }
}
