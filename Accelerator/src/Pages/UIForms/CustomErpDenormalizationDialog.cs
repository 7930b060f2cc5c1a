/*
 * Provides the modal dialog that creates or edits one ErpDenormalizedColumn on the extension table
 * it is given: the user picks a data source, a table and column to read from, an aggregate
 * function, and join key pairs, and the result is written into the column on OK. The constructor
 * fills the data-source menu, table list and function list, then loads any existing column.
 * Picking a table drives RepopulateTableAndDependencies, which reloads the column list, the
 * company-mapping panel and the key-pair grid. The grid keeps one blank row at the end for the
 * next pair. On OK, ValidateInput calls ValidateQuery, which sets the dataType field that
 * button2_Click then stores, so that order of calls must hold.
 */
using System;
using System.Collections.Generic;
using Accelerator.Properties;
using System.Linq;
using System.Windows.Forms;
using Accelerator.ERP_Database;
using Accelerator.Core.ExtensionModel;
using Accelerator.Core.ProductRename.Service.NAV;

namespace Accelerator.Pages.UIForms
{
    public partial class CustomErpDenormalizationDialog : Form
    {
        /// <summary>
        /// Extension table whose source table receives the new column; its source columns fill the
        /// left-hand join cells.
        /// </summary>
        ExtensionTable table;
        List<ErpColumn> columns = new List<ErpColumn>();
        /// <summary>
        /// True when an existing column was passed in; fixed for the dialog's lifetime and read
        /// through IsEdit.
        /// </summary>
        bool editMode;
        /// <summary>
        /// The column being edited, or null when adding until button2_Click creates one and appends
        /// it to the table's columns.
        /// </summary>
        ErpDenormalizedColumn column;
        /// <summary>
        /// Expression type worked out by ValidateQuery; null until a validation succeeds, and
        /// stored on the column on OK.
        /// </summary>
        InternalDBDatatype dataType;
        /// <summary>
        /// The default source, built from the first company's ERP database. Every "is this an extra
        /// data source" test compares activeDataSource with this instance by reference, so it must
        /// be the same object that PopulateDataSources puts in the menu.
        /// </summary>
        ExtensionDataSource mainDataSource = new ExtensionDataSource(GlobalsRegistry.Product.DisplayName, Registry.CompanyRegistry.Instance.Companies[0].ErpDatabase);
        /// <summary>
        /// Source whose tables are listed and read; switched by the data-source menu or restored
        /// from the edited column.
        /// </summary>
        ExtensionDataSource activeDataSource;
        ExtensionDataSource sourceDataSource;

        /// <summary>
        /// Safe name of the first company, used as the "company$" prefix when a NAV table is read
        /// by its short name.
        /// </summary>
        string companyName;
        /// <summary>
        /// Pass null as column to add a new column, or an existing one to edit it; table must
        /// already have an ErpSourceTable.
        /// </summary>
        public CustomErpDenormalizationDialog(ErpDenormalizedColumn column, ExtensionTable table)
            : base()
        {
            this.InitializeComponent();
            Font = Registry.UIRegistry.MainFont;
            
            this.editMode = (column != null);
            this.table = table;
            this.columns = table.ErpSourceTable.Columns;
            this.column = column;

            this.button1.Text = Translator.TranslateUI("cancel");
            this.button2.Text = Translator.TranslateUI("ok");

            this.Text = Translator.TranslateUI("denormalizedColumnTitle");
            this.nameLabel.Text = Translator.TranslateUI("name");
            this.tableLabel.Text = Translator.TranslateUI("sourceTable");
            this.redHeadingDescription1.HeadingText = Translator.TranslateUI("denormalizedColumnHeadingDescription");
            this.functionLabel.Text = Translator.TranslateUI("denormalizedColumnFunction");
            this.columnLabel.Text = Translator.TranslateUI("sourceColumn");
            this.joinLabel.Text = Translator.TranslateUI("denormalizedColumnJoins");
            // The left join column is headed by the table being extended; the right header is set
            // once a source table is chosen.
            this.sourceColumnCombo.HeaderText = table.ErpSourceTable.LogicalName;
            this.destinationColumnCombo.HeaderText = "";
            this.operatorColumn.HeaderText = "";

            radioButton1.Text = Translator.TranslateUI("dataIsForSelectedCompany");
            radioButton2.Text = Translator.TranslateUI("thisColumnHasCompanyNames");
            radioButton3.Text = Translator.TranslateUI("addDataOnceForEachCompany");

            // Computed once here, so a change to the company list after the dialog opens is not
            // reflected in table reads.
            this.companyName = RenameHelper.MakeSafeName(Registry.CompanyRegistry.Instance.Companies[0], Registry.CompanyRegistry.Instance.Companies[0].Name, false);

            // The menu must be built before the active source is chosen. An edited column that
            // stored its own data source reopens on it with the mapping panel shown; otherwise the
            // main source is used and the panel is collapsed.
            PopulateDataSources();
            if (IsEdit && column.FromTable.DataSource != null)
            {
                this.activeDataSource = column.FromTable.DataSource;
                SetDataSourceUIOptions(true);
            }
            else
            {
                this.activeDataSource = mainDataSource;
                SetDataSourceUIOptions(false);
            }
            // Tables, then functions, then edit values: SetEditValues looks up the stored table
            // and function in lists these calls have just filled.
            this.PopulateErpTables();
            this.PopulateFunctions();
            this.SetEditValues();
        }

