/*
 * Wraps a GoogleAnalyticsProfilesControl, built over GlobalsRegistry.Data in "Normal" mode, and
 * fits it to the content box. When both base and control validation pass, the control's companies
 * replace those in CompanyRegistry, and its start date, daily increment and batch size are copied
 * there. Otherwise the registry is left unchanged.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using Accelerator.Core;
using Accelerator.Registry;
using Accelerator.Data;
using Accelerator.GraphFlow;
using Accelerator.Utilities;
using Accelerator.Pages.PageControls;

namespace Accelerator.Pages
{
	public class GoogleAnalyticsProfilesPage : AcceleratorWizardInstallPage
	{
		GoogleAnalyticsProfilesControl pageControl;
	
		public GoogleAnalyticsProfilesPage(MainForm Form, Wizard Wizard) : base(Form, Wizard)
		{
			pageControl = new GoogleAnalyticsProfilesControl(GlobalsRegistry.Data, "Normal");
			form.Controls.Add(pageControl);
		}

		public override bool InitializeUI()
		{
			bool returnValue = base.InitializeUI();
			form.Font = UIRegistry.MainFont;
			pageControl.Size = contentBox.Size;
			pageControl.Location = contentBox.Location;
			// Width is set after Size, so only the width changes: the control keeps the content
			// box height but is 45 pixels narrower.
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
			bool returnValue = base.Validate();

			if(returnValue && pageControl.ValidateControl())
			{
				// The list is cleared first, so companies from an earlier validation are replaced
				// rather than duplicated.
				CompanyRegistry.Instance.Companies.Clear();
				CompanyRegistry.Instance.Companies.AddRange(pageControl.GetCompanies());
				CompanyRegistry.Instance.StartDate = pageControl.GetStartDate();
				CompanyRegistry.Instance.DailyIncrement = pageControl.GetDailyIncrement();
				CompanyRegistry.Instance.BatchSize = pageControl.GetBatchSize();
			}
			else
			{
				returnValue = false;
			}

			return returnValue;
		}
	}
}
