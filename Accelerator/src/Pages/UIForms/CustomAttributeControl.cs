/*
 * Holds the settings for one custom attribute taken from a source column and hands them back
 * through getters to whatever code hosts the panel. The constructors fill the text boxes, the
 * folder list and the enum and sort state, then SetButtonsActive decides which icons show and how
 * they look. The enum and sort icons open modal dialogs and keep whatever the user confirms in the
 * private fields. The folder combo box always holds two placeholder entries at indexes 0 and 1,
 * with real folders from index 2. Header clicks toggle between full height and a collapsed height,
 * and deletion is handed to a subscriber through an event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using Accelerator.Utilities;
using Accelerator.Registry;
using Accelerator.Core.ExtensionModel;

namespace Accelerator.Pages.UIForms
{
    public partial class CustomAttributeControl : UserControl
    {
        #region Events

        /// <summary>
        /// Raised only after the user confirms deletion; the control never removes itself, so with
        /// no subscriber a confirmed delete does nothing.
        /// </summary>
        public event DeleteAttributeControl OnDeleteAttributeControl = null;

        #endregion

        #region Private Fields

        /// <summary>
        /// Source column the attribute is built from; its Name is compared by value with
        /// orderByColumn to tell whether a separate sort column is set.
        /// </summary>
        private ErpColumn column = null;
        private ExtensionTable extensionTable = null;
        /// <summary>
        /// Code-to-label pairs chosen in the enum dialog; replaced as a whole when the dialog
        /// returns OK.
        /// </summary>
        private EnumContainer enumValues = null;
        /// <summary>
        /// Null means the attribute sorts by its own column; a choice equal by name to column is
        /// stored as null.
        /// </summary>
        private ErpColumn orderByColumn = null;
        /// <summary>
        /// Starts true, so a single ChangeExpanded call in a constructor leaves the panel
        /// collapsed.
        /// </summary>
        private bool expanded = true;
        /// <summary>
        /// Full height recorded right after InitializeComponent; with the designer size of 168 and
        /// panel2 height of 137, the collapsed height is 168 - 137 = 31.
        /// </summary>
        private int expandedHeight = 0;
        /// <summary>
        /// Placeholder at combo index 0; choosing it makes DisplayFolder return null. Its text is
        /// replaced by translated text in the constructors.
        /// </summary>
        private ExtensionDisplayFolder DummyNoneFolder = new ExtensionDisplayFolder("<none>", "<none>");
        /// <summary>
        /// Placeholder at combo index 1; choosing it opens the dialog for adding a folder rather
        /// than picking one.
        /// </summary>
        private ExtensionDisplayFolder DummyNewFolder = new ExtensionDisplayFolder("<new>", "<new>");
        /// <summary>
        /// Chooses whether folders are listed by Name (true) or by DisplayName (false).
        /// </summary>
        private bool useCubeNames = false;

        #endregion

        #region Constructor

        /// <summary>
        /// Sets up a new attribute with default values: visible, no enums, no sort column, no
        /// folder, and shown expanded.
        /// </summary>
        public CustomAttributeControl(ExtensionTable table, ErpColumn column, bool useCubeNames)
        {
            InitializeComponent();

            this.useCubeNames = useCubeNames;
            expandedHeight = this.Height;
            
            this.Font = UIRegistry.MainFont;

            this.extensionTable = table;
            this.column = column;
            this.enumValues = new EnumContainer();
            this.orderByColumn = null;
            this.visibleCheckBox.Checked = true;

            this.nameLabel.Text = Translator.TranslateUI("ctrlNameLabel");
            this.sourceLabel.Text = Translator.TranslateUI("ctrlSourceLabel");
            this.displayNameLabel.Text = Translator.TranslateUI("ctrlDisplayLabel");
            this.folderLabel.Text = Translator.TranslateUI("displayFolder");
            DummyNewFolder.Name = Translator.TranslateUI("displayFolderNew");
            DummyNewFolder.DisplayName = Translator.TranslateUI("displayFolderNew");
            DummyNoneFolder.Name = Translator.TranslateUI("displayFolderNone");
            DummyNoneFolder.DisplayName = Translator.TranslateUI("displayFolderNone");

            // The source label shows logical table name and raw column name, e.g. table Sales with
            // column Amount gives Sales.Amount, while name fields get the cleaned name.
            string fqcolname = table.ErpSourceTable.LogicalName + "." + column.Name;
            string name = "";
            name = GlobalsRegistry.ReplaceIllegalChars(column.Name);
            this.sourceTextLabel.Text = fqcolname;
            SetContextTooltip(sourceTextLabel);
            this.headingLabel.Text = name;
            this.nameTextBox.Text = name;
            this.displayNameTextBox.Text = name;

            folderComboBox.ValueMember = "Value";
            folderComboBox.DisplayMember = useCubeNames ? "Name" : "DisplayName";
            // The two placeholders must be added before the real folders, because later code finds
            // folders by starting at index 2 and treats index 1 as "add new".
            folderComboBox.Items.Add(DummyNoneFolder);
            folderComboBox.Items.Add(DummyNewFolder);
            folderComboBox.Items.AddRange(SDEModelRepository.Instance.DisplayFolders().ToArray());
            folderComboBox.SelectedIndex = 0;

            SetButtonsActive();
        }

        /// <summary>
        /// Restores a saved attribute from stored values; it ends by calling ChangeExpanded, so
        /// restored panels start collapsed.
        /// </summary>
        public CustomAttributeControl(ExtensionTable table, ErpColumn column, string name, string displayname, EnumContainer enums, ErpColumn orderByCol, ExtensionDisplayFolder displayFolder, bool visible, bool useCubeNames)
        {
            InitializeComponent();

            this.useCubeNames = useCubeNames;
            expandedHeight = this.Height;

            this.extensionTable = table;
            this.column = column;
            this.orderByColumn = orderByCol;
            this.enumValues = enums;
            this.visibleCheckBox.Checked = visible;

            this.nameLabel.Text = Translator.TranslateUI("ctrlNameLabel");
            this.sourceLabel.Text = Translator.TranslateUI("ctrlSourceLabel");
            this.displayNameLabel.Text = Translator.TranslateUI("ctrlDisplayLabel");
            DummyNewFolder.Name = Translator.TranslateUI("displayFolderNew");
            DummyNewFolder.DisplayName = Translator.TranslateUI("displayFolderNew");
            DummyNoneFolder.Name = Translator.TranslateUI("displayFolderNone");
            DummyNoneFolder.DisplayName = Translator.TranslateUI("displayFolderNone");

            this.headingLabel.Text = name;
            this.nameTextBox.Text = name;
            this.displayNameTextBox.Text = displayname;
            this.sourceTextLabel.Text = table.ErpSourceTable.LogicalName + "." + column.Name;
            SetContextTooltip(sourceTextLabel);

            folderComboBox.ValueMember = "Value";
            folderComboBox.DisplayMember = useCubeNames ? "Name" : "DisplayName";
                        
            folderComboBox.Items.Add(DummyNoneFolder);
            folderComboBox.Items.Add(DummyNewFolder);
            folderComboBox.Items.AddRange(SDEModelRepository.Instance.DisplayFolders().ToArray());

            folderComboBox.SelectedIndex = 0;
            // Looks up the saved folder by Name among the real entries only; if it is null or no
            // longer exists, the selection falls back to the none entry.
            if (displayFolder != null)
            {
                bool found = false;

                for (int i = 2; !found && i < folderComboBox.Items.Count; ++i)
                {
                    if (((ExtensionDisplayFolder)folderComboBox.Items[i]).Name == displayFolder.Name)
                    {
                        found = true;
                        folderComboBox.SelectedIndex = i;
                    }
                }

                if (!found)
                {
                    folderComboBox.SelectedIndex = 0;
                }
            }
            else
            {
                folderComboBox.SelectedIndex = 0;
            }

            SetButtonsActive();
            ChangeExpanded();
        }

        /// <summary>
        /// Sets the tooltip of the given label to the name of the datasource
        /// </summary>
        private void SetContextTooltip(Label label)
        {
            if (extensionTable.DataSource != null)
            {
                ToolTip tooltip = new ToolTip();
                tooltip.SetToolTip(label, this.extensionTable.DataSource.Name);
            }
        }

        public ExtensionTable GetExtensionTable()
        {
            return extensionTable;
        }

        public ErpTable GetErpTable()
        {
            return extensionTable.ErpSourceTable;
        }

        public ErpColumn GetErpColumn()
        {
            return this.column;
        }

        /// <summary>
        /// Returns null when no separate sort column is chosen.
        /// </summary>
        public ErpColumn GetSortOrderColumn()
        {
            return orderByColumn;
        }

        /// <summary>
        /// Returns the text box contents as typed; nothing here checks them.
        /// </summary>
        public string GetName()
        {
            return this.nameTextBox.Text;
        }

        public string GetDisplayName()
        {
            return this.displayNameTextBox.Text;
        }

        public EnumContainer GetEnums()
        {
            return this.enumValues;
        }

        /// <summary>
        /// Builds only the designer layout; no table, column, enum list or folder entries are set,
        /// so the fields stay at their defaults.
        /// </summary>
        public CustomAttributeControl()
        {
            InitializeComponent();
        }

        #endregion
    

        #region Presentation

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
        }

        #endregion

        #region Events handlers

        /// <summary>
        /// Asks for a Yes/No confirmation first; answering No leaves everything unchanged.
        /// </summary>
        private void deletePictureBox_Click(object sender, EventArgs e)
        {
            string message = Translator.TranslateUI("deleteCustomAttributeConfirm");
            string title = Translator.TranslateUI("delete");
            if (MessageBox.Show(message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                if (OnDeleteAttributeControl != null)
                {
                    OnDeleteAttributeControl(this);
                }
            }
            
        }

        private void displayNameTextBox_TextChanged(object sender, EventArgs e)
        {
            
        }

        private void nameTextBox_TextChanged(object sender, EventArgs e)
        {
            // Every edit puts the background back to white and copies the name into the header, so
            // a collapsed panel still shows the current name.
            this.nameTextBox.BackColor = Color.White;
            this.headingLabel.Text = this.nameTextBox.Text;
        }

        #endregion

        /// <summary>
        /// The sort icon is hidden when the platform name is InMemory; the enum icon shows only for
        /// source columns whose type is int or bigint, since codes are mapped from whole numbers.
        /// </summary>
        private void SetButtonsActive()
        {
            this.sortingPictureBox.Visible = !(AcceleratorRegistry.Instance.PlatformName == "InMemory");
            this.enumsPictureBox.Visible = (column is ErpSourceColumn && ((column.DataType.Datatype == "int") || (column.DataType.Datatype == "bigint")));
            SetEnumButtonImage();
            SetSortOrderButtonImage();
        }

        private void SetEnumButtonImage()
        {
            // The active image signals that at least one code label exists.
            this.enumsPictureBox.Image = (enumValues.Count() > 0) ? Accelerator.Properties.Resources.NumberedListActive : Accelerator.Properties.Resources.NumberedListBase;
        }

        private void SetSortOrderButtonImage()
        {
            // Active only when a sort column is set and differs by name from the attribute's own
            // column.
            this.sortingPictureBox.Image = (orderByColumn != null && (column.Name != orderByColumn.Name)) ? Accelerator.Properties.Resources.SortOrderActive : Accelerator.Properties.Resources.SortOrderBase;
        }

        /// <summary>
        /// Doubles each closing bracket so the name stays inside [ ] quoting, e.g. a]b becomes
        /// a]]b; null passes through as null.
        /// </summary>
        private static string EscapeBracketIdentifier(string identifier)
        {
            return identifier == null ? null : identifier.Replace("]", "]]");
        }

        /// <summary>
        /// Doubles each double quote so the name stays inside " " quoting, e.g. a"b becomes a""b;
        /// null passes through as null.
        /// </summary>
        private static string EscapeQuotedIdentifier(string identifier)
        {
            return identifier == null ? null : identifier.Replace("\"", "\"\"");
        }

        private void enumsPictureBox_Click(object sender, EventArgs e)
        {
            // Needs at least one registered company and always reads through the first company's
            // database connection.
            if (CompanyRegistry.Instance.Companies.Count > 0)
            {
                System.Data.DataTable table = null;

                // These three database types supply column values through PreviewTable; every
                // other type gets a generated distinct query.
                if (CompanyRegistry.Instance.Companies[0].ErpDatabase is Accelerator.ERP_Database.Specific.ErpCrmCloudDatabase ||
                    CompanyRegistry.Instance.Companies[0].ErpDatabase is Accelerator.ERP_Database.Specific.ErpD365FODatabase||
                    CompanyRegistry.Instance.Companies[0].ErpDatabase is Accelerator.ERP_Database.Specific.ErpD365BCDatabase)
                { 
                    table = CompanyRegistry.Instance.Companies[0].ErpDatabase.PreviewTable(extensionTable.ErpSourceTable.Name, column.Name);
                }
                else 
                {
                    string sql_table = string.Empty;

                    // With a schema set, the table is written as [schema].[table]; without one, as
                    // "table". The column is always double-quoted.
                    if (AcceleratorRegistry.Instance.DatabaseSchema != null)
                    {
                        sql_table = "[" + EscapeBracketIdentifier(AcceleratorRegistry.Instance.DatabaseSchema) + "].[" + EscapeBracketIdentifier(extensionTable.ErpSourceTable.Name) + "]";
                    }
                    else
                    {
                        sql_table = "\"" + EscapeQuotedIdentifier(extensionTable.ErpSourceTable.Name) + "\"";
                    }
                    
                    table = CompanyRegistry.Instance.Companies[0].ErpDatabase.ExecuteSql("select distinct \"" + EscapeQuotedIdentifier(column.Name) + "\" from " + sql_table, 999999999);
                }

                // A null result is shown as a preview error; otherwise the dialog gets the
                // distinct values together with the current labels.
                if (table != null)
                {
                    EnumValueForm valueForm = new EnumValueForm(table, this.enumValues,column);
                    if (valueForm.ShowDialog() == DialogResult.OK)
                    {
                        // Only OK replaces the labels and refreshes the icon; cancel keeps the
                        // previous list.
                        this.enumValues = valueForm.GetEnums();
                        SetEnumButtonImage();
                    }
                    valueForm.Close();
                    valueForm.Dispose();
                }
                else
                {
                    MessageBox.Show(Translator.TranslateUI("previewQueryError"), Translator.TranslateUI("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void sortingPictureBox_Click(object sender, EventArgs e)
        {
            // Preselects the current sort column in the dialog, or the attribute's own column when
            // none is set.
            ErpColumn displayCol = (orderByColumn != null && column.Name != orderByColumn.Name) ? orderByColumn : column;

            ColumnSelectForm colSelectForm = new ColumnSelectForm(extensionTable, displayCol);
            if (colSelectForm.ShowDialog() == DialogResult.OK)
            {
                this.orderByColumn = colSelectForm.GetOrderByColumn();
                // Picking the attribute's own column clears the sort choice, which keeps the rule
                // that a stored sort column always differs from column.
                if (column.Name == orderByColumn.Name)
                {
                    orderByColumn = null;
                }
                
                SetSortOrderButtonImage();
            }
            colSelectForm.Close();
            colSelectForm.Dispose();
        }

        private void sortingPictureBox_MouseEnter(object sender, EventArgs e)
        {
            this.sortingHoverText.Active = true;
            // The tooltip is reset on every hover, so it is empty when no sort column is set.
            if (orderByColumn != null)
            {
                this.sortingHoverText.SetToolTip(this.sortingPictureBox, this.orderByColumn.Name);
            }
            else
            {
                this.sortingHoverText.SetToolTip(this.sortingPictureBox, "");
            }
        }

        private void enumsPictureBox_MouseEnter(object sender, EventArgs e)
        {
            // Builds at most five "id value" lines; after the fifth, count is 5, so "..." is added
            // and the loop stops.
            if (this.enumValues != null && enumValues.Count() > 0)
            {
                string toolTipText = "";
                int count = 0;
                foreach (Accelerator.Utilities.EnumItem item in enumValues)
                {
                    if (toolTipText != "")
                    {
                        toolTipText += Environment.NewLine;
                    }

                    toolTipText += item.id.ToString() + " " + item.value;

                    count++;

                    if (count > 4)
                    {
                        toolTipText += "\n...";
                        break;
                    }
                }
                this.enumHoverText.SetToolTip(this.enumsPictureBox, toolTipText);
            }
            else
            {
                this.enumHoverText.SetToolTip(this.enumsPictureBox, "");
            }
        }

        /// <summary>
        /// Toggles between the two states; collapsing hides panel2 and takes its height off the
        /// recorded full height, leaving only the header visible.
        /// </summary>
        private void ChangeExpanded()
        {
            expanded = !expanded;
            if (expanded)
            {
                this.Height = expandedHeight;
                expandPictureBox.Image = Accelerator.Properties.Resources.ControlExpanded;
            }
            else
            {
                this.Height = expandedHeight - this.panel2.Height;
                expandPictureBox.Image = Accelerator.Properties.Resources.ControlCollapsed;
            }

            panel2.Visible = expanded;
        }

        /// <summary>
        /// Sets the expanded state directly, so calling it twice has the same result as calling it
        /// once, unlike ChangeExpanded.
        /// </summary>
        public void Expand()
        {
            expanded = true;
            this.Height = expandedHeight;
            this.panel2.Visible = true;
            expandPictureBox.Image = Accelerator.Properties.Resources.ControlExpanded;
        }

        /// <summary>
        /// Sets the collapsed state directly with the same height rule as ChangeExpanded; calling
        /// it again changes nothing.
        /// </summary>
        public void Collapse()
        {
            expanded = false;
            this.Height = expandedHeight - this.panel2.Height;
            this.panel2.Visible = false;
            expandPictureBox.Image = Accelerator.Properties.Resources.ControlCollapsed;
        }

        private void expandPictureBox_Click(object sender, EventArgs e)
        {
            ChangeExpanded();
        }

        private void headingLabel_Click(object sender, EventArgs e)
        {
            ChangeExpanded();
        }

        /// <summary>
        /// The arrow, the heading and the bare header area all toggle, so a click anywhere on the
        /// header except delete switches state.
        /// </summary>
        private void panel1_Click(object sender, EventArgs e)
        {
            ChangeExpanded();
        }

        /// <summary>
        /// Indexes 0 and 1 are placeholders, so only index 2 and above return a real folder;
        /// otherwise null.
        /// </summary>
        public ExtensionDisplayFolder DisplayFolder
        {
            get
            {
                if (folderComboBox.SelectedIndex > 1)
                {
                    return (ExtensionDisplayFolder)folderComboBox.SelectedItem;
                }
                return null;
            }
        }

        /// <summary>
        /// Rebuilds the list from the repository and then selects the folder whose Name matches, or
        /// the none entry when there is no match.
        /// </summary>
        private void RepopulateDisplayFolderList(string selectedItem)
        {
            folderComboBox.Items.Clear();
            folderComboBox.ValueMember = "Value";
            folderComboBox.DisplayMember = useCubeNames ? "Name" : "DisplayName";

            folderComboBox.Items.Add(DummyNoneFolder);
            folderComboBox.Items.Add(DummyNewFolder);
            folderComboBox.Items.AddRange(SDEModelRepository.Instance.DisplayFolders().ToArray());

            bool found = false;
            for (int i = 2; !found && i < folderComboBox.Items.Count; ++i)
            {
                if (((ExtensionDisplayFolder)folderComboBox.Items[i]).Name == selectedItem)
                {
                    found = true;
                    folderComboBox.SelectedIndex = i;
                }
            }

            if (!found)
            {
                folderComboBox.SelectedIndex = 0;
            }
        }

        private void folderComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Only the "new" placeholder at index 1 acts here. OK rebuilds the list and selects
            // the added folder by name; cancel moves the selection to none, not to the earlier
            // choice.
            if (((ComboBox)sender).SelectedIndex == 1)
            {
                AddDisplayFolderForm addForm = new AddDisplayFolderForm();
                if (addForm.ShowDialog() == DialogResult.OK)
                {
                    RepopulateDisplayFolderList(addForm.GetFolderName());
                }
                else
                {
                    ((ComboBox)sender).SelectedIndex = 0;
                }
                addForm.Close();
            }
        }

        private void folderComboBox_DropDown(object sender, EventArgs e)
        {
            // Rebuilds the list each time it opens so folders added from other panels appear,
            // keeping the current choice by Name.
            RepopulateDisplayFolderList(((ExtensionDisplayFolder)folderComboBox.Items[folderComboBox.SelectedIndex]).Name);
        }

        /// <summary>
        /// Returns the visible check box state for the attribute, not whether the panel itself is
        /// shown on screen.
        /// </summary>
        public bool Visible
        {
            get
            {
                return visibleCheckBox.Checked;
            }
        }
    }
}
