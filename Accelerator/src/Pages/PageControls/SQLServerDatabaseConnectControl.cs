/*
 * The SQL Server part of the source pages: server, Windows or SQL Server authentication and the
 * source database. The server list comes from the SQL Server instances found on this machine and
 * the database list is read from the server when it drops down, so both follow what the user
 * typed. Picking a database raises OnDatabaseSelected; any change of server or credentials clears
 * the database choice. SelectedDatabase is built from the current fields and kept until they
 * change. The three alignment values tell the page where this control's label column, input
 * column and input end lie, so the page can line up its own controls underneath.
 */
using System;
using System.Windows.Forms;
using Accelerator.Registry;

namespace Accelerator.Pages.PageControls
{
    public partial class SQLServerDatabaseConnectControl : UserControl
    {
        public event DatabaseSelectedDelegate OnDatabaseSelected;

        /// <summary>
        /// Built on first use from the current fields; cleared whenever one of them changes.
        /// </summary>
        private ErpSqlServerDatabase selectedDatabase;

        public SQLServerDatabaseConnectControl()
        {
            InitializeComponent();
        }

        public int LabelLeftAlignment
        {
            get { return serverLabel.Left; }
        }

        public int ContentLeftAlignment
        {
            get { return serverComboBox.Left; }
        }

        public int ContentRightAlignment
        {
            get { return serverComboBox.Right; }
        }

        public ErpSqlServerDatabase SelectedDatabase
        {
            get
            {
                if (selectedDatabase == null)
                {
                    selectedDatabase = new ErpSqlServerDatabase(serverComboBox.Text, databaseComboBox.Text, windowsSecurityCheckBox.Checked, userNameTextBox.Text, passwordTextBox.Text);
                }
                return selectedDatabase;
            }
        }

        public void InitializeUI()
        {
            this.Font = UIRegistry.MainFont;

            serverLabel.Text = Translator.TranslateUI("generalServerLabel", default(LangContext));
            windowsSecurityCheckBox.Text = Translator.TranslateUI("generalWindowsSecurityCheckBox", default(LangContext));
            userNameLabel.Text = Translator.TranslateUI("generalUsernameLabel", default(LangContext));
            passwordLabel.Text = Translator.TranslateUI("generalPasswordLabel", default(LangContext));
            databaseLabel.Text = Translator.TranslateUI("generalDatabaseLabel", default(LangContext));

            userNameTextBox.Enabled = !windowsSecurityCheckBox.Checked;
            passwordTextBox.Enabled = !windowsSecurityCheckBox.Checked;
        }

        public void Reset()
        {
            serverComboBox.Text = "";
            windowsSecurityCheckBox.Checked = true;
            userNameTextBox.Text = "";
            passwordTextBox.Text = "";
            ResetDatabase();
        }

        public void ResetDatabase()
        {
            databaseComboBox.Items.Clear();
            databaseComboBox.Text = "";
            selectedDatabase = null;
        }

        /// <summary>
        /// Shows an existing database for editing; it stays the selected database until a field
        /// changes.
        /// </summary>
        public void SetDatabase(ErpSqlServerDatabase database)
        {
            serverComboBox.Text = database.ServerName;
            windowsSecurityCheckBox.Checked = database.WindowsSecurity;
            userNameTextBox.Text = database.Username;
            passwordTextBox.Text = database.Password;
            databaseComboBox.Items.Clear();
            databaseComboBox.Items.Add(database.DatabaseName);
            databaseComboBox.SelectedIndex = 0;
            selectedDatabase = database;
        }

        public void SetDatabaseLabelText(string text)
        {
            databaseLabel.Text = text;
        }

        /// <summary>
        /// Checks server, user name (SQL Server authentication only) and database in that order
        /// and shows the first missing one.
        /// </summary>
        public bool ValidateControl()
        {
            string errorMsg = "";
            if (serverComboBox.Text.Trim() == "")
            {
                errorMsg = Translator.TranslateUI("generalServerNameMissing", default(LangContext));
            }
            else if (!windowsSecurityCheckBox.Checked && userNameTextBox.Text.Trim() == "")
            {
                errorMsg = Translator.TranslateUI("generalUsernameMissing", default(LangContext));
            }
            else if (databaseComboBox.Text.Trim() == "")
            {
                errorMsg = Translator.TranslateUI("generalDatabaseMissing", default(LangContext));
            }

            if (errorMsg != "")
            {
                MessageBox.Show(errorMsg, Translator.TranslateUI("error", default(LangContext)), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return errorMsg == "";
        }

        private void serverComboBox_DropDown(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                string server = serverComboBox.Text;
                serverComboBox.Items.Clear();
                foreach (InstanceInfo sqlInstanceInfo in GlobalsRegistry.SqlServerInstanceInfos)
                {
                    serverComboBox.Items.Add(sqlInstanceInfo.Name);
                }
                serverComboBox.Text = server;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private void connectionField_Changed(object sender, EventArgs e)
        {
            userNameTextBox.Enabled = !windowsSecurityCheckBox.Checked;
            passwordTextBox.Enabled = !windowsSecurityCheckBox.Checked;
            ResetDatabase();
        }

        private void databaseComboBox_DropDown(object sender, EventArgs e)
        {
            if (databaseComboBox.Items.Count == 0 && serverComboBox.Text.Trim() != "")
            {
                Cursor.Current = Cursors.WaitCursor;
                try
                {
                    ErpSqlServerDatabase server = new ErpSqlServerDatabase(serverComboBox.Text, "", windowsSecurityCheckBox.Checked, userNameTextBox.Text, passwordTextBox.Text);
                    foreach (string databaseName in server.GetDatabaseNames())
                    {
                        databaseComboBox.Items.Add(databaseName);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, Translator.TranslateUI("error", default(LangContext)), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
            }
        }

        private void databaseComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            selectedDatabase = null;
            if (OnDatabaseSelected != null)
            {
                OnDatabaseSelected((string)databaseComboBox.SelectedItem);
            }
        }
    }
}
