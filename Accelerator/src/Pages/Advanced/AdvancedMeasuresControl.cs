/*
 * Shows the cubes held in SDEModelRepository.Instance.Cubes as a flat tree, and fills the
 * right-hand labels with the selected cube's business area, visible standard measures and
 * calculations, and its user-selected measures. The two toggle buttons decide whether every name
 * shown is the display name or the database name, and each toggle rebuilds the tree. Adding or
 * deleting a cube changes the shared repository list. It then tells the AdvancedTabControl three
 * parents up to refresh its analytical dimensions page and reloads the tree. The host calls
 * InitializeUI once the control has a parent, then InitializeData, and calls ValidatePage before
 * leaving the page.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Accelerator.Registry;
using Accelerator.Utilities;
using Accelerator.Core.ExtensionModel;
using System.Linq;
using Accelerator.Pages.UIForms;
using Accelerator.Pages.UIMessaging;
using Accelerator.Pages.UISummary;
using Accelerator.Core.TransferModels.Repository;

namespace Accelerator.Pages.Advanced
{
    /// <summary>
    /// Advanced settings page for cubes and their measures. The selected cube travels through node
    /// tags and label tags so that the link and button handlers can find it without searching the
    /// tree again.
    /// </summary>
    public class AdvancedMeasuresControl : UserControl, IAdvancedPage
    {
        private IContainer components;
        private ToolStrip toolStrip1;
        private ToolStripButton toolStripButton1;
        private ToolStripButton toolStripButton2;
        private SplitContainer DimensionExtensionSplitter;
        private TreeView CubesTree;
        private LinkLabel userDefinedMeasuresTextLabel;
        private Label userDefinedMeasuresLabel;
        private LinkLabel defaultAttributesTextLabel;
        private Label defaultMeasuresLabel;
        private Label businessAreaTextLabel;
        private Label businessAreasLabel;
        private Label titleLabel;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton toolStripButton5;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton addCubeButton;
        private ToolStripButton deleteCubeButton;

        /// <summary>
        /// Last cube picked in the tree, kept by reference so that LoadCubes can select it again
        /// after the nodes are rebuilt. It is null until the first selection.
        /// </summary>
        private ExtensionCube selectedCube = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public AdvancedMeasuresControl()
        {
            this.InitializeComponent();
            // The help video button stays disabled when the helper reports that the video URL
            // cannot be opened.
            this.toolStripButton5.Enabled = InteractiveContentHelper.CanOpenInteractiveUrl(InteractiveContentHelper.MEASURESVIDEO);
        }

        /// <summary>
        /// Set the text and initial values
        /// </summary>
        public void InitializeUI()
        {
            this.Font = UIRegistry.MainFont;
            // Sets the caption of the hosting parent, so this must run only after the control has
            // been added to a container.
            this.Parent.Text = Translator.TranslateUI("advMeasuresHeader");

            this.defaultMeasuresLabel.Text = Translator.TranslateUI("advDefaultMeasuresText");
            this.userDefinedMeasuresLabel.Text = Translator.TranslateUI("advUserDefinedMeasures");
            this.businessAreasLabel.Text = Translator.TranslateUI("extensionBusinessAreaHeading");

            this.toolStripButton1.Text = Translator.TranslateUI("showMetaDataDisplayName");
            this.toolStripButton2.Text = Translator.TranslateUI("showCubeDatabaseName");
            this.addCubeButton.Text = Translator.TranslateUI("addCube");
            this.deleteCubeButton.Text = Translator.TranslateUI("deleteCube");
        }

        /// <summary>
        /// Check that every user created cube has at least one measure selected
        /// </summary>
        /// <returns> True if valid false otherwise</returns>
        public bool ValidatePage()
        {
            // Starts from the result of the standard control validation, so a failed field
            // validation also makes the page invalid.
            bool valid = this.Validate();
            string message = "";

            //Check That a new cube has atleast one Measure defined
            foreach (ExtensionCube cube in SDEModelRepository.Instance.Cubes)
            {
                // Only user-created cubes are checked, and the loop stops at the first one with no
                // selected measures. If two cubes are empty, only the first one in repository
                // order is named in the error.
                if(cube.ExtensionCubeOrigion == ExtensionCubeOrigin.UserCreated && cube.SelectedExtensionMeasures.Count < 1)
                {
                    valid = false;
                    message = Translator.TranslateUI("newCubeAtLeastOneMeasureMustBeAdded") + ": " + cube.Name;
                    break;
                }
            }

            if (!valid)
            {
                MessageBox.Show(message, Translator.TranslateUI("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return valid;
        }

        /// <summary>
        /// Populate the cube tree
        /// </summary>
        public void InitializeData()
        {
            this.LoadCubes();
        }

        public void LoadCubes()
        {
            // Clearing the nodes drops the current selection, so the SelectedNode assignments
            // below always raise AfterSelect and refresh the labels.
            this.CubesTree.Nodes.Clear();

            // The tree default is bold, but every node sets its own font. Built-in cubes get
            // regular whatever their selections, and user-created cubes get bold.
            this.CubesTree.Font = new Font(Font, FontStyle.Bold);
            foreach (ExtensionCube cube in SDEModelRepository.Instance.Cubes)
            {
                TreeNode node = new TreeNode();
                if (cube.ExtensionCubeOrigion != ExtensionCubeOrigin.UserCreated)
                {
                    if (cube.SelectedExtensionMeasures.Count > 0 || cube.SelectedExtensionCalculations.Count > 0)
                    {
                        node.NodeFont = new Font(Font, FontStyle.Regular);
                    }
                    else
                    {
                        node.NodeFont = new Font(Font, FontStyle.Regular);
                    }
                }
                else
                {
                    node.NodeFont = new Font(Font, FontStyle.Bold);
                }
                node.Tag = cube;
                // toolStripButton1 checked means display names, otherwise database names. This
                // same flag drives every name shown on the page.
                if (this.toolStripButton1.Checked)
                {
                    node.Text = cube.DisplayName;
                }
                else
                {
                    node.Text = cube.Name;
                }

                this.CubesTree.Nodes.Add(node);
            }

            // Sort orders the nodes alphabetically by text, so the order changes when the naming
            // mode is switched.
            this.CubesTree.Sort();
            // Reselection compares tags by reference. A cube that is no longer in the repository,
            // such as a just-deleted one, finds no node.
            this.SetSelectedNodeFromCube();
            // Falls back to the first node when nothing matched. On an empty tree nothing is
            // selected and the right-hand labels keep their previous text.
            if (CubesTree.Nodes.Count > 0 && CubesTree.SelectedNode == null)
            {
                CubesTree.SelectedNode = CubesTree.Nodes[0];
            }
        }

        private void SetSelectedNodeFromCube()
        {
            foreach (TreeNode node in CubesTree.Nodes)
            {
                if (node.Tag == selectedCube)
                {
                    CubesTree.SelectedNode = node; 
                    return;
                }
            }
        }

        private void AddNode(ExtensionCube cube)
        {
            TreeNode node = new TreeNode();
            this.CubesTree.Nodes.Add(node);
            node.Tag = cube;

            if (this.toolStripButton1.Checked)
            {
                node.Text = cube.DisplayName;
            }
            else
            {
                node.Text = cube.Name;
            }
        }

        /// <summary>
        /// A null cube leaves every label unchanged.
        /// </summary>
        private void HandleAfterSelect(ExtensionCube cube)
        {
            if (cube != null)
            {
                // The cube is stored on the label tags so the link-click handlers can open the
                // editor or the source summary for the same cube.
                this.userDefinedMeasuresLabel.Tag = cube;
                this.userDefinedMeasuresTextLabel.Text = CreateCustomMeasureSummary(cube);
                this.defaultAttributesTextLabel.Text = CreateMeasureSummary(cube);
                this.defaultAttributesTextLabel.Tag = cube;
                // An empty summary means the cube has neither selected measures nor user-defined
                // calculations, so a translated placeholder is shown instead of a blank link.
                if (this.userDefinedMeasuresTextLabel.Text == "")
                {
                    this.userDefinedMeasuresTextLabel.Text = Translator.TranslateUI("NoUserdefinedMeasures");
                }

                // Only user-created cubes can be deleted, and this enabled state is the only place
                // the delete button is switched on.
                if (cube.ExtensionCubeOrigion == ExtensionCubeOrigin.UserCreated)
                {
                    deleteCubeButton.Enabled = true;
                }
                else
                {
                    deleteCubeButton.Enabled = false;
                }

                if (toolStripButton1.Checked)
                {
                    this.titleLabel.Text = cube.DisplayName;
                }
                else
                {
                    this.titleLabel.Text = cube.Name;
                }

                this.businessAreaTextLabel.Text = cube.BusinessArea.Name;
            }
        }

        /// <summary>
        /// Also called directly with a null sender after an editor dialog closes, to refresh the
        /// selection state and labels for the current node.
        /// </summary>
        private void CubesTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            ExtensionCube cube = (ExtensionCube)e.Node.Tag;
            this.selectedCube = cube;
            this.HandleAfterSelect(cube);
        }

        /// <summary>
        /// Builds a comma-separated list of the visible standard measures followed by the visible
        /// calculations, in the current naming mode. For example, measures A (visible) and B
        /// (hidden) plus visible calculation C give "A, C". No visible items give an empty string.
        /// </summary>
        private string CreateMeasureSummary(ExtensionCube cube)
        {
            string result = "";
            foreach (ExtensionMeasure measure in cube.StandardMeasures)
            {
                if (measure.Visible)
                {
                    // The first item is written without a leading separator, and every later item
                    // is appended with ", ".
                    if (string.IsNullOrEmpty(result))
                    {
                        result = toolStripButton1.Checked ? measure.DisplayName : measure.Name;
                    }
                    else
                    {
                        result += toolStripButton1.Checked ? ", " + measure.DisplayName : ", " + measure.Name;
                    }
                }
            }

            // Calculations are appended after measures, so the separator rule continues from
            // whatever the measure loop produced.
            cube.Calculations.ForEach(delegate(ExtensionCalculation calculation)
                {
                    if (calculation.Visible)
                    {
                        if (string.IsNullOrEmpty(result))
                        {
                            result = toolStripButton1.Checked ? calculation.DisplayName : calculation.Name;
                        }
                        else
                        {
                            result += toolStripButton1.Checked ? ", " + calculation.DisplayName : ", " + calculation.Name;
                        }
                    }
                }
            );

            return result;
        }

        /// <summary>
        /// Lists every selected extension measure, then every user-defined calculation, with no
        /// visibility filter. The result is empty only when both lists are empty.
        /// </summary>
        private string CreateCustomMeasureSummary(ExtensionCube cube)
        {
            string result = "";
            foreach (ExtensionSelectedMeasure measure in cube.SelectedExtensionMeasures)
            {
                if (string.IsNullOrEmpty(result))
                {
                    result = toolStripButton1.Checked ? measure.DisplayName : measure.Name;
                }
                else
                {
                    result += toolStripButton1.Checked ? ", " + measure.DisplayName : ", " + measure.Name;
                }
            }

            foreach (UserDefinedCalculation calculation in cube.SelectedExtensionCalculations)
            {
                if (string.IsNullOrEmpty(result))
                {
                    result = toolStripButton1.Checked ? calculation.DisplayName : calculation.Name;
                }
                else
                {
                    result += toolStripButton1.Checked ? ", " + calculation.DisplayName : ", " + calculation.Name;
                }
            }
            return result;
        }

        /// <summary>
        /// This page never produces summary messages.
        /// </summary>
        public List<UIMessage> GenerateUIMessages()
        {
            return new List<UIMessage>();
        }

        /// <summary>
        /// The two naming buttons behave like a radio pair. Clicking the one already checked does
        /// nothing, and switching unchecks the other and rebuilds the tree so the node text, sort
        /// order and labels use the new mode.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            if (!this.toolStripButton1.Checked)
            {
                this.toolStripButton1.Checked = true;
                this.toolStripButton2.Checked = false;
                this.LoadCubes();
            }
        }

        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            if (!this.toolStripButton2.Checked)
            {
                this.toolStripButton2.Checked = true;
                this.toolStripButton1.Checked = false;
                this.LoadCubes();
            }
        }

        private void userDefinedMeasuresTextLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
			// Opens the measure editor for the cube stored in the label tag by the last selection,
			// passing the current naming mode.
			CustomMeasuresForm form = new CustomMeasuresForm((ExtensionCube)this.userDefinedMeasuresLabel.Tag, toolStripButton1.Checked);
            if (form.ShowDialog() == DialogResult.OK)
			{
                // After OK, the selection handler runs again on the current node so the summaries
                // show the edited measures. The dimensions page is refreshed too, because it
                // depends on the cube's measures.
                this.CubesTree_AfterSelect(null, new TreeViewEventArgs(this.CubesTree.SelectedNode));
                ((this.Parent.Parent.Parent) as AdvancedTabControl).RefreshAnalyticalDimensionsPage();
			}
			form.Close();
        }

        /// <summary>
        /// Shows a two-column dialog of name and source for the visible standard measures and
        /// calculations of the cube stored in the link tag.
        /// </summary>
        private void defaultAttributesTextLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ExtensionCube cube = (ExtensionCube)this.defaultAttributesTextLabel.Tag;
            Summary summary = new Summary(2);
            summary.Title = Translator.TranslateUI("extensionMeasuresHeading");
            SummaryRow heading = new SummaryRow(2);
            heading.AddText(Translator.TranslateUI("dialogMeasuresName"));
            heading.AddText(Translator.TranslateUI("dialogMeasuresSource"));
            summary.Heading = heading;
            string result = "";
            foreach (ExtensionMeasure measure in cube.StandardMeasures)
            {
                if (measure.Visible)
                {
                    SummaryRow row = summary.AddRow();
                    row.AddText(this.toolStripButton1.Checked ? measure.DisplayName : measure.Name);

                    // Takes the table name after its last '$'. For example, "A$B" gives "B", and a
                    // name with no '$' is kept whole because LastIndexOf returns -1 and the
                    // substring starts at 0. Measures without an ERP table get "N/A" here.
                    string sourceTable = measure.ErpTable == null ? "N/A" : measure.ErpTable.Name.Substring(measure.ErpTable.Name.LastIndexOf("$") + 1);
                    if (measure.ErpTable != null)
                    {
                        // Finds the source column from the DSV table's database name and the
                        // measure's source column id. A hit shows as "table.column", and a miss is
                        // shown as a derived column.
                        ErpColumn erpColumn = TransferModelService.Instance.FindSourceColumn(measure.DSVTable.DBTableName, measure.SourceColumnId);
                        if (erpColumn != null)
                        {
                            row.AddText(string.Format("{0}.{1}", sourceTable, erpColumn.Name));
                        }
                        else
                        {
                            row.AddText(Translator.TranslateUI("derivedColumn"));
                        }

                        if (string.IsNullOrEmpty(result))
                        {
                            result = toolStripButton1.Checked ? ", " + measure.DisplayName : measure.Name;
                        }
                        else
                        {
                            result += toolStripButton1.Checked ? ", " + measure.DisplayName : ", " + measure.Name;
                        }
                    }
                    else
                    {
                        // A measure with no ERP table is always listed as derived.
                        row.AddText(Translator.TranslateUI("derivedColumn"));
                    }
                }
            }

            cube.Calculations.ForEach(delegate(ExtensionCalculation calculation)
                {
                    if (calculation.Visible)
                    {
                        SummaryRow row = summary.AddRow();
                        row.AddText(this.toolStripButton1.Checked ? calculation.DisplayName : calculation.Name);
                        // Calculations have no source, so their second cell is left empty to keep
                        // the two-column rows aligned.
                        row.AddText("");
                        if (string.IsNullOrEmpty(result))
                        {
                            result = toolStripButton1.Checked ? calculation.DisplayName : calculation.Name;
                        }
                        else
                        {
                            result += toolStripButton1.Checked ? ", " + calculation.DisplayName : ", " + calculation.Name;
                        }
                    }
                }
            );
            string title = Translator.TranslateUI("advDefaultMeasuresText");
            DialogForm form = new DialogForm(summary, title);
            form.ShowDialog();
            form.Dispose();
        }

        /// <summary>
        /// Opens the measures help video. The button is only enabled when the constructor found the
        /// URL can be opened.
        /// </summary>
        private void toolStripButton5_Click(object sender, EventArgs e)
        {
            InteractiveContentHelper.OpenInteractiveUrl(InteractiveContentHelper.MEASURESVIDEO);
        }

        /// <summary>
        /// After the name dialog returns OK, builds a user-created cube in the user-defined
        /// business area with the chosen fact tables and adds it to the shared repository. It then
        /// refreshes the dimensions page, reloads the tree and opens the measure editor for the new
        /// cube straight away.
        /// </summary>
        private void addCubeButton_Click(object sender, EventArgs e)
        {
            AddCubeForm addForm = new AddCubeForm();
            if (addForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ExtensionCube cube = ExtensionCube.CreateInstance();
                cube.ExtensionCubeOrigion = ExtensionCubeOrigin.UserCreated;
                cube.Name = addForm.SelectedName;
                cube.DisplayName = addForm.SelectedDisplayName;
                cube.BusinessArea = BusinessAreasRegistry.Instance.UserDefinedBusinessArea;
                cube.FactTables.AddRange(addForm.SelectedFactTables);
                SDEModelRepository.Instance.Cubes.Add(cube);

                (this.Parent.Parent.Parent as AdvancedTabControl).RefreshAnalyticalDimensionsPage();

                // The reload reselects the previously selected cube, not the new one, because
                // selectedCube is unchanged here.
                this.LoadCubes();

                CustomMeasuresForm form = new CustomMeasuresForm(cube, toolStripButton1.Checked);
                // The editor's result is ignored. A cancelled editor leaves the new cube without
                // measures, which ValidatePage then rejects when the page is left.
                form.ShowDialog();
                form.Close();
            }
        }

        private void deleteCubeButton_Click(object sender, EventArgs e)
        {
            this.DeleteExtensionCube();
        }

        /// <summary>
        /// Works on the cube of the selected node and deletes only after the user confirms.
        /// Non-user-created cubes are ignored even if this is reached.
        /// </summary>
        private void DeleteExtensionCube()
        {
            ExtensionCube cube = (ExtensionCube)this.CubesTree.SelectedNode.Tag;
            if (cube.ExtensionCubeOrigion == ExtensionCubeOrigin.UserCreated)
            {
                if (MessageBox.Show(Translator.TranslateUI("confirmDeleteExtensionCube"), Translator.TranslateUI("confirmDeleteExtensionCubeHeader"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                {
                    foreach (ExtensionSharedDimension dimension in SDEModelRepository.Instance.SharedDimensions)
                    {
                        // The index moves forward only when nothing is removed, so neighbouring
                        // matches are not skipped. With usages [X, X, Y] and cube X: remove at 0
                        // gives [X, Y], remove at 0 again gives [Y], then i becomes 1 and the loop
                        // ends. Usages are matched by cube name, not by reference.
                        for (int i = 0; i < dimension.CubeUsages.Count; )
                        {
                            if (dimension.CubeUsages[i].Cube.Name == cube.Name)
                            {
                                dimension.CubeUsages.RemoveAt(i);
                            }
                            else
                            {
                                i++;
                            }
                        }
                    }

                    // The removed cube stays in selectedCube, so the reload finds no matching node
                    // and selects the first cube instead.
                    SDEModelRepository.Instance.Cubes.Remove(cube);
                    (this.Parent.Parent.Parent as AdvancedTabControl).RefreshAnalyticalDimensionsPage();
                    this.LoadCubes();
                }
            }
        }

        /// <summary>
        /// Double-clicking a cube opens its measure editor directly. On OK the labels for the
        /// selected node and the dimensions page are refreshed, the same way as the link-label
        /// path.
        /// </summary>
        private void CubesTree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            CustomMeasuresForm form = new CustomMeasuresForm((ExtensionCube)e.Node.Tag, toolStripButton1.Checked);
            if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.CubesTree_AfterSelect(null, new TreeViewEventArgs(this.CubesTree.SelectedNode));
                (this.Parent.Parent.Parent as AdvancedTabControl).RefreshAnalyticalDimensionsPage();
            }
            form.Close();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer component container only during an explicit dispose, not
            // during finalization.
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
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.addCubeButton = new System.Windows.Forms.ToolStripButton();
            this.deleteCubeButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton5 = new System.Windows.Forms.ToolStripButton();
            this.DimensionExtensionSplitter = new System.Windows.Forms.SplitContainer();
            this.CubesTree = new System.Windows.Forms.TreeView();
            this.userDefinedMeasuresTextLabel = new System.Windows.Forms.LinkLabel();
            this.userDefinedMeasuresLabel = new System.Windows.Forms.Label();
            this.defaultAttributesTextLabel = new System.Windows.Forms.LinkLabel();
            this.defaultMeasuresLabel = new System.Windows.Forms.Label();
            this.businessAreaTextLabel = new System.Windows.Forms.Label();
            this.businessAreasLabel = new System.Windows.Forms.Label();
            this.titleLabel = new System.Windows.Forms.Label();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DimensionExtensionSplitter)).BeginInit();
            this.DimensionExtensionSplitter.Panel1.SuspendLayout();
            this.DimensionExtensionSplitter.Panel2.SuspendLayout();
            this.DimensionExtensionSplitter.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.AutoSize = false;
            this.toolStrip1.BackColor = System.Drawing.Color.White;
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripButton2,
            this.toolStripSeparator2,
            this.addCubeButton,
            this.deleteCubeButton,
            this.toolStripSeparator1,
            this.toolStripButton5});
            this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolStrip1.Location = new System.Drawing.Point(10, 310);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip1.Size = new System.Drawing.Size(615, 24);
            this.toolStrip1.TabIndex = 2;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.Checked = true;
            this.toolStripButton1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = Properties.Resources.SelectLanguageDisplay;
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.RightToLeftAutoMirrorImage = true;
            this.toolStripButton1.Size = new System.Drawing.Size(23, 19);
            this.toolStripButton1.Text = "showMetaDataDisplayName";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton2.Image = Properties.Resources.SelectLanguageCube;
            this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new System.Drawing.Size(23, 19);
            this.toolStripButton2.Text = "showCubeDatabaseName";
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 22);
            // 
            // addCubeButton
            // 
            this.addCubeButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.addCubeButton.Image = Properties.Resources.AddCube;
            this.addCubeButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.addCubeButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.addCubeButton.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.addCubeButton.Name = "addCubeButton";
            this.addCubeButton.Size = new System.Drawing.Size(23, 20);
            this.addCubeButton.Text = "toolStripButton3";
            this.addCubeButton.Click += new System.EventHandler(this.addCubeButton_Click);
            // 
            // deleteCubeButton
            // 
            this.deleteCubeButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.deleteCubeButton.Enabled = false;
            this.deleteCubeButton.Image = Properties.Resources.RemoveCube;
            this.deleteCubeButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.deleteCubeButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.deleteCubeButton.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.deleteCubeButton.Name = "deleteCubeButton";
            this.deleteCubeButton.Size = new System.Drawing.Size(23, 20);
            this.deleteCubeButton.Text = "toolStripButton4";
            this.deleteCubeButton.Click += new System.EventHandler(this.deleteCubeButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 22);
            // 
            // toolStripButton5
            // 
            this.toolStripButton5.BackColor = System.Drawing.Color.White;
            this.toolStripButton5.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.toolStripButton5.Image = Properties.Resources.helptv;
            this.toolStripButton5.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButton5.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.toolStripButton5.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.toolStripButton5.Name = "toolStripButton5";
            this.toolStripButton5.Size = new System.Drawing.Size(23, 20);
            this.toolStripButton5.Text = "TV";
            this.toolStripButton5.Click += new System.EventHandler(this.toolStripButton5_Click);
            // 
            // DimensionExtensionSplitter
            // 
            this.DimensionExtensionSplitter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DimensionExtensionSplitter.Location = new System.Drawing.Point(10, 10);
            this.DimensionExtensionSplitter.Name = "DimensionExtensionSplitter";
            // 
            // DimensionExtensionSplitter.Panel1
            // 
            this.DimensionExtensionSplitter.Panel1.Controls.Add(this.CubesTree);
            // 
            // DimensionExtensionSplitter.Panel2
            // 
            this.DimensionExtensionSplitter.Panel2.BackColor = System.Drawing.Color.White;
            this.DimensionExtensionSplitter.Panel2.Controls.Add(this.userDefinedMeasuresTextLabel);
            this.DimensionExtensionSplitter.Panel2.Controls.Add(this.userDefinedMeasuresLabel);
            this.DimensionExtensionSplitter.Panel2.Controls.Add(this.defaultAttributesTextLabel);
            this.DimensionExtensionSplitter.Panel2.Controls.Add(this.defaultMeasuresLabel);
            this.DimensionExtensionSplitter.Panel2.Controls.Add(this.businessAreaTextLabel);
            this.DimensionExtensionSplitter.Panel2.Controls.Add(this.businessAreasLabel);
            this.DimensionExtensionSplitter.Panel2.Controls.Add(this.titleLabel);
            this.DimensionExtensionSplitter.Panel2.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.DimensionExtensionSplitter.Size = new System.Drawing.Size(615, 300);
            this.DimensionExtensionSplitter.SplitterDistance = 205;
            this.DimensionExtensionSplitter.TabIndex = 3;
            // 
            // CubesTree
            // 
            this.CubesTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CubesTree.FullRowSelect = true;
            this.CubesTree.HideSelection = false;
            this.CubesTree.Location = new System.Drawing.Point(0, 0);
            this.CubesTree.Name = "CubesTree";
            this.CubesTree.ShowPlusMinus = false;
            this.CubesTree.ShowRootLines = false;
            this.CubesTree.Size = new System.Drawing.Size(205, 300);
            this.CubesTree.TabIndex = 0;
            this.CubesTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.CubesTree_AfterSelect);
            this.CubesTree.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.CubesTree_NodeMouseDoubleClick);
            // 
            // userDefinedMeasuresTextLabel
            // 
            this.userDefinedMeasuresTextLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.userDefinedMeasuresTextLabel.Location = new System.Drawing.Point(5, 159);
            this.userDefinedMeasuresTextLabel.Name = "userDefinedMeasuresTextLabel";
            this.userDefinedMeasuresTextLabel.Size = new System.Drawing.Size(401, 13);
            this.userDefinedMeasuresTextLabel.TabIndex = 8;
            this.userDefinedMeasuresTextLabel.TabStop = true;
            this.userDefinedMeasuresTextLabel.Text = "user defined measures text";
            this.userDefinedMeasuresTextLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.userDefinedMeasuresTextLabel_LinkClicked);
            // 
            // userDefinedMeasuresLabel
            // 
            this.userDefinedMeasuresLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.userDefinedMeasuresLabel.Font = UIRegistry.PropertyPageSubHeadingFont;
            this.userDefinedMeasuresLabel.Location = new System.Drawing.Point(5, 123);
            this.userDefinedMeasuresLabel.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.userDefinedMeasuresLabel.Name = "userDefinedMeasuresLabel";
            this.userDefinedMeasuresLabel.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.userDefinedMeasuresLabel.Size = new System.Drawing.Size(401, 36);
            this.userDefinedMeasuresLabel.TabIndex = 4;
            this.userDefinedMeasuresLabel.Text = "user defined measures";
            this.userDefinedMeasuresLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // defaultAttributesTextLabel
            // 
            this.defaultAttributesTextLabel.AutoEllipsis = true;
            this.defaultAttributesTextLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.defaultAttributesTextLabel.Location = new System.Drawing.Point(5, 110);
            this.defaultAttributesTextLabel.Name = "defaultAttributesTextLabel";
            this.defaultAttributesTextLabel.Size = new System.Drawing.Size(401, 13);
            this.defaultAttributesTextLabel.TabIndex = 7;
            this.defaultAttributesTextLabel.TabStop = true;
            this.defaultAttributesTextLabel.Text = "default attributes text";
            this.defaultAttributesTextLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.defaultAttributesTextLabel_LinkClicked);
            // 
            // defaultMeasuresLabel
            // 
            this.defaultMeasuresLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.defaultMeasuresLabel.Font = UIRegistry.PropertyPageSubHeadingFont;
            this.defaultMeasuresLabel.Location = new System.Drawing.Point(5, 74);
            this.defaultMeasuresLabel.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.defaultMeasuresLabel.Name = "defaultMeasuresLabel";
            this.defaultMeasuresLabel.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.defaultMeasuresLabel.Size = new System.Drawing.Size(401, 36);
            this.defaultMeasuresLabel.TabIndex = 3;
            this.defaultMeasuresLabel.Text = "default attributes";
            this.defaultMeasuresLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // businessAreaTextLabel
            // 
            this.businessAreaTextLabel.AutoEllipsis = true;
            this.businessAreaTextLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.businessAreaTextLabel.Location = new System.Drawing.Point(5, 61);
            this.businessAreaTextLabel.Name = "businessAreaTextLabel";
            this.businessAreaTextLabel.Size = new System.Drawing.Size(401, 13);
            this.businessAreaTextLabel.TabIndex = 5;
            this.businessAreaTextLabel.Text = "businessareas text";
            // 
            // businessAreasLabel
            // 
            this.businessAreasLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.businessAreasLabel.Font = UIRegistry.PropertyPageSubHeadingFont;
            this.businessAreasLabel.Location = new System.Drawing.Point(5, 36);
            this.businessAreasLabel.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.businessAreasLabel.Name = "businessAreasLabel";
            this.businessAreasLabel.Size = new System.Drawing.Size(401, 25);
            this.businessAreasLabel.TabIndex = 1;
            this.businessAreasLabel.Text = "businessareas";
            this.businessAreasLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // titleLabel
            // 
            this.titleLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.titleLabel.Font = UIRegistry.PropertyPageHeadingFont;
            this.titleLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.titleLabel.Location = new System.Drawing.Point(5, 0);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(401, 36);
            this.titleLabel.TabIndex = 0;
            this.titleLabel.Text = "title";
            this.titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // AdvancedMeasuresControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.DimensionExtensionSplitter);
            this.Controls.Add(this.toolStrip1);
            this.Name = "AdvancedMeasuresControl";
            this.Padding = new System.Windows.Forms.Padding(10, 10, 10, 0);
            this.Size = new System.Drawing.Size(635, 334);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.DimensionExtensionSplitter.Panel1.ResumeLayout(false);
            this.DimensionExtensionSplitter.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.DimensionExtensionSplitter)).EndInit();
            this.DimensionExtensionSplitter.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
