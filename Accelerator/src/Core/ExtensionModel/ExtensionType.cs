using System;

namespace Accelerator.Core.ExtensionModel
{
/// <summary>
/// Used for indicating if a dimension or Measure
/// is extended, base or undefined.
/// </summary>
[Serializable()]
public enum ExtensionType
{
    None,

    /// <summary>
    /// Describes columns from the extension facts and dims
    /// </summary>
    Extended,

    /// <summary>
    /// Describes columns from the source system
    /// </summary>
    Base
}

}
