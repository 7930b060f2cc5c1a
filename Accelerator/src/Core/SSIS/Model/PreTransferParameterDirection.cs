using System;

namespace Accelerator.Core.SSIS.Model
{

    /// <summary>
    /// Describes whether a parameter is input, or ouput.
    /// </summary>
    [Serializable()]
    public enum PreTransferParameterDirection
    {
        None,
        In,
        Out
    };
}
