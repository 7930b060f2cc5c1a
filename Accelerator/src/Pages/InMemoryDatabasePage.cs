/*
 * Collects connection settings for an in-memory database server and a daily update time on one
 * wizard page, and checks them. The constructor only creates the two group boxes and their child
 * controls and attaches them to the form. InitializeUI then assigns positions and translated
 * captions, and sets the picker's time from the stored schedule. ResetPage fills default
 * connection values. Show and Hide toggle just the two group boxes before deferring to the base
 * page. Validate parses the port, opens a test connection with the entered credentials and closes
 * it. Only when every check passed does it write the server, port, user, password and schedule
 * into the global data.
 */
using Accelerator.MELMETIX_Settings;
using Accelerator.Registry;
using System;
using System.Drawing;
using System.Windows.Forms;
using Accelerator.GraphFlow;

namespace Accelerator.Pages
{
    class InMemoryDatabasePage : AcceleratorWizardInstallPage
    {
        /// <summary>
        /// Holds the update-schedule label and time picker; Validate stores the picker's time of
        /// day as the schedule.
        /// </summary>
        protected GroupBox updateGroupBox;
        protected Label sqlUpdateLabel;
        protected DateTimePicker sqlUpdateDateTimePicker;

        /// <summary>
        /// Container for the connection fields; InitializeUI positions its children as offsets from
        /// this box's Left and Width.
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
        /// Builds the controls without layout, captions or values, so they stay empty until
        /// InitializeUI and ResetPage run.
        /// </summary>
        public InMemoryDatabasePage(MainForm Form, Wizard Wizard)
            : base(Form,Wizard)
        {
            // InMemory Server settings

            inMemoryGroupBox = new GroupBox();
            inMemoryGroupBox.Name = "inMemoryGroupBox";
            inMemoryGroupBox.BackColor = Color.White;
            // The group boxes go into the form's own control collection, so their Left and Top are
            // form coordinates derived from contentBox.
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
            // Masks typed characters; InitializeUI sets the same mask again.
            inMemoryPasswordTextBox.PasswordChar = '*';
            inMemoryGroupBox.Controls.Add(inMemoryPasswordTextBox);

            // Update options            
            updateGroupBox = new GroupBox();
            updateGroupBox.Name = "updateServerGroupBox";
            updateGroupBox.BackColor = Color.White;
            form.Controls.Add(updateGroupBox);

            sqlUpdateLabel = new Label();
            sqlUpdateLabel.Name = "LblDataMartUpdate";
            updateGroupBox.Controls.Add(sqlUpdateLabel);

            sqlUpdateDateTimePicker = new DateTimePicker();
            sqlUpdateDateTimePicker.Name = "DtpDataMartUpdate";
            updateGroupBox.Controls.Add(sqlUpdateDateTimePicker);
        }

        /// <summary>
        /// Restores default connection values after the base reset; the update time is not touched
        /// here and comes from the stored schedule in InitializeUI.
        /// </summary>
        public override void ResetPage()
        {
            base.ResetPage();

            inMemoryServerTextBox.Text = "localhost";
            inMemoryPortTextBox.Text = "5060";
            inMemoryUsernameTextBox.Text = "default";
            inMemoryPasswordTextBox.Text = "";
        }

