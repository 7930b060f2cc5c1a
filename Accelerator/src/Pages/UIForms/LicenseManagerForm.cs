/*
 * Drives a licence dialog. On construction it translates all captions, fills the country list,
 * then asks BIALicenseManager for the current licence status and shows only the options that
 * status allows. Radio-button clicks enable the inputs of the chosen option. Apply runs one of
 * three flows: download by key, import a file, or request a trial. The first two validate and
 * store the licence themselves, while the trial request is handed whole to the manager. After a
 * successful flow the status is re-read; if it is now valid, every option is hidden and a
 * confirmation replaces the status text.
 */
using System;
using System.Windows.Forms;
using Accelerator.Utilities;
using Accelerator.Pages.UIForms;
using Accelerator.melmetix.com.license;
using System.Xml;
using Accelerator.Registry;
using System.Net.Mail;

namespace Accelerator.Pages.UIForms
{
    public partial class LicenseManagerForm : Form
    {
        public LicenseManagerForm()
        {
            InitializeComponent();

            // Set after InitializeComponent, so the shared main font replaces the designer's font
            // for the form and for child controls that don't set their own.
            this.Font = UIRegistry.MainFont;

            // Captions come from the translator by key, and the designer's placeholder texts are
            // overwritten here.
            this.Text = Translator.TranslateUI("LicenseTitle", new LangContext[1]);
            this.redHeadingDescription1.HeadingText = Translator.TranslateUI("LicenseDescription", new LangContext[1]);

            this.closeButton.Text = Translator.TranslateUI("BtnClose", new LangContext[1]);
            this.rbnKeep.Text = Translator.TranslateUI("RBLicenseKeep", new LangContext[1]);
            this.rbnKey.Text = Translator.TranslateUI("RBLicenseKey", new LangContext[1]);
            this.rbnImport.Text = Translator.TranslateUI("RBLicenseImport", new LangContext[1]);
            this.rbnDemo.Text = Translator.TranslateUI("RBLicenseDemo", new LangContext[1]);
            this.lblDemoFirstName.Text = Translator.TranslateUI("LblLicenseFirstName", new LangContext[1]);
            this.lblDemoLastName.Text = Translator.TranslateUI("LblLicenseLastName", new LangContext[1]);
            this.lblDemoCompany.Text = Translator.TranslateUI("LblLicenseCompany", new LangContext[1]);
            this.lblDemoEmail.Text = Translator.TranslateUI("LblLicenseEmail", new LangContext[1]);
            this.lblCountry.Text = Translator.TranslateUI("countryRegion", new LangContext[1]);
            this.btnApply.Text = Translator.TranslateUI("BtnLicenseApply", new LangContext[1]);
            // Countries must be loaded here, because the status refresh only shows or hides the
            // combo box and never fills it.
            LoadCountries();
            ValidateAndUpdateUI();
        }

