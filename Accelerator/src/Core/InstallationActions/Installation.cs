/*
 * Represents one installation step as an Action that owns a row in a ListView and, when executed,
 * dispatches on its id to the matching step class. Execute logs the title, sets Status to Running
 * and calls the callback. It then runs the step object, whose Execute returns the new status and
 * fills Message, and calls the callback again so the listener sees the result. Each step's work is
 * wrapped in its own XmlLog entry, opened by Log and closed by PopEntry. StatusText turns the
 * current status into the translated label shown in the row.
 */
using System;
using System.Windows.Forms;

namespace Accelerator.Core.InstallationActions
{
	public class Installation: Action
	{
		/// <summary>
		/// Row created in the constructor with four cells: an empty first cell, the title, the
		/// status text and an empty last cell, so sub-item indexes 1 and 2 hold title and status.
		/// </summary>
		public ListViewItem ListItem;
		/// <summary>
		/// Selects the branch of the switch in Execute; it must equal one of the case labels
		/// exactly, since string switch comparison is case-sensitive.
		/// </summary>
		protected string id;

		/// <summary>
		/// The row is added to LstActions right away, so the step is listed as soon as it is built;
		/// its status cell shows StatusText for whatever status the base constructor leaves.
		/// </summary>
		public Installation(string Id, string Title, ActionDelegate Callback, ListView LstActions) : base(Title, Callback)
		{
			id = Id;
			ListItem = LstActions.Items.Add("");
			ListItem.SubItems.Add(this.Title);
			ListItem.SubItems.Add(this.StatusText);
			ListItem.SubItems.Add("");
		}


