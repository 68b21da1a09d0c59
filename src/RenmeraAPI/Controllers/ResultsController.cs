/*
 * Returns a result's contents by id, or one page of a patient document's result, each as 200, or
 * 404 when the provider finds nothing; the type query value defaults to Results.
 */
using Microsoft.AspNetCore.Mvc;
using RenmeraAPI.DataObjects.BlobFile;
using RenmeraAPI.Providers.DataObjects;

namespace RenmeraAPI.Controllers
{
    [Route("api/v1/results")]
    public class ResultsController : RenmeraController
    {
        private readonly ResultDetailsProvider resultDetailsProvider;

        public ResultsController(ResultDetailsProvider resultDetailsProvider)
        {
            this.resultDetailsProvider = resultDetailsProvider;
        }

        [HttpGet("{id:int}")]
        public ActionResult Contents(int id, BlobFileType type = BlobFileType.Results)
        {
            return Found(resultDetailsProvider.GetResultContents(id, type));
        }

        /// <summary>
        /// The page number comes from the route and goes to the provider without a range check.
        /// </summary>
        [HttpGet("{patientId:int}/{documentId:int}/pages/{page:int}")]
        public ActionResult Page(int patientId, int documentId, int page, BlobFileType type = BlobFileType.Results)
        {
            return Found(resultDetailsProvider.GetResultPageData(patientId, documentId, page, type));
        }
    }
}
