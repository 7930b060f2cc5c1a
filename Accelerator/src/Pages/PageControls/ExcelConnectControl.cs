/*
 * Lets the user choose an .xls or .xlsx file, reads its sheets into an ErpExcelFileDatabase, and
 * lists the chosen sheet's columns with their data types as tooltips. Picking a file, toggling the
 * header check box, or constructing from a saved database all rebuild the database and the cached
 * table list through LoadSheets. Changing the sheet only redraws the column list from that cache.
 * ValidateControl checks only that the file exists, and SelectedDatabase returns the last database
 * built, so a load has to succeed before the caller uses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using Accelerator.ERP_Database.Specific;

namespace Accelerator.Pages.PageControls
{
    public partial class ExcelConnectControl : UserControl
    {
        /// <summary>
        /// Sheets that yielded at least one column, wrapped with their sheet and file names;
        /// replaced on every LoadSheets and searched by GetSheetTable.
        /// </summary>
        List<ExcelTable> dataTables;
        /// <summary>
        /// Database built by the most recent LoadSheets that got past the file check; null before
        /// that, and used by the preview and SelectedDatabase.
        /// </summary>
        ErpExcelFileDatabase ExcelFileExecuter;

        public ExcelConnectControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The database passed in is not kept: LoadSheets builds a new one from its path and header
        /// flag. The path is set before the check box, so a CheckedChanged raised when the flag
        /// differs from the designer's checked default already finds the path.
        /// </summary>
        public ExcelConnectControl(ErpExcelFileDatabase database)
        {
            InitializeComponent();

            this.fileTextBox.Text = database.ExcelConnection;
            this.firstRowColumnNamesCheckBox.Checked = database.IsFirstRowHeader;
            LoadSheets();
        }

        public void Reset()
        {
            this.fileTextBox.Text = "";
            this.firstRowColumnNamesCheckBox.Checked = true;
            this.sheetComboBox.SelectedIndex = -1;
        }

        public void InitializeUI()
        {
            this.Font = Accelerator.Registry.UIRegistry.MainFont;

            fileLabel.Text = Translator.TranslateUI("excelFileName", default(LangContext));
            sheetLabel.Text = Translator.TranslateUI("excelSheet", default(LangContext));
            previewButton.Text = Translator.TranslateUI("preview", default(LangContext));
            firstRowColumnNamesCheckBox.Text = Translator.TranslateUI("firstRowHasColumnNames", default(LangContext));
        }

        /// <summary>
        /// An empty path also fails File.Exists; on failure an error box is shown and false is
        /// returned.
        /// </summary>
        public bool ValidateControl()
        {
            bool result = true;
            string errorMsg = "";
            if (!File.Exists(this.fileTextBox.Text))
            {
                errorMsg = Translator.TranslateUI("excelFileDoesNotExist", default(LangContext));
                result = false;
            }
            if (!result)
            {
                string errorTitle = Translator.TranslateUI("error", default(LangContext));
                MessageBox.Show(errorMsg, errorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return result;
        }

        public ErpDatabase SelectedDatabase
        {
            get
            {
                // Null until LoadSheets has created a database.
                return ExcelFileExecuter;
            }
        }

        /// <summary>
        /// Rebuilds the database, cached tables and sheet list from the current path and header
        /// flag, then shows the first sheet's columns. Returns false only when opening or reading
        /// throws; a missing file shows an error but leaves the result true.
        /// </summary>
        private bool LoadSheets()
        {
            bool result = true;

            if (this.fileTextBox.Text == "" ||
                !File.Exists(this.fileTextBox.Text))
            {
                string errorTitle = Translator.TranslateUI("error", default(LangContext));
                System.Windows.Forms.MessageBox.Show(Translator.TranslateUI("excelFileDoesNotExist", default(LangContext)), errorTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            else
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                this.sheetComboBox.Items.Clear();

                dataTables = new List<ExcelTable>();

                try
                {
                    ExcelFileExecuter = new ErpExcelFileDatabase(this.fileTextBox.Text, firstRowColumnNamesCheckBox.Checked);
                    // Every sheet name goes into the combo box, but only sheets whose table has
                    // columns are cached, so a sheet with none is listed yet shows an empty column
                    // tree and a disabled preview.
                    List<string> sheets = ExcelFileExecuter.GetTables(true);
                    foreach (string sheet in sheets)
                    {
                        ErpTable table = ExcelFileExecuter.ReadTable(sheet);
                        if (table != null && table.Columns.Count > 0)
                        {
                            ExcelTable dtTable = new ExcelTable(table);
                            dtTable.SheetName = sheet;
                            dtTable.FileName = this.fileTextBox.Text;
                            dataTables.Add(dtTable);
                        }
                    }

                    sheetComboBox.Items.AddRange(sheets.ToArray());
                    // With no sheets, Items[0] throws, and the catch below reports it as an open
                    // error.
                    sheetComboBox.Text = this.sheetComboBox.Items[0].ToString();
                    this.LoadTableData(sheetComboBox.Text);
                }
                catch (Exception ex)
                {
                    result = false;
                    string errorTitle = Translator.TranslateUI("error", default(LangContext));
                    System.Windows.Forms.MessageBox.Show(Translator.TranslateUI("excelFileOpenError", default(LangContext)) + ":\n\n" + ex.Message, errorTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }

                // Restores the cursor after both the success path and the catch.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
            return result;
        }

        /// <summary>
        /// Lists the sheet's columns as top-level nodes, each tagged with its column. The preview
        /// button is enabled only when at least one column node was added.
        /// </summary>
        private void LoadTableData(string TableName)
        {
            //clear the key columns
            this.keyColumnsTreeView.Nodes.Clear();

            //get the data table
            ExcelTable dtTable = this.GetSheetTable(TableName);
            if (dtTable != null)
            {
                TreeNode tableNode = new TreeNode();
                tableNode.Tag = dtTable;
                tableNode.Text = dtTable.Name;

                //add columns nodes
                foreach (var column in dtTable.Columns)
                {
                    TreeNode colNode = new TreeNode();
                    colNode.Tag = column;
                    colNode.Text = column.Name;
                    colNode.ToolTipText = ErpDatabase.DataTypeFormattedString(column.DataType);

                    this.keyColumnsTreeView.Nodes.Add(colNode);
                }

                this.keyColumnsTreeView.ExpandAll();
            }

            this.previewButton.Enabled = this.keyColumnsTreeView.Nodes.Count > 0;
        }

        private ExcelTable GetSheetTable(string TableName)
        {
            // Case-insensitive, trimmed match on Name, so " Sheet1" finds a table named "sheet1";
            // returns the first match, or null when nothing matches.
            return dataTables.Where(x => x.Name.ToLower().Trim() == TableName.ToLower().Trim()).FirstOrDefault();
        }

        private void openFileButton_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Filter = "Microsoft Office Excel File |*.xls;*.xlsx";
                openFileDialog.InitialDirectory = @"C:\";

                // Cancelling leaves the current file, sheets and database untouched.
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    this.fileTextBox.Text = openFileDialog.FileName;
                    this.sheetComboBox.Items.Clear();

                    LoadSheets();
                }
            }
        }

        private void sheetComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadTableData(this.sheetComboBox.Text);
        }

        private void previewButton_Click(object sender, EventArgs e)
        {
            // The sheet is looked up again, so a sheet without cached columns gets the
            // no-valid-columns error instead of a preview. Otherwise the preview opens as a modal
            // dialog.
            ExcelTable dtTable = this.GetSheetTable(sheetComboBox.Text);
            if (dtTable != null && dtTable.Columns.Count > 0)
            {
                var previewTable = ExcelFileExecuter.PreviewTable(dtTable.Name, null);
                using (Accelerator.Pages.UIForms.PreviewDataForm form = new Accelerator.Pages.UIForms.PreviewDataForm(previewTable))
                {
                    form.ShowDialog();
                    form.Close();
                }
            }
            else
            {
                string errorTitle = Translator.TranslateUI("error", default(LangContext));
                MessageBox.Show(Translator.TranslateUI("excelNoValidColumns", default(LangContext)), errorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void firstRowColumnNamesCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The header flag is passed into the database constructor, so toggling it rebuilds
            // everything; with no file chosen yet, there is nothing to reload.
            if (this.fileTextBox.Text == "")
            {
                return;
            }
            LoadSheets();
        }

    }
}
