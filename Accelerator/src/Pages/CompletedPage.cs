/*
 * Ends the wizard flow by hosting a CompletedPageControl over the content box, setting the page's
 * Condition to "finish" when it is shown and leaving validation to the control. Showing the page
 * disables the leftBox button, and hiding it enables all three navigation buttons again.
 */
using System.Windows.Forms;
using System.Drawing;
using Accelerator.GraphFlow;
using Accelerator.Pages.PageControls;
using Accelerator.Registry;

namespace Accelerator.Pages
{
    public class CompletedPage : AcceleratorWizardInstallPage
    {
		CompletedPageControl completedPageControl;

		public CompletedPage(MainForm form, Wizard wizard) : base(form, wizard)
		{
			completedPageControl = new CompletedPageControl();
			this.form.Controls.Add(completedPageControl);
		}


		public override bool InitializeUI()
		{
			form.Font = UIRegistry.MainFont;
			completedPageControl.Location = contentBox.Location;
			// The control is two pixels shorter than the content box, and it is placed before
			// base.InitializeUI and the control's own initialization run.
			completedPageControl.Size = new Size(contentBox.Size.Width, contentBox.Size.Height - 2);
			
			bool returnValue = base.InitializeUI();
			completedPageControl.InitializeControl();
			return returnValue;
		}

		public override bool Hide()
		{
			completedPageControl.Hide();
			form.leftBox.ButtonEnabled = true;
			form.rightBox.ButtonEnabled = true;
			form.homeBox.ButtonEnabled = true;
			return base.Hide();
		}

		public override bool Show()
		{
			completedPageControl.Show();
			Condition = "finish";

			form.leftBox.ButtonEnabled = false;
			form.rightBox.ButtonEnabled = true;
			form.homeBox.ButtonEnabled = true;
			return base.Show();
		}

		public override bool Validate()
		{
			// The result of base.Validate is not used; the control alone decides whether the page
			// is valid.
			base.Validate();
			return completedPageControl.ValidateControl();
		}
	}
}
