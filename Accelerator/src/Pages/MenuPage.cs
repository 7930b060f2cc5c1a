/*
 * Builds the main menu page: a LinkMenu whose set of links depends on demo mode and the version
 * name, positioned and initialised in InitializeUI. Each time the page is shown it calls ResetPage
 * on every wizard page. It also disables the accelerator link once the accelerator is registered
 * as installed.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Accelerator.GraphFlow;
using Accelerator.Registry;
using MELMETIX.Corelib;

namespace Accelerator.Pages
{
    class MenuPage : AcceleratorWizardPage
    {
        #region Links
        protected LinkMenu linkMenu;
        private MenuItemPrepare menuItemPrepare;
        private MenuItemWatchTutorial menuItemWatchTutorial;
        private MenuItemDocumentation menuItemDocumentation;
        private MenuItemInstallSuite menuItemInstallSuite;
        private MenuItemRequirements menuItemRequirements;
        private MenuItemInstall menuItemInstall;
        private MenuItemAccelerator menuItemAccelerator;
        private MenuItemInstallNet menuItemInstallNet;
        #endregion

        public MenuPage(MainForm Form, Wizard Wizard) : base(Form, Wizard, ImageRegistry.Instance.ImgLargeBackground)
        {
           
            #region Links
            linkMenu = new LinkMenu(this.form, true);
            this.menuItemPrepare = new MenuItemPrepare();

            this.menuItemWatchTutorial = new MenuItemWatchTutorial(this);
            this.menuItemDocumentation = new MenuItemDocumentation(this);
            this.menuItemInstallSuite = new MenuItemInstallSuite(this);
            this.menuItemRequirements = new MenuItemRequirements(this);
            this.menuItemInstall = new MenuItemInstall();
            this.menuItemAccelerator = new MenuItemAccelerator(this);
            this.menuItemInstallNet = new MenuItemInstallNet(this);
            this.linkMenu.Add(this.menuItemPrepare);

            // Determine if we should add some outher links
            if (GlobalsRegistry.DemoMode == false || GlobalsRegistry.VersionName.StartsWith("melrivikdemo", true, CultureInfo.InvariantCulture))
            {
                this.linkMenu.Add(this.menuItemWatchTutorial);
            }

            if (GlobalsRegistry.DemoMode == false)
            {
                this.linkMenu.Add(this.menuItemDocumentation);
            }

            // These five links are added in every mode after the conditional ones, so their
            // relative order never changes.
            this.linkMenu.Add(this.menuItemInstallSuite);
            this.linkMenu.Add(this.menuItemInstallNet);
            this.linkMenu.Add(this.menuItemRequirements);
            this.linkMenu.Add(this.menuItemInstall);
            this.linkMenu.Add(this.menuItemAccelerator);

            #endregion
            
        }

        public override bool InitializeUI()
        {
            this.form.Font = UIRegistry.MainFont;

            #region Links
            // Every item is initialised, including the tutorial and documentation items when they
            // were not added to the menu.
            this.menuItemPrepare.InitUI();
            this.menuItemWatchTutorial.InitUI();
            this.menuItemDocumentation.InitUI();
            this.menuItemInstallSuite.InitUI();
            this.menuItemRequirements.InitUI();
            this.menuItemInstall.InitUI();
            this.menuItemAccelerator.InitUI();
            this.menuItemInstallNet.InitUI();
            this.linkMenu.Left = 70;
            this.linkMenu.Top = 210;
            this.linkMenu.VisualizerLeft = 398;
            this.linkMenu.VisualizerTop = 260;
            #endregion
            return base.InitializeUI();
        }

        public override bool Show()
        {
            #region Links
            this.linkMenu.Show();
            #endregion

            // Runs on every Show, before base.Show, so each page's ResetPage is called whenever
            // the user returns to the menu.
            foreach (MELMETIX.Corelib.WizardPage page in wizard.Pages)
            {
                page.ResetPage();
            }

            // Re-evaluated on each Show, so the link follows the current AlreadyInstalled value
            // rather than the one at construction.
            this.menuItemAccelerator.Enabled = !AcceleratorRegistry.Instance.AlreadyInstalled;
            return base.Show();
        }

        public override bool Hide()
        {
            #region Links
            this.linkMenu.Hide();
            #endregion
            return base.Hide();
        }
    }
}
