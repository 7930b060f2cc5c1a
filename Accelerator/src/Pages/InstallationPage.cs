/*
 * Checks that the services and files an in-memory deployment needs are present, then runs the
 * installation steps on a wizard page and shows their progress. Each requirement check sets
 * Running, reports through its delegate, then ends in Success or Error with a message, storing the
 * paths or versions it found on GlobalsRegistry. The Excel assembly check reads the scheduler
 * executable path stored by the scheduler check, so that check must run and succeed first.
 * InstallationPage builds its status panel and action list, queues steps chosen by demo mode and
 * platform, and runs them once when validated, redrawing through the ItemChanged and
 * InstallationsChanged callbacks.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Windows.Forms;
using Accelerator.Core.InstallationActions;
using Accelerator.Registry;
using Accelerator.Utilities;
using Microsoft.Win32;
using MELMETIX.Corelib;
using Accelerator.GraphFlow;

namespace Accelerator.Pages
{
  // ---------------------------------------------------------------------------

  public class ReqCheckInMemoryImport : Requirement
  {

    // -------------------------------------------------------------------------

    public ReqCheckInMemoryImport(Accelerator.Core.InstallationActions.ActionDelegate Callback, ListView LstActions) : base(Translator.TranslateUI("ReqCheckInMemoryImport", default(LangContext)), Callback, LstActions) { }

    // -------------------------------------------------------------------------

    public override void Execute()
    {
      // Running is reported through the delegate before any work so the list can show the item as
      // busy; the delegate is called again at the end with the final status.
      Status = ActionStatus.Running;
      actionDelegate(this);

      try
      {
        // Status starts as Error so that it stays Error when no service matches; the loop switches
        // it to Success on the first match and stops.
        Status = ActionStatus.Error;

        ServiceController[] scServices = ServiceController.GetServices();
        foreach (ServiceController scTemp in scServices)
        {
            // Passing true makes the comparison ignore case, so service names that differ only in
            // letter case still match.
            if (String.Compare(scTemp.ServiceName, "tiServer", true) == 0)
            {
              Status = ActionStatus.Success;
              break;
            }
        }

        if (Status == ActionStatus.Error)
          Message = String.Format(Translator.TranslateUI("ReqErrorInMemoryServerNotFound"), LangContext.General);

        if (Status == ActionStatus.Success)
        {
            RegistryKey machineKey;
            // In x86Mode on a 64-bit OS the 64-bit registry view is opened explicitly, so the
            // services key is read from that view rather than the view the process would get by
            // default; otherwise the default LocalMachine key is used.
            if (GlobalsRegistry.Instance.x86Mode && Environment.Is64BitOperatingSystem)
              machineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            else
              machineKey = Microsoft.Win32.Registry.LocalMachine;
            // Opened read-only; OpenSubKey returns null when the key is absent, which is handled
            // below.
            RegistryKey key = machineKey.OpenSubKey(@"SYSTEM\CurrentControlSet\services\tiServer", false);

            string sPath = null;

            // The if statement is the body of the using, so the key is disposed once ImagePath is
            // read; a null key is allowed by using and simply not disposed.
            using (key)
            if (key != null)
            {
                // If the ImagePath value is missing, GetValue returns null and ToString throws,
                // which the catch turns into Error with the exception text.
                sPath = key.GetValue("ImagePath").ToString();
            }
            else
            {
                Status = ActionStatus.Error;
                Message = String.Format(Translator.TranslateUI("ReqErrorInMemoryServerNotFound"), LangContext.General);
            }

            // Continues only when a path was read and the status is still Success.
            if ( (sPath != null) && (Status == ActionStatus.Success) )
            {
              // Remove quotes around paths with spaces in them.
              sPath = sPath.Replace("\"", "");

              // With ImagePath "C:\Program Files\X\svc.exe" after quote removal, the directory is
              // C:\Program Files\X and tiImport.exe is expected at C:\Program
              // Files\X\tiImport.exe.
              FileInfo fi = new FileInfo(sPath);
              fi = new FileInfo(fi.Directory.ToString() + "\\tiImport.exe");

              if (!fi.Exists)
              {
                Status = ActionStatus.Error;
                Message = String.Format(Translator.TranslateUI("ReqErrorInMemoryImportNotFound"), LangContext.General);
              }
              else {
                // The full import path is published on the shared registry object so other code
                // can read it.
                GlobalsRegistry.Instance.InMemoryImportExecutable = fi.FullName;
              }

            }
        }

      }
      catch (Exception exc) 
{ 
        // Any failure, such as denied registry access or a bad path, ends as Error carrying the
        // exception message.
        Status = ActionStatus.Error;
        Message = exc.Message;
      }

      // Final report, made on every path, including after an exception.
      actionDelegate(this);
    }

    // -------------------------------------------------------------------------

  }

  // --------------------------------------------------------------------------

  public class ReqCheckInMemoryScheduler : Requirement
  {

    // -------------------------------------------------------------------------

    public ReqCheckInMemoryScheduler(Accelerator.Core.InstallationActions.ActionDelegate Callback, ListView LstActions) : base(Translator.TranslateUI("ReqCheckInMemorySchedulerService", default(LangContext)), Callback, LstActions) { }

    // -------------------------------------------------------------------------

    public override void Execute()
    {
      // Follows the same Running, pre-set Error, service scan and registry read sequence as the
      // import check, but with the scheduler service name.
      Status = ActionStatus.Running;
      actionDelegate(this);

      try
      {
        Status = ActionStatus.Error;

        ServiceController[] scServices = ServiceController.GetServices();
        foreach (ServiceController scTemp in scServices)
        {
            if (String.Compare(scTemp.ServiceName, "MELMETIX InMemory Scheduler Service", true) == 0)
            {
              Status = ActionStatus.Success;
              break;
            }
        }

        if (Status == ActionStatus.Error)
          Message = String.Format(Translator.TranslateUI("ReqErrorInMemorySchedulerServiceNotFound"), LangContext.General);

        if (Status == ActionStatus.Success)
        {
            RegistryKey machineKey;
            if (GlobalsRegistry.Instance.x86Mode && Environment.Is64BitOperatingSystem)
              machineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            else
              machineKey = Microsoft.Win32.Registry.LocalMachine;
            // Read-only open in the same registry view as above; null means the service key is
            // missing.
            RegistryKey key = machineKey.OpenSubKey(@"SYSTEM\CurrentControlSet\services\MELMETIX InMemory Scheduler Service", false);

            string sPath = null;

            using (key)
            if (key != null)
            {
                sPath = key.GetValue("ImagePath").ToString();
            }
            else
            {
                Status = ActionStatus.Error;
                Message = String.Format(Translator.TranslateUI("ReqErrorInMemorySchedulerServiceNotFound"), LangContext.General);
            }

            if ( (sPath != null) && (Status == ActionStatus.Success) )
            {
              // Remove quotes around paths with spaces in them.
              sPath = sPath.Replace("\"", "");

              // Here the service executable itself must exist, not a file beside it.
              FileInfo fi = new FileInfo(sPath);
              if (!fi.Exists)
              {
                Status = ActionStatus.Error;
                Message = String.Format(Translator.TranslateUI("ReqErrorInMemorySchedulerServiceNotFound"), LangContext.General);
              }
              else
              {
                string sSchedulerExecutable = fi.FullName;
                System.Diagnostics.FileVersionInfo fv = System.Diagnostics.FileVersionInfo.GetVersionInfo(sPath);

                if (fv.FileBuildPart < 829)
                {
                    Status = ActionStatus.Error;
                    Message = string.Format(Translator.TranslateUI("ReqErrorInMemorySchedulerServiceInsufficientVersion"), LangContext.General);
                }
                else
                {
                  // The publish-folders file is looked for in the settings folder named in the
                  // registry; if it is not found there, sPath keeps the executable path and the
                  // file is looked for beside the executable.
                  string sSettingsPath = null;

                  // Read through machineKey, so the same registry view as the services key
                  // applies.
                  RegistryKey keyControlSet = machineKey.OpenSubKey(@"Software\MELMETIX\MELMETIX InMemory Scheduler Service", false);
                  using (keyControlSet)
                  if (keyControlSet != null)
                  {
                      // A missing settingsPath value makes ToString throw, which the catch reports
                      // as Error.
                      sSettingsPath = keyControlSet.GetValue("settingsPath").ToString();
                      if (File.Exists(Path.Combine(sSettingsPath, "PublishFolders.xml")))
                      {
                          sPath = Path.Combine(sSettingsPath, "PublishFolders.xml");
                      }
                  }

                  // Example: with settingsPath C:\Data holding the file, sPath is
                  // C:\Data\PublishFolders.xml and this rebuilds the same name; without it, sPath
                  // C:\App\svc.exe yields C:\App\PublishFolders.xml.
                  FileInfo schedulerPath = new FileInfo(sPath);
                  schedulerPath = new FileInfo(Path.Combine(schedulerPath.DirectoryName, "PublishFolders.xml"));

                  if (schedulerPath.Exists)
                  {
                    System.Xml.XmlDocument xmlFolders = new System.Xml.XmlDocument();
                    xmlFolders.Load(schedulerPath.FullName);
                    // Selects the first Directory under Folders whose Enabled text is exactly
                    // 'true'; the match is case-sensitive, so 'True' is not selected.
                    System.Xml.XmlNode currentFolder = xmlFolders.SelectSingleNode("Folders/Directory/Enabled[text()='true']");
                   
                    if (currentFolder != null)
                    {
                        // Path is read as a sibling of the Enabled node; the three globals are set
                        // only when that element exists.
                        System.Xml.XmlNode path = currentFolder.ParentNode.SelectSingleNode("Path");
                        if (path != null)
                        {
                          GlobalsRegistry.Instance.InMemorySchedulerFolder = new DirectoryInfo(path.InnerText);
                          GlobalsRegistry.Instance.InMemorySchedulerExecutable = sSchedulerExecutable;
                          GlobalsRegistry.Instance.InMemorySchedulerVersion = fv;
                        }
                    }
                    else
                    {
                      // With no enabled folder, the default is PublishedFolders\Public under the
                      // folder holding PublishFolders.xml, e.g. C:\App\PublishedFolders\Public.
                      GlobalsRegistry.Instance.InMemorySchedulerFolder = new DirectoryInfo(Path.Combine(schedulerPath.DirectoryName, @"PublishedFolders\Public"));
                      GlobalsRegistry.Instance.InMemorySchedulerExecutable = sSchedulerExecutable;
                      GlobalsRegistry.Instance.InMemorySchedulerVersion = fv;
                    }
                  }
                  else
                  {
                    // With no PublishFolders.xml at all, the same default folder is derived from
                    // the directory where the file was looked for.
                    GlobalsRegistry.Instance.InMemorySchedulerFolder = new DirectoryInfo(Path.Combine(schedulerPath.DirectoryName, @"PublishedFolders\Public"));
                    GlobalsRegistry.Instance.InMemorySchedulerExecutable = sSchedulerExecutable;
                    GlobalsRegistry.Instance.InMemorySchedulerVersion = fv;
                  }
                }
              }

            }

        }

      }
      catch (Exception exc) 
{ 
        Status = ActionStatus.Error;
        Message = exc.Message;
      }

      actionDelegate(this);
    }

    // -------------------------------------------------------------------------

  }

  // -------------------------------------------------------------------------

  public class ReqCheckInMemoryExcelExecutable : Requirement
  {

    // -------------------------------------------------------------------------

    public ReqCheckInMemoryExcelExecutable(Accelerator.Core.InstallationActions.ActionDelegate Callback, ListView LstActions) : base(Translator.TranslateUI("ReqCheckInMemoryExcelAssembly", default(LangContext)), Callback, LstActions) { }

    // -------------------------------------------------------------------------

    public override void Execute()
    {
      // No pre-set Error here: both branches below set the final status themselves.
      Status = ActionStatus.Running;
      actionDelegate(this);

      FileInfo embeddedExecutable = null;

      try
      {

        // Depends on the path stored by the scheduler check; if it was never set, the FileInfo
        // constructor throws on null and the catch reports Error.
        FileInfo schedulerPath = new FileInfo(GlobalsRegistry.Instance.InMemorySchedulerExecutable);

        // Goes up one level from the executable's folder: an executable at C:\App\Bin\svc.exe
        // leads to C:\App\Assemblies\ followed by the two fixed path parts.
        string inMemorySchedulerAssembliesFolder = Path.Combine(schedulerPath.Directory.Parent.FullName, @"Assemblies\MELMETIX.Excel", "MELMETIX.Excel.dll");

        embeddedExecutable = new FileInfo(inMemorySchedulerAssembliesFolder);
        if (!embeddedExecutable.Exists)
        {
          Status = ActionStatus.Error;
          Message = "MELMETIX InMemory Excel data driver assembly " + inMemorySchedulerAssembliesFolder + " not found";
        }
        else
        {
          System.Diagnostics.FileVersionInfo fv = System.Diagnostics.FileVersionInfo.GetVersionInfo(embeddedExecutable.FullName);

          // Only the build component is compared: build 510 fails and build 511 or above passes.
          if (fv.FileBuildPart < 511)
          {
              Status = ActionStatus.Error;
              Message = "The latest version of MELMETIX InMemory Excel data driver assembly (1.2.511+) is required";
          }
          else
          {
            // Stores the assembly path globally; Success is set only on this branch.
            GlobalsRegistry.Instance.InMemoryExcelAssembly = embeddedExecutable.FullName;
            Status = ActionStatus.Success;
          }

        }

      }
      catch (Exception exc) 
      {
              // Exceptions, including a missing parent directory, end as Error with the exception
              // text.
              Status = ActionStatus.Error;
              Message = exc.Message; 
      }

      // Final status report, sent in every case.
      actionDelegate(this);
    }

    // -------------------------------------------------------------------------

  }

  // ---------------------------------------------------------------------------

  /// <summary>
  /// The page that installs the product, after collecting all the info needed.
  /// </summary>
  class InstallationPage : AcceleratorWizardInstallPage, INotifyLog
  {
    #region Constructor
    
    /// <summary>
    /// Create an instance of the installation page.
    /// </summary>
    /// <param name="Form">The form on which the controls should be created.</param>
    /// <param name="Wizard"></param>
    public InstallationPage(MainForm Form, Accelerator.GraphFlow.Wizard Wizard) : base(Form, Wizard)
    {
      // Set the page type and initialize user interface
      PageType = WizardPageType.AutomaticValidate;
      
      // Steps icons
      imlStatusSmall = new ImageList();
      // Small icons are added in a fixed order; ItemChanged indexes this list by casting an item's
      // status to int, so the order must follow the ActionStatus values.
      imlStatusSmall.ImageSize = new Size(16, 16);
      imlStatusSmall.ColorDepth = ColorDepth.Depth32Bit;
      imlStatusSmall.Images.Add(
        Image.FromStream(
          Assembly.GetExecutingAssembly().GetManifestResourceStream("Accelerator.Resources.Unknown16.bmp")
      ));
      imlStatusSmall.Images.Add(
        Image.FromStream(
          Assembly.GetExecutingAssembly().GetManifestResourceStream("Accelerator.Resources.Running16.png")
      ));
      imlStatusSmall.Images.Add(
        Image.FromStream(
          Assembly.GetExecutingAssembly().GetManifestResourceStream("Accelerator.Resources.Warning16.bmp")
      ));
      imlStatusSmall.Images.Add(
        Image.FromStream(
          Assembly.GetExecutingAssembly().GetManifestResourceStream("Accelerator.Resources.Error16.bmp")
      ));
      imlStatusSmall.Images.Add(
        Image.FromStream(
          Assembly.GetExecutingAssembly().GetManifestResourceStream("Accelerator.Resources.Success16.bmp")
      ));

      // The large list uses the same order and is indexed by the overall status in
      // InstallationsChanged; 41 by 41 matches imgStatus.
      imlStatusLarge = new ImageList();
      imlStatusLarge.ImageSize = new Size(41, 41);
      imlStatusLarge.ColorDepth = ColorDepth.Depth32Bit;
      imlStatusLarge.Images.Add(
        Image.FromStream(
          Assembly.GetExecutingAssembly().GetManifestResourceStream("Accelerator.Resources.Unknown41.bmp")
      ));
      imlStatusLarge.Images.Add(
        Image.FromStream(
          Assembly.GetExecutingAssembly().GetManifestResourceStream("Accelerator.Resources.Running41.png")
      ));
      imlStatusLarge.Images.Add(
        Image.FromStream(
          Assembly.GetExecutingAssembly().GetManifestResourceStream("Accelerator.Resources.Warning41.bmp")
      ));
      imlStatusLarge.Images.Add(
        Image.FromStream(
          Assembly.GetExecutingAssembly().GetManifestResourceStream("Accelerator.Resources.Error41.bmp")
      ));
      imlStatusLarge.Images.Add(
        Image.FromStream(
          Assembly.GetExecutingAssembly().GetManifestResourceStream("Accelerator.Resources.Success41.bmp")
      ));

      // The panel sits just inside contentBox with an 8-pixel margin; a height of 51 fits the
      // 41-pixel icon placed 8 pixels down.
      pnlStatus = new Panel();
      pnlStatus.Name = "PnlStatus";
      pnlStatus.Left = 8;
      pnlStatus.Top = contentBox.Top + 8;
      pnlStatus.Width = contentBox.Width - 16;
      pnlStatus.Height = 51;
      pnlStatus.BorderStyle = BorderStyle.None;
      pnlStatus.BackColor = Color.Transparent;
      form.Controls.Add( pnlStatus );

      imgStatus = new PictureBox();
      imgStatus.Name = "ImgStatus";
      imgStatus.Left = 3;
      imgStatus.Top = 8;
      imgStatus.Width = 41;
      imgStatus.Height = 41;
      // Index 0 is the first icon added, shown until the first status change.
      imgStatus.Image = imlStatusLarge.Images[0];
      pnlStatus.Controls.Add( imgStatus );

      lblStatus = new Label();
      lblStatus.Name = "LblStatus";
      lblStatus.Left = 56;
      lblStatus.Top = 8;
      lblStatus.AutoSize = true;
      lblStatus.BackColor = Color.Transparent;
      // AutoSize with the heading font sets lblStatus's height, which fixes where lblAction is
      // placed below it.
      lblStatus.Font = UIRegistry.InstallMainStatusHeadingFont;
      pnlStatus.Controls.Add( lblStatus );

      lblTime = new Label();
      lblTime.Name = "LblStatus";
      lblTime.Top = 14;
      lblTime.AutoSize = true;
      lblTime.BackColor = Color.Transparent;
      // The placeholder text gives the AutoSize label a width, which is used to right-align it
      // below.
      lblTime.Text = "00:00:00";
      pnlStatus.Controls.Add( lblTime );

      lblAction = new Label();
      lblAction.Name = "LblStatus";
      lblAction.Left = lblStatus.Left + 2;
      lblAction.Top = lblStatus.Bottom + 2;
      lblAction.Width = pnlStatus.Width;
      lblAction.BackColor = Color.Transparent;
      pnlStatus.Controls.Add( lblAction );

      // The list is configured here but added to the form only in InitializeUI, after its columns
      // are defined.
      lstActions = new ListView();
      lstActions.Name = "LstActions";
      lstActions.Left = pnlStatus.Left;
      lstActions.Top = pnlStatus.Bounds.Bottom + 15;
      lstActions.Width = pnlStatus.Width;
      // Height fills the space between the status panel and buttonBox, leaving 30 pixels for the
      // gaps above and below.
      lstActions.Height = buttonBox.Top - pnlStatus.Bottom - 30;
      lstActions.View = View.Details;
      lstActions.MultiSelect = false;
      lstActions.SmallImageList = imlStatusSmall;
      // Double-clicking a row opens that step's full message.
      lstActions.DoubleClick += new EventHandler( ActionsDoubleClick );
      lstActions.FullRowSelect = true;
      // Right-aligns the timer to the list's right edge minus 20, using the width obtained from
      // the placeholder text.
      lblTime.Left = lstActions.Right -  lblTime.Width - 20;
    }
    #endregion
    
    #region Initialize UI
    
    /// <summary>
    /// Initializes the user interface for the page.
    /// </summary>
    /// <returns>True if initialization has completed without errors.</returns>
    public override bool InitializeUI()
    {
      // Set the font
      form.Font = UIRegistry.MainFont;

      // Status
      lblStatus.Text = Translator.TranslateUI("ActionStatusWaiting", default(LangContext));

      // Define columns in listactions
      lstActions.Columns.Clear();
      // Column 0 holds the status icon, column 1 the action, column 2 the status and column 3 the
      // message; ItemChanged writes SubItems 2 and 3, so this order must hold.
      lstActions.Columns.Add( "" ).Width = 24;
      lstActions.Columns.Add(Translator.TranslateUI("ClmInstallationAction", default(LangContext))).Width = 300;
      lstActions.Columns.Add(Translator.TranslateUI("ClmInstallationStatus", default(LangContext))).Width = 70;
      // The message column takes the remaining width: a list 700 pixels wide gives 700 - 20 - 24 -
      // 300 - 70 = 286.
      lstActions.Columns.Add(Translator.TranslateUI("ClmInstallationMessage", default(LangContext))).Width = lstActions.Width - 20 - 24 - 300 - 70;
      form.Controls.Add( lstActions );

      // Columns and items are cleared first so that calling InitializeUI again rebuilds the list
      // instead of doubling it.
      lstActions.Items.Clear();

      // Installations to report on
      installations = new Installations( new ActionsDelegate(InstallationsChanged), lblTime, lblAction );

      // Demo mode queues three steps; the database restore step is chosen by a case-insensitive
      // version-name prefix.
      if (GlobalsRegistry.DemoMode)
      {
        installations.Items.Add(new Installation("InstInitialize", Translator.TranslateUI("InstInitialize", default(LangContext)), new ActionDelegate(ItemChanged), lstActions));
        if (GlobalsRegistry.VersionName.StartsWith("melrivikdemo", true, CultureInfo.InvariantCulture))
          installations.Items.Add(new Installation("InstRestoreMultipleCubeDatabases", Translator.TranslateUI("InstImportCubeDatabase", default(LangContext)), new ActionDelegate(ItemChanged), lstActions));
        else
          installations.Items.Add(new Installation("InstRestoreCubeDatabase", Translator.TranslateUI("InstImportCubeDatabase", default(LangContext)), new ActionDelegate(ItemChanged), lstActions));
        installations.Items.Add(new Installation("InstConfigureMelmetixSuite", Translator.TranslateUI("InstConfigureMelmetixSuite", default(LangContext)), new ActionDelegate(ItemChanged), lstActions));
      }
      else
      {
        // The full install queues 8 steps on the InMemory platform (2 + 4 + 2) and 13 on any other
        // platform (2 + 9 + 2), in the order listed.
        installations.Items.Add( new Installation("InstInitialize", Translator.TranslateUI("InstInitialize", default(LangContext)), new ActionDelegate( ItemChanged ), lstActions ) );
        installations.Items.Add( new Installation("InstCollectSourceInfo", Translator.TranslateUI("InstCollectSourceInfo", default(LangContext)), new ActionDelegate( ItemChanged ), lstActions ) );

        // Exact, case-sensitive comparison; any other platform name takes the nine-step branch.
        if (AcceleratorRegistry.Instance.PlatformName == "InMemory") {
          installations.Items.Add(new Installation("InstConfigureInMemoryDataModel", Translator.TranslateUI("InstConfigureInMemoryDataModel", default(LangContext)), new ActionDelegate(ItemChanged), lstActions));
          installations.Items.Add(new Installation("InstImportInMemoryETL", Translator.TranslateUI("InstImportInMemoryETL", default(LangContext)), new ActionDelegate(ItemChanged), lstActions));
          installations.Items.Add(new Installation("InstDeployInMemoryDatabase", Translator.TranslateUI("InstDeployInMemoryDatabase", default(LangContext)), new ActionDelegate(ItemChanged), lstActions));
          installations.Items.Add(new Installation("InstCreateInMemoryPublishingSchedule", Translator.TranslateUI("InstCreateInMemoryPublishingSchedule", default(LangContext)), new ActionDelegate(ItemChanged), lstActions));
        } else {
        installations.Items.Add( new Installation("InstCreateRelationalDatabase", Translator.TranslateUI("InstCreateRelationalDatabase", default(LangContext)), new ActionDelegate( ItemChanged ), lstActions ) );
        installations.Items.Add( new Installation("InstImportSsisPackage", Translator.TranslateUI("InstImportSsisPackage", default(LangContext)), new ActionDelegate( ItemChanged ), lstActions ) );
        installations.Items.Add( new Installation("InstImportCubeDatabase", Translator.TranslateUI("InstImportCubeDatabase", default(LangContext)), new ActionDelegate( ItemChanged ), lstActions ) );
        installations.Items.Add( new Installation("InstConfigureCubeDatabase", Translator.TranslateUI("InstConfigureCubeDatabase", default(LangContext)), new ActionDelegate( ItemChanged ), lstActions ) );
        installations.Items.Add( new Installation("InstExecuteSsisPackage", Translator.TranslateUI("InstExecuteSsisPackage", default(LangContext)), new ActionDelegate( ItemChanged ), lstActions ) );
        installations.Items.Add( new Installation("InstOptimizeCubeDatabase", Translator.TranslateUI("InstOptimizeCubeDatabase", default(LangContext)), new ActionDelegate( ItemChanged ), lstActions ) );
        installations.Items.Add( new Installation("InstCreateSsisProcessCubes", Translator.TranslateUI("InstCreateSsisProcessCubes", default(LangContext)), new ActionDelegate( ItemChanged ), lstActions ) );
        installations.Items.Add( new Installation("InstProcessCubeDatabase", Translator.TranslateUI("InstProcessCubeDatabase", default(LangContext)), new ActionDelegate( ItemChanged ), lstActions ) );
        installations.Items.Add( new Installation("InstCreateSqlServerAgentJob", Translator.TranslateUI("InstCreateSqlServerAgentJob", default(LangContext)), new ActionDelegate( ItemChanged ), lstActions ) );
        }
        installations.Items.Add(new Installation("InstConfigureMelmetixSuite", Translator.TranslateUI("InstConfigureMelmetixSuite", default(LangContext)), new ActionDelegate(ItemChanged), lstActions));
        installations.Items.Add( new Installation("InstApplyBiaLicense", Translator.TranslateUI("InstApplyBiaLicense", default(LangContext)), new ActionDelegate( ItemChanged ), lstActions ) );
      }

      // The base class completes initialization and supplies the result.
      return base.InitializeUI();
    }
    #endregion

    #region Create log
    /// <summary>
    /// Writes the installation settings as System entries at the top of the log.
    /// </summary>
    private void CreateLog()
    {
      // Validate calls this every time, so the flag keeps the header from being written more than
      // once per page instance.
      if (!logStarted)
      {
        // The new object is not kept here; later lines log through GlobalsRegistry.XmlLog, and
        // this page, which implements INotifyLog, is passed in.
        new XmlLog(this);
        GlobalsRegistry.XmlLog.Log("BIA Version=" + GlobalsRegistry.VersionText, LogType.System, false, false);
        GlobalsRegistry.XmlLog.Log("Source=" + GlobalsRegistry.Product.DisplayName, LogType.System, false, false);
        // Three extra scheduling settings are logged only for one version-name prefix, compared
        // case-insensitively.
        if (GlobalsRegistry.VersionName.StartsWith("biagoogleanalytics", true, CultureInfo.InvariantCulture))
        {
          GlobalsRegistry.XmlLog.Log("GoogleStartDate=" + CompanyRegistry.Instance.StartDate.ToString(), LogType.System, false, false);
          GlobalsRegistry.XmlLog.Log("GoogleDailyIncrement=" + CompanyRegistry.Instance.DailyIncrement.ToString(), LogType.System, false, false);
          GlobalsRegistry.XmlLog.Log("GoogleBatchSize=" + CompanyRegistry.Instance.BatchSize.ToString(), LogType.System, false, false);
        }
        GlobalsRegistry.XmlLog.Log("Version=" + GlobalsRegistry.Product.VersionName, LogType.System, false, false);
        GlobalsRegistry.XmlLog.Log("Language=" + AcceleratorRegistry.Instance.SolutionLocale, LogType.System, false, false);
        GlobalsRegistry.XmlLog.Log("BIAPlatform=" + PlatformRegistry.Instance.DatabasePlatform.ToString(), LogType.System, false, false);
        // For this platform the first company's database is cast to the native type; a different
        // type would throw, and this method has no catch.
        if (PlatformRegistry.Instance.DatabasePlatform.ToString() == "Cside")
          GlobalsRegistry.XmlLog.Log("BIACsideServer=" + ((ErpNAVNativeDatabase)CompanyRegistry.Instance.Companies[0].ErpDatabase).CsideServerOption.ToString(), LogType.System, false, false);
        GlobalsRegistry.XmlLog.Log("BIALicense=" + GlobalsRegistry.LicenseKey, LogType.System, false, false);
        GlobalsRegistry.XmlLog.Log("BIAIdentifier=" + (GlobalsRegistry.SqlUseColumnIdentifier ? "Identity" : "Name"), LogType.System, false, false);
        GlobalsRegistry.XmlLog.Log("BIAArchitecture=" + PlatformRegistry.Instance.Architecture, LogType.System, false, false);
        GlobalsRegistry.XmlLog.Log("BIABusinessAreas=" + BusinessAreasRegistry.Instance.BusinessAreasAsString(), LogType.System, false, false);
        logStarted = true;
      }
    }
    #endregion

    #region ActionsDoubleClick 

    /// <summary>
    /// Shows the full message of the step in the selected row, since the list column may cut it
    /// off.
    /// </summary>
    protected void ActionsDoubleClick( object sender, EventArgs e )
    {
      // Only single-row selections are handled; the owning step is found by comparing ListViewItem
      // references.
      if ( lstActions.SelectedItems.Count == 1 )
      {
        foreach ( Installation i in installations.Items )
        {
          if ( i.ListItem == lstActions.SelectedItems[0] )
          {
            // Steps with an empty message show nothing, but the loop still stops at the match.
            if ( i.Message != "" )
            {
              MessageBoxIcon icon;

              // The icon follows the step's status, with Information for any status other than
              // Warning or Error.
              if ( i.Status == ActionStatus.Warning )
                icon = MessageBoxIcon.Warning;
              else if ( i.Status == ActionStatus.Error )
                icon = MessageBoxIcon.Error;
              else
                icon = MessageBoxIcon.Information;

              form.ShowMessage( i.Message, Translator.TranslateUI("ClmInstallationMessage", default(LangContext)), icon );
            }
            break;
          }
        }
      }
    }
    #endregion

    #region Toggle

    /// <summary>
    /// Hides the page.
    /// </summary>
    /// <returns>True if the page could be hidden.</returns>
    public override bool Hide()
    {
      // The page's own controls are hidden before the base class hides the rest.
      pnlStatus.Hide();
      lstActions.Hide();
      lblAction.Hide();
      return base.Hide();
    }

    /// <summary>
    /// Shows the page.
    /// </summary>
    /// <returns>True if the page could be shown.</returns>
    public override bool Show()
    {
      pnlStatus.Show();
      lstActions.Show();
      lblAction.Show();

      // Buttons
      form.leftBox.ButtonEnabled = false;
      form.rightBox.ButtonEnabled = false;
      form.homeBox.ButtonEnabled = false;
      
      // Show
      return base.Show();
    }

    #endregion

    #region Validate

    /// <summary>
    /// Validates the page.
    /// </summary>
    /// <returns>True if the page validated correctly.</returns>
    public override bool Validate()
    {
      // Create log
      CreateLog();
      
      // Disable breadcrumb control
      form.breadCrumbControl.ToggleEnable(false);

      // Validate
      bool bOk = base.Validate();

      // Steps run only if the base validation passes and they have not already run; hasRun keeps a
      // second Validate from repeating the installation until ResetPage clears it.
      if (bOk && !hasRun)
      {
        installations.Execute();
        // AlreadyInstalled is set whenever Execute returns, whatever the individual step outcomes
        // were.
        AcceleratorRegistry.Instance.AlreadyInstalled = true;
        hasRun = true;
      }

      // Enable breadcrumb control
      form.breadCrumbControl.ToggleEnable(true);

      // Back stays disabled after the run, while next and home are enabled even when validation
      // failed.
      form.leftBox.ButtonEnabled = false;
      form.rightBox.ButtonEnabled = true;
      form.homeBox.ButtonEnabled = true;

      return bOk;
    }

    /// <summary>
    /// Resets the page.
    /// </summary>
    public override void ResetPage()
    {
      base.ResetPage();
      // Clearing hasRun lets the next Validate run the steps again.
      hasRun = false;
    }
    #endregion

    #region Installations
    /// <summary>
    /// Callback for a single step: the cast assumes every reported action is an Installation, the
    /// icon index is the status as an int, and SubItems 2 and 3 are the status and message columns.
    /// </summary>
    public void ItemChanged( Accelerator.Core.InstallationActions.Action Item )
    {
      ((Installation)Item).ListItem.ImageIndex = (int)Item.Status;
      ((Installation)Item).ListItem.SubItems[2].Text = ((Installation)Item).StatusText;
      ((Installation)Item).ListItem.SubItems[3].Text = Item.Message;
    }

    /// <summary>
    /// Callback for the whole set: shows the large icon and text for the overall status.
    /// </summary>
    public void InstallationsChanged()
    {
      imgStatus.Image = imlStatusLarge.Images[(int)installations.Status];
      lblStatus.Text = installations.StatusText;
    }
    #endregion

    #region INotifyLog Members
    /// <summary>
    /// Log notifications show their text under the status heading as the current action.
    /// </summary>
    public void Notify(string text)
    {
      lblAction.Text = text;
    }
    #endregion

    #region Fields
    
    protected Panel pnlStatus;
    protected PictureBox imgStatus;
    protected Label lblStatus;
    protected Label lblTime;
    protected ImageList imlStatusSmall;
    protected ImageList imlStatusLarge;
    
    protected ListView lstActions;

    protected Label lblAction;
    /// <summary>
    /// Set after the steps run and cleared by ResetPage; it guards against running the installation
    /// twice.
    /// </summary>
    private bool hasRun = false;
    /// <summary>
    /// Set by CreateLog so that the log header is written only once.
    /// </summary>
    private bool logStarted = false;
    protected Installations installations;
  
    #endregion
  
  }
}
