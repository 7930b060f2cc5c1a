/*
 * Builds and runs one wizard page that collects connection settings for native Dynamics NAV
 * databases and keeps a list of companies whose connections have been tested. The constructor
 * creates every control and wires its handlers; InitializeUI positions and labels them, can offer
 * two mutually exclusive "force ODBC" checkboxes, and can prefill the program folder from the
 * Windows registry. AddClick builds an ErpNavisionNativeDriver from the fields, tests the
 * connection and adds the company to the shared CompanyRegistry. ShowCompanies mirrors that
 * registry into the tree view. Validate then numbers the listed companies from 1 and creates a DSN
 * for each.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using Accelerator.Drivers;
using Accelerator.Registry;
using System.IO;
using Microsoft.Win32;

#endregion Using Directives

namespace Accelerator.Pages
{
	/// <summary>
	/// DynamicsNAVNativePage.
	/// </summary>
	internal class DynamicsNAVNativePage : AcceleratorWizardInstallPage
	{
		/// <summary>
		/// Program folder row; the text box is read-only, so the folder can only be changed with
		/// the "..." button or by the registry lookup in InitializeUI.
		/// </summary>
		protected Label		 lblProgramFolder;
		protected TextBox	 txtProgramFolder;
		protected Button     btnProgramFolder;

		/// <summary>
		/// Server and Local radio buttons; ConnectionClick switches which of the server or database
		/// inputs are enabled.
		/// </summary>
		protected Label      lblConnection;
		protected RadioButton rbnServer;
		protected RadioButton rbnLocal;

		protected Label      lblServer;
		protected TextBox    txtServer;

		protected Label      lblNetType;
		protected ComboBox   cbxNetType;

		/// <summary>
		/// Database file row, used for local connections; the text box is read-only and is filled
		/// through DatabaseClick's file dialog.
		/// </summary>
		protected Label      lblDatabase;
		protected TextBox    txtDatabase;
		protected Button     btnDatabase;

		protected Label      lblCompany;
		protected TextBox    txtCompany;

        protected Label      lblUserName;
        protected TextBox    txtUserName; 

        protected Label      lblPassword;
        protected TextBox    txtPassword;
      
        protected Button     btnAdd;
		protected Button	 btnRemove;

		protected Label		  lblCompanies;
		/// <summary>
		/// Each node's Tag holds the AcceleratorCompany it shows, which RemoveClick and Validate
		/// cast back.
		/// </summary>
		protected TreeView     lstCompanies;

        protected CheckBox   chkForceNodbc;
        protected CheckBox   chkForceDodbc;
        /// <summary>
        /// These two flags record whether each force checkbox is offered for the current product
        /// version; Hide and Show consult them so that checkboxes not offered are left alone.
        /// </summary>
        protected bool       showForceNodbcOption;
        protected bool       showForceDodbcOption;
		/// <summary>
		/// Only creates the controls, wires their handlers and adds them to the form's Controls;
		/// size, position and text are all set later in InitializeUI, so that method must run
		/// before the page is shown.
		/// </summary>
		public DynamicsNAVNativePage(MainForm Form, GraphFlow.Wizard Wizard)
			: base(Form, Wizard)
		{
            chkForceNodbc = new CheckBox();
            chkForceNodbc.CheckedChanged += new EventHandler(ChkForceNodbcCheckedChanged);

            chkForceDodbc = new CheckBox();
            chkForceDodbc.CheckedChanged += new EventHandler(ChkForceDodbcCheckedChanged);

            form.Controls.Add(chkForceNodbc);
            form.Controls.Add(chkForceDodbc);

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

			btnDatabase = new Button();
			btnDatabase.Click += new EventHandler(DatabaseClick);
			form.Controls.Add(btnDatabase);

			txtDatabase = new TextBox();
			form.Controls.Add(txtDatabase);

			lblDatabase = new Label();
			form.Controls.Add(lblDatabase);

			cbxNetType = new ComboBox();
			form.Controls.Add(cbxNetType);

			lblNetType = new Label();
			form.Controls.Add(lblNetType);

			txtServer = new TextBox();
			form.Controls.Add(txtServer);

			lblServer = new Label();
			form.Controls.Add(lblServer);

			rbnLocal = new RadioButton();
			rbnLocal.Click += new EventHandler(ConnectionClick);
			form.Controls.Add(rbnLocal);

			rbnServer = new RadioButton();
			rbnServer.Click += new EventHandler(ConnectionClick);
			form.Controls.Add(rbnServer);

			lblConnection = new Label();
			form.Controls.Add(lblConnection);

			btnProgramFolder = new Button();
			btnProgramFolder.Click += new EventHandler(ProgramFolderClick);
			form.Controls.Add(btnProgramFolder);

			lblProgramFolder = new Label();
			form.Controls.Add(lblProgramFolder);

			txtProgramFolder = new TextBox();
			form.Controls.Add(txtProgramFolder);
		}
		#region InitializeUI
		/// <summary>
		/// InitializeUI.
		/// </summary>
		public override bool InitializeUI()
		{
			// Label texts come from Translator, each under a key that matches the control's Name.
			form.Font = UIRegistry.MainFont;

			// LblDynamicsNAVProgramFolder
			lblProgramFolder.Name = "LblDynamicsNAVProgramFolder";
			lblProgramFolder.Left = 45;
			// Each row's label sits 10 pixels below the previous label's bottom, and its input
			// sits 3 pixels above the label's top so the two line up by text baseline.
			lblProgramFolder.Top = contentBox.Top + 15;
			lblProgramFolder.BackColor = Color.Transparent;
			lblProgramFolder.AutoSize = true;
			lblProgramFolder.Text = Translator.TranslateUI("LblDynamicsNAVProgramFolder", new LangContext[1]);

			// TxtDynamicsNAVProgramFolder
			txtProgramFolder.Name = "TxtDynamicsNAVProgramFolder";
			txtProgramFolder.Left = contentBox.Left + 225;
			txtProgramFolder.Top = lblProgramFolder.Top - 3;
            // Leaves 50 pixels to the right of the box for the 24-pixel "..." button and its
            // 5-pixel gap; for example, with a content box 600 wide and 20 from the left, the box
            // starts at 245, is 305 wide and the button spans 555 to 579.
            txtProgramFolder.Width = contentBox.Width - txtProgramFolder.Left - 50;
			txtProgramFolder.ReadOnly = true;
            txtProgramFolder.TabIndex = 1;

			// BtnDynamicsNAVProgramFolder
			btnProgramFolder.Name = "BtnDynamicsNAVProgramFolder";
			btnProgramFolder.Height = txtProgramFolder.Height;
			btnProgramFolder.Width = 24;
            btnProgramFolder.Left = txtProgramFolder.Bounds.Right + 5;
			btnProgramFolder.Top = txtProgramFolder.Top;
			btnProgramFolder.Text = "...";
            btnProgramFolder.TabIndex = 2;

			// LblDynamicsNAVConnection
			lblConnection.Name = "LblDynamicsNAVConnection";
			lblConnection.Left = lblProgramFolder.Left;
			lblConnection.Top = lblProgramFolder.Bounds.Bottom + 10;
			lblConnection.BackColor = Color.Transparent;
			lblConnection.AutoSize = true;
			lblConnection.Text = Translator.TranslateUI("LblDynamicsNAVConnection", new LangContext[1]);

			// RbnDynamicsNAVConnection
			rbnServer.Name = "RbnDynamicsNAVConnectionServer";
			rbnServer.Left = txtProgramFolder.Left;
			rbnServer.Top = lblConnection.Top - 3;
			rbnServer.AutoSize = true;
			rbnServer.BackColor = Color.Transparent;
			rbnServer.Text = Translator.TranslateUI("RbnDynamicsNAVConnectionServer", new LangContext[1]);
			// Server mode is the default, matching btnDatabase being disabled below;
			// ConnectionClick is not invoked here, so txtServer and cbxNetType keep their enabled
			// state from construction.
			rbnServer.Checked = true;
            rbnServer.TabIndex = 3;

			rbnLocal.Name = "RbnDynamicsNAVConnectionLocal";
			rbnLocal.Left = rbnServer.Bounds.Right + 10;
			rbnLocal.Top = rbnServer.Top;
			rbnLocal.AutoSize = true;

			rbnLocal.BackColor = Color.Transparent;
			rbnLocal.Text = Translator.TranslateUI("RbnDynamicsNAVConnectionLocal", new LangContext[1]);
            rbnLocal.TabIndex = 4;


			// LblDynamicsNAVServer
			lblServer.Name = "LblDynamicsNAVServer";
			lblServer.Left = lblProgramFolder.Left;
			lblServer.Top = lblConnection.Bounds.Bottom + 10;
			lblServer.BackColor = Color.Transparent;
			lblServer.AutoSize = true;
			lblServer.Text = Translator.TranslateUI("LblDynamicsNAVServer", new LangContext[1]);

			// TxtDynamicsNAVServer
			txtServer.Name = "TxtDynamicsNAVServer";
			txtServer.Left = txtProgramFolder.Left;
			txtServer.Top = lblServer.Top - 3;
			txtServer.Width = txtProgramFolder.Width;
            txtServer.TabIndex = 5;

			// LblDynamicsNAVNetType
			lblNetType.Name = "LblDynamicsNAVNetType";
			lblNetType.Left = lblProgramFolder.Left;
			lblNetType.Top = lblServer.Bounds.Bottom + 10;
			lblNetType.BackColor = Color.Transparent;
			lblNetType.AutoSize = true;
			lblNetType.Text = Translator.TranslateUI("LblDynamicsNAVNetType", new LangContext[1]);

			// CbxDynamicsNAVNetType
			cbxNetType.Name = "CbxDynamicsNAVNetType";
			cbxNetType.Left = txtProgramFolder.Left;
			cbxNetType.Top = lblNetType.Top - 3;
			cbxNetType.Width = 150;
			// The items are cleared first so that running InitializeUI again does not add the
			// three network types a second time.
			cbxNetType.Items.Clear();
			cbxNetType.Items.Add("tcp");
			cbxNetType.Items.Add("tcps");
			cbxNetType.Items.Add("netb");
			cbxNetType.SelectedIndex = 0;
            cbxNetType.TabIndex = 6;

			// LblDynamicsNAVDatabase
			lblDatabase.Name = "LblDynamicsNAVDatabase";
			lblDatabase.Left = lblProgramFolder.Left;
			lblDatabase.Top = lblNetType.Bounds.Bottom + 10;
			lblDatabase.BackColor = Color.Transparent;
			lblDatabase.AutoSize = true;
			lblDatabase.Text = Translator.TranslateUI("LblDynamicsNAVDatabase", new LangContext[1]);

			// TxtDynamicsNAVDatabase
			txtDatabase.Name = "TxtDynamicsNAVDatabase";
			txtDatabase.Left = txtProgramFolder.Left;
			txtDatabase.Top = lblDatabase.Top - 3;
			txtDatabase.Width = txtProgramFolder.Width;
			txtDatabase.ReadOnly = true;
            txtDatabase.TabIndex = 7;

			// BtnDynamicsNAVDatabase
			btnDatabase.Name = "BtnDynamicsNAVDatabase";
			btnDatabase.Height = txtDatabase.Height;
			btnDatabase.Width = 24;
            btnDatabase.Left = txtDatabase.Bounds.Right + 5;
			btnDatabase.Top = txtDatabase.Top;
			btnDatabase.Text = "...";
			// Stays disabled until the Local radio button is clicked, because the file is only
			// needed for local connections.
			btnDatabase.Enabled = false;
            btnDatabase.TabIndex = 8;

			// LblDynamicsNAVCompany
			lblCompany.Name = "LblDynamicsNAVCompany";
			lblCompany.Left = lblProgramFolder.Left;
			lblCompany.Top = lblDatabase.Bounds.Bottom + 10;
			lblCompany.BackColor = Color.Transparent;
			lblCompany.AutoSize = true;
			lblCompany.Text = Translator.TranslateUI("LblDynamicsNAVCompany", new LangContext[1]);

			// TxtDynamicsNAVCompany
			txtCompany.Name = "TxtDynamicsNAVCompany";
			txtCompany.Left = txtProgramFolder.Left;
			txtCompany.Top = lblCompany.Top - 3;
			txtCompany.Width = txtProgramFolder.Width;
            txtCompany.TabIndex = 9;

            // LblDynamicsNAVUserName
            lblUserName.Name = "LblDynamicsNAVUserName";
            lblUserName.Left = lblProgramFolder.Left;
            lblUserName.Top = lblCompany.Bounds.Bottom + 10;
            lblUserName.BackColor = Color.Transparent;
            lblUserName.AutoSize = true;
            lblUserName.Text = Translator.TranslateUI("LblDynamicsNAVUserName", new LangContext[1]);

            // TxtDynamicsNAVUserName
            txtUserName.Name = "TxtDynamicsNAVUserName";
            txtUserName.Left = txtProgramFolder.Left;
            txtUserName.Top = lblUserName.Top - 3;
            txtUserName.Width = 100;
            txtUserName.TabIndex = 10;

            // LblDynamicsNAVPassword
            lblPassword.Name = "LblDynamicsNAVPassword";
            lblPassword.Left = lblProgramFolder.Left;
            lblPassword.Top = lblUserName.Bounds.Bottom + 10;
            lblPassword.BackColor = Color.Transparent;
            lblPassword.AutoSize = true;
            lblPassword.Text = Translator.TranslateUI("LblDynamicsNAVPassword", new LangContext[1]);

            // TxtDynamicsNAVPassword
            txtPassword.Name = "TxtDynamicsNAVPassword";
            txtPassword.Left = txtProgramFolder.Left;
            txtPassword.Top = lblPassword.Top - 3;
            txtPassword.Width = 100;
            txtPassword.PasswordChar = '*';
            txtPassword.TabIndex = 11;

			// BtnDynamicsNAVAddCompany
			btnAdd.AutoSize = true;
			btnAdd.Name = "BtnDynamicsNAVAddCompany";
			btnAdd.Text = Translator.TranslateUI("BtnDynamicsNAVAddCompany", new LangContext[1]);
			btnAdd.Top = lblPassword.Bounds.Bottom + 10;
            btnAdd.TabIndex = 12;

			// LblDynamicsNAVCompanies
			lblCompanies.Name = "LblDynamicsNAVCompanies";
			lblCompanies.Left = lblProgramFolder.Left;
			lblCompanies.Top = btnAdd.Bounds.Bottom + 10;
			lblCompanies.BackColor = Color.Transparent;
			lblCompanies.AutoSize = true;
			lblCompanies.Text = Translator.TranslateUI("LblDynamicsNAVCompanies", new LangContext[1]);

			// LstDynamicsNAVCompanies
			lstCompanies.Name = "LstDynamicsNAVCompanies";
			lstCompanies.Left = txtProgramFolder.Left;
			lstCompanies.Top = lblCompanies.Top;
			lstCompanies.Width = txtProgramFolder.Width;
			// Stretches the list down to 35 pixels above the bottom of the content box; the force
			// checkboxes are placed in that margin, 5 pixels under the list.
			lstCompanies.Height = contentBox.Height - (lstCompanies.Top - contentBox.Top) - 35;
			lstCompanies.ShowLines = false;
			lstCompanies.ShowPlusMinus = false;
            lstCompanies.ShowRootLines = false;

			// BtnDynamicsNAVRemoveCompany
			btnRemove.Name = "BtnDynamicsNAVRemoveCompany";
			btnRemove.Text = Translator.TranslateUI("BtnDynamicsNAVRemoveCompany", new LangContext[1]);
			btnRemove.Top = btnAdd.Top;
			btnRemove.Enabled = false;
            btnRemove.TabIndex = 13;

            // Both flags are reset on every call and only set below when the page has been
            // initialized and the product is version 2.60, 3.01, 3.10 or 3.70 with the matching
            // ODBC component detected.
            showForceNodbcOption = false;
            showForceDodbcOption = false;

            if (HasBeenInitialized)
            {
                if ((GlobalsRegistry.Product.Version == "2.60") || (GlobalsRegistry.Product.Version == "3.01") || (GlobalsRegistry.Product.Version == "3.10") || (GlobalsRegistry.Product.Version == "3.70"))
                {
                    if (AcceleratorRegistry.Instance.NodbcDetected)
                    {
                        showForceNodbcOption = true;
                    }
                    if (AcceleratorRegistry.Instance.DodbcDetected)
                    {
                        showForceDodbcOption = true;
                    }
                }
            }

            if (showForceNodbcOption)
            {
                chkForceNodbc.Visible = true;
                chkForceNodbc.Name = "ChkDynamicsNAVForceNodbc";
                chkForceNodbc.Left = txtProgramFolder.Left;
                chkForceNodbc.Top = lstCompanies.Bounds.Bottom + 5;
                // Each checkbox takes half the list width, so both fit side by side under it.
                chkForceNodbc.Width = lstCompanies.Width / 2;
                chkForceNodbc.BackColor = Color.Transparent;
                chkForceNodbc.Text = Translator.TranslateUI("ChkDynamicsNAVForceNodbc", new LangContext[1]);
                chkForceNodbc.TabIndex = 14;
            }
            else
            {
                chkForceNodbc.Visible = false;
            }

            if (showForceDodbcOption)
            {
                chkForceDodbc.Visible = true;
                chkForceDodbc.Name = "ChkDynamicsNAVForceDodbc";

                // When both checkboxes are offered, this one goes in the right half; when it is
                // the only one, it takes the left position.
                if (chkForceNodbc.Visible)
                {
                    chkForceDodbc.Left = lstCompanies.Left + lstCompanies.Width / 2;
                }
                else
                {
                    chkForceDodbc.Left = txtProgramFolder.Left;
                }

                chkForceDodbc.Top = lstCompanies.Bounds.Bottom + 5;
                chkForceDodbc.Width = lstCompanies.Width / 2;
                chkForceDodbc.BackColor = Color.Transparent;
                chkForceDodbc.Text = Translator.TranslateUI("ChkDynamicsNAVForceDodbc", new LangContext[1]);
                chkForceDodbc.TabIndex = 15;
            }
            else
            {
                chkForceDodbc.Visible = false;
            }

			// Layout buttons
			btnRemove.Width = (btnAdd.Width > btnRemove.Width) ? btnAdd.Width : btnRemove.Width;
			btnAdd.Width = (btnAdd.Width > btnRemove.Width) ? btnAdd.Width : btnRemove.Width;
			btnAdd.Left = lstCompanies.Left + (lstCompanies.Width - (btnAdd.Width + 10 + btnRemove.Width)) / 2;
			btnRemove.Left = btnAdd.Right + 10;

			// When the page has been initialized, the program folder is looked up in the Windows
			// registry, under a key that depends on the product version.
			if (HasBeenInitialized == true)
			{
				string strSubKey = String.Empty;
				if (GlobalsRegistry.Product.Version == "5.00" || GlobalsRegistry.Product.Version == "2009")
				{
					strSubKey = @"Microsoft\Dynamics NAV\CSIDE Client\";
				}
				else if (GlobalsRegistry.Product.Version == "4.00")
				{
					strSubKey = @"Navision\Microsoft Business Solutions-Navision";
				}
				else if (GlobalsRegistry.Product.Version == "2.70")
				{
					strSubKey = @"Navision\Navision Financials";
				}
				else if (GlobalsRegistry.Product.Version == "2.60")
				{
					strSubKey = @"Navision Software\Navision Financials";
				}
				else
				{
					// Any version not named above, including 2.60-era siblings such as 3.01, 3.10
					// and 3.70, falls through to this key.
					strSubKey = @"Navision\Navision Attain";
				}

				bool blnProgramFolderFound = false;
				// Opened read-only under HKEY_LOCAL_MACHINE\Software; if the key is absent, the
				// program folder is left as it was.
				RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\" + strSubKey, false);
				if (rk != null)
				{
					string [] folders =  rk.GetSubKeyNames();
					// Scans each subkey, such as one per installed client, and takes the first one
					// that has a value named "Path" (matched case-insensitively); both loops stop
					// as soon as it is found.
					foreach (string f in folders)
					{
						RegistryKey rsk = rk.OpenSubKey(f);
						foreach (string s in rsk.GetValueNames())
						{
							if (string.Compare(s, "Path", true) == 0)
							{
								txtProgramFolder.Text = (String)rsk.GetValue("Path");
								blnProgramFolderFound = true;
								break;
							}
						}
						// Each subkey is closed whether or not it held the path, before the outer
						// loop decides whether to stop.
						rsk.Close();
						if (blnProgramFolderFound == true)
						{
							break;
						}
					}
					rk.Close();
				}
			}

			return base.InitializeUI();
		}

        /// <summary>
        /// Enables Remove only while a company node is selected.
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
		#endregion InitializeUI

        #region ShowCompanies
        /// <summary>
        /// Rebuilds the tree view from scratch from CompanyRegistry, so the registry list and not
        /// the view is what RemoveClick and AddClick change; any previous selection is lost.
        /// </summary>
        private void ShowCompanies()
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
        #endregion ShowCompanies

        #region RemoveClick
        /// <summary>
        /// Removes the selected company from the shared registry and redraws the list.
        /// </summary>
        protected void RemoveClick(object sender, EventArgs e)
		{
			if (lstCompanies.SelectedNode != null)
			{
				AcceleratorCompany company = (AcceleratorCompany)lstCompanies.SelectedNode.Tag;
				CompanyRegistry.Instance.Companies.Remove(company);

				// Removal is only possible with a node selected, and the rebuilt list has none, so
				// Remove is turned off once the registry is empty.
				if (CompanyRegistry.Instance.Companies.Count == 0)
				{
					btnRemove.Enabled = false;
				}

				ShowCompanies();
                // The force checkboxes can only be changed while no companies are listed, so the
                // ODBC choice saved when the first company was added applies to all later ones.
                chkForceNodbc.Enabled = lstCompanies.Nodes.Count == 0;
                chkForceDodbc.Enabled = lstCompanies.Nodes.Count == 0;
			}
		}
		#endregion RemoveClick

		#region AddClick
		/// <summary>
		/// Requires a company name; otherwise it only shows a message and changes nothing. Nothing
		/// checks for a company name that is already listed.
		/// </summary>
		protected void AddClick(object sender, EventArgs e)
		{
			if (txtCompany.Text != "")
			{
                // The force flags are written to the global AcceleratorRegistry before the driver
                // is built, so the connection test below runs with the current choice.
                AcceleratorRegistry.Instance.ForceNODBC = chkForceNodbc.Checked;
                AcceleratorRegistry.Instance.ForceDODBC = chkForceDodbc.Checked;

				// Every field is copied into the driver whatever the connection mode, so in Local
				// mode the server and network type still carry whatever they hold, and in Server
				// mode the database path does too.
				ErpNavisionNativeDriver driver = new ErpNavisionNativeDriver();
				driver.ProgramFolder = txtProgramFolder.Text;
				driver.Company = txtCompany.Text;
				driver.Local = rbnLocal.Checked;
				driver.NetType = cbxNetType.Text;
				driver.Server = txtServer.Text;
				driver.Database = txtDatabase.Text;
                driver.UserName = txtUserName.Text;
                driver.Password = txtPassword.Text;
				ErpNAVNativeDatabase erpDatabase = new ErpNAVNativeDatabase(driver);
				try
				{
                    string strConnectionMessage = String.Empty;
                    // A company is stored only when the test succeeds; a failed test shows the
                    // message it returned, and an exception shows its text, both after the same
                    // translated prefix.
                    if (erpDatabase.TestConnection(out strConnectionMessage) == true)
					{
						AcceleratorCompany company = new AcceleratorCompany(erpDatabase);
						company.Name = txtCompany.Text;
						// The registry list may not exist yet when the first company is added, so
						// it is created here.
						if (CompanyRegistry.Instance.Companies == null)
						{
							CompanyRegistry.Instance.Companies = new List<AcceleratorCompany>();
						}
						CompanyRegistry.Instance.Companies.Add(company);
						// The company name is cleared so the next company can be typed, while the
						// connection fields are kept for reuse.
						txtCompany.Text = "";
						ShowCompanies();
                        chkForceNodbc.Enabled = lstCompanies.Nodes.Count == 0;
                        chkForceDodbc.Enabled = lstCompanies.Nodes.Count == 0;
					}
                    else
                    {
                        form.ShowMessage(Translator.TranslateUI("ODBCError5", new LangContext[1]) + "\n\n" + strConnectionMessage,
                                         Translator.TranslateUI("NavNativeInfoHeader", new LangContext[1]),
                                         MessageBoxIcon.Asterisk);
                    }
				}
				catch (Exception ex)
				{
                    form.ShowMessage(Translator.TranslateUI("ODBCError5", new LangContext[1]) + "\n\n" + ex.Message,
                                     Translator.TranslateUI("NavNativeInfoHeader", new LangContext[1]),
                                     MessageBoxIcon.Asterisk);
				}
			}
			else
			{
				form.ShowMessage(Translator.TranslateUI("noCompanyProvided", new LangContext[1]),
                                 Translator.TranslateUI("NavNativeInfoHeader", new LangContext[1]),
                                 MessageBoxIcon.Asterisk);
			}
		}
		#endregion AddClick

		#region DatabaseClick
		/// <summary>
		/// Lets the user pick the local database file, starting in the program folder with the
		/// current file preselected.
		/// </summary>
		protected void DatabaseClick(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			// The translated filter text is a format string whose two placeholders receive the
			// *.fdb and all-files patterns.
			dialog.Filter = String.Format(Translator.TranslateUI("DynamicsNAVNativeOpenFilter", new LangContext[1]), "(*.fdb)|*.fdb|", "(*.*)|*.*");
			dialog.FileName = txtDatabase.Text;
			dialog.InitialDirectory = txtProgramFolder.Text;
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				txtDatabase.Text = dialog.FileName;
			}
		}
		#endregion DatabaseClick

		#region ProgramFolderClick
		protected void ProgramFolderClick(object sender, EventArgs e)
		{
			FolderBrowserDialog dialog = new FolderBrowserDialog();
			// Starts the folder browser at the current folder only when one is already set.
			if (txtProgramFolder.Text != "")
			{
				dialog.SelectedPath = txtProgramFolder.Text;
			}
			dialog.ShowNewFolderButton = false;
			if (dialog.ShowDialog(form) == DialogResult.OK)
			{
				txtProgramFolder.Text = dialog.SelectedPath;
			}
		}
		#endregion ProgramFolderClick

		#region ConnectionClick
		/// <summary>
		/// Server mode enables the server name and network type and disables the database file
		/// inputs; Local mode does the opposite. Both radio buttons share this handler and are told
		/// apart by sender.
		/// </summary>
		protected void ConnectionClick(object sender, EventArgs e)
		{
			if (sender == rbnServer)
			{
				txtServer.Enabled = true;
				cbxNetType.Enabled = true;
				txtDatabase.Enabled = false;
				btnDatabase.Enabled = false;
			}
			else
			{
				txtServer.Enabled = false;
				cbxNetType.Enabled = false;
				txtDatabase.Enabled = true;
				btnDatabase.Enabled = true;
			}
		}
		#endregion ConnectionClick
        /// <summary>
        /// The two force options exclude each other: checking one unchecks the other. Unchecking
        /// the other fires its own handler, which changes nothing because this box is then the only
        /// one checked.
        /// </summary>
        protected void ChkForceDodbcCheckedChanged(object sender, EventArgs e)
        {
            if (chkForceDodbc.Checked && chkForceNodbc.Checked)
            {
                chkForceNodbc.Checked = false;
            }
        }
        protected void ChkForceNodbcCheckedChanged(object sender, EventArgs e)
        {
            if (chkForceNodbc.Checked && chkForceDodbc.Checked)
            {
                chkForceDodbc.Checked = false;
            }
        }

		#region Hide
		/// <summary>
		/// Hides every control on the page, including a force checkbox only when it is offered.
		/// </summary>
		public override bool Hide()
		{
			lblProgramFolder.Hide();
			txtProgramFolder.Hide();
			btnProgramFolder.Hide();

			lblConnection.Hide();
			rbnServer.Hide();
			rbnLocal.Hide();

			lblServer.Hide();
			txtServer.Hide();

			lblNetType.Hide();
			cbxNetType.Hide();

			lblDatabase.Hide();
			txtDatabase.Hide();
			btnDatabase.Hide();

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

            if (showForceNodbcOption)
            {
                chkForceNodbc.Hide();
            }
            if (showForceDodbcOption)
            {
                chkForceDodbc.Hide();
            }

			return base.Hide();
		}
		#endregion Hide

		#region Show
		public override bool Show()
		{
			lblProgramFolder.Show();
			txtProgramFolder.Show();
			btnProgramFolder.Show();

			lblConnection.Show();
			rbnServer.Show();
			rbnLocal.Show();

			lblServer.Show();
			txtServer.Show();

			lblNetType.Show();
			cbxNetType.Show();

			lblDatabase.Show();
			txtDatabase.Show();
			btnDatabase.Show();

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

            // The offer flags are worked out again here from the product version and the detected
            // components, so a checkbox can appear when the page is shown again.
            showForceNodbcOption = false;
            if ((GlobalsRegistry.Product.Version == "2.60") || (GlobalsRegistry.Product.Version == "3.01") || (GlobalsRegistry.Product.Version == "3.10") || (GlobalsRegistry.Product.Version == "3.70"))
            {
                if (AcceleratorRegistry.Instance.NodbcDetected)
                {
                    showForceNodbcOption = true;
                }
                if (AcceleratorRegistry.Instance.DodbcDetected)
                {
                    showForceDodbcOption = true;
                }
            }

            if (showForceNodbcOption)
            {
                chkForceNodbc.Show();
            }
            if (showForceDodbcOption)
            {
                chkForceDodbc.Show();
            }

			return base.Show();
		}
		#endregion Show

		#region Validate
		/// <summary>
		/// Fails and shows an error when no company is listed; otherwise every listed company is
		/// prepared for use.
		/// </summary>
		public override bool Validate()
		{
			bool isValid = base.Validate();

			if (lstCompanies.Nodes.Count == 0)
			{
				isValid = false;
                form.ShowErrorMessage(Translator.TranslateUI("NAVNativeNoCompanies", new LangContext[1]));
			}
			else
			{
				// Numbers the companies 1, 2, 3 … in list order and uses the same number as each
				// company's DSN id. CreateDSN is called for each company in turn, so three
				// companies give ids and DSNs 1, 2 and 3.
				int companyId = 1;
				foreach (TreeNode node in lstCompanies.Nodes)
				{
					AcceleratorCompany company = (AcceleratorCompany)node.Tag;
					company.Id = companyId;
					((ErpNAVNativeDatabase)company.ErpDatabase).DSNId = companyId;
					((ErpNAVNativeDatabase)company.ErpDatabase).CreateDSN(false);
					companyId++;
				}
			}

			return isValid;
		}
		#endregion Validate
	}
}
