namespace Accelerator.Pages.Advanced
{
    partial class CDKAdvancedExcelControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CDKAdvancedExcelControl));
            this.useTemplateRadioButton = new System.Windows.Forms.RadioButton();
            this.importFileRadioButton = new System.Windows.Forms.RadioButton();
            this.useTemplateTextBox = new System.Windows.Forms.TextBox();
            this.importFileTextBox = new System.Windows.Forms.TextBox();
            this.getTemplateButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // useTemplateRadioButton
            // 
            this.useTemplateRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.useTemplateRadioButton.Location = new System.Drawing.Point(36, 73);
            this.useTemplateRadioButton.Name = "useTemplateRadioButton";
            this.useTemplateRadioButton.Size = new System.Drawing.Size(471, 17);
            this.useTemplateRadioButton.TabIndex = 0;
            this.useTemplateRadioButton.TabStop = true;
            this.useTemplateRadioButton.Text = "Install using empty Excel file template";
            this.useTemplateRadioButton.UseVisualStyleBackColor = true;
            // 
            // importFileRadioButton
            // 
            this.importFileRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.importFileRadioButton.Location = new System.Drawing.Point(36, 201);
            this.importFileRadioButton.Name = "importFileRadioButton";
            this.importFileRadioButton.Size = new System.Drawing.Size(471, 17);
            this.importFileRadioButton.TabIndex = 1;
            this.importFileRadioButton.TabStop = true;
            this.importFileRadioButton.Text = "Install using existing Excel file";
            this.importFileRadioButton.UseVisualStyleBackColor = true;
            this.importFileRadioButton.Click += new System.EventHandler(this.importFileRadioButton_Click);
            // 
            // useTemplateTextBox
            // 
            this.useTemplateTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.useTemplateTextBox.BackColor = System.Drawing.Color.White;
            this.useTemplateTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.useTemplateTextBox.Enabled = false;
            this.useTemplateTextBox.Location = new System.Drawing.Point(54, 96);
            this.useTemplateTextBox.Multiline = true;
            this.useTemplateTextBox.Name = "useTemplateTextBox";
            this.useTemplateTextBox.ReadOnly = true;
            this.useTemplateTextBox.Size = new System.Drawing.Size(453, 89);
            this.useTemplateTextBox.TabIndex = 2;
            this.useTemplateTextBox.Text = resources.GetString("useTemplateTextBox.Text");
            // 
            // importFileTextBox
            // 
            this.importFileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.importFileTextBox.BackColor = System.Drawing.Color.White;
            this.importFileTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.importFileTextBox.Enabled = false;
            this.importFileTextBox.Location = new System.Drawing.Point(54, 224);
            this.importFileTextBox.Multiline = true;
            this.importFileTextBox.Name = "importFileTextBox";
            this.importFileTextBox.ReadOnly = true;
            this.importFileTextBox.Size = new System.Drawing.Size(453, 69);
            this.importFileTextBox.TabIndex = 3;
            this.importFileTextBox.Text = resources.GetString("importFileTextBox.Text");
            // 
            // getTemplateButton
            // 
            this.getTemplateButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.getTemplateButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.getTemplateButton.Location = new System.Drawing.Point(428, 336);
            this.getTemplateButton.Name = "getTemplateButton";
            this.getTemplateButton.Size = new System.Drawing.Size(109, 23);
            this.getTemplateButton.TabIndex = 4;
            this.getTemplateButton.Text = "Download template";
            this.getTemplateButton.UseVisualStyleBackColor = true;
            this.getTemplateButton.Click += new System.EventHandler(this.getTemplateButton_Click);
            // 
            // CDKAdvancedExcelControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.getTemplateButton);
            this.Controls.Add(this.importFileTextBox);
            this.Controls.Add(this.useTemplateTextBox);
            this.Controls.Add(this.importFileRadioButton);
            this.Controls.Add(this.useTemplateRadioButton);
            this.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.Name = "CDKAdvancedExcelControl";
            this.Size = new System.Drawing.Size(554, 375);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.RadioButton useTemplateRadioButton;
        private System.Windows.Forms.RadioButton importFileRadioButton;
        private System.Windows.Forms.TextBox useTemplateTextBox;
        private System.Windows.Forms.TextBox importFileTextBox;
        private System.Windows.Forms.Button getTemplateButton;
    }
}
