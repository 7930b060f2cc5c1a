using System.Windows.Forms;
using System.IO;

using System;

namespace Accelerator
{

	/// <summary>
	/// Use this item to install the web client, or open its download link when the installer is not present.
	/// </summary>
	public class MenuItemInstallNet: ClickableItem{

		///<summary>
		///Constructor
		///</summary>
		///<param name="page">Parent page</param>
		public MenuItemInstallNet(AcceleratorWizardPage page):base(page){
			ImgVisualizer = ImageRegistry.Instance.ImgMenuInstall;
		}
    	
		/// <summary>
		/// Initialize visual elements on this clickable item. This will update references to graphic resources and translation.
		/// </summary>
		public void InitUI(){
			SetText( Translator.TranslateUI("MenuItemInstallNet", new LangContext[1]) );
            this.Enabled = Accelerator.Utilities.InteractiveContentHelper.CanOpenInteractiveUrl("DownloadLinkAnywhere");
            if (!this.Enabled)
            {
                this.Enabled = (System.IO.File.Exists(System.IO.Path.Combine(GlobalsRegistry.Instance.GetExePath(),"Common\\Analysis\\MELMETIXWebClient64.msi")));
            }

        }

		/// <summary>
		/// Execute the GoTo
		/// </summary>
		/// <param name="sender">Object initiating message.</param>
		/// <param name="e">Event arguments.</param>
		public override void Execute(object sender, System.EventArgs e){
            if (System.IO.File.Exists(System.IO.Path.Combine(GlobalsRegistry.Instance.GetExePath(), "Common\\Analysis\\MELMETIXWebClient64.msi")))
            {
                using (System.Diagnostics.Process proc = new System.Diagnostics.Process())
                {

                proc.StartInfo.FileName = System.IO.Path.Combine(GlobalsRegistry.Instance.GetExePath(), "Common\\Analysis\\MELMETIXWebClient64.msi");

                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.UseShellExecute = true;
                if (proc.Start())
                {
                    proc.WaitForExit();
                }
                }
            }
            else
            {
                Accelerator.Utilities.InteractiveContentHelper.OpenInteractiveUrl("DownloadLinkAnywhere");
            }

            base.Execute ( sender, e );  //Necesary because of step change
		}
	}
}
