/*
 * Shows the shared dimensions held in SDEModelRepository as a flat tree, and fills the right-hand
 * labels with details of the one selected. LoadDimensions rebuilds the tree from the repository
 * and reselects the dimension stored in selectedDimension. Edits then refresh the screen either by
 * reloading or by calling SharedDimensionsTree_AfterSelect directly. Two toolbar toggles, only one
 * of which is checked at a time, choose between display names and internal names everywhere on the
 * page. Adding, deleting and editing change the repository's SharedDimensions and cube dimension
 * lists through modal dialogs; the page reads and writes the repository but holds none of its data
 * itself.
 */
using System;
using System.Windows.Forms;
using Accelerator.Core.ExtensionModel;
using System.Collections.Generic;
using Accelerator.Core.XMLAModel;
using System.Drawing;
using Accelerator.Pages.UIForms;
using Accelerator.Registry;
using Accelerator.Pages.UISummary;
using Accelerator.Pages;
using Accelerator.Pages.UIMessaging;
using Accelerator.Utilities;

namespace Accelerator.Pages.Advanced
{
  /// <summary>
  /// Implements IAdvancedPage. InitializeUI sets the translated captions and InitializeData fills
  /// the tree. ValidatePage and GenerateUIMessages impose nothing: the page always validates and
  /// reports no messages.
  /// </summary>
  public class DimensionExtensionControl : System.Windows.Forms.UserControl, IAdvancedPage
  {
    private Label businessAreasLabel;
    private SplitContainer DimensionExtensionSplitter;
    private TreeView SharedDimensionsTree;
    /// <summary>
    /// Last dimension picked in the tree. Nodes are recreated on every LoadDimensions, so
    /// SetSelectedNodeFromCube finds the new node by comparing each node's Tag against this object
    /// by reference.
    /// </summary>
    private ExtensionSharedDimension selectedDimension;
    private System.ComponentModel.IContainer components;
    private Label titleLabel;
    private Label userDefinedAttribLabel;
    private Label defaultAttributesLabel;
    private Label cubesAndRolesLabel;
    private LinkLabel defaultAttributesTextLabel;
    private LinkLabel cubesAndRolesTextLabel;
    private Label businessAreaTextLabel;
    private LinkLabel userDefinedAttributesTextLabel;
    private ImageList treeImageList;
    private ToolStrip toolStrip1;
    /// <summary>
    /// Checked means display names are shown. toolStripButton2 is its opposite, and the click
    /// handlers keep exactly one of the pair checked.
    /// </summary>
    private ToolStripButton toolStripButton1;
    /// <summary>
    /// Its Checked state is passed as the third argument of every CustomDimensionForm opened here.
    /// </summary>
    private ToolStripButton toolStripButton2;
    private ToolStripButton newDimensionToolStripButton;
    private ToolStripButton removeDimensionToolStripButton;
    private Label usagetypeText;
    private Label usageLabel;
    private ToolStripSeparator toolStripSeparator2;
    private ToolStripButton toolStripButton5;
    private ToolStripSeparator toolStripSeparator1;
    /// <summary>
    /// sharedCheckbox_MouseClick copies this box's Checked state to the dimension held in its Tag,
    /// and does nothing when the Tag is not an ExtensionSharedDimension.
    /// </summary>
    private CheckBox AXSharedCheckbox;
    private Label AXSharedLabel;
    private Font boldNodeFont;
    private Font regularNodeFont;

    public DimensionExtensionControl()
    {
      this.InitializeComponent();
			this.Font = UIRegistry.MainFont;
            // The help button is disabled when the video URL cannot be opened, so
            // toolStripButton5_Click only runs when it can.
            this.toolStripButton5.Enabled = Utilities.InteractiveContentHelper.CanOpenInteractiveUrl(InteractiveContentHelper.DIMENSIONVIDEO);
            // The label and checkbox start hidden and disabled in the designer. They appear only
            // when the product id is "dynamicsax" and the company registry holds a virtual
            // company.
            this.AXSharedLabel.Visible = (GlobalsRegistry.Product.Id == "dynamicsax" && Registry.CompanyRegistry.Instance.ContainsVirtualCompany()) ? true : false;
            this.AXSharedCheckbox.Visible = (GlobalsRegistry.Product.Id == "dynamicsax" && Registry.CompanyRegistry.Instance.ContainsVirtualCompany()) ? true : false;
            this.AXSharedCheckbox.Enabled = (GlobalsRegistry.Product.Id == "dynamicsax" && Registry.CompanyRegistry.Instance.ContainsVirtualCompany()) ? true : false;
		}
    
    /// <summary>
    /// Each node's Tag holds its dimension object, and every handler casts it back from there. Node
    /// text follows the name toggle. Image 1 (the empty image) marks dimensions whose key table is
    /// extendable or that the user created; image 0 (the padlock) with gray text marks the rest.
    /// After sorting, the previous selection is restored.
    /// </summary>
    public void LoadDimensions()
    {
      this.SharedDimensionsTree.Nodes.Clear();
			// The tree font is bold, so nodes are bold by default. Auto-created dimensions are set
			// to regular below and user-created ones stay bold, which sets them apart in the list.
			if (this.boldNodeFont == null)
			{
				this.boldNodeFont = new Font(this.Font, FontStyle.Bold);
				this.regularNodeFont = new Font(this.Font, FontStyle.Regular);
			}
			this.SharedDimensionsTree.Font = this.boldNodeFont;

      foreach (ExtensionSharedDimension dimension in SDEModelRepository.Instance.SharedDimensions)
      {
        TreeNode nodeToAdd = new TreeNode();

        if (dimension.DimensionOrigin != ExtensionOrigin.UserCreated)
        {
          if (dimension.SelectedExtensionAttributes.Count > 0)
          {
            nodeToAdd.NodeFont = this.regularNodeFont;
          }
          else
          {
            nodeToAdd.NodeFont = this.regularNodeFont;
          }
        }
        else
        {
					nodeToAdd.NodeFont = this.boldNodeFont;
        }

        nodeToAdd.Tag = dimension;
        
        if (this.toolStripButton1.Checked)
        {
          nodeToAdd.Text = dimension.DisplayName;
        }
        else
        {
          nodeToAdd.Text = dimension.Name;
        }

        // The same test in SharedDimensionsTree_NodeMouseDoubleClick decides whether the edit
        // dialog opens, so a padlocked node is one that cannot be edited.
        if (dimension.KeyAttributeTable.IsExtendable || dimension.DimensionOrigin == ExtensionOrigin.UserCreated)
        {
          nodeToAdd.ImageIndex = 1;
          nodeToAdd.SelectedImageIndex = 1;
        }
        else
        {
          nodeToAdd.ImageIndex = 0;
          nodeToAdd.SelectedImageIndex = 0;
          nodeToAdd.ForeColor = Color.Gray;          
        }
        
        this.SharedDimensionsTree.Nodes.Add(nodeToAdd);
      }

      // Sort orders nodes by Text, so the order can change when the toggle switches between
      // display names and internal names.
      this.SharedDimensionsTree.Sort();

      this.SetSelectedNodeFromCube();
    }

