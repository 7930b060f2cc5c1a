using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Threading;

namespace Accelerator
{
	/// <summary>
	/// Use this item to go back to the menu page.
	/// </summary>
	public class MenuItemUpgContinue : ClickableItem{

		///<summary>
		///Constructor
		///</summary>
		///<param name="page">Parent page</param>
		public MenuItemUpgContinue(AcceleratorWizardPage page):base(page){
		}

		/// <summary>
		/// Initialize visual elements on this clickable item. This will update references to graphic resources and translation.
		/// </summary>
		public void InitUI(){
			SetText( Translator.TranslateUI("MenuItemUpgContinue", new LangContext[1]) );
		}

		/// <summary>
		/// Change the step to menupage and go to it
		/// </summary>
		/// <param name="sender">Object initiating message.</param>
		/// <param name="e">Event arguments.</param>
		public override void Execute(object sender, System.EventArgs e){
			parentPage.Condition = "menupage";
			menu.form.Pages.Next( true );
			base.Execute ( sender, e );
		}
	}

	/// <summary>
	/// Use this item to go to the release log page.
	/// </summary>
	public class MenuItemReleaseLog : ClickableItem{

		///<summary>
		///Constructor
		///</summary>
		///<param name="page">Parent page</param>
		public MenuItemReleaseLog(AcceleratorWizardPage page):base(page){
		}

		/// <summary>
		/// Initialize visual elements on this clickable item. This will update references to graphic resources and translation.
		/// </summary>
		public void InitUI(){
			SetText( Translator.TranslateUI("MenuItemReleaseLog", new LangContext[1]) );
		}

		/// <summary>
		/// Change the step to releaselog and go to it
		/// </summary>
		/// <param name="sender">Object initiating message.</param>
		/// <param name="e">Event arguments.</param>
		public override void Execute(object sender, System.EventArgs e){
			parentPage.Condition = "releaselog";
			menu.form.Pages.Next( true );
			base.Execute ( sender, e );
		}
	}

	/// <summary>
	/// Download the update and then install it.
	/// </summary>
	public class MenuItemUpgDownload: ClickableItem{

		///<summary>
		///Constructor
		///</summary>
		///<param name="page">Parent page</param>
		public MenuItemUpgDownload(AcceleratorWizardPage page):base(page){
		}

		/// <summary>
		/// Initialize visual elements on this clickable item. This will update references to graphic resources and translation.
		/// </summary>
		public void InitUI(){
			SetText( Translator.TranslateUI("MenuItemUpgDownload", new LangContext[1]) );
		}

		/// <summary>
		/// Executes the GoTo while moving means that it shows a folder dialog -> starts the upgradePage Download -> starts the downloaded version
		/// </summary>
		/// <param name="sender">Object initiating message.</param>
		/// <param name="e">Event arguments.</param>
		public override void Execute(object sender, System.EventArgs e){
			FolderBrowserDialog fbd = new FolderBrowserDialog();
			fbd.SelectedPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);

			if(fbd.ShowDialog(menu.form)==DialogResult.OK){
				Pages.UpgradePage page = (Pages.UpgradePage)menu.form.graphLoader.FindPage("Accelerator.Pages.UpgradePage");
				page.downloadFolder = fbd.SelectedPath;
				menu.Hide();
				page.lblUpgradeTask.Show();
				page.lblUpgradeTask.BringToFront();
				page.pbrUpgradeProgress.Show();

				Thread downloadThread = ThreadDispenser.GetThread(new ThreadStart(page.Download));
				downloadThread.Name = "AcceleratorDownload";
				downloadThread.Start();
				while(downloadThread.ThreadState != System.Threading.ThreadState.Stopped){
					System.Windows.Forms.Application.DoEvents();
				}
				
				Process proc = new Process();
				string upgradeFolder = Path.Combine(fbd.SelectedPath,GlobalsRegistry.UpgradeFolder);
				proc.StartInfo.FileName = Path.Combine(upgradeFolder,"Accelerator.exe");
				proc.StartInfo.Arguments="-l" + Registry.AcceleratorRegistry.Instance.InstallationLocale;

				proc.StartInfo.CreateNoWindow = true;
				proc.StartInfo.UseShellExecute = true;
				proc.Start ();
				System.Windows.Forms.Application.Exit();
			}
			base.Execute ( sender, e ); //Necesary because of step change
		}
	}
}
