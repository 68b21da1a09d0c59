/*
 * Gives the client configuration for a given host.
 */
using RenmeraAPI.DataObjects;

namespace RenmeraAPI.Providers.DataObjects
{
    public interface IRenmeraClientConfigurationProvider
    {
        RenmeraClientConfiguration GetClientConfiguration(string host);
    }
}
