namespace CabinetFile
{
    public enum FILEOP : uint
    {
        FILEOP_ABORT = 0, // Abort copying
        FILEOP_DOIT = 1, // Proceed with copying
        FILEOP_SKIP = 2, // Skip file
    }
}
