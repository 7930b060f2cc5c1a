using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Accelerator.Core.InstallationActions;
using Accelerator.Registry;
using MELMETIX.CubeDocumentation;
using Microsoft.AnalysisServices;
using Xunit;

namespace Accelerator.Tests
{
    public class AnalysisServicesTests : IDisposable
    {
        private const string Xmla =
            "<Create xmlns=\"http://schemas.microsoft.com/analysisservices/2003/engine\"><ObjectDefinition>" +
            "<Database xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><ID>Sales</ID><Name>Sales</Name>" +
            "<Dimensions><Dimension><ID>Customer</ID><Name>Customer</Name><Attributes><Attribute><ID>Customer</ID><Name>Customer</Name><Usage>Key</Usage>" +
            "<KeyColumns><KeyColumn><DataType>WChar</DataType><Source xsi:type=\"ColumnBinding\"><TableID>dbo_Customer</TableID><ColumnID>No</ColumnID></Source></KeyColumn></KeyColumns>" +
            "<NameColumn><DataType>WChar</DataType><Source xsi:type=\"ColumnBinding\"><TableID>dbo_Customer</TableID><ColumnID>Name</ColumnID></Source></NameColumn>" +
            "</Attribute></Attributes></Dimension></Dimensions>" +
            "<Cubes><Cube><ID>Sales</ID><Name>Sales</Name>" +
            "<Dimensions><Dimension><ID>Customer</ID><Name>Customer</Name><DimensionID>Customer</DimensionID></Dimension></Dimensions>" +
            "<MeasureGroups><MeasureGroup><ID>Sales Lines</ID><Name>Sales Lines</Name>" +
            "<Measures><Measure><ID>Amount</ID><Name>Amount</Name><Source><DataType>Double</DataType><Source xsi:type=\"ColumnBinding\"><TableID>dbo_SalesLine</TableID><ColumnID>Amount</ColumnID></Source></Source></Measure></Measures>" +
            "<Dimensions><Dimension xsi:type=\"RegularMeasureGroupDimension\"><CubeDimensionID>Customer</CubeDimensionID>" +
            "<Attributes><Attribute><AttributeID>Customer</AttributeID><Type>Granularity</Type></Attribute></Attributes></Dimension></Dimensions>" +
            "</MeasureGroup></MeasureGroups></Cube></Cubes></Database></ObjectDefinition></Create>";

        private readonly string folder;