    /// <summary>
    /// Reselects the node whose Tag is the same object as selectedDimension. If none matches, as on
    /// first load or after a delete, and the tree is not empty, the first node is selected and
    /// AfterSelect is run by hand. If the tree is empty, the labels keep their previous text.
    /// </summary>
    private void SetSelectedNodeFromCube()
    {
      foreach (TreeNode node in this.SharedDimensionsTree.Nodes)
      {
        if (node.Tag == this.selectedDimension)
        {
          this.SharedDimensionsTree.SelectedNode = node;
          break;
        }
      }

      if (this.SharedDimensionsTree.SelectedNode == null
        && this.SharedDimensionsTree.Nodes.Count > 0)
      {
        this.SharedDimensionsTree.SelectedNode = this.SharedDimensionsTree.Nodes[0];
        this.SharedDimensionsTree_AfterSelect(this.SharedDimensionsTree.SelectedNode,
          new TreeViewEventArgs(this.SharedDimensionsTree.SelectedNode));
      }
    }

    /// <summary>
    /// Joins the names of visible attributes, then the names of all hierarchies (hierarchies have
    /// no Visible filter), and trims the trailing separator. Example: visible A, hidden B, visible
    /// C and hierarchy H give "A, C, H, ", which is trimmed to "A, C, H". Empty inputs give an
    /// empty string.
    /// </summary>
    private string SummarizeAttributes(bool displayName, List<ExtensionAttribute> attributes,
      List<ExtensionHierarchy> hierarchies)
    {
      string output = "";
      foreach (ExtensionAttribute attrib in attributes)
      {
        if (attrib.Visible)
        {
          if (displayName)
          {
            output = output + attrib.DisplayName;
          }
          else
          {
            output = output + attrib.Name;
          }
          output = output + ", ";
        }
      }

      foreach (ExtensionHierarchy hierarchy in hierarchies)
      {
        if (displayName)
        {
          output = output + hierarchy.DisplayName;
        }
        else
        {
          output = output + hierarchy.Name;
        }
        output = output + ", ";
      }

      if (output.EndsWith(", "))
      {
        output = output.Substring(0, output.Length - 2);
      }

      return output;
    }

    /// <summary>
    /// Collects the distinct business area names, in first-seen order, of every cube that holds a
    /// dimension whose SharedDimension has the same Name. The match is by name, not by reference.
    /// </summary>
    private string CreateDimensionBusinessAreaInfo(ExtensionSharedDimension sharedDimension)
    {
      string output = "";
      List<string> processed = new List<string>();

      foreach (ExtensionCube cube in SDEModelRepository.Instance.Cubes)
      {
        foreach (ExtensionCubeDimension dimension in cube.Dimensions)
        {
          if (dimension.SharedDimension.Name == sharedDimension.Name && !processed.Contains(cube.BusinessArea.Name))
          {
            processed.Add(cube.BusinessArea.Name);
          }
        }
      }

      foreach (string s in processed)
      {
        output += s;

        // No comma is added after the last list entry. The list holds only distinct names, so only
        // the final one goes without a separator: [X, Y] gives "X, Y".
        if (s != processed[processed.Count - 1])
        {
          output += ", ";
        }
      }

      return output;
    }

    /// <summary>
    /// Adds one "cube: role" pair for each matching cube dimension, without removing duplicates. A
    /// cube that uses the dimension in two roles therefore appears twice, for example "Cube1:
    /// RoleA, Cube1: RoleB".
    /// </summary>
    private string CreateCubeRoleInfo(ExtensionSharedDimension sharedDimension, bool displayName)
    {
      string output = "";
      foreach (ExtensionCube cube in SDEModelRepository.Instance.Cubes)
      {
        foreach (ExtensionCubeDimension dimension in cube.Dimensions)
        {
          if (dimension.SharedDimension.Name == sharedDimension.Name)
          {
            if (output != "")
            {
              output += ", ";
            }

            output += displayName ? cube.DisplayName : cube.Name;
            output += ": ";
            output += displayName ? dimension.DisplayName : dimension.Name;
          }
        }
      }
      return output;
    }

    /// <summary>
    /// Unlike SummarizeAttributes, this ignores Visible and skips only attributes with key usage.
    /// It also adds each separator before an item instead of trimming afterwards. When nothing
    /// remains it returns a translated placeholder in parentheses, so a new user-created dimension
    /// holding only its generated KEY attribute reads as having no custom attributes.
    /// </summary>
    private string SummarizeExtensionAttributes(bool displayName, List<ExtensionAttribute> attributes,
      List<ExtensionHierarchy> hierarchies)
    {
      string output = "";
      foreach (ExtensionAttribute attrib in attributes)
      {
        if (attrib.UsageType != UsageType.Key)
        {
          if (output != "")
          {
            output += ", ";
          }

          output += displayName ? attrib.DisplayName : attrib.Name;
        }
      }

      foreach (ExtensionHierarchy hierarchy in hierarchies)
      {
        if (output != "")
        {
          output += ", ";
        }

        output += displayName ? hierarchy.DisplayName : hierarchy.Name;
      }

      if (output == "")
      {
        output = "(" + Translator.TranslateUI("noCustomAttributesDefined") + ")";
      }

      return output;
    }

