/*
 * ErpTable subtype that also records the Excel file and sheet a table comes from. It is built by
 * copying the catalog, id, name, schema and columns of an existing ErpTable. The column objects
 * are shared, not copied, so changing a column through either table changes it for both.
 */
using System;

namespace Accelerator
{
    [Serializable]
    public class ExcelTable: ErpTable
    {
        public ExcelTable(ErpTable erptable)
        {
            this.Catalog = erptable.Catalog;
            this.Id = erptable.Id;
            this.Name = erptable.Name;
            this.Schema = erptable.Schema;
            foreach (ErpColumn column in erptable.Columns)
            {
                this.Columns.Add(column);
            }
        }

        private string fileName;
        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
            }
        }

        private string sheetName;
        public string SheetName
        {
            get
            {
                return sheetName;
            }
            set
            {
                sheetName = value;
            }
        }
    }
}
