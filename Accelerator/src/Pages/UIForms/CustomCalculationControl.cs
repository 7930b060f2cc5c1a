/*
 * Shows one user-defined calculation as a collapsible card: a clickable header row with the name
 * and a delete icon sits above a body panel holding the name, display name, format, display folder
 * and an expression link. The constructor fills both combo boxes, copies the given calculation
 * into the controls and then collapses the card. Edits stay in the controls until
 * GetUserDefinedCalculation writes them back into the held UserDefinedCalculation; the expression
 * changes only through CustomCalculationDialog. Delete and edit are raised as events for the owner
 * to handle. The folder list always begins with a "none" entry at index 0 and a "new" entry at
 * index 1, followed by the repository's folders.
 */
namespace Accelerator.Pages.UIForms
{
    using Accelerator.Core.ExtensionModel;
    using Accelerator.Registry;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Accelerator.Core;
    using Accelerator.Properties;

    public class CustomCalculationControl : UserControl
    {
        /// <summary>
        /// Passed unchanged to CustomCalculationDialog when the expression link is clicked.
        /// </summary>
        private ExtensionCube cube;
        private string expression;
        /// <summary>
        /// The calculation being edited; GetUserDefinedCalculation writes into this same object,
        /// and a confirmed dialog replaces it.
        /// </summary>
        private UserDefinedCalculation udCalculation;
        private List<CustomUICalculationSource> calculations;
        /// <summary>
        /// Full height taken from the designer size; the collapsed height is derived from it.
        /// </summary>
        private int expandedHeight;
        /// <summary>
        /// Chooses whether folders are listed by Name or by DisplayName.
        /// </summary>
        private bool useCubeNames;
        /// <summary>
        /// Starts true but the constructor ends with Collapse, so a new card is shown collapsed.
        /// </summary>
        private bool expanded = true;

        private IContainer components;
        private Label nameLabel;
        private Label displayNameLabel;
        private Label expressionLabel;
        private TextBox nameTextBox;
        private TextBox displayNameTextBox;
        private LinkLabel label1;
        private PictureBox deletePictureBox;
        private ComboBox formatCombobox;
        private Label formatLabel;
        private Label headingLabel;
        private Panel panel1;
        private PictureBox expandPictureBox;
        private Panel panel2;
        private ComboBox folderComboBox;
        private Label folderLabel;

        /// <summary>
        /// Builds the card for an existing calculation, or for none when calculation is null, in
        /// which case the defaults stay selected: the first format and the "none" folder.
        /// </summary>
        public CustomCalculationControl(List<CustomUICalculationSource> calculations, UserDefinedCalculation calculation, ExtensionCube inputCube, bool useCubeNames)
        {
            InitializeComponent();
            this.useCubeNames = useCubeNames;
            // Captured before Collapse changes Height: the designer size of 170 gives 170 here,
            // and the collapsed height is 170 - 140 = 30.
            this.expandedHeight = Height;
            Font = UIRegistry.MainFont;
            cube = inputCube;
            formatLabel.Text = Translator.TranslateUI("ctrlFormatLabel");
            label1.Text = Translator.TranslateUI("editCalculation");
            displayNameLabel.Text = Translator.TranslateUI("ctrlDisplayLabel");
            nameLabel.Text = Translator.TranslateUI("ctrlNameLabel");
            expressionLabel.Text = Translator.TranslateUI("calculationExpressionLabel");
            folderLabel.Text = Translator.TranslateUI("displayFolder");
            // Field initializers run before this body, so the sentinel folders already exist and
            // only their labels are replaced with translated text.
            DummyNewFolder.Name = Translator.TranslateUI("displayFolderNew");
            DummyNewFolder.DisplayName = Translator.TranslateUI("displayFolderNew");
            DummyNoneFolder.Name = Translator.TranslateUI("displayFolderNone");
            DummyNoneFolder.DisplayName = Translator.TranslateUI("displayFolderNone");

            formatCombobox.ValueMember = "Value";
            formatCombobox.DisplayMember = "Name";
            formatCombobox.Items.Add(new DropDownClass { Name = "#,#", Value = "#,#" });
            formatCombobox.Items.Add(new DropDownClass { Name = "#,#.0", Value = "#,#.0" });
            formatCombobox.Items.Add(new DropDownClass { Name = "#,#.00", Value = "#,#.00" });
            formatCombobox.SelectedIndex = 0;

            folderComboBox.ValueMember = "Value";
            folderComboBox.DisplayMember  = useCubeNames ? "Name" : "DisplayName";
            folderComboBox.Items.Add(DummyNoneFolder);
            folderComboBox.Items.Add(DummyNewFolder);
            folderComboBox.Items.AddRange(SDEModelRepository.Instance.DisplayFolders().ToArray());
            folderComboBox.SelectedIndex = 0;

            udCalculation = calculation;
            if (calculation != null)
            {
                headingLabel.Text = calculation.Name;
                nameTextBox.Text = calculation.Name;
                displayNameTextBox.Text = calculation.DisplayName;
                label1.Text = calculation.GetPreviewExpression();
                bool found = false;
                int i = 0;
                // Linear search for a format whose Value equals the calculation's FormatString; if
                // none matches, index 0 ("#,#") stays selected.
                while(!found && i < formatCombobox.Items.Count)
                {
                    if (((DropDownClass)formatCombobox.Items[i]).Value == calculation.FormatString)
                    { 
                        found = true; 
                        formatCombobox.SelectedIndex = i;
                    }
                    i++;
                }

                if(calculation.DisplayFolder != null)
                {
                    found = false;
                    // Starts at 2 to skip the two sentinel entries, so only real folders are
                    // matched by Name.
                    i = 2;
                    while (!found && i < folderComboBox.Items.Count)
                    {
                        if (((ExtensionDisplayFolder)folderComboBox.Items[i]).Name == calculation.DisplayFolder.Name)
                        {
                            found = true;
                            folderComboBox.SelectedIndex = i;
                        }
                        i++;
                    }

                    if(!found) { folderComboBox.SelectedIndex = 0; }
                    
                } else
                {
                    folderComboBox.SelectedIndex = 0;
                }
            }

            this.calculations = calculations;
            // Collapse needs expandedHeight and panel2, so it has to run after the constructor's
            // other steps.
            Collapse();
        }

