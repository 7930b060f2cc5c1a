namespace Accelerator.Pages.PageControls
{
    partial class GoogleAnalyticsProfilesControl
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
            this.loginButton = new System.Windows.Forms.Button();
            this.profilesTreeView = new System.Windows.Forms.TreeView();
            this.profilesLabel = new System.Windows.Forms.Label();
            this.startDatePicker = new System.Windows.Forms.DateTimePicker();
            this.startDateLabel = new System.Windows.Forms.Label();
            this.daysIncrementLabel = new System.Windows.Forms.Label();
            this.daysIncrementTextBox = new System.Windows.Forms.TextBox();
            this.batchSizeLabel = new System.Windows.Forms.Label();
            this.batchSizeTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // loginButton
            // 
            this.loginButton.Location = new System.Drawing.Point(33, 28);
            this.loginButton.Name = "loginButton";
            this.loginButton.Size = new System.Drawing.Size(106, 23);
            this.loginButton.TabIndex = 6;
            this.loginButton.Text = "loginButton";
            this.loginButton.UseVisualStyleBackColor = true;
            this.loginButton.Click += new System.EventHandler(this.loginButton_Click);
            // 
            // profilesTreeView
            // 
            this.profilesTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.profilesTreeView.CheckBoxes = true;
            this.profilesTreeView.Enabled = false;
            this.profilesTreeView.Location = new System.Drawing.Point(33, 81);
            this.profilesTreeView.Name = "profilesTreeView";
            this.profilesTreeView.Size = new System.Drawing.Size(562, 194);
            this.profilesTreeView.TabIndex = 7;
            this.profilesTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.profilesTreeView_AfterCheck);
            // 
            // profilesLabel
            // 
            this.profilesLabel.AutoSize = true;
            this.profilesLabel.Location = new System.Drawing.Point(30, 65);
            this.profilesLabel.Name = "profilesLabel";
            this.profilesLabel.Size = new System.Drawing.Size(40, 13);
            this.profilesLabel.TabIndex = 14;
            this.profilesLabel.Text = "profiles";
            // 
            // startDatePicker
            // 
            this.startDatePicker.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.startDatePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.startDatePicker.Location = new System.Drawing.Point(33, 310);
            this.startDatePicker.Name = "startDatePicker";
            this.startDatePicker.Size = new System.Drawing.Size(170, 20);
            this.startDatePicker.TabIndex = 16;
            // 
            // startDateLabel
            // 
            this.startDateLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.startDateLabel.AutoSize = true;
            this.startDateLabel.Location = new System.Drawing.Point(30, 294);
            this.startDateLabel.Name = "startDateLabel";
            this.startDateLabel.Size = new System.Drawing.Size(76, 13);
            this.startDateLabel.TabIndex = 17;
            this.startDateLabel.Text = "startDateLabel";
            // 
            // daysIncrementLabel
            // 
            this.daysIncrementLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.daysIncrementLabel.AutoSize = true;
            this.daysIncrementLabel.Location = new System.Drawing.Point(305, 294);
            this.daysIncrementLabel.Name = "daysIncrementLabel";
            this.daysIncrementLabel.Size = new System.Drawing.Size(76, 13);
            this.daysIncrementLabel.TabIndex = 21;
            this.daysIncrementLabel.Text = "daysIncrement";
            // 
            // daysIncrementTextBox
            // 
            this.daysIncrementTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.daysIncrementTextBox.Location = new System.Drawing.Point(308, 310);
            this.daysIncrementTextBox.Name = "daysIncrementTextBox";
            this.daysIncrementTextBox.Size = new System.Drawing.Size(73, 20);
            this.daysIncrementTextBox.TabIndex = 20;
            this.daysIncrementTextBox.Text = "10";
            // 
            // batchSizeLabel
            // 
            this.batchSizeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.batchSizeLabel.AutoSize = true;
            this.batchSizeLabel.Location = new System.Drawing.Point(493, 294);
            this.batchSizeLabel.Name = "batchSizeLabel";
            this.batchSizeLabel.Size = new System.Drawing.Size(54, 13);
            this.batchSizeLabel.TabIndex = 23;
            this.batchSizeLabel.Text = "batchSize";
            // 
            // batchSizeTextBox
            // 
            this.batchSizeTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.batchSizeTextBox.Location = new System.Drawing.Point(496, 310);
            this.batchSizeTextBox.Name = "batchSizeTextBox";
            this.batchSizeTextBox.Size = new System.Drawing.Size(73, 20);
            this.batchSizeTextBox.TabIndex = 22;
            this.batchSizeTextBox.Text = "8000";
            // 
            // GoogleAnalyticsProfilesControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.batchSizeLabel);
            this.Controls.Add(this.batchSizeTextBox);
            this.Controls.Add(this.daysIncrementLabel);
            this.Controls.Add(this.daysIncrementTextBox);
            this.Controls.Add(this.startDateLabel);
            this.Controls.Add(this.startDatePicker);
            this.Controls.Add(this.profilesLabel);
            this.Controls.Add(this.profilesTreeView);
            this.Controls.Add(this.loginButton);
            this.Name = "GoogleAnalyticsProfilesControl";
            this.Padding = new System.Windows.Forms.Padding(10);
            this.Size = new System.Drawing.Size(594, 366);
            this.Load += new System.EventHandler(this.GoogleAnalyticsProfilesControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button loginButton;
        private System.Windows.Forms.TreeView profilesTreeView;
        private System.Windows.Forms.Label profilesLabel;
        private System.Windows.Forms.DateTimePicker startDatePicker;
        private System.Windows.Forms.Label startDateLabel;
        private System.Windows.Forms.Label daysIncrementLabel;
        private System.Windows.Forms.TextBox daysIncrementTextBox;
        private System.Windows.Forms.Label batchSizeLabel;
        private System.Windows.Forms.TextBox batchSizeTextBox;
    }
}
