namespace Accelerator.Pages.PageControls
{
    partial class SQLServerDatabaseConnectControl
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
            this.serverLabel = new System.Windows.Forms.Label();
            this.serverComboBox = new System.Windows.Forms.ComboBox();
            this.windowsSecurityCheckBox = new System.Windows.Forms.CheckBox();
            this.userNameLabel = new System.Windows.Forms.Label();
            this.userNameTextBox = new System.Windows.Forms.TextBox();
            this.passwordLabel = new System.Windows.Forms.Label();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.databaseLabel = new System.Windows.Forms.Label();
            this.databaseComboBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // serverLabel
            // 
            this.serverLabel.AutoSize = true;
            this.serverLabel.BackColor = System.Drawing.Color.Transparent;
            this.serverLabel.Location = new System.Drawing.Point(45, 28);
            this.serverLabel.Name = "serverLabel";
            this.serverLabel.TabIndex = 0;
            this.serverLabel.Text = "server";
            // 
            // serverComboBox
            // 
            this.serverComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.serverComboBox.Location = new System.Drawing.Point(200, 25);
            this.serverComboBox.Name = "serverComboBox";
            this.serverComboBox.Size = new System.Drawing.Size(300, 21);
            this.serverComboBox.TabIndex = 1;
            this.serverComboBox.DropDown += new System.EventHandler(this.serverComboBox_DropDown);
            this.serverComboBox.TextChanged += new System.EventHandler(this.connectionField_Changed);
            // 
            // windowsSecurityCheckBox
            // 
            this.windowsSecurityCheckBox.BackColor = System.Drawing.Color.Transparent;
            this.windowsSecurityCheckBox.Checked = true;
            this.windowsSecurityCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.windowsSecurityCheckBox.Location = new System.Drawing.Point(45, 55);
            this.windowsSecurityCheckBox.Name = "windowsSecurityCheckBox";
            this.windowsSecurityCheckBox.Size = new System.Drawing.Size(400, 20);
            this.windowsSecurityCheckBox.TabIndex = 2;
            this.windowsSecurityCheckBox.Text = "windowsSecurity";
            this.windowsSecurityCheckBox.UseVisualStyleBackColor = false;
            this.windowsSecurityCheckBox.CheckedChanged += new System.EventHandler(this.connectionField_Changed);
            // 
            // userNameLabel
            // 
            this.userNameLabel.AutoSize = true;
            this.userNameLabel.BackColor = System.Drawing.Color.Transparent;
            this.userNameLabel.Location = new System.Drawing.Point(45, 83);
            this.userNameLabel.Name = "userNameLabel";
            this.userNameLabel.TabIndex = 3;
            this.userNameLabel.Text = "userName";
            // 
            // userNameTextBox
            // 
            this.userNameTextBox.Enabled = false;
            this.userNameTextBox.Location = new System.Drawing.Point(200, 80);
            this.userNameTextBox.Name = "userNameTextBox";
            this.userNameTextBox.Size = new System.Drawing.Size(200, 20);
            this.userNameTextBox.TabIndex = 4;
            this.userNameTextBox.TextChanged += new System.EventHandler(this.connectionField_Changed);
            // 
            // passwordLabel
            // 
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.BackColor = System.Drawing.Color.Transparent;
            this.passwordLabel.Location = new System.Drawing.Point(45, 108);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.TabIndex = 5;
            this.passwordLabel.Text = "password";
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.Enabled = false;
            this.passwordTextBox.Location = new System.Drawing.Point(200, 105);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.PasswordChar = '*';
            this.passwordTextBox.Size = new System.Drawing.Size(200, 20);
            this.passwordTextBox.TabIndex = 6;
            this.passwordTextBox.TextChanged += new System.EventHandler(this.connectionField_Changed);
            // 
            // databaseLabel
            // 
            this.databaseLabel.AutoSize = true;
            this.databaseLabel.BackColor = System.Drawing.Color.Transparent;
            this.databaseLabel.Location = new System.Drawing.Point(45, 143);
            this.databaseLabel.Name = "databaseLabel";
            this.databaseLabel.TabIndex = 7;
            this.databaseLabel.Text = "database";
            // 
            // databaseComboBox
            // 
            this.databaseComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.databaseComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.databaseComboBox.Location = new System.Drawing.Point(200, 140);
            this.databaseComboBox.Name = "databaseComboBox";
            this.databaseComboBox.Size = new System.Drawing.Size(300, 21);
            this.databaseComboBox.TabIndex = 8;
            this.databaseComboBox.DropDown += new System.EventHandler(this.databaseComboBox_DropDown);
            this.databaseComboBox.SelectionChangeCommitted += new System.EventHandler(this.databaseComboBox_SelectionChangeCommitted);
            // 
            // SQLServerDatabaseConnectControl
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.databaseComboBox);
            this.Controls.Add(this.databaseLabel);
            this.Controls.Add(this.passwordTextBox);
            this.Controls.Add(this.passwordLabel);
            this.Controls.Add(this.userNameTextBox);
            this.Controls.Add(this.userNameLabel);
            this.Controls.Add(this.windowsSecurityCheckBox);
            this.Controls.Add(this.serverComboBox);
            this.Controls.Add(this.serverLabel);
            this.Name = "SQLServerDatabaseConnectControl";
            this.Size = new System.Drawing.Size(500, 166);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label serverLabel;
        private System.Windows.Forms.ComboBox serverComboBox;
        private System.Windows.Forms.CheckBox windowsSecurityCheckBox;
        private System.Windows.Forms.Label userNameLabel;
        private System.Windows.Forms.TextBox userNameTextBox;
        private System.Windows.Forms.Label passwordLabel;
        private System.Windows.Forms.TextBox passwordTextBox;
        private System.Windows.Forms.Label databaseLabel;
        private System.Windows.Forms.ComboBox databaseComboBox;
    }
}
