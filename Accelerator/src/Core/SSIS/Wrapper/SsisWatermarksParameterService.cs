/*
 * Keeps one process-wide list of parameter mappings, built in the static constructor and reached
 * through Instance. AddParameter drops any mapping whose VariableName is already present, even if
 * its direction, data type or parameter name differ. In that case the first mapping added stays.
 */
using System;
using System.Collections.Generic;

namespace Accelerator.Core.SSIS.Wrapper
{
    public class SsisWatermarksParameterService
    {
        private static SsisWatermarksParameterService instance;
        private SsisWatermarksParameterService()
        {
            this.parameters = new List<SsisParameterMapping>();
        }
        static SsisWatermarksParameterService()
        {
            instance = new SsisWatermarksParameterService();
        }
        public static SsisWatermarksParameterService Instance
        {
            get { return instance;}
        }

        List<SsisParameterMapping> parameters;
        public List<SsisParameterMapping> Parameters
        {
            get { return parameters; }
        }

        public void AddParameter(SsisParameterMapping parameter)
        {
            if(!this.parameters.Contains(parameter))
            {
                this.parameters.Add(parameter);
            }
        }
    }
}
