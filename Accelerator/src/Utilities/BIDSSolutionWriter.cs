/*
 * Turns an existing Analysis Services database into a Visual Studio solution with one SSAS project
 * and one SSIS project, then opens it in the IDE or, failing that, opens its folder in Explorer.
 * The constructor finds the IDE executable through the registry. CreateOutput then runs four steps
 * in a fixed order: CreateXMLA scripts the database to a temporary XMLA file,
 * CreateSSASProjectOutput splits that script into project item files, CreateSSISProjectOutput
 * copies the chosen .dtsx packages into a project, and CreateSolutionOutput writes the .sln that
 * references both projects. The steps pass data through instance fields: xmlaFile goes from the
 * first step to the second, and nameSpaceURI goes from the second to the third, so the order of
 * the steps cannot be changed.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using Accelerator.Core.SSIS.Wrapper;
using Microsoft.Win32;
using Accelerator.Registry;

namespace Accelerator.Utilities
{
    /// <summary>
    /// Each instance is tied to one output directory, and CreateOutput fills the fields below in
    /// stages during a run.
    /// </summary>
    public class BIDSSolutionWriter
    {

        // Input and output files:
        private DirectoryInfo solutionDirectory;
        /// <summary>
        /// Temporary XMLA script. It is set only by CreateXMLA, and only when the database is
        /// found, so CreateSSASProjectOutput must not run before CreateXMLA succeeds.
        /// </summary>
        private FileInfo xmlaFile;
        /// <summary>
        /// Namespace of the last cube's MeasureGroups element, taken from the SSAS step. It stays
        /// null when the script has no cubes, and the SSIS .database file then gets an unqualified
        /// Database element.
        /// </summary>
        private string nameSpaceURI;
        /// <summary>
        /// Both project names are set at the start of CreateOutput from global settings, each with
        /// a " SSIS" or " SSAS" suffix, and every later step uses them for folder and file names.
        /// </summary>
        private string SSISProjectName;
        private string SSASProjectName;
        /// <summary>
        /// Full path of devenv.exe, or null when no matching IDE with the BI packages was found in
        /// the registry.
        /// </summary>
        private string visualStudioExecutable;

        /// <summary>
        /// Resolves the IDE path once, when the object is built, from the platform version in the
        /// registry singleton. No files are written until CreateOutput is called.
        /// </summary>
        public BIDSSolutionWriter(DirectoryInfo directory)
        {
            this.solutionDirectory = directory;
            SetVisualStudio();
        }


        /// <summary>
        /// Maps the SQL Server platform version to a Visual Studio registry subkey and reads the
        /// IDE install directory from it. For 2005 to 2016 the subkey is a version number such as
        /// "10.0". For 2017 and 2019 it is SxS\VS7, whose values are named by IDE release. If no
        /// branch finds an install, the method leaves visualStudioExecutable unset.
        /// </summary>
        private void SetVisualStudio()
        {
            #region visualStudioVersionSetup

            // Stays empty for any platform version that the switch does not list.
            string visualStudioVersionString = "";

            switch (AcceleratorRegistry.Instance.PlatformVersion)
            {
                case SqlServerVersion.SqlServer2005: visualStudioVersionString = "8.0"; break;
                case SqlServerVersion.SqlServer2008: visualStudioVersionString = "9.0"; break;
                case SqlServerVersion.SqlServer2012: visualStudioVersionString = "10.0"; break;
                case SqlServerVersion.SqlServer2014: visualStudioVersionString = "11.0"; break;
                case SqlServerVersion.SqlServer2016: visualStudioVersionString = "14.0"; break;
                case SqlServerVersion.SqlServer2017: visualStudioVersionString = @"SxS\VS7"; break;
                case SqlServerVersion.SqlServer2019: visualStudioVersionString = @"SxS\VS7"; break;
            }

            #endregion

            #region Setup of Visual Studio versions for different BIDS (Integration Services) versions
            // For 2017 and 2019 the method does not run the BI package check. Having the release
            // value under SxS\VS7 is enough.
            if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2017 | AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2019)
            {
                RegistryKey VS7 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Microsoft\VisualStudio\" + visualStudioVersionString);
                // For example, 2019 looks for the value "16.0" first. If it is missing, the next
                // step changes it to "15.0", so a 2019 project opens in the 2017 IDE.
                string vsReleaseValue = AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2019 ? "16.0" : "15.0";

                if (VS7 != null)
                {
                    // Without the 2019 IDE, the 2017 IDE serves 2019 projects as before.
                    if (VS7.GetValue(vsReleaseValue) == null)
                        vsReleaseValue = "15.0";
                    // Neither release is present, so the method falls through and leaves the
                    // executable unset.
                    if (VS7.GetValue(vsReleaseValue) != null)
                    {
                        string installDir = VS7.GetValue(vsReleaseValue).ToString();

                        // The string concatenation joins "Common7\IDE" directly onto the stored
                        // directory. This works only if the registry value ends with a path
                        // separator.
                        visualStudioExecutable = new FileInfo(Path.Combine(installDir + @"Common7\IDE", "devenv.exe")).FullName;

                        return;
                    }
                }
            }
            else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2014)
            {
                // For 2014 the method first tries the "11.0" key. It uses that key only if both
                // the Analysis Services and the Integration Services packages are registered
                // there.
                RegistryKey vsRegistryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Microsoft\VisualStudio\" + visualStudioVersionString);

                if (CheckBIDSInstalledProducts(visualStudioVersionString))
                {
                    if (vsRegistryKey != null && vsRegistryKey.GetValue("InstallDir") != null)
                    {
                        string installDir = vsRegistryKey.GetValue("InstallDir").ToString();

                        visualStudioExecutable = new FileInfo(Path.Combine(installDir, "devenv.exe")).FullName;

                        return;
                    }
                }

                // The second attempt for 2014 uses the "12.0" key with the same checks. If this
                // also fails, the executable stays unset.
                vsRegistryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Microsoft\VisualStudio\" + "12.0");
                if (CheckBIDSInstalledProducts("12.0"))
                {
                    if (vsRegistryKey != null && vsRegistryKey.GetValue("InstallDir") != null)
                    {
                        string installDir = vsRegistryKey.GetValue("InstallDir").ToString();

                        visualStudioExecutable = new FileInfo(Path.Combine(installDir, "devenv.exe")).FullName;

                        return;
                    }
                }
            }
            else
            {
                // All other versions get one attempt with the mapped key. Nothing follows the
                // assignment, so no return is needed.
                RegistryKey vsRegistryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Microsoft\VisualStudio\" + visualStudioVersionString);

                if (CheckBIDSInstalledProducts(visualStudioVersionString))
                {
                    if (vsRegistryKey != null && vsRegistryKey.GetValue("InstallDir") != null)
                    {
                        string installDir = vsRegistryKey.GetValue("InstallDir").ToString();

                        visualStudioExecutable = new FileInfo(Path.Combine(installDir, "devenv.exe")).FullName;

                    }
                }
            }
            #endregion
        }


        /// <summary>
        /// Returns true only when both "SQL Server Analysis Services" and "SQL Server Integration
        /// Services" are listed under InstalledProducts for the given IDE version. Each product
        /// must also have a "Package" value whose GUID names an existing key under Packages. Any
        /// registry exception counts as not installed.
        /// </summary>
        private bool CheckBIDSInstalledProducts(string visualStudioVersionString)
        {
            try
            {
                // The first lookup is the product entry. Its "Package" value holds the GUID used
                // in the second lookup.
                RegistryKey analysisServicesKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Microsoft\VisualStudio\" + visualStudioVersionString + @"\InstalledProducts\SQL Server Analysis Services");
                if (analysisServicesKey != null && analysisServicesKey.GetValue("Package") != null)
                {
                    string packageGuid = analysisServicesKey.GetValue("Package").ToString();
                    // The product entry alone is not enough: the package key it points to must
                    // also exist.
                    analysisServicesKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Microsoft\VisualStudio\" + visualStudioVersionString + @"\Packages\" + packageGuid);
                    if (analysisServicesKey == null)
                        return false;
                }
                else
                    return false;

                // The same two-part check is repeated for Integration Services, and the variable
                // is reused for these keys.
                analysisServicesKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Microsoft\VisualStudio\" + visualStudioVersionString + @"\InstalledProducts\SQL Server Integration Services");
                if (analysisServicesKey != null && analysisServicesKey.GetValue("Package") != null)
                {
                    string packageGuid = analysisServicesKey.GetValue("Package").ToString();
                    analysisServicesKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Microsoft\VisualStudio\" + visualStudioVersionString + @"\Packages\" + packageGuid);
                    if (analysisServicesKey == null)
                        return false;
                }
                else
                    return false;
            }
            catch
            {
                // For example, a permission error while opening a key makes this return false, and
                // SetVisualStudio then tries its next candidate.
                return false;
            }
            return true;
        }


        /// <summary>
        /// Creates a Visual Studio Solution of the BIDS project.
        /// Returns an error message if something goes wrong.
        /// </summary>
        /// <returns>Error message</returns>
        public string CreateOutput()
        {
            string result = null;
            string errorMessage = null;

            // These names must be set before the steps below run, because every step uses them for
            // folder and file names.
            this.SSISProjectName = GlobalsRegistry.Data.SsisTargetPackageName + " SSIS";
            this.SSASProjectName = GlobalsRegistry.Data.SsasDatabaseName + " SSAS";

            // Get source data from SSAS server:
            errorMessage = CreateXMLA();
            // Each step runs only if the one before it returned null. This makes errorMessage
            // non-null exactly when some step failed, and result then holds that step's message.
            if (errorMessage != null)
            {
                result = errorMessage;
            }
            else
            {
                // Create a SSAS project:
                errorMessage = CreateSSASProjectOutput(solutionDirectory, xmlaFile);
                if (errorMessage != null)
                {
                    result = errorMessage;
                }
                else
                {
                    // Create a SSIS project:
                    errorMessage = CreateSSISProjectOutput(solutionDirectory);
                    if (errorMessage != null)
                    {
                        result = errorMessage;
                    }
                    else
                    {
                        // Create a Visual Studio Solution:
                        errorMessage = CreateSolutionOutput(solutionDirectory);
                        if (errorMessage != null)
                        {
                            result = errorMessage;
                        }
                        else
                        {
                            // Open the solution if VS found or open folder in explorer if no VS found
                            try
                            {
                                // The IDE is started only when both devenv.exe and the .sln
                                // written by CreateSolutionOutput exist. The solution path is
                                // quoted so that database names with spaces stay one argument.
                                // File.Exists returns false for a null path, so a missing IDE
                                // leads to Explorer instead.
                                if (System.IO.File.Exists(visualStudioExecutable) && File.Exists(Path.Combine(solutionDirectory.FullName, GlobalsRegistry.Data.SsasDatabaseName + ".sln")))
                                {
                                        System.Diagnostics.Process process = new System.Diagnostics.Process();
                                        process.StartInfo = new System.Diagnostics.ProcessStartInfo(visualStudioExecutable);
                                        process.StartInfo.Arguments = string.Format("\"{0}\"", Path.Combine(solutionDirectory.FullName, GlobalsRegistry.Data.SsasDatabaseName + ".sln"));
                                        process.Start();
                                }
                                else
                                    System.Diagnostics.Process.Start("explorer", solutionDirectory.FullName);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }

            // When any step fails, the whole solution directory is deleted recursively, including
            // any files it held before this run. A failure to launch the IDE or Explorer is
            // swallowed and does not trigger this, because errorMessage is still null at that
            // point.
            if (errorMessage != null && solutionDirectory.Exists)
            {
                solutionDirectory.Delete(true);
            }

            return result;
        }


        /// <summary>
        /// Fills the solution template resource by plain text replacement and writes it as
        /// "&lt;SsasDatabaseName&gt;.sln" in the output directory. Returns null on success or the
        /// exception message if the write fails.
        /// </summary>
        private string CreateSolutionOutput(DirectoryInfo outputDirectory)
        {
            string result = null;
            string solution = Accelerator.Properties.Resources.VisualStudioSolutionTemplate;

            solution = solution.Replace("SSASProjectName", this.SSASProjectName);
            // Each call creates a new, upper-case, braced GUID for each project, so the project
            // identities differ every time a solution is generated.
            solution = solution.Replace("SSASProjectGUID", "{" + Guid.NewGuid().ToString().ToUpper() + "}");
            solution = solution.Replace("SSISProjectName", this.SSISProjectName);
            solution = solution.Replace("SSISProjectGUID", "{" + Guid.NewGuid().ToString().ToUpper() + "}");

            // The template carries the 2005 header ("Format Version 9.00", "Visual Studio 2005").
            // Each listed version rewrites it, for example 2012 becomes Format Version 11.00 and
            // Visual Studio 2010. SqlServer2005 matches no case and keeps the template unchanged.
            switch (AcceleratorRegistry.Instance.PlatformVersion)
            {
                case SqlServerVersion.SqlServer2008:
                    solution = solution.Replace("Format Version 9.00", "Format Version 10.00");
                    solution = solution.Replace("Visual Studio 2005", "Visual Studio 2008");
                    break;
                case SqlServerVersion.SqlServer2012:
                    solution = solution.Replace("Format Version 9.00", "Format Version 11.00");
                    solution = solution.Replace("Visual Studio 2005", "Visual Studio 2010");
                    break;
                case SqlServerVersion.SqlServer2014:
                    solution = solution.Replace("Format Version 9.00", "Format Version 12.00");
                    solution = solution.Replace("Visual Studio 2005", "Visual Studio 2012");
                    break;
                case SqlServerVersion.SqlServer2016:
                    solution = solution.Replace("Format Version 9.00", "Format Version 14.00");
                    solution = solution.Replace("Visual Studio 2005", "Visual Studio 2015");
                    break;
                case SqlServerVersion.SqlServer2017:
                    solution = solution.Replace("Format Version 9.00", "Format Version 12.00");
                    solution = solution.Replace("Visual Studio 2005", "Visual Studio 15");
                    break;
                case SqlServerVersion.SqlServer2019:
                    solution = solution.Replace("Format Version 9.00", "Format Version 12.00");
                    solution = solution.Replace("Visual Studio 2005", "Visual Studio 15");
                    break;
            }

            try
            {
                // This file name must match the one CreateOutput checks before it launches the
                // IDE.
                File.WriteAllText(Path.Combine(outputDirectory.FullName, GlobalsRegistry.Data.SsasDatabaseName + ".sln"), solution);
            }
            catch (Exception ex)
            {
                result = ex.Message;
            }

            return result;
        }


        /// <summary>
        /// Builds the SSIS project folder, which holds a .dtproj listing the copied packages, a
        /// .dtproj.user with deployment options, and a .database file. Any exception, such as a
        /// missing source package, ends the method and its message is returned.
        /// </summary>
        private string CreateSSISProjectOutput(DirectoryInfo outputDirectory)
        {
            string result = null;

            try
            {
                // Build directory:
                DirectoryInfo bidsProjectDirectory = new DirectoryInfo(outputDirectory.FullName + "\\" + this.SSISProjectName + "\\");
                // The folder path ends with a separator, and creating it does nothing if the
                // folder already exists.
                bidsProjectDirectory.Create();

                XmlDocument xmldoc = new XmlDocument();
                XmlNode root = xmldoc.AppendChild(xmldoc.CreateElement("Project"));
                XmlNode databaseConfigurationNode = root.AppendChild(xmldoc.CreateElement("Database"));
                XmlNode configurationsNode = root.AppendChild(xmldoc.CreateElement("Configurations"));
                XmlNode packagesNode;

                string dbName = SSISProjectName + ".database";
                string projectName = SSISProjectName + ".dtproj";

                databaseConfigurationNode.AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "Name", "")).InnerText = dbName;
                databaseConfigurationNode.AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "FullPath", "")).InnerText = dbName;

                // For versions above 2008 the project uses the package deployment model. Package
                // entries go under DeploymentModelSpecificContent/Manifest/DTSPackages, and a
                // Development configuration is added. Older versions keep DTSPackages directly
                // under Project.
                if (AcceleratorRegistry.Instance.PlatformVersion > 2008)
                {
                    root.AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "DeploymentModel", "")).InnerText = "Package";
                    packagesNode = root.AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "DeploymentModelSpecificContent", "")).AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "Manifest", "")).AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "DTSPackages", ""));

                    XmlNode configurationNode = configurationsNode.AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "Configuration", ""));

                    configurationNode.AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "Name", "")).InnerText = "Development";
                    // The target server version is the literal "SQLServer" followed by the
                    // platform version as text.
                    configurationNode.AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "Options", "")).AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "TargetServerVersion", "")).InnerText = "SQLServer" + AcceleratorRegistry.Instance.PlatformVersion;
                }
                else
                    packagesNode = root.AppendChild(xmldoc.CreateElement("DTSPackages"));

                // Export packages from local Stored Packages directory to deploy folder:
                string folderString;

                // have we specified a folder to find the ssis packages
                if (GlobalsRegistry.Instance.SSISPackageFolder != "")
                    folderString = Path.Combine(GlobalsRegistry.Instance.SSISPackageFolder, "Packages");
                else // our folder is an application path to Stored Packages managed by SQL Server in a default installation
                {
                    // When no package folder is configured, the packages are read from the
                    // component store path of the local SSIS runtime.
                    Microsoft.SqlServer.Dts.Runtime.Application app = new Microsoft.SqlServer.Dts.Runtime.Application();
                    folderString = Path.Combine(app.ComponentStorePath, "Packages");
                }

                // Only packages named in the wrapper's final list are copied and listed. Each one
                // must exist as "<name>.dtsx" in the source folder, or the copy throws.
                foreach (string packageName in SsisPackageWrapper.Instance.FinalPackageNameList)
                {
                    var fileName = packageName + ".dtsx";
                    var fileSourceInfo = new FileInfo(folderString + "\\" + fileName);
                    var newFileObj = new FileInfo(bidsProjectDirectory.FullName + "\\" + fileName);
                    // Copying with overwrite set to true lets a second run into the same directory
                    // replace earlier copies.
                    fileSourceInfo.CopyTo(newFileObj.FullName, true);

                    var package = packagesNode.AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "DtsPackage", ""));

                    // The FormatVersion attribute is "8" above 2012 and "6" for 2012 itself.
                    // Versions at or below 2008 get no attribute.
                    if (AcceleratorRegistry.Instance.PlatformVersion > 2008)
                        package.Attributes.Append(xmldoc.CreateAttribute("FormatVersion")).Value = AcceleratorRegistry.Instance.PlatformVersion > 2012 ? "8" : "6";

                    package.AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "Name", "")).InnerText = fileName;
                    package.AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "FullPath", "")).InnerText = fileName;
                }

                // Save the project file:
                this.SaveNodeToFile(Path.Combine(bidsProjectDirectory.FullName, projectName), xmldoc.FirstChild, true);


                // Create user-file:
                XmlDocument userDoc = new XmlDocument();
                string userFilename = this.SSISProjectName + ".dtproj.user";

                // The user file turns on the deployment utility and sets its output path to the
                // folder the packages were read from.
                XmlNode configNode = userDoc.AppendChild(userDoc.CreateElement("DataTransformationsUserConfiguration")).AppendChild(userDoc.CreateElement("Configurations")).AppendChild(userDoc.CreateElement("Configuration"));

                configNode.AppendChild(userDoc.CreateElement("Name")).InnerText = "Development";
                XmlNode userOptionsNode = configNode.AppendChild(userDoc.CreateElement("Options"));

                userOptionsNode.AppendChild(userDoc.CreateElement("CreateDeploymentUtility")).InnerText = "true";
                userOptionsNode.AppendChild(userDoc.CreateElement("DeploymentOutputPath")).InnerText = folderString;
                userOptionsNode.AppendChild(userDoc.CreateElement("OfflineMode")).InnerText = "false";


                // Save user-file:
                this.SaveNodeToFile(Path.Combine(bidsProjectDirectory.FullName, userFilename), userDoc.FirstChild, true);


                // Setup database object:
                XmlDocument ssisDatabaseDoc = new XmlDocument();
                XmlNode databaseNode;

                // nameSpaceURI comes from CreateSSASProjectOutput, so this file depends on that
                // step having run first.
                if (nameSpaceURI == null)
                    databaseNode = ssisDatabaseDoc.AppendChild(ssisDatabaseDoc.CreateElement("Database"));
                else
                    databaseNode = ssisDatabaseDoc.AppendChild(ssisDatabaseDoc.CreateNode(XmlNodeType.Element, "Database", nameSpaceURI));

                // The ID and Name elements both carry the SSIS project name.
                databaseNode.AppendChild(ssisDatabaseDoc.CreateElement("element", "ID", "")).InnerText = this.SSISProjectName;
                databaseNode.AppendChild(ssisDatabaseDoc.CreateElement("element", "Name", "")).InnerText = this.SSISProjectName;


                // Save database object to file:
                this.SaveNodeToFile(Path.Combine(bidsProjectDirectory.FullName, dbName), ssisDatabaseDoc.FirstChild, true);
            }
            catch (Exception ex)
            {
                result = ex.Message;
            }

            return result;
        }


        /// <summary>
        /// Splits the scripted database into SSAS project files. Dimensions, roles, cubes (with a
        /// .partitions file per cube), the data source view and the data source each get their own
        /// file and a ProjectItem entry in the .dwproj. Whatever remains of the Database element
        /// becomes the .database file. Returns null on success or an exception message.
        /// </summary>
        private string CreateSSASProjectOutput(DirectoryInfo outputDirectory, FileInfo xmlaFile)
        {
            string result = null;

            try
            {
                // Load the XMLA:
                XmlDocument xmlaDoc = new XmlDocument();
                FileInfo sourceFile = new FileInfo(xmlaFile.FullName);
                // Any file or XML error while loading is caught below and returned as the result.
                xmlaDoc.Load(sourceFile.FullName);


                // Build directory:
                DirectoryInfo srcDirectory = new DirectoryInfo(outputDirectory.FullName + "\\" + this.SSASProjectName + "\\");
                srcDirectory.Create();

                XmlNamespaceManager namespaceManager = new XmlNamespaceManager(xmlaDoc.NameTable);

                // The "xmla" prefix is bound to the namespace of the document element, so the
                // /xmla:Create/... queries match whatever namespace the scripter wrote.
                namespaceManager.AddNamespace("xmla", xmlaDoc.DocumentElement.NamespaceURI);
                namespaceManager.AddNamespace("xs", "http://www.w3.org/2001/XMLSchema");
                namespaceManager.AddNamespace("msprop", "urn:schemas-microsoft-com:xml-msprop");
                namespaceManager.AddNamespace("msdata", "urn:schemas-microsoft-com:xml-msdata");


                // Setup project object:
                XmlDocument projectDoc = new XmlDocument();
                // The sections are created in a fixed order, and Configurations stays empty.
                XmlNode root = projectDoc.AppendChild(projectDoc.CreateElement("Project"));
                XmlNode databaseElement = root.AppendChild(projectDoc.CreateElement("Database"));
                XmlNode cubesElement = root.AppendChild(projectDoc.CreateElement("Cubes"));
                XmlNode dimensionsElement = root.AppendChild(projectDoc.CreateElement("Dimensions"));
                XmlNode dataSourcesElement = root.AppendChild(projectDoc.CreateElement("DataSources"));
                XmlNode dataSourceViewsElement = root.AppendChild(projectDoc.CreateElement("DataSourceViews"));
                root.AppendChild(projectDoc.CreateElement("Configurations"));
                XmlNode rolesElement = root.AppendChild(projectDoc.CreateElement("Roles"));


                // Build dimension files:
                foreach (XmlNode dimension in xmlaDoc.SelectNodes("/xmla:Create/xmla:ObjectDefinition/xmla:Database/xmla:Dimensions/xmla:Dimension", namespaceManager))
                {
                    // The item file is named after the object's Name text, for example a dimension
                    // named Date becomes "Date.dim" in both the file and its ProjectItem entry.
                    string filename = dimension.SelectSingleNode("xmla:Name/text()", namespaceManager).Value + ".dim";
                    XmlNode node = dimensionsElement.AppendChild(projectDoc.CreateNode(XmlNodeType.Element, "ProjectItem", ""));

                    node.AppendChild(projectDoc.CreateNode(XmlNodeType.Element, "Name", "")).InnerText = filename;
                    node.AppendChild(projectDoc.CreateNode(XmlNodeType.Element, "FullPath", "")).InnerText = filename;

                    // The node is saved first and then removed from the XMLA tree, so it does not
                    // appear again in the .database file written later.
                    this.SaveNodeToFile(Path.Combine(srcDirectory.FullName, filename), dimension, true);
                    dimension.ParentNode.RemoveChild(dimension);
                }


                // Build roles files:
                foreach (XmlNode role in xmlaDoc.SelectNodes("/xmla:Create/xmla:ObjectDefinition/xmla:Database/xmla:Roles/xmla:Role", namespaceManager))
                {
                    // Roles are handled the same way as dimensions, but with the ".role"
                    // extension.
                    string filename = role.SelectSingleNode("xmla:Name/text()", namespaceManager).Value + ".role";
                    XmlNode node = rolesElement.AppendChild(projectDoc.CreateNode(XmlNodeType.Element, "ProjectItem", ""));

                    node.AppendChild(projectDoc.CreateNode(XmlNodeType.Element, "Name", "")).InnerText = filename;
                    node.AppendChild(projectDoc.CreateNode(XmlNodeType.Element, "FullPath", "")).InnerText = filename;

                    this.SaveNodeToFile(Path.Combine(srcDirectory.FullName, filename), role, true);
                    role.ParentNode.RemoveChild(role);
                }


                // Build cube files:
                foreach (XmlNode itemCube in xmlaDoc.SelectNodes("/xmla:Create/xmla:ObjectDefinition/xmla:Database/xmla:Cubes/xmla:Cube", namespaceManager))
                {
                    // Each cube appears twice: the full Cube element is saved as "<cube>.cube",
                    // and its MeasureGroups element is saved in a separate .partitions file.
                    string cubeName = itemCube.SelectSingleNode("xmla:Name/text()", namespaceManager).Value;
                    string filename = cubeName + ".cube";
                    XmlNode project = cubesElement.AppendChild(projectDoc.CreateNode(XmlNodeType.Element, "ProjectItem", ""));

                    project.AppendChild(projectDoc.CreateNode(XmlNodeType.Element, "Name", "")).InnerText = filename;
                    project.AppendChild(projectDoc.CreateNode(XmlNodeType.Element, "FullPath", "")).InnerText = filename;

                    this.SaveNodeToFile(Path.Combine(srcDirectory.FullName, filename), itemCube, true);


                    // Build measure group files (partitions belonging to the cube):
                    XmlNode item = itemCube.SelectSingleNode("xmla:MeasureGroups", namespaceManager);

                    // The .partitions file is listed as a Dependencies child of the cube's
                    // ProjectItem, not as a top-level item. A cube without a MeasureGroups element
                    // makes the namespace read below throw, and the message is returned.
                    filename = itemCube.SelectSingleNode("xmla:Name/text()", namespaceManager).Value + ".partitions";
                    XmlNode projectItem = project.AppendChild(projectDoc.CreateNode(XmlNodeType.Element, "Dependencies", "")).AppendChild(projectDoc.CreateNode(XmlNodeType.Element, "ProjectItem", ""));

                    projectItem.AppendChild(projectDoc.CreateNode(XmlNodeType.Element, "Name", "")).InnerText = filename;
                    projectItem.AppendChild(projectDoc.CreateNode(XmlNodeType.Element, "FullPath", "")).InnerText = filename;

                    XmlDocument partitionDoc = new XmlDocument();
                    // The wrapper Cube element uses the MeasureGroups namespace, holds the cube
                    // name as its ID, and contains an imported deep copy of the measure groups.
                    XmlNode partitionNode = partitionDoc.AppendChild(partitionDoc.CreateNode(XmlNodeType.Element, "Cube", item.NamespaceURI));

                    // This is overwritten for each cube, so the SSIS step sees the namespace of
                    // the last cube processed.
                    nameSpaceURI = item.NamespaceURI;

                    partitionNode.AppendChild(partitionDoc.CreateNode(XmlNodeType.Element, "ID", "")).InnerText = cubeName;
                    partitionNode.AppendChild(partitionDoc.ImportNode(item, true));

                    this.SaveNodeToFile(Path.Combine(srcDirectory.FullName, filename), partitionDoc.FirstChild, true);

                    // The cube is removed only after both of its files are written, because the
                    // .partitions file is built from one of its children.
                    itemCube.ParentNode.RemoveChild(itemCube);
                }

                // Only the first data source view is split into its own file. If none exists, the
                // null node throws and the error message is returned.
                XmlNode dataSourceView = xmlaDoc.SelectSingleNode("/xmla:Create/xmla:ObjectDefinition/xmla:Database/xmla:DataSourceViews/xmla:DataSourceView", namespaceManager);
                string dsvFilename = dataSourceView.SelectSingleNode("xmla:Name/text()", namespaceManager).Value + ".dsv";
                XmlNode projectDataSourceView = dataSourceViewsElement.AppendChild(projectDoc.CreateNode(XmlNodeType.Element, "ProjectItem", ""));

                projectDataSourceView.AppendChild(projectDoc.CreateNode(XmlNodeType.Element, "Name", "")).InnerText = dsvFilename;
                projectDataSourceView.AppendChild(projectDoc.CreateNode(XmlNodeType.Element, "FullPath", "")).InnerText = dsvFilename;

                this.SaveNodeToFile(Path.Combine(srcDirectory.FullName, dsvFilename), dataSourceView, true);
                dataSourceView.ParentNode.RemoveChild(dataSourceView);


                // In the same way, only the first data source is given a .ds file.
                XmlNode dataSource = xmlaDoc.SelectSingleNode("/xmla:Create/xmla:ObjectDefinition/xmla:Database/xmla:DataSources/xmla:DataSource", namespaceManager);
                string dataSourceFilename = dataSource.SelectSingleNode("xmla:Name/text()", namespaceManager).Value + ".ds";
                XmlNode projectDataSource = dataSourcesElement.AppendChild(projectDoc.CreateNode(XmlNodeType.Element, "ProjectItem", ""));

                projectDataSource.AppendChild(projectDoc.CreateNode(XmlNodeType.Element, "Name", "")).InnerText = dataSourceFilename;
                projectDataSource.AppendChild(projectDoc.CreateNode(XmlNodeType.Element, "FullPath", "")).InnerText = dataSourceFilename;

                this.SaveNodeToFile(Path.Combine(srcDirectory.FullName, dataSourceFilename), dataSource, true);
                dataSource.ParentNode.RemoveChild(dataSource);


                // By this point the Database node has lost every object split off above, so the
                // .database file holds only the remaining database definition.
                XmlNode databaseNode = xmlaDoc.SelectSingleNode("/xmla:Create/xmla:ObjectDefinition/xmla:Database", namespaceManager);
                string dbfilename = this.SSASProjectName + ".database";
                string projectName = this.SSASProjectName + ".dwproj";

                databaseElement.AppendChild(projectDoc.CreateNode(XmlNodeType.Element, "Name", "")).InnerText = dbfilename;
                databaseElement.AppendChild(projectDoc.CreateNode(XmlNodeType.Element, "FullPath", "")).InnerText = dbfilename;

                // Save database object to file:
                this.SaveNodeToFile(Path.Combine(srcDirectory.FullName, dbfilename), databaseNode, true);

                // Save project file:
                this.SaveNodeToFile(Path.Combine(srcDirectory.FullName, projectName), root, true);


                // Create user-file:
                XmlDocument userDoc = new XmlDocument();
                // The user file targets the configured Analysis Services instance and the original
                // database name, with full processing and DeployAll deployment.
                string userFilename = this.SSASProjectName + ".dwproj.user";

                XmlNode config = userDoc.AppendChild(userDoc.CreateElement("AnalysisServicesUserConfiguration")).AppendChild(userDoc.CreateElement("Configurations")).AppendChild(userDoc.CreateElement("Configuration"));

                config.AppendChild(userDoc.CreateElement("Name")).InnerText = "Development";
                XmlNode userOptionsNode = config.AppendChild(userDoc.CreateElement("Options"));

                userOptionsNode.AppendChild(userDoc.CreateElement("TargetServer")).InnerText = GlobalsRegistry.Data.AnalysisServicesInstanceName;
                userOptionsNode.AppendChild(userDoc.CreateElement("TargetDatabase")).InnerText = GlobalsRegistry.Data.SsasDatabaseName;
                userOptionsNode.AppendChild(userDoc.CreateElement("ProcessingOption")).InnerText = "Full";
                userOptionsNode.AppendChild(userDoc.CreateElement("DeploymentMode")).InnerText = "DeployAll";


                // Save user-file:
                this.SaveNodeToFile(Path.Combine(srcDirectory.FullName, userFilename), userDoc.FirstChild, true);
            }
            catch (Exception ex)
            {
                result = ex.Message;
            }

            return result;
        }


        /// <summary>
        /// Imports a deep copy of the node into a new document as its root, so the node can be
        /// saved without its parent or siblings, and overwrites any existing file. The
        /// includeNamespace argument is not read.
        /// </summary>
        private void SaveNodeToFile(string fileName, XmlNode xml, bool includeNamespace)
        {
            XmlDocument temp = new XmlDocument();

            // Importing into a new document leaves the source tree unchanged, so callers can still
            // remove the original node after saving it.
            temp.AppendChild(temp.ImportNode(xml, true));

            temp.Save(fileName);
        }


        /// <summary>
        /// Connects to the cube server, finds the configured database by name, and scripts a Create
        /// command for it into a temporary XMLA file without an XML declaration. Returns null on
        /// success. Otherwise it returns "Database not found: &lt;name&gt;" or the exception
        /// message prefixed with "Unable to connect to database".
        /// </summary>
        public string CreateXMLA()
        {
            Microsoft.AnalysisServices.Server server = null;
            string result = null;

            try
            {
                server = new Microsoft.AnalysisServices.Server();

                server.Connect(ConnectionStringRegistry.Instance.CubeConnectionString);

                Microsoft.AnalysisServices.Database db = null;
                // If no database has this name, the scripter is never run and xmlaFile stays
                // unset. CreateOutput stops at this step because the returned message is non-null.
                db = server.Databases.FindByName(GlobalsRegistry.Data.SsasDatabaseName);

                if (db != null)
                {
                    Microsoft.AnalysisServices.MajorObject[] objects = new Microsoft.AnalysisServices.MajorObject[1];

                    objects[0] = db;

                    Microsoft.AnalysisServices.Scripter modelToXMLA = new Microsoft.AnalysisServices.Scripter();

                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.OmitXmlDeclaration = true;


                    // Input file path:
                    this.xmlaFile = new FileInfo(Path.GetTempPath() + "TmpXmla.xmla");
                    // The file name is fixed in the temp folder, so each run overwrites the
                    // previous script. The Create root element written here is what the SSAS
                    // step's XPath queries expect.
                    using (XmlWriter xmlWriter = XmlWriter.Create(this.xmlaFile.FullName, settings))
                    {
                        // Generate XMLA:
                        modelToXMLA.ScriptCreate(objects, xmlWriter, true);


                        // Write and close:
                        xmlWriter.Flush();
                        xmlWriter.Close();
                    }
                }
                else
                    result = "Database not found: " + GlobalsRegistry.Data.SsasDatabaseName;
            }
            catch (Exception ex)
            {
                result = "Unable to connect to database: \n\n" + ex.Message;
            }
            finally
            {
                // The server is disconnected on every path, success or failure, after the script
                // has been written.
                server.Disconnect();
            }

            return result;
        }

    }
}
