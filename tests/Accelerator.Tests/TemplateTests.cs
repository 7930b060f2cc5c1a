/*
 * Tests two writers of generated files that depend on GlobalsRegistry.Data and registry settings:
 * BIDSSolutionWriter's solution text and ConfigureInMemoryETLAction's ETL project. Each test makes
 * its data object with GetUninitializedObject and sets only the fields it needs. The writer then
 * runs into a temporary folder, and in finally the registries are restored and the folder deleted.
 * Private members of the solution writer are reached by reflection, through SetField and a direct
 * call of CreateSolutionOutput.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using Accelerator.Core.InstallationActions;
using Accelerator.Registry;
using Accelerator.Utilities;
using Xunit;

namespace Accelerator.Tests
{
    public class TemplateTests
    {
        [Fact]
        public void SolutionTextCarriesCubeDatabaseNameAndPlatformHeader()
        {
            DirectoryInfo root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "slntest" + Guid.NewGuid().ToString("N")));
            AcceleratorData savedData = GlobalsRegistry.Data;
            int savedVersion = AcceleratorRegistry.Instance.PlatformVersion;
            try
            {
                // GetUninitializedObject skips the constructor, so the cube database name is the
                // one field set.
                AcceleratorData data = (AcceleratorData)FormatterServices.GetUninitializedObject(typeof(DynamicsNAVAcceleratorData));
                data.SsasDatabaseName = "SalesCube";
                GlobalsRegistry.Data = data;
                // Platform version 2016 selects the format version and header the asserts check.
                AcceleratorRegistry.Instance.PlatformVersion = 2016;

                BIDSSolutionWriter writer = new BIDSSolutionWriter(root);
                // CreateOutput sets the project names this way before it writes the solution.
                SetField(writer, "SSASProjectName", data.SsasDatabaseName + " SSAS");
                SetField(writer, "SSISProjectName", "Package SSIS");
                // CreateSolutionOutput is private, so it is called by reflection with the root
                // folder; its return value is the error, null on success.
                object error = typeof(BIDSSolutionWriter).GetMethod("CreateSolutionOutput", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(writer, new object[] { root });

                Assert.Null(error);
                // The solution file is named after the cube database name.
                string solution = File.ReadAllText(Path.Combine(root.FullName, "SalesCube.sln"));
                Assert.Contains("Format Version 14.00", solution);
                Assert.Contains("# Visual Studio 2015", solution);
                // The analysis project is named after the database name plus " SSAS" and sits in a
                // folder of the same name.
                Assert.Contains("\"SalesCube SSAS\", \"SalesCube SSAS\\SalesCube SSAS.dwproj\"", solution);
                Assert.Contains("\"Package SSIS\\Package SSIS.dtproj\"", solution);
                Assert.DoesNotContain("ProjectGUID", solution);
            }
            finally
            {
                GlobalsRegistry.Data = savedData;
                AcceleratorRegistry.Instance.PlatformVersion = savedVersion;
                root.Delete(true);
            }
        }

        [Fact]
        public void ShiftedCalendarAddsFiscalPeriodOperationToEtlProject()
        {
            // The root is not created here; it is deleted in finally only if the action created
            // it.
            string root = Path.Combine(Path.GetTempPath(), "etltpl" + Guid.NewGuid().ToString("N"));
            AcceleratorData savedData = GlobalsRegistry.Data;
            bool savedShifted = AcceleratorTimeRegistry.Instance.UseShiftedCalendar;
            try
            {
                AcceleratorData data = (AcceleratorData)FormatterServices.GetUninitializedObject(typeof(DynamicsNAVAcceleratorData));
                // The ETL and data folders lie under the temporary root; the package and database
                // names go into the project.
                data.InMemoryETLFolder = Path.Combine(root, "etl");
                data.InMemoryDataFolder = Path.Combine(root, "data");
                data.SsisTargetPackageName = "Package";
                data.SsdeDatabaseName = "Mart";
                GlobalsRegistry.Data = data;
                XmlDocument model = new XmlDocument();
                // The model's transfers list is empty, so the operations in the project come from
                // the shifted calendar.
                model.LoadXml("<inMemoryModel><etl><transfers/></etl></inMemoryModel>");
                GlobalsRegistry.Instance.InMemoryXml = model;
                AcceleratorTimeRegistry.Instance.UseShiftedCalendar = true;

                string message;
                // Execute returns the status and hands back its message through the out parameter.
                Assert.Equal(ActionStatus.Success, new ConfigureInMemoryETLAction().Execute(out message));
                XmlDocument project = new XmlDocument();
                // The project file is named after SsisTargetPackageName with .improj, in the ETL
                // folder.
                project.Load(Path.Combine(root, "etl", "Package.improj"));
                // Three operations, Period, PeriodCalendar and PeriodFiscal, each holding the
                // source text of its class.
                Assert.Equal(3, project.SelectNodes("/ETLProject/operations/operation").Count);
                Assert.Contains("class Period", project.SelectSingleNode("//operation[@name='Period']").InnerText);
                Assert.Contains("class PeriodCalendar", project.SelectSingleNode("//operation[@name='PeriodCalendar']").InnerText);
                Assert.Contains("class PeriodFiscal", project.SelectSingleNode("//operation[@name='PeriodFiscal']").InnerText);
            }
            finally
            {
                GlobalsRegistry.Data = savedData;
                // InMemoryXml is cleared to null rather than restored to a saved value.
                GlobalsRegistry.Instance.InMemoryXml = null;
                AcceleratorTimeRegistry.Instance.UseShiftedCalendar = savedShifted;
                if (Directory.Exists(root))
                {
                    Directory.Delete(root, true);
                }
            }
        }

        /// <summary>
        /// Sets a private instance field by name; with a wrong name GetField returns null and the
        /// call throws NullReferenceException.
        /// </summary>
        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
