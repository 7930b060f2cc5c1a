/*
 * Builds a wizard page that collects data-mart connection settings and a daily update time, either
 * for a SQL Server plus Analysis Services pair or for an in-memory database server. The
 * constructor only creates the controls, parents them and wires their events. InitializeUI places
 * and captions them and must run before the page is shown, and ResetPage restores the defaults.
 * Show chooses which group boxes appear from AcceleratorRegistry.Instance.PlatformName. Validate
 * runs the checks for the platform in a fixed order and copies the entered values into
 * GlobalsRegistry.Data only when they all pass.
 */
using Accelerator.GraphFlow;
using Accelerator.Registry;
using Accelerator.MELMETIX_Settings;
using System;
using System.Windows.Forms;

namespace Accelerator.Pages
{
    /// <summary>
    /// The four group boxes are added straight to form.Controls rather than to a page container, so
    /// this page's Show and Hide must toggle each box itself before calling the base.
    /// </summary>
    class DataMartPage : AcceleratorWizardInstallPage
    {
        /// <summary>
        /// The first two boxes hold the SQL Server and Analysis Services settings and are shown
        /// only on the SqlServer platform; the update-time box is shown on every platform.
        /// </summary>
        protected GroupBox sqlServerGroupBox;
        protected GroupBox asGroupBox;
        protected GroupBox updateGroupBox;
        /// <summary>
        /// This is an editable combo: the user may pick a listed instance or type a name, and
        /// Validate reads its Text rather than its selection.
        /// </summary>
        protected ComboBox asInstanceComboBox;
        protected Label asInstanceLabel;
        /// <summary>
        /// Its check state is passed as the integrated-security flag to every SQL Server check in
        /// Validate, and it also decides whether the user name and password controls are enabled.
        /// </summary>
        protected CheckBox sqlIntegratedSecurityCheckBox;
        protected Label sqlInstanceLabel;
        protected ComboBox sqlInstanceComboBox;
        protected Label sqlUserNameLabel;
        protected TextBox sqlUserNameTextBox;
        protected Label sqlPasswordLabel;
        protected TextBox sqlPasswordTextBox;
        protected Label sqlUpdateLabel;
        /// <summary>
        /// Only the time part of this picker is used: InitializeUI loads it from
        /// GlobalsRegistry.Data.Schedule and Validate stores its TimeOfDay back.
        /// </summary>
        protected DateTimePicker sqlUpdateDateTimePicker;
        /// <summary>
        /// These in-memory database controls take the same spot on the form as the SQL Server box
        /// and are shown in its place when the platform name is not SqlServer.
        /// </summary>
        protected GroupBox inMemoryGroupBox;
        protected Label inMemoryServerLabel;
        protected TextBox inMemoryServerTextBox;
        protected Label inMemoryPortLabel;
        protected TextBox inMemoryPortTextBox;
        protected Label inMemoryUsernameLabel;
        protected TextBox inMemoryUsernameTextBox;
        protected Label inMemoryPasswordLabel;
        protected TextBox inMemoryPasswordTextBox;

