/*
 * Company entry for sources whose companies are separate SQL Server databases that the source
 * itself does not list: the user names a company, picks its database and adds it to the list.
 * A database is accepted only when the product's data class recognises it. ValidateControl puts
 * the listed companies into CompanyRegistry, because the pages that host this control store
 * nothing themselves.
 */
using System;
using System.Windows.Forms;
using Accelerator.Registry;

namespace Accelerator.Pages.PageControls
{
    public partial class ManualCompanyControl : BaseControl
    {
        public ManualCompanyControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rows are chained: each control's Top is taken from the Bottom of the row above, starting
        /// with databaseControl at the origin, so these steps must keep this order.
        /// </summary>
        public override void InitializeControl()
        {
            this.Font = UIRegistry.MainFont;

            databaseControl.Location = new System.Drawing.Point(0, 0);
            databaseControl.Width = this.Width;
            databaseControl.InitializeUI();

            companyNameLabel.Text = Translator.TranslateUI("generalCompanyLabel", default(LangContext));
            companyNameLabel.Left = databaseControl.LabelLeftAlignment;
            // The label sits 3 px below its text box's top, as companiesLabel does against the
            // list box (20 against 17).
            companyNameLabel.Top = databaseControl.Bottom + 13;
            companyNameTextBox.Left = databaseControl.ContentLeftAlignment;
            companyNameTextBox.Top = databaseControl.Bottom + 10;

            addButton.Text = Translator.TranslateUI("BtnDynamicsNAVAddCompany", default(LangContext));
            addButton.Left = companyNameTextBox.Right + 10;
            addButton.Top = companyNameTextBox.Top - 1;

            companiesLabel.Text = Translator.TranslateUI("generalCompaniesLabel", default(LangContext));
            companiesLabel.Left = databaseControl.LabelLeftAlignment;
            companiesLabel.Top = companyNameTextBox.Bottom + 20;
            companiesListBox.Left = databaseControl.ContentLeftAlignment;
            companiesListBox.Top = companyNameTextBox.Bottom + 17;
            companiesListBox.Width = databaseControl.ContentRightAlignment - databaseControl.ContentLeftAlignment;
            // The list fills the remaining height, less 40 px for the remove button at Bottom + 5.
            // Example: Height 300 and Top 150 give 110; Height 200 and Top 180 would give -20, so
            // the floor of 40 applies.
            companiesListBox.Height = Math.Max(40, this.Height - companiesListBox.Top - 40);

            removeButton.Text = Translator.TranslateUI("BtnDynamicsNAVRemoveCompany", default(LangContext));
            removeButton.Left = companiesListBox.Right - removeButton.Width;
            removeButton.Top = companiesListBox.Bottom + 5;
        }

        /// <summary>
        /// Clears only the on-screen state; CompanyRegistry keeps its companies until
        /// ValidateControl runs again.
        /// </summary>
        public void Reset()
        {
            databaseControl.Reset();
            companyNameTextBox.Text = "";
            companiesListBox.Items.Clear();
        }

        /// <summary>
        /// Rejects an empty list without touching CompanyRegistry; otherwise the registry's
        /// companies are replaced wholesale by the listed ones in list order. The registry is
        /// already overwritten before base validation runs, so a false result from the base still
        /// leaves it changed.
        /// </summary>
        public override bool ValidateControl()
        {
            if (companiesListBox.Items.Count == 0)
            {
                ShowError(Translator.TranslateUI("companyMissingGeneral", default(LangContext)));
                return false;
            }

            CompanyRegistry.Instance.Companies.Clear();
            foreach (AcceleratorCompany company in companiesListBox.Items)
            {
                CompanyRegistry.Instance.Companies.Add(company);
            }
            return base.ValidateControl();
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            // A whitespace-only entry counts as empty, and the stored name carries no surrounding
            // spaces.
            string name = companyNameTextBox.Text.Trim();
            if (name == "")
            {
                ShowError(Translator.TranslateUI("noCompanyProvided", default(LangContext)));
                return;
            }
            // Names clash regardless of case and culture, so "Sales" blocks "SALES". Only names
            // are compared, so one database can be listed under two names.
            foreach (AcceleratorCompany listed in companiesListBox.Items)
            {
                if (listed.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    ShowError(Translator.TranslateUI("companyHasAlreadyBeenAdded", default(LangContext)) + ": " + name);
                    return;
                }
            }
            // The database control shows its own message for the first missing field, so this just
            // returns.
            if (!databaseControl.ValidateControl())
            {
                return;
            }

            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // SelectedDatabase is built from the current connection fields and cached until
                // one of them changes.
                ErpSqlServerDatabase database = databaseControl.SelectedDatabase;
                if (!GlobalsRegistry.Data.CheckDatabase(database))
                {
                    ShowError(Translator.TranslateUI("sourceDatabaseNotValid", default(LangContext)) + ": " + database.DatabaseName);
                    return;
                }

                AcceleratorCompany company = new AcceleratorCompany(database);
                // The Id is the list count before adding, so the first company gets 0; removals do
                // not renumber the rest.
                company.Id = companiesListBox.Items.Count;
                company.Name = name;
                company.DatabaseName = database.DatabaseName;
                companiesListBox.Items.Add(company);
                // The name box is emptied only on success, so after an error the user can correct
                // the entry.
                companyNameTextBox.Text = "";
            }
            finally
            {
                // Runs on the early return after a failed CheckDatabase as well, so the wait
                // cursor never stays.
                Cursor.Current = Cursors.Default;
            }
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            // With nothing selected the click does nothing.
            if (companiesListBox.SelectedItem != null)
            {
                companiesListBox.Items.Remove(companiesListBox.SelectedItem);
            }
        }

        /// <summary>
        /// Every error here appears as a modal box under the translated "error" caption.
        /// </summary>
        private void ShowError(string message)
        {
            MessageBox.Show(message, Translator.TranslateUI("error", default(LangContext)), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
