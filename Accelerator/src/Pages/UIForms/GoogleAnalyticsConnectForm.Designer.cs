namespace Accelerator.Pages.UIForms
{
    partial class GoogleAnalyticsConnectForm
    {
        
        private System.ComponentModel.IContainer components = null;
        private Accelerator.Pages.PageControls.BottomButtonPanel bottomButtonPanel1;
        private Accelerator.Pages.PageControls.RedHeadingDescription redHeadingDescription1;
        private System.Windows.Forms.Button buttonRetry;
        private System.Windows.Forms.WebBrowser browser;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.TextBox messageTextBox;
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GoogleAnalyticsConnectForm));
            this.buttonRetry = new System.Windows.Forms.Button();
            this.browser = new System.Windows.Forms.WebBrowser();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.messageTextBox = new System.Windows.Forms.TextBox();
            this.redHeadingDescription1 = new Accelerator.Pages.PageControls.RedHeadingDescription();
            this.bottomButtonPanel1 = new Accelerator.Pages.PageControls.BottomButtonPanel();
            this.SuspendLayout();
            // 
            // buttonRetry
            // 
            this.buttonRetry.Enabled = false;
            this.buttonRetry.Location = new System.Drawing.Point(458, 509);
            this.buttonRetry.Name = "buttonRetry";
            this.buttonRetry.Size = new System.Drawing.Size(75, 23);
            this.buttonRetry.TabIndex = 13;
            this.buttonRetry.Text = "buttonRetry";
            this.buttonRetry.UseVisualStyleBackColor = true;
            this.buttonRetry.Click += new System.EventHandler(this.buttonRetry_Click);
            // 
            // browser
            // 
            this.browser.AllowWebBrowserDrop = false;
            this.browser.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.browser.IsWebBrowserContextMenuEnabled = false;
            this.browser.Location = new System.Drawing.Point(27, 62);
            this.browser.MinimumSize = new System.Drawing.Size(20, 20);
            this.browser.Name = "browser";
            this.browser.Size = new System.Drawing.Size(575, 400);
            this.browser.TabIndex = 16;
            this.browser.WebBrowserShortcutsEnabled = false;
            this.browser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.GetTitle);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(548, 509);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 17;
            this.buttonCancel.Text = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // messageTextBox
            // 
            this.messageTextBox.BackColor = System.Drawing.Color.White;
            this.messageTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.messageTextBox.Enabled = false;
            this.messageTextBox.Location = new System.Drawing.Point(27, 468);
            this.messageTextBox.Multiline = true;
            this.messageTextBox.Name = "messageTextBox";
            this.messageTextBox.Size = new System.Drawing.Size(575, 20);
            this.messageTextBox.TabIndex = 18;
            // 
            // redHeadingDescription1
            // 
            this.redHeadingDescription1.Dock = System.Windows.Forms.DockStyle.Top;
            this.redHeadingDescription1.HeadingText = "redHeadingDescription";
            this.redHeadingDescription1.Location = new System.Drawing.Point(0, 0);
            this.redHeadingDescription1.Margin = new System.Windows.Forms.Padding(0);
            this.redHeadingDescription1.Name = "redHeadingDescription1";
            this.redHeadingDescription1.Padding = new System.Windows.Forms.Padding(5, 2, 5, 0);
            this.redHeadingDescription1.Size = new System.Drawing.Size(635, 32);
            this.redHeadingDescription1.TabIndex = 12;
            // 
            // bottomButtonPanel1
            // 
            this.bottomButtonPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomButtonPanel1.Location = new System.Drawing.Point(0, 494);
            this.bottomButtonPanel1.Name = "bottomButtonPanel1";
            this.bottomButtonPanel1.Size = new System.Drawing.Size(635, 50);
            this.bottomButtonPanel1.TabIndex = 11;
            // 
            // GoogleAnalyticsConnectForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(635, 544);
            this.Controls.Add(this.messageTextBox);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.browser);
            this.Controls.Add(this.buttonRetry);
            this.Controls.Add(this.redHeadingDescription1);
            this.Controls.Add(this.bottomButtonPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = global::Accelerator.Properties.Resources.AcceleratorIcon;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(641, 572);
            this.MinimumSize = new System.Drawing.Size(641, 572);
            this.Name = "GoogleAnalyticsConnectForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
