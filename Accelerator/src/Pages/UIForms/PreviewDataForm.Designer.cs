namespace Accelerator.Pages.UIForms
{
    partial class PreviewDataForm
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
            this.previewGridView = new System.Windows.Forms.DataGridView();
            this.bottomButtonPanel1 = new Accelerator.Pages.PageControls.BottomButtonPanel();
            this.closeButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.previewGridView)).BeginInit();
            this.bottomButtonPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // previewGridView
            // 
            this.previewGridView.AllowUserToAddRows = false;
            this.previewGridView.AllowUserToDeleteRows = false;
            this.previewGridView.BackgroundColor = System.Drawing.Color.White;
            this.previewGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.previewGridView.Name = "previewGridView";
            this.previewGridView.ReadOnly = true;
            this.previewGridView.TabIndex = 0;
            // 
            // bottomButtonPanel1
            // 
            this.bottomButtonPanel1.Controls.Add(this.closeButton);
            this.bottomButtonPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomButtonPanel1.Name = "bottomButtonPanel1";
            this.bottomButtonPanel1.Size = new System.Drawing.Size(640, 50);
            this.bottomButtonPanel1.TabIndex = 1;
            // 
            // closeButton
            // 
            this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.closeButton.Location = new System.Drawing.Point(553, 14);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 0;
            this.closeButton.Text = "close";
            this.closeButton.UseVisualStyleBackColor = true;
            // 
            // PreviewDataForm
            // 
            this.AcceptButton = this.closeButton;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.closeButton;
            this.ClientSize = new System.Drawing.Size(640, 400);
            this.Controls.Add(this.previewGridView);
            this.Controls.Add(this.bottomButtonPanel1);
            this.MinimizeBox = false;
            this.Name = "PreviewDataForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.previewGridView)).EndInit();
            this.bottomButtonPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.DataGridView previewGridView;
        private Accelerator.Pages.PageControls.BottomButtonPanel bottomButtonPanel1;
        private System.Windows.Forms.Button closeButton;
    }
}
