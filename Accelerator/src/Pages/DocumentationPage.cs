/*
 * Builds the wizard's documentation menu page. It holds a LinkMenu with fixed documentation links,
 * one link per configured product, and a back link last. The constructor creates and orders every
 * item, and the product items receive their caption and folder there. InitializeUI later positions
 * the menu and initialises the fixed items. Show and Hide toggle the menu together with the base
 * page.
 */
using System.IO;
using System.Windows.Forms;
using Accelerator.Registry;
using MELMETIX.SSIS.CustomTasks.CoreDynamics365BC;
using MELMETIX.SSIS.CustomTasks.CoreDynamics365FO;

namespace Accelerator.Pages
{
    class DocumentationPage : AcceleratorWizardPage
    {
        #region Links
        protected LinkMenu linkMenu;
        private MenuItemDocDocumentation menuItemDocumentation;
        private MenuItemDocGeneral menuItemDocGeneral;
        private MenuItemDocAnalyticalScope menuItemAnalyticalScope;
        private MenuItemDocBack back;
        #endregion

        #region Construction

        public DocumentationPage(MainForm Form, GraphFlow.Wizard Wizard)
            : base(Form, Wizard, ImageRegistry.Instance.ImgLargeBackground)
        {
            #region Links
            linkMenu = new LinkMenu(this.form, true);
            this.menuItemDocumentation = new MenuItemDocDocumentation();
            this.menuItemDocGeneral = new MenuItemDocGeneral(this);
            this.menuItemAnalyticalScope = new MenuItemDocAnalyticalScope();
            this.back = new MenuItemDocBack(this);
            this.linkMenu.Add(this.menuItemDocumentation);
            this.linkMenu.Add(this.menuItemDocGeneral);
            this.linkMenu.Add(this.menuItemAnalyticalScope);
            // Each product in GlobalsRegistry.Products adds one item between the analytical scope
            // link and the back link, so the menu grows with the product list. An empty list
            // leaves only the fixed links.
            foreach (AccProduct accProduct in GlobalsRegistry.Products)
            {
                var item = new MenuItemDocAnalyticalScopeFile(this);
                item.SetText(accProduct.DisplayName);
                // The folder becomes <exe path>\Versions\<Folder>\<SubFolder>; Folder "A" and
                // SubFolder "B" give <exe path>\Versions\A\B.
                string source = Path.Combine(GlobalsRegistry.Instance.GetExePath(), "Versions", accProduct.Folder);
                source = Path.Combine(source, accProduct.SubFolder);


                item.InitUI(accProduct.DisplayName, source);
                this.linkMenu.Add(item);
            }
            // Added after the loop so the back link always sits last, below every product item.
            this.linkMenu.Add(this.back);
            #endregion
        }

        #endregion
        #region base implementation
        
        public override bool InitializeUI()
        {
            this.form.Font = UIRegistry.MainFont;
            #region Links
            this.linkMenu.Left = 70;
            this.linkMenu.Top = 220;
            this.linkMenu.VisualizerLeft = 350;
            this.linkMenu.VisualizerTop = 230;
            // Product items were already initialised in the constructor through their own InitUI
            // overload with caption and folder, so only the fixed items are initialised here.
            this.menuItemDocGeneral.InitUI();
            this.menuItemDocumentation.InitUI();
            this.menuItemAnalyticalScope.InitUI();
            this.back.InitUI();
            #endregion
            return base.InitializeUI();
        }

        public override bool Show()
        {
            #region Links
            this.linkMenu.Show();
            #endregion
            return base.Show();
        }

        public override bool Hide()
        {
            #region Links
            this.linkMenu.Hide();
            #endregion
            return base.Hide();
        }
        #endregion
    }
}
