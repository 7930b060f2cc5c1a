namespace Accelerator.Pages.Advanced
{
    partial class AdvancedInMemoryControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.relationalDatabaseLabel = new System.Windows.Forms.Label();
            this.dataFolderLabel = new System.Windows.Forms.Label();
            this.ssisPackageLabel = new System.Windows.Forms.Label();
            this.sqlAgentLabel = new System.Windows.Forms.Label();
            this.databaseNameTextBox = new System.Windows.Forms.TextBox();
            this.databaseFolderTextbox = new System.Windows.Forms.TextBox();
            this.etlScriptTextBox = new System.Windows.Forms.TextBox();
            this.scheduleNameTextBox = new System.Windows.Forms.TextBox();
            this.databaseWarningImage = new System.Windows.Forms.PictureBox();
            this.ssisWarningImage = new System.Windows.Forms.PictureBox();
            this.agentWarningImage = new System.Windows.Forms.PictureBox();
            this.warningToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.databaseNamingGroupBox = new System.Windows.Forms.GroupBox();
            this.loadIntervalSize = new System.Windows.Forms.ComboBox();
            this.tableLoadStartDate = new System.Windows.Forms.DateTimePicker();
            this.tableLoadStartDatelabel = new System.Windows.Forms.Label();
            this.loadIntervalSizeLabel = new System.Windows.Forms.Label();
            this.agentGroupBox = new System.Windows.Forms.GroupBox();
            this.publishFolderLabel = new System.Windows.Forms.Label();
            this.publishingFolderTextBox = new System.Windows.Forms.TextBox();
            this.ssisSettingsGroupBox = new System.Windows.Forms.GroupBox();
            this.incrementalTableListlabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.etlFolderTextBox = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.databaseWarningImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ssisWarningImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.agentWarningImage)).BeginInit();
            this.databaseNamingGroupBox.SuspendLayout();
            this.agentGroupBox.SuspendLayout();
            this.ssisSettingsGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // relationalDatabaseLabel
            // 
            this.relationalDatabaseLabel.AutoSize = true;
            this.relationalDatabaseLabel.Location = new System.Drawing.Point(24, 30);
            this.relationalDatabaseLabel.Name = "relationalDatabaseLabel";
            this.relationalDatabaseLabel.Size = new System.Drawing.Size(35, 13);
            this.relationalDatabaseLabel.TabIndex = 1;
            this.relationalDatabaseLabel.Text = "Name";
            // 
            // dataFolderLabel
            // 
            this.dataFolderLabel.AutoSize = true;
            this.dataFolderLabel.Location = new System.Drawing.Point(24, 58);
            this.dataFolderLabel.Name = "dataFolderLabel";
            this.dataFolderLabel.Size = new System.Drawing.Size(62, 13);
            this.dataFolderLabel.TabIndex = 4;
            this.dataFolderLabel.Text = "Data Folder";
            // 
            // ssisPackageLabel
            // 
            this.ssisPackageLabel.AutoSize = true;
            this.ssisPackageLabel.Location = new System.Drawing.Point(24, 30);
            this.ssisPackageLabel.Name = "ssisPackageLabel";
            this.ssisPackageLabel.Size = new System.Drawing.Size(35, 13);
            this.ssisPackageLabel.TabIndex = 5;
            this.ssisPackageLabel.Text = "Name";
            // 
            // sqlAgentLabel
            // 
            this.sqlAgentLabel.AutoSize = true;
            this.sqlAgentLabel.Location = new System.Drawing.Point(24, 30);
            this.sqlAgentLabel.Name = "sqlAgentLabel";
            this.sqlAgentLabel.Size = new System.Drawing.Size(35, 13);
            this.sqlAgentLabel.TabIndex = 6;
            this.sqlAgentLabel.Text = "Name";
            // 
            // databaseNameTextBox
            // 
            this.databaseNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.databaseNameTextBox.Location = new System.Drawing.Point(242, 27);
            this.databaseNameTextBox.Name = "databaseNameTextBox";
            this.databaseNameTextBox.Size = new System.Drawing.Size(332, 20);
            this.databaseNameTextBox.TabIndex = 0;
            this.databaseNameTextBox.TextChanged += new System.EventHandler(this.relationalDatabaseTextBox_TextChanged);
            // 
            // databaseFolderTextbox
            // 
            this.databaseFolderTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.databaseFolderTextbox.Enabled = false;
            this.databaseFolderTextbox.Location = new System.Drawing.Point(242, 55);
            this.databaseFolderTextbox.Name = "databaseFolderTextbox";
            this.databaseFolderTextbox.Size = new System.Drawing.Size(332, 20);
            this.databaseFolderTextbox.TabIndex = 3;
            // 
            // etlScriptTextBox
            // 
            this.etlScriptTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.etlScriptTextBox.Location = new System.Drawing.Point(242, 27);
            this.etlScriptTextBox.Name = "etlScriptTextBox";
            this.etlScriptTextBox.Size = new System.Drawing.Size(332, 20);
            this.etlScriptTextBox.TabIndex = 0;
            this.etlScriptTextBox.TextChanged += new System.EventHandler(this.ssisPackageTextBox_TextChanged);
            // 
            // scheduleNameTextBox
            // 
            this.scheduleNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.scheduleNameTextBox.Location = new System.Drawing.Point(242, 27);
            this.scheduleNameTextBox.Name = "scheduleNameTextBox";
            this.scheduleNameTextBox.Size = new System.Drawing.Size(332, 20);
            this.scheduleNameTextBox.TabIndex = 0;
            this.scheduleNameTextBox.TextChanged += new System.EventHandler(this.sqlAgentJobTextBox_TextChanged);
            // 
            // databaseWarningImage
            // 
            this.databaseWarningImage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.databaseWarningImage.Image = global::Accelerator.Properties.Resources.error;
            this.databaseWarningImage.Location = new System.Drawing.Point(580, 28);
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
            this.ssisWarningImage.Location = new System.Drawing.Point(580, 29);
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
            this.agentWarningImage.Location = new System.Drawing.Point(580, 29);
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
            // databaseNamingGroupBox
            // 
            this.databaseNamingGroupBox.Controls.Add(this.relationalDatabaseLabel);
            this.databaseNamingGroupBox.Controls.Add(this.databaseWarningImage);
            this.databaseNamingGroupBox.Controls.Add(this.dataFolderLabel);
            this.databaseNamingGroupBox.Controls.Add(this.databaseNameTextBox);
            this.databaseNamingGroupBox.Controls.Add(this.databaseFolderTextbox);
            this.databaseNamingGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.databaseNamingGroupBox.Location = new System.Drawing.Point(20, 10);
            this.databaseNamingGroupBox.Name = "databaseNamingGroupBox";
            this.databaseNamingGroupBox.Size = new System.Drawing.Size(624, 89);
            this.databaseNamingGroupBox.TabIndex = 19;
            this.databaseNamingGroupBox.TabStop = false;
            this.databaseNamingGroupBox.Text = "InMemory Database";
            // 
            // loadIntervalSize
            // 
            this.loadIntervalSize.BackColor = System.Drawing.SystemColors.Window;
            this.loadIntervalSize.CausesValidation = false;
            this.loadIntervalSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.loadIntervalSize.ForeColor = System.Drawing.SystemColors.WindowText;
            this.loadIntervalSize.Location = new System.Drawing.Point(94, 45);
            this.loadIntervalSize.Name = "loadIntervalSize";
            this.loadIntervalSize.Size = new System.Drawing.Size(77, 21);
            this.loadIntervalSize.TabIndex = 27;
            // 
            // tableLoadStartDate
            // 
            this.tableLoadStartDate.CustomFormat = "MM-yyyy";
            this.tableLoadStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.tableLoadStartDate.Location = new System.Drawing.Point(160, 58);
            this.tableLoadStartDate.Name = "tableLoadStartDate";
            this.tableLoadStartDate.Size = new System.Drawing.Size(76, 20);
            this.tableLoadStartDate.TabIndex = 26;
            // 
            // tableLoadStartDatelabel
            // 
            this.tableLoadStartDatelabel.AutoSize = true;
            this.tableLoadStartDatelabel.Location = new System.Drawing.Point(111, 16);
            this.tableLoadStartDatelabel.Name = "tableLoadStartDatelabel";
            this.tableLoadStartDatelabel.Size = new System.Drawing.Size(168, 13);
            this.tableLoadStartDatelabel.TabIndex = 24;
            this.tableLoadStartDatelabel.Text = "Data load start date (Month-Year)*";
            // 
            // loadIntervalSizeLabel
            // 
            this.loadIntervalSizeLabel.AutoSize = true;
            this.loadIntervalSizeLabel.Location = new System.Drawing.Point(101, 29);
            this.loadIntervalSizeLabel.Name = "loadIntervalSizeLabel";
            this.loadIntervalSizeLabel.Size = new System.Drawing.Size(103, 13);
            this.loadIntervalSizeLabel.TabIndex = 25;
            this.loadIntervalSizeLabel.Text = "Table load intervals*";
            // 
            // agentGroupBox
            // 
            this.agentGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.agentGroupBox.Controls.Add(this.publishFolderLabel);
            this.agentGroupBox.Controls.Add(this.publishingFolderTextBox);
            this.agentGroupBox.Controls.Add(this.agentWarningImage);
            this.agentGroupBox.Controls.Add(this.scheduleNameTextBox);
            this.agentGroupBox.Controls.Add(this.sqlAgentLabel);
            this.agentGroupBox.Location = new System.Drawing.Point(20, 199);
            this.agentGroupBox.Name = "agentGroupBox";
            this.agentGroupBox.Size = new System.Drawing.Size(624, 89);
            this.agentGroupBox.TabIndex = 23;
            this.agentGroupBox.TabStop = false;
            this.agentGroupBox.Text = "InMemory Scheduler";
            // 
            // publishFolderLabel
            // 
            this.publishFolderLabel.AutoSize = true;
            this.publishFolderLabel.Location = new System.Drawing.Point(24, 56);
            this.publishFolderLabel.Name = "publishFolderLabel";
            this.publishFolderLabel.Size = new System.Drawing.Size(87, 13);
            this.publishFolderLabel.TabIndex = 21;
            this.publishFolderLabel.Text = "Publishing Folder";
            // 
            // publishingFolderTextBox
            // 
            this.publishingFolderTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.publishingFolderTextBox.Enabled = false;
            this.publishingFolderTextBox.Location = new System.Drawing.Point(242, 55);
            this.publishingFolderTextBox.Name = "publishingFolderTextBox";
            this.publishingFolderTextBox.Size = new System.Drawing.Size(332, 20);
            this.publishingFolderTextBox.TabIndex = 20;
            // 
            // ssisSettingsGroupBox
            // 
            this.ssisSettingsGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.ssisSettingsGroupBox.Controls.Add(this.incrementalTableListlabel);
            this.ssisSettingsGroupBox.Controls.Add(this.label1);
            this.ssisSettingsGroupBox.Controls.Add(this.tableLoadStartDate);
            this.ssisSettingsGroupBox.Controls.Add(this.loadIntervalSize);
            this.ssisSettingsGroupBox.Controls.Add(this.button1);
            this.ssisSettingsGroupBox.Controls.Add(this.loadIntervalSizeLabel);
            this.ssisSettingsGroupBox.Controls.Add(this.tableLoadStartDatelabel);
            this.ssisSettingsGroupBox.Controls.Add(this.etlFolderTextBox);
            this.ssisSettingsGroupBox.Controls.Add(this.ssisPackageLabel);
            this.ssisSettingsGroupBox.Controls.Add(this.ssisWarningImage);
            this.ssisSettingsGroupBox.Controls.Add(this.etlScriptTextBox);
            this.ssisSettingsGroupBox.Location = new System.Drawing.Point(20, 105);
            this.ssisSettingsGroupBox.Name = "ssisSettingsGroupBox";
            this.ssisSettingsGroupBox.Size = new System.Drawing.Size(624, 88);
            this.ssisSettingsGroupBox.TabIndex = 22;
            this.ssisSettingsGroupBox.TabStop = false;
            this.ssisSettingsGroupBox.Text = "InMemory ETL Script";
            // 
            // incrementalTableListlabel
            // 
            this.incrementalTableListlabel.AutoSize = true;
            this.incrementalTableListlabel.Location = new System.Drawing.Point(211, 33);
            this.incrementalTableListlabel.Name = "incrementalTableListlabel";
            this.incrementalTableListlabel.Size = new System.Drawing.Size(93, 13);
            this.incrementalTableListlabel.TabIndex = 28;
            this.incrementalTableListlabel.Text = "incrementalTables";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(24, 58);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(36, 13);
            this.label1.TabIndex = 21;
            this.label1.Text = "Folder";
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Location = new System.Drawing.Point(549, 54);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(25, 22);
            this.button1.TabIndex = 20;
            this.button1.Text = "...";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // etlFolderTextBox
            // 
            this.etlFolderTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.etlFolderTextBox.Enabled = false;
            this.etlFolderTextBox.Location = new System.Drawing.Point(242, 55);
            this.etlFolderTextBox.Name = "etlFolderTextBox";
            this.etlFolderTextBox.Size = new System.Drawing.Size(305, 20);
            this.etlFolderTextBox.TabIndex = 19;
            this.etlFolderTextBox.TextChanged += new System.EventHandler(this.etlFolderTextBox_TextChanged);
            // 
            // AdvancedInMemoryControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.agentGroupBox);
            this.Controls.Add(this.ssisSettingsGroupBox);
            this.Controls.Add(this.databaseNamingGroupBox);
            this.Name = "AdvancedInMemoryControl";
            this.Padding = new System.Windows.Forms.Padding(20, 10, 20, 0);
            this.Size = new System.Drawing.Size(664, 350);
            this.Load += new System.EventHandler(this.AdvancedInMemoryControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.databaseWarningImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ssisWarningImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.agentWarningImage)).EndInit();
            this.databaseNamingGroupBox.ResumeLayout(false);
            this.databaseNamingGroupBox.PerformLayout();
            this.agentGroupBox.ResumeLayout(false);
            this.agentGroupBox.PerformLayout();
            this.ssisSettingsGroupBox.ResumeLayout(false);
            this.ssisSettingsGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Label relationalDatabaseLabel;
        private System.Windows.Forms.Label dataFolderLabel;
        private System.Windows.Forms.Label ssisPackageLabel;
        private System.Windows.Forms.Label sqlAgentLabel;
        private System.Windows.Forms.TextBox databaseNameTextBox;
        private System.Windows.Forms.TextBox databaseFolderTextbox;
        private System.Windows.Forms.TextBox etlScriptTextBox;
        private System.Windows.Forms.TextBox scheduleNameTextBox;
        private System.Windows.Forms.PictureBox databaseWarningImage;
        private System.Windows.Forms.PictureBox ssisWarningImage;
        private System.Windows.Forms.PictureBox agentWarningImage;
        private System.Windows.Forms.ToolTip warningToolTip;
        private System.Windows.Forms.GroupBox databaseNamingGroupBox;
        private System.Windows.Forms.GroupBox agentGroupBox;
        private System.Windows.Forms.GroupBox ssisSettingsGroupBox;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox etlFolderTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label publishFolderLabel;
        private System.Windows.Forms.TextBox publishingFolderTextBox;
        private System.Windows.Forms.ComboBox loadIntervalSize;
        private System.Windows.Forms.Label loadIntervalSizeLabel;
        private System.Windows.Forms.DateTimePicker tableLoadStartDate;
        private System.Windows.Forms.Label tableLoadStartDatelabel;
        private System.Windows.Forms.Label incrementalTableListlabel;
    }
}
