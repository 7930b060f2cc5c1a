namespace Accelerator.Pages.UIForms
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Accelerator.Core.ExtensionModel;
    using Accelerator.Properties;
    using Accelerator.Registry;

    public class CustomHierarchyControl : UserControl
    {
        private bool expanded = true;

        private ExtensionSharedDimension dimension;

        private List<string> levels;

        private ExtensionHierarchy hierarchy;

        private List<InProgressUIElement> attributes;

        private List<InProgressUIElement> hierarchies;

        private int expandedHeight;

        private bool useCubeNames;

        private IContainer components;

        private Label nameLabel;

        private Label displayNameLabel;

        private Label levelsLabel;

        public TextBox nameTextBox;

        private TextBox displayNameTextBox;

        private LinkLabel levelsClickLabel;

        private PictureBox deletePictureBox;

        private Label headingLabel;

        private Panel panel1;

        private PictureBox expandPictureBox;

        private Panel panel2;

        private ComboBox folderComboBox;

        private Label folderLabel;

        ExtensionDisplayFolder DummyNoneFolder = new ExtensionDisplayFolder("<none>", "<none>");
        ExtensionDisplayFolder DummyNewFolder = new ExtensionDisplayFolder("<new>", "<new>");

        public event DeleteHierarchyControl OnDeleteHierarchyControl;

        public event EditHierarchyControl OnEditHierarchyControl;

        public bool UseDisplayName { get; set; }

        public CustomHierarchyControl(
            List<InProgressUIElement> attributes,
            List<InProgressUIElement> hierarchies,
            ExtensionHierarchy hierarchy,
            ExtensionSharedDimension inputDimension,
            bool useCubeNames)
        {
            this.InitializeComponent();
            this.useCubeNames = useCubeNames;
            this.expandedHeight = this.Height;
            this.Font = UIRegistry.MainFont;
            this.dimension = inputDimension;
            this.displayNameLabel.Text = Translator.TranslateUI("displayName");
            this.nameLabel.Text = Translator.TranslateUI("name");
            this.levelsLabel.Text = Translator.TranslateUI("hierarchyLevelsHeading");
            this.folderLabel.Text = Translator.TranslateUI("displayFolder");
            this.DummyNewFolder.Name = Translator.TranslateUI("displayFolderNew");
            this.DummyNewFolder.DisplayName = Translator.TranslateUI("displayFolderNew");
            this.DummyNoneFolder.Name = Translator.TranslateUI("displayFolderNone");
            this.DummyNoneFolder.DisplayName = Translator.TranslateUI("displayFolderNone");

            folderComboBox.ValueMember = "Value";
            folderComboBox.DisplayMember = useCubeNames ? "Name" : "DisplayName";
            folderComboBox.Items.Add(DummyNoneFolder);
            folderComboBox.Items.Add(DummyNewFolder);
            folderComboBox.Items.AddRange(SDEModelRepository.Instance.DisplayFolders().ToArray());
            this.folderComboBox.SelectedIndex = 0;

            this.attributes = attributes;
            this.hierarchies = hierarchies;
            this.hierarchy = hierarchy;

            if (hierarchy != null)
            {
                this.headingLabel.Text = hierarchy.Name;
                this.nameTextBox.Text = hierarchy.Name;
                this.displayNameTextBox.Text = hierarchy.DisplayName;
                this.levelsClickLabel.Text = "";
                foreach (string level in hierarchy.Levels)
                {
                    this.levelsClickLabel.Text += this.levelsClickLabel.Text.Length > 0 ? "->" + this.levelDisplayValue(level) : this.levelDisplayValue(level);
                }

                bool found = false;
                int i = 0;
                if (hierarchy.DisplayFolder != null)
                {
                    found = false;
                    i = 2;
                    while (found == false && i < folderComboBox.Items.Count)
                    {
                        if(((ExtensionDisplayFolder)folderComboBox.Items[i]).Name == hierarchy.DisplayFolder.Name)
                        {
                            found = true;
                            folderComboBox.SelectedIndex = i;
                        }
                        i++;
                    }
                    if(!found) folderComboBox.SelectedIndex = 0;
                }
                else
                {
                    folderComboBox.SelectedIndex = 0;
                }
            }

            this.Collapse();
        }

        private void levelsClickLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (this.OnEditHierarchyControl != null)
            {
                this.OnEditHierarchyControl(this);
            }
            this.hierarchy.Name = this.nameTextBox.Text;
            this.hierarchy.DisplayName = this.displayNameTextBox.Text;
            CustomHierarchyDialog dialog = new CustomHierarchyDialog(this.attributes, this.hierarchies, this.hierarchy, this.dimension, !this.useCubeNames);

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                this.hierarchy = dialog.GetHierarchy();
                this.headingLabel.Text = this.hierarchy.Name;
                this.nameTextBox.Text = this.hierarchy.Name;
                this.displayNameTextBox.Text = this.hierarchy.DisplayName;
                this.levelsClickLabel.Text = "";

                foreach (string level in this.hierarchy.Levels)
                {
                    this.levelsClickLabel.Text += this.levelsClickLabel.Text.Length > 0 ? "->" + this.levelDisplayValue(level) : this.levelDisplayValue(level);
                }
            }

            dialog.Close();
            dialog.Dispose();
        }

        private string levelDisplayValue(string levelName)
        {
            string newLevelName = levelName;
            InProgressUIElement attribute = null;

            foreach (InProgressUIElement existing in this.attributes)
            {
                if (existing.Name == levelName)
                {
                    attribute = existing;
                }
            }

            if (attribute != null)
            {
                newLevelName = this.useCubeNames ? attribute.Name : attribute.DisplayName;
            }

            return newLevelName;
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
        }

        private void deletePictureBox_Click(object sender, EventArgs e)
        {
            string message = Translator.TranslateUI("deleteHierarchyConfirm");
            string title = Translator.TranslateUI("delete");

            if (MessageBox.Show(message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                if (this.OnDeleteHierarchyControl != null)
                {
                    this.OnDeleteHierarchyControl(this);
                }
            }
        }

        public string NormalName
        {
            get { return this.nameTextBox.Text; }
        }

        public string DisplayName
        {
            get { return this.displayNameTextBox.Text; }
        }

        public ExtensionDisplayFolder DisplayFolder
        {
            get 
            {
                if (folderComboBox.SelectedIndex <= 1)
                {
                    return null;
                }
                else
                {
                    return (ExtensionDisplayFolder)folderComboBox.SelectedItem;
                }
            }
        }

        public ExtensionHierarchy GetHierarchy()
        {
            this.hierarchy.Name = this.nameTextBox.Text;
            this.hierarchy.DisplayName = this.displayNameTextBox.Text;
            this.hierarchy.Levels = hierarchy.Levels;
            this.hierarchy.DisplayFolder = this.DisplayFolder;
            return this.hierarchy;
        }

        private void ChangeExpanded()
        {
            this.expanded = !this.expanded;
            if (this.expanded)
            {
                this.Height = this.expandedHeight;
                this.expandPictureBox.Image = Resources.ControlExpanded;
            }
            else
            {
                this.Height = this.expandedHeight - this.panel2.Height;
                this.expandPictureBox.Image = Resources.ControlCollapsed;
            }

            this.panel2.Visible = this.expanded;
        }

        public void Expand()
        {
            this.expanded = true;
            this.Height = this.expandedHeight;
            this.panel2.Visible = true;
            this.expandPictureBox.Image = Resources.ControlExpanded;
        }

        public void Collapse()
        {
            this.expanded = false;
            this.Height = this.expandedHeight - this.panel2.Height;
            this.panel2.Visible = false;
            this.expandPictureBox.Image = Resources.ControlCollapsed;
        }

        private void nameTextBox_TextChanged(object sender, EventArgs e)
        {
            this.headingLabel.Text = nameTextBox.Text;
        }

        private void expandPictureBox_Click(object sender, EventArgs e)
        {
            this.ChangeExpanded();
        }

        private void headingLabel_Click(object sender, EventArgs e)
        {
            this.ChangeExpanded();
        }

        private void panel1_Click(object sender, EventArgs e)
        {
            this.ChangeExpanded();
        }

        private void RepopulateDisplayFolderList(string selectedItem)
        {
            folderComboBox.Items.Clear();
            folderComboBox.ValueMember = "Value";
            folderComboBox.DisplayMember = useCubeNames ? "Name" : "DisplayName";
            folderComboBox.Items.Add(DummyNoneFolder);
            folderComboBox.Items.Add(DummyNewFolder);
            folderComboBox.Items.AddRange(SDEModelRepository.Instance.DisplayFolders().ToArray());

            bool found = false;
            int i = 2;
            while (found == false && i < folderComboBox.Items.Count)
            {
                if (((ExtensionDisplayFolder)folderComboBox.Items[i]).Name == selectedItem)
                {
                    found = true;
                    folderComboBox.SelectedIndex = i;
                }
                i++;
            }
            if (!found) folderComboBox.SelectedIndex = 0;
        }

        private void folderComboBox_DropDown(object sender, EventArgs e)
        {
            RepopulateDisplayFolderList(((ExtensionDisplayFolder)folderComboBox.Items[folderComboBox.SelectedIndex]).Name);
        }

        private void folderComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (((ComboBox)sender).SelectedIndex == 1)
            {
                AddDisplayFolderForm adff = new AddDisplayFolderForm();
                if (adff.ShowDialog() == DialogResult.OK)
                {
                    RepopulateDisplayFolderList(adff.GetFolderName());
                }
                else
                {
                    ((ComboBox)sender).SelectedIndex = 0;
                }
                adff.Close();
                adff.Dispose();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.nameLabel = new Label();
            this.displayNameLabel = new Label();
            this.levelsLabel = new Label();
            this.nameTextBox = new TextBox();
            this.displayNameTextBox = new TextBox();
            this.levelsClickLabel = new LinkLabel();
            this.deletePictureBox = new PictureBox();
            this.headingLabel = new Label();
            this.panel1 = new Panel();
            this.expandPictureBox = new PictureBox();
            this.panel2 = new Panel();
            this.folderComboBox = new ComboBox();
            this.folderLabel = new Label();
            ((ISupportInitialize)this.deletePictureBox).BeginInit();
            this.panel1.SuspendLayout();
            ((ISupportInitialize)this.expandPictureBox).BeginInit();
            this.panel2.SuspendLayout();
            this.SuspendLayout();

            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new Point(7, 13);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new Size(35, 13);
            this.nameLabel.TabIndex = 0;
            this.nameLabel.Text = "Name";

            this.displayNameLabel.AutoSize = true;
            this.displayNameLabel.Location = new Point(7, 37);
            this.displayNameLabel.Name = "displayNameLabel";
            this.displayNameLabel.Size = new Size(75, 13);
            this.displayNameLabel.TabIndex = 1;
            this.displayNameLabel.Text = "Display Name:";

            this.levelsLabel.AutoSize = true;
            this.levelsLabel.Location = new Point(7, 63);
            this.levelsLabel.Name = "levelsLabel";
            this.levelsLabel.Size = new Size(38, 13);
            this.levelsLabel.TabIndex = 2;
            this.levelsLabel.Text = "Levels";

            this.nameTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.nameTextBox.Location = new Point(103, 10);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new Size(253, 20);
            this.nameTextBox.TabIndex = 1;
            this.nameTextBox.TextChanged += new EventHandler(this.nameTextBox_TextChanged);

            this.displayNameTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.displayNameTextBox.Location = new Point(103, 34);
            this.displayNameTextBox.Name = "displayNameTextBox";
            this.displayNameTextBox.Size = new Size(253, 20);
            this.displayNameTextBox.TabIndex = 2;

            this.levelsClickLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.levelsClickLabel.AutoEllipsis = true;
            this.levelsClickLabel.Location = new Point(103, 63);
            this.levelsClickLabel.Name = "levelsClickLabel";
            this.levelsClickLabel.Size = new Size(253, 13);
            this.levelsClickLabel.TabIndex = 5;
            this.levelsClickLabel.TabStop = true;
            this.levelsClickLabel.Text = "label1";
            this.levelsClickLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.levelsClickLabel_LinkClicked);

            this.deletePictureBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.deletePictureBox.BackColor = Color.Transparent;
            this.deletePictureBox.Image = Resources.CloseWindow;
            this.deletePictureBox.Location = new Point(349, 4);
            this.deletePictureBox.Name = "deletePictureBox";
            this.deletePictureBox.Size = new Size(16, 16);
            this.deletePictureBox.TabIndex = 7;
            this.deletePictureBox.TabStop = false;
            this.deletePictureBox.Click += new EventHandler(this.deletePictureBox_Click);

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

            this.expandPictureBox.BackColor = Color.Transparent;
            this.expandPictureBox.Cursor = Cursors.Hand;
            this.expandPictureBox.Image = Resources.ControlExpanded;
            this.expandPictureBox.Location = new Point(3, 4);
            this.expandPictureBox.Name = "expandPictureBox";
            this.expandPictureBox.Size = new Size(16, 16);
            this.expandPictureBox.TabIndex = 8;
            this.expandPictureBox.TabStop = false;
            this.expandPictureBox.Click += new EventHandler(this.expandPictureBox_Click);

            this.panel2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.panel2.BackColor = Color.White;
            this.panel2.BorderStyle = BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.folderComboBox);
            this.panel2.Controls.Add(this.folderLabel);
            this.panel2.Controls.Add(this.levelsClickLabel);
            this.panel2.Controls.Add(this.nameLabel);
            this.panel2.Controls.Add(this.displayNameLabel);
            this.panel2.Controls.Add(this.levelsLabel);
            this.panel2.Controls.Add(this.nameTextBox);
            this.panel2.Controls.Add(this.displayNameTextBox);
            this.panel2.Location = new Point(2, 26);
            this.panel2.Margin = new Padding(0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(368, 115);
            this.panel2.TabIndex = 14;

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

            this.folderLabel.AutoSize = true;
            this.folderLabel.BackColor = Color.Transparent;
            this.folderLabel.Location = new Point(7, 87);
            this.folderLabel.Name = "folderLabel";
            this.folderLabel.Size = new Size(76, 13);
            this.folderLabel.TabIndex = 14;
            this.folderLabel.Text = "Display Folder:";

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel2);
            this.Margin = new Padding(0);
            this.Name = "CustomHierarchyControl";
            this.Padding = new Padding(2, 2, 2, 3);
            this.Size = new Size(372, 146);
            ((ISupportInitialize)this.deletePictureBox).EndInit();
            this.panel1.ResumeLayout(false);
            ((ISupportInitialize)this.expandPictureBox).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