        /// <summary>
        /// Position, size and caption text are left to InitializeUI, which needs contentBox and the
        /// translator; here the controls only get their names, parents, events and initial enabled
        /// state.
        /// </summary>
        public DataMartPage(MainForm Form, Wizard Wizard) : base(Form, Wizard)
        {
            //MELMETIX InMemory db
            inMemoryGroupBox = new GroupBox();
            inMemoryGroupBox.Name = "inMemoryGroupBox";
            inMemoryGroupBox.BackColor = System.Drawing.Color.White;
            form.Controls.Add(inMemoryGroupBox);

            inMemoryServerLabel = new Label();
            inMemoryServerLabel.Name = "inMemoryServerLabel";
            inMemoryGroupBox.Controls.Add(inMemoryServerLabel);

            inMemoryServerTextBox = new TextBox();
            inMemoryServerTextBox.Name = "inMemoryServerTextBox";
            inMemoryServerTextBox.Enabled = true;
            inMemoryGroupBox.Controls.Add(inMemoryServerTextBox);

            inMemoryPortLabel = new Label();
            inMemoryPortLabel.Name = "inMemoryPortLabel";
            inMemoryPortLabel.Enabled = true;
            inMemoryGroupBox.Controls.Add(inMemoryPortLabel);

            inMemoryPortTextBox = new TextBox();
            inMemoryPortTextBox.Name = "inMemoryPortTextBox";
            inMemoryPortTextBox.Enabled = true;
            inMemoryGroupBox.Controls.Add(inMemoryPortTextBox);

            inMemoryUsernameLabel = new Label();
            inMemoryUsernameLabel.Name = "inMemoryUsernameLabel";
            inMemoryUsernameLabel.Enabled = true;
            inMemoryGroupBox.Controls.Add(inMemoryUsernameLabel);

            inMemoryUsernameTextBox = new TextBox();
            inMemoryUsernameTextBox.Name = "inMemoryUsernameTextBox";
            inMemoryUsernameTextBox.Enabled = true;
            inMemoryGroupBox.Controls.Add(inMemoryUsernameTextBox);

            inMemoryPasswordLabel = new Label();
            inMemoryPasswordLabel.Name = "inMemoryPasswordLabel";
            inMemoryPasswordLabel.Enabled = true;
            inMemoryGroupBox.Controls.Add(inMemoryPasswordLabel);

            inMemoryPasswordTextBox = new TextBox();
            inMemoryPasswordTextBox.Name = "inMemoryPasswordTextBox";
            inMemoryPasswordTextBox.Enabled = true;
            inMemoryPasswordTextBox.PasswordChar = '*';
            inMemoryGroupBox.Controls.Add(inMemoryPasswordTextBox);

            //SqlServer platform
            //Container for sqlserver db settings.
            sqlServerGroupBox = new GroupBox();
            sqlServerGroupBox.Name = "sqlServerGroupBox";
            sqlServerGroupBox.BackColor = System.Drawing.Color.White;
            form.Controls.Add(sqlServerGroupBox);

            //Check box to use integrated security.
            sqlIntegratedSecurityCheckBox = new CheckBox();
            sqlIntegratedSecurityCheckBox.Name = "ChkDataMartIntegratedSecurity";
            // WinForms raises Click for user clicks but not when Checked is set from code, so the
            // next line does not run the handler; the user name and password controls below are
            // disabled by hand to match.
            sqlIntegratedSecurityCheckBox.Click += new EventHandler(IntegratedSecurityClick);
            sqlIntegratedSecurityCheckBox.Checked = true;
            sqlServerGroupBox.Controls.Add(sqlIntegratedSecurityCheckBox);

            //Label for instance
            sqlInstanceLabel = new Label();
            sqlInstanceLabel.Name = "LblDataMartInstance";
            sqlServerGroupBox.Controls.Add(sqlInstanceLabel);

            //Combobox for sql instance
            sqlInstanceComboBox = new ComboBox();
            sqlInstanceComboBox.DropDownStyle = ComboBoxStyle.DropDown;
            // Enter refills the list every time the combo gains focus, so the instances shown are
            // the ones in GlobalsRegistry when the user reaches the field.
            sqlInstanceComboBox.Enter += new EventHandler(InstanceEnter);
            sqlInstanceComboBox.SelectedIndexChanged += new EventHandler(InstanceSelectedIndexChanged);
            sqlServerGroupBox.Controls.Add(sqlInstanceComboBox);

            //Label for sql username
            sqlUserNameLabel = new Label();
            sqlUserNameLabel.Name = "LblDataMartUserName";
            // Starts disabled to agree with the integrated-security box, which starts checked.
            sqlUserNameLabel.Enabled = false;
            sqlServerGroupBox.Controls.Add(sqlUserNameLabel);

            //Textbox for sql username
            sqlUserNameTextBox = new TextBox();
            sqlUserNameTextBox.Name = "TxtDataMartUserName";
            sqlUserNameTextBox.Enabled = false;
            sqlServerGroupBox.Controls.Add(sqlUserNameTextBox);

            //Label for sql password
            sqlPasswordLabel = new Label();
            sqlPasswordLabel.Name = "LblDataMartPassword";
            sqlPasswordLabel.Enabled = false;
            sqlServerGroupBox.Controls.Add(sqlPasswordLabel);

            //Text box for sql password
            sqlPasswordTextBox = new TextBox();
            sqlPasswordTextBox.Name = "TxtDataMartPassword";
            sqlPasswordTextBox.Enabled = false;
            sqlServerGroupBox.Controls.Add(sqlPasswordTextBox);

            //Container for as instance
            asGroupBox = new GroupBox();
            asGroupBox.Name = "asServerGroupBox";
            asGroupBox.BackColor = System.Drawing.Color.White;
            form.Controls.Add(asGroupBox);

            //Label for as instance
            asInstanceLabel = new Label();
            asInstanceLabel.Name = "asInstanceLabel";
            asGroupBox.Controls.Add(asInstanceLabel);

            //Combobox for as instance
            asInstanceComboBox = new ComboBox();
            asInstanceComboBox.Name = "CbxDataMartInstance";
            asInstanceComboBox.DropDownStyle = ComboBoxStyle.DropDown;
            asInstanceComboBox.Enter += new EventHandler(AsInstanceEnter);
            asInstanceComboBox.SelectedIndexChanged += new EventHandler(AsInstanceSelectedIndexChanged);
            asGroupBox.Controls.Add(asInstanceComboBox);

            //Container for update time
            updateGroupBox = new GroupBox();
            updateGroupBox.Name = "updateServerGroupBox";
            updateGroupBox.BackColor = System.Drawing.Color.White;
            form.Controls.Add(updateGroupBox);

            //Label for update time
            sqlUpdateLabel = new Label();
            sqlUpdateLabel.Name = "LblDataMartUpdate";
            updateGroupBox.Controls.Add(sqlUpdateLabel);

            //Datetimepicker for update time
            sqlUpdateDateTimePicker = new DateTimePicker();
            sqlUpdateDateTimePicker.Name = "DtpDataMartUpdate";
            updateGroupBox.Controls.Add(sqlUpdateDateTimePicker);
        }

