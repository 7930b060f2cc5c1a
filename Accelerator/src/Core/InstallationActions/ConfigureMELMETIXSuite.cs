/*
 * Reconfigures the ANTServer analysis server during installation. It stops the ANTServer service
 * and can back up its data directory. It then resets or installs favorites, the navigation bar and
 * role startup views, rebuilds the MetaData.xml translation file for the configured connection
 * from the extension model, updates connections and starts the service again. Execute is the entry
 * point and hands off to InstConfigureMelmetixSuite, which runs these steps in a fixed order and
 * carries one ActionStatus result and message through them. Most steps after the first run only
 * while that result is still Success, so a failure normally leaves the service stopped. All inputs
 * come from registry and repository singletons read at call time.
 */
using System;

using System.Collections.Generic;
using System.Xml;
using Microsoft.SqlServer.Dts.Runtime;
using System.IO;
using Accelerator;
using System.ServiceProcess;
using Accelerator.Utilities;
using System.Runtime.InteropServices;
using MELMETIX_Settings = Accelerator.MELMETIX_Settings;
using Accelerator.Content;
using Accelerator.Core.GenericDimensions;
using Accelerator.Core.GenericDimensions.Implementation;
using Accelerator.Core.InstallationActions;
using Accelerator.Core.ExtensionModel;
using GlobalsRegistry = Accelerator.Registry.GlobalsRegistry;
using CascadingFolder = MELMETIX.CascadingFolder;
using Accelerator.Registry;
using Translator = MELMETIX.Translator;

namespace Accelerator.Core.InstallationActions
{
    /// <summary>
    /// Install step invoked through IInstallAction.Execute. It has no fields, so each run depends
    /// only on the singletons it reads and on the files it finds on disk.
    /// </summary>
    public class ConfigureMELMETIXSuite : IInstallAction
    {
        /// <summary>
        /// P/Invoke declaration of the Win32 OpenSCManager function from advapi32. It returns the
        /// service control manager handle as a raw IntPtr.
        /// </summary>
        [DllImport("advapi32.dll")]
        public static extern IntPtr OpenSCManager(string lpMachineName, string lpSCDB, int scParameter);
        /// <summary>
        /// P/Invoke declaration of OpenService, which takes a manager handle from OpenSCManager.
        /// SetLastError = true lets a caller read the Win32 error code through
        /// Marshal.GetLastWin32Error after a failed call.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern IntPtr OpenService(IntPtr SCHANDLE, string lpSvcName, int dwNumServiceArgs);
        /// <summary>
        /// P/Invoke declaration of ChangeServiceConfig, which edits the stored configuration of a
        /// service reached through a handle from OpenService.
        /// </summary>
        [DllImport("Advapi32.dll", SetLastError = true)]
        static extern bool ChangeServiceConfig(IntPtr hService,
   int dwServiceType, int dwStartType, int dwErrorControl,
   string lpBinaryPathName, string lpLoadOrderGroup, IntPtr
   lpdwTagId, string lpDependencies, string lpServiceStartName,
   string lpPassword, string lpDisplayName);
        /// <summary>
        /// When the debug switch disables this step, it returns Warning with an explanatory message
        /// and touches neither the service nor any file. Otherwise the whole result comes from
        /// InstConfigureMelmetixSuite.
        /// </summary>
        public ActionStatus Execute(out string message)
        {
            if (DebugRegistry.Instance.DisableMELMETIXConfig)
            {
                message = "MELMETIX Suite not configured - debugging mode";
                return ActionStatus.Warning;
            }
            return InstConfigureMelmetixSuite(out message);
        }

