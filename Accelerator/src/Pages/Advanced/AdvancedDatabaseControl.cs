/*
 * Lets the user review and edit the data mart settings, keeping them in the shared
 * GlobalsRegistry. InitializeUI sets up the translated text and chooses which options show for the
 * current product and platform. InitializeData fills the boxes from the registry, and each name
 * box's TextChanged handler then checks whether that object already exists. The result shows a
 * warning icon and adds or removes a message in UIMessageRepository. ValidatePage checks the
 * fields in a fixed order and writes them back only when all pass, and GenerateUIMessages runs the
 * existence checks again and returns this page's messages.
 */
using Accelerator.Pages.UIMessaging;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Accelerator.Registry;
using Accelerator.Utilities;
using System.Xml.Schema;

namespace Accelerator.Pages.Advanced
{
    public partial class AdvancedDatabaseControl : UserControl, IAdvancedPage
    {
        /// <summary>
        /// The designer only builds the controls with placeholder English text; InitializeUI must
        /// run afterwards to apply the translated text and the product-specific visibility.
        /// </summary>
        public AdvancedDatabaseControl()
        {
            InitializeComponent();
        }

        public void InitializeUI()
        {
            // The translated warning texts are cached in fields because the TextChanged checks
            // reuse them every time they add a message; before this method runs those fields are
            // empty strings.
            Font = UIRegistry.MainFont;

            warningHeader = Translator.TranslateUI("warningElementAlreadyExistHeading", new LangContext[1]);
            cubeWarning = Translator.TranslateUI("warningCubeElementAlreadyExistText", new LangContext[1]);
            databaseWarning = Translator.TranslateUI("warningDatabaseElementAlreadyExistText", new LangContext[1]);
            ssisWarning = Translator.TranslateUI("warningSsisElementAlreadyExistText", new LangContext[1]);
            agentWarning = Translator.TranslateUI("warningAgentJobElementAlreadyExistText", new LangContext[1]);
            logonAccountWarning = Translator.TranslateUI("warningASServiceLogonAccount", new LangContext[1]);
            logonAccountWarningHeading = Translator.TranslateUI("securityWarningHeader", new LangContext[1]);

            warningToolTip.ToolTipTitle = warningHeader;
            warningToolTip.SetToolTip(cubeWarningImage, cubeWarning);
            warningToolTip.SetToolTip(databaseWarningImage, databaseWarning);
            warningToolTip.SetToolTip(ssisWarningImage, ssisWarning);
            warningToolTip.SetToolTip(agentWarningImage, agentWarning);

            cubeDatabaseLabel.Text = Translator.TranslateUI("LblDataMartCubeDatabase", new LangContext[1]);
            relationalDatabaseLabel.Text = Translator.TranslateUI("LblDataMartRelationalDatabase", new LangContext[1]);
            dbSizeLabel.Text = Translator.TranslateUI("LblDataMartInitialDbSize", new LangContext[1]);
            logSizeLabel.Text = Translator.TranslateUI("LblDataMartInitialLogSize", new LangContext[1]);
            dataFolderLabel.Text = Translator.TranslateUI("LblDataMartPath", new LangContext[1]);
            sqlAgentLabel.Text = Translator.TranslateUI("LblDataMartAgentJobFull", new LangContext[1]);
            enable32BitLabel.Text = Translator.TranslateUI("Lbl32BitRuntime", new LangContext[1]);
            ssisPackageLabel.Text = Translator.TranslateUI("LblDataMartSsisPackage", new LangContext[1]);
            incrementalLabel.Text = Translator.TranslateUI("incrementalLoadByModifiedDateTime", new LangContext[1]);

            //Merge cubes 
            mergeCubesLabel.Text = Translator.TranslateUI("advMergeCubesCheckbox", new LangContext[1]);
            mergeCubesKeepBaseLabel.Text = Translator.TranslateUI("advMergeCubesKeepBaseCheckbox", new LangContext[1]);
            // The merge options are hidden and disabled for the "ga" and "mscrm" products, and for
            // any version name that starts with "lsbi" in any letter case. Because a disabled box
            // can't be ticked, the values ValidatePage saves stay as they were last set in code.
            if (GlobalsRegistry.Product.Id == "ga" || GlobalsRegistry.Product.Id == "mscrm" || GlobalsRegistry.VersionName.StartsWith("lsbi", true, System.Globalization.CultureInfo.InvariantCulture))
            {
                mergeCubesLabel.Visible = false;
                mergeCubesKeepBaseLabel.Visible = false;
                mergeCubesCheckbox.Enabled = false;
                mergeCubesCheckbox.Visible = false;
                mergeCubesKeepBaseCheckBox.Enabled = false;
                mergeCubesKeepBaseCheckBox.Visible = false;
            }


            //Incremental update 
            if (GlobalsRegistry.Product.Id != "dynamicsax")
            {
                incrementalLabel.Visible = false;
                incrementalCheckBox.Checked = false;
                incrementalCheckBox.Visible = false;
            }


            //Concurrent transfers
            concurrentTransfersLabel.Text = Translator.TranslateUI("concurrentTransfers", new LangContext[1]);
            concurrentTransfersDefaultLabel.Text = Translator.TranslateUI("concurrentTransfersDefaultOption", new LangContext[1]);

            // The designer leaves the 32-bit box disabled, so it can be used only when a 32-bit
            // executable is registered. It is then locked to checked on a 64-bit OS running in x86
            // mode against a Cside database, and otherwise left free for the user.
            if (GlobalsRegistry.Instance.Executable32 != null)
            {
                if (Environment.Is64BitOperatingSystem && GlobalsRegistry.Instance.x86Mode && PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.Cside)
                {
                    enable32BitCheckBox.Enabled = false;
                    enable32BitCheckBox.Checked = true;
                }
                else
                {
                    enable32BitCheckBox.Enabled = true;
                }
            }

            // The concurrent-transfer box and its labels start disabled with the text "0", and
            // only a SQL Server ERP database enables them; on other platforms the "0" default
            // still passes validation and is saved.
            if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.SqlServer)
            {
                concurrentTransfersTextbox.Enabled = true;
                concurrentTransfersDefaultLabel.Enabled = concurrentTransfersTextbox.Enabled;
                concurrentTransfersLabel.Enabled = concurrentTransfersTextbox.Enabled;
            }

