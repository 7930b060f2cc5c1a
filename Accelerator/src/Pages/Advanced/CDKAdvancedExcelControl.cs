/*
 * Chooses the custom-data Excel source for the installation: the bundled empty template or a user
 * workbook whose sheets and columns must fit the template. InitializeData opens the template and
 * restores any earlier choice. A click on the import option opens a file dialog and checks the
 * chosen workbook at once. ValidatePage checks again and writes the file reference and the
 * template flag into the shared accelerator data. The download button copies the template to a
 * location the user picks.
 */
using Accelerator.Data.CDK;
using Accelerator.ERP_Database.Specific;
using Accelerator.Registry;
using Accelerator.Utilities;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.SqlServer.Dts.Runtime;
using Accelerator.Pages.UIMessaging;
using Accelerator.MELMETIX_Settings;

namespace Accelerator.Pages.Advanced
{
    public partial class CDKAdvancedExcelControl : UserControl, IAdvancedPage
    {
        private ShowMessage msg;
        /// <summary>
        /// The designer texts are kept here so InitializeUI can append the data directory each time
        /// without repeating it.
        /// </summary>
        private string useTemplateText;
        private string importFileText;
        private ErpExcelFileDatabase importExcelFile;
        private ErpExcelFileDatabase excelTemplate;
        private FileInfo excelTemplateFile;
        
        public CDKAdvancedExcelControl()
        {
            InitializeComponent();
            useTemplateText = useTemplateTextBox.Text;
            importFileText = importFileTextBox.Text;
            useTemplateRadioButton.Checked = true;
            importFileRadioButton.Checked = false;
        }

        public void InitializeUI()
        {
            this.Font = UIRegistry.MainFont;
            if (MELMETIXSuiteSettings.Instance.ANTServerDataDirectory != null)
            {
                // Uses the parent of the server data directory; for a data directory X\Data the
                // texts end with X\BIA\Data\.
                DirectoryInfo di = new DirectoryInfo(MELMETIXSuiteSettings.Instance.ANTServerDataDirectory.Parent.FullName + "\\BIA\\Data\\");
                                     
                useTemplateTextBox.Text = useTemplateText + " " + di.FullName;
                importFileTextBox.Text = importFileText + " " + di.FullName;
            }
        }

        #region IAdvancedPage Members

