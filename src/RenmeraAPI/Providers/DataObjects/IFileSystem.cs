/*
 * Reads blob files either directly or as entries of a patient's zip.
 */
using System.IO;

namespace RenmeraAPI.Providers.DataObjects
{
    public interface IFileSystem
    {
        Stream ReadFile(string path);
        Stream ReadFileFromBlobZip(string zipPath, string entryPath, BlobFile.BlobFileType type);
    }
}
