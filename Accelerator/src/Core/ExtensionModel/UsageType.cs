using System;

namespace Accelerator.Core.ExtensionModel
{
    /// <summary>
    /// Used analysis and metadata purposes, describes a columns usage type
    /// in a given context.
    /// </summary>
    [Serializable()]
    public enum UsageType
    {
        None,
        Key,
        Regular,
        Parent
    }
}
