/*
 * Wizard page that collects an ODBC data source name, user name, password and schema, and checks
 * them against the database before the wizard moves on. InitializeUI lays the controls out in a
 * label column and an input column inside contentBox. Show refills the data source combo box from
 * the machine's ODBC registry key and sets the label texts. Validate then runs the field checks, a
 * connection test, a database check and a company read, in that order. Every data call takes the
 * same four values straight from the controls, and Validate counts the companies in the shared
 * CompanyRegistry singleton.
 */
using System;
using System.Windows.Forms;
using Accelerator.Registry;
using System.Drawing;
using Microsoft.Win32;

namespace Accelerator.Pages
{
    class CDKIntelliDealerDbPage : AcceleratorWizardInstallPage
    {
        protected Label lblServer;
        /// <summary>
        /// Holds data source names and accepts selection only. Its Text is the first argument of
        /// every data call on this page, and it stays empty until the user picks an entry.
        /// </summary>
        protected ComboBox cbxDSN;

        protected Label lblUserName;
        protected TextBox txtUserName;
        
        protected Label lblPassword;
        protected TextBox txtPassword;
        
        protected Label lblSchema;
        protected TextBox txtSchema;

        protected Label lblCompanies;
        protected CheckedListBox lstCompanies;

        /// <summary>
        /// Only creates the controls and adds them to the host form. They keep their default size,
        /// place and text until InitializeUI and Show run.
        /// </summary>
        public CDKIntelliDealerDbPage(MainForm Form, GraphFlow.Wizard Wizard)
            : base(Form, Wizard)
        {
            lblServer = new Label();
            form.Controls.Add(lblServer);

            txtUserName = new TextBox();
            form.Controls.Add(txtUserName);

            lblPassword = new Label();
            form.Controls.Add(lblPassword);

            txtPassword = new TextBox();
            form.Controls.Add(txtPassword);

            lblSchema = new Label();
            form.Controls.Add(lblSchema);

            txtSchema = new TextBox();
            form.Controls.Add(txtSchema);

            lblCompanies = new Label();
            form.Controls.Add(lblCompanies);

            lstCompanies = new CheckedListBox();
            form.Controls.Add(lstCompanies);

            cbxDSN = new ComboBox();
            form.Controls.Add(cbxDSN);

            lblUserName = new Label();
            form.Controls.Add(lblUserName);
        }

