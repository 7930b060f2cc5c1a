using Accelerator.Properties;
namespace Accelerator.Pages.UIForms
{
    partial class CustomErpDenormalizationDialog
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.nameTextbox = new System.Windows.Forms.TextBox();
            this.nameLabel = new System.Windows.Forms.Label();
            this.tableLabel = new System.Windows.Forms.Label();
            this.dataSourceToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.dataSourceButton = new System.Windows.Forms.Button();
            this.fromTableComboBox = new System.Windows.Forms.ComboBox();
            this.dataSourceMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.functionComboBox = new System.Windows.Forms.ComboBox();
            this.columnCombobox = new System.Windows.Forms.ComboBox();
            this.functionLabel = new System.Windows.Forms.Label();
            this.columnLabel = new System.Windows.Forms.Label();
            this.bottomButtonPanel1 = new Pages.PageControls.BottomButtonPanel();
            this.redHeadingDescription1 = new Pages.PageControls.RedHeadingDescription();
            this.keyPairsDataGridView = new System.Windows.Forms.DataGridView();
            this.sourceColumnCombo = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.operatorColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.destinationColumnCombo = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.joinLabel = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            ((System.ComponentModel.ISupportInitialize)(this.keyPairsDataGridView)).BeginInit();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Location = new System.Drawing.Point(398, 457);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 6;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button2.Location = new System.Drawing.Point(317, 457);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 5;
            this.button2.Text = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // nameTextbox
            // 
            this.nameTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.nameTextbox.Location = new System.Drawing.Point(15, 59);
            this.nameTextbox.Name = "nameTextbox";
            this.nameTextbox.Size = new System.Drawing.Size(445, 20);
            this.nameTextbox.TabIndex = 2;
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new System.Drawing.Point(12, 43);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(33, 13);
            this.nameLabel.TabIndex = 0;
            this.nameLabel.Text = "name";
            // 
            // tableLabel
            // 
            this.tableLabel.AutoSize = true;
            this.tableLabel.Location = new System.Drawing.Point(12, 92);
            this.tableLabel.Name = "tableLabel";
            this.tableLabel.Size = new System.Drawing.Size(35, 13);
            this.tableLabel.TabIndex = 21;
            this.tableLabel.Text = "label2";
            // 
            // dataSourceButton
            // 
            this.dataSourceButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.dataSourceButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.dataSourceButton.FlatAppearance.BorderSize = 0;
            this.dataSourceButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.dataSourceButton.ForeColor = System.Drawing.Color.White;
            this.dataSourceButton.Image = global::Accelerator.Properties.Resources.SelectDatabase;
            this.dataSourceButton.Location = new System.Drawing.Point(462, 107);
            this.dataSourceButton.Name = "dataSourceButton";
            this.dataSourceButton.Size = new System.Drawing.Size(18, 23);
            this.dataSourceButton.TabIndex = 24;
            this.dataSourceButton.UseVisualStyleBackColor = true;
            this.dataSourceButton.Click += new System.EventHandler(this.dataSourceButton_Click);
            // 
            // fromTableComboBox
            // 
            this.fromTableComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fromTableComboBox.FormattingEnabled = true;
            this.fromTableComboBox.Location = new System.Drawing.Point(15, 108);
            this.fromTableComboBox.Name = "fromTableComboBox";
            this.fromTableComboBox.Size = new System.Drawing.Size(444, 21);
            this.fromTableComboBox.TabIndex = 23;
            this.fromTableComboBox.SelectedIndexChanged += new System.EventHandler(this.fromTableComboBox_SelectedIndexChanged);
            // 
            // dataSourceMenuStrip
            // 
            this.dataSourceMenuStrip.Name = "dataSourceMenuStrip";
            this.dataSourceMenuStrip.Size = new System.Drawing.Size(61, 4);
            this.dataSourceMenuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.dataSourceMenuStrip_ItemClicked);
            // 
            // functionComboBox
            // 
            this.functionComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.functionComboBox.BackColor = System.Drawing.Color.White;
            this.functionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.functionComboBox.ForeColor = System.Drawing.SystemColors.WindowText;
            this.functionComboBox.FormattingEnabled = true;
            this.functionComboBox.Location = new System.Drawing.Point(15, 156);
            this.functionComboBox.Name = "functionComboBox";
            this.functionComboBox.Size = new System.Drawing.Size(118, 21);
            this.functionComboBox.TabIndex = 25;
            // 
            // columnCombobox
            // 
            this.columnCombobox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.columnCombobox.BackColor = System.Drawing.Color.White;
            this.columnCombobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.columnCombobox.ForeColor = System.Drawing.SystemColors.WindowText;
            this.columnCombobox.FormattingEnabled = true;
            this.columnCombobox.Location = new System.Drawing.Point(154, 156);
            this.columnCombobox.Name = "columnCombobox";
            this.columnCombobox.Size = new System.Drawing.Size(305, 21);
            this.columnCombobox.TabIndex = 26;
            // 
            // functionLabel
            // 
            this.functionLabel.AutoSize = true;
            this.functionLabel.Location = new System.Drawing.Point(12, 140);
            this.functionLabel.Name = "functionLabel";
            this.functionLabel.Size = new System.Drawing.Size(35, 13);
            this.functionLabel.TabIndex = 27;
            this.functionLabel.Text = "label2";
            // 
            // columnLabel
            // 
            this.columnLabel.AutoSize = true;
            this.columnLabel.Location = new System.Drawing.Point(151, 140);
            this.columnLabel.Name = "columnLabel";
            this.columnLabel.Size = new System.Drawing.Size(35, 13);
            this.columnLabel.TabIndex = 28;
            this.columnLabel.Text = "label2";
            // 
            // bottomButtonPanel1
            // 
            this.bottomButtonPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomButtonPanel1.Location = new System.Drawing.Point(0, 442);
            this.bottomButtonPanel1.Name = "bottomButtonPanel1";
            this.bottomButtonPanel1.Size = new System.Drawing.Size(488, 50);
            this.bottomButtonPanel1.TabIndex = 13;
            // 
            // redHeadingDescription1
            // 
            this.redHeadingDescription1.Dock = System.Windows.Forms.DockStyle.Top;
            this.redHeadingDescription1.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.redHeadingDescription1.HeadingText = "customCalculationDescription";
            this.redHeadingDescription1.Location = new System.Drawing.Point(0, 0);
            this.redHeadingDescription1.Margin = new System.Windows.Forms.Padding(0);
            this.redHeadingDescription1.Name = "redHeadingDescription1";
            this.redHeadingDescription1.Padding = new System.Windows.Forms.Padding(5, 2, 5, 0);
            this.redHeadingDescription1.Size = new System.Drawing.Size(488, 32);
            this.redHeadingDescription1.TabIndex = 12;
            // 
            // keyPairsDataGridView
            // 
            this.keyPairsDataGridView.AllowUserToAddRows = false;
            this.keyPairsDataGridView.AllowUserToDeleteRows = false;
            this.keyPairsDataGridView.AllowUserToResizeColumns = false;
            this.keyPairsDataGridView.AllowUserToResizeRows = false;
            this.keyPairsDataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.keyPairsDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.keyPairsDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.keyPairsDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.sourceColumnCombo,
            this.operatorColumn,
            this.destinationColumnCombo});
            this.keyPairsDataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.keyPairsDataGridView.Location = new System.Drawing.Point(15, 211);
            this.keyPairsDataGridView.MultiSelect = false;
            this.keyPairsDataGridView.Name = "keyPairsDataGridView";
            this.keyPairsDataGridView.RowHeadersVisible = false;
            this.keyPairsDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToDisplayedHeaders;
            this.keyPairsDataGridView.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.keyPairsDataGridView.ShowCellToolTips = false;
            this.keyPairsDataGridView.ShowEditingIcon = false;
            this.keyPairsDataGridView.Size = new System.Drawing.Size(444, 118);
            this.keyPairsDataGridView.TabIndex = 30;
            this.keyPairsDataGridView.CurrentCellDirtyStateChanged += new System.EventHandler(this.keyPairsDataGridView_CurrentCellDirtyStateChanged_1);
            // 
            // sourceColumnCombo
            // 
            this.sourceColumnCombo.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.sourceColumnCombo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.sourceColumnCombo.HeaderText = "foreignKeyColumns";
            this.sourceColumnCombo.Name = "sourceColumnCombo";
            // 
            // operatorColumn
            // 
            this.operatorColumn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.operatorColumn.HeaderText = "operator";
            this.operatorColumn.Name = "operatorColumn";
            this.operatorColumn.Width = 50;
            // 
            // destinationColumnCombo
            // 
            this.destinationColumnCombo.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.destinationColumnCombo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.destinationColumnCombo.HeaderText = "primaryKeyColumns";
            this.destinationColumnCombo.Name = "destinationColumnCombo";
            // 
            // joinLabel
            // 
            this.joinLabel.AutoSize = true;
            this.joinLabel.Location = new System.Drawing.Point(12, 195);
            this.joinLabel.Name = "joinLabel";
            this.joinLabel.Size = new System.Drawing.Size(35, 13);
            this.joinLabel.TabIndex = 31;
            this.joinLabel.Text = "label2";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.radioButton3);
            this.panel2.Controls.Add(this.comboBox2);
            this.panel2.Controls.Add(this.comboBox1);
            this.panel2.Controls.Add(this.radioButton2);
            this.panel2.Controls.Add(this.radioButton1);
            this.panel2.Location = new System.Drawing.Point(16, 346);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(444, 76);
            this.panel2.TabIndex = 32;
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
            this.comboBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox2.DisplayMember = "Name";
            this.comboBox2.FormattingEnabled = true;
            this.comboBox2.Location = new System.Drawing.Point(209, 32);
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.Size = new System.Drawing.Size(233, 21);
            this.comboBox2.TabIndex = 13;
            // 
            // comboBox1
            // 
            this.comboBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox1.BackColor = System.Drawing.Color.White;
            this.comboBox1.DisplayMember = "Name";
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.ItemHeight = 13;
            this.comboBox1.Location = new System.Drawing.Point(209, 7);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(233, 21);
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
            // CustomErpDenormalizationDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(488, 492);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.joinLabel);
            this.Controls.Add(this.keyPairsDataGridView);
            this.Controls.Add(this.columnLabel);
            this.Controls.Add(this.functionLabel);
            this.Controls.Add(this.functionComboBox);
            this.Controls.Add(this.columnCombobox);
            this.Controls.Add(this.dataSourceButton);
            this.Controls.Add(this.fromTableComboBox);
            this.Controls.Add(this.tableLabel);
            this.Controls.Add(this.nameTextbox);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.bottomButtonPanel1);
            this.Controls.Add(this.redHeadingDescription1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomErpDenormalizationDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "CustomErpDenormalizationDialog";
            ((System.ComponentModel.ISupportInitialize)(this.keyPairsDataGridView)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Accelerator.Pages.PageControls.RedHeadingDescription redHeadingDescription1;
        private Accelerator.Pages.PageControls.BottomButtonPanel bottomButtonPanel1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.TextBox nameTextbox;
        private System.Windows.Forms.Label tableLabel;
        private System.Windows.Forms.ToolTip dataSourceToolTip;
        private System.Windows.Forms.Button dataSourceButton;
        private System.Windows.Forms.ComboBox fromTableComboBox;
        private System.Windows.Forms.ContextMenuStrip dataSourceMenuStrip;
        private System.Windows.Forms.ComboBox functionComboBox;
        private System.Windows.Forms.ComboBox columnCombobox;
        private System.Windows.Forms.Label functionLabel;
        private System.Windows.Forms.Label columnLabel;
        private System.Windows.Forms.DataGridView keyPairsDataGridView;
        private System.Windows.Forms.Label joinLabel;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.RadioButton radioButton3;
        private System.Windows.Forms.ComboBox comboBox2;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.DataGridViewComboBoxColumn sourceColumnCombo;
        private System.Windows.Forms.DataGridViewComboBoxColumn operatorColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn destinationColumnCombo;

    }
}
