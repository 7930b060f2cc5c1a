/*
 * Edits the user-defined attributes and hierarchies of one shared dimension. The left tree lists
 * the dimension's source tables with their columns; a column becomes an attribute card in the
 * transfer container, and a hierarchy defined in CustomHierarchyDialog becomes a hierarchy card.
 * Tables can be joined to the dimension through AddTableForm (user-created dimensions and
 * extendable tables only), and calculated or denormalized columns added to a table. The cards hold
 * the edits; only OK writes them into SelectedExtensionAttributes and SelectedExtensionHierarchies
 * after the names and levels have been checked, so Cancel leaves the dimension's attributes and
 * hierarchies as they were. The dimension's key attribute gets no card and is kept as it is.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Accelerator.Core.ExtensionModel;
using Accelerator.Registry;

namespace Accelerator.Pages.UIForms
{
    public partial class CustomDimensionForm : Form
    {
        /// <summary>
        /// The dimension being edited. Its SelectedExtensionAttributes and
        /// SelectedExtensionHierarchies are read in the constructor and replaced only in
        /// okButton_Click. Tables and columns added through the three dialogs show up through this
        /// object at once, and cancelButton_Click does nothing to undo them.
        /// </summary>
        private ExtensionSharedDimension dimension;
        /// <summary>
        /// Read only in SetButtonStates. When true, Add Table is enabled for any selected table;
        /// when false, only for a table whose IsExtendable is true.
        /// </summary>
        private bool isUserCreated;
        /// <summary>
        /// Chooses which name appears in the title and drives the display mode of the cards and the
        /// hierarchy dialog. The card constructors receive its negation, while
        /// CustomHierarchyDialog and CustomHierarchyControl.UseDisplayName receive it unchanged.
        /// </summary>
        private bool useDisplayNames;

        /// <summary>
        /// The attributes and hierarchies a hierarchy card can use and must not clash with. The
        /// same list objects are handed to every hierarchy card and refilled before a hierarchy
        /// dialog opens.
        /// </summary>
        private List<InProgressUIElement> attributeElements = new List<InProgressUIElement>();
        private List<InProgressUIElement> hierarchyElements = new List<InProgressUIElement>();

        /// <summary>
        /// The cards are built from the dimension's current selection before PopulateTables runs,
        /// so the tree and the button states are set up last.
        /// </summary>
        public CustomDimensionForm(ExtensionSharedDimension dimension, bool isUserCreated, bool useDisplayNames)
        {
            InitializeComponent();
            Font = UIRegistry.MainFont;
            Icon = Accelerator.Properties.Resources.AcceleratorIcon;
            this.dimension = dimension;
            this.isUserCreated = isUserCreated;
            this.useDisplayNames = useDisplayNames;

            Text = Translator.TranslateUI("extensionUserDefinedAttributesHeading", default(LangContext)) + " - " + (useDisplayNames ? dimension.DisplayName : dimension.Name);
            redHeadingDescription1.HeadingText = Translator.TranslateUI("dimensionAttributesHeading", default(LangContext));
            addTableButton.Text = Translator.TranslateUI("addTableToCollection", default(LangContext));
            addCalculatedColumnButton.Text = Translator.TranslateUI("calculatedColumnTitle", default(LangContext));
            addDenormalizedColumnButton.Text = Translator.TranslateUI("denormalizedColumnTitle", default(LangContext));
            addAttributeButton.Text = Translator.TranslateUI("addAttribute", default(LangContext));
            addHierarchyButton.Text = Translator.TranslateUI("customHierarchyTitle", default(LangContext));
            okButton.Text = Translator.TranslateUI("ok", default(LangContext));
            cancelButton.Text = Translator.TranslateUI("cancel", default(LangContext));
            addTableButton.Image = Accelerator.Properties.Resources.AddTable;
            addCalculatedColumnButton.Image = Accelerator.Properties.Resources.AddColumn;
            addDenormalizedColumnButton.Image = Accelerator.Properties.Resources.Column;
            addAttributeButton.Image = Accelerator.Properties.Resources.AddColumn;
            addHierarchyButton.Image = Accelerator.Properties.Resources.AddHierarchy;

            // The handler is wired before any card exists, so every hierarchy card added later
            // reports edits and deletions to it. The edited hierarchy's name is passed on to
            // RefreshElements so that the shared lists leave that hierarchy out.
            transferContainer.onCustomHierarchyEditedDeleted += new onCustomHierarchyEditedDelegate(transferContainer_HierarchyEdited);

            // Key attributes are left out here and put back unchanged at the front of the list in
            // okButton_Click, so they never get a card. Each card takes only Columns[0], and
            // okButton_Click rebuilds each attribute from that one column.
            foreach (ExtensionAttribute attribute in dimension.SelectedExtensionAttributes.FindAll(a => a.UsageType != UsageType.Key))
            {
                // OrderByColumn may be null. The card then gets null as its sort column, and
                // okButton_Click sets no OrderByColumn for it.
                ErpColumn orderBy = attribute.OrderByColumn != null ? attribute.OrderByColumn.ErpColumn : null;
                transferContainer.AddAttributeControl(new CustomAttributeControl(attribute.SpecificExtensionTable, attribute.Columns[0].ErpColumn, attribute.Name, attribute.DisplayName, attribute.Enums, orderBy, attribute.DisplayFolder, attribute.Visible, !useDisplayNames));
            }
            foreach (ExtensionHierarchy hierarchy in dimension.SelectedExtensionHierarchies)
            {
                // Each hierarchy is copied, including a new Levels list, so a card works on its
                // own objects and the dimension's hierarchies stay as they are until OK. Only
                // Name, DisplayName, DisplayFolder and Levels are copied. Origin, Type and
                // Selected are set again in okButton_Click.
                ExtensionHierarchy copy = new ExtensionHierarchy();
                copy.Name = hierarchy.Name;
                copy.DisplayName = hierarchy.DisplayName;
                copy.DisplayFolder = hierarchy.DisplayFolder;
                copy.Levels = new List<string>(hierarchy.Levels);
                AddHierarchyControl(copy);
            }

            PopulateTables();
        }

        /// <summary>
        /// Rebuilds the tree from scratch after each dialog that adds a table or column, so new
        /// entries appear. The tree is two levels deep: table nodes carry their ExtensionTable in
        /// Tag and column nodes carry their ErpColumn. SelectedTable and AddSelectedAttribute
        /// depend on both the tags and the depth.
        /// </summary>
        private void PopulateTables()
        {
            // BeginUpdate and EndUpdate stop the tree from redrawing while it is emptied and
            // refilled.
            tablesTreeView.BeginUpdate();
            tablesTreeView.Nodes.Clear();
            foreach (ExtensionTable table in dimension.GetUniqueERPExtensionTables())
            {
                TreeNode tableNode = new TreeNode(table.ErpSourceTable.LogicalName);
                tableNode.Tag = table;
                foreach (ErpColumn column in table.ErpSourceTable.Columns)
                {
                    TreeNode columnNode = new TreeNode(column.Name);
                    columnNode.Tag = column;
                    tableNode.Nodes.Add(columnNode);
                }
                tablesTreeView.Nodes.Add(tableNode);
            }
            tablesTreeView.EndUpdate();
            // Button states are recomputed for whatever the rebuilt tree now holds.
            SetButtonStates();
        }

        /// <summary>
        /// Returns a table node's own Tag, or a column node's parent Tag, so the table-level
        /// buttons work with either kind of node selected. With no selection it returns null.
        /// </summary>
        private ExtensionTable SelectedTable()
        {
            TreeNode node = tablesTreeView.SelectedNode;
            if (node == null)
            {
                return null;
            }
            return (ExtensionTable)(node.Tag is ExtensionTable ? node.Tag : node.Parent.Tag);
        }

        private void SetButtonStates()
        {
            ExtensionTable table = SelectedTable();
            // Only a column node can become an attribute. For example, a column of a
            // non-extendable table in a dimension that was not user-created enables Add Attribute
            // and both column buttons, but not Add Table.
            addAttributeButton.Enabled = tablesTreeView.SelectedNode != null && tablesTreeView.SelectedNode.Tag is ErpColumn;
            addTableButton.Enabled = table != null && (isUserCreated || table.IsExtendable);
            addCalculatedColumnButton.Enabled = table != null;
            addDenormalizedColumnButton.Enabled = table != null;
        }

        /// <summary>
        /// Every card gets the same two list objects, so one call to RefreshElements updates what
        /// all cards see.
        /// </summary>
        private void AddHierarchyControl(ExtensionHierarchy hierarchy)
        {
            CustomHierarchyControl control = new CustomHierarchyControl(attributeElements, hierarchyElements, hierarchy, dimension, !useDisplayNames);
            control.UseDisplayName = useDisplayNames;
            transferContainer.AddHierarchyControl(control);
        }

        /// <summary>
        /// Refills the attribute and hierarchy lists from the dimension's own ones and the cards in
        /// the form, leaving out the hierarchy named exclude.
        /// </summary>
        private void RefreshElements(string exclude)
        {
            attributeElements.Clear();
            // The dimension's own Attributes and Hierarchies are listed first, and the unsaved
            // cards are added after them.
            foreach (ExtensionAttribute attribute in dimension.Attributes)
            {
                attributeElements.Add(new InProgressUIElement(attribute.Name, attribute.DisplayName));
            }
            foreach (CustomAttributeControl control in transferContainer.GetCustomAttributeControls())
            {
                attributeElements.Add(new InProgressUIElement(control.GetName(), control.GetDisplayName()));
            }
            hierarchyElements.Clear();
            foreach (ExtensionHierarchy hierarchy in dimension.Hierarchies)
            {
                hierarchyElements.Add(new InProgressUIElement(hierarchy.Name, hierarchy.DisplayName));
            }
            foreach (CustomHierarchyControl control in transferContainer.GetCustomHierarchyControls())
            {
                // Callers that pass null, as the add-hierarchy and validation paths do, keep every
                // card's hierarchy in the list.
                if (control.NormalName != exclude)
                {
                    hierarchyElements.Add(new InProgressUIElement(control.NormalName, control.DisplayName));
                }
            }
        }

        private void transferContainer_HierarchyEdited(string name)
        {
            RefreshElements(name);
        }

        private void tablesTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            SetButtonStates();
        }

        /// <summary>
        /// The clicked node is selected first, so AddSelectedAttribute acts on that node.
        /// Double-clicking a table node adds nothing, because only column nodes pass the check.
        /// </summary>
        private void tablesTreeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            tablesTreeView.SelectedNode = e.Node;
            AddSelectedAttribute();
        }

        private void addAttributeButton_Click(object sender, EventArgs e)
        {
            AddSelectedAttribute();
        }

        /// <summary>
        /// Adds a new card from the column and its parent table without looking at existing cards.
        /// Two cards with the same name are caught by ValidateInput when OK is pressed.
        /// </summary>
        private void AddSelectedAttribute()
        {
            TreeNode node = tablesTreeView.SelectedNode;
            if (node != null && node.Tag is ErpColumn)
            {
                transferContainer.AddAttributeControl(new CustomAttributeControl((ExtensionTable)node.Parent.Tag, (ErpColumn)node.Tag, !useDisplayNames));
            }
        }

        private void addHierarchyButton_Click(object sender, EventArgs e)
        {
            // The lists are refilled first so the dialog sees the current cards. Passing null as
            // the hierarchy opens the dialog in create mode. The dialog sorts into new lists, so
            // the shared lists keep their order.
            RefreshElements(null);
            CustomHierarchyDialog dialog = new CustomHierarchyDialog(attributeElements, hierarchyElements, null, dimension, useDisplayNames);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                AddHierarchyControl(dialog.GetHierarchy());
            }
            // A form shown with ShowDialog is only hidden when it closes, so Dispose is called to
            // release it.
            dialog.Close();
            dialog.Dispose();
        }

        private void addTableButton_Click(object sender, EventArgs e)
        {
            // The button is enabled only when a table is selected, so SelectedTable does not
            // return null here. The tree is reloaded only when the dialog returns OK.
            AddTableForm dialog = new AddTableForm(SelectedTable(), dimension);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                PopulateTables();
            }
            dialog.Close();
            dialog.Dispose();
        }

        private void addCalculatedColumnButton_Click(object sender, EventArgs e)
        {
            // Like the denormalized-column dialog below, this dialog gets the selected table, and
            // the tree is reloaded only if it returns OK.
            CustomErpCalculationDialog dialog = new CustomErpCalculationDialog(null, SelectedTable());
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                PopulateTables();
            }
            dialog.Close();
            dialog.Dispose();
        }

        private void addDenormalizedColumnButton_Click(object sender, EventArgs e)
        {
            CustomErpDenormalizationDialog dialog = new CustomErpDenormalizationDialog(null, SelectedTable());
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                PopulateTables();
            }
            dialog.Close();
            dialog.Dispose();
        }

        /// <summary>
        /// Attribute cards need a name and a display name, unique among the cards and the
        /// dimension's own attributes. Hierarchy cards need a name and a display name, a name not
        /// used by another hierarchy, at least two levels, and every level must still be an
        /// attribute.
        /// </summary>
        private string ValidateInput()
        {
            // Holds card names in lower case, so "Region" and "region" on two cards clash. Trim is
            // used only for the empty check, so " Region" and "Region" count as different names.
            // Returns the first message found, or null when every card passes.
            List<string> names = new List<string>();
            foreach (CustomAttributeControl control in transferContainer.GetCustomAttributeControls())
            {
                // Names made only of spaces count as empty.
                if (control.GetName().Trim() == "")
                {
                    return Translator.TranslateUI("userDefinedColumnNoName", default(LangContext));
                }
                if (control.GetDisplayName().Trim() == "")
                {
                    return Translator.TranslateUI("userDefinedCalculationNoDisplayName", default(LangContext)) + ": " + control.GetName();
                }
                if (names.Contains(control.GetName().ToLowerInvariant()) || dimension.AttributeExistsByName(control.GetName()))
                {
                    return Translator.TranslateUI("duplicateCustomAttributeName", default(LangContext)) + ": " + control.GetName();
                }
                names.Add(control.GetName().ToLowerInvariant());
            }

            // Refilling attributeElements here, from the dimension's attributes and the current
            // cards, means a level that names an attribute whose card was removed fails the level
            // check below.
            RefreshElements(null);
            List<string> hierarchyNames = new List<string>();
            foreach (CustomHierarchyControl control in transferContainer.GetCustomHierarchyControls())
            {
                ExtensionHierarchy hierarchy = control.GetHierarchy();
                if (hierarchy.Name.Trim() == "")
                {
                    return Translator.TranslateUI("userDefinedHierarchyNoName", default(LangContext));
                }
                if (hierarchy.DisplayName.Trim() == "")
                {
                    return Translator.TranslateUI("userDefinedHierarchyNoDisplayName", default(LangContext)) + ": " + hierarchy.Name;
                }
                if (hierarchyNames.Contains(hierarchy.Name.ToLowerInvariant()) || dimension.HierarchyExistsByName(hierarchy.Name))
                {
                    return Translator.TranslateUI("userDefinedHierarchyNameExists", default(LangContext)) + ": " + hierarchy.Name;
                }
                hierarchyNames.Add(hierarchy.Name.ToLowerInvariant());
                // For example, a card with one level fails here, even with a valid name.
                if (hierarchy.Levels.Count < 2)
                {
                    return Translator.TranslateUI("userDefinedHierarchyAtLeastTwoLevels", default(LangContext)) + ": " + hierarchy.Name;
                }
                foreach (string level in hierarchy.Levels)
                {
                    // Levels are matched to attribute names case-sensitively, unlike the
                    // lower-cased duplicate checks above.
                    if (!attributeElements.Exists(x => x.Name == level))
                    {
                        return Translator.TranslateUI("hierarchyLevel", default(LangContext)) + ": " + level + "\n" + Translator.TranslateUI("columnNotFound", default(LangContext));
                    }
                }
            }
            return null;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // On an error the message is shown and the method returns without setting
            // DialogResult, so the form stays open with every card as it was.
            string error = ValidateInput();
            if (error != null)
            {
                MessageBox.Show(error, Translator.TranslateUI("error", default(LangContext)), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The list starts with the key attributes, which had no card, so they keep their place
            // ahead of the user-defined ones.
            List<ExtensionAttribute> attributes = dimension.SelectedExtensionAttributes.FindAll(a => a.UsageType == UsageType.Key);
            foreach (CustomAttributeControl control in transferContainer.GetCustomAttributeControls())
            {
                ExtensionColumn column = new ExtensionColumn();
                column.ErpColumn = control.GetErpColumn();
                column.Name = null;

                ExtensionAttribute attribute = new ExtensionAttribute();
                attribute.Table = control.GetErpTable();
                attribute.Columns = new List<ExtensionColumn>() { column };
                attribute.Name = control.GetName();
                attribute.DisplayName = control.GetDisplayName();
                attribute.UsageType = UsageType.Regular;
                attribute.ExtensionDimension = dimension;
                attribute.SpecificExtensionTable = control.GetExtensionTable();
                attribute.Enums = control.GetEnums();
                attribute.Visible = control.Visible;
                attribute.DisplayFolder = control.DisplayFolder;
                // OrderByColumn is set only when the card has a sort column, so the attribute
                // otherwise keeps ExtensionAttribute's default.
                if (control.GetSortOrderColumn() != null)
                {
                    ExtensionColumn orderBy = new ExtensionColumn();
                    orderBy.ErpColumn = control.GetSortOrderColumn();
                    orderBy.Name = null;
                    attribute.OrderByColumn = orderBy;
                }
                attributes.Add(attribute);
            }

            // This list replaces the old one as a whole, so a hierarchy whose card was removed is
            // no longer selected after OK.
            List<ExtensionHierarchy> hierarchies = new List<ExtensionHierarchy>();
            foreach (CustomHierarchyControl control in transferContainer.GetCustomHierarchyControls())
            {
                ExtensionHierarchy hierarchy = control.GetHierarchy();
                hierarchy.Origin = ExtensionOrigin.UserCreated;
                hierarchy.Type = ExtensionType.Extended;
                hierarchy.Selected = true;
                hierarchies.Add(hierarchy);
            }

            // Both lists are assigned only after every card has been converted, so the dimension
            // gets the new attributes and hierarchies together. Setting DialogResult closes the
            // modal form.
            dimension.SelectedExtensionAttributes = attributes;
            dimension.SelectedExtensionHierarchies = hierarchies;
            DialogResult = DialogResult.OK;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Nothing is written back, and the cards' edits are dropped with the form.
            DialogResult = DialogResult.Cancel;
        }
    }
}
