/*
 * Installs the custom SSIS task packages with Windows Installer and restarts the Integration
 * Services service, but only when the platform name is "SqlServer". In that case the base task
 * package is always installed, and one extra package is added for each of the CRMOnline, Google,
 * D365FOCloud and D365BCCloud database platforms. InstallMSI removes a copy found in the Default
 * state, finds the SSIS folder through the registry key for the configured SQL Server version and
 * installs there, reporting failures through its ref status and message. Exceptions from any step
 * become an Error status with the exception's message.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.ServiceProcess;

using Microsoft.Win32;

using MELMETIX.Corelib;

using Accelerator.Core.Datawarehouse;
using Accelerator.Registry;

namespace Accelerator.Core.InstallationActions
{
    public class InstallCustomSSIS : IInstallAction
    {
        #region protected Classes


        /// <summary>
        /// Numeric install states matching Windows Installer's values; the code compares query
        /// results against Default and passes Absent when removing a product.
        /// </summary>
        protected enum InstallState
        {
            NotUsed = -7,
            BadConfig = -6,
            Incomplete = -5,
            SourceAbsent = -4,
            MoreData = -3,
            InvalidArg = -2,
            Unknown = -1,
            Broken = 0,
            Advertised = 1,
            Removed = 1,
            Absent = 2,
            Local = 3,
            Source = 4,
            Default = 5,
        }
        #endregion
        #region DLL module imports


        /// <summary>
        /// Returns the product's install state as an unsigned number, which the code compares with
        /// the InstallState values.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        private static extern uint MsiQueryProductState(string product);

        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        private static extern int MsiSetInternalUI(int uiLevel, ref IntPtr window);

        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        private static extern uint MsiConfigureProduct(string product, int installLevel, int state);

        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        private static extern uint MsiInstallProduct( string product, string commandLine );
        #endregion

        #region IInstallAction Members

        public ActionStatus Execute(out string message)
        {
            return InstCustomSsisTasks(out message);
        }

        #endregion

        private ActionStatus InstCustomSsisTasks(out string Message)
        {
            ActionStatus result = ActionStatus.Success;
            Message = "";
            try
            {
                if (AcceleratorRegistry.Instance.PlatformName == "SqlServer")
                {
                    // InstallMSI writes result and Message only on failure, so the later installs
                    // still run after an error, and the message from the last failing package is
                    // the one that remains.
                    InstallMSI(ref Message, ref result, "CustomSSISTasks.msi", "{77E89832-73D9-4653-9096-DDB7AC005C24}");

                    if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.CRMOnline)
                    {
                        InstallMSI(ref Message, ref result, "CustomCRMConnect.msi", "{70666872-FFEA-42B4-A40B-826ECB47B591}");
                    }

                    if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.Google)
                    {
                        InstallMSI(ref Message, ref result, "CustomGoogleConnect.msi", "{F712347B-59D2-4994-BB76-52DB2CCF4381}");
                    }

                    if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.D365FOCloud)
                    {
                        InstallMSI(ref Message, ref result, "CustomSSISTasksD365FO.msi", "{E6E69D79-A510-4838-BCD6-ED5C9693598C}");
                    }
             
                    if (PlatformRegistry.Instance.DatabasePlatform == ErpDatabasePlatform.D365BCCloud)
                    {
                        InstallMSI(ref Message, ref result, "CustomSSISTasksD365BC.msi", "{61CA8BB3-4B89-459D-90DC-74BC808BE024}");
                    }

                    // Runs even when an install has failed, so the service is restarted whenever
                    // this branch is reached without an exception.
                    RestartIntegrationServices();
                }
            }
            catch (Exception e)
            {
                Message = e.Message;
                result = ActionStatus.Error;
            }

            return result;
        }

        /// <summary>
        /// Installs one MSI from the Common folder beside the executable, identified by productCode
        /// for state checks. It leaves result and Message untouched on success. It sets them to
        /// Error with a message when the SSIS registry entry cannot be opened or when the product
        /// is not in the Default state after the install.
        /// </summary>
        private static void InstallMSI(ref string Message, ref ActionStatus result, string msiFileName, string productCode)
        {
            string productFullCode = Path.Combine(GlobalsRegistry.Instance.GetExePath(), "Common\\" + msiFileName);
            IntPtr x = IntPtr.Zero;
            // A copy already reported in the Default state is configured to Absent first, so the
            // new package is installed in its place.
            if (MsiQueryProductState(productCode) == (uint)InstallState.Default)
            {
                MsiSetInternalUI(2, ref x);
                uint res = MsiConfigureProduct(productCode, 0, (int)InstallState.Absent);
            }
            x = IntPtr.Zero;
            MsiSetInternalUI(2, ref x);

            // Installing the base task package also removes a second product when that product is
            // in the Default state.
            if (productCode == "{77E89832-73D9-4653-9096-DDB7AC005C24}")
            {
                x = IntPtr.Zero;
                if (MsiQueryProductState("{40ABB36D-4478-4851-992A-ED944A2C647B}") == (uint)InstallState.Default)
                {
                    MsiSetInternalUI(2, ref x);
                    uint res = MsiConfigureProduct("{40ABB36D-4478-4851-992A-ED944A2C647B}", 0, (int)InstallState.Absent);
                }

                x = IntPtr.Zero;
                MsiSetInternalUI(2, ref x);
            }

            RegistryKey regKey = null;
            // In x86 mode on a 64-bit system, the 64-bit registry view is opened explicitly rather
            // than the view the process would get by default; otherwise LocalMachine is used as
            // given.
            if (GlobalsRegistry.Instance.x86Mode && Environment.Is64BitOperatingSystem)
            {
                regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            }
            else
            {
                regKey = Microsoft.Win32.Registry.LocalMachine;
            }

            if (regKey != null)
            {
                // The version picks the setup key: for example, SqlServer2016 gives the path with
                // 130, and any version not listed keeps the path with 90.
                string key = @"Microsoft\Microsoft SQL Server\90\DTS\Setup";


                if(AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2008)
                {
                    key = @"Microsoft\Microsoft SQL Server\100\DTS\Setup";
                }
                else if(AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2012)
                {
                    key = @"Microsoft\Microsoft SQL Server\110\DTS\Setup";
                }
                else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2014)
                {
                    key = @"Microsoft\Microsoft SQL Server\120\DTS\Setup";
                }
                else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2016)
                {
                    key = @"Microsoft\Microsoft SQL Server\130\DTS\Setup";
                }
                else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2017)
                {
                    key = @"Microsoft\Microsoft SQL Server\140\DTS\Setup";
                }
                else if (AcceleratorRegistry.Instance.PlatformVersion == SqlServerVersion.SqlServer2019)
                {
                    key = @"Microsoft\Microsoft SQL Server\150\DTS\Setup";
                }

                // A null result means no SSIS instance was found, and the install ends with an
                // Error.
                RegistryKey regKey2 = GlobalsRegistry.OpenSoftwareSubkey(regKey, key, false, "SQLPath");
                if (regKey2 != null)
                {

                    object sqlPathValue = regKey2.GetValue("SQLPath");
                    regKey2.Close();
                    string ssisPath = (string)sqlPathValue;
                    // When a SQLPath value exists, the package installs into that folder through
                    // TARGETDIR and the folder is stored as the SSIS package folder; without one,
                    // the install runs with an empty command line.
                    if (ssisPath != null)
                    {
                        GlobalsRegistry.Instance.SSISPackageFolder = ssisPath;
                        MsiInstallProduct(productFullCode, "TARGETDIR=\"" + ssisPath + "\"");
                    }
                    else
                    {
                        MsiInstallProduct(productFullCode, "");
                    }
                    // Success is judged by querying the product state again after the install.
                    if (MsiQueryProductState(productCode) != (uint)InstallState.Default)
                    {
                        result = ActionStatus.Error;
                        Message = "Could not install Custom tasks. Installation of " + msiFileName + " failed";
                        return;
                    }
                }
                else
                {
                    result = ActionStatus.Error;
                    Message = "Could not install Custom tasks. Could not locate SSIS instance"; return;
                }

            }
            else
            {
                result = ActionStatus.Error;
                Message = "Could not install Custom tasks. Could not locate SSIS instance";
            }
        }

        /// <summary>
        /// Restarts the Integration Services service named MsDtsServer plus the version number, for
        /// example MsDtsServer130 for SqlServer2016, or plain MsDtsServer for a version not listed.
        /// The service is stopped, waited on for up to 60 seconds and started again; when no
        /// service has that name, nothing happens.
        /// </summary>
        private void RestartIntegrationServices()
        {
            string serviceName = "MsDtsServer";
            string versionNumber = "";
            int dbVersion = AcceleratorRegistry.Instance.PlatformVersion;
            switch (dbVersion)
            {
                case SqlServerVersion.SqlServer2008:
                    versionNumber = "100";
                    break;
                case SqlServerVersion.SqlServer2012:
                    versionNumber = "110";
                    break;
                case SqlServerVersion.SqlServer2014:
                    versionNumber = "120";
                    break;
                case SqlServerVersion.SqlServer2016:
                    versionNumber = "130";
                    break;
                case SqlServerVersion.SqlServer2017:
                    versionNumber = "140";
                    break;
                case SqlServerVersion.SqlServer2019:
                    versionNumber = "150";
                    break;
                default:
                    versionNumber = "";
                    break;
            }

            serviceName += versionNumber;

            // Any failure, including the 60-second wait running out, is caught and ignored, so the
            // restart never changes the action's status.
            try
            {
                ServiceController[] services = ServiceController.GetServices();

                foreach (ServiceController sc in services)
                {
                    if (sc.ServiceName == serviceName)
                    {
                        sc.Stop();
                        sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(60));
                        sc.Start();
                        break;
                    }
                }

                return;
            }
            catch (Exception)
            {
                
            }
        }
    }
}