            dataFolderTextbox.Text = GlobalsRegistry.Data.SsdeDataFolder;

            // Parent must already be set when this runs, because the page title is written to it;
            // the message methods below also use Parent.Name as the key for this page's messages.
            Parent.Text = Translator.TranslateUI("advDbHeader", new LangContext[1]);
        }


        #region IAdvancedPage Members

        /// <summary>
        /// The checks run in a fixed order, and each is guarded by isValid, so at most one error
        /// message appears per call. A failed check shows the message and fails the page; when the
        /// box can take focus, it also moves focus to the box and selects its text.
        /// </summary>
        public bool ValidatePage()
        {
            bool isValid = true;
            if (isValid) {
                string strMsg = "";
                // An empty name fails in the same way as a name with illegal characters and gets
                // the same illegal-characters message.
                if (String.IsNullOrEmpty(cubeDatabaseTextbox.Text) ||
                    GlobalsRegistry.ContainsIllegalChars(cubeDatabaseTextbox.Text))
                {
                    strMsg = Translator.TranslateUI("illegalCharsInPath", new LangContext[1]);
                    FormHelper.Instance.ShowMessage(strMsg, "", MessageBoxIcon.Error);
                    isValid = false;
                    if (cubeDatabaseTextbox.CanFocus)
                    {
                        cubeDatabaseTextbox.Focus();
                        cubeDatabaseTextbox.SelectAll();
                    }
                }
            }

            if (isValid)    {
                string strMsg = "";
                if (String.IsNullOrEmpty(relationalDatabaseTextBox.Text) ||
                    GlobalsRegistry.ContainsIllegalChars(relationalDatabaseTextBox.Text))
                {
                    strMsg = Translator.TranslateUI("illegalCharsInPath", new LangContext[1]);
                    FormHelper.Instance.ShowMessage(strMsg, "", MessageBoxIcon.Error);
                    isValid = false;
                    if (relationalDatabaseTextBox.CanFocus)
                    {
                        this.relationalDatabaseTextBox.Focus();
                        relationalDatabaseTextBox.SelectAll();
                    }
                }
            }

            if (isValid)
            {
                string strMsg = "";
                if (String.IsNullOrEmpty(ssisPackageTextBox.Text) ||
                    GlobalsRegistry.ContainsIllegalChars(ssisPackageTextBox.Text))                {
                    
                    strMsg = Translator.TranslateUI("illegalCharsInPath", new LangContext[1]);
                    FormHelper.Instance.ShowMessage(strMsg, "", MessageBoxIcon.Error);
                    
                    isValid = false;
                    if (ssisPackageTextBox.CanFocus)
                    {
                        ssisPackageTextBox.Focus();
                        ssisPackageTextBox.SelectAll();
                    }
                }
            }

            // The concurrent-transfer value goes through three steps: an empty box fails first,
            // then a parse failure, then a negative number. For example, "abc" or "99999999999"
            // makes Convert.ToInt32 throw in the next block, "-3" parses but fails the sign check,
            // and "0" passes.
            if (isValid && concurrentTransfersTextbox.Text == "")
            {
                string strMsg = "";
                strMsg = Translator.TranslateUI("concurrentTransfersMustBePositiveInteger", new LangContext[1]);
                FormHelper.Instance.ShowMessage(strMsg, "", MessageBoxIcon.Error);
                isValid = false;
                if (concurrentTransfersTextbox.CanFocus)
                {
                    concurrentTransfersTextbox.Focus();
                    concurrentTransfersTextbox.SelectAll();
                }
            }

            if (isValid)
            {
                try
                {
                    // The parsed value is thrown away; this block only turns a FormatException or
                    // OverflowException into the user message.
                    int number = Convert.ToInt32(concurrentTransfersTextbox.Text);
                }
                catch
                {
                    string strMsg = "";
                    strMsg = Translator.TranslateUI("concurrentTransfersMustBePositiveInteger", new LangContext[1]);
                    FormHelper.Instance.ShowMessage(strMsg, "", MessageBoxIcon.Error);
                    isValid = false;
                    if (concurrentTransfersTextbox.CanFocus)
                    {
                        concurrentTransfersTextbox.Focus();
                        concurrentTransfersTextbox.SelectAll();
                    }
                }
            }

            // This conversion is reached only after the empty check and the parse check have
            // passed, so it sees text that is already known to parse.
            if (isValid && Convert.ToInt32(concurrentTransfersTextbox.Text) < 0)
            {
                string strMsg = "";
                strMsg = Translator.TranslateUI("concurrentTransfersMustBePositiveInteger", new LangContext[1]);
                FormHelper.Instance.ShowMessage(strMsg, "", MessageBoxIcon.Error);
                isValid = false;
                if (concurrentTransfersTextbox.CanFocus)
                {
                    concurrentTransfersTextbox.Focus();
                    concurrentTransfersTextbox.SelectAll();
                }
            }

            if (isValid) {
                string strMsg = "";
                if (String.IsNullOrEmpty(sqlAgentJobTextBox.Text) ||
                    GlobalsRegistry.ContainsIllegalChars(sqlAgentJobTextBox.Text))                {
                    
                    strMsg = Translator.TranslateUI("illegalCharsInPath", new LangContext[1]);
                    FormHelper.Instance.ShowMessage(strMsg, "", MessageBoxIcon.Error);
                    
                    isValid = false;
                    if (sqlAgentJobTextBox.CanFocus)
                    {
                        sqlAgentJobTextBox.Focus();
                        sqlAgentJobTextBox.SelectAll();
                    }
                }
            }

            // Only non-empty text replaces a stored value, so clearing a box keeps the earlier
            // registry value instead of saving an empty one.
            if (isValid)
            {
                if (cubeDatabaseTextbox.Text != "") GlobalsRegistry.Data.SsasDatabaseName = cubeDatabaseTextbox.Text;
                if (relationalDatabaseTextBox.Text != "") GlobalsRegistry.Data.SsdeDatabaseName = relationalDatabaseTextBox.Text;
                // For sizes that can't be parsed there is no error: for example "12a" fails
                // TryParse and SsdeDbSize keeps its previous value, while "500" stores 500.
                if (dbSizeTextbox.Text != "") { int res = 0; bool parsable = int.TryParse(dbSizeTextbox.Text, out res); if (parsable) GlobalsRegistry.Data.SsdeDbSize = res; }
                if (logSizeTextbox.Text != "") { int res = 0; bool parsable = int.TryParse(logSizeTextbox.Text, out res); if (parsable) GlobalsRegistry.Data.SsdeLogSize = res; }
                if (dataFolderTextbox.Text != "") GlobalsRegistry.Data.SsdeDataFolder = dataFolderTextbox.Text;
                if (ssisPackageTextBox.Text != "") GlobalsRegistry.Data.SsisTargetPackageName = ssisPackageTextBox.Text;
                if (sqlAgentJobTextBox.Text != "") GlobalsRegistry.Instance.SssaJobName = sqlAgentJobTextBox.Text;

                // Executable32Selected is written whenever the box is visible, even while it is
                // disabled, so the forced "checked" from InitializeUI is saved as well.
                if (enable32BitCheckBox.Visible)
                {
                    GlobalsRegistry.Instance.Executable32Selected = enable32BitCheckBox.Checked;
                }

                GlobalsRegistry.Instance.MergeCubes = mergeCubesCheckbox.Checked;
                GlobalsRegistry.Instance.MergeCubesKeepBase = mergeCubesKeepBaseCheckBox.Checked;
                // This repeats the conversion that the checks above already passed, so the stored
                // number is the same one that was validated, with 0 standing for the unlimited
                // default.
                GlobalsRegistry.Instance.ConcurrentTableTransfers = Convert.ToInt32(concurrentTransfersTextbox.Text);
                GlobalsRegistry.Instance.IncrementalUpdate = incrementalCheckBox.Checked;
            }

            return isValid;
        }

