namespace Accelerator.Core.ExtensionModel
{
/// <summary>
/// Describe how this table is created
/// </summary>
public enum ExternalTableState
{
    None,

    /// <summary>
    /// This table is created by the logic there was already
    /// in the extension model dialog
    /// </summary>
    Internal,

    /// <summary>
    /// This table is created from the datamart tab
    /// </summary>
    External
}

}
