/*
 * Client settings: the Superplus and Clinplus paths, the database login, and the URLs of three
 * services.
 */
namespace RenmeraAPI.DataObjects
{
    public class RenmeraClientConfiguration
    {
        public string SuperplusPath { get; set; }
        public string ClinplusPath { get; set; }
        public string DatabaseUsername { get; set; }
        /// <summary>
        /// The object holds a database password, so it carries a credential.
        /// </summary>
        public string DatabasePassword { get; set; }
        public string CrsAppServerUrl { get; set; }
        public string HiServiceUrl { get; set; }
        public string ClinicalServiceUrl { get; set; }
    }
}
