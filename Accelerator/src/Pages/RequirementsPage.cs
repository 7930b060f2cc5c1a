/*
 * Checks installation prerequisites on a wizard page and shows each check's progress as it runs.
 * InitializeUI builds a Requirements collection whose members depend on the platform name, demo
 * mode, version name, install mode and license navigation version, and each Requirement adds its
 * own row to the list view when it is constructed. Validate runs the collection on a worker thread
 * while the UI thread keeps pumping messages. Each check reports through ItemChanged and
 * RequirementsChanged, which marshal back to the UI thread to update its row and the summary
 * panel. Passing checks store discovered versions and paths in GlobalsRegistry, and Show resets
 * the checks so they run again whenever the page is re-entered.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Management;
using System.Drawing;
using Microsoft.Win32;
using System.Resources;
using System.Xml;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Data.OleDb;

using MELMETIX.Corelib;

using Accelerator.Pages.UIForms;
using Accelerator.Registry;
using Accelerator.MELMETIX_Settings;
using Accelerator.Core;
using Accelerator.Core.InstallationActions;
using Accelerator.GraphFlow;
using Accelerator.Utilities;

using Action = Accelerator.Core.InstallationActions.Action;

namespace Accelerator.Pages
{
	/// <summary>
	/// Page which checks the installation requirements
	/// </summary>
    internal class RequirementsPage : AcceleratorWizardInstallPage
	{
		#region Components

		/// <summary>
		/// Holds the large status icon and the summary label above the list; its left edge, width
		/// and bottom are the reference points for laying out the list and the license button.
		/// </summary>
		protected Panel pnlStatus;
		protected PictureBox imgStatus;
		protected Label lblStatus;
		/// <summary>
		/// Row icons, indexed by casting an ActionStatus to int, so the five images added in the
		/// constructor must stay in the same order as the status values.
		/// </summary>
		protected ImageList imlStatusSmall;
		/// <summary>
		/// Summary icon images, indexed the same way as the small list, so the order of the five
		/// images must match that list.
		/// </summary>
		protected ImageList imlStatusLarge;
		/// <summary>
		/// One row per requirement, created by the Requirement constructor; sub-item 0 is the icon
		/// cell, then title, status text and message.
		/// </summary>
		protected ListView lstActions;
		/// <summary>
		/// Opens the license manager; Show displays it only in install mode with license navigation
		/// version 2, and Validate enables it only when the suite data directory is known.
		/// </summary>
		protected Button manageLicenseButtton;

		#endregion

		#region Members

		/// <summary>
		/// Rebuilt on every InitializeUI call, reset by Show and run by Validate; Show dereferences
		/// it, so InitializeUI must run first.
		/// </summary>
		protected Requirements requirements;
		/// <summary>
		/// Recomputed from GlobalsRegistry.pageTag in both InitializeUI and Show; any tag other
		/// than "install" means uninstall mode.
		/// </summary>
		protected bool installMode;
		
		/// <summary>
		/// Prevents the requirements from being re-executed when the user goes back and forth between pages.
		/// </summary>
		protected bool isValid;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the RequirementsPage class
		/// </summary>
		/// <param name="Form">A reference to MainForm</param>
        /// <param name="Wizard">A reference to the Wizard</param>
		public RequirementsPage(MainForm Form, GraphFlow.Wizard Wizard) : base(Form, Wizard)
		{
			// This page is automatically validated
			PageType = WizardPageType.AutomaticValidate;
			// Only a default until InitializeUI reads the page tag.
			installMode = true;

			// Set up images for the requirements
			this.imlStatusSmall = new ImageList();
			this.imlStatusSmall.ImageSize = new Size(16, 16);
			this.imlStatusSmall.ColorDepth = ColorDepth.Depth32Bit;
			// Order matters: image index 0 is shown before any check runs, and each later index is
			// reached by casting a status to int.
			this.imlStatusSmall.Images.Add(System.Drawing.Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Accelerator.Resources.Unknown16.bmp")));
			this.imlStatusSmall.Images.Add(System.Drawing.Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Accelerator.Resources.Running16.png")));
			this.imlStatusSmall.Images.Add(System.Drawing.Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Accelerator.Resources.Warning16.bmp")));
			this.imlStatusSmall.Images.Add(System.Drawing.Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Accelerator.Resources.Error16.bmp")));
			this.imlStatusSmall.Images.Add(System.Drawing.Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Accelerator.Resources.Success16.bmp")));

			this.imlStatusLarge = new ImageList();
			// Matches the 41 x 41 PictureBox below so the summary icon is drawn at its native
			// size.
			this.imlStatusLarge.ImageSize = new Size(41, 41);
			this.imlStatusLarge.ColorDepth = ColorDepth.Depth32Bit;
			this.imlStatusLarge.Images.Add(System.Drawing.Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Accelerator.Resources.Unknown41.bmp")));
			this.imlStatusLarge.Images.Add(System.Drawing.Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Accelerator.Resources.Running41.png")));
			this.imlStatusLarge.Images.Add(System.Drawing.Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Accelerator.Resources.Warning41.bmp")));
			this.imlStatusLarge.Images.Add(System.Drawing.Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Accelerator.Resources.Error41.bmp")));
			this.imlStatusLarge.Images.Add(System.Drawing.Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Accelerator.Resources.Success41.bmp")));

			// Create the actual UI
			this.pnlStatus = new Panel();
			this.pnlStatus.Name = "PnlRequirementsStatus";
			this.pnlStatus.Left = 8;
			// The panel sits 8 px inside the content box and spans its width minus 8 px on each
			// side.
			this.pnlStatus.Top = this.contentBox.Top + 8;
			this.pnlStatus.Width = this.contentBox.Width - 16;
			this.pnlStatus.Height = 51;
			this.pnlStatus.BorderStyle = BorderStyle.None;
			this.pnlStatus.BackColor = Color.Transparent;
			this.form.Controls.Add(this.pnlStatus);

			this.imgStatus = new PictureBox();
			this.imgStatus.Name = "ImgRequirementsStatus";
			this.imgStatus.Left = 3;
			this.imgStatus.Top = 3;
			this.imgStatus.Width = 41;
			this.imgStatus.Height = 41;
			// Starts with the first image until RequirementsChanged picks one from the
			// collection's status.
			this.imgStatus.Image = this.imlStatusLarge.Images[0];
			this.pnlStatus.Controls.Add(this.imgStatus);

			this.lblStatus = new Label();
			this.lblStatus.Name = "LblRequirementsStatus";
			this.lblStatus.Left = 56;
			this.lblStatus.Top = 8;
			this.lblStatus.AutoSize = true;
			this.lblStatus.BackColor = Color.Transparent;
			this.lblStatus.Font = Registry.UIRegistry.InstallMainStatusHeadingFont;
			this.pnlStatus.Controls.Add(this.lblStatus);

			this.lstActions = new ListView();
			this.lstActions.Name = "LstRequirementsActions";
			this.lstActions.Left = this.pnlStatus.Left;
			// Vertical layout, worked through: the panel top is contentBox.Top + 8 and its height
			// is 51, so the list starts at contentBox.Top + 74 and stops 15 px above the content
			// box bottom.
			this.lstActions.Top = this.pnlStatus.Bounds.Bottom + 15;
            this.lstActions.Width = this.pnlStatus.Width;
			this.lstActions.Height = this.contentBox.Bottom - this.lstActions.Top - 15;
			this.lstActions.View = View.Details;
			this.lstActions.MultiSelect = false;
			this.lstActions.SmallImageList = this.imlStatusSmall;
			// Double-clicking a row either opens the license manager or shows that row's full
			// message.
			this.lstActions.DoubleClick += new EventHandler(ActionsDoubleClick);
			this.lstActions.FullRowSelect = true;
			this.form.Controls.Add(this.lstActions);

			// Create the license button
			this.manageLicenseButtton = new Button();
			this.manageLicenseButtton.Name = "manageLicenseButtton";
			this.manageLicenseButtton.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
			// Height and Width are read before AutoSize and the real text are applied, so the
			// button is placed 5 px above the list and right-aligned to it using its size at
			// construction; the right and bottom anchors keep it in place if the form resizes.
			this.manageLicenseButtton.Top = this.lstActions.Top - 5 - this.manageLicenseButtton.Height;
			this.manageLicenseButtton.Left = this.lstActions.Right - this.manageLicenseButtton.Width;
			// Placeholder text only; InitializeUI replaces it with the translated license title.
			this.manageLicenseButtton.Text = "l";
            this.manageLicenseButtton.Image = Properties.Resources.License;
            this.manageLicenseButtton.ImageAlign = ContentAlignment.MiddleLeft;
            this.manageLicenseButtton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.manageLicenseButtton.TextAlign = ContentAlignment.MiddleRight;
			this.manageLicenseButtton.UseVisualStyleBackColor = true;
			this.manageLicenseButtton.FlatStyle = FlatStyle.Flat;
			this.manageLicenseButtton.AutoSize = true;
			this.manageLicenseButtton.BackColor = Color.White;
			this.manageLicenseButtton.Click += new EventHandler(manageLicenseButtonClick);
			this.form.Controls.Add(this.manageLicenseButtton);
			// Keeps the button drawn above controls that were added to the form earlier.
			this.manageLicenseButtton.BringToFront();
		}
		#endregion

		#region Performing validation on entering, double-clicking actions, etc.
			
		/// <summary>
		/// Initializes the UI
		/// </summary>
		public override bool InitializeUI()
		{
			// Initialize form font
			this.form.Font = UIRegistry.MainFont;
			// The mode is read here because the set of requirements built below depends on it.
			installMode = GlobalsRegistry.pageTag == "install";

			this.manageLicenseButtton.Text = Translator.TranslateUI("LicenseTitle", default(LangContext));
			
			// Initialize UI strings
			this.lblStatus.Text = Translator.TranslateUI("ActionStatusWaiting", default(LangContext));

			// Columns are rebuilt on every call, so repeated initialization does not stack
			// duplicate columns.
			this.lstActions.Columns.Clear();
			this.lstActions.Columns.Add("").Width = 24;
			this.lstActions.Columns.Add(Translator.TranslateUI("ClmInstallationAction", default(LangContext))).Width = 300;
			this.lstActions.Columns.Add(Translator.TranslateUI("ClmInstallationStatus", default(LangContext))).Width = 70;
			// The message column takes the width that remains after the fixed columns and 20 px of
			// margin; for a 600 px list that is 600 - 20 - 24 - 300 - 70 = 186 px.
			this.lstActions.Columns.Add(Translator.TranslateUI("ClmInstallationMessage", default(LangContext))).Width = this.lstActions.Width - 20 - 24 - 300 - 70;
			// Clearing first matters because every Requirement constructed below appends a new row
			// to this list.
			this.lstActions.Items.Clear();

			// Set up the requirements
			this.requirements = new Requirements(new ActionsDelegate(RequirementsChanged));
			// A platform name other than the two tested here adds no platform checks, which leaves
			// only the install-mode checks.
			if (AcceleratorRegistry.Instance.PlatformName == "SqlServer")
			{
                // In demo mode the SQL Server and Integration Services checks are left out, but
                // the Analysis Services check is still added.
                if (GlobalsRegistry.DemoMode == false)
                {
                    this.requirements.Items.Add(new ReqCheckSqlServer(new ActionDelegate(ItemChanged), this.lstActions));
                    this.requirements.Items.Add(new ReqCheckIntegrationServices(new ActionDelegate(ItemChanged), this.lstActions));
                }
				
				this.requirements.Items.Add(new ReqCheckAnalysisServer(new ActionDelegate(ItemChanged), this.lstActions));
			}
			else if (AcceleratorRegistry.Instance.PlatformName == "InMemory")
			{
				this.requirements.Items.Add(new ReqCheckInMemoryDatabase(new ActionDelegate(ItemChanged), this.lstActions));
                this.requirements.Items.Add(new ReqCheckInMemoryImport(new ActionDelegate(ItemChanged), this.lstActions));
				this.requirements.Items.Add(new ReqCheckInMemoryScheduler(new ActionDelegate(ItemChanged), this.lstActions));
				// The match is case-insensitive, so a version name such as "BIACDK..." also adds
				// the Excel executable check.
				if (GlobalsRegistry.VersionName.StartsWith("biacdk", true, System.Globalization.CultureInfo.InvariantCulture))
				{
					this.requirements.Items.Add(new ReqCheckInMemoryExcelExecutable(new ActionDelegate(ItemChanged), this.lstActions));
				}
			}

			// These requirements aren't needed in uninstall mode
			if (installMode)
			{
				// List rows appear in the order the requirements are added, which is also their
				// order in the collection.
				this.requirements.Items.Add(new ReqCheckMelmetixSuite(new ActionDelegate(ItemChanged), this.lstActions));				
                // The license check is added only for license navigation version 2, the same
                // condition Show uses for the license button.
                if (GlobalsRegistry.LicenseNavigationVersion == 2)
                {
                    this.requirements.Items.Add(new ReqCheckLicense(new ActionDelegate(ItemChanged), this.lstActions));

                }
            }
            
			// Now initialize everything
			return base.InitializeUI();
		}

		/// <summary>
		/// Called when the user double-clicks an action
		/// </summary>
		protected void ActionsDoubleClick(object sender, EventArgs e)
		{
			// MultiSelect is off, so at most one row can be selected; a double-click on empty
			// space does nothing.
			if (this.lstActions.SelectedItems.Count == 1)
			{
				foreach (Requirement action in this.requirements.Items) 
				{
					// Rows are matched to requirements by object reference, because each
					// requirement keeps the ListViewItem it created.
					if (action.ListItem == this.lstActions.SelectedItems[0])
					{
                        // The license row opens the license manager instead of showing a message,
                        // even when it carries a message.
                        if (action is ReqCheckLicense)
                        {
                            LicenseManagerForm licenseForm = new LicenseManagerForm();
                            licenseForm.ShowDialog();
                            // Clearing isValid forces the next Validate to rerun every check, so a
                            // license changed in the dialog is picked up.
                            this.isValid = false;
                            this.Validate();
                        }else if(action.Message != "") // else it is an action that requires a popup message
                        {
							// The icon follows the row's status; any status other than Warning or
							// Error shows an information icon.
							MessageBoxIcon icon;
							if (action.Status == ActionStatus.Warning)
								icon = MessageBoxIcon.Warning;
							else if (action.Status == ActionStatus.Error)
								icon = MessageBoxIcon.Error;
							else icon = MessageBoxIcon.Information;
							form.ShowMessage(action.Message, Translator.TranslateUI("ClmInstallationMessage", default(LangContext)), icon);
						}
						// Stops after the first match, since each row belongs to exactly one
						// requirement.
						break;
					}
				}
			}
		}

        /// <summary>
        /// Does the same as double-clicking the license row: shows the license manager modally and
        /// then reruns every check.
        /// </summary>
        protected void manageLicenseButtonClick(Object sender, EventArgs e)
        {
            LicenseManagerForm licenseForm = new LicenseManagerForm();
            licenseForm.ShowDialog();
            this.isValid = false;
            this.Validate();
            
        }

		#endregion

		#region Wizard page events

		/// <summary>
		/// Called when the page is being hidden
		/// </summary>
		public override bool Hide()
		{
			// The page's own controls live directly on the shared form, so they must be hidden
			// here before the base page hides its own.
			this.pnlStatus.Hide();
			this.lstActions.Hide();
            this.manageLicenseButtton.Hide();
			return base.Hide();
		}
		/// <summary>
		/// Called when the page is being shown
		/// </summary>
		public override bool Show()
		{
			// The mode is re-read because the page tag can change between visits.
			installMode = GlobalsRegistry.pageTag == "install";
			
			// The base page is shown first; the page's own controls and the checks are then set up
			// on top of it.
			base.Show();
			this.pnlStatus.Show();
			this.lstActions.Show();
            // In any other case the button is not shown here.
            if (installMode && GlobalsRegistry.LicenseNavigationVersion == 2)
            {
                this.manageLicenseButtton.Show();
            } 

            // Resetting plus clearing isValid makes the next Validate run every check again
            // instead of reusing earlier results.
            this.requirements.Reset();
			this.isValid = false;

			// Uninstall mode hides the form's left and right boxes while this page is visible.
			if (!installMode)
			{
				form.leftBox.Hide();
				form.rightBox.Hide();
			}


			// Always reports success; the checks themselves run later in Validate.
			return true;			
		}
		/// <summary>
		/// Called when the page needs to be validated
		/// </summary>
		public override bool Validate()
		{
			// The checks run only when the base validation passes.
			bool success = base.Validate();
			if (success)
			{				
				// The first call after Show runs the checks and returns false even if they all
				// pass, so the page stays put and the user sees the results; a later call returns
				// true once isValid has been set.
				if (!this.isValid)
				{
					// Blocks until every check has finished, while still pumping UI messages.
					this.requirements.Execute();
					// Warnings count as passing; only an Error status, or one that is neither
					// Success nor Warning, keeps the page invalid.
					this.isValid = (this.requirements.Status == ActionStatus.Success || this.requirements.Status == ActionStatus.Warning);
					// Returning false here keeps the wizard on this page after the first run.
					success = false;
				}
				else
				{
					// Results from the previous run are reused, so no check is executed again.
					success = true;
				}

				
			}
            // Runs whether validation passed or not; the data directory is non-null only once the
            // suite settings have found it, as the suite check requires.
            this.manageLicenseButtton.Enabled = (MELMETIXSuiteSettings.Instance.ANTServerDataDirectory != null);

            

            return success;
		}

		#endregion

		#region Events

		/// <summary>
		/// Called when the progress of a requirement check changes
		/// </summary>
		public void ItemChanged(Action Item)
		{
			// Checks report from the worker thread, so updates are re-sent to the UI thread
			// through Invoke, which waits for the UI thread to run them.
			if (this.lstActions.InvokeRequired)
			{
				this.lstActions.Invoke(new ActionDelegate(ItemChanged), Item);
				return;
			}
			// Every item in the collection is a Requirement, so the cast holds for items created
			// in InitializeUI.
			Requirement req = (Requirement)Item;
			// The status value doubles as the image index, relying on the icon order set up in the
			// constructor.
			req.ListItem.ImageIndex = (int)Item.Status;
			// Sub-item 2 is the status column and sub-item 3 the message column, following the row
			// layout built in the Requirement constructor.
			req.ListItem.SubItems[2].Text = req.StatusText;
			req.ListItem.SubItems[3].Text = Item.Message;
		}

		/// <summary>
		/// Called when the progress of the group of requirements checks changes
		/// </summary>
		public void RequirementsChanged()
		{
			// Same marshalling as ItemChanged, applied to the summary label and icon.
			if (this.lblStatus.InvokeRequired)
			{
				this.lblStatus.Invoke(new ActionsDelegate(RequirementsChanged));
				return;
			}
			// Uses the large icon list with the same status-to-index cast as the row icons.
			this.imgStatus.Image = this.imlStatusLarge.Images[(int)this.requirements.Status];
			this.lblStatus.Text = this.requirements.StatusText;
		}

		#endregion
	}

	/// <summary>
	/// Allows a collection of Requirement objects to be executed in order
	/// </summary>
	public class Requirements : Actions
	{
		/// <summary>
		/// Initializes a new instance of the Requirements class
		/// </summary>
		public Requirements(ActionsDelegate ActionsDelegate) : base(ActionsDelegate)
		{
		}

		/// <summary>
		/// Executes all actions
		/// </summary>
		public override void Execute()
		{
			// The checks run on a separate thread so the UI thread stays free to process the
			// Invoke calls coming from ItemChanged and RequirementsChanged.
			Thread T = ThreadDispenser.GetThread(new ThreadStart(base.Execute));
			
			T.Name = "AcceleratorRequirements";			
			T.Start();
			// The UI thread waits by pumping messages rather than joining the thread; a plain Join
			// would block the Invoke calls the worker waits on, and neither thread could continue.
			while (T.ThreadState != System.Threading.ThreadState.Stopped)
			{
				System.Windows.Forms.Application.DoEvents();
			}
		}

		/// <summary>
		/// Gets the status of the series of requirements
		/// </summary>
		public string StatusText
		{
			get
			{
				string retval = "";
				// Maps each status to its translated text; a status not listed here yields an
				// empty string.
				switch (this.Status)
				{
					case ActionStatus.Waiting:
						retval = Translator.TranslateUI("ActionStatusWaiting", default(LangContext));
						break;
					case ActionStatus.Running:
						retval = Translator.TranslateUI("ActionStatusRunning", default(LangContext));
						break;
					case ActionStatus.Warning:
						retval = Translator.TranslateUI("ActionStatusWarning", default(LangContext));
						break;
					case ActionStatus.Error:
						retval = Translator.TranslateUI("ActionStatusError", default(LangContext));
						break;
					case ActionStatus.Success:
						retval = Translator.TranslateUI("ActionStatusSuccess", default(LangContext));
						break;
				}
				return retval;
			}
		}
	}

	/// <summary>
	/// Describes a pre-installation requirement
	/// </summary>
	public class Requirement : Action
	{
		#region Members

		/// <summary>
		/// The row this requirement owns; status callbacks and double-click lookups find the row
		/// through this reference.
		/// </summary>
		public ListViewItem ListItem;

		#endregion

		/// <summary>
		/// Initializes a new instance of the Requirement class
		/// </summary>
		public Requirement(string Title, ActionDelegate Callback, ListView LstActions) : base(Title, Callback)
		{
			// The row is added as soon as the requirement is constructed, with an empty icon cell
			// followed by title, current status text and an empty message.
			this.ListItem = LstActions.Items.Add("");
			this.ListItem.SubItems.Add(this.Title);
			this.ListItem.SubItems.Add(this.StatusText);
			this.ListItem.SubItems.Add("");
		}

		/// <summary>
		/// Gets the status of this action
		/// </summary>
		public string StatusText
		{
			get
			{
				string retval = "";
				switch (this.Status)
				{
					case ActionStatus.Waiting:
						retval = Translator.TranslateUI("ActionStatusWaiting", default(LangContext));
						break;
					case ActionStatus.Running:
						retval = Translator.TranslateUI("ActionStatusRunning", default(LangContext));
						break;
					case ActionStatus.Warning:
						retval = Translator.TranslateUI("ActionStatusWarning", default(LangContext));
						break;
					case ActionStatus.Error:
						retval = Translator.TranslateUI("ActionStatusError", default(LangContext));
						break;
					case ActionStatus.Success:
						retval = Translator.TranslateUI("ActionStatusSuccess", default(LangContext));
						break;
				}
				return retval;
			}
		}
	}
	/// <summary>
	/// Checks if integration services is installed
	/// </summary>
	public class ReqCheckIntegrationServices : Requirement
	{
		/// <summary>
		/// Initializes a new instance of the ReqCheckIntegrationServices class
		/// </summary>
		public ReqCheckIntegrationServices(ActionDelegate Callback, ListView LstActions) : base(string.Format(Translator.TranslateUI("ReqCheckIntegrationServices", default(LangContext)), AcceleratorRegistry.Instance.PlatformVersion), Callback, LstActions)
		{
		}

		/// <summary>
		/// Executes the action
		/// </summary>
		public override void Execute()
		{
			// Every check follows the same pattern: report Running, do the work, set the final
			// status and message, then report again.
			this.Status = ActionStatus.Running;
			this.actionDelegate(this);

			try
			{
				// Asking the local server for its version serves as the availability probe; the
				// returned version string itself is not used.
				Microsoft.SqlServer.Dts.Runtime.Application myApplication = new Microsoft.SqlServer.Dts.Runtime.Application();
				string Version = "";
				myApplication.GetServerInfo("localhost", out Version);
				this.Status = ActionStatus.Success;
			}
			catch (Exception)
			{
				// Any failure, including a missing runtime or an unreachable local server,
				// produces this single translated message.
				this.Status = ActionStatus.Error;
				this.Message = Translator.TranslateUI("ReqErrorIntegrationServices", default(LangContext));
			}

			this.actionDelegate(this);
		}
	}
	/// <summary>
	/// Checks if SQL Server is available
	/// </summary>
	public class ReqCheckSqlServer : Requirement
	{
		/// <summary>
		/// Initializes a new instance of the ReqCheckSqlServer class
		/// </summary>
		public ReqCheckSqlServer(ActionDelegate Callback, ListView LstActions) : base(string.Format(Translator.TranslateUI("ReqCheckSqlServer", default(LangContext)), AcceleratorRegistry.Instance.PlatformVersion.ToString()), Callback, LstActions)
		{
		}
		/// <summary>
		/// Executes the action
		/// </summary>
		public override void Execute()
		{
			this.Status = ActionStatus.Running;
			this.actionDelegate(this);
			
			try
			{
                // Relies on SQL Server instance information gathered elsewhere; an empty list
                // fails with the same message as an unsupported version.
                if (GlobalsRegistry.SqlServerInstanceInfos.Count > 0)
				{
                    // The version rule lives in PlatformSettings; this check only turns its result
                    // into a status.
                    if (PlatformSettings.Instance.ValidateSqlServerVersion(GlobalsRegistry.SqlServerInstanceInfos))
						this.Status = ActionStatus.Success;
					else
					{
						this.Message = string.Format(Translator.TranslateUI("ReqErrorInstance", default(LangContext)), AcceleratorRegistry.Instance.PlatformVersion);
						this.Status = ActionStatus.Error;
                    }
                }
                else
                {
                    this.Message = string.Format(Translator.TranslateUI("ReqErrorInstance", default(LangContext)), AcceleratorRegistry.Instance.PlatformVersion);
                    this.Status = ActionStatus.Error;
                }
			}
			catch (Exception e)
			{
				// Unexpected errors show the exception's own message in the row.
				this.Status = ActionStatus.Error;
				this.Message = e.Message;
			}

			this.actionDelegate(this);
		}


    }

	/// <summary>
	/// Checks if Analysis Services is available
	/// </summary>
	public class ReqCheckAnalysisServer : Requirement
	{
		/// <summary>
		/// Initializes a new instance of the ReqCheckAnalysisServer class
		/// </summary>
		public ReqCheckAnalysisServer(ActionDelegate Callback, ListView LstActions) : base(string.Format(Translator.TranslateUI("ReqCheckAnalysisServer", default(LangContext)), AcceleratorRegistry.Instance.PlatformVersion), Callback, LstActions)
		{
		}
		/// <summary>
		/// Executes the action
		/// </summary>
		public override void Execute()
		{
			this.Status = ActionStatus.Running;
			this.actionDelegate(this);

			try
			{
                // Relies on Analysis Services instance information gathered elsewhere; an empty
                // list is reported as an Error.
                if (GlobalsRegistry.AnalysisServicesInstanceInfos.Count > 0)
				{
                    if (PlatformSettings.Instance.ValidateASVersion(GlobalsRegistry.AnalysisServicesInstanceInfos))
						this.Status = ActionStatus.Success;
					else
					{
						this.Message = string.Format(Translator.TranslateUI("ReqErrorASInstance", default(LangContext)), AcceleratorRegistry.Instance.PlatformVersion);
						this.Status = ActionStatus.Success;
                        
                    }
                }
                else
                {
                    this.Message = string.Format(Translator.TranslateUI("ReqErrorASInstance", default(LangContext)), AcceleratorRegistry.Instance.PlatformVersion);
                    this.Status = ActionStatus.Error;
                }
			}
			catch (Exception e)
			{
				this.Status = ActionStatus.Error;
				this.Message = e.Message;
			}
       
			this.actionDelegate(this);
		}
	}

	/// <summary>
	/// Checks if the suite server is installed and has a supported version
	/// </summary>
	public class ReqCheckMelmetixSuite : Requirement
	{
		/// <summary>
		/// Initializes a new instance of the ReqCheckMelmetixSuite class
		/// </summary>
		public ReqCheckMelmetixSuite(ActionDelegate Callback, ListView LstActions) : base(Translator.TranslateUI("ReqCheckSuite", default(LangContext)), Callback, LstActions)
		{
		}

		/// <summary>
		/// Returns the suite's major version as text, for example "21" for major version 21.
		/// </summary>
		private string GetAntServerFileVersion()
		{
			return MELMETIXSuiteSettings.Instance.MELMETIXMajorVersion.ToString();
		}

		/// <summary>
		/// Returns the build number as stored in the suite settings.
		/// </summary>
		private int GetAntServerBuildNumber()
		{
			return MELMETIXSuiteSettings.Instance.MELMETIXBuildNumber;
		}

		/// <summary>
		/// Executes the action
		/// </summary>
		public override void Execute()
		{
			this.Status = ActionStatus.Running;
			this.actionDelegate(this);

			try
			{
                
                // Starts as Error so that only finding the service moves the check forward.
                Status = ActionStatus.Error;
                ServiceController[] services = ServiceController.GetServices();
                foreach (ServiceController service in services)
                {
                    // Service names are compared case-insensitively against "AntServer".
                    if (String.Compare(service.ServiceName.ToString(), "AntServer", true) == 0)
                    {
                        Status = ActionStatus.Success;
                        break;
                    }
                }
                
                if (Status == ActionStatus.Error)
                {
                    Message = String.Format(Translator.TranslateUI("ReqErrorMelmetix1"), LangContext.General);
                }

                if (Status == ActionStatus.Success)
                {

                    // Settings are loaded only after the service is found; the data directory,
                    // version and build number used below depend on this call.
                    MELMETIXSuiteSettings.Instance.Initialize();

                    DirectoryInfo ANTServerDir = MELMETIXSuiteSettings.Instance.ANTServerDataDirectory;
                    // A null data directory means the suite settings could not locate their data
                    // folder.
                    if (ANTServerDir == null)
                    {
                        Status = ActionStatus.Error;
                        Message = String.Format(Translator.TranslateUI("ReqErrorMelmetix1"), LangContext.General);
                    }
                    else
                    {
                        
                        XmlDocument doc = new XmlDocument();

                        // license.xml must exist in the server data directory for the check to
                        // continue.
                        string licenseSSIStatusPath = ANTServerDir.FullName + "\\license.xml";
                        FileInfo file = new FileInfo(licenseSSIStatusPath);
                        if (!file.Exists)
                        {
                            Message = Translator.TranslateUI("ReqErrorMelmetix3", default(LangContext));
                            Status = ActionStatus.Error;
                        }
                        else
                        {
                            // Loading parses the file, so malformed XML throws and is reported
                            // through the catch block below.
                            doc.Load(licenseSSIStatusPath);
                        	// Only major versions 19 and 21 are accepted; for example 20 fails
                        	// here whatever the build number.
                        	if (MELMETIXSuiteSettings.Instance.MELMETIXMajorVersion != 19 && MELMETIXSuiteSettings.Instance.MELMETIXMajorVersion != 21)
                            {
                                this.Status = ActionStatus.Error;
                                this.Message = string.Format(Translator.TranslateUI("ReqErrorMelmetix2017Update2Required"), LangContext.General);
                                // The same translated message serves both version failures; the
                                // phrase replacement only changes translations that contain that
                                // exact phrase.
                                this.Message = this.Message.Replace("2017 Update 2", "2018");

                            }
                            else if (AcceleratorRegistry.Instance.PlatformName == "InMemory" && MELMETIXSuiteSettings.Instance.MELMETIXBuildNumber < 11618)
                            {
                                // The build-number floor applies only to the InMemory platform;
                                // for example major 21 with build 11000 fails on InMemory but
                                // passes on SqlServer.
                                this.Status = ActionStatus.Error;
                                this.Message = string.Format(Translator.TranslateUI("ReqErrorMelmetix2017Update2Required"), LangContext.General);
                                this.Message = this.Message.Replace("2017 Update 2", "2018");
                            }
                            else
                            {
                                // Later steps read the accepted version and build number from
                                // GlobalsRegistry.
                                GlobalsRegistry.Instance.AntserverFileVersion = GetAntServerFileVersion();
                                GlobalsRegistry.Instance.AntserverBuildNumber = GetAntServerBuildNumber();

                            }
                        }
                    }
                }
            }
			catch (Exception e)
			{
				this.Status = ActionStatus.Error;
				this.Message = e.Message;
			}
			
			this.actionDelegate(this);
		}
	}

    /// <summary>
    /// Asks the license manager to refresh the license status, passing only when it returns Valid,
    /// and always shows the returned message.
    /// </summary>
    public class ReqCheckLicense : Requirement
    {
        /// <summary>
        /// Initializes a new instance of the ReqCheckLicense class
        /// </summary>
        public ReqCheckLicense(ActionDelegate Callback, ListView LstActions) : base(Translator.TranslateUI("ReqCheckLicense", default(LangContext)), Callback, LstActions)
        {
        }



        /// <summary>
        /// Executes the action
        /// </summary>
        public override void Execute()
        {
            this.Status = ActionStatus.Running;
            this.actionDelegate(this);

            // The returned message is copied to the row even when the license is valid.
            LicenseStatus status = BIALicenseManager.Instance.UpdateLicenseStatus(out string message);
            this.Message = message;

            if (status != LicenseStatus.Valid)
                this.Status = ActionStatus.Error;
            else
                this.Status = ActionStatus.Success;

            this.actionDelegate(this);
        }
    }

    /// <summary>
	/// Checks if In-Memory database server is available and on build number >= 42
	/// </summary>
	public class ReqCheckInMemoryDatabase : Requirement
	{
		/// <summary>
		/// Initializes a new instance of the ReqCheckInMemoryDatabase class
		/// </summary>
		public ReqCheckInMemoryDatabase(ActionDelegate Callback, ListView LstActions) : base(Translator.TranslateUI("ReqCheckInMemoryDatabase", default(LangContext)), Callback, LstActions)
		{
		}
		/// <summary>
		/// Executes the action
		/// </summary>
		public override void Execute()
		{
			this.Status = ActionStatus.Running;
			this.actionDelegate(this);

			try
			{
				// Starts as Error so that only finding the "tiServer" service, compared
				// case-insensitively, moves the check forward.
				Status = ActionStatus.Error;
				ServiceController[] services = ServiceController.GetServices();
                foreach (ServiceController service in services)
                {
                    if (String.Compare(service.ServiceName.ToString(), "tiServer", true) == 0)
                    {
                        Status = ActionStatus.Success;
                        break;
                    }
                }

                if (Status == ActionStatus.Error)
                {
                    Message = String.Format(Translator.TranslateUI("ReqErrorInMemoryServerNotFound"), LangContext.General);
                }

                if (Status == ActionStatus.Success)
				{
					RegistryKey rk;
					// In x86 mode on a 64-bit system the 64-bit registry view is opened
					// explicitly; otherwise the process's default view of HKLM is used.
					if (GlobalsRegistry.Instance.x86Mode && Environment.Is64BitOperatingSystem)
						rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
							RegistryView.Registry64);
					else
						rk = Microsoft.Win32.Registry.LocalMachine;

					// The service's registry key supplies the path to its executable through the
					// ImagePath value.
					RegistryKey tiserver = rk.OpenSubKey(@"SYSTEM\CurrentControlSet\services\tiServer", false);
	                
					string imagePath = null;

					if(tiserver != null)
					{
						imagePath = tiserver.GetValue("ImagePath").ToString();
					}
					else
					{
						Status = ActionStatus.Error;
						Message = String.Format(Translator.TranslateUI("ReqErrorInMemoryServerNotFound"), LangContext.General);
					}
					
					if (imagePath != null && Status == ActionStatus.Success)
					{
						// Quotes are stripped so that a quoted path such as "C:\dir\server.exe"
						// becomes a plain file path.
						imagePath = imagePath.Replace("\"", "");
						FileInfo inMemoryExe = new FileInfo(imagePath);
	                    
						if (inMemoryExe.Exists)
						{
							FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(imagePath);
	                        
							if (fileVersion.FilePrivatePart < 42) // 15.0.0.42
							{
								Status = ActionStatus.Error;
								Message = string.Format(Translator.TranslateUI("ReqErrorInMemoryInsufficientVersion"), LangContext.General);
							}
							else
							{

								FileInfo DataDirectoryFile = new FileInfo(imagePath);

								// The settings file is expected in the same folder as the server
								// executable.
								DataDirectoryFile = new FileInfo(Path.Combine(DataDirectoryFile.DirectoryName, "targitdb.ini"));
								if (DataDirectoryFile.Exists)
								{
									string directory = ReadDataDirFromIniFile(DataDirectoryFile);

									// An empty result means no data_dir line was found, or the
									// line had nothing after the equals sign; both count as
									// missing settings.
									if(directory != "")
									{
										// These three values are stored only when every step has
										// passed, so later steps see them all set or none set by
										// this check.
										GlobalsRegistry.Instance.InMemoryDatabaseExecutable = imagePath;
										GlobalsRegistry.Instance.InMemoryDatabaseVersion = fileVersion;
										GlobalsRegistry.Instance.InMemoryDataFolder = new DirectoryInfo(directory);
									}
                                    else
                                    {
                                        Status = ActionStatus.Error;
                                        Message = string.Format(Translator.TranslateUI("ReqErrorInMemoryServerSettingsNotFound"), LangContext.General);
                                    }

								}
                                else
                                {
                                    Status = ActionStatus.Error;
                                    Message = string.Format(Translator.TranslateUI("ReqErrorInMemoryServerSettingsNotFound"), LangContext.General);
                                }
                            }

						}
						else
						{
							Status = ActionStatus.Error;
							Message = string.Format(Translator.TranslateUI("ReqErrorInMemoryServerNotFound"), LangContext.General);
						}
					}
				}
			}
			catch (Exception e)
			{
				this.Status = ActionStatus.Error;
				this.Message = e.Message;
			}

			this.actionDelegate(this);
		}

		/// <summary>
		/// Returns the text after the first line that begins with "data_dir=" in any letter case,
		/// for example "DATA_DIR=D:\Data" gives "D:\Data"; returns an empty string when no line
		/// matches.
		/// </summary>
		private string ReadDataDirFromIniFile(FileInfo file)
		{
			string dataDir = "";

			bool dir_found = false;
			using (StreamReader sr = new StreamReader(file.FullName))
			{
				// Reading stops at the first matching line, so any later data_dir lines are
				// ignored.
				while (!sr.EndOfStream && !dir_found)
				{
					dataDir = sr.ReadLine();
					// Only the start of the line is tested, so a line with leading spaces before
					// the key does not match.
					if (dataDir.ToLower().StartsWith("data_dir="))
					{
						dir_found = true;
					}
				}
			}

			// Removing 9 characters drops exactly the "data_dir=" prefix.
			if (dir_found)
				return dataDir.Remove(0, 9);
			else
				return "";
		}
	}
}