    /// <summary>
    /// Fills every detail label for the node's dimension and stores that dimension in
    /// selectedDimension. It is also called directly with a null sender after dialogs close, so it
    /// reads only e.Node. Each LinkLabel's Tag is set to the dimension so its click handler knows
    /// which dimension to open.
    /// </summary>
    private void SharedDimensionsTree_AfterSelect(object sender, TreeViewEventArgs e)
    {
      ExtensionSharedDimension dimension = e.Node != null ? (ExtensionSharedDimension)e.Node.Tag : null;

      if (dimension != null)
      {
        this.selectedDimension = dimension;

        // Only user-created dimensions can be deleted from the toolbar.
        if (dimension.DimensionOrigin == ExtensionOrigin.UserCreated)
        {
          this.removeDimensionToolStripButton.Enabled = true;
        }
        else
        {
          this.removeDimensionToolStripButton.Enabled = false;
        }

        if (this.toolStripButton1.Checked)
        {
          this.titleLabel.Text = dimension.DisplayName;
        }
        else
        {
          this.titleLabel.Text = dimension.Name;
        }
        this.businessAreaTextLabel.Text = this.CreateDimensionBusinessAreaInfo(dimension);
        this.cubesAndRolesTextLabel.Text = this.CreateCubeRoleInfo(dimension, toolStripButton1.Checked);
        this.cubesAndRolesTextLabel.Tag = dimension;

        if (dimension.DimensionOrigin == ExtensionOrigin.UserCreated)
        {
          this.usagetypeText.Text = Translator.TranslateUI("summaryDimensionTypeUserCreated");
        }
        else
        {
          this.usagetypeText.Text = Translator.TranslateUI("summaryDimensionTypeAutoCreated");
        }

        if (this.toolStripButton1.Checked)
        {
          this.defaultAttributesTextLabel.Text = this.SummarizeAttributes(true, dimension.Attributes,
            dimension.Hierarchies);
          this.defaultAttributesTextLabel.Tag = dimension;

          // When the key table is not extendable, the link shows a fixed notice and is disabled
          // further down, so its click handler cannot open the edit dialog.
          if (dimension.KeyAttributeTable.IsExtendable == false)
          {
            this.userDefinedAttributesTextLabel.Text = Translator.TranslateUI("notPossibleToSpecifyAttributes");
          }
          else
          {
            this.userDefinedAttributesTextLabel.Text =
              this.SummarizeExtensionAttributes(true, dimension.SelectedExtensionAttributes,
              dimension.SelectedExtensionHierarchies);
          }
        }
        else
        {
          this.defaultAttributesTextLabel.Text = this.SummarizeAttributes(false, dimension.Attributes,
            dimension.Hierarchies);
          this.defaultAttributesTextLabel.Tag = dimension;

          if (dimension.KeyAttributeTable.IsExtendable == false)
          {
            this.userDefinedAttributesTextLabel.Text = Translator.TranslateUI("notPossibleToSpecifyAttributes");
          }
          else
          {
            this.userDefinedAttributesTextLabel.Text =
              this.SummarizeExtensionAttributes(false, dimension.SelectedExtensionAttributes,
              dimension.SelectedExtensionHierarchies);
          }
        }
        this.userDefinedAttributesTextLabel.Tag = dimension;
        this.userDefinedAttributesTextLabel.Enabled = dimension.KeyAttributeTable.IsExtendable;
        this.AXSharedCheckbox.Tag = dimension;
        this.AXSharedCheckbox.Checked = dimension.AXSharedDimension;
      }
      else
      {
        removeDimensionToolStripButton.Enabled = false;
      }
    }

    /// <summary>
    /// The second argument is true for user-created dimensions. On OK, only the labels are
    /// refreshed, by re-running AfterSelect for the current node. The tree is not rebuilt, so node
    /// text, fonts and order stay as they were.
    /// </summary>
    private void userDefinedAttributesTextLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
    {
      ExtensionSharedDimension selectedDimension = (ExtensionSharedDimension)((LinkLabel)sender).Tag;

      CustomDimensionForm dialog = new CustomDimensionForm(selectedDimension,
        (selectedDimension.DimensionOrigin == ExtensionOrigin.UserCreated), this.toolStripButton2.Checked);

      if (dialog.ShowDialog() == DialogResult.OK)
      {
        SharedDimensionsTree_AfterSelect(null, new TreeViewEventArgs(SharedDimensionsTree.SelectedNode));
      }

      dialog.Close();
      dialog.Dispose();
    }

    #region ITabPage Members

    /// <summary>
    /// Besides the captions, it writes the parent control's Text, so the control must already have
    /// a parent when this is called.
    /// </summary>
    public void InitializeUI()
    {
			this.usageLabel.Text = Translator.TranslateUI("extensionDimensionTypeHeading");
			this.businessAreasLabel.Text = Translator.TranslateUI("extensionBusinessAreaHeading");
			this.cubesAndRolesLabel.Text = Translator.TranslateUI("extensionCubesRolesHeading");
			this.defaultAttributesLabel.Text = Translator.TranslateUI("extensionDefaultAttributesHeading");
			this.userDefinedAttribLabel.Text = Translator.TranslateUI("extensionUserDefinedAttributesHeading");
      this.AXSharedLabel.Text = Translator.TranslateUI("AXVirtualCompanyLabel");
			this.toolStripButton1.Text = Translator.TranslateUI("showMetaDataDisplayName");
			this.toolStripButton2.Text = Translator.TranslateUI("showCubeDatabaseName");
			this.newDimensionToolStripButton.Text = Translator.TranslateUI("addDimension");
			this.removeDimensionToolStripButton.Text = Translator.TranslateUI("deleteDimension");
      this.AXSharedCheckbox.Text = Translator.TranslateUI("AXDimensionSharedCheckbox");

			this.Parent.Text = Translator.TranslateUI("advDimensionHeader");
    }

    public bool ValidatePage()
    {
      return true;
    }

    public void InitializeData()
    {
      LoadDimensions();
    }

    /// <summary>
    /// The buttons are not set to CheckOnClick, so Checked changes only here. A click on the button
    /// that is already checked does nothing, which keeps one of the pair always checked. The tree
    /// is then rebuilt so node text and order follow the new choice.
    /// </summary>
    private void toolStripButton2_Click(object sender, EventArgs e)
    {
      if (!this.toolStripButton2.Checked)
      {
        this.toolStripButton2.Checked = true;
        this.toolStripButton1.Checked = false;
        LoadDimensions();
      }
    }