        public override bool InitializeUI()
        {
            form.Font = Registry.UIRegistry.MainFont;

            lblServer.Name = "LblServer";

            // Left edge of the label column; every later label copies it.
            lblServer.Left = 45;

            lblServer.Top = contentBox.Top + 25;

            lblServer.BackColor = System.Drawing.Color.Transparent;

            lblServer.AutoSize = true;

            cbxDSN.Name = "txtServer";

            // The input column starts 200 pixels right of contentBox, and the other inputs reuse
            // this Left.
            cbxDSN.Left = contentBox.Left + 200;

            // Sits 3 pixels above its label's top, a pattern each input on the page repeats.
            cbxDSN.Top = lblServer.Top - 3;

            // Leaves a right margin of 45. With contentBox.Left 10 and Width 600, Left is 210 and
            // Width is 600 - 210 - 45 = 345.
            cbxDSN.Width = contentBox.Width - cbxDSN.Left - 45;

            cbxDSN.TabIndex = 1;

            // DropDownList forbids typing, so Text is either one of the names PopulateDSNList
            // loaded or empty.
            cbxDSN.DropDownStyle = ComboBoxStyle.DropDownList;

            lblUserName.Name = "LblUserName";

            lblUserName.Left = lblServer.Left;

            // Rows stack by reading the previous label's Bounds.Bottom, so the gaps of 5, 10 and
            // 20 are measured from that label's current height.
            lblUserName.Top = lblServer.Bounds.Bottom + 5;

            lblUserName.BackColor = System.Drawing.Color.Transparent;

            lblUserName.AutoSize = true;

            lblUserName.Text = Translator.TranslateUI("generalUsernameLabel");

            txtUserName.Name = "TxtUserName";

            txtUserName.Left = cbxDSN.Left;

            txtUserName.Top = lblUserName.Top - 3;

            txtUserName.Width = 200;

            txtUserName.TabIndex = 3;

            lblPassword.Name = "LblPassword";

            lblPassword.Left = lblServer.Left;

            lblPassword.Top = lblUserName.Bounds.Bottom + 10;

            lblPassword.BackColor = System.Drawing.Color.Transparent;

            lblPassword.AutoSize = true;

            lblPassword.Text = Translator.TranslateUI("generalPasswordLabel");

            txtPassword.Name = "TxtPassword";

            txtPassword.Left = cbxDSN.Left;

            txtPassword.Top = lblPassword.Top - 3;

            txtPassword.Width = 200;

            // Masks only the display; Text still holds the plain value passed to the data calls.
            txtPassword.PasswordChar = '*';

            txtPassword.TabIndex = 4;

            lblSchema.Name = "LblSchema";

            lblSchema.Left = lblServer.Left;

            lblSchema.Top = lblPassword.Bounds.Bottom + 20;

            lblSchema.BackColor = System.Drawing.Color.Transparent;

            lblSchema.AutoSize = true;

            txtSchema.Name = "txtSchema";

            txtSchema.Left = cbxDSN.Left;

            txtSchema.Top = lblSchema.Top - 3;

            // Uses the same right-edge rule as cbxDSN with the same Left, so the schema box ends
            // exactly where the combo box ends.
            txtSchema.Width = contentBox.Width - txtSchema.Left - 45;

            txtSchema.TabIndex = 5;

            lblCompanies.Name = "LblCompanies";

            lblCompanies.Left = lblServer.Left;

            lblCompanies.Top = lblSchema.Bounds.Bottom + 20;

            lblCompanies.BackColor = System.Drawing.Color.Transparent;

            lblCompanies.AutoSize = true;

            lblCompanies.Text = Translator.TranslateUI("generalCompaniesLabel");
            				
            // The company label and list start hidden, and Show does not reveal them.
            lblCompanies.Visible = false;
            
            lstCompanies.Name = "LstCompanies";

            lstCompanies.Left = cbxDSN.Left;

            // Computed from lblSchema's bottom like lblCompanies, so the list's top lines up with
            // its label.
            lstCompanies.Top = lblSchema.Bounds.Bottom + 20;

            lstCompanies.Width = cbxDSN.Width;

            // Fills the rest of contentBox less 20. With contentBox.Top 50, Height 400 and list
            // Top 250, Height is 400 - 200 - 20 = 180.
            lstCompanies.Height = contentBox.Height - (lstCompanies.Top - contentBox.Top) - 20;

            lstCompanies.Visible = false;

            lstCompanies.Enabled = false;

            lstCompanies.CheckOnClick = true;

            lstCompanies.TabIndex = 6;

            return base.InitializeUI();
        }