        public override void ResetPage()
        {
            base.ResetPage();
            // SelectedIndex -1 drops any selected list entry in both instance combos.
            asInstanceComboBox.SelectedIndex = -1;
            sqlInstanceComboBox.SelectedIndex = -1;
            sqlIntegratedSecurityCheckBox.Checked = true;
            // Setting Checked from code does not raise Click, so the handler is called directly to
            // disable the SQL login controls again.
            IntegratedSecurityClick(sqlIntegratedSecurityCheckBox, EventArgs.Empty);
            sqlUserNameTextBox.Text = "";
            sqlPasswordTextBox.Text = "";


            // These are the in-memory connection defaults; Validate parses the port text with
            // Convert.ToInt32, so the default port must stay numeric.
            inMemoryServerTextBox.Text = "localhost";
            inMemoryPortTextBox.Text = "5060";
            inMemoryUsernameTextBox.Text = "default";
            inMemoryPasswordTextBox.Text = "";
        }

        public override bool InitializeUI()
        {
            // The font is set before any layout because the AutoSize labels below take their size
            // from it, and later Top values are built from their Bottom.
            form.Font = UIRegistry.MainFont;

            //InMemory GUI

            inMemoryGroupBox.Left = contentBox.Left + 15;
            inMemoryGroupBox.Top = contentBox.Top + 15;
            inMemoryGroupBox.Width = contentBox.Width - 30;
            inMemoryGroupBox.Text = "MELMETIX InMemory Database";
            inMemoryGroupBox.Height = 200;
            inMemoryGroupBox.TabIndex = 3;

            // Child coordinates are relative to the group box, and this Left also adds the box's
            // own Left: with contentBox.Left = 10 the box sits at 25 and the label at 50.
            inMemoryServerLabel.Left = inMemoryGroupBox.Left + 25;
            inMemoryServerLabel.Top = 40;
            inMemoryServerLabel.BackColor = System.Drawing.Color.Transparent;
            inMemoryServerLabel.AutoSize = true;
            inMemoryServerLabel.Text = Translator.TranslateUI("generalServerLabel");

            inMemoryServerTextBox.Left = inMemoryGroupBox.Left + 150;
            inMemoryServerTextBox.Top = inMemoryServerLabel.Top - 3;
            // The width is the box width less 400, so a 570-wide box gives a 170-wide field, and
            // the port label and its 50-wide field follow to the right.
            inMemoryServerTextBox.Width = inMemoryGroupBox.Width - 400;

            // The port label and field are chained off the server field's Right, so they move with
            // any change to its width.
            inMemoryPortLabel.Left = inMemoryServerTextBox.Right + 25;
            inMemoryPortLabel.Top = 40;
            inMemoryPortLabel.BackColor = System.Drawing.Color.Transparent;
            inMemoryPortLabel.AutoSize = true;
            inMemoryPortLabel.Text = Translator.TranslateUI("generalPortLabel");

            inMemoryPortTextBox.Left = inMemoryPortLabel.Right + 25;
            inMemoryPortTextBox.Top = inMemoryServerLabel.Top - 3;
            inMemoryPortTextBox.Width = 50;

            inMemoryUsernameLabel.Left = inMemoryServerLabel.Left;
            // Each row sits 20 below the previous AutoSize label's Bottom, and the text boxes sit
            // 3 above their label's Top.
            inMemoryUsernameLabel.Top = inMemoryServerLabel.Bottom + 20;
            inMemoryUsernameLabel.BackColor = System.Drawing.Color.Transparent;
            inMemoryUsernameLabel.AutoSize = true;
            inMemoryUsernameLabel.Text = Translator.TranslateUI("LblDataMartUserName");

            inMemoryPasswordLabel.Left = inMemoryServerLabel.Left;
            inMemoryPasswordLabel.Top = inMemoryUsernameLabel.Bottom + 20;
            inMemoryPasswordLabel.BackColor = System.Drawing.Color.Transparent;
            inMemoryPasswordLabel.AutoSize = true;
            inMemoryPasswordLabel.Text = Translator.TranslateUI("LblDataMartPassword");

            inMemoryUsernameTextBox.Left = inMemoryServerTextBox.Left;
            inMemoryUsernameTextBox.Top = inMemoryUsernameLabel.Top - 3;
            inMemoryUsernameTextBox.Width = inMemoryGroupBox.Width - 400;
            inMemoryPasswordTextBox.Left = inMemoryServerTextBox.Left;
            inMemoryPasswordTextBox.Top = inMemoryPasswordLabel.Top - 3;
            inMemoryPasswordTextBox.Width = inMemoryGroupBox.Width - 400;
            inMemoryPasswordTextBox.PasswordChar = '*';

            // The box starts at height 200 and is resized to fit its last field once all its rows
            // are placed.
            sqlServerGroupBox.Left = contentBox.Left + 15;
            sqlServerGroupBox.Top = contentBox.Top + 15;
            sqlServerGroupBox.Width = contentBox.Width - 30;
            // The translated caption is used as a format string, with the platform version as its
            // first argument.
            sqlServerGroupBox.Text = string.Format(Translator.TranslateUI("DataMartSqlServer"), AcceleratorRegistry.Instance.PlatformVersion);
            sqlServerGroupBox.Height = 200;
            sqlServerGroupBox.TabIndex = 3;

            //Label for instance

            sqlInstanceLabel.Left = sqlServerGroupBox.Left + 25;
            sqlInstanceLabel.Top = 25;
            sqlInstanceLabel.BackColor = System.Drawing.Color.Transparent;
            sqlInstanceLabel.AutoSize = true;
            sqlInstanceLabel.Text = Translator.TranslateUI("LblDataMartInstance");

            //Checkbox for using integrated security

            sqlIntegratedSecurityCheckBox.Left = sqlServerGroupBox.Left + 30;
            sqlIntegratedSecurityCheckBox.Top = sqlInstanceLabel.Bottom + 10;
            // The width is the box width less twice the checkbox Left: with Left = 55 and a
            // 570-wide box the checkbox is 460 wide.
            sqlIntegratedSecurityCheckBox.Width = sqlServerGroupBox.Width - 2 * sqlIntegratedSecurityCheckBox.Left;
            sqlIntegratedSecurityCheckBox.Text = Translator.TranslateUI("ChkDataMartIntegratedSecurity");
            sqlIntegratedSecurityCheckBox.TabIndex = 2;

            //Combobox for sql instances

            sqlInstanceComboBox.Name = "CbxDataMartInstance";
            // The field column starts 125 right of the checkbox Left, so Left = 55 gives 180, and
            // a 570-wide box leaves 570 - 180 - 35 = 355 for the width.
            sqlInstanceComboBox.Left = sqlIntegratedSecurityCheckBox.Left + 100 + 25;
            sqlInstanceComboBox.Top = sqlInstanceLabel.Top - 3;
            sqlInstanceComboBox.Width = sqlServerGroupBox.Width - sqlInstanceComboBox.Left - 35;
            sqlInstanceComboBox.TabIndex = 1;

            //Label for username

            sqlUserNameLabel.Left = sqlInstanceLabel.Left + 25;
            // Each row's Top comes from the Bottom of the control above it, so these assignments
            // must keep this order.
            sqlUserNameLabel.Top = sqlIntegratedSecurityCheckBox.Bounds.Bottom + 10;
            sqlUserNameLabel.BackColor = System.Drawing.Color.Transparent;
            sqlUserNameLabel.AutoSize = true;
            sqlUserNameLabel.Text = Translator.TranslateUI("LblDataMartUserName");

            //Textbox for username

            sqlUserNameTextBox.Left = sqlInstanceComboBox.Left;
            sqlUserNameTextBox.Top = sqlUserNameLabel.Top - 3;
            sqlUserNameTextBox.Width = sqlServerGroupBox.Width - sqlUserNameTextBox.Left - 35;
            sqlUserNameTextBox.TabIndex = 4;

            //Label for password

            sqlPasswordLabel.Left = sqlInstanceLabel.Left + 25;
            sqlPasswordLabel.Top = sqlUserNameLabel.Bounds.Bottom + 10;
            sqlPasswordLabel.BackColor = System.Drawing.Color.Transparent;
            sqlPasswordLabel.AutoSize = true;
            sqlPasswordLabel.Text = Translator.TranslateUI("LblDataMartPassword");

            //Textbox for password

            sqlPasswordTextBox.Left = sqlInstanceComboBox.Left;
            sqlPasswordTextBox.Top = sqlPasswordLabel.Top - 3;
            sqlPasswordTextBox.Width = sqlServerGroupBox.Width - sqlPasswordTextBox.Left - 35;
            sqlPasswordTextBox.PasswordChar = '*';
            sqlPasswordTextBox.TabIndex = 5;

            // The height becomes 15 below the password field. The Analysis Services box takes its
            // Top from this box's Bottom, so this line must come before that one.
            sqlServerGroupBox.Height = sqlPasswordTextBox.Bottom + 15;

            //as instance

            asGroupBox.Left = contentBox.Left + 15;
            // The Analysis Services box sits 15 below the SQL Server box's final height.
            asGroupBox.Top = sqlServerGroupBox.Bottom + 15;
            asGroupBox.Width = contentBox.Width - 30;
            asGroupBox.Text = string.Format(Translator.TranslateUI("DataMartAsServer"), AcceleratorRegistry.Instance.PlatformVersion);

            //Updatetime
            updateGroupBox.Left = contentBox.Left + 15;
            updateGroupBox.Top = asGroupBox.Bottom + 15;
            updateGroupBox.Width = contentBox.Width - 30;
            updateGroupBox.Text = string.Format(Translator.TranslateUI("DataMartSchedule"), AcceleratorRegistry.Instance.PlatformVersion);

            //Label for update time

            sqlUpdateLabel.Left = sqlInstanceLabel.Left;
            sqlUpdateLabel.Top = 25;
            sqlUpdateLabel.BackColor = System.Drawing.Color.Transparent;
            sqlUpdateLabel.AutoSize = true;
            sqlUpdateLabel.Text = Translator.TranslateUI("LblDataMartUpdate");

            //Datetimepicker for update time

            sqlUpdateDateTimePicker.Left = sqlInstanceComboBox.Left;
            sqlUpdateDateTimePicker.Top = sqlUpdateLabel.Top - 3;
            sqlUpdateDateTimePicker.Width = 75;
            // A custom format with ShowUpDown turns the picker into a spin control for hours and
            // minutes, and the date is never displayed.
            sqlUpdateDateTimePicker.Format = DateTimePickerFormat.Custom;
            sqlUpdateDateTimePicker.ShowUpDown = true;
            sqlUpdateDateTimePicker.CustomFormat = "HH':'mm";
            // Combines today's date with the stored schedule time: a schedule of 02:30:00 shows as
            // 02:30. The hidden seconds stay in the value, and Validate keeps only TimeOfDay, so
            // the date is dropped again.
            sqlUpdateDateTimePicker.Value = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, GlobalsRegistry.Data.Schedule.Hours, GlobalsRegistry.Data.Schedule.Minutes, GlobalsRegistry.Data.Schedule.Seconds);
            updateGroupBox.Height = sqlUpdateDateTimePicker.Bottom + 15;