        /// <summary>
        /// Needs InitializeData to have opened the template first. Its connection value is what
        /// gets stored, and InitializeData later passes that value back to the ErpExcelFileDatabase
        /// constructor.
        /// </summary>
        public bool ValidatePage()
        {
            bool returnValue = this.Validate();
            if (returnValue)
            {
                if (useTemplateRadioButton.Checked)
                {
                    ((CDKIntelliDealerAcceleratorData)GlobalsRegistry.Data).excelCustomDataFileName = excelTemplate.ExcelConnection;
                    ((CDKIntelliDealerAcceleratorData)GlobalsRegistry.Data).useExcelTemplate = true;
                }
                else
                {
                    // Stays null when the user cancelled the dialog, the file failed to load or it
                    // failed the template check.
                    if (importExcelFile == null)
                    {
                        returnValue = false;
                        FormHelper.Instance.ShowMessage("Please select Excel file containing custom data", "", MessageBoxIcon.Error);
                    }
                    else
                    {
                        ErrorObject compareError = CompareToTemplate(excelTemplate, importExcelFile);
                        if (compareError.Error)
                        {
                            returnValue = false;
                            FormHelper.Instance.ShowMessage(compareError.ErrorMessage, "", MessageBoxIcon.Error);
                        }
                        else
                        {
                            ((CDKIntelliDealerAcceleratorData)GlobalsRegistry.Data).excelCustomDataFileName = importExcelFile.ExcelConnection;
                            ((CDKIntelliDealerAcceleratorData)GlobalsRegistry.Data).useExcelTemplate = false;
                        }
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// The template file is looked up by name through CascadingFolder and opened on every call,
        /// so ValidatePage, the template check and the download button can rely on it.
        /// </summary>
        public void InitializeData()
        {
            excelTemplateFile = CascadingFolder.Instance.GetFile("BIACDK-CustomData-Template.xlsx");
            excelTemplate = new ErpExcelFileDatabase(excelTemplateFile.FullName, true, true);
            if (((CDKIntelliDealerAcceleratorData)GlobalsRegistry.Data).useExcelTemplate)
            {
                useTemplateRadioButton.Checked = true;
            }
            else
            {
                try
                {
                  // The import option is checked before the stored file is opened, so a failure
                  // here falls back to the template option.
                  importFileRadioButton.Checked = true;
                  importExcelFile = new ErpExcelFileDatabase(((CDKIntelliDealerAcceleratorData)GlobalsRegistry.Data).excelCustomDataFileName, true, true);
                }
                catch
                {
                    useTemplateRadioButton.Checked = true;
                    importExcelFile = null;
                }
            }
        }

        public System.Collections.Generic.List<UIMessage> GenerateUIMessages()
        {
            return new List<UIMessage>();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Click runs only after the option is already checked. When the dialog is cancelled, a
        /// workbook loaded earlier is kept and checked again below.
        /// </summary>
        private void importFileRadioButton_Click(object sender, EventArgs e)
        {
            if (importFileRadioButton.Checked)
            {
                try
                {
                    OpenFileDialog ofd = new OpenFileDialog();
                    ofd.Filter = "Microsoft Office Excel File |*.xlsx";
                    ofd.InitialDirectory = "C:\\";
                    if (ofd.ShowDialog() == DialogResult.OK)
                    {
                        importExcelFile = new ErpExcelFileDatabase(ofd.FileName, true, true);
                    }
                }
                catch (Exception)
                {
                    importExcelFile = null;
                    FormHelper.Instance.ShowMessage("Error loading Excel file", "", MessageBoxIcon.Error);
                }
            }
            // A workbook that does not fit the template is dropped and the template option is
            // selected again, so the page never keeps an import choice that failed the check.
            if (excelTemplate != null && importExcelFile != null)
            {
                ErrorObject compareError = CompareToTemplate(excelTemplate, importExcelFile);
                if (compareError.Error)
                {
                    useTemplateRadioButton.Checked = true;
                    importExcelFile = null;
                    FormHelper.Instance.ShowMessage(compareError.ErrorMessage, "", MessageBoxIcon.Error);
                }
            }
        }

        private void getTemplateButton_Click(object sender, EventArgs e)
        {
            // OverwritePrompt asks the user before replacing a file, so the copy below may
            // overwrite.
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.FileName = excelTemplateFile.Name;
            sfd.Filter = "Excel|*.xlsx";
            sfd.OverwritePrompt = true;
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    excelTemplateFile.CopyTo(sfd.FileName, true);
                }
                catch (Exception ex)
                {
                    FormHelper.Instance.ShowMessage("Error saving template: " + ex.Message, "", MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Every template sheet must have a custom sheet with exactly the same name, and every
        /// column of that custom sheet must exist by name in the template sheet. Extra custom
        /// sheets are ignored, and template columns missing from the custom sheet are not reported.
        /// The first failure returns an error naming the template sheet: if template sheet Parts
        /// has columns A and B and the custom Parts sheet has A and C, column C fails and the
        /// message ends with "Sheet: Parts".
        /// </summary>
        private ErrorObject CompareToTemplate(ErpExcelFileDatabase template, ErpExcelFileDatabase customFile)
        {
            ErrorObject returnValue = new ErrorObject();
            string errorMessage = "The selected file does not contain the expected columns";
            List<string> templateSheets = template.GetTables(false);
            List<string> customSheets = customFile.GetTables(false);
            if (!returnValue.Error)
            {
                foreach (string templateSheet in templateSheets)
                {
                    bool sheetFound = false;       
                    foreach (string sheet in customSheets)
                    {
                        if (sheet == templateSheet) 
                        {
                            sheetFound = true;
                            ErpTable templateTable = template.ReadTable(templateSheet);
                            foreach (ErpColumn customColumn in customFile.ReadTable(sheet).Columns)
                            {
                                bool columnfound = false;
                                foreach (ErpColumn column in templateTable.Columns)
                                {
                                    if (column.Name == customColumn.Name)
                                    {
                                        columnfound = true;
                                        break;
                                    }
                                }
                                if (!columnfound)
                                {
                                    return new ErrorObject(errorMessage + ". Sheet: " + templateSheet);
                                }
                            }
                            // Stops at the first custom sheet with a matching name, so each
                            // template sheet is compared with one custom sheet only.
                            break;
                        }
                    }
                    if (!sheetFound)
                    {
                        return new ErrorObject(errorMessage + ". Sheet: " + templateSheet);
                    }
                }
            }
            return returnValue;
        }

        #endregion


    }
}
