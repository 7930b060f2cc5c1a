// Stand-in: replaces Microsoft.SqlServer.Dts.Runtime.Wrapper (DTSRuntimeWrap interop): the data
// type enumeration and the connection manager interface the data-flow components reference.
namespace Microsoft.SqlServer.Dts.Runtime.Wrapper
{
    /// <summary>
    /// This stub declares only ID, while the real IDTSConnectionManager90 also has members such as
    /// Name, ConnectionString and AcquireConnection.
    /// </summary>
    public interface IDTSConnectionManager90
    {
        string ID { get; }
    }

    public enum DataType
    {
        DT_EMPTY = 0x0,
        DT_NULL = 0x1,
        DT_I2 = 0x2,
        DT_I4 = 0x3,
        DT_R4 = 0x4,
        DT_R8 = 0x5,
        DT_CY = 0x6,
        DT_DATE = 0x7,
        DT_BOOL = 0xB,
        DT_DECIMAL = 0xE,
        DT_I1 = 0x10,
        DT_UI1 = 0x11,
        DT_UI2 = 0x12,
        DT_UI4 = 0x13,
        DT_I8 = 0x14,
        DT_UI8 = 0x15,
        DT_FILETIME = 0x40,
        DT_GUID = 0x48,
        DT_BYTES = 0x80,
        DT_STR = 0x81,
        DT_WSTR = 0x82,
        DT_NUMERIC = 0x83,
        DT_DBDATE = 0x85,
        DT_DBTIME = 0x86,
        DT_DBTIMESTAMP = 0x87,
        DT_IMAGE = 0x12D,
        DT_TEXT = 0x12E,
        DT_NTEXT = 0x12F,
        DT_BYREF_I2 = 0x4002,
        DT_BYREF_I4 = 0x4003,
        DT_BYREF_R4 = 0x4004,
        DT_BYREF_R8 = 0x4005,
        DT_BYREF_CY = 0x4006,
        DT_BYREF_DATE = 0x4007,
        DT_BYREF_BOOL = 0x400B,
        DT_BYREF_DECIMAL = 0x400E,
        DT_BYREF_I1 = 0x4010,
        DT_BYREF_UI1 = 0x4011,
        DT_BYREF_UI2 = 0x4012,
        DT_BYREF_UI4 = 0x4013,
        DT_BYREF_I8 = 0x4014,
        DT_BYREF_UI8 = 0x4015,
        DT_BYREF_FILETIME = 0x4040,
        DT_BYREF_GUID = 0x4048,
        DT_BYREF_NUMERIC = 0x4083,
        DT_BYREF_DBDATE = 0x4085,
        DT_BYREF_DBTIME = 0x4086,
        DT_BYREF_DBTIMESTAMP = 0x4087
    }
}
