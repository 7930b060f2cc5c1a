/*
 * Loads the wizard's page graph for several products through PageGraphLoader, each with a MainForm
 * to hold the pages. It checks the start page, the order of the context steps, the page count per
 * product against the PageGraphStructure resource, and where page conditions lead. Two tests drive
 * a MainForm: one checks its menu, the other walks from the start page to the product page through
 * the wizard's non-public methods and reads the offered platforms.
 */
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using Accelerator.Structure;
using MELMETIX.Corelib;
using Xunit;

namespace Accelerator.Tests
{
    /// <summary>
    /// The page graph as MainForm loads it. The pages need a main window, so these tests need a
    /// display (xvfb-run under mono).
    /// </summary>
    public class PageGraphTests
    {
        private static PageGraphLoader LoadGraph(string productId)
        {
            PageGraphLoader loader = new PageGraphLoader();
            loader.LoadGraph(productId, new MainForm());
            return loader;
        }

        /// <summary>Goes to the page by the wizard's own GotoPage, as the home button does.</summary>
        internal static void GotoPage(MainForm form, string className)
        {
            // GotoPage and Next are not public, so reflection finds them on GraphFlow.Wizard and
            // invokes them on the form's wizard; FindPage takes the full class name.
            typeof(GraphFlow.Wizard).GetMethod("GotoPage", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(form.Pages, new object[] { form.graphLoader.FindPage("Accelerator.Pages." + className) });
        }

        [Fact]
        public void NavGraphStartsOnTheLanguagePageAndListsItsStepsInOrder()
        {
            PageGraphLoader loader = LoadGraph("bianav");

            Assert.Equal("Accelerator.Pages.LanguagePage", loader.GetStartPage().ToString());
            // The whole list is compared, so adding, removing or reordering a step changes the
            // expected array.
            Assert.Equal(new[] { "C007", "C003", "C018", "C006", "C009", "C012", "C017", "C015", "C014", "C016" },
                         loader.ContextList.Select(page => page.ContextId).ToArray());
        }

        [Fact]
        public void EveryProductOfTheGraphBuildsAllItsPages()
        {
            XmlDocument graph = new XmlDocument();
            graph.LoadXml(new ResourceManager("Accelerator.Properties.Resources", typeof(MainForm).Assembly).GetString("PageGraphStructure"));
            MainForm form = new MainForm();

            foreach (XmlNode product in graph.SelectNodes("structure/product"))
            {
                PageGraphLoader loader = new PageGraphLoader();
                // An id attribute may hold several ids separated by spaces; only the first is
                // loaded, and the product element's page count must match the pages the wizard
                // built.
                loader.LoadGraph(product.Attributes["id"].Value.Split(' ')[0], form);
                Assert.Equal(product.SelectNodes("pages/page").Count, loader.Wizard.Pages.Count);
            }
        }

        [Fact]
        public void ProductPageConditionsLeadToTheSourcePagesOfTheProduct()
        {
            PageGraphLoader loader = LoadGraph("biacrm");
            WizardPage productPage = loader.FindPage("Accelerator.Pages.ProductPage");

            productPage.Condition = "mscrm";
            Assert.Equal("Accelerator.Pages.MSCRMCompanyPage", productPage.GetNextPage().ToString());
            productPage.Condition = "mscrmonline";
            Assert.Equal("Accelerator.Pages.MSCRMOnlineCompanyPage", productPage.GetNextPage().ToString());
            productPage.Condition = "mscrmonline365";
            Assert.Equal("Accelerator.Pages.MSCRMOnline365CompanyPage", productPage.GetNextPage().ToString());
        }

        [Fact]
        public void ConditionWithoutRouteFollowsNextAndNoRouteGivesNull()
        {
            PageGraphLoader loader = LoadGraph("biademo");
            WizardPage productPage = loader.FindPage("Accelerator.Pages.ProductPage");
            WizardPage completedPage = loader.FindPage("Accelerator.Pages.CompletedPage");

            // The demo has one source step, so any product condition goes on to it.
            productPage.Condition = "sqlserver";
            Assert.Equal("Accelerator.Pages.CubeServerPage", productPage.GetNextPage().ToString());
            productPage.Condition = "back";
            // Back leads to the start page rather than onward.
            Assert.Equal("Accelerator.Pages.StartPage", productPage.GetNextPage().ToString());
            completedPage.Condition = "Default";
            // The completed page has no next page, so a Default condition yields null.
            Assert.Null(completedPage.GetNextPage());
        }

        [Fact]
        public void MenuOffersTheWebClientInstall()
        {
            using (MainForm form = new MainForm())
            {
                Assert.Single(form.Controls.OfType<MenuItemInstallNet>());
            }
        }

        [Fact]
        public void NavProductPageOffersCloudForBusinessCentral()
        {
            using (MainForm form = new MainForm())
            {
                GotoPage(form, "StartPage");
                // Next with true moves one page on from the start page, which must be the product
                // page.
                typeof(GraphFlow.Wizard).GetMethod("Next", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form.Pages, new object[] { true });
                Assert.Equal("Accelerator.Pages.ProductPage", form.Pages.CurrentPage.ToString());

                ComboBox products = (ComboBox)form.Controls["CbxSourceProduct"];
                // Single fails the test if no product, or more than one, has version 365BC.
                products.SelectedItem = products.Items.Cast<AccProduct>().Single(product => product.Version == "365BC");
                ComboBox platforms = (ComboBox)form.Controls["CbxSourcePlatform"];
                // GetItemText compares the text the combo box shows, which may differ from the
                // item's ToString.
                Assert.Contains("Cloud", platforms.Items.Cast<object>().Select(platforms.GetItemText));
            }
        }
    }
}
