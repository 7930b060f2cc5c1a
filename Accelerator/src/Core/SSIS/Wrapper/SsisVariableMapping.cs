/*
 * Pairs a variable name with an index of any type. Equality compares VariableName only, so two
 * mappings with different indexes but one name count as duplicates.
 */
using System;

namespace Accelerator.Core.SSIS.Wrapper
{
    public class SsisVariableMapping
    {
        private string variableName;
        public string VariableName
        {
            get { return variableName; }
            set { variableName = value; }
        }
        private object index;

        public object Index
        {
            get { return index; }
            set { index = value; }
        }
        public override bool Equals(object obj)
        {
            return ((SsisVariableMapping)obj).VariableName.Equals(this.VariableName);
        }

    }




}
