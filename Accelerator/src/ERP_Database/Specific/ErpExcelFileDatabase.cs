/*
 * Reads an .xls or .xlsx workbook into memory once, at construction, and presents each worksheet
 * as a table and each worksheet column as an ErpSourceColumn. The constructors derive a display
 * name and an underscore-only name from the file name. LoadDataSet then opens the file with
 * ExcelDataReader and builds a DataSet with one DataTable per sheet; unless type checks are
 * ignored, it drops columns typed DBNull or Object. GetTables, ReadTable and PreviewTable all work
 * on that DataSet without reopening the file, and ReadTable caches each ErpTable it builds in
 * Tables. InMemoryDatabaseConnectionString packs the path and header flag into a connection text.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Linq;
using System.Xml.XPath;
using Excel;

namespace Accelerator.ERP_Database.Specific
{
    public class ErpExcelFileDatabase : ErpDatabase
    {
        /// <summary>
        /// Null until LoadDataSet succeeds. It stays null when the path does not exist or does not
        /// end in .xls or .xlsx, and GetTables, ReadTable and PreviewTable then report no sheets.
        /// </summary>
        private DataSet excelDataSet;
        private string ExcelFile = string.Empty;
        /// <summary>
        /// When true, DBNull and Object typed columns survive LoadDataSet and ReadTable gives them
        /// an nvarchar type of length 4000 instead of leaving them out.
        /// </summary>
        private bool ignoreTypeCheck;
        private bool isFirstRowHeader = true;
        private string _baseStrippedName = string.Empty;
        private string _displaName = string.Empty;
        public bool IsFirstRowHeader
        {
            get
            {
                return isFirstRowHeader;
            }
            set
            {
                isFirstRowHeader = value;
            }
        }
        public bool IgnoreDataTypeCheck
        {
            get
            {
                return ignoreTypeCheck;
            }
            set
            {
                ignoreTypeCheck = value;
            }
        }

        public string BaseStrippedName
        {
            get
            {
                return _baseStrippedName;
            }
        }


        /// <summary>
        /// Gets the DisplayName.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return _displaName;
            }
        }



        /// <summary>
        /// Reset base item objects
        /// </summary>
        private void ResetBaseItem()
        {
            ExcelFile = string.Empty;
            excelDataSet = null;
            // The header flag defaults to true, which the parameterless constructor keeps.
            isFirstRowHeader = true;
            _baseStrippedName = string.Empty;
            _displaName = string.Empty;
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public ErpExcelFileDatabase()
        {
            // Leaves excelDataSet null and the file path empty, so this instance exposes no
            // sheets.
            ResetBaseItem();
        }

        /// <summary>
        /// Constructor to create a new excel file connection data source type
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="firstRowColumnsNames"></param>
        public ErpExcelFileDatabase(string filePath, bool firstRowColumnsNames)
        {
            ResetBaseItem();

            // Save local copies of values
            isFirstRowHeader = firstRowColumnsNames;
            ignoreTypeCheck = false;

            try
            {
                FileInfo f = new FileInfo(filePath);

                // String.Replace removes every occurrence of the extension text, not only the
                // trailing one, so data.xls.xls yields data; Sales Report.xlsx gives Sales_Report
                // here and Sales Report as the display name.
                _baseStrippedName = GetStrippedItemName(f.Name.Replace(Path.GetExtension(f.Name), ""));

                _displaName = f.Name.Replace(Path.GetExtension(f.Name), "");


                ExcelFile = filePath;
            }
            catch (Exception Ex)
            {
                // The new exception carries the original message and the original's
                // InnerException, not the caught exception itself.
                throw new Exception(Ex.Message, Ex.InnerException);
            }

            // Runs only after ExcelFile is set, because LoadDataSet reads the path through
            // ExcelConnection.
            LoadDataSet();
        }

        /// <summary>
        /// Constructor to create a new excel file connection data source type
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="firstRowColumnsNames"></param>
        public ErpExcelFileDatabase(string filePath, bool firstRowColumnsNames, bool ignoreDataTypeCheck)
        {
            ResetBaseItem();

            // Save local copies of values
            isFirstRowHeader = firstRowColumnsNames;
            // Same steps as the two-argument constructor, except the caller decides whether
            // untyped columns are kept.
            ignoreTypeCheck = ignoreDataTypeCheck;

            try
            {
                FileInfo f = new FileInfo(filePath);

                _baseStrippedName = GetStrippedItemName(f.Name.Replace(Path.GetExtension(f.Name), ""));

                _displaName = f.Name.Replace(Path.GetExtension(f.Name), "");

                ExcelFile = filePath;
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.Message, Ex.InnerException);
            }

            LoadDataSet();
        }
        private void LoadDataSet()
        {
            // A missing file or any other extension is passed over without error, leaving
            // excelDataSet null.
            if (File.Exists(ExcelConnection) && IsValidExcelFileExtension(ExcelConnection))
            {
                IExcelDataReader excelReader = null;
                FileStream stream = null;


                try
                {
                    // Open the Excel file for reading
                    stream = File.Open(ExcelConnection, FileMode.Open, FileAccess.Read);

                    // Only .xlsx uses the OpenXml reader; .xls and every other extension use the
                    // binary reader, although the check above lets only .xls and .xlsx through.
                    switch (Path.GetExtension(ExcelConnection).ToLower())
                    {
                        case ".xlsx":
                            excelReader = ExcelReaderFactory.CreateOpenXmlReader(stream);
                            break;
                        case ".xls":
                        default:
                            excelReader = ExcelReaderFactory.CreateBinaryReader(stream);
                            break;
                    }


                    // Must be set before AsDataSet so that the first row becomes column names
                    // instead of data.
                    excelReader.IsFirstRowAsColumnNames = isFirstRowHeader;
                    excelDataSet = excelReader.AsDataSet(true);


                    foreach (DataTable dt in excelDataSet.Tables)
                    {
                        int i = 0;
                        // The index advances only when no column is removed, because RemoveAt
                        // shifts the next column into position i; with types Int32, Object,
                        // String, the Object column at 1 is removed and String is then checked at
                        // 1.
                        while (i < dt.Columns.Count)
                        {
                            if (!ignoreTypeCheck)
                            {
                                if (dt.Columns[i].DataType.FullName == "System.DBNull" || dt.Columns[i].DataType.FullName == "System.Object")
                                {
                                    dt.Columns.RemoveAt(i);
                                    continue;
                                }
                            }
                            i++;
                        }
                    }
                }
                catch (Exception Ex)
                {
                    throw new Exception(Ex.Message, Ex.InnerException);
                }
                finally
                {
                    // The reader is closed before the stream it reads from is disposed.
                    if (excelReader != null)
                    {
                        excelReader.Close();
                        excelReader.Dispose();
                    }
                    if (stream != null)
                    {
                        stream.Dispose();
                    }
                }
            }
        }

        public string GetSheetBaseName(string sheetTableName)
        {
            // Joins the stripped file name and the sheet name with $ and then strips again,
            // turning $ and spaces into underscores: Sales_Report and Sheet 1 give
            // Sales_Report_Sheet_1.
            return GetStrippedItemName(BaseStrippedName + "$" + sheetTableName);
        }
        public string GetSheetDisplayName(string sheetTableName)
        {
            // Joins with a colon and no stripping, for example Sales Report:Sheet 1.
            return DisplayName + ":" + sheetTableName;
        }

        public string ExcelConnection
        {
            get
            {
                return ExcelFile;
            }
        }

        private string GetStrippedItemName(string name)
        {
            // Each character outside A–Z, a–z and 0–9 becomes one underscore, so the length is
            // kept; accented letters are replaced too.
            return Regex.Replace(name, @"[^A-Za-z0-9]", "_");
        }


        /// <summary>
        /// Lists sheet names in workbook order from the in-memory DataSet.
        /// </summary>
        public override List<string> GetTables(bool includeViews)
        {
            List<string> tables = new List<string>();

            if (excelDataSet != null && excelDataSet.Tables.Count>0)
            {
                foreach (DataTable sheet in excelDataSet.Tables)
                {
                    tables.Add(sheet.TableName);
                }
            }
            return tables;
        }

        /// <summary>
        /// Finds a sheet case-insensitively, first among the ErpTables already built and then in
        /// the DataSet. A DataSet match gets its 1-based sheet position as Id and the file path as
        /// Catalog. Columns are filled only the first time the table is returned with none.
        /// </summary>
        public override ErpTable ReadTable(string TableName)
        {
            ErpTable erpTable = null;

            foreach (var row in this.Tables)
            {
                if (string.Compare(row.Name, TableName, true) == 0)
                {
                    erpTable = row;
                    break;
                }
            }

            if (erpTable == null && excelDataSet != null && excelDataSet.Tables.Count > 0)
            {
                for (int i = 0; i < excelDataSet.Tables.Count; i++)
                {
                    DataTable currentDatatTable = excelDataSet.Tables[i];
                    if (string.Compare(currentDatatTable.TableName, TableName, true) == 0)
                    {

                        erpTable = new ErpTable();
                        erpTable.Id = i + 1;
                        string tableName = currentDatatTable.TableName;
                        erpTable.Catalog = ExcelFile;
                        erpTable.Name = tableName;
                        erpTable.Name = erpTable.Name;
                        erpTable.LogicalName = erpTable.Name;


                        this.Tables.Add(erpTable);
                        i++;
                    }
                }
            }


            // Columns are filled only when the list exists and is empty.
            if (erpTable != null && erpTable.Columns != null && erpTable.Columns.Count == 0)
            {
                // IndexOf locates this same object, so table and erpTable are one ErpTable.
                ErpTable table = this.Tables[Tables.IndexOf(erpTable)];
                if (table.Columns == null || (table.Columns != null && table.Columns.Count == 0))
                {
                    // A sheet with no data rows yields no columns, so its table stays empty and
                    // its columns are looked for again on the next call.
                    DataColumn[] columns = GetTableColumns(table.Name);
                    if (columns != null)
                    {
                        for (int i = 0; i < columns.Length; i++)
                        {
                            try
                            {
                                DataColumn column = columns[i];

                                ErpSourceColumn newColumn = new ErpSourceColumn();
                                // Column Id is the 1-based position within the sheet after
                                // LoadDataSet's removals.
                                newColumn.Id = i + 1;
                                newColumn.Name = column.ColumnName;
                                newColumn.BaseName = newColumn.Name;
                                // Typed columns are converted with MaxLength as both precision and
                                // length, and MaxLength is -1 when the DataColumn sets no limit.
                                // DBNull or Object columns get nvarchar of length 4000 when type
                                // checks are ignored and are left out otherwise.
                                if (column.DataType.FullName != "System.DBNull" && column.DataType.FullName != "System.Object")
                                {
                                    newColumn.DataType = ErpDatabase.ConvertOdbcDbType(column.DataType, column.MaxLength, 0, column.MaxLength);
                                    erpTable.Columns.Add(newColumn);
                                    continue;
                                }
                                else if (ignoreTypeCheck)
                                {
                                    newColumn.DataType = new InternalDBDatatype();
                                    newColumn.DataType.Datatype = "nvarchar";
                                    newColumn.DataType.Length = 4000;
                                    newColumn.DataType.Precision = 0;
                                    newColumn.DataType.Scale = 0;
                                    erpTable.Columns.Add(newColumn);
                                    continue;
                                }
                            }
                            catch
                            {
                                // Any failure empties the partly built column list before
                                // rethrowing, so a later call starts again from no columns.
                                erpTable.Columns.Clear();
                                throw;
                            }
                        }
                    }
                }
            }

            return erpTable;
        }

        public override DataTable PreviewTable(string tableName, string columnName)
        {
            // Returns the DataTable held in the DataSet with every loaded row, or null when the
            // sheet is unknown.
            DataTable dt = null;
            if (ReadTable(tableName) != null)
            {
                dt = excelDataSet.Tables[tableName];
            }
            return dt;
        }

        /// <summary>
        /// Returns an empty array when there is no workbook, the sheet has no rows or the lookup
        /// throws. A name not in the DataSet makes Tables[TableName] null, and the exception from
        /// reading its Rows is caught here.
        /// </summary>
        private DataColumn[] GetTableColumns(string TableName)
        {
            List<DataColumn> columns = new List<DataColumn>();
            try
            {
                if (excelDataSet != null && excelDataSet.Tables.Count > 0 && excelDataSet.Tables[TableName].Rows.Count>0)
                {
                    DataTable dataSource = excelDataSet.Tables[TableName];
                    if (dataSource != null)
                    {
                        foreach (DataColumn column in dataSource.Columns)
                        {
                            columns.Add(column);
                        }
                    }
                }
            }
            catch
            {
                columns = new List<DataColumn>();
            }

            return columns.ToArray();
        }

        /// <summary>
        /// Method to detect if a file is of a valid extension type
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private bool IsValidExcelFileExtension(string filePath)
        {
            bool isValidExtension = false;

            // Possible extensions
            string[] possibleExcelExtensions = { ".xls", ".xlsx" };

            // The extension is lower-cased before comparing, so .XLSX is accepted as well.
            string fileExtension = Path.GetExtension(filePath).ToLower();

            // Detect if valid extension
            for (int i = 0; i < possibleExcelExtensions.Length; i++)
            {
                if (fileExtension == possibleExcelExtensions[i])
                {
                    isValidExtension = true;
                    break;
                }
            }
            return isValidExtension;
        }

        /// <summary>
        /// Builds a quoted provider name followed by a quoted key=value list. For C:\data\a.xlsx
        /// with headers, the list reads datasource=C:\data\a.xlsx, detectionrowscount=100,
        /// skiplines=0, hasheaders=True and loadasstring=false, separated by semicolons.
        /// </summary>
        public override string InMemoryDatabaseConnectionString()
        {
            var stmt = "";

            stmt = stmt + @"'MELMETIX.Excel.ExcelConnection' " +
                "'ignoreemptyvalues=false;" +
                "datasource=" + ExcelFile +
                ";detectionrowscount=100" +
                ";skiplines=0" +
                ";hasheaders=" + (isFirstRowHeader ? "True" : "False") +
                ";loadasstring=false'";
            return stmt;
        }


    }


}
