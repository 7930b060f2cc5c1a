/*
 * Hosts a CRMOnlineCompanyControl in "Normal" mode over GlobalsRegistry.Data, sized to the content
 * box, and resets, shows and hides it with the page. Companies reach the registry only after both
 * base and control validation succeed.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using Accelerator.Registry;
using Accelerator.Utilities;
using Accelerator.Data;
using Accelerator.GraphFlow;
using Accelerator.Pages.PageControls;

namespace Accelerator.Pages
{
	public class MSCRMOnlineCompanyPage : AcceleratorWizardInstallPage
	{
		CRMOnlineCompanyControl pageControl;

		public MSCRMOnlineCompanyPage(MainForm Form, Wizard Wizard) : base(Form, Wizard)
		{
			pageControl = new CRMOnlineCompanyControl(GlobalsRegistry.Data, "Normal");
			form.Controls.Add(pageControl);
		}

		public override bool InitializeUI()
		{
			bool returnValue = base.InitializeUI();
			form.Font = UIRegistry.MainFont;
			pageControl.Size = contentBox.Size;
			pageControl.Location = contentBox.Location;
			// Width is set after Size, so the control keeps the content box height but is 45
			// pixels narrower.
			pageControl.Width = contentBox.Width - 45;

			pageControl.InitializeControl();
			return returnValue;
		}

		public override void ResetPage()
		{
			base.ResetPage();
			pageControl.Reset();
		}

		public override bool Hide()
		{
			bool returnValue = base.Hide();
			pageControl.Hide();
			return returnValue;
		}

		public override bool Show()
		{
			bool returnValue = base.Show();
			pageControl.Show();
			return returnValue;
		}

		public override bool Validate()
		{
			bool returnValue = base.Validate() && pageControl.ValidateControl();

			// This runs only after both checks have passed, since && skips ValidateControl when
			// base validation fails.
			if (returnValue)
			{
				pageControl.AddCompaniesToRegistry();
			}

			return returnValue;
		}
	}
}
