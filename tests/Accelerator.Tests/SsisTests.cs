using System;
using System.IO;
using Accelerator.Core.SSIS.SsisWriter;
using Accelerator.Core.SSIS.Wrapper;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask;
using Xunit;

namespace Accelerator.Tests
{
    public class SsisTests
    {
        [Fact]
        public void PackageBuiltByTheStructureWriterKeepsItsStructureInTheStore()
        {
            string store = Path.Combine(Path.GetTempPath(), "SsisStoreTest" + Guid.NewGuid().ToString("N"));
            string saved = Environment.GetEnvironmentVariable(Application.StorePathVariable);
            Environment.SetEnvironmentVariable(Application.StorePathVariable, store);
            try
            {
                Package package = new Package();
                package.Name = "Store Test";
                package.Variables.Add("ParentDataAreaID", false, "User", "dat");
                ConnectionManager destination = package.Connections.Add("OLEDB");
                destination.Name = "Destination";
                destination.ConnectionString = "Data Source=localhost;Initial Catalog=DW";

                Sequence initialize = SsisStructureWriter.Instance.CreateSequence("Initialize", package);
                TaskHost truncate = SsisStructureWriter.Instance.CreateSQLTask(initialize, "Truncate tables");
                ((ExecuteSQLTask)truncate.InnerObject).Connection = destination.Name;
                ((ExecuteSQLTask)truncate.InnerObject).SqlStatementSource = "truncate table dCompany";
                ForEachLoop loop = SsisStructureWriter.Instance.CreateForEachLoop(package, "Transfer");
                TaskHost flow = SsisStructureWriter.Instance.CreateDataFlowTask(loop, "Transfer all tables");
                IDTSComponentMetaData90 target = ((MainPipe)flow.InnerObject).ComponentMetaDataCollection.New();
                target.ComponentClassID = "DTSAdapter.OLEDBDestination.2";
                target.Instantiate().ProvideComponentProperties();
                target.Name = "dCompany";
                target.RuntimeConnectionCollection[0].ConnectionManagerID = destination.ID;
                target.RuntimeConnectionCollection[0].ConnectionManager = DtsConvert.ToConnectionManager90(destination);
                target.Instantiate().SetComponentProperty("OpenRowset", "[dbo].[dCompany]");
                package.PrecedenceConstraints.Add(initialize, loop);

                Application app = new Application();
                app.SaveToDtsServer(package, null, "File System\\Store Test", "localhost");
                Assert.True(File.Exists(Path.Combine(store, "Packages", "Store Test.dtsx")));
                Package loaded = app.LoadFromDtsServer("File System\\Store Test", "localhost", null);

                Assert.Equal("Store Test", loaded.Name);
                Assert.Equal("dat", loaded.Variables["User::ParentDataAreaID"].Value);
                Assert.Equal(2, loaded.Executables.Count);
                Sequence loadedInitialize = (Sequence)FindByName(loaded.Executables, "Initialize");
                ForEachLoop loadedLoop = (ForEachLoop)FindByName(loaded.Executables, "Transfer");
                ExecuteSQLTask loadedSql = (ExecuteSQLTask)((TaskHost)FindByName(loadedInitialize.Executables, "Truncate tables")).InnerObject;
                Assert.Equal("truncate table dCompany", loadedSql.SqlStatementSource);
                Assert.Equal("Destination", loadedSql.Connection);
                PrecedenceConstraintEnumerator constraints = loaded.PrecedenceConstraints.GetEnumerator();
                Assert.True(constraints.MoveNext());
                Assert.Same(loadedInitialize, constraints.Current.PrecedenceExecutable);
                Assert.Same(loadedLoop, constraints.Current.ConstrainedExecutable);
                MainPipe loadedPipe = (MainPipe)((TaskHost)FindByName(loadedLoop.Executables, "Transfer all tables")).InnerObject;
                foreach (IDTSComponentMetaData90 component in loadedPipe.ComponentMetaDataCollection)
                {
                    Assert.Equal(DTSObjectType.OLEDBDestination, component.ObjectType);
                    Assert.Equal("[dbo].[dCompany]", component.CustomPropertyCollection["OpenRowset"].Value);
                    Assert.Equal(destination.ID, component.RuntimeConnectionCollection[0].ConnectionManagerID);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable(Application.StorePathVariable, saved);
                if (Directory.Exists(store))
                    Directory.Delete(store, true);
            }
        }

        [Fact]
        public void RemovingAnExecutableLinksItsNeighbours()
        {
            Package package = new Package();
            Sequence first = SsisStructureWriter.Instance.CreateSequence("First", package);
            TaskHost middle = SsisStructureWriter.Instance.CreateSQLTask(package, "Middle");
            Sequence last = SsisStructureWriter.Instance.CreateSequence("Last", package);
            package.PrecedenceConstraints.Add(first, middle);
            package.PrecedenceConstraints.Add(middle, last);

            SsisPackageWrapper.Instance.RemoveExecutableFromContainer(package, middle);

            Assert.Equal(2, package.Executables.Count);
            int count = 0;
            foreach (PrecedenceConstraint constraint in package.PrecedenceConstraints)
            {
                Assert.Same(first, constraint.PrecedenceExecutable);
                Assert.Same(last, constraint.ConstrainedExecutable);
                count++;
            }
            Assert.Equal(1, count);
        }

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
    }
}
