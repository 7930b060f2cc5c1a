/*
 * Wizard page where the user enters a web service URL, tenant, company, user name and access key,
 * and adds one company at a time to the shared CompanyRegistry after a live connection test.
 * AddClick builds connection details from the text boxes and connects through D365BCDataProvider.
 * On success it wraps the details in an ErpD365BCDatabase company with a unique name, while
 * RemoveClick deletes the selected company. ShowCompanies rebuilds the tree from the registry
 * after each change, and Validate requires at least one listed company and numbers their Id values
 * from 1 in list order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Accelerator.Registry;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Security.Cryptography;
using Accelerator.ERP_Database.Specific;
using System.Xml.Linq;

namespace Accelerator.Pages
{
    class DynamicsBCCloudPage : AcceleratorWizardInstallPage
    {
        protected Label lblAOSUri;
        protected TextBox txtAOSUri;

        protected Label lblTenant;
        protected TextBox txtTenant;
        
        protected Label lblCompany;
        protected TextBox txtCompany;
        
        protected Label lblUserName;
        protected TextBox txtUserName;
        
        protected Label lblPassword;
        protected TextBox txtPassword;

        protected LinkLabel url365BCDoc;

        protected Button btnAdd;
        protected Button btnRemove;
        protected Label lblCompanies;
        /// <summary>
        /// Flat list of added companies. Each node's Tag is the AcceleratorCompany it shows, which
        /// RemoveClick and Validate cast back.
        /// </summary>
        protected TreeView lstCompanies;        

        /// <summary>
        /// Creates the controls and wires the add, remove, selection and link handlers once; layout
        /// happens in InitializeUI.
        /// </summary>
        public DynamicsBCCloudPage(MainForm Form, GraphFlow.Wizard Wizard)
            : base(Form, Wizard)
        {

            btnRemove = new Button();
            btnRemove.Click += new EventHandler(RemoveClick);
            form.Controls.Add(btnRemove);

            lstCompanies = new TreeView();
            lstCompanies.AfterSelect += new TreeViewEventHandler(lstCompanies_AfterSelect);
            form.Controls.Add(lstCompanies);

            lblCompanies = new Label();
            form.Controls.Add(lblCompanies);

            btnAdd = new Button();
            btnAdd.Click += new EventHandler(AddClick);
            form.Controls.Add(btnAdd);

            txtPassword = new TextBox();
            form.Controls.Add(txtPassword);

            lblPassword = new Label();
            form.Controls.Add(lblPassword);

            txtUserName = new TextBox();
            form.Controls.Add(txtUserName);

            lblUserName = new Label();
            form.Controls.Add(lblUserName);

            txtCompany = new TextBox();
            form.Controls.Add(txtCompany);

            lblCompany = new Label();
            form.Controls.Add(lblCompany);

            txtTenant = new TextBox();
            form.Controls.Add(txtTenant);

            lblTenant = new Label();
            form.Controls.Add(lblTenant);

            lblAOSUri = new Label();
            form.Controls.Add(lblAOSUri);

            txtAOSUri = new TextBox();
            form.Controls.Add(txtAOSUri);

            url365BCDoc = new LinkLabel();
            url365BCDoc.Click += new EventHandler((sender, e) => urlD365LinkClick(sender, e));
            form.Controls.Add(url365BCDoc);
        }

        public override bool InitializeUI()
        {
            form.Font = Registry.UIRegistry.MainFont;

            lblAOSUri.Name = "LblDynamicsNAVProgramFolder";

            lblAOSUri.Left = 45;

            lblAOSUri.Top = contentBox.Top + 15;

            lblAOSUri.BackColor = System.Drawing.Color.Transparent;

            lblAOSUri.AutoSize = true;

            lblAOSUri.Text = "Web Service URL";

            txtAOSUri.Name = "TxtDynamicsNAVProgramFolder";

            // Inputs start 225 pixels right of contentBox, and every later input copies this Left
            // and Width.
            txtAOSUri.Left = contentBox.Left + 225;

            txtAOSUri.Top = lblAOSUri.Top - 3;

            // Leaves a right margin of 50. With contentBox.Left 10 and Width 600, Left is 235 and
            // Width is 600 - 235 - 50 = 315.
            txtAOSUri.Width = contentBox.Width - txtAOSUri.Left - 50;

            txtAOSUri.TabIndex = 1;

            // A default endpoint is prefilled, and the user can edit it before adding a company.
            txtAOSUri.Text = "https://api.businesscentral.dynamics.com/v1.0";

            lblTenant.Name = "LblDynamicsNAVServer";

            lblTenant.Left = lblAOSUri.Left;

            lblTenant.Top = lblAOSUri.Bounds.Bottom + 10;

            lblTenant.BackColor = System.Drawing.Color.Transparent;

            lblTenant.AutoSize = true;

            lblTenant.Text = "Tenant";

            txtTenant.Name = "TxtDynamicsNAVServer";

            txtTenant.Left = txtAOSUri.Left;

            txtTenant.Top = lblTenant.Top - 3;

            txtTenant.Width = txtAOSUri.Width;

            txtTenant.TabIndex = 5;

            lblCompany.Name = "LblDynamicsNAVCompany";

            lblCompany.Left = lblAOSUri.Left;

            lblCompany.Top = lblTenant.Bounds.Bottom + 10;

            lblCompany.BackColor = System.Drawing.Color.Transparent;

            lblCompany.AutoSize = true;

            lblCompany.Text = Translator.TranslateUI("LblDynamicsNAVCompany");

            txtCompany.Name = "TxtDynamicsNAVCompany";

            txtCompany.Left = txtAOSUri.Left;

            txtCompany.Top = lblCompany.Top - 3;

            txtCompany.Width = txtAOSUri.Width;

            txtCompany.TabIndex = 9;

            lblUserName.Name = "LblDynamicsNAVUserName";

            lblUserName.Left = lblAOSUri.Left;

            lblUserName.Top = lblCompany.Bounds.Bottom + 10;

            lblUserName.BackColor = System.Drawing.Color.Transparent;

            lblUserName.AutoSize = true;

            lblUserName.Text = Translator.TranslateUI("generalUsernameLabel");

            txtUserName.Name = "TxtDynamicsNAVUserName";

            txtUserName.Left = txtAOSUri.Left;

            txtUserName.Top = lblUserName.Top - 3;

            txtUserName.Width = txtAOSUri.Width;

            txtUserName.TabIndex = 10;

            lblPassword.Name = "LblDynamicsNAVPassword";

            lblPassword.Left = lblAOSUri.Left;

            lblPassword.Top = lblUserName.Bounds.Bottom + 10;

            lblPassword.BackColor = System.Drawing.Color.Transparent;

            lblPassword.AutoSize = true;

            lblPassword.Text = "Web Service Access Key";

            txtPassword.Name = "TxtDynamicsNAVPassword";

            txtPassword.Left = txtAOSUri.Left;

            txtPassword.Top = lblPassword.Top - 3;

            txtPassword.Width = txtAOSUri.Width;

            txtPassword.TabIndex = 11;

            btnAdd.AutoSize = true;

            btnAdd.Name = "BtnDynamicsNAVAddCompany";

            btnAdd.Text = Translator.TranslateUI("BtnDynamicsNAVAddCompany");

            // The button row sits 10 pixels below the access key label. Its Left is computed
            // later, once the list's position and width are known.
            btnAdd.Top = lblPassword.Bounds.Bottom + 10;

            btnAdd.TabIndex = 12;

            lblCompanies.Name = "LblDynamicsNAVCompanies";

            lblCompanies.Left = lblAOSUri.Left;

            // The companies label and the list both hang below the button row.
            lblCompanies.Top = btnAdd.Bounds.Bottom + 10;

            lblCompanies.BackColor = System.Drawing.Color.Transparent;

            lblCompanies.AutoSize = true;

            lblCompanies.Text = Translator.TranslateUI("LblDynamicsNAVCompanies");

            lstCompanies.Name = "LstDynamicsNAVCompanies";

            lstCompanies.Left = txtAOSUri.Left;

            lstCompanies.Top = lblCompanies.Top;

            lstCompanies.Width = txtAOSUri.Width;

            // Leaves 55 pixels at the bottom of contentBox, room for the link placed 10 pixels
            // below the list.
            lstCompanies.Height = contentBox.Height - (lstCompanies.Top - contentBox.Top) - 55;

            // Lines, plus/minus glyphs and root lines are turned off. Nodes are only ever added at
            // the root, so the tree reads as a plain list.
            lstCompanies.ShowLines = false;

            lstCompanies.ShowPlusMinus = false;

            lstCompanies.ShowRootLines = false;

            btnRemove.Name = "BtnDynamicsNAVRemoveCompany";

            btnRemove.Text = Translator.TranslateUI("BtnDynamicsNAVRemoveCompany");

            btnRemove.Top = btnAdd.Top;

            // Stays disabled until lstCompanies_AfterSelect sees a selected node.
            btnRemove.Enabled = false;

            btnRemove.TabIndex = 13;
            
            // Both buttons take the wider of the two widths, read after btnAdd has auto-sized to
            // its text.
            btnRemove.Width = btnAdd.Width > btnRemove.Width ? btnAdd.Width : btnRemove.Width;

            btnAdd.Width = btnAdd.Width > btnRemove.Width ? btnAdd.Width : btnRemove.Width;

            // Centres the pair under the list with a 10-pixel gap. List Left 235, Width 315 and
            // two 90-pixel buttons give 235 + (315 - 190) / 2 = 297, and btnRemove.Left becomes
            // 297 + 90 + 10 = 397.
            btnAdd.Left = lstCompanies.Left + (lstCompanies.Width - (btnAdd.Width + 10 + btnRemove.Width)) / 2;

            btnRemove.Left = btnAdd.Right + 10;

            url365BCDoc.Name = "url365Doc";

            url365BCDoc.Left = lstCompanies.Left;

            url365BCDoc.Top = lstCompanies.Bottom + 10;

            // AutoSize is off so the link keeps the list's width, set below.
            url365BCDoc.AutoSize = false;

            url365BCDoc.LinkBehavior = LinkBehavior.AlwaysUnderline;

            url365BCDoc.Text = $"Download the MELMETIX Extension for Dynamics 365 BC";

            url365BCDoc.Width = lstCompanies.Width;

            return base.InitializeUI();
        }

        /// <summary>
        /// Enables Remove whenever a selection change leaves a selected node.
        /// </summary>
        private void lstCompanies_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (lstCompanies.SelectedNode != null)
            {
                btnRemove.Enabled = true;
            }
            else
            {
                btnRemove.Enabled = false;
            }
        }

        /// <summary>
        /// Rebuilds every node from CompanyRegistry.Instance.Companies in registry order. The tree
        /// therefore mirrors the registry after each add or remove, and any previous selection is
        /// lost.
        /// </summary>
        void ShowCompanies()
        {
            lstCompanies.Nodes.Clear();

            foreach (AcceleratorCompany company in CompanyRegistry.Instance.Companies)
            {
                TreeNode node = new TreeNode();

                node.Text = company.Name;

                node.Tag = company;

                lstCompanies.Nodes.Add(node);
            }
        }

        /// <summary>
        /// Removes the selected node's company object from the registry, not just the node, then
        /// redraws the tree from the registry. Remove is disabled only when the registry becomes
        /// empty.
        /// </summary>
        protected void RemoveClick(object sender, EventArgs e)
        {
            if (lstCompanies.SelectedNode != null)
            {
                AcceleratorCompany selectedCompany = (AcceleratorCompany)lstCompanies.SelectedNode.Tag;

                CompanyRegistry.Instance.Companies.Remove(selectedCompany);

                if (CompanyRegistry.Instance.Companies.Count == 0)
                {
                    btnRemove.Enabled = false;
                }

                ShowCompanies();
            }
        }

        /// <summary>
        /// Adds one company, but only after all five fields are filled and a connection attempt
        /// succeeds. An empty field and a failed connection show the same translated message.
        /// Exceptions from building the details or the provider escape after the finally block
        /// releases any provider and restores the cursor.
        /// </summary>
        protected void AddClick(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.API.D365BCDataProvider dataProvider = null;
            
            if (txtAOSUri.Text == "" || txtTenant.Text == "" || txtCompany.Text == "" || txtUserName.Text == "" || txtPassword.Text == "")
            {
                form.ShowErrorMessage(Translator.TranslateUI("UnableToConnectToCloud"));
            }
            else
            {

                try
                {
                    var connectionDetails = GetD365BCConnectionDetails();
                    dataProvider = new MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.API.D365BCDataProvider(connectionDetails);

                    // Starts true and is cleared either when Connect reports IsSuccess false or
                    // when it throws, so both failures take the same error path.
                    var connectionTestSuccess = true;
                    try
                    {
                        var connectionResult = dataProvider.Connect(connectionDetails);

                        if (!connectionResult.IsSuccess)
                        {
                            connectionTestSuccess = false;
                        }
                    }
                    catch (Exception)
                    {
                        connectionTestSuccess = false;

                    }

                    if (!connectionTestSuccess)
                    {

                        form.ShowErrorMessage(Translator.TranslateUI("UnableToConnectToCloud"));
                    }
                    else
                    {
                        dataProvider.ReleaseConnection();

                        // Creates the registry list on first use, so CompanyNameExists and Add
                        // below never see null.
                        if (CompanyRegistry.Instance.Companies == null)
                        {
                            CompanyRegistry.Instance.Companies = new List<AcceleratorCompany>();
                        }

                        // The company gets the details captured from the text boxes at this
                        // moment. GetD365BCConnectionDetails builds a new object on each call, so
                        // editing the fields later does not affect companies already added.
                        AcceleratorCompany company = new AcceleratorCompany(new ERP_Database.Specific.ErpD365BCDatabase(connectionDetails));
                        company.Name = GetCompanyName(txtCompany.Text);
                        CompanyRegistry.Instance.Companies.Add(company);

                        // Clears only the company box, so another company can be added next with
                        // the same URL, tenant and credentials.
                        txtCompany.Text = "";

                        ShowCompanies();
                    }

                }
                finally
                {
                    if (dataProvider != null)
                    {
                        dataProvider.ReleaseConnection();
                    }
                    Cursor.Current = Cursors.Default;
                }
            }

            // Also resets the cursor on the empty-field path, which never enters the try block.
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Returns baseName if no company uses it, otherwise appends a counter starting at 2 to the
        /// base, not to the last attempt. With Sales and Sales (2) present, it tries Sales (2) and
        /// then returns Sales (3). Matching is exact and case-sensitive.
        /// </summary>
        string GetCompanyName(string baseName)
        {
            string CompanyName = baseName;

            int index = 2;

            while (CompanyNameExists(CompanyName))
            {
                CompanyName = baseName + " (" + index.ToString() + ")";

                index++;
            }

            return CompanyName;
        }

        /// <summary>
        /// Scans the registry for an exact Name match and expects Companies to be non-null.
        /// </summary>
        bool CompanyNameExists(string name)
        {
            foreach (AcceleratorCompany company in CompanyRegistry.Instance.Companies)
            {
                if (name == company.Name) return true;
            }

            return false;
        }
        /// <summary>
        /// Builds a new details object from the current text box values on each call.
        /// RecIdBatchSize is passed as the string 30000 and MELMETIXServer as localhost.
        /// </summary>
        private MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.Models.D365BCConnectionDetails GetD365BCConnectionDetails()
        {
            return new MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core.Models.D365BCConnectionDetails
            {
                Company = txtCompany.Text,
                AosUri = txtAOSUri.Text,
                Tenant = txtTenant.Text,
                Username = txtUserName.Text,
                Password = txtPassword.Text,
                RecIdBatchSize = 30000.ToString(),

                MELMETIXServer = "localhost"
            };
        }
       
        /// <summary>
        /// Hides every control the constructor added before the base page hides.
        /// </summary>
        public override bool Hide()
        {
            lblAOSUri.Hide();
            txtAOSUri.Hide();

            lblTenant.Hide();
            txtTenant.Hide();

            lblCompany.Hide();
            txtCompany.Hide();

            lblUserName.Hide();

            txtUserName.Hide();

            lblPassword.Hide();
            txtPassword.Hide();

            btnAdd.Hide();
            btnRemove.Hide();

            lblCompanies.Hide();
            lstCompanies.Hide();

            url365BCDoc.Hide();

            return base.Hide();
        }

        public override bool Show()
        {
            lblAOSUri.Show();
            txtAOSUri.Show();

            lblTenant.Show();
            txtTenant.Show();

            lblCompany.Show();
            txtCompany.Show();

            lblUserName.Show();

            txtUserName.Show();
            
            lblPassword.Show();
            txtPassword.Show();

            btnAdd.Show();
            btnRemove.Show();

            lblCompanies.Show();
            lstCompanies.Show();

            url365BCDoc.Show();

            return base.Show();
        }

        /// <summary>
        /// Fails with a translated message when the tree has no nodes. Otherwise it keeps the base
        /// result and stamps Id values 1, 2, 3 onto the companies in tree order, which matches
        /// registry order because ShowCompanies builds the tree from it. Ids are rewritten on every
        /// call, so removing a company renumbers the rest.
        /// </summary>
        public override bool Validate()
        {
            bool validateResult = base.Validate();

            if (lstCompanies.Nodes.Count == 0)
            {
                validateResult = false;
                form.ShowErrorMessage(Translator.TranslateUI("NAVNativeNoCompanies"));
            }
            else
            {
                int companyID = 1;
                foreach (TreeNode node in lstCompanies.Nodes)
                {
                    ((AcceleratorCompany)(node.Tag)).Id = companyID;

                    companyID++;
                }
            }

            return validateResult;
        }

        /// <summary>
        /// Passes a content key to InteractiveContentHelper rather than a literal address.
        /// </summary>
        private void urlD365LinkClick(object sender, EventArgs e)
        {
            Utilities.InteractiveContentHelper.OpenInteractiveUrl("Dyn365BCExtensionLink");
        }
    }
}
