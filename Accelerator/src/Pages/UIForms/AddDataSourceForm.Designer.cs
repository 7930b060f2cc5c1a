namespace Accelerator.Pages.UIForms
{
    partial class AddDataSourceForm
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
            this.redHeadingDescription1 = new Accelerator.Pages.PageControls.RedHeadingDescription();
            this.nameLabel = new System.Windows.Forms.Label();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.typeLabel = new System.Windows.Forms.Label();
            this.sqlServerRadioButton = new System.Windows.Forms.RadioButton();
            this.excelRadioButton = new System.Windows.Forms.RadioButton();
            this.sqlServerConnectControl = new Accelerator.Pages.PageControls.SQLServerDatabaseConnectControl();
            this.bottomButtonPanel1 = new Accelerator.Pages.PageControls.BottomButtonPanel();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.bottomButtonPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // redHeadingDescription1
            // 
            this.redHeadingDescription1.Dock = System.Windows.Forms.DockStyle.Top;
            this.redHeadingDescription1.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.redHeadingDescription1.HeadingText = "redHeadingDescription";
            this.redHeadingDescription1.Margin = new System.Windows.Forms.Padding(0);
            this.redHeadingDescription1.Name = "redHeadingDescription1";
            this.redHeadingDescription1.Padding = new System.Windows.Forms.Padding(5, 2, 5, 0);
            this.redHeadingDescription1.Size = new System.Drawing.Size(520, 32);
            this.redHeadingDescription1.TabIndex = 0;
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new System.Drawing.Point(15, 50);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.TabIndex = 1;
            this.nameLabel.Text = "name";
            // 
            // nameTextBox
            // 
            this.nameTextBox.Location = new System.Drawing.Point(148, 47);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new System.Drawing.Size(255, 20);
            this.nameTextBox.TabIndex = 2;
            // 
            // typeLabel
            // 
            this.typeLabel.AutoSize = true;
            this.typeLabel.Location = new System.Drawing.Point(15, 78);
            this.typeLabel.Name = "typeLabel";
            this.typeLabel.TabIndex = 3;
            this.typeLabel.Text = "type";
            // 
            // sqlServerRadioButton
            // 
            this.sqlServerRadioButton.Checked = true;
            this.sqlServerRadioButton.Location = new System.Drawing.Point(148, 75);
            this.sqlServerRadioButton.Name = "sqlServerRadioButton";
            this.sqlServerRadioButton.Size = new System.Drawing.Size(160, 20);
            this.sqlServerRadioButton.TabIndex = 4;
            this.sqlServerRadioButton.TabStop = true;
            this.sqlServerRadioButton.Text = "SQL Server";
            this.sqlServerRadioButton.UseVisualStyleBackColor = true;
            this.sqlServerRadioButton.CheckedChanged += new System.EventHandler(this.typeRadioButton_CheckedChanged);
            // 
            // excelRadioButton
            // 
            this.excelRadioButton.Location = new System.Drawing.Point(314, 75);
            this.excelRadioButton.Name = "excelRadioButton";
            this.excelRadioButton.Size = new System.Drawing.Size(190, 20);
            this.excelRadioButton.TabIndex = 5;
            this.excelRadioButton.Text = "Microsoft Office Excel";
            this.excelRadioButton.UseVisualStyleBackColor = true;
            this.excelRadioButton.CheckedChanged += new System.EventHandler(this.typeRadioButton_CheckedChanged);
            // 
            // sqlServerConnectControl
            // 
            this.sqlServerConnectControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sqlServerConnectControl.Location = new System.Drawing.Point(0, 100);
            this.sqlServerConnectControl.Name = "sqlServerConnectControl";
            this.sqlServerConnectControl.Size = new System.Drawing.Size(505, 190);
            this.sqlServerConnectControl.TabIndex = 6;
            // 
            // bottomButtonPanel1
            // 
            this.bottomButtonPanel1.Controls.Add(this.okButton);
            this.bottomButtonPanel1.Controls.Add(this.cancelButton);
            this.bottomButtonPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomButtonPanel1.Name = "bottomButtonPanel1";
            this.bottomButtonPanel1.Size = new System.Drawing.Size(520, 50);
            this.bottomButtonPanel1.TabIndex = 7;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(349, 14);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "ok";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(430, 14);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // AddDataSourceForm
            // 
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(520, 345);
            this.Controls.Add(this.sqlServerConnectControl);
            this.Controls.Add(this.excelRadioButton);
            this.Controls.Add(this.sqlServerRadioButton);
            this.Controls.Add(this.typeLabel);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.redHeadingDescription1);
            this.Controls.Add(this.bottomButtonPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddDataSourceForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.bottomButtonPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Accelerator.Pages.PageControls.RedHeadingDescription redHeadingDescription1;
        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.Label typeLabel;
        private System.Windows.Forms.RadioButton sqlServerRadioButton;
        private System.Windows.Forms.RadioButton excelRadioButton;
        private Accelerator.Pages.PageControls.SQLServerDatabaseConnectControl sqlServerConnectControl;
        private Accelerator.Pages.PageControls.BottomButtonPanel bottomButtonPanel1;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