    private void toolStripButton1_Click(object sender, EventArgs e)
    {
      if (this.toolStripButton1.Checked == false)
      {
        this.toolStripButton1.Checked = true;
        this.toolStripButton2.Checked = false;
        this.LoadDimensions();
      }
    }

    /// <summary>
    /// Always returns an empty list.
    /// </summary>
    public List<Pages.UIMessaging.UIMessage> GenerateUIMessages()
    {
      List<Pages.UIMessaging.UIMessage> messages = new List<Pages.UIMessaging.UIMessage>();

      return messages;
    }

    #endregion

    /// <summary>
    /// Runs in two modal steps. AddDimensionForm collects the names and either a regular source or
    /// a time choice, then CustomDimensionForm edits the new dimension. The dimension joins
    /// SharedDimensions only when the second dialog returns OK; the tree is reloaded in either
    /// case.
    /// </summary>
    private void newDimensionToolStripButton_Click(object sender, EventArgs e)
    {
      AddDimensionForm newDlg = new AddDimensionForm();

      if (newDlg.ShowDialog() == DialogResult.OK)
      {
        ExtensionSharedDimension newDimension = ExtensionSharedDimension.CreateInstance();
        newDimension.DimensionOrigin = ExtensionOrigin.UserCreated;
        newDimension.Name = newDlg.SelectedName;
        newDimension.DisplayName = newDlg.SelectedDisplayName;
        newDimension.InternalName = "";
        if (newDlg.isRegularDimension())
        {
          newDimension.DimensionType = BIADimensionType.Regular;
          newDimension.Attributes = new List<ExtensionAttribute>();
          // A regular dimension is given every registered business area.
          newDimension.BusinessAreas = BusinessAreasRegistry.Instance.BusinessAreas;

          // The key table is marked extendable and user-created. This gives the new node the empty
          // image and keeps its user-defined attributes link enabled.
          ExtensionTable newTable = new ExtensionTable();
          newTable.DataSource = newDlg.SelectedDataSource;
          newTable.DSVTable = null;
          newTable.ErpSourceTable = newDlg.SelectedErpTable;
          newTable.LogicalName = "";
          newTable.IsExtendable = true;
          newTable.TableState = ExternalTableState.Internal;
          newTable.Type = ExtensionType.Extended;
                              
          newTable.Origin = ExtensionOrigin.UserCreated;

          // The generated key attribute is hidden and has key usage, so
          // SummarizeExtensionAttributes leaves it out of the label. Its name is the dimension
          // name plus " KEY", for example "Region KEY".
          ExtensionAttribute newAttribute = new ExtensionAttribute();
          newAttribute.DisplayName = newDimension.Name + " KEY";
          newAttribute.Name = newDimension.Name + " KEY";
          newAttribute.UsageType = UsageType.Key;
          newAttribute.ExtensionDimension = newDimension;
          newAttribute.SpecificExtensionTable = newTable;
          newAttribute.Table = newTable.ErpSourceTable;
          newAttribute.Visible = false;
                    
          // Adds one ExtensionColumn for each pair of selected key columns that share a name. When
          // all names are distinct, this gives one column per selected key column, in selection
          // order.
          foreach (ErpColumn keycolumn in newDlg.SelectedKeyColumns)
          {
            foreach (ErpColumn column in newDlg.SelectedKeyColumns)
            {
              if (column.Name == keycolumn.Name)
              {
                ExtensionColumn newColumn = new ExtensionColumn();
                newColumn.ErpColumn = column;
                newColumn.Name = null;
                newAttribute.Columns.Add(newColumn);
              }
            }
          }

          // Stored among the selected extension attributes, not in Attributes, so it travels with
          // the dimension's user-defined attributes.
          newDimension.SelectedExtensionAttributes.Add(newAttribute);
        }
        else
        {
          // A time dimension takes its Attributes, Hierarchies and BusinessAreas from the first
          // auto-created time dimension that GetStandardSharedTimeDimension finds.
          ExtensionSharedDimension standardTime = GetStandardSharedTimeDimension();

          newDimension.DimensionType = BIADimensionType.Time;
          newDimension.Attributes = standardTime.Attributes;
          newDimension.Hierarchies = standardTime.Hierarchies;
          newDimension.BusinessAreas = standardTime.BusinessAreas;
        }

          CustomDimensionForm dlg = new CustomDimensionForm(
            newDimension,
            true, this.toolStripButton2.Checked);

          if (dlg.ShowDialog() == DialogResult.OK)
          {
            SDEModelRepository.Instance.SharedDimensions.Add(newDimension);

            // This refresh is for the node that was selected before the addition. LoadDimensions
            // then rebuilds the tree including the new node, and reselects selectedDimension,
            // which still holds the earlier dimension rather than the new one.
            SharedDimensionsTree_AfterSelect(null, new TreeViewEventArgs(SharedDimensionsTree.SelectedNode));
          }
          this.LoadDimensions();
          
          dlg.Close();
          dlg.Dispose();
      }
      newDlg.Dispose();
    }

    /// <summary>
    /// Returns the first shared dimension that is both auto-created and of time type, or null when
    /// there is none.
    /// </summary>
    private ExtensionSharedDimension GetStandardSharedTimeDimension()
    {
      ExtensionSharedDimension result = null;
     
      foreach (ExtensionSharedDimension dimension in SDEModelRepository.Instance.SharedDimensions)
      {
        if (dimension.DimensionOrigin == ExtensionOrigin.AutoCreated
          && dimension.DimensionType == BIADimensionType.Time)
        {
          result = dimension;
          break;
        }
      }

      return result;
    }

