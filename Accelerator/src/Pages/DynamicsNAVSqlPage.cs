/*
 * Runs one wizard page where the user connects to SQL Server databases and picks which ERP
 * companies to install for. Each database chosen in the connect control is handled according to
 * the platform's database architecture: its companies are read and shown as checked nodes in a
 * tree, either flat or grouped under a database node. Tree nodes carry either a database or a
 * company object in their Tag, and the check-box handlers, counters and Validate all tell the two
 * apart by that Tag. In the multitenant case the first database chosen is kept as the application
 * database, and later ones are read as tenants against it. InitializeUI clears that state, and
 * Validate writes the checked companies into CompanyRegistry and the column-mapping choice into
 * GlobalsRegistry.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using System.Drawing;
using Microsoft.SqlServer.Dts.Runtime;
using DialogResult = System.Windows.Forms.DialogResult;
using Accelerator.GraphFlow;
using System.Data.SqlClient;
using Microsoft.SqlServer.Management.Smo;
using Accelerator.Registry;
using System.Xml;

namespace Accelerator.Pages
{
    internal class DynamicsNAVSqlPage : AcceleratorWizardInstallPage
    {
        /// <summary>
        /// Connect control that raises OnDatabaseSelected each time the user picks a database; its
        /// alignment properties also drive the layout of every other control on this page.
        /// </summary>
        private Accelerator.Pages.PageControls.SQLServerDatabaseConnectControl pageControl;
        protected Label lblCompanies;
        protected TreeView lstCompanies;
        protected Label lblColumnMapping;
        protected ComboBox cbxColumnMapping;
        protected Label lblBaseAppID;
        protected TextBox textBoxBaseAppID;
        private LinkLabel lblImportTenantsConfig;

        /// <summary>
        /// Application database of a multitenant setup, set by the first valid selection and null
        /// in every other architecture. It is passed to every tenant read and copied into each
        /// checked company in Validate.
        /// </summary>
        private ErpSqlServerDatabase applicationDatabase;

        /// <summary>
        /// Creates the controls and adds them straight to the main form, so Show and Hide must
        /// toggle each one. Layout and text are set later in InitializeUI.
        /// </summary>
        public DynamicsNAVSqlPage(MainForm Form, Wizard Wizard)
            : base(Form, Wizard)
        {
            cbxColumnMapping = new ComboBox();
            this.form.Controls.Add(cbxColumnMapping);

            lblColumnMapping = new Label();
            this.form.Controls.Add(lblColumnMapping);

            textBoxBaseAppID = new TextBox();
            this.form.Controls.Add(textBoxBaseAppID);

            lblBaseAppID = new Label();
            this.form.Controls.Add(lblBaseAppID);

            lstCompanies = new TreeView();
            this.form.Controls.Add(lstCompanies);
            lstCompanies.AfterCheck += new TreeViewEventHandler(lstCompanies_AfterCheck);
            lstCompanies.MouseDown += new MouseEventHandler(lstCompanies_MouseDown);

            lblCompanies = new Label();
            this.form.Controls.Add(lblCompanies);

            lblImportTenantsConfig = new LinkLabel();
            this.form.Controls.Add(lblImportTenantsConfig);
            lblImportTenantsConfig.LinkClicked += new LinkLabelLinkClickedEventHandler(lblImportTenantsConfig_LinkClicked);

            pageControl = new Accelerator.Pages.PageControls.SQLServerDatabaseConnectControl();
            pageControl.OnDatabaseSelected += new Accelerator.Pages.PageControls.DatabaseSelectedDelegate(pageControl_OnDatabaseSelected);
            this.form.Controls.Add(pageControl);
        }

        /// <summary>
        /// Handles a database picked in the connect control, and an empty name does nothing. Each
        /// architecture validates the database with CheckDatabase first and reports through
        /// ShowErrorMessage instead of throwing. Any exception from the reads is shown in a message
        /// box, and the cursor is restored in finally.
        /// </summary>
        private void pageControl_OnDatabaseSelected(string databaseName)
        {
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                if (!string.IsNullOrEmpty(databaseName))
                {
                    switch (PlatformRegistry.Instance.Architecture)
                    {
                        // With a single database the tree is rebuilt on each selection and holds
                        // flat company nodes, so a new pick replaces the previous list.
                        case ErpDatabaseArchitecture.SingleDatabase:
                            this.lstCompanies.ShowRootLines = false;
                            this.lstCompanies.Nodes.Clear();

                            if (GlobalsRegistry.Data.CheckDatabase(pageControl.SelectedDatabase))
                            {
                                // ReadCompanies fills the shared CompanyRegistry, which is then
                                // read back below to build the nodes.
                                GlobalsRegistry.Data.ReadCompanies(pageControl.SelectedDatabase.ServerName, pageControl.SelectedDatabase.DatabaseName, pageControl.SelectedDatabase.WindowsSecurity, pageControl.SelectedDatabase.Username, pageControl.SelectedDatabase.Password);

                                if (CompanyRegistry.Instance.Companies.Count > 0)
                                {
                                    foreach (AcceleratorCompany company in CompanyRegistry.Instance.Companies)
                                    {
                                        ((ErpNAVSQLServerDatabase)company.ErpDatabase).BCBaseApplicationID = this.textBoxBaseAppID.Text;
                                        // The tenant name is the database name here; only the
                                        // tenants.config import uses a tenant id instead.
                                        company.TenantName = pageControl.SelectedDatabase.DatabaseName;
                                        TreeNode node = new TreeNode(company.Name);
                                        node.Tag = company;
                                        node.Checked = true;
                                        this.lstCompanies.Nodes.Add(node);
                                    }
                                }
                                else
                                {
                                    form.ShowErrorMessage(Translator.TranslateUI("noCompaniesFoundInDatabase", new LangContext[1]));
                                }
                            }
                            else
                            {
                                form.ShowErrorMessage(Translator.TranslateUI("DynamicsNAVPage6", new LangContext[1]));
                            }
                            break;
                        // With multiple databases, selections add up: each becomes a top-level
                        // database node with its companies as children, and a database already in
                        // the tree by server and name is refused.
                        case ErpDatabaseArchitecture.MultipleDatabases:
                            this.lstCompanies.ShowRootLines = true;

                            if (GlobalsRegistry.Data.CheckDatabase(pageControl.SelectedDatabase))
                            {
                                if (!this.DatabaseExists(pageControl.SelectedDatabase))
                                {
                                    List<AcceleratorCompany> companies = ((DynamicsNAVAcceleratorData)GlobalsRegistry.Data).ReadSqlServerCompanies(pageControl.SelectedDatabase, null);

                                    if (companies.Count > 0)
                                    {
                                        TreeNode databaseNode = new TreeNode(pageControl.SelectedDatabase.DatabaseName);
                                        databaseNode.Tag = pageControl.SelectedDatabase;
                                        databaseNode.Checked = true;
                                        this.lstCompanies.Nodes.Add(databaseNode);

                                        foreach (AcceleratorCompany company in companies)
                                        {
                                            ((ErpNAVSQLServerDatabase)company.ErpDatabase).BCBaseApplicationID = this.textBoxBaseAppID.Text;
                                            company.TenantName = pageControl.SelectedDatabase.DatabaseName;
                                            TreeNode companyNode = new TreeNode(company.Name);
                                            companyNode.Tag = company;
                                            companyNode.Checked = true;
                                            databaseNode.Nodes.Add(companyNode);
                                        }

                                        databaseNode.ExpandAll();

                                        // The connect control is cleared so the user can pick the
                                        // next database.
                                        pageControl.ResetDatabase();
                                    }
                                    else
                                    {
                                        form.ShowErrorMessage(Translator.TranslateUI("noCompaniesFoundInDatabase", new LangContext[1]));
                                    }
                                }
                                else
                                {
                                    form.ShowErrorMessage(Translator.TranslateUI("databaseHasAlreadyBeenAdded", new LangContext[1]));
                                }
                            }
                            else
                            {
                                form.ShowErrorMessage(Translator.TranslateUI("DynamicsNAVPage6", new LangContext[1]));
                            }
                            break;
                        // In the multitenant case the first pick must be the application database.
                        // One that already has companies is refused as a regular database, and
                        // once it is accepted the control's label switches to ask for tenant
                        // databases.
                        case ErpDatabaseArchitecture.MultiTenant:
                            if (applicationDatabase == null)
                            {
                                if (GlobalsRegistry.Data.CheckDatabase(pageControl.SelectedDatabase))
                                {
                                    if (((DynamicsNAVAcceleratorData)GlobalsRegistry.Data).ReadSqlServerCompanies(pageControl.SelectedDatabase, null).Count > 0)
                                    {
                                        form.ShowErrorMessage(Translator.TranslateUI("selectedDatabaseIsRegularNotTenant", new LangContext[1]));
                                    }
                                    else
                                    {
                                        applicationDatabase = pageControl.SelectedDatabase;
                                        pageControl.SetDatabaseLabelText(Translator.TranslateUI("tenantDatabaseLabel", new LangContext[1]));
                                        pageControl.ResetDatabase();
                                    }
                                }
                                else
                                {
                                    form.ShowErrorMessage(Translator.TranslateUI("DynamicsNAVPage6", new LangContext[1]));
                                }
                            }
                            else
                            {
                                if (!this.DatabaseExists(pageControl.SelectedDatabase))
                                {
                                    // Tenant companies are read with the application database
                                    // passed in, unlike the null used for plain databases.
                                    List<AcceleratorCompany> companies = ((DynamicsNAVAcceleratorData)GlobalsRegistry.Data).ReadSqlServerCompanies(pageControl.SelectedDatabase, applicationDatabase);

                                    if (companies.Count > 0)
                                    {
                                        TreeNode databaseNode = new TreeNode(pageControl.SelectedDatabase.DatabaseName);
                                        databaseNode.Tag = pageControl.SelectedDatabase;
                                        databaseNode.Checked = true;
                                        this.lstCompanies.Nodes.Add(databaseNode);

                                        foreach (AcceleratorCompany company in companies)
                                        {
                                            ((ErpNAVSQLServerDatabase)company.ErpDatabase).BCBaseApplicationID = this.textBoxBaseAppID.Text;
                                            company.TenantName = pageControl.SelectedDatabase.DatabaseName;
                                            TreeNode companyNode = new TreeNode(company.Name);
                                            companyNode.Tag = company;
                                            companyNode.Checked = true;
                                            databaseNode.Nodes.Add(companyNode);
                                        }

                                        databaseNode.ExpandAll();

                                        pageControl.ResetDatabase();
                                    }
                                    else
                                    {
                                        form.ShowErrorMessage(Translator.TranslateUI("noCompaniesFoundInDatabase", new LangContext[1]));
                                    }
                                }
                                else
                                {
                                    form.ShowErrorMessage(Translator.TranslateUI("databaseHasAlreadyBeenAdded", new LangContext[1]));
                                }
                            }

                            // The tenants.config import link only makes sense once an application
                            // database exists, because each imported tenant is read against it.
                            lblImportTenantsConfig.Visible = (applicationDatabase != null);

                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(Translator.TranslateUI("QueryDataSourceError", new LangContext[1]) + "\n\n" + exception.Message, Translator.TranslateUI("Error", new LangContext[1]));
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Lays out the page relative to contentBox and the connect control, sets the
        /// version-dependent visibility, and clears the tree and application database so each
        /// initialization starts empty.
        /// </summary>
        public override bool InitializeUI()
        {
            // Initialize
            this.form.Font = UIRegistry.MainFont;

            this.pageControl.Location = this.contentBox.Location;
            // The control is inset 45 pixels on the left and narrowed by 90, leaving a 45-pixel
            // margin on each side; the other controls reuse the same 45 offset.
            this.pageControl.Left += 45;
            this.pageControl.Width = this.contentBox.Width - 90;
            this.pageControl.InitializeUI();
            this.pageControl.Reset();

            if (PlatformRegistry.Instance.Architecture == ErpDatabaseArchitecture.MultiTenant)
            {
                // In multitenant mode the first database asked for is the application database;
                // the label changes to tenant after one is accepted.
                this.pageControl.SetDatabaseLabelText(Translator.TranslateUI("applicationDatabaseLabel", new LangContext[1]));
            }

            this.lblCompanies.Name = "LblDynamicsNAVCompanies";
            this.lblCompanies.Left = this.pageControl.LabelLeftAlignment + 45;
            this.lblCompanies.Top = this.pageControl.Bounds.Bottom + 20;
            this.lblCompanies.BackColor = Color.Transparent;
            this.lblCompanies.AutoSize = true;
            this.lblCompanies.Text = Translator.TranslateUI("generalCompaniesLabel", new LangContext[1]);

            this.lstCompanies.Name = "LstDynamicsNAVCompanies";
            this.lstCompanies.Left = this.pageControl.ContentLeftAlignment + 45;
            this.lstCompanies.Top = this.pageControl.Bounds.Bottom + 20;
            this.lstCompanies.Width = this.pageControl.ContentRightAlignment - this.pageControl.ContentLeftAlignment;
            // The list fills contentBox down to 80 pixels above its bottom, leaving room for the
            // controls placed below it. For example, a content height of 400 with the list
            // starting 150 pixels down gives 400 - 150 - 80 = 170.
            this.lstCompanies.Height = this.contentBox.Height - (this.lstCompanies.Top - this.contentBox.Top) - 80;
            this.lstCompanies.CheckBoxes = true;
            // Root lines start off; they are turned on only when the multiple-databases case
            // groups companies under database nodes.
            lstCompanies.ShowRootLines = false;
            lstCompanies.ShowPlusMinus = true;

            this.lstCompanies.TabIndex = 10;

            this.lblImportTenantsConfig.AutoEllipsis = true;
            this.lblImportTenantsConfig.Top = this.lstCompanies.Bounds.Bottom + 5;
            this.lblImportTenantsConfig.Left = this.pageControl.ContentLeftAlignment + 45;
            this.lblImportTenantsConfig.Name = "lblImportTenantsConfig";
            this.lblImportTenantsConfig.Size = new System.Drawing.Size(402, 13);
            this.lblImportTenantsConfig.Text = Translator.TranslateUI("lblImportTenantsConfig", new LangContext[1]);

            this.lblColumnMapping.Name = "LblDynamicsNAVColumnMapping";
            this.lblColumnMapping.Left = this.pageControl.LabelLeftAlignment + 45;
            this.lblColumnMapping.Top = this.lstCompanies.Bounds.Bottom + 10;
            this.lblColumnMapping.BackColor = Color.Transparent;
            this.lblColumnMapping.AutoSize = true;
            this.lblColumnMapping.Text = Translator.TranslateUI("LblDynamicsNAVColumnMapping", new LangContext[1]);

            this.cbxColumnMapping.Name = "CbxDynamicsNAVColumnMapping";
            this.cbxColumnMapping.Left = this.pageControl.ContentLeftAlignment + 45;
            // Moving the box 3 pixels above its label lines up the text of the two controls; the
            // base application ID box below does the same.
            this.cbxColumnMapping.Top = this.lblColumnMapping.Top - 3;
            this.cbxColumnMapping.Width = 150;
            this.cbxColumnMapping.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbxColumnMapping.Items.Clear();
            // Item order matters: Validate treats index 0 as the identifier choice and any other
            // index as the name choice.
            this.cbxColumnMapping.Items.Add(Translator.TranslateUI("DynamicsSQLCMIdentifier", new LangContext[1]));
            this.cbxColumnMapping.Items.Add(Translator.TranslateUI("DynamicsSQLCMName", new LangContext[1]));
            this.cbxColumnMapping.SelectedIndex = 0;
            this.cbxColumnMapping.TabIndex = 11;

            this.lblBaseAppID.Name = "lblBaseAppID";
            this.lblBaseAppID.Left = this.pageControl.LabelLeftAlignment + 45;
            // The base application ID row sits 23 pixels above the company list.
            this.lblBaseAppID.Top = this.lstCompanies.Bounds.Top - 23;
            this.lblBaseAppID.BackColor = Color.Transparent;
            this.lblBaseAppID.AutoSize = true;
            this.lblBaseAppID.Text = "Base Application ID";

            this.textBoxBaseAppID.Name = "textBoxBaseAppID";
            this.textBoxBaseAppID.Left = this.pageControl.ContentLeftAlignment + 45;
            this.textBoxBaseAppID.Top = this.lblBaseAppID.Top - 3;
            this.textBoxBaseAppID.Width = 250;
            this.textBoxBaseAppID.TabIndex = 110;

            applicationDatabase = null;
            this.lstCompanies.Nodes.Clear();

            // For these product versions, and for generation 3 and up, the mapping is forced to
            // the name choice and hidden, so Validate sets SqlUseColumnIdentifier to false.
            if (GlobalsRegistry.Product.Version == "5.00" || GlobalsRegistry.Product.Version == "2009" || GlobalsRegistry.Product.Generation >= 3)
            {
                this.cbxColumnMapping.SelectedIndex = 1;
                this.lblColumnMapping.Visible = false;
                this.cbxColumnMapping.Visible = false;
            }
            else
            {
                this.cbxColumnMapping.SelectedIndex = 0;
                this.lblColumnMapping.Visible = true;
                this.cbxColumnMapping.Visible = true;
            }

            if (GlobalsRegistry.Product.Generation >= 5)
            {
                this.lblBaseAppID.Visible = true;
                this.textBoxBaseAppID.Visible = true;
                // Prefilled default for the base application ID, which the user can overwrite; the
                // current text is copied into each company when its node is created.
                this.textBoxBaseAppID.Text = "437dbf0e-84ff-417a-965d-ed2bb9650972";

            }
            else
            {
                this.lblBaseAppID.Visible = false;
                this.textBoxBaseAppID.Visible = false;
            }

            return base.InitializeUI();
        }

        /// <summary>
        /// Hides every control this page added to the form, since they belong to the form rather
        /// than to a container owned by the page.
        /// </summary>
        public override bool Hide()
        {
            this.pageControl.Hide();
            this.lblCompanies.Hide();
            this.lstCompanies.Hide();
            this.lblImportTenantsConfig.Hide();
            this.lblColumnMapping.Hide();
            this.cbxColumnMapping.Hide();
            this.lblBaseAppID.Hide();
            this.textBoxBaseAppID.Hide();

            return base.Hide();
        }

        /// <summary>
        /// Repeats the version rules of InitializeUI for visibility. The tenants link is not shown
        /// here; it only becomes visible again when a database is selected in the multitenant case.
        /// </summary>
        public override bool Show()
        {
            this.pageControl.Show();
            this.lblCompanies.Show();
            this.lstCompanies.Show();

            if (GlobalsRegistry.Product.Version == "5.00" || GlobalsRegistry.Product.Version == "2009" || GlobalsRegistry.Product.Generation >= 3)
            {
                this.lblColumnMapping.Hide();
                this.cbxColumnMapping.Hide();
            }
            else
            {
                this.lblColumnMapping.Show();
                this.cbxColumnMapping.Show();
            }

            if (GlobalsRegistry.Product.Generation >= 5)
            {
                this.lblBaseAppID.Show();
                this.textBoxBaseAppID.Show();
            }
            else
            {
                this.lblBaseAppID.Hide();
                this.textBoxBaseAppID.Hide();
            }

            // The mapping box can only be changed for generation 2 and below, so a shown but
            // disabled box keeps whatever InitializeUI chose.
            this.cbxColumnMapping.Enabled = (GlobalsRegistry.Product.Generation <= 2);

            return base.Show();
        }

        /// <summary>
        /// Fails unless the base page validates and at least one company is checked. It then syncs
        /// CompanyRegistry with the tree, and the column-mapping flag is written whether or not
        /// validation passed.
        /// </summary>
        public override bool Validate()
        {
            bool Result = base.Validate();

            if (Result)
            {
                if (Result)
                {
                    Result = (this.SelectedCompanyCount() > 0);
                    if (!Result)
                    {
                        form.ShowErrorMessage(Translator.TranslateUI("DynamicsNAVPage4", new LangContext[1]));
                    }
                }

                // Add companies to accelerator company registry
                if (Result)
                {
                    int CompanyId = 0;

                    // Two node shapes are handled. Top-level company nodes come from the
                    // single-database case and already sit in the registry, so unchecked ones are
                    // removed. Database nodes hold companies that are not yet registered, so only
                    // their checked children are added.
                    for (int i = 0; i < this.lstCompanies.Nodes.Count; i++)
                    {
                        if (this.lstCompanies.Nodes[i].Tag is AcceleratorCompany)
                        {
                            if (!this.lstCompanies.Nodes[i].Checked)
                            {
                                CompanyRegistry.Instance.Companies.Remove((AcceleratorCompany)this.lstCompanies.Nodes[i].Tag);
                            }
                            else
                            {
                                ((ErpNAVSQLServerDatabase)((AcceleratorCompany)this.lstCompanies.Nodes[i].Tag).ErpDatabase).BCBaseApplicationID = this.textBoxBaseAppID.Text;
                            }
                        }
                        else
                        {
                            foreach (TreeNode companyNode in this.lstCompanies.Nodes[i].Nodes)
                            {
                                if (companyNode.Tag is AcceleratorCompany && companyNode.Checked)
                                {
                                    ((AcceleratorCompany)companyNode.Tag).Id = CompanyId;
                                    CompanyId++;

                                    if (applicationDatabase != null)
                                    {
                                        ((ErpNAVSQLServerDatabase)((AcceleratorCompany)companyNode.Tag).ErpDatabase).ApplicationDatabase = new ErpNAVSQLServerDatabase(applicationDatabase.ServerName, applicationDatabase.DatabaseName, applicationDatabase.WindowsSecurity, applicationDatabase.Username, applicationDatabase.Password);
                                    }

                                    CompanyRegistry.Instance.Companies.Add((AcceleratorCompany)companyNode.Tag);
                                }
                            }
                        }
                    }
                }
            }

            // Index 0 is the identifier item added in InitializeUI; any other index means column
            // names are used.
            GlobalsRegistry.SqlUseColumnIdentifier = (this.cbxColumnMapping.SelectedIndex == 0);

            return Result;
        }

        /// <summary>
        /// Reports whether a top-level database node already targets the same server and database,
        /// compared without regard to case. Company nodes and children are ignored, so in the
        /// single-database case it always returns false.
        /// </summary>
        private bool DatabaseExists(ErpSqlServerDatabase database)
        {
            bool exists = false;

            foreach (TreeNode node in this.lstCompanies.Nodes)
            {
                if (node.Tag is ErpSqlServerDatabase)
                {
                    if (database.ServerName.Equals(((ErpSqlServerDatabase)node.Tag).ServerName, StringComparison.InvariantCultureIgnoreCase) &&
                        database.DatabaseName.Equals(((ErpSqlServerDatabase)node.Tag).DatabaseName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        exists = true;
                        break;
                    }
                }
            }

            return exists;
        }

        /// <summary>
        /// Counts checked companies in both tree shapes: top-level company nodes and company
        /// children of database nodes. A checked database node with no checked children adds
        /// nothing. For example, database A with X checked and Y unchecked plus database B with Z
        /// checked gives 2.
        /// </summary>
        private int SelectedCompanyCount()
        {
            int count = 0;

            foreach (TreeNode node in this.lstCompanies.Nodes)
            {
                if (node.Tag is AcceleratorCompany && node.Checked)
                {
                    count++;
                    continue;
                }

                if (node.Tag is ErpSqlServerDatabase && node.Nodes.Count > 0)
                {
                    foreach (TreeNode subnode in node.Nodes)
                    {
                        if (subnode.Tag is AcceleratorCompany && subnode.Checked)
                        {
                            count++;
                        }
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Selects the node under the mouse before the check box changes, because AfterCheck acts
        /// on SelectedNode rather than on the event's node. Clicking empty space gives null, which
        /// AfterCheck then ignores.
        /// </summary>
        private void lstCompanies_MouseDown(object sender, MouseEventArgs e)
        {
            TreeNode node = this.lstCompanies.GetNodeAt(new Point(e.X, e.Y));
            this.lstCompanies.SelectedNode = node;
        }

        /// <summary>
        /// Keeps database and company check boxes consistent and offers to drop a database from the
        /// tree when nothing under it is checked.
        /// </summary>
        private void lstCompanies_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Check changes made in code raise AfterCheck with action Unknown, so skipping them
            // stops the cascades below from calling this handler again.
            if (e.Action != TreeViewAction.Unknown)
            {
                if (this.lstCompanies.SelectedNode != null)
                {
                    TreeNode node = this.lstCompanies.SelectedNode;

                    if (node.Tag is ErpSqlServerDatabase)
                    {
                        // Checking or unchecking a database node applies the same state to all of
                        // its companies.
                        foreach (TreeNode subnode in node.Nodes)
                        {
                            subnode.Checked = node.Checked;
                        }

                        // Once the user confirms, the node is removed, and with it every company
                        // under it; answering No leaves it in the tree unchecked.
                        if (!node.Checked && MessageBox.Show(Translator.TranslateUI("confirmRemoveDatabase", new LangContext[1]) + ": " + node.Text, "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            node.Remove();
                            return;
                        }
                    }
                    else if (node.Tag is AcceleratorCompany && node.Parent != null)
                    {
                        // The parent stays checked while at least one sibling is checked. For
                        // example, when the last of three checked companies is unchecked, the
                        // count is 0, the parent is unchecked and removal is offered.
                        int count = 0;
                        foreach (TreeNode subnode in node.Parent.Nodes)
                        {
                            if (subnode.Checked)
                            {
                                count++;
                            }
                        }
                        node.Parent.Checked = (count > 0);

                        if (!node.Parent.Checked && MessageBox.Show(Translator.TranslateUI("confirmRemoveDatabase", new LangContext[1]) + ": " + node.Text, "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            node.Parent.Remove();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lets the user pick a tenants.config file and loads its tenants into the tree; the dialog
        /// is disposed once it is done.
        /// </summary>
        private void lblImportTenantsConfig_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Tenants.config |*.config";

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, loading the file does not fetch external DTDs or entities.
                doc.XmlResolver = null;
                doc.Load(dialog.FileName);
                LoadTenantsFromXML(doc);
            }

            dialog.Dispose();
        }

        /// <summary>
        /// Reads a tenants.config document: it expects a root element tenants with tenant elements
        /// that each carry id, databaseName and databaseServer attributes. Each tenant becomes a
        /// database node with its companies as children, read against the current application
        /// database.
        /// </summary>
        private bool LoadTenantsFromXML(XmlDocument tenants)
        {
            bool success = false;
            bool allDatabasesLoaded = false;

            XmlNode configTenants = tenants.SelectSingleNode("tenants");

            string tenantName;
            string databaseName;
            string databaseServer;

            if (configTenants != null)
            {
                // The import replaces the whole tree, so tenant databases added by hand before are
                // dropped.
                lstCompanies.Nodes.Clear();

                foreach (XmlNode t in configTenants.SelectNodes("tenant"))
                {
                    tenantName = t.Attributes["id"] != null ? t.Attributes["id"].Value.ToString() : null;
                    databaseName = t.Attributes["databaseName"] != null ? t.Attributes["databaseName"].Value.ToString() : null;
                    databaseServer = t.Attributes["databaseServer"] != null ? t.Attributes["databaseServer"].Value.ToString() : null;

                    // A tenant missing any of the three attributes empties the tree and stops the
                    // import, discarding tenants already loaded from the same file.
                    if (string.IsNullOrEmpty(tenantName) || string.IsNullOrEmpty(databaseName) || string.IsNullOrEmpty(databaseServer))
                    {
                        this.lstCompanies.Nodes.Clear();
                        MessageBox.Show(Translator.TranslateUI("tenantsConfigUnexpectedFormat", new LangContext[1]));
                        return true;
                    }

                    // The tenant database is opened with Windows security and no user name or
                    // password, since the file carries no credentials.
                    ErpSqlServerDatabase newSqlDatabase = new ErpSqlServerDatabase(databaseServer, databaseName, true, "", "");
                    string message = "";
                    if (newSqlDatabase.TestConnection(out message))
                    {
                        List<AcceleratorCompany> companies = ((DynamicsNAVAcceleratorData)GlobalsRegistry.Data).ReadSqlServerCompanies(newSqlDatabase, applicationDatabase);

                        if (companies.Count > 0)
                        {
                            // The node shows the tenant id in front of the database name, and each
                            // company's tenant name is the id rather than the database name.
                            TreeNode databaseNode = new TreeNode(tenantName + ": " + newSqlDatabase.DatabaseName);
                            databaseNode.Tag = newSqlDatabase;
                            databaseNode.Checked = true;
                            this.lstCompanies.Nodes.Add(databaseNode);

                            foreach (AcceleratorCompany company in companies)
                            {
                                ((ErpNAVSQLServerDatabase)company.ErpDatabase).BCBaseApplicationID = this.textBoxBaseAppID.Text;
                                company.TenantName = tenantName;

                                TreeNode companyNode = new TreeNode(company.Name);
                                companyNode.Tag = company;
                                companyNode.Checked = true;
                                databaseNode.Nodes.Add(companyNode);
                            }

                            databaseNode.ExpandAll();
                        }
                        else
                        {
                            // This flag is set when a tenant's database has no companies or cannot
                            // be connected to. After the loop it triggers one warning that not all
                            // databases were loaded.
                            allDatabasesLoaded = true;
                        }
                    }
                    else
                    {
                        allDatabasesLoaded = true;
                    }
                }
            }
            else
            {
                MessageBox.Show(Translator.TranslateUI("tenantsConfigUnexpectedFormat", new LangContext[1]));
                return true;
            }

            if (!success)
            {
                if (allDatabasesLoaded)
                {
                    MessageBox.Show(Translator.TranslateUI("tenantsConfigNotAllDatabasesLoaded", new LangContext[1]));
                }
            }

            return success;
        }
    }
}
