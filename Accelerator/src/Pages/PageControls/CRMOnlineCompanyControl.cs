/*
 * Company choice for the CRM cloud sources: the user gives the service address and the account,
 * connects, and ticks the organizations to include. The mode ("Normal" or "Office365") selects
 * the discovery service the database class talks to. The control is built when the page graph is
 * loaded, before a product and its data class exist, so the data class is looked up only when the
 * user connects.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Accelerator.ERP_Database.Specific;
using Accelerator.Registry;

namespace Accelerator.Pages.PageControls
{
    public partial class CRMOnlineCompanyControl : BaseControl
    {
        private AcceleratorData data;
        private string mode;

        public CRMOnlineCompanyControl(AcceleratorData data, string mode)
        {
            InitializeComponent();
            this.data = data;
            this.mode = mode;
        }

        public override void InitializeControl()
        {
            this.Font = UIRegistry.MainFont;

            serverLabel.Text = Translator.TranslateUI("generalServerLabel", default(LangContext));
            userNameLabel.Text = Translator.TranslateUI("generalUsernameLabel", default(LangContext));
            passwordLabel.Text = Translator.TranslateUI("generalPasswordLabel", default(LangContext));
            connectButton.Text = Translator.TranslateUI("btnConnect", default(LangContext));
            companiesLabel.Text = Translator.TranslateUI("generalCompaniesLabel", default(LangContext));

            companiesListBox.Width = this.Width - companiesListBox.Left;
            companiesListBox.Height = Math.Max(40, this.Height - companiesListBox.Top - 20);
        }

        public void Reset()
        {
            serverTextBox.Text = "";
            userNameTextBox.Text = "";
            passwordTextBox.Text = "";
            companiesListBox.Items.Clear();
        }

        public override bool ValidateControl()
        {
            if (companiesListBox.CheckedItems.Count == 0)
            {
                MessageBox.Show(Translator.TranslateUI("companyMissingGeneral", default(LangContext)), Translator.TranslateUI("error", default(LangContext)), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return base.ValidateControl();
        }

        public List<AcceleratorCompany> GetCompanies()
        {
            List<AcceleratorCompany> companies = new List<AcceleratorCompany>();
            foreach (AcceleratorCompany company in companiesListBox.CheckedItems)
            {
                companies.Add(company);
            }
            return companies;
        }

        /// <summary>
        /// Adds the checked companies that the company registry does not hold yet.
        /// </summary>
        public void AddCompaniesToRegistry()
        {
            foreach (AcceleratorCompany company in GetCompanies())
            {
                if (!CompanyRegistry.Instance.Companies.Contains(company))
                    CompanyRegistry.Instance.Companies.Add(company);
            }
        }

        private void connectButton_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            companiesListBox.Items.Clear();
            try
            {
                ErpCrmCloudDatabase database = new ErpCrmCloudDatabase(serverTextBox.Text.Trim(), userNameTextBox.Text, passwordTextBox.Text, null, mode);
                AcceleratorData sourceData = data != null ? data : GlobalsRegistry.Data;
                foreach (AcceleratorCompany company in sourceData.ReadCompanies(database))
                {
                    companiesListBox.Items.Add(company, true);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Translator.TranslateUI("UnableToConnectToCloud", default(LangContext)) + "\n\n" + ex.Message, Translator.TranslateUI("error", default(LangContext)), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }
    }
}
