/*
 * A wizard page that builds a three-level checkbox tree: a root, one node per item-variant
 * dimension from GenericNAVDimensionRepository, and under each dimension one node per cube that
 * has variants and belongs to an active business area. InitializeData rebuilds the tree on every
 * call. Before rebuilding, it saves the old tick states, and afterwards it reapplies them by node
 * text, so the user's choices survive a reload. Clicks push a tick down to every node below
 * through ToggleAllBelow and up one level to the parent. They also mirror each tick onto the
 * ICheckable object stored in the node's Tag. ValidatePage reads the tree back into the
 * repository, so it relies on InitializeData having filled the tags with the repository's own
 * objects.
 */
using Accelerator.Controls;
using Accelerator.Core.ExtensionModel;
using Accelerator.Core.GenericDimensions;
using Accelerator.Core.XMLAModel;
using Accelerator.Pages.UIMessaging;
using Accelerator.Registry;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Accelerator.Pages.Advanced
{
    public class LSBIVariantDimensionsControl : UserControl, IAdvancedPage
    {
        /// <summary>
        /// Root node created by InitializeData; its tick is copied to
        /// GlobalsRegistry.IncludeGenericDimensions on every click.
        /// </summary>
        private TreeNode topNode;
        private IContainer components;
        private TreeView itemVariantsTree;
        /// <summary>
        /// Fact tables of the ticked cubes, gathered by the last ValidatePage and read by
        /// FilterDimensionLinks. A table shared by several cubes appears more than once, which is
        /// harmless because only membership is tested.
        /// </summary>
        private List<string> usedFacttables = new List<string>();

        public LSBIVariantDimensionsControl()
        {
            InitializeComponent();
        }

        public void InitializeUI()
        {
            this.Font = UIRegistry.MainFont;
            this.Parent.Text = Translator.TranslateUI("Item Variants", new LangContext[1]);
        }

        /// <summary>
        /// Scans the variant-dimension links for one whose FactTable equals the argument; the loop
        /// condition stops at the first match.
        /// </summary>
        private bool ExistsFactTableInLinkTable(string facttable)
        {
            bool result = false;
            for (int i = 0; !result && i < GenericNAVDimensionRepository.Instance.LSBIVariantDimensionsLinks.Count; i++)
            {
                if (facttable == GenericNAVDimensionRepository.Instance.LSBIVariantDimensionsLinks[i].FactTable)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Applies the tree to the repository only when form validation passes; the return value is
        /// the validation result alone.
        /// </summary>
        public bool ValidatePage()
        {
            bool isValid = this.Validate();
            // Reset before the walk, so fact tables from an earlier validation can never keep a
            // link alive.
            usedFacttables = new List<string>();
            if (isValid)
            {
                if (itemVariantsTree.Nodes.Count > 0)
                {
                    var root = itemVariantsTree.Nodes[0];

                    if (root != null)
                    {
                        foreach (TreeNode dimNode in root.Nodes)
                        {
                            if (dimNode.Checked)
                            {
                                foreach (var cubeNode in dimNode.Nodes)
                                {
                                    // A ticked cube is marked checked, and the DbFactTable of each
                                    // of its measure groups is appended to both the dimension's
                                    // list and usedFacttables. For example, a cube whose two
                                    // measure groups use tables A and B adds A and B to each list.
                                    if (((TreeNode)cubeNode).Checked)
                                    {
                                        if (dimNode.Tag is LSBIItemVariant)
                                        {
                                            var cube = (UICube)((TreeNode)cubeNode).Tag;
                                            cube.Check(true);

                                            // Add selected Facttables to the dimension
                                            if (cube.UsedCube != null)
                                            {
                                                foreach (var measureGroup in cube.UsedCube.MeasureGroups)
                                                {
                                                    ((LSBIItemVariant)dimNode.Tag).Facttables.Add(measureGroup.DbFactTable);
                                                    usedFacttables.Add(measureGroup.DbFactTable);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (dimNode.Tag is LSBIItemVariant)
                                        {
                                            ((UICube)((TreeNode)cubeNode).Tag).Check(false);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // An unticked dimension is removed from the repository list; its
                                // cube tags are left as they were.
                                if (dimNode.Tag is LSBIItemVariant)
                                {
                                    var dimension = (LSBIItemVariant)dimNode.Tag;
                                    GenericNAVDimensionRepository.Instance.LSBIItemVariants.Remove(dimension);
                                }
                            }
                        }
                    }
                }

                // Must run after the walk because it depends on usedFacttables being complete.
                // With an empty tree, usedFacttables stays empty and every link is removed.
                FilterDimensionLinks();

            }

            return isValid;
        }

        /// <summary>
        /// Removes links in place and advances the index only when a link is kept, because RemoveAt
        /// shifts the next item into position i. For example, links [A, X, B] with used tables {A,
        /// B} give: i=0 keep A, i=1 remove X, B moves to index 1 and is kept.
        /// </summary>
        private void FilterDimensionLinks()
        {
            int i = 0;

            while (i < GenericNAVDimensionRepository.Instance.LSBIVariantDimensionsLinks.Count)
            {
                if (!ExistsFactable(GenericNAVDimensionRepository.Instance.LSBIVariantDimensionsLinks[i].FactTable))
                {
                    GenericNAVDimensionRepository.Instance.LSBIVariantDimensionsLinks.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

        }

        /// <summary>
        /// Linear membership test over usedFacttables; it keeps scanning after a match, which does
        /// not change the result.
        /// </summary>
        private bool ExistsFactable(string name)
        {
            bool result = false;

            foreach (var factTable in usedFacttables)
            {
                if (factTable == name)
                {
                    result = true;
                }
            }

            return result;
        }

        public void InitializeData()
        {
            // States must be captured before Clear discards the nodes; the clones keep each
            // dimension's text, tick and cube children.
            List<TreeNode> states = GetStates();
            itemVariantsTree.Nodes.Clear();
            topNode = new TreeNode();
            topNode.Checked = true;
            topNode.Text = Translator.TranslateUI("lsbiItemVariants", new LangContext[1]);
            itemVariantsTree.Nodes.Add(topNode);

            var cubes = SDEModelRepository.Instance.Cubes;

            foreach (var genDim in GenericNAVDimensionRepository.Instance.LSBIItemVariants)
            {
                TreeNode dimensionNode = new TreeNode();
                dimensionNode.Tag = genDim;
                dimensionNode.Text = genDim.Name;
                topNode.Nodes.Add(dimensionNode);
                dimensionNode.Checked = true;
                // Cleared so repeated loads do not pile up UICube entries.
                genDim.UICubes.Clear();

                foreach (var cube in cubes)
                {
                    XmlaCube xmlaCube = XmlaModelRepository.Instance.GetCube(cube.Name);
                    if (cube.HasLSBIVariants)
                    {
                        // Cubes of inactive business areas get no node and no UICube.
                        if (!BusinessAreasRegistry.Instance.IsBusinessAreaActive(cube.BusinessArea))
                            continue;

                        UICube uiCube = new UICube();
                        uiCube.UsedCube = xmlaCube;
                        uiCube.CubeName = cube.Name;
                        // Produces, for example, "Sales (Retail)" for cube Sales in business area
                        // Retail.
                        uiCube.DisplayName = $"{cube.Name} ({cube.BusinessArea.Name})";
                        genDim.UICubes.Add(uiCube);

                        TreeNode cubeNode = new TreeNode();
                        cubeNode.Tag = uiCube;
                        cubeNode.Text = uiCube.DisplayName;
                        dimensionNode.Nodes.Add(cubeNode);
                        dimensionNode.Checked = true;
                        cubeNode.Checked = true;
                    }
                }

                // A dimension with no qualifying cube is dropped from the tree and flagged
                // unchecked. It stays in the repository list, because ValidatePage only visits
                // nodes that are in the tree.
                if (dimensionNode.Nodes.Count == 0)
                {
                    topNode.Nodes.Remove(dimensionNode);
                    genDim.IsChecked = false;
                }
                else
                {
                    ToggleAllBelow(dimensionNode, true);
                }

            }

            // With no dimension left, the tree is replaced by a centred message label.
            if (topNode.Nodes.Count == 0)
            {
                RemoveMessageLabels();
                this.Controls.Remove(itemVariantsTree);
                Label lbl = new Label();
                lbl.AutoSize = false;
                lbl.BackColor = Color.Transparent;
                lbl.Text = Translator.TranslateUI("noGenDimAvailableNoBusinessAreas", new LangContext[1]);
                lbl.Dock = DockStyle.Fill;
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                this.Controls.Add(lbl);
            }
            else
            {
                RemoveMessageLabels();
                if (!this.Controls.Contains(itemVariantsTree))
                {
                    this.Controls.Add(itemVariantsTree);
                }
                topNode.ExpandAll();
                topNode.EnsureVisible();
                // Calls Check(true) on every dimension and cube tag, so the model matches the
                // all-ticked defaults before saved states are applied.
                ToggleAllBelow(topNode, true);
            }
            // Reapplies the saved ticks over the defaults. Dimensions and cubes that did not exist
            // before stay ticked.
            SetStates(states);
        }

        /// <summary>
        /// For each child of stateNode, finds top-level tree nodes with the same Tag reference and
        /// Text and copies the tick.
        /// </summary>
        private void SetTreeviewSelectState(TreeNode stateNode)
        {
            foreach (TreeNode node in stateNode.Nodes)
            {
                foreach (TreeNode comparedNode in itemVariantsTree.Nodes)
                {
                    if (node.Tag == comparedNode.Tag && node.Text == comparedNode.Text)
                    {
                        comparedNode.Checked = node.Checked;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when none of the node's siblings, including the node itself, is ticked. The
        /// node must have a parent.
        /// </summary>
        private bool IsAllDeselectedAtNodeLvl(TreeNode node)
        {
            bool isAllDeselected = false;
            for (TreeNode childNode = node.Parent.FirstNode; childNode != null; childNode = childNode.NextNode)
            {
                if (childNode.Checked == true)
                    isAllDeselected = true;
            }
            return !isAllDeselected;
        }

        /// <summary>
        /// Reaches only two levels below node, which covers root → dimension → cube. The node's own
        /// Checked is not changed, only its tag. Every non-null Tag is cast to ICheckable, so a tag
        /// of another type throws InvalidCastException.
        /// </summary>
        private void ToggleAllBelow(TreeNode node, bool check)
        {
            if (node.Tag != null)
            {
                ((ICheckable)node.Tag).Check(check);
            }

            foreach (TreeNode subNode in node.Nodes)
            {
                subNode.Checked = check;
                if (subNode.Tag != null)
                {
                    ((ICheckable)subNode.Tag).Check(check);
                }

                foreach (TreeNode cubeNode in subNode.Nodes)
                {
                    cubeNode.Checked = check;
                    if (cubeNode.Tag != null)
                    {
                        ((ICheckable)cubeNode.Tag).Check(check);
                    }
                }

            }
        }

        /// <summary>
        /// MouseDown has already selected the node under the pointer, so this acts on the box just
        /// clicked. Propagation goes up only one level: ticking a cube ticks its dimension but not
        /// the root, and the parent's tag is not updated.
        /// </summary>
        private void genericDimensionsTree_Click(object sender, EventArgs e)
        {
            TreeNode node = itemVariantsTree.SelectedNode;
            if (node != null)
            {
                ToggleAllBelow(node, node.Checked);

                if (node.Checked && node.Parent != null)
                    node.Parent.Checked = true;

                if (node.Parent != null && IsAllDeselectedAtNodeLvl(node))
                    node.Parent.Checked = false;
            }

            // Runs on every click, including clicks on empty space.
            GlobalsRegistry.IncludeGenericDimensions = topNode.Checked;
        }

        private void genericDimensionsTree_MouseDown(object sender, MouseEventArgs e)
        {
            // Clicking blank space sets SelectedNode to null, so Click then does nothing to the
            // tree.
            TreeNode node = itemVariantsTree.GetNodeAt(e.X, e.Y);
            itemVariantsTree.SelectedNode = node;
        }


        /// <summary>
        /// Returns clones of the dimension nodes, or an empty list when the tree has not been built
        /// yet.
        /// </summary>
        private List<TreeNode> GetStates()
        {
            List<TreeNode> states = new List<TreeNode>();
            if (itemVariantsTree.Nodes.Count > 0)
            {
                foreach (TreeNode n in itemVariantsTree.Nodes[0].Nodes)
                {
                    TreeNode cloned = (TreeNode)n.Clone();
                    states.Add(cloned);
                }
            }
            return states;
        }

        /// <summary>
        /// Matches dimensions and cubes by Text. An unticked dimension forces all its cubes off;
        /// otherwise each cube takes its old tick. Dimensions are read from the root node built by
        /// InitializeData. Tags are not updated here.
        /// </summary>
        private void SetStates(List<TreeNode> stateList)
        {
            if (stateList.Count > 0 && topNode != null && topNode.Nodes.Count > 0)
            {
                foreach (TreeNode childDim in topNode.Nodes)
                {
                    foreach (TreeNode oldNode in stateList)
                    {
                        if (childDim.Text == oldNode.Text)
                        {
                            childDim.Checked = oldNode.Checked;
                            foreach (TreeNode childCube in childDim.Nodes)
                            {
                                if (!childDim.Checked)
                                {
                                    childCube.Checked = false;
                                }
                                else
                                    foreach (TreeNode oldChildcube in oldNode.Nodes)
                                    {
                                        if (childCube.Text == oldChildcube.Text)
                                        {
                                            childCube.Checked = oldChildcube.Checked;
                                        }
                                    }
                            }
                        }
                    }
                }
            }

        }

        private void RemoveMessageLabels()
        {
            for (int i = this.Controls.Count - 1; i >= 0; i--)
            {
                if (this.Controls[i] is Label lbl)
                {
                    this.Controls.RemoveAt(i);
                    lbl.Dispose();
                }
            }
        }

        /// <summary>
        /// This page never reports messages.
        /// </summary>
        public List<UIMessage> GenerateUIMessages()
        {
            return new List<UIMessage>();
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
        /// The tree fills the control, and MouseDown is wired alongside Click so that selection is
        /// set before the click handler reads it.
        /// </summary>
        private void InitializeComponent()
        {
            this.itemVariantsTree = new TreeView();
            this.SuspendLayout();
            // 
            // itemVariantsTree
            // 
            this.itemVariantsTree.CheckBoxes = true;
            this.itemVariantsTree.Dock = DockStyle.Fill;
            this.itemVariantsTree.Location = new Point(0, 0);
            this.itemVariantsTree.Name = "genericDimensionsTree";
            this.itemVariantsTree.Size = new Size(506, 369);
            this.itemVariantsTree.TabIndex = 0;
            this.itemVariantsTree.MouseDown += new MouseEventHandler(this.genericDimensionsTree_MouseDown);
            this.itemVariantsTree.Click += new EventHandler(this.genericDimensionsTree_Click);
            // 
            // LSBIVariantDimensionsControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.itemVariantsTree);
            this.Name = "LSBIVariantDimensionsControl";
            this.Size = new Size(506, 369);
            this.ResumeLayout(false);
        }
    }
}
