/*
 * The constructor checks the session argument and reads every setting once through the INI reader.
 * The blob path, encrypted database password and API port are required and throw
 * AppConfigurationException when empty; the other settings fall back to defaults. The connection
 * strings join each database path to the fixed RENMERA_SYSTEM user and the decrypted password, and
 * the three service ports are read again on each access.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using NLog;
using Renmera.Encryption;

namespace RenmeraAPI.Configuration
{
    /// <summary>
    /// The service's settings, read once from the sections of the Renmera server's INI file for the session
    /// given as <c>/session=N</c>. The client service ports are read when asked for.
    /// </summary>
    public class AppConfiguration : IClientConfiguration, IBlobFileConfiguration
    {
        public const string IniFileName = "CRS_APP_Server.ini";
        private const string ApiSection = "RenmeraAPIService";
        private const string ConnectionFormat = "Dialect=3;role=RDB$ADMIN;initial catalog={0};user id={1};password={2}";

        private readonly IIniFile ini;
        private readonly string iniPath;

        public AppConfiguration(IRegistryAccess registry, IIniFile ini, string argument = "/session=1")
        {
            // Accepts exactly /session=1 to /session=4; \z rejects anything after the digit, even
            // a trailing newline, so /session=5 and /session=12 throw.
            Match session = Regex.Match(argument, @"^/session=([1-4])\z");
            if (!session.Success)
            {
                throw new AppConfigurationException("The command line argument is invalid, only permitted values are /session=[1-4]");
            }

            this.ini = ini;
            Session = "session" + session.Groups[1].Value;
            // Used only in the error message for a missing service port.
            iniPath = registry.GetCRSClientPathFromRegistry() + "\\" + IniFileName;
            BlobsPath = Required("BLOBFilesPath", Session, "BLOBFilesPath");
            // The encrypted password is the RENMERA_SYSTEM key of the Connection section; a
            // missing value throws before any decryption.
            DatabasePassword = DatabasePasswordCipher.Decrypt(Required("RENMERA_SYSTEM", "Connection", "DatabasePassword"));
            Port = Required("APIServicePort", Session, "APIServicePort");
            // The two database paths are not required; an empty value gives a connection string
            // with an empty catalog.
            SuperplusDbPath = ini.Read("PatientsDatabasePath", Session);
            ClinplusDbPath = ini.Read("ClinicalDatabasePath", Session);
            string traceLevel = ini.Read("TraceLevel", ApiSection);
            // Matches an NLog level name in any case, so debug gives Debug; an unknown or empty
            // name gives Info.
            LogLevel = LogLevel.AllLevels.FirstOrDefault(l => string.Equals(l.Name, traceLevel, StringComparison.OrdinalIgnoreCase)) ?? LogLevel.Info;
            // Only a value that parses as true, in any case, turns HTTPS on; an empty or
            // unparsable value gives false.
            UseHttps = bool.TryParse(ini.Read("UseHTTPS", ApiSection), out bool https) && https;
            // The null guard covers a reader that returns null; "a,,b" gives two servers, and an
            // empty value gives none.
            GatewayServers = (ini.Read("GatewayServers", ApiSection) ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
            GatewayPracticeId = ini.Read("GatewayPracticeId", ApiSection);
            ActiveProvidersReportUrl = ini.Read("ActiveProvidersReportUrl", ApiSection);
            // Parsed with the invariant culture, so 1.5 means ninety seconds in any locale; an
            // empty or unparsable value gives 60.
            TokenTimeout = double.TryParse(ini.Read("OAuthTokenTimeout", ApiSection), NumberStyles.Float, CultureInfo.InvariantCulture, out double timeout) ? timeout : 60;
        }

        /// <summary>
        /// The INI section of the session, <c>sessionN</c>.
        /// </summary>
        public string Session { get; }
        public string BlobsPath { get; }
        public string Port { get; }
        public string SuperplusDbPath { get; }
        public string ClinplusDbPath { get; }
        public string DatabaseUser => "RENMERA_SYSTEM";
        public string DatabasePassword { get; }
        public LogLevel LogLevel { get; }
        public bool UseHttps { get; }
        public string[] GatewayServers { get; }

        /// <summary>
        /// The id under which the gateways know this practice.
        /// </summary>
        public string GatewayPracticeId { get; }

        /// <summary>
        /// Where the daily active-provider report goes; no report is sent where it is empty.
        /// </summary>
        public string ActiveProvidersReportUrl { get; }

        /// <summary>
        /// The lifetime of a sign-in token in minutes, 60 when the INI file gives none.
        /// </summary>
        public double TokenTimeout { get; }

        public string SuperplusConnectionString => string.Format(ConnectionFormat, SuperplusDbPath, DatabaseUser, DatabasePassword);
        public string ClinplusConnectionString => string.Format(ConnectionFormat, ClinplusDbPath, DatabaseUser, DatabasePassword);
        /// <summary>
        /// Read on every access and not cached, so a change to the INI file shows at the next read;
        /// an empty value throws.
        /// </summary>
        public string CrsServicePort => ServicePort("CRS_APP_Server port", "port", Session);
        public string HiServicePort => ServicePort("HI Service port", "OfficeHIServicePort", "Configuration");
        public string ClinicalServicePort => ServicePort("Clinical Service port", "Port", "RenmeraClinicalService");

        private string Required(string key, string section, string name)
        {
            string value = ini.Read(key, section);
            if (string.IsNullOrEmpty(value))
            {
                throw new AppConfigurationException("Cannot read value for " + name);
            }

            return value;
        }

        private string ServicePort(string name, string key, string section)
        {
            string port = ini.Read(key, section);
            if (string.IsNullOrEmpty(port))
            {
                throw new AppConfigurationException($"Cannot retrieve value for {name}, session: {Session}, field: port from {iniPath}");
            }

            return port;
        }
    }
}
