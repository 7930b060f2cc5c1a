/*
 * Checks that the in-memory password round-trips through a saved project file without appearing in
 * it as plain text. The test swaps the platform name, product, data object and company list held
 * in process-wide registries. In the finally block it restores them and removes the file, so other
 * tests see the earlier state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using Accelerator.Registry;
using Accelerator.Utilities;
using Xunit;

namespace Accelerator.Tests
{
    public class GlobalsRegistryTests
    {
        [Fact]
        public void ProjectPasswordSurvivesSavingAndOpeningTheProjectFile()
        {
            string file = Path.Combine(Path.GetTempPath(), "project-" + Guid.NewGuid().ToString("N") + ".xml");
            // A listener on a system-chosen loopback port gives the in-memory server settings an
            // address that accepts connections.
            TcpListener inMemoryServer = new TcpListener(IPAddress.Loopback, 0);
            inMemoryServer.Start();
            string platformName = AcceleratorRegistry.Instance.PlatformName;
            AccProduct savedProduct = GlobalsRegistry.Product;
            AcceleratorData savedData = GlobalsRegistry.Data;
            List<AcceleratorCompany> savedCompanies = CompanyRegistry.Instance.Companies;
            try
            {
                AcceleratorRegistry.Instance.PlatformName = "InMemory";
                GlobalsRegistry.Product = GlobalsRegistry.Products[0];
                GlobalsRegistry.Data = new DynamicsNAVAcceleratorData();
                CompanyRegistry.Instance.Companies = new List<AcceleratorCompany>();
                GlobalsRegistry.Data.InMemoryServer = "127.0.0.1";
                GlobalsRegistry.Data.InMemoryPort = ((IPEndPoint)inMemoryServer.LocalEndpoint).Port;
                GlobalsRegistry.Data.InMemoryUserName = "loader";
                GlobalsRegistry.Data.InMemoryPassword = "S3cret;pw";
                // The root BIAProject.Save writes, then the specific part it adds.
                XmlDocument project = new XmlDocument();
                project.LoadXml("<biaproject version=\"2.0\" productversion=\"" + GlobalsRegistry.Product.VersionName + "\" />");
                Assert.False(SolutionSpecificProjectHelper.Instance.CreateSourceSystemBlob(project).Error);
                project.Save(file);
                // The file must not contain the password's text, yet loading it back below must
                // still restore the exact value.
                Assert.DoesNotContain("S3cret", File.ReadAllText(file));

                ErrorObject error = SolutionSpecificProjectHelper.Instance.LoadProjectSourceSystem(new FileInfo(file));

                Assert.False(error.Error, error.ErrorMessage);
                // Comparing the whole value, semicolon included, shows the load gives back exactly
                // what was saved.
                Assert.Equal("S3cret;pw", GlobalsRegistry.Data.InMemoryPassword);
            }
            finally
            {
                AcceleratorRegistry.Instance.PlatformName = platformName;
                GlobalsRegistry.Product = savedProduct;
                GlobalsRegistry.Data = savedData;
                CompanyRegistry.Instance.Companies = savedCompanies;
                inMemoryServer.Stop();
                File.Delete(file);
            }
        }
    }
}