        public AnalysisServicesTests()
        {
            folder = Path.Combine(Path.GetTempPath(), "amo-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "127.0.0.1"));
            Environment.SetEnvironmentVariable("AnalysisServicesStore", folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void DemoInstallRestoresTheShippedCubeDatabase()
        {
            AccProduct savedProduct = GlobalsRegistry.Product;
            AcceleratorData savedData = GlobalsRegistry.Data;
            string suite = Path.Combine(folder, "Suite");
            string name;
            try
            {
                // The demo product with its data, and the cube server the user chose.
                GlobalsRegistry.Product = new AccProduct { Id = "demo", Version = "1", Folder = "Demo", SubFolder = "Demo" };
                GlobalsRegistry.Data = new DemoAcceleratorData();
                GlobalsRegistry.Data.AnalysisServicesInstanceName = "127.0.0.1";
                name = GlobalsRegistry.Data.SsasDatabaseName;
                InstallationLog.Start(suite);

                Installation restore = new Installation("InstRestoreCubeDatabase", "", delegate { }, new ListView());
                restore.Execute();
                Assert.Equal(ActionStatus.Success, restore.Status);
            }
            finally
            {
                InstallationLog.Stop(suite);
                GlobalsRegistry.Product = savedProduct;
                GlobalsRegistry.Data = savedData;
            }

            Server server = new Server();
            server.Connect("Data Source=127.0.0.1");
            Assert.Equal("Sales", Assert.Single(server.Databases.GetByName(name).Cubes).Name);
        }

        [Fact]
        public void DocumentationWriterDocumentsADatabaseStoredOnTheServer()
        {
            Server server = new Server();
            server.Connect("Data Source=127.0.0.1");
            foreach (XmlaResult result in server.Execute(Xmla))
            {
                Assert.Empty(result.Messages);
            }
            MeasureGroup measureGroup = server.Databases["Sales"].Cubes["Sales"].MeasureGroups["Sales Lines"];
            Measure quantity = new Measure("Quantity", "Quantity");
            quantity.Source = new DataItem("dbo_SalesLine", "Quantity", System.Data.OleDb.OleDbType.Double);
            measureGroup.Measures.Add(quantity);
            server.Databases["Sales"].Update();
            server.Disconnect();

            DocumentationWriterInput input = new DocumentationWriterInput();
            input.CubeServerName = "127.0.0.1";
            input.CubeDatabaseName = "Sales";
            input.OutputFileName = Path.Combine(folder, "Sales.html");
            new DocumentationWriter(input).CreateOutput();

            string html = File.ReadAllText(input.OutputFileName);
            Assert.Contains("Sales Lines", html);
            Assert.Contains("Amount", html);
            Assert.Contains("SalesLine.Quantity", html);
        }

        [Fact]
        public void DocumentationWriterTranslatesAnXmlaFileWithTransformations()
        {
            string xmlaFile = Path.Combine(folder, "CubeDatabase.xmla");
            File.WriteAllText(xmlaFile, Xmla);
            string metaDataFile = Path.Combine(folder, "MetaData.xml");
            File.WriteAllText(metaDataFile, "<languagedriver><database name=\"BIA\"><cube name=\"Sales\"><da>Salg</da>" +
                "<measure name=\"Amount\"><da>Beloeb</da></measure></cube></database></languagedriver>");
            DocumentationTransformation transformation = new DocumentationTransformation();
            transformation.SourceTable = "Sales Line";
            transformation.TargetTable = "tstageSalesLine";
            DocumentationColumnTransformation column = new DocumentationColumnTransformation();
            column.SourceColumn = "Line Amount";
            column.DestinationColumn = "Amount";
            transformation.Transformations.Add(column);

            DocumentationWriterInput input = new DocumentationWriterInput();
            input.XMLAFileName = xmlaFile;
            input.MetaDataFileName = metaDataFile;
            input.MetaDataConnectionName = "BIA";
            input.MetaDataLanguageCode = "da";
            input.Transformations = new List<DocumentationTransformation> { transformation };
            input.OutputFileName = Path.Combine(folder, "Translated.html");
            MELMETIX.CubeDocumentation.Translator.metadataXml = null;
            new DocumentationWriter(input).CreateOutput();

            string html = File.ReadAllText(input.OutputFileName);
            Assert.Contains("Salg", html);
            Assert.Contains("Beloeb", html);
            Assert.Contains("fSalesLine", html);
            Assert.Contains("Line Amount", html);
        }

        [Fact]
        public void DocumentationWriterTakesAnAmpersandInTheSolutionNameAndAnUnclosedCommentInTheScript()
        {
            string xmlaFile = Path.Combine(folder, "CubeDatabase.xmla");
            File.WriteAllText(xmlaFile, Xmla.Replace("</MeasureGroups></Cube>", "</MeasureGroups><MdxScripts><MdxScript><ID>MdxScript</ID><Name>MdxScript</Name>" +
                "<Commands><Command><Text>-- was /* Margin\nCREATE MEMBER CURRENTCUBE.[MEASURES].[Margin] AS [Measures].[Amount] * 2, VISIBLE = 1;</Text></Command></Commands>" +
                "</MdxScript></MdxScripts></Cube>"));
            DocumentationWriterInput input = new DocumentationWriterInput();
            input.XMLAFileName = xmlaFile;
            input.SolutionName = "Sales & Service";
            input.OutputFileName = Path.Combine(folder, "Solution.html");

            Assert.True(System.Threading.Tasks.Task.Run(() => new DocumentationWriter(input).CreateOutput()).Wait(TimeSpan.FromMinutes(1)));

            string html = File.ReadAllText(input.OutputFileName);
            Assert.Contains("Sales &amp; Service", html);
            Assert.Contains("Margin", html);
        }
    }
}
