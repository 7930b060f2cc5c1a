/*
 * Steps through wizard pages. Next validates the current page, asks it for the following page,
 * hides it and shows that page through Execute, which makes a page current, builds its UI and
 * shows it. Automatic pages advance again on their own. Moving to an InstallationPage first needs
 * confirmation in a dialog whose choices go into GlobalsRegistry.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Windows.Forms;
using Accelerator.Pages;
using Accelerator.Structure;
using Accelerator.Utilities;
using MELMETIX.Corelib;
using Accelerator.BIASupport;
using Accelerator.Pages.UIForms;

namespace Accelerator.GraphFlow
{
	/// <summary>
	/// Summary description for Wizard.
	/// </summary>
	public class Wizard
	{
		private List<WizardPage> pages;
		private WizardPage currentPage;
		private PageGraphLoader form;

		public Wizard(PageGraphLoader form)
		{
			this.pages = new List<WizardPage>();
			this.form = form;
		}

		public WizardPage FindPageFromCrumb(string crumbid)
		{
			return null;
		}
		
		public List<WizardPage> Pages
		{
			get
			{
				return pages;
			}
			
			set
			{
				pages = value;
			}
		}

		public WizardPage CurrentPage
		{
			get
			{
				return currentPage;
			}
			
			set
			{
				currentPage = value;
			}
		}

		/// <summary>
		/// Null is ignored. Otherwise CurrentPage must already be set, because it is hidden before
		/// the new page is shown.
		/// </summary>
		internal void GotoPage(WizardPage page)
		{
			if (page != null)
			{
				currentPage.Hide();
				Execute(page);
				currentPage = page;
			}
		}

		internal void Next(bool validate)
		{
			WizardPage nextPage;
			bool isContinueInstallationAfterBackup= false;
			Cursor.Current = Cursors.WaitCursor;
			// With validate false the page counts as valid; the wait cursor shows only while
			// validation runs.
			bool isValid =  validate ? currentPage.Validate() : true; 
			Cursor.Current = Cursors.Default;
			
			if (isValid)
			{
				nextPage = currentPage.GetNextPage();

				if (nextPage != null)
				{
					if (nextPage is InstallationPage)
					{
						BeginInstallationDialog dialog = new BeginInstallationDialog();
						// Declining keeps the current page on screen and skips the automatic step
						// further down.
						if (dialog.ShowDialog() == DialogResult.Yes)
						{
							isContinueInstallationAfterBackup = true;
							GlobalsRegistry.Instance.InstallWithoutData = dialog.IsDebugInstallMode();
							GlobalsRegistry.Instance.NotificationEmail = dialog.NotificationEmail();
						}
					}

					if (!(nextPage is InstallationPage) || isContinueInstallationAfterBackup)
					{
						nextPage.InputCondition = currentPage.Condition;
						currentPage.Hide();
						//Report license if New navigation
						if ((currentPage is RequirementsPage) && (nextPage is StartPage) &&
						   (GlobalsRegistry.LicenseNavigationVersion == 2))
						{
							// Any failure while reporting the license is swallowed, so navigation
							// still goes ahead.
							try
							{
								String licenseCode = BIALicenseManager.Instance.GetLicenseCode();
								String logGuid = BIALicenseManager.Instance.LogGUID;

								Accelerator.BIASupport.BIASupport bIASupport = new Accelerator.BIASupport.BIASupport();//due to web reference!

								bIASupport.LogLicense(licenseCode, logGuid);
							}
							catch (Exception)
							{
								//Ignore
							}
						}
						Execute(nextPage);
						currentPage = nextPage;
					}
				}

				if (!(nextPage is InstallationPage) || isContinueInstallationAfterBackup)
				{
					// An Automatic page calls Next again with the same flag, so a chain of
					// automatic pages is passed through until another page type or the last page.
					// An AutomaticValidate page only runs its validation.
					if (currentPage.PageType == WizardPageType.Automatic && nextPage != null)
					{
						Next(validate);
					}
					else if (currentPage.PageType == WizardPageType.AutomaticValidate)
					{
						currentPage.Validate();
					}
				}
			}
		}

		/// <summary>
		/// Calls Next without validation, so the page reached is whatever the current page's
		/// GetNextPage returns.
		/// </summary>
		internal void Back()
		{
			Next(false);
		}

		internal void Execute(WizardPage page)
		{
			currentPage = page;
			page.InitializeUI();
			page.Show();
		}
	}
}
