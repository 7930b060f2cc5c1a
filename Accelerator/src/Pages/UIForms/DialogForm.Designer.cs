namespace Accelerator.Pages.UIForms
{
    partial class DialogForm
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
            this.summaryListView = new System.Windows.Forms.ListView();
            this.bottomButtonPanel1 = new Accelerator.Pages.PageControls.BottomButtonPanel();
            this.closeButton = new System.Windows.Forms.Button();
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
            // summaryListView
            // 
            this.summaryListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.summaryListView.FullRowSelect = true;
            this.summaryListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.summaryListView.MultiSelect = false;
            this.summaryListView.Name = "summaryListView";
            this.summaryListView.Size = new System.Drawing.Size(500, 318);
            this.summaryListView.TabIndex = 1;
            this.summaryListView.UseCompatibleStateImageBehavior = false;
            this.summaryListView.View = System.Windows.Forms.View.Details;
            // 
            // bottomButtonPanel1
            // 
            this.bottomButtonPanel1.Controls.Add(this.closeButton);
            this.bottomButtonPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomButtonPanel1.Name = "bottomButtonPanel1";
            this.bottomButtonPanel1.Size = new System.Drawing.Size(500, 50);
            this.bottomButtonPanel1.TabIndex = 2;
            // 
            // closeButton
            // 
            this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.closeButton.Location = new System.Drawing.Point(413, 14);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 0;
            this.closeButton.Text = "close";
            this.closeButton.UseVisualStyleBackColor = true;
            // 
            // DialogForm
            // 
            this.AcceptButton = this.closeButton;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.closeButton;
            this.ClientSize = new System.Drawing.Size(500, 400);
            this.Controls.Add(this.summaryListView);
            this.Controls.Add(this.redHeadingDescription1);
            this.Controls.Add(this.bottomButtonPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DialogForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.bottomButtonPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private Accelerator.Pages.PageControls.RedHeadingDescription redHeadingDescription1;
        private System.Windows.Forms.ListView summaryListView;
        private Accelerator.Pages.PageControls.BottomButtonPanel bottomButtonPanel1;
        private System.Windows.Forms.Button closeButton;
    }
}
