/*
 * Collects the Analysis Services instance and the cube database name for the install. The
 * constructor builds a group box holding a label, a combo and a text box. In demo mode it also
 * reads fixed database names from Accelerator.xml into databaseNameList, and when that list is
 * non-empty it replaces the editable name in both layout and validation. The instance combo is
 * refilled from GlobalsRegistry each time it gains focus. Validate checks the instance, connects
 * to it to reject database names that already exist, and stores the instance and database name in
 * GlobalsRegistry.Data.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Accelerator.Registry;
using Accelerator.GraphFlow;
using Accelerator.Utilities;
using Accelerator.Data;
using System.Xml;
using Microsoft.AnalysisServices;

namespace Accelerator.Pages
{
	internal class CubeServerPage : AcceleratorWizardInstallPage
	{
		protected GroupBox asGroupBox;
		protected ComboBox asInstanceComboBox;
		protected Label asInstanceLabel;
		protected Label asDatabaseLabel;
		protected TextBox asDatabaseTextBox;
		/// <summary>
		/// This list is non-empty only in demo mode; its count switches InitializeUI and Validate
		/// between the fixed-list path and the free-text path.
		/// </summary>
		protected List<string> databaseNameList = new List<string>();

		public CubeServerPage(MainForm Form, Wizard Wizard) : base(Form, Wizard)
		{
			asGroupBox = new GroupBox();
			asGroupBox.Name = "asServerGroupBox";
			asGroupBox.BackColor = Color.White;
			form.Controls.Add(asGroupBox);

			asInstanceLabel = new Label();
			asInstanceLabel.Name = "asInstanceLabel";
			asGroupBox.Controls.Add(asInstanceLabel);

			asInstanceComboBox = new ComboBox();
			asInstanceComboBox.Name = "CbxDataMartInstance";
			asInstanceComboBox.DropDownStyle = ComboBoxStyle.DropDown;
			asInstanceComboBox.Enter += AsInstanceEnter;
			asInstanceComboBox.SelectedIndexChanged += AsInstanceSelectedIndexChanged;
			asGroupBox.Controls.Add(asInstanceComboBox);

			asDatabaseLabel = new Label();
			asDatabaseLabel.Name = "asDatabaseLabel";
			asGroupBox.Controls.Add(asDatabaseLabel);

			asDatabaseTextBox = new TextBox();
			asDatabaseTextBox.Name = "asDatabaseTextBox";
			asGroupBox.Controls.Add(asDatabaseTextBox);

			if (GlobalsRegistry.DemoMode)
			{
				XmlDocument acceleratorXml = new XmlDocument();
				acceleratorXml.Load(CascadingFolder.Instance.GetFile("Accelerator.xml").FullName);
				XmlNodeList databases = acceleratorXml.SelectNodes("accelerator/databases/database");
				// Collects the name attribute of every accelerator/databases/database element, in
				// document order.
				databaseNameList.Clear();
				foreach (XmlNode item in databases)
				{
					databaseNameList.Add(item.Attributes["name"].Value.ToString());
				}
			}

		}

		public override void ResetPage()
		{
			base.ResetPage();
			asInstanceComboBox.SelectedIndex = -1;
		}

		public override bool InitializeUI()
		{
			form.Font = UIRegistry.MainFont;
			
			asGroupBox.Left = contentBox.Left + 15;
			asGroupBox.Top = contentBox.Top + 15;
			asGroupBox.Width = contentBox.Width - 30;
			// The translated title is a format string that receives the platform version as its
			// first argument.
			asGroupBox.Text = String.Format(MELMETIX.Corelib.Translator.TranslateUI("DataMartAsServer"), AcceleratorRegistry.Instance.PlatformVersion);

			asInstanceLabel.Left = asGroupBox.Left + 15;
			asInstanceLabel.Top = 25;
			asInstanceLabel.BackColor = Color.Transparent;
			asInstanceLabel.AutoSize = true;
			asInstanceLabel.Text = MELMETIX.Corelib.Translator.TranslateUI("LblDataMartInstance");

			asInstanceComboBox.Left = asInstanceLabel.Left;
			asInstanceComboBox.Top = asInstanceLabel.Top + 15;
			// The width is measured back from the group box width: a 500-pixel box with the combo
			// at Left 30 leaves 500 - 30 - 35 = 435.
			asInstanceComboBox.Width = asGroupBox.Width - asInstanceComboBox.Left - 35;

			asDatabaseLabel.Left = asGroupBox.Left + 15;
			asDatabaseLabel.Top = asInstanceComboBox.Bottom + 15;
			asDatabaseLabel.BackColor = Color.Transparent;
			asDatabaseLabel.AutoSize = true;
			asDatabaseLabel.Text = MELMETIX.Corelib.Translator.TranslateUI("LblDataMartCubeDatabase");

			asDatabaseTextBox.Top = asDatabaseLabel.Top + 15;
			asDatabaseTextBox.Left = asGroupBox.Left + 15;
			// The combo's Left is used rather than the text box's own, so the text box and the
			// combo come out the same width.
			asDatabaseTextBox.Width = asGroupBox.Width - asInstanceComboBox.Left - 35;

			// The height spans from the instance label's top to the text box's bottom, plus a
			// 45-pixel margin.
			asGroupBox.Height = asDatabaseTextBox.Bottom - asInstanceLabel.Top + 45;

			// When demo names exist, the box is disabled and shows the names joined by commas, so
			// names A and B show as "A, B". Otherwise it is prefilled with the name already held
			// in GlobalsRegistry.Data.
			if(databaseNameList.Count > 0)
			{
				asDatabaseTextBox.Enabled = false;
				string databases = "";
				foreach (string item in databaseNameList)
				{
                    if(databases.Length > 0)
						databases += ", ";
					databases += item;
				}
				asDatabaseTextBox.Text = databases;
			}
			else
				asDatabaseTextBox.Text = GlobalsRegistry.Data.SsasDatabaseName;
			 

			return base.InitializeUI();
		}

		protected void AsInstanceSelectedIndexChanged(object sender, EventArgs e)
		{
		}

		protected void AsInstanceEnter(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;

			// The typed text is saved before the item list is rebuilt and put back afterwards, so
			// refilling the list on every focus does not lose what the user entered.
			try
			{
				//refresh the list of available servers
				string typedInstance = asInstanceComboBox.Text;
				asInstanceComboBox.Items.Clear();
				foreach (InstanceInfo instance in GlobalsRegistry.AnalysisServicesInstanceInfos)
					 asInstanceComboBox.Items.Add(instance.Name);
				asInstanceComboBox.Text = typedInstance;
			}
			finally
			{
				// The cursor is restored in finally, so a failing instance enumeration does not
				// leave the wait cursor on.
				Cursor.Current = Cursors.Default;
			}
			return;
		}

		public override bool Hide()
		{
			asGroupBox.Hide();
			return base.Hide();
		}

		public override bool Show()
		{
			asGroupBox.Show();
			return base.Show();
		}

		private bool IsAnalysisServicesRunning(string instancename)
		{
			return ASHelper.TestAnalysisServicesConnection(instancename);
		}

		public override bool Validate()
		{
			// Checks run in order, and each one runs only while returnValue is still true, so this
			// method shows at most one error message.
			bool returnValue = base.Validate();

			if (returnValue)
			{

				if (returnValue && asInstanceComboBox.Text == "")
				{
					form.ShowErrorMessage(MELMETIX.Corelib.Translator.TranslateUI("NoAsSelected"));
					returnValue = false;
				}

				if (returnValue && (!IsAnalysisServicesRunning(asInstanceComboBox.Text)))
				{
					form.ShowErrorMessage(MELMETIX.Corelib.Translator.TranslateUI("AsNotRunning"));
					returnValue = false;
				}

				if (returnValue && !MELMETIX_Settings.PlatformSettings.Instance.ValidateSingleASInstanceServer(asInstanceComboBox.Text))
				{
					returnValue = false;
					form.ShowErrorMessage(MELMETIX.Corelib.Translator.TranslateUI("ReqASWrongPlatform"));

				}

				string message = MELMETIX.Corelib.Translator.TranslateUI("DataMartPage7");
				message += "\n" + GlobalsRegistry.IllegalCharsString();

				// This check is skipped when demo names are present, because the text box then
				// holds the joined display rather than a single database name.
				if (returnValue && databaseNameList.Count == 0 && GlobalsRegistry.ContainsIllegalChars(asDatabaseTextBox.Text))
				{
					form.ShowErrorMessage(message);
					returnValue = false;
				}
			}
			if (returnValue)
			{
				// The instance is stored before the server is queried, so it is kept even when a
				// name conflict then fails validation.
				GlobalsRegistry.Data.AnalysisServicesInstanceName = asInstanceComboBox.Text;

				Server server = new Server();
				server.Connect("Data Source=" + GlobalsRegistry.Data.AnalysisServicesInstanceName);

				if(databaseNameList.Count > 0)
				{
					// Any demo name that matches an existing database fails validation; the inner
					// break plus the outer check stop both loops at the first match.
					foreach (Database item in server.Databases)
					{
						foreach (string name in databaseNameList)
						{
							if (item.Name == name)
							{
								returnValue = false;
								form.ShowErrorMessage("Database " + name + " already exists on selected server instance");
								break;	
							}
						}
						if (!returnValue)
							break;
					}

					server.Disconnect();

					if(returnValue)
					{
						// In demo mode this stores the text box content, which is the comma-joined
						// list of names.
						GlobalsRegistry.Data.SsasDatabaseName = asDatabaseTextBox.Text;
					}

				}
				else
				{
					foreach (Database item in server.Databases)
					{
						// The comparison is an exact, case-sensitive string equality against each
						// database on the server.
						if (item.Name == asDatabaseTextBox.Text)
						{
							returnValue = false;
							form.ShowErrorMessage(MELMETIX.Corelib.Translator.TranslateUI("warningCubeElementAlreadyExistText"));
							break;
						}
					}
					server.Disconnect();

					if (returnValue)
					{
						GlobalsRegistry.Data.SsasDatabaseName = asDatabaseTextBox.Text;
					}
				}
			}
			return returnValue;
		}
	}
}
