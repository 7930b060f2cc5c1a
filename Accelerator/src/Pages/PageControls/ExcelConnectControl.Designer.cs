namespace Accelerator.Pages.PageControls
{
    partial class ExcelConnectControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExcelConnectControl));
            this.sheetLabel = new System.Windows.Forms.Label();
            this.fileLabel = new System.Windows.Forms.Label();
            this.firstRowColumnNamesCheckBox = new System.Windows.Forms.CheckBox();
            this.fileTextBox = new System.Windows.Forms.TextBox();
            this.openFileButton = new System.Windows.Forms.Button();
            this.sheetComboBox = new System.Windows.Forms.ComboBox();
            this.keyColumnsTreeView = new System.Windows.Forms.TreeView();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.previewButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // sheetLabel
            // 
            this.sheetLabel.AutoSize = true;
            this.sheetLabel.Location = new System.Drawing.Point(15, 47);
            this.sheetLabel.Name = "sheetLabel";
            this.sheetLabel.Size = new System.Drawing.Size(33, 13);
            this.sheetLabel.TabIndex = 16;
            this.sheetLabel.Text = "sheet";
            // 
            // fileLabel
            // 
            this.fileLabel.AutoSize = true;
            this.fileLabel.Location = new System.Drawing.Point(15, 20);
            this.fileLabel.Name = "fileLabel";
            this.fileLabel.Size = new System.Drawing.Size(48, 13);
            this.fileLabel.TabIndex = 9;
            this.fileLabel.Text = "fileName";
            // 
            // firstRowColumnNamesCheckBox
            // 
            this.firstRowColumnNamesCheckBox.AutoSize = true;
            this.firstRowColumnNamesCheckBox.Checked = true;
            this.firstRowColumnNamesCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.firstRowColumnNamesCheckBox.Location = new System.Drawing.Point(133, 71);
            this.firstRowColumnNamesCheckBox.Name = "firstRowColumnNamesCheckBox";
            this.firstRowColumnNamesCheckBox.Size = new System.Drawing.Size(132, 17);
            this.firstRowColumnNamesCheckBox.TabIndex = 2;
            this.firstRowColumnNamesCheckBox.Text = "firstRowColumnNames";
            this.firstRowColumnNamesCheckBox.UseVisualStyleBackColor = true;
            this.firstRowColumnNamesCheckBox.CheckedChanged += new System.EventHandler(this.firstRowColumnNamesCheckBox_CheckedChanged);
            // 
            // fileTextBox
            // 
            this.fileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fileTextBox.BackColor = System.Drawing.Color.White;
            this.fileTextBox.Location = new System.Drawing.Point(133, 17);
            this.fileTextBox.Name = "fileTextBox";
            this.fileTextBox.ReadOnly = true;
            this.fileTextBox.Size = new System.Drawing.Size(255, 20);
            this.fileTextBox.TabIndex = 17;
            // 
            // openFileButton
            // 
            this.openFileButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.openFileButton.Location = new System.Drawing.Point(396, 16);
            this.openFileButton.Name = "openFileButton";
            this.openFileButton.Size = new System.Drawing.Size(25, 21);
            this.openFileButton.TabIndex = 18;
            this.openFileButton.Text = "...";
            this.openFileButton.UseVisualStyleBackColor = true;
            this.openFileButton.Click += new System.EventHandler(this.openFileButton_Click);
            // 
            // sheetComboBox
            // 
            this.sheetComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sheetComboBox.FormattingEnabled = true;
            this.sheetComboBox.Location = new System.Drawing.Point(133, 44);
            this.sheetComboBox.Name = "sheetComboBox";
            this.sheetComboBox.Size = new System.Drawing.Size(255, 21);
            this.sheetComboBox.TabIndex = 19;
            this.sheetComboBox.SelectedIndexChanged += new System.EventHandler(this.sheetComboBox_SelectedIndexChanged);
            // 
            // keyColumnsTreeView
            // 
            this.keyColumnsTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.keyColumnsTreeView.ImageIndex = 1;
            this.keyColumnsTreeView.ImageList = this.imageList;
            this.keyColumnsTreeView.Location = new System.Drawing.Point(133, 94);
            this.keyColumnsTreeView.Name = "keyColumnsTreeView";
            this.keyColumnsTreeView.SelectedImageIndex = 1;
            this.keyColumnsTreeView.ShowLines = false;
            this.keyColumnsTreeView.ShowNodeToolTips = true;
            this.keyColumnsTreeView.ShowPlusMinus = false;
            this.keyColumnsTreeView.ShowRootLines = false;
            this.keyColumnsTreeView.Size = new System.Drawing.Size(255, 51);
            this.keyColumnsTreeView.TabIndex = 22;
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "Table.png");
            this.imageList.Images.SetKeyName(1, "Column.png");
            // 
            // previewButton
            // 
            this.previewButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.previewButton.Enabled = false;
            this.previewButton.Location = new System.Drawing.Point(322, 151);
            this.previewButton.Name = "previewButton";
            this.previewButton.Size = new System.Drawing.Size(66, 23);
            this.previewButton.TabIndex = 23;
            this.previewButton.Text = "preview";
            this.previewButton.UseVisualStyleBackColor = true;
            this.previewButton.Click += new System.EventHandler(this.previewButton_Click);
            // 
            // ExcelConnectControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.previewButton);
            this.Controls.Add(this.keyColumnsTreeView);
            this.Controls.Add(this.sheetComboBox);
            this.Controls.Add(this.openFileButton);
            this.Controls.Add(this.fileTextBox);
            this.Controls.Add(this.sheetLabel);
            this.Controls.Add(this.firstRowColumnNamesCheckBox);
            this.Controls.Add(this.fileLabel);
            this.Name = "ExcelConnectControl";
            this.Size = new System.Drawing.Size(435, 186);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label sheetLabel;
        private System.Windows.Forms.Label fileLabel;
        private System.Windows.Forms.CheckBox firstRowColumnNamesCheckBox;
        private System.Windows.Forms.TextBox fileTextBox;
        private System.Windows.Forms.Button openFileButton;
        private System.Windows.Forms.ComboBox sheetComboBox;
        private System.Windows.Forms.TreeView keyColumnsTreeView;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.Button previewButton;
    }
}
