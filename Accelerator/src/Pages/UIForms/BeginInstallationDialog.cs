/*
 * Asked before the installation starts: reminds the user to back up what the installation
 * replaces and asks for confirmation. Yes starts the installation (the wizard checks for
 * DialogResult.Yes), No stays on the current page. The wizard then reads the two choices: install
 * the structure without loading data, and the address that is notified when a load completes.
 */
using System;
using System.Windows.Forms;
using Accelerator.Registry;

namespace Accelerator.Pages.UIForms
{
    public partial class BeginInstallationDialog : Form
    {
        public BeginInstallationDialog()
        {
            InitializeComponent();
            Font = UIRegistry.MainFont;
            Icon = Accelerator.Properties.Resources.AcceleratorIcon;

            Text = Translator.TranslateUI("InstallationTitle", default(LangContext));
            redHeadingDescription1.HeadingText = Translator.TranslateUI("beginInstallationHeading", default(LangContext));
            messageLabel.Text = Translator.TranslateUI("beginInstallationBackupText", default(LangContext));
            withoutDataCheckBox.Text = Translator.TranslateUI("beginInstallationWithoutData", default(LangContext));
            emailLabel.Text = Translator.TranslateUI("beginInstallationNotificationEmail", default(LangContext));
            yesButton.Text = Translator.TranslateUI("ok", default(LangContext));
            noButton.Text = Translator.TranslateUI("cancel", default(LangContext));

            withoutDataCheckBox.Checked = GlobalsRegistry.Instance.InstallWithoutData;
            emailTextBox.Text = GlobalsRegistry.Instance.NotificationEmail;
        }

        public bool IsDebugInstallMode()
        {
            return withoutDataCheckBox.Checked;
        }

        public string NotificationEmail()
        {
            return emailTextBox.Text.Trim();
        }

        private void yesButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Yes;
        }

        private void noButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.No;
        }
    }
}
