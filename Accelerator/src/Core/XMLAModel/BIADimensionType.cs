/*
 * A BIA dimension is either a time dimension or a regular one.
 */
namespace Accelerator.Core.XMLAModel
{
public enum BIADimensionType
{
    Time,
    Regular
}


}
