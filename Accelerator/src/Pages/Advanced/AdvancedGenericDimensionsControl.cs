/*
 * Lets the user pick which shared analytical dimensions to keep, and which cubes each one applies
 * to, then writes those choices back to the shared repositories. InitializeData rebuilds a
 * three-level tree from the repositories: the root, then one node per dimension, then one node per
 * cube. It keeps the previous check states across the rebuild by matching node text. Click
 * handling keeps parents and children consistent. ValidatePage then deletes unchecked dimensions,
 * records the fact tables each checked cube uses, and prunes dimension links to those fact tables.
 * The usedFacttables field carries that set from ValidatePage to FilterDimensionLinks, so they
 * must run in that order.
 */
using Accelerator.Core.ExtensionModel;
using Accelerator.Core.GenericDimensions;
using Accelerator.Core.XMLAModel;
using Accelerator.Pages.UIMessaging;
using Accelerator.Registry;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Accelerator.Pages.Advanced
{
    public partial class AdvancedGenericDimensionsControl : UserControl, IAdvancedPage
    {
        /// <summary>
        /// Root of the tree. Its children are the dimension nodes, and its Checked value is copied
        /// to GlobalsRegistry.IncludeGenericDimensions after every click.
        /// </summary>
        private TreeNode topNode;

        /// <summary>
        /// Fact tables found while walking the checked cubes in ValidatePage. ExistsFactable reads
        /// it, so FilterDimensionLinks keeps only links whose fact table is listed here.
        /// </summary>
        private List<string> usedFacttables = new List<string>(); 

        public AdvancedGenericDimensionsControl()
        {
            InitializeComponent();
        }

        public void InitializeUI()
        {
            // Parent must already be set when this runs, since its caption is overwritten with the
            // translated page header.
            this.Font = Accelerator.Registry.UIRegistry.MainFont;
            this.Parent.Text = Translator.TranslateUI("advGenHeader", new LangContext[1]);
        }

        private bool ExistsFactTableInLinkTable(string facttable)
        {
            bool exists = false;

            // The !exists test in the loop condition stops the scan at the first link whose
            // FactTable matches.
            for (int i = 0; !exists && i < GenericNAVDimensionRepository.Instance.GenericNAVDimensionLinks.Count; i++)
            {
                if (facttable == GenericNAVDimensionRepository.Instance.GenericNAVDimensionLinks[i].FactTable) exists = true;
            }
            return exists;
        }

        public bool ValidatePage()
        {
            bool valid = this.Validate();
            // Reset on every call, even when validation fails, so a later FilterDimensionLinks
            // never sees fact tables from an earlier pass.
            usedFacttables = new List<string>();

            if (valid)
            {
                if (genericDimensionsTree.Nodes.Count > 0)
                {
                    // Only the first root node is read, because InitializeData only ever adds the
                    // single topNode.
                    var genDimNode = genericDimensionsTree.Nodes[0];
                    if(genDimNode != null)
                        foreach (TreeNode node in genDimNode.Nodes)
                        {
                            if (node.Checked == true)
                            {
                                foreach (TreeNode cubeNode in node.Nodes)
                                {
                                    if (cubeNode.Checked == true)
                                    {
                                        if (node.Tag is GenericDimension)
                                        {
                                            var uiCube = (UICube) cubeNode.Tag;
                                            // Tree check state is pushed into the cube object
                                            // here, because SetStates changes only the check boxes
                                            // and not the cubes themselves.
                                            uiCube.Check(true);

                                            if (uiCube.UsedCube != null)
                                            {
                                                foreach (var measureGroup in uiCube.UsedCube.MeasureGroups)
                                                {
                                                    // Only fact tables that already appear in some
                                                    // dimension link are recorded. A table reached
                                                    // through several cubes or measure groups is added
                                                    // once per occurrence.
                                                    if (ExistsFactTableInLinkTable(measureGroup.DbFactTable))
                                                    {
                                                        ((GenericDimension) node.Tag).Facttables.Add(
                                                            measureGroup.DbFactTable);
                                                        usedFacttables.Add(measureGroup.DbFactTable);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if (node.Tag is GenericDimension)
                                    {
                                        var uiCube = (UICube)cubeNode.Tag;
                                        uiCube.Check(false);
                                    }
                                }
                            }
                            else
                            {
                                // An unchecked dimension is deleted from the repository itself, so
                                // the next InitializeData will not rebuild it.
                                if (node.Tag is GenericDimension)
                                {
                                    var gd = (GenericDimension)node.Tag;
                                    GenericNAVDimensionRepository.Instance.GenericNAVDimensions.Remove(gd);
                                }
                            }
                    }
                }

                // Runs after the whole tree walk, because removing links any earlier would change
                // what ExistsFactTableInLinkTable reports for later cubes.
                FilterDimensionLinks();
            }

            return valid;
        }

        private void FilterDimensionLinks()
        {
            int i = 0;
            // i only advances when a link is kept, because RemoveAt shifts the following links
            // down. With fact tables [A,B,C] and only B used: A is removed at 0, B is kept and i
            // becomes 1, then C is removed at 1, leaving [B]. If usedFacttables is empty, every
            // link is removed.
            while (i < GenericNAVDimensionRepository.Instance.GenericNAVDimensionLinks.Count)
            {
                if (!ExistsFactable(GenericNAVDimensionRepository.Instance.GenericNAVDimensionLinks[i].FactTable))
                {
                    GenericNAVDimensionRepository.Instance.GenericNAVDimensionLinks.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

        }

        /// <summary>
        /// Exact, case-sensitive comparison over the whole list, with no early exit. An empty list
        /// always gives false.
        /// </summary>
        private bool ExistsFactable(string name)
        {
            bool exists = false;
            foreach (string s in usedFacttables)
            {
                if (s == name) exists = true;
            }
            return exists;
        }

        public void InitializeData()
        {
            // The snapshot is taken before Nodes.Clear. The clones copy each dimension's subtree,
            // so the old checks survive the rebuild.
            List<TreeNode> oldStateList = GetStates();

            genericDimensionsTree.Nodes.Clear();

            topNode = new TreeNode();
            topNode.Checked = true;
            topNode.Text = Translator.TranslateUI("NAVGenDimAnalyticalDimensions", new LangContext[1]);

            genericDimensionsTree.Nodes.Add(topNode);

            List<ExtensionCube> allCubes = SDEModelRepository.Instance.Cubes;

            foreach (GenericDimension navDimension in GenericNAVDimensionRepository.Instance.GenericNAVDimensions)
            {
                TreeNode dimNode = new TreeNode();
                dimNode.Tag = navDimension;
                dimNode.Text = navDimension.Name;
                topNode.Nodes.Add(dimNode);
                dimNode.Checked = true;

                // Cleared first so repeated calls do not pile up UICube entries on the same
                // dimension.
                navDimension.UICubes.Clear();

                foreach (ExtensionCube sdeCube in allCubes)
                {
                    XmlaCube xmlaCube = XmlaModelRepository.Instance.GetCube(sdeCube.Name);
                    // A cube is offered only if it has generic dimensions and its business area is
                    // active. Its UsedCube may be null, and ValidatePage skips reading measure
                    // groups in that case.
                    if (sdeCube.HasGenericDimensions && BusinessAreasRegistry.Instance.IsBusinessAreaActive(sdeCube.BusinessArea))
                    {
                        UICube uiCube = new UICube();
                        uiCube.UsedCube = xmlaCube;
                        uiCube.CubeName = sdeCube.Name;
                        // For example, cube "Sales" in business area "Finance" is shown as "Sales
                        // (Finance)". SetStates later matches nodes on this text.
                        uiCube.DisplayName = string.Format("{0} ({1})", sdeCube.Name, sdeCube.BusinessArea.Name);
                        navDimension.UICubes.Add(uiCube);

                        TreeNode cubeNode = new TreeNode();
                        cubeNode.Tag = uiCube;
                        cubeNode.Text = uiCube.DisplayName;
                        dimNode.Nodes.Add(cubeNode);
                        dimNode.Checked = true;
                        cubeNode.Checked = true;
                    }
                }

                // A dimension with no qualifying cube is left out of the tree and flagged
                // unchecked. It stays in the repository, because ValidatePage only removes
                // dimensions that have a tree node.
                if (dimNode.Nodes.Count == 0)
                {
                    topNode.Nodes.Remove(dimNode);
                    navDimension.IsChecked = false;
                }
                else
                {
                    ToggleAllBelow(dimNode, true);
                }
            }

            this.Controls.RemoveByKey("lblNoAvailableNAVDimesions");

            if (topNode.Nodes.Count == 0)
            {
                // With no dimensions at all, the tree is replaced by a centred message label.
                this.Controls.Remove(genericDimensionsTree);

                Label lblNoAvailableNAVDimesions = new Label();
                lblNoAvailableNAVDimesions.Name = "lblNoAvailableNAVDimesions";
                lblNoAvailableNAVDimesions.AutoSize = false;
                lblNoAvailableNAVDimesions.BackColor = Color.Transparent;
                lblNoAvailableNAVDimesions.Text = Translator.TranslateUI("noGenDimAvailableNoBusinessAreas", new LangContext[1]);
                lblNoAvailableNAVDimesions.Dock = DockStyle.Fill;
                lblNoAvailableNAVDimesions.TextAlign = ContentAlignment.MiddleCenter;

                this.Controls.Add(lblNoAvailableNAVDimesions);
            }
            else
            {
                if (!this.Controls.Contains(genericDimensionsTree))
                    this.Controls.Add(genericDimensionsTree);

                topNode.ExpandAll();
                topNode.EnsureVisible();

                // Checks every dimension and cube node and calls Check(true) on their tags.
                // SetStates then restores any earlier choices on top of this.
                ToggleAllBelow(topNode,true);
            }

            // On first load the tree was empty, so the state list is empty and SetStates does
            // nothing.
            SetStates(oldStateList);
        }

        /// <summary>
        /// Copies Checked from each child of stateNode onto any root-level tree node that has the
        /// same Tag reference and the same Text. Nodes deeper than the root are not compared.
        /// </summary>
        private void SetTreeviewSelectState(TreeNode stateNode)
        {
            foreach (TreeNode node in stateNode.Nodes)
            {
                foreach (TreeNode treeNode in genericDimensionsTree.Nodes)
                {
                    if (node.Tag == treeNode.Tag && node.Text == treeNode.Text)
                    {
                        treeNode.Checked = node.Checked;
                    }
                }
            }
        }

        /// <summary>
        /// Walks every sibling of node, node included, from the parent's first child. It returns
        /// true only when none of them is checked. node.Parent must not be null.
        /// </summary>
        private bool IsAllDeselectedAtNodeLvl(TreeNode node)
        {
            bool selected = false;

            TreeNode current = node.Parent.FirstNode;

            while (current != null)
            {
                if (current.Checked) selected = true;

                current = current.NextNode;
            }

            return !selected;
        }


        /// <summary>
        /// Reaches only two levels below node, which covers root to dimension to cube. Any non-null
        /// Tag is cast to ICheckable, so tags set on tree nodes must implement it. The root's own
        /// Tag is null and is skipped.
        /// </summary>
        private void ToggleAllBelow(TreeNode node, bool check)
        {
            if(node.Tag != null)
                ((ICheckable)node.Tag).Check(check);

            foreach (TreeNode childNode in node.Nodes)
            {
                childNode.Checked = check;
                if (childNode.Tag != null)
                    ((ICheckable)childNode.Tag).Check(check);

                foreach (TreeNode grandchildNode in childNode.Nodes)
                {
                    grandchildNode.Checked = check;
                    if (grandchildNode.Tag != null)
                        ((ICheckable)grandchildNode.Tag).Check(check);
                }
            }
        }

        private void genericDimensionsTree_Click(object sender, System.EventArgs e)
        {
            TreeNode node = genericDimensionsTree.SelectedNode;

            if (node != null)
            {
                // Descendants take the clicked node's state. Then the parent and grandparent are
                // checked if this node is checked, or the parent is unchecked if all its siblings
                // are now unchecked.
                ToggleAllBelow(node,node.Checked);

                // Select parent as well if box in child is set and parent is not.
                if (node.Checked && node.Parent != null)
                {
                    node.Parent.Checked = true;
                    if (node.Parent.Parent != null)
                        node.Parent.Parent.Checked = true;
                }

                if (node.Parent != null && IsAllDeselectedAtNodeLvl(node))
                {
                    node.Parent.Checked = false;
                }
            }



            Accelerator.Registry.GlobalsRegistry.IncludeGenericDimensions = topNode.Checked;


        }

        #region treeview selection

        private void genericDimensionsTree_MouseDown(object sender, MouseEventArgs e)
        {
            // Select the clicked node
            TreeNode node = genericDimensionsTree.GetNodeAt(new Point(e.X, e.Y));
            // Selects the node under the pointer, so the Click handler acts on the node just
            // clicked. GetNodeAt gives null on empty space, and the Click handler then skips the
            // tree updates.
            genericDimensionsTree.SelectedNode = node;
        }


        /// <summary>
        /// Get a list of the selected items to be used on reselect
        /// </summary>
        private List<TreeNode> GetStates()
        {
            // Returns clones of the dimension nodes only. It is empty when the tree has not been
            // built yet.
            List<TreeNode> stateList = new List<TreeNode>();

            if (genericDimensionsTree.Nodes.Count > 0)
            {
                foreach (TreeNode node in genericDimensionsTree.Nodes[0].Nodes)
                {
                    stateList.Add((TreeNode)node.Clone());
                }
            }
            return stateList;
        }

        private void SetStates(List<TreeNode> stateList)
        {
            // Matching is by Text alone, first for dimensions and then for cubes. Nodes with no
            // match in the old state keep the checked state set during the rebuild.
            if ((stateList.Count > 0) && genericDimensionsTree.TopNode.Nodes.Count > 0)
            {
                foreach (TreeNode node in genericDimensionsTree.TopNode.Nodes)
                {
                    foreach (TreeNode state in stateList)
                    {
                        if (node.Text == state.Text)
                        {
                            node.Checked = state.Checked;

                            // reselect linked items
                            foreach (TreeNode linkedNode in node.Nodes)
                            {
                                // A dimension restored as unchecked forces all of its cubes
                                // unchecked, whatever their saved state was.
                                if (!node.Checked)
                                {
                                    linkedNode.Checked = false;
                                }
                                else
                                {
                                    foreach (TreeNode linkedState in state.Nodes)
                                    {
                                        if (linkedNode.Text == linkedState.Text)
                                            linkedNode.Checked = linkedState.Checked;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Always returns an empty list, so this page never reports messages.
        /// </summary>
        public List<UIMessage> GenerateUIMessages()
        {
            return new List<UIMessage>();
        }
    }
}
