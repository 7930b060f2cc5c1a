/*
 * Wizard page that combines a SQLServerDatabaseConnectControl with a checked company list. When
 * the control raises OnDatabaseSelected, the handler checks the selected database and lists all
 * its companies pre-checked. Validate copies the checked companies into the shared CompanyRegistry
 * before calling the base validation. It then requires at least one checked company and finally
 * the control's own ValidateControl.
 */
using System.Windows.Forms;
using Accelerator.GraphFlow;
using Accelerator.Registry;

namespace Accelerator.Pages
{
    public class SLCompanies : AcceleratorWizardInstallPage
    {
        private PageControls.SQLServerDatabaseConnectControl pageControl;

        protected Label lblCompanies;
        protected CheckedListBox lstCompanies;

        public SLCompanies(MainForm Form, Wizard Wizard)
            : base(Form, Wizard)
        {
            pageControl = new Accelerator.Pages.PageControls.SQLServerDatabaseConnectControl();

            pageControl.OnDatabaseSelected += new PageControls.DatabaseSelectedDelegate(pageControl_OnDatabaseSelected);

            form.Controls.Add(pageControl);

            lstCompanies = new CheckedListBox();
            form.Controls.Add(lstCompanies);

            lblCompanies = new Label();
            form.Controls.Add(lblCompanies);
        }

        public override bool InitializeUI()
        {
            pageControl.Location = contentBox.Location;

            pageControl.Width = contentBox.Width - 45;

            // The control lays itself out first, because the company label and list below are
            // positioned from its Bounds and alignment properties.
            pageControl.InitializeUI();

            lblCompanies.Name = "lblCompaniesDynamicsSL";

            lblCompanies.Left = pageControl.LabelLeftAlignment;

            lblCompanies.Top = pageControl.Bounds.Bottom + 20;

            lblCompanies.BackColor = System.Drawing.Color.Transparent;

            lblCompanies.AutoSize = true;

            lblCompanies.Text = Translator.TranslateUI("generalCompaniesLabel");

            lstCompanies.Name = "lstCompaniesDynamicsSL";

            lstCompanies.Left = pageControl.ContentLeftAlignment;

            lstCompanies.Top = pageControl.Bounds.Bottom + 20;

            lstCompanies.Width = pageControl.ContentRightAlignment - pageControl.ContentLeftAlignment;

            // Fills contentBox below the list's Top, less 40. With contentBox.Top 50, Height 400
            // and list Top 250, Height is 400 - 200 - 40 = 160.
            lstCompanies.Height = contentBox.Height - (lstCompanies.Top - contentBox.Top) - 40;

            lstCompanies.DisplayMember = "Name";

            lstCompanies.CheckOnClick = true;

            return base.InitializeUI();
        }

        /// <summary>
        /// Reads the database from pageControl.SelectedDatabase. The list is cleared first, so an
        /// invalid database or any exception leaves it empty and shows a message. The cursor is
        /// restored either way.
        /// </summary>
        private void pageControl_OnDatabaseSelected(string databaseName)
        {
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                lstCompanies.Items.Clear();

                if (GlobalsRegistry.Data.CheckDatabase(pageControl.SelectedDatabase))
                {
                    foreach (AcceleratorCompany company in GlobalsRegistry.Data.ReadCompanies(pageControl.SelectedDatabase))
                    {
                        lstCompanies.Items.Add(company, true);
                    }
                }
                else
                {
                    form.ShowErrorMessage(Translator.TranslateUI("notSLDBDynamicsSL"));
                }
            }
            catch (System.Exception ex)
            {
                form.ShowErrorMessage(ex.Message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        public override bool Show()
        {
            pageControl.Visible = true;
            lblCompanies.Visible = true;
            lstCompanies.Visible = true;

            return base.Show();
        }

        public override bool Hide()
        {
            pageControl.Visible = false;
            lblCompanies.Visible = false;
            lstCompanies.Visible = false;

            return base.Hide();
        }

        public override bool Validate()
        {
            // The registry is replaced with the checked companies on every call, even when
            // validation then fails. After each call it holds exactly the checked items.
            CompanyRegistry.Instance.Companies.Clear();

            foreach (AcceleratorCompany company in lstCompanies.CheckedItems)
            {
                CompanyRegistry.Instance.Companies.Add(company);
            }

            bool validateResult = base.Validate();

            if (validateResult)
            {
                // Having zero checked companies fails validation here.
                validateResult = (lstCompanies.CheckedItems.Count > 0);

                if (validateResult == false)
                    form.ShowErrorMessage(Translator.TranslateUI("companyMissingGeneral"));
            }

            // The && short-circuits, so ValidateControl runs only when the earlier checks passed.
            return validateResult && pageControl.ValidateControl();
        }
    }
}