        protected void ValidateAndUpdateUI()
        {
            string message;
            // UpdateLicenseStatus returns the status and also supplies the user-facing message
            // shown in the status label.
            LicenseStatus status = BIALicenseManager.Instance.UpdateLicenseStatus(out message);

            this.lblStatus.Text = message;

            // All text inputs are cleared on every refresh, so after a successful Apply the
            // entered key, path and trial details are gone; the country selection is not reset.
            this.txtKey.Text = "";
            this.txtImport.Text = "";
            this.txtDemoFirstName.Text = "";
            this.txtDemoLastName.Text = "";
            this.txtDemoCompany.Text = "";
            this.txtDemoEmail.Text = "";

            // Keeping the current licence is offered and preselected only when it is valid;
            // otherwise that option is disabled and unchecked.
            if (status == LicenseStatus.Valid)
            {
                this.rbnKeep.Enabled = true;
                this.rbnKeep.Checked = true;
            }
            else
            {
                this.rbnKeep.Enabled = false;
                this.rbnKeep.Checked = false;
            }

            // Key entry and file import are offered for a missing, expired or valid licence, and
            // any other status hides them. For example, Expired shows these but not the trial
            // section, which only None shows.
            if (status == LicenseStatus.None ||
                status == LicenseStatus.Expired ||
                status == LicenseStatus.Valid)
            {
                this.rbnKey.Show();
                this.txtKey.Show();
                this.rbnImport.Show();
                this.txtImport.Show();
                this.btnImport.Show();
            }
            else
            {
                this.rbnKey.Hide();
                this.txtKey.Hide();
                this.rbnImport.Hide();
                this.txtImport.Hide();
                this.btnImport.Hide();
            }

            if (status == LicenseStatus.None)
            {
                this.rbnDemo.Show();
                this.lblDemoFirstName.Show();
                this.txtDemoFirstName.Show();
                this.lblDemoLastName.Show();
                this.txtDemoLastName.Show();
                this.lblDemoCompany.Show();
                this.txtDemoCompany.Show();
                this.lblDemoEmail.Show();
                this.lblCountry.Show();
                this.comboboxDemoCountry.Show();
                this.txtDemoEmail.Show();
            }
            else
            {
                this.rbnDemo.Hide();
                this.lblDemoFirstName.Hide();
                this.txtDemoFirstName.Hide();
                this.lblDemoLastName.Hide();
                this.txtDemoLastName.Hide();
                this.lblDemoCompany.Hide();
                this.txtDemoCompany.Hide();
                this.lblDemoEmail.Hide();
                this.lblCountry.Hide();
                this.comboboxDemoCountry.Hide();
                this.txtDemoEmail.Hide();
            }

        }

        /// <summary>
        /// Preselects the country matching the machine's region. Example: region code "DE" selects
        /// the entry whose ISOCode is "DE". If no entry matches, the loop runs to the end and the
        /// index is set to -1, leaving nothing selected, so the trial request demands a choice.
        /// </summary>
        private void LoadCountries()
        {
            string culture = System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName.ToUpper();
            comboboxDemoCountry.Items.Clear();

            comboboxDemoCountry.Items.AddRange(GlobalsRegistry.Instance.Countries.ToArray());

            int selectedCountry = 0;
            bool foundCountry = false;
            // The counter lives outside the loop, so after break it still holds the matching
            // index.
            for (; selectedCountry < comboboxDemoCountry.Items.Count; ++selectedCountry)
            {
                if ((comboboxDemoCountry.Items[selectedCountry] as CountryInfo).ISOCode == culture)
                {
                    foundCountry = true;
                    break;
                }
            }
            comboboxDemoCountry.SelectedIndex = foundCountry ? (selectedCountry) : -1;
        }

        /// <summary>
        /// Shared by all four radio buttons: each input group is enabled exactly when its own
        /// option is checked. Apply is visible only when an option other than keeping the licence
        /// is checked. Example: clicking keep disables every input and hides Apply.
        /// </summary>
        protected void OptionClick(object sender, System.EventArgs e)
        {
            this.txtKey.Enabled = this.rbnKey.Checked;

            this.txtImport.Enabled = this.rbnImport.Checked;
            this.btnImport.Enabled = this.rbnImport.Checked;

            this.txtDemoFirstName.Enabled = this.rbnDemo.Checked;
            this.txtDemoLastName.Enabled = this.rbnDemo.Checked;
            this.txtDemoCompany.Enabled = this.rbnDemo.Checked;
            this.txtDemoEmail.Enabled = this.rbnDemo.Checked;
            this.comboboxDemoCountry.Enabled = this.rbnDemo.Checked;

            this.btnApply.Visible = rbnKey.Checked || rbnImport.Checked || rbnDemo.Checked;
        }

