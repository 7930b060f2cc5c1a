/*
 * Lists the extra data sources held in the shared model repository as tree nodes, each tagged with
 * its source object, and shows the selected one's type, location and sheets or database in three
 * heading/value label pairs. LoadDataSources rebuilds the tree from the repository and then
 * restores the earlier choice through selectedSource, falling back to the first node. Selecting a
 * node updates selectedSource and the labels. Adding and editing go through a modal dialog that
 * reloads the tree on OK. Deleting removes a source from the repository only when no dimension
 * attribute or cube measure still points at it.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Accelerator.Core.ExtensionModel;
using Accelerator.Registry;
using Accelerator.Pages.UIForms;
using Accelerator.Utilities;
using Accelerator.ERP_Database.Specific;


namespace Accelerator.Pages.Advanced
{
    public partial class DataSourcesExtensionControl : UserControl, IAdvancedPage
    {
        public DataSourcesExtensionControl()
        {
            InitializeComponent();

            this.Font = UIRegistry.MainFont;
            // The help button is checked once, at construction, and stays disabled when the helper
            // reports the video link cannot be opened.
            toolStripButton5.Enabled = InteractiveContentHelper.CanOpenInteractiveUrl(InteractiveContentHelper.DATASOURCESVIDEO);
        }

        /// <summary>
        /// Clears and rebuilds the whole tree on every call, so nodes are never duplicated; add,
        /// edit and delete all end by calling this.
        /// </summary>
        public void LoadDataSources()
        {
            DataSourceTree.Nodes.Clear();
            bool dataSourcesAvailable = false;
            foreach (ExtensionDataSource source in SDEModelRepository.Instance.DataSources)
            {
                dataSourcesAvailable = true;

                var sourceNode = new TreeNode();
                sourceNode.Tag = source;
                sourceNode.Text = source.Name;
                // Index 0 is the Excel image and 1 the database image in treeImageList, so every
                // non-Excel source, such as SQL Server, gets the database icon.
                sourceNode.ImageIndex = source.ErpDatabase is ErpExcelFileDatabase ? 0 : 1;
                sourceNode.SelectedImageIndex = sourceNode.ImageIndex;

                DataSourceTree.Nodes.Add(sourceNode);
            }

            // When the loop never ran, this hides the detail labels and shows only the empty-list
            // message.
            SetSourceAvailableUI(dataSourcesAvailable);
            SetSelectedNodeFromCube();
        }

        private void SetSourceAvailableUI(bool sourcesAvailable)
        {
            this.noDataSourceLabel.Visible = !sourcesAvailable;
            this.label3Value.Visible = sourcesAvailable;
            this.label3Heading.Visible = sourcesAvailable;
            this.label2Value.Visible = sourcesAvailable;
            this.label2Heading.Visible = sourcesAvailable;
            this.label1Value.Visible = sourcesAvailable;
            this.label1Heading.Visible = sourcesAvailable;
            this.titleLabel.Visible = sourcesAvailable;
        }

        /// <summary>
        /// Kept across reloads and matched by reference, so an edited source stays selected after
        /// the tree is rebuilt; it is null until the first selection.
        /// </summary>
        private ExtensionDataSource selectedSource = null;

        private void SetSelectedNodeFromCube()
        {
            foreach (TreeNode node in this.DataSourceTree.Nodes)
            {
                // After a delete, the removed object matches no node, so selection falls through
                // to the first node below.
                if (node.Tag == selectedSource)
                {
                    this.DataSourceTree.SelectedNode = node;
                    break;
                }
            }

            if (DataSourceTree.SelectedNode == null)
            {
                removeDatabaseToolStripButton.Enabled = false;
                if (DataSourceTree.Nodes.Count > 0)
                {

                    this.DataSourceTree.SelectedNode = this.DataSourceTree.Nodes[0];
                    removeDatabaseToolStripButton.Enabled = true;
                    // The handler is called directly with the new node so that selectedSource and
                    // the detail labels follow the fallback selection.
                    this.DataSourceTree_AfterSelect(DataSourceTree.SelectedNode, new TreeViewEventArgs(DataSourceTree.SelectedNode));
                }
            }
            else
            {
                removeDatabaseToolStripButton.Enabled = true;
            }
            
        }

        private void DataSourceTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            ExtensionDataSource source = (ExtensionDataSource)e.Node.Tag;

            if (source == null)
            {
                return;
            }

            // Must be set before the labels are filled, because summarizeSheets reads
            // selectedSource rather than taking the source as an argument.
            selectedSource = source;
            titleLabel.Text = source.Name;

            // The type heading is always shown, while the second and third pairs change meaning by
            // source type.
            label1Heading.Text = Translator.TranslateUI("dataSourceType", new LangContext[1]);
            if (source.ErpDatabase is ErpExcelFileDatabase)
            {
                label1Value.Text = "Microsoft Office Excel";

                label2Heading.Text = Translator.TranslateUI("excelFileName", new LangContext[1]);
                label2Value.Text = ((ErpExcelFileDatabase)source.ErpDatabase).ExcelConnection;

                label3Heading.Text = Translator.TranslateUI("excelSheets", new LangContext[1]);
                label3Value.Text = summarizeSheets();
            }
            else if(source.ErpDatabase is ErpSqlServerDatabase)
            {
                label1Value.Text = "Microsoft SQL Server";

                label2Heading.Text = Translator.TranslateUI("generalServerLabel", new LangContext[1]);
                label2Value.Text = ((ErpSqlServerDatabase)source.ErpDatabase).ServerName;

                label3Heading.Text = Translator.TranslateUI("generalDatabaseLabel", new LangContext[1]);
                label3Value.Text = ((ErpSqlServerDatabase)source.ErpDatabase).DatabaseName;
            }
        }

        /// <summary>
        /// Joins the table names of the selected Excel source; tables "Sales" and "Stock" give
        /// "Sales, Stock, ", trimmed to "Sales, Stock". No tables give an empty string, and
        /// selectedSource must hold an Excel source.
        /// </summary>
        private string summarizeSheets()
        {
            string tableString = "";
            foreach(ErpTable table in ((ErpExcelFileDatabase)this.selectedSource.ErpDatabase).Tables)
            {
                tableString += table.Name + ", ";
            }

            if(tableString.EndsWith(", "))
            {
                tableString = tableString.Substring(0, (tableString.Length - 2));
            }
            return tableString;
        }

        #region IAdvancedPage Members

        public void InitializeUI()
        {
            // Sets the caption of the hosting parent, so the control must already be placed in it.
            this.Parent.Text = Translator.TranslateUI("advDataSourcesHeader", new LangContext[1]);
            noDataSourceLabel.Text = Translator.TranslateUI("noDataSourcesAdded", new LangContext[1]);
            this.newDatabaseToolStripButton.Text = Translator.TranslateUI("addDataSource", new LangContext[1]);
            this.removeDatabaseToolStripButton.Text = Translator.TranslateUI("removeDataSource", new LangContext[1]);
        }

        public bool ValidatePage()
        {
            // The page has nothing to check, so the wizard can always move past it.
            return true;
        }

        public void InitializeData()
        {
            LoadDataSources();
        }

        public List<Pages.UIMessaging.UIMessage> GenerateUIMessages()
        {
            // Returns an empty list rather than null, so callers can iterate it without a check.
            return new List<Pages.UIMessaging.UIMessage>();
        }

        #endregion

        /// <summary>
        /// Reached from both the remove button and the Delete key, and it acts on the selected
        /// node. A source still in use raises an error box and leaves the repository unchanged.
        /// </summary>
        private void DeleteDataSource()
        {
            if (DataSourceTree.SelectedNode != null)
            {
                ExtensionDataSource source = (ExtensionDataSource)DataSourceTree.SelectedNode.Tag;
                if (!AllowDelete(source))
                {
                    string heading = Translator.TranslateUI("error", new LangContext[1]);
                    MessageBox.Show(Translator.TranslateUI("deleteDataSourceInUse", new LangContext[1]), heading, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                SDEModelRepository.Instance.DataSources.Remove(source);
                LoadDataSources();
            }
            
        }

        /// <summary>
        /// Returns true only when no shared dimension attribute and no cube measure uses this
        /// source. Measures are scanned only if the dimensions passed. Each break ends just the
        /// inner loop, but found stays false, so one hit is enough.
        /// </summary>
        private bool AllowDelete(ExtensionDataSource source)
        {
            bool found = true;
            foreach (ExtensionSharedDimension dimension in SDEModelRepository.Instance.SharedDimensions)
            {
                foreach (ExtensionAttribute attribute in dimension.SelectedExtensionAttributes)
                {
                    if (attribute.SpecificExtensionTable.DataSource != null && attribute.SpecificExtensionTable.DataSource == source)
                    {
                        found = false;
                        break;
                    }
                }
            }

            if (found)
            {
                foreach (ExtensionCube cube in SDEModelRepository.Instance.Cubes)
                {
                    foreach (ExtensionSelectedMeasure measure in cube.SelectedExtensionMeasures)
                    {
                        if (measure.SourceTable.DataSource != null && measure.SourceTable.DataSource == source)
                        {
                            found = false;
                            break;
                        }
                    }
                }
            }

            return found;
        }

        private void removeDataSourceToolStripButton_Click(object sender, EventArgs e)
        {
            DeleteDataSource();
        }

        private void DataSourceTree_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                DeleteDataSource();
            }
        }

        /// <summary>
        /// Selects the node under the pointer before any other handling, so a double-click or the
        /// Delete key acts on the clicked node. A click on empty space clears the selection.
        /// </summary>
        private void DataSourceTree_MouseDown(object sender, MouseEventArgs e)
        {
            DataSourceTree.SelectedNode = DataSourceTree.GetNodeAt(e.Location);
        }

        private void newDatabaseToolStripButton_Click(object sender, EventArgs e)
        {
            // A null argument opens the dialog for a new source; the tree is reloaded only when
            // the dialog returns OK.
            AddDataSourceForm form = new AddDataSourceForm(null);
            if(form.ShowDialog() == DialogResult.OK)
            {
                this.LoadDataSources();
            }
            form.Dispose();
        }

        private void DataSourceTree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Passes the selected source for editing; MouseDown has already made the
            // double-clicked node the selected one.
            AddDataSourceForm form = new AddDataSourceForm((ExtensionDataSource)this.DataSourceTree.SelectedNode.Tag);
            if (form.ShowDialog() == DialogResult.OK)
            {
                this.LoadDataSources();
            }
            form.Dispose();
        }

        private void toolStripButton5_Click(object sender, EventArgs e)
        {
            // Opens the same help video whose availability was checked in the constructor.
            InteractiveContentHelper.OpenInteractiveUrl(InteractiveContentHelper.DATASOURCESVIDEO);
        }
    }
}
