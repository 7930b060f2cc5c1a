namespace Accelerator.Pages.UIForms
{
    partial class AddDimensionForm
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
            this.nameLabel = new System.Windows.Forms.Label();
            this.displayNameLabel = new System.Windows.Forms.Label();
            this.sourceTableLabel = new System.Windows.Forms.Label();
            this.primaryKeyColumnsLabel = new System.Windows.Forms.Label();
            this.nameTextbox = new System.Windows.Forms.TextBox();
            this.displayNameTextbox = new System.Windows.Forms.TextBox();
            this.sourceTableDropDown = new System.Windows.Forms.ComboBox();
            this.keyColumnsTreeView = new System.Windows.Forms.TreeView();
            this.dimensionTypeGroupBox = new System.Windows.Forms.GroupBox();
            this.periodRadioButton = new System.Windows.Forms.RadioButton();
            this.regularRadioButton = new System.Windows.Forms.RadioButton();
            this.dataSourceButton = new System.Windows.Forms.Button();
            this.dataSourceToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.dataSourceMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.panel2 = new System.Windows.Forms.Panel();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.redHeadingDescription1 = new Accelerator.Pages.PageControls.RedHeadingDescription();
            this.bottomButtonPanel1 = new Accelerator.Pages.PageControls.BottomButtonPanel();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.dimensionTypeGroupBox.SuspendLayout();
            this.panel2.SuspendLayout();
            this.bottomButtonPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new System.Drawing.Point(12, 103);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(35, 13);
            this.nameLabel.TabIndex = 0;
            this.nameLabel.Text = "label1";
            // 
            // displayNameLabel
            // 
            this.displayNameLabel.AutoSize = true;
            this.displayNameLabel.Location = new System.Drawing.Point(12, 142);
            this.displayNameLabel.Name = "displayNameLabel";
            this.displayNameLabel.Size = new System.Drawing.Size(35, 13);
            this.displayNameLabel.TabIndex = 1;
            this.displayNameLabel.Text = "label1";
            // 
            // sourceTableLabel
            // 
            this.sourceTableLabel.AutoSize = true;
            this.sourceTableLabel.Location = new System.Drawing.Point(12, 181);
            this.sourceTableLabel.Name = "sourceTableLabel";
            this.sourceTableLabel.Size = new System.Drawing.Size(35, 13);
            this.sourceTableLabel.TabIndex = 2;
            this.sourceTableLabel.Text = "label1";
            // 
            // primaryKeyColumnsLabel
            // 
            this.primaryKeyColumnsLabel.AutoSize = true;
            this.primaryKeyColumnsLabel.Location = new System.Drawing.Point(12, 221);
            this.primaryKeyColumnsLabel.Name = "primaryKeyColumnsLabel";
            this.primaryKeyColumnsLabel.Size = new System.Drawing.Size(35, 13);
            this.primaryKeyColumnsLabel.TabIndex = 3;
            this.primaryKeyColumnsLabel.Text = "label1";
            // 
            // nameTextbox
            // 
            this.nameTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.nameTextbox.Location = new System.Drawing.Point(15, 119);
            this.nameTextbox.Name = "nameTextbox";
            this.nameTextbox.Size = new System.Drawing.Size(437, 20);
            this.nameTextbox.TabIndex = 4;
            // 
            // displayNameTextbox
            // 
            this.displayNameTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.displayNameTextbox.Location = new System.Drawing.Point(15, 158);
            this.displayNameTextbox.Name = "displayNameTextbox";
            this.displayNameTextbox.Size = new System.Drawing.Size(437, 20);
            this.displayNameTextbox.TabIndex = 5;
            // 
            // sourceTableDropDown
            // 
            this.sourceTableDropDown.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sourceTableDropDown.FormattingEnabled = true;
            this.sourceTableDropDown.Location = new System.Drawing.Point(15, 197);
            this.sourceTableDropDown.Name = "sourceTableDropDown";
            this.sourceTableDropDown.Size = new System.Drawing.Size(418, 21);
            this.sourceTableDropDown.TabIndex = 6;
            this.sourceTableDropDown.SelectedIndexChanged += new System.EventHandler(this.sourceTableDropDown_SelectedIndexChanged);
            // 
            // keyColumnsTreeView
            // 
            this.keyColumnsTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.keyColumnsTreeView.CheckBoxes = true;
            this.keyColumnsTreeView.Location = new System.Drawing.Point(15, 237);
            this.keyColumnsTreeView.Name = "keyColumnsTreeView";
            this.keyColumnsTreeView.ShowLines = false;
            this.keyColumnsTreeView.ShowPlusMinus = false;
            this.keyColumnsTreeView.ShowRootLines = false;
            this.keyColumnsTreeView.Size = new System.Drawing.Size(437, 116);
            this.keyColumnsTreeView.TabIndex = 7;
            // 
            // dimensionTypeGroupBox
            // 
            this.dimensionTypeGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dimensionTypeGroupBox.Controls.Add(this.periodRadioButton);
            this.dimensionTypeGroupBox.Controls.Add(this.regularRadioButton);
            this.dimensionTypeGroupBox.Location = new System.Drawing.Point(12, 47);
            this.dimensionTypeGroupBox.Name = "dimensionTypeGroupBox";
            this.dimensionTypeGroupBox.Size = new System.Drawing.Size(440, 48);
            this.dimensionTypeGroupBox.TabIndex = 14;
            this.dimensionTypeGroupBox.TabStop = false;
            this.dimensionTypeGroupBox.Text = "dimensionType";
            // 
            // periodRadioButton
            // 
            this.periodRadioButton.AutoSize = true;
            this.periodRadioButton.Location = new System.Drawing.Point(272, 19);
            this.periodRadioButton.Name = "periodRadioButton";
            this.periodRadioButton.Size = new System.Drawing.Size(54, 17);
            this.periodRadioButton.TabIndex = 1;
            this.periodRadioButton.TabStop = true;
            this.periodRadioButton.Text = "period";
            this.periodRadioButton.UseVisualStyleBackColor = true;
            this.periodRadioButton.CheckedChanged += new System.EventHandler(this.periodRadioButton_CheckedChanged);
            // 
            // regularRadioButton
            // 
            this.regularRadioButton.AutoSize = true;
            this.regularRadioButton.Location = new System.Drawing.Point(11, 19);
            this.regularRadioButton.Name = "regularRadioButton";
            this.regularRadioButton.Size = new System.Drawing.Size(57, 17);
            this.regularRadioButton.TabIndex = 0;
            this.regularRadioButton.TabStop = true;
            this.regularRadioButton.Text = "regular";
            this.regularRadioButton.UseVisualStyleBackColor = true;
            // 
            // dataSourceButton
            // 
            this.dataSourceButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.dataSourceButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.dataSourceButton.FlatAppearance.BorderSize = 0;
            this.dataSourceButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.dataSourceButton.ForeColor = System.Drawing.Color.White;
            this.dataSourceButton.Image = global::Accelerator.Properties.Resources.SelectDatabase;
            this.dataSourceButton.Location = new System.Drawing.Point(435, 195);
            this.dataSourceButton.Name = "dataSourceButton";
            this.dataSourceButton.Size = new System.Drawing.Size(18, 23);
            this.dataSourceButton.TabIndex = 15;
            this.dataSourceButton.UseVisualStyleBackColor = true;
            this.dataSourceButton.Click += new System.EventHandler(this.dataSourceButton_Click);
            // 
            // dataSourceMenuStrip
            // 
            this.dataSourceMenuStrip.Name = "dataSourceMenuStrip";
            this.dataSourceMenuStrip.Size = new System.Drawing.Size(61, 4);
            this.dataSourceMenuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.dataSourceMenuStrip_ItemClicked);
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.Controls.Add(this.radioButton3);
            this.panel2.Controls.Add(this.comboBox2);
            this.panel2.Controls.Add(this.comboBox1);
            this.panel2.Controls.Add(this.radioButton2);
            this.panel2.Controls.Add(this.radioButton1);
            this.panel2.Location = new System.Drawing.Point(12, 361);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(441, 76);
            this.panel2.TabIndex = 17;
            // 
            // radioButton3
            // 
            this.radioButton3.AutoSize = true;
            this.radioButton3.Location = new System.Drawing.Point(4, 56);
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.Size = new System.Drawing.Size(161, 17);
            this.radioButton3.TabIndex = 14;
            this.radioButton3.TabStop = true;
            this.radioButton3.Text = "addOnceForEachCompanies";
            this.radioButton3.UseVisualStyleBackColor = true;
            this.radioButton3.CheckedChanged += new System.EventHandler(this.RadioButtonsCheckedChanged);
            // 
            // comboBox2
            // 
            this.comboBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox2.DisplayMember = "Name";
            this.comboBox2.FormattingEnabled = true;
            this.comboBox2.Location = new System.Drawing.Point(222, 32);
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.Size = new System.Drawing.Size(217, 21);
            this.comboBox2.TabIndex = 13;
            // 
            // comboBox1
            // 
            this.comboBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox1.BackColor = System.Drawing.Color.White;
            this.comboBox1.DisplayMember = "Name";
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.ItemHeight = 13;
            this.comboBox1.Location = new System.Drawing.Point(222, 7);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(217, 21);
            this.comboBox1.TabIndex = 12;
            // 
            // radioButton2
            // 
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new System.Drawing.Point(4, 33);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(188, 17);
            this.radioButton2.TabIndex = 11;
            this.radioButton2.TabStop = true;
            this.radioButton2.Text = "tableHasCompanyNamesInColumn";
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new System.EventHandler(this.RadioButtonsCheckedChanged);
            // 
            // radioButton1
            // 
            this.radioButton1.AutoSize = true;
            this.radioButton1.Location = new System.Drawing.Point(4, 8);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(169, 17);
            this.radioButton1.TabIndex = 10;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "dataInThisTableIsForCompany";
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new System.EventHandler(this.RadioButtonsCheckedChanged);
            // 
            // redHeadingDescription1
            // 
            this.redHeadingDescription1.Dock = System.Windows.Forms.DockStyle.Top;
            this.redHeadingDescription1.HeadingText = "redHeadingDescription";
            this.redHeadingDescription1.Location = new System.Drawing.Point(0, 0);
            this.redHeadingDescription1.Margin = new System.Windows.Forms.Padding(0);
            this.redHeadingDescription1.Name = "redHeadingDescription1";
            this.redHeadingDescription1.Padding = new System.Windows.Forms.Padding(5, 2, 5, 0);
            this.redHeadingDescription1.Size = new System.Drawing.Size(464, 32);
            this.redHeadingDescription1.TabIndex = 12;
            // 
            // bottomButtonPanel1
            // 
            this.bottomButtonPanel1.Controls.Add(this.okButton);
            this.bottomButtonPanel1.Controls.Add(this.cancelButton);
            this.bottomButtonPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomButtonPanel1.Location = new System.Drawing.Point(0, 445);
            this.bottomButtonPanel1.Name = "bottomButtonPanel1";
            this.bottomButtonPanel1.Size = new System.Drawing.Size(464, 50);
            this.bottomButtonPanel1.TabIndex = 11;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(297, 15);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 9;
            this.okButton.Text = "button2";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.Location = new System.Drawing.Point(378, 15);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 8;
            this.cancelButton.Text = "button1";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // AddDimensionForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(464, 495);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.dataSourceButton);
            this.Controls.Add(this.dimensionTypeGroupBox);
            this.Controls.Add(this.redHeadingDescription1);
            this.Controls.Add(this.keyColumnsTreeView);
            this.Controls.Add(this.sourceTableDropDown);
            this.Controls.Add(this.displayNameTextbox);
            this.Controls.Add(this.nameTextbox);
            this.Controls.Add(this.primaryKeyColumnsLabel);
            this.Controls.Add(this.sourceTableLabel);
            this.Controls.Add(this.displayNameLabel);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.bottomButtonPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "AddDimensionForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "AddDimensionForm";
            this.dimensionTypeGroupBox.ResumeLayout(false);
            this.dimensionTypeGroupBox.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.bottomButtonPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.Label displayNameLabel;
        private System.Windows.Forms.Label sourceTableLabel;
        private System.Windows.Forms.Label primaryKeyColumnsLabel;
        private System.Windows.Forms.TextBox nameTextbox;
        private System.Windows.Forms.TextBox displayNameTextbox;
        private System.Windows.Forms.ComboBox sourceTableDropDown;
        private System.Windows.Forms.TreeView keyColumnsTreeView;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private Accelerator.Pages.PageControls.BottomButtonPanel bottomButtonPanel1;
        private Accelerator.Pages.PageControls.RedHeadingDescription redHeadingDescription1;
        private System.Windows.Forms.GroupBox dimensionTypeGroupBox;
        private System.Windows.Forms.RadioButton periodRadioButton;
        private System.Windows.Forms.RadioButton regularRadioButton;
        private System.Windows.Forms.Button dataSourceButton;
        private System.Windows.Forms.ToolTip dataSourceToolTip;
        private System.Windows.Forms.ContextMenuStrip dataSourceMenuStrip;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.RadioButton radioButton3;
        private System.Windows.Forms.ComboBox comboBox2;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.RadioButton radioButton1;
    }
}