        /// <summary>
        /// Raised only after the user confirms deletion; the card does not remove itself.
        /// </summary>
        public event DeleteCalculationControl OnDeleteCalculationControl;
        public event EditCalculationControl OnEditCalculationControl;

        /// <summary>
        /// Passed to CustomCalculationDialog; it is separate from useCubeNames, which only affects
        /// the folder list.
        /// </summary>
        public bool UseDisplayName { get; set;  }
        /// <summary>
        /// Sentinel folder entries: index 0 means no folder and index 1 opens the new-folder
        /// dialog. DisplayFolder maps both to null.
        /// </summary>
        private ExtensionDisplayFolder DummyNoneFolder = new ExtensionDisplayFolder("<none>", "<none>");
        private ExtensionDisplayFolder DummyNewFolder = new ExtensionDisplayFolder("<new>", "<new>");

        /// <summary>
        /// Raises the edit event first, then copies the current name fields into the calculation so
        /// that the dialog opens with unsaved edits. On OK the dialog's calculation replaces the
        /// held one and the name fields are refreshed from it.
        /// </summary>
        private void label1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (OnEditCalculationControl != null)
                OnEditCalculationControl(this);

            udCalculation.Name = nameTextBox.Text;
            udCalculation.DisplayName = displayNameTextBox.Text;
            CustomCalculationDialog customCalculationDialog = new CustomCalculationDialog(calculations, udCalculation, cube, UseDisplayName);
            if (customCalculationDialog.ShowDialog() == DialogResult.OK)
            {
                udCalculation = customCalculationDialog.Getcalculation();
                expression = udCalculation.Expression;

                headingLabel.Text = udCalculation.Name;
                nameTextBox.Text = udCalculation.Name;
                displayNameTextBox.Text = udCalculation.DisplayName;
                label1.Text = udCalculation.GetPreviewExpression();
            }

            customCalculationDialog.Dispose();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
        }

