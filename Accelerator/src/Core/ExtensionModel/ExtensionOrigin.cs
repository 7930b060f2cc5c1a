namespace Accelerator.Core.ExtensionModel
{
/// <summary>
/// The origin of a extension dimension, measure or calculation
/// </summary>
public enum ExtensionOrigin
{
    None,
    /// <summary>
    /// This extension fields has been created by the user
    /// </summary>
    UserCreated,

    /// <summary>
    /// This extension fields has been created from metadata
    /// </summary>
    AutoCreated
}

}
