namespace Accelerator.Pages.UIForms
{
    partial class AddTransactionTable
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
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.dimensionTreeView = new System.Windows.Forms.TreeView();
            this.dimensionNameLabel = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.dataSourceButton = new System.Windows.Forms.Button();
            this.transactionTableCombo = new System.Windows.Forms.ComboBox();
            this.selectTransactionTableLabel = new System.Windows.Forms.Label();
            this.dataSourceMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.dataSourceToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.bottomButtonPanel1 = new Accelerator.Pages.PageControls.BottomButtonPanel();
            this.redHeadingDescription1 = new Accelerator.Pages.PageControls.RedHeadingDescription();
            this.mainPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(485, 447);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 16;
            this.okButton.Text = "button1";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.Location = new System.Drawing.Point(566, 447);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 15;
            this.cancelButton.Text = "button1";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // mainPanel
            // 
            this.mainPanel.BackColor = System.Drawing.Color.White;
            this.mainPanel.Controls.Add(this.splitContainer1);
            this.mainPanel.Controls.Add(this.panel2);
            this.mainPanel.Controls.Add(this.panel1);
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Location = new System.Drawing.Point(0, 32);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Padding = new System.Windows.Forms.Padding(15);
            this.mainPanel.Size = new System.Drawing.Size(653, 400);
            this.mainPanel.TabIndex = 17;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(15, 54);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(3, 13, 3, 3);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.dimensionTreeView);
            this.splitContainer1.Panel1.Controls.Add(this.dimensionNameLabel);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Cursor = System.Windows.Forms.Cursors.Default;
            this.splitContainer1.Panel2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.splitContainer1.Panel2.Padding = new System.Windows.Forms.Padding(0, 23, 0, 0);
            this.splitContainer1.Size = new System.Drawing.Size(623, 255);
            this.splitContainer1.SplitterDistance = 250;
            this.splitContainer1.TabIndex = 6;
            // 
            // dimensionTreeView
            // 
            this.dimensionTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dimensionTreeView.Enabled = false;
            this.dimensionTreeView.Location = new System.Drawing.Point(0, 25);
            this.dimensionTreeView.Name = "dimensionTreeView";
            this.dimensionTreeView.ShowLines = false;
            this.dimensionTreeView.ShowPlusMinus = false;
            this.dimensionTreeView.ShowRootLines = false;
            this.dimensionTreeView.Size = new System.Drawing.Size(250, 230);
            this.dimensionTreeView.TabIndex = 2;
            this.dimensionTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.dimensionTreeView_AfterSelect);
            this.dimensionTreeView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.dimensionTreeView_NodeMouseClick);
            // 
            // dimensionNameLabel
            // 
            this.dimensionNameLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.dimensionNameLabel.Location = new System.Drawing.Point(0, 0);
            this.dimensionNameLabel.Name = "dimensionNameLabel";
            this.dimensionNameLabel.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
            this.dimensionNameLabel.Size = new System.Drawing.Size(250, 25);
            this.dimensionNameLabel.TabIndex = 3;
            this.dimensionNameLabel.Text = "cubeUsageDimensionLinks";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.radioButton3);
            this.panel2.Controls.Add(this.comboBox2);
            this.panel2.Controls.Add(this.comboBox1);
            this.panel2.Controls.Add(this.radioButton2);
            this.panel2.Controls.Add(this.radioButton1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(15, 309);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(623, 76);
            this.panel2.TabIndex = 5;
            // 
            // radioButton3
            // 
            this.radioButton3.AutoSize = true;
            this.radioButton3.Location = new System.Drawing.Point(4, 56);
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.Size = new System.Drawing.Size(161, 17);
            this.radioButton3.TabIndex = 14;
            this.radioButton3.TabStop = true;
            this.radioButton3.Text = "addOnceForEachCompanies";
            this.radioButton3.UseVisualStyleBackColor = true;
            this.radioButton3.CheckedChanged += new System.EventHandler(this.RadioButtonsCheckedChanged);
            // 
            // comboBox2
            // 
            this.comboBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox2.DisplayMember = "Name";
            this.comboBox2.FormattingEnabled = true;
            this.comboBox2.Location = new System.Drawing.Point(388, 32);
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.Size = new System.Drawing.Size(233, 21);
            this.comboBox2.TabIndex = 13;
            // 
            // comboBox1
            // 
            this.comboBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox1.BackColor = System.Drawing.Color.White;
            this.comboBox1.DisplayMember = "Name";
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.ItemHeight = 13;
            this.comboBox1.Location = new System.Drawing.Point(388, 7);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(233, 21);
            this.comboBox1.TabIndex = 12;
            // 
            // radioButton2
            // 
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new System.Drawing.Point(4, 33);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(188, 17);
            this.radioButton2.TabIndex = 11;
            this.radioButton2.TabStop = true;
            this.radioButton2.Text = "tableHasCompanyNamesInColumn";
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new System.EventHandler(this.RadioButtonsCheckedChanged);
            // 
            // radioButton1
            // 
            this.radioButton1.AutoSize = true;
            this.radioButton1.Location = new System.Drawing.Point(4, 8);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(169, 17);
            this.radioButton1.TabIndex = 10;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "dataInThisTableIsForCompany";
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new System.EventHandler(this.RadioButtonsCheckedChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.dataSourceButton);
            this.panel1.Controls.Add(this.transactionTableCombo);
            this.panel1.Controls.Add(this.selectTransactionTableLabel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(15, 15);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(623, 39);
            this.panel1.TabIndex = 4;
            // 
            // dataSourceButton
            // 
            this.dataSourceButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.dataSourceButton.FlatAppearance.BorderSize = 0;
            this.dataSourceButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.dataSourceButton.ForeColor = System.Drawing.Color.White;
            this.dataSourceButton.Image = global::Accelerator.Properties.Resources.SelectDatabase;
            this.dataSourceButton.Location = new System.Drawing.Point(604, 8);
            this.dataSourceButton.Name = "dataSourceButton";
            this.dataSourceButton.Size = new System.Drawing.Size(18, 23);
            this.dataSourceButton.TabIndex = 4;
            this.dataSourceButton.UseVisualStyleBackColor = true;
            this.dataSourceButton.Click += new System.EventHandler(this.dataSourceButton_Click);
            // 
            // transactionTableCombo
            // 
            this.transactionTableCombo.FormattingEnabled = true;
            this.transactionTableCombo.Location = new System.Drawing.Point(253, 10);
            this.transactionTableCombo.Name = "transactionTableCombo";
            this.transactionTableCombo.Size = new System.Drawing.Size(350, 21);
            this.transactionTableCombo.TabIndex = 3;
            this.transactionTableCombo.SelectedIndexChanged += new System.EventHandler(this.transactionTableCombo_SelectedIndexChanged);
            // 
            // selectTransactionTableLabel
            // 
            this.selectTransactionTableLabel.AutoSize = true;
            this.selectTransactionTableLabel.BackColor = System.Drawing.Color.Transparent;
            this.selectTransactionTableLabel.Location = new System.Drawing.Point(1, 14);
            this.selectTransactionTableLabel.Name = "selectTransactionTableLabel";
            this.selectTransactionTableLabel.Size = new System.Drawing.Size(117, 13);
            this.selectTransactionTableLabel.TabIndex = 2;
            this.selectTransactionTableLabel.Text = "selectTransactionLabel";
            // 
            // dataSourceMenuStrip
            // 
            this.dataSourceMenuStrip.Name = "dataSourceMenuStrip";
            this.dataSourceMenuStrip.Size = new System.Drawing.Size(61, 4);
            this.dataSourceMenuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.dataSourceMenuStrip_ItemClicked);
            // 
            // bottomButtonPanel1
            // 
            this.bottomButtonPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomButtonPanel1.Location = new System.Drawing.Point(0, 432);
            this.bottomButtonPanel1.Name = "bottomButtonPanel1";
            this.bottomButtonPanel1.Size = new System.Drawing.Size(653, 50);
            this.bottomButtonPanel1.TabIndex = 11;
            // 
            // redHeadingDescription1
            // 
            this.redHeadingDescription1.Dock = System.Windows.Forms.DockStyle.Top;
            this.redHeadingDescription1.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.redHeadingDescription1.HeadingText = "redHeadingDescription";
            this.redHeadingDescription1.Location = new System.Drawing.Point(0, 0);
            this.redHeadingDescription1.Margin = new System.Windows.Forms.Padding(0);
            this.redHeadingDescription1.Name = "redHeadingDescription1";
            this.redHeadingDescription1.Padding = new System.Windows.Forms.Padding(5, 2, 5, 0);
            this.redHeadingDescription1.Size = new System.Drawing.Size(653, 32);
            this.redHeadingDescription1.TabIndex = 8;
            // 
            // AddTransactionTable
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(653, 482);
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.bottomButtonPanel1);
            this.Controls.Add(this.redHeadingDescription1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "AddTransactionTable";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "AddTransactionTable";
            this.mainPanel.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        private Accelerator.Pages.PageControls.RedHeadingDescription redHeadingDescription1;
        private Accelerator.Pages.PageControls.BottomButtonPanel bottomButtonPanel1;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Panel mainPanel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ComboBox transactionTableCombo;
        private System.Windows.Forms.Label selectTransactionTableLabel;
        private System.Windows.Forms.Button dataSourceButton;
        private System.Windows.Forms.ContextMenuStrip dataSourceMenuStrip;
        private System.Windows.Forms.ToolTip dataSourceToolTip;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.RadioButton radioButton3;
        private System.Windows.Forms.ComboBox comboBox2;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TreeView dimensionTreeView;
        private System.Windows.Forms.Label dimensionNameLabel;
    }
}
