/*
 * Runs the saved SSIS package once during installation. It either starts the configured 32-bit
 * executable or loads the package from the server and executes it in process. The external path
 * treats exit code zero as success and returns the standard output on failure, while the
 * in-process path reports the first package error. Any exception is logged and returned as Error
 * with its message.
 */
using System;
using Accelerator.Utilities;
using Accelerator.Registry;
using Microsoft.SqlServer.Dts.Runtime;
using Accelerator.Core.SSIS.Wrapper;
using System.IO;
using System.ServiceProcess;

namespace Accelerator.Core.InstallationActions
{
    public class ExecuteSsisPackage : IInstallAction
    {
        #region Public Methods
        public ActionStatus Execute(out string message)
        {
            return InstExecuteSsisPackage(out message);
        }
        #endregion

        #region Private Methods
        private ActionStatus InstExecuteSsisPackage(out string Message)
        {
            ActionStatus status = ActionStatus.Success;
            Message = "";
            try
            {
                GlobalsRegistry.XmlLog.Log("Executing SSIS package: " + GlobalsRegistry.Data.SsisTargetPackageName, LogType.Notify,false,true);

                // This is the same condition the Agent job uses: the 32-bit executable runs only
                // when it is both selected and set.
                if ((GlobalsRegistry.Instance.Executable32Selected) && (GlobalsRegistry.Instance.Executable32 != null))
                {
                    System.Diagnostics.Process proc = new System.Diagnostics.Process();
                    proc.StartInfo.CreateNoWindow = true;
                    proc.StartInfo.ErrorDialog = false;
                    proc.StartInfo.UseShellExecute = false;
                    proc.StartInfo.RedirectStandardOutput = true;
                    proc.StartInfo.FileName = GlobalsRegistry.Instance.Executable32;
                    // Double quotes are stripped from the package name so it cannot close the
                    // quoted argument early. For example, package Load gives /DTS "\File
                    // System\Load".
                    string packageName = GlobalsRegistry.Data.SsisTargetPackageName == null ? null : GlobalsRegistry.Data.SsisTargetPackageName.Replace("\"", "");
                    proc.StartInfo.Arguments = "/DTS \"\\File System\\" + packageName + "\"";

                    if (proc.Start())
                    {
                        // need to read "output", else the map wont be finished
                        string output = proc.StandardOutput.ReadToEnd();

                        // Output is read to the end before waiting, so the child cannot stall on a
                        // full output pipe while this process waits for it to exit.
                        proc.WaitForExit();

                        if (proc.ExitCode == 0)
                        {
                            status = ActionStatus.Success;
                        }
                        else
                        {
                            status = ActionStatus.Error;
                            // On a non-zero exit code, the whole captured output becomes the
                            // returned message.
                            Message = output;
                            GlobalsRegistry.XmlLog.Log(Message, LogType.Error,false,true);
                        }
                    }
                    else
                    {
                        // Start returned false; only a log entry is written and the message stays
                        // empty.
                        status = ActionStatus.Error;
                        GlobalsRegistry.XmlLog.Log("Unspecified Error executing SSIS package", LogType.Error,false,true);
                    }

                    proc.Close();
                }
                else
                {
                    Microsoft.SqlServer.Dts.Runtime.Application application = new Microsoft.SqlServer.Dts.Runtime.Application();

                    // A null package means it could not be loaded. Error is then returned with an
                    // empty message and without the closing log entry.
                    Package package = SsisPackageWrapper.Instance.LoadPackageFromServer(GlobalsRegistry.Data.SsisTargetPackageName);

                    if (package == null)
                    {
                        return ActionStatus.Error;
                    }

                    try
                    {

                    DTSExecResult execResult = package.Execute();

                    // if package execution failed, report the error
                    if (execResult == Microsoft.SqlServer.Dts.Runtime.DTSExecResult.Failure)
                    {
                        status = ActionStatus.Error;
                        if (package.Errors.Count > 0)
                        {
                            // Only the first error is reported, as its code followed by its
                            // description.
                            Message = package.Errors[0].ErrorCode.ToString() + " " + package.Errors[0].Description;
                        }
                        else
                        {
                            Message = "Unspecified Error executing SSIS package";
                        }
                        GlobalsRegistry.XmlLog.Log(Message, LogType.Error,false,true);
                    }
                    else
                    {
                        status = ActionStatus.Success;
                    }
                    }
                    finally
                    {
                        package.Dispose();
                    }
                }
                // A blank notify entry follows either execution path.
                GlobalsRegistry.XmlLog.Log("", LogType.Notify,false,true);
            }
            catch (Exception ex)
            {
                GlobalsRegistry.XmlLog.LogException("Error", ex);
                Message = ex.Message;
                status = ActionStatus.Error;
            }
            return status;
        }

        #endregion
    }
}
