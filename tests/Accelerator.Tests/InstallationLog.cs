using System.IO;
using Accelerator.MELMETIX_Settings;
using Accelerator.Registry;
using Accelerator.Utilities;
using Microsoft.Win32;

namespace Accelerator.Tests
{
    /// <summary>
    /// The suite's server in a folder, as its service entry names it, and the log that the installation page starts
    /// beside it before its steps.
    /// </summary>
    internal static class InstallationLog
    {
        private const string ServiceKey = @"System\CurrentControlSet\Services\ANTServer";

        private class NoNotification : INotifyLog
        {
            public void Notify(string text)
            {
            }
        }

        /// <summary>
        /// Starts the log with the suite's server in root\Server. The log's SQL Server facts need a SQL client that
        /// does not run under mono, so it starts as on the in-memory platform, which logs none.
        /// </summary>
        internal static void Start(string root)
        {
            string server = Directory.CreateDirectory(Path.Combine(root, "Server")).FullName;
            File.Copy(typeof(XmlLog).Assembly.Location, Path.Combine(server, "Antserver.exe"));
            File.WriteAllText(Path.Combine(server, "LocalSettings.xml"), "<localsettings/>");
            using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(ServiceKey))
            {
                key.SetValue("ImagePath", Path.Combine(server, "Antserver.exe"));
            }
            MELMETIXSuiteSettings.Instance.Initialize();
            string platform = AcceleratorRegistry.Instance.PlatformName;
            AcceleratorRegistry.Instance.PlatformName = "InMemory";
            new XmlLog(new NoNotification());
            AcceleratorRegistry.Instance.PlatformName = platform;
        }

        /// <summary>Closes the log and removes the suite's server and root.</summary>
        internal static void Stop(string root)
        {
            GlobalsRegistry.XmlLog = null;
            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(ServiceKey, false);
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
        }
    }
}