        /// <summary>
        /// Runs the configuration steps in order. result starts as Success. Each failing step sets
        /// Error and copies its exception or error text into Message, and later steps guarded by
        /// result are then skipped. A failure while stopping the service returns at once, and so
        /// does anything thrown outside the inner try blocks.
        /// </summary>
        private InstallationActions.ActionStatus InstConfigureMelmetixSuite(out string Message)
        {
            ActionStatus result = ActionStatus.Success;
            // Message stays empty on a fully successful run, because only failing steps assign it.
            Message = "";
            {
                try
                {
                    // The service must be down before its data directory is backed up, cleared or
                    // rewritten. A service in any status other than Running is left alone here.
                    ServiceController ctl = new ServiceController("ANTServer");
                    if (ctl.Status == ServiceControllerStatus.Running)
                    {
                        ctl.Stop();
                        try
                        {
                            // Waits up to five minutes. A timeout is swallowed on purpose, because
                            // the status check that follows decides whether to escalate.
                            ctl.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(5));
                        }
                        catch (System.ServiceProcess.TimeoutException)
                        {
                        }
                        if (ctl.Status != ServiceControllerStatus.Stopped)
                        {
                            // If the service still is not Stopped, every process named ANTServer
                            // is killed. Each one is then waited on for 3 * 60 * 1000
                            // milliseconds, which is three minutes.
                            foreach (System.Diagnostics.Process proc in System.Diagnostics.Process.GetProcessesByName("ANTServer"))
                            {
                                proc.Kill();
                                proc.WaitForExit(3 * 60 * 1000);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the stop phase ends the run with Error before a single file
                    // is touched. The restart at the end is skipped too.
                    GlobalsRegistry.XmlLog.LogException("Error", ex);
                    Message = ex.Message;
                    result = ActionStatus.Error;
                    return result;
                }
            }
            try
            {

                // settings is used again later for UpdateConnections, ChangeSystemDatabase and
                // CreateLSBIDecorations. targitpath, the full path of the ANTServer data
                // directory, is the base of every path built below.
                MELMETIX_Settings.MELMETIXSuiteSettings settings = MELMETIX_Settings.MELMETIXSuiteSettings.Instance;
                string targitpath = settings.ANTServerDataDirectory.FullName;
                if (GlobalsRegistry.Instance.BackupMELMETIX)
                {
                    // The backup folder sits beside the data directory as
                    // <parent>\BIA\Backups\<yyyyMMdd>_<HHmmss>\. Each run therefore gets its own
                    // time-stamped folder, unless two runs start within the same second.
                    DirectoryInfo backdir = new DirectoryInfo(settings.ANTServerDataDirectory.Parent.FullName
                        + "\\BIA\\Backups\\"
                        + DateTime.Now.ToString("yyyyMMdd") + "_" + DateTime.Now.ToString("HHmmss") + "\\");
                    GlobalsRegistry.XmlLog.Log("Backing up MELMETIX to: " + backdir.FullName, LogType.Normal);
                    if (!backdir.Exists)
                    {
                        backdir.Create();
                    }
                    DirectoryInfo sourcedir = new DirectoryInfo(targitpath);
                    // Only the subdirectories of the data directory are backed up, each one
                    // recursively. Files lying directly in the data directory are not copied.
                    foreach (DirectoryInfo di in sourcedir.GetDirectories())
                    {
                        // A top-level folder named cache is skipped. The name is lowered first, so
                        // Cache and CACHE are skipped as well.
                        if (di.Name.ToLower() != "cache")
                        {
                            DirectoryInfo backupdir = new DirectoryInfo(backdir.FullName + "\\" + di.Name);
                            RecursiveFileCopy(di, backupdir);
                        }
                    }
                }

                if (result == ActionStatus.Success)
                {
                    // The three favorites flags are logged before any of them is acted on, so the
                    // install log records the choices even if a later step fails.
                    GlobalsRegistry.XmlLog.Log("Install new favorites: " + GlobalsRegistry.Instance.InstallSampleAnalysis.ToString(), LogType.Normal);
                    GlobalsRegistry.XmlLog.Log("Overwrite Existing: " + GlobalsRegistry.Instance.OverwriteExistingAnalysis.ToString(), LogType.Normal);
                    GlobalsRegistry.XmlLog.Log("Remove all favorites: " + GlobalsRegistry.Instance.DeleteExistingAnalysis.ToString(), LogType.Normal);
                    // With DeleteExistingAnalysis, VFS\Global is emptied in two passes. First
                    // every file in the whole tree is deleted, then each top-level subfolder is
                    // deleted recursively. The Global folder itself is kept, and a missing folder
                    // simply means there is nothing to clear.
                    if (GlobalsRegistry.Instance.DeleteExistingAnalysis)
                    {
                        GlobalsRegistry.XmlLog.Log("Remove existing analysis and reports", LogType.Normal);
                        string vfsFolderPath = targitpath + "\\VFS\\Global\\";
                        if (System.IO.Directory.Exists(vfsFolderPath))
                        {
                            foreach (string file in System.IO.Directory.GetFiles(vfsFolderPath, "*.*", SearchOption.AllDirectories))
                            {
                                System.IO.File.Delete(file);
                                GlobalsRegistry.XmlLog.Log("Delete File: " + file, LogType.Normal);

                            }
                            DirectoryInfo di = new DirectoryInfo(vfsFolderPath);
                            foreach (DirectoryInfo d in di.GetDirectories())
                            {
                                GlobalsRegistry.XmlLog.Log("Delete folder: " + d.Name, LogType.Normal);
                                d.Delete(true);
                            }
                        }

                    }
                }
                // Sample favorites are installed only on request. The Global folder is created
                // first if it does not exist yet.
                if (result == ActionStatus.Success && GlobalsRegistry.Instance.InstallSampleAnalysis)
                {
                    string vfsFolderPath = targitpath + "\\VFS\\Global\\";
                    if (!System.IO.Directory.Exists(vfsFolderPath))
                    {
                        System.IO.Directory.CreateDirectory(vfsFolderPath);
                    }
                    GlobalsRegistry.XmlLog.Log("Installing Favorites", LogType.Normal);
                    try
                    {
                        string targetDir;
                        // Favorites go either straight into VFS\Global or into a subfolder of it.
                        // The subfolder is normally named after EMConnectionName, so connection
                        // Sales gives VFS\Global\Sales. A fixed folder name is used instead when
                        // VersionName starts with a particular prefix, compared ignoring case.
                        if (GlobalsRegistry.Instance.InstallSampleAnalysisInFolder)
                        {
                            if (GlobalsRegistry.VersionName.StartsWith("melrivikdemo", true, System.Globalization.CultureInfo.InvariantCulture))
                            {
                                targetDir = Path.Combine(targitpath, "VFS\\Global\\LS Retail");
                            }
                            else
                            {
                                targetDir = Path.Combine(targitpath, "VFS\\Global\\" + GlobalsRegistry.Instance.EMConnectionName);
                            }
                        }
                        else
                        {
                            targetDir = Path.Combine(targitpath, "VFS\\Global");
                        }

                        // The source Favorites folder is the one next to whichever MetaData.xml
                        // CascadingFolder resolves. When that folder does not exist, nothing is
                        // copied and no error is raised.
                        string source = CascadingFolder.Instance.GetFile("MetaData.xml").Directory.FullName;
                        source = Path.Combine(source, "Favorites");
                        if (System.IO.Directory.Exists(source))
                        {
                            FolderHelper.Instance.CopyAll(new DirectoryInfo(source), new DirectoryInfo(targetDir));
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed favorites copy sets Error, but the navigation bar and startup
                        // view steps below still run, because they do not check result.
                        GlobalsRegistry.XmlLog.LogException("Error", ex);
                        Message = ex.Message;
                        result = ActionStatus.Error;
                    }
                    // Navigation bar files are copied to Settings\NavigationBar under the data
                    // directory. The source is a NavigationBar folder located next to
                    // MetaData.xml, the same way as Favorites, and it is copied only if it exists.
                    if (GlobalsRegistry.Instance.InstallNavigationBar)
                    {
                        string targetDirNavBar = Path.Combine(targitpath, "Settings\\NavigationBar");
                        string sourceNavBar = CascadingFolder.Instance.GetFile("MetaData.xml").Directory.FullName;
                        sourceNavBar = Path.Combine(sourceNavBar, "NavigationBar");
                        if (System.IO.Directory.Exists(sourceNavBar))
                        {
                            FolderHelper.Instance.CopyNavBar(new DirectoryInfo(sourceNavBar), new DirectoryInfo(targetDirNavBar));
                        }

                    }
                    // The role startup view is rewritten when existing analysis was deleted, or
                    // when no new connection is being added.
                    if (GlobalsRegistry.Instance.DeleteExistingAnalysis || !GlobalsRegistry.Instance.AddNewConnection)
                    {
                        System.Xml.XmlDocument x = new System.Xml.XmlDocument();
                        // The startup element of Accelerator.xml supplies two values: its role
                        // attribute names the role to update, and its view attribute gives the
                        // view path. A missing attribute throws, and the outer catch reports that
                        // as Error.
                        x.Load(CascadingFolder.Instance.GetFile("Accelerator.xml").FullName);

                        System.Xml.XmlNode startupNode = x.SelectSingleNode("accelerator/metadata/startup");
                        if (startupNode != null)
                        {
                            string roleNameForStartupView = startupNode.Attributes["role"].Value.ToString();
                            string startupViewValue = startupNode.Attributes["view"].Value.ToString();
                            if (GlobalsRegistry.Instance.InstallSampleAnalysisInFolder)
                            {
                                startupViewValue = startupViewValue.Replace("vfs://Global/", "vfs://Global/" + GlobalsRegistry.Instance.EMConnectionName + "/");
                            }
                            // Roles.xml is read from RolesDir. If the file is absent, nothing is
                            // changed and no error is raised.
                            System.IO.FileInfo f = new FileInfo(Path.Combine(MELMETIX_Settings.MELMETIXSuiteSettings.Instance.RolesDir.FullName, "Roles.xml"));
                            if (f.Exists)
                            {
                                System.Xml.XmlDocument rolesfile = new System.Xml.XmlDocument();
                                rolesfile.Load(f.FullName);
                                // The role is matched by exact name. An existing startupview child
                                // gets its text replaced, otherwise a new one is appended, so the
                                // role ends up with the new view either way. The file is saved
                                // only when the role was found.
                                System.Xml.XmlNode roleForStartupView = rolesfile.SelectSingleNode("roles/role[@name='" + roleNameForStartupView + "']");
                                if (roleForStartupView != null)
                                {
                                    System.Xml.XmlNode startupViewNode = roleForStartupView.SelectSingleNode("startupview");
                                    if (startupViewNode != null)
                                    {
                                        startupViewNode.InnerText = startupViewValue;
                                    }
                                    else
                                    {
                                        startupViewNode = rolesfile.CreateElement("startupview");
                                        startupViewNode.InnerText = startupViewValue;
                                        roleForStartupView.AppendChild(startupViewNode);
                                    }
                                    rolesfile.Save(f.FullName);
                                }
                            }
                        }

                    }
                }
                {
                    // Content strategies run whatever result is at this point, including after a
                    // failed favorites copy.
                    ContentContext.Instance.ExecuteStrategies();
                }
                // Metadata is rebuilt only while result is still Success and a MetaData.Xml can be
                // resolved. Without one, the translation file is left as it is.
                if (result == ActionStatus.Success && CascadingFolder.Instance.GetFile("MetaData.Xml") != null)
                {
                    GlobalsRegistry.XmlLog.Log("Installing Meta data", LogType.Normal);
                    #region try config metadata
                    try
                    {

                        // The translation file is Settings\Translations\MetaData.xml under the
                        // data directory. Its folder is created when missing so the writes below
                        // can succeed.
                        string targetDir = System.IO.Path.Combine(targitpath, "Settings\\Translations");
                        if (!Directory.Exists(targetDir))
                        {
                            System.IO.Directory.CreateDirectory(targetDir);
                        }
                        string reqTargetFilePath = Path.Combine(targetDir, "MetaData.xml");

                        // After existing analysis was deleted, the favorites element of an
                        // existing target file is emptied and saved. RemoveAll drops its children
                        // and attributes but keeps the element, so the favorites merge below still
                        // finds it.
                        if (GlobalsRegistry.Instance.DeleteExistingAnalysis)
                        {
                            System.Xml.XmlDocument merge = new System.Xml.XmlDocument();
                            string sourceFile = CascadingFolder.Instance.GetFile("MetaData.Xml").FullName;
                            merge.Load(sourceFile);

                            XmlDocument tempdoc = new System.Xml.XmlDocument();
                            if (File.Exists(reqTargetFilePath))
                            {
                                tempdoc.Load(reqTargetFilePath);
                                XmlNode tempfavs = tempdoc.SelectSingleNode("languagedriver/favorites");
                                if (tempfavs != null)
                                {
                                    tempfavs.RemoveAll();
                                }
                                tempdoc.Save(reqTargetFilePath);
                            }
                        }
                        // The file is produced in one of two ways. With AddNewConnection and an
                        // existing file, the source database entry is merged into that file.
                        // Otherwise the source file replaces the target outright and is then
                        // renamed to the connection.
                        if (GlobalsRegistry.Instance.AddNewConnection && File.Exists(reqTargetFilePath))
                        {
                            XmlDocument sourceDoc = new System.Xml.XmlDocument();
                            sourceDoc.Load(CascadingFolder.Instance.GetFile("MetaData.Xml").FullName);

                            XmlDocument targetDoc = new System.Xml.XmlDocument();
                            targetDoc.Load(reqTargetFilePath);

                            // Any database entry already named after this connection is removed
                            // first, so a second run for the same connection replaces the entry
                            // instead of adding a duplicate.
                            XmlNode targetnewdb = targetDoc.SelectSingleNode("languagedriver/database[@name='" + GlobalsRegistry.Instance.EMConnectionName + "']");
                            if (targetnewdb != null)
                            {
                                targetnewdb.ParentNode.RemoveChild(targetnewdb);
                            }
                            // Only the first database element of the source file is taken.
                            XmlNode dbsource = sourceDoc.SelectSingleNode("languagedriver/database");
                            if (dbsource != null)
                            {
                                foreach (XmlNode delNode in dbsource.ChildNodes)
                                {
                                    // Direct children of the source database are checked one by
                                    // one. Those other than cube elements whose name passes
                                    // IncludesProductLanguage get the connection name as their
                                    // text. The edit is made in sourceDoc before importing, so the
                                    // imported copy carries it.
                                    if (delNode.Name.ToLower() != "cube" && GlobalsRegistry.Instance.IncludesProductLanguage(delNode.Name))
                                    {
                                        delNode.InnerText = GlobalsRegistry.Instance.EMConnectionName;
                                    }
                                }
                                // ImportNode with deep = true copies the edited database,
                                // including all its cubes, into targetDoc. There it is renamed to
                                // the connection and appended as the last child of languagedriver.
                                XmlNode dbins = targetDoc.ImportNode(dbsource, true);
                                dbins.Attributes["name"].Value = GlobalsRegistry.Instance.EMConnectionName;
                                XmlNode dbinsPar = targetDoc.SelectSingleNode("languagedriver");
                                dbinsPar.AppendChild(dbins);

                                if (GlobalsRegistry.Instance.InstallSampleAnalysis)
                                {
                                    XmlHelper xhelp = new XmlHelper();
                                    XmlNode targetFavorites = targetDoc.SelectSingleNode("languagedriver/favorites");
                                    // The target gets a favorites element under languagedriver
                                    // when it has none, so MergeXml always has a node to merge
                                    // into.
                                    if (targetFavorites == null && dbinsPar != null)
                                    {
                                        targetFavorites = targetDoc.CreateNode(XmlNodeType.Element, "favorites", "");
                                        dbinsPar.AppendChild(targetFavorites);
                                    }
                                    XmlNode sourceFavorites = sourceDoc.SelectSingleNode("languagedriver/favorites");
                                    // With InstallSampleAnalysisInFolder, the source favorites are
                                    // wrapped in a folder element named after the connection.
                                    // Children are cloned into the folder, the originals are
                                    // removed, and the folder becomes the only child. Favorites
                                    // with items A and B thus become
                                    // favorites/folder[@name=connection] holding A and B.
                                    if (GlobalsRegistry.Instance.InstallSampleAnalysisInFolder)
                                    {
                                        XmlNode folder = sourceDoc.CreateNode(XmlNodeType.Element, "folder", "");
                                        XmlAttribute folderName = sourceDoc.CreateAttribute("name");
                                        folderName.Value = GlobalsRegistry.Instance.EMConnectionName;
                                        folder.Attributes.Append(folderName);
                                        foreach (XmlNode cloneNode in sourceFavorites.ChildNodes)
                                        {
                                            folder.AppendChild(cloneNode.Clone());
                                        }
                                        sourceFavorites.RemoveAll();
                                        sourceFavorites.PrependChild(folder);
                                    }
                                    // XmlHelper.MergeXml receives the target favorites and the
                                    // source favorites, wrapped or not.
                                    xhelp.MergeXml(targetFavorites, sourceFavorites);
                                }
                                // targetDoc is saved only inside this branch. Without a source
                                // database element, none of its in-memory changes reach disk.
                                targetDoc.Save(reqTargetFilePath);
                            }

                        }
                        else
                        {
                            // In the replacement path, the resolved MetaData.Xml overwrites the
                            // target file. The copy is then reloaded so its first database element
                            // can be renamed to the connection.
                            System.IO.File.Copy(CascadingFolder.Instance.GetFile("MetaData.Xml").FullName, reqTargetFilePath, true);
                            GlobalsRegistry.XmlLog.Log("Replacing database name in MetaData", LogType.Normal, true);
                            GlobalsRegistry.XmlLog.PopEntry();
                            XmlDocument document = new System.Xml.XmlDocument();
                            XmlDocument xhelpdoc = new System.Xml.XmlDocument();
                            document.Load(reqTargetFilePath);
                            xhelpdoc.Load(reqTargetFilePath);
                            System.Xml.XmlNode node = document.SelectSingleNode("languagedriver/database");
                            if (node != null)
                            {
                                node.Attributes["name"].Value = GlobalsRegistry.Instance.EMConnectionName;
                                if (GlobalsRegistry.Instance.InstallSampleAnalysisInFolder)
                                {
                                    // The copied file's own favorites are wrapped in a folder
                                    // named after the connection, the same way as in the merge
                                    // branch: clone the children into the folder, remove the
                                    // originals, prepend the folder.
                                    XmlNode targetFavorites = document.SelectSingleNode("languagedriver/favorites");
                                    XmlNode folder = document.CreateNode(XmlNodeType.Element, "folder", "");
                                    XmlAttribute folderName = document.CreateAttribute("name");
                                    folderName.Value = GlobalsRegistry.Instance.EMConnectionName;
                                    folder.Attributes.Append(folderName);
                                    foreach (XmlNode cloneNode in targetFavorites.ChildNodes)
                                    {
                                        folder.AppendChild(cloneNode.Clone());
                                    }
                                    targetFavorites.RemoveAll();
                                    targetFavorites.PrependChild(folder);
                                }
                                // The document is saved only when a database element exists.
                                // Otherwise the file stays exactly as copied.
                                document.Save(reqTargetFilePath);
                            }

                        }
                        // The file written above is read once more, so all model-driven additions
                        // below work on a single document. dirty records whether any of them
                        // changed it.
                        System.Xml.XmlDocument reloadeddocument = new System.Xml.XmlDocument();
                        reloadeddocument.Load(reqTargetFilePath);
                        bool dirty = false;
                        // In demo mode no cube, dimension, measure, folder or merge edits are
                        // made. Only the in-memory platform flattening further down can still
                        // apply.
                        if (!GlobalsRegistry.DemoMode)
                        {
                            // The first pass makes sure each user-created cube of the extension
                            // model has a cube element under the connection's database, and fills
                            // in its dimensions. A cube of another origin is handled only when its
                            // element already exists in the file.
                            foreach (ExtensionCube cube in SDEModelRepository.Instance.Cubes)
                            {
                                System.Xml.XmlNode cNode = reloadeddocument.SelectSingleNode("languagedriver/database[@name='" + GlobalsRegistry.Instance.EMConnectionName + "']/cube[@name='" + cube.Name + "']");
                                // A missing element is created only for a UserCreated cube, and
                                // only when the connection's database exists. It gets one child
                                // per product language, named by the language code and holding the
                                // cube's display name.
                                if (cNode == null && cube.ExtensionCubeOrigion == ExtensionCubeOrigin.UserCreated)
                                {
                                    XmlNode db = reloadeddocument.SelectSingleNode("languagedriver/database[@name='" + GlobalsRegistry.Instance.EMConnectionName + "']");
                                    if (db != null)
                                    {
                                        cNode = reloadeddocument.CreateElement("cube");
                                        XmlAttribute cNodeName = reloadeddocument.CreateAttribute("name");
                                        cNodeName.Value = cube.Name;
                                        cNode.Attributes.Append(cNodeName);
                                        db.AppendChild(cNode);
                                        foreach (AccLanguage al in GlobalsRegistry.ProductLanguages)
                                        {
                                            XmlNode nameNode = reloadeddocument.CreateElement(al.Code);
                                            nameNode.InnerText = cube.DisplayName;
                                            cNode.AppendChild(nameNode);
                                        }
                                    }
                                }
                                if (cNode != null)
                                {
                                    foreach (ExtensionCubeDimension cdim in cube.Dimensions)
                                    {
                                        // An auto-created shared dimension of a user-created cube
                                        // is copied whole. The // step finds the first dimension
                                        // element with that name anywhere under the database, and
                                        // it is cloned with its hierarchies and labels. If none is
                                        // found, nothing is added, though dirty is still set.
                                        if (cube.ExtensionCubeOrigion == ExtensionCubeOrigin.UserCreated && cdim.SharedDimension.DimensionOrigin == ExtensionOrigin.AutoCreated)
                                        {
                                            dirty = true;
                                            XmlNode whole1Dim = reloadeddocument.SelectSingleNode("languagedriver/database[@name='" + GlobalsRegistry.Instance.EMConnectionName + "']//dimension[@name='" + cdim.SharedDimension.Name + "']");
                                            if (whole1Dim != null)
                                            {
                                                cNode.AppendChild(whole1Dim.Clone());
                                            }
                                        }
                                        else
                                        {
                                            // Otherwise only user-created shared dimensions are
                                            // added, as a new dimension element holding just its
                                            // per-language display names. Hierarchies are added in
                                            // the second pass.
                                            if (cdim.SharedDimension.DimensionOrigin == ExtensionOrigin.UserCreated)
                                            {
                                                dirty = true;
                                                XmlNode nNode = reloadeddocument.CreateElement("dimension");
                                                XmlAttribute ndimNodeName = reloadeddocument.CreateAttribute("name");
                                                ndimNodeName.Value = cdim.SharedDimension.Name;
                                                nNode.Attributes.Append(ndimNodeName);
                                                cNode.AppendChild(nNode);
                                                foreach (AccLanguage al in GlobalsRegistry.ProductLanguages)
                                                {
                                                    XmlNode nameNode = reloadeddocument.CreateElement(al.Code);
                                                    nameNode.InnerText = cdim.SharedDimension.DisplayName;
                                                    nNode.AppendChild(nameNode);
                                                }
                                            }
                                        }
                                    }
                                    // Each user-created cube also receives a clone of the company
                                    // dimension named in AcceleratorRegistry. It is found by the
                                    // same descendant search, provided the model knows that
                                    // dimension.
                                    if (cube.ExtensionCubeOrigion == ExtensionCubeOrigin.UserCreated)
                                    {

                                        ExtensionSharedDimension companyDimension = SDEModelRepository.Instance.FindDimensionFromName(AcceleratorRegistry.Instance.CompanyDimensionName);
                                        if (companyDimension != null)
                                        {
                                            dirty = true;
                                            XmlNode whole1Dim = reloadeddocument.SelectSingleNode("languagedriver/database[@name='" + GlobalsRegistry.Instance.EMConnectionName + "']//dimension[@name='" + companyDimension.Name + "']");
                                            if (whole1Dim != null)
                                            {
                                                cNode.AppendChild(whole1Dim.Clone());
                                            }
                                        }
                                    }
                                }
                            }
                            // The second pass runs once all cube elements exist. It adds
                            // hierarchies, display folders, measures and product-specific
                            // dimensions to every cube that has an element, whatever its origin.
                            foreach (ExtensionCube cube in SDEModelRepository.Instance.Cubes)
                            {
                                System.Xml.XmlNode cNode = reloadeddocument.SelectSingleNode("languagedriver/database[@name='" + GlobalsRegistry.Instance.EMConnectionName + "']/cube[@name='" + cube.Name + "']");
                                if (cNode != null)
                                {
                                    foreach (ExtensionCubeDimension cdim in cube.Dimensions)
                                    {
                                        // The dimension element is looked up directly under the
                                        // cube by the cube dimension's Name. When it is missing,
                                        // the attribute, hierarchy and display folder additions
                                        // for that dimension are skipped.
                                        System.Xml.XmlNode dimNode = reloadeddocument.SelectSingleNode("languagedriver/database[@name='" + GlobalsRegistry.Instance.EMConnectionName + "']/cube[@name='" + cube.Name + "']/dimension[@name='" + cdim.Name + "']");
                                        foreach (ExtensionAttribute eatt in cdim.SharedDimension.SelectedExtensionAttributes)
                                        {
                                            // Each selected attribute other than the key becomes a
                                            // one-level hierarchy. The hierarchy and its level
                                            // share the attribute's name and label, so attribute
                                            // Color yields hierarchy Color holding level Color. It
                                            // is appended without looking for an existing
                                            // hierarchy of that name.
                                            if (eatt.UsageType != UsageType.Key)
                                            {
                                                if (dimNode != null)
                                                {
                                                    dirty = true;
                                                    XmlNode hierNode = reloadeddocument.CreateElement("hierarchy");
                                                    XmlAttribute hierNodeName = reloadeddocument.CreateAttribute("name");
                                                    hierNodeName.Value = eatt.Name;
                                                    hierNode.Attributes.Append(hierNodeName);
                                                    dimNode.AppendChild(hierNode);
                                                    foreach (AccLanguage al in GlobalsRegistry.ProductLanguages)
                                                    {
                                                        XmlNode nameNode = reloadeddocument.CreateElement(al.Code);
                                                        nameNode.InnerText = eatt.DisplayName;
                                                        hierNode.AppendChild(nameNode);
                                                    }
                                                    XmlNode levelNode = reloadeddocument.CreateElement("level");
                                                    XmlAttribute levelNNode = reloadeddocument.CreateAttribute("name");
                                                    levelNNode.Value = eatt.Name;
                                                    levelNode.Attributes.Append(levelNNode);
                                                    hierNode.AppendChild(levelNode);
                                                    foreach (AccLanguage al in GlobalsRegistry.ProductLanguages)
                                                    {
                                                        XmlNode nameNode = reloadeddocument.CreateElement(al.Code);
                                                        nameNode.InnerText = eatt.DisplayName;
                                                        levelNode.AppendChild(nameNode);
                                                    }
                                                }
                                            }
                                        }
                                        if (dimNode != null)
                                        {
                                            // Each selected user hierarchy becomes a hierarchy
                                            // element with one level per entry of Levels, in
                                            // order. A level's label is the display name of the
                                            // attribute GetAttributeByNameAll finds, or the level
                                            // name itself when no attribute matches.
                                            foreach (ExtensionHierarchy fhier in cdim.SharedDimension.SelectedExtensionHierarchies)
                                            {
                                                dirty = true;
                                                XmlNode hierNode = reloadeddocument.CreateElement("hierarchy");
                                                XmlAttribute hierNodeName = reloadeddocument.CreateAttribute("name");
                                                hierNodeName.Value = fhier.Name;
                                                hierNode.Attributes.Append(hierNodeName);
                                                dimNode.AppendChild(hierNode);
                                                foreach (AccLanguage al in GlobalsRegistry.ProductLanguages)
                                                {
                                                    XmlNode nameNode = reloadeddocument.CreateElement(al.Code);
                                                    nameNode.InnerText = fhier.DisplayName;
                                                    hierNode.AppendChild(nameNode);
                                                }
                                                foreach (string hlvl in fhier.Levels)
                                                {
                                                    XmlNode levelNode = reloadeddocument.CreateElement("level");
                                                    XmlAttribute levelNNode = reloadeddocument.CreateAttribute("name");
                                                    levelNNode.Value = hlvl;
                                                    levelNode.Attributes.Append(levelNNode);
                                                    hierNode.AppendChild(levelNode);
                                                    ExtensionAttribute att = cdim.SharedDimension.GetAttributeByNameAll(hlvl);
                                                    foreach (AccLanguage al in GlobalsRegistry.ProductLanguages)
                                                    {
                                                        XmlNode nameNode = reloadeddocument.CreateElement(al.Code);
                                                        nameNode.InnerText = (att == null) ? hlvl : att.DisplayName;
                                                        levelNode.AppendChild(nameNode);
                                                    }
                                                }
                                            }
                                        }
                                        if (dimNode != null)
                                        {
                                            // Every display folder of the model is added to the
                                            // dimension, unless a folder with the same name is
                                            // already there.
                                            foreach (ExtensionDisplayFolder fhier in SDEModelRepository.Instance.DisplayFolders())
                                            {
                                                if (dimNode.SelectSingleNode("displayfolder[@name='" + fhier.Name + "']") == null)
                                                {
                                                    dirty = true;
                                                    XmlNode hierNode = reloadeddocument.CreateElement("displayfolder");
                                                    XmlAttribute hierNodeName = reloadeddocument.CreateAttribute("name");
                                                    hierNodeName.Value = fhier.Name;
                                                    hierNode.Attributes.Append(hierNodeName);
                                                    foreach (AccLanguage al in GlobalsRegistry.ProductLanguages)
                                                    {
                                                        XmlNode nameNode = reloadeddocument.CreateElement(al.Code);
                                                        nameNode.InnerText = fhier.DisplayName;
                                                        hierNode.AppendChild(nameNode);
                                                    }
                                                    dimNode.AppendChild(hierNode);
                                                }
                                            }
                                        }
                                    }
                                    // Selected measures are written as measure elements carrying
                                    // their per-language display names. They are appended without
                                    // looking for an existing element of the same name.
                                    foreach (ExtensionSelectedMeasure measure in cube.SelectedExtensionMeasures)
                                    {
                                        dirty = true;
                                        XmlNode nNode = reloadeddocument.CreateElement("measure");
                                        XmlAttribute ndimNodeName = reloadeddocument.CreateAttribute("name");
                                        ndimNodeName.Value = measure.Name;
                                        nNode.Attributes.Append(ndimNodeName);
                                        foreach (AccLanguage al in GlobalsRegistry.ProductLanguages)
                                        {
                                            XmlNode nameNode = reloadeddocument.CreateElement(al.Code);
                                            nameNode.InnerText = measure.DisplayName;
                                            nNode.AppendChild(nameNode);
                                        }
                                        cNode.AppendChild(nNode);
                                    }
                                    // User-defined calculations are written as measure elements
                                    // too, in the same form as measures and after them.
                                    foreach (UserDefinedCalculation calc in cube.SelectedExtensionCalculations)
                                    {
                                        dirty = true;
                                        XmlNode nNode = reloadeddocument.CreateElement("measure");
                                        XmlAttribute ndimNodeName = reloadeddocument.CreateAttribute("name");
                                        ndimNodeName.Value = calc.Name;
                                        nNode.Attributes.Append(ndimNodeName);
                                        foreach (AccLanguage al in GlobalsRegistry.ProductLanguages)
                                        {
                                            XmlNode nameNode = reloadeddocument.CreateElement(al.Code);
                                            nameNode.InnerText = calc.DisplayName;
                                            nNode.AppendChild(nameNode);
                                        }
                                        cNode.AppendChild(nNode);
                                    }
                                    // Cube-level display folders follow the same rule as
                                    // dimension-level ones: a folder already present under that
                                    // name is not added again.
                                    foreach (ExtensionDisplayFolder fhier in SDEModelRepository.Instance.DisplayFolders())
                                    {
                                        if (cNode.SelectSingleNode("displayfolder[@name='" + fhier.Name + "']") == null)
                                        {
                                            dirty = true;
                                            XmlNode hierNode = reloadeddocument.CreateElement("displayfolder");
                                            XmlAttribute hierNodeName = reloadeddocument.CreateAttribute("name");
                                            hierNodeName.Value = fhier.Name;
                                            hierNode.Attributes.Append(hierNodeName);
                                            foreach (AccLanguage al in GlobalsRegistry.ProductLanguages)
                                            {
                                                XmlNode nameNode = reloadeddocument.CreateElement(al.Code);
                                                nameNode.InnerText = fhier.DisplayName;
                                                hierNode.AppendChild(nameNode);
                                            }
                                            cNode.AppendChild(hierNode);
                                        }
                                    }

                                    // For the first product id checked here with generation above
                                    // 1, dimensions are added per cube. Each checked generic
                                    // dimension whose checked UI cube entry names this cube
                                    // becomes a dimension named by TranslatedName and labeled with
                                    // Name in every language.
                                    if (GlobalsRegistry.Product.Id == "dynamicsax")
                                    {
                                        if (GlobalsRegistry.Product.Generation > 1)
                                        {
                                            foreach (GenericDimension gdim in GenericAXDimensionRepositoryV2.Instance.GenericDimensions)
                                            {
                                                if (gdim.IsChecked)
                                                {
                                                    foreach (UICube cu in gdim.UICubes)
                                                    {
                                                        if (cu.IsChecked && cu.CubeName == cube.Name)
                                                        {
                                                            dirty = true;
                                                            XmlNode nNode = reloadeddocument.CreateElement("dimension");
                                                            XmlAttribute ndimNodeName = reloadeddocument.CreateAttribute("name");
                                                            ndimNodeName.Value = gdim.TranslatedName;
                                                            nNode.Attributes.Append(ndimNodeName);
                                                            foreach (AccLanguage al in GlobalsRegistry.ProductLanguages)
                                                            {
                                                                XmlNode nameNode = reloadeddocument.CreateElement(al.Code);
                                                                nameNode.InnerText = gdim.Name;
                                                                nNode.AppendChild(nameNode);
                                                            }
                                                            cNode.AppendChild(nNode);
                                                        }
                                                    }

                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Earlier generations instead get
                                            // GenericDimensionCount numbered placeholder
                                            // dimensions. Each holds a number hierarchy and a name
                                            // hierarchy.
                                            for (int i = 0; i < GenericAXDimensionRepository.Instance.GenericDimensionCount; i++)
                                            {
                                                dirty = true;
                                                // Suppose TranslateSolution returned "Dimension",
                                                // "Number" and "Name" unchanged. Then i = 0 gives
                                                // dimension "Dimension 1" with hierarchies
                                                // "Dimension 1 Number" and "Dimension 1 Name",
                                                // labeled "Number" and "Name", and i = 1 gives
                                                // "Dimension 2".
                                                string dimensionNameTrans = Translator.TranslateSolution("Dimension", new LangContext[1]) + " " + (i + 1);
                                                XmlNode nNode = reloadeddocument.CreateElement("dimension");
                                                XmlAttribute ndimNodeName = reloadeddocument.CreateAttribute("name");
                                                ndimNodeName.Value = dimensionNameTrans;
                                                nNode.Attributes.Append(ndimNodeName);
                                                XmlNode nNodeHier = reloadeddocument.CreateElement("hierarchy");
                                                XmlAttribute ndimNodeNameHier = reloadeddocument.CreateAttribute("name");
                                                ndimNodeNameHier.Value = dimensionNameTrans + " " + Translator.TranslateSolution("Number", new LangContext[1]);
                                                nNodeHier.Attributes.Append(ndimNodeNameHier);
                                                foreach (AccLanguage al in GlobalsRegistry.ProductLanguages)
                                                {
                                                    XmlNode nameNode = reloadeddocument.CreateElement(al.Code);
                                                    nameNode.InnerText = Translator.TranslateSolution("Number", new LangContext[1]);
                                                    nNodeHier.AppendChild(nameNode);
                                                }
                                                nNode.AppendChild(nNodeHier);
                                                XmlNode nNodeHier2 = reloadeddocument.CreateElement("hierarchy");
                                                XmlAttribute ndimNodeNameHier2 = reloadeddocument.CreateAttribute("name");
                                                ndimNodeNameHier2.Value = dimensionNameTrans + " " + Translator.TranslateSolution("Name", new LangContext[1]);
                                                nNodeHier2.Attributes.Append(ndimNodeNameHier2);
                                                foreach (AccLanguage al in GlobalsRegistry.ProductLanguages)
                                                {
                                                    XmlNode nameNode = reloadeddocument.CreateElement(al.Code);
                                                    nameNode.InnerText = Translator.TranslateSolution("Name", new LangContext[1]);
                                                    nNodeHier2.AppendChild(nameNode);
                                                }
                                                nNode.AppendChild(nNodeHier2);
                                                // The dimension's own labels are appended after its
                                                // two hierarchies.
                                                foreach (AccLanguage al in GlobalsRegistry.ProductLanguages)
                                                {
                                                    XmlNode nameNode = reloadeddocument.CreateElement(al.Code);
                                                    nameNode.InnerText = dimensionNameTrans;
                                                    nNode.AppendChild(nameNode);
                                                }
                                                cNode.AppendChild(nNode);
                                            }
                                        }
                                    }
                                    // For the second product id with generation above 1, each
                                    // checked generic dimension linked to this cube gets two fixed
                                    // hierarchies, Name and Hierarchy. Their labels are translated
                                    // per language code.
                                    if (GlobalsRegistry.Product.Id == "dynamicsnav" && GlobalsRegistry.Product.Generation > 1)
                                    {
                                        foreach (GenericDimension gDim in GenericNAVDimensionRepository.Instance.GenericNAVDimensions)
                                        {
                                            if (gDim.IsChecked)
                                            {
                                                foreach (UICube cu in gDim.UICubes)
                                                {
                                                    if (cu.IsChecked && cu.CubeName == cube.Name)
                                                    {
                                                        dirty = true;
                                                        XmlNode nNode = reloadeddocument.CreateElement("dimension");
                                                        XmlAttribute ndimNodeName = reloadeddocument.CreateAttribute("name");
                                                        ndimNodeName.Value = gDim.TranslatedName;
                                                        nNode.Attributes.Append(ndimNodeName);
                                                        XmlNode nNodeHier = reloadeddocument.CreateElement("hierarchy");
                                                        XmlAttribute ndimNodeNameHier = reloadeddocument.CreateAttribute("name");
                                                        ndimNodeNameHier.Value = "Name";
                                                        nNodeHier.Attributes.Append(ndimNodeNameHier);
                                                        nNode.AppendChild(nNodeHier);
                                                        XmlNode nNodeHier1 = reloadeddocument.CreateElement("hierarchy");
                                                        XmlAttribute ndimNodeNameHier1 = reloadeddocument.CreateAttribute("name");
                                                        ndimNodeNameHier1.Value = "Hierarchy";
                                                        nNodeHier1.Attributes.Append(ndimNodeNameHier1);
                                                        nNode.AppendChild(nNodeHier1);

                                                        foreach (AccLanguage al in GlobalsRegistry.ProductLanguages)
                                                        {
                                                            XmlNode nameNode = reloadeddocument.CreateElement(al.Code);
                                                            nameNode.InnerText = gDim.Name;
                                                            nNode.AppendChild(nameNode);
                                                            nameNode = reloadeddocument.CreateElement(al.Code);
                                                            nameNode.InnerText = Translator.TranslateSolution("Name", al.Code, new LangContext[1]);
                                                            nNodeHier.AppendChild(nameNode);
                                                            nameNode = reloadeddocument.CreateElement(al.Code);
                                                            nameNode.InnerText = Translator.TranslateSolution("Hierarchy", al.Code, new LangContext[1]);
                                                            nNodeHier1.AppendChild(nameNode);
                                                        }
                                                        cNode.AppendChild(nNode);
                                                    }
                                                }

                                            }
                                        }
                                    }
                                }
                            }

                            // Merging builds one extra cube named Master from all cube elements of
                            // the connection's database. Renamed dimensions and calculations first
                            // take their new names, so the clones copied into Master carry those
                            // names.
                            if (GlobalsRegistry.Instance.MergeCubes)
                            {
                                dirty = true;
                                XmlNode database = reloadeddocument.SelectSingleNode("languagedriver/database[@name='" + GlobalsRegistry.Instance.EMConnectionName + "']");
                                RenameCubeElements(database, true);

                                // allCubes is collected before Master exists, so Master never
                                // copies from itself.
                                XmlNodeList allCubes = database.SelectNodes("cube");
                                XmlNode master = reloadeddocument.CreateElement("cube");
                                XmlAttribute masterName = reloadeddocument.CreateAttribute("name");
                                masterName.Value = "Master";
                                master.Attributes.Append(masterName);
                                foreach (AccLanguage al in GlobalsRegistry.ProductLanguages)
                                {
                                    XmlNode nameNode = reloadeddocument.CreateElement(al.Code);
                                    nameNode.InnerText = "Master";
                                    master.AppendChild(nameNode);
                                }
                                // Per cube, all measures are cloned into Master. A display folder
                                // named after the cube, labeled with the cube's language texts,
                                // collects clones of that cube's display folders. It is appended
                                // inside the folder loop, so a cube without folders adds none, and
                                // repeated appends of the same node just move it.
                                foreach (XmlNode cNode in allCubes)
                                {
                                    XmlNodeList measures = cNode.SelectNodes("measure");
                                    XmlNodeList displayFolders = cNode.SelectNodes("displayfolder");
                                    foreach (XmlNode measure in measures)
                                    {
                                        master.AppendChild(measure.Clone());
                                    }
                                    XmlNode cubeFolder = reloadeddocument.CreateElement("displayfolder");
                                    XmlAttribute cubeFolderName = reloadeddocument.CreateAttribute("name");
                                    cubeFolderName.Value = cNode.Attributes["name"].Value;
                                    cubeFolder.Attributes.Append(cubeFolderName);
                                    foreach (AccLanguage al in GlobalsRegistry.ProductLanguages)
                                    {
                                        XmlNode cubeDisplayName = cNode.SelectSingleNode(al.Code);
                                        if (cubeDisplayName != null)
                                        {
                                            XmlNode nameNode = reloadeddocument.CreateElement(al.Code);
                                            nameNode.InnerText = cubeDisplayName.InnerText;
                                            cubeFolder.AppendChild(nameNode);
                                        }
                                    }
                                    foreach (XmlNode dimfolder in displayFolders)
                                    {
                                        cubeFolder.AppendChild(dimfolder.Clone());
                                        master.AppendChild(cubeFolder);
                                    }
                                    XmlNodeList dims = cNode.SelectNodes("dimension");
                                    // Dimensions are kept once per name. The first cube that
                                    // provides a dimension name wins, and same-named dimensions of
                                    // later cubes are not copied.
                                    foreach (XmlNode dim in dims)
                                    {
                                        if (master.SelectSingleNode("dimension[@name='" + dim.Attributes["name"].Value + "']") == null)
                                        {
                                            master.AppendChild(dim.Clone());
                                        }
                                    }
                                }
                                // Without MergeCubesKeepBase the source cubes are removed, leaving
                                // Master as the only cube in the database.
                                if (!GlobalsRegistry.Instance.MergeCubesKeepBase)
                                {
                                    foreach (XmlNode cNode in allCubes)
                                    {
                                        cNode.ParentNode.RemoveChild(cNode);
                                    }
                                }
                                else
                                {
                                    //The kept base cubes keep their own names; only the Master copies are renamed
                                    RenameCubeElements(database, false);
                                }
                                // Master is appended only after the base cubes were renamed back.
                                // The reverse rename therefore cannot reach it, and Master keeps
                                // the new names.
                                database.AppendChild(master);
                            }
                        }


                        // On the InMemory platform, except for one excluded product id, every
                        // hierarchy of every dimension becomes a dimension of its own. The
                        // original dimension survives only as a display folder.
                        if (AcceleratorRegistry.Instance.PlatformName == "InMemory" && GlobalsRegistry.Product.Id != "intellidealer")
                        {
                            XmlNode database = reloadeddocument.SelectSingleNode("languagedriver/database[@name='" + GlobalsRegistry.Instance.EMConnectionName + "']");
                            if (database != null)
                            {
                                foreach (XmlNode cube in database.SelectNodes("cube"))
                                {
                                    // Replacements are collected in lists and applied after the
                                    // loop, so the cube's children are not changed while its
                                    // dimensions are being enumerated.
                                    List<XmlNode> oldDims = new List<XmlNode>();
                                    List<XmlNode> newDims = new List<XmlNode>();
                                    foreach (XmlNode dim in cube.SelectNodes("dimension"))
                                    {
                                        // folder carries the original dimension's name and its
                                        // per-language labels. A clone of it goes into each
                                        // dimension made from that dimension.
                                        XmlNode folder = reloadeddocument.CreateElement("displayfolder");
                                        XmlAttribute folderName = reloadeddocument.CreateAttribute("name");
                                        folderName.Value = dim.Attributes["name"].Value;
                                        folder.Attributes.Append(folderName);
                                        foreach (AccLanguage lang in GlobalsRegistry.ProductLanguages)
                                        {
                                            XmlNode displayNameLang = dim.SelectSingleNode(lang.Code);
                                            if (displayNameLang != null)
                                            {
                                                folder.AppendChild(displayNameLang.CloneNode(true));
                                            }
                                        }
                                        foreach (XmlNode hier in dim.SelectNodes("hierarchy"))
                                        {
                                            XmlNode newDim = reloadeddocument.CreateElement("dimension");
                                            XmlAttribute dimName = reloadeddocument.CreateAttribute("name");
                                            // Dimension Customer with hierarchies Region and
                                            // Segment becomes dimensions Customer.Region and
                                            // Customer.Segment. Each holds one hierarchy of the
                                            // same name with the original levels.
                                            dimName.Value = dim.Attributes["name"].Value + "." + hier.Attributes["name"].Value;
                                            newDim.Attributes.Append(dimName);

                                            newDims.Add(newDim);
                                            XmlNode newHier = reloadeddocument.CreateElement("hierarchy");
                                            dimName = reloadeddocument.CreateAttribute("name");
                                            dimName.Value = dim.Attributes["name"].Value + "." + hier.Attributes["name"].Value;
                                            newHier.Attributes.Append(dimName);
                                            newDim.AppendChild(newHier);

                                            foreach (AccLanguage lang in GlobalsRegistry.ProductLanguages)
                                            {
                                                XmlNode displayNameLang = hier.SelectSingleNode(lang.Code);
                                                if (displayNameLang != null)
                                                {
                                                    // The hierarchy's labels are copied to both the new
                                                    // dimension and its single hierarchy. A language
                                                    // without a label on the hierarchy gets none.
                                                    newDim.AppendChild(displayNameLang.CloneNode(true));
                                                    newHier.AppendChild(displayNameLang.CloneNode(true));
                                                }
                                            }
                                            foreach (XmlNode lvl in hier.SelectNodes("level"))
                                            {
                                                newHier.AppendChild(lvl.CloneNode(true));
                                            }
                                            // Each display folder of the original dimension is
                                            // cloned into the new dimension, with a clone of
                                            // folder nested inside it. A further clone of folder
                                            // is then added directly to the new dimension.
                                            foreach (XmlNode x in dim.SelectNodes("displayfolder"))
                                            {
                                                newDim.AppendChild(x.CloneNode(true)).AppendChild(folder.CloneNode(true));
                                            }
                                            newDim.AppendChild(folder.CloneNode(true));
                                        }
                                        oldDims.Add(dim);
                                    }
                                    // Old dimensions are removed before the new ones are appended,
                                    // so the new dimensions end up after all other children of the
                                    // cube.
                                    foreach (XmlNode oldDim in oldDims)
                                    {
                                        cube.RemoveChild(oldDim);
                                    }
                                    foreach (XmlNode newDim in newDims)
                                    {
                                        cube.AppendChild(newDim);
                                    }

                                }
                            }
                            // dirty is set here even when the connection's database element was
                            // not found.
                            dirty = true;


                        }
                        // reloadeddocument replaces the file only when something was marked dirty.
                        // Otherwise the file written by the merge or copy branch stands.
                        if (dirty)
                        {
                            reloadeddocument.Save(reqTargetFilePath);
                        }
                    }
                    #endregion
                    catch (Exception ex)
                    {
                        // A metadata failure sets Error, which skips the connection update, the
                        // decorations and the service restart below.
                        GlobalsRegistry.XmlLog.LogException("Error", ex);
                        Message = ex.Message;
                        result = ActionStatus.Error;
                    }
                }
                if (result == ActionStatus.Success)
                {
                    string message2 = "";
                    // UpdateConnections reports failure through its return value and message text.
                    // ChangeSystemDatabase runs right after it even when it failed, because that
                    // call sits outside the inner check.
                    if (!settings.UpdateConnections(out message2))
                    {
                        result = ActionStatus.Error;
                        GlobalsRegistry.XmlLog.Log("Error updating connections", LogType.Error);
                        Message = message2;
                    }
                    settings.ChangeSystemDatabase();
                }
                // Decorations are created only while nothing has failed, and only for versions
                // whose VersionName starts with a particular prefix, compared ignoring case.
                if (result == ActionStatus.Success && GlobalsRegistry.VersionName.StartsWith("lsbi", true, System.Globalization.CultureInfo.InvariantCulture))
                {
                    string msg = "";
                    if (!settings.CreateLSBIDecorations(out msg))
                    {
                        result = ActionStatus.Error;
                        GlobalsRegistry.XmlLog.Log("Error updating decorations", LogType.Error);
                        Message = msg;
                    }
                }
                if (result == ActionStatus.Success)
                {

                    // The service is restarted only after a fully successful run, so any earlier
                    // error leaves it stopped.
                    GlobalsRegistry.XmlLog.Log("Starting ANTServer", LogType.Normal);

                    #region  start the ANTServer service
                    try
                    {
                        ServiceController ctl = new ServiceController("ANTServer");
                        // The service is started only if it is Stopped. WaitForStatus allows two
                        // minutes and throws on timeout, and the catch reports that as Error.
                        if (ctl.Status == ServiceControllerStatus.Stopped)
                        {
                            ctl.Start();
                            ctl.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(2));
                            // A status other than Running after the wait is also reported as
                            // Error, with a fixed message.
                            if (ctl.Status != ServiceControllerStatus.Running)
                            {
                                Message = "Unable to start ANTServer";
                                result = ActionStatus.Error;
                                GlobalsRegistry.XmlLog.Log(Message, LogType.Error);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalsRegistry.XmlLog.LogException("Error", ex);
                        Message = ex.Message;
                        result = ActionStatus.Error;
                    }
                    #endregion
                }



            }
            catch (Exception ex)
            {
                // Anything thrown outside the inner try blocks ends the run with Error and the
                // exception message. This covers the backup, the favorites deletion and the
                // startup view update.
                GlobalsRegistry.XmlLog.LogException("Error", ex);
                result = ActionStatus.Error;
                Message = ex.Message;
                return result;
            }
            return result;
        }



        /// <summary>
        /// Gives the renamed dimensions and calculations of the cubes in the language file's database their new
        /// names, or back their old ones.
        /// </summary>
        private static void RenameCubeElements(XmlNode database, bool toNewNames)
        {
            // Only dimension and calculation rename items are applied; items of other types are
            // skipped.
            foreach (CubeElementRenameItem celm in SDEModelRepository.Instance.CubeElementsForRenaming)
            {
                if (celm.Type == CubeElementRenameItem.CubeElementType.Dimension || celm.Type == CubeElementRenameItem.CubeElementType.Calculation)
                {
                    // Calculations are stored as measure elements. With toNewNames the lookup
                    // matches the From name and the attribute becomes To; otherwise To is matched
                    // and From is restored. For cube Sales with dimension Item renamed to Product,
                    // the forward lookup is cube[@name='Sales']/dimension[@name='Item'].
                    XmlNode nNode = database.SelectSingleNode("cube[@name='" + celm.Cube + "']/" + (celm.Type == CubeElementRenameItem.CubeElementType.Dimension ? "dimension" : "measure") + "[@name='" + (toNewNames ? celm.From : celm.To) + "']");
                    // Items whose element is not in the document are ignored.
                    if (nNode != null)
                    {
                        nNode.Attributes["name"].Value = toNewNames ? celm.To : celm.From;
                    }
                }
            }
        }

        /// <summary>
        /// Copies source into target depth first. Target is created when missing, and files of the
        /// same name are overwritten; nothing is deleted from target. IO errors propagate to the
        /// caller, where the outer catch of InstConfigureMelmetixSuite turns them into Error.
        /// </summary>
        public void RecursiveFileCopy(System.IO.DirectoryInfo source, System.IO.DirectoryInfo target)
        {
            try
            {
                if (!System.IO.Directory.Exists(target.FullName))
                {
                    System.IO.Directory.CreateDirectory(target.FullName);
                }
                foreach (System.IO.FileInfo fileInfo in source.GetFiles())
                {
                    // Files of the current folder are copied before its subfolders are visited,
                    // and the last argument true allows an existing file to be replaced.
                    fileInfo.CopyTo(System.IO.Path.Combine(target.ToString(), fileInfo.Name), true);
                }
                foreach (System.IO.DirectoryInfo directoryInfo in source.GetDirectories())
                {
                    // CreateSubdirectory returns the subfolder whether it is new or already
                    // existed. That subfolder becomes the target of the recursive call, so the
                    // folder tree is rebuilt level by level.
                    System.IO.DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(directoryInfo.Name);
                    RecursiveFileCopy(directoryInfo, nextTargetSubDir);
                }
            }
            catch (IOException)
            {
                throw;
            }
        }

    }
}