        /// <summary>
        /// Runs four stages in order, each only if the previous one succeeded: key format check,
        /// download, local validation with a minimum version, and writing the licence. Each failing
        /// stage shows its own message, and the method returns false.
        /// </summary>
        protected bool DownloadLicense()
        {
            bool validated = true;

            // The key must have at least 16 characters, all hexadecimal in either case. Example:
            // "0123456789ABCDEF" passes because each character is lowered before lookup;
            // "0123-4567-89ab-cd" fails at the first '-'.
            if (this.txtKey.Text.Length < 16)
                validated = false;
            else
            {
                string charlist = "0123456789abcdef";
                string key = this.txtKey.Text;
                for (int i = 0; i < key.Length; ++i)
                {
                    char c = key[i];
                    if (charlist.IndexOf(Char.ToLower(c)) == -1)
                    {
                        validated = false;
                        break;
                    }
                }
            }

            if (!validated)
                MessageBox.Show(Translator.TranslateUI("LicensePage4", new LangContext[1]));

            // download license
            XmlNode el = null;
            if (validated)
            {
                License license = new License();
                try
                {
                    el = license.GetLicense(this.txtKey.Text);
                }
                catch (Exception ex)
                {
                    // Any exception from the download is caught, and its message is appended to
                    // the translated error after a blank line.
                    MessageBox.Show(Translator.TranslateUI("LicensePage5", new LangContext[1]) + "\n\n" + ex.Message);
                    validated = false;
                }
            }

            // check license at local maschine - licensefile and given license match? decryptable? license validated
            if (validated)
            {
                // The licence must pass the manager's validation, and its version element must
                // parse to an integer of at least 2009; both failures share one message.
                validated = BIALicenseManager.Instance.ValidateLicense(el);

                if (validated)
                    validated = Convert.ToInt32(el.SelectSingleNode("//version").InnerText) >= 2009;

                if (!validated)
                    MessageBox.Show(Translator.TranslateUI("LicensePage6", new LangContext[1]));
            }

            // store license
            if (validated)
            {
                // Only a licence that passed validation is written; a false return from
                // WriteLicense shows the storage error.
                validated = BIALicenseManager.Instance.WriteLicense(el);

                if (!validated)
                    MessageBox.Show(Translator.TranslateUI("LicensePage7", new LangContext[1]));
            }

            return validated;
        }

        /// <summary>
        /// Requires a chosen file path, then loads it as XML and takes the root license element. It
        /// then validates and writes that element, mirroring the last two stages of the key
        /// download with the same messages.
        /// </summary>
        protected bool ImportLicense()
        {
            bool importSuccessfulyValidated = true;

            // The path box is read-only, so it is empty unless a file was picked with the browse
            // button.
            if (this.txtImport.Text == "")
            {
                MessageBox.Show(Translator.TranslateUI("LicensePage8", new LangContext[1]));
                importSuccessfulyValidated = false;
            }

            // check license at local maschine - licensefile and given license match? decryptable? license validated
            if (importSuccessfulyValidated)
            {
                XmlDocument licenseXML = new XmlDocument();
                // With no resolver, the loader does not fetch external resources the file refers
                // to.
                licenseXML.XmlResolver = null;
                licenseXML.Load(this.txtImport.Text);
                XmlNode licenseNode = licenseXML.SelectSingleNode("/license");
                importSuccessfulyValidated = BIALicenseManager.Instance.ValidateLicense(licenseNode);

                if (!importSuccessfulyValidated)
                    MessageBox.Show(Translator.TranslateUI("LicensePage6", new LangContext[1]));
                else
                {
                    importSuccessfulyValidated = BIALicenseManager.Instance.WriteLicense(licenseNode);

                    if (!importSuccessfulyValidated)
                        MessageBox.Show(Translator.TranslateUI("LicensePage7", new LangContext[1]));
                }
            }

            return importSuccessfulyValidated;
        }