        /// <summary>
        /// The fields are filled only when the platform name is "SqlServer"; on any other platform
        /// the boxes keep their designer defaults. Setting the name boxes here fires their
        /// TextChanged handlers, so the existence warnings are checked against the loaded names
        /// straight away.
        /// </summary>
        public void InitializeData()
        {
            if (AcceleratorRegistry.Instance.PlatformName == "SqlServer")
            {
                cubeDatabaseTextbox.Text = GlobalsRegistry.Data.SsasDatabaseName;
                relationalDatabaseTextBox.Text = GlobalsRegistry.Data.SsdeDatabaseName;
                // Sizes are stored as integers, so they are shown as their decimal strings, and
                // ValidatePage parses them back with TryParse.
                dbSizeTextbox.Text = GlobalsRegistry.Data.SsdeDbSize.ToString();
                logSizeTextbox.Text = GlobalsRegistry.Data.SsdeLogSize.ToString();
                ssisPackageTextBox.Text = GlobalsRegistry.Data.SsisTargetPackageName;
                sqlAgentJobTextBox.Text = GlobalsRegistry.Instance.SssaJobName;
                mergeCubesCheckbox.Checked = GlobalsRegistry.Instance.MergeCubes;
                mergeCubesKeepBaseCheckBox.Checked = GlobalsRegistry.Instance.MergeCubesKeepBase;
                incrementalCheckBox.Checked = GlobalsRegistry.Instance.IncrementalUpdate;
            }
        }
        #endregion
        
