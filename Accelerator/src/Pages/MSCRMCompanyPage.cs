/*
 * Wizard page that hosts a ManualCompanyControl sized to the content area and forwards the page
 * lifecycle to it. ResetPage, Show, Hide and Validate each call the base implementation and then
 * the control.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Net.Sockets ;
using Accelerator.Registry;

namespace Accelerator.Pages
{
	/// <summary>
	/// Page for entering companies manually.
	/// </summary>
	public class MSCRMCompanyPage : AcceleratorWizardInstallPage
	{
        private Accelerator.Pages.PageControls.ManualCompanyControl pageControl;

		public MSCRMCompanyPage(MainForm Form, GraphFlow.Wizard Wizard) : base(Form, Wizard)
		{
			pageControl = new Accelerator.Pages.PageControls.ManualCompanyControl();
            this.form.Controls.Add(pageControl);
		}

		/// <summary>
		/// UI initialization per page
		/// </summary>
		public override bool InitializeUI()
		{
			// Base initialization runs first; its result is returned after the control is laid
			// out.
			bool output = base.InitializeUI();

			form.Font = Accelerator.Registry.UIRegistry.MainFont;
			
			pageControl.Size = contentBox.Size;
			pageControl.Location = contentBox.Location;
			// Overrides the width set by Size: a 500-pixel content box gives a 455-pixel control
			// with its height unchanged.
			pageControl.Width = contentBox.Width - 45;
			pageControl.InitializeControl();

			return output ;
		}
        public override void ResetPage()
        {
            base.ResetPage();
            pageControl.Reset();
        }

		public override bool Hide()
		{
			bool returnValue = base.Hide ();
			this.pageControl.Hide();
			return returnValue; 
		}

		public override bool Show()
		{
			bool returnValue = base.Show ();
			this.pageControl.Show();
			return returnValue; 
		}

		public override bool Validate()
		{
			// ValidateControl runs only when base validation succeeds.
			return base.Validate() && this.pageControl.ValidateControl();
		}
	}
}
