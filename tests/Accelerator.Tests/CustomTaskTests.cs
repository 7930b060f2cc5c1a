/*
 * Tests that custom SSIS tasks and a connection manager keep their settings through save and load,
 * and that the license task hides cubes on a local Analysis Services server. Reload saves a whole
 * package as XML text and loads it into a new Package, so only what a task persists reaches the
 * loaded copy. The quality-check and period-table tests edit their tasks the way the configuration
 * step does. They then check that removed items are gone, added ones are kept, and an object
 * referenced from two places comes back as one shared instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using MELMETIX.SSIS.CustomTasks.BiaLicense;
using MELMETIX.SSIS.CustomTasks.ConnectionDynamicsCRMOnline;
using MELMETIX.SSIS.CustomTasks.PeriodTable;
using MELMETIX.SSIS.CustomTasks.QualityCheck;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.Win32;
using Xunit;

namespace Accelerator.Tests
{
    public class CustomTaskTests
    {
        private static T Reload<T>(Package package) where T : class
        {
            string xml;
            package.SaveToXML(out xml, null);
            XmlDocument doc = new XmlDocument();
            // The text is parsed into a fresh document, so the loaded package shares no object
            // with the saved one.
            doc.LoadXml(xml);
            Package loaded = new Package();
            loaded.LoadFromXML(doc.DocumentElement, null);
            // Returns the first task whose inner object is a T, or null when no task is.
            foreach (Executable executable in loaded.Executables)
            {
                if (executable is TaskHost && ((TaskHost)executable).InnerObject is T)
                {
                    return (T)((TaskHost)executable).InnerObject;
                }
            }
            return null;
        }

        [Fact]
        public void BiaLicenseTaskRoundTripKeepsAreasAndCubes()
        {
            BiaLicenseTask task = new BiaLicenseTask();
            task.LicenseData.ProductId = "bia";
            BiaLicenseArea area = new BiaLicenseArea();
            area.LicenseId = "finance";
            area.Cubes.Add("Finance");
            area.Cubes.Add("Budget");
            task.LicenseData.Areas.Add(area);

            XmlDocument doc = new XmlDocument();
            // The task writes itself into doc. The copy is parsed from doc's text, so loading
            // starts from plain XML only.
            task.SaveToXML(doc, null);
            XmlDocument copy = new XmlDocument();
            copy.LoadXml(doc.OuterXml);
            BiaLicenseTask loaded = new BiaLicenseTask();
            loaded.LoadFromXML(copy.DocumentElement, null);

            Assert.Equal("bia", loaded.LicenseData.ProductId);
            BiaLicenseArea loadedArea = Assert.Single(loaded.LicenseData.Areas);
            Assert.Equal("finance", loadedArea.LicenseId);
            // The cube names come back in the order they were added.
            Assert.Equal(new[] { "Finance", "Budget" }, loadedArea.Cubes);
        }

        /// <summary>
        /// Collects the error descriptions so the test can require that there are none; information
        /// events are ignored.
        /// </summary>
        private class RecordedEvents : IDTSComponentEvents
        {
            public List<string> Errors = new List<string>();

            public void FireError(int errorCode, string subComponent, string description, string helpFile, int helpContext)
            {
                Errors.Add(description);
            }

            public void FireInformation(int informationCode, string subComponent, string description, string helpFile, int helpContext, ref bool fireAgain)
            {
            }
        }

        [Fact]
        public void BiaLicenseTaskHidesTheCubesOfUnlicensedAreas()
        {
            string folder = Path.Combine(Path.GetTempPath(), "bialicense-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "127.0.0.1"));
            string serviceKey = @"System\CurrentControlSet\Services\ANTServer";
            // If HKLM\System does not exist yet, the whole System key gets created, so that is
            // what is removed afterwards. Otherwise only the service key is removed.
            string createdKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("System") == null ? "System" : serviceKey;
            try
            {
                Environment.SetEnvironmentVariable("AnalysisServicesStore", folder);
                Microsoft.AnalysisServices.Server server = new Microsoft.AnalysisServices.Server();
                server.Connect("Data Source=127.0.0.1");
                // Creates the database BIA with the cubes Sales and Budget that the areas below
                // refer to.
                server.Execute("<Create xmlns=\"http://schemas.microsoft.com/analysisservices/2003/engine\"><ObjectDefinition><Database>" +
                    "<ID>BIA</ID><Name>BIA</Name><Cubes><Cube><ID>Sales</ID><Name>Sales</Name></Cube>" +
                    "<Cube><ID>Budget</ID><Name>Budget</Name></Cube></Cubes></Database></ObjectDefinition></Create>");
                server.Disconnect();
                // The server executable's folder holds License.xml; its file version (1.0) keeps that folder.
                string exe = Path.Combine(folder, "ANTServer.exe");
                // The task's own assembly file is copied under the executable name that the
                // service key points at.
                File.Copy(typeof(BiaLicenseTask).Assembly.Location, exe);
                File.WriteAllText(Path.Combine(folder, "License.xml"), "<license><signed-block><options><group name=\"bianav\">" +
                    "<option name=\"BUDGET\" value=\"false\" /></group></options></signed-block></license>");
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(serviceKey))
                {
                    // ImagePath is wrapped in quotes so that a path containing spaces stays one
                    // path.
                    key.SetValue("ImagePath", "\"" + exe + "\"");
                }
                BiaLicenseTask task = new BiaLicenseTask();
                task.LicenseData.ConnectionString = "Data Source=127.0.0.1";
                task.LicenseData.Database = "BIA";
                task.LicenseData.ProductId = "bianav";
                // Adds the areas SALES and BUDGET, each with the cube of its own name. The license
                // group bianav lists only BUDGET, with the value false.
                foreach (string name in new[] { "Sales", "Budget" })
                {
                    BiaLicenseArea area = new BiaLicenseArea();
                    area.LicenseId = name.ToUpperInvariant();
                    area.Cubes.Add(name);
                    task.LicenseData.Areas.Add(area);
                }
                RecordedEvents events = new RecordedEvents();

                Assert.Equal(DTSExecResult.Success, task.Execute(null, null, events, null, null));

                Assert.Empty(events.Errors);
                server = new Microsoft.AnalysisServices.Server();
                server.Connect("Data Source=127.0.0.1");
                // Both cubes must end up hidden: Budget's option is false, and SALES has no option
                // in the group at all.
                Assert.False(server.Databases["BIA"].Cubes["Sales"].Visible);
                Assert.False(server.Databases["BIA"].Cubes["Budget"].Visible);
                server.Disconnect();
            }
            finally
            {
                // The false argument makes the delete not throw when the key is already gone.
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(createdKey, false);
                Environment.SetEnvironmentVariable("AnalysisServicesStore", null);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void QualityCheckEditSurvivesPackageSaveAndLoad()
        {
            Package package = new Package();
            // The task is added by its assembly-qualified type name and reached through its
            // TaskHost.
            TaskHost host = (TaskHost)package.Executables.Add(typeof(QualityCheckTask).AssemblyQualifiedName);
            QualityCheckTask task = (QualityCheckTask)host.InnerObject;
            QualityCheckTable dropped = new QualityCheckTable();
            dropped.Name = "Missing";
            task.Data.Tables.Add(dropped);

            // As ConfigureSsisPackageAction: drop a table, share one value between update columns.
            task.Data.Tables.Remove(dropped);
            // A single value object is shared by both update columns and is also listed in
            // Data.Values.
            QualityCheckValue value = new QualityCheckValue();
            value.Name = "ExtensionDimensionValue";
            value.NumericValue = -1;
            value.LongValue = "n/a";
            value.DateValue = new DateTime(1990, 1, 1);
            QualityCheckTable table = new QualityCheckTable();
            table.Name = "Item";
            table.KeyColumns.Add("No_");
            foreach (string name in new[] { "Group", "Vendor" })
            {
                QualityCheckUpdateColumn column = new QualityCheckUpdateColumn();
                column.Name = name;
                column.Value = value;
                column.ValueType = QualityCheckValueType.Text;
                table.UpdateColumns.Add(column);
            }
            QualityCheckRelationTable relation = new QualityCheckRelationTable();
            relation.Name = "Sales";
            QualityCheckRelationKeyPair pair = new QualityCheckRelationKeyPair();
            pair.FromColumn = "No_";
            pair.ToColumn = "Item No_";
            relation.KeyPairs.Add(pair);
            table.Relations.Add(relation);
            task.Data.Tables.Add(table);
            task.Data.Values.Add(value);

            // After the reload the dropped table must be gone. Both update columns must point at
            // the one loaded value, so the sharing survives serialization.
            QualityCheckTask loaded = Reload<QualityCheckTask>(package);

            QualityCheckTable loadedTable = Assert.Single(loaded.Data.Tables);
            Assert.Equal("Item", loadedTable.Name);
            Assert.Equal(new[] { "No_" }, loadedTable.KeyColumns);
            QualityCheckValue loadedValue = Assert.Single(loaded.Data.Values);
            // NumericValue is a decimal, hence -1m.
            Assert.Equal(-1m, loadedValue.NumericValue);
            Assert.Equal(new DateTime(1990, 1, 1), loadedValue.DateValue);
            Assert.Equal(2, loadedTable.UpdateColumns.Count);
            Assert.Same(loadedValue, loadedTable.UpdateColumns[0].Value);
            Assert.Same(loadedValue, loadedTable.UpdateColumns[1].Value);
            Assert.Equal(QualityCheckValueType.Text, loadedTable.UpdateColumns[1].ValueType);
            Assert.Equal("Item No_", Assert.Single(Assert.Single(loadedTable.Relations).KeyPairs).ToColumn);
        }

        [Fact]
        public void PeriodTableEditSurvivesPackageSaveAndLoad()
        {
            Package package = new Package();
            TaskHost host = (TaskHost)package.Executables.Add(typeof(PeriodTableTask).AssemblyQualifiedName);
            PeriodTableTask task = (PeriodTableTask)host.InnerObject;
            PeriodTableOutputColumn date = new PeriodTableOutputColumn();
            date.Name = "Date";
            PeriodTableOutputColumn month = new PeriodTableOutputColumn();
            month.Name = "MonthName";
            task.PeriodData.OutputColumns.Add(date);
            task.PeriodData.OutputColumns.Add(month);
            // DateColumn refers to an object already in OutputColumns, not to a copy of it.
            task.PeriodData.DateColumn = date;
            task.PeriodData.SpanDates = true;
            task.PeriodData.SpanToMode = PeriodTableSpanMode.Months;
            PeriodTableInputColumn missing = new PeriodTableInputColumn();
            missing.Table = "Missing";
            missing.Name = "Posting Date";
            task.PeriodData.InputColumns.Add(missing);

            // As ConfigureSsisPackageAction: prune and extend input columns, set names, formats, span.
            task.PeriodData.InputColumns.Remove(missing);
            // The removed Missing column is replaced by the Order Date column of Sales.
            PeriodTableInputColumn added = new PeriodTableInputColumn();
            added.Table = "Sales";
            added.Name = "Order Date";
            task.PeriodData.InputColumns.Add(added);
            // With the language Custom, only January and Sunday are named here; the other day and
            // month names stay unset.
            task.PeriodData.Language = "Custom";
            task.January = "Januar";
            task.Sunday = "Sonntag";
            month.Format = "MMMM yyyy";
            task.PeriodData.SpanFromDate = new DateTime(2000, 1, 1);
            task.PeriodData.SpanToMonths = 24;

            PeriodTableTask loaded = Reload<PeriodTableTask>(package);

            PeriodTableInputColumn loadedInput = Assert.Single(loaded.PeriodData.InputColumns);
            Assert.Equal("Sales", loadedInput.Table);
            Assert.Equal("Order Date", loadedInput.Name);
            Assert.Equal("Custom", loaded.PeriodData.Language);
            Assert.Equal("Januar", loaded.January);
            Assert.Equal("Sonntag", loaded.Sunday);
            // An unset month name loads back as null, not as empty text.
            Assert.Null(loaded.February);
            Assert.Equal("MMMM yyyy", loaded.PeriodData.OutputColumns[1].Format);
            // The date-column reference must come back as the first loaded output column itself.
            Assert.Same(loaded.PeriodData.OutputColumns[0], loaded.PeriodData.DateColumn);
            Assert.True(loaded.PeriodData.SpanDates);
            Assert.Equal(PeriodTableSpanMode.Months, loaded.PeriodData.SpanToMode);
            Assert.Equal(new DateTime(2000, 1, 1), loaded.PeriodData.SpanFromDate);
            Assert.Equal(24, loaded.PeriodData.SpanToMonths);
        }

        [Fact]
        public void CrmPasswordIsNotSavedInPlainText()
        {
            Package package = new Package();
            // The connection manager is created by its creation name, and its inner object is cast
            // to CRMConnect.
            ConnectionManager connection = package.Connections.Add("MELMETIX - Dynamics CRM Online");
            CRMConnect crm = (CRMConnect)connection.InnerObject;
            crm.UserName = "reader";
            crm.SetEncryptedPassword("Secret-Pa55");

            string xml;
            package.SaveToXML(out xml, null);

            Assert.Contains("reader", xml);
            // The saved package text must contain the user name but not the password, while
            // EncryptedPassword is filled.
            Assert.DoesNotContain("Secret-Pa55", xml);
            Assert.False(string.IsNullOrEmpty(crm.EncryptedPassword));
        }
    }
}
