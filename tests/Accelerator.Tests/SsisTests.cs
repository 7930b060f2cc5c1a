/*
 * Tests the SSIS layer in-process. Packages built with SsisStructureWriter are saved to and
 * reloaded from a package store whose folder is redirected through an environment variable.
 * Packages are also loaded and edited through the SsisPackageWrapper singleton, or written by the
 * installation steps from a product template. Shared state includes GlobalsRegistry,
 * CompanyRegistry, AcceleratorRegistry, the wrapper's TransferModifiersXml and the store variable,
 * so a test that changes any of it saves the old value first and puts it back in finally. Smaller
 * tests cover the WHERE parser, the stripping of business-area blocks from SSIS SQL, and how
 * SsisDataPump takes table names from a pump's first and last component.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using Accelerator.Core.Datawarehouse;
using Accelerator.Core.InstallationActions;
using Accelerator.Core.SSIS.SsisWriter;
using Accelerator.Core.SSIS.Wrapper;
using Accelerator.Core.TransferModels;
using Accelerator.Drivers;
using Accelerator.MELMETIX_Settings;
using Accelerator.Registry;
using Accelerator.Utilities;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask;
using Xunit;

namespace Accelerator.Tests
{
    /// <summary>
    /// Each test builds its own Package objects; state shared between tests lives in the registries
    /// and singletons it touches, which is why those are restored in finally blocks.
    /// </summary>
    public class SsisTests
    {
        [Fact]
        public void PackageBuiltByTheStructureWriterKeepsItsStructureInTheStore()
        {
            // A GUID-named folder keeps repeated or parallel runs from seeing each other's
            // packages; it is removed in finally.
            string store = Path.Combine(Path.GetTempPath(), "SsisStoreTest" + Guid.NewGuid().ToString("N"));
            // The store variable is process-wide, so its previous value, null when it was unset,
            // is kept and restored afterwards.
            string saved = Environment.GetEnvironmentVariable(Application.StorePathVariable);
            // With Application.StorePathVariable pointing at the temp folder, SaveToDtsServer
            // below writes under it, which the file check after the save relies on.
            Environment.SetEnvironmentVariable(Application.StorePathVariable, store);
            try
            {
                Package package = new Package();
                package.Name = "Store Test";
                package.Variables.Add("ParentDataAreaID", false, "User", "dat");
                // The SQL task refers to this manager by its Name, while the destination component
                // refers to it by its ID; both survive the round trip and are checked.
                ConnectionManager destination = package.Connections.Add("OLEDB");
                destination.Name = "Destination";
                destination.ConnectionString = "Data Source=localhost;Initial Catalog=DW";

                // The sequence and the loop are created directly under the package, giving the two
                // top-level executables counted after the reload; the SQL task and data flow sit
                // inside them.
                Sequence initialize = SsisStructureWriter.Instance.CreateSequence("Initialize", package);
                TaskHost truncate = SsisStructureWriter.Instance.CreateSQLTask(initialize, "Truncate tables");
                ((ExecuteSQLTask)truncate.InnerObject).Connection = destination.Name;
                ((ExecuteSQLTask)truncate.InnerObject).SqlStatementSource = "truncate table dCompany";
                ForEachLoop loop = SsisStructureWriter.Instance.CreateForEachLoop(package, "Transfer");
                TaskHost flow = SsisStructureWriter.Instance.CreateDataFlowTask(loop, "Transfer all tables");
                // A new pipeline component starts empty: its class ID has to be set before
                // Instantiate, and ProvideComponentProperties creates the runtime connection and
                // the OpenRowset property used below.
                IDTSComponentMetaData90 target = ((MainPipe)flow.InnerObject).ComponentMetaDataCollection.New();
                target.ComponentClassID = "DTSAdapter.OLEDBDestination.2";
                target.Instantiate().ProvideComponentProperties();
                target.Name = "dCompany";
                // Both the manager's ID and the converted manager are set on the runtime
                // connection; the ID is what the reloaded component is compared with.
                target.RuntimeConnectionCollection[0].ConnectionManagerID = destination.ID;
                target.RuntimeConnectionCollection[0].ConnectionManager = DtsConvert.ToConnectionManager90(destination);
                // Instantiate is called again to get a design-time wrapper on which the target
                // table can be set.
                target.Instantiate().SetComponentProperty("OpenRowset", "[dbo].[dCompany]");
                package.PrecedenceConstraints.Add(initialize, loop);

                Application app = new Application();
                // The package is saved by a store path, not a file path, so the redirected store
                // folder is exercised.
                app.SaveToDtsServer(package, null, "File System\\Store Test", "localhost");
                // The store maps the path File System\Store Test to Packages\Store Test.dtsx under
                // the store directory.
                Assert.True(File.Exists(Path.Combine(store, "Packages", "Store Test.dtsx")));
                Package loaded = app.LoadFromDtsServer("File System\\Store Test", "localhost", null);

                Assert.Equal("Store Test", loaded.Name);
                Assert.Equal("dat", loaded.Variables["User::ParentDataAreaID"].Value);
                // Only the Initialize sequence and the Transfer loop are at package level.
                Assert.Equal(2, loaded.Executables.Count);
                // FindByName returns null on a miss; the cast then yields null and the test fails
                // with a NullReferenceException on first use.
                Sequence loadedInitialize = (Sequence)FindByName(loaded.Executables, "Initialize");
                ForEachLoop loadedLoop = (ForEachLoop)FindByName(loaded.Executables, "Transfer");
                ExecuteSQLTask loadedSql = (ExecuteSQLTask)((TaskHost)FindByName(loadedInitialize.Executables, "Truncate tables")).InnerObject;
                Assert.Equal("truncate table dCompany", loadedSql.SqlStatementSource);
                Assert.Equal("Destination", loadedSql.Connection);
                // The package holds one precedence constraint; MoveNext must succeed before
                // Current can be read.
                PrecedenceConstraintEnumerator constraints = loaded.PrecedenceConstraints.GetEnumerator();
                Assert.True(constraints.MoveNext());
                // Checks object identity: the reloaded constraint must link the very containers
                // found by name in the reloaded package.
                Assert.Same(loadedInitialize, constraints.Current.PrecedenceExecutable);
                Assert.Same(loadedLoop, constraints.Current.ConstrainedExecutable);
                MainPipe loadedPipe = (MainPipe)((TaskHost)FindByName(loadedLoop.Executables, "Transfer all tables")).InnerObject;
                // Every component of the reloaded pipe is checked; only one destination was added,
                // so the body runs for that one.
                foreach (IDTSComponentMetaData90 component in loadedPipe.ComponentMetaDataCollection)
                {
                    Assert.Equal(DTSObjectType.OLEDBDestination, component.ObjectType);
                    Assert.Equal("[dbo].[dCompany]", component.CustomPropertyCollection["OpenRowset"].Value);
                    // The reloaded destination still points at the Destination manager through the
                    // same ID.
                    Assert.Equal(destination.ID, component.RuntimeConnectionCollection[0].ConnectionManagerID);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable(Application.StorePathVariable, saved);
                // The folder exists only if the save ran, so it is deleted only when present.
                if (Directory.Exists(store))
                    Directory.Delete(store, true);
            }
        }

        /// <summary>A package the wrapper cannot read, here one whose Initialize sequence holds a loop, fails the load.</summary>
        [Fact]
        public void LoadingAPackageItCannotReadFails()
        {
            // A GUID makes the file name unique across runs.
            string file = Path.Combine(Path.GetTempPath(), "unreadable-" + Guid.NewGuid().ToString("N") + ".dtsx");
            // The product and the modifier XML are shared state the wrapper works with; both are
            // saved here and put back in finally so later tests see them unchanged.
            AccProduct savedProduct = GlobalsRegistry.Product;
            System.Xml.XmlDocument savedModifiers = SsisPackageWrapper.Instance.TransferModifiersXml;
            try
            {
                // The first product of GlobalsRegistry.Products becomes the current one before the
                // wrapper is initialized.
                GlobalsRegistry.Product = GlobalsRegistry.Products[0];
                Package package = new Package();
                // CreateSequence returns the new Initialize sequence, which is passed as the
                // container of the loop, so the loop ends up nested in the sequence rather than at
                // package level.
                SsisStructureWriter.Instance.CreateForEachLoop(SsisStructureWriter.Instance.CreateSequence("Initialize", package), "Transfer");
                string packageXml;
                package.SaveToXML(out packageXml, null);
                // The package is written to disk as XML because InitializeWrapper takes a file
                // path.
                File.WriteAllText(file, packageXml);
                SsisPackageWrapper.Instance.InitializeWrapper(new Application(), file);

                // The wrapper's failure to read the nested loop surfaces from Load as an
                // InvalidCastException.
                Assert.Throws<InvalidCastException>(() => SsisPackageWrapper.Instance.Load());
            }
            finally
            {
                SsisPackageWrapper.Instance.TransferModifiersXml = savedModifiers;
                GlobalsRegistry.Product = savedProduct;
                File.Delete(file);
            }
        }

        [Fact]
        public void RemovingAnExecutableLinksItsNeighbours()
        {
            // Three executables in a chain, first to middle to last, joined by the two constraints
            // added next.
            Package package = new Package();
            Sequence first = SsisStructureWriter.Instance.CreateSequence("First", package);
            TaskHost middle = SsisStructureWriter.Instance.CreateSQLTask(package, "Middle");
            Sequence last = SsisStructureWriter.Instance.CreateSequence("Last", package);
            package.PrecedenceConstraints.Add(first, middle);
            package.PrecedenceConstraints.Add(middle, last);

            // The wrapper has to drop middle and replace its two constraints with one from first
            // to last.
            SsisPackageWrapper.Instance.RemoveExecutableFromContainer(package, middle);

            Assert.Equal(2, package.Executables.Count);
            // Counting makes sure exactly one constraint was checked; two constraints or none fail
            // the final assert.
            int count = 0;
            foreach (PrecedenceConstraint constraint in package.PrecedenceConstraints)
            {
                Assert.Same(first, constraint.PrecedenceExecutable);
                Assert.Same(last, constraint.ConstrainedExecutable);
                count++;
            }
            Assert.Equal(1, count);
        }

        /// <summary>
        /// A NAV source database on SQL Server holding the tables given; it reaches no server.
        /// </summary>
        private class NavSource : ErpNAVSQLServerDatabase
        {
            /// <summary>
            /// The base constructor takes server, database, an integrated-security flag and two
            /// empty strings; SetDriver then swaps in a driver whose queries return null.
            /// </summary>
            public NavSource(params ErpTable[] tables)
                : base("localhost", "CRONUS", true, "", "")
            {
                // The driver gets the same server, database and security setting as the base
                // constructor.
                SetDriver(new NoServerDriver { Server = "localhost", Database = "CRONUS", IntegratedSecurity = true });
                // The given tables form the source's table list, which ReadTable searches.
                Tables.AddRange(tables);
            }

            public override DbConnection GetConnection()
            {
                // A new SqlConnection with no connection string; no server is contacted unless it
                // is opened.
                return new SqlConnection();
            }

            public override ErpTable ReadTable(string TableName)
            {
                // Matches the full name, prefix included as SourceTable builds it, and returns
                // null when no table matches.
                return Tables.Find(t => t.Name == TableName);
            }
        }

        /// <summary>
        /// A SQL Server driver whose ExecuteSQL returns null for any statement and limit.
        /// </summary>
        private class NoServerDriver : ErpSqlServerDriver
        {
            public override DataTable ExecuteSQL(string sql, int limit)
            {
                // No connection is opened; callers get null instead of a DataTable.
                return null;
            }
        }

        /// <summary>
        /// Builds a source table whose name is the company prefix plus the name given, with one
        /// name-only column per string; e.g. SourceTable(23, "Vendor", "No_") gives id 23, the
        /// prefixed name Vendor and one column No_.
        /// </summary>
        private static ErpTable SourceTable(int id, string name, params string[] columns)
        {
            ErpTable table = new ErpTable { Id = id, Name = "CRONUS$" + name };
            foreach (string column in columns)
            {
                table.Columns.Add(new ErpSourceColumn { Name = column });
            }
            return table;
        }

        [Fact]
        public void InstallWritesTheMasterAndTransferPackagesOfTheChosenAreas()
        {
            // NAV 2016 with a second business area, Purchase, whose extra table dVendor is transferred when it is chosen.
            string versions = Path.Combine(EnvironmentSettings.Instance.AcceleratorDirectory.FullName, "Versions");
            // The shipped 2016 folder is the template the product files are copied from; product
            // is a sibling folder the test creates and deletes.
            string nav = Path.Combine(versions, "NAV", "2016");
            string product = Path.Combine(versions, "NAV", "2016SsisTest");
            // The suite's server (the logs are kept beside it) and the package store.
            string root = Path.Combine(Path.GetTempPath(), "suite" + Guid.NewGuid().ToString("N"));
            // Packages saved through the store land in its Packages subfolder, as in the first
            // test.
            string packages = Path.Combine(root, "SsisStore", "Packages");
            // Every registry value and the store variable changed below are saved here and
            // restored in finally.
            AccProduct savedProduct = GlobalsRegistry.Product;
            System.Xml.XmlDocument savedModifiers = SsisPackageWrapper.Instance.TransferModifiersXml;
            string savedPlatform = AcceleratorRegistry.Instance.PlatformName;
            int savedVersion = AcceleratorRegistry.Instance.PlatformVersion;
            string savedStore = Environment.GetEnvironmentVariable(Application.StorePathVariable);
            try
            {
                Directory.CreateDirectory(product);
                // Accelerator.xml is copied with one more area, Purchase, whose key PURCHASE is
                // what Install(true) includes.
                File.WriteAllText(Path.Combine(product, "Accelerator.xml"), File.ReadAllText(Path.Combine(nav, "Accelerator.xml"))
                    .Replace("</business>", "<area name=\"Purchase\" licensekey=\"PURCHASE\" /></business>"));
                // TransferModifiers.xml gains a table Vendor to dVendor tied to area PURCHASE, so
                // dVendor appears in the transfer package only when that area is chosen.
                File.WriteAllText(Path.Combine(product, "TransferModifiers.xml"), File.ReadAllText(Path.Combine(nav, "TransferModifiers.xml"))
                    .Replace("</extra>", "<table source=\"Vendor\" destination=\"dVendor\" area=\"PURCHASE\"><column source=\"No_\" destination=\"VendorNo\" datatype=\"nvarchar\" length=\"20\" /></table></extra>"));

                // As the main form (build bianav2019), the product page (NAV 2016 on SQL Server), the source page and
                // the data mart page set it up.
                Accelerator.Core.DataAccess.ObjectFactory.InitializeObjectFactory();
                // The platform version is set to 2019.
                AcceleratorRegistry.Instance.PlatformVersion = 2019;
                // SubFolder names the copied folder, so the product's files are read from the copy
                // with the Purchase area.
                GlobalsRegistry.Product = new AccProduct { Id = "dynamicsnav", Version = "2016", Folder = "NAV", SubFolder = "2016SsisTest" };
                // The source platform is SQL Server and the SSIS writer type is TypeA.
                PlatformRegistry.Instance.DatabasePlatform = ErpDatabasePlatform.SqlServer;
                PlatformRegistry.Instance.SsisWriterType = SsisWriterType.TypeA;
                GlobalsRegistry.Data = new DynamicsNAVAcceleratorData();
                GlobalsRegistry.Data.SsdeInstanceName = "localhost";
                GlobalsRegistry.Data.SsdeIntegratedSecurity = true;
                // Four source tables, Vendor among them, so the Purchase transfer has a source
                // table when its area is chosen.
                NavSource source = new NavSource(SourceTable(18, "Customer", "No_", "Name", "Blocked"),
                    SourceTable(21, "Cust_ Ledger Entry", "Customer No_", "Posting Date", "Sales (LCY)"),
                    SourceTable(13, "Salesperson_Purchaser", "Code", "Name"), SourceTable(23, "Vendor", "No_"));
                // One company on this source; the transfer package name is built from the company
                // name.
                CompanyRegistry.Instance.Companies = new List<AcceleratorCompany> { new AcceleratorCompany(source) { Id = 1, Name = "CRONUS" } };

                AcceleratorRegistry.Instance.PlatformName = "SqlServer";
                // Logging starts before the steps run; Stop in finally ends it even when an
                // assertion fails.
                InstallationLog.Start(root);
                // The store is redirected under the temporary root, so the packages are read from
                // there below.
                Environment.SetEnvironmentVariable(Application.StorePathVariable, Path.Combine(root, "SsisStore"));

                // With only SALES chosen, the master package refers to the company's transfer
                // package by its file name, and the transfer package holds dCustomer but not
                // dVendor.
                Install(false);
                Assert.Contains("MELMETIX BIA NAV CRONUS.dtsx", File.ReadAllText(Path.Combine(packages, "MELMETIX BIA NAV.dtsx")));
                string transfers = File.ReadAllText(Path.Combine(packages, "MELMETIX BIA NAV CRONUS.dtsx"));
                Assert.Contains("[dbo].[dCustomer]", transfers);
                Assert.DoesNotContain("[dbo].[dVendor]", transfers);

                // Installing again with Purchase chosen rewrites the same transfer package, which
                // now holds dVendor as well.
                Install(true);
                transfers = File.ReadAllText(Path.Combine(packages, "MELMETIX BIA NAV CRONUS.dtsx"));
                Assert.Contains("[dbo].[dCustomer]", transfers);
                Assert.Contains("[dbo].[dVendor]", transfers);
            }
            finally
            {
                // Reload needs a product, so a known one is set when none was saved; reloading
                // drops the Purchase area of the copied folder before the saved product, possibly
                // null, comes back.
                GlobalsRegistry.Product = savedProduct ?? GlobalsRegistry.Products[0];
                BusinessAreasRegistry.Instance.Reload();
                GlobalsRegistry.Product = savedProduct;
                SsisPackageWrapper.Instance.TransferModifiersXml = savedModifiers;
                AcceleratorRegistry.Instance.PlatformName = savedPlatform;
                AcceleratorRegistry.Instance.PlatformVersion = savedVersion;
                Environment.SetEnvironmentVariable(Application.StorePathVariable, savedStore);
                // Removes the copied product folder.
                Directory.Delete(product, true);
                InstallationLog.Stop(root);
            }
        }

        /// <summary>
        /// The areas chosen on the product page; the model page builds the data warehouse and the transfers from the
        /// template the SSIS wrapper loads; the installation page then runs its steps up to the SSIS package.
        /// </summary>
        private static void Install(bool purchase)
        {
            // Reloading first makes each call start from the area list in the product's
            // Accelerator.xml.
            BusinessAreasRegistry.Instance.Reload();
            // An area is included when its key is SALES, or in every case when purchase is true;
            // e.g. purchase false with SALES and PURCHASE includes only SALES.
            BusinessAreasRegistry.Instance.BusinessAreas.ForEach(a => a.Included = a.LicenseKey == "SALES" || purchase);
            DatawarehouseFactory.Instance.Datawarehouse.LoadDatawarehouse(true);
            // CascadingFolder resolves the product's SSISPackage.dtsx; the wrapper is given that
            // file, Load reads it, and only then are the transfer models initialized.
            SsisPackageWrapper.Instance.InitializeWrapper(new Application(), CascadingFolder.Instance.GetFile("SSISPackage.dtsx").FullName);
            SsisPackageWrapper.Instance.Load();
            TransferModelRepository.Instance.Initialize();
            // The steps report to a ListView, so one is made here and disposed afterwards.
            using (System.Windows.Forms.ListView actions = new System.Windows.Forms.ListView())
            {
                // Source information is collected before the SSIS package is imported, in this
                // order.
                foreach (string id in new[] { "InstCollectSourceInfo", "InstImportSsisPackage" })
                {
                    // The callback does nothing; the result is read off the step's Status and
                    // Message after Execute.
                    Installation step = new Installation(id, id, a => { }, actions);
                    step.Execute();
                    // The step id and its message go into the failure text, so a failing step is
                    // named.
                    Assert.True(step.Status == ActionStatus.Success, id + ": " + step.Message);
                }
            }
        }

        /// <summary>
        /// Linear search of a container's executables; each is cast to DtsContainer to read its
        /// Name, the first match is returned and null when none has the name.
        /// </summary>
        private static Executable FindByName(Executables executables, string name)
        {
            foreach (Executable executable in executables)
            {
                if (((DtsContainer)executable).Name == name)
                {
                    return executable;
                }
            }
            return null;
        }

        [Fact]
        public void WhereClauseKeepsAndInsideAQuotedValue()
        {
            // The AND inside the quoted value must not split the clause, so the parser yields two
            // items, not three.
            List<Accelerator.Core.SSIS.Model.ModelWhereItem> items = new SsisWhereParser().LoadWhereItems("[Name] = 'Smith and Sons' AND [No_] = ?");

            Assert.Equal(2, items.Count);
            Assert.Equal("Name", items[0].ColumnName);
            // The fixed value keeps its quotes.
            Assert.Equal("'Smith and Sons'", items[0].ColumnValue);
            Assert.Equal(Accelerator.Core.SSIS.Model.WhereType.FixedValue, items[0].WhereType);
            Assert.Equal("No_", items[1].ColumnName);
            // A ? makes the item Parameterized; its value is not checked.
            Assert.Equal(Accelerator.Core.SSIS.Model.WhereType.Parameterized, items[1].WhereType);
        }

        [Fact]
        public void AreaBlocksKeepTheSqlAroundThemAndHonourAll()
        {
            // The chosen areas, in upper case as in the block headers.
            List<string> areas = new List<string> { "SALES", "PURCHASE" };
            // The SQL before the block must stay; the block is tagged ALL and lists only chosen
            // areas, so its body is kept while both marker comments go.
            string sql = "delete from [dSales]\n/*BEGIN BIA AREAS ALL: SALES;PURCHASE*/insert into [dSales] select 1\n/*END BIA AREAS*/";

            string result = Accelerator.Data.SsisSqlHelper.Instance.RemoveBusinessAreaComments(sql, areas);

            Assert.Contains("delete from [dSales]", result);
            Assert.Contains("insert into [dSales] select 1", result);
            // Neither the BEGIN nor the END marker may remain.
            Assert.DoesNotContain("BIA AREAS", result);
            // Blocks of areas that are not chosen leave nothing, so the SQL task is dropped.
            Assert.Equal("", Accelerator.Data.SsisSqlHelper.Instance.RemoveBusinessAreaComments(
                "/*BEGIN BIA AREAS: FINANCE*/select 1\n/*END BIA AREAS*/\n/*BEGIN BIA AREAS: HR*/select 2\n/*END BIA AREAS*/\n", areas));
        }

        /// <summary>
        /// An OLE DB source reading the SQL given, its pipe ending in an OLE DB destination into dCustomer.
        /// </summary>
        private static SsisPump SqlCommandPump(string sql)
        {
            // A fresh package for each call, so pumps built in different tests share nothing.
            Package package = new Package();
            TaskHost flow = SsisStructureWriter.Instance.CreateDataFlowTask(package, "Transfer all tables");
            MainPipe pipe = (MainPipe)flow.InnerObject;
            IDTSComponentMetaData90 source = pipe.ComponentMetaDataCollection.New();
            // The class ID is set before Instantiate, which needs it.
            source.ComponentClassID = "DTSAdapter.OLEDBSource.7";
            CManagedComponentWrapper sourceInstance = source.Instantiate();
            sourceInstance.ProvideComponentProperties();
            source.Name = "Customer";
            // AccessMode 2 makes the OLE DB source read the SqlCommand property set next.
            sourceInstance.SetComponentProperty("AccessMode", 2);
            sourceInstance.SetComponentProperty("SqlCommand", sql);
            IDTSComponentMetaData90 destination = pipe.ComponentMetaDataCollection.New();
            destination.ComponentClassID = "DTSAdapter.OLEDBDestination.7";
            destination.Instantiate().ProvideComponentProperties();
            destination.Name = "dCustomer";
            destination.Instantiate().SetComponentProperty("OpenRowset", "[dbo].[dCustomer]");
            // SsisDataPump takes the source table from StartComponent and the target from
            // EndComponent; both are also listed in Components.
            SsisPump pump = new SsisPump { StartComponent = source, EndComponent = destination };
            pump.Components.Add(source);
            pump.Components.Add(destination);
            return pump;
        }

        [Fact]
        public void SqlCommandPumpTakesTheTableAfterItsSchema()
        {
            // The part after the schema is taken with its brackets dropped, from the SELECT's FROM
            // as from the destination's [dbo].[dCustomer].
            SsisDataPump pump = new SsisDataPump(SqlCommandPump("SELECT [No_],[Name] FROM [dbo].[CRONUS$Customer]"));

            Assert.Equal("CRONUS$Customer", pump.SourceTableName);
            Assert.Equal("dCustomer", pump.TargetTableName);
        }

        [Fact]
        public void SqlCommandPumpReadsATableNameWithoutBrackets()
        {
            // Without brackets the name still ends before the WHERE: dbo.Customer gives Customer.
            SsisDataPump pump = new SsisDataPump(SqlCommandPump("SELECT No_, Name FROM dbo.Customer WHERE Blocked = 0"));

            Assert.Equal("Customer", pump.SourceTableName);
        }

        [Fact]
        public void GpCompanyLoopReadsTheTableTheCompanyLoadFills()
        {
            // Data, companies, product, modifier XML and platform name are changed below and
            // restored in finally.
            AcceleratorData savedData = GlobalsRegistry.Data;
            List<AcceleratorCompany> savedCompanies = CompanyRegistry.Instance.Companies;
            AccProduct savedProduct = GlobalsRegistry.Product;
            System.Xml.XmlDocument savedModifiers = SsisPackageWrapper.Instance.TransferModifiersXml;
            string savedPlatform = AcceleratorRegistry.Instance.PlatformName;
            try
            {
                // The SSIS wrapper loads the master package of the product chosen when it is first used.
                GlobalsRegistry.Product = new AccProduct { Id = "dynamicsnav", Version = "2016", Folder = "NAV", SubFolder = "2016" };
                AcceleratorRegistry.Instance.PlatformName = "SqlServer";
                // GetUninitializedObject creates the data object without running its constructor;
                // only the target connection name is then set.
                AcceleratorData data = (AcceleratorData)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(DynamicsNAVAcceleratorData));
                data.SsisTargetConnectionName = "Destination";
                GlobalsRegistry.Data = data;
                // A single company with its database name set.
                CompanyRegistry.Instance.Companies = new List<AcceleratorCompany> { new AcceleratorCompany { Id = 1, Name = "Fabrikam", DatabaseName = "TWO" } };
                // The package gets both connection managers by name only, with no connection
                // strings.
                Package package = new Package();
                package.Connections.Add("OLEDB").Name = "GP System";
                package.Connections.Add("OLEDB").Name = "Destination";
                Sequence initialize = SsisStructureWriter.Instance.CreateSequence("Initialize", package);

                // The load flow fills a table, and the record-set flow in the DynamicsGP mode
                // reads the list the company loop walks; both go into the Initialize sequence.
                TaskHost load = SsisStructureWriter.Instance.CreateDynamicsGPCompanyLoadFlow(package, initialize);
                TaskHost loopList = SsisStructureWriter.Instance.CreateRecordSetLoadFlow(package, initialize, RecordSetMode.DynamicsGP);

                // Takes the OpenRowset of the load flow's OLE DB destination; with several
                // destinations the last one would win.
                string filled = null;
                foreach (IDTSComponentMetaData90 component in ((MainPipe)load.InnerObject).ComponentMetaDataCollection)
                    if (component.ObjectType == DTSObjectType.OLEDBDestination)
                        filled = (string)component.CustomPropertyCollection["OpenRowset"].Value;
                // Takes the SqlCommand of the record-set flow's source, matched by class ID prefix
                // so any version of the OLE DB source counts.
                string read = null;
                foreach (IDTSComponentMetaData90 component in ((MainPipe)loopList.InnerObject).ComponentMetaDataCollection)
                    if (component.ComponentClassID.StartsWith("DTSAdapter.OLEDBSource"))
                        read = (string)component.CustomPropertyCollection["SqlCommand"].Value;
                // The table the GP set-up empties before the load (ConfigureSsisPackageAction, "truncate wdCompany").
                Assert.Equal("[dbo].[wdCompany]", filled);
                // The read query must end in " from " plus the filled table without its schema;
                // e.g. [dbo].[wdCompany] gives " from [wdCompany]".
                Assert.EndsWith(" from " + filled.Replace("[dbo].", ""), read);
            }
            finally
            {
                // Each shared value is put back even when an assertion failed.
                GlobalsRegistry.Data = savedData;
                CompanyRegistry.Instance.Companies = savedCompanies;
                GlobalsRegistry.Product = savedProduct;
                SsisPackageWrapper.Instance.TransferModifiersXml = savedModifiers;
                AcceleratorRegistry.Instance.PlatformName = savedPlatform;
            }
        }
    }
}
