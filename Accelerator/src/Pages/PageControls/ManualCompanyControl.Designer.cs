namespace Accelerator.Pages.PageControls
{
    partial class ManualCompanyControl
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
            this.databaseControl = new Accelerator.Pages.PageControls.SQLServerDatabaseConnectControl();
            this.companyNameLabel = new System.Windows.Forms.Label();
            this.companyNameTextBox = new System.Windows.Forms.TextBox();
            this.addButton = new System.Windows.Forms.Button();
            this.companiesLabel = new System.Windows.Forms.Label();
            this.companiesListBox = new System.Windows.Forms.ListBox();
            this.removeButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // databaseControl
            // 
            this.databaseControl.Location = new System.Drawing.Point(0, 0);
            this.databaseControl.Name = "databaseControl";
            this.databaseControl.TabIndex = 0;
            // 
            // companyNameLabel
            // 
            this.companyNameLabel.AutoSize = true;
            this.companyNameLabel.BackColor = System.Drawing.Color.Transparent;
            this.companyNameLabel.Name = "companyNameLabel";
            this.companyNameLabel.TabIndex = 1;
            this.companyNameLabel.Text = "company";
            // 
            // companyNameTextBox
            // 
            this.companyNameTextBox.Name = "companyNameTextBox";
            this.companyNameTextBox.Size = new System.Drawing.Size(200, 20);
            this.companyNameTextBox.TabIndex = 2;
            // 
            // addButton
            // 
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(90, 23);
            this.addButton.TabIndex = 3;
            this.addButton.Text = "add";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // companiesLabel
            // 
            this.companiesLabel.AutoSize = true;
            this.companiesLabel.BackColor = System.Drawing.Color.Transparent;
            this.companiesLabel.Name = "companiesLabel";
            this.companiesLabel.TabIndex = 4;
            this.companiesLabel.Text = "companies";
            // 
            // companiesListBox
            // 
            this.companiesListBox.DisplayMember = "Name";
            this.companiesListBox.Name = "companiesListBox";
            this.companiesListBox.Size = new System.Drawing.Size(300, 100);
            this.companiesListBox.TabIndex = 5;
            // 
            // removeButton
            // 
            this.removeButton.Name = "removeButton";
            this.removeButton.Size = new System.Drawing.Size(90, 23);
            this.removeButton.TabIndex = 6;
            this.removeButton.Text = "remove";
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // ManualCompanyControl
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.removeButton);
            this.Controls.Add(this.companiesListBox);
            this.Controls.Add(this.companiesLabel);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.companyNameTextBox);
            this.Controls.Add(this.companyNameLabel);
            this.Controls.Add(this.databaseControl);
            this.Name = "ManualCompanyControl";
            this.Size = new System.Drawing.Size(500, 400);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Accelerator.Pages.PageControls.SQLServerDatabaseConnectControl databaseControl;
        private System.Windows.Forms.Label companyNameLabel;
        private System.Windows.Forms.TextBox companyNameTextBox;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Label companiesLabel;
        private System.Windows.Forms.ListBox companiesListBox;
        private System.Windows.Forms.Button removeButton;
    }
}