    /// <summary>
    /// Deletes only user-created dimensions, after a yes/no confirmation; any other dimension is
    /// ignored without a message. This matters for the Delete-key path, which does not go through
    /// the toolbar button's enabled state. The dimension is removed from SharedDimensions and then
    /// from each cube.
    /// </summary>
    private void DeleteExtensionDimension()
    {
      if (SharedDimensionsTree.SelectedNode == null)
      {
        return;
      }

      ExtensionSharedDimension dlg = (ExtensionSharedDimension)SharedDimensionsTree.SelectedNode.Tag;
            
      if (dlg.DimensionOrigin == ExtensionOrigin.UserCreated)
      {
        if (MessageBox.Show(Translator.TranslateUI("confirmDeleteExtensionDimension"),
          Translator.TranslateUI("confirmDeleteExtensionDimensionHeader"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
        {
          SDEModelRepository.Instance.SharedDimensions.Remove(dlg);

          foreach (ExtensionCube extCube in SDEModelRepository.Instance.Cubes)
          {
            // Each cube loses at most one cube dimension: the first one whose shared dimension is
            // user-created and has the same Name. The break ends the scan right after RemoveAt, so
            // the shifted indexes are never used.
            for (int i = 0; i < extCube.Dimensions.Count; i++)
            {
              if (extCube.Dimensions[i].SharedDimension.DimensionOrigin == ExtensionOrigin.UserCreated &&
                extCube.Dimensions[i].SharedDimension.Name == dlg.Name)
              {
                extCube.Dimensions.RemoveAt(i);
                break;
              }
            }
          }

          // selectedDimension still refers to the removed object, so no node matches it, and the
          // first node is selected when the tree is not empty.
          LoadDimensions();
        }
      }
    }

    private void removeDimensionToolStripButton_Click(object sender, EventArgs e)
    {
      DeleteExtensionDimension();
    }

    /// <summary>
    /// The Delete key on the tree runs the same deletion as the toolbar button.
    /// </summary>
    private void SharedDimensionsTree_KeyUp(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Delete)
      {
        DeleteExtensionDimension();
      }
    }

    /// <summary>
    /// Builds a two-column name/source summary of the visible default attributes, then the
    /// hierarchies, for the dimension in the label's Tag, and shows it in a modal DialogForm. The
    /// source is the first key's table and column as "table.column". When the table name contains
    /// $, only the part after the last $ is kept, so "ab$Customer" becomes "Customer". A first key
    /// without a column shows a translated derived-attribute text, an attribute with no keys gets
    /// only a name cell, and hierarchy rows carry a name only.
    /// </summary>
    private void defaultAttributesTextLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
    {
      Summary summary = new Summary(2);
      summary.Title = Translator.TranslateUI("extensionDefaultAttributesHeading");

      SummaryRow headingRow = new SummaryRow(2);
      headingRow.AddText(Translator.TranslateUI("attribCtrlNameLabel"));
      headingRow.AddText(Translator.TranslateUI("attribCtrlSourceLabel"));
      summary.Heading = headingRow;

      ExtensionSharedDimension dimension = (ExtensionSharedDimension)this.defaultAttributesTextLabel.Tag;

      if (dimension != null)
      {
        foreach (ExtensionAttribute attrib in dimension.Attributes)
        {
          if (attrib.Visible)
          {
            SummaryRow newRow = summary.AddRow();
            if (this.toolStripButton1.Checked)
            {
              newRow.AddText(attrib.DisplayName);
              if (attrib.Keys.Count > 0)
              {
                if (attrib.Keys[0].Column != null)
                {
                  string tableName = attrib.Keys[0].Table != null ? attrib.Keys[0].Table.Name : attrib.Keys[0].TableName;
                  if (tableName.Contains("$"))
                  {
                    tableName = tableName.Substring(tableName.LastIndexOf("$") + 1);
                  }
                  newRow.AddText(string.Format("{0}.{1}",
                    attrib.Keys[0].Table != null ? tableName : "[" + attrib.Keys[0].TableName + "]",
                    attrib.Keys[0].Column != null ? attrib.Keys[0].Column.Name : attrib.Keys[0].ColumnName));
                }
                else
                  newRow.AddText(Translator.TranslateUI("derivedAttribute"));
              }
            }
            else
            {
              newRow.AddText(attrib.Name);
              if (attrib.Keys.Count > 0)
              {
                if (attrib.Keys[0].Column != null)
                {

                  string tableName = attrib.Keys[0].Table != null ? attrib.Keys[0].Table.Name : attrib.Keys[0].TableName;
                  if (tableName.Contains("$"))
                  {
                    tableName = tableName.Substring(tableName.LastIndexOf("$") + 1);
                  }
                  newRow.AddText(string.Format("{0}.{1}",
                    attrib.Keys[0].Table != null ? tableName : "[" + tableName + "]",
                    attrib.Keys[0].Column != null ? attrib.Keys[0].Column.Name : attrib.Keys[0].ColumnName));
                }
                else
                  newRow.AddText(Translator.TranslateUI("derivedAttribute"));
              }
            }
          }
        }

        foreach (ExtensionHierarchy hierarchy in dimension.Hierarchies)
        {
          SummaryRow newRow = summary.AddRow();
          if (this.toolStripButton1.Checked)
          {
            newRow.AddText(hierarchy.DisplayName);
          }
          else
          {
            newRow.AddText(hierarchy.Name);
          }
        }

        string title = Translator.TranslateUI("extensionDefaultAttributesHeading");

        DialogForm form = new DialogForm(summary, title);

        form.ShowDialog();
        form.Dispose();
      }
    }

    /// <summary>
    /// Lists each cube and role that uses the dimension in the label's Tag, matching by Name as
    /// CreateCubeRoleInfo does, in a two-column summary. The dialog opens even when no row matches.
    /// </summary>
    private void cubesAndRolesTextLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
    {
      Summary summary = new Summary(2);
      summary.Title = Translator.TranslateUI("extensionCubesRolesHeading");

      SummaryRow headingRow = new SummaryRow(2);
      headingRow.AddText(Translator.TranslateUI("dialogCubeUsageName"));
      headingRow.AddText(Translator.TranslateUI("dialogCubeUsageSource"));
      summary.Heading = headingRow;

      ExtensionSharedDimension dimension = (ExtensionSharedDimension)this.cubesAndRolesTextLabel.Tag;

      foreach (ExtensionCube cube in SDEModelRepository.Instance.Cubes)
      {
        foreach (ExtensionCubeDimension cubeDimension in cube.Dimensions)
        {
          if (cubeDimension.SharedDimension.Name == dimension.Name)
          {
            SummaryRow newRow = summary.AddRow();
            if (this.toolStripButton1.Checked == true)
            {
              newRow.AddText(cube.DisplayName);
              newRow.AddText(cubeDimension.DisplayName);
            }
            else
            {
              newRow.AddText(cube.Name);
              newRow.AddText(cubeDimension.Name);
            }
          }
        }
      }

      string title = Translator.TranslateUI("extensionCubesRolesHeading");

      DialogForm form = new DialogForm(summary, title);

      form.ShowDialog();
      form.Dispose();
    }

    /// <summary>
    /// Selects the node under the pointer for any mouse button, so a right-click also moves the
    /// selection. Clicking empty space gives a null node and clears the selection.
    /// </summary>
    private void SharedDimensionsTree_MouseDown(object sender, MouseEventArgs e)
    {
      SharedDimensionsTree.SelectedNode = SharedDimensionsTree.GetNodeAt(e.Location);
    }

    private void toolStripButton5_Click(object sender, EventArgs e)
    {
      InteractiveContentHelper.OpenInteractiveUrl(InteractiveContentHelper.DIMENSIONVIDEO);
    }

    /// <summary>
    /// Handles MouseClick only, so the dimension is updated only when the box is clicked with the
    /// mouse.
    /// </summary>
    private void sharedCheckbox_MouseClick(object sender, MouseEventArgs e)
    {
      ExtensionSharedDimension dimension = AXSharedCheckbox.Tag as ExtensionSharedDimension;
      if (dimension != null)
      {
        dimension.AXSharedDimension = AXSharedCheckbox.Checked;
      }
    }

    /// <summary>
    /// A double-click opens the edit dialog only for nodes with the empty image, meaning an
    /// extendable key table or a user-created dimension; padlocked nodes do nothing. On OK, only
    /// the labels are refreshed.
    /// </summary>
    private void SharedDimensionsTree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
    {
      ExtensionSharedDimension dimension = (ExtensionSharedDimension)e.Node.Tag;

      if (dimension.KeyAttributeTable.IsExtendable || dimension.DimensionOrigin == ExtensionOrigin.UserCreated)
      {

        CustomDimensionForm dialog = new CustomDimensionForm(dimension,
           (dimension.DimensionOrigin == ExtensionOrigin.UserCreated), this.toolStripButton2.Checked);
           
        if (dialog.ShowDialog() == DialogResult.OK)
        {
          SharedDimensionsTree_AfterSelect(null, new TreeViewEventArgs(SharedDimensionsTree.SelectedNode));
        }

        dialog.Close();
        dialog.Dispose();
      }
    }

    #region Component Designer generated code

    /// <summary>
    /// The designer container disposed here owns treeImageList.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
          components.Dispose();
      }

      base.Dispose(disposing);

      if (disposing)
      {
        if (this.boldNodeFont != null)
          this.boldNodeFont.Dispose();
        if (this.regularNodeFont != null)
          this.regularNodeFont.Dispose();
      }
    }

