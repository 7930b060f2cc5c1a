/*
 * Adds a join from an existing dimension table to another ERP table and stores that join in the
 * shared dimension's relations. The constructor fixes the source side: its table and its data
 * source. The destination side follows activeDataSource, which the data-source menu can change;
 * each change reloads the destination list and clears the key grid. Picking a destination table
 * clears the key-pair grid and adds one row with column choices for both tables. For a destination
 * that is not in the main data source, it also shows the company-mapping options. OK runs a fixed
 * chain of checks, builds an ExtensionJoin from the filled key rows, saves any company mapping and
 * then closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Accelerator.Core;
using Accelerator.Core.ExtensionModel;
using Accelerator.Core.ProductRename.Service.NAV;
using Accelerator.Pages.PageControls;
using Accelerator.Properties;
using Accelerator.Registry;

namespace Accelerator.Pages.UIForms
{
    /// <summary>
	///    Summary description for Accelerator Add Table Form
	/// </summary>
	public class AddTableForm : Form
	{
		#region Member Variables
		#region Private Member Variables

		/// <summary>
		/// Safe name of the first registered company. For the NAV case it is joined with "$" to a
		/// bare table name, so "Customer" is read as "companyA$Customer".
		/// </summary>
		private string companyName;
		/// <summary>
		/// Dimension that receives the new join. The OK handler also searches its key attribute
		/// table and its existing relations to reject duplicates.
		/// </summary>
		private ExtensionSharedDimension selectedDimension;
		/// <summary>
		/// Existing table that becomes the SourceTable of the new join. Its logical name fills the
		/// read-only source combo.
		/// </summary>
		private ExtensionTable selectedSourceTable;

		/// <summary>
		/// Data source for the destination side. It starts as mainDataSource and changes only
		/// through the data-source menu.
		/// </summary>
		private ExtensionDataSource activeDataSource;
		/// <summary>
		/// Data source for the source side. It is set once in the constructor from the source
		/// table, or mainDataSource when that table has none.
		/// </summary>
		private ExtensionDataSource sourceDataSource;
        /// <summary>
        /// Built once per form from the product display name and the first company's ERP database,
        /// so at least one company must be registered. Every "is this the main source" test
        /// compares references with this instance, and the first menu entry's Tag is this same
        /// object, so choosing it again restores the match.
        /// </summary>
        private ExtensionDataSource mainDataSource =
            new ExtensionDataSource(GlobalsRegistry.Product.DisplayName, 
                CompanyRegistry.Instance.Companies[0].ErpDatabase);

        private IContainer components;
        private RedHeadingDescription redHeadingDescription1;
        private Pages.PageControls.BottomButtonPanel bottomButtonPanel1;
        private Button okButton;
        private Button cancelButton;
        private Panel mainPanel;
        private ComboBox destinationTableComboBox;
        private ComboBox sourceTableComboBox;
        private Label destinationTableLabel;
        private Label sourceTableLabel;
        private DataGridView keyPairsDataGridView;
        private DataGridViewComboBoxColumn sourceColumnCombo;
        private DataGridViewComboBoxColumn destinationColumnCombo;
        private Button dataSourceButton;
        private ToolTip dataSourceToolTip;
        private ContextMenuStrip dataSourceMenuStrip;
        private Panel panel1;
        /// <summary>
        /// The three radio buttons map to the OneCompany, ColumnWithCompanyName and AllCompanies
        /// mapping types, in that order, both when an existing mapping is loaded and when OK saves
        /// one.
        /// </summary>
        private RadioButton radioButton3;
        private RadioButton radioButton2;
        private RadioButton radioButton1;
        /// <summary>
        /// Holds the destination table's columns for the ColumnWithCompanyName mapping.
        /// </summary>
        private ComboBox comboBox2;
        /// <summary>
        /// Holds the registered companies for the OneCompany mapping. DisplayMember "Name" shows
        /// company names, and the saved mapping value is this combo's Text.
        /// </summary>
        private ComboBox comboBox1;
        #endregion

        #endregion

		#region Public Functions

        /// <summary>
		/// Constructor
		/// </summary>
		public AddTableForm(ExtensionTable extensionTable, ExtensionSharedDimension dimension)
		{
			// Controls must exist before they are translated, resized or filled below.
			InitializeComponent();
		    this.Font = UIRegistry.MainFont;

            // activeDataSource must be set before PopulateErpTables, which reads tables from it.
            // The mapping panel starts hidden because the main source needs no company mapping.
            this.activeDataSource = mainDataSource;
            SetDataSourceUIOptions(false);

            if (extensionTable.DataSource != null)
            {
                this.sourceDataSource = extensionTable.DataSource;
            }
            else
            {
                this.sourceDataSource = mainDataSource;
            }
            

            Text = Translator.TranslateUI("addTableToCollection");
            okButton.Text = Translator.TranslateUI("ok");
            cancelButton.Text = Translator.TranslateUI("cancel");
            destinationColumnCombo.HeaderText = Translator.TranslateUI("addTableDestinationColumnsHeading");
            sourceColumnCombo.HeaderText = Translator.TranslateUI("addTableSourceColumnsHeading");
            destinationTableLabel.Text = Translator.TranslateUI("addTableDestinationTableHeading");
            sourceTableLabel.Text = Translator.TranslateUI("addTableSourceTableHeading");
		    redHeadingDescription1.HeadingText = Translator.TranslateUI("addTableDescription");


            radioButton1.Text = Translator.TranslateUI("dataIsForSelectedCompany");
            radioButton2.Text = Translator.TranslateUI("thisColumnHasCompanyNames");
            radioButton3.Text = Translator.TranslateUI("addDataOnceForEachCompany");

            this.selectedDimension = dimension;
            this.selectedSourceTable = extensionTable;

            
		    companyName = RenameHelper.MakeSafeName(CompanyRegistry.Instance.Companies[0],
                CompanyRegistry.Instance.Companies[0].Name, false);

		    // The source combo is disabled in the designer and has no items. Its Text is the only
		    // record of the source table name, and key-row filling and OK both read it back.
		    string sourceTableString = extensionTable.ErpSourceTable.LogicalName;
			this.sourceTableComboBox.Text = sourceTableString;

            // Fills the destination list and clears the grid. No key row exists until a
            // destination table is picked.
            PopulateErpTables();

            // Builds the data-source menu after the destination list so the button state matches
            // the registered sources.
            PopulateDataSources();
      
        }

	    #endregion

		#region Private (Signal * UI Thread) Functions

	    /// <summary>
	    /// Lists the tables of activeDataSource in the destination combo, hiding per-company names
	    /// in the NAV case, then clears the current selection and key rows. It runs at construction
	    /// and after each data-source switch.
	    /// </summary>
	    private void PopulateErpTables()
	    {
	        // Keeps the button's tooltip showing which data source the destination list comes
	        // from.
	        dataSourceToolTip.SetToolTip(this.dataSourceButton, activeDataSource.Name);
	        string companyName = RenameHelper.MakeSafeName(CompanyRegistry.Instance.Companies[0], 
                CompanyRegistry.Instance.Companies[0].Name, false);

			// The true argument is passed to GetTables unchanged.
			List<string> erpTableNames = activeDataSource.ErpDatabase.GetTables(true);
			List<string> validTableNames = new List<string>();
			foreach (string erpTable in erpTableNames)
			{
				// if it's NAV and native NAV database
				if (GlobalsRegistry.Data is DynamicsNAVAcceleratorData
				    && activeDataSource.ErpDatabase is ErpNAVSQLServerDatabase)
				{
				    string appID = ((ErpNAVSQLServerDatabase) activeDataSource.ErpDatabase).BCBaseApplicationID;
                    string thisErpTable = erpTable;
					// Tables whose names start with "$ndo$" are never listed.
					if (!erpTable.StartsWith("$ndo$"))
					{
						if (GlobalsRegistry.Product.Generation >= ERPGeneration.BC)
						{
                            
							// For product generation 5 or higher, an application-ID suffix is
							// removed first. For example, "companyA$Customer$" followed by the ID
							// becomes "companyA$Customer".
							if (thisErpTable.EndsWith("$" + appID))
							{
								thisErpTable = thisErpTable.Replace("$" + appID, "");
							}
							else if ((from x in thisErpTable where x == '$' select x).Count() == 2)
							{
								thisErpTable = thisErpTable.Substring(0, thisErpTable.LastIndexOf("$"));
							}
						}

						// Only names that still contain "$" are listed. A name such as "User" with
						// no "$" never reaches the combo on this path.
						if (thisErpTable.Contains("$"))
						{
							// Names that differ only in their company part give the same stripped
							// name. The check below keeps one entry for each.
							thisErpTable = CompanyRegistry.Instance.StripCompanyName(thisErpTable);	
						    if (!StringInList(validTableNames, thisErpTable))
						    {
						        validTableNames.Add(thisErpTable);
						    }
						}
					}
				}
                else
                {
                    // Outside the NAV case, every table is added as returned, with no duplicate
                    // check.
                    validTableNames.Add(erpTable);
                }
			}
			// Sorts the combined list of names before it is shown.
			validTableNames.Sort();

			this.destinationTableComboBox.Items.Clear();
			foreach (string erpTable in validTableNames)
			{
                this.destinationTableComboBox.Items.Add(erpTable);
			}
            // Clears the selection and text so no table from the previous data source stays
            // selected. This is also the state the OK check for SelectedIndex -1 rejects.
            this.destinationTableComboBox.SelectedIndex = -1;
            this.destinationTableComboBox.Text = "";

            // Key rows hold columns of the old destination table, so they are dropped.
            keyPairsDataGridView.Rows.Clear();
	    }

	    /// <summary>
	    /// Enables the data-source button only when the repository has extra sources. The menu then
	    /// lists the main source first and each extra source after it, each item's Tag holding the
	    /// ExtensionDataSource.
	    /// </summary>
	    private void PopulateDataSources()
	    {
	        if (SDEModelRepository.Instance.DataSources.Count > 0)
	        {
	            this.dataSourceButton.Enabled = true;
	            this.dataSourceMenuStrip.Items.Clear();
	            
                ToolStripMenuItem mainDataSourceMenuItem = new ToolStripMenuItem(mainDataSource.Name);
                mainDataSourceMenuItem.Tag = mainDataSource;
                dataSourceMenuStrip.Items.Add(mainDataSourceMenuItem);

                foreach (ExtensionDataSource source in SDEModelRepository.Instance.DataSources)
                {
                    ToolStripMenuItem thisMenuItem = new ToolStripMenuItem(source.Name);
                    thisMenuItem.Tag = source;
                    dataSourceMenuStrip.Items.Add(thisMenuItem);
                }
            }
            else
	        {	     
	            this.dataSourceButton.Enabled = false;
	        }
	    }

        /// <summary>
        /// Linear search with ordinal string equality. It returns true if any element matches,
        /// false for an empty list.
        /// </summary>
        private bool StringInList(List<string> searchList, string toFind)
        {
            bool stringInList = false;
            foreach (string str in searchList)
            {
                if (str == toFind)
                {
                    stringInList = true;
                }
            }
            return stringInList;
        }

	    /// <summary>
	    /// Runs when a destination is picked. It resets the company-mapping controls for external
	    /// sources, then rebuilds the key grid with one fresh row.
	    /// </summary>
	    private void destinationTableComboBox_SelectedIndexChanged(object sender, EventArgs e)
	    {
            if (activeDataSource != mainDataSource)
            {
                // Defaults to OneCompany with the first company selected. A saved mapping found
                // below overrides this.
                this.radioButton1.Checked = true;
                this.radioButton2.Checked = false;
                this.radioButton3.Checked = false;
                this.comboBox1.Enabled = true;
                this.comboBox2.Enabled = false;

                this.comboBox1.Items.Clear();
                this.comboBox1.Items.AddRange(CompanyRegistry.Instance.Companies.ToArray());
                this.comboBox1.SelectedIndex = 0;

                this.comboBox2.Items.Clear();
                // Reads the destination with the company prefix in the NAV case, as key rows and
                // OK do.
                string mappingTable = this.destinationTableComboBox.Text;
                if (GlobalsRegistry.Data is DynamicsNAVAcceleratorData
                    && activeDataSource.ErpDatabase is ErpNAVSQLServerDatabase)
                {
                    mappingTable = companyName + "$" + mappingTable;
                }
                this.comboBox2.Items.AddRange(activeDataSource.ErpDatabase.ReadTable(mappingTable).Columns.ToArray());
                if (this.comboBox2.Items.Count > 0)
                {
                    this.comboBox2.SelectedIndex = 0;
                }

                // Shows the mapping panel and shrinks the grid to fit above it.
                SetDataSourceUIOptions(true);

                //if we are reopening the add table for a table already in existence, 
                //take its values and fix it in there
                DataSourceTableMapping existingTableMapping = 
                    activeDataSource.GetSourceMapping(destinationTableComboBox.Text);
                // A mapping is stored per data source under the bare destination table name.
                // Reopening an external table restores its radio choice and value.
                if (existingTableMapping != null)
                {
                    if (existingTableMapping.Type == DataSourceTableMappingType.OneCompany)
                    {
                        this.radioButton1.Checked = true;
                        // FindStringExact returns -1 when the saved value is no longer listed, and
                        // index -1 leaves the combo with no selection.
                        int selectedIndex = this.comboBox1.FindStringExact(existingTableMapping.MappingValue);
                        this.comboBox1.SelectedIndex = selectedIndex;
                    }
                    else if (existingTableMapping.Type == DataSourceTableMappingType.ColumnWithCompanyName)
                    {
                        this.radioButton2.Checked = true;
                        int selectedIndex = this.comboBox2.FindStringExact(existingTableMapping.MappingValue);
                        this.comboBox2.SelectedIndex = selectedIndex;
                    }
                    else
                    {
                        this.radioButton3.Checked = true;
                    }
                }

            }
            else
            {
                SetDataSourceUIOptions(false);
            }

            keyPairsDataGridView.Rows.Clear();
	        // Starts the grid with one row. Later rows come from the dirty-state handler.
	        AddKeyPairRow();
	    }

	    /// <summary>
	    /// Appends one key-pair row. Cell 0 lists the source table's columns and cell 1 lists the
	    /// destination table's columns. A cell's Value is the chosen column's Name string, which OK
	    /// passes to FindColumn.
	    /// </summary>
	    private void AddKeyPairRow()
	    {
	        string destinationTable = destinationTableComboBox.Text;

	        if (GlobalsRegistry.Data is DynamicsNAVAcceleratorData
	            && activeDataSource.ErpDatabase is ErpNAVSQLServerDatabase)
	        {
	            // In the NAV case a table is read under its company-prefixed name, as in
	            // "companyA$Item".
	            destinationTable = companyName + "$" + destinationTable;
	        }

            ErpTable erpTableFound = activeDataSource.ErpDatabase.ReadTable(destinationTable);
			// When the destination table cannot be read, an error is shown and no row is added, so
			// the grid can stay empty.
			if (erpTableFound == null)
			{
				MessageBox.Show(Translator.TranslateUI("ErrorInvalidErpTable"), Translator.TranslateUI("Error"));
				return;
			}
		

            int targetKeyRow = keyPairsDataGridView.Rows.Add();
	        string sourceTable = sourceTableComboBox.Text;

            if (GlobalsRegistry.Data is DynamicsNAVAcceleratorData
                && sourceDataSource.ErpDatabase is ErpNAVSQLServerDatabase)
            {
                sourceTable = companyName + "$" + sourceTable;
            }

            ErpTable erpSourceTable = sourceDataSource.ErpDatabase.ReadTable(sourceTable);

			//populate source keys from the sourceTable
            DataGridViewComboBoxCell sourceCell =
                (DataGridViewComboBoxCell)keyPairsDataGridView.Rows[targetKeyRow].Cells[0];
			// ValueMember "Name" makes the cell store the column name string rather than the
			// ErpColumn object.
			sourceCell.DisplayMember = "Name";
			sourceCell.ValueMember = "Name";
			sourceCell.Items.Clear();

			foreach (ErpColumn column in erpSourceTable.Columns)
			{
				sourceCell.Items.Add(column);
			}

			//populate target (dimension) keys from the dimension table
		    DataGridViewComboBoxCell destinationCell =
		        (DataGridViewComboBoxCell)keyPairsDataGridView.Rows[targetKeyRow].Cells[1];
			destinationCell.DisplayMember = "Name";
			destinationCell.ValueMember = "Name";
			destinationCell.Items.Clear();

			foreach (ErpColumn column in erpTableFound.Columns)
			{
				destinationCell.Items.Add(column);
			}
	    }

	    /// <summary>
	    /// Returns true only when every existing row has both a source and a destination column.
	    /// With zero rows it returns true.
	    /// </summary>
	    private bool ValidateAddKeyPairRow()
        {
            bool success = true;

            //Don't add a new row while any key pair is incomplete

			for (int row = 0; row < keyPairsDataGridView.RowCount && success; row++)
			{
				DataGridViewComboBoxCell cellSource =
				    (DataGridViewComboBoxCell) keyPairsDataGridView.Rows[row].Cells[0];
			    DataGridViewComboBoxCell cellDestination =
			        (DataGridViewComboBoxCell) keyPairsDataGridView.Rows[row].Cells[1];

			    if (cellSource.Value == null || cellDestination.Value == null)
				{
					success = false;
					break;
				}
			}

            return success;        
	    }

		/// <summary>
		/// Fires as soon as a combo cell is edited. An empty row is added only after every row is
		/// complete, so the grid keeps one blank row at the end.
		/// </summary>
		private void keyPairsDataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
		{
            if (keyPairsDataGridView.IsCurrentCellDirty)
            {
                // Commits immediately so the picked column is already in the cell's Value when the
                // rows are checked below.
                keyPairsDataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }

            if (ValidateAddKeyPairRow())
            {
                AddKeyPairRow();
            }
		}


		/// <summary>
		/// Checks run in a fixed order and later ones are skipped once error is set, so only the
		/// first failure's message is shown. On success it builds the join, saves any company
		/// mapping and closes the dialog with OK.
		/// </summary>
		private void okButton_Click(object sender, EventArgs e)
		{
            string errorMessage = "";
            bool error = false;

		    if (destinationTableComboBox.SelectedIndex == -1)
		    {
				error = true;
				errorMessage = Translator.TranslateUI("addTableErrorSelectTableAndKeys");
		    }

            // Without a readable destination no row may have been added, so an empty grid is
            // rejected here.
            if (!error && keyPairsDataGridView.Rows.Count < 1)
		    {
                error = true;
                errorMessage = Translator.TranslateUI("addTableErrorSelectTableAndKeys");
		    }

            if (!error)
            {
                string destinationTablename = destinationTableComboBox.Text;

                if (GlobalsRegistry.Data is DynamicsNAVAcceleratorData
                    && activeDataSource.ErpDatabase is ErpNAVSQLServerDatabase)
                {
                    destinationTablename = companyName + "$" + destinationTablename;
                }

                ErpTable destinationErpTable = activeDataSource.ErpDatabase.ReadTable(destinationTablename);

                
                //Check if dimension already contains this table
                //You can never have the same destination table twice
                if (destinationErpTable.Name == selectedDimension.KeyAttributeTable.ErpSourceTable.Name)
                {
                    if ((activeDataSource == mainDataSource && selectedDimension.KeyAttributeTable.DataSource == null)
                         || (selectedDimension.KeyAttributeTable.DataSource != null 
                         && activeDataSource.Name == selectedDimension.KeyAttributeTable.DataSource.Name))
                    {
                        error = true;
                        errorMessage = Translator.TranslateUI("addTableErrorTableExistsInCollection");
                    }

                }
                if (!error)
				{

                    // The same name and data-source rule is applied to both ends of every existing
                    // relation in the dimension.
                    foreach (ExtensionJoin extRelation in selectedDimension.Relations)
                    {
                        if ((destinationErpTable.Name == extRelation.DestinationTable.ErpSourceTable.Name
                             && ((activeDataSource == mainDataSource && extRelation.DestinationTable.DataSource == null)
                                    || (extRelation.DestinationTable.DataSource != null
                                    && activeDataSource.Name == extRelation.DestinationTable.DataSource.Name)))
                            || (destinationErpTable.Name == extRelation.SourceTable.ErpSourceTable.Name
                            && ((activeDataSource == mainDataSource && extRelation.SourceTable.DataSource == null)
                                || (extRelation.SourceTable.DataSource != null
                                && activeDataSource.Name == extRelation.SourceTable.DataSource.Name))))
                        {
                            error = true;
						    errorMessage = Translator.TranslateUI("addTableErrorTableExistsInCollection");
						    break;
                        }

                    }
				}				

			}

            if (!error)
			{
			    //can't have close but no cigar - must have at least to, from for 1
			    bool atLeastOne = false;
                
				for (int row = 0; row < keyPairsDataGridView.RowCount && !error; row++)
				{
				    DataGridViewComboBoxCell cellSource =
				        (DataGridViewComboBoxCell) keyPairsDataGridView.Rows[row].Cells[0];
				    DataGridViewComboBoxCell cellDestination =
				        (DataGridViewComboBoxCell) keyPairsDataGridView.Rows[row].Cells[1];
					// Rows with at least one value pass this check. The blank trailing row is
					// skipped, and half-filled rows are handled by the next check.
					if (cellSource.Value != null || cellDestination.Value != null)
					{
						atLeastOne = true;
						break;
					}
				}

				if (!atLeastOne)
				{
					error = true;
					errorMessage = Translator.TranslateUI("addTableErrorSelectTableAndKeys");
				}

			}     

            if (!error)
			{
				for (int row = 0; row < keyPairsDataGridView.RowCount && !error; row++)
				{
                    DataGridViewComboBoxCell cellSource =
                        (DataGridViewComboBoxCell) keyPairsDataGridView.Rows[row].Cells[0];
                    DataGridViewComboBoxCell cellDestination =
                        (DataGridViewComboBoxCell) keyPairsDataGridView.Rows[row].Cells[1];
					// A row with exactly one side set is rejected. Rows with both sides empty are
					// ignored everywhere below.
					if ((cellSource.Value == null && cellDestination.Value != null) 
                        || (cellSource.Value != null && cellDestination.Value == null))
					{
						error = true;
						errorMessage = Translator.TranslateUI("addTableErrorSelectEqualNumberOfKeyColumns");
						break;
					}
				}

			} 

            if (!error)
            {
                for (int row = 0; row < keyPairsDataGridView.RowCount && !error; row++)
                {
                    DataGridViewComboBoxCell cellSource =
                        (DataGridViewComboBoxCell)keyPairsDataGridView.Rows[row].Cells[0];
                    DataGridViewComboBoxCell cellDestination =
                        (DataGridViewComboBoxCell)keyPairsDataGridView.Rows[row].Cells[1];

                    if (cellSource.Value != null && cellDestination.Value != null)
                    {

                        // Both tables are re-read for each row with the same company-prefix rule
                        // used when the row was filled, so FindColumn sees the same column set.
                        string sourceTablename = sourceTableComboBox.Text;

                        if (GlobalsRegistry.Data is DynamicsNAVAcceleratorData
                            && sourceDataSource.ErpDatabase is ErpNAVSQLServerDatabase)
                        {
                            sourceTablename = companyName + "$" + sourceTablename;
                        }
                        
						ErpColumn sourceColumn = sourceDataSource.ErpDatabase
                            .ReadTable(sourceTablename)
                            .FindColumn(cellSource.Value.ToString());

                        string destTablename = destinationTableComboBox.Text;
                        if (GlobalsRegistry.Data is DynamicsNAVAcceleratorData
                            && activeDataSource.ErpDatabase is ErpNAVSQLServerDatabase)
                        {
                            destTablename = companyName + "$" + destTablename;
                        }

                        ErpColumn destinationColumn = activeDataSource.ErpDatabase
                            .ReadTable(destTablename)
                            .FindColumn(cellDestination.Value.ToString());

                        //Key pair datatypes must match
                        if (sourceColumn.DataType.Datatype != destinationColumn.DataType.Datatype)
                        {
                            error = true;
                        errorMessage = Translator.TranslateUI("addTableErrorKeyColumnDatatypeMismatch");
                        break;
                            
                        }
                    }
                }
            }

			if (error)
			{
				MessageBox.Show(errorMessage, Translator.TranslateUI("error"),
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}



			// Create relation from the source (Erp) table and new erp table
            string erpSourceTableName = sourceTableComboBox.Text;

            if (GlobalsRegistry.Data is DynamicsNAVAcceleratorData
                && sourceDataSource.ErpDatabase is ErpNAVSQLServerDatabase)
            {
                erpSourceTableName = companyName + "$" + erpSourceTableName;
            }

			ErpTable erpSourceTable = sourceDataSource.ErpDatabase.ReadTable(erpSourceTableName);

            string erpDestinationTableName = destinationTableComboBox.Text;
            if (GlobalsRegistry.Data is DynamicsNAVAcceleratorData
                && activeDataSource.ErpDatabase is ErpNAVSQLServerDatabase)
            {
                erpDestinationTableName = companyName + "$" + erpDestinationTableName;
            }

            ErpTable erpDestinationTable = activeDataSource.ErpDatabase.ReadTable(erpDestinationTableName);
			         
			ExtensionJoin extensionJoin = ExtensionJoin.CreateInstance();

            extensionJoin.JoinOrigin = ExtensionOrigin.UserCreated;

            // The destination becomes a new user-created base table that cannot be extended. Its
            // LogicalName is the ERP table name, which includes the company prefix in the NAV
            // case.
            extensionJoin.DestinationTable = new ExtensionTable();
			extensionJoin.DestinationTable.ErpSourceTable = erpDestinationTable;
			extensionJoin.DestinationTable.LogicalName = erpDestinationTable.Name;
			extensionJoin.DestinationTable.Type = ExtensionType.Base;
			extensionJoin.DestinationTable.IsExtendable = false;
			extensionJoin.DestinationTable.TableState = ExternalTableState.External;
			extensionJoin.DestinationTable.Origin = ExtensionOrigin.UserCreated;

            // DataSource stays null for the main source. The duplicate checks above treat that
            // null as the main source.
            if (activeDataSource != mainDataSource)
            {
                extensionJoin.DestinationTable.DataSource = activeDataSource;
            }

            // The source end reuses the existing table object rather than a copy.
            extensionJoin.SourceTable = selectedSourceTable;

		    for (int row = 0; row < keyPairsDataGridView.RowCount && !error; row++)
		    {
		        DataGridViewComboBoxCell cellSource =
		            (DataGridViewComboBoxCell) keyPairsDataGridView.Rows[row].Cells[0];
		        DataGridViewComboBoxCell cellDestination =
		            (DataGridViewComboBoxCell) keyPairsDataGridView.Rows[row].Cells[1];

                // Each complete row adds one column to SourceColumns and one to
                // DestinationColumns, so the two lists stay the same length and are paired by
                // position.
                if (cellSource.Value != null && cellDestination.Value != null)
				{
                    ExtensionColumn extensionColumnSource = new ExtensionColumn();
					ErpColumn sourceColumn = erpSourceTable.FindColumn(cellSource.Value.ToString());
					extensionColumnSource.Name = sourceColumn.Name;
					extensionColumnSource.ErpColumn = sourceColumn;
					extensionJoin.SourceColumns.Add(extensionColumnSource);

                    ExtensionColumn extensionColumnDestination = new ExtensionColumn();
					ErpColumn destinationColumn = erpDestinationTable.FindColumn(cellDestination.Value.ToString());
					extensionColumnDestination.Name = destinationColumn.Name;
					extensionColumnDestination.ErpColumn = destinationColumn;
					extensionJoin.DestinationColumns.Add(extensionColumnDestination);
				}

			}

		    // Company mappings are written only for external sources, keyed by the bare
		    // destination name so the selection handler can restore them.
		    if (activeDataSource != mainDataSource)
		    {
                if (radioButton1.Checked)
                {
                    activeDataSource.UpdateOrAddSourceMapping(DataSourceTableMappingType.OneCompany,
                       destinationTableComboBox.Text, comboBox1.Text);
                }
                else if (radioButton2.Checked)
                {
                    activeDataSource.UpdateOrAddSourceMapping(DataSourceTableMappingType.ColumnWithCompanyName,
                        destinationTableComboBox.Text, comboBox2.Text);
                }
                else
                {
                    // AllCompanies stores an empty mapping value.
                    activeDataSource.UpdateOrAddSourceMapping(DataSourceTableMappingType.AllCompanies,
                        destinationTableComboBox.Text, "");
                }

            }

			// The relation is added only after all checks pass. Cancel and failed checks leave the
			// dimension unchanged.
			selectedDimension.Relations.Add(extensionJoin);

            // Setting DialogResult closes the modal dialog and reports OK to the caller.
            DialogResult = DialogResult.OK;

		}

        private void cancelButton_Click(object sender, EventArgs e)
		{
            DialogResult = DialogResult.Cancel;
		}

	    private void dataSourceButton_Click(object sender, EventArgs e)
	    {
            // Opens the menu at the current mouse position in screen coordinates.
            dataSourceMenuStrip.Show(Cursor.Position.X, Cursor.Position.Y);
	    }

	    private void dataSourceMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
	    {
            ToolStripMenuItem selectedItem = (ToolStripMenuItem)e.ClickedItem;

	        // Tag holds the data source for that item, either the shared mainDataSource instance
	        // or one repository source.
	        this.activeDataSource = (ExtensionDataSource) selectedItem.Tag;
            // Hides the mapping panel until a destination is chosen again. PopulateErpTables then
            // replaces the destination list and clears the key rows.
            SetDataSourceUIOptions(false);
            PopulateErpTables();
        }

	    /// <summary>
	    /// Switches between two layouts. Hidden, the grid is 250 tall from y 66 and ends at 316.
	    /// Shown, it shrinks to 177 and ends at 243, leaving room for the 78-tall panel at y 254,
	    /// which ends at 332 inside the 343-tall main panel.
	    /// </summary>
	    private void SetDataSourceUIOptions(bool visible)
	    {
	        this.panel1.Height = (visible) ? 78 : 0;
	        this.keyPairsDataGridView.Height = (visible) ? 177 : 250;
            this.radioButton1.Visible = visible;
            this.radioButton2.Visible = visible;
            this.radioButton3.Visible = visible;
            this.comboBox1.Visible = visible;
            this.comboBox2.Visible = visible;
	    }

	    /// <summary>
	    /// Shared handler for all three radio buttons. It enables only the combo for the checked
	    /// choice: companies for the first, columns for the second, neither for the third.
	    /// </summary>
	    private void RadioButtonsCheckedChanged(object sender, EventArgs e)
	    {
            if (this.radioButton1.Checked)
	        {
                this.radioButton1.Checked = true;
                this.radioButton2.Checked = false;
                this.radioButton3.Checked = false;

                comboBox1.Enabled = true;
                comboBox2.Enabled = false;
            }
	        else if (this.radioButton2.Checked)
	        {
                this.radioButton1.Checked = false;
                this.radioButton2.Checked = true;
                this.radioButton3.Checked = false;

                comboBox1.Enabled = false;
                comboBox2.Enabled = true;
            }
	        else
	        {
                this.radioButton1.Checked = false;
                this.radioButton2.Checked = false;
                this.radioButton3.Checked = true;

                comboBox1.Enabled = false;
                comboBox2.Enabled = false;
            }

	    }

	    #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the tooltip and context menu strip, so disposing it releases both.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddTableForm));
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.dataSourceButton = new System.Windows.Forms.Button();
            this.keyPairsDataGridView = new System.Windows.Forms.DataGridView();
            this.sourceColumnCombo = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.destinationColumnCombo = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.destinationTableLabel = new System.Windows.Forms.Label();
            this.sourceTableLabel = new System.Windows.Forms.Label();
            this.sourceTableComboBox = new System.Windows.Forms.ComboBox();
            this.destinationTableComboBox = new System.Windows.Forms.ComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.redHeadingDescription1 = new Accelerator.Pages.PageControls.RedHeadingDescription();
            this.bottomButtonPanel1 = new Accelerator.Pages.PageControls.BottomButtonPanel();
            this.dataSourceToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.dataSourceMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mainPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.keyPairsDataGridView)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(480, 390);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 14;
            this.okButton.Text = "button1";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.Location = new System.Drawing.Point(561, 390);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 13;
            this.cancelButton.Text = "button1";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // mainPanel
            // 
            this.mainPanel.BackColor = System.Drawing.Color.White;
            this.mainPanel.Controls.Add(this.dataSourceButton);
            this.mainPanel.Controls.Add(this.keyPairsDataGridView);
            this.mainPanel.Controls.Add(this.destinationTableLabel);
            this.mainPanel.Controls.Add(this.sourceTableLabel);
            this.mainPanel.Controls.Add(this.sourceTableComboBox);
            this.mainPanel.Controls.Add(this.destinationTableComboBox);
            this.mainPanel.Controls.Add(this.panel1);
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Location = new System.Drawing.Point(0, 32);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(653, 343);
            this.mainPanel.TabIndex = 15;
            // 
            // dataSourceButton
            // 
            this.dataSourceButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.dataSourceButton.FlatAppearance.BorderSize = 0;
            this.dataSourceButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.dataSourceButton.ForeColor = System.Drawing.Color.White;
            this.dataSourceButton.Image = global::Accelerator.Properties.Resources.SelectDatabase;
            this.dataSourceButton.Location = new System.Drawing.Point(630, 33);
            this.dataSourceButton.Name = "dataSourceButton";
            this.dataSourceButton.Size = new System.Drawing.Size(18, 23);
            this.dataSourceButton.TabIndex = 5;
            this.dataSourceButton.UseVisualStyleBackColor = true;
            this.dataSourceButton.Click += new System.EventHandler(this.dataSourceButton_Click);
            // 
            // keyPairsDataGridView
            // 
            this.keyPairsDataGridView.AllowUserToAddRows = false;
            this.keyPairsDataGridView.AllowUserToDeleteRows = false;
            this.keyPairsDataGridView.AllowUserToResizeColumns = false;
            this.keyPairsDataGridView.AllowUserToResizeRows = false;
            this.keyPairsDataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.keyPairsDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.keyPairsDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.keyPairsDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.sourceColumnCombo,
            this.destinationColumnCombo});
            this.keyPairsDataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.keyPairsDataGridView.Location = new System.Drawing.Point(24, 66);
            this.keyPairsDataGridView.MaximumSize = new System.Drawing.Size(602, 255);
            this.keyPairsDataGridView.MinimumSize = new System.Drawing.Size(602, 177);
            this.keyPairsDataGridView.MultiSelect = false;
            this.keyPairsDataGridView.Name = "keyPairsDataGridView";
            this.keyPairsDataGridView.RowHeadersVisible = false;
            this.keyPairsDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToDisplayedHeaders;
            this.keyPairsDataGridView.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.keyPairsDataGridView.ShowCellToolTips = false;
            this.keyPairsDataGridView.ShowEditingIcon = false;
            this.keyPairsDataGridView.Size = new System.Drawing.Size(602, 177);
            this.keyPairsDataGridView.TabIndex = 4;
            this.keyPairsDataGridView.CurrentCellDirtyStateChanged += new System.EventHandler(this.keyPairsDataGridView_CurrentCellDirtyStateChanged);
            // 
            // sourceColumnCombo
            // 
            this.sourceColumnCombo.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.sourceColumnCombo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.sourceColumnCombo.HeaderText = "foreignKeyColumns";
            this.sourceColumnCombo.Name = "sourceColumnCombo";
            // 
            // destinationColumnCombo
            // 
            this.destinationColumnCombo.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.destinationColumnCombo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.destinationColumnCombo.HeaderText = "primaryKeyColumns";
            this.destinationColumnCombo.Name = "destinationColumnCombo";
            // 
            // destinationTableLabel
            // 
            this.destinationTableLabel.Location = new System.Drawing.Point(326, 16);
            this.destinationTableLabel.Name = "destinationTableLabel";
            this.destinationTableLabel.Size = new System.Drawing.Size(300, 16);
            this.destinationTableLabel.TabIndex = 3;
            this.destinationTableLabel.Text = "label1";
            // 
            // sourceTableLabel
            // 
            this.sourceTableLabel.Location = new System.Drawing.Point(24, 16);
            this.sourceTableLabel.Name = "sourceTableLabel";
            this.sourceTableLabel.Size = new System.Drawing.Size(300, 16);
            this.sourceTableLabel.TabIndex = 2;
            this.sourceTableLabel.Text = "label1";
            // 
            // sourceTableComboBox
            // 
            this.sourceTableComboBox.Enabled = false;
            this.sourceTableComboBox.FormattingEnabled = true;
            this.sourceTableComboBox.Location = new System.Drawing.Point(24, 35);
            this.sourceTableComboBox.Name = "sourceTableComboBox";
            this.sourceTableComboBox.Size = new System.Drawing.Size(300, 21);
            this.sourceTableComboBox.TabIndex = 1;
            // 
            // destinationTableComboBox
            // 
            this.destinationTableComboBox.FormattingEnabled = true;
            this.destinationTableComboBox.Location = new System.Drawing.Point(326, 35);
            this.destinationTableComboBox.Name = "destinationTableComboBox";
            this.destinationTableComboBox.Size = new System.Drawing.Size(300, 21);
            this.destinationTableComboBox.TabIndex = 0;
            this.destinationTableComboBox.SelectedIndexChanged += new System.EventHandler(this.destinationTableComboBox_SelectedIndexChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.radioButton3);
            this.panel1.Controls.Add(this.radioButton2);
            this.panel1.Controls.Add(this.radioButton1);
            this.panel1.Controls.Add(this.comboBox2);
            this.panel1.Controls.Add(this.comboBox1);
            this.panel1.ForeColor = System.Drawing.Color.White;
            this.panel1.Location = new System.Drawing.Point(24, 254);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(602, 78);
            this.panel1.TabIndex = 7;
            // 
            // radioButton3
            // 
            this.radioButton3.AutoSize = true;
            this.radioButton3.ForeColor = System.Drawing.Color.Black;
            this.radioButton3.Location = new System.Drawing.Point(5, 55);
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.Size = new System.Drawing.Size(161, 17);
            this.radioButton3.TabIndex = 14;
            this.radioButton3.TabStop = true;
            this.radioButton3.Text = "addOnceForEachCompanies";
            this.radioButton3.UseVisualStyleBackColor = true;
            this.radioButton3.CheckedChanged += new System.EventHandler(this.RadioButtonsCheckedChanged);
            // 
            // radioButton2
            // 
            this.radioButton2.AutoSize = true;
            this.radioButton2.ForeColor = System.Drawing.Color.Black;
            this.radioButton2.Location = new System.Drawing.Point(5, 30);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(188, 17);
            this.radioButton2.TabIndex = 11;
            this.radioButton2.TabStop = true;
            this.radioButton2.Text = "tableHasCompanyNamesInColumn";
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new System.EventHandler(this.RadioButtonsCheckedChanged);
            // 
            // radioButton1
            // 
            this.radioButton1.AutoSize = true;
            this.radioButton1.ForeColor = System.Drawing.Color.Black;
            this.radioButton1.Location = new System.Drawing.Point(5, 5);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(169, 17);
            this.radioButton1.TabIndex = 10;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "dataInThisTableIsForCompany";
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new System.EventHandler(this.RadioButtonsCheckedChanged);
            // 
            // comboBox2
            // 
            this.comboBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox2.DisplayMember = "Name";
            this.comboBox2.FormattingEnabled = true;
            this.comboBox2.Location = new System.Drawing.Point(368, 30);
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.Size = new System.Drawing.Size(233, 21);
            this.comboBox2.TabIndex = 13;
            // 
            // comboBox1
            // 
            this.comboBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox1.DisplayMember = "Name";
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.ItemHeight = 13;
            this.comboBox1.Location = new System.Drawing.Point(368, 5);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(233, 21);
            this.comboBox1.TabIndex = 12;
            // 
            // redHeadingDescription1
            // 
            this.redHeadingDescription1.Dock = System.Windows.Forms.DockStyle.Top;
            this.redHeadingDescription1.HeadingText = "redHeadingDescription";
            this.redHeadingDescription1.Location = new System.Drawing.Point(0, 0);
            this.redHeadingDescription1.Margin = new System.Windows.Forms.Padding(0);
            this.redHeadingDescription1.Name = "redHeadingDescription1";
            this.redHeadingDescription1.Padding = new System.Windows.Forms.Padding(5, 2, 5, 0);
            this.redHeadingDescription1.Size = new System.Drawing.Size(653, 32);
            this.redHeadingDescription1.TabIndex = 7;
            // 
            // bottomButtonPanel1
            // 
            this.bottomButtonPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomButtonPanel1.Location = new System.Drawing.Point(0, 375);
            this.bottomButtonPanel1.Name = "bottomButtonPanel1";
            this.bottomButtonPanel1.Size = new System.Drawing.Size(653, 50);
            this.bottomButtonPanel1.TabIndex = 10;
            // 
            // dataSourceMenuStrip
            // 
            this.dataSourceMenuStrip.Name = "dataSourceMenuStrip";
            this.dataSourceMenuStrip.Size = new System.Drawing.Size(61, 4);
            this.dataSourceMenuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.dataSourceMenuStrip_ItemClicked);
            // 
            // AddTableForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(653, 425);
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.bottomButtonPanel1);
            this.Controls.Add(this.redHeadingDescription1);
            this.Icon = global::Accelerator.Properties.Resources.AcceleratorIcon;
            this.MaximumSize = new System.Drawing.Size(669, 463);
            this.MinimumSize = new System.Drawing.Size(669, 463);
            this.Name = "AddTableForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.mainPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.keyPairsDataGridView)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        #endregion
    }
}
