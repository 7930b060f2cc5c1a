/*
 * Whether a package is written serialized or not serialized.
 */
namespace Accelerator.Core.SSIS.SsisWriter
{


    public enum PackageWriteStyle
    {
        NotSerialized,
        Serialized
    }
}
