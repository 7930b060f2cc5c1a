/*
 * Checks the wizard's use of outside components against inputs built on the spot. These are a
 * small .xlsx workbook written with ZipArchive by Row, WriteWorkbook and AddPart, a folder of
 * in-memory database files next to a loopback listener, and a shell script acting as the import
 * program. The deploy tests set the static GlobalsRegistry.Data and GlobalsRegistry.Instance
 * settings before calling DeployInMemoryDatabase.Execute, so they share process-wide state. Each
 * test that creates files or folders removes them in a finally block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using Accelerator;
using Accelerator.Core.InstallationActions;
using Accelerator.ERP_Database.Specific;
using Accelerator.MELMETIX_Settings;
using Xunit;

namespace Accelerator.Tests
{
    /// <summary>Outside libraries as the wizard calls them: the Excel reader and the in-memory database client.</summary>
    public class ExternalTests
    {
        /// <summary>Sheets become tables; the header row names the columns; a column whose cells
        /// mix numbers and text has no single type and is left out.</summary>
        [Fact]
        public void ExcelFileDatabaseReadsSheetsAsTypedTables()
        {
            // A GUID in the name keeps concurrent runs from sharing one workbook.
            string file = Path.Combine(Path.GetTempPath(), "ExternalTests-" + Guid.NewGuid().ToString("N") + ".xlsx");
            // In Customers, Mixed holds 5 in row 2 and the text x in row 3; Orders holds the
            // single number 9.5.
            WriteWorkbook(file,
                new[] { "Customers", Row(1, "No", "Name", "Mixed") + Row(2, 1, "Alpha", 5) + Row(3, 2, "Beta", "x") },
                new[] { "Orders", Row(1, "Amount") + Row(2, 9.5) });
            try
            {
                ErpExcelFileDatabase database = new ErpExcelFileDatabase(file, true);

                Assert.Equal(new[] { "Customers", "Orders" }, database.GetTables(true).ToArray());
                ErpTable customers = database.ReadTable("Customers");
                Assert.Equal(new[] { "No", "Name" }, customers.Columns.Select(c => c.Name).ToArray());
                // No holds only the numbers 1 and 2 and is still expected as decimal; Name holds
                // only text.
                Assert.Equal("decimal", customers.Columns[0].DataType.Datatype);
                Assert.Equal("nvarchar", customers.Columns[1].DataType.Datatype);
                // Header row 1 names the columns, so the preview has the two data rows 2 and 3.
                Assert.Equal(2, database.PreviewTable("Customers", null).Rows.Count);
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>The deploy step finds the solution's database on the in-memory server and unloads
        /// it; the other database stays.</summary>
        [Fact]
        public void DeployStepUnloadsExistingInMemoryDatabase()
        {
            // The client stand-in keeps the server's databases in this folder (no InMemoryServerDataFolder set).
            DirectoryInfo serverFolder = new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "InMemoryServerData"));
            // Deleting and recreating the folder removes files from earlier runs, so the file list
            // checked below holds only the two files written here.
            if (serverFolder.Exists)
            {
                serverFolder.Delete(true);
            }
            serverFolder.Create();
            // The file extension is the namespace of the client type, built the same way here
            // instead of written out.
            string extension = "." + typeof(targitdb.IPClient).Namespace;
            File.WriteAllText(Path.Combine(serverFolder.FullName, "Sales" + extension), "");
            File.WriteAllText(Path.Combine(serverFolder.FullName, "Other" + extension), "");

            // Port 0 lets the system pick a free port; once the listener is started, connections
            // to that port succeed, so the step finds a server at the address given below.
            TcpListener server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            try
            {
                // Only the in-memory settings matter here; the data class is not read from its files.
                AcceleratorData data = (AcceleratorData)FormatterServices.GetUninitializedObject(typeof(DemoAcceleratorData));
                data.InMemoryServer = "127.0.0.1";
                data.InMemoryPort = ((IPEndPoint)server.LocalEndpoint).Port;
                data.InMemoryUserName = "user";
                data.InMemoryPassword = "password";
                data.SsdeDatabaseName = "Sales";
                // These registries are static, so the settings stay in place for later tests in
                // the same process.
                GlobalsRegistry.Data = data;
                GlobalsRegistry.Instance.InMemoryDataFolder = serverFolder;
                // No file exists at this path, so the step fails after the unload;
                // Record.Exception keeps that failure from ending the test.
                GlobalsRegistry.Instance.InMemoryImportExecutable = Path.Combine(serverFolder.FullName, "missing-import.exe");

                string message;
                // The import program after the unload does not exist here; only the unload is checked.
                Record.Exception(() => new DeployInMemoryDatabase().Execute(out message));

                // GetFiles lists only the top folder, so Sales, the database named by
                // SsdeDatabaseName, must have left it while Other stays.
                Assert.Equal(new[] { "Other" + extension }, serverFolder.GetFiles().Select(f => f.Name).ToArray());
                Assert.True(File.Exists(Path.Combine(serverFolder.FullName, "unloaded", "Sales" + extension)));
            }
            finally
            {
                server.Stop();
            }
        }

        /// <summary>
        /// Builds one sheet row: strings become inline-string cells, other values numeric v cells,
        /// lettered from A. Row(2, 1, "Alpha", 5) gives A2 = 1, B2 = Alpha and C2 = 5.
        /// </summary>
        private static string Row(int number, params object[] values)
        {
            StringBuilder row = new StringBuilder("<row r=\"" + number + "\">");
            for (int i = 0; i < values.Length; i++)
            {
                string reference = (char)('A' + i) + number.ToString();
                if (values[i] is string)
                {
                    row.Append("<c r=\"" + reference + "\" t=\"inlineStr\"><is><t>" + values[i] + "</t></is></c>");
                }
                else
                {
                    // The invariant culture writes 9.5 with a dot whatever the machine's culture.
                    row.Append("<c r=\"" + reference + "\"><v>" + Convert.ToString(values[i], System.Globalization.CultureInfo.InvariantCulture) + "</v></c>");
                }
            }
            return row.Append("</row>").ToString();
        }

        /// <summary>Writes a minimal .xlsx: each sheet is {name, rows xml}.</summary>
        private static void WriteWorkbook(string file, params string[][] sheets)
        {
            const string main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
            const string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            const string pkg = "http://schemas.openxmlformats.org/package/2006/relationships";
            const string sheetType = "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml";
            StringBuilder types = new StringBuilder("<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">"
                + "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/>"
                + "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>");
            StringBuilder workbook = new StringBuilder("<workbook xmlns=\"" + main + "\" xmlns:r=\"" + rel + "\"><sheets>");
            StringBuilder workbookRels = new StringBuilder("<Relationships xmlns=\"" + pkg + "\">");
            using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Create))
            {
                // Sheet i appears in three listings that must agree: a content-type override, a
                // workbook entry with sheetId i and r:id rIdi, and a relationship from rIdi to
                // worksheets/sheeti.xml.
                for (int i = 1; i <= sheets.Length; i++)
                {
                    types.Append("<Override PartName=\"/xl/worksheets/sheet" + i + ".xml\" ContentType=\"" + sheetType + "\"/>");
                    workbook.Append("<sheet name=\"" + sheets[i - 1][0] + "\" sheetId=\"" + i + "\" r:id=\"rId" + i + "\"/>");
                    workbookRels.Append("<Relationship Id=\"rId" + i + "\" Type=\"" + rel + "/worksheet\" Target=\"worksheets/sheet" + i + ".xml\"/>");
                    AddPart(zip, "xl/worksheets/sheet" + i + ".xml", "<worksheet xmlns=\"" + main + "\"><sheetData>" + sheets[i - 1][1] + "</sheetData></worksheet>");
                }
                // The shared parts list every sheet, so they are written only after the loop has
                // added all of them.
                AddPart(zip, "[Content_Types].xml", types.Append("</Types>").ToString());
                AddPart(zip, "_rels/.rels", "<Relationships xmlns=\"" + pkg + "\"><Relationship Id=\"rId1\" Type=\"" + rel + "/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
                AddPart(zip, "xl/workbook.xml", workbook.Append("</sheets></workbook>").ToString());
                AddPart(zip, "xl/_rels/workbook.xml.rels", workbookRels.Append("</Relationships>").ToString());
            }
        }

        /// <summary>
        /// Writes one zip entry: the XML declaration, then the given XML, with no byte order mark.
        /// Disposing the writer closes the entry, which ZipArchive in create mode needs before the
        /// next entry is opened.
        /// </summary>
        private static void AddPart(ZipArchive zip, string name, string xml)
        {
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false)))
            {
                writer.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" + xml);
            }
        }

        /// <summary>A tinyint column holds 0 to 255, so it must not become a bit column.</summary>
        [Fact]
        public void ByteColumnBecomesIntNotBit()
        {
            // Only the type differs between the two calls; the three trailing arguments are zero
            // in both.
            Assert.Equal("int", ErpDatabase.ConvertOdbcDbType(typeof(byte), 0, 0, 0).Datatype);
            Assert.Equal("bit", ErpDatabase.ConvertOdbcDbType(typeof(bool), 0, 0, 0).Datatype);
        }

        /// <summary>The import program writes more to its error stream than the pipe holds before it writes its
        /// output, and fails: the deploy step still ends and reports both.</summary>
        [Fact]
        public void DeployStepEndsWhenTheImportProgramFillsItsErrorStream()
        {
            string root = Path.Combine(Path.GetTempPath(), "ExternalTests-" + Guid.NewGuid().ToString("N"));
            DirectoryInfo folder = Directory.CreateDirectory(Path.Combine(root, "data"));
            InstallationLog.Start(root);
            try
            {
                string import = Path.Combine(folder.FullName, "import.sh");
                // The script writes 200000 bytes of e to standard error, then imported to standard
                // output, and exits with 3. Reading standard output to its end first would wait
                // forever while the script blocks on the full error pipe.
                File.WriteAllText(import, "#!/bin/sh\nhead -c 200000 /dev/zero | tr '\\0' e >&2\necho imported\nexit 3\n");
                using (Process chmod = Process.Start("chmod", "+x \"" + import + "\""))
                {
                    chmod.WaitForExit();
                }

                // No in-memory server answers on this port, so the step goes straight to the import.
                TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
                closed.Start();
                int port = ((IPEndPoint)closed.LocalEndpoint).Port;
                // Stopping the listener leaves a port that was just free with nothing listening,
                // so connections to it are refused.
                closed.Stop();

                AcceleratorData data = (AcceleratorData)FormatterServices.GetUninitializedObject(typeof(DemoAcceleratorData));
                data.InMemoryServer = "127.0.0.1";
                data.InMemoryPort = port;
                data.InMemoryUserName = "user";
                data.InMemoryPassword = "password";
                data.SsdeDatabaseName = "Sales";
                data.InMemoryDataFolder = folder.FullName;
                GlobalsRegistry.Data = data;
                GlobalsRegistry.Instance.InMemoryDataFolder = folder;
                GlobalsRegistry.Instance.InMemoryImportExecutable = import;

                string message = null;
                // Starting from Success means the Error check passes only if Execute set the
                // status.
                ActionStatus status = ActionStatus.Success;
                // On a separate task a hang fails the test after a minute instead of stalling the
                // whole run.
                Task run = Task.Run(() => status = new DeployInMemoryDatabase().Execute(out message));

                Assert.True(run.Wait(TimeSpan.FromMinutes(1)), "The deploy step does not end.");
                Assert.Equal(ActionStatus.Error, status);
                // The message must carry the exit code, the script's output and its error text.
                Assert.Contains("(3)", message);
                Assert.Contains("imported", message);
                Assert.Contains("eeee", message);
            }
            finally
            {
                // Stop clears the log and deletes the service key and the root even after a
                // failure.
                InstallationLog.Stop(root);
            }
        }
    }
}
