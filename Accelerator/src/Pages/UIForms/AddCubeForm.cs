/*
 * Lets the user define a new cube by name, display name and fact tables, drawn either from the
 * first company's ERP database or from an external data source chosen in a context menu. The
 * constructor fills the table list from the main source and builds the source menu from the model
 * repository. Choosing a menu item swaps activeDataSource and refills the list: a check-box tree
 * is shown for the main source and a single-table drop-down for an external one. Picking an
 * external table reveals radio buttons that choose how the table maps to companies, preloaded from
 * any mapping the source already holds. On OK the inputs are validated, the cube name is checked
 * against existing cubes and the mapping is stored on the external source, after which the caller
 * reads the results through the public properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using Accelerator.Core.ProductRename.Service.NAV;
using Accelerator.Core.ExtensionModel;
using Accelerator.Core.ProductRename;
using Accelerator.Registry;
using System.Linq;

namespace Accelerator.Pages.UIForms
{
    public class AddCubeForm : Form
    {
        /// <summary>
        /// The source whose tables are listed. It is compared by reference with mainDataSource to
        /// tell the main database from an external one, so it must always hold either that exact
        /// instance or one taken from a menu item's Tag.
        /// </summary>
        private ExtensionDataSource activeDataSource;
        /// <summary>
        /// Safe form of the first company's name, used as the prefix of NAV table names when fact
        /// tables are built. Reading Companies[0] here means the registry must hold at least one
        /// company before the form is constructed.
        /// </summary>
        private string companyName = RenameHelper.MakeSafeName(CompanyRegistry.Instance.Companies[0], CompanyRegistry.Instance.Companies[0].Name, false);
        /// <summary>
        /// Wraps the first company's ERP database under the product's display name. This one
        /// instance stands for the main source everywhere, including the menu entry built in
        /// PopulateDataSources.
        /// </summary>
        private ExtensionDataSource mainDataSource = new ExtensionDataSource(GlobalsRegistry.Product.DisplayName, CompanyRegistry.Instance.Companies[0].ErpDatabase);

        public AddCubeForm()
        {
            InitializeComponent();

            this.Font = UIRegistry.MainFont;

            // activeDataSource must be set before the calls below, because they all read it.
            activeDataSource = mainDataSource;
            // Starts with the mapping panel collapsed and the tree at full height, and hides the
            // drop-down, since the main source uses the check-box tree.
            SetDataSourceUIOptions(false);
            sourceTableDropDown.Visible = false;
            
            this.Text = Translator.TranslateUI("addNewCubeFormHeader");
            this.nameLabel.Text = Translator.TranslateUI("attribCtrlNameLabel");
            this.displayNameLabel.Text = Translator.TranslateUI("attribCtrlDisplayLabel");
            this.tablesLabel.Text = Translator.TranslateUI("selectTablesHeading");
            this.redHeadingDescription1.HeadingText = Translator.TranslateUI("addCubeRedDescriptionText");
            this.okButton.Text = Translator.TranslateUI("ok");
            this.cancelButton.Text = Translator.TranslateUI("cancel");
            this.radioButton1.Text = Translator.TranslateUI("dataIsForSelectedCompany");
            this.radioButton2.Text = Translator.TranslateUI("thisColumnHasCompanyNames");
            this.radioButton3.Text = Translator.TranslateUI("addDataOnceForEachCompany");
            PopulateErpTables();
            // The menu is built once here and is not rebuilt while the dialog stays open.
            PopulateDataSources();
        }

        /// <summary>
        /// Refills both the tree and the drop-down from getTables, sorted, so either view can be
        /// shown. The selection and text are cleared so that no table from the previous source
        /// stays picked.
        /// </summary>
        private void LoadTables()
		{
			this.dataSourceToolTip.SetToolTip(this.dataSourceButton, this.activeDataSource.Name);
			this.sourceTableDropDown.Items.Clear();
			this.tablesTreeView.Nodes.Clear();
			List<string> tables = this.getTables();
			tables.Sort();
			foreach (string table in tables)
			{
				TreeNode treeNode = new TreeNode();
				treeNode.Tag = table;
				treeNode.Text = table;
				this.tablesTreeView.Nodes.Add(treeNode);
				this.sourceTableDropDown.Items.Add(table);
			}
			this.sourceTableDropDown.SelectedIndex = -1;
			this.sourceTableDropDown.Text = "";
		}

        public string SelectedName
        {
            get { return this.nameTextbox.Text; }
        }

        public string SelectedDisplayName
        {
            get { return this.displayNameTextbox.Text; }
        }

        /// <summary>
        /// Builds new ExtensionTable objects on each read. For an external source, only the table
        /// named in the drop-down is read; for the main source, every checked tree node is read. A
        /// name for which ReadTable returns null is left out without notice, so the list can be
        /// shorter than the selection, or empty.
        /// </summary>
        public List<ExtensionTable> SelectedFactTables
        {
            get
            {
                List<ExtensionTable> result = new List<ExtensionTable>();
                

				// This is a reference comparison: only the exact mainDataSource instance counts as
				// the main source.
				if (this.activeDataSource != this.mainDataSource)
				{
					string sourceTableName = this.sourceTableDropDown.Text;

					//add company prefix if NAV
					if (GlobalsRegistry.Data is DynamicsNAVAcceleratorData && activeDataSource.ErpDatabase is ErpNAVSQLServerDatabase)
					{
						sourceTableName = companyName + "$" + sourceTableName;
					}

					ErpTable erpTable = this.activeDataSource.ErpDatabase.ReadTable(sourceTableName);
					if (erpTable != null)
					{
						result.Add(new ExtensionTable
						{
							DSVTable = null,
							ErpSourceTable = erpTable,
							IsExtendable = true,
							LogicalName = erpTable.Name,
							TableState = ExternalTableState.External,
							Type = ExtensionType.Extended,
							Origin = ExtensionOrigin.UserCreated,
							DataSource = ((this.activeDataSource != this.mainDataSource) ? this.activeDataSource : null)
						});
					}
				}
				else
				{
					foreach (TreeNode treeNode in this.tablesTreeView.Nodes)
					{
						if (treeNode.Checked)
						{
							// Tree nodes show names with the company part removed, so the company
							// prefix has to be put back before the lookup.
							string dataTableName = treeNode.Text;

							//add company prefix if NAV
							if (GlobalsRegistry.Data is DynamicsNAVAcceleratorData && activeDataSource.ErpDatabase is ErpNAVSQLServerDatabase)
							{
								// For example, with companyName "Co" and node text "Customer", the
								// lookup name becomes "Co$Customer".
								dataTableName = companyName + "$" + dataTableName;
							}

							ErpTable erpTable = this.activeDataSource.ErpDatabase.ReadTable(dataTableName);
							if (erpTable != null)
							{
								result.Add(new ExtensionTable
								{
									DSVTable = null,
									ErpSourceTable = erpTable,
									IsExtendable = true,
									LogicalName = erpTable.Name,
									TableState = ExternalTableState.External,
									Type = ExtensionType.Extended,
									Origin = ExtensionOrigin.UserCreated,
									DataSource = ((this.activeDataSource != this.mainDataSource) ? this.activeDataSource : null)
								});
							}
						}
					}
				}
               
                return result;
            }
        }

        /// <summary>
        /// Null means the main database; callers get an external source only when one was picked
        /// from the menu.
        /// </summary>
        public ExtensionDataSource SelectedDataSource
        {
            get
            {
                if (this.activeDataSource == this.mainDataSource)
                {
                    return null;
                }
                else
                {
                    return this.activeDataSource;
                }
            }
        }

        /// <summary>
        /// For a NAV SQL Server database under NAV accelerator data, names starting with "$ndo$"
        /// are skipped and names containing a dollar sign are reduced by StripCompanyName. Empty
        /// results and repeats are dropped, so a table present in several companies is listed once.
        /// Any other database returns its names unchanged, repeats included.
        /// </summary>
        private List<string> getTables()
        {
            List<string> erpTablesTemp = activeDataSource.ErpDatabase.GetTables(true);
            List<string> erpTablesFiltered = new List<string>();

			foreach (string erpTable in erpTablesTemp)
            {
				if (GlobalsRegistry.Data is DynamicsNAVAcceleratorData && activeDataSource.ErpDatabase is ErpNAVSQLServerDatabase)
				{
					if (!erpTable.StartsWith("$ndo$"))
					{
						if (erpTable.Contains("$"))
						{
							string textWithoutCompanyName = CompanyRegistry.Instance.StripCompanyName(erpTable);
							if (!string.IsNullOrEmpty(textWithoutCompanyName))
							{
								if (!StringInList(erpTablesFiltered, textWithoutCompanyName))
								{
									erpTablesFiltered.Add(textWithoutCompanyName);
								}
							}
						}
						else
						{
							if (!string.IsNullOrEmpty(erpTable))
							{
								if (!StringInList(erpTablesFiltered, erpTable))
								{
									erpTablesFiltered.Add(erpTable);
								}
							}
						}

					}
				}
				else
				{
					erpTablesFiltered.Add(erpTable);
				}
			}
            return erpTablesFiltered;
        }

        /// <summary>
        /// Lists the active source's tables in the tree and drop-down, sorted. For NAV with product
        /// generation 5 or above, it first removes an application ID or extension suffix. It then
        /// keeps only names that still contain a dollar sign, passes them through StripCompanyName
        /// and drops repeats; names left without a dollar sign are not listed.
        /// </summary>
        private void PopulateErpTables()
        {
			// The tooltip on the source button shows the active source's name.
			this.dataSourceToolTip.SetToolTip(this.dataSourceButton, this.activeDataSource.Name);
            string companyName = RenameHelper.MakeSafeName(CompanyRegistry.Instance.Companies[0], CompanyRegistry.Instance.Companies[0].Name, false);
            
            List<string> erpTablesTemp = activeDataSource.ErpDatabase.GetTables(true);
            List<string> erpTablesFiltered = new List<string>();
            
            foreach (string erpTable in erpTablesTemp)
            {
                if (GlobalsRegistry.Data is DynamicsNAVAcceleratorData && activeDataSource.ErpDatabase is ErpNAVSQLServerDatabase)
                {
					ErpNAVSQLServerDatabase db = (ErpNAVSQLServerDatabase)activeDataSource.ErpDatabase;
					string appId = db.BCBaseApplicationID;

                    string erpTableTrimmed = erpTable;
                    if (!erpTable.StartsWith("$ndo$"))
                    {
						if (GlobalsRegistry.Product.Generation >= ERPGeneration.BC)
						{
							//strip off the application ID
							if (erpTableTrimmed.EndsWith("$" + appId))
							{
								// For example, with app ID "A1", "Co$Customer$A1" becomes
								// "Co$Customer".
								erpTableTrimmed = erpTableTrimmed.Replace("$" + appId, "");
							}
							else if(erpTableTrimmed.Where(x => x == '$').Count() == 2)
							{
								//strip off the remaining table extension ID
								erpTableTrimmed = erpTableTrimmed.Substring(0, erpTableTrimmed.LastIndexOf("$"));
							}
						}

                        // At this point a name such as "Co$Customer$Ext", with exactly two dollar
                        // signs, has already been cut at the last one to "Co$Customer".
                        if (erpTableTrimmed.Contains("$"))
                        {
                            erpTableTrimmed = CompanyRegistry.Instance.StripCompanyName(erpTableTrimmed);
                            if (!StringInList(erpTablesFiltered, erpTableTrimmed))
                            {
                                erpTablesFiltered.Add(erpTableTrimmed);
                            }
                        }
                    }
                }
                else
                {
                    erpTablesFiltered.Add(erpTable);
                }
            }
            // Sorted once here so that the tree and the drop-down share the same order.
            erpTablesFiltered.Sort();

            sourceTableDropDown.Items.Clear();
            tablesTreeView.Nodes.Clear();
            foreach (string s in erpTablesFiltered)
            {
                TreeNode tn = new TreeNode();
                tn.Tag = s;
                tn.Text = s;
                tablesTreeView.Nodes.Add(tn);

				sourceTableDropDown.Items.Add(s);
            }
			// Clearing the selection and text leaves no table from the previous source picked. The
			// change handler ignores index -1, so the mapping panel is not filled until the user
			// chooses a table.
			sourceTableDropDown.SelectedIndex = -1;
			sourceTableDropDown.Text = "";
        }

        /// <summary>
        /// Exact, case-sensitive match over the whole list, so "Customer" and "customer" count as
        /// different tables.
        /// </summary>
        private bool StringInList(List<string> searchList, string toFind)
        {
            bool found = false;
            foreach (string s in searchList)
            {
                if (s == toFind)
                {
                    found = true;
                }
            }
            return found;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// DialogResult is set only after validation passes and no cube with this name exists; on
        /// either failure the form stays open for correction. For an external source, the table's
        /// company mapping is written to that source first, so the source carries it when the
        /// caller reads SelectedDataSource.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            //cube validation
            if (ValidateAndAlert())
            {
                //checking for existing cube
                if (SDEModelRepository.Instance.FindCube(this.nameTextbox.Text) != null)
                {
                    MessageBox.Show(Translator.TranslateUI("cubeExists"), Translator.TranslateUI("cubeExistsHeader"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                //valid, saving
                else
                {
                    //only happens if source is external
                    if (this.activeDataSource != this.mainDataSource)
                    {
                        // radioButton1 maps the table to the company shown in comboBox1,
                        // radioButton2 to the column named in comboBox2, and otherwise to all
                        // companies with an empty value.
                        if (this.radioButton1.Checked)
                        {
                            this.activeDataSource.UpdateOrAddSourceMapping(DataSourceTableMappingType.OneCompany, this.sourceTableDropDown.Text,this.comboBox1.Text);
                        }
                        else if (this.radioButton2.Checked)
                        {
                            this.activeDataSource.UpdateOrAddSourceMapping(DataSourceTableMappingType.ColumnWithCompanyName, this.sourceTableDropDown.Text,this.comboBox2.Text);
                        }
                        else
                        {
                            this.activeDataSource.UpdateOrAddSourceMapping(DataSourceTableMappingType.AllCompanies, this.sourceTableDropDown.Text,"");
                        }
                    }
                    // Setting DialogResult closes a form shown with ShowDialog, and the value
                    // becomes its return value.
                    this.DialogResult = DialogResult.OK;
                }
            }
        }

        /// <summary>
        /// Checks the name, then the display name, then the table selection, and shows only the
        /// first failing message before returning false. A value made only of spaces is not empty
        /// and passes.
        /// </summary>
        private bool ValidateAndAlert()
        {
            string errorString = Translator.TranslateUI("Error");
            string noNameDefinedAlert = Translator.TranslateUI("noNameProvidedNewCube");
            string noDisplayNameDefinedAlert = Translator.TranslateUI("noDisplayNameProvidedNewCube");
            string noTableDefinedAlert = Translator.TranslateUI("noTableSelectedNewCube");
            bool valid = true;

            bool nameProvided = this.nameTextbox.Text != "";
            if (nameProvided)
            {
                bool displayNameProvided = this.displayNameTextbox.Text != "";
                if (displayNameProvided)
                {
                    //external source selected
                    if (this.activeDataSource != this.mainDataSource)
                    {
                        // An external source needs text in the drop-down rather than checked
                        // nodes.
                        valid = this.sourceTableDropDown.Text != "";
                    }
                    //main datasource selected
                    else
                    {
                        valid = this.AnyCheckBoxesChecked();
                    }

                    if (!valid)
                    {
                        MessageBox.Show(noTableDefinedAlert, errorString, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    valid = false;
                    MessageBox.Show(noDisplayNameDefinedAlert, errorString, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                valid = false;
                MessageBox.Show(noNameDefinedAlert, errorString, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return valid;
        }

        /// <summary>
        /// Stops at the first checked node; an empty tree returns false.
        /// </summary>
        private bool AnyCheckBoxesChecked()
        {
            bool anyCheckboxChecked = false;
            foreach (TreeNode tn in this.tablesTreeView.Nodes)
            {
                if (tn.Checked)
                {
                    anyCheckboxChecked = true;
                    break;
                }
            }
            return anyCheckboxChecked;
        }

        /// <summary>
        /// The main source is always the first entry, and each item's Tag holds the
        /// ExtensionDataSource that the click handler casts back. With no repository sources, the
        /// button is disabled, so the main source is the only choice.
        /// </summary>
        private void PopulateDataSources()
        {
            if (SDEModelRepository.Instance.DataSources.Count > 0)
            {
                this.dataSourceButton.Enabled = true;
                this.dataSourceMenuStrip.Items.Clear();

				ToolStripMenuItem internalDataSources = new ToolStripMenuItem(this.mainDataSource.Name);
				internalDataSources.Tag = this.mainDataSource;
				this.dataSourceMenuStrip.Items.Add(internalDataSources);

				foreach (ExtensionDataSource ds in SDEModelRepository.Instance.DataSources)
                {
                    ToolStripMenuItem miDatasource = new ToolStripMenuItem(ds.Name);
                    miDatasource.Tag = ds;
                    this.dataSourceMenuStrip.Items.Add(miDatasource);
                }
            }
            else
            {
                this.dataSourceButton.Enabled = false;
            }
        }

        private void dataSourceButton_Click(object sender, EventArgs e)
        {
            // Opens the menu at the mouse position in screen coordinates.
            this.dataSourceMenuStrip.Show(Cursor.Position.X, Cursor.Position.Y);
        }

        /// <summary>
        /// Collapses the mapping panel first because the refill below drops the previous table
        /// selection. The tree is shown only for the main source, and the drop-down otherwise.
        /// </summary>
        private void dataSourceMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ToolStripMenuItem tsmi = (ToolStripMenuItem)e.ClickedItem;
            this.activeDataSource = (ExtensionDataSource)tsmi.Tag;
            SetDataSourceUIOptions(false);
            this.tablesTreeView.Visible = this.activeDataSource == this.mainDataSource;
            this.sourceTableDropDown.Visible = !this.tablesTreeView.Visible;
			this.PopulateErpTables();
        }

        /// <summary>
        /// true gives the panel 76 pixels and shrinks the tree to 0; false collapses the panel and
        /// restores the tree's designer height of 177.
        /// </summary>
        private void SetDataSourceUIOptions(bool visible)
        {
            this.panel2.Height = (!visible) ? 0 : 76;
            this.tablesTreeView.Height = (!visible) ? 177 : 0;
            this.radioButton1.Visible = visible;
            this.radioButton2.Visible = visible;
            this.radioButton3.Visible = visible;
            this.comboBox1.Visible = visible;
            this.comboBox2.Visible = visible;
        }

        /// <summary>
        /// Runs on each real table choice. It resets to a one-company mapping with the first
        /// company, fills the column list from the table's columns and opens the panel. A mapping
        /// already stored on the source for this table then overrides those defaults.
        /// </summary>
        private void sourceTableDropDown_SelectedIndexChanged(object sender, EventArgs e)
        {
			if (this.sourceTableDropDown.SelectedIndex != -1)
			{
				this.radioButton1.Checked = true;
				this.radioButton2.Checked = false;
				this.radioButton3.Checked = false;
				this.comboBox1.Enabled = true;
				this.comboBox2.Enabled = false;
				this.comboBox1.Items.Clear();
				this.comboBox1.Items.AddRange(CompanyRegistry.Instance.Companies.ToArray());
				// comboBox1 holds company objects shown by their Name, so the text later stored
				// for the mapping is the company's name.
				this.comboBox1.SelectedIndex = 0;
				this.comboBox2.Items.Clear();
				string sourceTableName = this.sourceTableDropDown.Text;
				//add company prefix if NAV
				if (GlobalsRegistry.Data is DynamicsNAVAcceleratorData && activeDataSource.ErpDatabase is ErpNAVSQLServerDatabase)
				{
					sourceTableName = companyName + "$" + sourceTableName;
				}
				this.comboBox2.Items.AddRange(this.activeDataSource.ErpDatabase.ReadTable(sourceTableName).Columns.ToArray());
				if (comboBox2.Items.Count > 0)
				{
					comboBox2.SelectedIndex = 0;
				}
				this.SetDataSourceUIOptions(true);


				DataSourceTableMapping mapping = this.activeDataSource.GetSourceMapping(this.sourceTableDropDown.Text);
				if (mapping != null)
				{
					if (mapping.Type == DataSourceTableMappingType.OneCompany)
					{
						radioButton1.Checked = true;
						// FindStringExact returns -1 when the stored value is no longer listed,
						// which leaves comboBox1 with nothing selected.
						int indexToSelect = comboBox1.FindStringExact(mapping.MappingValue);
						comboBox1.SelectedIndex = indexToSelect;
					}
					else if (mapping.Type == DataSourceTableMappingType.ColumnWithCompanyName)
					{
						radioButton2.Checked = true;
						int indexToSelect = comboBox2.FindStringExact(mapping.MappingValue);
						comboBox2.SelectedIndex = indexToSelect;
					}
					else
					{
						radioButton3.Checked = true;
					}
				}
			}

        }
        /// <summary>
        /// Shared by all three buttons. A switch raises this event for the button losing the check
        /// and for the one gaining it, and each run enforces one checked button from the current
        /// state. Setting Checked to its current value raises no event, so the handler does not
        /// recurse.
        /// </summary>
        private void RadioButtonsCheckedChanged(object sender, EventArgs e)
        {
            if(this.radioButton1.Checked)
            {
                radioButton1.Checked = true;
                radioButton2.Checked = false;
                radioButton3.Checked = false;

                comboBox1.Enabled = true;
                comboBox2.Enabled = false;
            }
            else if (this.radioButton2.Checked)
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

      #region Windows Form Designer generated code
        
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.Label displayNameLabel;
        private System.Windows.Forms.Label tablesLabel;
        private System.Windows.Forms.TextBox nameTextbox;
        private System.Windows.Forms.TextBox displayNameTextbox;
        private System.Windows.Forms.TreeView tablesTreeView;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private Accelerator.Pages.PageControls.BottomButtonPanel bottomButtonPanel1;
        private Accelerator.Pages.PageControls.RedHeadingDescription redHeadingDescription1;
        private Button dataSourceButton;
        private ToolTip dataSourceToolTip;
        private ContextMenuStrip dataSourceMenuStrip;
        /// <summary>
        /// Holds the company-mapping radio buttons and combo boxes; SetDataSourceUIOptions sets its
        /// height rather than its visibility.
        /// </summary>
        private Panel panel2;
        private RadioButton radioButton3;
        private ComboBox comboBox2;
        private ComboBox comboBox1;
        private RadioButton radioButton2;
        private RadioButton radioButton1;
        /// <summary>
        /// Sits at the same location as tablesTreeView; only one of the two is visible at a time.
        /// </summary>
        private ComboBox sourceTableDropDown;

               /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the tooltip and the menu strip, so disposing it releases both.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.nameLabel = new System.Windows.Forms.Label();
            this.displayNameLabel = new System.Windows.Forms.Label();
            this.tablesLabel = new System.Windows.Forms.Label();
            this.nameTextbox = new System.Windows.Forms.TextBox();
            this.displayNameTextbox = new System.Windows.Forms.TextBox();
            this.tablesTreeView = new System.Windows.Forms.TreeView();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.redHeadingDescription1 = new Accelerator.Pages.PageControls.RedHeadingDescription();
            this.bottomButtonPanel1 = new Accelerator.Pages.PageControls.BottomButtonPanel();
            this.dataSourceButton = new System.Windows.Forms.Button();
            this.dataSourceToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.dataSourceMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.panel2 = new System.Windows.Forms.Panel();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.sourceTableDropDown = new System.Windows.Forms.ComboBox();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new System.Drawing.Point(9, 41);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(35, 13);
            this.nameLabel.TabIndex = 0;
            this.nameLabel.Text = "label1";
            // 
            // displayNameLabel
            // 
            this.displayNameLabel.AutoSize = true;
            this.displayNameLabel.Location = new System.Drawing.Point(9, 90);
            this.displayNameLabel.Name = "displayNameLabel";
            this.displayNameLabel.Size = new System.Drawing.Size(35, 13);
            this.displayNameLabel.TabIndex = 1;
            this.displayNameLabel.Text = "label1";
            // 
            // tablesLabel
            // 
            this.tablesLabel.AutoSize = true;
            this.tablesLabel.Location = new System.Drawing.Point(9, 138);
            this.tablesLabel.Name = "tablesLabel";
            this.tablesLabel.Size = new System.Drawing.Size(35, 13);
            this.tablesLabel.TabIndex = 3;
            this.tablesLabel.Text = "label1";
            // 
            // nameTextbox
            // 
            this.nameTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.nameTextbox.Location = new System.Drawing.Point(12, 57);
            this.nameTextbox.Name = "nameTextbox";
            this.nameTextbox.Size = new System.Drawing.Size(433, 20);
            this.nameTextbox.TabIndex = 4;
            // 
            // displayNameTextbox
            // 
            this.displayNameTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.displayNameTextbox.Location = new System.Drawing.Point(12, 106);
            this.displayNameTextbox.Name = "displayNameTextbox";
            this.displayNameTextbox.Size = new System.Drawing.Size(433, 20);
            this.displayNameTextbox.TabIndex = 5;
            // 
            // tablesTreeView
            // 
            this.tablesTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tablesTreeView.CheckBoxes = true;
            this.tablesTreeView.Location = new System.Drawing.Point(12, 154);
            this.tablesTreeView.Name = "tablesTreeView";
            this.tablesTreeView.ShowLines = false;
            this.tablesTreeView.ShowPlusMinus = false;
            this.tablesTreeView.ShowRootLines = false;
            this.tablesTreeView.Size = new System.Drawing.Size(413, 177);
            this.tablesTreeView.TabIndex = 7;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.Location = new System.Drawing.Point(370, 353);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 8;
            this.cancelButton.Text = "button1";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(289, 353);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 9;
            this.okButton.Text = "button2";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // redHeadingDescription1
            // 
            this.redHeadingDescription1.Dock = System.Windows.Forms.DockStyle.Top;
            this.redHeadingDescription1.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.redHeadingDescription1.HeadingText = "redHeadingDescription";
            this.redHeadingDescription1.Location = new System.Drawing.Point(0, 0);
            this.redHeadingDescription1.Margin = new System.Windows.Forms.Padding(0);
            this.redHeadingDescription1.Name = "redHeadingDescription1";
            this.redHeadingDescription1.Padding = new System.Windows.Forms.Padding(5, 2, 5, 0);
            this.redHeadingDescription1.Size = new System.Drawing.Size(457, 32);
            this.redHeadingDescription1.TabIndex = 12;
            // 
            // bottomButtonPanel1
            // 
            this.bottomButtonPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomButtonPanel1.Location = new System.Drawing.Point(0, 338);
            this.bottomButtonPanel1.Name = "bottomButtonPanel1";
            this.bottomButtonPanel1.Size = new System.Drawing.Size(457, 50);
            this.bottomButtonPanel1.TabIndex = 11;
            // 
            // dataSourceButton
            // 
            this.dataSourceButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.dataSourceButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.dataSourceButton.FlatAppearance.BorderSize = 0;
            this.dataSourceButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.dataSourceButton.ForeColor = System.Drawing.Color.White;
            this.dataSourceButton.Image = global::Accelerator.Properties.Resources.SelectDatabase;
            this.dataSourceButton.Location = new System.Drawing.Point(427, 151);
            this.dataSourceButton.Name = "dataSourceButton";
            this.dataSourceButton.Size = new System.Drawing.Size(18, 23);
            this.dataSourceButton.TabIndex = 16;
            this.dataSourceButton.UseVisualStyleBackColor = true;
            this.dataSourceButton.Click += new System.EventHandler(this.dataSourceButton_Click);
            // 
            // dataSourceMenuStrip
            // 
            this.dataSourceMenuStrip.Name = "dataSourceMenuStrip";
            this.dataSourceMenuStrip.Size = new System.Drawing.Size(61, 4);
            this.dataSourceMenuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.dataSourceMenuStrip_ItemClicked);
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.Controls.Add(this.radioButton3);
            this.panel2.Controls.Add(this.comboBox2);
            this.panel2.Controls.Add(this.comboBox1);
            this.panel2.Controls.Add(this.radioButton2);
            this.panel2.Controls.Add(this.radioButton1);
            this.panel2.Location = new System.Drawing.Point(12, 189);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(413, 82);
            this.panel2.TabIndex = 18;
            // 
            // radioButton3
            // 
            this.radioButton3.AutoSize = true;
            this.radioButton3.Location = new System.Drawing.Point(4, 56);
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.Size = new System.Drawing.Size(161, 17);
            this.radioButton3.TabIndex = 14;
            this.radioButton3.TabStop = true;
            this.radioButton3.Text = "addOnceForEachCompanies";
            this.radioButton3.UseVisualStyleBackColor = true;
            this.radioButton3.CheckedChanged += new System.EventHandler(this.RadioButtonsCheckedChanged);
            // 
            // comboBox2
            // 
            this.comboBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox2.DisplayMember = "Name";
            this.comboBox2.FormattingEnabled = true;
            this.comboBox2.Location = new System.Drawing.Point(222, 32);
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.Size = new System.Drawing.Size(189, 21);
            this.comboBox2.TabIndex = 13;
            // 
            // comboBox1
            // 
            this.comboBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox1.BackColor = System.Drawing.Color.White;
            this.comboBox1.DisplayMember = "Name";
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.ItemHeight = 13;
            this.comboBox1.Location = new System.Drawing.Point(222, 7);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(189, 21);
            this.comboBox1.TabIndex = 12;
            // 
            // radioButton2
            // 
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new System.Drawing.Point(4, 33);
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
            this.radioButton1.Location = new System.Drawing.Point(4, 8);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(169, 17);
            this.radioButton1.TabIndex = 10;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "dataInThisTableIsForCompany";
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new System.EventHandler(this.RadioButtonsCheckedChanged);
            // 
            // sourceTableDropDown
            // 
            this.sourceTableDropDown.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sourceTableDropDown.FormattingEnabled = true;
            this.sourceTableDropDown.Location = new System.Drawing.Point(12, 154);
            this.sourceTableDropDown.Name = "sourceTableDropDown";
            this.sourceTableDropDown.Size = new System.Drawing.Size(413, 21);
            this.sourceTableDropDown.TabIndex = 19;
            this.sourceTableDropDown.SelectedIndexChanged += new System.EventHandler(this.sourceTableDropDown_SelectedIndexChanged);
            // 
            // AddCubeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(457, 388);
            this.Controls.Add(this.sourceTableDropDown);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.dataSourceButton);
            this.Controls.Add(this.redHeadingDescription1);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.tablesTreeView);
            this.Controls.Add(this.displayNameTextbox);
            this.Controls.Add(this.nameTextbox);
            this.Controls.Add(this.tablesLabel);
            this.Controls.Add(this.displayNameLabel);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.bottomButtonPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "AddCubeForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "AddCubeForm";
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
        #endregion
    }
}
