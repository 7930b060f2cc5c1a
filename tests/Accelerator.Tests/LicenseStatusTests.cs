using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using Accelerator.MELMETIX_Settings;
using Accelerator.Registry;
using Accelerator.Utilities;
using MELMETIX.Corelib;
using Microsoft.Win32;
using Xunit;

namespace Accelerator.Tests
{
    /// <summary>Job 9: the licence status read from License.xml of a suite 21 server installed in a temp folder.</summary>
    public class LicenseStatusTests : IDisposable
    {
        private const string ServiceKey = @"System\CurrentControlSet\Services\ANTServer";
        private readonly DirectoryInfo server;
        /// <summary>
        /// Read when the instance is built, before the constructor changes these globals, so
        /// Dispose can put them back.
        /// </summary>
        private readonly string platformName = AcceleratorRegistry.Instance.PlatformName;
        private readonly string productId = GlobalsRegistry.Instance.BusinessAreasProductId;
        private readonly string fileVersion = GlobalsRegistry.Instance.AntserverFileVersion;
        private readonly string licenseKey = GlobalsRegistry.LicenseKey;

        public LicenseStatusTests()
        {
            server = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "LicenseStatusTests-" + Guid.NewGuid().ToString("N")));
            // The server's Antserver.exe carries the suite version in its file version.
            AssemblyBuilder exe = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("Antserver"), AssemblyBuilderAccess.Save, server.FullName);
            exe.SetCustomAttribute(new CustomAttributeBuilder(typeof(AssemblyFileVersionAttribute).GetConstructor(new[] { typeof(string) }), new object[] { "21.0.0.0" }));
            exe.DefineDynamicModule("Antserver", "Antserver.exe");
            // The version resource carries the file version attribute into the saved file, where
            // it can be read as the file version of Antserver.exe.
            exe.DefineVersionInfoResource();
            exe.Save("Antserver.exe");
            File.WriteAllText(Path.Combine(server.FullName, "LocalSettings.xml"), "<localsettings/>");
            using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(ServiceKey))
            {
                key.SetValue("ImagePath", Path.Combine(server.FullName, "Antserver.exe"));
            }
            MELMETIXSuiteSettings.Instance.Initialize();
            // As the requirement check of the suite server and the product choice leave them.
            GlobalsRegistry.Instance.AntserverFileVersion = MELMETIXSuiteSettings.Instance.MELMETIXMajorVersion.ToString();
            GlobalsRegistry.Instance.BusinessAreasProductId = "bianav";
            AcceleratorRegistry.Instance.PlatformName = "SqlServer";
            // Each test starts with no licence key, so a key found afterwards comes from the
            // licence just evaluated.
            GlobalsRegistry.LicenseKey = null;
        }

        public void Dispose()
        {
            AcceleratorRegistry.Instance.PlatformName = platformName;
            GlobalsRegistry.Instance.BusinessAreasProductId = productId;
            GlobalsRegistry.Instance.AntserverFileVersion = fileVersion;
            GlobalsRegistry.LicenseKey = licenseKey;
            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(ServiceKey, false);
            server.Delete(true);
        }

        [Fact]
        public void ExpiredLicenceIsExpired()
        {
            string message;

            // A past expiry date gives Expired with its long date form in the message, and stores
            // no key.
            Assert.Equal(LicenseStatus.Expired, Status("bianav", "", "2021", "2020-01-01", out message));
            Assert.Equal("The licence expired on " + new DateTime(2020, 1, 1).ToLongDateString() + ".", message);
            Assert.Null(GlobalsRegistry.LicenseKey);
        }

        [Fact]
        public void LicenceForAnotherProductIsInvalid()
        {
            string message;

            // The group names another product than the bianav id set in the constructor.
            Assert.Equal(LicenseStatus.Invalid, Status("biaax", "", "2021", "3000-01-01", out message));
            Assert.Equal("The licence is not valid.", message);
            Assert.Null(GlobalsRegistry.LicenseKey);
        }

        [Fact]
        public void InMemoryPlatformNeedsTheInMemoryOption()
        {
            string message;
            AcceleratorRegistry.Instance.PlatformName = "InMemory";

            Assert.Equal(LicenseStatus.Invalid, Status("bianav", "", "2021", "3000-01-01", out message));
            // With the option the licence gets past this rule to its expiry date.
            Assert.Equal(LicenseStatus.Expired, Status("bianav", "<option name=\"INMEMORY\"/>", "2021", "2020-01-01", out message));
        }

        [Fact]
        public void LicenceForAnOlderSuiteIsInvalid()
        {
            string message;

            // An older version is refused even with an expiry far in the future, as is the newer
            // unknown version in the next test.
            Assert.Equal(LicenseStatus.Invalid, Status("bianav", "", "2019", "3000-01-01", out message));
            Assert.Null(GlobalsRegistry.LicenseKey);
        }

        [Fact]
        public void LicenceOfAnUnknownVersionIsInvalid()
        {
            string message;

            Assert.Equal(LicenseStatus.Invalid, Status("bianav", "", "2022", "3000-01-01", out message));
        }

        /// <summary>Writes License.xml in the suite 21 form and evaluates it.</summary>
        private LicenseStatus Status(string group, string option, string version, string expirationDate, out string message)
        {
            // Overwrites License.xml on each call, so one test can evaluate several licences in
            // turn; the option text goes inside the options element next to the group.
            File.WriteAllText(Path.Combine(server.FullName, "License.xml"),
                "<license><licenseversion number=\"3\"><signed-block><serialnumber>0123-4567</serialnumber><version>" + version
                + "</version><expirationdate>" + expirationDate + "</expirationdate><options><group name=\"" + group + "\"/>" + option
                + "</options></signed-block></licenseversion></license>");
            return BIALicenseManager.Instance.UpdateLicenseStatus(out message);
        }
    }
}
