/*
 * Reads the Path value of the CRSClient key under HKEY_LOCAL_MACHINE, giving null when the key or
 * value is missing.
 */
using System.Runtime.Versioning;
using Microsoft.Win32;

namespace RenmeraAPI.Configuration
{
    [SupportedOSPlatform("windows")]
    public class RegistryAccess : IRegistryAccess
    {
        public string GetCRSClientPathFromRegistry()
        {
            return (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Renmera\CRSClient", "Path", null);
        }
    }
}
