namespace Accelerator.Pages.UIForms
{
    partial class CustomMeasuresForm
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
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.addTableButton = new System.Windows.Forms.ToolStripButton();
            this.addMeasureButton = new System.Windows.Forms.ToolStripButton();
            this.addCalculationButton = new System.Windows.Forms.ToolStripButton();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tablesTreeView = new System.Windows.Forms.TreeView();
            this.transferContainer = new Accelerator.Pages.UIForms.CustomMeasureTransferContainer();
            this.bottomButtonPanel1 = new Accelerator.Pages.PageControls.BottomButtonPanel();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.toolStrip1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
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
            this.redHeadingDescription1.Size = new System.Drawing.Size(760, 32);
            this.redHeadingDescription1.TabIndex = 0;
            // 
            // toolStrip1
            // 
            this.toolStrip1.BackColor = System.Drawing.Color.White;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addTableButton,
            this.addMeasureButton,
            this.addCalculationButton});
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.TabIndex = 1;
            // 
            // addTableButton
            // 
            this.addTableButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.addTableButton.Name = "addTableButton";
            this.addTableButton.Text = "addTable";
            this.addTableButton.Click += new System.EventHandler(this.addTableButton_Click);
            // 
            // addMeasureButton
            // 
            this.addMeasureButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.addMeasureButton.Name = "addMeasureButton";
            this.addMeasureButton.Text = "addMeasure";
            this.addMeasureButton.Click += new System.EventHandler(this.addMeasureButton_Click);
            // 
            // addCalculationButton
            // 
            this.addCalculationButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.addCalculationButton.Name = "addCalculationButton";
            this.addCalculationButton.Text = "addCalculation";
            this.addCalculationButton.Click += new System.EventHandler(this.addCalculationButton_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.tablesTreeView);
            this.splitContainer1.Panel2.Controls.Add(this.transferContainer);
            this.splitContainer1.Size = new System.Drawing.Size(760, 420);
            this.splitContainer1.SplitterDistance = 250;
            this.splitContainer1.TabIndex = 2;
            // 
            // tablesTreeView
            // 
            this.tablesTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tablesTreeView.HideSelection = false;
            this.tablesTreeView.Name = "tablesTreeView";
            this.tablesTreeView.TabIndex = 0;
            this.tablesTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tablesTreeView_AfterSelect);
            this.tablesTreeView.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tablesTreeView_NodeMouseDoubleClick);
            // 
            // transferContainer
            // 
            this.transferContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.transferContainer.Name = "transferContainer";
            this.transferContainer.TabIndex = 0;
            // 
            // bottomButtonPanel1
            // 
            this.bottomButtonPanel1.Controls.Add(this.okButton);
            this.bottomButtonPanel1.Controls.Add(this.cancelButton);
            this.bottomButtonPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomButtonPanel1.Name = "bottomButtonPanel1";
            this.bottomButtonPanel1.Size = new System.Drawing.Size(760, 50);
            this.bottomButtonPanel1.TabIndex = 3;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(589, 14);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "ok";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.Location = new System.Drawing.Point(670, 14);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // CustomMeasuresForm
            // 
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(760, 530);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.redHeadingDescription1);
            this.Controls.Add(this.bottomButtonPanel1);
            this.MinimizeBox = false;
            this.Name = "CustomMeasuresForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.bottomButtonPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Accelerator.Pages.PageControls.RedHeadingDescription redHeadingDescription1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton addTableButton;
        private System.Windows.Forms.ToolStripButton addMeasureButton;
        private System.Windows.Forms.ToolStripButton addCalculationButton;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TreeView tablesTreeView;
        private Accelerator.Pages.UIForms.CustomMeasureTransferContainer transferContainer;
        private Accelerator.Pages.PageControls.BottomButtonPanel bottomButtonPanel1;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
