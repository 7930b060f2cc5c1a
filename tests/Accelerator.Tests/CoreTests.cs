/*
 * Tests two file-based behaviours. The first is the cascading file lookup, which prefers a
 * product's own folder to the shared Versions folder. The second is the in-memory ETL step, whose
 * project and import files the publishing-schedule step then packs into a schedule file. Both
 * tests write real files and set static registry values, then restore or delete them in finally
 * blocks.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using Accelerator.Core.InstallationActions;
using Accelerator.MELMETIX_Settings;
using Xunit;

namespace Accelerator.Tests
{
    public class CascadingFolderTests
    {
        [Fact]
        public void ProductFileComesBeforeTheSharedOneAndMissingFileIsNull()
        {
            // The files go under the program's own Versions folder, because that is where the
            // lookup searches.
            string versions = Path.Combine(EnvironmentSettings.Instance.AcceleratorDirectory.FullName, "Versions");
            string productFolder = Path.Combine(versions, "CascadeTest", "Sub");
            string shared = Path.Combine(versions, "CascadeTest.xml");
            AccProduct saved = GlobalsRegistry.Product;
            try
            {
                Directory.CreateDirectory(productFolder);
                File.WriteAllText(shared, "<shared/>");
                File.WriteAllText(Path.Combine(productFolder, "CascadeTest.xml"), "<product/>");
                // Folder CascadeTest with subfolder Sub makes Versions\CascadeTest\Sub the first
                // place searched.
                GlobalsRegistry.Product = new AccProduct { Folder = "CascadeTest", SubFolder = "Sub" };

                // The lookup ignores the case of the name. The product's copy wins while it
                // exists, then the shared copy is used, and a missing name gives null.
                Assert.Equal(productFolder, CascadingFolder.Instance.GetFile("cascadetest.XML").DirectoryName);
                File.Delete(Path.Combine(productFolder, "CascadeTest.xml"));
                Assert.Equal(shared, CascadingFolder.Instance.GetFile("CascadeTest.xml").FullName);
                Assert.Null(CascadingFolder.Instance.GetFile("NoSuchFile.xml"));
            }
            finally
            {
                GlobalsRegistry.Product = saved;
                File.Delete(shared);
                // Removes the whole CascadeTest folder, including the Sub folder created above.
                Directory.Delete(Path.Combine(versions, "CascadeTest"), true);
            }
        }
    }

    public class InMemoryEtlTests
    {
        [Fact]
        public void EtlStepWritesProjectAndImportFilesAndScheduleUsesThem()
        {
            string root = Path.Combine(Path.GetTempPath(), "etltest" + Guid.NewGuid().ToString("N"));
            AcceleratorData savedData = GlobalsRegistry.Data;
            try
            {
                // GetUninitializedObject runs no constructor, so only the fields set below carry
                // values.
                AcceleratorData data = (AcceleratorData)FormatterServices.GetUninitializedObject(typeof(DynamicsNAVAcceleratorData));
                data.InMemoryETLFolder = Path.Combine(root, "etl");
                data.InMemoryDataFolder = Path.Combine(root, "data");
                data.SsisTargetPackageName = "Package";
                data.SsdeDatabaseName = "Mart";
                data.Schedule = new TimeSpan(2, 30, 0);
                GlobalsRegistry.Data = data;
                XmlDocument model = new XmlDocument();
                // A single transfer, Customer to dCustomer, is enough to check that it reaches the
                // project file.
                model.LoadXml("<inMemoryModel><etl><transfers><sourcetransfers><transfer source='Customer' destination='dCustomer'/></sourcetransfers></transfers></etl></inMemoryModel>");
                GlobalsRegistry.Instance.InMemoryXml = model;
                GlobalsRegistry.Instance.InMemorySchedulerFolder = new DirectoryInfo(Path.Combine(root, "scheduler"));
                GlobalsRegistry.Instance.SssaJobName = "Job";

                string message;
                // The ETL step writes Package.improj under etl and Mart.imp under data, with names
                // taken from SsisTargetPackageName and SsdeDatabaseName. The schedule step has to
                // run after it, because its output is compared with these files.
                Assert.Equal(ActionStatus.Success, new ConfigureInMemoryETLAction().Execute(out message));
                XmlDocument project = new XmlDocument();
                project.Load(Path.Combine(root, "etl", "Package.improj"));
                Assert.NotNull(project.SelectSingleNode("/ETLProject/transfers/transfer[@destination='dCustomer']"));
                string import = File.ReadAllText(Path.Combine(root, "data", "Mart.imp"));

                Assert.Equal(ActionStatus.Success, new CreateInMemoryPublishingSchedule().Execute(out message));
                XmlDocument impd = new XmlDocument();
                impd.Load(Path.Combine(root, "scheduler", "Job.impd"));
                // The schedule file must carry the import script text word for word, together with
                // the project's id attribute.
                Assert.Equal(import, impd.SelectSingleNode("/ImpdFile/ImportScript").InnerText);
                Assert.Equal(project.DocumentElement.GetAttribute("id"), impd.SelectSingleNode("/ImpdFile/ProjectId").InnerText);
                // The 2:30 schedule becomes the pattern's seconds, minutes and hours fields 0, 30
                // and 2, repeated every day.
                Assert.Equal("0 30 2 1/1 * ? *", impd.SelectSingleNode("//Schedule/Pattern").InnerText);
            }
            finally
            {
                GlobalsRegistry.Data = savedData;
                // The model is cleared to null rather than restored to its earlier value.
                GlobalsRegistry.Instance.InMemoryXml = null;
                if (Directory.Exists(root))
                {
                    Directory.Delete(root, true);
                }
            }
        }
    }
}
