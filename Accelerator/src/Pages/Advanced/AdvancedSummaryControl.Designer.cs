namespace Accelerator.Pages.Advanced
{
    partial class AdvancedSummaryControl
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
            this.components = new System.ComponentModel.Container();
            this.messagesListView = new System.Windows.Forms.ListView();
            this.pageColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.headingColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.descriptionColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.messageImageList = new System.Windows.Forms.ImageList(this.components);
            this.noMessagesLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // messagesListView
            // 
            this.messagesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.pageColumnHeader,
            this.headingColumnHeader,
            this.descriptionColumnHeader});
            this.messagesListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.messagesListView.FullRowSelect = true;
            this.messagesListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.messagesListView.Name = "messagesListView";
            this.messagesListView.SmallImageList = this.messageImageList;
            this.messagesListView.TabIndex = 0;
            this.messagesListView.UseCompatibleStateImageBehavior = false;
            this.messagesListView.View = System.Windows.Forms.View.Details;
            // 
            // pageColumnHeader
            // 
            this.pageColumnHeader.Text = "page";
            this.pageColumnHeader.Width = 140;
            // 
            // headingColumnHeader
            // 
            this.headingColumnHeader.Text = "message";
            this.headingColumnHeader.Width = 200;
            // 
            // descriptionColumnHeader
            // 
            this.descriptionColumnHeader.Text = "text";
            this.descriptionColumnHeader.Width = 400;
            // 
            // messageImageList
            // 
            this.messageImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.messageImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.messageImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // noMessagesLabel
            // 
            this.noMessagesLabel.BackColor = System.Drawing.Color.White;
            this.noMessagesLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.noMessagesLabel.Name = "noMessagesLabel";
            this.noMessagesLabel.Padding = new System.Windows.Forms.Padding(5);
            this.noMessagesLabel.Size = new System.Drawing.Size(600, 30);
            this.noMessagesLabel.TabIndex = 1;
            this.noMessagesLabel.Text = "noMessages";
            // 
            // AdvancedSummaryControl
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.messagesListView);
            this.Controls.Add(this.noMessagesLabel);
            this.Name = "AdvancedSummaryControl";
            this.Size = new System.Drawing.Size(600, 400);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ListView messagesListView;
        private System.Windows.Forms.ColumnHeader pageColumnHeader;
        private System.Windows.Forms.ColumnHeader headingColumnHeader;
        private System.Windows.Forms.ColumnHeader descriptionColumnHeader;
        private System.Windows.Forms.ImageList messageImageList;
        private System.Windows.Forms.Label noMessagesLabel;
    }
}
