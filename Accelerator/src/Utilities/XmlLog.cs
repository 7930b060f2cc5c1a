/*
 * Writes a tree of log entries to a timestamped XML file under a "BIA\Logs" folder. The
 * constructor registers the instance in GlobalsRegistry, creates a root entry and logs system
 * details. Log then attaches each new entry next to or under the current entry, moves the current
 * entry to it and rewrites the whole file. Log(..., asChild: true) opens a nested group, and
 * PopEntry steps back out so later entries continue at the outer level. If logging itself fails,
 * the error goes to a local text file and to a support service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Management;
using System.Globalization;
using System.ServiceProcess;
using Accelerator.Pages.UIMessaging;

namespace Accelerator.Utilities
{
    public class XmlLog
    {
        /// <summary>
        /// Full path of the XML log file, fixed in the constructor and rewritten on every log call.
        /// </summary>
        private string filename;
        private INotifyLog notifyLog;
        /// <summary>
        /// Cursor into the entry tree; its position decides where the next Log call attaches an
        /// entry.
        /// </summary>
        private XmlLogEntry currentEntry = null;

        /// <summary>
        /// Moves the cursor up one level; at the root it stays put. After the children of a group,
        /// this makes the next plain Log call a sibling of the group's head.
        /// </summary>
        public void PopEntry()
        {
            if (this.currentEntry.Parent != null)
            {
                this.currentEntry = this.currentEntry.Parent;
            }
        }

        private void LogSystemInformation()
        {
            FileInfo antServerFile = new FileInfo(MELMETIX_Settings.MELMETIXSuiteSettings.Instance.ANTServerDataDirectory.FullName + "\\Antserver.exe");

            LogUIMessages();

            // The in-memory platform skips the SQL Server, Analysis Services and Integration
            // Services probes.
            if (Registry.AcceleratorRegistry.Instance.PlatformName == "InMemory")
            {
                this.LogInMemoryData();
            }
            else
            {
                this.LogSQLServerData();
                this.LogAnalysisServerData();
                this.LogSSISData();
            }

            GlobalsRegistry.XmlLog.Log("Antserver: " + MELMETIX_Settings.MELMETIXSuiteSettings.Instance.MELMETIXVersionString, LogType.System, false, false);
            GlobalsRegistry.XmlLog.Log("OS Locale=" + CultureInfo.CurrentCulture.Name+" (" + CultureInfo.CurrentCulture.EnglishName +")", LogType.System, false, false);
            GlobalsRegistry.XmlLog.Log("OS Version=" + Environment.OSVersion.VersionString, LogType.System, false, false);
            GlobalsRegistry.XmlLog.Log("OS CPU amount=" + Environment.ProcessorCount.ToString(), LogType.System, false, false);

            // Custom format with group separators, so a total such as 17179869184 prints as
            // "17,179,869,184" in cultures that use commas; with only "#" placeholders a total of
            // zero prints as an empty value.
            string format = "###,###,###,###,###,###,###,###,###,###,###";
            try
            {
                // Sums the Capacity of each physical memory module reported by WMI; any failure in
                // the query or conversion logs one error entry instead.
                ManagementScope scope = new ManagementScope();
                ObjectQuery query = new ObjectQuery("SELECT Capacity FROM Win32_PhysicalMemory");
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query))
                using (ManagementObjectCollection memoryModules = searcher.Get())
                {
                    long totalMemory = 0;
                    foreach (ManagementObject memoryModule in memoryModules)
                    {
                        using (memoryModule)
                        {
                            string capacity = memoryModule["Capacity"].ToString();
                            totalMemory += Convert.ToInt64(capacity);
                        }
                    }

                    GlobalsRegistry.XmlLog.Log("OS Physical Memory=" + totalMemory.ToString(format), LogType.System, false, false);
                }
            }
            catch
            {
                // this and GlobalsRegistry.XmlLog are the same instance once the constructor has
                // registered it.
                this.Log("Error occurred in getting physical memory", LogType.Error, false, false);
            }

        }

        private void LogUIMessages()
        {
            // Opens a "UI Messages" group: the count is logged as its child, each message follows
            // as a sibling of the count, and PopEntry at the end returns to the group head.
            GlobalsRegistry.XmlLog.Log("UI Messages", LogType.Normal, false, false);
            if (UIMessageRepository.Instance.Messages.Count > 0)
            {
                GlobalsRegistry.XmlLog.Log("Logged messages: " + UIMessageRepository.Instance.Messages.Count.ToString(), LogType.Normal, true, false);
            }
            else
            {
                GlobalsRegistry.XmlLog.Log("No messages has been logged", LogType.Normal, true, false);
            }

            foreach (UIMessage message in UIMessageRepository.Instance.Messages)
            {
                 GlobalsRegistry.XmlLog.Log(message.PageName + " (" + message.MessageType.ToString() + "): " + message.Description, LogType.Normal, false, false);
            }

            GlobalsRegistry.XmlLog.PopEntry();
        }

        /// <summary>
        /// Connects to Analysis Services with the cube connection string and logs server details.
        /// Any failure logs one generic line, and the finally block disconnects only when a
        /// connection was made.
        /// </summary>
        private void LogAnalysisServerData()
        {
            Microsoft.AnalysisServices.Server server = null;
            try
            {
                server = new Microsoft.AnalysisServices.Server();
                server.Connect(Registry.ConnectionStringRegistry.Instance.CubeConnectionString);

                GlobalsRegistry.XmlLog.Log("Analysis Services Instance=" + GlobalsRegistry.Data.AnalysisServicesInstanceName, LogType.System, false, false);
                GlobalsRegistry.XmlLog.Log("Analysis Services Edition=" + server.Edition.ToString(), LogType.System, false, false); ;
                GlobalsRegistry.XmlLog.Log("Analysis Services Product Level=" + server.ProductLevel, LogType.System, false, false);
                GlobalsRegistry.XmlLog.Log("Analysis Services Product Name=" + server.ProductName, LogType.System, false, false);
                GlobalsRegistry.XmlLog.Log("Analysis Services Version=" + server.Version, LogType.System, false, false);
                GlobalsRegistry.XmlLog.Log("Analysis Services Server Collation=" + server.ServerProperties["CollationName"].Value, LogType.System, false, false);
            }
            catch
            {
                GlobalsRegistry.XmlLog.Log("Exception logging Analysis Services Information", LogType.System, false, false);
            }
            finally
            {
                if (server != null && server.Connected)
                    server.Disconnect();
            }
        }

        /// <summary>
        /// Reports the state of the first service whose display name starts with the Integration
        /// Services prefix, or logs that none was found.
        /// </summary>
        private void LogSSISData()
        {
            try
            {
                ServiceController[] services = ServiceController.GetServices();
                bool serviceFound = false;
                foreach (ServiceController sc in services)
                {
                    if (sc.DisplayName.StartsWith("SQL Server Integration Services"))
                    {
                        GlobalsRegistry.XmlLog.Log("Integration Services Service State=" + sc.Status.ToString(), LogType.System, false, false);
                        serviceFound = true;
                        break;
                    }
                }

                if (!serviceFound)
                {
                    GlobalsRegistry.XmlLog.Log("Integration Services Service could not be found", LogType.System, false, false);
                }
            }
            catch
            {
                GlobalsRegistry.XmlLog.Log("Exception logging Integration Services information", LogType.System, false, false);
            }
        }

        /// <summary>
        /// Logs data warehouse details from the SMO server; a failure at any step logs one generic
        /// line, keeping the lines written before it.
        /// </summary>
        private void LogSQLServerData()
        {
            try
            {
                Microsoft.SqlServer.Management.Smo.Server server = GlobalsRegistry.GetSmoServer();

                GlobalsRegistry.XmlLog.Log("Data Warehouse Instance=" + GlobalsRegistry.Data.SsdeInstanceName, LogType.System, false, false);
                GlobalsRegistry.XmlLog.Log("Data Warehouse Collation=" + server.Information.Collation, LogType.System, false, false);
                GlobalsRegistry.XmlLog.Log("Data Warehouse Edition=" + server.Information.Edition, LogType.System, false, false);
                GlobalsRegistry.XmlLog.Log("Data Warehouse Clustered=" + server.Information.IsClustered.ToString(), LogType.System, false, false);
                GlobalsRegistry.XmlLog.Log("Data Warehouse Single User(read only)=" + server.Information.IsSingleUser.ToString(), LogType.System, false, false);
                GlobalsRegistry.XmlLog.Log("Data Warehouse Language=" + server.Information.Language, LogType.System, false, false);
                GlobalsRegistry.XmlLog.Log("Data Warehouse Product=" + server.Information.Product, LogType.System, false, false);
                GlobalsRegistry.XmlLog.Log("Data Warehouse Product Level=" + server.Information.ProductLevel, LogType.System, false, false);
                GlobalsRegistry.XmlLog.Log("Data Warehouse Version=" + server.Information.VersionString, LogType.System, false, false);
            }
            catch
            {
                GlobalsRegistry.XmlLog.Log("Exception logging SQL Server information", LogType.System, false, false);
            }
        }

        private void LogInMemoryData()
        {

        }
        public XmlLog(INotifyLog notifyLog)
        {
            // Logs go into a BIA\Logs folder beside the ANT server data directory, and both
            // folders are created if missing.
            DirectoryInfo biaFolder = new DirectoryInfo(MELMETIX_Settings.MELMETIXSuiteSettings.Instance.ANTServerDataDirectory.Parent.FullName + "\\BIA");
            DirectoryInfo logs = new DirectoryInfo(biaFolder.FullName + "\\Logs");
            if (!biaFolder.Exists)
            {
                biaFolder.Create();
            }
            if (!logs.Exists)
            {
                logs.Create();
            }
            // The timestamp uses underscores between hour, minute and second because colons cannot
            // appear in Windows file names.
            string fileName = DateTime.Now.ToString("yyyy'-'MM'-'dd' 'HH'_'mm'_'ss") + ".xml";
            filename = logs.FullName + "\\" + fileName;
            this.notifyLog = notifyLog;
            // Must come before LogSystemInformation, which logs through GlobalsRegistry.XmlLog.
            GlobalsRegistry.XmlLog = this;

            // The root has no parent, so Log adds entries directly under it until the cursor moves
            // below it.
            XmlLogEntry root = new XmlLogEntry();
            root.LogType = LogType.Normal;
            root.Text = "Log Start";
            this.currentEntry = root;

            LogSystemInformation();
        }

        /// <summary>
        /// Walks Parent links up to the entry with none, which is the constructor's root.
        /// </summary>
        private XmlLogEntry FindRoot(XmlLogEntry entry)
        {
            XmlLogEntry root = entry;
            if (entry.Parent != null)
            {
                root = FindRoot(entry.Parent);
            }
            else
            {
                root = entry;
            }
            return root;
        }

        /// <summary>
        /// Serializes the whole tree from the root and saves it over the file on every call, so the
        /// cost grows with the log; save errors are silently ignored.
        /// </summary>
        private void DumpLog()
        {
            try
            {
                XmlLogEntry root = FindRoot(this.currentEntry);

                XmlDocument Document = new XmlDocument();
                root.SaveToXml(Document);
                Document.Save(filename);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Logs the header, message and stack trace as consecutive siblings, then recurses into
        /// each inner exception, so a chain of three exceptions yields three header groups.
        /// </summary>
        public void LogException(string text, Exception ex)
        {
            try
            {
                this.Log(text + ": Exception Logged, may span multiple lines", LogType.Error,false,false);
                Log(ex.Message, LogType.Error, false, false);
                Log("Stack Trace: " + ex.StackTrace, LogType.Error, false, false);
                if (ex.InnerException != null)
                {
                    LogException("Inner Exception",ex.InnerException);
                }
            }
            catch
            {
                this.Log("Log Exception failed", LogType.Error, false, false);
            }
        }

        /// <summary>
        /// Where the entry goes depends on the cursor: with the cursor at the root it always
        /// becomes a root child; otherwise asChild nests it under the cursor and the default makes
        /// it a sibling. The new entry then becomes the cursor.
        /// </summary>
        public void Log(string text, LogType logType = LogType.Normal, bool asChild = false, bool notify = false)
        {
            try
            {
                XmlLogEntry newEntry = new XmlLogEntry();
                newEntry.LogType = logType;
                newEntry.Text = text;
                if (this.currentEntry.Parent != null)
                {
                    if (asChild)
                    {
                        this.currentEntry.Children.Add(newEntry);
                        newEntry.Parent = this.currentEntry;
                    }
                    else
                    {
                        this.currentEntry.Parent.Children.Add(newEntry);
                        newEntry.Parent = this.currentEntry.Parent;
                    }
                }
                else
                {
                    this.currentEntry.Children.Add(newEntry);
                    newEntry.Parent = currentEntry;
                }
                // Notify forwards only the text to the notifier; the entry is recorded either way.
                if (notify)
                {
                    notifyLog.Notify(text);
                }
                this.currentEntry = newEntry;
                DumpLog();
            }
            catch (Exception ex)
            {
                // A relative path, so the file lands in the process's current directory and each
                // failure overwrites the previous one.
                string exceptionLog = "ExceptionLog.txt";
                string exceptionMessage = ex.Message + ". " + ex.StackTrace;

                using (StreamWriter stream = new StreamWriter(exceptionLog))
                {
                    stream.WriteLine("Log exception: " + DateTime.Now.ToString());
                    stream.WriteLine("******************************************");
                    stream.WriteLine(ex.Message);
                    stream.WriteLine(ex.StackTrace);
                }
                // Reports the failure to the support service with the license code and log GUID;
                // any error in that report is ignored.
                try
                {
                    string s = BIALicenseManager.Instance.GetLicenseCode();
                    string guid = BIALicenseManager.Instance.LogGUID;
                    BIASupport.BIASupport supportService = new BIASupport.BIASupport();
                    supportService.LogCompletion(CreateErrorXML(exceptionMessage).InnerXml.ToString(), s, guid);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Builds a single "completion" element with status "Error", a zero time, a fixed step text
        /// and the error message.
        /// </summary>
        private static XmlDocument CreateErrorXML(string errorMessage)
        {
            XmlDocument xmlComplecationMessage = new XmlDocument();
            XmlNode completionNode = xmlComplecationMessage.CreateElement("completion");
            xmlComplecationMessage.AppendChild(completionNode);
            XmlAttribute attribute = xmlComplecationMessage.CreateAttribute("status");
            attribute.Value = "Error";
            completionNode.Attributes.Append(attribute);
            attribute = xmlComplecationMessage.CreateAttribute("time");
            attribute.Value = "00:00:00";
            completionNode.Attributes.Append(attribute);
            attribute = xmlComplecationMessage.CreateAttribute("step");
            attribute.Value = "Logging Exception during installation";
            completionNode.Attributes.Append(attribute);
            attribute = xmlComplecationMessage.CreateAttribute("errormessage");
            attribute.Value = errorMessage;
            completionNode.Attributes.Append(attribute);
            // Appending an attribute already in the collection moves it to the end, so the final
            // order is status, time, errormessage, step.
            completionNode.Attributes.Append(completionNode.Attributes["step"]);
            return xmlComplecationMessage;
        }

        /// <summary>
        /// Sends an empty text to the notifier; the log file is not touched.
        /// </summary>
        public void ClearNotification()
        {
            notifyLog.Notify("");
        }

        public string LogFileName
        {
            get
            {
                return filename;
            }
        }
    }
}
