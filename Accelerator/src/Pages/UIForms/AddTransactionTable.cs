/*
 * Adds a transaction (fact) table to a cube and links it to the cube's dimensions. The constructor
 * gathers the cube's dimensions plus temporary ones for unused shared dimensions, then fills the
 * table list, the dimension tree and the data-source menu. Picking a table builds one
 * DimensionLinkControl per linkable dimension. Selecting a tree node shows that control in the
 * right panel. OK checks every control, then replaces the matching cube usages on the shared
 * dimensions. Whether activeDataSource is the very mainDataSource instance (a reference
 * comparison) decides if a DataSource is stored on the fact table and if the company-mapping
 * options appear.
 */
using Accelerator.Core;
using Accelerator.Core.ExtensionModel;
using Accelerator.Registry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Accelerator.Pages.UIForms
{
    public partial class AddTransactionTable : Form
    {
        /// <summary>
        /// One link control per linkable dimension, found by
        /// cube dimension name. It is cleared and rebuilt on each table selection. While it is
        /// empty, tree decoration and selection do nothing and OK has nothing to check.
        /// </summary>
        private List<DimensionLinkControl> dimensionLinkControls = new List<DimensionLinkControl>();
        /// <summary>
        /// The cube's own dimensions plus temporary ones for shared dimensions the cube lacks. A
        /// temporary one joins the cube only when OK writes a usage for it.
        /// </summary>
        private List<ExtensionCubeDimension> workCubeDimensions = new List<ExtensionCubeDimension>();

        private ExtensionCube selectedCube = null;
        private bool useDisplayNames;
        private ExtensionTable extensionTable;
        private ExtensionDataSource activeDataSource;

        /// <summary>
        /// Needs at least one company in the registry. Fact tables and usages from this source
        /// carry a null DataSource, so every "is this the main source" test compares by reference
        /// to this instance.
        /// </summary>
        private ExtensionDataSource mainDataSource = new ExtensionDataSource(GlobalsRegistry.Product.DisplayName, CompanyRegistry.Instance.Companies[0].ErpDatabase);

        /// <summary>
        /// activeDataSource must be set before PopulateErpTables, which reads it. A passed table
        /// that has its own DataSource makes that source active.
        /// </summary>
        public AddTransactionTable(ExtensionCube selectedCube, ExtensionTable table, bool useDisplayName)
        {
            InitializeComponent();
            Font = UIRegistry.MainFont;

            activeDataSource = mainDataSource;
            SetDataSourceUIOptions(false);

            if (table != null && table.DataSource != null)
            {
                activeDataSource = table.DataSource;
            }

            this.useDisplayNames = useDisplayName;

            this.extensionTable = table;

            this.selectedCube = selectedCube;
            Text = Translator.TranslateUI("addTransactionTableFormTitle");
            redHeadingDescription1.HeadingText = Translator.TranslateUI("addTransactionTableFormRedDescription");
            selectTransactionTableLabel.Text = Translator.TranslateUI("selectTransactionTableLabel");
            dimensionNameLabel.Text = Translator.TranslateUI("cubeUsageDimensionLinks");
            okButton.Text = Translator.TranslateUI("ok");
            cancelButton.Text = Translator.TranslateUI("cancel");
            radioButton1.Text = Translator.TranslateUI("dataIsForSelectedCompany");
            radioButton2.Text = Translator.TranslateUI("thisColumnHasCompanyNames");
            radioButton3.Text = Translator.TranslateUI("addDataOnceForEachCompany");

            // The dimensions are copied, so the temporaries added next do not change the cube.
            workCubeDimensions.AddRange(selectedCube.Dimensions);
            AddTemporaryCubeDimensions();

            PopulateErpTables();
            PopulateDimensions();
            PopulateDataSources();
            // Disabled until a table is chosen. Setting SelectedIndex below raises
            // SelectedIndexChanged, which enables the tree again and builds the link controls.
            dimensionTreeView.Enabled = false;

            if (table != null && table.ErpSourceTable != null)
            {
                // If the logical name is not in the list, FindStringExact gives -1, so nothing is
                // selected and no link controls are built.
                int selectedIndex = transactionTableCombo.FindStringExact(table.ErpSourceTable.LogicalName);
                transactionTableCombo.SelectedIndex = selectedIndex;
                // For an existing table, the table and source are locked. The button is disabled
                // here because PopulateDataSources may have enabled it.
                transactionTableCombo.Enabled = false;
                dataSourceButton.Enabled = false;
                DecorateDimensionDisplay();
            }
        }

        /// <summary>
        /// Runs only for user-created cubes. For example, a cube with Customer and shared
        /// dimensions Customer, Item and Date gains temporary Item and Date entries.
        /// HasCubeDimension searches the growing list, so two shared dimensions with the same name
        /// yield one temporary.
        /// </summary>
        private void AddTemporaryCubeDimensions()
        {
            if (selectedCube.ExtensionCubeOrigion == ExtensionCubeOrigin.UserCreated)
            {
                foreach (ExtensionSharedDimension dimension in SDEModelRepository.Instance.SharedDimensions)
                {
                    if (!HasCubeDimension(dimension))
                    {
                        ExtensionCubeDimension temporaryDimension = ExtensionCubeDimension.CreateInstance();
                        temporaryDimension.Name = dimension.Name;
                        temporaryDimension.DisplayName = dimension.DisplayName;
                        temporaryDimension.DimensionOrigin = ExtensionOrigin.UserCreated;
                        temporaryDimension.SharedDimension = dimension;

                        workCubeDimensions.Add(temporaryDimension);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same filter as PopulateDimensions (extendable key table or time dimension), so
        /// each tree node has a matching control. extensionTable is replaced by a fact table built
        /// from the current selection.
        /// </summary>
        private void PopulateDimensionLinks()
        {
            extensionTable = null;

            if (transactionTableCombo.SelectedItem != null)
            {
                foreach (DimensionLinkControl oldControl in dimensionLinkControls)
                {
                    oldControl.Dispose();
                }
                dimensionLinkControls.Clear();

                foreach (ExtensionCubeDimension cubeDimension in workCubeDimensions)
                {
                    if (cubeDimension.SharedDimension.KeyAttributeTable.IsExtendable || cubeDimension.SharedDimension.DimensionType == Core.XMLAModel.BIADimensionType.Time)
                    {
                        // The fact table is built once, at the first qualifying dimension, and
                        // every control receives that same instance.
                        if (extensionTable == null)
                        {
                            Core.ProductRename.Service.NAV.RenameHelper.MakeSafeName(CompanyRegistry.Instance.Companies[0], CompanyRegistry.Instance.Companies[0].Name);
                            string tableName = transactionTableCombo.SelectedItem.ToString();
                            // PopulateErpTables shows NAV table names with the company part
                            // removed, so the name is qualified again with the first company
                            // before reading.
                            if (GlobalsRegistry.Data is DynamicsNAVAcceleratorData && activeDataSource.ErpDatabase is ErpNAVSQLServerDatabase)
                            {
                                tableName = CompanyRegistry.Instance.Companies[0].MakeQualifiedName((string)transactionTableCombo.SelectedItem);
                            }
                            ErpTable factErpTable = activeDataSource.ErpDatabase.ReadTable(tableName);
                            if (factErpTable != null)
                            {
                                extensionTable = new ExtensionTable();
                                extensionTable.DSVTable = null;
                                extensionTable.ErpSourceTable = factErpTable;
                                extensionTable.IsExtendable = true;
                                extensionTable.LogicalName = factErpTable.Name;
                                extensionTable.TableState = ExternalTableState.External;
                                extensionTable.Type = ExtensionType.Extended;

                                // Left null for the main source, matching the null comparisons in
                                // okButton_Click.
                                if (activeDataSource != mainDataSource)
                                {
                                    extensionTable.DataSource = activeDataSource;
                                }
                            }
                            else
                            {
                                // A failed read stops at the first qualifying dimension, so the
                                // list stays empty and no links can be edited.
                                break;
                            }
                        }


                        dimensionLinkControls.Add(new DimensionLinkControl(cubeDimension, selectedCube, true, true, extensionTable));
                    }
                }
            }
        }

        /// <summary>
        /// The tree's own font is bold so node bounds fit bold text. Nodes start regular, and
        /// DecorateDimensionDisplay switches them to bold. Each node's Tag holds its cube
        /// dimension, which the tree handlers use to find the link control by Name.
        /// </summary>
        private void PopulateDimensions()
        {
            dimensionTreeView.Font = new Font(Font, FontStyle.Bold);
            dimensionTreeView.BeginUpdate();
            foreach (ExtensionCubeDimension cubeDimension in workCubeDimensions)
            {
                if (cubeDimension.SharedDimension.KeyAttributeTable.IsExtendable || cubeDimension.SharedDimension.DimensionType == Core.XMLAModel.BIADimensionType.Time)
                {
                    TreeNode cubeDimNode = new TreeNode();
                    cubeDimNode.Text = useDisplayNames ? cubeDimension.DisplayName : cubeDimension.Name;
                    cubeDimNode.NodeFont = new Font(Font, FontStyle.Regular);
                    cubeDimNode.Tag = cubeDimension;
                    dimensionTreeView.Nodes.Add(cubeDimNode);
                }
            }
            // Sorts by the shown text, which is either the display name or the name.
            dimensionTreeView.Sort();
            dimensionTreeView.EndUpdate();
            DecorateDimensionDisplay();
        }

        /// <summary>
        /// Shows a node in bold when its control has a "via" choice that passes IsValid, and
        /// regular otherwise. IsValid's message is not used here.
        /// </summary>
        private void DecorateDimensionDisplay()
        {
            string dontCare = "";
            if (dimensionLinkControls.Count > 0)
            {
                dimensionTreeView.BeginUpdate();
                foreach (TreeNode node in dimensionTreeView.Nodes)
                {
                    if (GetDimensionLinkControl(((ExtensionCubeDimension)node.Tag).Name) != null &&
                        GetDimensionLinkControl(((ExtensionCubeDimension)node.Tag).Name).ViaSelected() &&
                        GetDimensionLinkControl(((ExtensionCubeDimension)node.Tag).Name).IsValid(out dontCare))
                    {
                        node.NodeFont = new Font(Font, FontStyle.Bold);
                        // Setting Text to itself makes the tree re-measure the node after the font
                        // change.
                        node.Text = node.Text;
                    }
                    else
                    {
                        node.NodeFont = new Font(Font, FontStyle.Regular);
                        node.Text = node.Text;
                    }
                }
                dimensionTreeView.EndUpdate();
            }
        }

        /// <summary>
        /// Lists the main source first and then each repository source. Each item's Tag holds the
        /// source that dataSourceMenuStrip_ItemClicked makes active. With no extra sources the
        /// button is disabled, since only the main source exists.
        /// </summary>
        private void PopulateDataSources()
        {
            if (SDEModelRepository.Instance.DataSources.Count > 0)
            {
                dataSourceButton.Enabled = true;
                dataSourceMenuStrip.Items.Clear();
                ToolStripMenuItem mainItem = new ToolStripMenuItem(mainDataSource.Name);
                mainItem.Tag = mainDataSource;
                dataSourceMenuStrip.Items.Add(mainItem);

                foreach (ExtensionDataSource dataSource in SDEModelRepository.Instance.DataSources)
                {
                    ToolStripMenuItem item = new ToolStripMenuItem(dataSource.Name);
                    item.Tag = dataSource;
                    dataSourceMenuStrip.Items.Add(item);
                }
            }
            else
            {
                dataSourceButton.Enabled = false;
            }
        }

        /// <summary>
        /// Matches on the shared dimension's name, not on object identity.
        /// </summary>
        private bool HasCubeDimension(ExtensionSharedDimension dimension)
        {
            bool found = false;
            foreach (ExtensionCubeDimension cubeDimension in workCubeDimensions)
            {
                if (cubeDimension.SharedDimension.Name == dimension.Name)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Names starting with "$" are dropped. For NAV on NAV SQL Server, only names that still
        /// contain "$" are kept, with the company part removed and duplicates skipped. Other
        /// sources add every name unchanged and without that check.
        /// </summary>
        private void PopulateErpTables()
        {
            // The tooltip always names the source whose tables are listed.
            dataSourceToolTip.SetToolTip(dataSourceButton, activeDataSource.Name);

            Core.ProductRename.Service.NAV.RenameHelper.MakeSafeName(CompanyRegistry.Instance.Companies[0], CompanyRegistry.Instance.Companies[0].Name);
            List<string> tables = activeDataSource.ErpDatabase.GetTables(true);
            List<string> filteredTables = new List<string>();
            foreach (string s in tables)
            {
                if (!s.StartsWith("$"))
                {
                    if ((GlobalsRegistry.Data is DynamicsNAVAcceleratorData) && activeDataSource.ErpDatabase is ErpNAVSQLServerDatabase)
                    {
                        string baseAppId = ((ErpNAVSQLServerDatabase)activeDataSource.ErpDatabase).BCBaseApplicationID;

                        string sanitizeName = s;
                        // From generation 5, a trailing "$"+base app id is removed. Otherwise, a
                        // name with exactly two "$" loses its last segment. For example,
                        // "Co$Item${id}" becomes "Co$Item", and "Co$Item$ext" becomes "Co$Item"
                        // too, both then passed to StripCompanyName.
                        if (GlobalsRegistry.Product.Generation >= ERPGeneration.BC)
                        {

                            if (sanitizeName.EndsWith("$" + baseAppId))
                            {
                                sanitizeName = sanitizeName.Replace("$" + baseAppId, "");
                            }
                            else if (sanitizeName.Where(x => x == '$').Count() == 2)
                            {
                                sanitizeName = sanitizeName.Substring(0, sanitizeName.LastIndexOf("$"));
                            }

                        }

                        // A name without "$" at this point is skipped, so in this mode only
                        // company-qualified tables are listed.
                        if (sanitizeName.Contains("$"))
                        {
                            sanitizeName = CompanyRegistry.Instance.StripCompanyName(sanitizeName);
                            if (!StringInList(filteredTables, sanitizeName))
                            {
                                filteredTables.Add(sanitizeName);
                            }
                        }
                    }
                    else
                    {
                        filteredTables.Add(s);
                    }
                }
            }

            filteredTables.Sort();
            transactionTableCombo.Items.Clear();
            foreach (string s in filteredTables)
            {
                transactionTableCombo.Items.Add(s);
            }

            // No selection is left, and SelectedIndexChanged ignores -1, so links are built only
            // when the user picks a table.
            transactionTableCombo.SelectedIndex = -1;
            transactionTableCombo.Text = "";
        }

        /// <summary>
        /// Plain string equality, scanning the whole list.
        /// </summary>
        private bool StringInList(List<string> searchList, string toFind)
        {
            bool inList = false;
            foreach (string s in searchList)
            {
                if (s == toFind)
                {
                    inList = true;
                }
            }
            return inList;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Reads the table again, qualifying NAV names as in PopulateDimensionLinks. dataSource is
        /// null for the main source, so lookups match fact tables stored without one.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            if (transactionTableCombo.SelectedItem != null)
            {
                string tableName = transactionTableCombo.SelectedItem.ToString();
                string findTableName = tableName;
                if (GlobalsRegistry.Data is DynamicsNAVAcceleratorData && activeDataSource.ErpDatabase is ErpNAVSQLServerDatabase)
                {
                    findTableName = CompanyRegistry.Instance.Companies[0].MakeQualifiedName(tableName);
                }
                ErpTable table = activeDataSource.ErpDatabase.ReadTable(findTableName);
                if (table == null)
                {
                    MessageBox.Show(Translator.TranslateUI("noTransactionTableSelected"), Translator.TranslateUI("error"));
                    return;
                }

                // Every control is checked before the cube or any usage changes. On the first
                // failure an error is shown and the dialog stays open; an empty message falls back
                // to the general text.
                foreach (DimensionLinkControl control in dimensionLinkControls)
                {
                    string message = "";
                    if (!control.IsValid(out message))
                    {
                        if (String.IsNullOrEmpty(message))
                        {
                            MessageBox.Show(Translator.TranslateUI("addTableErrorSelectTableAndKeys"), Translator.TranslateUI("Error"), System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                        else
                        {
                            MessageBox.Show(message, Translator.TranslateUI("Error"), System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                        return;
                    }
                }

                ExtensionDataSource dataSource = activeDataSource != mainDataSource ? activeDataSource : null;
                // An existing fact table is found first by cube lookup, then by source-table
                // logical name plus source. Only if both fail is a new user-created fact table
                // made.
                ExtensionTable factTable = selectedCube.FindExtensionFactTableByLogicalName(table.LogicalName, dataSource);
                if (factTable == null)
                {
                    ExtensionTable fact = selectedCube.FactTables.Where(x => x.ErpSourceTable.LogicalName == table.LogicalName && x.DataSource == dataSource).FirstOrDefault();
                    if (fact == null)
                    {
                        fact = new ExtensionTable();
                        fact.DSVTable = null;
                        fact.ErpSourceTable = table;
                        fact.IsExtendable = true;
                        fact.LogicalName = table.Name;
                        fact.TableState = ExternalTableState.External;
                        fact.Type = ExtensionType.Extended;
                        fact.Origin = ExtensionOrigin.UserCreated;
                        // A second guard on LogicalName (set from table.Name) keeps the same table
                        // and source from being added twice.
                        if (selectedCube.FactTables.Find(x => x.LogicalName == table.Name && x.DataSource == dataSource) == null)
                        {
                            selectedCube.FactTables.Add(fact);
                        }

                        // Set after the add. The list holds this same object, so the cube sees the
                        // DataSource.
                        if (activeDataSource != mainDataSource)
                        {
                            fact.DataSource = activeDataSource;
                        }
                    }
                }

                // Controls that return no usage are skipped.
                foreach (DimensionLinkControl control in dimensionLinkControls)
                {
                    ExtensionCubeUsage cubeUsage = control.BuildAndReturnUsage();
                    if (cubeUsage != null)
                    {
                        // Uses the cube's own dimension when one exists, else the temporary
                        // dimension carried by the usage.
                        ExtensionCubeDimension cd = cubeUsage.Cube.FindDimension(cubeUsage.CubeDimension.Name);
                        if (cd == null)
                        {
                            cd = cubeUsage.CubeDimension;
                        }

                        // Removes old usages for this cube, dimension, source table and source.
                        // index moves on only when nothing is removed, since RemoveAt shifts the
                        // list. For example, [match, other, match] becomes [other] after three
                        // passes.
                        int index = 0;
                        while (index < cd.SharedDimension.CubeUsages.Count)
                        {
                            ExtensionDataSource ds = mainDataSource != activeDataSource ? activeDataSource : null;
                            if (cd.SharedDimension.CubeUsages[index].Cube.Name == selectedCube.Name &&
                                cubeUsage.CubeDimension.Name == cd.SharedDimension.CubeUsages[index].CubeDimension.Name &&
                                cd.SharedDimension.CubeUsages[index].FactTable.ErpSourceTable.Name == table.Name &&
                                cd.SharedDimension.CubeUsages[index].FactTable.DataSource == ds)
                            {
                                cd.SharedDimension.CubeUsages.RemoveAt(index);
                                ExtensionCubeDimension cd2 = cubeUsage.Cube.FindDimension(cubeUsage.CubeDimension.Name);
                                // A user-created dimension left with no usage in this cube is
                                // taken out of it. The Add below can put it back.
                                if (cd2 != null && cd2.DimensionOrigin == ExtensionOrigin.UserCreated)
                                {
                                    if (!UsagesContainCubeDimension(cubeUsage.Cube, cd2))
                                    {
                                        cubeUsage.Cube.Dimensions.Remove(cd2);
                                    }
                                }
                            }
                            else
                            {
                                index = index + 1;
                            }

                        }

                        // A usage of type None only unlinks: the old usage is gone and nothing
                        // replaces it.
                        if (cubeUsage.UsageType != ViaUsageType.None)
                        {
                            cd.SharedDimension.CubeUsages.Add(cubeUsage);
                            if (cubeUsage.Cube.FindDimension(cubeUsage.CubeDimension.Name) == null)
                            {
                                cubeUsage.Cube.Dimensions.Add(cubeUsage.CubeDimension);
                            }
                        }
                    }
                }
                // For extra sources, the chosen radio sets the mapping kept under the table name.
                // The value is the company name, the column name or empty for each company.
                if (activeDataSource != mainDataSource)
                {
                    if (radioButton1.Checked)
                    {
                        activeDataSource.UpdateOrAddSourceMapping(DataSourceTableMappingType.OneCompany, transactionTableCombo.Text, comboBox1.Text);
                    }
                    else if (radioButton2.Checked)
                    {
                        activeDataSource.UpdateOrAddSourceMapping(DataSourceTableMappingType.ColumnWithCompanyName, transactionTableCombo.Text, comboBox2.Text);
                    }
                    else
                    {
                        activeDataSource.UpdateOrAddSourceMapping(DataSourceTableMappingType.AllCompanies, transactionTableCombo.Text, "");
                    }
                }
            }
            else
            {
                // Without a table the dialog stays open.
                string message = Translator.TranslateUI("noTransactionTableSelected");
                string label = Translator.TranslateUI("error");
                MessageBox.Show(message, label);
                return;
            }

            // Reached only when a table was chosen and every link checked out.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Replaces the right panel's control with the selected dimension's control. Its
        /// UIWorkDimensions gets every other dimension whose control has a valid "via" choice,
        /// never the selected one.
        /// </summary>
        private void dimensionTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            string ignoreMessage = "";
            if (dimensionLinkControls.Count > 0)
            {
                ExtensionCubeDimension selectedDimension = (ExtensionCubeDimension)e.Node.Tag;
                if (selectedDimension != null)
                {
                    if (splitContainer1.Panel2.Controls.Count > 0)
                    {
                        splitContainer1.Panel2.Controls.Remove(this.splitContainer1.Panel2.Controls[0]);
                    }
                    DimensionLinkControl control = GetDimensionLinkControl(selectedDimension.Name);
                    List<ExtensionCubeDimension> cubeDims = new List<ExtensionCubeDimension>();
                    // build workdimensions here

                    foreach (DimensionLinkControl c in dimensionLinkControls)
                    {
                        ExtensionCubeDimension dim = c.GetCubeDimension();
                        if (c.ViaSelected() && c.IsValid(out ignoreMessage) && dim.Name != selectedDimension.Name)
                        {
                            cubeDims.Add(dim);
                        }
                    }

                    control.UIWorkDimensions = cubeDims;

                    splitContainer1.Panel2.Controls.Add(control);
                    control.Dock = DockStyle.Fill;
                }
            }
        }

        /// <summary>
        /// Returns the first control whose dimension name matches, or null.
        /// </summary>
        private DimensionLinkControl GetDimensionLinkControl(string cubeDimensionName)
        {
            DimensionLinkControl foundControl = null;
            foreach (DimensionLinkControl control in dimensionLinkControls)
            {
                if (control.GetCubeDimension().Name == cubeDimensionName)
                {
                    foundControl = control;
                    break;
                }
            }
            return foundControl;
        }

        /// <summary>
        /// Clears the right panel so no control from the previous table stays. For an extra source,
        /// it resets the company options to "one company", then restores any mapping saved for this
        /// table name. Links are rebuilt last.
        /// </summary>
        private void transactionTableCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (transactionTableCombo.SelectedIndex != -1)
            {
                splitContainer1.Panel2.Controls.Clear();
                dimensionTreeView.Enabled = true;

                if (activeDataSource != mainDataSource)
                {
                    radioButton1.Checked = true;
                    radioButton2.Checked = false;
                    radioButton3.Checked = false;
                    comboBox1.Enabled = true;
                    comboBox2.Enabled = false;

                    //populate comboBox1
                    comboBox1.Items.Clear();
                    comboBox1.Items.AddRange(CompanyRegistry.Instance.Companies.ToArray());
                    // Index 0 needs at least one company, which mainDataSource already requires.
                    comboBox1.SelectedIndex = 0;


                    //populate comboBox2
                    comboBox2.Items.Clear();
                    // The table is read by the combo text, qualified for NAV as in
                    // PopulateDimensionLinks. Its columns fill the company-column choice.
                    string columnTableName = transactionTableCombo.Text;
                    if (GlobalsRegistry.Data is DynamicsNAVAcceleratorData && activeDataSource.ErpDatabase is ErpNAVSQLServerDatabase)
                    {
                        columnTableName = CompanyRegistry.Instance.Companies[0].MakeQualifiedName(columnTableName);
                    }
                    comboBox2.Items.AddRange(activeDataSource.ErpDatabase.ReadTable(columnTableName).Columns.ToArray());
                    if (comboBox2.Items.Count > 0)
                    {
                        comboBox2.SelectedIndex = 0;
                    }

                    SetDataSourceUIOptions(true);


                    DataSourceTableMapping mapping = activeDataSource.GetSourceMapping(transactionTableCombo.Text);
                    if (mapping != null)
                    {

                        if (mapping.Type == DataSourceTableMappingType.OneCompany)
                        {
                            radioButton1.Checked = true;
                            // A saved value no longer in the list gives -1, which clears the
                            // selection.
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
                            radioButton3.Checked = true;
                        }
                    }
                }
                else
                {
                    SetDataSourceUIOptions(false);
                }

                PopulateDimensionLinks();

            }
        }

        private void dataSourceButton_Click(object sender, EventArgs e)
        {
            dataSourceMenuStrip.Show(Cursor.Position.X, Cursor.Position.Y);
        }

        /// <summary>
        /// Switching sources hides the company options and reloads the table list, which also
        /// updates the tooltip.
        /// </summary>
        private void dataSourceMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ToolStripMenuItem clickedItem = (ToolStripMenuItem)e.ClickedItem;
            activeDataSource = (ExtensionDataSource)clickedItem.Tag;
            SetDataSourceUIOptions(false);
            PopulateErpTables();
        }

        /// <summary>
        /// Height 0 collapses the bottom-docked panel, so the fill-docked split container takes its
        /// space. 76 is the panel's designed height.
        /// </summary>
        private void SetDataSourceUIOptions(bool visible)
        {
            panel2.Height = visible ? 76 : 0;
            radioButton1.Visible = visible;
            radioButton2.Visible = visible;
            radioButton3.Visible = visible;
            comboBox1.Visible = visible;
            comboBox2.Visible = visible;
        }

        /// <summary>
        /// Wired to all three radio buttons. It keeps exactly one checked and enables only the
        /// combo its choice uses. If none is checked, the third is forced on.
        /// </summary>
        private void RadioButtonsCheckedChanged(object sender, EventArgs e)
        {
            if (radioButton1.Checked)
            {
                radioButton1.Checked = true;
                radioButton2.Checked = false;
                radioButton3.Checked = false;
                comboBox1.Enabled = true;
                comboBox2.Enabled = false;
            }
            else if (radioButton2.Checked)
            {
                radioButton1.Checked = false;
                radioButton2.Checked = true;
                radioButton3.Checked = false;
                comboBox1.Enabled = false;
                comboBox2.Enabled = true;
            }
            else
            {
                radioButton1.Checked = false;
                radioButton2.Checked = false;
                radioButton3.Checked = true;
                comboBox1.Enabled = false;
                comboBox2.Enabled = false;
            }
        }

        /// <summary>
        /// Compares cube and dimension by name across the shared dimension's usages. It is called
        /// after a removal to see whether any usage still refers to the dimension.
        /// </summary>
        public bool UsagesContainCubeDimension(ExtensionCube cube, ExtensionCubeDimension cubeDimension)
        {
            bool exists = false;
            foreach (ExtensionCubeUsage usage in cubeDimension.SharedDimension.CubeUsages)
            {
                if (usage.Cube.Name == cube.Name && usage.CubeDimension.Name == cubeDimension.Name)
                {
                    exists = true;
                    break;
                }
            }
            return exists;
        }

        /// <summary>
        /// Redraws the bold states on every node click, so changes made in the shown control appear
        /// in the tree.
        /// </summary>
        private void dimensionTreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            DecorateDimensionDisplay();
        }


    }
}
