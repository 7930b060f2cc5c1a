namespace Accelerator.Utilities
{

    public enum LicenseStatus
    {
        Invalid=0,
        Expired=1,
        Valid=2,
    }
}
