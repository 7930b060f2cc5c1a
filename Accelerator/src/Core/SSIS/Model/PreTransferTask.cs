/*
 * Describes a task that runs before the transfer: a Data string, a TransferType, and lists of
 * input and output parameters. Clone deep-copies both lists, so changing a parameter on the copy
 * leaves the original unchanged.
 */
using System;
using System.Collections.Generic;

namespace Accelerator.Core.SSIS.Model
{
    [Serializable]
    public class PreTransferTask : ICloneable
    {
        /// <summary>
        /// Both lists are set up when the field is declared, so a new task always has empty,
        /// non-null parameter lists.
        /// </summary>
        private List<PreTransferTaskParameter> inParameters = new List<PreTransferTaskParameter>();
        private List<PreTransferTaskParameter> outParameters = new List<PreTransferTaskParameter>();
        private string data;
        private PreTransferTaskType transferType;

        public List<PreTransferTaskParameter> InParameters { get => inParameters; set => inParameters = value; }
        public List<PreTransferTaskParameter> OutParameters { get => outParameters; set => outParameters = value; }
        public string Data { get => data; set => data = value; }
        public PreTransferTaskType TransferType { get => transferType; set => transferType = value; }

        /// <summary>
        /// Replaces the lists made by the initializers with new empty ones and fills them with
        /// clones of each parameter. Any null list or null entry in the source makes the call
        /// throw.
        /// </summary>
        public object Clone()
        {
            PreTransferTask result = new PreTransferTask();

            result.Data = this.Data;
            result.InParameters = new List<PreTransferTaskParameter>();
            result.OutParameters = new List<PreTransferTaskParameter>();

            foreach (PreTransferTaskParameter parameter in this.InParameters)
            {
                result.InParameters.Add((PreTransferTaskParameter)parameter.Clone());
            }
            foreach (PreTransferTaskParameter parameter in this.OutParameters)
            {
                result.outParameters.Add((PreTransferTaskParameter)parameter.Clone());
            }
            result.TransferType = TransferType;

            return result;
        }
    }
}
