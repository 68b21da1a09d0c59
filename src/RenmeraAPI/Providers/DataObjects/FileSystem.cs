using System.IO;
using System.IO.Compression;

namespace RenmeraAPI.Providers.DataObjects
{
    /// <summary>
    /// Reads blob files. Paths are given with '\' and opened with the platform's separator; a file or zip
    /// entry that is not there reads as null.
    /// </summary>
    public class FileSystem : IFileSystem
    {
        public Stream ReadFile(string path)
        {
            path = LocalPath(path);
            return File.Exists(path) ? File.OpenRead(path) : null;
        }

        /// <summary>
        /// A copy of one entry of the zip; the kind of blob needs no lookup of its own, its entry path names it.
        /// </summary>
        public Stream ReadFileFromBlobZip(string zipPath, string entryPath, BlobFile.BlobFileType type)
        {
            zipPath = LocalPath(zipPath);
            if (!File.Exists(zipPath))
            {
                return null;
            }
            using (var zip = ZipFile.OpenRead(zipPath))
            {
                var entry = zip.GetEntry(entryPath);
                if (entry == null)
                {
                    return null;
                }
                var data = new MemoryStream();
                using (var stream = entry.Open())
                {
                    stream.CopyTo(data);
                }
                data.Position = 0;
                return data;
            }
        }

        private static string LocalPath(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }
    }
}