        /// <summary>
        /// Lays out both group boxes, fills in the translated captions and loads the picker from
        /// the stored schedule before the base initialization runs.
        /// </summary>
        public override bool InitializeUI()
        {
            form.Font = UIRegistry.MainFont;

            // InMemory Server settings            
            inMemoryGroupBox.Left = contentBox.Left + 15;
            inMemoryGroupBox.Top = contentBox.Top + 15;
            // Leaves a 15-pixel margin on each side of the content area (15 + 15 = 30).
            inMemoryGroupBox.Width = contentBox.Width - 30;
            inMemoryGroupBox.Text = "MELMETIX InMemory Database";
            inMemoryGroupBox.Height = 200;
            inMemoryGroupBox.TabIndex = 3;

            inMemoryServerLabel.Left = inMemoryGroupBox.Left + 25;
            inMemoryServerLabel.Top = 40;
            inMemoryServerLabel.BackColor = Color.Transparent;
            inMemoryServerLabel.AutoSize = true;
            inMemoryServerLabel.Text = Translator.TranslateUI("generalServerLabel");

            // Text boxes start 150 pixels past the box's Left while labels start 25 past it, which
            // leaves about 125 pixels for each label.
            inMemoryServerTextBox.Left = inMemoryGroupBox.Left + 150;
            // Raised 3 pixels so the text box lines up with its label's text.
            inMemoryServerTextBox.Top = inMemoryServerLabel.Top - 3;
            // Box width minus 400 leaves room on the same row for the port label and the 50-pixel
            // port box; e.g. a 700-pixel group box gives a 300-pixel server field.
            inMemoryServerTextBox.Width = inMemoryGroupBox.Width - 400;

            // Follows the server box's Right edge, so the server box width must already be set
            // when this line runs.
            inMemoryPortLabel.Left = inMemoryServerTextBox.Right + 25;
            inMemoryPortLabel.Top = 40;
            inMemoryPortLabel.BackColor = Color.Transparent;
            inMemoryPortLabel.AutoSize = true;
            inMemoryPortLabel.Text = Translator.TranslateUI("generalPortLabel");

            inMemoryPortTextBox.Left = inMemoryPortLabel.Right + 25;
            inMemoryPortTextBox.Top = inMemoryServerLabel.Top - 3;
            inMemoryPortTextBox.Width = 50;

            inMemoryUsernameLabel.Left = inMemoryServerLabel.Left;
            // Each row sits 20 pixels below the previous label's Bottom, so AutoSize label heights
            // drive the vertical spacing.
            inMemoryUsernameLabel.Top = inMemoryServerLabel.Bottom + 20;
            inMemoryUsernameLabel.BackColor = Color.Transparent;
            inMemoryUsernameLabel.AutoSize = true;
            inMemoryUsernameLabel.Text = Translator.TranslateUI("LblDataMartUserName");

            inMemoryPasswordLabel.Left = inMemoryServerLabel.Left;
            inMemoryPasswordLabel.Top = inMemoryUsernameLabel.Bottom + 20;
            inMemoryPasswordLabel.BackColor = Color.Transparent;
            inMemoryPasswordLabel.AutoSize = true;
            inMemoryPasswordLabel.Text = Translator.TranslateUI("LblDataMartPassword");

            inMemoryUsernameTextBox.Left = inMemoryServerTextBox.Left;
            inMemoryUsernameTextBox.Top = inMemoryUsernameLabel.Top - 3;
            inMemoryUsernameTextBox.Width = inMemoryGroupBox.Width - 400;

            inMemoryPasswordTextBox.Left = inMemoryServerTextBox.Left;
            inMemoryPasswordTextBox.Top = inMemoryPasswordLabel.Top - 3;
            inMemoryPasswordTextBox.Width = inMemoryGroupBox.Width - 400;
            inMemoryPasswordTextBox.PasswordChar = '*';


            // Update settings            
            updateGroupBox.Left = contentBox.Left + 15;
            // Placed 15 pixels below the connection box, whose height is fixed at 200.
            updateGroupBox.Top = inMemoryGroupBox.Bottom + 15;
            updateGroupBox.Width = contentBox.Width - 30;
            // The translated text is a format string, and the platform version fills its
            // placeholder.
            updateGroupBox.Text = string.Format(Translator.TranslateUI("DataMartSchedule"), AcceleratorRegistry.Instance.PlatformVersion);
            updateGroupBox.Height = sqlUpdateDateTimePicker.Bottom + 15;

            sqlUpdateLabel.Left = inMemoryServerLabel.Left;
            sqlUpdateLabel.Top = 25;
            sqlUpdateLabel.BackColor = Color.Transparent;
            sqlUpdateLabel.AutoSize = true;
            sqlUpdateLabel.Text = Translator.TranslateUI("LblDataMartUpdate");

            sqlUpdateDateTimePicker.Left = inMemoryServerTextBox.Left;
            sqlUpdateDateTimePicker.Top = sqlUpdateLabel.Top - 3;
            sqlUpdateDateTimePicker.Width = 75;
            sqlUpdateDateTimePicker.Format = DateTimePickerFormat.Custom;
            sqlUpdateDateTimePicker.ShowUpDown = true;
            // A 24-hour hours:minutes display with an up/down spinner, so only a time of day is
            // edited.
            sqlUpdateDateTimePicker.CustomFormat = "HH':'mm";
            // Combines today's date with the stored schedule's hours, minutes and seconds; e.g. a
            // 02:30:00 schedule shows as 02:30.
            sqlUpdateDateTimePicker.Value = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, GlobalsRegistry.Data.Schedule.Hours, GlobalsRegistry.Data.Schedule.Minutes, GlobalsRegistry.Data.Schedule.Seconds);

