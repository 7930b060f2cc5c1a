using System;
using System.Windows.Forms;

namespace Accelerator
{
	/// <summary>
	/// Application entry point.
	/// </summary>
	static class Program{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args){
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new Accelerator.MainForm());
		}

        /// <summary>
        /// Handles exceptions that are not handled anywhere else.
        /// 
        /// This method is not trusted enough to call sub routines on, so a complete stand-alone approach is taken!
        /// This means only core library technology can be used.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">UnhandledExceptionEventArgs</param>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Only write a file if not logging to XML. If XML logging, we need to be able to write the whole file later as it closes tags when writing.
            if (GlobalsRegistry.XmlLog == null)
            {

                // Use try catch on the whole thing so it will continue if any part fails.
                try
                {
                    // This is a catchall approach of any unhandled exception and log them to the errorlog
                    string logMessage = "";

                    // First try to write to the errorLog
                    using (System.IO.StreamWriter file = new System.IO.StreamWriter("ErrorLog.txt"))
                    {
                        file.WriteLine("Unhandled exception: " + System.DateTime.Now.ToString());
                        logMessage += "Unhandled exception: " + System.DateTime.Now.ToString();

                        file.WriteLine("******************************************");
                        file.WriteLine(((Exception)e.ExceptionObject).Message);
                        logMessage += " " + ((Exception)e.ExceptionObject).Message;

                        file.WriteLine(((Exception)e.ExceptionObject).StackTrace);
                        logMessage += " " + ((Exception)e.ExceptionObject).StackTrace;

                        if (((Exception)e.ExceptionObject).InnerException != null)
                        {
                            file.WriteLine(". Inner exception:");
                            logMessage += "Inner exception: ";

                            file.WriteLine("******************************************");
                            file.WriteLine(((Exception)e.ExceptionObject).InnerException.Message);
                            logMessage += ((Exception)e.ExceptionObject).InnerException.Message;

                            file.WriteLine(((Exception)e.ExceptionObject).InnerException.StackTrace);
                            logMessage += " " + ((Exception)e.ExceptionObject).InnerException.StackTrace;
                        }
                    }

                    // Then send to the support service
                    try
                    {
                        // Get license stuff
                        string licenseID = Accelerator.Utilities.BIALicenseManager.Instance.GetLicenseCode();
                        string logGUID = Accelerator.Utilities.BIALicenseManager.Instance.LogGUID;

                        Accelerator.BIASupport.BIASupport ws = new Accelerator.BIASupport.BIASupport();
                        ws.LogCompletion(CreateErrorXML(logMessage).InnerXml.ToString(), licenseID, logGUID);
                    }
                    catch
                    {
                        // Error writing to the application, not a lot we can do at this stage.
                        // Since we can't CALL any other routines with confidence, we have to write it manually.
                        // Possible ways to post to web service is limited to procs that we know executes in virtually all environments.
                    }
                }
                catch
                {
                    // Not really any way to handle faults here, we just need to ignore.
                }
            }

            // Feedback something has gone wrong.
            System.Windows.Forms.MessageBox.Show("An unhandled Exception has occurred, please refer to the errorlog. \nWe are very sorry for any inconvenience", "Unhandled Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            System.Windows.Forms.Application.Exit();
        }


        /// <summary>
        /// Build the XML doc to update. This is a stand alone approach to avoid any potential issues as this code is last resort exception logging. It has to be 190% sure that it works no matter what has gone before.
        /// </summary>
        /// <param name="errorMessage">string</param>
        /// <returns>System.Xml.XmlDocument</returns>
        private static System.Xml.XmlDocument CreateErrorXML(string errorMessage)
        {

            System.Xml.XmlDocument xdocEventLog = new System.Xml.XmlDocument();
            System.Xml.XmlNode completionNode = xdocEventLog.CreateElement("completion");
            xdocEventLog.AppendChild(completionNode);


            System.Xml.XmlAttribute logAttributeStatus = xdocEventLog.CreateAttribute("status");
            logAttributeStatus.Value = "Error";
            completionNode.Attributes.Append(logAttributeStatus);

            System.Xml.XmlAttribute logAttributeTime = xdocEventLog.CreateAttribute("time");
            logAttributeTime.Value = "00:00:00";
            completionNode.Attributes.Append(logAttributeTime);

            System.Xml.XmlAttribute logAttributeStep = xdocEventLog.CreateAttribute("step");
            logAttributeStep.Value = "Preinstall unhandled exception";
            completionNode.Attributes.Append(logAttributeStep);

            System.Xml.XmlAttribute logErrorMessage = xdocEventLog.CreateAttribute("errormessage");
            logErrorMessage.Value = errorMessage;
            completionNode.Attributes.Append(logErrorMessage);

            completionNode.Attributes.Append(logAttributeStep);

            return xdocEventLog;
        }
    }
}
