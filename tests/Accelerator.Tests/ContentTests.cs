/*
 * Tests the product content as the program's registries and repositories read it, and also a few
 * model classes built by hand. Most tests pick a product with UseProduct, then set the platform,
 * locale, companies and business areas on the shared registries, and only then ask a repository to
 * rebuild. Each rebuild works from whatever those registries hold at that moment. SourceSchema
 * plays a company's source database with a fixed set of tables and columns, so transfers can be
 * matched against chosen gaps. Several tests save the company list or the product first and put it
 * back in finally blocks, so later tests see the earlier values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Accelerator.Core.Datawarehouse;
using Accelerator.Core.DSVModel;
using Accelerator.Core.ExtensionModel;
using Accelerator.Core.ExtensionModel.ProjectModel;
using Accelerator.Core.InstallationActions;
using Accelerator.Core.SSIS.Model;
using Accelerator.Core.SSIS.Wrapper;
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
    /// The shipped product content (Accelerator/app/Versions, copied next to the program) read through the
    /// program's own readers. The readers keep their state in singletons, so the tests share one class.
    /// </summary>
    public class ContentTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so the object factory is
        /// initialized before every test, not once for the class.
        /// </summary>
        public ContentTests()
        {
            // As the main form does at start.
            Accelerator.Core.DataAccess.ObjectFactory.InitializeObjectFactory();
        }

        private static void UseProduct(string id, string folder, string subFolder)
        {
            // Replaces the static product that the readers consult. Version is set equal to the
            // subfolder, so ("dynamicsnav", "NAV", "2016") gives folder NAV, subfolder 2016 and
            // version 2016.
            GlobalsRegistry.Product = new AccProduct { Id = id, Version = subFolder, Folder = folder, SubFolder = subFolder };
        }

        /// <summary>
        /// A source database whose schema is the tables given.
        /// </summary>
        private class SourceSchema : ErpDatabase
        {
            /// <summary>
            /// Maps each table name to its column names. Lookups use the dictionary's default
            /// comparer, so names must match exactly.
            /// </summary>
            private readonly Dictionary<string, string[]> tables;

            public SourceSchema(Dictionary<string, string[]> tables)
            {
                this.tables = tables;
            }

            public override List<string> GetTables(bool includeViews)
            {
                // includeViews is ignored; every key of the dictionary is reported as a table.
                return tables.Keys.ToList();
            }

            public override ErpTable ReadTable(string TableName)
            {
                string[] columns;
                // An unknown table yields null, and that is how a test leaves a table out of the
                // source. In TransfersAreMatchedAgainstTheSourceSchema the ledger entries are
                // missing, and the fSales transformation ends up skipped.
                if (!tables.TryGetValue(TableName, out columns))
                {
                    return null;
                }
                ErpTable table = new ErpTable();
                table.Name = TableName;
                foreach (string column in columns)
                {
                    // Only the name is set on each column; it carries no type or other column
                    // data.
                    table.Columns.Add(new ErpSourceColumn { Name = column });
                }
                return table;
            }
        }

        [Fact]
        public void EachProductLineReadsItsOwnAcceleratorXml()
        {
            UseProduct("dynamicsnav", "NAV", "2016");
            // Each data object is constructed after its product is chosen, and the registry checks
            // that follow read the values of the product chosen last. The SL checks therefore hold
            // only after the product has been switched again.
            AcceleratorData nav = new DynamicsNAVAcceleratorData();
            Assert.Equal("MELMETIX BIA NAV", nav.SsisSourcePackageName);
            Assert.Equal("MELMETIX_NAV_DW", nav.SsdeDatabaseName);
            Assert.Equal(new TimeSpan(2, 0, 0), nav.Schedule);
            Assert.Equal("bianav", GlobalsRegistry.Instance.BusinessAreasProductId);
            Assert.Equal("NAV", GlobalsRegistry.Instance.EMConnectionName);
            Assert.Equal("dCompany", AcceleratorRegistry.Instance.CompanyTableName);
            Assert.Equal("CompanyId", AcceleratorRegistry.Instance.CompanyIdColumnName);

            UseProduct("dynamics sl", "SL", "2015");
            AcceleratorData sl = new SLAcceleratorData();
            Assert.Equal("MELMETIX BIA SL", sl.SsisSourcePackageName);
            Assert.Equal("MELMETIX SL", sl.SsasDatabaseName);
            Assert.Equal("biasl", GlobalsRegistry.Instance.BusinessAreasProductId);
        }

        [Fact]
        public void TransfersAreMatchedAgainstTheSourceSchema()
        {
            // The order matters: the product, platform, warehouse and company list are all set
            // before Initialize matches the transfers against the company's source.
            UseProduct("dynamics sl", "SL", "2015");
            AcceleratorRegistry.Instance.PlatformName = "SqlServer";
            PlatformRegistry.Instance.DatabasePlatform = ErpDatabasePlatform.SqlServer;
            DatawarehouseFactory.Instance.Datawarehouse.LoadDatawarehouse(true);
            // The source has the customers without their Blocked field and no ledger entries.
            SourceSchema source = new SourceSchema(new Dictionary<string, string[]> { { "Customer", new[] { "No_", "Name" } } });
            // The only company's source has just one table, Customer, with the columns No_ and
            // Name.
            CompanyRegistry.Instance.Companies = new List<AcceleratorCompany> { new AcceleratorCompany(source) { Id = 1, Name = "CRONUS" } };

            TransferModelRepository.Instance.Initialize();

            // Traced through: No_ and Name feed the dCustomer transfers CustomerNo and
            // CustomerName. Blocked has no source column, so it lands in SkippedTransfers. fSales
            // has no ledger table behind it, so it lands in SkippedTransformations rather than
            // Transformations.
            TransferModel model = Assert.Single(TransferModelRepository.Instance.TransferModels);
            ModelTransformation customer = Assert.Single(model.Transformations);
            Assert.Equal("dCustomer", customer.TargetTable.Name);
            Assert.Equal(new[] { "CustomerNo", "CustomerName" }, customer.Transfers.Select(t => t.ToColumn.Name));
            Assert.Equal("Blocked", Assert.Single(customer.SkippedTransfers).ToColumn.Name);
            Assert.Equal("fSales", Assert.Single(model.SkippedTransformations).TargetTable.Name);
        }

        [Fact]
        public void NavModelReportsGenericDimensions()
        {
            UseProduct("dynamicsnav", "NAV", "2016");
            AcceleratorRegistry.Instance.PlatformName = "SqlServer";
            AcceleratorRegistry.Instance.InstallationLocale = "w1";
            BusinessAreasRegistry.Instance.Reload();
            // Every business area is marked included before RefreshRepository, so the cube
            // repository is built over all of them.
            BusinessAreasRegistry.Instance.BusinessAreas.ForEach(a => a.Included = true);

            XmlaModelRepository.Instance.RefreshRepository();

            Assert.True(XmlaModelRepository.Instance.GetCube("Sales").HasGenericDimensions);
        }

        /// <summary>
        /// The in-memory model over the company CRONUS on a SQL Server source with the tables given, the transfer
        /// and DSV repositories built as ModelProgress builds them.
        /// </summary>
        private static void UseInMemoryModelOver(Dictionary<string, string[]> sourceTables)
        {
            // The in-memory model comes first; the platform, the companies and then the transfer
            // and DSV repositories are rebuilt over it, in that order.
            UseInMemoryModel();
            PlatformRegistry.Instance.DatabasePlatform = ErpDatabasePlatform.SqlServer;
            CompanyRegistry.Instance.Companies = new List<AcceleratorCompany> { new AcceleratorCompany(new SourceSchema(sourceTables)) { Id = 1, Name = "CRONUS" } };
            TransferModelRepository.Instance.Initialize();
            DSVModelRepository.Instance.RefreshRepository();
        }

        /// <summary>
        /// The Google Analytics product on the in-memory platform with the shipped inMemory.xml, its areas chosen.
        /// </summary>
        private static void UseInMemoryModel()
        {
            UseProduct("ga", "GoogleAnalytics", "v3");
            AcceleratorRegistry.Instance.PlatformName = "InMemory";
            AcceleratorRegistry.Instance.InstallationLocale = "w1";
            GlobalsRegistry.Instance.EMConnectionName = "GoogleAnalytics";
            GlobalsRegistry.Instance.InMemoryXml = new XmlDocument();
            // The file is found through the cascading lookup, so a copy in the product's own
            // folder is preferred to a shared one, as CascadingFolderTests checks.
            GlobalsRegistry.Instance.InMemoryXml.Load(CascadingFolder.Instance.GetFile("inMemory.xml").FullName);
            BusinessAreasRegistry.Instance.Reload();
            BusinessAreasRegistry.Instance.BusinessAreas.ForEach(a => a.Included = true);
            // The warehouse and XMLA repository are rebuilt only after the areas are chosen, so
            // they reflect every included area.
            DatawarehouseFactory.Instance.Datawarehouse.LoadDatawarehouse(true);
            XmlaModelRepository.Instance.RefreshRepository();
        }

        /// <summary>Runs the installation's data model step, with its log started beside the suite's server in root.</summary>
        private static void RunDataModelStep(string root)
        {
            // The log is started on root, and the caller must stop it with the same root. Every
            // caller here does so in a finally block.
            InstallationLog.Start(root);
            string message;
            // Execute returns a status and a message; only Success passes, and the message itself
            // is not checked.
            Assert.Equal(ActionStatus.Success, new ConfigureInMemoryDataModel().Execute(out message));
        }

        [Fact]
        public void ModelStepBuildsTheInMemoryModelFromInMemoryXml()
        {
            // The company list is a value on a shared singleton, so it is saved here and put back
            // for the tests that follow.
            List<AcceleratorCompany> savedCompanies = CompanyRegistry.Instance.Companies;
            try
            {
                UseInMemoryModelOver(new Dictionary<string, string[]>
                {
                    { "Customer", new[] { "No_", "Name", "Blocked" } },
                    { "Cust_ Ledger Entry", new[] { "Customer No_", "Posting Date", "Sales (LCY)" } }
                });
                // Passing null means no project, so the cubes and dimensions come from the model
                // alone.
                SDEModelRepository.Instance.RefreshRepositoryCubesAndDimensions(null);

                // With Customer and the ledger entries present in the source, Sales has exactly
                // one dimension, Customer, whose key attribute reads the dCustomer table.
                Assert.Equal("Customer", Assert.Single(SDEModelRepository.Instance.FindCube("Sales").Dimensions).Name);
                ExtensionSharedDimension customer = SDEModelRepository.Instance.FindDimension("Customer");
                Assert.Equal("dCustomer", customer.FindKeyExtensionSelectedAttribute().SpecificExtensionTable.LogicalName);
            }
            finally
            {
                CompanyRegistry.Instance.Companies = savedCompanies;
            }
        }

        [Fact]
        public void InMemoryDataModelIsBuiltFromInMemoryXml()
        {
            UseInMemoryModel();
            // A GUID in the folder name keeps each run's log folder apart from the folders of
            // other runs.
            string root = Path.Combine(Path.GetTempPath(), "suite" + Guid.NewGuid().ToString("N"));
            try
            {
                RunDataModelStep(root);
            }
            finally
            {
                InstallationLog.Stop(root);
            }

            // The built model stays on GlobalsRegistry after the step finishes, which is why it
            // can be checked after the log is stopped.
            XmlDocument model = GlobalsRegistry.Instance.InMemoryDataModel;
            Assert.Equal("GoogleAnalytics", model.SelectSingleNode("analysisDatabase/@name").Value);
            // Attribute values are compared as strings, so locked must be the text true and the
            // Sales cube must carry virtual='virtual'.
            Assert.Equal("true", model.SelectSingleNode("analysisDatabase/@locked").Value);
            Assert.NotNull(model.SelectSingleNode("analysisDatabase/cubes/cube[@name='Sales' and @virtual='virtual']"));
            // The shared dimension is expected under the name Customer.Customer, and the fSales
            // table must join dCustomer as its detail table.
            Assert.NotNull(model.SelectSingleNode("analysisDatabase/shareddimensions/dimension[@name='Customer.Customer']"));
            Assert.NotNull(model.SelectSingleNode("analysisDatabase/tablerelations/table[@name='fSales']/join[@detailtable='dCustomer']"));
        }

        [Fact]
        public void DocumentationOfTheInMemoryModelListsItsCube()
        {
            UseInMemoryModel();
            string root = Path.Combine(Path.GetTempPath(), "suite" + Guid.NewGuid().ToString("N"));
            try
            {
                // The connection step writes the model as the suite's DataModel.xml; the completed page documents it.
                RunDataModelStep(root);
                // The model is written into root\Connection, which is created here. The
                // documentation writer then reads it back through the file name that
                // GlobalsRegistry holds.
                MELMETIXSuiteSettings.Instance.FinalizeAndWriteDatamodel(Directory.CreateDirectory(Path.Combine(root, "Connection")));
                DocumentationWriterInput input = new DocumentationWriterInput();
                // Hidden elements are left out of the generated page.
                input.DisplayHiddenElements = false;
                input.OutputFileName = Path.Combine(root, "Documentation.html");
                input.DataModelFileName = GlobalsRegistry.Instance.InMemoryDataModelFileName;
                input.SolutionName = "Mart";
                new RelationalDocumentationWriter(input).CreateOutput();

                string html = File.ReadAllText(input.OutputFileName);
                // Only two fragments of the page are checked: the Sales cube heading and the
                // Customer cell.
                Assert.Contains("<span class=\"subheader-sub\">Sales</span>", html);
                Assert.Contains("<td class=\"left-cell\">Customer</td>", html);
            }
            finally
            {
                InstallationLog.Stop(root);
            }
        }

        [Fact]
        public void TemplatePackageHoldsTheCustomTasks()
        {
            UseProduct("dynamicsnav", "NAV", "2016");
            SsisPackageWrapper wrapper = SsisPackageWrapper.Instance;
            // A new SSIS Application hosts the load. The template file comes from the cascading
            // lookup for the product chosen above.
            wrapper.InitializeWrapper(new Microsoft.SqlServer.Dts.Runtime.Application(), CascadingFolder.Instance.GetFile("SSISPackage.dtsx").FullName);
            wrapper.Load();

            // The template must hold exactly one task of each custom kind, naming dPeriod or
            // dCustomer, plus the SQL task Create Company and the transfer modifiers.
            Assert.Equal("dPeriod", Assert.Single(wrapper.GetPeriodTableTasks()).PeriodData.PeriodTableName);
            Assert.Equal("dCustomer", Assert.Single(Assert.Single(wrapper.GetEnumerationTasks()).EnumData.Enumerations).Table);
            Assert.Equal("dCustomer", Assert.Single(Assert.Single(wrapper.GetQualityCheckTasks()).Data.Tables).Name);
            Assert.NotNull(wrapper.GetSqlTask("Create Company"));
            Assert.NotNull(wrapper.TransferModifiersXml);
        }

        /// <summary>A report that cannot be rewritten, here one held open by another program, fails the rewrite.</summary>
        [Fact]
        public void ReportRewriteOfAFileHeldOpenFails()
        {
            string file = Path.Combine(Path.GetTempPath(), "report-" + Guid.NewGuid().ToString("N") + ".trp");
            File.WriteAllText(file, "line\r\n");
            try
            {
                // The handler is created before the file is locked, so only RewriteFile runs into
                // the lock.
                MELMETIXTrpHandler handler = new MELMETIXTrpHandler(file);
                // FileShare.None denies any other open of the file while this stream lives.
                // ThrowsAny accepts IOException or any subtype of it.
                using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    Assert.ThrowsAny<IOException>(() => handler.RewriteFile("Sales"));
                }
            }
            finally
            {
                // By this point the using block has closed the locking stream, so that stream no
                // longer holds the file for the delete.
                File.Delete(file);
            }
        }

        [Fact]
        public void DesignerTabsAreWrittenForADimensionWithAnApostrophe()
        {
            XmlDocument model = new XmlDocument();
            // One dimension, Customer's, whose level reads dCustomer, and one table, dCustomer,
            // that has no bounds yet.
            model.LoadXml("<analysisDatabase><shareddimensions><dimension bia-dimension=\"Customer's\"><level><table>dCustomer</table></level></dimension></shareddimensions>"
                + "<tablerelations><table name=\"dCustomer\" /></tablerelations></analysisDatabase>");

            new inMemoryEtlOrganizeTables().OrganizeTables(model);

            // The tab name is the dimension name followed by .Dimension, and the table's new
            // bounds must point at that tab. This XPath uses double quotes because the name
            // contains an apostrophe.
            Assert.NotNull(model.SelectSingleNode("analysisDatabase/designertabs/tab[@name=\"Customer's.Dimension\"]"));
            Assert.Equal("Customer's.Dimension", model.SelectSingleNode("analysisDatabase/tablerelations/table/bounds/@tab").Value);
        }

        [Fact]
        public void ClonedTransformationKeepsItsSkippedColumnsAndItsOwnTableList()
        {
            ModelTransformation customer = new ModelTransformation
            {
                TransformationName = "Customer",
                SourceTable = new ModelTable { Name = "Customer" },
                TargetTable = new ModelTable { Name = "dCustomer" }
            };
            customer.FromTables.Add("Customer");
            customer.SkippedTransfers.Add(new ModelColumnTransformation
            {
                FromColumn = new ModelColumn { Name = "Blocked" },
                ToColumn = new ModelDestinationColumn { Name = "Blocked" }
            });

            // Clone returns object, hence the cast. The clone's FromTables is changed afterwards
            // to see whether the two objects share that list.
            ModelTransformation clone = (ModelTransformation)customer.Clone();
            clone.FromTables.Add("Customer Ledger Entry");

            Assert.Equal("Blocked", Assert.Single(clone.SkippedTransfers).ToColumn.Name);
            // The original still lists only Customer, so the clone got a list of its own, while
            // the skipped Blocked transfer was carried over to it.
            Assert.Equal(new[] { "Customer" }, customer.FromTables);
        }

        /// <summary>
        /// A project whose user-created dimension comes before a dimension of the model: the model's dimension
        /// stays in the repository once.
        /// </summary>
        [Fact]
        public void ModelDimensionAfterAUserDimensionIsNotAddedTwice()
        {
            List<AcceleratorCompany> savedCompanies = CompanyRegistry.Instance.Companies;
            try
            {
                UseInMemoryModelOver(new Dictionary<string, string[]>
                {
                    { "Customer", new[] { "No_", "Name", "Blocked" } },
                    { "Cust_ Ledger Entry", new[] { "Customer No_", "Posting Date", "Sales (LCY)" } },
                    { "Region", new[] { "Code", "Name" } }
                });
                // The user-created Region dimension comes before the model's Customer dimension.
                // Customer has only an empty cubeusages element here.
                XmlDocument project = new XmlDocument();
                project.LoadXml(
                    "<project><extensiondimensions>" +
                    "<dimension name='Region' origin='UserCreated' displayname='Region'>" +
                    "<extensionattribute name='Region' displayname='Region' erptable='Region' extensiondimension='Region' type='Key'>" +
                    "<columns><column name='Code' /></columns></extensionattribute><cubeusages /></dimension>" +
                    "<dimension name='Customer'><cubeusages /></dimension>" +
                    "</extensiondimensions></project>");

                // The refresh returns a result whose Error flag must be false.
                Assert.False(SDEModelRepository.Instance.RefreshRepositoryCubesAndDimensions(project.DocumentElement).Error);

                // Each name must occur exactly once among the shared dimensions.
                Assert.Single(SDEModelRepository.Instance.SharedDimensions, d => d.Name == "Region");
                Assert.Single(SDEModelRepository.Instance.SharedDimensions, d => d.Name == "Customer");
            }
            finally
            {
                // The project dimensions are cleared first, then the repository is rebuilt with no
                // project, and then the companies are restored.
                ProjectModelRepository.Instance.Dimensions = new List<ProjectDimension>();
                // Rebuilt without the project, so its user dimension does not reach later tests.
                SDEModelRepository.Instance.RefreshRepositoryCubesAndDimensions(null);
                CompanyRegistry.Instance.Companies = savedCompanies;
            }
        }

        [Fact]
        public void InMemoryDataModelWritesTheAggregateOfAverageAndDistinctCountMeasures()
        {
            List<AcceleratorCompany> savedCompanies = CompanyRegistry.Instance.Companies;
            // The product is saved because UseInMemoryModelOver replaces it and the test then
            // changes the new product's Id.
            AccProduct savedProduct = GlobalsRegistry.Product;
            string root = Path.Combine(Path.GetTempPath(), "suite" + Guid.NewGuid().ToString("N"));
            // Declared outside try so the finally block can clear the measures. It stays null if
            // setup fails before FindCube runs.
            ExtensionCube sales = null;
            try
            {
                UseInMemoryModelOver(new Dictionary<string, string[]>
                {
                    { "Customer", new[] { "No_", "Name", "Blocked" } },
                    { "Cust_ Ledger Entry", new[] { "Customer No_", "Posting Date", "Sales (LCY)" } }
                });
                SDEModelRepository.Instance.RefreshRepositoryCubesAndDimensions(null);

                // A user's measures on the Sales fact table, added the way the measures page adds them.
                sales = SDEModelRepository.Instance.FindCube("Sales");
                // The fact table pairs the DSV table fSales with the source table Cust_ Ledger
                // Entry, and both measures refer to it.
                ExtensionTable fact = new ExtensionTable();
                fact.DSVTable = new DSVTable { DBTableName = "fSales" };
                fact.ErpSourceTable = new ErpTable { Name = "Cust_ Ledger Entry" };
                sales.SelectedExtensionMeasures.Add(new ExtensionSelectedMeasure { Name = "Average Amount", DisplayName = "Average Amount", Function = "AVG", DSVColumn = "Amount", SourceTable = fact, Cube = sales, Visible = true });
                sales.SelectedExtensionMeasures.Add(new ExtensionSelectedMeasure { Name = "Customers", DisplayName = "Customers", Function = "DISTINCT", DSVColumn = "CustomerNo", SourceTable = fact, Cube = sales, Visible = true });

                // The step adds user measures for every product line except Google Analytics.
                GlobalsRegistry.Product.Id = "demo";
                // The Id was changed on the product object that UseProduct created, not on
                // savedProduct, so putting savedProduct back in finally undoes the change.
                RunDataModelStep(root);
            }
            finally
            {
                if (sales != null)
                {
                    // The Sales cube lives in the singleton repository, so the added measures are
                    // removed for the tests that follow.
                    sales.SelectedExtensionMeasures.Clear();
                }
                CompanyRegistry.Instance.Companies = savedCompanies;
                GlobalsRegistry.Product = savedProduct;
                InstallationLog.Stop(root);
            }

            XmlDocument model = GlobalsRegistry.Instance.InMemoryDataModel;
            // Each Function maps to an aggregate: AVG becomes avg and DISTINCT becomes
            // distinctcount. Both are looked up under the Sales cube whose fact table is fSales.
            Assert.Equal("avg", model.SelectSingleNode("analysisDatabase/cubes/cube[@bia-cube='Sales' and @fact='fSales']/measure[@name='Average Amount']/@aggregate").Value);
            Assert.Equal("distinctcount", model.SelectSingleNode("analysisDatabase/cubes/cube[@bia-cube='Sales' and @fact='fSales']/measure[@name='Customers']/@aggregate").Value);
        }
    }
}
