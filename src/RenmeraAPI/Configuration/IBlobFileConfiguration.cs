/*
 * Exposes only the folder of blob files from the configuration.
 */
namespace RenmeraAPI.Configuration
{
    public interface IBlobFileConfiguration
    {
        string BlobsPath { get; }
    }
}
