/*
 * Unit tests drive AppConfiguration through mocked registry and INI readers, checking how it turns
 * a session command-line argument and INI key values into connection strings, ports, log level,
 * HTTPS flag and gateway list, and how it fails when values are missing. xUnit builds a new
 * instance of this class for each test, so the constructor registers a fresh working set of
 * session1 answers every time. Each test may then override single keys before it constructs
 * AppConfiguration. Tests that select another session must register that session's keys
 * themselves, because Moq returns null for calls that were never set up, and AppConfiguration
 * rejects a null value as missing.
 */
using System;
using Xunit;
using Moq;
using RenmeraAPI.Configuration;
using NLog;

namespace UnitTests
{
    public class AppConfigurationTests
    {
        /// <summary>
        /// Default session section. Both "/session=1" and the two-argument constructor read from
        /// it, as the port-missing error messages below name session1.
        /// </summary>
        private const string section = "session1";
        /// <summary>
        /// Section for settings that do not depend on the session number: trace level, HTTPS,
        /// gateway servers and token timeout.
        /// </summary>
        private const string apiServiceSection = "RenmeraAPIService";
        /// <summary>
        /// Expected connection string: {0} is the database path from the INI, {1} the database user
        /// and {2} the password that AppConfiguration derives from the stored Connection value.
        /// </summary>
        private const string blankDBString = "Dialect=3;role=RDB$ADMIN;initial catalog={0};user id={1};password={2}";
        /// <summary>
        /// Recreated per test along with the class, so overrides made in one test never reach
        /// another.
        /// </summary>
        private readonly Mock<IRegistryAccess> registry;
        private readonly Mock<IIniFile> ini;

        // The constructor of AppConfiguration calls the code-under-test and passes the mocks in. The mocks default return types are:
        // CRSClient original install path.
        // BLOBFilesPath from CRSServer.ini
        // RENMERA_SYSTEM encrypted password from CRSServer.ini
        // 1234 for APIService port.
        // Tests can modify the mocks with their own behaviours.
        public AppConfigurationTests()
        {
            // Loose mocks: any Read call not matched by a setup below returns null instead of
            // throwing.
            this.registry = new Mock<IRegistryAccess>();
            this.ini = new Mock<IIniFile>();

            // This folder is the one that appears in the port-missing error messages, joined with
            // the INI file name.
            this.registry.Setup(m => m.GetCRSClientPathFromRegistry())
                    .Returns("C:\\RenmeraServer");
            this.ini.Setup(m => m.Read("BLOBFilesPath", section))
                    .Returns("C:\\RenmeraData\\blobs");
            // The stored value differs from the password the tests expect, so AppConfiguration
            // transforms it rather than passing it through.
            this.ini.Setup(m => m.Read("RENMERA_SYSTEM", "Connection"))
                    .Returns("SOFcdjv1d1fXfkhlZbDPNVXZrikk9zK/Q20cA4P0EVw=");
            // Becomes config.Port for the session (see TestGetPort).
            this.ini.Setup(m => m.Read("APIServicePort", section))
                    .Returns("1234");
            // Parsed into an NLog LogLevel: "Debug" gives LogLevel.Debug, while unrecognised text
            // falls back to Info (see TestAppConfiguratonTraceDefault).
            this.ini.Setup(m => m.Read("TraceLevel", apiServiceSection))
                    .Returns("Debug");
            // Both database paths return "Database", so either connection string is formatted with
            // catalog "Database".
            this.ini.Setup(m => m.Read("PatientsDatabasePath", section))
                    .Returns("Database");
            this.ini.Setup(m => m.Read("ClinicalDatabasePath", section))
                    .Returns("Database");
            // "True" makes UseHttps true; "False" or unrecognised text makes it false.
            this.ini.Setup(m => m.Read("UseHTTPS", apiServiceSection))
                    .Returns("True");
            // Lower-case "port" in the session section feeds CrsServicePort. Moq matches the
            // strings exactly, so the case must agree with what AppConfiguration reads.
            this.ini.Setup(m => m.Read("port", section))
                    .Returns("9879");
            // Source of HiServicePort, read from the "Configuration" section whatever the session.
            this.ini.Setup(m => m.Read("OfficeHIServicePort", "Configuration"))
                    .Returns("9801");
            // Source of ClinicalServicePort, read from its own section whatever the session.
            this.ini.Setup(m => m.Read("Port", "RenmeraClinicalService"))
                    .Returns("9802");
        }

