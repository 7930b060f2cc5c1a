/*
 * Lets a user define or edit an ordered list of levels for a hierarchy, then hands back a new
 * ExtensionHierarchy built from that list. The constructor sorts the candidate attributes and
 * existing hierarchies, fills the left tree with attributes and, when editing, the right tree with
 * the existing levels. Each tree node's Tag holds its InProgressUIElement, and the order of nodes
 * in levelsTree is the level order. Selection handlers keep only one tree selected so the toolbar
 * buttons can be enabled from that tree. OK runs ValidateInput before setting DialogResult, and
 * the caller reads the result through GetHierarchy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Accelerator.Core.ExtensionModel;
using Accelerator.Pages.PageControls;
using Accelerator.Registry;
using Accelerator.Properties;

namespace Accelerator.Pages.UIForms
{
    public class CustomHierarchyDialog : Form
    {
        /// <summary>
        /// Hierarchy being edited, or null when creating a new one; GetHierarchy reads its
        /// DisplayFolder only in edit mode.
        /// </summary>
        ExtensionHierarchy hierarchy = null;
        ExtensionSharedDimension dimension = null;
        /// <summary>
        /// True when a hierarchy was passed in; it turns off the duplicate-name check, so an edited
        /// hierarchy can keep its own name.
        /// </summary>
        bool editMode = false;
        /// <summary>
        /// Decides both the node text and the sort key. Levels are stored by Name whatever its
        /// value.
        /// </summary>
        bool useDisplayName;
        /// <summary>
        /// Candidate levels, re-sorted in the constructor; FindLevelSource and the duplicate-name
        /// check both search this list by Name.
        /// </summary>
        List<InProgressUIElement> attributes = new List<InProgressUIElement>();
        /// <summary>
        /// Existing hierarchies; in this class they are read only by the duplicate-name check in
        /// ValidateInput.
        /// </summary>
        List<InProgressUIElement> hierarchies = new List<InProgressUIElement>();

        /// <summary>
        /// The two lists passed in are only read. Sorted copies replace them below.
        /// </summary>
        public CustomHierarchyDialog(List<InProgressUIElement> attributes, List<InProgressUIElement> hierarchies, ExtensionHierarchy hierarchy, ExtensionSharedDimension dimension, bool useDisplayName)
        {
            InitializeComponent();
            // All four toolbar buttons start disabled because neither tree has a selection yet;
            // SetAttributesUIStates enables them later.
            this.addLevelButton.Enabled = false;
            this.removeLevelButton.Enabled = false;
            this.moveLevelDownButton.Enabled = false;
            this.moveLevelUpButton.Enabled = false;

            Font = UIRegistry.MainFont;
            this.useDisplayName = useDisplayName;

            editMode = hierarchy != null;
            this.hierarchy = hierarchy;
            this.dimension = dimension;
            // The plain assignment is immediately replaced by the sorted copy on the next line.
            this.attributes = attributes;
            // OrderBy with ToList builds a new sorted list, so the caller's list keeps its own
            // order; the sort key matches the text shown in the tree nodes.
            this.attributes = useDisplayName ? this.attributes.OrderBy(o => o.DisplayName).ToList() : this.attributes.OrderBy(o => o.Name).ToList();

            this.hierarchies = hierarchies;
            // Sorted the same way as the attributes, with the key matching the useDisplayName
            // choice.
            this.hierarchies = useDisplayName ? this.hierarchies.OrderBy(o => o.DisplayName).ToList() : this.hierarchies.OrderBy(o => o.Name).ToList();

            // In edit mode only the two text boxes are filled here. The existing levels are loaded
            // later by PopulateAttributesList.
            if (hierarchy != null)
            {
                nameTextbox.Text = hierarchy.Name;
                displayNameTextbox.Text = hierarchy.DisplayName;
            }
            else
            {
                // A new hierarchy starts with translated placeholder text, which is not empty and
                // so passes the empty-name checks unless the user clears it.
                nameTextbox.Text = Translator.TranslateUI("newHierarchyNamePlaceholder");
                displayNameTextbox.Text = Translator.TranslateUI("newHierarchyDisplaynamePlaceholder");
            }

            addLevelButton.Text = Translator.TranslateUI("addLevelFromAttribute");
            removeLevelButton.Text = Translator.TranslateUI("removeLevel");
            moveLevelDownButton.Text = Translator.TranslateUI("moveLevelDown");
            moveLevelUpButton.Text = Translator.TranslateUI("moveLevelUp");
            cancelButton.Text = Translator.TranslateUI("cancel");
            okButton.Text = Translator.TranslateUI("ok");
            this.Text = Translator.TranslateUI("customHierarchyTitle");
            namelabel.Text = Translator.TranslateUI("name");
            displayNameLabel.Text = Translator.TranslateUI("displayName");
            attributesLabel.Text = Translator.TranslateUI("dimensionAttributesHeading");
            levelsLabel.Text = Translator.TranslateUI("hierarchyLevelsHeading");
            this.redHeadingDescription1.HeadingText = Translator.TranslateUI("customHierarchyDescription");

            // Runs after both sorts, so the attribute tree follows the sorted order while the
            // level tree keeps the order of hierarchy.Levels.
            PopulateAttributesList();
        }

        /// <summary>
        /// Rebuilds both trees from scratch; levels come from hierarchy.Levels, which stores
        /// attribute names, so each one is matched back to its attribute object to get its display
        /// text and Tag.
        /// </summary>
        void PopulateAttributesList()
        {
            // Both trees are cleared first, so calling this method again does not add nodes twice.
            attributesTree.Nodes.Clear();
            levelsTree.Nodes.Clear();
            foreach (InProgressUIElement att in attributes)
            {
                TreeNode node = new TreeNode(useDisplayName ? att.DisplayName : att.Name);
                node.Tag = att;
                attributesTree.Nodes.Add(node);
            }
            if (hierarchy != null)
            {
                foreach (string att in hierarchy.Levels)
                {
                    // Each level node gets the same InProgressUIElement object as the matching
                    // attribute, so its text follows the same useDisplayName rule.
                    InProgressUIElement p = FindLevelSource(att);
                    TreeNode node = new TreeNode(useDisplayName ? p.DisplayName : p.Name);
                    node.Tag = p;
                    levelsTree.Nodes.Add(node);
                }
            }
        }

        /// <summary>
        /// Linear, case-sensitive search by Name; returns the first match, or null when no
        /// attribute has that name.
        /// </summary>
        InProgressUIElement FindLevelSource(string name)
        {
            foreach (InProgressUIElement att in attributes)
            {
                // For example, a level "Region" matches only an attribute named exactly "Region",
                // not "region".
                if (att.Name == name)
                    return att;
            }
            return null;
        }

        void cancelButton_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it; the same happens for OK below, but
            // only after validation passes.
            this.DialogResult = DialogResult.Cancel;
        }

        void okButton_Click(object sender, EventArgs e)
        {
            if (ValidateInput())
            {
                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, showing one message box and
        /// returning false so the dialog stays open.
        /// </summary>
        bool ValidateInput()
        {
            string ErrMsg;
            string caption = Translator.TranslateUI("error");
            // No Trim is done here, unlike in CustomDimensionForm, so a name made only of spaces
            // passes. The display name is checked first, so when both boxes are empty the
            // display-name message appears.
            if (String.IsNullOrEmpty(displayNameTextbox.Text))
            {
                {
                    ErrMsg = Translator.TranslateUI("userDefinedHierarchyNoDisplayName");
                    System.Windows.Forms.MessageBox.Show(ErrMsg, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }
            if (String.IsNullOrEmpty(nameTextbox.Text))
            {
                ErrMsg = Translator.TranslateUI("userDefinedHierarchyNoName");
                System.Windows.Forms.MessageBox.Show(ErrMsg, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            else if (GlobalsRegistry.ContainsIllegalChars(nameTextbox.Text)==true)
            {
                ErrMsg = Translator.TranslateUI("DataMartPage7") + "\n" + GlobalsRegistry.IllegalCharsString();
                System.Windows.Forms.MessageBox.Show(ErrMsg, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // A hierarchy needs at least two levels; with one node in levelsTree the check fails.
            if (levelsTree.Nodes.Count < 2)
            {
                ErrMsg = Translator.TranslateUI("userDefinedHierarchyAtLeastTwoLevels");
                System.Windows.Forms.MessageBox.Show(ErrMsg, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // Name clashes are checked case-insensitively against both attributes and hierarchies,
            // e.g. a new name "region" clashes with an attribute named "Region".
            if (!editMode)
            {
                if (attributes.Where(x => x.Name.Equals(nameTextbox.Text, StringComparison.InvariantCultureIgnoreCase)).Any() ||
                    hierarchies.Where(x => x.Name.Equals(nameTextbox.Text, StringComparison.InvariantCultureIgnoreCase)).Any())
                {
                    ErrMsg = Translator.TranslateUI("duplicateCustomAttributeName");
                    caption = Translator.TranslateUI("error");
                    MessageBox.Show(ErrMsg, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gives callers read-only access to editMode.
        /// </summary>
        public bool IsEdit
        {
            get { return editMode; }
        }

        /// <summary>
        /// Acts on SelectedNode, which the click before the double-click has already set.
        /// </summary>
        void attributesTree_DoubleClick(object sender, EventArgs e)
        {
            AddAttributeAsLevel();
        }

        /// <summary>
        /// Adds the selected attribute as the last level; the loop compares by Name, so the same
        /// attribute can't appear twice among the levels.
        /// </summary>
        void AddAttributeAsLevel()
        {
            if (attributesTree.SelectedNode != null)
            {
                bool inUse = false;
                // Every node in attributesTree has an InProgressUIElement in Tag, as
                // PopulateAttributesList sets.
                InProgressUIElement att = (InProgressUIElement)attributesTree.SelectedNode.Tag;
                foreach (TreeNode node in levelsTree.Nodes)
                {
                    InProgressUIElement p = (InProgressUIElement)node.Tag;
                    if (att.Name == p.Name)
                    {
                        inUse = true;
                        break;
                    }
                }
                if (inUse)
                {
                    string caption = Translator.TranslateUI("error");
                    MessageBox.Show(Translator.TranslateUI("userDefinedHierarchyAttributeAlreadyInHierarchy"), caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    TreeNode node = new TreeNode(useDisplayName ? att.DisplayName : att.Name);
                    node.Tag = att;
                    levelsTree.Nodes.Add(node);
                }
            }
        }

        void levelsTree_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking a level removes it at once, like the remove button. The remaining
            // levels keep their order.
            if (levelsTree.SelectedNode != null)
                levelsTree.Nodes.Remove(levelsTree.SelectedNode);
        }

        /// <summary>
        /// Builds a fresh object rather than changing the one passed in; levels are stored by Name
        /// in the tree's current top-to-bottom order, marked user-created, extended and selected.
        /// </summary>
        public ExtensionHierarchy GetHierarchy()
        {
            ExtensionHierarchy hierarchy = new ExtensionHierarchy();
            hierarchy.Name = nameTextbox.Text;
            hierarchy.DisplayName = displayNameTextbox.Text;
            hierarchy.Origin = ExtensionOrigin.UserCreated;
            hierarchy.Type = ExtensionType.Extended;
            hierarchy.Selected = true;
            foreach (TreeNode node in levelsTree.Nodes)
            {
                InProgressUIElement p = (InProgressUIElement)node.Tag;
                // Only the Name is stored. Display names are looked up again from the attribute
                // lists when the hierarchy is reopened.
                hierarchy.Levels.Add(p.Name);
            }
            if (editMode)
            {
                // In edit mode the display folder is carried over from the original hierarchy,
                // because the dialog has no field for it.
                hierarchy.DisplayFolder = this.hierarchy.DisplayFolder;
            }

            return hierarchy;
        }

        /// <summary>
        /// Clearing the other tree's selection keeps at most one tree selected, which
        /// SetAttributesUIStates depends on to enable either adding or removing.
        /// </summary>
        private void attributesTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            levelsTree.SelectedNode = null;
            SetAttributesUIStates();
        }

        /// <summary>
        /// Up needs a node above and down needs one below; e.g. with three levels and index 2
        /// selected, up is enabled (2 &gt; 0) and down is not (2 + 1 &lt; 3 is false).
        /// </summary>
        private void SetAttributesUIStates()
        {
            addLevelButton.Enabled = attributesTree.SelectedNode != null;
            removeLevelButton.Enabled = levelsTree.SelectedNode != null;
            moveLevelDownButton.Enabled = false;
            moveLevelUpButton.Enabled = false;
            if (levelsTree.SelectedNode != null)
            {
                if (levelsTree.SelectedNode.Index > 0)
                    moveLevelUpButton.Enabled = true;
                // For example, with one level the count test fails, so down stays disabled even
                // though that level is selected.
                if (levelsTree.Nodes.Count > 1 && levelsTree.SelectedNode.Index + 1 < levelsTree.Nodes.Count)
                    moveLevelDownButton.Enabled = true;
            }
        }

        private void levelsTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            attributesTree.SelectedNode = null;
            SetAttributesUIStates();
        }

        /// <summary>
        /// AfterSelect does not fire when an already-selected node is clicked again, so the
        /// mouse-click handlers repeat the same clearing and refresh.
        /// </summary>
        private void levelsTree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            attributesTree.SelectedNode = null;
            SetAttributesUIStates();
        }

        private void attributesTree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            levelsTree.SelectedNode = null;
            SetAttributesUIStates();
        }

        private void addLevelButton_Click(object sender, EventArgs e)
        {
            AddAttributeAsLevel();
        }

        private void removeLevelButton_Click(object sender, EventArgs e)
        {
            // Removing a level leaves the other levels in their current order, which becomes the
            // order GetHierarchy writes.
            if (levelsTree.SelectedNode != null)
                levelsTree.Nodes.Remove(levelsTree.SelectedNode);
        }

        /// <summary>
        /// Removes the node and reinserts it one place higher, then reselects it; e.g. A,B,C with B
        /// selected becomes B,A,C. Any exception here is caught and ignored.
        /// </summary>
        private void moveLevelUpButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (levelsTree.SelectedNode != null)
                {
                    TreeNode node = levelsTree.SelectedNode;
                    int itemIndex = levelsTree.Nodes.IndexOf(node);
                    levelsTree.Nodes.RemoveAt(itemIndex);
                    levelsTree.Nodes.Insert(itemIndex - 1, node);
                    // Setting SelectedNode raises levelsTree_AfterSelect, which recomputes the up
                    // and down buttons for the node's new index.
                    levelsTree.SelectedNode = node;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Same steps as moving up, but inserting at itemIndex + 1; after removal that index is the
        /// slot just past the old neighbour, e.g. A,B,C with B selected becomes A,C,B.
        /// </summary>
        private void moveLevelDownButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (levelsTree.SelectedNode != null)
                {
                    TreeNode node = levelsTree.SelectedNode;
                    int itemIndex = levelsTree.Nodes.IndexOf(node);
                    levelsTree.Nodes.RemoveAt(itemIndex);
                    levelsTree.Nodes.Insert(itemIndex + 1, node);
                    // Reselecting the node again raises levelsTree_AfterSelect. For example, after
                    // B moves to the last of three slots, down becomes disabled and up stays
                    // enabled.
                    levelsTree.SelectedNode = node;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Disposes the designer component container when there is one, then lets the base Form
        /// release its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Lays out the heading, the two name boxes, and a two-column table with attributes on the
        /// left and levels on the right, plus the toolbars and OK/Cancel panel, and wires the tree
        /// and button event handlers used above.
        /// </summary>
        private void InitializeComponent()
        {
            this.nameTextbox = new System.Windows.Forms.TextBox();
            this.displayNameLabel = new System.Windows.Forms.Label();
            this.displayNameTextbox = new System.Windows.Forms.TextBox();
            this.namelabel = new System.Windows.Forms.Label();
            this.attributesTree = new System.Windows.Forms.TreeView();
            this.attributesLabel = new System.Windows.Forms.Label();
            this.levelsTree = new System.Windows.Forms.TreeView();
            this.levelsLabel = new System.Windows.Forms.Label();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.toolButtonPanel1 = new System.Windows.Forms.Panel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.addLevelButton = new System.Windows.Forms.ToolStripButton();
            this.toolButtonPanel2 = new System.Windows.Forms.Panel();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.removeLevelButton = new System.Windows.Forms.ToolStripButton();
            this.moveLevelUpButton = new System.Windows.Forms.ToolStripButton();
            this.moveLevelDownButton = new System.Windows.Forms.ToolStripButton();
            this.bottomButtonPanel1 = new Accelerator.Pages.PageControls.BottomButtonPanel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.redHeadingDescription1 = new Accelerator.Pages.PageControls.RedHeadingDescription();
            this.tableLayoutPanel.SuspendLayout();
            this.toolButtonPanel1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.toolButtonPanel2.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.bottomButtonPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // nameTextbox
            // 
            this.nameTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.nameTextbox.BackColor = System.Drawing.Color.White;
            this.nameTextbox.Location = new System.Drawing.Point(18, 59);
            this.nameTextbox.Name = "nameTextbox";
            this.nameTextbox.Size = new System.Drawing.Size(437, 20);
            this.nameTextbox.TabIndex = 2;
            // 
            // displayNameLabel
            // 
            this.displayNameLabel.AutoSize = true;
            this.displayNameLabel.Location = new System.Drawing.Point(15, 85);
            this.displayNameLabel.Name = "displayNameLabel";
            this.displayNameLabel.Size = new System.Drawing.Size(33, 13);
            this.displayNameLabel.TabIndex = 2;
            this.displayNameLabel.Text = "name";
            // 
            // displayNameTextbox
            // 
            this.displayNameTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.displayNameTextbox.BackColor = System.Drawing.Color.White;
            this.displayNameTextbox.Location = new System.Drawing.Point(18, 101);
            this.displayNameTextbox.Name = "displayNameTextbox";
            this.displayNameTextbox.Size = new System.Drawing.Size(437, 20);
            this.displayNameTextbox.TabIndex = 3;
            // 
            // namelabel
            // 
            this.namelabel.AutoSize = true;
            this.namelabel.Location = new System.Drawing.Point(15, 43);
            this.namelabel.Name = "namelabel";
            this.namelabel.Size = new System.Drawing.Size(33, 13);
            this.namelabel.TabIndex = 0;
            this.namelabel.Text = "name";
            // 
            // attributesTree
            // 
            this.attributesTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.attributesTree.BackColor = System.Drawing.Color.White;
            this.attributesTree.FullRowSelect = true;
            this.attributesTree.Location = new System.Drawing.Point(3, 18);
            this.attributesTree.Margin = new System.Windows.Forms.Padding(3, 3, 15, 3);
            this.attributesTree.Name = "attributesTree";
            this.attributesTree.ShowPlusMinus = false;
            this.attributesTree.ShowRootLines = false;
            this.attributesTree.Size = new System.Drawing.Size(200, 204);
            this.attributesTree.TabIndex = 22;
            this.attributesTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.attributesTree_AfterSelect);
            this.attributesTree.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.attributesTree_NodeMouseClick);
            this.attributesTree.DoubleClick += new System.EventHandler(this.attributesTree_DoubleClick);
            // 
            // attributesLabel
            // 
            this.attributesLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.attributesLabel.AutoSize = true;
            this.attributesLabel.Location = new System.Drawing.Point(0, 0);
            this.attributesLabel.Margin = new System.Windows.Forms.Padding(0);
            this.attributesLabel.Name = "attributesLabel";
            this.attributesLabel.Size = new System.Drawing.Size(218, 13);
            this.attributesLabel.TabIndex = 21;
            this.attributesLabel.Text = "attributesLabel";
            // 
            // levelsTree
            // 
            this.levelsTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.levelsTree.BackColor = System.Drawing.Color.White;
            this.levelsTree.FullRowSelect = true;
            this.levelsTree.Location = new System.Drawing.Point(233, 18);
            this.levelsTree.Margin = new System.Windows.Forms.Padding(15, 3, 3, 3);
            this.levelsTree.Name = "levelsTree";
            this.levelsTree.ShowPlusMinus = false;
            this.levelsTree.ShowRootLines = false;
            this.levelsTree.Size = new System.Drawing.Size(201, 204);
            this.levelsTree.TabIndex = 23;
            this.levelsTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.levelsTree_AfterSelect);
            this.levelsTree.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.levelsTree_NodeMouseClick);
            this.levelsTree.DoubleClick += new System.EventHandler(this.levelsTree_DoubleClick);
            // 
            // levelsLabel
            // 
            this.levelsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.levelsLabel.AutoSize = true;
            this.levelsLabel.Location = new System.Drawing.Point(233, 0);
            this.levelsLabel.Margin = new System.Windows.Forms.Padding(15, 0, 0, 0);
            this.levelsLabel.Name = "levelsLabel";
            this.levelsLabel.Size = new System.Drawing.Size(204, 13);
            this.levelsLabel.TabIndex = 19;
            this.levelsLabel.Text = "levelsLabel";
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel.Controls.Add(this.attributesTree, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.attributesLabel, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.levelsTree, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.levelsLabel, 1, 0);
            this.tableLayoutPanel.Location = new System.Drawing.Point(18, 128);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 2;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 15F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(437, 225);
            this.tableLayoutPanel.TabIndex = 22;
            // 
            // toolButtonPanel1
            // 
            this.toolButtonPanel1.Controls.Add(this.toolStrip1);
            this.toolButtonPanel1.Location = new System.Drawing.Point(18, 350);
            this.toolButtonPanel1.Name = "toolButtonPanel1";
            this.toolButtonPanel1.Size = new System.Drawing.Size(207, 25);
            this.toolButtonPanel1.TabIndex = 23;
            // 
            // toolStrip1
            // 
            this.toolStrip1.BackColor = System.Drawing.Color.Transparent;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addLevelButton});
            this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Padding = new System.Windows.Forms.Padding(0, 2, 1, 0);
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.toolStrip1.Size = new System.Drawing.Size(207, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // addLevelButton
            // 
            this.addLevelButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.addLevelButton.Image = ((System.Drawing.Image)(Accelerator.Properties.Resources.AddLevel));
            this.addLevelButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.addLevelButton.Name = "addLevelButton";
            this.addLevelButton.Size = new System.Drawing.Size(23, 20);
            this.addLevelButton.Click += new System.EventHandler(this.addLevelButton_Click);
            // 
            // toolButtonPanel2
            // 
            this.toolButtonPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.toolButtonPanel2.Controls.Add(this.toolStrip2);
            this.toolButtonPanel2.Location = new System.Drawing.Point(250, 350);
            this.toolButtonPanel2.Name = "toolButtonPanel2";
            this.toolButtonPanel2.Size = new System.Drawing.Size(204, 25);
            this.toolButtonPanel2.TabIndex = 24;
            // 
            // toolStrip2
            // 
            this.toolStrip2.BackColor = System.Drawing.Color.Transparent;
            this.toolStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.removeLevelButton,
            this.moveLevelUpButton,
            this.moveLevelDownButton});
            this.toolStrip2.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this.toolStrip2.Location = new System.Drawing.Point(0, 0);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Padding = new System.Windows.Forms.Padding(0, 2, 1, 0);
            this.toolStrip2.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip2.Size = new System.Drawing.Size(204, 25);
            this.toolStrip2.TabIndex = 0;
            this.toolStrip2.Text = "toolStrip2";
            // 
            // removeLevelButton
            // 
            this.removeLevelButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.removeLevelButton.Image = ((System.Drawing.Image)(Accelerator.Properties.Resources.RemoveLevel));
            this.removeLevelButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.removeLevelButton.Name = "removeLevelButton";
            this.removeLevelButton.Size = new System.Drawing.Size(23, 20);
            this.removeLevelButton.Click += new System.EventHandler(this.removeLevelButton_Click);
            // 
            // moveLevelUpButton
            // 
            this.moveLevelUpButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.moveLevelUpButton.Enabled = false;
            this.moveLevelUpButton.Image = ((System.Drawing.Image)(Accelerator.Properties.Resources.MoveLevelUp));
            this.moveLevelUpButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.moveLevelUpButton.Name = "moveLevelUpButton";
            this.moveLevelUpButton.Size = new System.Drawing.Size(23, 20);
            this.moveLevelUpButton.Text = "toolStripButton2";
            this.moveLevelUpButton.Click += new System.EventHandler(this.moveLevelUpButton_Click);
            // 
            // moveLevelDownButton
            // 
            this.moveLevelDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.moveLevelDownButton.Enabled = false;
            this.moveLevelDownButton.Image = ((System.Drawing.Image)(Accelerator.Properties.Resources.MoveLevelDown));
            this.moveLevelDownButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.moveLevelDownButton.Name = "moveLevelDownButton";
            this.moveLevelDownButton.Size = new System.Drawing.Size(23, 20);
            this.moveLevelDownButton.Text = "toolStripButton2";
            this.moveLevelDownButton.Click += new System.EventHandler(this.moveLevelDownButton_Click);
            // 
            // bottomButtonPanel1
            // 
            this.bottomButtonPanel1.Controls.Add(this.cancelButton);
            this.bottomButtonPanel1.Controls.Add(this.okButton);
            this.bottomButtonPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomButtonPanel1.Location = new System.Drawing.Point(0, 375);
            this.bottomButtonPanel1.Name = "bottomButtonPanel1";
            this.bottomButtonPanel1.Size = new System.Drawing.Size(474, 50);
            this.bottomButtonPanel1.TabIndex = 13;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.Location = new System.Drawing.Point(380, 15);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 6;
            this.cancelButton.Text = "cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(299, 15);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 5;
            this.okButton.Text = "ok";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // redHeadingDescription1
            // 
            this.redHeadingDescription1.Dock = System.Windows.Forms.DockStyle.Top;
            this.redHeadingDescription1.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.redHeadingDescription1.HeadingText = "customHierarchyDescription";
            this.redHeadingDescription1.Location = new System.Drawing.Point(0, 0);
            this.redHeadingDescription1.Margin = new System.Windows.Forms.Padding(0);
            this.redHeadingDescription1.Name = "redHeadingDescription1";
            this.redHeadingDescription1.Padding = new System.Windows.Forms.Padding(5, 2, 5, 0);
            this.redHeadingDescription1.Size = new System.Drawing.Size(474, 32);
            this.redHeadingDescription1.TabIndex = 12;
            // 
            // CustomHierarchyDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(474, 425);
            this.Controls.Add(this.toolButtonPanel2);
            this.Controls.Add(this.toolButtonPanel1);
            this.Controls.Add(this.tableLayoutPanel);
            this.Controls.Add(this.nameTextbox);
            this.Controls.Add(this.displayNameTextbox);
            this.Controls.Add(this.displayNameLabel);
            this.Controls.Add(this.namelabel);
            this.Controls.Add(this.bottomButtonPanel1);
            this.Controls.Add(this.redHeadingDescription1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(480, 423);
            this.Name = "CustomHierarchyDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "CustomHierarchyDialogcs";
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.toolButtonPanel1.ResumeLayout(false);
            this.toolButtonPanel1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.toolButtonPanel2.ResumeLayout(false);
            this.toolButtonPanel2.PerformLayout();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.bottomButtonPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion


        #region Fields
        RedHeadingDescription redHeadingDescription1;
        BottomButtonPanel bottomButtonPanel1;
        Button cancelButton;
        Button okButton;
        Label namelabel;
        /// <summary>
        /// Its text becomes the hierarchy Name exactly as typed, without trimming.
        /// </summary>
        TextBox nameTextbox;
        Label displayNameLabel;
        TextBox displayNameTextbox;
        /// <summary>
        /// Each node's Tag holds an InProgressUIElement, and the list of nodes follows the sorted
        /// attributes.
        /// </summary>
        TreeView attributesTree;
        Label attributesLabel;
        Label levelsLabel;
        /// <summary>
        /// The top-to-bottom order of its nodes is the level order that GetHierarchy returns.
        /// </summary>
        TreeView levelsTree;
        TableLayoutPanel tableLayoutPanel;
        Panel toolButtonPanel1;
        ToolStrip toolStrip1;
        ToolStripButton addLevelButton;
        Panel toolButtonPanel2;
        ToolStrip toolStrip2;
        ToolStripButton removeLevelButton;
        ToolStripButton moveLevelUpButton;
        ToolStripButton moveLevelDownButton;
        IContainer components;
        #endregion
    }
}
