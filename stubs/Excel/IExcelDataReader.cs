// Stand-in: replaces the 2.x Excel reader's IExcelDataReader (namespace Excel), the members the
// callers use.
using System;
using System.Data;

namespace Excel
{
    public interface IExcelDataReader : IDisposable
    {
        bool IsFirstRowAsColumnNames { get; set; }

        DataSet AsDataSet(bool convertOADateTime);

        void Close();
    }
}
