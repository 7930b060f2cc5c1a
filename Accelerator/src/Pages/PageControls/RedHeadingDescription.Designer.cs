namespace Accelerator.Pages.PageControls
{
    partial class RedHeadingDescription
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
            this.headingLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // headingLabel
            // 
            this.headingLabel.BackColor = System.Drawing.Color.Transparent;
            this.headingLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.headingLabel.ForeColor = System.Drawing.Color.DarkRed;
            this.headingLabel.Name = "headingLabel";
            this.headingLabel.TabIndex = 0;
            this.headingLabel.Text = "heading";
            this.headingLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // RedHeadingDescription
            // 
            this.Controls.Add(this.headingLabel);
            this.Name = "RedHeadingDescription";
            this.Size = new System.Drawing.Size(650, 32);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label headingLabel;
    }
}
