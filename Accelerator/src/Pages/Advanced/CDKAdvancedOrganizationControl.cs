/*
 * Lets the user choose the organizational units the solution includes, or all of them, and stores
 * that choice in the shared accelerator data. InitializeData must run first: it either restores a
 * stored structure and selection or builds a fresh structure from the company registry, then fills
 * the tree. The user moves tree nodes into the sorted list by double-click or the arrow button,
 * and back out the same way. ValidatePage writes the list into the shared data, and an empty
 * stored list is how "include all" is kept.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Accelerator.Data.CDK;
using Accelerator.Pages.UIMessaging;
using Accelerator.Registry;
using Accelerator.Utilities;

namespace Accelerator.Pages.Advanced
{
    public partial class CDKAdvancedOrganizationControl : UserControl, IAdvancedPage
    {
        private ShowMessage msg;
        /// <summary>
        /// Source of the tree; either the stored structure or one built from the company registry.
        /// </summary>
        private CDKOrganizationStructure organizationStructure;
        private int treeViewInstanceCount;

        public CDKAdvancedOrganizationControl()
        {
            InitializeComponent();
        }

        #region IAdvancedPage Members

        public void InitializeUI()
        {
            this.Font = UIRegistry.MainFont;
        }

        /// <summary>
        /// Fails when include-all is off and nothing is listed; on success it replaces the stored
        /// selection, leaving it empty when include-all is checked.
        /// </summary>
        public bool ValidatePage()
        {
            bool returnValue = this.Validate();
            if (returnValue && !allCheckBox.Checked && selectedList.Items.Count == 0)
            {
                returnValue = false;
                FormHelper.Instance.ShowMessage("At least one specific organizational unit must be added when the include all option is disabled", "", MessageBoxIcon.Error);
            }
            if (returnValue)
            {
                ((CDKIntelliDealerAcceleratorData)GlobalsRegistry.Data).selectedOrganizationalUnits.Clear();
                if (!allCheckBox.Checked)
                {
                    foreach (object item in selectedList.Items)
                    {
                        ((CDKIntelliDealerAcceleratorData)GlobalsRegistry.Data).selectedOrganizationalUnits.Add(item);
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// A stored structure with at least one selected unit restores the specific selection; any
        /// other case, including an empty stored list, starts in include-all mode with a freshly
        /// built structure.
        /// </summary>
        public void InitializeData()
        {
            if (
                    (((CDKIntelliDealerAcceleratorData)GlobalsRegistry.Data).oranizationalStructure != null) && 
                    (((CDKIntelliDealerAcceleratorData)GlobalsRegistry.Data).selectedOrganizationalUnits.Count > 0)
                )
            {
                organizationStructure = ((CDKIntelliDealerAcceleratorData)GlobalsRegistry.Data).oranizationalStructure;
                selectedList.Items.Clear();
                foreach (object item in ((CDKIntelliDealerAcceleratorData)GlobalsRegistry.Data).selectedOrganizationalUnits)
                {
                    selectedList.Items.Add(item);
                }
                // The checkbox starts checked, so this change raises CheckedChanged, which enables
                // the list and buttons.
                allCheckBox.Checked = false;
                organizationTreeView.Enabled = true;
            }
            else
            {
                organizationStructure = new CDKOrganizationStructure(CompanyRegistry.Instance.Companies);
                ((CDKIntelliDealerAcceleratorData)GlobalsRegistry.Data).oranizationalStructure = organizationStructure;
                allCheckBox.Checked = true;
                organizationTreeView.Enabled = false;
            }
            // The tree has three levels under a root: company, then division, then accelerator
            // company, each labelled "ID - Name" (for a company with ID 01 named Main, "01 -
            // Main") and carrying the data object in Tag.
            organizationTreeView.Nodes.Clear();
            TreeNode rootTreeNode = new TreeNode("Organization");
            organizationTreeView.Nodes.Add(rootTreeNode);
            foreach (CDKCompany cdkCompany in organizationStructure.CDKCompanies)
            {
                TreeNode companyNode = new TreeNode(cdkCompany.ID + " - " + cdkCompany.Name);
                companyNode.Tag = cdkCompany;
                rootTreeNode.Nodes.Add(companyNode);
                foreach (CDKDivision cdkDivision in cdkCompany.CDKDivisions)
                {
                    TreeNode divisionNode = new TreeNode(cdkDivision.ID + " - " + cdkDivision.Name);
                    divisionNode.Tag = cdkDivision;
                    companyNode.Nodes.Add(divisionNode);
                    foreach (AcceleratorCompany acceleratorCompany in cdkDivision.AcceleratorCompanies)
                    {
                        TreeNode acceleratorCompanyNode = new TreeNode(acceleratorCompany.Code + " - " + acceleratorCompany.Name);
                        acceleratorCompanyNode.Tag = acceleratorCompany;
                        divisionNode.Nodes.Add(acceleratorCompanyNode);
                    }
                }
            }
            rootTreeNode.ExpandAll();
            rootTreeNode.EnsureVisible();
        }

        public List<UIMessage> GenerateUIMessages()
        {
            return new List<UIMessage>();
        }

        #endregion

        /// <summary>
        /// Turning include-all on disables manual selection and discards the listed units, so
        /// ValidatePage then stores an empty selection.
        /// </summary>
        private void allCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            organizationTreeView.Enabled = !allCheckBox.Checked;
            selectedList.Enabled = !allCheckBox.Checked;
            addButton.Enabled = !allCheckBox.Checked;
            removeButton.Enabled = !allCheckBox.Checked;
            if (allCheckBox.Checked)
            {
                selectedList.Items.Clear();
            }
        }

        private void organizationTreeView_DoubleClick(object sender, EventArgs e)
        {
            AddOrganizationalUnit();
        }

        /// <summary>
        /// Level 0 is the "Organization" root, which has no Tag and is never added. Duplicates are
        /// checked by reference against the node's Tag, so a unit counts as already listed only
        /// when it is the same object.
        /// </summary>
        private void AddOrganizationalUnit()
        {
            if (organizationTreeView.SelectedNode != null)
            {
                if (organizationTreeView.SelectedNode.Level > 0)
                {
                    organizationTreeView.SelectedNode.Expand();
                    bool alreadySelected = false;
                    foreach (object item in selectedList.Items)
                    {
                        if (item == organizationTreeView.SelectedNode.Tag)
                        {
                            alreadySelected = true;
                            break;
                        }
                    }
                    if (!alreadySelected)
                    {
                        // The list shows the unit through its CDKUIDisplayName and keeps itself
                        // sorted.
                        selectedList.Items.Add(organizationTreeView.SelectedNode.Tag);
                    }
                }
            }
        }

        private void RemoveOrganizationalUnit()
        {
            // Does nothing when no list item is selected.
            if (selectedList.SelectedItem != null)
            {
                selectedList.Items.Remove(selectedList.SelectedItem);
            }
        }

        private void selectedList_DoubleClick(object sender, EventArgs e)
        {
            RemoveOrganizationalUnit();
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            AddOrganizationalUnit();
        }

        private void removeBu_Click(object sender, EventArgs e)
        {
            RemoveOrganizationalUnit();
        }
    }
}
