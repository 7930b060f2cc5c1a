/*
 * Two cabinet modes: iterate over the files, or extract them.
 */
namespace CabinetFile
{
    public enum SetupIterateCabinetAction : uint
    {
        Iterate = 0,
        Extract = 1
    }
}
