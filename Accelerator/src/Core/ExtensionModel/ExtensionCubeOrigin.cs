namespace Accelerator.Core.ExtensionModel
{
/// <summary>
/// The origin of a ExtensionCube.
/// </summary>
public enum ExtensionCubeOrigin
{
    None,
    /// <summary>
    /// This cube has been created by the user
    /// </summary>
    UserCreated,

    /// <summary>
    /// This cube has been created by the Extension system.
    /// </summary>
    AutoCreated
}

}