        [Fact]
        public void TestAppConfiguratonConstructor()
        {
            // "/session=1" selects section session1, the one the default setups cover.
            var config = new AppConfiguration(this.registry.Object, this.ini.Object, "/session=1");

            // Verify the mocks were called exactly once.
            this.registry.Verify(m => m.GetCRSClientPathFromRegistry(), Times.Once);
            // Times.Once shows that construction reads each of these keys a single time.
            this.ini.Verify(m => m.Read("BLOBFilesPath", section), Times.Once);
            this.ini.Verify(m => m.Read("RENMERA_SYSTEM", "Connection"), Times.Once);
            this.ini.Verify(m => m.Read("PatientsDatabasePath", section), Times.Once);

            // Verify the values returned from the mock properties.
            Assert.Equal(string.Format(blankDBString, "Database", "RENMERA_SYSTEM", "PASSWORD_PLACEHOLDER"), config.ClinplusConnectionString);
            // Traced from the "Debug" setup in the constructor.
            Assert.Equal(LogLevel.Debug, config.LogLevel);
        }

        [Fact]
        public void TestAppConfiguratonInvalidSession()
        {
            // If construction succeeds, Assert.True(false) throws an xUnit assertion exception,
            // not AppConfigurationException, so it escapes the catch and fails the test.
            try
            {
                // The argument starts with a valid digit but has a trailing character, and it is
                // still rejected.
                var config = new AppConfiguration(this.registry.Object, this.ini.Object, "/session=1a");
                Assert.True(false, "Exception should have been thrown above");
            }
            catch (AppConfigurationException ex)
            {
                // Pins the exact message text, so any change to the wording breaks this test.
                Assert.Equal("The command line argument is invalid, only permitted values are /session=[1-4]", ex.Message);
            }
        }

        [Fact]
        public void TestAppConfiguratonTraceDefault()
        {
            // Moq uses the most recent matching setup, so this replaces the "Debug" answer from
            // the constructor.
            this.ini.Setup(m => m.Read("TraceLevel", apiServiceSection))
                    .Returns("asdfa");

            // "asdfa" is not a log level name, so LogLevel falls back to Info without an
            // exception.
            var config = new AppConfiguration(this.registry.Object, this.ini.Object, "/session=1");

            // Verify the mocks were called exactly once.
            this.registry.Verify(m => m.GetCRSClientPathFromRegistry(), Times.Once);
            this.ini.Verify(m => m.Read("BLOBFilesPath", section), Times.Once);
            this.ini.Verify(m => m.Read("RENMERA_SYSTEM", "Connection"), Times.Once);
            this.ini.Verify(m => m.Read("PatientsDatabasePath", section), Times.Once);

            // Returns the default value of LogLevel if one isn't provided in the registry/DB
            Assert.Equal(LogLevel.Info, config.LogLevel);
        }

        /// <summary>
        /// No session2 keys are registered, so every session2 Read returns null. The expected
        /// message names BLOBFilesPath even though APIServicePort for session2 is also null, so the
        /// blob path is checked before the port.
        /// </summary>
        [Fact]
        public void TestAppConfigurationMissingBlobFilesPath()
        {
            try
            {
                // Only session selection changes; the password key is not session-scoped, so the
                // constructor's setup still answers it.
                var config = new AppConfiguration(this.registry.Object, this.ini.Object, "/session=2");
                // This Verify runs only if construction did not throw.
                this.ini.Verify(m => m.Read("BLOBFilesPath", "session2"), Times.Once);
                Assert.True(false, "Exception should have been thrown above");
            }
            catch (AppConfigurationException ex)
            {
                Assert.Equal("Cannot read value for BLOBFilesPath", ex.Message);
            }
        }

