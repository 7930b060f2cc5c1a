/*
 * Backs a wizard page that edits the in-memory database name, the ETL project name and folder, the
 * scheduler job name, and the incremental load start month and interval. InitializeUI sets
 * translated text and layout and binds the interval list. InitializeData then copies saved values
 * from GlobalsRegistry into the controls. Each name box's TextChanged handler checks the
 * environment or disk for an existing item, toggles a warning icon, and adds or removes a keyed
 * message in UIMessageRepository. GenerateUIMessages reruns all three checks, and ValidatePage
 * rejects bad entries before writing the rest back to GlobalsRegistry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Accelerator.Core.TransferModels;
using Accelerator.Pages.UIMessaging;
using Accelerator.Registry;
using Accelerator.MELMETIX_Settings;
using Accelerator.Utilities;

namespace Accelerator.Pages.Advanced
{
    public partial class AdvancedInMemoryControl : UserControl, IAdvancedPage
    {
        /// <summary>
        /// Translated texts filled in by InitializeUI and reused by the existence checks as tooltip
        /// and message text; until InitializeUI runs they are empty.
        /// </summary>
        private string warningHeader = "";
        private string cubeWarning = "";
        private string databaseWarning = "";
        private string ssisWarning = "";
        private string agentWarning = "";
        private string logonAccountWarning = "";
        private string logonAccountWarningHeading = "";

        public AdvancedInMemoryControl()
        {
            InitializeComponent();

            // Order matters: the saved setting is the list position, not the text, so index 0 is
            // "1 month" and index 3 is "12 months"; reordering or inserting entries changes what
            // stored indexes mean.
            intervalsList.Clear();
            intervalsList.Add("1 month");
            intervalsList.Add("3 months");
            intervalsList.Add("6 months");
            intervalsList.Add("12 months");

        }

      

        /// <summary>
        /// Needs Parent set, since the page caption is written to it. Also binds loadIntervalSize
        /// to intervalsList, which InitializeData relies on before selecting an index.
        /// </summary>
        public void InitializeUI()
        {
            Font = UIRegistry.MainFont;

            warningHeader = Translator.TranslateUI("warningElementAlreadyExistHeading");
            cubeWarning = Translator.TranslateUI("warningCubeElementAlreadyExistText");
            databaseWarning = Translator.TranslateUI("warningDatabaseElementAlreadyExistText");
            ssisWarning = Translator.TranslateUI("warningETLFileAlreadyExistText");
            agentWarning = Translator.TranslateUI("warningAgentJobElementAlreadyExistText");
            logonAccountWarning = Translator.TranslateUI("warningASServiceLogonAccount");
            logonAccountWarningHeading = Translator.TranslateUI("securityWarningHeader");

            warningToolTip.ToolTipTitle = warningHeader;
            warningToolTip.SetToolTip(databaseWarningImage, databaseWarning);
            warningToolTip.SetToolTip(ssisWarningImage, ssisWarning);
            warningToolTip.SetToolTip(agentWarningImage, agentWarning);


            relationalDatabaseLabel.Text = @Translator.TranslateUI("LblInMemoryDatabaseName");
            dataFolderLabel.Text = Translator.TranslateUI("LblDataMartPath");
            sqlAgentLabel.Text = Translator.TranslateUI("LblInMemoryScheduleName");
            ssisPackageLabel.Text = Translator.TranslateUI("LblInMemoryETLName");
            databaseFolderTextbox.Text = GlobalsRegistry.Data.InMemoryDataFolder;
            publishingFolderTextBox.Text = GlobalsRegistry.Data.InMemorySchedulerFolder;

            // Parent.Text is the page title passed into every warning message, and Parent.Name is
            // the key that groups this page's messages in the repository.
            Parent.Text = Translator.TranslateUI("advDbHeader");

            // The ETL folder default is the parent of the suite's data directory plus
            // \BIA\Projects; when that directory is null the box keeps its previous text.
            if (MELMETIXSuiteSettings.Instance.ANTServerDataDirectory != null)
            {
                etlFolderTextBox.Text = MELMETIXSuiteSettings.Instance.ANTServerDataDirectory.Parent.FullName + "\\BIA\\Projects";
            }

            // For the one product id checked here, the ETL group grows from 88 to 138 pixels high,
            // so it spans y 105 to 243, and the scheduler group moves from y 199 to 254 to stay
            // clear of it.
            agentGroupBox.Location = GlobalsRegistry.Product.Id == "intellidealer" ? new Point(20, 254) : new Point(20, 199);

            ssisSettingsGroupBox.Size = GlobalsRegistry.Product.Id == "intellidealer" ? new Size(580, 138) : new Size(580, 88);

            tableLoadStartDate.Value = GlobalsRegistry.Data.IncrementalStartDate;

            loadIntervalSize.DataSource = intervalsList;

            // For other products the load controls are hidden by copying loadIntervalSize's
            // now-false Visible flag to each. They stay bound and are still read, so ValidatePage
            // still checks and saves the start date.
            if (GlobalsRegistry.Product.Id != "intellidealer")
            {
                loadIntervalSize.Visible = false;
                tableLoadStartDate.Visible = loadIntervalSize.Visible;
                tableLoadStartDatelabel.Visible = loadIntervalSize.Visible;
                loadIntervalSizeLabel.Visible = loadIntervalSize.Visible;
                incrementalTableListlabel.Visible = loadIntervalSize.Visible;
            }
            else
            {
                tableLoadStartDatelabel.Location = new System.Drawing.Point(28, 88);
                tableLoadStartDate.Location = new System.Drawing.Point(282, 84);
                loadIntervalSizeLabel.Location = new System.Drawing.Point(390, 88);
                loadIntervalSize.Location = new System.Drawing.Point(582, 84);
                incrementalTableListlabel.Location = new System.Drawing.Point(280, 116);
            }
            
        }

        /// <summary>
        /// Checks run in order and stop at the first failure: database name, ETL name, schedule
        /// name, then start date. Each name must be non-empty and pass
        /// GlobalsRegistry.ContainsIllegalChars; a failure shows the error and focuses and selects
        /// the box. Values are written to GlobalsRegistry only when every check passes, and the
        /// method returns whether they all passed.
        /// </summary>
        public bool ValidatePage()
        {
            // valid carries the pass state; each later block runs only while it is still true.
            var valid = true;
            var message = "";
            if (valid)
            {
                if (String.IsNullOrEmpty(databaseNameTextBox.Text) ||
                    GlobalsRegistry.ContainsIllegalChars(databaseNameTextBox.Text))
                {
                    message = Translator.TranslateUI("illegalCharsInPath");
                    FormHelper.Instance.ShowMessage(message, "", MessageBoxIcon.Error);

                    valid = false;
                    if (databaseNameTextBox.CanFocus)
                    {
                        databaseNameTextBox.Focus();
                        databaseNameTextBox.SelectAll();
                    }
                }
            }

            if (valid)
            {
                if (String.IsNullOrEmpty(etlScriptTextBox.Text) ||
                    GlobalsRegistry.ContainsIllegalChars(etlScriptTextBox.Text))
                {
                    message = Translator.TranslateUI("illegalCharsInPath");
                    FormHelper.Instance.ShowMessage(message, "", MessageBoxIcon.Error);

                    valid = false;
                    if (etlScriptTextBox.CanFocus)
                    {
                        etlScriptTextBox.Focus();
                        etlScriptTextBox.SelectAll();
                    }
                }
            }

            if (valid)
            {
                if (String.IsNullOrEmpty(scheduleNameTextBox.Text) ||
                    GlobalsRegistry.ContainsIllegalChars(scheduleNameTextBox.Text))
                {
                    message = Translator.TranslateUI("illegalCharsInPath");
                    FormHelper.Instance.ShowMessage(message, "", MessageBoxIcon.Error);

                    valid = false;
                    if (scheduleNameTextBox.CanFocus)
                    {
                        scheduleNameTextBox.Focus();
                        scheduleNameTextBox.SelectAll();
                    }
                }
            }
            if (valid)
            {
                // DateTime.Today is midnight of the current day, so any picker value on the
                // current day, whatever its time, is rejected along with future dates.
                if (tableLoadStartDate.Value >= DateTime.Today)
                {
                    valid = false;
                    FormHelper.Instance.ShowMessage("Start date must be earlier than today", "", MessageBoxIcon.Error);
                }
            }

            // An empty box leaves the stored value unchanged. The folder boxes are disabled, so
            // they change only through the browse button or the initialize methods.
            if (valid)
            {
                if (databaseNameTextBox.Text != "") GlobalsRegistry.Data.SsdeDatabaseName = databaseNameTextBox.Text;
                if (etlFolderTextBox.Text != "") GlobalsRegistry.Data.InMemoryETLFolder = etlFolderTextBox.Text;
                if (databaseFolderTextbox.Text != "") GlobalsRegistry.Data.InMemoryDataFolder = databaseFolderTextbox.Text;
                if (etlScriptTextBox.Text != "") GlobalsRegistry.Data.SsisTargetPackageName = etlScriptTextBox.Text;
                if (scheduleNameTextBox.Text != "") GlobalsRegistry.Instance.SssaJobName = scheduleNameTextBox.Text;
                // SelectedIndex is -1 when nothing is selected; index 3 is then stored, which is
                // "12 months" in intervalsList.
                if (loadIntervalSize.SelectedIndex > -1)
                {
                    GlobalsRegistry.Data.TableLoadIntervalSizeIndex = loadIntervalSize.SelectedIndex;
                }
                else
                {
                    GlobalsRegistry.Data.TableLoadIntervalSizeIndex = 3;
                }

                // Only year and month are kept: a picker value of the 17th at 14:30 is stored as
                // the 1st of that month at midnight, matching the MM-yyyy display.
                GlobalsRegistry.Data.IncrementalStartDate = new DateTime(
                    tableLoadStartDate.Value.Year,
                    tableLoadStartDate.Value.Month,
                    1
                    );
            }

            return valid;
        }

        /// <summary>
        /// Filled in the constructor and bound as the combo's data source in InitializeUI; its
        /// positions are what TableLoadIntervalSizeIndex stores.
        /// </summary>
        List<string> intervalsList = new List<string>();

        /// <summary>
        /// Copies saved settings into the controls. Giving a name box new text raises TextChanged,
        /// which runs its existence check, and those checks read Parent, so the control must
        /// already be parented.
        /// </summary>
        public void InitializeData()
        {
            
            databaseNameTextBox.Text = GlobalsRegistry.Data.SsdeDatabaseName;
            etlFolderTextBox.Text = GlobalsRegistry.Data.InMemoryETLFolder;
            etlScriptTextBox.Text = GlobalsRegistry.Data.SsisTargetPackageName;
            scheduleNameTextBox.Text = GlobalsRegistry.Instance.SssaJobName;
            tableLoadStartDate.Value = GlobalsRegistry.Data.IncrementalStartDate;
            // Throws ArgumentOutOfRangeException if the stored index is below -1 or above 3, or if
            // InitializeUI has not yet bound the four-entry list.
            loadIntervalSize.SelectedIndex = GlobalsRegistry.Data.TableLoadIntervalSizeIndex;

            // Refreshes the stored folder strings from the directory objects on
            // GlobalsRegistry.Instance; InitializeUI shows these strings in the read-only folder
            // boxes.
            GlobalsRegistry.Data.InMemoryDataFolder = GlobalsRegistry.Instance.InMemoryDataFolder.FullName;
            GlobalsRegistry.Data.InMemorySchedulerFolder = GlobalsRegistry.Instance.InMemorySchedulerFolder.FullName;
            databaseFolderTextbox.Text = GlobalsRegistry.Data.InMemoryDataFolder;
            publishingFolderTextBox.Text = GlobalsRegistry.Data.InMemorySchedulerFolder;

            if (GlobalsRegistry.Product.Id == "intellidealer")
            {
                // Index 0 needs at least one transfer model loaded; the label lists that model's
                // incremental tables.
                incrementalTableListlabel.Text = "*Tables " + TransferModelRepository.Instance.TransferModels[0].IncrementalTablesList();
            }
        }

        private void relationalDatabaseTextBox_TextChanged(object sender, EventArgs e)
        {
            var tb = (TextBox)sender;
            ValidateDatabase(tb);
        }

        /// <summary>
        /// Warns when the environment reports a database with this name, or when a file made of the
        /// name plus the database extension already exists in the in-memory data folder. The
        /// message key equals the translation key, so the matching RemoveMessage clears exactly
        /// this warning once the name is free.
        /// </summary>
        private void ValidateDatabase(TextBox textBox)
        {
            if (EnvironmentRegistry.Instance.ExistsDatabase(textBox.Text) || ExistsFileIn(GlobalsRegistry.Instance.InMemoryDataFolder.FullName, textBox.Text + ".targitdb"))
            {
                databaseWarningImage.Visible = true;
                UIMessageRepository.Instance.AddMessage(new UIMessage(warningHeader, databaseWarning, UIMessageType.Warning, Parent.Text, Parent.Name, "warningDatabaseElementAlreadyExistText"));
            }
            else
            {
                databaseWarningImage.Visible = false;
                UIMessageRepository.Instance.RemoveMessage(Parent.Name, "warningDatabaseElementAlreadyExistText");
            }
        }

        private void ssisPackageTextBox_TextChanged(object sender, EventArgs e)
        { 
            // Reads both boxes rather than sender because the result depends on folder and name
            // together; etlFolderTextBox_TextChanged does the same.
            ValidateETL(etlFolderTextBox.Text, etlScriptTextBox.Text);
        }


        private void ValidateETL(string folder, string name)
        {
            if (ExistsETLFile(folder, name))
            {
                ssisWarningImage.Visible = true;
                UIMessageRepository.Instance.AddMessage(new UIMessage(warningHeader, ssisWarning, UIMessageType.Warning, Parent.Text, Parent.Name, "warningETLFileAlreadyExistText"));
            }
            else
            {
                ssisWarningImage.Visible = false;
                UIMessageRepository.Instance.RemoveMessage(Parent.Name, "warningETLFileAlreadyExistText");
            }
        }

        /// <summary>
        /// Builds the path by string concatenation of folder, backslash, name and the project
        /// extension; any exception is treated as not found, so no warning appears.
        /// </summary>
        private bool ExistsETLFile(string etlFolder, string etlName)
        {
            try
            {
                if (File.Exists(etlFolder + "\\" + etlName + ".improj"))
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        private bool ExistsFileIn(string folder, string fileName)
        {
            try
            {
                return File.Exists(Path.Combine(folder, fileName));
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        private void sqlAgentJobTextBox_TextChanged(object sender, EventArgs e)
        {
            var tb = (TextBox)sender;
            ValidateAgent(tb);
        }

        /// <summary>
        /// Same pattern as ValidateDatabase: looks for the name plus the schedule extension in the
        /// scheduler folder.
        /// </summary>
        private void ValidateAgent(TextBox textBox)
        {
            if (ExistsFileIn(GlobalsRegistry.Instance.InMemorySchedulerFolder.FullName, textBox.Text + ".impd"))
            {
                agentWarningImage.Visible = true;
                UIMessageRepository.Instance.AddMessage(new UIMessage(warningHeader, agentWarning, UIMessageType.Warning, Parent.Text, Parent.Name, "warningAgentJobElementAlreadyExistText"));
            }
            else
            {
                agentWarningImage.Visible = false;
                UIMessageRepository.Instance.RemoveMessage(Parent.Name, "warningAgentJobElementAlreadyExistText");
            }
        }

        /// <summary>
        /// Reruns all three checks against the current box contents so the repository reflects the
        /// page as it is now, then returns the messages stored under Parent.Name.
        /// </summary>
        public List<UIMessage> GenerateUIMessages()
        {
            ValidateDatabase(databaseNameTextBox);
            ValidateETL(etlFolderTextBox.Text, etlScriptTextBox.Text);
            ValidateAgent(scheduleNameTextBox);
            return UIMessageRepository.Instance.GetMessages(Parent.Name);
        }

        private void AdvancedInMemoryControl_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Opens the browse dialog at the current ETL folder when one is set. Choosing a folder
        /// changes etlFolderTextBox, whose TextChanged reruns the ETL check. Cancel leaves the text
        /// as it was.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            var folderBrowserDialog = new FolderBrowserDialog();
            if (etlFolderTextBox.Text != "")
            {
                folderBrowserDialog.SelectedPath = etlFolderTextBox.Text;
            }

            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                etlFolderTextBox.Text = folderBrowserDialog.SelectedPath;
            }
        }

        private void etlFolderTextBox_TextChanged(object sender, EventArgs e)
        {
            ValidateETL(etlFolderTextBox.Text, etlScriptTextBox.Text);
        }
    }
}
