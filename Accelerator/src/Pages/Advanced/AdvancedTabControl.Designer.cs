namespace Accelerator.Pages.Advanced
{
    partial class AdvancedTabControl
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
            this.advancedTabControl = new System.Windows.Forms.TabControl();
            this.buttonPanel = new System.Windows.Forms.Panel();
            this.saveProjectButton = new System.Windows.Forms.Button();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // advancedTabControl
            // 
            this.advancedTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.advancedTabControl.Name = "advancedTabControl";
            this.advancedTabControl.TabIndex = 0;
            // 
            // buttonPanel
            // 
            this.buttonPanel.Controls.Add(this.saveProjectButton);
            this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.Size = new System.Drawing.Size(600, 30);
            this.buttonPanel.TabIndex = 1;
            // 
            // saveProjectButton
            // 
            this.saveProjectButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.saveProjectButton.Location = new System.Drawing.Point(470, 4);
            this.saveProjectButton.Name = "saveProjectButton";
            this.saveProjectButton.Size = new System.Drawing.Size(130, 23);
            this.saveProjectButton.TabIndex = 0;
            this.saveProjectButton.Text = "projectSaveButton";
            this.saveProjectButton.UseVisualStyleBackColor = true;
            this.saveProjectButton.Click += new System.EventHandler(this.saveProjectButton_Click);
            // 
            // AdvancedTabControl
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.advancedTabControl);
            this.Controls.Add(this.buttonPanel);
            this.Name = "AdvancedTabControl";
            this.Size = new System.Drawing.Size(600, 400);
            this.buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TabControl advancedTabControl;
        private System.Windows.Forms.Panel buttonPanel;
        private System.Windows.Forms.Button saveProjectButton;
    }
}
