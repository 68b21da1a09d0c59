namespace RenmeraAPI.Configuration
{
    public interface IRegistryAccess
    {
        /// <summary>
        /// The folder the Renmera server is installed in, which holds its INI file.
        /// </summary>
        string GetCRSClientPathFromRegistry();
    }
}
