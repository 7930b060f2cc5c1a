namespace Accelerator.Controls
{
    partial class LiveFeedbackButton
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
            this.headingLinkLabel = new System.Windows.Forms.LinkLabel();
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // headingLinkLabel
            // 
            this.headingLinkLabel.AutoSize = true;
            this.headingLinkLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.headingLinkLabel.Location = new System.Drawing.Point(0, 0);
            this.headingLinkLabel.Name = "headingLinkLabel";
            this.headingLinkLabel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.headingLinkLabel.TabIndex = 0;
            this.headingLinkLabel.TabStop = true;
            this.headingLinkLabel.Text = "linkLabel1";
            this.headingLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.headingLinkLabel_LinkClicked);
            // 
            // descriptionLabel
            // 
            this.descriptionLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.descriptionLabel.Location = new System.Drawing.Point(0, 17);
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.TabIndex = 1;
            this.descriptionLabel.Text = "label1";
            // 
            // LiveFeedbackButton
            // 
            this.Controls.Add(this.descriptionLabel);
            this.Controls.Add(this.headingLinkLabel);
            this.Name = "LiveFeedbackButton";
            this.Size = new System.Drawing.Size(360, 60);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.LinkLabel headingLinkLabel;
        private System.Windows.Forms.Label descriptionLabel;
    }
}
