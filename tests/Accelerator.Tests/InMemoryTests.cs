using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Accelerator.Core.Datawarehouse;
using Accelerator.Core.DSVModel;
using Accelerator.Core.ExtensionModel;
using Accelerator.Core.InstallationActions;
using Accelerator.Core.TransferModels;
using Accelerator.Core.XMLAModel;
using Accelerator.MELMETIX_Settings;
using Accelerator.Registry;
using Accelerator.Utilities;
using MELMETIX.CubeDocumentation;
using Microsoft.Win32;
using Xunit;

namespace Accelerator.Tests
{
    /// <summary>
    /// The in-memory platform built from the shipped inMemory.xml.
    /// </summary>
    public class InMemoryTests
    {
        public InMemoryTests()
        {
            // As the main form does at start.
            Accelerator.Core.DataAccess.ObjectFactory.InitializeObjectFactory();
        }

        /// <summary>
        /// A source with the tables and columns the transfers of inMemory.xml read.
        /// </summary>
        private class Source : ErpDatabase
        {
            private readonly Dictionary<string, string[]> tables = new Dictionary<string, string[]>
            {
                { "Customer", new[] { "No_", "Name", "Blocked" } },
                { "Cust_ Ledger Entry", new[] { "Customer No_", "Posting Date", "Sales (LCY)" } }
            };

            public override List<string> GetTables(bool includeViews)
            {
                return new List<string>(tables.Keys);
            }

            public override ErpTable ReadTable(string TableName)
            {
                ErpTable table = new ErpTable();
                table.Name = TableName;
                foreach (string column in tables[TableName])
                {
                    table.Columns.Add(new ErpSourceColumn { Name = column });
                }
                return table;
            }
        }

        private class NoNotification : INotifyLog
        {
            public void Notify(string text)
            {
            }
        }

        [Fact]
        public void ModelStepBuildsTheModelFromInMemoryXml()
        {
            AccProduct savedProduct = GlobalsRegistry.Product;
            string savedPlatform = AcceleratorRegistry.Instance.PlatformName;
            string savedLocale = AcceleratorRegistry.Instance.InstallationLocale;
            ErpDatabasePlatform savedSource = PlatformRegistry.Instance.DatabasePlatform;
            List<AcceleratorCompany> savedCompanies = CompanyRegistry.Instance.Companies;
            try
            {
                GlobalsRegistry.Product = new AccProduct { Id = "ga", Version = "v3", Folder = "GoogleAnalytics", SubFolder = "v3" };
                AcceleratorRegistry.Instance.PlatformName = "InMemory";
                AcceleratorRegistry.Instance.InstallationLocale = "w1";
                PlatformRegistry.Instance.DatabasePlatform = ErpDatabasePlatform.SqlServer;
                CompanyRegistry.Instance.Companies = new List<AcceleratorCompany> { new AcceleratorCompany(new Source()) { Id = 1, Name = "CRONUS" } };
                GlobalsRegistry.Instance.InMemoryXml = new XmlDocument();
                GlobalsRegistry.Instance.InMemoryXml.Load(CascadingFolder.Instance.GetFile("inMemory.xml").FullName);
                BusinessAreasRegistry.Instance.Reload();
                BusinessAreasRegistry.Instance.BusinessAreas.ForEach(a => a.Included = true);

                // As ModelProgress builds the model, with the repositories read again for this platform.
                DatawarehouseFactory.Instance.Datawarehouse.LoadDatawarehouse(true);
                TransferModelRepository.Instance.Initialize();
                XmlaModelRepository.Instance.RefreshRepository();
                DSVModelRepository.Instance.RefreshRepository();
                SDEModelRepository.Instance.RefreshRepositoryCubesAndDimensions(null);

                Assert.Equal("Customer", Assert.Single(SDEModelRepository.Instance.FindCube("Sales").Dimensions).Name);
                ExtensionSharedDimension customer = SDEModelRepository.Instance.FindDimension("Customer");
                Assert.Equal("dCustomer", customer.FindKeyExtensionSelectedAttribute().SpecificExtensionTable.LogicalName);
            }
            finally
            {
                GlobalsRegistry.Product = savedProduct;
                AcceleratorRegistry.Instance.PlatformName = savedPlatform;
                AcceleratorRegistry.Instance.InstallationLocale = savedLocale;
                PlatformRegistry.Instance.DatabasePlatform = savedSource;
                CompanyRegistry.Instance.Companies = savedCompanies;
                GlobalsRegistry.Instance.InMemoryXml = null;
            }
        }

