namespace Accelerator.Pages.UIForms
{
    public partial class LicenseManagerForm
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblStatus = new System.Windows.Forms.Label();
            this.rbnKeep = new System.Windows.Forms.RadioButton();
            this.rbnKey = new System.Windows.Forms.RadioButton();
            this.txtKey = new System.Windows.Forms.TextBox();
            this.rbnImport = new System.Windows.Forms.RadioButton();
            this.txtImport = new System.Windows.Forms.TextBox();
            this.btnImport = new System.Windows.Forms.Button();
            this.lblDemoFirstName = new System.Windows.Forms.Label();
            this.rbnDemo = new System.Windows.Forms.RadioButton();
            this.lblDemoLastName = new System.Windows.Forms.Label();
            this.txtDemoFirstName = new System.Windows.Forms.TextBox();
            this.txtDemoLastName = new System.Windows.Forms.TextBox();
            this.txtDemoCompany = new System.Windows.Forms.TextBox();
            this.txtDemoEmail = new System.Windows.Forms.TextBox();
            this.lblDemoCompany = new System.Windows.Forms.Label();
            this.lblDemoEmail = new System.Windows.Forms.Label();
            this.redHeadingDescription1 = new Accelerator.Pages.PageControls.RedHeadingDescription();
            this.bottomButtonPanel1 = new Accelerator.Pages.PageControls.BottomButtonPanel();
            this.closeButton = new System.Windows.Forms.Button();
            this.btnApply = new System.Windows.Forms.Button();
            this.lblCountry = new System.Windows.Forms.Label();
            this.comboboxDemoCountry = new System.Windows.Forms.ComboBox();
            this.bottomButtonPanel1.SuspendLayout();
            this.SuspendLayout();
            //
            // lblStatus
            //
            this.lblStatus.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.lblStatus.BackColor = System.Drawing.Color.Transparent;
            this.lblStatus.Location = new System.Drawing.Point(34, 58);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(575, 18);
            this.lblStatus.TabIndex = 0;
            //
            // rbnKeep
            //
            this.rbnKeep.BackColor = System.Drawing.Color.Transparent;
            this.rbnKeep.Location = new System.Drawing.Point(37, 92);
            this.rbnKeep.Name = "rbnKeep";
            this.rbnKeep.Size = new System.Drawing.Size(254, 24);
            this.rbnKeep.TabIndex = 1;
            this.rbnKeep.Text = "rbnKeep";
            this.rbnKeep.UseVisualStyleBackColor = false;
            this.rbnKeep.Click += new System.EventHandler(this.OptionClick);
            //
            // rbnKey
            //
            this.rbnKey.BackColor = System.Drawing.Color.Transparent;
            this.rbnKey.Location = new System.Drawing.Point(37, 126);
            this.rbnKey.Name = "rbnKey";
            this.rbnKey.Size = new System.Drawing.Size(254, 24);
            this.rbnKey.TabIndex = 2;
            this.rbnKey.Text = "ebnKey";
            this.rbnKey.UseVisualStyleBackColor = false;
            this.rbnKey.Click += new System.EventHandler(this.OptionClick);
            //
            // txtKey
            //
            this.txtKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtKey.Enabled = false;
            this.txtKey.Location = new System.Drawing.Point(333, 129);
            this.txtKey.Name = "txtKey";
            this.txtKey.Size = new System.Drawing.Size(276, 20);
            this.txtKey.TabIndex = 3;
            //
            // rbnImport
            //
            this.rbnImport.BackColor = System.Drawing.Color.Transparent;
            this.rbnImport.Location = new System.Drawing.Point(37, 160);
            this.rbnImport.Name = "rbnImport";
            this.rbnImport.Size = new System.Drawing.Size(254, 24);
            this.rbnImport.TabIndex = 4;
            this.rbnImport.Text = "rbnImport";
            this.rbnImport.UseVisualStyleBackColor = false;
            this.rbnImport.Click += new System.EventHandler(this.OptionClick);
            //
            // txtImport
            //
            this.txtImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtImport.Enabled = false;
            this.txtImport.Location = new System.Drawing.Point(333, 162);
            this.txtImport.Name = "txtImport";
            this.txtImport.ReadOnly = true;
            this.txtImport.Size = new System.Drawing.Size(276, 20);
            this.txtImport.TabIndex = 5;
            //
            // btnImport
            //
            this.btnImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnImport.Enabled = false;
            this.btnImport.Location = new System.Drawing.Point(614, 163);
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new System.Drawing.Size(24, 20);
            this.btnImport.TabIndex = 6;
            this.btnImport.Text = "...";
            this.btnImport.UseVisualStyleBackColor = false;
            this.btnImport.Click += new System.EventHandler(this.ImportClick);
            //
            // lblDemoFirstName
            //
            this.lblDemoFirstName.BackColor = System.Drawing.Color.Transparent;
            this.lblDemoFirstName.Location = new System.Drawing.Point(64, 234);
            this.lblDemoFirstName.Name = "lblDemoFirstName";
            this.lblDemoFirstName.Size = new System.Drawing.Size(227, 23);
            this.lblDemoFirstName.TabIndex = 0;
            this.lblDemoFirstName.Text = "lblDemoFirstName";
            //
            // rbnDemo
            //
            this.rbnDemo.BackColor = System.Drawing.Color.Transparent;
            this.rbnDemo.Location = new System.Drawing.Point(37, 194);
            this.rbnDemo.Name = "rbnDemo";
            this.rbnDemo.Size = new System.Drawing.Size(254, 24);
            this.rbnDemo.TabIndex = 7;
            this.rbnDemo.Text = "rbnDemo";
            this.rbnDemo.UseVisualStyleBackColor = false;
            this.rbnDemo.Click += new System.EventHandler(this.OptionClick);
            //
            // lblDemoLastName
            //
            this.lblDemoLastName.BackColor = System.Drawing.Color.Transparent;
            this.lblDemoLastName.Location = new System.Drawing.Point(64, 261);
            this.lblDemoLastName.Name = "lblDemoLastName";
            this.lblDemoLastName.Size = new System.Drawing.Size(227, 23);
            this.lblDemoLastName.TabIndex = 0;
            this.lblDemoLastName.Text = "lblDemoLastName";
            //
            // txtDemoFirstName
            //
            this.txtDemoFirstName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDemoFirstName.Enabled = false;
            this.txtDemoFirstName.Location = new System.Drawing.Point(333, 231);
            this.txtDemoFirstName.Name = "txtDemoFirstName";
            this.txtDemoFirstName.Size = new System.Drawing.Size(276, 20);
            this.txtDemoFirstName.TabIndex = 7;
            //
            // txtDemoLastName
            //
            this.txtDemoLastName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDemoLastName.Enabled = false;
            this.txtDemoLastName.Location = new System.Drawing.Point(333, 258);
            this.txtDemoLastName.Name = "txtDemoLastName";
            this.txtDemoLastName.Size = new System.Drawing.Size(276, 20);
            this.txtDemoLastName.TabIndex = 8;
            //
            // txtDemoCompany
            //
            this.txtDemoCompany.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDemoCompany.Enabled = false;
            this.txtDemoCompany.Location = new System.Drawing.Point(333, 285);
            this.txtDemoCompany.Name = "txtDemoCompany";
            this.txtDemoCompany.Size = new System.Drawing.Size(276, 20);
            this.txtDemoCompany.TabIndex = 9;
            //
            // txtDemoEmail
            //
            this.txtDemoEmail.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDemoEmail.Enabled = false;
            this.txtDemoEmail.Location = new System.Drawing.Point(333, 312);
            this.txtDemoEmail.Name = "txtDemoEmail";
            this.txtDemoEmail.Size = new System.Drawing.Size(276, 20);
            this.txtDemoEmail.TabIndex = 10;
            //
            // lblDemoCompany
            //
            this.lblDemoCompany.BackColor = System.Drawing.Color.Transparent;
            this.lblDemoCompany.Location = new System.Drawing.Point(64, 288);
            this.lblDemoCompany.Name = "lblDemoCompany";
            this.lblDemoCompany.Size = new System.Drawing.Size(227, 23);
            this.lblDemoCompany.TabIndex = 0;
            this.lblDemoCompany.Text = "lblDemoCompany";
            //
            // lblDemoEmail
            //
            this.lblDemoEmail.BackColor = System.Drawing.Color.Transparent;
            this.lblDemoEmail.Location = new System.Drawing.Point(64, 315);
            this.lblDemoEmail.Name = "lblDemoEmail";
            this.lblDemoEmail.Size = new System.Drawing.Size(227, 23);
            this.lblDemoEmail.TabIndex = 0;
            this.lblDemoEmail.Text = "lblDemoEmail";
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
            this.redHeadingDescription1.Size = new System.Drawing.Size(673, 32);
            this.redHeadingDescription1.TabIndex = 0;
            //
            // bottomButtonPanel1
            //
            this.bottomButtonPanel1.Controls.Add(this.closeButton);
            this.bottomButtonPanel1.Controls.Add(this.btnApply);
            this.bottomButtonPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomButtonPanel1.Location = new System.Drawing.Point(0, 385);
            this.bottomButtonPanel1.Name = "bottomButtonPanel1";
            this.bottomButtonPanel1.Size = new System.Drawing.Size(673, 50);
            this.bottomButtonPanel1.TabIndex = 11;
            //
            // closeButton
            //
            this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.closeButton.Location = new System.Drawing.Point(587, 15);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 1;
            this.closeButton.Text = "close";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            //
            // btnApply
            //
            this.btnApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnApply.Location = new System.Drawing.Point(506, 15);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(75, 23);
            this.btnApply.TabIndex = 0;
            this.btnApply.Text = "apply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.ApplyClick);
            //
            // lblCountry
            //
            this.lblCountry.BackColor = System.Drawing.Color.Transparent;
            this.lblCountry.Location = new System.Drawing.Point(64, 342);
            this.lblCountry.Name = "lblCountry";
            this.lblCountry.Size = new System.Drawing.Size(227, 23);
            this.lblCountry.TabIndex = 12;
            this.lblCountry.Text = "lblCountry";
            //
            // comboboxDemoCountry
            //
            this.comboboxDemoCountry.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboboxDemoCountry.FormattingEnabled = true;
            this.comboboxDemoCountry.Location = new System.Drawing.Point(333, 339);
            this.comboboxDemoCountry.Name = "countryComboBox";
            this.comboboxDemoCountry.Size = new System.Drawing.Size(276, 21);
            this.comboboxDemoCountry.TabIndex = 13;
            this.comboboxDemoCountry.DisplayMember = "Name";
            this.comboboxDemoCountry.ValueMember = "ISOCode";
            this.comboboxDemoCountry.Enabled = false;
            //
            // LicenseManagerForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(673, 435);
            this.Controls.Add(this.comboboxDemoCountry);
            this.Controls.Add(this.lblCountry);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.rbnKeep);
            this.Controls.Add(this.rbnKey);
            this.Controls.Add(this.txtKey);
            this.Controls.Add(this.rbnImport);
            this.Controls.Add(this.txtImport);
            this.Controls.Add(this.btnImport);
            this.Controls.Add(this.lblDemoFirstName);
            this.Controls.Add(this.lblDemoLastName);
            this.Controls.Add(this.rbnDemo);
            this.Controls.Add(this.txtDemoFirstName);
            this.Controls.Add(this.txtDemoLastName);
            this.Controls.Add(this.txtDemoCompany);
            this.Controls.Add(this.txtDemoEmail);
            this.Controls.Add(this.lblDemoCompany);
            this.Controls.Add(this.lblDemoEmail);
            this.Controls.Add(this.redHeadingDescription1);
            this.Controls.Add(this.bottomButtonPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(679, 463);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(679, 463);
            this.Name = "LicenseManagerForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "LicenseManagerForm";
            this.bottomButtonPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button closeButton;
        private Accelerator.Pages.PageControls.BottomButtonPanel bottomButtonPanel1;
        private Accelerator.Pages.PageControls.RedHeadingDescription redHeadingDescription1;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.RadioButton rbnKeep;
        private System.Windows.Forms.RadioButton rbnKey;
        private System.Windows.Forms.TextBox txtKey;
        private System.Windows.Forms.RadioButton rbnImport;
        private System.Windows.Forms.TextBox txtImport;
        private System.Windows.Forms.Button btnImport;
        private System.Windows.Forms.RadioButton rbnDemo;
        private System.Windows.Forms.Label lblDemoFirstName;
        private System.Windows.Forms.TextBox txtDemoFirstName;
        private System.Windows.Forms.Label lblDemoLastName;
        private System.Windows.Forms.TextBox txtDemoLastName;
        private System.Windows.Forms.Label lblDemoCompany;
        private System.Windows.Forms.TextBox txtDemoCompany;
        private System.Windows.Forms.Label lblDemoEmail;
        private System.Windows.Forms.TextBox txtDemoEmail;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.Label lblCountry;
        private System.Windows.Forms.ComboBox comboboxDemoCountry;
    }
}