            return base.InitializeUI();
        }

        protected void InstanceSelectedIndexChanged(object sender, EventArgs e)
        {

        }

        protected void AsInstanceSelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Hides this page's two group boxes, then lets the base page hide the shared controls.
        /// </summary>
        public override bool Hide()
        {
            updateGroupBox.Hide();
            inMemoryGroupBox.Hide();

            return base.Hide();
        }

        /// <summary>
        /// Shows the two group boxes, then the base page's shared controls.
        /// </summary>
        public override bool Show()
        {
            inMemoryGroupBox.Show();
            updateGroupBox.Show();

            return base.Show();
        }

        /// <summary>
        /// Runs the checks in order, and each later step runs only if everything before it
        /// succeeded: base validation, port parse, live connection test, then saving to globals.
        /// </summary>
        public override bool Validate()
        {
            bool ok = base.Validate();

            try
            {
                // The parsed value is discarded because this is only a check. Any exception, from
                // non-digits or from a value outside int range, is reported as a non-numeric port.
                Convert.ToInt32(inMemoryPortTextBox.Text);
            }
            catch
            {
                this.form.ShowErrorMessage(Translator.TranslateUI("PortNumberMustBeNumeric"));
                ok = false;
            }

            // The connection test is skipped if the base check or the port parse has already
            // failed.
            if (ok)
            {
                targitdb.IPClient client = null;

                try
                {
                    // The constructor reports success through the out parameter ok, so a failed
                    // connection can surface either as ok being false or as an exception.
                    client = new targitdb.IPClient(inMemoryServerTextBox.Text, Convert.ToInt32(inMemoryPortTextBox.Text), inMemoryUsernameTextBox.Text, inMemoryPasswordTextBox.Text, out ok, true);

                    if (!ok)
                    {
                        this.form.ShowErrorMessage(Translator.TranslateUI("ConnectInMemoryError"));
                        //Show error
                    }
                }
                catch (Exception e)
                {
                    string m = Translator.TranslateUI("ConnectInMemoryError");

                    // Adds the exception message after a blank line only when the message has
                    // text.
                    if (e.Message != "")
                    {
                        m += "\n\n";
                        m += e.Message;
                    }

                    this.form.ShowErrorMessage(m);
                    ok = false;
                }
                finally
                {
                    // The client stays null if its constructor threw, so close runs only for a
                    // client that was created, whether or not it connected.
                    if (client != null)
                    {
                        client.close();
                    }
                }
            }

            if (ok)
            {
                // Globals are written only after a successful test, so a failed validation leaves
                // the previous settings in place.
                GlobalsRegistry.Data.InMemoryServer = inMemoryServerTextBox.Text;
                GlobalsRegistry.Data.InMemoryPort = Convert.ToInt32(inMemoryPortTextBox.Text);
                GlobalsRegistry.Data.InMemoryUserName = inMemoryUsernameTextBox.Text;
                GlobalsRegistry.Data.InMemoryPassword = inMemoryPasswordTextBox.Text;
                // Only the time of day is kept from the picker; its date part is dropped.
                GlobalsRegistry.Data.Schedule = sqlUpdateDateTimePicker.Value.TimeOfDay;
            }

            return ok;
        }
    }
}
