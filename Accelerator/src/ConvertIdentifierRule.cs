/*
 * Three rules for identifiers: do not convert, convert all, or convert table but keep column.
 */
namespace Accelerator
{


public enum ConvertIdentifierRule
{
    DontConvert,
    ConvertAll,
    ConvertTableKeepColumn
}


}