        [Fact]
        public void DocumentationOfTheInMemoryModelListsItsCube()
        {
            AccProduct savedProduct = GlobalsRegistry.Product;
            string savedPlatform = AcceleratorRegistry.Instance.PlatformName;
            string savedLocale = AcceleratorRegistry.Instance.InstallationLocale;
            string savedConnection = GlobalsRegistry.Instance.EMConnectionName;
            string root = Path.Combine(Path.GetTempPath(), "imdoc" + Guid.NewGuid().ToString("N"));
            string server = Path.Combine(root, "Server");
            const string serviceKey = @"System\CurrentControlSet\Services\ANTServer";
            try
            {
                GlobalsRegistry.Product = new AccProduct { Id = "ga", Version = "v3", Folder = "GoogleAnalytics", SubFolder = "v3" };
                AcceleratorRegistry.Instance.PlatformName = "InMemory";
                AcceleratorRegistry.Instance.InstallationLocale = "w1";
                GlobalsRegistry.Instance.EMConnectionName = "GoogleAnalytics";
                GlobalsRegistry.Instance.InMemoryXml = new XmlDocument();
                GlobalsRegistry.Instance.InMemoryXml.Load(CascadingFolder.Instance.GetFile("inMemory.xml").FullName);
                BusinessAreasRegistry.Instance.Reload();
                BusinessAreasRegistry.Instance.BusinessAreas.ForEach(a => a.Included = true);
                DatawarehouseFactory.Instance.Datawarehouse.LoadDatawarehouse(true);
                XmlaModelRepository.Instance.RefreshRepository();

                // The installation: its log beside the suite's server, the data model step, and the connection
                // step that writes the model as the suite's DataModel.xml.
                Directory.CreateDirectory(server);
                File.Copy(typeof(XmlLog).Assembly.Location, Path.Combine(server, "Antserver.exe"));
                File.WriteAllText(Path.Combine(server, "LocalSettings.xml"), "<localsettings/>");
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(serviceKey))
                {
                    key.SetValue("ImagePath", Path.Combine(server, "Antserver.exe"));
                }
                MELMETIXSuiteSettings.Instance.Initialize();
                new XmlLog(new NoNotification());
                string message;
                Assert.Equal(ActionStatus.Success, new ConfigureInMemoryDataModel().Execute(out message));
                MELMETIXSuiteSettings.Instance.FinalizeAndWriteDatamodel(Directory.CreateDirectory(Path.Combine(root, "Connection")));

                // The completed page documents that file.
                DocumentationWriterInput input = new DocumentationWriterInput();
                input.DisplayHiddenElements = false;
                input.OutputFileName = Path.Combine(root, "Documentation.html");
                input.DataModelFileName = GlobalsRegistry.Instance.InMemoryDataModelFileName;
                input.SolutionName = "Mart";
                new RelationalDocumentationWriter(input).CreateOutput();

                string html = File.ReadAllText(input.OutputFileName);
                Assert.Contains("<span class=\"subheader-sub\">Sales</span>", html);
                Assert.Contains("<td class=\"left-cell\">Customer</td>", html);
            }
            finally
            {
                GlobalsRegistry.Product = savedProduct;
                AcceleratorRegistry.Instance.PlatformName = savedPlatform;
                AcceleratorRegistry.Instance.InstallationLocale = savedLocale;
                GlobalsRegistry.Instance.EMConnectionName = savedConnection;
                GlobalsRegistry.Instance.InMemoryXml = null;
                GlobalsRegistry.XmlLog = null;
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(serviceKey, false);
                if (Directory.Exists(root))
                {
                    Directory.Delete(root, true);
                }
            }
        }
    }
}
