/*
 * Builds a complete running service for tests. A shell script creates Firebird databases in a
 * fresh temp folder, isql seeds them, and an INI file and a blob zip for patient 1001 are written.
 * An environment variable is then pointed at the folder before the factory starts the service. The
 * constructor signs in once and puts the bearer token on Client, which Get uses. With no port the
 * service runs in memory; with a port it also listens on Kestrel and NewClient talks to it over
 * loopback, and Dispose stops it and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace UnitTests.EndToEnd
{
    /// <summary>
    /// The real service over Firebird test databases made by the project's script and seeded from the SQL files
    /// beside this one, with its INI file and a patient's blob zip in a folder of its own; in memory, or on a port
    /// of this machine where one is given.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        // PASSWORD_PLACEHOLDER, encrypted as the INI file holds it.
        private const string CDatabasePassword = "PASSWORD_PLACEHOLDER";
        private const string CEncryptedPassword = "SOMbzvg0q9lAjxxzZxUXLAMIockk2qO/O30aS6S7SOw=";

        /// <summary>The PDF blob of result 1 (OBX 2): every byte value, four times.</summary>
        public static readonly byte[] Pdf = Enumerable.Range(0, 1024).Select(i => (byte)i).ToArray();

        // Image 6: a TIFF of two pages of 1×1 pixel.
        private const string CTwoPageTiff = "SUkqAAgAAAAFAAABAwABAAAAAQAAAAEBAwABAAAAAQAAAAYBAwABAAAAAQAAABEBBAABAAAASgAAABcBBAABAAAAAQAAAEwAAACAAAUAAAEDAAEAAAABAAAAAQEDAAEAAAABAAAABgEDAAEAAAABAAAAEQEEAAEAAACOAAAAFwEEAAEAAAABAAAAAAAAAIAA";

        /// <summary>
        /// A new GUID per fixture keeps each instance's databases, INI and blobs apart.
        /// </summary>
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "renmera-e2e-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Null when the service runs in memory; NewClient chooses its target by it.
        /// </summary>
        private readonly Uri address;

        public WebApplicationFactory<RenmeraAPI.Program> Factory { get; }
        public HttpClient Client { get; }

        /// <summary>
        /// Used by xUnit for the Service collection: no extra settings, and the service runs in
        /// memory.
        /// </summary>
        public ServiceFixture() : this("", null)
        {
        }

        internal ServiceFixture(string serviceSettings, int? port)
        {
            string here = Here();
            // Paths are relative to this source file, so the script is found in the source tree
            // whatever the working folder.
            Run("bash", $"{here}/../../RenmeraAPI/Database/create-databases.sh {Folder}/db {CDatabasePassword}");
            foreach (string db in new[] { "superplus", "clinplus" })
            {
                // -bail makes isql stop at the first failing statement, so a bad seed fails Run's
                // exit-code check.
                Run("isql-fb", $"-q -bail -user RENMERA_SYSTEM -password {CDatabasePassword} -role RDB$ADMIN -i {here}/seed-{db}.sql localhost:{Folder}/db/{db}.fdb");
            }

            // serviceSettings goes in raw under the service's section, so each setting must be a
            // key=value line; APIServicePort falls back to 5080 when no port is given.
            File.WriteAllText(Path.Combine(Folder, "CRS_APP_Server.ini"), $@"[session1]
BLOBFilesPath={Folder}/blobs
APIServicePort={port ?? 5080}
PatientsDatabasePath=localhost:{Folder}/db/superplus.fdb
ClinicalDatabasePath=localhost:{Folder}/db/clinplus.fdb
port=5081
[Connection]
RENMERA_SYSTEM={CEncryptedPassword}
[RenmeraAPIService]
{serviceSettings}
[Configuration]
OfficeHIServicePort=5082
[RenmeraClinicalService]
Port=5083
");
            string zip = Path.Combine(Folder, "blobs", "0000001000-0000001999", "0000001001");
            // The folder is created first because ZipFile.Open in Create mode does not create
            // missing folders.
            Directory.CreateDirectory(Path.GetDirectoryName(zip));
            using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                // An HL7 v2 message with segments ended by \r: OBX 1 is the text report and OBX 2
                // carries Pdf in base64, which the tests read back as result 1 and as blob file
                // 1001/1/2.
                Write(archive, "CRS_EDOCUMENT/DATA/1", "MSH|^~\\&|LAB|LAB|RENMERA|MED|20260302||ORU^R01|1|P|2.3\rOBX|1|FT|REPORT^^AUSPDI||Haemoglobin 135 g/L\r"
                    + "OBX|2|ED|PDF^Report||^application^pdf^Base64^" + Convert.ToBase64String(Pdf) + "\r");
                Write(archive, "IMAGE/CROPPEDJPG/5", "\u00ff\u00d8 image");
                // Decoding to bytes and back through Latin1 lets Write, which also uses Latin1,
                // put the TIFF's exact bytes into the entry.
                Write(archive, "IMAGE/CROPPEDJPG/6", System.Text.Encoding.Latin1.GetString(Convert.FromBase64String(CTwoPageTiff)));
            }

            // Set before the factory is created so it is in place when the service starts; it is
            // process-wide and overwritten by each fixture.
            Environment.SetEnvironmentVariable("RENMERA_SERVER_FOLDER", Folder);
            Factory = new WebApplicationFactory<RenmeraAPI.Program>();
            if (port != null)
            {
                // With a port the service also listens on a real socket, and address makes
                // NewClient send there instead of to the in-memory server.
                Factory.UseKestrel();
                Factory.StartServer();
                address = new Uri("http://127.0.0.1:" + port);
            }
            Client = NewClient();
            // Blocks on the sign-in because a constructor cannot await; a refused sign-in has no
            // accessToken, and GetProperty throws here.
            Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", SignIn("PDAWSON", "secret").Result.GetProperty("accessToken").GetString());
        }

        /// <summary>
        /// Uses a fresh client without a token and returns the body whatever the status, so callers
        /// can read error answers.
        /// </summary>
        public async Task<JsonElement> SignIn(string username, string password)
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["grant_type"] = "password", ["username"] = username, ["password"] = password });
            var response = await NewClient().PostAsync("/api/v1/auth", form);
            return await response.Content.ReadFromJsonAsync<JsonElement>();
        }

        public async Task<JsonElement> Get(string url)
        {
            var response = await Client.GetAsync("/api/v1/" + url);
            // Any non-success status throws here, so tests that expect errors call Client
            // directly.
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<JsonElement>();
        }

        /// <summary>
        /// A client of the service, in memory or on its port.
        /// </summary>
        public HttpClient NewClient()
        {
            return address == null ? Factory.CreateClient() : new HttpClient { BaseAddress = address };
        }

        public void Dispose()
        {
            Factory.Dispose();
            // Deleted recursively, after the service has been disposed.
            Directory.Delete(Folder, true);
        }

        private static void Write(ZipArchive archive, string entry, string text)
        {
            // Latin1 maps each char from 0 to 255 to one byte, so the strings here act as byte
            // arrays.
            using (var writer = new StreamWriter(archive.CreateEntry(entry).Open(), System.Text.Encoding.Latin1))
            {
                writer.Write(text);
            }
        }

        private static void Run(string file, string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo(file, arguments) { RedirectStandardOutput = true }))
            {
                // Reading standard output to the end before waiting keeps a full pipe from
                // blocking the child process.
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, $"{file} {arguments} failed");
            }
        }

        private static string Here([CallerFilePath] string path = null)
        {
            // CallerFilePath fills in this file's compile-time path, so the folder is that of the
            // source, not of the build output.
            return Path.GetDirectoryName(path);
        }
    }

    /// <summary>
    /// Classes marked [Collection("Service")] share one ServiceFixture and do not run in parallel
    /// with each other.
    /// </summary>
    [CollectionDefinition("Service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
