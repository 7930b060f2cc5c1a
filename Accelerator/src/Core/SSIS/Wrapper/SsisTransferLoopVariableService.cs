/*
 * Keeps one process-wide list of loop variable mappings, built once in the static constructor and
 * reached through Instance. AddVariable adds a mapping only when no mapping with the same
 * VariableName is already listed. It relies on SsisVariableMapping.Equals for that check.
 */
using System;
using System.Collections.Generic;

namespace Accelerator.Core.SSIS.Wrapper
{
    public class SsisTransferLoopVariableService
    {
        private static SsisTransferLoopVariableService instance;
        private SsisTransferLoopVariableService()
        {
            this.variables = new List<SsisVariableMapping>();
        }
        static SsisTransferLoopVariableService()
        {
            instance = new SsisTransferLoopVariableService();
        }
        public static SsisTransferLoopVariableService Instance
        {
            get { return instance;}
        }
        /// <summary>
        /// The private constructor runs only once, so Instance is this object and the check and the
        /// add use the same list.
        /// </summary>
        public void AddVariable(SsisVariableMapping variable)
        {
            if (!Instance.Variables.Contains(variable))
            {
               this.variables.Add(variable);
            }
        }
        List<SsisVariableMapping> variables;
        public List<SsisVariableMapping> Variables
        {
            get { return variables; }
        }
    }
}
