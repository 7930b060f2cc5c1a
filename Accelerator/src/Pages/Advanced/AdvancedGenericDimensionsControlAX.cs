/*
 * Lets the user pick which generic dimensions, and which active cubes under each, should be kept,
 * then writes that choice back into the shared GenericAXDimensionRepositoryV2 singleton.
 * InitializeData builds a three-level tree (root, one node per dimension, one node per qualifying
 * cube) whose tags are the GenericDimension and UICube objects, and checks everything. MouseDown
 * selects the node under the pointer so the Click handler can push that node's check state down to
 * its children and adjust its parent, calling Check on each tagged object. ValidatePage then reads
 * the tree, removes unchecked dimensions and, through FilterDimensionLinks, drops links whose fact
 * table no checked cube uses.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Accelerator.Registry;
using Accelerator.Core.GenericDimensions;
using System.Collections.Generic;
using Accelerator.Core.XMLAModel;
using Accelerator.Pages.UIMessaging;

namespace Accelerator.Pages.Advanced
{
    public partial class AdvancedGenericDimensionsControlAX : System.Windows.Forms.UserControl, IAdvancedPage
    {
        /// <summary>
        /// Root of the tree; after every click its Checked state is copied into
        /// GlobalsRegistry.IncludeGenericDimensions.
        /// </summary>
        private TreeNode topNode;
        /// <summary>
        /// Fact tables collected by the last ValidatePage run and read by ExistsFactable while
        /// links are filtered. Duplicates are kept when several cubes or dimensions share a fact
        /// table.
        /// </summary>
        private List<string> usedFacttables = new List<string>();

        public AdvancedGenericDimensionsControlAX()
        {
            InitializeComponent();
        }

        public void InitializeUI()
        {
            Font = UIRegistry.MainFont;
            // Parent must already be set, because the translated header is written to the hosting
            // container's Text.
            Parent.Text = Translator.TranslateUI("advGenHeader");
        }

        /// <summary>
        /// Linear scan of the repository's links; the !found term in the loop condition stops at
        /// the first link whose FactTable matches.
        /// </summary>
        bool ExistsFactTableInLinkTable(string facttable)
        {
            bool found = false;

            for (int i = 0; !found && i < GenericAXDimensionRepositoryV2.Instance.GenericDimensionLinks.Count; i++)
            {
                if (facttable == GenericAXDimensionRepositoryV2.Instance.GenericDimensionLinks[i].FactTable)
                {
                    found = true;
                }
            }

            return found;
        }

        public bool ValidatePage()
        {
            // When Validate returns false nothing below runs and the repository is left untouched.
            bool isValid = this.Validate();

            // Reset before walking the tree so fact tables from an earlier validation cannot keep
            // their links alive.
            usedFacttables = new List<string>();

            if (isValid)
            {
                if (genericDimensionsTree.Nodes.Count > 0)
                {
                    // Only the first root node is read; InitializeData only ever adds topNode at
                    // that level.
                    TreeNode generic = genericDimensionsTree.Nodes[0];

                    if (generic != null)
                    {
                        //Loop through each dimension
                        foreach (TreeNode dimension in generic.Nodes)
                        {
                            if (dimension.Checked)
                            {
                                //Go to each Cube
                                foreach (TreeNode cube in dimension.Nodes)
                                {
                                    //Check if the cube is enabled 
                                    if (cube.Checked)
                                    {
                                        //Check if the cube has a dimension (to avoid error by link dims)
                                        if (dimension.Tag is GenericDimension)
                                        {
                                            //Check the cube temporarely / Used for XMLA in DataLayer
                                            UICube uiCube = (UICube)cube.Tag;
                                            uiCube.Check(true);

                                            //Check if dimension is connected to cube
                                            if (uiCube.UsedCube != null)
                                            {
                                                //Go through the measuregroups
                                                foreach (XmlaMeasureGroup mg in uiCube.UsedCube.MeasureGroups)
                                                {
                                                    // Only measure-group fact tables that already occur
                                                    // in some dimension link are recorded, both on the
                                                    // dimension and in usedFacttables; a checked cube
                                                    // whose UsedCube is null contributes none.
                                                    if (ExistsFactTableInLinkTable(mg.DbFactTable))
                                                    {
                                                        ((GenericDimension)dimension.Tag).Facttables.Add(mg.DbFactTable);
                                                        usedFacttables.Add(mg.DbFactTable);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //Unselect the cube temporarely / Used for XMLA in DataLayer
                                        if (dimension.Tag is GenericDimension)
                                        {
                                            UICube uiCube = (UICube)cube.Tag;
                                            uiCube.Check(false);
                                        }
                                    }
                                }
                            }
                            else
                            {

                                // Cubes under an unchecked dimension get no Check call; the
                                // dimension itself is removed from the shared repository, so a
                                // later InitializeData builds no node for it.
                                if (dimension.Tag is GenericDimension)
                                {
                                    GenericDimension dim = (GenericDimension)dimension.Tag;
                                    GenericAXDimensionRepositoryV2.Instance.GenericDimensions.Remove(dim);
                                }

                            }
                        }
                    }
                }
                //Filter dimension links on facts
                FilterDimensionLinks();
            }

            return isValid;
        }

        private void FilterDimensionLinks()
        {
            int x = 0;
            while (x < GenericAXDimensionRepositoryV2.Instance.GenericDimensionLinks.Count)
            {
                if (!ExistsFactable(GenericAXDimensionRepositoryV2.Instance.GenericDimensionLinks[x].FactTable))
                {
                    // RemoveAt shifts the next link into slot x, so x advances only when a link is
                    // kept. Example: links on facts A, B, C with only B used: A is removed at 0, B
                    // is kept and x becomes 1, C is removed, leaving B. If no cube was checked,
                    // usedFacttables is empty and every link is removed.
                    GenericAXDimensionRepositoryV2.Instance.GenericDimensionLinks.RemoveAt(x);
                }
                else
                {
                    x++;
                }
            }
        }

        private bool ExistsFactable(string name)
        {
            bool found = false;

            // Scans the whole list without stopping early; the result only says whether name
            // occurs at least once.
            foreach (string fact in usedFacttables)
            {
                if (fact == name) found = true;
            }

            return found;
        }

        public void InitializeData()
        {
            // Clearing first means a repeated call rebuilds the tree instead of adding a second
            // root.
            genericDimensionsTree.Nodes.Clear();

            topNode = new TreeNode();

            topNode.Checked = true;
            topNode.Text = Translator.TranslateUI("AXGenDimAnalyticalDimensions");
            genericDimensionsTree.Nodes.Add(topNode);

            List<Accelerator.Core.XMLAModel.XmlaCube> availableCubes = XmlaModelRepository.Instance.Cubes;
            List<Accelerator.Core.ExtensionModel.ExtensionCube> sdeCubes = Accelerator.Core.ExtensionModel.SDEModelRepository.Instance.Cubes;

            foreach (GenericDimension dim in GenericAXDimensionRepositoryV2.Instance.GenericDimensions)
            {
                TreeNode node = new TreeNode();
                node.Tag = dim;
                node.Text = dim.Name;

                topNode.Nodes.Add(node);
                node.Checked = true;

                //Clear cubes from UICubes (restyse used cubes)
                dim.UICubes.Clear();

                //Check if any cubes use this dimension
                foreach (Accelerator.Core.ExtensionModel.ExtensionCube cube in sdeCubes)
                {
                    //Check if the cube is activated
                    Core.XMLAModel.XmlaCube usedCube = XmlaModelRepository.Instance.GetCube(cube.Name);
                    // The filter never looks at dim, so every cube with generic dimensions in an
                    // active business area is listed under every dimension. usedCube is the XMLA
                    // cube of the same name, which ValidatePage later tests for null.
                    if (cube.HasGenericDimensions && BusinessAreasRegistry.Instance.IsBusinessAreaActive(cube.BusinessArea))
                    {
                        //Create UI Cube
                        UICube uiCube = new UICube();
                        uiCube.UsedCube = usedCube;
                        uiCube.CubeName = cube.Name;
                        // For example, cube Sales in business area Finance is shown as "Sales
                        // (Finance)".
                        uiCube.DisplayName = string.Format("{0} ({1})", cube.Name, cube.BusinessArea.Name);
                        //Add UICube to generic dimension

                        dim.UICubes.Add(uiCube);  // This is used to operate the checkstate

                        //UI
                        TreeNode childNode = new TreeNode();
                        childNode.Tag = uiCube;
                        childNode.Text = uiCube.DisplayName;
                        node.Nodes.Add(childNode);
                        node.Checked = true;
                        childNode.Checked = true;
                    }
                }

                //The dimension is not used
                if (node.Nodes.Count == 0)
                {
                    genericDimensionsTree.Nodes.Remove(node);
                    // A dimension with no qualifying cube is marked unchecked.
                    dim.IsChecked = false;
                }
                else
                {
                    // Sends Check(true) to the dimension's tag and its cubes' tags so their state
                    // matches the checked nodes.
                    ToggleAllBelow(node, true);
                }
            }

            this.Controls.RemoveByKey("lblNoAvailableNAVDimesions");

            //No available cubes -> Visible is not working
            if (topNode.Nodes.Count == 0)
            {
                // With nothing to pick, the tree is replaced by a centered message label.
                Controls.Remove(genericDimensionsTree);
                Label lbl = new Label();

                lbl.Name = "lblNoAvailableNAVDimesions";
                lbl.AutoSize = false;
                lbl.BackColor = Color.Transparent;
                lbl.Text = Translator.TranslateUI("noGenDimAvailableNoBusinessAreas");
                lbl.Dock = DockStyle.Fill;
                lbl.TextAlign = ContentAlignment.MiddleCenter;
                this.Controls.Add(lbl);
            }
            else
            {
                if (!this.Controls.Contains(genericDimensionsTree))
                    this.Controls.Add(genericDimensionsTree);

                //Method for safe checking
                topNode.ExpandAll();
                topNode.EnsureVisible();
                ToggleAllBelow(topNode, true);
            }
        }

        bool IsAllDeselectedAtNodeLvl(TreeNode node)
        {
            bool atLeastOneChecked = false;
            // Walks all siblings, the node itself included, starting at the parent's first child;
            // the node must have a parent, which the click handler ensures before calling.
            TreeNode currNode = node.Parent.FirstNode;
            while (currNode != null)
            {
                if (currNode.Checked) atLeastOneChecked = true;
                currNode = currNode.NextNode;
            }
            return !atLeastOneChecked;
        }

        void ToggleAllBelow(TreeNode node, bool check)
        {
            // Reaches only two levels below node, which covers root, dimension and cube. The
            // node's own Checked is not changed, only its tag's Check is called, and untagged
            // nodes such as the root are skipped.
            if (node.Tag != null) ((ICheckable)node.Tag).Check(check);
            foreach (TreeNode child in node.Nodes)
            {
                child.Checked = check;
                if (child.Tag != null) ((ICheckable)child.Tag).Check(check);

                //Go More indepth to the UI cubes
                foreach (TreeNode gc in child.Nodes)
                {
                    gc.Checked = check;
                    if (gc.Tag != null) ((ICheckable)gc.Tag).Check(check);
                }
            }
        }

        private void genericDimensionsTree_Click(object sender, EventArgs e)
        {
            // SelectedNode was set by the MouseDown handler to the node under the pointer, or to
            // null when empty space was clicked.
            TreeNode node = genericDimensionsTree.SelectedNode;

            if (node != null)
            {
                ToggleAllBelow(node, node.Checked);

                // Checking a node checks its parent and grandparent, and unchecking the last
                // checked sibling unchecks the parent; their tags receive no Check call.
                if (node.Checked && node.Parent != null)
                {
                    node.Parent.Checked = true;
                    if (node.Parent.Parent != null)
                        node.Parent.Parent.Checked = true;
                }

                if (node.Parent != null)
                {
                    if (IsAllDeselectedAtNodeLvl(node))
                        node.Parent.Checked = false;
                }
            }


            //Update the registry
            GlobalsRegistry.IncludeGenericDimensions = topNode.Checked;
        }

        private void genericDimensionsTree_MouseDown(object sender, MouseEventArgs e)
        {
            // GetNodeAt returns null when the point lies outside every node.
            TreeNode node = genericDimensionsTree.GetNodeAt(new Point(e.X, e.Y));
            genericDimensionsTree.SelectedNode = node;
        }

        public List<UIMessage> GenerateUIMessages()
        {
            // A new empty list on each call, so this page never reports messages.
            return new List<UIMessage>();
        }
    }
}