        [Fact]
        public void TestAppConfigurationMissingDatabasePassword()
        {
            // Supplies the blob path so construction passes that check and reaches the later ones.
            this.ini.Setup(m => m.Read("BLOBFilesPath", "session2")).Returns("C:\\RenmeraData\\blobs");
            // An empty string counts as missing, just as null does.
            this.ini.Setup(m => m.Read("RENMERA_SYSTEM", "Connection")).Returns("");
            // The port is also blank, yet the expected error names DatabasePassword, so the
            // password is checked before the port.
            this.ini.Setup(m => m.Read("APIServicePort", "session2")).Returns("");
            try
            {
                var config = new AppConfiguration(this.registry.Object, this.ini.Object, "/session=2");
                this.ini.Verify(m => m.Read("BLOBFilesPath", "session2"), Times.Once);
                Assert.True(false, "Exception should have been thrown above");
            }
            catch (AppConfigurationException ex)
            {
                Assert.Equal("Cannot read value for DatabasePassword", ex.Message);
            }
        }

        [Fact]
        public void TestAppConfigurationMissingApiServicePort()
        {
            // Blob path and a non-empty password let construction pass both earlier checks,
            // isolating the port check.
            this.ini.Setup(m => m.Read("BLOBFilesPath", "session2")).Returns("C:\\RenmeraData\\blobs");
            this.ini.Setup(m => m.Read("RENMERA_SYSTEM", "Connection")).Returns("SOFcdjv1d1fXfkhlZbDPNVXZrikk9zK/Q20cA4P0EVw=");
            // A blank port is the only remaining failure, so the error must name APIServicePort.
            this.ini.Setup(m => m.Read("APIServicePort", "session2")).Returns("");
            try
            {
                var config = new AppConfiguration(this.registry.Object, this.ini.Object, "/session=2");
                this.ini.Verify(m => m.Read("BLOBFilesPath", "session2"), Times.Once);
                Assert.True(false, "Exception should have been thrown above");
            }
            catch (AppConfigurationException ex)
            {
                Assert.Equal("Cannot read value for APIServicePort", ex.Message);
            }
        }

        [Fact]
        public void TestAppConfigurationHTTPSTrue()
        {
            // Uses the constructor's "True" setup for UseHTTPS.
            var config = new AppConfiguration(this.registry.Object, this.ini.Object, "/session=1");

            // Verify the mocks were called exactly once.
            this.registry.Verify(m => m.GetCRSClientPathFromRegistry(), Times.Once);

            // Verify the values returned from the mock properties.
            Assert.True(config.UseHttps);
        }

        [Fact]
        public void TestAppConfigurationHTTPSFalse()
        {
            // An explicit "False" setting must turn HTTPS off.
            this.ini.Setup(m => m.Read("UseHTTPS", apiServiceSection))
                .Returns("False");

            var config = new AppConfiguration(this.registry.Object, this.ini.Object, "/session=1");

            // Verify the mocks were called exactly once.
            this.registry.Verify(m => m.GetCRSClientPathFromRegistry(), Times.Once);

            // Verify the values returned from the mock properties.
            Assert.False(config.UseHttps);
        }

        [Fact]
        public void TestAppConfigurationHTTPSDefault()
        {
            // Unrecognised text falls back to false, not to true and not to an exception.
            this.ini.Setup(m => m.Read("UseHTTPS", apiServiceSection))
                .Returns("asa");

            var config = new AppConfiguration(this.registry.Object, this.ini.Object, "/session=1");

            // Verify the mocks were called exactly once.
            this.registry.Verify(m => m.GetCRSClientPathFromRegistry(), Times.Once);

            // Verify the values returned from the mock properties.
            Assert.False(config.UseHttps);
        }

