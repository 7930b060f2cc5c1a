/*
 * Shows a read-only licence agreement and privacy statement as a wizard page, and turns the user's
 * accept or reject choice into the page's Condition. The constructor builds the controls and loads
 * both RTF files from the Common folder. InitializeUI lays them out inside contentBox, and Show
 * and Hide switch them on and off. The private accepted flag keeps the last validated choice, so
 * Show can restore the radio buttons when the user comes back to the page.
 */
using System.IO;
using System.Windows.Forms;

using Accelerator.BIASupport;
using Accelerator.GraphFlow;
using Accelerator.Registry;

namespace Accelerator.Pages
{
	/// <summary>
	/// Licence agreement and privacy statement page.
	/// </summary>
	internal class EulaPage : AcceleratorWizardInstallPage
	{
		/// <summary>
		/// Starts false, so the first Show preselects Reject; Validate later sets it from the radio
		/// buttons.
		/// </summary>
		private bool						accepted					= false;

		#region Variables

		protected RichTextBox				rtbText						= null;
		protected RichTextBox				privText						= null;
		
		protected RadioButton				rbnAccept					= null;
		protected RadioButton				rbnReject					= null;
		
		#endregion

		#region Initialization

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="Form">Form.</param>
		/// <param name="Wizard">Wizard.</param>
		public EulaPage(MainForm Form,Wizard Wizard)
			:base(Form,Wizard)
		{
			form.Font						= UIRegistry.MainFont;
			
			rbnReject						= new RadioButton();
			rbnReject.Name					= "RbnEulaReject";
			rbnReject.BackColor				= System.Drawing.Color.Transparent;
			form.Controls.Add(rbnReject);

			rbnAccept						= new RadioButton();
			rbnAccept.Name					= "RbnEulaAccept";
			rbnAccept.BackColor				= System.Drawing.Color.Transparent;
			form.Controls.Add(rbnAccept);
			
			rtbText							= new RichTextBox();
			rtbText.ReadOnly					= true;
			rtbText.BorderStyle				= BorderStyle.None;
			rtbText.BackColor					= System.Drawing.Color.White;
			rtbText.Name						= "RtbEulaText";
			form.Controls.Add(rtbText);

			// The agreement is read as rich text from the Common subfolder of the path GetExePath
			// returns.
			rtbText.LoadFile(
				Path.Combine(GlobalsRegistry.Instance.GetExePath(),"Common\\Eula.rtf"),
					RichTextBoxStreamType.RichText);

			privText							= new RichTextBox();
			privText.ReadOnly					= true;
			privText.BorderStyle				= BorderStyle.None;
			privText.BackColor					= System.Drawing.Color.White;
			privText.Name						= "RtbPrivacyText";
			form.Controls.Add(privText);
			
			// The single-argument overload also reads the file as RTF.
			privText.LoadFile(
				Path.Combine(GlobalsRegistry.Instance.GetExePath(),"Common\\PRIVACY.rtf"));
			
			accepted = false;
		}

		/// <summary>
		/// Initialize UI.
		/// </summary>
		/// <returns>Success.</returns>
		public override bool InitializeUI()
		{
			// The buttons stack upward from the bottom of contentBox: Reject sits 15 pixels above
			// the bottom edge and Accept sits directly above it.
			rbnReject.Left					= contentBox.Left + 20;
			rbnReject.Top					= contentBox.Bottom - 15 - rbnReject.Height;
			rbnReject.Width					= contentBox.Width - 40;

			rbnAccept.Left					= contentBox.Left + 20;
			rbnAccept.Top					= rbnReject.Top - rbnAccept.Height;
			rbnAccept.Width					= contentBox.Width - 40;

			rtbText.Left					= contentBox.Left + 15;
			rtbText.Top						= contentBox.Top + 15;
			rtbText.Width					= contentBox.Width - 30;
			// The agreement ends 150 pixels above Accept. The privacy text fills that band less
			// two 15-pixel gaps, so it is 150 - 15 - 15 = 120 pixels tall.
			rtbText.Height					= (rbnAccept.Top - rtbText.Top - 150);

			privText.Left					= contentBox.Left + 15;
			privText.Top						= rtbText.Bottom + 15;
			privText.Width					= contentBox.Width - 30;
			privText.Height					= (rbnAccept.Top - privText.Top - 15);
			
			rbnReject.Text					= Translator.TranslateUI("EulaReject");
			rbnAccept.Text					= Translator.TranslateUI("EulaAccept");
			
			return base.InitializeUI();
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Hide.
		/// </summary>
		/// <returns>Success.</returns>
		public override bool Hide()
		{
			bool success					= base.Hide();

			form.leftBox.ButtonEnabled	= true;

			rtbText.Hide();
			privText.Hide();
			
			rbnAccept.Hide();
			rbnReject.Hide();
			
			return success;
		}
		
		/// <summary>
		/// Show.
		/// </summary>
		/// <returns>Success.</returns>
		public override bool Show()
		{
			bool success					= base.Show();

			// Disables the left-box button while this page is shown; Hide enables it again.
			form.leftBox.ButtonEnabled	= false;
			
			rtbText.Show();
			privText.Show();
			
			rbnAccept.Show();
			rbnReject.Show();

			// Restores the last validated choice, so Reject stays preselected until the user has
			// accepted once.
			rbnReject.Checked			= !accepted;
			rbnAccept.Checked			= accepted;

			return success;
		}
		
		#endregion
		
		#region Overrides

		/// <summary>
		/// Validate.
		/// </summary>
		/// <returns>Success.</returns>
		public override bool Validate()
		{
			bool success					= base.Validate();

			if (success)
			{
				if (rbnAccept.Checked)
				{
					Condition					= "accept";
				}
				else
				{
					Condition					= "reject";
				}

				// Kept for Show. It is true when Reject is unchecked, which matches Accept as long
				// as one of the two is checked.
				accepted						= !rbnReject.Checked;
			}
			
			return success;
		}
		
		#endregion
	}
}
