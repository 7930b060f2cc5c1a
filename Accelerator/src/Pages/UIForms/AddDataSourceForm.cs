/*
 * Adds an extra data source to the model, or edits one: a name and either a SQL Server database
 * or an Excel file. A null source means "new". On OK the name must be given and not used by
 * another source and the chosen part must validate; the form then updates the source in place or
 * adds a new one to SDEModelRepository.DataSources, so the caller only has to reload its list.
 */
using System;
using System.Windows.Forms;
using Accelerator.Core.ExtensionModel;
using Accelerator.ERP_Database.Specific;
using Accelerator.Pages.PageControls;
using Accelerator.Registry;

namespace Accelerator.Pages.UIForms
{
    public partial class AddDataSourceForm : Form
    {
        private ExtensionDataSource dataSource;
        private ExcelConnectControl excelConnectControl;

        public AddDataSourceForm(ExtensionDataSource dataSource)
        {
            InitializeComponent();
            Font = UIRegistry.MainFont;
            Icon = Accelerator.Properties.Resources.AcceleratorIcon;
            this.dataSource = dataSource;

            if (dataSource != null && dataSource.ErpDatabase is ErpExcelFileDatabase)
            {
                excelConnectControl = new ExcelConnectControl((ErpExcelFileDatabase)dataSource.ErpDatabase);
            }
            else
            {
                excelConnectControl = new ExcelConnectControl();
            }
            excelConnectControl.Location = sqlServerConnectControl.Location;
            excelConnectControl.Size = sqlServerConnectControl.Size;
            excelConnectControl.Anchor = sqlServerConnectControl.Anchor;
            excelConnectControl.Name = "excelConnectControl";
            Controls.Add(excelConnectControl);

            Text = Translator.TranslateUI("dataSourceFormHeader", default(LangContext));
            redHeadingDescription1.HeadingText = Translator.TranslateUI("addDataSource", default(LangContext));
            nameLabel.Text = Translator.TranslateUI("name", default(LangContext));
            typeLabel.Text = Translator.TranslateUI("dataSourceType", default(LangContext));
            sqlServerRadioButton.Text = Translator.TranslateUI("SqlServerPlatformName", default(LangContext));
            okButton.Text = Translator.TranslateUI("ok", default(LangContext));
            cancelButton.Text = Translator.TranslateUI("cancel", default(LangContext));
            sqlServerConnectControl.InitializeUI();
            excelConnectControl.InitializeUI();

            if (dataSource != null)
            {
                nameTextBox.Text = dataSource.Name;
                excelRadioButton.Checked = dataSource.ErpDatabase is ErpExcelFileDatabase;
                if (dataSource.ErpDatabase is ErpSqlServerDatabase)
                {
                    sqlServerConnectControl.SetDatabase((ErpSqlServerDatabase)dataSource.ErpDatabase);
                }
            }
            ShowSourceControl();
        }

        private void ShowSourceControl()
        {
            sqlServerConnectControl.Visible = sqlServerRadioButton.Checked;
            excelConnectControl.Visible = excelRadioButton.Checked;
        }

        private void typeRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            ShowSourceControl();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            string name = nameTextBox.Text.Trim();
            string error = "";
            if (name == "")
            {
                error = Translator.TranslateUI("AdvancedNoConnectionName", default(LangContext));
            }
            else
            {
                foreach (ExtensionDataSource existing in SDEModelRepository.Instance.DataSources)
                {
                    if (existing != dataSource && existing.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        error = Translator.TranslateUI("AdvancedConnectionAlreadyExists", default(LangContext)) + ": " + name;
                    }
                }
            }
            if (error != "")
            {
                MessageBox.Show(error, Translator.TranslateUI("error", default(LangContext)), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            ErpDatabase database;
            if (sqlServerRadioButton.Checked)
            {
                if (!sqlServerConnectControl.ValidateControl())
                {
                    return;
                }
                database = sqlServerConnectControl.SelectedDatabase;
                string message;
                if (!database.TestConnection(out message))
                {
                    MessageBox.Show(Translator.TranslateUI("QueryDataSourceError", default(LangContext)) + "\n\n" + message, Translator.TranslateUI("error", default(LangContext)), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            else
            {
                if (!excelConnectControl.ValidateControl())
                {
                    return;
                }
                database = excelConnectControl.SelectedDatabase;
                if (database == null)
                {
                    MessageBox.Show(Translator.TranslateUI("excelDataSourceError", default(LangContext)), Translator.TranslateUI("error", default(LangContext)), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            if (dataSource != null)
            {
                dataSource.Name = name;
                dataSource.ErpDatabase = database;
            }
            else
            {
                SDEModelRepository.Instance.DataSources.Add(new ExtensionDataSource(name, database));
            }
            DialogResult = DialogResult.OK;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
    }
}
