/*
 * Offers a wizard page for putting a licence in place: keep the current one, download one by key,
 * import one from an XML file, or request a demo licence with name, company and e-mail. Show
 * reveals the controls and calls ValidateAndUpdateUI, which asks BIALicenseManager for the current
 * status and message and then shows or hides each option group to suit. OptionClick enables the
 * inputs of the checked option and shows Apply. ApplyClick dispatches to DownloadLicense,
 * ImportLicense or DownloadDemoLicense and refreshes the page. Validate returns true only when the
 * manager reports a Valid status, and it then logs the licence code through BIASupport.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Mail;

using Accelerator.BIASupport;
using Accelerator.GraphFlow;
using Accelerator.Registry;
using Accelerator.Utilities;
using Accelerator.melmetix.com.license;

namespace Accelerator.Pages
{
	/// <summary>
	/// Summary description for LicensePage.
	/// </summary>
	public class LicensePage : AcceleratorWizardInstallPage
	{
		#region Variables

		protected Label		lblStatus						= null;
		
		protected RadioButton	rbnKeep							= null;
		protected RadioButton	rbnKey							= null;
		protected TextBox		txtKey							= null;
		
		protected RadioButton	rbnImport						= null;
		protected TextBox		txtImport						= null;
		protected Button		btnImport						= null;
		
		protected RadioButton	rbnDemo							= null;
		protected Label		lblDemoFirstName				= null;
		protected TextBox		txtDemoFirstName				= null;
		protected Label		lblDemoLastName					= null;
		protected TextBox		txtDemoLastName					= null;
		protected Label		lblDemoCompany					= null;
		protected TextBox		txtDemoCompany					= null;
		protected Label		lblDemoEmail					= null;
		protected TextBox		txtDemoEmail					= null;
		
		protected Button		btnApply						= null;

		#endregion

		#region Initialization

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="Form">Form.</param>
		/// <param name="Wizard">Wizard.</param>
		public LicensePage(MainForm Form,Wizard Wizard)
			:base(Form,Wizard)
		{
			lblStatus							= new Label();
			form.Controls.Add(lblStatus);

			rbnKeep								= new RadioButton();
			rbnKeep.Click						+= new EventHandler(OptionClick);
			form.Controls.Add(rbnKeep);

			rbnKey								= new RadioButton();
			rbnKey.Click						+= new EventHandler(OptionClick);
			form.Controls.Add(rbnKey);

			txtKey								= new TextBox();
			form.Controls.Add(txtKey);

			rbnImport							= new RadioButton();
			rbnImport.Click						+= new EventHandler(OptionClick);
			form.Controls.Add(rbnImport);

			txtImport							= new TextBox();
			form.Controls.Add(txtImport);

			btnImport							= new Button();
			btnImport.Click						+= new EventHandler(ImportClick);
			form.Controls.Add(btnImport);

			lblDemoFirstName					= new Label();
			form.Controls.Add(lblDemoFirstName);

			lblDemoLastName						= new Label();
			form.Controls.Add(lblDemoLastName);

			rbnDemo								= new RadioButton();
			rbnDemo.Click						+= new EventHandler(OptionClick);
			form.Controls.Add(rbnDemo);

			txtDemoFirstName					= new TextBox();
			form.Controls.Add(txtDemoFirstName);
			
			txtDemoLastName						= new TextBox();
			form.Controls.Add(txtDemoLastName);

			txtDemoCompany						= new TextBox();
			form.Controls.Add(txtDemoCompany);
			
			txtDemoEmail						= new TextBox();
			form.Controls.Add(txtDemoEmail);

			lblDemoCompany						= new Label();
			form.Controls.Add(lblDemoCompany);

			lblDemoEmail						= new Label();
			form.Controls.Add(lblDemoEmail);

			btnApply							= new Button();
			btnApply.Click						+= new EventHandler(ApplyClick);
			form.Controls.Add(btnApply);
		}

		/// <summary>
		/// Initialize UI.
		/// </summary>
		/// <returns>Success.</returns>
		public override bool InitializeUI()
		{
			form.Font							= UIRegistry.MainFont;
									
			lblStatus.Name						= "LblLicenseStatus";
			lblStatus.Left						= 45;
			lblStatus.Top						= contentBox.Top + 15;
			lblStatus.AutoSize					= true;
			lblStatus.BackColor					= Color.Transparent;

			rbnKeep.Name						= "RbnKeep";
			rbnKeep.Left						= lblStatus.Left;
			// Every row sits below the previous control's Bounds.Bottom, so moving one row shifts
			// every row under it.
			rbnKeep.Top							= lblStatus.Bounds.Bottom + 20;
			rbnKeep.Width						= 300;
			rbnKeep.BackColor					= Color.Transparent;
			rbnKeep.Text						= Translator.TranslateUI("RBLicenseKeep");
			
			rbnKey.Name							= "RbnLicenseKey";
			rbnKey.Left							= lblStatus.Left;
			rbnKey.Top							= rbnKeep.Bounds.Bottom  + 5;
			rbnKey.Width							= 300;
			rbnKey.BackColor					= Color.Transparent;
			rbnKey.Text							= Translator.TranslateUI("RBLicenseKey");

			txtKey.Name							= "TxtLicenseKey";
			// Text boxes start 5 pixels right of the 300-wide radio buttons. For example, with a
			// left of 45, rbnKey.Right is 345 and txtKey.Left is 350, and a 600-wide contentBox
			// gives 600 - 350 - 45 = 205 for the width.
			txtKey.Left							= rbnKey.Right + 5;
			txtKey.Top							= rbnKey.Top + 2;
			txtKey.Width							= contentBox.Width - txtKey.Left - rbnKey.Left;
			// Inputs start disabled; OptionClick enables those that belong to the checked option.
			txtKey.Enabled						= false;
			
			rbnImport.Name						= "RbnLicenseImport";
			rbnImport.Left						= lblStatus.Left;
			rbnImport.Top						= rbnKey.Bounds.Bottom + 5;
			rbnImport.Width						= 200;
			rbnImport.BackColor					= Color.Transparent;
			rbnImport.Text						= Translator.TranslateUI("RBLicenseImport");
			
			txtImport.Name						= "TxtLicenseImport";
			txtImport.Left						= rbnKey.Right + 5;
			txtImport.Top						= rbnImport.Top + 2;
			// txtKey.Left equals txtImport.Left, since both are rbnKey.Right + 5.
			txtImport.Width						= contentBox.Width - txtKey.Left - rbnKey.Left;
			txtImport.ReadOnly					= true;
			txtImport.Enabled					= false;
			
			btnImport.Name						= "BtnLicenseImport";
			btnImport.Left						= txtImport.Bounds.Right + 2;
			btnImport.Top						= txtImport.Top;
			// The browse button matches the text box height and sits 2 pixels to its right.
			btnImport.Height						= txtImport.Height;
			btnImport.Width						= 24;
			btnImport.Text						= "...";
			btnImport.Enabled					= false;

			rbnDemo.Name						= "RbnDemo";
			rbnDemo.Left						= lblStatus.Left;
			rbnDemo.Top							= rbnImport.Bounds.Bottom + 5;
			rbnDemo.Width						= 200;
			rbnDemo.BackColor					= Color.Transparent;
			rbnDemo.Text						= Translator.TranslateUI("RBLicenseDemo");
						
			lblDemoFirstName.Name				= "LblDemoFirstName";
			// Demo labels are indented 34 pixels under the Demo radio button. Each demo text box
			// is placed 3 pixels higher than its label.
			lblDemoFirstName.Left				= rbnDemo.Left + 34;
			lblDemoFirstName.Top					= rbnDemo.Bounds.Bottom + 15;
			lblDemoFirstName.BackColor			= Color.Transparent;
			lblDemoFirstName.Text				= Translator.TranslateUI("LblLicenseFirstName");

			txtDemoFirstName.Name				= "TxtDemoFirstName";
			txtDemoFirstName.Left				= rbnKey.Right + 5;
			txtDemoFirstName.Top					= lblDemoFirstName.Top - 3;
			txtDemoFirstName.Width				= contentBox.Width - txtDemoFirstName.Left - rbnKey.Left;
			txtDemoFirstName.Enabled				= false;

			lblDemoLastName.Name					= "LblDemoLastName";
			lblDemoLastName.Left					= rbnDemo.Left + 34;
			lblDemoLastName.Top					= lblDemoFirstName.Bounds.Bottom + 10;
			lblDemoLastName.BackColor			= Color.Transparent;
			lblDemoLastName.Text					= Translator.TranslateUI("LblLicenseLastName");
			
			txtDemoLastName.Name					= "TxtDemoLastName";
			txtDemoLastName.Left					= rbnKey.Right + 5;
			txtDemoLastName.Top					= lblDemoLastName.Top - 3;
			txtDemoLastName.Width				= contentBox.Width - txtDemoLastName.Left - rbnKey.Left;
			txtDemoLastName.Enabled				= false;
			
			lblDemoCompany.Name					= "LblDemoCompany";
			lblDemoCompany.Left					= rbnDemo.Left + 34;
			lblDemoCompany.Top					= lblDemoLastName.Bounds.Bottom + 10;
			lblDemoCompany.BackColor				= Color.Transparent;
			lblDemoCompany.Text					= Translator.TranslateUI("LblLicenseCompany");
			
			txtDemoCompany.Name					= "TxtDemoCompany";
			txtDemoCompany.Left					= rbnKey.Right + 5;
			txtDemoCompany.Top					= lblDemoCompany.Top - 3;
			txtDemoCompany.Width					= contentBox.Width - txtDemoFirstName.Left - rbnKey.Left;
			txtDemoCompany.Enabled				= false;

			lblDemoEmail.Name					= "LblDemoEmail";
			lblDemoEmail.Left					= lblDemoCompany.Left;
			lblDemoEmail.Top						= lblDemoCompany.Bounds.Bottom + 10;
			lblDemoEmail.BackColor				= Color.Transparent;
			lblDemoEmail.Text					= Translator.TranslateUI("LblLicenseEmail");
			
			txtDemoEmail.Name					= "TxtDemoEmail";
			txtDemoEmail.Left					= rbnKey.Right + 5;
			txtDemoEmail.Top						= lblDemoEmail.Top - 3;
			txtDemoEmail.Width					= contentBox.Width - txtDemoFirstName.Left - rbnKey.Left;
			txtDemoEmail.Enabled					= false;

			// Left is half of what the button leaves of contentBox.Width. Apply stays hidden until
			// OptionClick finds Key, Import or Demo checked.
			btnApply.Left						= (contentBox.Width - btnApply.Width) / 2;
			btnApply.Top							= txtDemoEmail.Bounds.Bottom + 20;
			btnApply.Text						= Translator.TranslateUI("BtnLicenseApply");
			btnApply.Hide();

			return base.InitializeUI();
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Validate and update UI.
		/// </summary>
		protected void ValidateAndUpdateUI()
		{
			String message;
			// UpdateLicenseStatus returns the status and fills message, which becomes the status
			// label's text.
			LicenseStatus status = BIALicenseManager.Instance.UpdateLicenseStatus(out message);
			
			lblStatus.Text						= message;

			// Inputs are cleared on each refresh, which runs on Show and after a successful Apply.
			txtKey.Text							= "";
			txtImport.Text						= "";
			txtDemoFirstName.Text				= "";
			txtDemoLastName.Text					= "";
			txtDemoCompany.Text					= "";
			txtDemoEmail.Text					= "";
			
			// Keep is enabled and checked only for a Valid status; otherwise it is disabled and
			// cleared. Checking it clears the other radio buttons, because they share the form as
			// their container.
			if (status == LicenseStatus.Valid)
			{
				rbnKeep.Enabled					= true;
				rbnKeep.Checked					= true;
			}
			else
			{
				rbnKeep.Enabled					= false;
				rbnKeep.Checked					= false;
			}

			// Key and Import are offered when there is no licence, an expired one or a valid one;
			// any other status hides them.
			if (status == LicenseStatus.NullOrEmpty ||
				status == LicenseStatus.Expired ||
				status == LicenseStatus.Valid)
			{
				rbnKey.Show();
				txtKey.Show();
				rbnImport.Show();
				txtImport.Show();
				btnImport.Show();
			}
			else
			{				
				rbnKey.Hide();
				txtKey.Hide();
				rbnImport.Hide();
				txtImport.Hide();
				btnImport.Hide();
			}
			
			// The demo request appears only when the status is NullOrEmpty.
			if (status == LicenseStatus.NullOrEmpty)
			{
				rbnDemo.Show();
				lblDemoFirstName.Show();
				txtDemoFirstName.Show();
				lblDemoLastName.Show();
				txtDemoLastName.Show();
				lblDemoCompany.Show();
				txtDemoCompany.Show();
				lblDemoEmail.Show();
				txtDemoEmail.Show();
			}
			else
			{
				rbnDemo.Hide();
				lblDemoFirstName.Hide();
				txtDemoFirstName.Hide();
				lblDemoLastName.Hide();
				txtDemoLastName.Hide();
				lblDemoCompany.Hide();
				txtDemoCompany.Hide();
				lblDemoEmail.Hide();
				txtDemoEmail.Hide();
			}
		}

		#endregion

		#region Events
		
		/// <summary>
		/// Option click.
		/// </summary>
		/// <param name="sender">Arg.</param>
		/// <param name="e">Arg.</param>
		protected void OptionClick(Object sender,EventArgs e)
		{
			// Runs on a click of any of the four radio buttons. Each input is enabled only while
			// its own option is checked, and Apply is visible for the three options that change
			// the licence, not for Keep.
			txtKey.Enabled						= rbnKey.Checked;
			txtImport.Enabled					= rbnImport.Checked;
			btnImport.Enabled					= rbnImport.Checked;
			txtDemoFirstName.Enabled				= rbnDemo.Checked;
			txtDemoLastName.Enabled				= rbnDemo.Checked;
			txtDemoCompany.Enabled				= rbnDemo.Checked;
			txtDemoEmail.Enabled					= rbnDemo.Checked;
			
			btnApply.Visible						= (rbnKey.Checked || rbnImport.Checked || rbnDemo.Checked);
		}

		/// <summary>
		/// Download license.
		/// </summary>
		protected bool DownloadLicense()
		{
			bool success							= true;

			// The key must have at least 16 characters, and each character must be a hexadecimal
			// digit in either case. For example, ABCD fails on length, and a 16-character key
			// containing G fails at the G.
			if (txtKey.Text.Length < 16)
			{
				success							= false;
			}
			else
			{
				String sHex							= "0123456789abcdef";

				String sValidate					= txtKey.Text;
				
				for (int nI = 0; nI < sValidate.Length; nI++)
				{
					char sA							= sValidate[nI];

					if (sHex.IndexOf(Char.ToLower(sA)) == -1)
					{
						success					= false;
						break;
					}
				}
			}

			if (!success)
				form.ShowErrorMessage(Translator.TranslateUI("LicensePage4"));

			// Each later step runs only if all earlier ones succeeded, and each failure shows its
			// own translated message before false is returned.
			XmlNode licenseNode					= null;
			if (success)
			{
				License license					= new License();
				try
				{
					// An exception from GetLicense is shown with its message appended and becomes
					// a false result.
					licenseNode					= license.GetLicense(txtKey.Text);
				}
				catch (Exception e)
				{
					form.ShowErrorMessage(Translator.TranslateUI("LicensePage5") + "\n\n" + e.Message);
					success						= false;
				}
			}

			if (success)
			{
				success							= BIALicenseManager.Instance.ValidateLicense(
														   licenseNode);
				
				if (success)
				{
					// Besides passing ValidateLicense, the first version element in the returned
					// XML must convert to an integer of at least 2009. A value of 2008, for
					// example, gets the same message as an invalid licence.
					success						= Convert.ToInt32(licenseNode.SelectSingleNode("//version").InnerText) >= 2009;
				}

				if (!success)
				{
					form.ShowErrorMessage(Translator.TranslateUI("LicensePage6"));
				}

				if (success)
				{
					// Only a licence that passed both checks is written through the manager, and a
					// failed write has its own message.
					success						= BIALicenseManager.Instance.WriteLicense(licenseNode);

					if (!success)
					{
						form.ShowErrorMessage(Translator.TranslateUI("LicensePage7"));
					}
				}
			}

			return success;
		}
		
		/// <summary>
		/// Import license.
		/// </summary>
		protected bool ImportLicense()
		{
			bool success							= true;
			
			// An empty path is refused before any file is touched.
			if (txtImport.Text == "")
			{
				form.ShowErrorMessage(Translator.TranslateUI("LicensePage8"));
				success							= false;
			}

			if (success)
			{
				XmlDocument doc					= new XmlDocument();
				// With XmlResolver set to null, Load resolves no external resources referenced by
				// the file.
				doc.XmlResolver					= null;
				doc.Load(txtImport.Text);

				// The root element must be named license. Any other root gives null, which is
				// rejected with the same message as a licence that fails ValidateLicense.
				XmlNode licenseNode				= doc.SelectSingleNode("/license");

				success							= licenseNode != null &&
												  BIALicenseManager.Instance.ValidateLicense(
														   licenseNode);

				if (!success)
				{
					form.ShowErrorMessage(Translator.TranslateUI("LicensePage6"));
				}

				if (success)
				{
					success						= BIALicenseManager.Instance.WriteLicense(licenseNode);

					if (!success)
					{
						form.ShowErrorMessage(Translator.TranslateUI("LicensePage7"));
					}
				}
			}
			
			return success;
		}

		/// <summary>
		/// Download demo license.
		/// </summary>
		protected bool DownloadDemoLicense()
		{
			bool success							= true;

			ErrorObject errorObject					= new ErrorObject();

			// Fields are checked in order and checking stops at the first problem, so only one
			// message appears. First name and last name share the same message.
			if (txtDemoFirstName.Text == "")
			{
				form.ShowErrorMessage(Translator.TranslateUI("LicensePage9"));
				success							= false;
			}
			
			if (success && txtDemoLastName.Text == "")
			{
				form.ShowErrorMessage(Translator.TranslateUI("LicensePage9"));
				success							= false;
			}
			
			if (success && txtDemoCompany.Text == "")
			{
				form.ShowErrorMessage(Translator.TranslateUI("LicensePage10"));
				success							= false;
			}
			
			if (success && txtDemoEmail.Text == "")
			{
				form.ShowErrorMessage(Translator.TranslateUI("LicensePage11"));
				success							= false;
			}
			
			if (success)
			{
				try
				{
					// The MailAddress constructor throws on a malformed address, so it serves here
					// only as a format check; for example, a value without an @ fails.
					new MailAddress(txtDemoEmail.Text);
				}
				catch
				{
					form.ShowErrorMessage(Translator.TranslateUI("LicensePage11"));
					success						= false;
				}
			}

			if (success)
			{
				// Success is the inverse of the Error flag on the object the manager returns. This
				// method shows no message of its own when the request fails.
				success							= !BIALicenseManager.Instance.DownloadDemoLicense(
															 txtDemoFirstName.Text,
															 txtDemoLastName.Text,
															 txtDemoCompany.Text,
															 txtDemoEmail.Text).Error;
			}

			return success;
		}

		/// <summary>
		/// Apply click.
		/// </summary>
		/// <param name="sender">Arg.</param>
		/// <param name="e">Arg.</param>
		protected void ApplyClick(Object sender,EventArgs e)
		{
			bool success							= true;

			// The finally block restores the default cursor even when the chosen operation throws.
			Cursor.Current						= Cursors.WaitCursor;

			try
			{
				if (success)
				{
					// With none of the three options checked, success stays true and the page is
					// only refreshed.
					if (rbnKey.Checked)
						success					= DownloadLicense();
					else if (rbnImport.Checked)
						success					= ImportLicense();
					else if (rbnDemo.Checked)
						success					= DownloadDemoLicense();
				}
			}
			finally
			{
				Cursor.Current					= Cursors.Default;
			}
			
			if (success)
			{
				// A successful apply re-reads the status. If the status is now Valid, every option
				// control and Apply are hidden, and the label shows the LicensePage12 text instead
				// of the manager's message.
				ValidateAndUpdateUI();

				if (BIALicenseManager.Instance.LicenseStatus ==
					LicenseStatus.Valid)
				{
					rbnKeep.Hide();
					rbnKey.Hide();
					txtKey.Hide();
					rbnImport.Hide();
					txtImport.Hide();
					btnImport.Hide();
					rbnDemo.Hide();
					lblDemoFirstName.Hide();
					txtDemoFirstName.Hide();
					lblDemoLastName.Hide();
					txtDemoLastName.Hide();
					lblDemoCompany.Hide();
					txtDemoCompany.Hide();
					lblDemoEmail.Hide();
					txtDemoEmail.Hide();
					
					btnApply.Hide();

					lblStatus.Text				= Translator.TranslateUI("LicensePage12");
				}
			}
		}

		/// <summary>
		/// Import click.
		/// </summary>
		/// <param name="sender">Arg.</param>
		/// <param name="e">Arg.</param>
		protected void ImportClick(Object sender,EventArgs e)
		{
			// The dialog lists .xml files; cancelling leaves the current path unchanged.
			OpenFileDialog openFileDialog1		= new OpenFileDialog();

			openFileDialog1.Filter				= "License File (*.xml)|*.xml";

			if (openFileDialog1.ShowDialog()		== DialogResult.OK)
			{
				txtImport.Text					= openFileDialog1.FileName;
			}
		}
		
		#endregion
		
		#region Overrides

		/// <summary>
		/// Hide.
		/// </summary>
		/// <returns>Success.</returns>
		public override bool Hide()
		{
			// Hides every control the page owns before the base class hides the page.
			lblStatus.Hide();
			rbnKeep.Hide();
			rbnKey.Hide();
			txtKey.Hide();
			rbnImport.Hide();
			txtImport.Hide();
			btnImport.Hide();
			rbnDemo.Hide();
			lblDemoFirstName.Hide();
			txtDemoFirstName.Hide();
			lblDemoLastName.Hide();
			txtDemoLastName.Hide();
			lblDemoCompany.Hide();
			txtDemoCompany.Hide();
			lblDemoEmail.Hide();
			txtDemoEmail.Hide();
			
			btnApply.Hide();

			return base.Hide();
		}
		
		/// <summary>
		/// Show.
		/// </summary>
		/// <returns>Success.</returns>
		public override bool Show()
		{
			// Shows every control except rbnDemo and Apply. ValidateAndUpdateUI then hides the
			// groups the current status rules out and shows rbnDemo when there is no licence.
			lblStatus.Show();
			rbnKeep.Show();
			rbnKey.Show();
			txtKey.Show();
			rbnImport.Show();
			txtImport.Show();
			btnImport.Show();

			lblDemoFirstName.Show();
			txtDemoFirstName.Show();
			lblDemoLastName.Show();
			txtDemoLastName.Show();
			lblDemoCompany.Show();
			txtDemoCompany.Show();
			lblDemoEmail.Show();
			txtDemoEmail.Show();
			
			ValidateAndUpdateUI();
			
			return base.Show();
		}

		/// <summary>
		/// Validate.
		/// </summary>
		/// <returns>Success.</returns>
		public override bool Validate()
		{
			bool success						= base.Validate();

			if (success)
			{
				// Leaving the page needs a Valid status from the manager, whichever option is
				// checked.
				success							= BIALicenseManager.Instance.LicenseStatus == LicenseStatus.Valid;
			}

			if (success)
			{
				// Logging the licence code and LogGUID through BIASupport does not affect the
				// result; any exception it throws is caught and ignored.
				try
				{
					String code					= BIALicenseManager.Instance.GetLicenseCode();
					String guid					= BIALicenseManager.Instance.LogGUID;

					BIASupport.BIASupport support	= new BIASupport.BIASupport();

					support.LogLicense(code,guid);
				}
				catch (Exception)
				{
				}
			}

			return success;
		}

		#endregion
	}
}
