using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Accelerator;
using Accelerator.MELMETIX_Settings;
using Accelerator.Pages.UIForms;
using Microsoft.Win32;
using Xunit;

namespace Accelerator.Tests
{
    /// <summary>The loopback stand-in web service on 127.0.0.1, with the four service URL settings pointed at it.</summary>
    public class StandInWebService : IDisposable
    {
        private readonly WebServicesStandIn.SoapServer server;

        public StandInWebService()
        {
            // The "N" format gives 32 hex digits without hyphens, so each fixture gets its own
            // folder and runs do not share files.
            DataFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "WebServiceTests-" + Guid.NewGuid().ToString("N")));
            // Port 0 lets the OS choose a free port. The probe is stopped before the server binds
            // that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new WebServicesStandIn.SoapServer(port, DataFolder);
            server.Start();

            // Application settings of Accelerator.exe (Properties.Settings is internal to it).
            ApplicationSettingsBase settings = (ApplicationSettingsBase)typeof(MainForm).Assembly
                .GetType("Accelerator.Properties.Settings").GetProperty("Default").GetValue(null, null);
            // Only the in-memory Default instance is changed and Save is never called, so each URL
            // is the server's Prefix plus the service path for this process alone.
            settings["Accelerator_BIASupport_BIASupport"] = server.Prefix + "webservice/bia/BIASupport.asmx";
            settings["Accelerator_InteractiveService_BIAInteractiveService"] = server.Prefix + "webservice/BIA/BIAInteractiveService.asmx";
            settings["Accelerator_targitlicense_License"] = server.Prefix + "webservice/license.asmx";
            settings["Accelerator_melmetix_com_bia_upgrade_update"] = server.Prefix + "webservice/bia/update.asmx";
        }

        public DirectoryInfo DataFolder { get; private set; }

        public void Dispose()
        {
            // The server is stopped before its folder is deleted, so nothing is still writing into
            // the folder when it goes.
            server.Dispose();
            DataFolder.Delete(true);
        }
    }

    public class WebServiceTests : IClassFixture<StandInWebService>
    {
        private readonly StandInWebService service;

        public WebServiceTests(StandInWebService service)
        {
            this.service = service;
        }

        [Fact]
        public void LanguagePageSeesNewerVersion()
        {
            Version current = new Version(GlobalsRegistry.VersionText);
            WriteNewestVersion(new Version(current.Major, current.Minor, 0, current.Revision + 1));

            Assert.Equal("newversion", ValidateLanguagePage());
            Assert.Equal(current.Major + "." + current.Minor + ".0." + (current.Revision + 1), GlobalsRegistry.UpgradeVersion);
        }

        /// <summary>The service has no online documentation for this build, so the menu's Documentation item opens the documentation page.</summary>
        [Fact]
        public void DocumentationItemLeadsToTheDocumentationPageWithoutOnlineLink()
        {
            string page = null;
            RunClosingMessageBoxes(() =>
            {
                using (MainForm form = new MainForm())
                {
                    // MainForm is built on the thread that RunClosingMessageBoxes starts, so boxes
                    // raised while leaving the menu get closed.
                    PageGraphTests.GotoPage(form, "MenuPage");
                    form.Controls.OfType<MenuItemDocumentation>().Single().Execute(null, EventArgs.Empty);
                    page = form.Pages.CurrentPage.ToString();
                }
            });

            Assert.Equal("Accelerator.Pages.DocumentationPage", page);
        }

        /// <summary>Program's last-resort handler sends the error to the support service, which records it.</summary>
        [Fact]
        public void UnhandledExceptionIsReportedToSupport()
        {
            // The handler is private and static, so it is found by name through reflection, and
            // the name must match Program's method.
            MethodInfo handler = typeof(MainForm).Assembly.GetType("Accelerator.Program")
                .GetMethod("CurrentDomain_UnhandledException", BindingFlags.NonPublic | BindingFlags.Static);
            Exception failure = new InvalidOperationException("wizard failed on purpose");

            // As in the program, the handler runs inside a window's message loop, which its Application.Exit ends. Outside
            // a loop, mono posts that quit to the queue of the thread that first used WinForms, where it would end the
            // next dialog opened there.
            RunClosingMessageBoxes(() =>
            {
                using (Form window = new Form())
                {
                    // Invoking from Shown means the window's message loop is already running. The
                    // sender is null and IsTerminating is false.
                    window.Shown += (sender, e) => handler.Invoke(null, new object[] { null, new UnhandledExceptionEventArgs(failure, false) });
                    Application.Run(window);
                }
            });

            // Assert.Single needs exactly one LogCompletion record. Because the fixture is shared,
            // a second report from another test in this class would fail this check.
            string[] records = Directory.GetFiles(Path.Combine(service.DataFolder.FullName, "support"), "*-LogCompletion.xml");
            string record = File.ReadAllText(Assert.Single(records));
            Assert.Contains("Preinstall unhandled exception", record);
            Assert.Contains("wizard failed on purpose", record);
        }

        /// <summary>Downloading a licence by key: the service refuses and the form shows the refusal.</summary>
        [Fact]
        public void LicenseKeyDownloadShowsRefusal()
        {
            // The dialog opens only where the suite's server is installed: its folder holds License.xml, here an expired one.
            string server = Directory.CreateDirectory(Path.Combine(service.DataFolder.FullName, "Server")).FullName;
            // Creating this key under HKLM needs write access to the local machine hive.
            const string serviceKey = @"System\CurrentControlSet\Services\ANTServer";
            // The Accelerator assembly is copied under the name Antserver.exe, which is the path
            // the ImagePath value points to.
            File.Copy(typeof(MainForm).Assembly.Location, Path.Combine(server, "Antserver.exe"));
            File.WriteAllText(Path.Combine(server, "LocalSettings.xml"), "<localsettings/>");
            // The expiration date is in the past, and the group carries the product id that
            // GlobalsRegistry reports.
            File.WriteAllText(Path.Combine(server, "License.xml"), "<license><signed-block><version>2019</version><expirationdate>2020-01-01</expirationdate>"
                + "<options><group name=\"" + GlobalsRegistry.Instance.BusinessAreasProductId + "\"/><option name=\"INMEMORY\"/></options></signed-block></license>");
            List<string> shown;
            try
            {
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(serviceKey))
                {
                    key.SetValue("ImagePath", Path.Combine(server, "Antserver.exe"));
                }
                // This runs after the key and files exist so that the suite settings see the
                // installed server.
                MELMETIXSuiteSettings.Instance.Initialize();

                shown = RunClosingMessageBoxes(() =>
                {
                    using (KeyLicenseForm form = new KeyLicenseForm())
                    {
                        form.ApplyKey("0123456789abcdef0123456789abcdef");
                    }
                });
            }
            finally
            {
                // The key is removed even when the dialog fails. Passing false skips the exception
                // if the key is already gone.
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(serviceKey, false);
            }

            Assert.Contains(shown, text => text.Contains("No licence is issued by this service."));
        }

        private class KeyLicenseForm : LicenseManagerForm
        {
            /// <summary>
            /// Find with true searches nested controls. Indexing [0] throws if the control is
            /// missing. ApplyClick is reached through this subclass of LicenseManagerForm.
            /// </summary>
            public void ApplyKey(string key)
            {
                ((RadioButton)Controls.Find("rbnKey", true)[0]).Checked = true;
                Controls.Find("txtKey", true)[0].Text = key;
                ApplyClick(this, EventArgs.Empty);
            }
        }

        private void WriteNewestVersion(Version version)
        {
            File.WriteAllText(Path.Combine(service.DataFolder.FullName, "newversion.xml"),
                "<update major=\"" + version.Major + "\" minor=\"" + version.Minor + "\" build=\"" + version.Revision
                + "\" folder=\"Upgrade\" cabfile=\"http://127.0.0.1/upgrade.cab\"/>");
        }

        /// <summary>Validates the language page of a new main window; returns the condition it leaves by.</summary>
        private static string ValidateLanguagePage()
        {
            using (MainForm form = new MainForm())
            {
                // The page comes from the form's page graph, and only Validate is called on it;
                // the form is never shown.
                AcceleratorWizardPage page = form.graphLoader.FindPage("Accelerator.Pages.LanguagePage");
                Assert.True(page.Validate());
                // For a newer version on the server this is "newversion", which the first test
                // expects.
                return page.Condition;
            }
        }

        /// <summary>
        /// Runs the action on its own thread; each message box it opens is read and closed, or answered with the
        /// button named answer when one is given.
        /// </summary>
        internal static List<string> RunClosingMessageBoxes(Action action, string answer = null)
        {
            List<string> shown = new List<string>();
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                // A WinForms timer ticks only while this thread pumps messages, for instance
                // inside a modal box or Application.Run. That is why it can close boxes the action
                // is blocked on.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                timer.Interval = 100;
                timer.Tick += (sender, e) =>
                {
                    // ToList takes a copy because closing a box changes OpenForms while it is
                    // being enumerated.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        // Mono's message box keeps its text in a private field.
                        FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                        // If the private field is absent, the box caption is recorded instead of
                        // its message.
                        shown.Add(text == null ? box.Text : (string)text.GetValue(box));
                        // Removing "&" lets "&Yes" match an answer of "Yes". With answer null no
                        // button matches, so the box is simply closed.
                        Button button = box.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == answer);
                        if (button != null)
                        {
                            button.PerformClick();
                        }
                        else
                        {
                            box.Close();
                        }
                    }
                };
                timer.Start();
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // The exception is kept so that the calling thread can fail the test with it
                    // through Assert.Null.
                    error = ex;
                }
                timer.Stop();
            });
            // WinForms windows and dialogs need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // After 60 seconds the test fails and the thread is left running.
            Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "the action did not end");
            Assert.Null(error);
            return shown;
        }
    }
}
