/*
 * Signs the user in to Google Analytics through a modal connect form and shows the returned
 * accounts as parent nodes with their profiles as checkable children. GetCompanies turns the
 * checked profiles into AcceleratorCompany objects that share one ErpGoogleAnalyticsDatabase built
 * on the sign-in connection. The start date, days per extraction and batch size are read straight
 * from the picker and text boxes. Only ValidateControl checks the numeric text, so it should pass
 * before the getters run. Reset clears both the tree and the shared CompanyRegistry company list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using MELMETIX.SSIS.CustomTasks.CommonGoogleAnalytics;
using Accelerator.ERP_Database.Specific;
using Accelerator.Registry;
using Accelerator.Pages.UIForms;




namespace Accelerator.Pages.PageControls
{
    public partial class GoogleAnalyticsProfilesControl : UserControl
    {
        private class ComboboxItem
        {
            public String Name { get; set; }
            public String Value { get; set; }
        }

        private class ComboboxItemObj
        {
            public String Name { get; set; }
            public object DataValue { get; set; }
        }

        private AcceleratorData acceleratorData;
        /// <summary>
        /// Accounts from the last successful sign-in; empty until then, and kept when the connect
        /// form is cancelled.
        /// </summary>
        List<Account> googleAccounts = new List<Account>();
        /// <summary>
        /// Null until a sign-in succeeds; GetCompanies passes it to the database as it stands.
        /// </summary>
        MELMETIX.SSIS.CustomTasks.CommonGoogleAnalytics.OauthConnection googleConnection;


        /// <summary>
        /// The start date defaults to the first day of the month six months back, so on the 17th
        /// the picker shows the 1st of the month half a year earlier. Reset then empties the shared
        /// company registry as soon as the control is built.
        /// </summary>
        public GoogleAnalyticsProfilesControl(AcceleratorData acceleratorData, string installMode)
        {
            InitializeComponent();
            this.acceleratorData = acceleratorData;

            DateTime lastMonth = DateTime.Today.AddMonths(-6);
            this.startDatePicker.Value = new DateTime(lastMonth.Year, lastMonth.Month, 1);

            this.Reset();
        }

        private void GoogleAnalyticsProfilesControl_Load(object sender, EventArgs e)
        {
        }

        public void InitializeControl()
        {
            this.Font = UIRegistry.MainFont;
            loginButton.Text = Translator.TranslateUI("googleSignInButton", default(LangContext));
            profilesLabel.Text = Translator.TranslateUI("googleProfilesLabel", default(LangContext));
            startDateLabel.Text = Translator.TranslateUI("googleStartDateLabel", default(LangContext));
            daysIncrementLabel.Text = Translator.TranslateUI("googleDaysIncrement", default(LangContext));
            batchSizeLabel.Text = Translator.TranslateUI("googleBatchSize", default(LangContext));
        }

        private void loginButton_Click(object sender, EventArgs e)
        {
            Accelerator.Pages.UIForms.GoogleAnalyticsConnectForm form = new GoogleAnalyticsConnectForm();
            if (form.ShowDialog() == DialogResult.OK)
            {
                googleAccounts = form.googleAccounts;
                googleConnection = form.googleConnection;
            }
            form.Close();
            form.Dispose();

            // Reset and PopulateTreeView run even when the form is cancelled, so the tree is
            // rebuilt from the accounts already held and any checks are lost. Reset must come
            // first because PopulateTreeView only appends nodes.
            Reset();
            PopulateTreeView();
        }

        /// <summary>
        /// Only second-level nodes are read, so an account node's check adds nothing on its own.
        /// Each checked profile becomes a company named like its tree text: profile "Main" under
        /// property "Shop" gives "Main (Shop)".
        /// </summary>
        public List<AcceleratorCompany> GetCompanies()
        {
            ErpGoogleAnalyticsDatabase database = new ErpGoogleAnalyticsDatabase(googleConnection);

            List<AcceleratorCompany> companies = new List<AcceleratorCompany> { };

            //collect the checked profiles
            foreach (TreeNode node in this.profilesTreeView.Nodes)
                foreach (TreeNode child in node.Nodes)
                    if (child.Checked)
                    {
                        AcceleratorCompany company = new AcceleratorCompany(database);
                        Profile profile = (MELMETIX.SSIS.CustomTasks.CommonGoogleAnalytics.Profile)child.Tag;
                        Account account = (Account)child.Parent.Tag;
                        company.Id = Convert.ToInt32(profile.id);
                        company.Name = profile.name + " (" + profile.webPropertyName + ")";
                        company.GoogleAccountId = account.id;
                        company.GoogleAccountName = account.name;
                        company.GoogleQuotaUser = account.username;
                        companies.Add(company);
                    }

            return companies;
        }

        public DateTime GetStartDate()
        {
            return this.startDatePicker.Value;
        }

        public int GetDailyIncrement()
        {
            // Convert.ToInt32 throws on non-numeric text; the range is checked only in
            // ValidateControl.
            return Convert.ToInt32(daysIncrementTextBox.Text);
        }
        public int GetBatchSize()
        {
            return Convert.ToInt32(batchSizeTextBox.Text);
        }

        /// <summary>
        /// Clears the singleton CompanyRegistry company list as well as the tree. The tree stays
        /// disabled until PopulateTreeView enables it.
        /// </summary>
        public void Reset()
        {
            CompanyRegistry.Instance.Companies.Clear();

            this.profilesTreeView.Nodes.Clear();
            this.profilesTreeView.Enabled = false;
        }

        /// <summary>
        /// The checks run in order: a checked profile, days from 1 to 30, then batch size from 2000
        /// to 10000, all inclusive. A later check runs only while the input is still valid, so only
        /// the first failure's message is shown. For example, days "45" reports the increment error
        /// and the batch size is never read. Non-numeric text is caught and reported like an
        /// out-of-range value.
        /// </summary>
        public bool ValidateControl()
        {
            String result = Translator.TranslateUI("googleNoProfilesSelected", default(LangContext));
            bool isValid = false;

            //see if any profiles are selected - they are Tags on child nodes
            foreach (TreeNode node in this.profilesTreeView.Nodes)
            {
                foreach (TreeNode child in node.Nodes)
                    if ((child.Tag is Profile) && (child.Checked))
                    {
                        isValid = true;
                        // This break leaves only the inner loop; the check below ends the outer
                        // one.
                        break;
                    }
                if (isValid)
                    break;
            }

            //validate Increment - days to extract at a time - must be between 1 to 30
            if (isValid)
            {
                try
                {
                    int days = Convert.ToInt32(daysIncrementTextBox.Text);
                    if (days < 1 || days > 30)
                    {
                        isValid = false;
                        result = Translator.TranslateUI("googleErrorDailyIncrement0through30", default(LangContext));
                    }
                }
                catch (Exception)
                {
                    isValid = false;
                    result = Translator.TranslateUI("googleErrorDailyIncrement0through30", default(LangContext));
                }
            }

            //validate Batch Size - how many rows to save per batch - must be between 2000 and 10000
            if (isValid)
            {
                try
                {
                    int batchSize = Convert.ToInt32(batchSizeTextBox.Text);
                    if (batchSize < 2000 || batchSize > 10000)
                    {
                        isValid = false;
                        result = Translator.TranslateUI("googleErrorBatchSize2000through10000", default(LangContext));
                    }
                }
                catch (Exception)
                {
                    isValid = false;
                    result = Translator.TranslateUI("googleErrorBatchSize2000through10000", default(LangContext));
                }
            }

            if (!isValid)
            {
                MessageBox.Show(result);
            }

            return isValid;
        }

        /// <summary>
        /// Tags each account node with its Account and each child with its Profile, which
        /// GetCompanies and ValidateControl read back through Tag. Always returns true.
        /// </summary>
        private bool PopulateTreeView()
        {
            bool success = true;

            //enable the accounts treeView
            this.profilesTreeView.Enabled = true;

            //populate the rows
            foreach (Account account in googleAccounts)
            {
                System.Windows.Forms.TreeNode node = new TreeNode(account.name);
                node.Tag = account;

                foreach (Profile profile in account.profiles)
                {
                    //node name has to be unique
                    System.Windows.Forms.TreeNode childNode = new TreeNode(profile.name + " (" + profile.webPropertyName + ")");
                    childNode.Tag = profile;
                    node.Nodes.Add(childNode);
                }

                this.profilesTreeView.Nodes.Add(node);
            }

            //expand all nodes and scroll to the first
            if (this.profilesTreeView.Nodes.Count > 0)
            {
                this.profilesTreeView.ExpandAll();
                this.profilesTreeView.Nodes[0].EnsureVisible();
            }

            return success;
        }

        private void profilesTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Copies an account's check state to its profiles. Each child assignment raises
            // AfterCheck for that child, which has no children, so it stops there. Unchecking one
            // profile leaves its account checked.
            TreeNode node = e.Node;
            foreach (TreeNode child in node.Nodes)
                child.Checked = node.Checked;
        }
    }
}
