/*
 * Hosts the advanced settings pages, one TabPage per IAdvancedPage control, each control filling
 * its tab. The controls read the product and platform, which exist only after the source pages,
 * so the tabs are built in InitializeUI when the advanced page is shown, and built again only when
 * the product or platform has changed since. New tabs get InitializeUI (which needs the tab as
 * parent) and then InitializeData; the summary tab comes last so that it sees the messages of all
 * others. Every tab has its own Name, which the controls use as their message key.
 * The save button stores the settings of all tabs and then saves them as a project file that the
 * start page can load again.
 */
using System.Windows.Forms;
using Accelerator.Registry;

namespace Accelerator.Pages.Advanced
{
    public partial class AdvancedTabControl : UserControl
    {
        /// <summary>
        /// Product, generation, version and platform the current tabs were built for; empty before
        /// the first build.
        /// </summary>
        private string builtFor = "";

        public AdvancedTabControl()
        {
            InitializeComponent();
        }

        public TabControl.TabPageCollection Tabs
        {
            get { return advancedTabControl.TabPages; }
        }

        public void InitializeUI()
        {
            this.Font = UIRegistry.MainFont;

            saveProjectButton.Text = Translator.TranslateUI("projectSaveButton", default(LangContext));

            string current = GlobalsRegistry.Product.Id + "|" + GlobalsRegistry.Product.Generation + "|" + GlobalsRegistry.VersionName + "|" + AcceleratorRegistry.Instance.PlatformName;
            if (current != builtFor)
            {
                builtFor = current;
                BuildTabs();
            }
        }

        /// <summary>
        /// Reloads the tab of the analytical (generic) dimensions, whose content depends on the
        /// cubes; there is none for products without generic dimensions.
        /// </summary>
        public void RefreshAnalyticalDimensionsPage()
        {
            foreach (TabPage page in Tabs)
            {
                foreach (Control ctrl in page.Controls)
                {
                    if (ctrl is AdvancedGenericDimensionsControl || ctrl is AdvancedGenericDimensionsControlAX)
                    {
                        ((IAdvancedPage)ctrl).InitializeData();
                        ((IAdvancedPage)ctrl).InitializeUI();
                    }
                }
            }
        }

        private void BuildTabs()
        {
            advancedTabControl.SuspendLayout();
            while (Tabs.Count > 0)
            {
                TabPage old = Tabs[0];
                Tabs.RemoveAt(0);
                old.Dispose();
            }

            if (AcceleratorRegistry.Instance.PlatformName == "InMemory")
            {
                AddTab(new AdvancedInMemoryControl());
            }
            else
            {
                AddTab(new AdvancedDatabaseControl());
            }
            AddTab(new DataSourcesExtensionControl());
            AddTab(new DimensionExtensionControl());
            AddTab(new AdvancedMeasuresControl());
            AddTab(new AdvancedTimeControl());
            if (GlobalsRegistry.Product.Id == "dynamicsnav")
            {
                AddTab(new AdvancedGenericDimensionsControl());
            }
            else if (GlobalsRegistry.Product.Id == "dynamicsax" && GlobalsRegistry.Product.Generation > 1)
            {
                AddTab(new AdvancedGenericDimensionsControlAX());
            }
            if (GlobalsRegistry.VersionName.StartsWith("lsbi", true, System.Globalization.CultureInfo.InvariantCulture))
            {
                AddTab(new LSBIVariantDimensionsControl());
            }
            if (GlobalsRegistry.VersionName.StartsWith("biacdk", true, System.Globalization.CultureInfo.InvariantCulture))
            {
                AddTab(new CDKAdvancedOrganizationControl());
                AddTab(new CDKAdvancedExcelControl());
            }
            AddTab(new MelmetixAdvancedControl());
            AddTab(new AdvancedSummaryControl());
            advancedTabControl.ResumeLayout();

            foreach (TabPage page in Tabs)
            {
                IAdvancedPage advancedPage = (IAdvancedPage)page.Controls[0];
                advancedPage.InitializeUI();
                advancedPage.InitializeData();
            }
        }

        /// <summary>
        /// Every tab writes its values back first (and may refuse); the project is then saved with
        /// the solution-specific part when the user keeps that option.
        /// </summary>
        private void saveProjectButton_Click(object sender, System.EventArgs e)
        {
            foreach (TabPage page in Tabs)
            {
                if (!((IAdvancedPage)page.Controls[0]).ValidatePage())
                {
                    advancedTabControl.SelectedTab = page;
                    return;
                }
            }

            string fileName = GlobalsRegistry.Instance.ProjectFileToLoad != null ? GlobalsRegistry.Instance.ProjectFileToLoad.FullName : null;
            Accelerator.Pages.UIForms.SaveProjectDialog dialog = new Accelerator.Pages.UIForms.SaveProjectDialog(fileName, Accelerator.Pages.UIForms.ProjectSaveOptions.Specific);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                Accelerator.Utilities.BIAProject.Instance.Save(dialog.FileName, "2.0", dialog.SaveOptions == Accelerator.Pages.UIForms.ProjectSaveOptions.Specific);
            }
            dialog.Close();
            dialog.Dispose();
        }

        private void AddTab(Control control)
        {
            TabPage page = new TabPage();
            page.Name = "advTab" + control.GetType().Name;
            page.BackColor = System.Drawing.Color.White;
            control.Dock = DockStyle.Fill;
            page.Controls.Add(control);
            Tabs.Add(page);
        }
    }
}
