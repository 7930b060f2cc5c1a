namespace Accelerator.Pages.Advanced
{
    partial class AdvancedTimeControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.quarterLabel = new System.Windows.Forms.Label();
            this.monthLabel = new System.Windows.Forms.Label();
            this.dateLabel = new System.Windows.Forms.Label();
            this.yearStartsLabel = new System.Windows.Forms.Label();
            this.yearNameLabel = new System.Windows.Forms.Label();
            this.quarterNameLabel = new System.Windows.Forms.Label();
            this.monthNameLabel = new System.Windows.Forms.Label();
            this.dateNameLabel = new System.Windows.Forms.Label();
            this.quarterCombo = new System.Windows.Forms.ComboBox();
            this.monthCombo = new System.Windows.Forms.ComboBox();
            this.dateCombo = new System.Windows.Forms.ComboBox();
            this.yearStartsCombo = new System.Windows.Forms.ComboBox();
            this.yearNameCombo = new System.Windows.Forms.ComboBox();
            this.quarterNameCombo = new System.Windows.Forms.ComboBox();
            this.monthNameCombo = new System.Windows.Forms.ComboBox();
            this.dateNameCombo = new System.Windows.Forms.ComboBox();
            this.yearNameTextBox = new System.Windows.Forms.TextBox();
            this.weekLabel = new System.Windows.Forms.Label();
            this.weekCombo = new System.Windows.Forms.ComboBox();
            this.calendarCheckBox = new System.Windows.Forms.CheckBox();
            this.fiscalCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // quarterLabel
            // 
            this.quarterLabel.AutoSize = true;
            this.quarterLabel.Location = new System.Drawing.Point(59, 55);
            this.quarterLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.quarterLabel.Name = "quarterLabel";
            this.quarterLabel.Size = new System.Drawing.Size(43, 13);
            this.quarterLabel.TabIndex = 0;
            this.quarterLabel.Text = "quarter";
            // 
            // monthLabel
            // 
            this.monthLabel.AutoSize = true;
            this.monthLabel.Location = new System.Drawing.Point(59, 83);
            this.monthLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.monthLabel.Name = "monthLabel";
            this.monthLabel.Size = new System.Drawing.Size(37, 13);
            this.monthLabel.TabIndex = 2;
            this.monthLabel.Text = "month";
            // 
            // dateLabel
            // 
            this.dateLabel.AutoSize = true;
            this.dateLabel.Location = new System.Drawing.Point(59, 140);
            this.dateLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.dateLabel.Name = "dateLabel";
            this.dateLabel.Size = new System.Drawing.Size(29, 13);
            this.dateLabel.TabIndex = 3;
            this.dateLabel.Text = "date";
            // 
            // yearStartsLabel
            // 
            this.yearStartsLabel.AutoSize = true;
            this.yearStartsLabel.Location = new System.Drawing.Point(59, 208);
            this.yearStartsLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.yearStartsLabel.Name = "yearStartsLabel";
            this.yearStartsLabel.Size = new System.Drawing.Size(71, 13);
            this.yearStartsLabel.TabIndex = 5;
            this.yearStartsLabel.Text = "year starts in";
            // 
            // yearNameLabel
            // 
            this.yearNameLabel.AutoSize = true;
            this.yearNameLabel.Location = new System.Drawing.Point(59, 235);
            this.yearNameLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.yearNameLabel.Name = "yearNameLabel";
            this.yearNameLabel.Size = new System.Drawing.Size(58, 13);
            this.yearNameLabel.TabIndex = 6;
            this.yearNameLabel.Text = "year name";
            // 
            // quarterNameLabel
            // 
            this.quarterNameLabel.AutoSize = true;
            this.quarterNameLabel.Location = new System.Drawing.Point(59, 263);
            this.quarterNameLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.quarterNameLabel.Name = "quarterNameLabel";
            this.quarterNameLabel.Size = new System.Drawing.Size(72, 13);
            this.quarterNameLabel.TabIndex = 7;
            this.quarterNameLabel.Text = "quarter name";
            // 
            // monthNameLabel
            // 
            this.monthNameLabel.AutoSize = true;
            this.monthNameLabel.Location = new System.Drawing.Point(59, 291);
            this.monthNameLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.monthNameLabel.Name = "monthNameLabel";
            this.monthNameLabel.Size = new System.Drawing.Size(66, 13);
            this.monthNameLabel.TabIndex = 8;
            this.monthNameLabel.Text = "month name";
            // 
            // dateNameLabel
            // 
            this.dateNameLabel.AutoSize = true;
            this.dateNameLabel.Location = new System.Drawing.Point(59, 318);
            this.dateNameLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.dateNameLabel.Name = "dateNameLabel";
            this.dateNameLabel.Size = new System.Drawing.Size(58, 13);
            this.dateNameLabel.TabIndex = 9;
            this.dateNameLabel.Text = "date name";
            // 
            // quarterCombo
            // 
            this.quarterCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.quarterCombo.FormattingEnabled = true;
            this.quarterCombo.Location = new System.Drawing.Point(222, 53);
            this.quarterCombo.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.quarterCombo.Name = "quarterCombo";
            this.quarterCombo.Size = new System.Drawing.Size(218, 21);
            this.quarterCombo.TabIndex = 10;
            // 
            // monthCombo
            // 
            this.monthCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.monthCombo.FormattingEnabled = true;
            this.monthCombo.Location = new System.Drawing.Point(222, 81);
            this.monthCombo.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.monthCombo.Name = "monthCombo";
            this.monthCombo.Size = new System.Drawing.Size(218, 21);
            this.monthCombo.TabIndex = 11;
            // 
            // dateCombo
            // 
            this.dateCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.dateCombo.FormattingEnabled = true;
            this.dateCombo.Location = new System.Drawing.Point(222, 137);
            this.dateCombo.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.dateCombo.Name = "dateCombo";
            this.dateCombo.Size = new System.Drawing.Size(218, 21);
            this.dateCombo.TabIndex = 12;
            // 
            // yearStartsCombo
            // 
            this.yearStartsCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.yearStartsCombo.FormattingEnabled = true;
            this.yearStartsCombo.Location = new System.Drawing.Point(222, 205);
            this.yearStartsCombo.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.yearStartsCombo.Name = "yearStartsCombo";
            this.yearStartsCombo.Size = new System.Drawing.Size(218, 21);
            this.yearStartsCombo.TabIndex = 13;
            // 
            // yearNameCombo
            // 
            this.yearNameCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.yearNameCombo.FormattingEnabled = true;
            this.yearNameCombo.Location = new System.Drawing.Point(222, 233);
            this.yearNameCombo.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.yearNameCombo.Name = "yearNameCombo";
            this.yearNameCombo.Size = new System.Drawing.Size(218, 21);
            this.yearNameCombo.TabIndex = 14;
            this.yearNameCombo.SelectedIndexChanged += new System.EventHandler(this.yearNameCombo_SelectedIndexChanged);
            // 
            // quarterNameCombo
            // 
            this.quarterNameCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.quarterNameCombo.FormattingEnabled = true;
            this.quarterNameCombo.Location = new System.Drawing.Point(222, 261);
            this.quarterNameCombo.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.quarterNameCombo.Name = "quarterNameCombo";
            this.quarterNameCombo.Size = new System.Drawing.Size(218, 21);
            this.quarterNameCombo.TabIndex = 15;
            // 
            // monthNameCombo
            // 
            this.monthNameCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.monthNameCombo.FormattingEnabled = true;
            this.monthNameCombo.Location = new System.Drawing.Point(222, 288);
            this.monthNameCombo.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.monthNameCombo.Name = "monthNameCombo";
            this.monthNameCombo.Size = new System.Drawing.Size(218, 21);
            this.monthNameCombo.TabIndex = 16;
            // 
            // dateNameCombo
            // 
            this.dateNameCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.dateNameCombo.FormattingEnabled = true;
            this.dateNameCombo.Location = new System.Drawing.Point(222, 316);
            this.dateNameCombo.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.dateNameCombo.Name = "dateNameCombo";
            this.dateNameCombo.Size = new System.Drawing.Size(218, 21);
            this.dateNameCombo.TabIndex = 17;
            // 
            // yearNameTextBox
            // 
            this.yearNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.yearNameTextBox.Location = new System.Drawing.Point(444, 233);
            this.yearNameTextBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.yearNameTextBox.Name = "yearNameTextBox";
            this.yearNameTextBox.Size = new System.Drawing.Size(38, 20);
            this.yearNameTextBox.TabIndex = 18;
            // 
            // weekLabel
            // 
            this.weekLabel.AutoSize = true;
            this.weekLabel.Location = new System.Drawing.Point(59, 111);
            this.weekLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.weekLabel.Name = "weekLabel";
            this.weekLabel.Size = new System.Drawing.Size(32, 13);
            this.weekLabel.TabIndex = 19;
            this.weekLabel.Text = "week";
            // 
            // weekCombo
            // 
            this.weekCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.weekCombo.FormattingEnabled = true;
            this.weekCombo.Location = new System.Drawing.Point(222, 108);
            this.weekCombo.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.weekCombo.Name = "weekCombo";
            this.weekCombo.Size = new System.Drawing.Size(218, 21);
            this.weekCombo.TabIndex = 20;
            // 
            // calendarCheckBox
            // 
            this.calendarCheckBox.AutoSize = true;
            this.calendarCheckBox.Checked = true;
            this.calendarCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.calendarCheckBox.Enabled = false;
            this.calendarCheckBox.Location = new System.Drawing.Point(42, 22);
            this.calendarCheckBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.calendarCheckBox.Name = "calendarCheckBox";
            this.calendarCheckBox.Size = new System.Drawing.Size(67, 17);
            this.calendarCheckBox.TabIndex = 21;
            this.calendarCheckBox.Text = "calendar";
            this.calendarCheckBox.UseVisualStyleBackColor = true;
            // 
            // fiscalCheckBox
            // 
            this.fiscalCheckBox.AutoSize = true;
            this.fiscalCheckBox.Location = new System.Drawing.Point(42, 174);
            this.fiscalCheckBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.fiscalCheckBox.Name = "fiscalCheckBox";
            this.fiscalCheckBox.Size = new System.Drawing.Size(50, 17);
            this.fiscalCheckBox.TabIndex = 22;
            this.fiscalCheckBox.Text = "fiscal";
            this.fiscalCheckBox.UseVisualStyleBackColor = true;
            this.fiscalCheckBox.CheckedChanged += new System.EventHandler(this.TimeClick);
            // 
            // AdvancedTimeControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.fiscalCheckBox);
            this.Controls.Add(this.calendarCheckBox);
            this.Controls.Add(this.weekCombo);
            this.Controls.Add(this.weekLabel);
            this.Controls.Add(this.yearNameTextBox);
            this.Controls.Add(this.dateNameCombo);
            this.Controls.Add(this.monthNameCombo);
            this.Controls.Add(this.quarterNameCombo);
            this.Controls.Add(this.yearNameCombo);
            this.Controls.Add(this.yearStartsCombo);
            this.Controls.Add(this.dateCombo);
            this.Controls.Add(this.monthCombo);
            this.Controls.Add(this.quarterCombo);
            this.Controls.Add(this.dateNameLabel);
            this.Controls.Add(this.monthNameLabel);
            this.Controls.Add(this.quarterNameLabel);
            this.Controls.Add(this.yearNameLabel);
            this.Controls.Add(this.yearStartsLabel);
            this.Controls.Add(this.dateLabel);
            this.Controls.Add(this.monthLabel);
            this.Controls.Add(this.quarterLabel);
            this.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.Name = "AdvancedTimeControl";
            this.Size = new System.Drawing.Size(554, 375);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label quarterLabel;
        private System.Windows.Forms.Label monthLabel;
        private System.Windows.Forms.Label dateLabel;
        private System.Windows.Forms.Label yearStartsLabel;
        private System.Windows.Forms.Label yearNameLabel;
        private System.Windows.Forms.Label quarterNameLabel;
        private System.Windows.Forms.Label monthNameLabel;
        private System.Windows.Forms.Label dateNameLabel;
        private System.Windows.Forms.ComboBox quarterCombo;
        private System.Windows.Forms.ComboBox monthCombo;
        private System.Windows.Forms.ComboBox dateCombo;
        private System.Windows.Forms.ComboBox yearStartsCombo;
        private System.Windows.Forms.ComboBox yearNameCombo;
        private System.Windows.Forms.ComboBox quarterNameCombo;
        private System.Windows.Forms.ComboBox monthNameCombo;
        private System.Windows.Forms.ComboBox dateNameCombo;
        private System.Windows.Forms.TextBox yearNameTextBox;
        private System.Windows.Forms.Label weekLabel;
        private System.Windows.Forms.ComboBox weekCombo;
        private System.Windows.Forms.CheckBox calendarCheckBox;
        private System.Windows.Forms.CheckBox fiscalCheckBox;
    }
}
