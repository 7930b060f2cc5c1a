using System.Drawing;
using System.Windows.Forms;
using MELMETIX.Corelib;

namespace Accelerator
{
	/// <summary>
	/// A wizard page shown on the main form over its background image.
	/// </summary>
	public class AcceleratorWizardPage : WizardPage
	{
		public MainForm form;
		protected GraphFlow.Wizard wizard;
		protected Image background;
		public bool start;
		private Breadcrumb.Crumb crumb;

		public AcceleratorWizardPage()
		{
		}

		public AcceleratorWizardPage(MainForm form, GraphFlow.Wizard wizard, Image background)
		{
			this.form = form;
			this.wizard = wizard;
			this.background = background;
		}

		/// <summary>
		/// The breadcrumb step of this page; null when the page has none.
		/// </summary>
		public Breadcrumb.Crumb Crumb
		{
			get { return crumb; }
			set { crumb = value; }
		}

		/// <summary>
		/// Draws the background image in the top left corner of the form.
		/// </summary>
		public override bool Show()
		{
			form.BackgroundImageLayout = ImageLayout.None;
			form.BackgroundImage = background;
			form.Invalidate();
			return base.Show();
		}
	}
}
