/*
 * Source binding kinds: none, table binding or query binding.
 */
namespace Accelerator.Core.XMLAModel
{
public enum SourceType
{
    None,
    TableBinding,
    QueryBinding
}


}
