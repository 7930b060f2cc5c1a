/*
 * Serializable kinds of where clauses used in SSIS models.
 */
using System;

namespace Accelerator.Core.SSIS.Model
{


    [Serializable()]
    public enum WhereType
    {
        Parameterized,
        Set,
        FixedValue,
        Hardcoded,
        Max
    };
}
