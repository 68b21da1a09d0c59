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

        [HttpGet("{patientId:int}/{documentId:int}/{sequence:int}")]
        public ActionResult File(int patientId, int documentId, int sequence)
        {
            var blob = blobProvider.GetResultBlob(patientId, documentId, sequence);
            return blob == null ? NotFound() : File(blob.File, blob.FileType.ToString());
        }
    }
}
