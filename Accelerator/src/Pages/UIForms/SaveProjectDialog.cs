/*
 * Shows a modal dialog that asks for a project name and a folder, then combines them into the path
 * of an .xml project file exposed in FileName. The constructor fills both fields from an existing
 * path, or else from a default Projects folder under the suite's data directory, creating that
 * folder if needed. The location box is disabled, so the folder changes only through the browse
 * button. Saving checks that the folder exists and the name is not empty, and asks before
 * overwriting a file. The checkbox state is read back as a ProjectSaveOptions value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using Accelerator.Pages.PageControls;
using Accelerator.Properties;
using Accelerator.Registry;
using Accelerator.MELMETIX_Settings;

namespace Accelerator.Pages.UIForms
{
    /// <summary>
    /// Dialog to ask file name + location for the project.
    /// </summary>
    public class SaveProjectDialog : Form
    {
        /// <summary>
        /// Full path including the ".xml" extension; assigned only on the path that closes the
        /// dialog with OK, so after Cancel it keeps its earlier value, which starts as null.
        /// </summary>
        public string FileName;
        /// <summary>
        /// Container that Dispose releases when it is not null; the controls declared below are
        /// released through the form's own disposal as its children.
        /// </summary>
        private IContainer components;

        #region Designer form code

        private BottomButtonPanel bottomButtonPanel1;
        private Button saveButton;
        private Button cancelButton;
        private Label projectNameLabel;
        private Label fileLocationLabel;
        private TextBox projectNameTextbox;
        private TextBox locationTextbox;
        private Button browseLocationButton;
        private GroupBox projectOptionsGroupBox;
        private CheckBox includeSolutionInfoCheckBox;
        private Label includeSolutionInfoLabel;

        #endregion Designer form code

        /// <summary>
        /// Set if the user has chosen to include specific solution info on save.
        /// </summary>
        public ProjectSaveOptions SaveOptions
        {
            get
            {
                // Unchecked maps to General and checked maps to Specific, the reverse of the
                // mapping the constructor applies when it sets the box.
                if (includeSolutionInfoCheckBox.Checked == false)
                {
                    return ProjectSaveOptions.General;
                }
                else
                {
                    return ProjectSaveOptions.Specific;
                }
            }
        }

        /// <summary>
        /// InitializeComponent has to run first, because every later line in the constructor sets
        /// properties on controls that it creates.
        /// </summary>
        public SaveProjectDialog(string fullFileName, ProjectSaveOptions saveOptions)
        {
            InitializeComponent();

            // Child controls that do not set a font of their own take this one.
            this.Font = UIRegistry.MainFont;

            // The designer texts are the translation keys themselves, so a control left out of
            // this list would show its raw key. The browse button is not translated and keeps its
            // literal "..." text.
            this.Text = Translator.TranslateUI("projectSaveButton", new LangContext[1]);
            this.saveButton.Text = Translator.TranslateUI("save", new LangContext[1]);
            this.cancelButton.Text = Translator.TranslateUI("cancel", new LangContext[1]);
            this.projectNameLabel.Text = Translator.TranslateUI("projectName", new LangContext[1]);
            this.fileLocationLabel.Text = Translator.TranslateUI("fileLocation", new LangContext[1]);
            this.includeSolutionInfoCheckBox.Text = Translator.TranslateUI("projectIncludeSpecificOptions", new LangContext[1]);
            this.includeSolutionInfoLabel.Text = Translator.TranslateUI("projectIncludeSpecificOptionsExplanation", new LangContext[1]);
            this.projectOptionsGroupBox.Text = Translator.TranslateUI("projectOptions", new LangContext[1]);

            // The designer starts the box checked; this line replaces that with the caller's
            // option.
            this.includeSolutionInfoCheckBox.Checked = (saveOptions == ProjectSaveOptions.Specific);

            // For "D:\Data\Sales.xml" the folder becomes "D:\Data" and the name "Sales"; the
            // extension is dropped, and saving always adds ".xml" again.
            if (string.IsNullOrEmpty(fullFileName) == false)
            {
                // A path with no folder part, such as "Sales.xml", gives an empty location.
                // Directory.Exists then reports false for it, so Save is refused until a folder is
                // browsed to. Only the last extension is removed, so "Q1.Sales.xml" gives the name
                // "Q1.Sales".
                this.locationTextbox.Text = Path.GetDirectoryName(fullFileName);
                this.projectNameTextbox.Text = Path.GetFileNameWithoutExtension(fullFileName);
            }
            else
            {
                // For a data directory "D:\Srv\Data" this gives "D:\Srv\BIA", and the default
                // location becomes "D:\Srv\BIA\Projects".
                string biaFolder = MELMETIXSuiteSettings.Instance.ANTServerDataDirectory.Parent.FullName + "\\BIA";
                // Directory.CreateDirectory also makes any missing parent folders. An exception
                // here, for example from lacking rights, leaves the constructor, so the dialog is
                // never built.
                if (Directory.Exists(biaFolder) == false)
                {
                    Directory.CreateDirectory(biaFolder);
                }

                // Built by plain concatenation with a backslash, so the result is a Windows-style
                // path.
                string projectDirectory = biaFolder + "\\Projects";

                if (Directory.Exists(projectDirectory) == false)
                {
                    Directory.CreateDirectory(projectDirectory);
                }

                this.locationTextbox.Text = projectDirectory;
                // With an empty name, Save shows the enterFileName error until the user types one.
                // Only an exactly empty name is refused, so a name made of spaces passes.
                this.projectNameTextbox.Text = "";
            }
        }

        /// <summary>
        /// Setting DialogResult on a form shown with ShowDialog closes it and makes that call
        /// return the value. FileName is assigned just before, so the caller can read it once
        /// ShowDialog returns OK.
        /// </summary>
        private void saveButton_Click(object sender, EventArgs e)
        {
            bool validated = true;
            // The folder is checked again because it may have been removed since it was filled in
            // or browsed to. Only the first failing check shows a message.
            if (Directory.Exists(locationTextbox.Text) == false)
            {
                validated = false;
                MessageBox.Show(Translator.TranslateUI("directoryDoesNotExist", new LangContext[1]),
                                Translator.TranslateUI("error", new LangContext[1]), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            else if (projectNameTextbox.Text == "")
            {
                validated = false;
                MessageBox.Show(Translator.TranslateUI("enterFileName", new LangContext[1]), Translator.TranslateUI("error", new LangContext[1]),
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Reached only when both checks passed. The name is used as typed and ".xml" is always
            // appended, so a typed "Sales.xml" becomes "Sales.xml.xml".
            if (validated == true)
            {
                // "D:\Srv\BIA\Projects" with the name "Sales" gives
                // "D:\Srv\BIA\Projects\Sales.xml".
                var trySaveFile = Path.Combine(locationTextbox.Text, projectNameTextbox.Text + ".xml");

                if (File.Exists(trySaveFile))
                {
                    DialogResult result = MessageBox.Show(
                                                              Translator.TranslateUI(
                                                                                     "fileAlreadyExistsConfirmOverwrite", new LangContext[1]),
                                                              "", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                    // Answering No leaves the dialog open with FileName unchanged, so the user can
                    // enter another name.
                    if (DialogResult.Yes == result)
                    {
                        FileName = trySaveFile;
                        this.DialogResult = DialogResult.OK;
                    }
                }
                else
                {
                    FileName = trySaveFile;
                    this.DialogResult = DialogResult.OK;
                }
            }
        }

        /// <summary>
        /// Closes the dialog with Cancel. FileName keeps whatever it held before, and SaveOptions
        /// still reflects the checkbox.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            base.DialogResult = DialogResult.Cancel;
        }

        private void browseLocationButton_Click(object sender, EventArgs e)
        {
            // The using block disposes the folder browser after each use, so every click makes a
            // fresh one.
            using (var fbd = new FolderBrowserDialog())
            {
                // The browser starts in the current folder only when that folder still exists, and
                // cancelling it keeps the old location.
                if (Directory.Exists(locationTextbox.Text))
                {
                    fbd.SelectedPath = locationTextbox.Text;
                }

                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    this.locationTextbox.Text = fbd.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Releases components only on an explicit Dispose, when disposing is true. base.Dispose
        /// then releases the form and the controls added to it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places the controls at fixed positions, and the equal MinimumSize and MaximumSize of 567
        /// by 260 keep the form from being resized. The checkbox starts checked here until the
        /// constructor overwrites it. Inside the button panel the cancel button has TabIndex 18 and
        /// Save has 19, so Tab reaches Cancel first.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SaveProjectDialog));
            this.projectNameLabel = new System.Windows.Forms.Label();
            this.fileLocationLabel = new System.Windows.Forms.Label();
            this.projectNameTextbox = new System.Windows.Forms.TextBox();
            this.locationTextbox = new System.Windows.Forms.TextBox();
            this.browseLocationButton = new System.Windows.Forms.Button();
            this.projectOptionsGroupBox = new System.Windows.Forms.GroupBox();
            this.includeSolutionInfoLabel = new System.Windows.Forms.Label();
            this.includeSolutionInfoCheckBox = new System.Windows.Forms.CheckBox();
            this.bottomButtonPanel1 = new Accelerator.Pages.PageControls.BottomButtonPanel();
            this.saveButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.projectOptionsGroupBox.SuspendLayout();
            this.bottomButtonPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // projectNameLabel
            // 
            this.projectNameLabel.AutoSize = true;
            this.projectNameLabel.Location = new System.Drawing.Point(12, 16);
            this.projectNameLabel.Name = "projectNameLabel";
            this.projectNameLabel.Size = new System.Drawing.Size(67, 13);
            this.projectNameLabel.TabIndex = 12;
            this.projectNameLabel.Text = "projectName";
            // 
            // fileLocationLabel
            // 
            this.fileLocationLabel.AutoSize = true;
            this.fileLocationLabel.Location = new System.Drawing.Point(12, 43);
            this.fileLocationLabel.Name = "fileLocationLabel";
            this.fileLocationLabel.Size = new System.Drawing.Size(61, 13);
            this.fileLocationLabel.TabIndex = 13;
            this.fileLocationLabel.Text = "fileLocation";
            // 
            // projectNameTextbox
            // 
            this.projectNameTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.projectNameTextbox.Location = new System.Drawing.Point(160, 13);
            this.projectNameTextbox.Name = "projectNameTextbox";
            this.projectNameTextbox.Size = new System.Drawing.Size(379, 20);
            this.projectNameTextbox.TabIndex = 14;
            // 
            // locationTextbox
            // 
            this.locationTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.locationTextbox.Enabled = false;
            this.locationTextbox.Location = new System.Drawing.Point(160, 39);
            this.locationTextbox.Name = "locationTextbox";
            this.locationTextbox.Size = new System.Drawing.Size(351, 20);
            this.locationTextbox.TabIndex = 15;
            // 
            // browseLocationButton
            // 
            this.browseLocationButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.browseLocationButton.Location = new System.Drawing.Point(515, 39);
            this.browseLocationButton.Name = "browseLocationButton";
            this.browseLocationButton.Size = new System.Drawing.Size(24, 21);
            this.browseLocationButton.TabIndex = 16;
            this.browseLocationButton.Text = "...";
            this.browseLocationButton.UseVisualStyleBackColor = false;
            this.browseLocationButton.Click += new System.EventHandler(this.browseLocationButton_Click);
            // 
            // projectOptionsGroupBox
            // 
            this.projectOptionsGroupBox.Controls.Add(this.includeSolutionInfoLabel);
            this.projectOptionsGroupBox.Controls.Add(this.includeSolutionInfoCheckBox);
            this.projectOptionsGroupBox.Location = new System.Drawing.Point(15, 65);
            this.projectOptionsGroupBox.Name = "projectOptionsGroupBox";
            this.projectOptionsGroupBox.Size = new System.Drawing.Size(524, 105);
            this.projectOptionsGroupBox.TabIndex = 17;
            this.projectOptionsGroupBox.TabStop = false;
            this.projectOptionsGroupBox.Text = "projectOptions";
            // 
            // includeSolutionInfoLabel
            // 
            this.includeSolutionInfoLabel.AutoEllipsis = true;
            this.includeSolutionInfoLabel.ForeColor = System.Drawing.Color.DarkGray;
            this.includeSolutionInfoLabel.Location = new System.Drawing.Point(25, 40);
            this.includeSolutionInfoLabel.Name = "includeSolutionInfoLabel";
            this.includeSolutionInfoLabel.Size = new System.Drawing.Size(469, 41);
            this.includeSolutionInfoLabel.TabIndex = 1;
            this.includeSolutionInfoLabel.Text = "label1";
            // 
            // includeSolutionInfoCheckBox
            // 
            this.includeSolutionInfoCheckBox.Checked = true;
            this.includeSolutionInfoCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.includeSolutionInfoCheckBox.Location = new System.Drawing.Point(7, 20);
            this.includeSolutionInfoCheckBox.Name = "includeSolutionInfoCheckBox";
            this.includeSolutionInfoCheckBox.Size = new System.Drawing.Size(511, 17);
            this.includeSolutionInfoCheckBox.TabIndex = 0;
            this.includeSolutionInfoCheckBox.Text = "includeSolutionInfo";
            this.includeSolutionInfoCheckBox.UseVisualStyleBackColor = true;
            // 
            // bottomButtonPanel1
            // 
            this.bottomButtonPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.bottomButtonPanel1.Controls.Add(this.saveButton);
            this.bottomButtonPanel1.Controls.Add(this.cancelButton);
            this.bottomButtonPanel1.Location = new System.Drawing.Point(0, 186);
            this.bottomButtonPanel1.Name = "bottomButtonPanel1";
            this.bottomButtonPanel1.Size = new System.Drawing.Size(551, 36);
            this.bottomButtonPanel1.TabIndex = 7;
            // 
            // saveButton
            // 
            this.saveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.saveButton.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.saveButton.Location = new System.Drawing.Point(375, 7);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(81, 23);
            this.saveButton.TabIndex = 19;
            this.saveButton.Text = "save";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.BackColor = System.Drawing.Color.White;
            this.cancelButton.Location = new System.Drawing.Point(462, 7);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(81, 23);
            this.cancelButton.TabIndex = 18;
            this.cancelButton.Text = "cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // SaveProjectDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(551, 222);
            this.Controls.Add(this.projectOptionsGroupBox);
            this.Controls.Add(this.browseLocationButton);
            this.Controls.Add(this.locationTextbox);
            this.Controls.Add(this.projectNameTextbox);
            this.Controls.Add(this.fileLocationLabel);
            this.Controls.Add(this.projectNameLabel);
            this.Controls.Add(this.bottomButtonPanel1);
            this.Icon = Resources.AcceleratorIcon;
            this.MaximumSize = new System.Drawing.Size(567, 260);
            this.MinimumSize = new System.Drawing.Size(567, 260);
            this.Name = "SaveProjectDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "SaveProjectDialog";
            this.projectOptionsGroupBox.ResumeLayout(false);
            this.bottomButtonPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
