using System.Linq;
using Microsoft.AspNetCore.Mvc;
using RenmeraAPI.Providers.DataObjects;

namespace RenmeraAPI.Controllers
{
    [Route("api/v1/blobs")]
    public class BlobsController : RenmeraController
    {
        private readonly IBlobProvider blobProvider;

        public BlobsController(IBlobProvider blobProvider)
        {
            this.blobProvider = blobProvider;
        }

        [HttpGet("{patientId:int}/{documentId:int}")]
        public ActionResult Summaries(int patientId, int documentId, BlobFile.BlobFileType type = BlobFile.BlobFileType.Result)
        {
            return Ok(blobProvider.GetBlobSummaries(patientId, documentId, type));
        }

        /// <summary>
        /// A blob's file: of a result, its OBX segment's; of an image document (Pathology, DICOMImage), the image's
        /// file as the result pages read it, of the type that the summary lists.
        /// </summary>
        [HttpGet("{patientId:int}/{documentId:int}/{sequence:int}")]
        public ActionResult File(int patientId, int documentId, int sequence, BlobFile.BlobFileType type = BlobFile.BlobFileType.Result)
        {
            if (type == BlobFile.BlobFileType.Pathology || type == BlobFile.BlobFileType.DICOMImage)
            {
                var summary = blobProvider.GetBlobSummaries(patientId, documentId, type).FirstOrDefault(s => s.DocumentSequence == sequence);
                var image = summary == null ? null : blobProvider.GetBlobFile(patientId, documentId, BlobFile.BlobFileType.CROPPEDJPG);
                return image == null ? NotFound() : File(image, summary.FileType);
            }
            var blob = blobProvider.GetResultBlob(patientId, documentId, sequence);
            return blob == null ? NotFound() : File(blob.File, blob.FileType.ToString());
        }
    }
}