        /// <summary>
        /// Fills the table list from the active source and clears the selection, so any previous
        /// table choice is dropped. It also refreshes the tooltip on the data-source button to the
        /// active source's name.
        /// </summary>
        private void PopulateErpTables()
        {
            this.dataSourceToolTip.SetToolTip(this.dataSourceButton, activeDataSource.Name);
            string SafeCompanyName = RenameHelper.MakeSafeName(Registry.CompanyRegistry.Instance.Companies[0], Registry.CompanyRegistry.Instance.Companies[0].Name, false);
            List<string> tableNames = activeDataSource.ErpDatabase.GetTables(true);
            List<string> usableTableNames = new List<string>();
            foreach (string tableName in tableNames)
            {
                // NAV databases hold one physical table per company, so their names are reduced to
                // short logical names and duplicates are merged. Other databases list every table
                // unchanged and without de-duplication.
                if (GlobalsRegistry.Data is DynamicsNAVAcceleratorData && activeDataSource.ErpDatabase is ErpNAVSQLServerDatabase)
                {
                    string BaseApplicationID = ((ErpNAVSQLServerDatabase)activeDataSource.ErpDatabase).BCBaseApplicationID;
                    string name = tableName;
                    // Names starting with "$ndo$" are skipped entirely.
                    if (!tableName.StartsWith("$ndo$"))
                    {
                        // From generation 5 a trailing "$" plus the base application ID is
                        // removed. Otherwise, a name with exactly two '$' loses everything from
                        // the last one, so "Co$Item$x" becomes "Co$Item".
                        if (GlobalsRegistry.Product.Generation >= ERPGeneration.BC)
                        {
                            if (name.EndsWith("$" + BaseApplicationID))
                            {
                                name = name.Replace("$" + BaseApplicationID, "");
                            }
                            else if (name.Where(x => x == '$').Count() == 2)
                            {
                                name = name.Substring(0, name.LastIndexOf("$"));
                            }
                        }
                        // Only names that still contain '$' after trimming are kept; the company
                        // part is removed through StripCompanyName. The same short name from
                        // several companies is then listed only once.
                        if (name.Contains("$"))
                        {
                            name = Registry.CompanyRegistry.Instance.StripCompanyName(name);
                            if (!StringInList(usableTableNames, name))
                            {
                                usableTableNames.Add(name);
                            }
                        }
                    }
                }
                else
                {
                    usableTableNames.Add(tableName);
                }
            }
            usableTableNames.Sort();
            this.fromTableComboBox.Items.Clear();
            foreach (string name in usableTableNames)
            {
                this.fromTableComboBox.Items.Add(name);
            }

            // Setting -1 raises SelectedIndexChanged only when an item was selected before, which
            // then resets the dependent controls through RepopulateTableAndDependencies.
            this.fromTableComboBox.SelectedIndex = -1;
            this.fromTableComboBox.Text = "";
        }