    /// <summary>
    /// The right panel stacks top-docked labels. The control added last docks topmost, so
    /// titleLabel sits at the top and the checkbox and its label are placed by fixed position. The
    /// toolbar docks at the bottom, and toolStripButton1 starts checked, so display names are the
    /// default.
    /// </summary>
    private void InitializeComponent()
    {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DimensionExtensionControl));
            this.DimensionExtensionSplitter = new System.Windows.Forms.SplitContainer();
            this.SharedDimensionsTree = new System.Windows.Forms.TreeView();
            this.treeImageList = new System.Windows.Forms.ImageList(this.components);
            this.AXSharedCheckbox = new System.Windows.Forms.CheckBox();
            this.AXSharedLabel = new System.Windows.Forms.Label();
            this.userDefinedAttributesTextLabel = new System.Windows.Forms.LinkLabel();
            this.userDefinedAttribLabel = new System.Windows.Forms.Label();
            this.defaultAttributesTextLabel = new System.Windows.Forms.LinkLabel();
            this.defaultAttributesLabel = new System.Windows.Forms.Label();
            this.cubesAndRolesTextLabel = new System.Windows.Forms.LinkLabel();
            this.cubesAndRolesLabel = new System.Windows.Forms.Label();
            this.businessAreaTextLabel = new System.Windows.Forms.Label();
            this.businessAreasLabel = new System.Windows.Forms.Label();
            this.usagetypeText = new System.Windows.Forms.Label();
            this.usageLabel = new System.Windows.Forms.Label();
            this.titleLabel = new System.Windows.Forms.Label();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.newDimensionToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.removeDimensionToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton5 = new System.Windows.Forms.ToolStripButton();
            ((System.ComponentModel.ISupportInitialize)(this.DimensionExtensionSplitter)).BeginInit();
            this.DimensionExtensionSplitter.Panel1.SuspendLayout();
            this.DimensionExtensionSplitter.Panel2.SuspendLayout();
            this.DimensionExtensionSplitter.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // DimensionExtensionSplitter
            // 
            this.DimensionExtensionSplitter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DimensionExtensionSplitter.Location = new System.Drawing.Point(10, 10);
            this.DimensionExtensionSplitter.Name = "DimensionExtensionSplitter";
            // 
            // DimensionExtensionSplitter.Panel1
            // 
            this.DimensionExtensionSplitter.Panel1.Controls.Add(this.SharedDimensionsTree);
            // 
            // DimensionExtensionSplitter.Panel2
            // 
            this.DimensionExtensionSplitter.Panel2.BackColor = System.Drawing.Color.White;
            this.DimensionExtensionSplitter.Panel2.Controls.Add(this.AXSharedCheckbox);
            this.DimensionExtensionSplitter.Panel2.Controls.Add(this.AXSharedLabel);
            this.DimensionExtensionSplitter.Panel2.Controls.Add(this.userDefinedAttributesTextLabel);
            this.DimensionExtensionSplitter.Panel2.Controls.Add(this.userDefinedAttribLabel);
            this.DimensionExtensionSplitter.Panel2.Controls.Add(this.defaultAttributesTextLabel);
            this.DimensionExtensionSplitter.Panel2.Controls.Add(this.defaultAttributesLabel);
            this.DimensionExtensionSplitter.Panel2.Controls.Add(this.cubesAndRolesTextLabel);
            this.DimensionExtensionSplitter.Panel2.Controls.Add(this.cubesAndRolesLabel);
            this.DimensionExtensionSplitter.Panel2.Controls.Add(this.businessAreaTextLabel);
            this.DimensionExtensionSplitter.Panel2.Controls.Add(this.businessAreasLabel);
            this.DimensionExtensionSplitter.Panel2.Controls.Add(this.usagetypeText);
            this.DimensionExtensionSplitter.Panel2.Controls.Add(this.usageLabel);
            this.DimensionExtensionSplitter.Panel2.Controls.Add(this.titleLabel);
            this.DimensionExtensionSplitter.Panel2.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.DimensionExtensionSplitter.Size = new System.Drawing.Size(615, 300);
            this.DimensionExtensionSplitter.SplitterDistance = 204;
            this.DimensionExtensionSplitter.TabIndex = 0;
            // 
            // SharedDimensionsTree
            // 
            this.SharedDimensionsTree.BackColor = System.Drawing.Color.White;
            this.SharedDimensionsTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SharedDimensionsTree.FullRowSelect = true;
            this.SharedDimensionsTree.ImageIndex = 0;
            this.SharedDimensionsTree.ImageList = this.treeImageList;
            this.SharedDimensionsTree.Location = new System.Drawing.Point(0, 0);
            this.SharedDimensionsTree.Name = "SharedDimensionsTree";
            this.SharedDimensionsTree.SelectedImageIndex = 0;
            this.SharedDimensionsTree.ShowPlusMinus = false;
            this.SharedDimensionsTree.ShowRootLines = false;
            this.SharedDimensionsTree.Size = new System.Drawing.Size(204, 300);
            this.SharedDimensionsTree.TabIndex = 0;
            this.SharedDimensionsTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.SharedDimensionsTree_AfterSelect);
            this.SharedDimensionsTree.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.SharedDimensionsTree_NodeMouseDoubleClick);
            this.SharedDimensionsTree.KeyUp += new System.Windows.Forms.KeyEventHandler(this.SharedDimensionsTree_KeyUp);
            this.SharedDimensionsTree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SharedDimensionsTree_MouseDown);
            // 
            // treeImageList
            // 
            this.treeImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("treeImageList.ImageStream")));
            this.treeImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.treeImageList.Images.SetKeyName(0, "padlock_gray_10_10.png");
            this.treeImageList.Images.SetKeyName(1, "10_10_empty.png");
            // 
            // AXSharedCheckbox
            // 
            this.AXSharedCheckbox.AutoSize = true;
            this.AXSharedCheckbox.Enabled = false;
            this.AXSharedCheckbox.Location = new System.Drawing.Point(225, 60);
            this.AXSharedCheckbox.Name = "AXSharedCheckbox";
            this.AXSharedCheckbox.Size = new System.Drawing.Size(120, 17);
            this.AXSharedCheckbox.TabIndex = 12;
            this.AXSharedCheckbox.Text = "Dimension is shared";
            this.AXSharedCheckbox.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.AXSharedCheckbox.UseVisualStyleBackColor = true;
            this.AXSharedCheckbox.Visible = false;
            this.AXSharedCheckbox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.sharedCheckbox_MouseClick);
            // 
            // AXSharedLabel
            // 
            this.AXSharedLabel.Enabled = false;
            this.AXSharedLabel.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold);
            this.AXSharedLabel.Location = new System.Drawing.Point(222, 38);
            this.AXSharedLabel.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.AXSharedLabel.Name = "AXSharedLabel";
            this.AXSharedLabel.Size = new System.Drawing.Size(185, 25);
            this.AXSharedLabel.TabIndex = 11;
            this.AXSharedLabel.Text = "Virtual company";
            this.AXSharedLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.AXSharedLabel.Visible = false;
            // 
            // userDefinedAttributesTextLabel
            // 
            this.userDefinedAttributesTextLabel.AutoEllipsis = true;
            this.userDefinedAttributesTextLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.userDefinedAttributesTextLabel.Location = new System.Drawing.Point(5, 257);
            this.userDefinedAttributesTextLabel.Name = "userDefinedAttributesTextLabel";
            this.userDefinedAttributesTextLabel.Size = new System.Drawing.Size(402, 13);
            this.userDefinedAttributesTextLabel.TabIndex = 8;
            this.userDefinedAttributesTextLabel.TabStop = true;
            this.userDefinedAttributesTextLabel.Text = "user defined attributes text";
            this.userDefinedAttributesTextLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.userDefinedAttributesTextLabel_LinkClicked);
            // 
            // userDefinedAttribLabel
            // 
            this.userDefinedAttribLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.userDefinedAttribLabel.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold);
            this.userDefinedAttribLabel.Location = new System.Drawing.Point(5, 221);
            this.userDefinedAttribLabel.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.userDefinedAttribLabel.Name = "userDefinedAttribLabel";
            this.userDefinedAttribLabel.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.userDefinedAttribLabel.Size = new System.Drawing.Size(402, 36);
            this.userDefinedAttribLabel.TabIndex = 4;
            this.userDefinedAttribLabel.Text = "user defined attributes";
            this.userDefinedAttribLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // defaultAttributesTextLabel
            // 
            this.defaultAttributesTextLabel.AutoEllipsis = true;
            this.defaultAttributesTextLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.defaultAttributesTextLabel.Location = new System.Drawing.Point(5, 208);
            this.defaultAttributesTextLabel.Name = "defaultAttributesTextLabel";
            this.defaultAttributesTextLabel.Size = new System.Drawing.Size(402, 13);
            this.defaultAttributesTextLabel.TabIndex = 7;
            this.defaultAttributesTextLabel.TabStop = true;
            this.defaultAttributesTextLabel.Text = "default attributes text";
            this.defaultAttributesTextLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.defaultAttributesTextLabel_LinkClicked);
            // 
            // defaultAttributesLabel
            // 
            this.defaultAttributesLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.defaultAttributesLabel.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold);
            this.defaultAttributesLabel.Location = new System.Drawing.Point(5, 172);
            this.defaultAttributesLabel.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.defaultAttributesLabel.Name = "defaultAttributesLabel";
            this.defaultAttributesLabel.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.defaultAttributesLabel.Size = new System.Drawing.Size(402, 36);
            this.defaultAttributesLabel.TabIndex = 3;
            this.defaultAttributesLabel.Text = "default attributes";
            this.defaultAttributesLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cubesAndRolesTextLabel
            // 
            this.cubesAndRolesTextLabel.AutoEllipsis = true;
            this.cubesAndRolesTextLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.cubesAndRolesTextLabel.Location = new System.Drawing.Point(5, 159);
            this.cubesAndRolesTextLabel.Name = "cubesAndRolesTextLabel";
            this.cubesAndRolesTextLabel.Size = new System.Drawing.Size(402, 13);
            this.cubesAndRolesTextLabel.TabIndex = 6;
            this.cubesAndRolesTextLabel.TabStop = true;
            this.cubesAndRolesTextLabel.Text = "cubes and roles text";
            this.cubesAndRolesTextLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.cubesAndRolesTextLabel_LinkClicked);
            // 
            // cubesAndRolesLabel
            // 
            this.cubesAndRolesLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.cubesAndRolesLabel.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold);
            this.cubesAndRolesLabel.Location = new System.Drawing.Point(5, 123);
            this.cubesAndRolesLabel.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.cubesAndRolesLabel.Name = "cubesAndRolesLabel";
            this.cubesAndRolesLabel.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.cubesAndRolesLabel.Size = new System.Drawing.Size(402, 36);
            this.cubesAndRolesLabel.TabIndex = 2;
            this.cubesAndRolesLabel.Text = "cubes and roles";
            this.cubesAndRolesLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // businessAreaTextLabel
            // 
            this.businessAreaTextLabel.AutoEllipsis = true;
            this.businessAreaTextLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.businessAreaTextLabel.Location = new System.Drawing.Point(5, 110);
            this.businessAreaTextLabel.Name = "businessAreaTextLabel";
            this.businessAreaTextLabel.Size = new System.Drawing.Size(402, 13);
            this.businessAreaTextLabel.TabIndex = 5;
            this.businessAreaTextLabel.Text = "businessareas text";
            // 
            // businessAreasLabel
            // 
            this.businessAreasLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.businessAreasLabel.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold);
            this.businessAreasLabel.Location = new System.Drawing.Point(5, 74);
            this.businessAreasLabel.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.businessAreasLabel.Name = "businessAreasLabel";
            this.businessAreasLabel.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.businessAreasLabel.Size = new System.Drawing.Size(402, 36);
            this.businessAreasLabel.TabIndex = 1;
            this.businessAreasLabel.Text = "businessareas";
            this.businessAreasLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // usagetypeText
            // 
            this.usagetypeText.AutoEllipsis = true;
            this.usagetypeText.Dock = System.Windows.Forms.DockStyle.Top;
            this.usagetypeText.Location = new System.Drawing.Point(5, 61);
            this.usagetypeText.Name = "usagetypeText";
            this.usagetypeText.Size = new System.Drawing.Size(402, 13);
            this.usagetypeText.TabIndex = 10;
            this.usagetypeText.Text = "usagetype text";
            // 
            // usageLabel
            // 
            this.usageLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.usageLabel.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold);
            this.usageLabel.Location = new System.Drawing.Point(5, 36);
            this.usageLabel.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.usageLabel.Name = "usageLabel";
            this.usageLabel.Size = new System.Drawing.Size(402, 25);
            this.usageLabel.TabIndex = 9;
            this.usageLabel.Text = "usagetype";
            this.usageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // titleLabel
            // 
            this.titleLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.titleLabel.Font = new System.Drawing.Font("Verdana", 14F);
            this.titleLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.titleLabel.Location = new System.Drawing.Point(5, 0);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(402, 36);
            this.titleLabel.TabIndex = 0;
            this.titleLabel.Text = "title";
            this.titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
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
            this.toolStripSeparator1,
            this.newDimensionToolStripButton,
            this.removeDimensionToolStripButton,
            this.toolStripSeparator2,
            this.toolStripButton5});
            this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolStrip1.Location = new System.Drawing.Point(10, 310);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip1.Size = new System.Drawing.Size(615, 24);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.Checked = true;
            this.toolStripButton1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = global::Accelerator.Properties.Resources.SelectLanguageDisplay;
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
            this.toolStripButton2.Image = global::Accelerator.Properties.Resources.SelectLanguageCube;
            this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new System.Drawing.Size(23, 19);
            this.toolStripButton2.Text = "showCubeDatabaseName";
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 22);
            // 
            // newDimensionToolStripButton
            // 
            this.newDimensionToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.newDimensionToolStripButton.Image = global::Accelerator.Properties.Resources.AddDimension;
            this.newDimensionToolStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.newDimensionToolStripButton.Name = "newDimensionToolStripButton";
            this.newDimensionToolStripButton.Size = new System.Drawing.Size(23, 19);
            this.newDimensionToolStripButton.Text = "addDimension";
            this.newDimensionToolStripButton.Click += new System.EventHandler(this.newDimensionToolStripButton_Click);
            // 
            // removeDimensionToolStripButton
            // 
            this.removeDimensionToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.removeDimensionToolStripButton.Enabled = false;
            this.removeDimensionToolStripButton.Image = global::Accelerator.Properties.Resources.DeleteDimension;
            this.removeDimensionToolStripButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.removeDimensionToolStripButton.Name = "removeDimensionToolStripButton";
            this.removeDimensionToolStripButton.Size = new System.Drawing.Size(23, 19);
            this.removeDimensionToolStripButton.Text = "deleteDimension";
            this.removeDimensionToolStripButton.Click += new System.EventHandler(this.removeDimensionToolStripButton_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 22);
            // 
            // toolStripButton5
            // 
            this.toolStripButton5.BackColor = System.Drawing.Color.White;
            this.toolStripButton5.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.toolStripButton5.Image = global::Accelerator.Properties.Resources.helptv;
            this.toolStripButton5.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButton5.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.toolStripButton5.Name = "toolStripButton5";
            this.toolStripButton5.Size = new System.Drawing.Size(23, 19);
            this.toolStripButton5.Text = "TV";
            this.toolStripButton5.Click += new System.EventHandler(this.toolStripButton5_Click);
            // 
            // DimensionExtensionControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.DimensionExtensionSplitter);
            this.Controls.Add(this.toolStrip1);
            this.Name = "DimensionExtensionControl";
            this.Padding = new System.Windows.Forms.Padding(10, 10, 10, 0);
            this.Size = new System.Drawing.Size(635, 334);
            this.DimensionExtensionSplitter.Panel1.ResumeLayout(false);
            this.DimensionExtensionSplitter.Panel2.ResumeLayout(false);
            this.DimensionExtensionSplitter.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DimensionExtensionSplitter)).EndInit();
            this.DimensionExtensionSplitter.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

    }

    #endregion
  }
}
