/*
 * Runs model building on a background thread and then shows a tree summarising how tables and
 * columns were matched. Validate disables navigation, starts DoPerformValidationTasks through
 * ThreadDispenser and returns at once. The worker loads the data warehouse and, only on its first
 * run, installs custom SSIS tasks, initialises the transfer and SDE repositories, builds
 * product-specific generic dimensions, fills EnvironmentRegistry, optionally loads a project file
 * and then calls UpdateTree. UI changes made from the worker go through form.Invoke, and progress
 * text arrives through the UIProgressMessages event. SQLServerEnvironment records the existing
 * databases, cubes, SSIS packages and agent jobs.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Threading;
using Accelerator.Core;
using Accelerator.Registry;
using Accelerator.GraphFlow;
using Accelerator.Core.InstallationActions;
using Accelerator.Core.TransferModels;
using Accelerator.Utilities;
using Accelerator.Data;
using Accelerator.Properties;
using Accelerator.Core.ExtensionModel;
using Accelerator.Core.SSIS.Model;
using Accelerator.Core.Datawarehouse;
using Accelerator.Core.GenericDimensions;
using Accelerator.Core.GenericDimensions.Implementation;

namespace Accelerator.Pages
{
	public class ModelProgress : AcceleratorWizardInstallPage
	{
		private Label progressLabel;
		private PictureBox progressBox;
		private Label messageLabel;
		private ErrorObject error = new ErrorObject();
		/// <summary>
		/// Guards the one-time build, so later validations only reload the data warehouse and
		/// re-enable buttons.
		/// </summary>
		private bool modelInitialized;
		private TreeView treeView;
		private bool projectLoadSuccess = true;
		/// <summary>
		/// The worker sets this only when a project file is loaded, which is the only case in which
		/// UpdateTree reads it.
		/// </summary>
		private string projectLoadMessage;

		public ModelProgress(MainForm Form, Wizard Wizard) : base(Form, Wizard)
		{
			PageType = MELMETIX.Corelib.WizardPageType.AutomaticValidate;

			progressLabel = new Label();
			messageLabel = new Label();
			progressBox = new PictureBox();
			treeView = new TreeView();

			UIProgressMessages.Instance.OnUIMessageAdded += new UIMessageAddedDelegate(Instance_OnUIMessageAdded);

			form.Controls.Add(progressLabel);
			form.Controls.Add(progressBox);
			form.Controls.Add(messageLabel);
			form.Controls.Add(treeView);
		}

		void Instance_OnUIMessageAdded(string message)
		{
			// The event may be raised on the worker thread, so the call is re-posted to the UI
			// thread and this invocation returns. The re-posted call sees InvokeRequired as false
			// and sets the label.
			if (form.InvokeRequired)
			{
				form.Invoke(new UIMessageAddedDelegate(Instance_OnUIMessageAdded), message);
				return;
			}
			messageLabel.Text= message;
		}

		public override bool InitializeUI()
		{
			form.Font = UIRegistry.MainFont;
			progressLabel.Text = MELMETIX.Corelib.Translator.TranslateUI("modelProcessing");
			progressLabel.Width = contentBox.Width;
			progressLabel.Height = 30;
			progressLabel.TextAlign = ContentAlignment.MiddleCenter;
			progressLabel.Left = 0;
			progressLabel.Top = contentBox.Top + 70;

			progressBox.Top = progressLabel.Bottom + 35;
			progressBox.Width = 100;
			progressBox.Height = 100;
			progressBox.Image = Resources.progressbar;
			// Centres the 100-pixel box: a 600-pixel content width gives Left = 300 - 50 = 250.
			progressBox.Left = contentBox.Width / 2 - progressBox.Width / 2;

			messageLabel.Left = 0;
			messageLabel.Width = contentBox.Width;
			messageLabel.Height = 30;
			messageLabel.Top = progressBox.Bottom + 35;
			messageLabel.TextAlign = ContentAlignment.MiddleCenter;

			treeView.Left = 50;
			treeView.Width = contentBox.Width - 100;
			// The tree covers the area of the progress box and message label; it is shown only
			// after the worker has hidden those two.
			treeView.Height = contentBox.Bottom - progressLabel.Bottom - 50;
			treeView.Top = progressLabel.Top + 45;
			treeView.BorderStyle = BorderStyle.FixedSingle;

			return base.InitializeUI();
		}

		public override bool Show()
		{
			// The tree is not shown here; it appears only when UpdateTree finishes building it.
			messageLabel.Show();
			progressBox.Show();
			progressLabel.Show();
			return base.Show();
		}

		public override bool Hide()
		{
			messageLabel.Hide();
			progressBox.Hide();
			progressLabel.Hide();
			treeView.Hide();
			return base.Hide();
		}

		public override bool Validate()
		{
			AcceleratorRegistry.Instance.AlreadyInstalled = true;

			// All three buttons stay disabled until the worker's final Invoke re-enables two of
			// them.
			form.leftBox.ButtonEnabled = false;
			form.rightBox.ButtonEnabled = false;
			form.homeBox.ButtonEnabled = false;

			new ErrorObject();
			// The thread is started without waiting, so Validate returns base.Validate's result
			// before the model work is done.
			Thread thread = ThreadDispenser.GetThread(new ThreadStart(DoPerformValidationTasks));
			thread.Start();
			return base.Validate();
		}


		private delegate void UpdateTreeDelegate();
		private void UpdateTree()
		{
			// Called from the worker; Invoke runs this same method synchronously on the UI thread,
			// where the else branch builds the tree.
			if (form.InvokeRequired)
			{
				form.Invoke(new UpdateTreeDelegate(UpdateTree));
			}
			else
			{
				treeView.Nodes.Clear();
				foreach (TransferModel transferModel in TransferModelRepository.Instance.TransferModels)
				{
					// For each model, columnCount counts mapped columns, and columnSkippedCount
					// counts skipped columns in both mapped and skipped transformations.
					int columnCount = 0;
					int columnSkippedCount = 0;

					TreeNode companyNode = new TreeNode();
					treeView.Nodes.Add(companyNode);

					// With only one model, the top node gets a translated caption instead of the
					// company name.
					if (TransferModelRepository.Instance.TransferModels.Count > 1)
						companyNode.Text = transferModel.Company.Name;
					else
						companyNode.Text = MELMETIX.Corelib.Translator.TranslateUI("columnMatchPercentage");

					TreeNode transfersNode = new TreeNode();
					companyNode.Nodes.Add(transfersNode);
					transfersNode.Text = MELMETIX.Corelib.Translator.TranslateUI("transfersFoundCount") + ": " + transferModel.Transformations.Count.ToString();

					foreach (ModelTransformation transfer in transferModel.Transformations)
					{
						TreeNode transferNode = new TreeNode();
						transfersNode.Nodes.Add(transferNode);
						transferNode.Text = transfer.SourceTable.Name + " -> " + transfer.TargetTable.Name;

						// For version names starting with "biacdk", compared case-insensitively,
						// the column detail is left out and columnCount stays 0.
						if (!GlobalsRegistry.VersionName.StartsWith("biacdk", true, System.Globalization.CultureInfo.InvariantCulture))
						{
							TreeNode transfersCountNode = new TreeNode();
							transfersCountNode.Text = MELMETIX.Corelib.Translator.TranslateUI("columnsFoundCount") + ": " + transfer.Transfers.Count.ToString();
							transferNode.Nodes.Add(transfersCountNode);
							foreach (ModelColumnTransformation transferColumn in transfer.Transfers)
							{
								TreeNode transferColumnNode = new TreeNode();
								transfersCountNode.Nodes.Add(transferColumnNode);
								transferColumnNode.Text = transferColumn.FromColumn.Name + " -> " + transferColumn.ToColumn.Name;
								columnCount++;
							}

							if (transfer.SkippedTransfers.Count > 0)
							{
								// A transformation with any skipped column is drawn in red.
								transferNode.ForeColor = Color.Red;
								TreeNode skippedTransfersNode = new TreeNode();
								skippedTransfersNode.Text = MELMETIX.Corelib.Translator.TranslateUI("columnsSkippedCount") + ": " + transfer.SkippedTransfers.Count.ToString();
								transferNode.Nodes.Add(skippedTransfersNode);
								foreach (ModelColumnTransformation skippedTransfer in transfer.SkippedTransfers)
								{
									TreeNode skippedColumnTransferNode = new TreeNode();
									skippedTransfersNode.Nodes.Add(skippedColumnTransferNode);
									skippedColumnTransferNode.Text = skippedTransfer.FromColumn.Name + " -> " + skippedTransfer.ToColumn.Name;
									columnSkippedCount++;
								}
							}
						}

						transferNode.Collapse();

						// For example, 7 mapped and 3 skipped columns give 70, and 2 of 3 gives
						// 66.67, which is floored to 66. With no columns at all, 0/0 is NaN and no
						// percentage node is added.
						float columnPercentage = (float)transfer.Transfers.Count / (transfer.Transfers.Count + transfer.SkippedTransfers.Count) * 100;

						if (!float.IsNaN(columnPercentage))
						{
							TreeNode matchNode = new TreeNode();
							transferNode.Nodes.Add(matchNode);
							columnPercentage = (float)(Math.Floor(columnPercentage));
							matchNode.Text = MELMETIX.Corelib.Translator.TranslateUI("columnMatchPercentage") + ": " + columnPercentage.ToString() + "%";
						}
					}
					transfersNode.Collapse();

					if (transferModel.SkippedTransformations.Count > 0)
					{
						TreeNode skippedTransfersNode = new TreeNode();
						companyNode.Nodes.Add(skippedTransfersNode);
						skippedTransfersNode.Text = MELMETIX.Corelib.Translator.TranslateUI("transfersSkippedCount") + ": " + transferModel.SkippedTransformations.Count.ToString();

						foreach (ModelTransformation skippedTransfer in transferModel.SkippedTransformations)
						{
							TreeNode skippedTransferNode = new TreeNode();
							skippedTransfersNode.Nodes.Add(skippedTransferNode);
							skippedTransferNode.Text = CompanyRegistry.Instance.StripCompanyName(skippedTransfer.SourceTable.Name) + " -> " + skippedTransfer.TargetTable.Name;

							foreach (ModelColumnTransformation transferColumn in skippedTransfer.Transfers)
							{
								TreeNode transferColumnNode = new TreeNode();
								skippedTransferNode.Nodes.Add(transferColumnNode);
								transferColumnNode.Text = transferColumn.FromColumn.Name + " -> " + transferColumn.ToColumn.Name;
								columnSkippedCount++;
							}
							skippedTransferNode.Collapse();
						}
						skippedTransfersNode.Collapse();
					}

					// For example, 18 mapped and 2 skipped columns give 90, shown in red because
					// it is below 100; when both counts are zero the result is NaN and no node is
					// added. For "biacdk" versions columnCount is 0, so any skipped column makes
					// this 0.
					float transferPercentage = (float)columnCount / (columnCount + columnSkippedCount) * 100;
					if (!float.IsNaN(transferPercentage))
					{
						TreeNode matchNode = new TreeNode();
						companyNode.Nodes.Add(matchNode);
						transferPercentage = (float)(Math.Floor(transferPercentage));
						matchNode.Text = MELMETIX.Corelib.Translator.TranslateUI("transfersMatchPercentage") + ": " + transferPercentage.ToString() + "%";
						if (transferPercentage < 100)
							matchNode.ForeColor = Color.Red;
					}
				}

				// A multi-line message becomes a chain in which each line is a child of the line
				// before it, so "A\nB\nC" nests C under B under A. Only the first node is red when
				// loading failed.
				if (GlobalsRegistry.Instance.ProjectFileToLoad != null)
				{
					TreeNode rootNode = new TreeNode();
					if (!projectLoadSuccess)
						rootNode.ForeColor = Color.Red;

					// The worker assigns projectLoadMessage under the same ProjectFileToLoad check
					// before it calls UpdateTree.
					if (projectLoadMessage.Contains("\n"))
					{
						TreeNode parentNode = rootNode;
						foreach (string line in projectLoadMessage.Split('\n'))
						{
							rootNode.Text = line;
							if (parentNode == rootNode)
								treeView.Nodes.Add(rootNode);
							else
							{
								parentNode.Nodes.Add(rootNode);
								parentNode.Collapse();
							}
							parentNode = rootNode;
							rootNode = new TreeNode();
						}
					}
					else
					{
						rootNode.Text = projectLoadMessage;
						treeView.Nodes.Add(rootNode);
					}
				}

				treeView.ExpandAll();
				treeView.Show();
			}
		}

		private void DoPerformValidationTasks()
		{
			// This runs on every validation, unlike the block below, which runs only once.
			DatawarehouseFactory.Instance.Datawarehouse.LoadDatawarehouse();

			if (!modelInitialized)
			{
				#region custom ssis tasks
				UIProgressMessages.Instance.AddMessage(MELMETIX.Corelib.Translator.TranslateUI("InstCustomSsisTasks"));

				InstallCustomSSIS installCustomSSIS = new InstallCustomSSIS();
				string errorMessage;
				installCustomSSIS.Execute(out errorMessage);
				#endregion

				TransferModelRepository.Instance.Initialize();

				modelInitialized = true;

				UIProgressMessages.Instance.AddMessage(MELMETIX.Corelib.Translator.TranslateUI("modelBuilding"));

				SDEModelRepository.Instance.RefreshRepositoryCubesAndDimensions(null);
				
				#region generic dimensions
				// Generic dimensions depend on the product. "dynamicsnav" populates NAV
				// dimensions, plus LSBI item variants for version names starting with "lsbi".
				// "dynamicsax" uses the first repository for generation 1 and the V2 repository
				// for later generations. Other products get none.
				if (GlobalsRegistry.Product.Id == "dynamicsnav")
				{
					UIProgressMessages.Instance.AddMessage(MELMETIX.Corelib.Translator.TranslateUI("InstCreateGenericDimensions"));
					GenericNAVDimensionRepository.Instance.PopulateGenericDimensions();

					if (GlobalsRegistry.VersionName.StartsWith("lsbi", true, System.Globalization.CultureInfo.InvariantCulture))
					{
						GenericNAVDimensionRepository.Instance.PopulateLSBIItemVariants();
					}
				}
				else if (GlobalsRegistry.Product.Id == "dynamicsax" && GlobalsRegistry.Product.Generation == 1)
				{
					UIProgressMessages.Instance.AddMessage(MELMETIX.Corelib.Translator.TranslateUI("InstCreateGenericDimensions"));
					GenericAXDimensionRepository.Instance.LoadGenericDimensions();
				}
				else if (GlobalsRegistry.Product.Id == "dynamicsax" && GlobalsRegistry.Product.Generation > 1)
				{
					UIProgressMessages.Instance.AddMessage(MELMETIX.Corelib.Translator.TranslateUI("InstCreateGenericDimensions"));
					GenericAXDimensionRepositoryV2.Instance.PopulateGenericDimensions();
				}
				#endregion

				BuildEnvironmentRegistry();

				#region project file
				if (GlobalsRegistry.Instance.ProjectFileToLoad != null)
				{
					// Invoke blocks the worker until the label has been updated on the UI thread.
					form.Invoke((MethodInvoker)delegate
					{
						messageLabel.Text = MELMETIX.Corelib.Translator.TranslateUI("modelLoadProjectCustomizations");
					});
					ErrorObject projectError = BIAProject.Instance.Load(GlobalsRegistry.Instance.ProjectFileToLoad.FullName);
					if (!projectError.Error)
					{
						projectLoadSuccess = true;
						AcceleratorTimeRegistry.Instance.UseDefault = false;
						projectLoadMessage = MELMETIX.Corelib.Translator.TranslateUI("openProjectOK");
					}
					else
					{
						// The failure message is a translated heading, a newline and the error
						// text, which UpdateTree shows as a parent node with the error lines
						// beneath it.
						projectLoadSuccess = false;
						projectLoadMessage = MELMETIX.Corelib.Translator.TranslateUI("openProjectNotAllSettingsReadCorrect");
						projectLoadMessage += "\n";
						projectLoadMessage += projectError.ErrorMessage;
					}
				}
				#endregion

				form.Invoke((MethodInvoker)delegate
				{
					progressLabel.Text = MELMETIX.Corelib.Translator.TranslateUI("modelDone");
					progressBox.Hide();
					messageLabel.Hide();
				});

				// UpdateTree marshals itself onto the UI thread.
				UpdateTree();
			}

			// This runs on every validation, including when the build was already done; leftBox
			// stays disabled.
			form.Invoke((MethodInvoker)delegate
			{
				form.leftBox.ButtonEnabled = false;
				form.rightBox.ButtonEnabled = true;
				form.homeBox.ButtonEnabled = true;
			});
		}

		private void BuildEnvironmentRegistry()
		{
			// For the "InMemory" platform, only database names are gathered, through an IPClient
			// built from the InMemory settings in GlobalsRegistry.Data. Any other platform goes
			// through SQLServerEnvironment.
			if (AcceleratorRegistry.Instance.PlatformName == "InMemory")
			{
				targitdb.IPClient client = null;
				bool clientSuccess ;

				client = new targitdb.IPClient(
					GlobalsRegistry.Data.InMemoryServer,
					GlobalsRegistry.Data.InMemoryPort,
					GlobalsRegistry.Data.InMemoryUserName,
					GlobalsRegistry.Data.InMemoryPassword,
					out clientSuccess,
					true
					);

				if (clientSuccess)
				{
					// The listDatabases result is cast to an object array, and each entry is
					// converted to a string before it is registered.
					object[] cubes = (object[])client.listDatabases();
					foreach (object item in cubes)
					{
						EnvironmentRegistry.Instance.AddDatabase(Convert.ToString(item));
					}
				}

				client.close();
			}
			else
			{
				SQLServerEnvironment.Load();
			}
		}
	}

	/// <summary>
	/// Fills EnvironmentRegistry with what already exists on the SQL Server side: relational
	/// databases, Analysis Services databases, SSIS packages and SQL Agent jobs.
	/// </summary>
	public static class SQLServerEnvironment
	{
		public static void Load()
		{
			Microsoft.SqlServer.Management.Smo.Server server = GlobalsRegistry.GetSmoServer();
			foreach (Microsoft.SqlServer.Management.Smo.Database db in server.Databases)
			{
				EnvironmentRegistry.Instance.AddDatabase(db.Name);
			}
			// An empty DefaultFile setting falls back to the master database's path.
			GlobalsRegistry.Data.SsdeDataFolder = server.Settings.DefaultFile == "" ? server.Information.MasterDBPath : server.Settings.DefaultFile;

			Microsoft.AnalysisServices.Server asServer = new Microsoft.AnalysisServices.Server();
			asServer.Connect(ConnectionStringRegistry.Instance.CubeConnectionString);

			// Disconnect sits in finally, so a failure while listing cubes still closes the
			// connection.
			try
			{
				foreach (Microsoft.AnalysisServices.Database cube in asServer.Databases)
				{
					EnvironmentRegistry.Instance.AddCube(cube.Name);
				}
			}
			finally
			{
				asServer.Disconnect();
			}

			Microsoft.SqlServer.Dts.Runtime.Application app = new Microsoft.SqlServer.Dts.Runtime.Application();
			// Lists the packages in the "File System" store of the local server ".".
			foreach (Microsoft.SqlServer.Dts.Runtime.PackageInfo info in app.GetDtsServerPackageInfos("File System", "."))
			{
				EnvironmentRegistry.Instance.AddSsisPackage(info.Name);
			}

			// Job names come from the first column of msdb's sysjobs table.
			foreach (System.Data.DataRow dr in server.Databases["msdb"].ExecuteWithResults("select [name] from sysjobs").Tables[0].Rows)
			{
				EnvironmentRegistry.Instance.AddAgentJob(dr[0] as string);
			}
		}
	}

}