        /// <summary>
        /// Checks the trial fields in order: first name, last name, company, email, country, then
        /// email syntax. Only the first failure is shown, since each check runs only while all
        /// earlier ones passed; both name fields share one message.
        /// </summary>
        protected bool DownloadDemoLicense()
        {
            bool validated = true;

            new ErrorObject();

            if (this.txtDemoFirstName.Text == "")
            {
                MessageBox.Show(Translator.TranslateUI("LicensePage9", new LangContext[1]));
                validated = false;
            }

            if (validated && this.txtDemoLastName.Text == "")
            {
                MessageBox.Show(Translator.TranslateUI("LicensePage9", new LangContext[1]));
                validated = false;
            }

            if (validated && this.txtDemoCompany.Text == "")
            {
                MessageBox.Show(Translator.TranslateUI("LicensePage10", new LangContext[1]));
                validated = false;
            }

            if (validated && this.txtDemoEmail.Text == "")
            {
                MessageBox.Show(Translator.TranslateUI("LicensePage11", new LangContext[1]));
                validated = false;
            }

            if (validated && (comboboxDemoCountry.SelectedIndex == -1))
            {
                MessageBox.Show(Translator.TranslateUI("selectCountryRegion", new LangContext[1]));
                validated = false;
            }

            if (validated)
            {
                try
                {
                    // Constructing MailAddress throws on text it cannot parse as an address; the
                    // instance is discarded and only the exception matters.
                    new MailAddress(this.txtDemoEmail.Text);
                }
                catch
                {
                    MessageBox.Show(Translator.TranslateUI("LicensePage11", new LangContext[1]));
                    validated = false;
                }

            }

            if (validated)
            {
                // The country is passed as the combo box text, which is the entry's display name
                // rather than its ISO code. Success is the inverse of the result's Error flag.
                validated = !BIALicenseManager.Instance.DownloadDemoLicenseWithCountry(this.txtDemoFirstName.Text, this.txtDemoLastName.Text, this.txtDemoCompany.Text, this.txtDemoEmail.Text, comboboxDemoCountry.Text).Error;
            }
            return validated;
        }

        /// <summary>
        /// Runs the flow of the checked option under a wait cursor, which is restored in finally
        /// even if a flow throws. If no flow option is checked, validated stays true and the screen
        /// is simply refreshed.
        /// </summary>
        protected void ApplyClick(object sender, EventArgs e)
        {
            bool validated = true;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                if (validated)
                {
                    if (this.rbnKey.Checked)
                        validated = DownloadLicense();
                    else if (this.rbnImport.Checked)
                        validated = ImportLicense();
                    else if (this.rbnDemo.Checked)
                        validated = DownloadDemoLicense();
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            // Only success refreshes the screen; on failure the entered values stay for
            // correction.
            if (validated)
            {
                ValidateAndUpdateUI();

                // Once the stored licence is valid, all choices including keep and Apply are
                // hidden and the status label shows a confirmation, leaving only Close.
                if (BIALicenseManager.Instance.LicenseStatus == LicenseStatus.Valid)
                {
                    this.rbnKeep.Hide();
                    this.rbnKey.Hide();
                    this.txtKey.Hide();
                    this.rbnImport.Hide();
                    this.txtImport.Hide();
                    this.btnImport.Hide();
                    this.rbnDemo.Hide();
                    this.lblDemoFirstName.Hide();
                    this.txtDemoFirstName.Hide();
                    this.lblDemoLastName.Hide();
                    this.txtDemoLastName.Hide();
                    this.lblDemoCompany.Hide();
                    this.txtDemoCompany.Hide();
                    this.lblDemoEmail.Hide();
                    this.lblCountry.Hide();
                    this.comboboxDemoCountry.Hide();
                    this.txtDemoEmail.Hide();
                    this.btnApply.Hide();

                    this.lblStatus.Text = Translator.TranslateUI("LicensePage12", new LangContext[1]);
                }
            }
        }

        /// <summary>
        /// Fills the read-only path box only when the user confirms a file; cancelling leaves the
        /// previous path.
        /// </summary>
        protected void ImportClick(object sender, System.EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "License File (*.xml)|*.xml";
            if (ofd.ShowDialog() == DialogResult.OK)
                this.txtImport.Text = ofd.FileName;
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes the form when it is shown modally.
            this.DialogResult = DialogResult.OK;
        }
    }
}
