/*
 * Collects the settings for a new dimension in a modal dialog and hands them back through
 * read-only properties once the dialog returns OK. The active data source starts as the main
 * product source and can be switched through a context menu of extension sources. Each switch
 * rebuilds the table list, and picking a table reads its columns into a checkable tree whose
 * checked nodes become the key columns. When an extension source is active, picking a table also
 * shows company-mapping options, prefilled from any mapping the source already holds, and OK
 * writes the chosen mapping back to that source. Choosing the period type disables and clears the
 * table and key-column controls, and validation then requires only the two names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Accelerator.Core.ProductRename.Service.NAV;
using Accelerator.Pages.PageControls;
using Accelerator.Registry;
using Accelerator.Core.ExtensionModel;

namespace Accelerator.Pages.UIForms
{
    public partial class AddDimensionForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Table read for the current drop-down selection. It is null until a read succeeds, is set
        /// to null again when a read fails, and SelectedErpTable returns it to the caller.
        /// </summary>
        private ErpTable currentErpTable;

        // Support for data sources
        private ExtensionDataSource activeDataSource;
        /// <summary>
        /// Safe name of the first registered company, prefixed to the selected table name before
        /// reading from a NAV SQL Server database.
        /// </summary>
        private string companyName = RenameHelper.MakeSafeName(CompanyRegistry.Instance.Companies[0], CompanyRegistry.Instance.Companies[0].Name, false);
        /// <summary>
        /// Source built from the product display name and the first company's ERP database.
        /// activeDataSource is compared with it by reference to tell the main source from extension
        /// sources.
        /// </summary>
        private ExtensionDataSource mainDataSource = new ExtensionDataSource(GlobalsRegistry.Product.DisplayName, CompanyRegistry.Instance.Companies[0].ErpDatabase);
        
        public AddDimensionForm()
        {
            InitializeComponent();

            this.Font = UIRegistry.MainFont;
            // Must be set before PopulateErpTables, which reads activeDataSource's name and
            // database.
            activeDataSource = mainDataSource;
            // Mapping options start hidden because the main source needs no company mapping.
            SetDataSourceUIOptions(false);

            // UI text
            this.Text = Translator.TranslateUI("addNewDimensionFormHeader");
            nameLabel.Text = Translator.TranslateUI("attribCtrlNameLabel");
            displayNameLabel.Text = Translator.TranslateUI("attribCtrlDisplayLabel");
            sourceTableLabel.Text = Translator.TranslateUI("addTableSourceTableHeading");
            primaryKeyColumnsLabel.Text = Translator.TranslateUI("addTableDestinationColumnsHeading");

            redHeadingDescription1.HeadingText = Translator.TranslateUI("addDimensionRedDescriptionText");
            okButton.Text = Translator.TranslateUI("ok");
            cancelButton.Text = Translator.TranslateUI("cancel");
            radioButton1.Text = Translator.TranslateUI("dataIsForSelectedCompany");
            radioButton2.Text = Translator.TranslateUI("thisColumnHasCompanyNames");
            radioButton3.Text = Translator.TranslateUI("addDataOnceForEachCompany");
            dimensionTypeGroupBox.Text = Translator.TranslateUI("dimensionType");
            regularRadioButton.Text = Translator.TranslateUI("regularDimensionType");
            periodRadioButton.Text = Translator.TranslateUI("periodDimensionType");

            // Set default dimensionType
            regularRadioButton.Checked = true;
            periodRadioButton.Checked = !regularRadioButton.Checked;

            // Tables come from the main source here; PopulateDataSources only fills the menu used
            // to switch sources later.
            PopulateErpTables();

            PopulateDataSources();
        }

        public ErpTable SelectedErpTable
        {
            get
            {
                return currentErpTable;
            }
        }

        /// <summary>
        /// Returns null while the main source is active, so a caller gets a value only for an
        /// extension source.
        /// </summary>
        public ExtensionDataSource SelectedDataSource
        {
            get
            {
                if (activeDataSource == mainDataSource)
                {
                    return null;
                }
                return activeDataSource;
            }
        }

        public string SelectedName
        {
            get
            {
                return nameTextbox.Text;
            }
        }

        /// <summary>
        /// True for the regular type; false means period, for which no table or key columns are
        /// required.
        /// </summary>
        public bool isRegularDimension()
        {
            return regularRadioButton.Checked;
        }

        public string SelectedDisplayName
        {
            get
            {
                return displayNameTextbox.Text;
            }
        }

        /// <summary>
        /// Builds a new list on each read from the checked top-level nodes, in tree order, taking
        /// each column from the node's Tag. The list is empty when nothing is checked.
        /// </summary>
        public List<ErpColumn> SelectedKeyColumns
        {
            get
            {
                List<ErpColumn> erpColumns = new List<ErpColumn>();
                foreach (TreeNode node in keyColumnsTreeView.Nodes)
                {
                    if (node.Checked)
                    {
                        erpColumns.Add(node.Tag as ErpColumn);
                    }
                }
                return erpColumns;
            }
        }

        /// <summary>
        /// Fills the table drop-down from the active source and clears the selection and key
        /// columns, so a table chosen from the previous source is dropped.
        /// </summary>
        private void PopulateErpTables()
        {
            dataSourceToolTip.SetToolTip(dataSourceButton, activeDataSource.Name);
            string companyName = RenameHelper.MakeSafeName(CompanyRegistry.Instance.Companies[0], 
                CompanyRegistry.Instance.Companies[0].Name, false);
            List<string> tablesFound = activeDataSource.ErpDatabase.GetTables(true);
            List<string> availableTables = new List<string>();
            foreach (string tableFound in tablesFound)
            {
                // For NAV data in a NAV SQL Server database the physical names are reduced to one
                // entry per table; for any other source the names are listed unchanged.
                if ((GlobalsRegistry.Data is DynamicsNAVAcceleratorData)
                    &&
                    (activeDataSource.ErpDatabase is ErpNAVSQLServerDatabase))
                {
                    string appId = ((ErpNAVSQLServerDatabase)activeDataSource.ErpDatabase).BCBaseApplicationID;
                    string tableNameToUse = tableFound;
                    // Names beginning with "$ndo$" are skipped and never listed.
                    if (!tableFound.StartsWith("$ndo$"))
                    {
                        if (GlobalsRegistry.Product.Generation >= ERPGeneration.BC)
                        {
                            // Workaround for BC. Remove the $Application from the table's name
                            if (tableNameToUse.EndsWith("$" + appId))
                            {
                                // Example: with app id A, "Co$Item$A" becomes "Co$Item". A name
                                // with exactly two '$' that doesn't end with the app id, such as
                                // "Co$Item$X", loses its last segment and also becomes "Co$Item".
                                tableNameToUse = tableNameToUse.Replace("$" + appId, "");
                            }
                            else if (tableNameToUse.Where(x => x == '$').Count() == 2)
                            {
                                // Strip away extensions
                                tableNameToUse = tableNameToUse.Substring(0, tableNameToUse.LastIndexOf("$"));
                            }
                        }

                        // Only names that still contain '$' are kept. Each is passed to
                        // StripCompanyName, and a result already in the list is not added again.
                        if (tableNameToUse.Contains("$"))
                        {
                            // Strip company name part or Extension ID
                            tableNameToUse = CompanyRegistry.Instance.StripCompanyName(tableNameToUse);

                            // Check for duplicate
                            if (!StringInList(availableTables, tableNameToUse))
                            {
                                availableTables.Add(tableNameToUse);
                            }
                        }
                    }
                }
                else
                {
                    availableTables.Add(tableFound);
                }

            }
            // Sorting lists the tables alphabetically, whatever order GetTables returned them in.
            availableTables.Sort();
            sourceTableDropDown.Items.Clear();
            keyColumnsTreeView.Nodes.Clear();
            foreach (string availableTable in availableTables)
            {
                sourceTableDropDown.Items.Add(availableTable);
            }
            // Setting the index to -1 raises SelectedIndexChanged, which the handler ignores, so
            // no table is read until the user picks one.
            sourceTableDropDown.SelectedIndex = -1;
            sourceTableDropDown.Text = "";
        }

        /// <summary>
        /// Exact, case-sensitive match against every entry; an empty list gives false.
        /// </summary>
        private bool StringInList(List<string> searchList, string toFind)
        {
            bool found = false;
            foreach (string searchText in searchList)
            {
                if (searchText == toFind)
                {
                    found = true;
                }
            }

            return found;
        }
        
        /// <summary>
        /// Reads the chosen table and lists its columns as checkable nodes. For an extension source
        /// it first sets up the company-mapping controls.
        /// </summary>
        private void sourceTableDropDown_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignores the -1 index produced when the selection is cleared in code.
            if (sourceTableDropDown.SelectedIndex != -1)
            {
                keyColumnsTreeView.Nodes.Clear();

                if (activeDataSource != mainDataSource)
                {
                    // Mapping defaults
                    radioButton1.Checked = true;
                    radioButton2.Checked = false;
                    radioButton3.Checked = false;

                    // Set default mapping values
                    comboBox1.Enabled = true;
                    comboBox2.Enabled = false;
                    // Set company to companyName
                    comboBox1.Items.Clear();
                    // The first company is preselected; the combo shows each company's Name
                    // through its DisplayMember.
                    comboBox1.Items.AddRange(CompanyRegistry.Instance.Companies.ToArray());
                    comboBox1.SelectedIndex = 0;
                    // Set equal to table name
                    comboBox2.Items.Clear();
                    // Columns of the table in the extension database, offered for when company
                    // names live in one column; comboBox2 also displays items by Name.
                    string mappingTableName = sourceTableDropDown.Text;
                    if ((GlobalsRegistry.Data is DynamicsNAVAcceleratorData)
                        &&
                        (activeDataSource.ErpDatabase is ErpNAVSQLServerDatabase))
                    {
                        mappingTableName = companyName + "$" + mappingTableName;
                    }
                    ErpTable mappingTable = activeDataSource.ErpDatabase.ReadTable(mappingTableName);
                    if (mappingTable != null)
                    {
                        comboBox2.Items.AddRange(mappingTable.Columns.ToArray());
                    }
                    // An empty column list leaves comboBox2 with no selection.
                    if (comboBox2.Items.Count > 0)
                    {
                        comboBox2.SelectedIndex = 0;
                    }

                    // Show mapping options
                    SetDataSourceUIOptions(true);

                    // Check if a mapping already exists (and if so, use those settings)
                    DataSourceTableMapping mapping = activeDataSource.GetSourceMapping(sourceTableDropDown.Text);
                    // A stored mapping overrides the defaults above. FindStringExact returns -1
                    // when the stored value is no longer listed, which leaves that combo with no
                    // selection.
                    if (mapping != null)
                    {
                        if (mapping.Type == DataSourceTableMappingType.OneCompany)
                        {
                            radioButton1.Checked = true;
                            int index = comboBox1.FindStringExact(mapping.MappingValue);
                            comboBox1.SelectedIndex = index;
                        }
                        else if (mapping.Type == DataSourceTableMappingType.ColumnWithCompanyName)
                        {
                            radioButton2.Checked = true;

                            int index = comboBox2.FindStringExact(mapping.MappingValue);
                            comboBox2.SelectedIndex = index;
                        }
                        else
                        {
                            // Any other mapping type is shown as the option that adds data once
                            // for each company.
                            radioButton3.Checked = true;
                        }
                    }
                    
                }
                else
                {
                    // Hide mapping options
                    SetDataSourceUIOptions(false);
                }


                string tableName = sourceTableDropDown.Text;
                if ((GlobalsRegistry.Data is DynamicsNAVAcceleratorData)
                    &&
                    (activeDataSource.ErpDatabase is ErpNAVSQLServerDatabase))
                {
                    // Example: with safe company name "Co" and table "Item", the table read is
                    // "Co$Item", the first company's copy of the table.
                    tableName = companyName + "$" + tableName;
                }
                currentErpTable = activeDataSource.ErpDatabase.ReadTable(tableName);

                // On a failed read the error names the prefixed table, the tree stays empty and
                // currentErpTable stays null, so OK later fails the key-column check for a regular
                // dimension.
                if (currentErpTable == null)
                {
                    MessageBox.Show(Translator.TranslateUI("ErrorInvalidErpTable") + ": " + tableName,
                        Translator.TranslateUI("Error"));
                    return;
                }

                foreach (ErpColumn column in currentErpTable.Columns)
                {
                    TreeNode node = new TreeNode();
                    node.Tag = column;
                    node.Text = column.Name;
                    keyColumnsTreeView.Nodes.Add(node);
                }
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes the modal dialog; no input is checked or stored.
            this.DialogResult = DialogResult.Cancel;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The dialog stays open when validation fails or the name is already used by an
            // existing dimension.
            if (ValidateAndAlert())
            {
                if (SDEModelRepository.Instance.FindDimensionFromName(nameTextbox.Text) != null)
                {
                    MessageBox.Show(Translator.TranslateUI("dimensionExists"), 
                        Translator.TranslateUI("dimensionExistsHeader"), 
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Warning);
                }
                else
                {
                    // Set source mapping values
                    if (activeDataSource != mainDataSource)
                    {
                        // The mapping is saved to the extension source only here, after all checks
                        // pass, so cancelling leaves the source unchanged. The combo's text, not
                        // its selected item, is stored.
                        if (radioButton1.Checked)
                        {
                            activeDataSource.UpdateOrAddSourceMapping(DataSourceTableMappingType.OneCompany, 
                                    sourceTableDropDown.Text, comboBox1.Text);
                        }
                        else if (radioButton2.Checked)
                        {
                            activeDataSource.UpdateOrAddSourceMapping(DataSourceTableMappingType.ColumnWithCompanyName, 
                                    sourceTableDropDown.Text, comboBox2.Text);
                        }
                        else
                        {
                            activeDataSource.UpdateOrAddSourceMapping(DataSourceTableMappingType.AllCompanies, 
                                    sourceTableDropDown.Text, "");
                        }
                    }
                    // Set after the mapping is stored, so when the dialog returns OK the source
                    // already holds it.
                    this.DialogResult = DialogResult.OK;    
                }
            }
        }

        /// <summary>
        /// Prompt the user with an error if validate has failed.
        /// </summary>
        /// <returns>True if validation passed.</returns>
        private bool ValidateAndAlert()
        {
            // Checks run in the order name, display name, source table, key columns, and stop at
            // the first failure, whose message is the only one shown. A name of only spaces counts
            // as provided, since only the empty string fails.
            string errorText = Translator.TranslateUI("Error");
            string noNameProvided = Translator.TranslateUI("noNameProvidedNewDimension");
            string noDisplayNameProvided = Translator.TranslateUI("noDisplayNameProvidedNewDimension");
            string noTableNameProvided = Translator.TranslateUI("noTableNameProvidedNewDimension");
            string noKeysSelected = Translator.TranslateUI("noKeysSelectedNewDimension");

            bool success = nameTextbox.Text != "";
            if (success)
            {
                success = displayNameTextbox.Text != "";
                if (success)
                {
                    // Only do these extra checks with regular dimension types
                    if (regularRadioButton.Checked)
                    {
                        success = sourceTableDropDown.Text != "";
                        if (success)
                        {
                            // Fails when the chosen table could not be read, because the tree then
                            // has no nodes.
                            success = AnyCheckBoxesChecked();
                            if (!success)
                            {
                                MessageBox.Show(noKeysSelected, errorText,
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }

                        }
                        else
                        {
                            MessageBox.Show(noTableNameProvided, errorText, 
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }    
                }
                else
                {
                    MessageBox.Show(noDisplayNameProvided, errorText, 
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show(noNameProvided, errorText, 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return success;
        }

        /// <summary>
        /// Stops at the first checked top-level node; an empty tree gives false.
        /// </summary>
        private bool AnyCheckBoxesChecked()
        {
            bool anyChecked = false;
            foreach (TreeNode node in keyColumnsTreeView.Nodes)
            {
                if (node.Checked)
                {
                    anyChecked = true;
                    break;
                }
            }
            return anyChecked;
        }

        /// <summary>
        /// Wired only to the period button. It fires both when period is checked and when it is
        /// cleared, so it handles both directions.
        /// </summary>
        private void periodRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps the two type buttons opposite.
            regularRadioButton.Checked = !periodRadioButton.Checked;

            // Set the controls visibility when period is selected.
            sourceTableDropDown.Enabled = regularRadioButton.Checked;
            keyColumnsTreeView.Enabled = regularRadioButton.Checked;
            // The source button stays disabled when no extension sources exist, matching
            // PopulateDataSources.
            dataSourceButton.Enabled = (regularRadioButton.Checked 
                                        && SDEModelRepository.Instance.DataSources.Count > 0);

            // Show/Hide mapping options
            panel2.Height = periodRadioButton.Checked ? 0 : 76;

            // Clearing the selection raises SelectedIndexChanged, which returns at once for index
            // -1; the tree is cleared here instead.
            if (periodRadioButton.Checked)
            {
                sourceTableDropDown.SelectedIndex = -1;
                keyColumnsTreeView.Nodes.Clear();
            }
            // Mapping options are hidden on every type change, whichever type is now chosen. They
            // reappear only when an extension source's table is picked again.
            SetDataSourceUIOptions(false);
        }

        /// <summary>
        /// The menu is built only when extension sources exist. Otherwise the button stays disabled
        /// and the main source remains active.
        /// </summary>
        private void PopulateDataSources()
        {
            if (SDEModelRepository.Instance.DataSources.Count > 0)
            {
                dataSourceButton.Enabled = true;

                dataSourceMenuStrip.Items.Clear();

                // Add Base product
                ToolStripMenuItem mainItem = new ToolStripMenuItem(mainDataSource.Name);
                // The main source goes first. Every item carries its source in Tag for the click
                // handler to cast.
                mainItem.Tag = mainDataSource;
                dataSourceMenuStrip.Items.Add(mainItem);

                // Parse Extensions
                foreach (ExtensionDataSource dataSource
                        in SDEModelRepository.Instance.DataSources)
                {
                    ToolStripMenuItem menuItem = new ToolStripMenuItem(dataSource.Name);
                    menuItem.Tag = dataSource;
                    dataSourceMenuStrip.Items.Add(menuItem);
                }

            }
            else
            {
                dataSourceButton.Enabled = false;
            }
        }

        private void dataSourceButton_Click(object sender, EventArgs e)
        {
            // Opens the menu at the pointer's screen position.
            dataSourceMenuStrip.Show(Cursor.Position.X, Cursor.Position.Y);
        }

        private void dataSourceMenuStrip_ItemClicked(object sender, 
                                ToolStripItemClickedEventArgs e)
        {
            ToolStripMenuItem clickedMenuItem = (ToolStripMenuItem)e.ClickedItem;
            // The cast relies on every menu item having been built by PopulateDataSources with an
            // ExtensionDataSource in its Tag.
            activeDataSource = (ExtensionDataSource)clickedMenuItem.Tag;

            SetDataSourceUIOptions(false);
            // Rebuilding the list clears the previous table and key columns and updates the
            // tooltip to the new source's name.
            PopulateErpTables();
        }

        /// <summary>
        /// Collapses the mapping panel to zero height and enlarges the tree into the freed space,
        /// or restores the panel's 76 and the tree's 116 set in the designer.
        /// </summary>
        private void SetDataSourceUIOptions(bool visible)
        {
            // Don't show mapping options when main product datasource is selected
            panel2.Height = visible ? 76 : 0;

            // Set smaller tree view height
            keyColumnsTreeView.Height = visible ? 116 : 197;

            // Radio buttons
            radioButton1.Visible = visible;
            radioButton2.Visible = visible;
            radioButton3.Visible = visible;
            comboBox1.Visible = visible;
            comboBox2.Visible = visible;

        }

        /// <summary>
        /// Shared by all three mapping buttons and raised both for the button being cleared and for
        /// the one being checked. Setting Checked to the value it already has raises no event, so
        /// the assignments below settle without looping.
        /// </summary>
        private void RadioButtonsCheckedChanged(object sender, EventArgs e)
        {
            if (radioButton1.Checked)
            {
                radioButton1.Checked = true;
                radioButton2.Checked = false;
                radioButton3.Checked = false;

                // Only the company combo is usable when the data belongs to a single company.
                comboBox1.Enabled = true;
                comboBox2.Enabled = false;
            }
            else if (radioButton2.Checked)
            {
                radioButton1.Checked = false;
                radioButton2.Checked = true;
                radioButton3.Checked = false;

                comboBox1.Enabled = false;
                // Only the column combo is usable when company names come from a column.
                comboBox2.Enabled = true;
            }
            else
            {
                radioButton1.Checked = false;
                radioButton2.Checked = false;
                radioButton3.Checked = true;

                // Neither combo applies when data is added once for each company; okButton_Click
                // then stores an empty mapping value.
                comboBox1.Enabled = false;
                comboBox2.Enabled = false;
            }

        }
    }
}