        /// <summary>
        /// The dialog opens at the current folder when one has been entered; the box changes only
        /// when the user confirms with OK, so cancelling keeps the old path.
        /// </summary>
        protected void PathClick(object sender, EventArgs e) {
            FolderBrowserDialog folder = new FolderBrowserDialog();

            if (dataFolderTextbox.Text != "")
                folder.SelectedPath = dataFolderTextbox.Text;

            if (folder.ShowDialog() == DialogResult.OK) { 
                dataFolderTextbox.Text = folder.SelectedPath;
                
            }
            
        }

        /// <summary>
        /// These cached strings are filled by InitializeUI and reused when building warning
        /// messages; ValidateASServiceAccount replaces logonAccountWarning with a version that has
        /// the account name filled in.
        /// </summary>
        private string warningHeader = "";
        private string cubeWarning = "";
        private string databaseWarning = "";
        private string ssisWarning = "";
        private string agentWarning = "";
        private string logonAccountWarning = "";
        private string logonAccountWarningHeading = "";

        /// <summary>
        /// Runs on every keystroke, so the existence check and the message update happen once per
        /// change to the text.
        /// </summary>
        private void cubeDatabaseTextbox_TextChanged(object sender, EventArgs e)
        {
            TextBox textBox = (TextBox)sender;

            ValidateCube(textBox);
        }

