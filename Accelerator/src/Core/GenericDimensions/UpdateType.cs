namespace Accelerator.Core.GenericDimensions
{
    /// <summary>
    /// Used when updating the table, whether it should be incremental or whole.
    /// </summary>
    public enum UpdateType
    {
        Incremental,
        Full,
        None
    }
}
