/*
 * Lets the user pick a SQL Server database, lists the companies read from it in a checked list,
 * and records the selection in the shared registries when the page is validated. The constructor
 * creates the connect control and the company controls and hooks the database-selected event.
 * InitializeUI lays them out below the connect control, and each database pick refills the list. A
 * separate checkbox switches between dynamic mode, where items show as Indeterminate and the list
 * is disabled, and choosing companies by hand.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Sockets;
using Accelerator.Registry;
namespace Accelerator.Pages
{
    public class GPCompanies : AcceleratorWizardInstallPage
    {        
        /// <summary>
        /// Connect control whose SelectedDatabase drives both the company list and the stored
        /// source database; its alignment properties position the other controls.
        /// </summary>
        Accelerator.Pages.PageControls.SQLServerDatabaseConnectControl pageControl;

        protected System.Windows.Forms.Label lblCompanies;
        protected System.Windows.Forms.CheckedListBox lstCompanies;
        protected System.Windows.Forms.CheckBox checkboxAllCompanies;
        public GPCompanies(MainForm Form, GraphFlow.Wizard Wizard) : base(Form, Wizard)
		{
            // Adding page controls

            // DatabaseConnect
            pageControl = new Accelerator.Pages.PageControls.SQLServerDatabaseConnectControl();
            // Subscribed in the constructor, so every database pick refills the list whether or
            // not InitializeUI has run yet.
            pageControl.OnDatabaseSelected += new Accelerator.Pages.PageControls.DatabaseSelectedDelegate(pageControl_OnDatabaseSelected);
            form.Controls.Add(pageControl);

            // Companies
            lstCompanies = new System.Windows.Forms.CheckedListBox();
            form.Controls.Add(lstCompanies);
            lblCompanies = new System.Windows.Forms.Label();
            form.Controls.Add(lblCompanies);
            checkboxAllCompanies = new CheckBox();
            form.Controls.Add(checkboxAllCompanies);
   
		}

        /// <summary>
        /// Inits the page ui.
        /// </summary>
        public override bool InitializeUI()
        {
            this.form.Font = Accelerator.Registry.UIRegistry.MainFont;
            pageControl.Location = contentBox.Location;
            pageControl.Width = contentBox.Width - 45;
            pageControl.InitializeUI();
            lblCompanies.Name = "lblCompaniesDynamicsGP";
            lblCompanies.Left = pageControl.LabelLeftAlignment;
            // Label and list share the same top, 20 pixels below the connect control, so they sit
            // side by side: the label in the label column, the list in the content column.
            lblCompanies.Top = pageControl.Bounds.Bottom + 20;
            lblCompanies.BackColor = Color.Transparent;
            lblCompanies.AutoSize = true;
            lblCompanies.Text = Translator.TranslateUI("generalCompaniesLabel");

            lstCompanies.Name = "lstCompaniesDynamicsGP";
            lstCompanies.Left = pageControl.ContentLeftAlignment;
            lstCompanies.Top = pageControl.Bounds.Bottom + 20;
            lstCompanies.Width = (pageControl.ContentRightAlignment - pageControl.ContentLeftAlignment);
            // Fills the content box down to a 40-pixel bottom margin: with contentBox Top 100 and
            // Height 300 and list Top 220, the height is 300 - 120 - 40 = 140.
            lstCompanies.Height = (contentBox.Height) - ((lstCompanies.Top - contentBox.Top)) - 40;
            lstCompanies.DisplayMember = "Name";
            lstCompanies.CheckOnClick = true;
            checkboxAllCompanies.Name = "checkboxAllCompanies";
            // This assignment comes before the CheckedChanged subscription below, so on first
            // initialization it does not run the handler.
            checkboxAllCompanies.Checked = true;
            checkboxAllCompanies.Size = new System.Drawing.Size(lstCompanies.Width, 17);
            checkboxAllCompanies.Left = pageControl.ContentLeftAlignment;
            // Placed directly under the list, inside the 40-pixel margin left by the list height.
            checkboxAllCompanies.Top = lstCompanies.Bounds.Bottom;
            checkboxAllCompanies.TextAlign = ContentAlignment.MiddleLeft;
            checkboxAllCompanies.Text = Translator.TranslateUI("dynamicallyChangingCompanies");
            checkboxAllCompanies.CheckedChanged += new System.EventHandler(this.checkboxAllCompanies_CheckedChanged);

            return base.InitializeUI();
        }

        private void pageControl_OnDatabaseSelected(string databaseName)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                lstCompanies.Items.Clear();

                // A database rejected by CheckDatabase leaves the list empty and shows an error
                // instead.
                if (GlobalsRegistry.Data.CheckDatabase(pageControl.SelectedDatabase))
                {
                    foreach (AcceleratorCompany c in GlobalsRegistry.Data.ReadCompanies(pageControl.SelectedDatabase))
                    {
                        // Items are added checked and then switched to Indeterminate, the state
                        // that marks dynamic mode.
                        int i = lstCompanies.Items.Add(c, true);
                        lstCompanies.SetItemCheckState(i, CheckState.Indeterminate);
                    }
                    lstCompanies.Enabled = false;
                    // If the box was already checked, CheckedChanged does not fire, which is why
                    // the loop and the Enabled line above set the dynamic state themselves; if it
                    // was unchecked, the handler runs and reapplies the same state.
                    checkboxAllCompanies.Checked = true;
                }
                else
                {
                    form.ShowErrorMessage(Translator.TranslateUI("notGPDBDynamicsGP"));
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the check or the read are shown as a message and not rethrown,
                // leaving the list as far as it was filled.
                form.ShowErrorMessage(ex.Message);
            }
            finally
            {
                // Restores the cursor on every path, including after an exception.
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Shows the page.
        /// </summary>
        public override bool Show()
        {
            // Controls
            pageControl.Visible = true;
            lblCompanies.Visible = true;
            lstCompanies.Visible = true;
            checkboxAllCompanies.Visible = true;
            return base.Show();
        }

        /// <summary>
        /// Hides the page.
        /// </summary>
        public override bool Hide()
        {
            // Controls
            pageControl.Visible = false;

            lblCompanies.Visible = false;
            lstCompanies.Visible = false;
            checkboxAllCompanies.Visible = false;
            return base.Hide();
        }

        /// <summary>
        /// Validates the page content.
        /// </summary>
        /// <returns>True - data valid, user can proceed, False - invalid data or logical error</returns>
        public override bool Validate()
        {
            // Store company selection
            Accelerator.Registry.CompanyRegistry.Instance.Companies.Clear();
            // CheckedItems includes Indeterminate items, so in dynamic mode every listed company
            // is stored.
            foreach (AcceleratorCompany c in lstCompanies.CheckedItems)
            {
                Accelerator.Registry.CompanyRegistry.Instance.Companies.Add(c);
            }
            Accelerator.Registry.CompanyRegistry.Instance.DynamicCompanies = checkboxAllCompanies.Checked;
            // The registries are written before any check runs, so they hold this page's selection
            // even when Validate returns false.
            GlobalsRegistry.Data.SourceSystemDatabase = pageControl.SelectedDatabase;

            bool isValid = base.Validate();
            if (isValid)
            {
                // Is at least one company selected?
                isValid = lstCompanies.CheckedItems.Count > 0;
                if (!isValid)
                    form.ShowErrorMessage(Translator.TranslateUI("companyMissingGeneral"));
            }
            // ValidateControl is reached only when the earlier checks pass, because &&
            // short-circuits.
            return (isValid && pageControl.ValidateControl());
        }
        private void checkboxAllCompanies_CheckedChanged(object sender, System.EventArgs e)
        {
            // Checked: every item goes Indeterminate and the list is disabled. Unchecked: every
            // item becomes Checked and editable, so the user starts from a full selection and
            // unticks.
            if (checkboxAllCompanies.Checked)
            {
                for (int i = 0; i < lstCompanies.Items.Count; i++)
                    lstCompanies.SetItemCheckState(i, CheckState.Indeterminate);
                lstCompanies.Enabled = false;
            }
            else
            {
                for (int i = 0; i < lstCompanies.Items.Count; i++)
                    lstCompanies.SetItemCheckState(i, CheckState.Checked);
                lstCompanies.Enabled = true;
            }
        }
    }
}
