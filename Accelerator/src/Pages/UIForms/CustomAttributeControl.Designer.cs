namespace Accelerator.Pages.UIForms
{
    partial class CustomAttributeControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.deletePictureBox = new System.Windows.Forms.PictureBox();
            this.nameLabel = new System.Windows.Forms.Label();
            this.sourceLabel = new System.Windows.Forms.Label();
            this.displayNameLabel = new System.Windows.Forms.Label();
            this.displayNameTextBox = new System.Windows.Forms.TextBox();
            this.sourceTextLabel = new System.Windows.Forms.Label();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.enumsPictureBox = new System.Windows.Forms.PictureBox();
            this.sortingPictureBox = new System.Windows.Forms.PictureBox();
            this.sortingHoverText = new System.Windows.Forms.ToolTip(this.components);
            this.enumHoverText = new System.Windows.Forms.ToolTip(this.components);
            this.panel2 = new System.Windows.Forms.Panel();
            this.visibleCheckBox = new System.Windows.Forms.CheckBox();
            this.visibleLabel = new System.Windows.Forms.Label();
            this.folderComboBox = new System.Windows.Forms.ComboBox();
            this.folderLabel = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.expandPictureBox = new System.Windows.Forms.PictureBox();
            this.headingLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.deletePictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.enumsPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sortingPictureBox)).BeginInit();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.expandPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // deletePictureBox
            // 
            this.deletePictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.deletePictureBox.BackColor = System.Drawing.Color.Transparent;
            this.deletePictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.deletePictureBox.Image = global::Accelerator.Properties.Resources.CloseWindow;
            this.deletePictureBox.Location = new System.Drawing.Point(510, 4);
            this.deletePictureBox.Name = "deletePictureBox";
            this.deletePictureBox.Size = new System.Drawing.Size(16, 16);
            this.deletePictureBox.TabIndex = 0;
            this.deletePictureBox.TabStop = false;
            this.deletePictureBox.Click += new System.EventHandler(this.deletePictureBox_Click);
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.BackColor = System.Drawing.Color.Transparent;
            this.nameLabel.Location = new System.Drawing.Point(7, 13);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(38, 13);
            this.nameLabel.TabIndex = 1;
            this.nameLabel.Text = "Name:";
            // 
            // sourceLabel
            // 
            this.sourceLabel.AutoSize = true;
            this.sourceLabel.BackColor = System.Drawing.Color.Transparent;
            this.sourceLabel.Location = new System.Drawing.Point(7, 61);
            this.sourceLabel.Name = "sourceLabel";
            this.sourceLabel.Size = new System.Drawing.Size(44, 13);
            this.sourceLabel.TabIndex = 2;
            this.sourceLabel.Text = "Source:";
            // 
            // displayNameLabel
            // 
            this.displayNameLabel.AutoSize = true;
            this.displayNameLabel.BackColor = System.Drawing.Color.Transparent;
            this.displayNameLabel.Location = new System.Drawing.Point(7, 37);
            this.displayNameLabel.Name = "displayNameLabel";
            this.displayNameLabel.Size = new System.Drawing.Size(75, 13);
            this.displayNameLabel.TabIndex = 3;
            this.displayNameLabel.Text = "Display Name:";
            // 
            // displayNameTextBox
            // 
            this.displayNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.displayNameTextBox.Location = new System.Drawing.Point(103, 34);
            this.displayNameTextBox.Name = "displayNameTextBox";
            this.displayNameTextBox.Size = new System.Drawing.Size(413, 20);
            this.displayNameTextBox.TabIndex = 100;
            this.displayNameTextBox.TextChanged += new System.EventHandler(this.displayNameTextBox_TextChanged);
            // 
            // sourceTextLabel
            // 
            this.sourceTextLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sourceTextLabel.AutoEllipsis = true;
            this.sourceTextLabel.BackColor = System.Drawing.Color.Transparent;
            this.sourceTextLabel.Location = new System.Drawing.Point(103, 61);
            this.sourceTextLabel.Name = "sourceTextLabel";
            this.sourceTextLabel.Size = new System.Drawing.Size(355, 13);
            this.sourceTextLabel.TabIndex = 5;
            this.sourceTextLabel.Text = "label1";
            // 
            // nameTextBox
            // 
            this.nameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.nameTextBox.BackColor = System.Drawing.Color.White;
            this.nameTextBox.Location = new System.Drawing.Point(103, 10);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new System.Drawing.Size(413, 20);
            this.nameTextBox.TabIndex = 99;
            this.nameTextBox.TextChanged += new System.EventHandler(this.nameTextBox_TextChanged);
            // 
            // enumsPictureBox
            // 
            this.enumsPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.enumsPictureBox.BackColor = System.Drawing.Color.Transparent;
            this.enumsPictureBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.enumsPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.enumsPictureBox.Image = global::Accelerator.Properties.Resources.NumberedListBase;
            this.enumsPictureBox.Location = new System.Drawing.Point(500, 60);
            this.enumsPictureBox.Name = "enumsPictureBox";
            this.enumsPictureBox.Size = new System.Drawing.Size(16, 16);
            this.enumsPictureBox.TabIndex = 101;
            this.enumsPictureBox.TabStop = false;
            this.enumsPictureBox.Click += new System.EventHandler(this.enumsPictureBox_Click);
            this.enumsPictureBox.MouseEnter += new System.EventHandler(this.enumsPictureBox_MouseEnter);
            // 
            // sortingPictureBox
            // 
            this.sortingPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.sortingPictureBox.BackColor = System.Drawing.Color.Transparent;
            this.sortingPictureBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.sortingPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.sortingPictureBox.Image = global::Accelerator.Properties.Resources.SortOrderBase;
            this.sortingPictureBox.Location = new System.Drawing.Point(480, 60);
            this.sortingPictureBox.Name = "sortingPictureBox";
            this.sortingPictureBox.Size = new System.Drawing.Size(16, 16);
            this.sortingPictureBox.TabIndex = 102;
            this.sortingPictureBox.TabStop = false;
            this.sortingPictureBox.Click += new System.EventHandler(this.sortingPictureBox_Click);
            this.sortingPictureBox.MouseEnter += new System.EventHandler(this.sortingPictureBox_MouseEnter);
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.visibleCheckBox);
            this.panel2.Controls.Add(this.visibleLabel);
            this.panel2.Controls.Add(this.folderComboBox);
            this.panel2.Controls.Add(this.folderLabel);
            this.panel2.Controls.Add(this.nameTextBox);
            this.panel2.Controls.Add(this.nameLabel);
            this.panel2.Controls.Add(this.enumsPictureBox);
            this.panel2.Controls.Add(this.sortingPictureBox);
            this.panel2.Controls.Add(this.displayNameLabel);
            this.panel2.Controls.Add(this.displayNameTextBox);
            this.panel2.Controls.Add(this.sourceTextLabel);
            this.panel2.Controls.Add(this.sourceLabel);
            this.panel2.Location = new System.Drawing.Point(2, 26);
            this.panel2.Margin = new System.Windows.Forms.Padding(0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(529, 137);
            this.panel2.TabIndex = 104;
            // 
            // visibleCheckBox
            // 
            this.visibleCheckBox.AutoSize = true;
            this.visibleCheckBox.Location = new System.Drawing.Point(102, 86);
            this.visibleCheckBox.Name = "visibleCheckBox";
            this.visibleCheckBox.Size = new System.Drawing.Size(15, 14);
            this.visibleCheckBox.TabIndex = 106;
            this.visibleCheckBox.UseVisualStyleBackColor = true;
            // 
            // visibleLabel
            // 
            this.visibleLabel.AutoSize = true;
            this.visibleLabel.BackColor = System.Drawing.Color.Transparent;
            this.visibleLabel.Location = new System.Drawing.Point(7, 86);
            this.visibleLabel.Name = "visibleLabel";
            this.visibleLabel.Size = new System.Drawing.Size(40, 13);
            this.visibleLabel.TabIndex = 105;
            this.visibleLabel.Text = "Visible:";
            // 
            // folderComboBox
            // 
            this.folderComboBox.BackColor = System.Drawing.Color.White;
            this.folderComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.folderComboBox.ForeColor = System.Drawing.SystemColors.WindowText;
            this.folderComboBox.FormattingEnabled = true;
            this.folderComboBox.Location = new System.Drawing.Point(102, 106);
            this.folderComboBox.Name = "folderComboBox";
            this.folderComboBox.Size = new System.Drawing.Size(102, 21);
            this.folderComboBox.TabIndex = 104;
            this.folderComboBox.DropDown += new System.EventHandler(this.folderComboBox_DropDown);
            this.folderComboBox.SelectionChangeCommitted += new System.EventHandler(this.folderComboBox_SelectionChangeCommitted);
            // 
            // folderLabel
            // 
            this.folderLabel.AutoSize = true;
            this.folderLabel.BackColor = System.Drawing.Color.Transparent;
            this.folderLabel.Location = new System.Drawing.Point(7, 109);
            this.folderLabel.Name = "folderLabel";
            this.folderLabel.Size = new System.Drawing.Size(76, 13);
            this.folderLabel.TabIndex = 103;
            this.folderLabel.Text = "Display Folder:";
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.expandPictureBox);
            this.panel1.Controls.Add(this.headingLabel);
            this.panel1.Controls.Add(this.deletePictureBox);
            this.panel1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.panel1.Location = new System.Drawing.Point(2, 2);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(529, 25);
            this.panel1.TabIndex = 103;
            this.panel1.Click += new System.EventHandler(this.panel1_Click);
            // 
            // expandPictureBox
            // 
            this.expandPictureBox.BackColor = System.Drawing.Color.Transparent;
            this.expandPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.expandPictureBox.Image = global::Accelerator.Properties.Resources.ControlExpanded;
            this.expandPictureBox.Location = new System.Drawing.Point(3, 4);
            this.expandPictureBox.Name = "expandPictureBox";
            this.expandPictureBox.Size = new System.Drawing.Size(16, 16);
            this.expandPictureBox.TabIndex = 8;
            this.expandPictureBox.TabStop = false;
            this.expandPictureBox.Click += new System.EventHandler(this.expandPictureBox_Click);
            // 
            // headingLabel
            // 
            this.headingLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.headingLabel.AutoEllipsis = true;
            this.headingLabel.BackColor = System.Drawing.Color.Transparent;
            this.headingLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.headingLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(102)))), ((int)(((byte)(102)))));
            this.headingLabel.Location = new System.Drawing.Point(18, 5);
            this.headingLabel.Name = "headingLabel";
            this.headingLabel.Size = new System.Drawing.Size(468, 15);
            this.headingLabel.TabIndex = 7;
            this.headingLabel.Text = "headingLabel";
            this.headingLabel.Click += new System.EventHandler(this.headingLabel_Click);
            // 
            // CustomAttributeControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "CustomAttributeControl";
            this.Padding = new System.Windows.Forms.Padding(2, 2, 2, 3);
            this.Size = new System.Drawing.Size(533, 168);
            ((System.ComponentModel.ISupportInitialize)(this.deletePictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.enumsPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sortingPictureBox)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.expandPictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox deletePictureBox;
        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.Label sourceLabel;
        private System.Windows.Forms.Label displayNameLabel;
        private System.Windows.Forms.TextBox displayNameTextBox;
        private System.Windows.Forms.Label sourceTextLabel;
        public System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.PictureBox enumsPictureBox;
        private System.Windows.Forms.PictureBox sortingPictureBox;
        private System.Windows.Forms.ToolTip sortingHoverText;
        private System.Windows.Forms.ToolTip enumHoverText;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.PictureBox expandPictureBox;
        private System.Windows.Forms.Label headingLabel;
        private System.Windows.Forms.ComboBox folderComboBox;
        private System.Windows.Forms.Label folderLabel;
        private System.Windows.Forms.CheckBox visibleCheckBox;
        private System.Windows.Forms.Label visibleLabel;
    }
}