        /// <summary>
        /// Item order fixes the index-based default: index 0, first match, is selected for a new
        /// column. When editing, the item whose Function equals the column's is selected; if none
        /// matches, the list is left with no selection.
        /// </summary>
        private void PopulateFunctions()
        {
            this.functionComboBox.Items.Clear();

            functionComboBox.DisplayMember = "Name";
            functionComboBox.Items.Add(new DenormalizationFunction(ErpDenormalizationFunction.FirstMatch, Translator.TranslateUI("denormFunctionFirstMatch")));
            functionComboBox.Items.Add(new DenormalizationFunction(ErpDenormalizationFunction.Sum, Translator.TranslateUI("denormFunctionSummation")));
            functionComboBox.Items.Add(new DenormalizationFunction(ErpDenormalizationFunction.Min, Translator.TranslateUI("denormFunctionMinimum")));
            functionComboBox.Items.Add(new DenormalizationFunction(ErpDenormalizationFunction.Max, Translator.TranslateUI("denormFunctionMaximum")));
            functionComboBox.Items.Add(new DenormalizationFunction(ErpDenormalizationFunction.Average, Translator.TranslateUI("denormFunctionAverage")));
            functionComboBox.Items.Add(new DenormalizationFunction(ErpDenormalizationFunction.Count, Translator.TranslateUI("denormFunctionCount")));
            functionComboBox.Items.Add(new DenormalizationFunction(ErpDenormalizationFunction.DistinctCount, Translator.TranslateUI("denormFunctionCountDistinct")));

            if (column != null)
            {
                bool found = false;
                int i = 0;
                while (!found && i < functionComboBox.Items.Count)
                {
                    if (((DenormalizationFunction)functionComboBox.Items[i]).Function == column.Function)
                    {
                        found = true;
                        functionComboBox.SelectedIndex = i;
                    }
                    i++;
                }
            }
            else
            {
                functionComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Exact, case-sensitive comparison. It scans the whole list even after a hit, so cost
        /// grows with the number of names already collected.
        /// </summary>
        private bool StringInList(List<string> searchList, string toFind)
        {
            bool foundOne = false;
            foreach (string item in searchList)
            {
                if (item == toFind)
                {
                    foundOne = true;
                }
            }
            return foundOne;
        }

        /// <summary>
        /// button1 is labelled "cancel" in the constructor; setting DialogResult closes a form
        /// shown with ShowDialog.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
        
        /// <summary>
        /// OK handler, labelled "ok" in the constructor. Nothing is changed unless ValidateInput
        /// passes, and ValidateInput also sets dataType used below. A new column is appended to the
        /// table before its fields are filled.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            if (this.ValidateInput())
            {
                if (!this.IsEdit)
                {
                    column = new ErpDenormalizedColumn();
                    table.ErpSourceTable.Columns.Add(column);
                }

                string name = this.fromTableComboBox.SelectedItem.ToString();
                string qualifiedName = name;
                // For NAV the short name picked in the list is turned back into the first
                // company's physical table name before reading.
                if (GlobalsRegistry.Data is DynamicsNAVAcceleratorData && activeDataSource.ErpDatabase is ErpNAVSQLServerDatabase)
                {
                    qualifiedName = Registry.CompanyRegistry.Instance.Companies[0].MakeQualifiedName(name);
                }
               
                ErpTable fromTable = activeDataSource.ErpDatabase.ReadTable(qualifiedName);

                column.Name = this.nameTextbox.Text;
                column.DataType = this.dataType;
                // FromTable and FromColumn are rebuilt on every OK, so an edited column keeps no
                // earlier from-table settings, including any previous DataSource.
                column.FromTable = new ExtensionTable();
                column.FromTable.DSVTable = null;
                column.FromTable.ErpSourceTable = fromTable;
                column.FromTable.IsExtendable = true;
                column.FromTable.LogicalName = fromTable.Name;
                column.FromTable.TableState = ExternalTableState.External;
                column.FromTable.Type = ExtensionType.Extended;
                column.FromColumn = new ExtensionColumn();
                column.FromColumn.ErpColumn = (ErpColumn)this.columnCombobox.SelectedItem;
                column.FromColumn.Name = null;
                column.Function = ((DenormalizationFunction)this.functionComboBox.SelectedItem).Function;

                // Only an extra source is recorded on the column; a column on the main source
                // leaves DataSource unset.
                if (this.activeDataSource != this.mainDataSource)
                {
                    column.FromTable.DataSource = this.activeDataSource;
                }

                DataGridViewComboBoxCell sourceCell;
                DataGridViewComboBoxCell destinationCell;
                DataGridViewComboBoxCell operatorCell;
                // Key pairs are rebuilt from the grid. Rows missing a left or right column, such
                // as the trailing blank row, are skipped.
                column.KeyPairs.Clear();
                for (int i = 0; i < this.keyPairsDataGridView.RowCount; i++)
                {
                    sourceCell = ((DataGridViewComboBoxCell)this.keyPairsDataGridView.Rows[i].Cells[0]);
                    operatorCell = ((DataGridViewComboBoxCell)this.keyPairsDataGridView.Rows[i].Cells[1]);
                    destinationCell = ((DataGridViewComboBoxCell)this.keyPairsDataGridView.Rows[i].Cells[2]);
                    if (sourceCell.Value != null && destinationCell.Value != null)
                    {
                        ExtensionColumn sourceColumn = new ExtensionColumn();
                        sourceColumn.Name = null;
                        sourceColumn.ErpColumn = table.ErpSourceTable.FindColumn(sourceCell.Value as string);
                        ExtensionColumn destinationColumn = new ExtensionColumn();
                        destinationColumn.Name = null;
                        destinationColumn.ErpColumn = fromTable.FindColumn(destinationCell.Value as string);
                        // Operator cells are given "=" when their row is built, so Value is
                        // normally set here; GetOperator turns the text back into the enum.
                        ErpDenormalizationOperator operatorField = GetOperator(operatorCell.Value.ToString());
                        column.KeyPairs.Add(new ErpDenormalizationKeyPair(sourceColumn, destinationColumn, operatorField));
                    }
                }

                // For an extra source the company mapping for this table name is saved on that
                // source: one chosen company, a column holding company names, or the data added
                // once per company, with an empty mapping value in that last case.
                if (activeDataSource != mainDataSource)
                {
                    if (radioButton1.Checked)
                    {
                        activeDataSource.UpdateOrAddSourceMapping(DataSourceTableMappingType.OneCompany, fromTableComboBox.Text, comboBox1.Text);
                    }
                    else if (radioButton2.Checked)
                    {
                        activeDataSource.UpdateOrAddSourceMapping(DataSourceTableMappingType.ColumnWithCompanyName, fromTableComboBox.Text, comboBox2.Text);
                    }
                    else
                    {
                        activeDataSource.UpdateOrAddSourceMapping(DataSourceTableMappingType.AllCompanies, fromTableComboBox.Text, "");
                    }
                }

                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, each showing its own message.
        /// </summary>
        private bool ValidateInput()
        {
            string message;
            string caption = Translator.TranslateUI("error");

            if (string.IsNullOrEmpty(this.nameTextbox.Text))
            {
                message = Translator.TranslateUI("userDefinedColumnNoName");
                MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // The duplicate-name test applies only when adding, and compares names exactly, so
            // names differing in case are allowed.
            foreach (ErpColumn column in table.ErpSourceTable.Columns)
            {
                if (!IsEdit && column.Name == this.nameTextbox.Text)
                {
                    message = Translator.TranslateUI("userDefinedColumnNameAlreadyExists");
                    caption = Translator.TranslateUI("error");
                    MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return false;
                }
            }
            if (this.fromTableComboBox.SelectedIndex == -1)
            {
                message = Translator.TranslateUI("addTableErrorSelectTableAndKeys");
                MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if (this.columnCombobox.SelectedIndex == -1)
            {
                message = Translator.TranslateUI("addDenormalizationSelectColumn");
                MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // A row counts when both its source and destination cells have a value, matching the
            // rows that button2_Click keeps as key pairs.
            int i = 0;
            bool foundOne = false;
            while (i < this.keyPairsDataGridView.RowCount)
            {
                DataGridViewComboBoxCell sourceCell = ((DataGridViewComboBoxCell)this.keyPairsDataGridView.Rows[i].Cells[0]);
                DataGridViewComboBoxCell destinationCell = ((DataGridViewComboBoxCell)this.keyPairsDataGridView.Rows[i].Cells[2]);
                if (sourceCell.Value != null && destinationCell.Value != null)
                {
                    foundOne = true;
                    break;
                }
                i++;
            }
            if (!foundOne)
            {
                message = Translator.TranslateUI("addTableErrorSelectTableAndKeys");
                MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }
            // Last step, because it reads the table and asks the database for the expression type;
            // on success dataType is left set for button2_Click.
            if (!ValidateQuery())
            {
                message = Translator.TranslateUI("expressionValidationFail");
                caption = Translator.TranslateUI("error");
                MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }
            return true;
        }

        public bool IsEdit
        {
            get
            {
                return this.editMode;
            }
        }

        /// <summary>
        /// Builds a throwaway column with the chosen function and source column and asks the
        /// database for the type of its expression. Success means a non-null type; any exception is
        /// reported as failure.
        /// </summary>
        private bool ValidateQuery()
        {
            try
            {
                string name = this.fromTableComboBox.SelectedItem.ToString();
                string qualifiedName = name;
                if (GlobalsRegistry.Data is DynamicsNAVAcceleratorData && activeDataSource.ErpDatabase is ErpNAVSQLServerDatabase)
                {
                    qualifiedName = Registry.CompanyRegistry.Instance.Companies[0].MakeQualifiedName(name);
                }

                ErpTable fromTable = activeDataSource.ErpDatabase.ReadTable(qualifiedName);
                
                ErpDenormalizedColumn masterColumn = new ErpDenormalizedColumn();
                masterColumn.Function = ((DenormalizationFunction)this.functionComboBox.SelectedItem).Function;
                masterColumn.FromColumn = new ExtensionColumn();
                masterColumn.FromColumn.ErpColumn = (ErpColumn)this.columnCombobox.SelectedItem;

                dataType = null;
                string internalName = string.Empty;

                // NAV tables are addressed as "[schema].[table]" when a schema is configured, else
                // "[table]". The type query for them always goes to the first company's database.
                if (activeDataSource.ErpDatabase is ErpNAVSQLServerDatabase)
                {
                    if (Registry.AcceleratorRegistry.Instance.DatabaseSchema != null)
                    {
                        internalName = "[" + Registry.AcceleratorRegistry.Instance.DatabaseSchema + "].[" + fromTable.Name + "]";
                    }
                    else
                    {
                        internalName = "[" + fromTable.Name + "]";
                    }
                    dataType = Registry.CompanyRegistry.Instance.Companies[0].ErpDatabase.ExpressionDataType(internalName, masterColumn.DatabaseColumnExpression());
                }
                else if (activeDataSource.ErpDatabase is ErpSqlServerDatabase)
                {
                    // A plain SQL Server source is asked directly. Any other source falls back to
                    // the temp database when one exists; if none exists, dataType stays null and
                    // validation fails.
                    dataType = activeDataSource.ErpDatabase.ExpressionDataType(fromTable, masterColumn.DatabaseColumnExpression());
                }
                else if (GlobalsRegistry.Data.Tempdb != null)
                {
                    dataType = GlobalsRegistry.Data.Tempdb.ExpressionDataType(fromTable, masterColumn.DatabaseColumnExpression());
                }
                if (dataType == null)
                {
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The data-source button works only when extra sources exist. The menu lists the main
        /// source first, then each extra one, and each item's Tag holds the source object that
        /// dataSourceMenuStrip_ItemClicked reads back.
        /// </summary>
        private void PopulateDataSources()
        {

            if (SDEModelRepository.Instance.DataSources.Count > 0)
            {
                dataSourceButton.Enabled = true;
                dataSourceMenuStrip.Items.Clear();

                ToolStripMenuItem item = new ToolStripMenuItem(this.mainDataSource.Name);
                item.Tag = this.mainDataSource;
                dataSourceMenuStrip.Items.Add(item);

                foreach (ExtensionDataSource ds in SDEModelRepository.Instance.DataSources)
                {
                    ToolStripMenuItem mitem = new ToolStripMenuItem(ds.Name);
                    mitem.Tag = ds;
                    dataSourceMenuStrip.Items.Add(mitem);
                }
            }
            else
            {
                dataSourceButton.Enabled = false;
            }

        }

        private void dataSourceButton_Click(object sender, EventArgs e)
        {
            // Cursor.Position is in screen coordinates, which is what this Show overload takes, so
            // the menu opens at the pointer.
            this.dataSourceMenuStrip.Show(Cursor.Position.X, Cursor.Position.Y);
        }

        /// <summary>
        /// Switches the active source, collapses the mapping panel, and reloads the table list. The
        /// panel returns when a table from an extra source is selected.
        /// </summary>
        private void dataSourceMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)e.ClickedItem;
            activeDataSource = (ExtensionDataSource)item.Tag;
            SetDataSourceUIOptions(false);
            PopulateErpTables();
        }

        /// <summary>
        /// Restores an edited column's table, column, function and key pairs; a new column just
        /// gets the placeholder name. Lookups are by exact text, and a missing table or column
        /// leaves that list unselected.
        /// </summary>
        private void SetEditValues()
        {
            if (IsEdit)
            {
                this.nameTextbox.Text = this.column.Name;

                int index;
                index = fromTableComboBox.FindStringExact(column.FromTable.ErpSourceTable.LogicalName);
                fromTableComboBox.SelectedIndex = index;
                // Setting SelectedIndex above already raises SelectedIndexChanged when the index
                // changes; this call makes sure the column list and mapping panel follow the
                // stored table.
                RepopulateTableAndDependencies();

                index = columnCombobox.FindStringExact(column.FromColumn.ErpColumn.Name);
                columnCombobox.SelectedIndex = index;

                index = 0;
                while (index < this.functionComboBox.Items.Count)
                {
                    // Functions are compared through their text form, matching the same enum name.
                    if (((DenormalizationFunction)this.functionComboBox.Items[index]).Function.ToString() == this.column.Function.ToString())
                    {
                        this.functionComboBox.SelectedIndex = index;
                        break;
                    }
                    index++;
                }
                
                // The grid emptied by RepopulateTableAndDependencies is refilled with the stored
                // pairs, plus one blank row for a new pair.
                keyPairsDataGridView.Rows.Clear();
                foreach (ErpDenormalizationKeyPair keyPair in column.KeyPairs)
                {
                    AddKeyPairRow(keyPair);
                }
                AddKeyPairRow(null);

            }
            else
            {
                this.nameTextbox.Text = Translator.TranslateUI("newColumnNamePlaceholder");
            }
        }

        /// <summary>
        /// Runs on every table selection change, including the reset to -1. The grid always ends
        /// with a single blank row, and the right-hand header shows the table name or nothing.
        /// </summary>
        private void RepopulateTableAndDependencies()
        {
            if (fromTableComboBox.SelectedIndex != -1)
            {
                PopulateErpColumns();
                // For an extra source the mapping controls are reset to "one company" with the
                // first company selected. The second list is filled with the chosen table's
                // columns, and any mapping saved for this table name then overrides the defaults.
                if (activeDataSource != mainDataSource)
                {
                    radioButton1.Checked = true;
                    radioButton2.Checked = false;
                    radioButton3.Checked = false;
                    comboBox1.Enabled = true;
                    comboBox2.Enabled = false;

                    comboBox1.Items.Clear();
                    comboBox1.Items.AddRange(Registry.CompanyRegistry.Instance.Companies.ToArray());
                    comboBox1.SelectedIndex = 0;

                    comboBox2.Items.Clear();
                    // The short name shown in the list is turned back into the first company's
                    // physical table name for NAV before reading, as in the OK handler.
                    string qualifiedName = fromTableComboBox.Text;
                    if (GlobalsRegistry.Data is DynamicsNAVAcceleratorData && activeDataSource.ErpDatabase is ErpNAVSQLServerDatabase)
                    {
                        qualifiedName = Registry.CompanyRegistry.Instance.Companies[0].MakeQualifiedName(qualifiedName);
                    }
                    comboBox2.Items.AddRange(activeDataSource.ErpDatabase.ReadTable(qualifiedName).Columns.ToArray());
                    if (comboBox2.Items.Count > 0)
                    {
                        comboBox2.SelectedIndex = 0;
                    }

                    SetDataSourceUIOptions(true);

                    DataSourceTableMapping mapping = activeDataSource.GetSourceMapping(fromTableComboBox.Text);
                    if (mapping != null)
                    {
                        if (mapping.Type == DataSourceTableMappingType.OneCompany)
                        {
                            // Setting Checked raises RadioButtonsCheckedChanged, which enables the
                            // matching list. An unknown saved value leaves that list with no
                            // selection.
                            this.radioButton1.Checked = true;
                            int index;
                            index = comboBox1.FindStringExact(mapping.MappingValue);
                            comboBox1.SelectedIndex = index;
                        }
                        else if (mapping.Type == DataSourceTableMappingType.ColumnWithCompanyName)
                        {
                            this.radioButton2.Checked = true;
                            int index;
                            index = comboBox2.FindStringExact(mapping.MappingValue);
                            comboBox2.SelectedIndex = index;
                        }
                        else
                        {
                            this.radioButton3.Checked = true;
                        }
                    }

                }
                else
                {
                    this.SetDataSourceUIOptions(false);
                }
            }
            this.destinationColumnCombo.HeaderText = (fromTableComboBox.SelectedIndex != -1) ? fromTableComboBox.Text : "";
            keyPairsDataGridView.Rows.Clear();
            AddKeyPairRow(null);
        }

        /// <summary>
        /// Lists only plain source columns of the chosen table as candidates for the aggregated
        /// value. If the table cannot be read, a message is shown and the list stays empty.
        /// </summary>
        private void PopulateErpColumns()
        {
            if (fromTableComboBox.SelectedIndex != -1)
            {
                columnCombobox.Items.Clear();
                columnCombobox.DisplayMember = "Name";

                string name = fromTableComboBox.Text;
                if (GlobalsRegistry.Data is DynamicsNAVAcceleratorData && activeDataSource.ErpDatabase is ErpNAVSQLServerDatabase)
                {
                    name = companyName + "$" + name;
                }
                ErpTable table = activeDataSource.ErpDatabase.ReadTable(name);
                if (table == null)
                {
                    MessageBox.Show(Translator.TranslateUI("ErrorInvalidErpTable"), Translator.TranslateUI("Error"));
                    return;
                }
                columnCombobox.Items.Clear();

                foreach (ErpColumn col in table.Columns)
                {
                    if (col is ErpSourceColumn)
                    {
                        columnCombobox.Items.Add(col);
                    }
                }
            }
        }

        /// <summary>
        /// Appends one grid row and fills its lists. The left lists this table's columns, the
        /// operator is filled by PopulateJoinOperators, and the right lists the chosen table's
        /// source columns. When keyPair is given, its columns and operator are preselected. Returns
        /// the new row index, or -1 with no row added when the chosen table cannot be read.
        /// </summary>
        private int AddKeyPairRow(ErpDenormalizationKeyPair keyPair)
        {
            string name = fromTableComboBox.Text;
            if (GlobalsRegistry.Data is DynamicsNAVAcceleratorData && activeDataSource.ErpDatabase is ErpNAVSQLServerDatabase)
            {
                name = companyName + "$" + name;
            }
            ErpTable fromTable = activeDataSource.ErpDatabase.ReadTable(name);
            if (fromTable == null)
            {
                MessageBox.Show(Translator.TranslateUI("ErrorInvalidErpTable"), Translator.TranslateUI("Error"));
                return -1;
            }

            int keyPairIndex = keyPairsDataGridView.Rows.Add();
            ErpTable sourceTable = this.table.ErpSourceTable;
            DataGridViewComboBoxCell sourceCell = ((DataGridViewComboBoxCell)this.keyPairsDataGridView.Rows[keyPairIndex].Cells[0]);
            sourceCell.DisplayMember = "Name";
            sourceCell.ValueMember = "Name";
            sourceCell.Items.Clear();
            int sourceIndex = -1;
            foreach (ErpColumn col in sourceTable.Columns)
            {
                // Denormalized columns may serve as the left join column only when
                // IncludeColumnForJoin allows it; other column kinds are not offered.
                if (col is ErpSourceColumn || (col is ErpDenormalizedColumn && IncludeColumnForJoin(sourceTable, col)))
                {
                    int itemIndex = sourceCell.Items.Add(col.Name);
                    if (keyPair != null && col.Name == keyPair.JoinColumn.ErpColumn.Name)
                    {
                        sourceIndex = itemIndex;
                    }
                }
            }

            DataGridViewComboBoxCell destinationCell = ((DataGridViewComboBoxCell)this.keyPairsDataGridView.Rows[keyPairIndex].Cells[2]);
            destinationCell.DisplayMember = "Name";
            destinationCell.ValueMember = "Name";
            destinationCell.Items.Clear();
            int destinationIndex = -1;
            foreach (ErpColumn col in fromTable.Columns)
            {
                if (col is ErpSourceColumn)
                {
                    int itemIndex = destinationCell.Items.Add(col.Name);
                    if (keyPair != null && col.Name == keyPair.JoinFromColumn.ErpColumn.Name)
                    {
                        destinationIndex = itemIndex;
                    }
                }
            }

            DataGridViewComboBoxCell operatorCell = ((DataGridViewComboBoxCell)this.keyPairsDataGridView.Rows[keyPairIndex].Cells[1]);
            PopulateJoinOperators(operatorCell);

            if (keyPair != null)
            {
                if (sourceIndex != -1)
                {
                    sourceCell.Value = sourceCell.Items[sourceIndex];
                }
                if (destinationIndex != -1)
                {
                    destinationCell.Value = destinationCell.Items[destinationIndex];
                }
                for (int i = 0; i < operatorCell.Items.Count; i++)
                {
                    if (operatorCell.Items[i].ToString() == GetOperator(keyPair.JoinOperator))
                    {
                        operatorCell.Value = operatorCell.Items[i];
                        break;
                    }
                }
            }

            return keyPairIndex;
        }

        /// <summary>
        /// Decides whether a column of the extended table may be joined on. Calculated columns are
        /// refused. While editing, the column being edited is refused, and so is any column that
        /// ReferencesDenormalizedColumn links to it. Everything else is allowed.
        /// </summary>
        private bool IncludeColumnForJoin(ErpTable table, ErpColumn column)
        {
            if (column is ErpCalculatedColumn)
            {
                return false;
            }
            if (column is ErpDenormalizedColumn)
            {
                if (!IsEdit)
                {
                    return true;
                }
                else if (IsEdit && (column == this.column))
                {
                    return false;
                }
                else if (IsEdit && table.ReferencesDenormalizedColumn((ErpDenormalizedColumn)column, this.column))
                {
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// The five texts must match the cases in both GetOperator methods, or a saved operator
        /// cannot be shown again and an unknown text is read back as equals. The first item, "=",
        /// is the default.
        /// </summary>
        private void PopulateJoinOperators(DataGridViewComboBoxCell cell)
        {
            cell.DisplayMember = "Name";
            cell.ValueMember = "Name";
            cell.Items.Clear();
            cell.Items.Add("=");
            cell.Items.Add(">");
            cell.Items.Add(">=");
            cell.Items.Add("<");
            cell.Items.Add("<=");
            cell.Value = cell.Items[0];
        }

        /// <summary>
        /// True when every row has both its first and second cells (source and operator) set, which
        /// tells the dirty-state handler to append a new blank row. An empty grid also returns
        /// true.
        /// </summary>
        private bool ValidateAddKeyPairRow()
        {
            bool result = true;
            for (int i = 0; i < this.keyPairsDataGridView.RowCount & result; i++)
            {
                DataGridViewComboBoxCell sourceField = ((DataGridViewComboBoxCell)this.keyPairsDataGridView.Rows[i].Cells[0]);
                DataGridViewComboBoxCell operatorField = ((DataGridViewComboBoxCell)this.keyPairsDataGridView.Rows[i].Cells[1]);
                if (sourceField.Value == null || operatorField.Value == null)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Committing at once lets a combo pick update the cell Value immediately instead of when
        /// focus leaves the cell, so the check below sees the new choice. Once every row is filled,
        /// a blank row is added for the next pair.
        /// </summary>
        private void keyPairsDataGridView_CurrentCellDirtyStateChanged_1(object sender, EventArgs e)
        {
            if (keyPairsDataGridView.IsCurrentCellDirty)
            {
                keyPairsDataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }

            if (this.ValidateAddKeyPairRow())
            {
                AddKeyPairRow(null);
            }
        }

        /// <summary>
        /// Hiding the panel collapses it and lets the grid take its space. The grid starts at y
        /// 211; its height grows from 118 to 118 + 76 + 17 = 211, the 17-pixel gap plus the
        /// 76-pixel panel, so its bottom moves from 329 to 422, the panel's bottom edge.
        /// </summary>
        private void SetDataSourceUIOptions(bool visible)
        {
            panel2.Height = (visible ? 76 : 0);
            keyPairsDataGridView.Height = (visible ? 118 : 118 + 76 + 17);
            radioButton1.Visible = visible;
            radioButton2.Visible = visible;
            radioButton3.Visible = visible;
            comboBox1.Visible = visible;
            comboBox2.Visible = visible;
        }

        /// <summary>
        /// Shared by all three radio buttons. The company list is enabled only for "one company"
        /// and the column list only for "column with company names". The redundant Checked writes
        /// keep exactly one button set.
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
        /// Maps grid text to the enum; any text outside the four cases, including "=", gives
        /// Equals.
        /// </summary>
        private ErpDenormalizationOperator GetOperator(string op)
        {
            ErpDenormalizationOperator result = ErpDenormalizationOperator.Equals;
            switch (op)
            {
                case ">":
                    result = ErpDenormalizationOperator.GreaterThan;
                    break;
                case ">=":
                    result = ErpDenormalizationOperator.GreaterThanOrEqual;
                    break;
                case "<":
                    result = ErpDenormalizationOperator.SmallerThan;
                    break;
                case "<=":
                    result = ErpDenormalizationOperator.SmallerThanOrEqual;
                    break;
                default:
                    result = ErpDenormalizationOperator.Equals;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Inverse of the string overload, used to reselect a stored operator in the grid; unlisted
        /// values give "=".
        /// </summary>
        private string GetOperator(ErpDenormalizationOperator op)
        {
            string result = "=";
            switch (op)
            {
                case ErpDenormalizationOperator.GreaterThan:
                    result = ">";
                    break;
                case ErpDenormalizationOperator.GreaterThanOrEqual:
                    result = ">=";
                    break;
                case ErpDenormalizationOperator.SmallerThan:
                    result = "<";
                    break;
                case ErpDenormalizationOperator.SmallerThanOrEqual:
                    result = "<=";
                    break;
                default:
                    result = "=";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Any selection change, including the programmatic reset to -1, rebuilds columns, mapping
        /// controls and key pairs.
        /// </summary>
        private void fromTableComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            RepopulateTableAndDependencies();
        }

    }
}
