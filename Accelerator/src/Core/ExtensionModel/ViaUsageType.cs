namespace Accelerator.Core.ExtensionModel
{
/// <summary>
/// describes from which DBObject this attributes/calculation is based on. This
/// is used in the field chooser to distinct what fields are available relative
/// to its meta data relationships 
/// </summary>
public enum ViaUsageType
{
    None,
    /// <summary>
    /// Attributes/calculation is based on the master fact
    /// </summary>
    ViaFact,
    /// <summary>
    /// Attributes/calculation is based on the Master dimension
    /// </summary>
    ViaDimension
}

}
