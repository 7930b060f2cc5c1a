// Stand-in: replaces the 2.x Excel reader's ExcelReaderFactory (namespace Excel); it hands on to
// ExcelDataReader 3.x and wraps the reader in the 2.x interface.
using System.IO;

namespace Excel
{
    public static class ExcelReaderFactory
    {
        public static IExcelDataReader CreateBinaryReader(Stream fileStream)
        {
            return new ExcelDataReaderAdapter(ExcelDataReader.ExcelReaderFactory.CreateBinaryReader(fileStream));
        }

        public static IExcelDataReader CreateOpenXmlReader(Stream fileStream)
        {
            return new ExcelDataReaderAdapter(ExcelDataReader.ExcelReaderFactory.CreateOpenXmlReader(fileStream));
        }
    }
}
