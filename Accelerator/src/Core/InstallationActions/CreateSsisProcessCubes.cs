/*
 * Adds a full Analysis Services processing step to the shared SSIS package and saves the result to
 * the server. The connection type, connection string and processing task assembly are chosen by
 * the registered SQL Server platform version. The task sits in a Process Cubes sequence that runs
 * after the package's PostProcess executable, and it sends an XMLA batch that fully processes the
 * configured SSAS database. Version names starting with lsbi get lenient key error handling. The
 * package is then serialized, stripped of its package variables, reloaded into a new Package and
 * saved under the target package name.
 */
using System.Xml;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask;
using Accelerator.Utilities;
using Accelerator.Registry;
using System.IO;
using Accelerator.Core.SSIS.Wrapper;
using System.Windows.Forms;
using System;
using System.Management;

namespace Accelerator.Core.InstallationActions
{
    public class CreateSsisProcessCubes : IInstallAction
    {
        #region Public Methods
        public ActionStatus Execute(out string message)
        {
            return InstCreateSsisProcessCubes(out message);
        }
        #endregion

        #region Private Methods
        private ActionStatus InstCreateSsisProcessCubes(out string Message)
        {
            Message = "";
            ActionStatus status = ActionStatus.Success;
            try
            {
                Microsoft.SqlServer.Dts.Runtime.Application application = new Microsoft.SqlServer.Dts.Runtime.Application();
                // This connection type is used when the platform version matches none of the
                // branches below; every listed version uses MSOLAP100.
                string sqlProvider = "MSOLAP90";

                if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2008)
                {
                    sqlProvider = "MSOLAP100";
                }
                else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2012)
                {
                    sqlProvider = "MSOLAP100";
                }
                else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2014)
                {
                    sqlProvider = "MSOLAP100";
                }
                else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2016)
                {
                    sqlProvider = "MSOLAP100";
                }
                else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2017)
                {
                    sqlProvider = "MSOLAP100";
                }
                else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2019)
                {
                    sqlProvider = "MSOLAP100";
                }

                // The connection manager is added to the package held by SsisPackageWrapper, so it
                // carries into the saved package.
                ConnectionManager connectionManager = SsisPackageWrapper.Instance.Package.Connections.Add(sqlProvider);

                // Only SqlServer2017 and SqlServer2019 use the MSOLAP.8 provider; all other
                // versions, including unlisted ones, use MSOLAP.3. Both connect with Windows
                // authentication to the configured instance and database.
                if ((AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2017) || (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2019))
                {
                    connectionManager.ConnectionString = "Provider=MSOLAP.8;Data Source=" + GlobalsRegistry.Data.AnalysisServicesInstanceName + ";Integrated Security=SSPI;Initial Catalog=" + GlobalsRegistry.Data.SsasDatabaseName + ";Impersonation Level=Impersonate";
                }
                else
                {
                    connectionManager.ConnectionString = "Provider=MSOLAP.3;Data Source=" + GlobalsRegistry.Data.AnalysisServicesInstanceName + ";Integrated Security=SSPI;Initial Catalog=" + GlobalsRegistry.Data.SsasDatabaseName + ";Impersonation Level=Impersonate";
                }

                // The processing task refers to this connection by name through ConnectionName, so
                // the two names must match.
                connectionManager.Name = "Analysis Services";

                Sequence sequence;
                // The sequence is created once and stored on the wrapper, and later runs reuse it.
                // The precedence constraint after PostProcess is therefore added only when the
                // sequence is first created.
                if (SsisPackageWrapper.Instance.ProcessCubes == null)
                {
                    sequence = (Sequence)SsisPackageWrapper.Instance.Package.Executables.Add("STOCK:Sequence");
                    sequence.Name = "Process Cubes";

                    SsisPackageWrapper.Instance.ProcessCubes = sequence;
                    SsisPackageWrapper.Instance.Package.PrecedenceConstraints.Add(SsisPackageWrapper.Instance.PostProcess, sequence);
                }
                else
                    sequence = SsisPackageWrapper.Instance.ProcessCubes;


                // Assembly-qualified type of the Analysis Services processing task. Its assembly
                // version follows the platform version, and this first string is used for any
                // version not listed.
                string dotNetProgID = "Microsoft.DataTransformationServices.Tasks.DTSProcessingTask.DTSProcessingTask, Microsoft.SqlServer.ASTasks, Version=9.0.242.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91";
                if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2008)
                {
                    dotNetProgID = "Microsoft.DataTransformationServices.Tasks.DTSProcessingTask.DTSProcessingTask, Microsoft.SqlServer.ASTasks, Version=10.0.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91";
                }
                else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2012)
                {
                    dotNetProgID = "Microsoft.DataTransformationServices.Tasks.DTSProcessingTask.DTSProcessingTask, Microsoft.SqlServer.ASTasks, Version=11.0.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91";
                }
                else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2014)
                {
                    dotNetProgID = "Microsoft.DataTransformationServices.Tasks.DTSProcessingTask.DTSProcessingTask, Microsoft.SqlServer.ASTasks, Version=12.0.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91";
                }
                else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2016)
                {
                    dotNetProgID = "Microsoft.DataTransformationServices.Tasks.DTSProcessingTask.DTSProcessingTask, Microsoft.SqlServer.ASTasks, Version=13.0.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91";
                }
                else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2017)
                {
                    dotNetProgID = "Microsoft.DataTransformationServices.Tasks.DTSProcessingTask.DTSProcessingTask, Microsoft.SqlServer.ASTasks, Version=14.0.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91";
                }
                else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2019)
                {
                    dotNetProgID = "Microsoft.DataTransformationServices.Tasks.DTSProcessingTask.DTSProcessingTask, Microsoft.SqlServer.ASTasks, Version=15.0.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91";
                }

                // Adding by this identifier yields a TaskHost whose InnerObject is the processing
                // task itself; it is cast below so its connection and commands can be set.
                TaskHost processCubes = (TaskHost)sequence.Executables.Add(dotNetProgID);
                processCubes.Name = "Process Cubes";
                processCubes.Description = "Process Cubes";

                Microsoft.DataTransformationServices.Tasks.DTSProcessingTask.DTSProcessingTask task = (Microsoft.DataTransformationServices.Tasks.DTSProcessingTask.DTSProcessingTask)processCubes.InnerObject;
                
                task.ConnectionName = "Analysis Services";
                // The Batch element opens here and closes after the Process element; the optional
                // error configuration goes between the two.
                task.ProcessingCommands = "<Batch xmlns=\"http://schemas.microsoft.com/analysisservices/2003/engine\"> ";

                // Version names beginning with lsbi, matched ignoring case, get an
                // ErrorConfiguration that lets processing continue past key errors. Duplicate keys
                // and null keys converted to unknown are reported and skipped, and logging stops
                // once the key error limit is reached.
                if (GlobalsRegistry.VersionName.StartsWith("lsbi", true, System.Globalization.CultureInfo.InvariantCulture))
                {
                    task.ProcessingCommands +=
                "<ErrorConfiguration xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:ddl2=\"http://schemas.microsoft.com/analysisservices/2003/engine/2\" xmlns:ddl2_2=\"http://schemas.microsoft.com/analysisservices/2003/engine/2/2\">" +
                    "     <KeyErrorLimit>999999999999</KeyErrorLimit>" +
                    "     <KeyErrorLimitAction>StopLogging</KeyErrorLimitAction>" +
                    "     <KeyDuplicate>ReportAndContinue</KeyDuplicate>" +
                    "     <NullKeyConvertedToUnknown>ReportAndContinue</NullKeyConvertedToUnknown>" +
                    "   </ErrorConfiguration> ";
                }

                // A single ProcessFull command covers the whole SSAS database named in the
                // registry. UseExisting keeps any writeback tables that already exist.
                task.ProcessingCommands += 

                "<Process xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">" +
                " <Object>" +
                "\t<DatabaseID>" + GlobalsRegistry.Data.SsasDatabaseName + "</DatabaseID>" +

                " </Object>" +
                " <Type>ProcessFull</Type>" +
                " <WriteBackTableCreation>UseExisting</WriteBackTableCreation>" +

                " </Process>" +
                " </Batch>";


                // The saved package is a cleaned copy round-tripped through XML without its
                // package variables, not the wrapper's in-memory package.
                XmlDocument doc = RemoveLayout(SsisPackageWrapper.Instance.Package);

                // load and save final package
                Package cleanPackage = new Package();
                cleanPackage.LoadFromXML(doc.DocumentElement, null);
                // A failed save returns Error straight away, leaving the message empty.
                if (!SsisPackageWrapper.Instance.SavePackageToServer(cleanPackage, GlobalsRegistry.Data.SsisTargetPackageName))
                {
                    return ActionStatus.Error;
                }

            }
            catch (Exception ex)
            {
                GlobalsRegistry.XmlLog.LogException("Error", ex);
                Message = ex.Message;
                status = ActionStatus.Error;
            }
            return status;
        }

        /// <summary>
        /// Removes layout information from the SSIS package
        /// </summary>
        private XmlDocument RemoveLayout(Package ssisPackage)
        {
            // load package into our document

            XmlDocument doc = new XmlDocument();
            string packageText = "";
            ssisPackage.SaveToXML(out packageText, null);
            doc.LoadXml(packageText);

            // remove the layout information
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(doc.NameTable);
            // The prefix DTS is bound to the package namespace so the XPath below can name package
            // elements.
            nsMgr.AddNamespace("DTS", "www.microsoft.com/SqlServer/Dts");

            XmlNodeList packageVariables = doc.SelectNodes("DTS:Executable/DTS:PackageVariable", nsMgr);
            // Each matched node is detached from its parent, working from the last match back to
            // the first.
            for (int i = packageVariables.Count - 1; i >= 0; i--)
                packageVariables[i].ParentNode.RemoveChild(packageVariables[i]);

            // save and reload to recreate the xml
            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter xmlWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);
            xmlWriter.Formatting = Formatting.None;
            doc.Save(xmlWriter);
            xmlWriter.Flush();
            // The stream must be rewound after writing, or Load would start reading at its end.
            memoryStream.Position = 0;
            XmlDocument doc2 = new XmlDocument();
            doc2.Load(memoryStream);

            return doc2;
        }
        #endregion
    }
}
