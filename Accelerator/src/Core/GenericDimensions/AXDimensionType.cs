/*
 * An AX dimension is either custom or existing.
 */
namespace Accelerator.Core.GenericDimensions
{
    public enum AXDimensionType
    {
        Custom,
        Existing
    }
}
