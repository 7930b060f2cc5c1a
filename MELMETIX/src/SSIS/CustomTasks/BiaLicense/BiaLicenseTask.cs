/*
 * Exposes the license logic as an SSIS task and connects it to a designer. The task owns one
 * BiaLicenseData: the runtime calls LoadFromXML and SaveToXML to persist it and Execute to apply
 * it. BiaLicenseUI.Initialize takes that same instance from the task host, so the form edits the
 * object the task saves.
 */
using System;
using System.Xml;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;

using Microsoft.SqlServer.Dts.Runtime.Design;
using Microsoft.SqlServer.Dts.Runtime;
using DTSExecResult = Microsoft.SqlServer.Dts.Runtime.DTSExecResult;
using MELMETIX.Corelib;

namespace MELMETIX.SSIS.CustomTasks.BiaLicense
{
    /// <summary>
    /// UITypeName must give the UI class with the exact assembly name, version and public key token
    /// of the built assembly, or the designer cannot load the editor.
    /// </summary>
    [DtsTask(DisplayName = "BIA License Task",
             UITypeName = "MELMETIX.SSIS.CustomTasks.BiaLicense.BiaLicenseUI, "+
                          "MELMETIX.SSIS.CustomTasks.BiaLicense, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=777fcced8bcbb04d",
             IconResource = "MELMETIX.SSIS.CustomTasks.BiaLicense.Resources.BiaLicense.ico")]
    public class BiaLicenseTask : Microsoft.SqlServer.Dts.Runtime.Task, IDTSComponentPersist
    {
    #region Public fields, properties and methods
        public BiaLicenseData LicenseData;
        public BiaLicenseTask()
        {
            LicenseData = new BiaLicenseData();
        }
        public override DTSExecResult Validate(Connections connections, VariableDispenser variableDispenser, IDTSComponentEvents componentEvents, IDTSLogging log)
        {
            DTSExecResult Result = DTSExecResult.Success;
            return Result;
        }
        public override DTSExecResult Execute(Connections connections, VariableDispenser variableDispenser, IDTSComponentEvents componentEvents, IDTSLogging log, object transaction)
        {
            // The base run happens first, and the license data is applied only when it succeeds.
            // The events object is passed on so that errors and messages reach the package log.
            DTSExecResult Result = base.Execute(connections, variableDispenser, componentEvents, log, transaction);
            if( Result == DTSExecResult.Success )
            {
              LicenseData.Execute(componentEvents);
            }
            return Result;
        }
    #endregion
    #region Public persistence
        public void LoadFromXML(System.Xml.XmlElement node, IDTSInfoEvents infoEvents)
        {
            LicenseData.LoadFromXml(node);
        }
        public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
        {
            LicenseData.SaveToXml(doc);
        }
    #endregion
    }

    public class BiaLicenseUI : IDtsTaskUI
    {
        protected BiaLicenseData licenseData;

        //IDtsTaskUI specific methods
        public ContainerControl GetView()
        {
            return new BiaLicenseForm(licenseData);
        }
        public void Initialize(TaskHost taskHost, IServiceProvider serviceProvider)
        {
            IDtsConnectionService svc = (IDtsConnectionService)serviceProvider.GetService(typeof(IDtsConnectionService));
            // The cast expects the host to wrap a BiaLicenseTask. The form built in GetView works
            // on this shared instance, so Initialize must run before GetView.
            licenseData=((BiaLicenseTask)taskHost.InnerObject).LicenseData;
            licenseData.TaskHost=taskHost;
        }
        //IDtsTaskUI not-implemented methods.
        public void New(IWin32Window parentWindow){ }
        public void Delete(IWin32Window parentWindow){ }
    }
}
