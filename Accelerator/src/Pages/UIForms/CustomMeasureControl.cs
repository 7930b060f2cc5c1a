/*
 * Edits one custom measure built from a single table column. The constructor fills three
 * drop-downs (aggregation, number format and display folder), then either seeds the fields from
 * the column name or restores them from an existing measure. The owning page reads the user's
 * choices back through the read-only properties. The folder list always starts with two
 * placeholder entries, "none" at index 0 and "new" at index 1, followed by the folders from the
 * shared model repository. That list is rebuilt whenever it drops down or a folder is created, and
 * the selection is kept by folder name. Clicking the header toggles between full height and a
 * collapsed height that hides the lower panel, and the delete icon raises an event after the user
 * confirms.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Accelerator.Core.ExtensionModel;
using Accelerator.Registry;

namespace Accelerator.Pages.UIForms
{
    /// <summary>
    /// The header strip (panel1) holds the toggle icon, the heading and the delete icon, and the
    /// body (panel2) holds every editable field, so collapsing hides all inputs while the heading
    /// stays readable.
    /// </summary>
    public class CustomMeasureControl : UserControl
    {
        /// <summary>
        /// Raised with this control as the argument so the owner can remove it. The control never
        /// removes itself, and nothing happens if no handler is attached.
        /// </summary>
        public event DeleteMeasureControl OnDeleteMeasureControl;
        /// <summary>
        /// Starts true to match the designer layout, where panel2 is shown. ChangeExpanded flips
        /// it, so the single call in the constructor leaves an existing measure collapsed.
        /// </summary>
        private bool expanded = true;

        /// <summary>
        /// The two placeholders always occupy indexes 0 and 1 of the folder list. Their names are
        /// replaced with translated text in the constructor before they are added.
        /// </summary>
        private ExtensionDisplayFolder DummyNoneFolder = new ExtensionDisplayFolder("<none>", "<none>");
        private ExtensionDisplayFolder DummyNewFolder = new ExtensionDisplayFolder("<new>", "<new>");

        public string CustomMeasureName { get { return nameTextBox.Text; } }
        public string CustomMeasureDisplayName { get { return displayNameTextBox.Text; } }
        public ExtensionTable ExtensionTable { get { return table; } }
        public ErpColumn Column { get { return column; } }
        public ExtensionTable Table { get { return table; } }
        /// <summary>
        /// The cast holds because the list is a DropDownList that always contains at least DISTINCT
        /// and ROWCOUNT and has index 0 selected in the constructor.
        /// </summary>
        public string Function { get { return ((DropDownClass)functionComboBox.SelectedItem).Value; } }
        public string Format { get { return ((DropDownClass)formatCombobox.SelectedItem).Value; } }
        /// <summary>
        /// Returns the checkbox state, not whether the control is shown. Because it hides the
        /// inherited member, code holding this object as a plain Control still sees the control's
        /// own visibility.
        /// </summary>
        public bool Visible { get { return visibleCheckBox.Checked; } }
        public ExtensionDisplayFolder DisplayFolder
        {
            get
            {
                // Both placeholders ("none" and "new") yield null, so only real folders from index
                // 2 onward are returned.
                return folderComboBox.SelectedIndex > 1 ? (ExtensionDisplayFolder)folderComboBox.SelectedItem : null;
            }
        }

        private ExtensionTable table;
        private ErpColumn column;
        /// <summary>
        /// Full height as laid out in the designer. The collapsed height is always derived from it
        /// by subtracting panel2's height.
        /// </summary>
        private int expandedHeight;
        private ExtensionCube selectedCube;
        private bool useCubeNames;

        public CustomMeasureControl(ExtensionTable table, ErpColumn col, ExtensionSelectedMeasure selectedMeasure, ExtensionCube cube, bool useCubeNames)
        {
            InitializeComponent();
            this.useCubeNames = useCubeNames;
            // Must be captured before ChangeExpanded collapses an existing measure, or the
            // collapsed height would be stored as the full one.
            expandedHeight = Height;
            Font = UIRegistry.MainFont;
            selectedCube = cube;
            this.table = table;
            column = col;
            // Shows the source as table logical name plus column, e.g. table Orders and column
            // Amount give "Orders.Amount".
            sourceContextLabel.Text = table.ErpSourceTable.LogicalName + "." + col.Name;
            AddContextTooltip(sourceContextLabel);

            String name;
            // A new measure takes its name, display name and heading from the column name with
            // illegal characters replaced, and starts visible. An existing measure restores its
            // names and starts collapsed.
            if (selectedMeasure == null)
            {
                name = GlobalsRegistry.ReplaceIllegalChars(col.Name);
                headingLabel.Text = name;
                nameTextBox.Text = name;
                displayNameTextBox.Text = name;
                visibleCheckBox.Checked = true;
            }
            else
            {
                headingLabel.Text = selectedMeasure.Name;
                nameTextBox.Text = selectedMeasure.Name;
                displayNameTextBox.Text = selectedMeasure.DisplayName;
                ChangeExpanded();
            }

            nameLabel.Text = Translator.TranslateUI("ctrlNameLabel", default(LangContext));
            displayNameLabel.Text = Translator.TranslateUI("ctrlDisplayLabel", default(LangContext));
            sourceLabel.Text = Translator.TranslateUI("ctrlSourceLabel", default(LangContext));
            functionLabel.Text = Translator.TranslateUI("measureCtrlFunctionLabel", default(LangContext));
            formatLabel.Text = Translator.TranslateUI("measureCtrlFormatLabel", default(LangContext));
            visibleLabel.Text = Translator.TranslateUI("measureCtrlVisibleLabel", default(LangContext));
            folderLabel.Text = Translator.TranslateUI("displayFolder", default(LangContext));
            DummyNewFolder.Name = Translator.TranslateUI("displayFolderNew", default(LangContext));
            DummyNewFolder.DisplayName = Translator.TranslateUI("displayFolderNew", default(LangContext));
            DummyNoneFolder.Name = Translator.TranslateUI("displayFolderNone", default(LangContext));
            DummyNoneFolder.DisplayName = Translator.TranslateUI("displayFolderNone", default(LangContext));

            functionComboBox.ValueMember = "Value";
            functionComboBox.DisplayMember = "Name";

            // Only these numeric types get SUM, AVG, MIN and MAX, placed first. Index 0 is
            // therefore SUM for numeric columns and DISTINCT for all others.
            if (col.DataType.Datatype == "int" || col.DataType.Datatype == "bigint" ||
                col.DataType.Datatype == "decimal" || col.DataType.Datatype == "float")
            {
                functionComboBox.Items.Add(new DropDownClass() { Name = Translator.TranslateUI("measureFunctionSum", default(LangContext)), Value = "SUM" });
                functionComboBox.Items.Add(new DropDownClass() { Name = Translator.TranslateUI("measureFunctionAvg", default(LangContext)), Value = "AVG" });
                functionComboBox.Items.Add(new DropDownClass() { Name = Translator.TranslateUI("measureFunctionMin", default(LangContext)), Value = "MIN" });
                functionComboBox.Items.Add(new DropDownClass() { Name = Translator.TranslateUI("measureFunctionMax", default(LangContext)), Value = "MAX" });
            }
            functionComboBox.Items.Add(new DropDownClass() { Name = Translator.TranslateUI("measureFunctionDistinctCount", default(LangContext)), Value = "DISTINCT" });
            functionComboBox.Items.Add(new DropDownClass() { Name = Translator.TranslateUI("measureFunctionRowCount", default(LangContext)), Value = "ROWCOUNT" });
            functionComboBox.SelectedIndex = 0;

            formatCombobox.ValueMember = "Value";
            formatCombobox.DisplayMember = "Name";
            formatCombobox.Items.Add(new DropDownClass() { Name = "#,#", Value = "#,#" });
            formatCombobox.Items.Add(new DropDownClass() { Name = "#,#.0", Value = "#,#.0" });
            formatCombobox.Items.Add(new DropDownClass() { Name = "#,#.00", Value = "#,#.00" });

            // decimal and float default to two decimals (index 2, "#,#.00"). int, bigint and every
            // other type default to "#,#".
            if (col.DataType.Datatype == "decimal" || col.DataType.Datatype == "float")
            {
                formatCombobox.SelectedIndex = 2;
            }
            else
            {
                formatCombobox.SelectedIndex = 0;
            }

            folderComboBox.ValueMember = "Value";
            folderComboBox.DisplayMember = this.useCubeNames ? "Name" : "DisplayName";
            folderComboBox.Items.Add(DummyNoneFolder);
            folderComboBox.Items.Add(DummyNewFolder);
            // Repository folders are appended after the placeholders, so real folders always start
            // at index 2.
            folderComboBox.Items.AddRange(SDEModelRepository.Instance.DisplayFolders().ToArray());
            folderComboBox.SelectedIndex = 0;

            // Each stored value is found by a linear search that stops at the first match. If the
            // stored function or format is not in the list, for example SUM on a non-numeric
            // column, the default chosen above stays selected.
            if (selectedMeasure != null)
            {
                bool stop = false;
                int i = 0;
                while (!stop && i < functionComboBox.Items.Count)
                {
                    if (((DropDownClass)functionComboBox.Items[i]).Value == selectedMeasure.Function)
                    {
                        stop = true;
                        functionComboBox.SelectedIndex = i;
                    }
                    i++;
                }

                stop = false;
                i = 0;
                while (!stop && i < formatCombobox.Items.Count)
                {
                    if (((DropDownClass)formatCombobox.Items[i]).Value == selectedMeasure.FormatString)
                    {
                        stop = true;
                        formatCombobox.SelectedIndex = i;
                    }
                    i++;
                }

                if (selectedMeasure.DisplayFolder != null)
                {
                    stop = false;
                    // The search starts at 2 to skip the placeholders and compares Name, not
                    // DisplayName. A stored folder missing from the repository falls back to
                    // "none".
                    i = 2;
                    while (!stop && i < folderComboBox.Items.Count)
                    {
                        if (((ExtensionDisplayFolder)folderComboBox.Items[i]).Name == selectedMeasure.DisplayFolder.Name)
                        {
                            stop = true;
                            folderComboBox.SelectedIndex = i;
                        }
                        i++;
                    }

                    if (!stop)
                    {
                        folderComboBox.SelectedIndex = 0;
                    }
                }
                else
                {
                    folderComboBox.SelectedIndex = 0;
                }

                // Visibility is restored only for existing measures. New ones were set to visible
                // when the names were seeded.
                visibleCheckBox.Checked = selectedMeasure.Visible;
            }
        }

        /// <summary>
        /// Uses the data source name as the tooltip. When the table has no data source, no tooltip
        /// text is set.
        /// </summary>
        private void AddContextTooltip(Label label)
        {
            ToolTip t = new ToolTip();
            if (table.DataSource != null)
            {
                t.SetToolTip(label, table.DataSource.Name);
            }
        }

        /// <summary>
        /// Only a Yes answer raises the delete event. No answers and closed dialogs leave
        /// everything unchanged.
        /// </summary>
        private void deletePictureBox_Click(object sender, EventArgs e)
        {
            string message = Translator.TranslateUI("deleteCustomMeasureConfirm", default(LangContext));
            string caption = Translator.TranslateUI("delete", default(LangContext));

            if (MessageBox.Show(message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                if (OnDeleteMeasureControl != null)
                {
                    OnDeleteMeasureControl(this);
                }
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
        }

        /// <summary>
        /// Keeps the heading in step with the name while typing. It also resets any background
        /// color set from outside, since nameTextBox is public.
        /// </summary>
        private void nameTextBox_TextChanged(object sender, EventArgs e)
        {
            nameTextBox.BackColor = Color.White;
            headingLabel.Text = nameTextBox.Text;
        }

        private void CustomMeasureControl_Resize(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Collapsed height is full height minus panel2, e.g. with the designer sizes 192 - 161 =
        /// 31, leaving just the header. Calling this twice returns to the original state.
        /// </summary>
        private void ChangeExpanded()
        {
            expanded = !expanded;

            if (expanded)
            {
                Height = expandedHeight;
                expandPictureBox.Image = Accelerator.Properties.Resources.ControlExpanded;
            }
            else
            {
                Height = expandedHeight - panel2.Height;
                expandPictureBox.Image = Accelerator.Properties.Resources.ControlCollapsed;
            }

            panel2.Visible = expanded;
        }

        /// <summary>
        /// Sets the state directly, so repeated calls have the same effect as one, unlike
        /// ChangeExpanded.
        /// </summary>
        public void Expand()
        {
            expanded = true;
            Height = expandedHeight;
            panel2.Visible = true;
            expandPictureBox.Image = Accelerator.Properties.Resources.ControlExpanded;
        }

        public void Collapse()
        {
            expanded = false;
            Height = expandedHeight - panel2.Height;
            panel2.Visible = false;
            expandPictureBox.Image = Accelerator.Properties.Resources.ControlCollapsed;
        }

        /// <summary>
        /// The icon, the heading and the header panel all toggle, so a click anywhere on the header
        /// expands or collapses the body.
        /// </summary>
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
        /// Clearing the items drops the selection, so it is found again by Name among the real
        /// folders. When no folder matches, including when a placeholder name is passed, "none" is
        /// selected.
        /// </summary>
        private void RepopulateDisplayFolderList(string selectedItem)
        {
            folderComboBox.Items.Clear();
            folderComboBox.ValueMember = "Value";
            folderComboBox.DisplayMember = this.useCubeNames ? "Name" : "DisplayName";
            folderComboBox.Items.Add(DummyNoneFolder);
            folderComboBox.Items.Add(DummyNewFolder);
            folderComboBox.Items.AddRange(SDEModelRepository.Instance.DisplayFolders().ToArray());



            bool stop = false;
            int i = 2;
            while (!stop && i < folderComboBox.Items.Count)
            {
                if (((ExtensionDisplayFolder)folderComboBox.Items[i]).Name == selectedItem)
                {
                    stop = true;
                    folderComboBox.SelectedIndex = i;

                }
                i++;
            }

            if (!stop)
            {
                folderComboBox.SelectedIndex = 0;
            }
        }

        private void folderComboBox_DropDown(object sender, EventArgs e)
        {
            // Rebuilds the list each time it opens so folders created by other controls appear.
            // The current folder's name is passed so it stays selected.
            RepopulateDisplayFolderList(((ExtensionDisplayFolder)folderComboBox.Items[folderComboBox.SelectedIndex]).Name);
        }

        private void folderComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {

            // Index 1 is the "new" placeholder. SelectionChangeCommitted fires only for user
            // choices, so the SelectedIndex changes made while repopulating do not reopen the
            // dialog. On OK the list is rebuilt and the named folder is selected if the repository
            // lists it, otherwise "none". Cancelling returns to "none".
            if (((ComboBox)sender).SelectedIndex == 1)
            {

                AddDisplayFolderForm fld = new AddDisplayFolderForm();
                if (fld.ShowDialog() == DialogResult.OK)
                {
                    RepopulateDisplayFolderList(fld.GetFolderName());
                }
                else
                {
                    ((ComboBox)sender).SelectedIndex = 0;
                }
                fld.Close();
                fld.Dispose();

            }



        }

        #region Designer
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
            this.nameLabel = new System.Windows.Forms.Label();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.sourceLabel = new System.Windows.Forms.Label();
            this.sourceContextLabel = new System.Windows.Forms.Label();
            this.functionLabel = new System.Windows.Forms.Label();
            this.functionComboBox = new System.Windows.Forms.ComboBox();
            this.deletePictureBox = new System.Windows.Forms.PictureBox();
            this.formatCombobox = new System.Windows.Forms.ComboBox();
            this.formatLabel = new System.Windows.Forms.Label();
            this.displayNameTextBox = new System.Windows.Forms.TextBox();
            this.displayNameLabel = new System.Windows.Forms.Label();
            this.visibleLabel = new System.Windows.Forms.Label();
            this.visibleCheckBox = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.expandPictureBox = new System.Windows.Forms.PictureBox();
            this.headingLabel = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.folderComboBox = new System.Windows.Forms.ComboBox();
            this.folderLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.deletePictureBox)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.expandPictureBox)).BeginInit();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.BackColor = System.Drawing.Color.Transparent;
            this.nameLabel.Location = new System.Drawing.Point(7, 13);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(35, 13);
            this.nameLabel.TabIndex = 0;
            this.nameLabel.Text = "Name";
            // 
            // nameTextBox
            // 
            this.nameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.nameTextBox.BackColor = System.Drawing.Color.White;
            this.nameTextBox.Location = new System.Drawing.Point(103, 10);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new System.Drawing.Size(253, 20);
            this.nameTextBox.TabIndex = 1;
            this.nameTextBox.TextChanged += new System.EventHandler(this.nameTextBox_TextChanged);
            // 
            // sourceLabel
            // 
            this.sourceLabel.AutoSize = true;
            this.sourceLabel.BackColor = System.Drawing.Color.Transparent;
            this.sourceLabel.Location = new System.Drawing.Point(7, 61);
            this.sourceLabel.Name = "sourceLabel";
            this.sourceLabel.Size = new System.Drawing.Size(41, 13);
            this.sourceLabel.TabIndex = 2;
            this.sourceLabel.Text = "Source";
            // 
            // sourceContextLabel
            // 
            this.sourceContextLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.sourceContextLabel.AutoEllipsis = true;
            this.sourceContextLabel.BackColor = System.Drawing.Color.Transparent;
            this.sourceContextLabel.Location = new System.Drawing.Point(103, 61);
            this.sourceContextLabel.Name = "sourceContextLabel";
            this.sourceContextLabel.Size = new System.Drawing.Size(253, 13);
            this.sourceContextLabel.TabIndex = 3;
            this.sourceContextLabel.Text = "label1";
            // 
            // functionLabel
            // 
            this.functionLabel.AutoSize = true;
            this.functionLabel.BackColor = System.Drawing.Color.Transparent;
            this.functionLabel.Location = new System.Drawing.Point(7, 85);
            this.functionLabel.Name = "functionLabel";
            this.functionLabel.Size = new System.Drawing.Size(51, 13);
            this.functionLabel.TabIndex = 4;
            this.functionLabel.Text = "Function:";
            // 
            // functionComboBox
            // 
            this.functionComboBox.BackColor = System.Drawing.Color.White;
            this.functionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.functionComboBox.ForeColor = System.Drawing.SystemColors.WindowText;
            this.functionComboBox.FormattingEnabled = true;
            this.functionComboBox.Location = new System.Drawing.Point(103, 81);
            this.functionComboBox.Name = "functionComboBox";
            this.functionComboBox.Size = new System.Drawing.Size(102, 21);
            this.functionComboBox.TabIndex = 3;
            // 
            // deletePictureBox
            // 
            this.deletePictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.deletePictureBox.BackColor = System.Drawing.Color.Transparent;
            this.deletePictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.deletePictureBox.Image = Accelerator.Properties.Resources.CloseWindow;
            this.deletePictureBox.Location = new System.Drawing.Point(349, 4);
            this.deletePictureBox.Name = "deletePictureBox";
            this.deletePictureBox.Size = new System.Drawing.Size(16, 16);
            this.deletePictureBox.TabIndex = 6;
            this.deletePictureBox.TabStop = false;
            this.deletePictureBox.Click += new System.EventHandler(this.deletePictureBox_Click);
            // 
            // formatCombobox
            // 
            this.formatCombobox.BackColor = System.Drawing.Color.White;
            this.formatCombobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.formatCombobox.ForeColor = System.Drawing.SystemColors.WindowText;
            this.formatCombobox.FormattingEnabled = true;
            this.formatCombobox.Location = new System.Drawing.Point(265, 81);
            this.formatCombobox.Name = "formatCombobox";
            this.formatCombobox.Size = new System.Drawing.Size(91, 21);
            this.formatCombobox.TabIndex = 4;
            // 
            // formatLabel
            // 
            this.formatLabel.AutoSize = true;
            this.formatLabel.BackColor = System.Drawing.Color.Transparent;
            this.formatLabel.Location = new System.Drawing.Point(211, 85);
            this.formatLabel.Name = "formatLabel";
            this.formatLabel.Size = new System.Drawing.Size(42, 13);
            this.formatLabel.TabIndex = 7;
            this.formatLabel.Text = "Format:";
            // 
            // displayNameTextBox
            // 
            this.displayNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.displayNameTextBox.BackColor = System.Drawing.Color.White;
            this.displayNameTextBox.Location = new System.Drawing.Point(103, 34);
            this.displayNameTextBox.Name = "displayNameTextBox";
            this.displayNameTextBox.Size = new System.Drawing.Size(253, 20);
            this.displayNameTextBox.TabIndex = 2;
            // 
            // displayNameLabel
            // 
            this.displayNameLabel.AutoSize = true;
            this.displayNameLabel.BackColor = System.Drawing.Color.Transparent;
            this.displayNameLabel.Location = new System.Drawing.Point(7, 37);
            this.displayNameLabel.Name = "displayNameLabel";
            this.displayNameLabel.Size = new System.Drawing.Size(69, 13);
            this.displayNameLabel.TabIndex = 9;
            this.displayNameLabel.Text = "DisplayName";
            // 
            // visibleLabel
            // 
            this.visibleLabel.AutoSize = true;
            this.visibleLabel.BackColor = System.Drawing.Color.Transparent;
            this.visibleLabel.Location = new System.Drawing.Point(8, 109);
            this.visibleLabel.Name = "visibleLabel";
            this.visibleLabel.Size = new System.Drawing.Size(40, 13);
            this.visibleLabel.TabIndex = 10;
            this.visibleLabel.Text = "Visible:";
            // 
            // visibleCheckBox
            // 
            this.visibleCheckBox.AutoSize = true;
            this.visibleCheckBox.Location = new System.Drawing.Point(103, 110);
            this.visibleCheckBox.Name = "visibleCheckBox";
            this.visibleCheckBox.Size = new System.Drawing.Size(15, 14);
            this.visibleCheckBox.TabIndex = 11;
            this.visibleCheckBox.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.panel1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.expandPictureBox);
            this.panel1.Controls.Add(this.headingLabel);
            this.panel1.Controls.Add(this.deletePictureBox);
            this.panel1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.panel1.Location = new System.Drawing.Point(2, 2);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(368, 25);
            this.panel1.TabIndex = 12;
            this.panel1.Click += new System.EventHandler(this.panel1_Click);
            // 
            // expandPictureBox
            // 
            this.expandPictureBox.BackColor = System.Drawing.Color.Transparent;
            this.expandPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.expandPictureBox.Image = Accelerator.Properties.Resources.ControlExpanded;
            this.expandPictureBox.Location = new System.Drawing.Point(3, 4);
            this.expandPictureBox.Name = "expandPictureBox";
            this.expandPictureBox.Size = new System.Drawing.Size(16, 16);
            this.expandPictureBox.TabIndex = 8;
            this.expandPictureBox.TabStop = false;
            this.expandPictureBox.Click += new System.EventHandler(this.expandPictureBox_Click);
            // 
            // headingLabel
            // 
            this.headingLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.headingLabel.AutoEllipsis = true;
            this.headingLabel.BackColor = System.Drawing.Color.Transparent;
            this.headingLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.headingLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.headingLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(102)))), ((int)(((byte)(102)))));
            this.headingLabel.Location = new System.Drawing.Point(18, 5);
            this.headingLabel.Name = "headingLabel";
            this.headingLabel.Size = new System.Drawing.Size(313, 15);
            this.headingLabel.TabIndex = 7;
            this.headingLabel.Text = "headingLabel";
            this.headingLabel.Click += new System.EventHandler(this.headingLabel_Click);
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.folderComboBox);
            this.panel2.Controls.Add(this.folderLabel);
            this.panel2.Controls.Add(this.nameLabel);
            this.panel2.Controls.Add(this.nameTextBox);
            this.panel2.Controls.Add(this.visibleCheckBox);
            this.panel2.Controls.Add(this.sourceLabel);
            this.panel2.Controls.Add(this.visibleLabel);
            this.panel2.Controls.Add(this.sourceContextLabel);
            this.panel2.Controls.Add(this.displayNameTextBox);
            this.panel2.Controls.Add(this.functionLabel);
            this.panel2.Controls.Add(this.displayNameLabel);
            this.panel2.Controls.Add(this.functionComboBox);
            this.panel2.Controls.Add(this.formatCombobox);
            this.panel2.Controls.Add(this.formatLabel);
            this.panel2.Location = new System.Drawing.Point(2, 26);
            this.panel2.Margin = new System.Windows.Forms.Padding(0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(368, 161);
            this.panel2.TabIndex = 13;
            // 
            // folderComboBox
            // 
            this.folderComboBox.BackColor = System.Drawing.Color.White;
            this.folderComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.folderComboBox.ForeColor = System.Drawing.SystemColors.WindowText;
            this.folderComboBox.FormattingEnabled = true;
            this.folderComboBox.Location = new System.Drawing.Point(103, 130);
            this.folderComboBox.Name = "folderComboBox";
            this.folderComboBox.Size = new System.Drawing.Size(102, 21);
            this.folderComboBox.TabIndex = 13;
            this.folderComboBox.DropDown += new System.EventHandler(this.folderComboBox_DropDown);
            this.folderComboBox.SelectionChangeCommitted += new System.EventHandler(this.folderComboBox_SelectionChangeCommitted);
            // 
            // folderLabel
            // 
            this.folderLabel.AutoSize = true;
            this.folderLabel.BackColor = System.Drawing.Color.Transparent;
            this.folderLabel.Location = new System.Drawing.Point(8, 133);
            this.folderLabel.Name = "folderLabel";
            this.folderLabel.Size = new System.Drawing.Size(76, 13);
            this.folderLabel.TabIndex = 12;
            this.folderLabel.Text = "Display Folder:";
            // 
            // CustomMeasureControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "CustomMeasureControl";
            this.Padding = new System.Windows.Forms.Padding(2, 2, 2, 3);
            this.Size = new System.Drawing.Size(372, 192);
            this.Resize += new System.EventHandler(this.CustomMeasureControl_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.deletePictureBox)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.expandPictureBox)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.Label nameLabel;
        /// <summary>
        /// Public, unlike the other fields, so owners can reach the name box directly. Any
        /// BackColor they set lasts only until the next edit.
        /// </summary>
        public System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.Label sourceLabel;
        private System.Windows.Forms.Label sourceContextLabel;
        private System.Windows.Forms.Label functionLabel;
        private System.Windows.Forms.ComboBox functionComboBox;
        private System.Windows.Forms.PictureBox deletePictureBox;
        private System.Windows.Forms.ComboBox formatCombobox;
        private System.Windows.Forms.Label formatLabel;
        private System.Windows.Forms.TextBox displayNameTextBox;
        private System.Windows.Forms.Label displayNameLabel;
        private System.Windows.Forms.Label visibleLabel;
        private System.Windows.Forms.CheckBox visibleCheckBox;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label headingLabel;
        private System.Windows.Forms.PictureBox expandPictureBox;
        private System.Windows.Forms.ComboBox folderComboBox;
        private System.Windows.Forms.Label folderLabel;

        #endregion
    }

    /// <summary>
    /// Item type for the function and format lists. Name is the text shown and Value is the code
    /// that the Function and Format properties return.
    /// </summary>
    public class DropDownClass
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