        /// <summary>
        /// Raises the delete event only when the user answers Yes; No leaves everything unchanged.
        /// </summary>
        private void deletePictureBox_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(Translator.TranslateUI("deleteCustomCalculationConfirm"),
                Translator.TranslateUI("delete"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                if (this.OnDeleteCalculationControl != null)
                    this.OnDeleteCalculationControl(this);
        }

        public string NormalName
        {
            get
            {
                return nameTextBox.Text;
            }
        }

        public string DisplayName
        {
            get
            {
                return displayNameTextBox.Text;
            }
        }

        /// <summary>
        /// Returns null for the sentinel indices 0 and 1 and for no selection (-1); otherwise it
        /// returns the selected real folder.
        /// </summary>
        public ExtensionDisplayFolder DisplayFolder
        {
            get
            {
                if (folderComboBox.SelectedIndex <= 1) { return null; }
                else
                {
                    return (ExtensionDisplayFolder)folderComboBox.SelectedItem;
                }
            }
        }

        /// <summary>
        /// Copies the control values into the held calculation and returns that same object.
        /// FormatString comes from the combo's Text, which shows Name; for the three listed
        /// formats, Name and Value are the same.
        /// </summary>
        public UserDefinedCalculation GetUserDefinedCalculation()
        {
            udCalculation.Name = nameTextBox.Text;
            udCalculation.DisplayName = displayNameTextBox.Text;
            udCalculation.Expression = udCalculation.Expression;
            udCalculation.FormatString = formatCombobox.Text;
            udCalculation.DisplayFolder = DisplayFolder;
            return udCalculation;
        }

        /// <summary>
        /// Returns true as soon as one referenced measure is missing from calculationSources. It
        /// returns false when all are present or when the calculation references no measures.
        /// </summary>
        public bool ValidateUserDefinedCalculation(List<string> calculationSources)
        {
            bool result = false;
            foreach(string measure in udCalculation.MeasureNames)
            {
                if(!calculationSources.Contains(measure))
                {
                    return true;
                }
            }
            return result;
        }

        /// <summary>
        /// Toggles between the two heights; collapsing subtracts the body panel height, so only the
        /// header row stays visible.
        /// </summary>
        private void ChangeExpanded()
        {
            expanded = !expanded;
            if (expanded)
            {
                this.Height = expandedHeight;
                expandPictureBox.Image = Resources.ControlExpanded;
            } else
            {
                this.Height = expandedHeight - panel2.Height;
                expandPictureBox.Image = Resources.ControlCollapsed;
            }
            panel2.Visible = expanded;
        }

        /// <summary>
        /// Unlike ChangeExpanded, Expand and Collapse set the state directly, so calling one twice
        /// has no further effect.
        /// </summary>
        public void Expand()
        {
            expanded = true;
            this.Height = expandedHeight;
            panel2.Visible = true;
            expandPictureBox.Image = Resources.ControlExpanded;
        }

        public void Collapse()
        {
            expanded = false;
            this.Height = expandedHeight - panel2.Height;
            panel2.Visible = false;
            expandPictureBox.Image = Resources.ControlCollapsed;
        }

        private void nameTextBox_TextChanged(object sender, EventArgs e)
        {
            headingLabel.Text = nameTextBox.Text;
        }

        private void expandPictureBox_Click(object sender, EventArgs e)
        {
            ChangeExpanded();
        }

        private void headingLabel_Click(object sender, EventArgs e)
        {
            ChangeExpanded();
        }

        private void panel1_Click(object sender, EventArgs e)
        {
            ChangeExpanded();
        }

        /// <summary>
        /// Rebuilds the folder list so that folders added since the last fill appear, then
        /// reselects by Name starting after the sentinels. If no folder matches, it falls back to
        /// index 0, the "none" entry.
        /// </summary>
        private void RepopulateDisplayFolderList(string selectedItem)
        {
            folderComboBox.Items.Clear();
            folderComboBox.ValueMember = "Value";
            folderComboBox.DisplayMember  = useCubeNames ? "Name" : "DisplayName"; 
            folderComboBox.Items.Add(DummyNoneFolder);
            folderComboBox.Items.Add(DummyNewFolder);
            folderComboBox.Items.AddRange(SDEModelRepository.Instance.DisplayFolders().ToArray());
            bool found = false;
            int i = 2;
            while (!found && i < folderComboBox.Items.Count)
            {
                if (((ExtensionDisplayFolder)folderComboBox.Items[i]).Name == selectedItem)
                {
                    found = true;
                    folderComboBox.SelectedIndex = i;
                }
                i++;
            }

            if (!found) { folderComboBox.SelectedIndex = 0; }
        }

        private void folderComboBox_DropDown(object sender, EventArgs e)
        {
            // Passes the current folder's Name so that the same folder stays selected after the
            // list is rebuilt.
            RepopulateDisplayFolderList(((ExtensionDisplayFolder)folderComboBox.Items[folderComboBox.SelectedIndex]).Name);
        }

        private void folderComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Index 1 is the "new" sentinel. On Cancel the selection goes back to "none". On OK
            // the list is rebuilt and the typed name is selected only if the repository now lists
            // a folder with that Name; otherwise it falls back to "none".
            if (((System.Windows.Forms.ComboBox)sender).SelectedIndex == 1)
            {
                AddDisplayFolderForm addDisplayFolderForm = new AddDisplayFolderForm();

                // If the user clicks OK, add the display folder name
                if (addDisplayFolderForm.ShowDialog() == DialogResult.OK)
                {
                    RepopulateDisplayFolderList(addDisplayFolderForm.GetFolderName());
                } else
                {
                    ((System.Windows.Forms.ComboBox)sender).SelectedIndex = 0;
                }
                addDisplayFolderForm.Dispose();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a 25-pixel header panel at the top and a 140-pixel body panel below it at y =
        /// 26; ChangeExpanded and Collapse rely on the body panel's height.
        /// </summary>
        private void InitializeComponent()
        {
            this.nameLabel = new Label();
            this.displayNameLabel = new Label();
            this.expressionLabel = new Label();
            this.nameTextBox = new TextBox();
            this.displayNameTextBox = new TextBox();
            this.label1 = new LinkLabel();
            this.deletePictureBox = new PictureBox();
            this.formatCombobox = new ComboBox();
            this.formatLabel = new Label();
            this.headingLabel = new Label();
            this.panel1 = new Panel();
            this.expandPictureBox = new PictureBox();
            this.panel2 = new Panel();
            this.folderComboBox = new ComboBox();
            this.folderLabel = new Label();
            ((ISupportInitialize)(this.deletePictureBox)).BeginInit();
            this.panel1.SuspendLayout();
            ((ISupportInitialize)(this.expandPictureBox)).BeginInit();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new Point(7, 13);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new Size(35, 13);
            this.nameLabel.TabIndex = 0;
            this.nameLabel.Text = "Name";
            // 
            // displayNameLabel
            // 
            this.displayNameLabel.AutoSize = true;
            this.displayNameLabel.Location = new Point(7, 37);
            this.displayNameLabel.Name = "displayNameLabel";
            this.displayNameLabel.Size = new Size(75, 13);
            this.displayNameLabel.TabIndex = 1;
            this.displayNameLabel.Text = "Display Name:";
            // 
            // expressionLabel
            // 
            this.expressionLabel.AutoSize = true;
            this.expressionLabel.Location = new Point(7, 111);
            this.expressionLabel.Name = "expressionLabel";
            this.expressionLabel.Size = new Size(61, 13);
            this.expressionLabel.TabIndex = 2;
            this.expressionLabel.Text = "Expression:";
            // 
            // nameTextBox
            // 
            this.nameTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.nameTextBox.Location = new Point(103, 10);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new Size(253, 20);
            this.nameTextBox.TabIndex = 1;
            this.nameTextBox.TextChanged += new EventHandler(this.nameTextBox_TextChanged);
            // 
            // displayNameTextBox
            // 
            this.displayNameTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.displayNameTextBox.Location = new Point(103, 34);
            this.displayNameTextBox.Name = "displayNameTextBox";
            this.displayNameTextBox.Size = new Size(253, 20);
            this.displayNameTextBox.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.label1.AutoEllipsis = true;
            this.label1.Location = new Point(102, 111);
            this.label1.Name = "label1";
            this.label1.Size = new Size(253, 13);
            this.label1.TabIndex = 5;
            this.label1.TabStop = true;
            this.label1.Text = "label1";
            this.label1.LinkClicked += new LinkLabelLinkClickedEventHandler(this.label1_LinkClicked);
            // 
            // deletePictureBox
            // 
            this.deletePictureBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.deletePictureBox.BackColor = Color.Transparent;
            this.deletePictureBox.Image = Resources.CloseWindow;
            this.deletePictureBox.Location = new Point(349, 4);
            this.deletePictureBox.Name = "deletePictureBox";
            this.deletePictureBox.Size = new Size(16, 16);
            this.deletePictureBox.TabIndex = 7;
            this.deletePictureBox.TabStop = false;
            this.deletePictureBox.Click += new EventHandler(this.deletePictureBox_Click);
            // 
            // formatCombobox
            // 
            this.formatCombobox.BackColor = SystemColors.Window;
            this.formatCombobox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.formatCombobox.FormattingEnabled = true;
            this.formatCombobox.Location = new Point(103, 60);
            this.formatCombobox.Name = "formatCombobox";
            this.formatCombobox.Size = new Size(108, 21);
            this.formatCombobox.TabIndex = 3;
            // 
            // formatLabel
            // 
            this.formatLabel.AutoSize = true;
            this.formatLabel.BackColor = Color.Transparent;
            this.formatLabel.Location = new Point(7, 63);
            this.formatLabel.Name = "formatLabel";
            this.formatLabel.Size = new Size(42, 13);
            this.formatLabel.TabIndex = 9;
            this.formatLabel.Text = "Format:";
            // 
            // headingLabel
            // 
            this.headingLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.headingLabel.AutoEllipsis = true;
            this.headingLabel.BackColor = Color.Transparent;
            this.headingLabel.Cursor = Cursors.Hand;
            this.headingLabel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.headingLabel.ForeColor = Color.FromArgb(102, 102, 102);
            this.headingLabel.Location = new Point(18, 5);
            this.headingLabel.Name = "headingLabel";
            this.headingLabel.Size = new Size(313, 15);
            this.headingLabel.TabIndex = 7;
            this.headingLabel.Text = "headingLabel";
            this.headingLabel.Click += new EventHandler(this.headingLabel_Click);
            // 
            // panel1
            // 
            this.panel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.panel1.BackColor = Color.WhiteSmoke;
            this.panel1.BorderStyle = BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.expandPictureBox);
            this.panel1.Controls.Add(this.headingLabel);
            this.panel1.Controls.Add(this.deletePictureBox);
            this.panel1.Cursor = Cursors.Hand;
            this.panel1.Location = new Point(2, 2);
            this.panel1.Margin = new Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(368, 25);
            this.panel1.TabIndex = 13;
            this.panel1.Click += new EventHandler(this.panel1_Click);
            // 
            // expandPictureBox
            // 
            this.expandPictureBox.BackColor = Color.Transparent;
            this.expandPictureBox.Cursor = Cursors.Hand;
            this.expandPictureBox.Image = Resources.ControlExpanded;
            this.expandPictureBox.Location = new Point(3, 4);
            this.expandPictureBox.Name = "expandPictureBox";
            this.expandPictureBox.Size = new Size(16, 16);
            this.expandPictureBox.TabIndex = 8;
            this.expandPictureBox.TabStop = false;
            this.expandPictureBox.Click += new EventHandler(this.expandPictureBox_Click);
            // 
            // panel2
            // 
            this.panel2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.panel2.BackColor = Color.White;
            this.panel2.BorderStyle = BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.folderComboBox);
            this.panel2.Controls.Add(this.folderLabel);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.nameLabel);
            this.panel2.Controls.Add(this.displayNameLabel);
            this.panel2.Controls.Add(this.formatCombobox);
            this.panel2.Controls.Add(this.expressionLabel);
            this.panel2.Controls.Add(this.formatLabel);
            this.panel2.Controls.Add(this.nameTextBox);
            this.panel2.Controls.Add(this.displayNameTextBox);
            this.panel2.Location = new Point(2, 26);
            this.panel2.Margin = new Padding(0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(368, 140);
            this.panel2.TabIndex = 14;
            // 
            // folderComboBox
            // 
            this.folderComboBox.BackColor = Color.White;
            this.folderComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.folderComboBox.ForeColor = SystemColors.WindowText;
            this.folderComboBox.FormattingEnabled = true;
            this.folderComboBox.Location = new Point(103, 84);
            this.folderComboBox.Name = "folderComboBox";
            this.folderComboBox.Size = new Size(108, 21);
            this.folderComboBox.TabIndex = 15;
            this.folderComboBox.DropDown += new EventHandler(this.folderComboBox_DropDown);
            this.folderComboBox.SelectionChangeCommitted += new EventHandler(this.folderComboBox_SelectionChangeCommitted);
            // 
            // folderLabel
            // 
            this.folderLabel.AutoSize = true;
            this.folderLabel.BackColor = Color.Transparent;
            this.folderLabel.Location = new Point(6, 87);
            this.folderLabel.Name = "folderLabel";
            this.folderLabel.Size = new Size(76, 13);
            this.folderLabel.TabIndex = 14;
            this.folderLabel.Text = "Display Folder:";
            // 
            // CustomCalculationControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel2);
            this.Margin = new Padding(0);
            this.Name = "CustomCalculationControl";
            this.Padding = new Padding(2, 2, 2, 3);
            this.Size = new Size(372, 170);
            ((ISupportInitialize)(this.deletePictureBox)).EndInit();
            this.panel1.ResumeLayout(false);
            ((ISupportInitialize)(this.expandPictureBox)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