            //Label for as instance

            asInstanceLabel.Left = sqlInstanceLabel.Left;
            asInstanceLabel.Top = 25;
            asInstanceLabel.BackColor = System.Drawing.Color.Transparent;
            asInstanceLabel.AutoSize = true;
            asInstanceLabel.Text = Translator.TranslateUI("LblDataMartInstance");

            //Combobox for as instance

            asInstanceComboBox.Left = sqlInstanceComboBox.Left;
            asInstanceComboBox.Top = 25;
            // The width is computed from the SQL box width and the SQL combo Left, so the two
            // combos line up.
            asInstanceComboBox.Width = sqlServerGroupBox.Width - sqlInstanceComboBox.Left - 35;

            // This equals 15 below the combo's bottom edge.
            asGroupBox.Height = (asInstanceComboBox.Top + asInstanceComboBox.Height + 15);

            // The base InitializeUI runs after this page's layout, and its result is this method's
            // result.
            return base.InitializeUI();
        }

        protected void InstanceSelectedIndexChanged(object sender, EventArgs e)
        {
        }

        protected void AsInstanceSelectedIndexChanged(object sender, EventArgs e)
        {
        }

        protected void InstanceEnter(object sender, EventArgs e)
        {
            // A wait cursor is shown while the instance list is read, and the finally block
            // restores it even if reading throws.
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // The current text is saved before Items.Clear and written back after the refill,
                // so the field keeps what the user had typed or picked.
                string typedInstance = sqlInstanceComboBox.Text;
                sqlInstanceComboBox.Items.Clear();
                foreach (InstanceInfo instanceInfo in GlobalsRegistry.SqlServerInstanceInfos)
                    sqlInstanceComboBox.Items.Add(instanceInfo.Name);
                sqlInstanceComboBox.Text = typedInstance;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Does the same refill as InstanceEnter, but from the Analysis Services instance list into
        /// the Analysis Services combo.
        /// </summary>
        protected void AsInstanceEnter(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                string typedInstance = asInstanceComboBox.Text;
                asInstanceComboBox.Items.Clear();
                foreach (InstanceInfo instanceInfo in GlobalsRegistry.AnalysisServicesInstanceInfos)
                    asInstanceComboBox.Items.Add(instanceInfo.Name);
                asInstanceComboBox.Text = typedInstance;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Enables the SQL login controls only while integrated security is off. It runs on user
        /// clicks and is also called directly from ResetPage.
        /// </summary>
        protected void IntegratedSecurityClick(object sender, EventArgs e)
        {
            sqlUserNameTextBox.Enabled = !sqlIntegratedSecurityCheckBox.Checked;
            sqlPasswordTextBox.Enabled = !sqlIntegratedSecurityCheckBox.Checked;
            sqlUserNameLabel.Enabled = !sqlIntegratedSecurityCheckBox.Checked;
            sqlPasswordLabel.Enabled = !sqlIntegratedSecurityCheckBox.Checked;
        }

        /// <summary>
        /// Hides all four boxes whatever the platform, since Show may have displayed either set.
        /// </summary>
        public override bool Hide()
        {
            asGroupBox.Hide();
            sqlServerGroupBox.Hide();
            updateGroupBox.Hide();
            inMemoryGroupBox.Hide();
            return base.Hide();
        }

        public override bool Show()
        {
            // This is an exact, case-sensitive match; any other platform name shows the in-memory
            // box instead.
            if (AcceleratorRegistry.Instance.PlatformName == "SqlServer")
            {
                asGroupBox.Show();
                sqlServerGroupBox.Show();
            }
            else
            {
                inMemoryGroupBox.Show();
            }

            // The update-time box is shown on both paths.
            updateGroupBox.Show();
            return base.Show();
        }

        public override bool Validate()
        {
            // Starts from the base result. In the SQL path each check runs only while valid is
            // still true, so only the first failure shows a message; the in-memory port check runs
            // even when the base result is false.
            bool valid = base.Validate();

            // Only the exact name "InMemory" takes this branch; every other name, not just
            // "SqlServer", goes to the SQL checks.
            if (AcceleratorRegistry.Instance.PlatformName == "InMemory")
            {
                try
                {
                    // This parse only tests the text: Convert.ToInt32 throws on empty, non-numeric
                    // or out-of-range text such as "abc" or "99999999999", and the catch turns
                    // that into an error message.
                    Convert.ToInt32(inMemoryPortTextBox.Text);
                }
                catch
                {
                    form.ShowErrorMessage(Translator.TranslateUI("PortNumberMustBeNumeric"));
                    valid = false;
                }

                // The connection test runs only if the base result and the port parse both passed.
                if (valid)
                {
                    targitdb.IPClient client = null;
                    try
                    {
                        // The constructor reports success through the out parameter, which
                        // overwrites valid with the outcome of this connection attempt.
                        client = new targitdb.IPClient(
                            inMemoryServerTextBox.Text,
                            Convert.ToInt32(inMemoryPortTextBox.Text),
                            inMemoryUsernameTextBox.Text,
                            inMemoryPasswordTextBox.Text,
                            out valid,
                            true);

                        if (!valid)
                        {
                            form.ShowErrorMessage(Translator.TranslateUI("ConnectInMemoryError"));
                        }
                    }
                    catch (Exception ex)
                    {
                        string message = Translator.TranslateUI("ConnectInMemoryError");
                        if (ex.Message != "")
                        {
                            message += "\n\n";
                            message += ex.Message;
                        }
                        form.ShowErrorMessage(message);
                        valid = false;
                    }
                    finally
                    {
                        // client stays null if the constructor threw, so close runs only for a
                        // client that was created, whether the test passed or failed.
                        if (client != null)
                        {
                            client.close();
                        }
                    }
                }

                // The settings are written only after a successful connection test, so a failed
                // attempt leaves the earlier GlobalsRegistry.Data values as they were.
                if (valid)
                {
                    GlobalsRegistry.Data.InMemoryServer = inMemoryServerTextBox.Text;
                    GlobalsRegistry.Data.InMemoryPort = Convert.ToInt32(inMemoryPortTextBox.Text);
                    GlobalsRegistry.Data.InMemoryUserName = inMemoryUsernameTextBox.Text;
                    GlobalsRegistry.Data.InMemoryPassword = inMemoryPasswordTextBox.Text;
                    GlobalsRegistry.Data.Schedule = sqlUpdateDateTimePicker.Value.TimeOfDay;
                }
            }
            else
            {
                // The cheap text checks come first, followed by the checks that contact the SQL
                // Server and Analysis Services instances.
                if ((valid) && (sqlInstanceComboBox.Text == ""))
                {
                    form.ShowErrorMessage(Translator.TranslateUI("DataMartPage6"));
                    valid = false;
                }

                // A bare "." as the instance name is rejected with a message of its own.
                if ((valid) && (sqlInstanceComboBox.Text == "."))
                {
                    form.ShowErrorMessage(Translator.TranslateUI("dataMartInstanceNameNotSupported"));
                    valid = false;
                }

                if ((valid) && asInstanceComboBox.Text == "")
                {
                    form.ShowErrorMessage(Translator.TranslateUI("NoAsSelected"));
                    valid = false;
                }

                // The current check state and text box contents are passed as credentials; when
                // integrated security is on, the disabled user name and password boxes still hand
                // over their text.
                if (valid && !PlatformSettings.Instance.IsSQLServerRunning(sqlInstanceComboBox.Text, sqlIntegratedSecurityCheckBox.Checked, sqlUserNameTextBox.Text, sqlPasswordTextBox.Text))
                {
                    form.ShowErrorMessage(Translator.TranslateUI("sqlServerNotRunning"));
                    valid = false;
                }

                if (valid && !PlatformSettings.Instance.IsAnalysisServicesRunning(asInstanceComboBox.Text))
                {
                    form.ShowErrorMessage(Translator.TranslateUI("AsNotRunning"));
                    valid = false;
                }

                if (valid && !PlatformSettings.Instance.ValidateSingleSqlInstanceServer(sqlInstanceComboBox.Text, sqlIntegratedSecurityCheckBox.Checked, sqlUserNameTextBox.Text, sqlPasswordTextBox.Text))
                {
                    valid = false;
                    form.ShowErrorMessage(Translator.TranslateUI("ReqSqlServerWrongPlatform"));
                }

                if (valid && !PlatformSettings.Instance.ValidateSingleASInstanceServer(asInstanceComboBox.Text))
                {
                    valid = false;
                    form.ShowErrorMessage(Translator.TranslateUI("ReqASWrongPlatform"));
                }

                // The service pack checks run only when the registry's platform version is exactly
                // 2005.
                if (AcceleratorRegistry.Instance.PlatformVersion == 2005)
                {
                    if (valid && !PlatformSettings.Instance.ValidateSql2005ServicePack(sqlInstanceComboBox.Text, sqlIntegratedSecurityCheckBox.Checked, sqlUserNameTextBox.Text, sqlPasswordTextBox.Text))
                    {
                        valid = false;
                        form.ShowErrorMessage(Translator.TranslateUI("ReqSqlWrongSP"));
                    }
                    if (valid && !PlatformSettings.Instance.ValidateAS2005ServicePack(asInstanceComboBox.Text))
                    {
                        valid = false;
                        form.ShowErrorMessage(Translator.TranslateUI("ReqAsWrongSP"));
                    }
                }

                if (valid)
                {
                    // msdb must be reachable, meaning GetDatabase does not return null, and a
                    // query on its sysjobs table must then succeed. Any exception from that query
                    // fails the page and is shown with its message.
                    if (PlatformSettings.Instance.GetDatabase(sqlInstanceComboBox.Text, "msdb", sqlIntegratedSecurityCheckBox.Checked, sqlUserNameTextBox.Text, sqlPasswordTextBox.Text) == null)
                    {
                        valid = false;
                        form.ShowErrorMessage(Translator.TranslateUI("msdbConnectError"));
                    }
                    else
                    {
                        try
                        {
                            GlobalsRegistry.GetSmoServer(sqlInstanceComboBox.Text, sqlIntegratedSecurityCheckBox.Checked, sqlUserNameTextBox.Text, sqlPasswordTextBox.Text).Databases["msdb"].ExecuteWithResults("select [name] from sysjobs");
                        }
                        catch (Exception ex)
                        {
                            valid = false;
                            string message = Translator.TranslateUI("msdbConnectError");
                            message = message + ":\n\n" + ex.Message;

                            form.ShowErrorMessage(message);
                        }
                    }
                }


                // The empty user name check for SQL logins runs only after all the server checks
                // above have passed.
                if ((valid) && (!sqlIntegratedSecurityCheckBox.Checked) && (sqlUserNameTextBox.Text == ""))
                {
                    form.ShowErrorMessage(Translator.TranslateUI("DataMartPage"));
                    sqlUserNameTextBox.Focus();
                    valid = false;
                }

                // The values are saved only once every check has passed, and Tempdb is fetched
                // with the same instance name and credentials.
                if (valid)
                {
                    GlobalsRegistry.Data.SsdeInstanceName = sqlInstanceComboBox.Text;
                    GlobalsRegistry.Data.AnalysisServicesInstanceName = asInstanceComboBox.Text;

                    GlobalsRegistry.Data.SsdeIntegratedSecurity = sqlIntegratedSecurityCheckBox.Checked;
                    if (GlobalsRegistry.Data.SsdeIntegratedSecurity)
                    {
                        GlobalsRegistry.Data.SsdeUserName = sqlUserNameTextBox.Text;
                        GlobalsRegistry.Data.SsdePassword = sqlPasswordTextBox.Text;
                    }
                    else
                    {
                        GlobalsRegistry.Data.SsdeUserName = sqlUserNameTextBox.Text;
                        GlobalsRegistry.Data.SsdePassword = sqlPasswordTextBox.Text;
                    }
                    // The schedule is stored from the same picker as on the in-memory path.
                    GlobalsRegistry.Data.Schedule = sqlUpdateDateTimePicker.Value.TimeOfDay;
                    GlobalsRegistry.Data.Tempdb = PlatformSettings.Instance.GetDatabase(sqlInstanceComboBox.Text, "tempdb", sqlIntegratedSecurityCheckBox.Checked, sqlUserNameTextBox.Text, sqlPasswordTextBox.Text);

                    // InitializeCollations decides the final result: its return value replaces
                    // valid, so a failure here makes the page invalid even though the settings
                    // above are already written.
                    valid = PlatformSettings.Instance.InitializeCollations();
                    if (!valid)
                    {
                        form.ShowErrorMessage(Translator.TranslateUI("databaseSettingsInitializationError"));
                    }
                }
            }

            // True only when the base result and every check on the path for the current platform
            // passed.
            return valid;
        }
    }
}
