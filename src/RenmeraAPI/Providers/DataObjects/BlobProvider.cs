using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Text;
using HL7.Dotnetcore;
using Microsoft.Extensions.Logging;
using RenmeraAPI.Configuration;
using RenmeraAPI.DataObjects;
using RenmeraAPI.Providers.Database;

namespace RenmeraAPI.Providers.DataObjects
{
    /// <summary>
    /// The blobs of patients' documents. A patient's blobs are one zip, {blobs}\{range of 1000 ids}\{id, 10 digits},
    /// with entries {table}/{column}/{document id}; patient 0's are plain files under a folder of that name.
    /// A result is an HL7 message whose usable OBX segments are its blobs, numbered by OBX-1.
    /// </summary>
    public class BlobProvider : IBlobProvider
    {
        private readonly IHL7Factory hl7Factory;
        private readonly IResultDocumentQuery resultDocumentQuery;
        private readonly IFileSystem fileSystem;
        private readonly IBlobFileConfiguration blobFileConfiguration;
        private readonly ILogger<BlobProvider> logger;

        public BlobProvider(IHL7Factory hl7Factory, IResultDocumentQuery resultDocumentQuery, IFileSystem fileSystem,
            IBlobFileConfiguration blobFileConfiguration, ILogger<BlobProvider> logger)
        {
            this.hl7Factory = hl7Factory;
            this.resultDocumentQuery = resultDocumentQuery;
            this.fileSystem = fileSystem;
            this.blobFileConfiguration = blobFileConfiguration;
            this.logger = logger;
        }

        /// <summary>
        /// An image document (Pathology, DICOMImage) is one blob of its file's type; any other is a result.
        /// </summary>
        public List<BlobSummary> GetBlobSummaries(int patientId, int documentId, BlobFile.BlobFileType type)
        {
            if (type == BlobFile.BlobFileType.Pathology || type == BlobFile.BlobFileType.DICOMImage)
            {
                string fileType = MimeType(resultDocumentQuery.GetImageDocFileType(documentId));
                return new List<BlobSummary> { Summary(patientId, documentId, 1, fileType) };
            }
            return ResultSegments(patientId, documentId).Select(s => s.Summary).ToList();
        }

        /// <summary>
        /// The blob of a result's OBX segment: formatted text as it stands, encapsulated data decoded from base64.
        /// </summary>
        public BlobFile GetResultBlob(int patientId, int documentId, int sequence)
        {
            var (summary, obx) = ResultSegments(patientId, documentId).FirstOrDefault(s => s.Summary.DocumentSequence == sequence);
            if (summary == null)
            {
                return null;
            }
            byte[] data = obx.Fields(2).Value == "FT"
                ? Encoding.UTF8.GetBytes(obx.Fields(5).Value)
                : Convert.FromBase64String(obx.Fields(5).Components(5).Value);
            return new BlobFile { File = new MemoryStream(data), FileType = new MediaTypeHeaderValue(summary.FileType) };
        }

        /// <summary>
        /// The file of an image, from the IMAGE column that the type names (ENTIRE, CROPPEDJPG), or null.
        /// </summary>
        public Stream GetBlobFile(int patientId, int documentId, BlobFile.BlobFileType type)
        {
            return ReadBlob(patientId, "IMAGE/" + type + "/" + documentId, type);
        }

        /// <summary>
        /// The OBX segments of a result that hold a blob: encapsulated data (ED, its type from OBX-3) and
        /// formatted text (FT).
        /// </summary>
        private List<(BlobSummary Summary, Segment Obx)> ResultSegments(int patientId, int documentId)
        {
            var segments = new List<(BlobSummary, Segment)>();
            var file = ReadBlob(patientId, "CRS_EDOCUMENT/DATA/" + documentId, BlobFile.BlobFileType.Result);
            if (file == null)
            {
                return segments;
            }
            string text;
            using (var reader = new StreamReader(file))
            {
                text = reader.ReadToEnd();
            }
            foreach (var obx in hl7Factory.CreateHL7Message(text).Segments("OBX"))
            {
                string valueType = obx.Fields(2).Value;
                if (valueType == "ED" || valueType == "FT")
                {
                    string fileType = valueType == "FT" ? "text/*" : MimeType(obx.Fields(3).Components(1).Value);
                    segments.Add((Summary(patientId, documentId, int.Parse(obx.Fields(1).Value), fileType), obx));
                }
            }
            return segments;
        }

        private Stream ReadBlob(int patientId, string entry, BlobFile.BlobFileType type)
        {
            int first = patientId / 1000 * 1000;
            string path = $@"{blobFileConfiguration.BlobsPath}\{first:D10}-{first + 999:D10}\{patientId:D10}";
            var file = patientId == 0
                ? fileSystem.ReadFile(path + @"\" + entry.Replace('/', '\\'))
                : fileSystem.ReadFileFromBlobZip(path, entry, type);
            if (file == null)
            {
                logger.LogWarning("No blob {Entry} for patient {PatientID}", entry, patientId);
            }
            return file;
        }

        private static BlobSummary Summary(int patientId, int documentId, int sequence, string fileType)
        {
            return new BlobSummary { PatientID = patientId, DocumentID = documentId, DocumentSequence = sequence, FileType = fileType };
        }

        /// <summary>
        /// The MIME type of a file type (an image's extension, an OBX-3 code); one not known is shown as HTML.
        /// </summary>
        private static string MimeType(string fileType)
        {
            return fileType switch
            {
                "TIF" or "TIFF" => "image/tiff",
                "JPG" => "image/jpeg",
                "BMP" => "image/bmp",
                "PDF" => "application/pdf",
                "RTF" => "application/rtf",
                _ => "text/html"
            };
        }
    }
}
