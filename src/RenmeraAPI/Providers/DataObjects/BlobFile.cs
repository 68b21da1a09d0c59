/*
 * Pairs a blob's stream with its media type, and names the kinds of blob document that the
 * providers read.
 */
using System.IO;
using System.Net.Http.Headers;

namespace RenmeraAPI.Providers.DataObjects
{
    public class BlobFile
    {
        public enum BlobFileType
        {
            Result,
            DICOMImage,
            Pathology,
            ENTIRE,
            CROPPEDJPG
        }

        public Stream File { get; set; }
        public MediaTypeHeaderValue FileType { get; set; }
    }
}
