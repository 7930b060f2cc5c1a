namespace Accelerator.Pages.PageControls
{
    partial class CRMOnlineCompanyControl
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
            this.serverTextBox = new System.Windows.Forms.TextBox();
            this.userNameLabel = new System.Windows.Forms.Label();
            this.userNameTextBox = new System.Windows.Forms.TextBox();
            this.passwordLabel = new System.Windows.Forms.Label();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.connectButton = new System.Windows.Forms.Button();
            this.companiesLabel = new System.Windows.Forms.Label();
            this.companiesListBox = new System.Windows.Forms.CheckedListBox();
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
            // serverTextBox
            // 
            this.serverTextBox.Location = new System.Drawing.Point(200, 25);
            this.serverTextBox.Name = "serverTextBox";
            this.serverTextBox.Size = new System.Drawing.Size(250, 20);
            this.serverTextBox.TabIndex = 1;
            // 
            // userNameLabel
            // 
            this.userNameLabel.AutoSize = true;
            this.userNameLabel.BackColor = System.Drawing.Color.Transparent;
            this.userNameLabel.Location = new System.Drawing.Point(45, 58);
            this.userNameLabel.Name = "userNameLabel";
            this.userNameLabel.TabIndex = 2;
            this.userNameLabel.Text = "userName";
            // 
            // userNameTextBox
            // 
            this.userNameTextBox.Location = new System.Drawing.Point(200, 55);
            this.userNameTextBox.Name = "userNameTextBox";
            this.userNameTextBox.Size = new System.Drawing.Size(250, 20);
            this.userNameTextBox.TabIndex = 3;
            // 
            // passwordLabel
            // 
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.BackColor = System.Drawing.Color.Transparent;
            this.passwordLabel.Location = new System.Drawing.Point(45, 88);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.TabIndex = 4;
            this.passwordLabel.Text = "password";
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.Location = new System.Drawing.Point(200, 85);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.PasswordChar = '*';
            this.passwordTextBox.Size = new System.Drawing.Size(250, 20);
            this.passwordTextBox.TabIndex = 5;
            // 
            // connectButton
            // 
            this.connectButton.Location = new System.Drawing.Point(200, 115);
            this.connectButton.Name = "connectButton";
            this.connectButton.Size = new System.Drawing.Size(100, 23);
            this.connectButton.TabIndex = 6;
            this.connectButton.Text = "connect";
            this.connectButton.UseVisualStyleBackColor = true;
            this.connectButton.Click += new System.EventHandler(this.connectButton_Click);
            // 
            // companiesLabel
            // 
            this.companiesLabel.AutoSize = true;
            this.companiesLabel.BackColor = System.Drawing.Color.Transparent;
            this.companiesLabel.Location = new System.Drawing.Point(45, 153);
            this.companiesLabel.Name = "companiesLabel";
            this.companiesLabel.TabIndex = 7;
            this.companiesLabel.Text = "companies";
            // 
            // companiesListBox
            // 
            this.companiesListBox.CheckOnClick = true;
            this.companiesListBox.DisplayMember = "Name";
            this.companiesListBox.Location = new System.Drawing.Point(200, 150);
            this.companiesListBox.Name = "companiesListBox";
            this.companiesListBox.Size = new System.Drawing.Size(250, 150);
            this.companiesListBox.TabIndex = 8;
            // 
            // CRMOnlineCompanyControl
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.companiesListBox);
            this.Controls.Add(this.companiesLabel);
            this.Controls.Add(this.connectButton);
            this.Controls.Add(this.passwordTextBox);
            this.Controls.Add(this.passwordLabel);
            this.Controls.Add(this.userNameTextBox);
            this.Controls.Add(this.userNameLabel);
            this.Controls.Add(this.serverTextBox);
            this.Controls.Add(this.serverLabel);
            this.Name = "CRMOnlineCompanyControl";
            this.Size = new System.Drawing.Size(500, 400);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label serverLabel;
        private System.Windows.Forms.TextBox serverTextBox;
        private System.Windows.Forms.Label userNameLabel;
        private System.Windows.Forms.TextBox userNameTextBox;
        private System.Windows.Forms.Label passwordLabel;
        private System.Windows.Forms.TextBox passwordTextBox;
        private System.Windows.Forms.Button connectButton;
        private System.Windows.Forms.Label companiesLabel;
        private System.Windows.Forms.CheckedListBox companiesListBox;
    }
}
