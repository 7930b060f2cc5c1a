namespace Accelerator.Pages.UIForms
{
    partial class SupportForm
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
            this.solutionsTextBox = new System.Windows.Forms.TextBox();
            this.bottomButtonPanel1 = new Accelerator.Pages.PageControls.BottomButtonPanel();
            this.okButton = new System.Windows.Forms.Button();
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
            this.redHeadingDescription1.Size = new System.Drawing.Size(500, 32);
            this.redHeadingDescription1.TabIndex = 0;
            // 
            // solutionsTextBox
            // 
            this.solutionsTextBox.BackColor = System.Drawing.Color.White;
            this.solutionsTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.solutionsTextBox.Multiline = true;
            this.solutionsTextBox.Name = "solutionsTextBox";
            this.solutionsTextBox.ReadOnly = true;
            this.solutionsTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.solutionsTextBox.TabIndex = 1;
            // 
            // bottomButtonPanel1
            // 
            this.bottomButtonPanel1.Controls.Add(this.okButton);
            this.bottomButtonPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomButtonPanel1.Name = "bottomButtonPanel1";
            this.bottomButtonPanel1.Size = new System.Drawing.Size(500, 50);
            this.bottomButtonPanel1.TabIndex = 2;
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(413, 14);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "ok";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // SupportForm
            // 
            this.AcceptButton = this.okButton;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(500, 360);
            this.Controls.Add(this.solutionsTextBox);
            this.Controls.Add(this.redHeadingDescription1);
            this.Controls.Add(this.bottomButtonPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SupportForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.bottomButtonPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Accelerator.Pages.PageControls.RedHeadingDescription redHeadingDescription1;
        private System.Windows.Forms.TextBox solutionsTextBox;
        private Accelerator.Pages.PageControls.BottomButtonPanel bottomButtonPanel1;
        private System.Windows.Forms.Button okButton;
    }
}