        /// <summary>
        /// The message is stored under this page's Parent.Name together with the resource key, and
        /// the same pair is used to remove it. That lets repeated calls switch the warning on and
        /// off as the name changes between an existing cube and a new one.
        /// </summary>
        private void ValidateCube(TextBox textBox)
        {
            if (EnvironmentRegistry.Instance.ExistsCube(textBox.Text))
            {
                cubeWarningImage.Visible = true;
                UIMessageRepository.Instance.AddMessage(new UIMessage(warningHeader, cubeWarning, UIMessageType.Warning, Parent.Text, Parent.Name,"warningCubeElementAlreadyExistText"));
            }
            else
            {
                cubeWarningImage.Visible = false;
                UIMessageRepository.Instance.RemoveMessage(Parent.Name, "warningCubeElementAlreadyExistText");
            }
        }

        private void relationalDatabaseTextBox_TextChanged(object sender, EventArgs e)
        {
            TextBox textBox = (TextBox)sender;

            ValidateDatabase(textBox);
        }

        /// <summary>
        /// Works the same way as the cube check, but asks whether a relational database with this
        /// name exists and uses the database warning key.
        /// </summary>
        private void ValidateDatabase(TextBox textBox)
        {
            if (EnvironmentRegistry.Instance.ExistsDatabase(textBox.Text))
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
            TextBox textBox = (TextBox)sender;

            ValidateSsis(textBox);
        }

        /// <summary>
        /// Works the same way as the cube check, asking whether an integration package with this
        /// name exists and using the package warning key.
        /// </summary>
        private void ValidateSsis(TextBox textBox)
        {
            if (EnvironmentRegistry.Instance.ExistsSsisPackage(textBox.Text))
            {
                ssisWarningImage.Visible = true;
                UIMessageRepository.Instance.AddMessage(new UIMessage(warningHeader, ssisWarning, UIMessageType.Warning, Parent.Text, Parent.Name, "warningSsisElementAlreadyExistText"));
            }
            else
            {
                ssisWarningImage.Visible = false;
                UIMessageRepository.Instance.RemoveMessage(Parent.Name, "warningSsisElementAlreadyExistText");
            }
        }

        private void sqlAgentJobTextBox_TextChanged(object sender, EventArgs e)
        {
            TextBox textBox = (TextBox)sender;

            ValidateAgent(textBox);
        }

        /// <summary>
        /// Works the same way as the cube check, asking whether a scheduled agent job with this
        /// name exists and using the agent job warning key.
        /// </summary>
        private void ValidateAgent(TextBox textBox)
        {
            if (EnvironmentRegistry.Instance.ExistsAgentJob(textBox.Text))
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
        /// Any Analysis Services logon account other than "LocalSystem" adds a security warning,
        /// with the account name put into the translated text through string.Format. The message is
        /// added and removed under the page name "noPage" rather than this page's name.
        /// </summary>
        private void ValidateASServiceAccount()
        {
            string account = GlobalsRegistry.Instance.GetASLogonAccount();
            if (account != "LocalSystem")
            {
                logonAccountWarning = string.Format(Translator.TranslateUI("warningASServiceLogonAccount", new LangContext[1]), account);
                UIMessageRepository.Instance.AddMessage(new UIMessage(logonAccountWarning, logonAccountWarning, UIMessageType.Warning, logonAccountWarningHeading, "noPage", "warningASServiceLogonAccount"));
            }
            else
            {
                UIMessageRepository.Instance.RemoveMessage("noPage", "warningASServiceLogonAccount");
            }
        }

        /// <summary>
        /// The service account check and all four name checks run again first, so the returned list
        /// matches the current box contents even if no text has changed since the page loaded.
        /// </summary>
        public List<UIMessage> GenerateUIMessages()
        {
            ValidateASServiceAccount();
            ValidateCube(cubeDatabaseTextbox);
            ValidateDatabase(relationalDatabaseTextBox);
            ValidateSsis(ssisPackageTextBox);
            ValidateAgent(sqlAgentJobTextBox);
            return UIMessageRepository.Instance.GetMessages(Parent.Name);
        }

        private void AdvancedDatabaseControl_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Keeping base cubes only makes sense while merging, so unchecking merge also clears
        /// keep-base; checking merge leaves keep-base as the user last set it.
        /// </summary>
        private void mergeCubesCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            if (!this.mergeCubesCheckbox.Checked)
            {
                this.mergeCubesKeepBaseCheckBox.Checked = false;
            }
        }
    }
}
