using Accelerator.Registry;

namespace Accelerator.Pages.Advanced
{
    partial class DataSourcesExtensionControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataSourcesExtensionControl));
            this.treeImageList = new System.Windows.Forms.ImageList(this.components);
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.newDatabaseToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.removeDatabaseToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.DataSourcesExtensionSplitter = new System.Windows.Forms.SplitContainer();
            this.DataSourceTree = new System.Windows.Forms.TreeView();
            this.label3Value = new System.Windows.Forms.Label();
            this.label3Heading = new System.Windows.Forms.Label();
            this.label2Value = new System.Windows.Forms.Label();
            this.label2Heading = new System.Windows.Forms.Label();
            this.label1Value = new System.Windows.Forms.Label();
            this.label1Heading = new System.Windows.Forms.Label();
            this.titleLabel = new System.Windows.Forms.Label();
            this.noDataSourceLabel = new System.Windows.Forms.Label();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton5 = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DataSourcesExtensionSplitter)).BeginInit();
            this.DataSourcesExtensionSplitter.Panel1.SuspendLayout();
            this.DataSourcesExtensionSplitter.Panel2.SuspendLayout();
            this.DataSourcesExtensionSplitter.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeImageList
            // 
            this.treeImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("treeImageList.ImageStream")));
            this.treeImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.treeImageList.Images.SetKeyName(0, "Excel.png");
            this.treeImageList.Images.SetKeyName(1, "Database10.png");
            // 
            // toolStrip1
            // 
            this.toolStrip1.AutoSize = false;
            this.toolStrip1.BackColor = System.Drawing.Color.White;
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newDatabaseToolStripButton,
            this.removeDatabaseToolStripButton,
            this.toolStripSeparator1,
            this.toolStripButton5});
            this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolStrip1.Location = new System.Drawing.Point(10, 310);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip1.Size = new System.Drawing.Size(615, 24);
            this.toolStrip1.TabIndex = 2;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // newDatabaseToolStripButton
            // 
            this.newDatabaseToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.newDatabaseToolStripButton.Image = global::Accelerator.Properties.Resources.AddDatabase;
            this.newDatabaseToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.newDatabaseToolStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.newDatabaseToolStripButton.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.newDatabaseToolStripButton.Name = "newDatabaseToolStripButton";
            this.newDatabaseToolStripButton.Size = new System.Drawing.Size(23, 20);
            this.newDatabaseToolStripButton.Text = "addDataSource";
            this.newDatabaseToolStripButton.Click += new System.EventHandler(this.newDatabaseToolStripButton_Click);
            // 
            // removeDatabaseToolStripButton
            // 
            this.removeDatabaseToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.removeDatabaseToolStripButton.Enabled = false;
            this.removeDatabaseToolStripButton.Image = global::Accelerator.Properties.Resources.RemoveDatabase;
            this.removeDatabaseToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.removeDatabaseToolStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.removeDatabaseToolStripButton.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.removeDatabaseToolStripButton.Name = "removeDatabaseToolStripButton";
            this.removeDatabaseToolStripButton.Size = new System.Drawing.Size(23, 20);
            this.removeDatabaseToolStripButton.Text = "removeDataSource";
            this.removeDatabaseToolStripButton.Click += new System.EventHandler(this.removeDataSourceToolStripButton_Click);
            // 
            // DataSourcesExtensionSplitter
            // 
            this.DataSourcesExtensionSplitter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DataSourcesExtensionSplitter.Location = new System.Drawing.Point(10, 10);
            this.DataSourcesExtensionSplitter.Name = "DataSourcesExtensionSplitter";
            // 
            // DataSourcesExtensionSplitter.Panel1
            // 
            this.DataSourcesExtensionSplitter.Panel1.Controls.Add(this.DataSourceTree);
            // 
            // DataSourcesExtensionSplitter.Panel2
            // 
            this.DataSourcesExtensionSplitter.Panel2.BackColor = System.Drawing.Color.White;
            this.DataSourcesExtensionSplitter.Panel2.Controls.Add(this.label3Value);
            this.DataSourcesExtensionSplitter.Panel2.Controls.Add(this.label3Heading);
            this.DataSourcesExtensionSplitter.Panel2.Controls.Add(this.label2Value);
            this.DataSourcesExtensionSplitter.Panel2.Controls.Add(this.label2Heading);
            this.DataSourcesExtensionSplitter.Panel2.Controls.Add(this.label1Value);
            this.DataSourcesExtensionSplitter.Panel2.Controls.Add(this.label1Heading);
            this.DataSourcesExtensionSplitter.Panel2.Controls.Add(this.titleLabel);
            this.DataSourcesExtensionSplitter.Panel2.Controls.Add(this.noDataSourceLabel);
            this.DataSourcesExtensionSplitter.Panel2.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.DataSourcesExtensionSplitter.Size = new System.Drawing.Size(615, 300);
            this.DataSourcesExtensionSplitter.SplitterDistance = 204;
            this.DataSourcesExtensionSplitter.TabIndex = 3;
            // 
            // DataSourceTree
            // 
            this.DataSourceTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DataSourceTree.FullRowSelect = true;
            this.DataSourceTree.ImageIndex = 0;
            this.DataSourceTree.ImageList = this.treeImageList;
            this.DataSourceTree.Location = new System.Drawing.Point(0, 0);
            this.DataSourceTree.Name = "DataSourceTree";
            this.DataSourceTree.SelectedImageIndex = 0;
            this.DataSourceTree.ShowPlusMinus = false;
            this.DataSourceTree.ShowRootLines = false;
            this.DataSourceTree.Size = new System.Drawing.Size(204, 300);
            this.DataSourceTree.TabIndex = 1;
            this.DataSourceTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.DataSourceTree_AfterSelect);
            this.DataSourceTree.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.DataSourceTree_NodeMouseDoubleClick);
            this.DataSourceTree.KeyUp += new System.Windows.Forms.KeyEventHandler(this.DataSourceTree_KeyUp);
            this.DataSourceTree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DataSourceTree_MouseDown);
            // 
            // label3Value
            // 
            this.label3Value.AutoEllipsis = true;
            this.label3Value.Dock = System.Windows.Forms.DockStyle.Top;
            this.label3Value.Location = new System.Drawing.Point(5, 159);
            this.label3Value.Name = "label3Value";
            this.label3Value.Size = new System.Drawing.Size(402, 13);
            this.label3Value.TabIndex = 16;
            this.label3Value.Text = "label3Value";
            // 
            // label3Heading
            // 
            this.label3Heading.Font = UIRegistry.PropertyPageSubHeadingFont;
            this.label3Heading.Dock = System.Windows.Forms.DockStyle.Top;
            this.label3Heading.Location = new System.Drawing.Point(5, 123);
            this.label3Heading.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.label3Heading.Name = "label3Heading";
            this.label3Heading.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.label3Heading.Size = new System.Drawing.Size(402, 36);
            this.label3Heading.TabIndex = 15;
            this.label3Heading.Text = "label3Heading";
            this.label3Heading.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2Value
            // 
            this.label2Value.AutoEllipsis = true;
            this.label2Value.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2Value.Location = new System.Drawing.Point(5, 110);
            this.label2Value.Name = "label2Value";
            this.label2Value.Size = new System.Drawing.Size(402, 13);
            this.label2Value.TabIndex = 14;
            this.label2Value.Text = "label2Value";
            // 
            // label2Heading
            // 
            this.label2Heading.Font = UIRegistry.PropertyPageSubHeadingFont;
            this.label2Heading.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2Heading.Location = new System.Drawing.Point(5, 74);
            this.label2Heading.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.label2Heading.Name = "label2Heading";
            this.label2Heading.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.label2Heading.Size = new System.Drawing.Size(402, 36);
            this.label2Heading.TabIndex = 13;
            this.label2Heading.Text = "label2Heading";
            this.label2Heading.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1Value
            // 
            this.label1Value.AutoEllipsis = true;
            this.label1Value.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1Value.Location = new System.Drawing.Point(5, 61);
            this.label1Value.Name = "label1Value";
            this.label1Value.Size = new System.Drawing.Size(402, 13);
            this.label1Value.TabIndex = 12;
            this.label1Value.Text = "label1Value";
            // 
            // label1Heading
            // 
            this.label1Heading.Font = UIRegistry.PropertyPageSubHeadingFont;
            this.label1Heading.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1Heading.Location = new System.Drawing.Point(5, 36);
            this.label1Heading.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.label1Heading.Name = "label1Heading";
            this.label1Heading.Size = new System.Drawing.Size(402, 25);
            this.label1Heading.TabIndex = 11;
            this.label1Heading.Text = "label1Heading";
            this.label1Heading.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // titleLabel
            // 
            this.titleLabel.Font = UIRegistry.PropertyPageHeadingFont;
            this.titleLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.titleLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.titleLabel.Location = new System.Drawing.Point(5, 0);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(402, 36);
            this.titleLabel.TabIndex = 0;
            this.titleLabel.Text = "title";
            this.titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // noDataSourceLabel
            // 
            this.noDataSourceLabel.Font = UIRegistry.PropertyPageSubHeadingFont;
            this.noDataSourceLabel.BackColor = System.Drawing.Color.Transparent;
            this.noDataSourceLabel.Location = new System.Drawing.Point(2, 110);
            this.noDataSourceLabel.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.noDataSourceLabel.Name = "noDataSourceLabel";
            this.noDataSourceLabel.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.noDataSourceLabel.Size = new System.Drawing.Size(402, 36);
            this.noDataSourceLabel.TabIndex = 17;
            this.noDataSourceLabel.Text = "noDataSourceLabel";
            this.noDataSourceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 22);
            // 
            // toolStripButton5
            // 
            this.toolStripButton5.BackColor = System.Drawing.Color.White;
            this.toolStripButton5.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.toolStripButton5.Image = global::Accelerator.Properties.Resources.helptv;
            this.toolStripButton5.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButton5.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.toolStripButton5.Name = "toolStripButton5";
            this.toolStripButton5.Size = new System.Drawing.Size(23, 19);
            this.toolStripButton5.Text = "TV";
            this.toolStripButton5.Click += new System.EventHandler(this.toolStripButton5_Click);
            // 
            // DataSourcesExtensionControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.DataSourcesExtensionSplitter);
            this.Controls.Add(this.toolStrip1);
            this.Name = "DataSourcesExtensionControl";
            this.Padding = new System.Windows.Forms.Padding(10, 10, 10, 0);
            this.Size = new System.Drawing.Size(635, 334);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.DataSourcesExtensionSplitter.Panel1.ResumeLayout(false);
            this.DataSourcesExtensionSplitter.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.DataSourcesExtensionSplitter)).EndInit();
            this.DataSourcesExtensionSplitter.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ImageList treeImageList;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton newDatabaseToolStripButton;
        private System.Windows.Forms.ToolStripButton removeDatabaseToolStripButton;
        private System.Windows.Forms.SplitContainer DataSourcesExtensionSplitter;
        private System.Windows.Forms.TreeView DataSourceTree;
        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.Label label1Value;
        private System.Windows.Forms.Label label1Heading;
        private System.Windows.Forms.Label label2Value;
        private System.Windows.Forms.Label label2Heading;
        private System.Windows.Forms.Label label3Value;
        private System.Windows.Forms.Label label3Heading;
        private System.Windows.Forms.Label noDataSourceLabel;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton toolStripButton5;
    }
}
