/*
 * None is an alias of NullOrEmpty; both are 3, so they compare equal.
 */
namespace Accelerator.Utilities
{

    public enum LicenseStatus
    {
        Invalid=0,
        Expired=1,
        Valid=2,
        NullOrEmpty=3,
        None=NullOrEmpty,
    }
}
