using System.Windows.Forms;
using System.IO;

namespace Accelerator
{
	/// <summary>
	/// This header item is the heading for the documentation related items of the Documentation page.
	/// </summary>
	public class MenuItemDocDocumentation: HeaderItem{

		///<summary>
		///Constructor
		///</summary>
		public MenuItemDocDocumentation(){
		}

		/// <summary>
		/// Initialize visual elements on this clickable item. This will update references to graphic resources and translation.
		/// </summary>
		public void InitUI(){
			SetText( Translator.TranslateUI("MenuItemDocDocumentation", new LangContext[1]) );
		}
	}

	/// <summary>
	/// Use this item to open the Accelerator General Documentation.
	/// </summary>
	public class MenuItemDocGeneral: ClickableItem{

		///<summary>
		///Constructor
		///</summary>
		///<param name="page">Parent page</param>
		public MenuItemDocGeneral(AcceleratorWizardPage page):base(page){
			ImgVisualizer = ImageRegistry.Instance.ImgMenuRead;
		}

		/// <summary>
		/// Initialize visual elements on this clickable item. This will update references to graphic resources and translation.
		/// </summary>
		public void InitUI(){
			SetText( Translator.TranslateUI("MenuItemDocGeneral", new LangContext[1]) );
		}

		/// <summary>
		/// Executes the GoTo while moving means that it openes the pdf in a pdf viewer
		/// </summary>
		/// <param name="sender">Object initiating message.</param>
		/// <param name="e">Event arguments.</param>
		public override void Execute(object sender, System.EventArgs e){
			try{
				using (System.Diagnostics.Process proc = new System.Diagnostics.Process())
				{

				proc.StartInfo.FileName = Path.Combine(GlobalsRegistry.Instance.GetExePath(), "Common\\Documentation.pdf");

				proc.StartInfo.CreateNoWindow = true;
				proc.StartInfo.UseShellExecute = true;
				proc.Start ();
				}

				base.Execute ( sender, e ); //Necesary because of step change				
			}catch{
				MessageBox.Show(Translator.TranslateUI("noPDFReader", new LangContext[1]), Translator.TranslateUI("Error", new LangContext[1]), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

		}
	}

	/// <summary>
	/// This header item is the heading for the analytical scope related items
	/// </summary>
	public class MenuItemDocAnalyticalScope: HeaderItem{

		///<summary>
		///Constructor
		///</summary>
		public MenuItemDocAnalyticalScope(){
		}

		/// <summary>
		/// Initialize visual elements on this clickable item. This will update references to graphic resources and translation.
		/// </summary>
		public void InitUI(){
			SetText( Translator.TranslateUI("MenuItemDocAnalyticalScope", new LangContext[1]) );
		}
	}

	/// <summary>
	/// Use this item to open the analytical scope document.
	/// </summary>
	public class MenuItemDocAnalyticalScopeFile: ClickableItem{
		protected string PdfFilePath;

		///<summary>
		///Constructor
		///</summary>
		///<param name="page">Parent page</param>
		public MenuItemDocAnalyticalScopeFile(AcceleratorWizardPage page):base(page){
			ImgVisualizer = ImageRegistry.Instance.ImgMenuRead;
		}

		/// <summary>
		/// Initialize visual elements on this based on the title 
		/// </summary>
		public void InitUI(string title, string pdfFilePath){
			PdfFilePath = pdfFilePath;
			SetText (title);
		}

		/// <summary>
		///Executes the GoTo while moving means that it openes the analytical scope document in its viewer
		/// </summary>
		/// <param name="sender">Object initiating message.</param>
		/// <param name="e">Event arguments.</param>
		public override void Execute(object sender, System.EventArgs e){
			try{
				using (System.Diagnostics.Process proc = new System.Diagnostics.Process())
				{

				proc.StartInfo.FileName = PdfFilePath + "\\Documentation\\Analytical Scope.html";

				proc.StartInfo.CreateNoWindow = true;
				proc.StartInfo.UseShellExecute = true;
				proc.Start ();
				}

				base.Execute ( sender, e ); //Necesary because of step change				
			}
			catch{
				MessageBox.Show(Translator.TranslateUI("noPDFReader", new LangContext[1]), Translator.TranslateUI("Error", new LangContext[1]), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}

	/// <summary>
	/// Use this item to change the step box to back.
	/// </summary>
	public class MenuItemDocBack: ClickableItem{

		///<summary>
		///Constructor
		///</summary>
		///<param name="page">Parent page</param>
		public MenuItemDocBack(AcceleratorWizardPage page):base(page){
		}

		/// <summary>
		/// Initialize visual elements on this clickable item. This will update references to graphic resources and translation.
		/// </summary>
		public void InitUI(){
			SetText( Translator.TranslateUI("MenuItemDocBack", new LangContext[1]) );
		}

		/// <summary>
		/// Change step back and go to it
		/// </summary>
		/// <param name="sender">Object initiating message.</param>
		/// <param name="e">Event arguments.</param>
		public override void Execute(object sender, System.EventArgs e){
			parentPage.Condition = "back";
			menu.form.Pages.Next( true );
			base.Execute ( sender, e );
		}	
	}
}