        [Fact]
        public void TestGatewayServers()
        {
            // A comma-separated list is split into an array whose order follows the INI text; the
            // test covers only two entries with no spaces.
            this.ini.Setup(m => m.Read("GatewayServers", apiServiceSection))
                .Returns("FirstURL,SecondURL");

            var config = new AppConfiguration(this.registry.Object, this.ini.Object, "/session=1");

            // Verify the mocks were called exactly once.
            this.registry.Verify(m => m.GetCRSClientPathFromRegistry(), Times.Once);

            var gatewayServers = config.GatewayServers;

            // Two entries come from one comma.
            Assert.Equal(2, gatewayServers.Length);
            Assert.Equal("FirstURL", gatewayServers[0]);
            Assert.Equal("SecondURL", gatewayServers[1]);
        }

        [Fact]
        public void TestSession()
        {
            // The local variable hides the class constant, so these setups target session3. The
            // constructor only covered session1, so the session-scoped keys must be registered
            // again here.
            string section = "session3";
            this.ini.Setup(m => m.Read("BLOBFilesPath", section)).Returns("C:\\RenmeraData\\blobs");
            this.ini.Setup(m => m.Read("APIServicePort", section)).Returns("1234");
            this.ini.Setup(m => m.Read("PatientsDatabasePath", section)).Returns("Database");
            this.ini.Setup(m => m.Read("ClinicalDatabasePath", section)).Returns("Database");
            this.ini.Setup(m => m.Read("port", section)).Returns("9879");
            // These two are not session-scoped and repeat the constructor's answers.
            this.ini.Setup(m => m.Read("OfficeHIServicePort", "Configuration")).Returns("9801");
            this.ini.Setup(m => m.Read("Port", "RenmeraClinicalService")).Returns("9802");

            // "/session=3" maps to section name "session3".
            var config = new AppConfiguration(this.registry.Object, this.ini.Object, "/session=3");
            string session = config.Session;
            // Session returns the section name, not the bare number.
            Assert.Equal(section, session);
        }

        [Fact]
        public void TestGetBlobsPath()
        {
            string section = "session3";
            this.ini.Setup(m => m.Read("BLOBFilesPath", section)).Returns("C:\\RenmeraData\\blobs");
            this.ini.Setup(m => m.Read("APIServicePort", section)).Returns("1234");
            this.ini.Setup(m => m.Read("PatientsDatabasePath", section)).Returns("Database");
            this.ini.Setup(m => m.Read("ClinicalDatabasePath", section)).Returns("Database");
            this.ini.Setup(m => m.Read("port", section)).Returns("9879");
            this.ini.Setup(m => m.Read("OfficeHIServicePort", "Configuration")).Returns("9801");
            this.ini.Setup(m => m.Read("Port", "RenmeraClinicalService")).Returns("9802");

            var config = new AppConfiguration(this.registry.Object, this.ini.Object, "/session=3");
            // BlobsPath is the session's BLOBFilesPath value unchanged.
            string blobsPath = config.BlobsPath;
            Assert.Equal("C:\\RenmeraData\\blobs", blobsPath);
        }


        [Fact]
        public void TestGetPort()
        {
            string section = "session3";
            this.ini.Setup(m => m.Read("BLOBFilesPath", section)).Returns("C:\\RenmeraData\\blobs");
            this.ini.Setup(m => m.Read("APIServicePort", section)).Returns("1234");
            this.ini.Setup(m => m.Read("PatientsDatabasePath", section)).Returns("Database");
            this.ini.Setup(m => m.Read("ClinicalDatabasePath", section)).Returns("Database");
            this.ini.Setup(m => m.Read("port", section)).Returns("9879");
            this.ini.Setup(m => m.Read("OfficeHIServicePort", "Configuration")).Returns("9801");
            this.ini.Setup(m => m.Read("Port", "RenmeraClinicalService")).Returns("9802");

            var config = new AppConfiguration(this.registry.Object, this.ini.Object, "/session=3");
            // Port comes from APIServicePort ("1234"), not from the lower-case "port" key ("9879")
            // that feeds CrsServicePort.
            string port = config.Port;
            Assert.Equal("1234", port);
        }

