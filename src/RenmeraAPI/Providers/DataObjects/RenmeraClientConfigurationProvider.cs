using System.Text.RegularExpressions;
using RenmeraAPI.Configuration;
using RenmeraAPI.DataObjects;

namespace RenmeraAPI.Providers.DataObjects
{
    public class RenmeraClientConfigurationProvider : IRenmeraClientConfigurationProvider
    {
        private readonly IClientConfiguration configuration;

        public RenmeraClientConfigurationProvider(IClientConfiguration configuration)
        {
            this.configuration = configuration;
        }

        /// <summary>
        /// The settings as a client on another machine sees them: lower case, with the host (as the client
        /// named it) in place of localhost or 127.0.0.1 at the start of a database path.
        /// </summary>
        public RenmeraClientConfiguration GetClientConfiguration(string host)
        {
            string server = host.ToLower();
            return new RenmeraClientConfiguration
            {
                SuperplusPath = OnServer(configuration.SuperplusDbPath, server),
                ClinplusPath = OnServer(configuration.ClinplusDbPath, server),
                DatabaseUsername = configuration.DatabaseUser,
                DatabasePassword = configuration.DatabasePassword,
                CrsAppServerUrl = $@"http:\\{server}:{configuration.CrsServicePort}",
                HiServiceUrl = $@"http:\\{server}:{configuration.HiServicePort}",
                ClinicalServiceUrl = $@"http:\\{server}:{configuration.ClinicalServicePort}"
            };
        }

        private static string OnServer(string path, string server)
        {
            return Regex.Replace(path.ToLower(), @"^(localhost|127\.0\.0\.1)", server);
        }
    }
}