        /// <summary>
        /// Reloads the company list for the chosen data source. It clears the list, asks
        /// CheckDatabase whether the four values point at a suitable database, then calls
        /// ReadCompanies and lists every company in CompanyRegistry as checked. A failed check
        /// shows a translated error and leaves the list empty. Exceptions are not caught, but the
        /// finally block still restores the cursor.
        /// </summary>
        protected void DatabaseSelectedIndexChanged(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                lstCompanies.Items.Clear();

                if(GlobalsRegistry.CDKIntelliDealerData.CheckDatabase(cbxDSN.Text, txtUserName.Text, txtPassword.Text, txtSchema.Text))
                {
                    GlobalsRegistry.CDKIntelliDealerData.ReadCompanies(cbxDSN.Text, txtUserName.Text, txtPassword.Text, txtSchema.Text);

                    foreach (AcceleratorCompany company in CompanyRegistry.Instance.Companies)
                    {
                        lstCompanies.Items.Add(company, true);
                        // Only companies backed by an ErpSqlServerDatabase get TenantName set to
                        // that database name. The as-cast yields null for any other database type,
                        // which is skipped.
                        var sqlDatabase = company.ErpDatabase as ErpSqlServerDatabase;
                        if (sqlDatabase != null)
                            company.TenantName = sqlDatabase.DatabaseName;
                    }
                }
                else
                {
                    string message = Translator.TranslateUI("CDKIntelliDealerDatabaseNotValid");
                    form.ShowErrorMessage(message);
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Clears the schema box, then builds an ErpDB2Database from the current entries only as a
        /// connection probe; the object is not kept. Any exception from the constructor is reported
        /// with its message appended to the translated connection error.
        /// </summary>
        protected void DatabaseEnter(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                txtSchema.Clear();

                try
                {
                    ErpDB2Database check = new ErpDB2Database(cbxDSN.Text, txtUserName.Text, txtPassword.Text, lblSchema.Text);

                    if (check == null) throw new Exception("A Database object could not be made");

                }
                catch (System.Exception ex)
                {
                    form.ShowErrorMessage(Translator.TranslateUI("CDKIntelliDealerDatabaseConnectError") + "\n\n" + ex.Message);
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        public override bool Hide()
        {
            lblServer.Hide();
            cbxDSN.Hide();

            lblUserName.Hide();
            txtUserName.Hide();

            lblPassword.Hide();
            txtPassword.Hide();

            lblSchema.Hide();
            txtSchema.Hide();

            lblCompanies.Hide();
            lstCompanies.Hide();

            return base.Hide();
        }

        /// <summary>
        /// Refills the data source list on every visit. Clearing the items drops any earlier pick,
        /// so the user chooses again.
        /// </summary>
        public override bool Show()
        {
            PopulateDSNList();

            lblServer.Text = Translator.TranslateUI("generalServerLabel");

            lblSchema.Text = Translator.TranslateUI("generalSchemaLabel");

            lblServer.Show();
            cbxDSN.Show();

            // Re-enables the credential boxes each time the page appears.
            txtUserName.Enabled = true;

            txtPassword.Enabled = true;

            lblUserName.Show();
            txtUserName.Show();

            lblPassword.Show();
            txtPassword.Show();

            lblSchema.Show();
            txtSchema.Show();

            // Company list items are displayed by their Name property.
            lstCompanies.DisplayMember = "Name";

            return base.Show();
        }

        /// <summary>
        /// Each value name under the ODBC Data Sources key of HKEY_LOCAL_MACHINE is a system data
        /// source name, and only those names are added. If the key is missing, OpenSubKey returns
        /// null and the combo box stays empty, which Validate then reports as a missing DSN.
        /// </summary>
        void PopulateDSNList()
        {
            cbxDSN.Items.Clear();

            RegistryKey dataSourcesRoot = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\ODBC\ODBC.INI\ODBC Data Sources");

            if (dataSourcesRoot != null)
            {
                foreach (string valueName in dataSourcesRoot.GetValueNames())
                {
                    cbxDSN.Items.Add(valueName);
                }
                dataSourcesRoot.Close();
            }
        }

        /// <summary>
        /// Runs checks in a fixed order and stops at the first failure, because each later step is
        /// guarded by validateResult. The order is the base check, the four required fields,
        /// TestConnection, CheckDatabase, and finally ReadCompanies followed by a company count.
        /// Only the first failing step shows a message, and when base.Validate fails nothing here
        /// runs.
        /// </summary>
        public override bool Validate()
        {
            bool validateResult = base.Validate();

            if (validateResult)
            {
                if (cbxDSN.Text == "")
                {
                    form.ShowErrorMessage(Translator.TranslateUI("generalDSNMissing"));
                    validateResult = false;
                }

                if (validateResult && txtUserName.Text == "")
                {
                    form.ShowErrorMessage(Translator.TranslateUI("generalUserNameMissing"));
                    validateResult = false;
                }

                if (validateResult && txtPassword.Text == "")
                {
                    form.ShowErrorMessage(Translator.TranslateUI("generalPasswordMissing"));
                    validateResult = false;
                }

                if (validateResult && txtSchema.Text == "")
                {
                    form.ShowErrorMessage(Translator.TranslateUI("generalSchemaMissing"));
                    validateResult = false;
                }

                // TestConnection returns its failure text in connErrorMsg, which is appended below
                // the translated heading.
                string connErrorMsg = string.Empty;
                if (validateResult && !GlobalsRegistry.CDKIntelliDealerData.TestConnection(cbxDSN.Text, txtUserName.Text, txtPassword.Text, txtSchema.Text, out connErrorMsg))
                {
                    string message = Translator.TranslateUI("CDKIntelliDealerDatabaseConnectError");
                    message += "\n\n";
                    message += connErrorMsg;

                    form.ShowErrorMessage(message);
                    validateResult = false;
                }

                // Runs only after a successful connection test. A failing check shows the
                // connection error without details.
                if (validateResult && !GlobalsRegistry.CDKIntelliDealerData.CheckDatabase(cbxDSN.Text, txtUserName.Text, txtPassword.Text, txtSchema.Text))
                {
                    form.ShowErrorMessage(Translator.TranslateUI("CDKIntelliDealerDatabaseConnectError"));
                    validateResult = false;
                }

                if (validateResult)
                {
                    // Reads companies only after every earlier check passed. The count below is
                    // taken from CompanyRegistry right after this call, and an empty registry
                    // fails validation.
                    GlobalsRegistry.CDKIntelliDealerData.ReadCompanies(cbxDSN.Text, txtUserName.Text, txtPassword.Text, txtSchema.Text);

                    if (CompanyRegistry.Instance.Companies.Count <= 0)
                    {
                        form.ShowErrorMessage(Translator.TranslateUI("noCompaniesFoundInDatabase"));
                        validateResult = false;
                    }
                }
            }

            return validateResult;
        }
    }
}
