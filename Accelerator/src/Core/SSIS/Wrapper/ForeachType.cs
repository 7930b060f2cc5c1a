/*
 * Foreach loop kinds: over items or over an ADO source.
 */
namespace Accelerator.Core.SSIS.Wrapper
{
    public enum ForeachType
    {
        Item, ADO
    }

}
