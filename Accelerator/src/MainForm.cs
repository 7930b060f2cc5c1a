using System;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Accelerator.Breadcrumb;
using Accelerator.Controls;
using Accelerator.Core.DataAccess;
using Accelerator.Properties;
using Accelerator.Registry;
using Accelerator.Structure;
using Accelerator.Utilities;
using MELMETIX.Corelib;

namespace Accelerator
{
	/// <summary>
	/// The main window. It holds the page graph, the breadcrumb and the navigation buttons, and starts
	/// the wizard on the start page of the graph.
	/// </summary>
	public class MainForm : Form
	{
		public GraphFlow.Wizard Pages;
		public PageGraphLoader graphLoader;
		public SitemapControl breadCrumbControl;
		public NavigationButton leftBox;
		public NavigationButton rightBox;
		public NavigationButton homeBox;

		public MainForm()
		{
			ObjectFactory.InitializeObjectFactory();
			// The build decides the target platform: bianav2019 is SQL Server 2019, a name with "inmemory" the in-memory database.
			AcceleratorRegistry.Instance.PlatformName = GlobalsRegistry.VersionName.Contains("inmemory") ? "InMemory" : "SqlServer";
			Match platformVersion = Regex.Match(GlobalsRegistry.VersionName, "20[0-9][0-9]");
			AcceleratorRegistry.Instance.PlatformVersion = platformVersion.Success ? int.Parse(platformVersion.Value) : 0;
			InitializeComponent();

			ImageRegistry.Instance.ImgLargeBackground = (Image)Resources.ResourceManager.GetObject("LargeBackground");
			ImageRegistry.Instance.ImgSmallBackground = (Image)Resources.ResourceManager.GetObject("SmallBackground");
			ImageRegistry.Instance.ImgMenuCheck = (Image)Resources.ResourceManager.GetObject("MenuCheck");
			ImageRegistry.Instance.ImgMenuInstall = (Image)Resources.ResourceManager.GetObject("MenuInstall");
			ImageRegistry.Instance.ImgMenuRead = (Image)Resources.ResourceManager.GetObject("MenuRead");
			FormHelper.Instance.Initialize(this);

			graphLoader = new PageGraphLoader();
			Pages = graphLoader.LoadGraph(GlobalsRegistry.PlatformIndependentVersionName, this);
			AcceleratorWizardPage startPage = graphLoader.GetStartPage();

			// The upgrade restarts the program with -l<locale>: the language page then takes that
			// locale without asking.
			CommandLineParameters parameters = new CommandLineParameters(Environment.GetCommandLineArgs().Skip(1).ToArray());
			if (parameters.ExistsNotEmpty('l'))
			{
				AcceleratorRegistry.Instance.InstallationLocale = parameters.Value('l');
				startPage.PageType = WizardPageType.Automatic;
			}

			Pages.Execute(startPage);
			if (startPage.PageType == WizardPageType.Automatic)
			{
				Pages.Next(true);
			}
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			ClientSize = new Size(900, 600);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			BackColor = Color.White;
			Font = UIRegistry.MainFont;
			Icon = Resources.AcceleratorIcon;
			Name = "MainForm";
			Text = GlobalsRegistry.MainProductName + " " + GlobalsRegistry.VersionText;

			// Hidden until the language page has built the breadcrumb.
			breadCrumbControl = new SitemapControl();
			breadCrumbControl.Hide();
			Controls.Add(breadCrumbControl);

			leftBox = new NavigationButton(Resources.Left, Resources.Left_hot, Resources.Left_disabled);
			leftBox.Name = "leftBox";
			leftBox.Click += new EventHandler(LeftClick);
			rightBox = new NavigationButton(Resources.Right, Resources.Right_hot, Resources.Right_disabled);
			rightBox.Name = "rightBox";
			homeBox = new NavigationButton(Resources.Home, Resources.Home_hot, Resources.Home_disabled);
			homeBox.Name = "homeBox";
			homeBox.Click += new EventHandler(HomeClick);
			leftBox.Hide();
			rightBox.Hide();
			homeBox.Hide();
			Controls.Add(leftBox);
			Controls.Add(rightBox);
			Controls.Add(homeBox);
			ResumeLayout(false);
		}

		/// <summary>
		/// Follows the current page's "back" route. The page keeps its own condition for the next
		/// time it is left forwards.
		/// </summary>
		private void LeftClick(object sender, EventArgs e)
		{
			WizardPage page = Pages.CurrentPage;
			string condition = page.Condition;
			page.Condition = "back";
			Pages.Back();
			page.Condition = condition;
		}

		private void HomeClick(object sender, EventArgs e)
		{
			Pages.GotoPage(graphLoader.FindPage("Accelerator.Pages.MenuPage"));
		}

		public void ShowErrorMessage(string message)
		{
			ShowMessage(message, Translator.TranslateUI("error"), MessageBoxIcon.Error);
		}

		public void ShowMessage(string text, string caption, MessageBoxIcon icon)
		{
			FormHelper.Instance.ShowMessage(text, caption, icon);
		}
	}
}
