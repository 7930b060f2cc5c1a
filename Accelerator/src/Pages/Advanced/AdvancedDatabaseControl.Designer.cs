namespace Accelerator.Pages.Advanced
{
    partial class AdvancedDatabaseControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cubeDatabaseLabel = new System.Windows.Forms.Label();
            this.relationalDatabaseLabel = new System.Windows.Forms.Label();
            this.dbSizeLabel = new System.Windows.Forms.Label();
            this.logSizeLabel = new System.Windows.Forms.Label();
            this.dataFolderLabel = new System.Windows.Forms.Label();
            this.ssisPackageLabel = new System.Windows.Forms.Label();
            this.sqlAgentLabel = new System.Windows.Forms.Label();
            this.cubeDatabaseTextbox = new System.Windows.Forms.TextBox();
            this.relationalDatabaseTextBox = new System.Windows.Forms.TextBox();
            this.dbSizeTextbox = new System.Windows.Forms.TextBox();
            this.logSizeTextbox = new System.Windows.Forms.TextBox();
            this.dataFolderTextbox = new System.Windows.Forms.TextBox();
            this.ssisPackageTextBox = new System.Windows.Forms.TextBox();
            this.sqlAgentJobTextBox = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.enable32BitCheckBox = new System.Windows.Forms.CheckBox();
            this.cubeWarningImage = new System.Windows.Forms.PictureBox();
            this.databaseWarningImage = new System.Windows.Forms.PictureBox();
            this.ssisWarningImage = new System.Windows.Forms.PictureBox();
            this.agentWarningImage = new System.Windows.Forms.PictureBox();
            this.warningToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.mergeCubesCheckbox = new System.Windows.Forms.CheckBox();
            this.databaseNamingGroupBox = new System.Windows.Forms.GroupBox();
            this.concurrentTransfersDefaultLabel = new System.Windows.Forms.Label();
            this.concurrentTransfersTextbox = new System.Windows.Forms.TextBox();
            this.concurrentTransfersLabel = new System.Windows.Forms.Label();
            this.mergeCubesLabel = new System.Windows.Forms.Label();
            this.enable32BitLabel = new System.Windows.Forms.Label();
            this.agentGroupBox = new System.Windows.Forms.GroupBox();
            this.ssisSettingsGroupBox = new System.Windows.Forms.GroupBox();
            this.incrementalCheckBox = new System.Windows.Forms.CheckBox();
            this.incrementalLabel = new System.Windows.Forms.Label();
            this.cubeSettingsGroupbox = new System.Windows.Forms.GroupBox();
            this.mergeCubesKeepBaseLabel = new System.Windows.Forms.Label();
            this.mergeCubesKeepBaseCheckBox = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.cubeWarningImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.databaseWarningImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ssisWarningImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.agentWarningImage)).BeginInit();
            this.databaseNamingGroupBox.SuspendLayout();
            this.agentGroupBox.SuspendLayout();
            this.ssisSettingsGroupBox.SuspendLayout();
            this.cubeSettingsGroupbox.SuspendLayout();
            this.SuspendLayout();
            // 
            // cubeDatabaseLabel
            // 
            this.cubeDatabaseLabel.AutoSize = true;
            this.cubeDatabaseLabel.Location = new System.Drawing.Point(24, 22);
            this.cubeDatabaseLabel.Name = "cubeDatabaseLabel";
            this.cubeDatabaseLabel.Size = new System.Drawing.Size(81, 13);
            this.cubeDatabaseLabel.TabIndex = 0;
            this.cubeDatabaseLabel.Text = "Cube Database";
            // 
            // relationalDatabaseLabel
            // 
            this.relationalDatabaseLabel.AutoSize = true;
            this.relationalDatabaseLabel.Location = new System.Drawing.Point(24, 22);
            this.relationalDatabaseLabel.Name = "relationalDatabaseLabel";
            this.relationalDatabaseLabel.Size = new System.Drawing.Size(103, 13);
            this.relationalDatabaseLabel.TabIndex = 1;
            this.relationalDatabaseLabel.Text = "Relational Database";
            // 
            // dbSizeLabel
            // 
            this.dbSizeLabel.AutoSize = true;
            this.dbSizeLabel.Location = new System.Drawing.Point(24, 46);
            this.dbSizeLabel.Name = "dbSizeLabel";
            this.dbSizeLabel.Size = new System.Drawing.Size(70, 13);
            this.dbSizeLabel.TabIndex = 2;
            this.dbSizeLabel.Text = "DB Size (MB)";
            // 
            // logSizeLabel
            // 
            this.logSizeLabel.AutoSize = true;
            this.logSizeLabel.Location = new System.Drawing.Point(372, 46);
            this.logSizeLabel.Name = "logSizeLabel";
            this.logSizeLabel.Size = new System.Drawing.Size(73, 13);
            this.logSizeLabel.TabIndex = 0;
            this.logSizeLabel.Text = "Log Size (MB)";
            // 
            // dataFolderLabel
            // 
            this.dataFolderLabel.AutoSize = true;
            this.dataFolderLabel.Location = new System.Drawing.Point(24, 70);
            this.dataFolderLabel.Name = "dataFolderLabel";
            this.dataFolderLabel.Size = new System.Drawing.Size(62, 13);
            this.dataFolderLabel.TabIndex = 4;
            this.dataFolderLabel.Text = "Data Folder";
            // 
            // ssisPackageLabel
            // 
            this.ssisPackageLabel.AutoSize = true;
            this.ssisPackageLabel.Location = new System.Drawing.Point(24, 22);
            this.ssisPackageLabel.Name = "ssisPackageLabel";
            this.ssisPackageLabel.Size = new System.Drawing.Size(77, 13);
            this.ssisPackageLabel.TabIndex = 5;
            this.ssisPackageLabel.Text = "SSIS Package";
            // 
            // sqlAgentLabel
            // 
            this.sqlAgentLabel.AutoSize = true;
            this.sqlAgentLabel.Location = new System.Drawing.Point(24, 22);
            this.sqlAgentLabel.Name = "sqlAgentLabel";
            this.sqlAgentLabel.Size = new System.Drawing.Size(110, 13);
            this.sqlAgentLabel.TabIndex = 6;
            this.sqlAgentLabel.Text = "SQL Server Agent job";
            // 
            // cubeDatabaseTextbox
            // 
            this.cubeDatabaseTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cubeDatabaseTextbox.Location = new System.Drawing.Point(242, 19);
            this.cubeDatabaseTextbox.Name = "cubeDatabaseTextbox";
            this.cubeDatabaseTextbox.Size = new System.Drawing.Size(332, 20);
            this.cubeDatabaseTextbox.TabIndex = 0;
            this.cubeDatabaseTextbox.TextChanged += new System.EventHandler(this.cubeDatabaseTextbox_TextChanged);
            // 
            // relationalDatabaseTextBox
            // 
            this.relationalDatabaseTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.relationalDatabaseTextBox.Location = new System.Drawing.Point(242, 19);
            this.relationalDatabaseTextBox.Name = "relationalDatabaseTextBox";
            this.relationalDatabaseTextBox.Size = new System.Drawing.Size(332, 20);
            this.relationalDatabaseTextBox.TabIndex = 0;
            this.relationalDatabaseTextBox.TextChanged += new System.EventHandler(this.relationalDatabaseTextBox_TextChanged);
            // 
            // dbSizeTextbox
            // 
            this.dbSizeTextbox.Location = new System.Drawing.Point(242, 43);
            this.dbSizeTextbox.Name = "dbSizeTextbox";
            this.dbSizeTextbox.Size = new System.Drawing.Size(68, 20);
            this.dbSizeTextbox.TabIndex = 1;
            // 
            // logSizeTextbox
            // 
            this.logSizeTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.logSizeTextbox.Location = new System.Drawing.Point(506, 43);
            this.logSizeTextbox.Name = "logSizeTextbox";
            this.logSizeTextbox.Size = new System.Drawing.Size(68, 20);
            this.logSizeTextbox.TabIndex = 2;
            // 
            // dataFolderTextbox
            // 
            this.dataFolderTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataFolderTextbox.Location = new System.Drawing.Point(242, 67);
            this.dataFolderTextbox.Name = "dataFolderTextbox";
            this.dataFolderTextbox.Size = new System.Drawing.Size(305, 20);
            this.dataFolderTextbox.TabIndex = 3;
            // 
            // ssisPackageTextBox
            // 
            this.ssisPackageTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ssisPackageTextBox.Location = new System.Drawing.Point(242, 19);
            this.ssisPackageTextBox.Name = "ssisPackageTextBox";
            this.ssisPackageTextBox.Size = new System.Drawing.Size(332, 20);
            this.ssisPackageTextBox.TabIndex = 0;
            this.ssisPackageTextBox.TextChanged += new System.EventHandler(this.ssisPackageTextBox_TextChanged);
            // 
            // sqlAgentJobTextBox
            // 
            this.sqlAgentJobTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sqlAgentJobTextBox.Location = new System.Drawing.Point(242, 19);
            this.sqlAgentJobTextBox.Name = "sqlAgentJobTextBox";
            this.sqlAgentJobTextBox.Size = new System.Drawing.Size(332, 20);
            this.sqlAgentJobTextBox.TabIndex = 0;
            this.sqlAgentJobTextBox.TextChanged += new System.EventHandler(this.sqlAgentJobTextBox_TextChanged);
            // 
            // browseButton
            // 
            this.browseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.browseButton.Location = new System.Drawing.Point(549, 66);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(25, 21);
            this.browseButton.TabIndex = 14;
            this.browseButton.Text = "...";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.PathClick);
            // 
            // enable32BitCheckBox
            // 
            this.enable32BitCheckBox.AutoSize = true;
            this.enable32BitCheckBox.Enabled = false;
            this.enable32BitCheckBox.Location = new System.Drawing.Point(242, 45);
            this.enable32BitCheckBox.Name = "enable32BitCheckBox";
            this.enable32BitCheckBox.Size = new System.Drawing.Size(15, 14);
            this.enable32BitCheckBox.TabIndex = 1;
            this.enable32BitCheckBox.UseVisualStyleBackColor = true;
            // 
            // cubeWarningImage
            // 
            this.cubeWarningImage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cubeWarningImage.Image = global::Accelerator.Properties.Resources.error;
            this.cubeWarningImage.Location = new System.Drawing.Point(580, 21);
            this.cubeWarningImage.Name = "cubeWarningImage";
            this.cubeWarningImage.Size = new System.Drawing.Size(16, 16);
            this.cubeWarningImage.TabIndex = 16;
            this.cubeWarningImage.TabStop = false;
            this.warningToolTip.SetToolTip(this.cubeWarningImage, "A cube with this name already exists, keeping this name will overwrite the existi" +
        "ng cube.");
            this.cubeWarningImage.Visible = false;
            // 
            // databaseWarningImage
            // 
            this.databaseWarningImage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.databaseWarningImage.Image = global::Accelerator.Properties.Resources.error;
            this.databaseWarningImage.Location = new System.Drawing.Point(580, 21);
            this.databaseWarningImage.Name = "databaseWarningImage";
            this.databaseWarningImage.Size = new System.Drawing.Size(16, 16);
            this.databaseWarningImage.TabIndex = 17;
            this.databaseWarningImage.TabStop = false;
            this.databaseWarningImage.Visible = false;
            // 
            // ssisWarningImage
            // 
            this.ssisWarningImage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ssisWarningImage.Image = global::Accelerator.Properties.Resources.error;
            this.ssisWarningImage.Location = new System.Drawing.Point(580, 21);
            this.ssisWarningImage.Name = "ssisWarningImage";
            this.ssisWarningImage.Size = new System.Drawing.Size(16, 16);
            this.ssisWarningImage.TabIndex = 18;
            this.ssisWarningImage.TabStop = false;
            this.ssisWarningImage.Visible = false;
            // 
            // agentWarningImage
            // 
            this.agentWarningImage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.agentWarningImage.Image = global::Accelerator.Properties.Resources.error;
            this.agentWarningImage.Location = new System.Drawing.Point(580, 21);
            this.agentWarningImage.Name = "agentWarningImage";
            this.agentWarningImage.Size = new System.Drawing.Size(16, 16);
            this.agentWarningImage.TabIndex = 19;
            this.agentWarningImage.TabStop = false;
            this.agentWarningImage.Visible = false;
            // 
            // warningToolTip
            // 
            this.warningToolTip.ToolTipTitle = "A cube with this name exist";
            // 
            // mergeCubesCheckbox
            // 
            this.mergeCubesCheckbox.AutoSize = true;
            this.mergeCubesCheckbox.Location = new System.Drawing.Point(242, 45);
            this.mergeCubesCheckbox.Name = "mergeCubesCheckbox";
            this.mergeCubesCheckbox.Size = new System.Drawing.Size(15, 14);
            this.mergeCubesCheckbox.TabIndex = 1;
            this.mergeCubesCheckbox.UseVisualStyleBackColor = true;
            this.mergeCubesCheckbox.CheckedChanged += new System.EventHandler(this.mergeCubesCheckbox_CheckedChanged);
            // 
            // databaseNamingGroupBox
            // 
            this.databaseNamingGroupBox.Controls.Add(this.relationalDatabaseLabel);
            this.databaseNamingGroupBox.Controls.Add(this.dbSizeLabel);
            this.databaseNamingGroupBox.Controls.Add(this.databaseWarningImage);
            this.databaseNamingGroupBox.Controls.Add(this.logSizeLabel);
            this.databaseNamingGroupBox.Controls.Add(this.dataFolderLabel);
            this.databaseNamingGroupBox.Controls.Add(this.browseButton);
            this.databaseNamingGroupBox.Controls.Add(this.relationalDatabaseTextBox);
            this.databaseNamingGroupBox.Controls.Add(this.dataFolderTextbox);
            this.databaseNamingGroupBox.Controls.Add(this.dbSizeTextbox);
            this.databaseNamingGroupBox.Controls.Add(this.logSizeTextbox);
            this.databaseNamingGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.databaseNamingGroupBox.Location = new System.Drawing.Point(20, 10);
            this.databaseNamingGroupBox.Name = "databaseNamingGroupBox";
            this.databaseNamingGroupBox.Size = new System.Drawing.Size(624, 94);
            this.databaseNamingGroupBox.TabIndex = 19;
            this.databaseNamingGroupBox.TabStop = false;
            this.databaseNamingGroupBox.Text = "SQL Server";
            // 
            // concurrentTransfersDefaultLabel
            // 
            this.concurrentTransfersDefaultLabel.AutoSize = true;
            this.concurrentTransfersDefaultLabel.Enabled = false;
            this.concurrentTransfersDefaultLabel.Location = new System.Drawing.Point(284, 46);
            this.concurrentTransfersDefaultLabel.Name = "concurrentTransfersDefaultLabel";
            this.concurrentTransfersDefaultLabel.Size = new System.Drawing.Size(111, 13);
            this.concurrentTransfersDefaultLabel.TabIndex = 22;
            this.concurrentTransfersDefaultLabel.Text = "0 = Unlimited (Default)";
            // 
            // concurrentTransfersTextbox
            // 
            this.concurrentTransfersTextbox.Enabled = false;
            this.concurrentTransfersTextbox.Location = new System.Drawing.Point(242, 43);
            this.concurrentTransfersTextbox.Name = "concurrentTransfersTextbox";
            this.concurrentTransfersTextbox.Size = new System.Drawing.Size(36, 20);
            this.concurrentTransfersTextbox.TabIndex = 1;
            this.concurrentTransfersTextbox.Text = "0";
            // 
            // concurrentTransfersLabel
            // 
            this.concurrentTransfersLabel.AutoSize = true;
            this.concurrentTransfersLabel.Enabled = false;
            this.concurrentTransfersLabel.Location = new System.Drawing.Point(24, 46);
            this.concurrentTransfersLabel.Name = "concurrentTransfersLabel";
            this.concurrentTransfersLabel.Size = new System.Drawing.Size(128, 13);
            this.concurrentTransfersLabel.TabIndex = 20;
            this.concurrentTransfersLabel.Text = "Concurrent table transfers";
            // 
            // mergeCubesLabel
            // 
            this.mergeCubesLabel.AutoSize = true;
            this.mergeCubesLabel.Location = new System.Drawing.Point(24, 44);
            this.mergeCubesLabel.Name = "mergeCubesLabel";
            this.mergeCubesLabel.Size = new System.Drawing.Size(92, 13);
            this.mergeCubesLabel.TabIndex = 18;
            this.mergeCubesLabel.Text = "mergeCubesLabel";
            // 
            // enable32BitLabel
            // 
            this.enable32BitLabel.AutoSize = true;
            this.enable32BitLabel.Location = new System.Drawing.Point(24, 44);
            this.enable32BitLabel.Name = "enable32BitLabel";
            this.enable32BitLabel.Size = new System.Drawing.Size(30, 13);
            this.enable32BitLabel.TabIndex = 20;
            this.enable32BitLabel.Text = "32bit";
            // 
            // agentGroupBox
            // 
            this.agentGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.agentGroupBox.Controls.Add(this.enable32BitLabel);
            this.agentGroupBox.Controls.Add(this.agentWarningImage);
            this.agentGroupBox.Controls.Add(this.sqlAgentJobTextBox);
            this.agentGroupBox.Controls.Add(this.enable32BitCheckBox);
            this.agentGroupBox.Controls.Add(this.sqlAgentLabel);
            this.agentGroupBox.Location = new System.Drawing.Point(20, 269);
            this.agentGroupBox.Name = "agentGroupBox";
            this.agentGroupBox.Size = new System.Drawing.Size(624, 67);
            this.agentGroupBox.TabIndex = 23;
            this.agentGroupBox.TabStop = false;
            this.agentGroupBox.Text = "Agent";
            // 
            // ssisSettingsGroupBox
            // 
            this.ssisSettingsGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.ssisSettingsGroupBox.Controls.Add(this.incrementalCheckBox);
            this.ssisSettingsGroupBox.Controls.Add(this.incrementalLabel);
            this.ssisSettingsGroupBox.Controls.Add(this.concurrentTransfersDefaultLabel);
            this.ssisSettingsGroupBox.Controls.Add(this.ssisPackageLabel);
            this.ssisSettingsGroupBox.Controls.Add(this.concurrentTransfersTextbox);
            this.ssisSettingsGroupBox.Controls.Add(this.ssisWarningImage);
            this.ssisSettingsGroupBox.Controls.Add(this.concurrentTransfersLabel);
            this.ssisSettingsGroupBox.Controls.Add(this.ssisPackageTextBox);
            this.ssisSettingsGroupBox.Location = new System.Drawing.Point(20, 175);
            this.ssisSettingsGroupBox.Name = "ssisSettingsGroupBox";
            this.ssisSettingsGroupBox.Size = new System.Drawing.Size(624, 93);
            this.ssisSettingsGroupBox.TabIndex = 22;
            this.ssisSettingsGroupBox.TabStop = false;
            this.ssisSettingsGroupBox.Text = "Integration Services";
            // 
            // incrementalCheckBox
            // 
            this.incrementalCheckBox.AutoSize = true;
            this.incrementalCheckBox.Checked = true;
            this.incrementalCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.incrementalCheckBox.Location = new System.Drawing.Point(242, 71);
            this.incrementalCheckBox.Name = "incrementalCheckBox";
            this.incrementalCheckBox.Size = new System.Drawing.Size(15, 14);
            this.incrementalCheckBox.TabIndex = 2;
            this.incrementalCheckBox.UseVisualStyleBackColor = true;
            // 
            // incrementalLabel
            // 
            this.incrementalLabel.AutoSize = true;
            this.incrementalLabel.Location = new System.Drawing.Point(24, 68);
            this.incrementalLabel.Name = "incrementalLabel";
            this.incrementalLabel.Size = new System.Drawing.Size(96, 13);
            this.incrementalLabel.TabIndex = 23;
            this.incrementalLabel.Text = "incrementalUpdate";
            // 
            // cubeSettingsGroupbox
            // 
            this.cubeSettingsGroupbox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cubeSettingsGroupbox.Controls.Add(this.mergeCubesKeepBaseLabel);
            this.cubeSettingsGroupbox.Controls.Add(this.mergeCubesKeepBaseCheckBox);
            this.cubeSettingsGroupbox.Controls.Add(this.mergeCubesLabel);
            this.cubeSettingsGroupbox.Controls.Add(this.mergeCubesCheckbox);
            this.cubeSettingsGroupbox.Controls.Add(this.cubeDatabaseTextbox);
            this.cubeSettingsGroupbox.Controls.Add(this.cubeWarningImage);
            this.cubeSettingsGroupbox.Controls.Add(this.cubeDatabaseLabel);
            this.cubeSettingsGroupbox.Location = new System.Drawing.Point(20, 107);
            this.cubeSettingsGroupbox.Name = "cubeSettingsGroupbox";
            this.cubeSettingsGroupbox.Size = new System.Drawing.Size(624, 65);
            this.cubeSettingsGroupbox.TabIndex = 20;
            this.cubeSettingsGroupbox.TabStop = false;
            this.cubeSettingsGroupbox.Text = "Analysis Services";
            // 
            // mergeCubesKeepBaseLabel
            // 
            this.mergeCubesKeepBaseLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mergeCubesKeepBaseLabel.Location = new System.Drawing.Point(359, 44);
            this.mergeCubesKeepBaseLabel.Name = "mergeCubesKeepBaseLabel";
            this.mergeCubesKeepBaseLabel.Size = new System.Drawing.Size(194, 13);
            this.mergeCubesKeepBaseLabel.TabIndex = 20;
            this.mergeCubesKeepBaseLabel.Text = "Keep base cubes";
            this.mergeCubesKeepBaseLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // mergeCubesKeepBaseCheckBox
            // 
            this.mergeCubesKeepBaseCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mergeCubesKeepBaseCheckBox.AutoSize = true;
            this.mergeCubesKeepBaseCheckBox.Location = new System.Drawing.Point(559, 45);
            this.mergeCubesKeepBaseCheckBox.Name = "mergeCubesKeepBaseCheckBox";
            this.mergeCubesKeepBaseCheckBox.Size = new System.Drawing.Size(15, 14);
            this.mergeCubesKeepBaseCheckBox.TabIndex = 19;
            this.mergeCubesKeepBaseCheckBox.UseVisualStyleBackColor = true;
            // 
            // AdvancedDatabaseControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.agentGroupBox);
            this.Controls.Add(this.ssisSettingsGroupBox);
            this.Controls.Add(this.cubeSettingsGroupbox);
            this.Controls.Add(this.databaseNamingGroupBox);
            this.Name = "AdvancedDatabaseControl";
            this.Padding = new System.Windows.Forms.Padding(20, 10, 20, 0);
            this.Size = new System.Drawing.Size(664, 350);
            this.Load += new System.EventHandler(this.AdvancedDatabaseControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.cubeWarningImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.databaseWarningImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ssisWarningImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.agentWarningImage)).EndInit();
            this.databaseNamingGroupBox.ResumeLayout(false);
            this.databaseNamingGroupBox.PerformLayout();
            this.agentGroupBox.ResumeLayout(false);
            this.agentGroupBox.PerformLayout();
            this.ssisSettingsGroupBox.ResumeLayout(false);
            this.ssisSettingsGroupBox.PerformLayout();
            this.cubeSettingsGroupbox.ResumeLayout(false);
            this.cubeSettingsGroupbox.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label cubeDatabaseLabel;
        private System.Windows.Forms.Label relationalDatabaseLabel;
        private System.Windows.Forms.Label dbSizeLabel;
        private System.Windows.Forms.Label logSizeLabel;
        private System.Windows.Forms.Label dataFolderLabel;
        private System.Windows.Forms.Label ssisPackageLabel;
        private System.Windows.Forms.Label sqlAgentLabel;
        private System.Windows.Forms.TextBox cubeDatabaseTextbox;
        private System.Windows.Forms.TextBox relationalDatabaseTextBox;
        private System.Windows.Forms.TextBox dbSizeTextbox;
        private System.Windows.Forms.TextBox logSizeTextbox;
        private System.Windows.Forms.TextBox dataFolderTextbox;
        private System.Windows.Forms.TextBox ssisPackageTextBox;
        private System.Windows.Forms.TextBox sqlAgentJobTextBox;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.CheckBox enable32BitCheckBox;
        private System.Windows.Forms.PictureBox cubeWarningImage;
        private System.Windows.Forms.PictureBox databaseWarningImage;
        private System.Windows.Forms.PictureBox ssisWarningImage;
        private System.Windows.Forms.PictureBox agentWarningImage;
        private System.Windows.Forms.ToolTip warningToolTip;
        private System.Windows.Forms.CheckBox mergeCubesCheckbox;
        private System.Windows.Forms.GroupBox databaseNamingGroupBox;
        private System.Windows.Forms.TextBox concurrentTransfersTextbox;
        private System.Windows.Forms.Label concurrentTransfersLabel;
        private System.Windows.Forms.Label concurrentTransfersDefaultLabel;
        private System.Windows.Forms.Label mergeCubesLabel;
        private System.Windows.Forms.Label enable32BitLabel;
        private System.Windows.Forms.GroupBox agentGroupBox;
        private System.Windows.Forms.GroupBox ssisSettingsGroupBox;
        private System.Windows.Forms.GroupBox cubeSettingsGroupbox;
        private System.Windows.Forms.CheckBox incrementalCheckBox;
        private System.Windows.Forms.Label incrementalLabel;
        private System.Windows.Forms.Label mergeCubesKeepBaseLabel;
        private System.Windows.Forms.CheckBox mergeCubesKeepBaseCheckBox;
    }
}
