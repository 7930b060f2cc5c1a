/*
 * An xUnit class fixture starts a loopback stub of the cloud services, and the tests check the
 * D365 FO, D365 BC and Google Analytics readers against it. The fixture picks a free local port
 * and writes JSON and XML seed files into a fresh temp folder. It points the Google OAuth and
 * Analytics settings at the stub through process environment variables, then launches the stub
 * under mono and waits for it to report "listening". Each test builds connection details from the
 * fixture with the matching or a different credential. Dispose stops the stub before it deletes
 * the seed folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using Accelerator;
using Accelerator.ERP_Database.Specific;
using MELMETIX.SSIS.CustomTasks.CommonGoogleAnalytics;
using MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.API;
using MELMETIX.SSIS.CustomTasks.CoreDynamics365FO.Models;
using BC = MELMETIX.SSIS.CustomTasks.CoreDynamics365BC.Core;
using Xunit;

namespace Accelerator.Tests
{
    /// <summary>
    /// Starts the loopback cloud services (stubs/CloudServices) on 127.0.0.1 with a data folder
    /// written here, and points the Google settings at them.
    /// </summary>
    public class CloudServicesFixture : IDisposable
    {
        /// <summary>
        /// Dispose closes this process's redirected standard input and kills the process if it has
        /// not exited within 5 seconds.
        /// </summary>
        private readonly Process process;
        /// <summary>
        /// The GUID in "N" format gives 32 hex digits, so each fixture gets its own seed folder;
        /// Dispose deletes it recursively.
        /// </summary>
        private readonly string dataFolder;

        public string Url { get; private set; }

        public CloudServicesFixture()
        {
            dataFolder = Path.Combine(Path.GetTempPath(), "cloudservices-" + Guid.NewGuid().ToString("N"));
            // Binding port 0 lets the OS choose a free port; the listener is stopped at once so
            // the stub can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;

            // The resource equals Url, matching AdResource in FODetails; passing tests give
            // FODetails this client's secret, and the refusal test gives it another.
            Write("aad/contoso/clients.json", "[{\"client_id\":\"app\",\"client_secret\":\"s3cret\",\"resource\":\"" + Url + "\"}]");
            // The metadata declares two entity sets, which the tests expect as the table list, and
            // Price's four properties in this declared order.
            Write("fo/$metadata.xml", "<edmx:Edmx xmlns:edmx='http://docs.oasis-open.org/odata/ns/edmx'><edmx:DataServices><Schema Namespace='NS' xmlns='http://docs.oasis-open.org/odata/ns/edm'>"
                + "<EntityType Name='DataArea'><Property Name='ID' Type='Edm.String' MaxLength='4'/><Property Name='NAME' Type='Edm.String' MaxLength='60'/></EntityType>"
                + "<EntityType Name='Price'><Property Name='ITEMID' Type='Edm.String' MaxLength='20'/><Property Name='RECID' Type='Edm.Int64'/><Property Name='validFrom' Type='Edm.DateTimeOffset'/><Property Name='validTo' Type='Edm.DateTimeOffset'/></EntityType>"
                + "<EntityContainer Name='C'><EntitySet Name='DATAAREA' EntityType='NS.DataArea'/><EntitySet Name='PRICE' EntityType='NS.Price'/></EntityContainer></Schema></edmx:DataServices></edmx:Edmx>");
            // DEMF has an empty NAME, and the test expects "demf:demf:Default", so an empty name
            // comes back as the lower-cased ID.
            Write("fo/DATAAREA.json", "[{\"ID\":\"USMF\",\"NAME\":\"Contoso US\",\"RECID\":1,\"PARTITION\":5,\"ISVIRTUAL\":0},{\"ID\":\"DEMF\",\"NAME\":\"\",\"RECID\":2,\"PARTITION\":5,\"ISVIRTUAL\":0}]");
            // RECID 5 matches PARTITION 5 on both data areas, giving the partition name "Default".
            Write("fo/PARTITIONS.json", "[{\"PARTITIONKEY\":\"initial\",\"NAME\":\"Default\",\"RECID\":5}]");
            // Rows with fieldId 0 name tables; the DATAAREAID field under table 77 (PRICE) is what
            // the test expects to mark PRICE as data-area specific.
            Write("fo/SQLDICTIONARY.json", "[{\"tabId\":77,\"fieldId\":0,\"name\":\"PRICE\"},{\"tabId\":77,\"fieldId\":1,\"name\":\"DATAAREAID\"},{\"tabId\":65,\"fieldId\":0,\"name\":\"DATAAREA\"}]");
            // Only this user and key are valid; BCDetails with any other key must be refused.
            Write("bc/t1/users.json", "[{\"username\":\"ADMIN\",\"key\":\"k3y\"}]");
            // The folder name must equal Company and Tenant in BCDetails; tables 18 and 27 give
            // the expected list "Customer", "Item".
            Write("bc/t1/CRONUS Ltd./Table_Metadata.json", "[{\"ID\":18,\"Name\":\"Customer\"},{\"ID\":27,\"Name\":\"Item\"}]");
            // Table 18, field 2 is "Name", the value ColumnNameById(18, 2, null) must return.
            Write("bc/t1/CRONUS Ltd./Field.json", "[{\"TableNo\":18,\"TableName\":\"Customer\",\"No\":1,\"FieldName\":\"No.\",\"Type\":\"Code\",\"Len\":20},"
                + "{\"TableNo\":18,\"TableName\":\"Customer\",\"No\":2,\"FieldName\":\"Name\",\"Type\":\"Text\",\"Len\":100},{\"TableNo\":27,\"TableName\":\"Item\",\"No\":1,\"FieldName\":\"No.\",\"Type\":\"Code\",\"Len\":20}]");
            Write("google/clients.json", "[{\"client_id\":\"gid\",\"client_secret\":\"gsec\"}]");
            // Code "c0de" maps to a user with an account summary file; "c1" maps to a user without
            // one, for whom the test expects "insufficientPermissions".
            Write("google/grants.json", "[{\"code\":\"c0de\",\"refresh_token\":\"r1\",\"user\":\"ann@example.com\"},{\"code\":\"c1\",\"refresh_token\":\"r2\",\"user\":\"bob@example.com\"}]");
            // Profile 123 "All" under web property "Web" formats as "123 All (Web)" in the test.
            Write("google/accountSummaries/ann@example.com.json", "{\"username\":\"ann@example.com\",\"items\":[{\"id\":\"11\",\"name\":\"Shop\",\"webProperties\":[{\"id\":\"UA-1\",\"name\":\"Web\",\"profiles\":[{\"id\":\"123\",\"name\":\"All\"}]}]}]}");
            Write("google/columns.json", "{\"items\":[{\"id\":\"ga:sessions\",\"attributes\":{\"type\":\"METRIC\",\"uiName\":\"Sessions\"}},{\"id\":\"ga:date\",\"attributes\":{\"type\":\"DIMENSION\",\"uiName\":\"Date\"}}]}");

            // These variables are process-wide and stay set for every later test in the run.
            Environment.SetEnvironmentVariable("GoogleOAuthClientId", "gid");
            Environment.SetEnvironmentVariable("GoogleOAuthClientSecret", "gsec");
            Environment.SetEnvironmentVariable("GoogleOAuthTokenUri", Url + "/token");
            Environment.SetEnvironmentVariable("GoogleAnalyticsApiUri", Url + "/analytics/v3/");

            // Walks up from the test binaries to the first folder holding stubs/CloudServices;
            // past the filesystem root the path becomes null and Path.Combine throws.
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs", "CloudServices")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            string exe = Path.Combine(root, "stubs", "CloudServices", "bin", "Debug", "CloudServices.exe");
            // Arguments are the port, then the data folder; the exe and folder are quoted in case
            // the paths contain spaces.
            process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + port + " \"" + dataFolder + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
            // Blocks until the stub's first output line; any other text fails construction, so no
            // test runs before the stub listens.
            Assert.Equal("listening", process.StandardOutput.ReadLine());
        }

        private void Write(string relativePath, string text)
        {
            // For example "bc/t1/CRONUS Ltd./Field.json" resolves under dataFolder, and its
            // missing folders are created first.
            string path = Path.Combine(dataFolder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        public D365ConnectionDetails FODetails(string secret)
        {
            // AdTenant is Url plus "/contoso", matching the aad/contoso seed folder; the empty
            // Company applies no company filter.
            return new D365ConnectionDetails { Company = "", AosUri = Url, AdResource = Url, AdTenant = Url + "/contoso", AdClientAppId = "app", AdClientAppSecret = secret, RecIdBatchSize = "30000" };
        }

        public BC.Models.D365BCConnectionDetails BCDetails(string key)
        {
            // Tenant "t1" and Company "CRONUS Ltd." select the bc/t1/CRONUS Ltd. seed folder; the
            // stub serves BC under the "/BC" prefix.
            return new BC.Models.D365BCConnectionDetails { AosUri = Url + "/BC", Tenant = "t1", Company = "CRONUS Ltd.", Username = "ADMIN", Password = key, RecIdBatchSize = "30000" };
        }

        public void Dispose()
        {
            process.StandardInput.Close();
            if (!process.WaitForExit(5000))
            {
                process.Kill();
            }
            Directory.Delete(dataFolder, true);
        }
    }

    /// <summary>
    /// xUnit creates one fixture for all tests in this class and disposes it after the last one.
    /// </summary>
    public class CloudSourceTests : IClassFixture<CloudServicesFixture>
    {
        private readonly CloudServicesFixture services;

        public CloudSourceTests(CloudServicesFixture services)
        {
            this.services = services;
        }

        [Fact]
        public void D365FOListsCompaniesAndTables()
        {
            // ReadCompaniesList uses no state of the instance; its constructor needs the product's settings files.
            DynamicsAXAcceleratorData axData = (DynamicsAXAcceleratorData)FormatterServices.GetUninitializedObject(typeof(DynamicsAXAcceleratorData));
            List<AcceleratorCompany> companies = axData.ReadCompaniesList(services.FODetails("s3cret"));
            // Each company is compared as code, name and partition name joined by colons.
            Assert.Equal(new[] { "usmf:Contoso US:Default", "demf:demf:Default" }, companies.Select(c => c.Code + ":" + c.Name + ":" + c.PartitionName));

            ErpD365FODatabase database = new ErpD365FODatabase(services.FODetails("s3cret"));
            database.ReadTables();
            Assert.Equal(new List<string> { "DATAAREA", "PRICE" }, database.GetTables(false));
        }

        [Fact]
        public void D365FOReadTableFindsColumnsDataAreaAndValidTime()
        {
            ErpD365FODatabase database = new ErpD365FODatabase(services.FODetails("s3cret"));
            ErpTable table = database.ReadTable("price");
            Assert.Equal(new[] { "ITEMID", "RECID", "validFrom", "validTo" }, table.Columns.Select(c => c.Name));
            // Set from the DATAAREAID entry under PRICE's table id in SQLDICTIONARY.
            Assert.True(table.D365FODataAreaSpecific);
            // Comes from the validFrom and validTo properties in the Price metadata.
            Assert.True(((AxTableInfo)table.ExtendedErpMetaData).IsValidTimeStateTable);
        }

        [Fact]
        public void D365FOWrongSecretIsRefused()
        {
            D365ConnectionDetails details = services.FODetails("wrong");
            // A bad secret shows up as a failed result from Connect, but as an exception from
            // ReadTables.
            Assert.False(new D365DataProvider(details).Connect(details).IsSuccess);
            Assert.ThrowsAny<Exception>(() => new ErpD365FODatabase(details).ReadTables());
        }

        [Fact]
        public void D365BCListsTablesAndFindsColumnById()
        {
            // This global platform setting is not restored, so it stays in effect for later tests.
            Accelerator.Registry.PlatformRegistry.Instance.DatabasePlatform = ErpDatabasePlatform.D365BCCloud;
            ErpD365BCDatabase database = new ErpD365BCDatabase(services.BCDetails("k3y"));
            Assert.Equal(new List<string> { "Customer", "Item" }, database.GetTables(false));
            Assert.Equal("Name", database.ColumnNameById(18, 2, null));
        }

        [Fact]
        public void D365BCWrongKeyIsRefused()
        {
            BC.Models.D365BCConnectionDetails details = services.BCDetails("wrong");
            Assert.False(new BC.API.D365BCDataProvider(details).Connect(details).IsSuccess);
            // With BC the constructor itself contacts the service, so a bad key throws before any
            // method call.
            Assert.ThrowsAny<Exception>(() => new ErpD365BCDatabase(details));
        }

        [Fact]
        public void GoogleAnalyticsListsProfilesAndTranslatesColumns()
        {
            // Exchanges the authorization code at the token URI set in the fixture's environment
            // variables.
            OauthConnection connection = OauthConnection.ProcessUserAuthorization(new OauthConnection(), "c0de");
            Assert.Null(connection.Error);
            Account account = Account.GetAccounts(connection).Single();
            Assert.Equal("ann@example.com", account.username);
            Assert.Equal("123 All (Web)", account.profiles.Select(p => p.id + " " + p.name + " (" + p.webPropertyName + ")").Single());

            ErpGoogleAnalyticsDatabase database = new ErpGoogleAnalyticsDatabase(connection);
            Assert.Equal("Sessions", database.TranslateMeasure("ga:sessions"));
            Assert.Equal("Date", database.TranslateDimension("ga:date"));
        }

        [Fact]
        public void GoogleAnalyticsRefusesUnknownRefreshTokenAndUserWithoutAccounts()
        {
            OauthConnection stale = new OauthConnection();
            // A refresh token absent from the stub's grants; the stub answers with
            // "invalid_grant".
            stale.state.RefreshToken = "revoked";
            Assert.Equal("invalid_grant", OauthConnection.ConnectionRefresh(stale).Error.ErrorReason);

            OauthConnection bob = OauthConnection.ProcessUserAuthorization(new OauthConnection(), "c1");
            // Bob's grant is valid but he has no account summaries, so the error is reported on
            // the first returned account rather than as a token error.
            Assert.Equal("insufficientPermissions", Account.GetAccounts(bob).First().RequestErrorFromGoogle.ErrorReason);
        }
    }
}