        [Fact]
        public void TestGetSuperplusConnectionString()
        {
            string section = "session3";
            this.ini.Setup(m => m.Read("BLOBFilesPath", section)).Returns("C:\\RenmeraData\\blobs");
            this.ini.Setup(m => m.Read("APIServicePort", section)).Returns("1234");
            this.ini.Setup(m => m.Read("PatientsDatabasePath", section)).Returns("Database");
            this.ini.Setup(m => m.Read("ClinicalDatabasePath", section)).Returns("Database");
            this.ini.Setup(m => m.Read("port", section)).Returns("9879");
            this.ini.Setup(m => m.Read("OfficeHIServicePort", "Configuration")).Returns("9801");
            this.ini.Setup(m => m.Read("Port", "RenmeraClinicalService")).Returns("9802");

            // Both database paths are "Database", so this test cannot tell which path the
            // Superplus string uses.
            var config = new AppConfiguration(this.registry.Object, this.ini.Object, "/session=3");
            string superplusConnectionString = config.SuperplusConnectionString;
            // Catalog "Database", the user name and the derived password, in the order of
            // blankDBString.
            Assert.Equal("Dialect=3;role=RDB$ADMIN;initial catalog=Database;user id=RENMERA_SYSTEM;password=PASSWORD_PLACEHOLDER", superplusConnectionString);
        }

        [Fact]
        public void TestGetTokenTimeout()
        {
            string section = "session3";
            this.ini.Setup(m => m.Read("BLOBFilesPath", section)).Returns("C:\\RenmeraData\\blobs");
            this.ini.Setup(m => m.Read("APIServicePort", section)).Returns("1234");
            this.ini.Setup(m => m.Read("PatientsDatabasePath", section)).Returns("Database");
            this.ini.Setup(m => m.Read("ClinicalDatabasePath", section)).Returns("Database");
            // A decimal string in the service section is parsed as a double.
            this.ini.Setup(m => m.Read("OAuthTokenTimeout", apiServiceSection)).Returns("13.24");
            this.ini.Setup(m => m.Read("port", section)).Returns("9879");
            this.ini.Setup(m => m.Read("OfficeHIServicePort", "Configuration")).Returns("9801");
            this.ini.Setup(m => m.Read("Port", "RenmeraClinicalService")).Returns("9802");

            var config = new AppConfiguration(this.registry.Object, this.ini.Object, "/session=3");
            double tokenTimeout = config.TokenTimeout;
            // Exact equality holds because the parsed text and the literal produce the same
            // double.
            Assert.Equal(13.24, tokenTimeout);
        }

        [Fact]
        public void TestZmClientGetDatabaseUser()
        {
            // The two-argument constructor takes no session argument; it reads session1 keys, as
            // the messages in the missing-port tests confirm.
            IClientConfiguration config = new AppConfiguration(this.registry.Object, this.ini.Object);
            string user = config.DatabaseUser;
            // The user equals the key name under which the password is stored in the Connection
            // section.
            Assert.Equal("RENMERA_SYSTEM", user);
        }

        [Fact]
        public void TestZmClientGetDatabasePasword()
        {
            IClientConfiguration config = new AppConfiguration(this.registry.Object, this.ini.Object);
            string password = config.DatabasePassword;
            // Same derived password as in the connection string tests.
            Assert.Equal("PASSWORD_PLACEHOLDER", password);
        }

