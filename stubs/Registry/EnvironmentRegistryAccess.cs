// Stand-in for the Windows registry, which machines other than Windows lack: the Renmera server folder
// comes from the environment variable RENMERA_SERVER_FOLDER instead.
using System;

namespace RenmeraAPI.Configuration
{
    public class EnvironmentRegistryAccess : IRegistryAccess
    {
        public string GetCRSClientPathFromRegistry()
        {
            return Environment.GetEnvironmentVariable("RENMERA_SERVER_FOLDER");
        }
    }
}