		/// <summary>
		/// Runs on whichever thread calls it. The callback is invoked twice, once after Status
		/// becomes Running and once after the step finishes, so a listener can refresh the row
		/// before and after the work.
		/// </summary>
		public override void Execute()
		{
			// The title entry is logged with different flag arguments from the step entries below,
			// and only the step entries are closed by PopEntry.
			GlobalsRegistry.XmlLog.Log(this.Title, Accelerator.Utilities.LogType.Normal, false, true);    
            
			this.Status = ActionStatus.Running;
			// First notification: the listener sees Running before the possibly long step starts.
			this.actionDelegate(this);

            Console.WriteLine("--> " + this.id);

			//run method with name id
			switch (this.id)
			{
				case "InstInitialize":
					GlobalsRegistry.XmlLog.Log("Step: Initialize", Accelerator.Utilities.LogType.Normal, true, false);    
					InitializeAction init = new  InitializeAction();
					this.Status = init.Execute(out this.Message);
					// PopEntry closes the entry opened by the Log call at the start of the case,
					// so every case keeps the two paired.
					GlobalsRegistry.XmlLog.PopEntry();
					break;
				case "InstCustomSsisTasks":
					GlobalsRegistry.XmlLog.Log("Step: Install Custom SSIS tasks", Accelerator.Utilities.LogType.Normal, true, false);    
					GlobalsRegistry.XmlLog.PopEntry();
					break;
				case "InstCollectSourceInfo":
					GlobalsRegistry.XmlLog.Log("Step: Collect Source Information", Accelerator.Utilities.LogType.Normal, true, false);    
					// This step is run by the shared Data object in GlobalsRegistry rather than by
					// its own class, with the same status-and-message contract.
					this.Status = GlobalsRegistry.Data.InstCollectSourceInfo(out this.Message);
					GlobalsRegistry.XmlLog.PopEntry();
					break;
				case "InstCreateRelationalDatabase":
					GlobalsRegistry.XmlLog.Log("Step: Create Relational Database", Accelerator.Utilities.LogType.Normal, true, false);    
					CreateRelationalDatabase inst_createRelationalDatabase = new CreateRelationalDatabase();
					this.Status = inst_createRelationalDatabase.Execute(out this.Message);
					GlobalsRegistry.XmlLog.PopEntry();
					break;
				case "InstImportSsisPackage":
					GlobalsRegistry.XmlLog.Log("Step: Import SSIS Package", Accelerator.Utilities.LogType.Normal, true, false);    
					ImportSsisPackage inst_importSsisPackage = new ImportSsisPackage();
					this.Status = inst_importSsisPackage.Execute(out this.Message);
					GlobalsRegistry.XmlLog.PopEntry();
					break;
				case "InstImportInMemoryETL":
					GlobalsRegistry.XmlLog.Log("Step: Configure ETL", Accelerator.Utilities.LogType.Normal, true, false);    
					ImportInMemoryETL inst_importInMemoryETL = new ImportInMemoryETL();
					this.Status = inst_importInMemoryETL.Execute(out this.Message);
					GlobalsRegistry.XmlLog.PopEntry();
					break;
				case "InstExecuteSsisPackage":
					GlobalsRegistry.XmlLog.Log("Step: Execute SSIS Package", Accelerator.Utilities.LogType.Normal, true, false);    
					ExecuteSsisPackage inst_execSsisPackage = new ExecuteSsisPackage();
					this.Status = inst_execSsisPackage.Execute(out this.Message);
					GlobalsRegistry.XmlLog.PopEntry();
					break;
				case "InstImportCubeDatabase":
					GlobalsRegistry.XmlLog.Log("Step: Import Cube Database", Accelerator.Utilities.LogType.Normal, true, false);    
					ImportCubeDatabase inst_importCubeDatabase = new ImportCubeDatabase();
					this.Status = inst_importCubeDatabase.Execute(out this.Message);
					GlobalsRegistry.XmlLog.PopEntry();
					break;
				case "InstRestoreCubeDatabase":
					GlobalsRegistry.XmlLog.Log("Step: Restore Cube Database", Accelerator.Utilities.LogType.Normal, true, false);    
					RestoreCubeDatabase inst_restoreCubeDatabase = new RestoreCubeDatabase();
					this.Status = inst_restoreCubeDatabase.Execute(out this.Message);
					GlobalsRegistry.XmlLog.PopEntry();
					break;
				case "InstRestoreMultipleCubeDatabases":
					GlobalsRegistry.XmlLog.Log("Step: Restore Cube Databases", Accelerator.Utilities.LogType.Normal, true, false);    
					RestoreMultipleCubeDatabases inst_restoreMultipleCubeDatabases = new RestoreMultipleCubeDatabases();
					this.Status = inst_restoreMultipleCubeDatabases.Execute(out this.Message);
					GlobalsRegistry.XmlLog.PopEntry();
					break;
				case "InstConfigureCubeDatabase":
					GlobalsRegistry.XmlLog.Log("Step: Configure Cube Database", Accelerator.Utilities.LogType.Normal, true, false);    
					ConfigureCubeDatabase inst_configureCubeDatabase = new  ConfigureCubeDatabase();
					this.Status = inst_configureCubeDatabase.Execute(out this.Message);
					GlobalsRegistry.XmlLog.PopEntry();
					break;
				case "InstConfigureInMemoryDataModel":
					GlobalsRegistry.XmlLog.Log("Step: Configure Data Model", Accelerator.Utilities.LogType.Normal, true, false);
					ConfigureInMemoryDataModel inst_configureInMemoryDataModel = new ConfigureInMemoryDataModel();
					this.Status = inst_configureInMemoryDataModel.Execute(out this.Message);
					GlobalsRegistry.XmlLog.PopEntry();
					break;
                case "InstDeployInMemoryDatabase":
                    GlobalsRegistry.XmlLog.Log("Step: Deploy InMemory database", Accelerator.Utilities.LogType.Normal, true, false);
                    DeployInMemoryDatabase inst_deployInMemoryDatabase = new DeployInMemoryDatabase();
                    this.Status = inst_deployInMemoryDatabase.Execute(out this.Message);
                    GlobalsRegistry.XmlLog.PopEntry();
                    break;
				case "InstOptimizeCubeDatabase":
					GlobalsRegistry.XmlLog.Log("Step: Optimize Cube Database", Accelerator.Utilities.LogType.Normal, true, false);    
					OptimizeCubeDatabase inst_optimizeCubeDatabase = new OptimizeCubeDatabase();
					this.Status = inst_optimizeCubeDatabase.Execute(out this.Message);
					GlobalsRegistry.XmlLog.PopEntry();
					break;
				case "InstCreateSsisProcessCubes":
					GlobalsRegistry.XmlLog.Log("Step: Create SSIS Process Cubes", Accelerator.Utilities.LogType.Normal, true, false);    
					CreateSsisProcessCubes inst_createSsisProcessCubes = new CreateSsisProcessCubes();
					this.Status = inst_createSsisProcessCubes.Execute(out this.Message);
					GlobalsRegistry.XmlLog.PopEntry();
					break;
				case "InstProcessCubeDatabase":
					GlobalsRegistry.XmlLog.Log("Step: Process Cube Database", Accelerator.Utilities.LogType.Normal, true, false);    
					ProcessCubeDatabase inst_processCubeDatabase = new ProcessCubeDatabase();
					this.Status = inst_processCubeDatabase.Execute(out this.Message);
					GlobalsRegistry.XmlLog.PopEntry();
					break;
				case "InstCreateSqlServerAgentJob":
					GlobalsRegistry.XmlLog.Log("Step: Create SQL Server Agent Job", Accelerator.Utilities.LogType.Normal, true, false);    
					CreateSqlServerAgentJob inst_createSqlServerAgentJob = new CreateSqlServerAgentJob();
					this.Status = inst_createSqlServerAgentJob.Execute(out this.Message);
					GlobalsRegistry.XmlLog.PopEntry();
					break;

                case "InstCreateInMemoryPublishingSchedule":
                    GlobalsRegistry.XmlLog.Log("Step: Create Publishing Schedule", Accelerator.Utilities.LogType.Normal, true, false);
                    CreateInMemoryPublishingSchedule inst_createInMemoryPublishingSchedule = new CreateInMemoryPublishingSchedule();
                    this.Status = inst_createInMemoryPublishingSchedule.Execute(out this.Message);
                    GlobalsRegistry.XmlLog.PopEntry();
                    break;
				case "InstConfigureMelmetixSuite":
					GlobalsRegistry.XmlLog.Log("Step: Configure Suite", Accelerator.Utilities.LogType.Normal, true, false);    
					ConfigureMELMETIXSuite inst_configureMelmetixSuite = new ConfigureMELMETIXSuite();
					this.Status = inst_configureMelmetixSuite.Execute(out this.Message);
					GlobalsRegistry.XmlLog.PopEntry();
					break;
				case "InstApplyBiaLicense":
					GlobalsRegistry.XmlLog.Log("Step: Apply BIA License", Accelerator.Utilities.LogType.Normal, true, false);    
					ApplyBIALicense inst_applyBiaLicense = new ApplyBIALicense();
					this.Status = inst_applyBiaLicense.Execute(out this.Message);
					GlobalsRegistry.XmlLog.PopEntry();
					break;
			}
            
			// Second notification carries the final Status and Message set by the case above.
			this.actionDelegate(this);
		}
        
		/// <summary>
		/// Maps Status to a translated UI string. Error uses the InstallationStatusError key rather
		/// than an ActionStatus one, and any status outside the five listed gives an empty string.
		/// </summary>
		public string StatusText
		{
			get
			{
				string result = "";
				switch (this.Status)
				{
					case ActionStatus.Waiting:
						result = Translator.TranslateUI("ActionStatusWaiting");
						break;
					case ActionStatus.Running:
						result = Translator.TranslateUI("ActionStatusRunning");
						break;
					case ActionStatus.Warning:
						result = Translator.TranslateUI("ActionStatusWarning");
						break;
					case ActionStatus.Error:
						result = Translator.TranslateUI("InstallationStatusError");
						break;
					case ActionStatus.Success:
						result = Translator.TranslateUI("ActionStatusSuccess");
						break;
				}
				return result;
			}
		}
	}
}