        [Fact]
        public void TestZmClientGetSuperplusClinplusDbPath()
        {

            // A host prefix before the drive path is kept as-is; the value is not split at the
            // colon.
            this.ini.Setup(m => m.Read("PatientsDatabasePath", section)).Returns("127.0.0.1:C:\\Renmera\\superplus");
            this.ini.Setup(m => m.Read("ClinicalDatabasePath", section)).Returns("127.0.0.1:C:\\Renmera\\clinplus");
            // The overrides above use the class constant, that is session1, which the two-argument
            // constructor reads.
            IClientConfiguration config = new AppConfiguration(this.registry.Object, this.ini.Object);
            string superplus = config.SuperplusDbPath;
            string clinplus = config.ClinplusDbPath;
            Assert.Equal(@"127.0.0.1:C:\Renmera\superplus", superplus);
            Assert.Equal(@"127.0.0.1:C:\Renmera\clinplus", clinplus);
        }

        [Fact]
        public void TestZmClientGetCrsServicePort()
        {
            IClientConfiguration config = new AppConfiguration(this.registry.Object, this.ini.Object);
            string port = config.CrsServicePort;
            // Comes from the lower-case "port" key in session1.
            Assert.Equal("9879", port);
        }

        [Fact]
        public void TestZmClientGetCrsServicePortMissing()
        {
            // A blank value must be rejected.
            this.ini.Setup(m => m.Read("port", section)).Returns("");
            try
            {
                // The exception may come from construction or from the property access; both
                // happen inside the try, so either case passes.
                IClientConfiguration config = new AppConfiguration(this.registry.Object, this.ini.Object);
                string port = config.CrsServicePort;
                Assert.Fail("Exception should have been thrown above");
            }
            catch (AppConfigurationException ex)
            {
                // The message combines the session, the field and the registry folder joined with
                // the INI file name.
                Assert.Equal(@"Cannot retrieve value for CRS_APP_Server port, session: session1, field: port from C:\RenmeraServer\CRS_APP_Server.ini", ex.Message);
            }

        }

        [Fact]
        public void TestZmClientGetClinicalServicePort()
        {
            IClientConfiguration config = new AppConfiguration(this.registry.Object, this.ini.Object);
            string port = config.ClinicalServicePort;
            Assert.Equal("9802", port);
        }

        [Fact]
        public void TestZmClientGetClinicalServicePortMissing()
        {
            // Blanks the clinical port while the session keys stay valid.
            this.ini.Setup(m => m.Read("Port", "RenmeraClinicalService")).Returns("");
            try
            {
                IClientConfiguration config = new AppConfiguration(this.registry.Object, this.ini.Object);
                string port = config.ClinicalServicePort;
                Assert.Fail("Exception should have been thrown above");
            }
            catch (AppConfigurationException ex)
            {
                // Expected text uses the same session, field and file wording as the CRS message,
                // with only the service name changed.
                Assert.Equal(@"Cannot retrieve value for Clinical Service port, session: session1, field: port from C:\RenmeraServer\CRS_APP_Server.ini", ex.Message);
            }

        }

        [Fact]
        public void TestZmClientGetHiServicePort()
        {
            IClientConfiguration config = new AppConfiguration(this.registry.Object, this.ini.Object);
            string port = config.HiServicePort;
            Assert.Equal("9801", port);
        }

        [Fact]
        public void TestZmClientGetHiServicePortMissing()
        {
            // Blanks the HI port in the Configuration section.
            this.ini.Setup(m => m.Read("OfficeHIServicePort", "Configuration")).Returns("");
            try
            {
                IClientConfiguration config = new AppConfiguration(this.registry.Object, this.ini.Object);
                string port = config.HiServicePort;
                Assert.Fail("Exception should have been thrown above");
            }
            catch (AppConfigurationException ex)
            {
                // Same message pattern as the other missing-port cases, with the service named "HI
                // Service".
                Assert.Equal(@"Cannot retrieve value for HI Service port, session: session1, field: port from C:\RenmeraServer\CRS_APP_Server.ini", ex.Message);
            }
        }
    }

}
