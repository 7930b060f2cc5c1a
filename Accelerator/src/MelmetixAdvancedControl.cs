/*
 * Backs a wizard settings page that loads saved choices from GlobalsRegistry, lets the user change
 * them, and writes them back when the page is validated. InitializeUI must run first: it sets the
 * warning texts that the warning messages and tooltips use later. InitializeData then restores the
 * stored values, enables the connection choices by license, and in demo mode fills the name box
 * from Accelerator.xml. The CheckedChanged handlers keep the dependent check boxes consistent and
 * refresh warnings in UIMessageRepository. ValidatePage checks the name, shows any error and saves
 * every value, whether or not the check passed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Accelerator.MELMETIX_Settings;
using Accelerator.Registry;
using Accelerator.Pages.UIMessaging;
using Accelerator.Pages.Advanced;

namespace Accelerator
{
    public class MelmetixAdvancedControl : System.Windows.Forms.UserControl, IAdvancedPage
    {
        private System.ComponentModel.IContainer components;
        private TextBox nameTextBox;
        private Label connectionNameLabel;
        private RadioButton deleteAllConnections;
        private RadioButton createNewRadioButton;
        private GroupBox connectionsGroupBox;
        private GroupBox analysisGroupBox;
        private CheckBox removeCheckBox;
        private CheckBox overwriteCheckBox;
        private CheckBox installCheckBox;
        private CheckBox installInFolderCheckBox;
        private PictureBox deleteAllImage;
        private PictureBox removeAllImage;
        private ToolTip warningToolTip;
        /// <summary>
        /// The three warning strings stay empty until InitializeUI runs, so warnings raised before
        /// that carry blank text.
        /// </summary>
        private string warningHeader = "";
        private string deleteAllWarning = "";
        private string removeExistingWarning = "";
        private CheckBox installNavigationBarCheckBox;
        private GroupBox backupGroupBox;
        private CheckBox backupCheckBox;
        /// <summary>
        /// Filled only in demo mode, from the connection nodes in Accelerator.xml; it stays empty
        /// otherwise, and the demo-mode branches below test its count.
        /// </summary>
        private List<string> connectionNameList = new List<string>() { };

        public MelmetixAdvancedControl()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Demo mode takes the connection names from the connection entries in Accelerator.xml
            // rather than from the text box; Clear stops a repeated load from adding the names
            // twice.
            if (GlobalsRegistry.DemoMode)
            {
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.Load(CascadingFolder.Instance.GetFile("Accelerator.xml").FullName);
                System.Xml.XmlNodeList connectionNodeList = xmlDoc.SelectNodes("accelerator/connections/connection");
                connectionNameList.Clear();
                foreach (System.Xml.XmlNode xmlNode in connectionNodeList)
                {
                    connectionNameList.Add(xmlNode.Attributes["name"].Value.ToString());
                }
            }
        }

        public void InitializeUI()
        {
            Font = UIRegistry.MainFont;

            warningHeader = Translator.TranslateUI("warningDeleteItemHeading");
            deleteAllWarning = Translator.TranslateUI("warningDeleteAllConnections");
            removeExistingWarning = Translator.TranslateUI("warningRemoveAllExisting");
            warningToolTip.ToolTipTitle = warningHeader;
            warningToolTip.SetToolTip(deleteAllImage, deleteAllWarning);
            warningToolTip.SetToolTip(removeAllImage, removeExistingWarning);

            connectionsGroupBox.Text = Translator.TranslateUI("advSuiteSolutionGroup");
            deleteAllConnections.Text = Translator.TranslateUI("advSuiteSolutionDeleteAllExisting");
            createNewRadioButton.Text = Translator.TranslateUI("advSuiteSolutionCreateNewConnection");
            connectionNameLabel.Text = Translator.TranslateUI("advSuiteSolutionConnectionName");
            analysisGroupBox.Text = Translator.TranslateUI("advSuiteAnalysisGroup");
            installCheckBox.Text = Translator.TranslateUI("advSuiteAnalysisInstallSamples");
            installInFolderCheckBox.Text = Translator.TranslateUI("advSuiteAnalysisInstallSamplesInFolder");
            overwriteCheckBox.Text = Translator.TranslateUI("advSuiteAnalysisOverwrite");
            removeCheckBox.Text = Translator.TranslateUI("advSuiteAnalysisRemoveExisting");
            installNavigationBarCheckBox.Text = Translator.TranslateUI("advSuiteInstallNavBar");
            backupGroupBox.Text = Translator.TranslateUI("advSuiteBackupGroup");
            backupCheckBox.Text = Translator.TranslateUI("advSuiteBackupMELMETIX");
            
            // The page caption is written onto the hosting tab only when the control sits directly
            // in a TabPage.
            if (this.Parent is TabPage)
            {
                this.Parent.Text = Translator.TranslateUI("advMelmetixHeader");
            }
            // For the "BIANAV" version the navigation bar option is always off and locked; the
            // same override is repeated in the handlers that would otherwise turn it back on.
            if (GlobalsRegistry.PlatformIndependentVersionName.ToUpper() == "BIANAV")
            {
                installNavigationBarCheckBox.Enabled = false;
                installNavigationBarCheckBox.Checked = false;
            }
        }

        public string ConnectionName
        {
            get
            {
                return nameTextBox.Text;
            }
            set
            {
                nameTextBox.Text = value;
            }
        }

        /// <summary>
        /// Reads and writes the same check box as RemoveAllExistingAnalysis, so the two properties
        /// always hold the same value.
        /// </summary>
        public bool DeleteAllAnalysis
        {
            get
            {
                return removeCheckBox.Checked;
            }
            set
            {
                removeCheckBox.Checked = value;
            }
        }

        public bool CreateNewConnection
        {
            get
            {
                return createNewRadioButton.Checked;
            }
            set
            {
                createNewRadioButton.Checked = value;
            }
        }

        public bool DeleteAllConnections
        {
            get
            {
                return deleteAllConnections.Checked;
            }
            set
            {
                deleteAllConnections.Checked = value;
            }
        }

        public bool InstallAnalysisAndReports
        {
            get
            {
                return installCheckBox.Checked;
            }
            set
            {
                installCheckBox.Checked = value;
            }
        }

        public bool InstallNavigationBar
        {
            get
            {
                return installNavigationBarCheckBox.Checked;
            }
            set
            {
                installNavigationBarCheckBox.Checked = value;
            }
        }

        public bool BackupMELMETIX
        {
            get
            {
                return backupCheckBox.Checked;
            }
            set
            {
                backupCheckBox.Checked = value;
            }
        }

        public bool InstallAnalysisAndReportsInFolder
        {
            get
            {
                return installInFolderCheckBox.Checked;
            }
            set
            {
                installInFolderCheckBox.Checked = value;
            }
        }

        public bool RemoveAllExistingAnalysis
        {
            get
            {
                return removeCheckBox.Checked;
            }
            set
            {
                removeCheckBox.Checked = value;
            }
        }

        public bool OverwriteExistingAnalysis
        {
            get
            {
                return overwriteCheckBox.Checked;
            }
            set
            {
                overwriteCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// InitializeData sets createNewRadioButton.Enabled again from the license, so a call made
        /// before InitializeData is undone by it.
        /// </summary>
        public void DisableEnterpriseFeatures()
        {
            createNewRadioButton.Enabled = false;
        }

        private void installCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The dependent options can be used only while sample installation is selected; their
            // checked state stays as it was.
            installInFolderCheckBox.Enabled = installCheckBox.Checked;
            overwriteCheckBox.Enabled = installCheckBox.Checked;
            installNavigationBarCheckBox.Enabled = installCheckBox.Checked;
            // Runs after the line above on purpose, so that for "BIANAV" the navigation bar stays
            // disabled even when installation is switched on.
            if (GlobalsRegistry.PlatformIndependentVersionName.ToUpper() == "BIANAV")
            {
                installNavigationBarCheckBox.Enabled = false;
                installNavigationBarCheckBox.Checked = false;
            }
        }

        public bool ValidatePage()
        {
            // Each check runs only if the one before it passed, and each sets warningMessage as it
            // runs, so the message shown is always the one for the check that failed.
            bool result = Validate();
            string warningMessage = "";

            if (result)
            {
                // For example, an empty name fails here, the later checks are skipped, and the
                // message is the no-connection-name text.
                result = ConnectionName != "";
                warningMessage = Translator.TranslateUI("AdvancedNoConnectionName");
            }

            // In demo mode with listed names the box is disabled and holds the comma-joined list,
            // so the character check is skipped.
            if (result && nameTextBox.Enabled)
            {
                result = !GlobalsRegistry.ContainsIllegalChars(ConnectionName);
                warningMessage = Translator.TranslateUI("illegalCharsInPath");
            }

            if (result && createNewRadioButton.Checked)
            {
                // In demo mode every connection name from the file is looked up, and the search
                // stops at the first one that already exists; that name is appended to the error
                // message.
                if (GlobalsRegistry.DemoMode && connectionNameList.Count > 0)
                {
                    foreach (string name in connectionNameList)
                    {
                        if (MELMETIXSuiteSettings.Instance.ExistsConnection(name))
                        {
                            result = false;
                            warningMessage = Translator.TranslateUI("AdvancedConnectionAlreadyExists") + ": " + name;
                            break;
                        }
                    }
                }
                else
                {
                    // Outside demo mode only the typed name is checked against the existing
                    // connections.
                    result = !MELMETIXSuiteSettings.Instance.ExistsConnection(ConnectionName);
                    warningMessage = Translator.TranslateUI("AdvancedConnectionAlreadyExists");
                }
            }

            if (!result)
            {
                MessageBox.Show(warningMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }

            //Save the values in the singelton class
            GlobalsRegistry.Instance.AddNewConnection = CreateNewConnection;
            // These values are stored even when validation failed, so GlobalsRegistry always holds
            // the page's latest state.
            GlobalsRegistry.Instance.DeleteExistingAnalysis = DeleteAllAnalysis;
            GlobalsRegistry.Instance.EMConnectionName = ConnectionName;
            GlobalsRegistry.Instance.InstallSampleAnalysis = InstallAnalysisAndReports;
            GlobalsRegistry.Instance.InstallSampleAnalysisInFolder = InstallAnalysisAndReportsInFolder;
            GlobalsRegistry.Instance.OverwriteExistingAnalysis = OverwriteExistingAnalysis;
            GlobalsRegistry.Instance.InstallNavigationBar = InstallNavigationBar;
            GlobalsRegistry.Instance.BackupMELMETIX = BackupMELMETIX;

            return result;
        }

        public void InitializeData()
        {
            //Retreives the settings stored from previous usage
            CreateNewConnection = GlobalsRegistry.Instance.AddNewConnection;
            // Both radio buttons are set so that the pair matches the stored flag. Setting them
            // fires their CheckedChanged handlers, which change removeCheckBox and its dependents;
            // the assignments that follow overwrite those side effects with the stored values.
            DeleteAllConnections = !GlobalsRegistry.Instance.AddNewConnection;
            DeleteAllAnalysis = GlobalsRegistry.Instance.DeleteExistingAnalysis;
            ConnectionName = GlobalsRegistry.Instance.EMConnectionName;
            InstallAnalysisAndReports = GlobalsRegistry.Instance.InstallSampleAnalysis;
            InstallAnalysisAndReportsInFolder = GlobalsRegistry.Instance.InstallSampleAnalysisInFolder;
            OverwriteExistingAnalysis = GlobalsRegistry.Instance.OverwriteExistingAnalysis;
            InstallNavigationBar = GlobalsRegistry.Instance.InstallNavigationBar;
            BackupMELMETIX = GlobalsRegistry.Instance.BackupMELMETIX;

            // Only enterprise, free-connections or in-memory licenses may choose between the two
            // connection modes; with any other license both choices are locked.
            if (MELMETIXSuiteSettings.Instance.IsEnterpriseLicense() || MELMETIXSuiteSettings.Instance.FreeConnections() || MELMETIXSuiteSettings.Instance.IsInMemoryLicense())
            {
                deleteAllConnections.Enabled = true;
                createNewRadioButton.Enabled = true;
            }
            else
            {
                deleteAllConnections.Enabled = false;
                createNewRadioButton.Enabled = false;
            }

            // A fresh session with a customer license that allows new connections defaults to
            // creating a new connection instead of deleting all of them.
            if (!GlobalsRegistry.Instance.LoadedFromProject)
            {
                //sets the enterprise as default for the individual licences
                if ((MELMETIXSuiteSettings.Instance.IsEnterpriseLicense() || MELMETIXSuiteSettings.Instance.IsInMemoryLicense() || MELMETIXSuiteSettings.Instance.FreeConnections()) && MELMETIXSuiteSettings.Instance.IsCustomerLicense())
                {
                    createNewRadioButton.Checked = true;
                }
            }
            else
            {
                // A loaded project that asked for a new connection under a license that forbids it
                // is switched to delete-all. That switch fires the handlers, which force
                // removeCheckBox on and cascade to its dependents, so the stored settings are
                // applied again afterwards.
                if (GlobalsRegistry.Instance.AddNewConnection && !MELMETIXSuiteSettings.Instance.IsEnterpriseLicense() && !MELMETIXSuiteSettings.Instance.FreeConnections() && !MELMETIXSuiteSettings.Instance.IsInMemoryLicense())
                {
                    //overwrites the connectiontype only for the individual licences
                    deleteAllConnections.Checked = true;
                    DeleteAllAnalysis = GlobalsRegistry.Instance.DeleteExistingAnalysis;
                    ConnectionName = GlobalsRegistry.Instance.EMConnectionName;
                    InstallAnalysisAndReports = GlobalsRegistry.Instance.InstallSampleAnalysis;
                    InstallAnalysisAndReportsInFolder = GlobalsRegistry.Instance.InstallSampleAnalysisInFolder;
                    OverwriteExistingAnalysis = GlobalsRegistry.Instance.OverwriteExistingAnalysis;
                    InstallNavigationBar = GlobalsRegistry.Instance.InstallNavigationBar;
                    BackupMELMETIX = GlobalsRegistry.Instance.BackupMELMETIX;
                }
            }

            // The name box becomes a read-only list of the file's connection names; for example
            // the names A and B give "A, B".
            if (GlobalsRegistry.DemoMode && connectionNameList.Count > 0)
            {
                nameTextBox.Enabled = false;
                string connectionNames = "";
                foreach (string name in connectionNameList)
                {
                    if (connectionNames.Length > 0)
                        connectionNames += ", ";
                    connectionNames += name;
                }
                nameTextBox.Text = connectionNames;
            }
        }

        public List<UIMessage> GenerateUIMessages()
        {
            // Both warnings are refreshed in the repository before it is read, so the returned
            // list matches the current check boxes. Parent must be set because messages are keyed
            // by Parent.Name.
            ValidateDeleteAll();
            ValidateRemoveAllExisting();

            return UIMessageRepository.Instance.GetMessages(Parent.Name);
        }

        private void ValidateDeleteAll()
        {
            // The icon and the repository message are added or removed together under the key
            // "warningDeleteAllConnections" for this page, so the tooltip icon and the message
            // list stay in step.
            if (deleteAllConnections.Checked)
            {
                deleteAllImage.Visible = true;
                UIMessageRepository.Instance.AddMessage(
                    new UIMessage(warningHeader, deleteAllWarning, UIMessageType.Warning,
                    Parent.Text, Parent.Name, "warningDeleteAllConnections"));
            }
            else
            {
                deleteAllImage.Visible = false;
                UIMessageRepository.Instance.RemoveMessage(Parent.Name, "warningDeleteAllConnections");
            }
        }

        private void ValidateRemoveAllExisting()
        {
            // Works the same way as ValidateDeleteAll, but for the remove check box, under the key
            // "warningRemoveAllExisting".
            if (removeCheckBox.Checked)
            {
                removeAllImage.Visible = true;
                UIMessageRepository.Instance.AddMessage(
                    new UIMessage(warningHeader, removeExistingWarning, UIMessageType.Warning,
                    Parent.Text, Parent.Name, "warningRemoveAllExisting"));
            }
            else
            {
                removeAllImage.Visible = false;
                UIMessageRepository.Instance.RemoveMessage(Parent.Name, "warningRemoveAllExisting");
            }
        }

        private void deleteAllConnections_CheckedChanged(object sender, EventArgs e)
        {
            // This runs when the radio button is checked and also when it is unchecked, and both
            // times it turns remove on; checking create-new clears remove again in its own
            // handler.
            removeCheckBox.Checked = true;
            ValidateDeleteAll();
        }

        private void removeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Removing everything pulls the navigation bar and overwrite options along with it and
            // turns off installing into a folder. For example, checking remove gives navigation
            // bar on, overwrite on and in-folder off, and unchecking it gives the reverse.
            installNavigationBarCheckBox.Checked = removeCheckBox.Checked;
            // This check comes after the mirroring line so that "BIANAV" never ends up with the
            // navigation bar checked.
            if (GlobalsRegistry.PlatformIndependentVersionName.ToUpper() == "BIANAV")
            {
                installNavigationBarCheckBox.Checked = false;
            }
            overwriteCheckBox.Checked = removeCheckBox.Checked;
            installInFolderCheckBox.Checked = !removeCheckBox.Checked;
            ValidateRemoveAllExisting();
        }

        private void createNewRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // The delete-all warning is refreshed before remove is changed; changing remove fires
            // its own handler, which refreshes the remove warning.
            ValidateDeleteAll();

            if (createNewRadioButton.Checked)
            {
                removeCheckBox.Checked = false;
            }

            ValidateRemoveAllExisting();
        }

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			// The component container owns the warning tooltip, so it is disposed only on an
			// explicit Dispose and not during finalization.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.connectionNameLabel = new System.Windows.Forms.Label();
            this.deleteAllConnections = new System.Windows.Forms.RadioButton();
            this.createNewRadioButton = new System.Windows.Forms.RadioButton();
            this.connectionsGroupBox = new System.Windows.Forms.GroupBox();
            this.deleteAllImage = new System.Windows.Forms.PictureBox();
            this.analysisGroupBox = new System.Windows.Forms.GroupBox();
            this.installNavigationBarCheckBox = new System.Windows.Forms.CheckBox();
            this.removeAllImage = new System.Windows.Forms.PictureBox();
            this.removeCheckBox = new System.Windows.Forms.CheckBox();
            this.overwriteCheckBox = new System.Windows.Forms.CheckBox();
            this.installCheckBox = new System.Windows.Forms.CheckBox();
            this.installInFolderCheckBox = new System.Windows.Forms.CheckBox();
            this.warningToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.backupGroupBox = new System.Windows.Forms.GroupBox();
            this.backupCheckBox = new System.Windows.Forms.CheckBox();
            this.connectionsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.deleteAllImage)).BeginInit();
            this.analysisGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.removeAllImage)).BeginInit();
            this.backupGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // nameTextBox
            // 
            this.nameTextBox.Location = new System.Drawing.Point(240, 68);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new System.Drawing.Size(176, 20);
            this.nameTextBox.TabIndex = 3;
            this.nameTextBox.Text = "Analysis";
            // 
            // connectionNameLabel
            // 
            this.connectionNameLabel.AutoSize = true;
            this.connectionNameLabel.Location = new System.Drawing.Point(50, 70);
            this.connectionNameLabel.Name = "connectionNameLabel";
            this.connectionNameLabel.Size = new System.Drawing.Size(95, 13);
            this.connectionNameLabel.TabIndex = 2;
            this.connectionNameLabel.Text = "Connection Name:";
            // 
            // deleteAllConnections
            // 
            this.deleteAllConnections.AutoSize = true;
            this.deleteAllConnections.Checked = true;
            this.deleteAllConnections.Location = new System.Drawing.Point(35, 19);
            this.deleteAllConnections.Name = "deleteAllConnections";
            this.deleteAllConnections.Size = new System.Drawing.Size(168, 17);
            this.deleteAllConnections.TabIndex = 0;
            this.deleteAllConnections.TabStop = true;
            this.deleteAllConnections.Text = "Delete all existing connections";
            this.deleteAllConnections.UseVisualStyleBackColor = true;
            this.deleteAllConnections.CheckedChanged += new System.EventHandler(this.deleteAllConnections_CheckedChanged);
            // 
            // createNewRadioButton
            // 
            this.createNewRadioButton.AutoSize = true;
            this.createNewRadioButton.Location = new System.Drawing.Point(35, 43);
            this.createNewRadioButton.Name = "createNewRadioButton";
            this.createNewRadioButton.Size = new System.Drawing.Size(136, 17);
            this.createNewRadioButton.TabIndex = 1;
            this.createNewRadioButton.Text = "Create new Connection";
            this.createNewRadioButton.UseVisualStyleBackColor = true;
            this.createNewRadioButton.CheckedChanged += new System.EventHandler(this.createNewRadioButton_CheckedChanged);
            // 
            // connectionsGroupBox
            // 
            this.connectionsGroupBox.Controls.Add(this.deleteAllImage);
            this.connectionsGroupBox.Controls.Add(this.nameTextBox);
            this.connectionsGroupBox.Controls.Add(this.connectionNameLabel);
            this.connectionsGroupBox.Controls.Add(this.createNewRadioButton);
            this.connectionsGroupBox.Controls.Add(this.deleteAllConnections);
            this.connectionsGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.connectionsGroupBox.Location = new System.Drawing.Point(20, 15);
            this.connectionsGroupBox.Name = "connectionsGroupBox";
            this.connectionsGroupBox.Size = new System.Drawing.Size(547, 102);
            this.connectionsGroupBox.TabIndex = 2;
            this.connectionsGroupBox.TabStop = false;
            this.connectionsGroupBox.Text = "Solution Settings";
            // 
            // deleteAllImage
            // 
            this.deleteAllImage.Image = global::Accelerator.Properties.Resources.error;
            this.deleteAllImage.Location = new System.Drawing.Point(13, 19);
            this.deleteAllImage.Name = "deleteAllImage";
            this.deleteAllImage.Size = new System.Drawing.Size(16, 16);
            this.deleteAllImage.TabIndex = 4;
            this.deleteAllImage.TabStop = false;
            // 
            // analysisGroupBox
            // 
            this.analysisGroupBox.Controls.Add(this.installNavigationBarCheckBox);
            this.analysisGroupBox.Controls.Add(this.removeAllImage);
            this.analysisGroupBox.Controls.Add(this.removeCheckBox);
            this.analysisGroupBox.Controls.Add(this.overwriteCheckBox);
            this.analysisGroupBox.Controls.Add(this.installCheckBox);
            this.analysisGroupBox.Controls.Add(this.installInFolderCheckBox);
            this.analysisGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.analysisGroupBox.Location = new System.Drawing.Point(20, 117);
            this.analysisGroupBox.Margin = new System.Windows.Forms.Padding(3, 150, 3, 3);
            this.analysisGroupBox.Name = "analysisGroupBox";
            this.analysisGroupBox.Size = new System.Drawing.Size(547, 156);
            this.analysisGroupBox.TabIndex = 7;
            this.analysisGroupBox.TabStop = false;
            this.analysisGroupBox.Text = "Analysis and Reports";
            // 
            // installNavigationBarCheckBox
            // 
            this.installNavigationBarCheckBox.AutoSize = true;
            this.installNavigationBarCheckBox.Checked = true;
            this.installNavigationBarCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.installNavigationBarCheckBox.Location = new System.Drawing.Point(63, 100);
            this.installNavigationBarCheckBox.Name = "installNavigationBarCheckBox";
            this.installNavigationBarCheckBox.Size = new System.Drawing.Size(126, 17);
            this.installNavigationBarCheckBox.TabIndex = 6;
            this.installNavigationBarCheckBox.Text = "Install Navigation Bar";
            this.installNavigationBarCheckBox.UseVisualStyleBackColor = true;
            // 
            // removeAllImage
            // 
            this.removeAllImage.Image = global::Accelerator.Properties.Resources.error;
            this.removeAllImage.Location = new System.Drawing.Point(13, 23);
            this.removeAllImage.Name = "removeAllImage";
            this.removeAllImage.Size = new System.Drawing.Size(16, 16);
            this.removeAllImage.TabIndex = 5;
            this.removeAllImage.TabStop = false;
            // 
            // removeCheckBox
            // 
            this.removeCheckBox.AutoSize = true;
            this.removeCheckBox.Checked = true;
            this.removeCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.removeCheckBox.Location = new System.Drawing.Point(35, 24);
            this.removeCheckBox.Name = "removeCheckBox";
            this.removeCheckBox.Size = new System.Drawing.Size(219, 17);
            this.removeCheckBox.TabIndex = 2;
            this.removeCheckBox.Text = "Remove all existing Analysis and Reports";
            this.removeCheckBox.UseVisualStyleBackColor = true;
            this.removeCheckBox.CheckedChanged += new System.EventHandler(this.removeCheckBox_CheckedChanged);
            // 
            // overwriteCheckBox
            // 
            this.overwriteCheckBox.AutoSize = true;
            this.overwriteCheckBox.Checked = true;
            this.overwriteCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.overwriteCheckBox.Location = new System.Drawing.Point(63, 123);
            this.overwriteCheckBox.Name = "overwriteCheckBox";
            this.overwriteCheckBox.Size = new System.Drawing.Size(211, 17);
            this.overwriteCheckBox.TabIndex = 1;
            this.overwriteCheckBox.Text = "Overwrite if duplicates are encountered";
            this.overwriteCheckBox.UseVisualStyleBackColor = true;
            // 
            // installCheckBox
            // 
            this.installCheckBox.AutoSize = true;
            this.installCheckBox.Checked = true;
            this.installCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.installCheckBox.Location = new System.Drawing.Point(35, 51);
            this.installCheckBox.Name = "installCheckBox";
            this.installCheckBox.Size = new System.Drawing.Size(191, 17);
            this.installCheckBox.TabIndex = 0;
            this.installCheckBox.Text = "Install Analysis and Report samples";
            this.installCheckBox.UseVisualStyleBackColor = true;
            this.installCheckBox.CheckedChanged += new System.EventHandler(this.installCheckBox_CheckedChanged);
            // 
            // installInFolderCheckBox
            // 
            this.installInFolderCheckBox.AutoSize = true;
            this.installInFolderCheckBox.Location = new System.Drawing.Point(63, 77);
            this.installInFolderCheckBox.Name = "installInFolderCheckBox";
            this.installInFolderCheckBox.Size = new System.Drawing.Size(231, 17);
            this.installInFolderCheckBox.TabIndex = 0;
            this.installInFolderCheckBox.Text = "Install Analysis and Report samples in folder";
            this.installInFolderCheckBox.UseVisualStyleBackColor = true;
            // 
            // warningToolTip
            // 
            this.warningToolTip.ToolTipTitle = "A cube with this name exist";
            // 
            // backupGroupBox
            // 
            this.backupGroupBox.Controls.Add(this.backupCheckBox);
            this.backupGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.backupGroupBox.Location = new System.Drawing.Point(20, 273);
            this.backupGroupBox.Margin = new System.Windows.Forms.Padding(3, 150, 3, 3);
            this.backupGroupBox.Name = "backupGroupBox";
            this.backupGroupBox.Size = new System.Drawing.Size(547, 56);
            this.backupGroupBox.TabIndex = 8;
            this.backupGroupBox.TabStop = false;
            this.backupGroupBox.Text = "Backup";
            // 
            // backupCheckBox
            // 
            this.backupCheckBox.AutoSize = true;
            this.backupCheckBox.Checked = true;
            this.backupCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.backupCheckBox.Location = new System.Drawing.Point(35, 24);
            this.backupCheckBox.Name = "backupCheckBox";
            this.backupCheckBox.Size = new System.Drawing.Size(268, 17);
            this.backupCheckBox.TabIndex = 2;
            this.backupCheckBox.Text = "Backup existing MELMETIX solution before installation";
            this.backupCheckBox.UseVisualStyleBackColor = true;
            // 
            // MelmetixAdvancedControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.backupGroupBox);
            this.Controls.Add(this.analysisGroupBox);
            this.Controls.Add(this.connectionsGroupBox);
            this.Name = "MelmetixAdvancedControl";
            this.Padding = new System.Windows.Forms.Padding(20, 15, 20, 0);
            this.Size = new System.Drawing.Size(587, 350);
            this.connectionsGroupBox.ResumeLayout(false);
            this.connectionsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.deleteAllImage)).EndInit();
            this.analysisGroupBox.ResumeLayout(false);
            this.analysisGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.removeAllImage)).EndInit();
            this.backupGroupBox.ResumeLayout(false);
            this.backupGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }
		#endregion
    }
}
