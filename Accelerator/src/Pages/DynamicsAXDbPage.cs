/*
 * Collects and checks the ERP database connection for the wizard, then lets the user pick which
 * companies to keep. The page holds two sets of controls on the same form and in the same places:
 * server, credentials and database for the SqlServer and Oracle platforms, and five connection
 * fields with a Connect button for D365FOCloud. Show reveals only the set that matches
 * PlatformRegistry.Instance.DatabasePlatform. The constructor creates and wires the controls,
 * InitializeUI lays them out, and the Enter, selection and click handlers load server names,
 * database names and companies when needed. Loaded companies are read from
 * CompanyRegistry.Instance.Companies and listed checked, and Validate removes every unchecked one
 * from that registry.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using Accelerator.Registry;

namespace Accelerator.Pages
{
	internal class DynamicsAXDbPage : AcceleratorWizardInstallPage
	{
		#region Form Controls

		/// <summary>
		/// Controls for the SqlServer and Oracle path. lblServer and lblDatabase get their text in
		/// Show, because the wording depends on the platform.
		/// </summary>
		protected Label lblServer;
		protected ComboBox cbxServer;
		protected CheckBox chkIntegratedSecurity;
		protected Label lblUserName;
		protected TextBox txtUserName;
		protected Label lblPassword;
		protected TextBox txtPassword;
		protected Label lblDatabase;
		protected ComboBox cbxDatabase;
		protected Label lblCompanies;
		/// <summary>
		/// Holds AcceleratorCompany objects, not strings, so Validate can cast each entry back and
		/// remove it from the registry; DisplayMember decides which property is shown.
		/// </summary>
		protected CheckedListBox lstCompanies;
        /// <summary>
        /// Controls for the D365FOCloud path. They sit at the same positions and tab indexes as the
        /// server and credential controls, which works only because Show never displays both sets
        /// at once.
        /// </summary>
        protected Label lblD365FOAosURI;
        protected Label lblD365FOAdResource;
        protected Label lblD365FOAdTenant;
        protected Label lblD365FOAdClientAppId;
        protected Label lblD365FOAdClientAppSecret;
        protected TextBox txtD365FOAosURI;
        protected TextBox txtD365FOAdResource;
        protected TextBox txtD365FOAdTenant;
        protected TextBox txtD365FOAdClientAppId;
        protected TextBox txtD365FOAdClientAppSecret;
        protected Button btnD365FOConnect;

		#endregion
		#region Constructors

		/// <summary>
		/// Each control is added straight to the shared form's Controls rather than to a panel, so
		/// this page has to show and hide every control itself. Positions and text are left to
		/// InitializeUI; only the event handlers are wired here.
		/// </summary>
		public DynamicsAXDbPage(MainForm Form, Accelerator.GraphFlow.Wizard Wizard)
			: base(Form, Wizard)
		{
            lblD365FOAosURI = new Label(); form.Controls.Add(lblD365FOAosURI);
            lblD365FOAdResource = new Label(); form.Controls.Add(lblD365FOAdResource);
            lblD365FOAdTenant = new Label(); form.Controls.Add(lblD365FOAdTenant);
            lblD365FOAdClientAppId = new Label(); form.Controls.Add(lblD365FOAdClientAppId);
            lblD365FOAdClientAppSecret = new Label(); form.Controls.Add(lblD365FOAdClientAppSecret);

            txtD365FOAosURI = new TextBox(); form.Controls.Add(txtD365FOAosURI);
            txtD365FOAdResource = new TextBox(); form.Controls.Add(txtD365FOAdResource);
            txtD365FOAdTenant = new TextBox(); form.Controls.Add(txtD365FOAdTenant);
            txtD365FOAdClientAppId = new TextBox(); form.Controls.Add(txtD365FOAdClientAppId);
            txtD365FOAdClientAppSecret = new TextBox(); form.Controls.Add(txtD365FOAdClientAppSecret);

            btnD365FOConnect = new Button();
            // The Connect button is the only way companies get loaded on the D365FOCloud path.
            btnD365FOConnect.Click += new EventHandler(this.btnD365FOConnectClick);
            form.Controls.Add(btnD365FOConnect);

            lblServer = new Label(); form.Controls.Add(lblServer);
			txtUserName = new TextBox(); form.Controls.Add(txtUserName);
			lblPassword = new Label(); form.Controls.Add(lblPassword);
			txtPassword = new TextBox(); form.Controls.Add(txtPassword);
			lblDatabase = new Label(); form.Controls.Add(lblDatabase);

			cbxDatabase = new ComboBox();
			// Database names are fetched each time the combo gains focus, so they reflect the
			// server and credentials entered at that moment.
			cbxDatabase.Enter +=new EventHandler(DatabaseEnter);
			// Choosing a database is what triggers loading the company list on the SqlServer and
			// Oracle path.
			cbxDatabase.SelectedIndexChanged += new EventHandler(DatabaseSelectedIndexChanged);
			form.Controls.Add(cbxDatabase);

			lblCompanies = new Label(); form.Controls.Add(lblCompanies);
			lstCompanies = new CheckedListBox(); form.Controls.Add(lstCompanies);

			cbxServer = new ComboBox();
			// Server names are refilled on focus, and the text the user typed is kept.
			cbxServer.Enter +=new EventHandler(ServerEnter);
			form.Controls.Add(cbxServer);

			chkIntegratedSecurity = new CheckBox();
			chkIntegratedSecurity.Click += new EventHandler(IntegratedSecurityClick);
			form.Controls.Add(chkIntegratedSecurity);

			lblUserName = new Label(); form.Controls.Add(lblUserName);

		}

		#endregion
		#region Methods
		/// <summary>
		/// Places all controls relative to contentBox. The labels sit 45 pixels from the form's
		/// left edge, and the input controls start at contentBox.Left + 200. Rows are 25 pixels
		/// apart on the D365FOCloud path and are chained from the previous control's bottom on the
		/// other path.
		/// </summary>
		public override bool InitializeUI()
		{
			form.Font = UIRegistry.MainFont;

            lblD365FOAosURI.Name = "lblAosURI";
            lblD365FOAosURI.Left = 45;
            lblD365FOAosURI.Top = contentBox.Top + 25;
            lblD365FOAosURI.BackColor = Color.Transparent;
            lblD365FOAosURI.AutoSize = true;
            lblD365FOAosURI.Text = "Aos URI";

            lblD365FOAdResource.Name = "lblAdResource";
            lblD365FOAdResource.Left = 45;
            lblD365FOAdResource.Top = lblD365FOAosURI.Top + 25;
            lblD365FOAdResource.BackColor = Color.Transparent;
            lblD365FOAdResource.AutoSize = true;
            lblD365FOAdResource.Text = "AD Resource";

            lblD365FOAdTenant.Name = "lblAdTenant";
            lblD365FOAdTenant.Left = 45;
            lblD365FOAdTenant.Top = lblD365FOAdResource.Top + 25;
            lblD365FOAdTenant.BackColor = Color.Transparent;
            lblD365FOAdTenant.AutoSize = true;
            lblD365FOAdTenant.Text = "AD Tenant";

            lblD365FOAdClientAppId.Name = "lblAdClientAppId";
            lblD365FOAdClientAppId.Left = 45;
            lblD365FOAdClientAppId.Top = lblD365FOAdTenant.Top + 25;
            lblD365FOAdClientAppId.BackColor = Color.Transparent;
            lblD365FOAdClientAppId.AutoSize = true;
            lblD365FOAdClientAppId.Text = "Client App ID";

            lblD365FOAdClientAppSecret.Name = "lblAdClientAppSecret";
            lblD365FOAdClientAppSecret.Left = 45;
            lblD365FOAdClientAppSecret.Top = lblD365FOAdClientAppId.Top + 25;
            lblD365FOAdClientAppSecret.BackColor = Color.Transparent;
            lblD365FOAdClientAppSecret.AutoSize = true;
            lblD365FOAdClientAppSecret.Text = "Client App Secret";

            txtD365FOAosURI.Name = "txtD365FOAosURI";
            // Width is contentBox.Width minus the box's own Left minus 45. For example, if
            // contentBox.Left is 20 and its Width is 600, then Left is 220 and Width is 600 - 220
            // - 45 = 335.
            txtD365FOAosURI.Left = contentBox.Left + 200;
            // Raised 3 pixels so the text box's baseline lines up with its label.
            txtD365FOAosURI.Top = lblD365FOAosURI.Top - 3;
            txtD365FOAosURI.Width = contentBox.Width - txtD365FOAosURI.Left - 45;
            txtD365FOAosURI.TabIndex = 1;

            txtD365FOAdResource.Name = "txtD365FOAdResource";
            txtD365FOAdResource.Left = contentBox.Left + 200;
            txtD365FOAdResource.Top = lblD365FOAdResource.Top - 3;
            txtD365FOAdResource.Width = contentBox.Width - txtD365FOAdResource.Left - 45;
            txtD365FOAdResource.TabIndex = 2;

            txtD365FOAdTenant.Name = "txtD365FOAdTenant";
            txtD365FOAdTenant.Left = contentBox.Left + 200;
            txtD365FOAdTenant.Top = lblD365FOAdTenant.Top - 3;
            txtD365FOAdTenant.Width = contentBox.Width - txtD365FOAdTenant.Left - 45;
            txtD365FOAdTenant.TabIndex = 3;

            txtD365FOAdClientAppId.Name = "txtD365FOAdClientAppId";
            txtD365FOAdClientAppId.Left = contentBox.Left + 200;
            txtD365FOAdClientAppId.Top = lblD365FOAdClientAppId.Top - 3;
            txtD365FOAdClientAppId.Width = contentBox.Width - txtD365FOAdClientAppId.Left - 45;
            txtD365FOAdClientAppId.TabIndex = 4;

            txtD365FOAdClientAppSecret.Name = "txtD365FOAdClientAppSecret";
            txtD365FOAdClientAppSecret.Left = contentBox.Left + 200;
            txtD365FOAdClientAppSecret.Top = lblD365FOAdClientAppSecret.Top - 3;
            txtD365FOAdClientAppSecret.Width = contentBox.Width - txtD365FOAdClientAppSecret.Left - 45;
            txtD365FOAdClientAppSecret.TabIndex = 5;

            btnD365FOConnect.Name = "btnD365FOConnect";
            btnD365FOConnect.Left = txtD365FOAosURI.Left;
            // The Connect button sits one row below the last text box, is aligned with the text
            // boxes' left edge and has the same height as a text box.
            btnD365FOConnect.Top = txtD365FOAdClientAppSecret.Top + 25;
            btnD365FOConnect.Height = txtD365FOAdClientAppSecret.Height;
            btnD365FOConnect.Width = 100;
            btnD365FOConnect.Text = "Connect";
            btnD365FOConnect.Enabled = true;

            lblServer.Name = "LblDynamicsAXServer";
			lblServer.Left = 45;
			lblServer.Top = contentBox.Top + 25;
			lblServer.BackColor = Color.Transparent;
			lblServer.AutoSize = true;

			cbxServer.Name = "CbxDynamicsAXServer";
			cbxServer.Left = contentBox.Left + 200;
			cbxServer.Top = lblServer.Top - 3;
			cbxServer.Width = contentBox.Width - cbxServer.Left - 45;
			cbxServer.TabIndex = 1;

			chkIntegratedSecurity.Name = "ChkDynamicsAXIntegratedSecurity";
			chkIntegratedSecurity.Left = lblServer.Left;
			chkIntegratedSecurity.Top = lblServer.Bounds.Bottom + 15;
			chkIntegratedSecurity.Width = contentBox.Width - 2 * chkIntegratedSecurity.Left;
			chkIntegratedSecurity.BackColor = Color.Transparent;
			chkIntegratedSecurity.Text = Translator.TranslateUI("generalWindowsSecurityCheckBox");
			chkIntegratedSecurity.TabIndex = 2;
			// The check box starts hidden; Show reveals it only for SqlServer, and Hide uses the
			// same condition.
			chkIntegratedSecurity.Hide();

			lblUserName.Name = "LblDynamicsAXUserName";
			lblUserName.Left = lblServer.Left;
			lblUserName.Top = chkIntegratedSecurity.Bounds.Bottom + 5;
			lblUserName.BackColor = Color.Transparent;
			lblUserName.AutoSize = true;
			lblUserName.Text = Translator.TranslateUI("generalUsernameLabel");

			txtUserName.Name = "TxtDynamicsAXUserName";
			txtUserName.Left = cbxServer.Left;
			txtUserName.Top = lblUserName.Top - 3;
			txtUserName.Width = 200;
			txtUserName.TabIndex = 3;

			lblPassword.Name = "LblDynamicsAXPassword";
			lblPassword.Left = lblServer.Left;
			lblPassword.Top = lblUserName.Bounds.Bottom + 10;
			lblPassword.BackColor = Color.Transparent;
			lblPassword.AutoSize = true;
			lblPassword.Text = Translator.TranslateUI("generalPasswordLabel");

			txtPassword.Name = "TxtDynamicsAXPassword";
			txtPassword.Left = cbxServer.Left;
			txtPassword.Top = lblPassword.Top - 3;
			txtPassword.Width = 200;
			// The masking character is set for the password box only; the client app secret box
			// gets no PasswordChar here.
			txtPassword.PasswordChar = '*';
			txtPassword.TabIndex = 4;

			lblDatabase.Name = "LblDynamicsAXDatabase";
			lblDatabase.Left = lblServer.Left;
			lblDatabase.Top = lblPassword.Bounds.Bottom + 20;
			lblDatabase.BackColor = Color.Transparent;
			lblDatabase.AutoSize = true;

			cbxDatabase.Name = "CbxDynamicsAXDatabase";
			cbxDatabase.Left = cbxServer.Left;
			cbxDatabase.Top = lblDatabase.Top - 3;
			cbxDatabase.Width = contentBox.Width - cbxDatabase.Left - 45;
			cbxDatabase.DropDownStyle = ComboBoxStyle.DropDownList;
			cbxDatabase.TabIndex = 5;

			lblCompanies.Name = "LblDynamicsAXCompanies";
			lblCompanies.Left = lblServer.Left;
			lblCompanies.Top = lblDatabase.Bounds.Bottom + 20;
			lblCompanies.BackColor = Color.Transparent;
			lblCompanies.AutoSize = true;
			lblCompanies.Text = Translator.TranslateUI("generalCompaniesLabel");
			
			lstCompanies.Name = "LstDynamicsAXCompanies";
			lstCompanies.Left = cbxServer.Left;
			// Uses the same Top as lblCompanies, so the label and the list start on the same row.
			lstCompanies.Top = lblDatabase.Bounds.Bottom + 20;
			lstCompanies.Width = cbxServer.Width;
			// Stretches the list to 20 pixels above the bottom of contentBox. For example, if
			// contentBox.Top is 80, its Height is 400 and the list Top is 260, then Height = 400 -
			// 180 - 20 = 200, so the list ends at 460, which is 20 above the box bottom at 480.
			lstCompanies.Height = contentBox.Height - (lstCompanies.Top - contentBox.Top) - 20;
			lstCompanies.CheckOnClick = true;
			lstCompanies.TabIndex = 6;

			// Integrated security starts on, so the credential boxes start disabled.
			// IntegratedSecurityClick and Show keep that pairing afterwards.
			chkIntegratedSecurity.Checked = true;
			txtUserName.Enabled = false;
			txtPassword.Enabled = false;

			return base.InitializeUI();
		}

		/// <summary>
		/// Loads companies for the chosen SqlServer or Oracle database. The current server,
		/// database and credential values go to CheckDatabase first; only if it succeeds does
		/// ReadCompanies run, and the list is then refilled from whatever CompanyRegistry holds.
		/// </summary>
		protected void DatabaseSelectedIndexChanged(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;

			try
			{
				// Cleared before the check, so a failed check leaves the list empty rather than
				// showing companies from an earlier database.
				lstCompanies.Items.Clear();

				if (GlobalsRegistry.AxaptaData.CheckDatabase(cbxServer.Text, cbxDatabase.Text, chkIntegratedSecurity.Checked, txtUserName.Text, txtPassword.Text))
				{
                    GlobalsRegistry.AxaptaData.ReadCompanies(cbxServer.Text, cbxDatabase.Text, chkIntegratedSecurity.Checked, txtUserName.Text, txtPassword.Text);

                    if (MultiplePartitions())
                    {
                        // This handler only switches to partition-qualified names; Show switches
                        // back to Name when one partition or none remains.
                        lstCompanies.DisplayMember = "NameWithPartition";
                    }

                    foreach (AcceleratorCompany company in CompanyRegistry.Instance.Companies)
					{
						// Every company is added checked, so by default the user keeps them all
						// and only unchecks the ones to drop.
						lstCompanies.Items.Add(company, true);
                        // TenantName is set to the SQL database name only when the company's
                        // ErpDatabase is an ErpSqlServerDatabase; for other database types the
                        // as-cast yields null and TenantName is left unchanged.
                        var sqlDatabase = company.ErpDatabase as ErpSqlServerDatabase;
                        if (sqlDatabase != null)
                            company.TenantName = sqlDatabase.DatabaseName;
                    }
				}
				else
				{
					// string.Replace appends the product version after every occurrence of the
					// phrase in the translated text; if the phrase does not occur, the message is
					// shown unchanged.
					var errorMessage = Translator.TranslateUI("DynamicsAXPage5").Replace("Dynamics AX", "Dynamics AX " + GlobalsRegistry.Product.Version);
					form.ShowErrorMessage(errorMessage);
				}
			}
			finally
			{
				// Restored in finally so the wait cursor never sticks when CheckDatabase or
				// ReadCompanies throws; the exception itself still propagates.
				Cursor.Current = Cursors.Default;
			}
		}

        /// <summary>
        /// Counts the distinct PartitionID values among the registered companies and returns true
        /// only for two or more. For example, partitions "1", "1", "2" give two distinct values, so
        /// it returns true; an empty registry or a single shared partition returns false. A null
        /// PartitionID counts as one distinct value.
        /// </summary>
        private bool MultiplePartitions()
        {
            var result = false;

            var partitionIDs = new List<string>();
            foreach (AcceleratorCompany company in CompanyRegistry.Instance.Companies)
            {
                if (!partitionIDs.Contains(company.PartitionID))
                {
                    partitionIDs.Add(company.PartitionID);
                }
            }
            if (partitionIDs.Count > 1)
            {
                result = true;
            }

            return result;
        }

		/// <summary>
		/// Fills the database combo with the names reported by the chosen server. A database object
		/// is built with an empty database name, only to list the server's databases.
		/// </summary>
		protected void DatabaseEnter(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;

			try
			{
				cbxDatabase.Items.Clear();

				try
				{
                    ErpDatabase dbFactory = null;
                    // Every platform other than SqlServer takes the Oracle branch, and the Oracle
                    // constructor takes no integrated-security flag, so the check box is ignored
                    // there.
                    if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.SqlServer)
                    {
                        dbFactory = new ErpSqlServerDatabase(cbxServer.Text, "", chkIntegratedSecurity.Checked, txtUserName.Text, txtPassword.Text);
                    }
                    else
                    {
                        dbFactory = new ErpOracleDatabase(cbxServer.Text, "", txtUserName.Text, txtPassword.Text);

                        if (dbFactory == null)
                            throw new Exception("A Database object could not be made");
                    }

                    // With no server entered, no query runs and the combo stays empty.
                    if (cbxServer.Text != "")
					{
						foreach (string databaseName in dbFactory.GetDatabaseNames())
						{
							cbxDatabase.Items.Add(databaseName);
						}
					}
                }
                catch (Exception ex)
				{
					// Any failure while building the object or listing the names is shown to the
					// user after a blank line, and then swallowed, so leaving the combo never
					// throws.
					form.ShowErrorMessage(Translator.TranslateUI("DynamicsAXPage6") + "\n\n" + ex.Message);
				}
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Offers known server names as suggestions; only the SqlServer platform gets any, taken
		/// from GlobalsRegistry.SqlServerInstanceInfos.
		/// </summary>
		protected void ServerEnter(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;

			try
			{
				// Saved before the items are cleared and written back afterwards, so refilling the
				// list keeps whatever the user already typed or picked.
				string typedServer = cbxServer.Text;
				cbxServer.Items.Clear();

				if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.SqlServer)
               {

					Cursor.Current = Cursors.WaitCursor;

					foreach (InstanceInfo sqlInstanceInfo in GlobalsRegistry.SqlServerInstanceInfos)
					{
						cbxServer.Items.Add(sqlInstanceInfo.Name);
					}
				}
				cbxServer.Text = typedServer;
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Credentials are editable only while integrated security is off.
		/// </summary>
		protected void IntegratedSecurityClick(object sender, EventArgs e)
		{
			txtUserName.Enabled = !chkIntegratedSecurity.Checked;
			txtPassword.Enabled = !chkIntegratedSecurity.Checked;
		}

        /// <summary>
        /// Tests the D365FOCloud connection, then reads its companies. All five fields must be
        /// filled; if any is empty the method shows the error and returns before the try block, so
        /// it resets the cursor itself.
        /// </summary>
        protected void btnD365FOConnectClick(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.API.D365DataProvider dataProvider = null;

            if (string.IsNullOrEmpty(txtD365FOAosURI.Text) || string.IsNullOrEmpty(txtD365FOAdResource.Text)
                || string.IsNullOrEmpty(txtD365FOAdTenant.Text) || string.IsNullOrEmpty(txtD365FOAdClientAppId.Text)
                || string.IsNullOrEmpty(txtD365FOAdClientAppSecret.Text))
            {
                form.ShowErrorMessage(Translator.TranslateUI("UnableToConnectToCloud"));
                Cursor.Current = Cursors.Default;

                return;
            }

            try
            {
                // The same details object is used for the connection test and for the
                // CheckDatabase and ReadCompanies overloads below, so all three use identical
                // settings.
                var connectionDetails = GetD365FOConnectionDetails();
                dataProvider = new MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.API.D365DataProvider(connectionDetails);

                var response = dataProvider.Connect(connectionDetails);
                if (!response.IsSuccess)
                {
                    form.ShowErrorMessage(Translator.TranslateUI("UnableToConnectToCloud"));
                    Cursor.Current = Cursors.Default;

                    // This return is inside the try, so the finally block still releases the
                    // provider.
                    return;
                }

                // The provider serves only as a connection test; it is released before the
                // companies are read through GlobalsRegistry.AxaptaData.
                dataProvider.ReleaseConnection();

                lstCompanies.Items.Clear();

                if (GlobalsRegistry.AxaptaData.CheckDatabase(connectionDetails))
                {
                    GlobalsRegistry.AxaptaData.ReadCompanies(connectionDetails);

                    if (MultiplePartitions())
                    {
                        lstCompanies.DisplayMember = "NameWithPartition";
                    }

                    foreach (AcceleratorCompany company in CompanyRegistry.Instance.Companies)
                    {
                        lstCompanies.Items.Add(company, true);
                        // The cast requires every company read here to have an ErpD365FODatabase;
                        // any other ErpDatabase type would throw InvalidCastException. TenantName
                        // takes that database's UniqueID.
                        company.TenantName = ((Accelerator.ERP_Database.Specific.ErpD365FODatabase)company.ErpDatabase).UniqueID;
                    }

                    if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.D365FOCloud)
                    {
                        // On D365FOCloud the list is disabled, so all companies stay checked as
                        // added and Validate keeps every one of them.
                        lstCompanies.Enabled = false;
                    }
                    else
                    {
                        lstCompanies.Enabled = true;
                    }
                }
                else
                {
                    var errorMessage = Translator.TranslateUI("DynamicsAXPage5").Replace("Dynamics AX", "Dynamics AX " + GlobalsRegistry.Product.Version);
                    form.ShowErrorMessage(errorMessage);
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

        /// <summary>
        /// Delegates to D365ConnectionStringBuilder and returns its connection string for the given
        /// details unchanged.
        /// </summary>
        private string BuildD365FOConnectionString(MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.Models.D365ConnectionDetails connectionDetails)
        {
            var connectionStringBuilder = new MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.API.D365ConnectionStringBuilder();

            var connectionString = connectionStringBuilder.BuildConnectionString(connectionDetails);

            return connectionString;
        }

        /// <summary>
        /// Builds the connection settings from the five text boxes as typed, with no trimming.
        /// Company is left empty, AntServer is this machine's name, and RecIdBatchSize is passed as
        /// the string "30000".
        /// </summary>
        private MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.Models.D365ConnectionDetails GetD365FOConnectionDetails()
        {
            var connectionDetails = new MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.Models.D365ConnectionDetails()
            {
                Company = "",
                AosUri = txtD365FOAosURI.Text,
                AdResource = txtD365FOAdResource.Text,
                AdTenant = txtD365FOAdTenant.Text,
                AdClientAppId = txtD365FOAdClientAppId.Text,
                AdClientAppSecret = txtD365FOAdClientAppSecret.Text,
                AntServer = Environment.MachineName,
                RecIdBatchSize = 30000.ToString()
            };

            return connectionDetails;
        }

        /// <summary>
        /// Hides both control sets whatever the platform, because either set may have been shown by
        /// Show; only the integrated-security box depends on the platform.
        /// </summary>
        public override bool Hide()
		{
			lblServer.Hide();
			cbxServer.Hide();
            if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.SqlServer)
            {
                chkIntegratedSecurity.Hide();
            }
			lblUserName.Hide();
			txtUserName.Hide();
			lblPassword.Hide();
			txtPassword.Hide();
			lblDatabase.Hide();
			cbxDatabase.Hide();
			lblCompanies.Hide();
			lstCompanies.Hide();

            lblD365FOAosURI.Hide();
            lblD365FOAdResource.Hide();
            lblD365FOAdTenant.Hide();
            lblD365FOAdClientAppId.Hide();
            lblD365FOAdClientAppSecret.Hide();

            txtD365FOAosURI.Hide();
            txtD365FOAdResource.Hide();
            txtD365FOAdTenant.Hide();
            txtD365FOAdClientAppId.Hide();
            txtD365FOAdClientAppSecret.Hide();

            btnD365FOConnect.Hide();

            return base.Hide();
		}

		/// <summary>
		/// Shows only the control set for the current platform, and sets the platform-specific
		/// label text each time it runs so that a platform change is reflected.
		/// </summary>
		public override bool Show()
		{
            if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.D365FOCloud)
            {
                lblD365FOAosURI.Show();
                lblD365FOAdResource.Show();
                lblD365FOAdTenant.Show();
                lblD365FOAdClientAppId.Show();
                lblD365FOAdClientAppSecret.Show();

                txtD365FOAosURI.Show();
                txtD365FOAdResource.Show();
                txtD365FOAdTenant.Show();
                txtD365FOAdClientAppId.Show();
                txtD365FOAdClientAppSecret.Show();

                btnD365FOConnect.Show();

                lblCompanies.Show();
                lstCompanies.Show();
            }
            else
            {
                if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.SqlServer)
                {
                    lblServer.Text = Translator.TranslateUI("generalServerLabel");
                }
                else
                {
                    lblServer.Text = Translator.TranslateUI("LblDynamicsAXNetServiceName");
                }

                if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.SqlServer)
                {
                    lblDatabase.Text = Translator.TranslateUI("generalDatabaseLabel");
                }
                else
                {
                    lblDatabase.Text = Translator.TranslateUI("LblDynamicsAXSchema");
                }

                lblServer.Show();
                cbxServer.Show();

                if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.SqlServer)
                {
                    chkIntegratedSecurity.Show();
                    // Credential boxes follow the check box on SqlServer; Oracle always needs a
                    // user name and password, so they are enabled there.
                    txtUserName.Enabled = !chkIntegratedSecurity.Checked;
                    txtPassword.Enabled = !chkIntegratedSecurity.Checked;
                }
                else
                {
                    txtUserName.Enabled = true;
                    txtPassword.Enabled = true;
                }

                lblUserName.Show();
                txtUserName.Show();
                lblPassword.Show();
                txtPassword.Show();
                lblDatabase.Show();
                cbxDatabase.Show();
                lblCompanies.Show();
                lstCompanies.Show();
            }

            // Runs after both branches and on every Show, so the display mode matches the registry
            // as it stands, including after Validate removed companies.
            if (MultiplePartitions())
            {
                lstCompanies.DisplayMember = "NameWithPartition";
            }
            else
            {
                lstCompanies.DisplayMember = "Name";
            }

			return base.Show();
		}
		
		/// <summary>
		/// Runs the base check first, then only the checks for the current platform. The checks
		/// stop at the first failure, so the user sees one error message at a time. On success, the
		/// unchecked companies are removed from CompanyRegistry.
		/// </summary>
		public override bool Validate()
		{
			bool result = base.Validate();


			if (result)
            {
                if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.D365FOCloud)
                {
                    // The D365FOCloud path needs no server or database; at least one checked
                    // company is enough.
                    result = lstCompanies.CheckedItems.Count > 0;

                    if (!result)
                    {
                        form.ShowErrorMessage(Translator.TranslateUI("companyMissingGeneral"));
                    }

                    if (result)
                    {
                        // Items are read by index from the list while entries are removed from the
                        // registry, not from the list, so the indexes stay valid throughout the
                        // loop.
                        for (int counter = 0; counter < lstCompanies.Items.Count; counter++)
                        {
                            if (!lstCompanies.GetItemChecked(counter))
                            {
                                CompanyRegistry.Instance.Companies.Remove((AcceleratorCompany)(lstCompanies.Items[counter]));
                            }
                        }
                    }
                }
                else
                {

                    if (cbxServer.Text == "")
                    {
                        form.ShowErrorMessage(Translator.TranslateUI("generalServerNameMissing"));
                        result = false;
                    }

                    if (result)
                    {
                        // A user name is required only when integrated security is off; an empty
                        // password is accepted.
                        if (!chkIntegratedSecurity.Checked && txtUserName.Text == "")
                        {
                            form.ShowErrorMessage(Translator.TranslateUI("generalUsernameMissing"));
                            result = false;
                        }
                    }

                    if (result)
                    {
                        // SelectedIndex is -1 whenever no database was picked, including when the
                        // combo was never filled.
                        if (cbxDatabase.SelectedIndex == -1)
                        {
                            form.ShowErrorMessage(Translator.TranslateUI("generalDatabaseMissing"));
                            result = false;
                        }
                    }

                    if (result)
                    {
                        result = lstCompanies.CheckedItems.Count > 0;

                        if (!result)
                        {
                            form.ShowErrorMessage(Translator.TranslateUI("companyMissingGeneral"));
                        }
                    }

                    if (result)
                    {
                        for (int counter = 0; counter < lstCompanies.Items.Count; counter++)
                        {
                            if (!lstCompanies.GetItemChecked(counter))
                            {
                                CompanyRegistry.Instance.Companies.Remove((AcceleratorCompany)(lstCompanies.Items[counter]));
                            }
                        }
                    }
                }
			}

            // For Oracle, the entry picked in the database combo is a schema name and is stored in
            // AcceleratorRegistry as the DatabaseSchema; this runs only when every check passed.
            if (result && PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.Oracle)
            {
                AcceleratorRegistry.Instance.DatabaseSchema = cbxDatabase.Text;
            }

            return result;
		}

		#endregion

	}
}
