// Stand-in: replaces the 2.x Excel reader's reader class; reads through an ExcelDataReader 3.x
// reader and builds the DataSet itself (one table per sheet, each column typed from its cells).
using System;
using System.Collections.Generic;
using System.Data;

namespace Excel
{
    internal class ExcelDataReaderAdapter : IExcelDataReader
    {
        private readonly ExcelDataReader.IExcelDataReader reader;

        public ExcelDataReaderAdapter(ExcelDataReader.IExcelDataReader reader)
        {
            this.reader = reader;
        }

        public bool IsFirstRowAsColumnNames { get; set; }

        /// <summary>
        /// One table per sheet, named by the sheet. With IsFirstRowAsColumnNames the first row names
        /// the columns (empty or repeated names get "Column" and the column number). A column whose
        /// filled cells all have one type gets that type; a column with mixed or no values is typed
        /// object. Date cells already come as DateTime, so convertOADateTime changes nothing.
        /// </summary>
        public DataSet AsDataSet(bool convertOADateTime)
        {
            DataSet dataSet = new DataSet();
            reader.Reset();
            do
            {
                List<object[]> rows = new List<object[]>();
                int fieldCount = 0;
                while (reader.Read())
                {
                    object[] values = new object[reader.FieldCount];
                    for (int column = 0; column < values.Length; column++)
                    {
                        values[column] = reader.GetValue(column);
                    }
                    rows.Add(values);
                    fieldCount = Math.Max(fieldCount, values.Length);
                }
                dataSet.Tables.Add(BuildTable(reader.Name, rows, fieldCount));
            }
            while (reader.NextResult());
            return dataSet;
        }

        private DataTable BuildTable(string name, List<object[]> rows, int fieldCount)
        {
            DataTable table = new DataTable(name);
            int firstDataRow = 0;
            object[] header = null;
            if (IsFirstRowAsColumnNames && rows.Count > 0)
            {
                header = rows[0];
                firstDataRow = 1;
            }

            for (int column = 0; column < fieldCount; column++)
            {
                string columnName = null;
                if (header != null && column < header.Length && header[column] != null)
                {
                    columnName = Convert.ToString(header[column]).Trim();
                }
                if (string.IsNullOrEmpty(columnName) || table.Columns.Contains(columnName))
                {
                    columnName = "Column" + (column + 1);
                }

                Type columnType = null;
                for (int row = firstDataRow; row < rows.Count; row++)
                {
                    object value = CellValue(rows[row], column);
                    if (value == null)
                    {
                        continue;
                    }
                    if (columnType == null)
                    {
                        columnType = value.GetType();
                    }
                    else if (columnType != value.GetType())
                    {
                        columnType = typeof(object);
                        break;
                    }
                }
                table.Columns.Add(columnName, columnType ?? typeof(object));
            }

            table.BeginLoadData();
            for (int row = firstDataRow; row < rows.Count; row++)
            {
                object[] values = new object[fieldCount];
                for (int column = 0; column < fieldCount; column++)
                {
                    values[column] = CellValue(rows[row], column) ?? DBNull.Value;
                }
                table.Rows.Add(values);
            }
            table.EndLoadData();
            return table;
        }

        private static object CellValue(object[] row, int column)
        {
            if (column >= row.Length || row[column] == null || row[column] is DBNull)
            {
                return null;
            }
            return row[column];
        }

        public void Close()
        {
            reader.Close();
        }

        public void Dispose()
        {
            reader.Dispose();
        }
    }
}
