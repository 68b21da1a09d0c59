/*
 * Gathers a result's pages through the result document query and the data converter, then serves
 * page data on request. The BlobFileType decides the route: EDoc goes by the e-document's blobs,
 * any other type by the result's image documents and their file extensions. GetResultContents
 * lists the pages and then calls GetResultPageData for the first one, so both methods must agree
 * on how a page is identified.
 */
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using RenmeraAPI.DataObjects;
using RenmeraAPI.DataObjects.BlobFile;
using RenmeraAPI.Providers.Database;

namespace RenmeraAPI.Providers.DataObjects
{
    /// <summary>
    /// What a result holds: the pages of its e-document (EDoc) or of its image documents (Results), and a page's data.
    /// </summary>
    public class ResultDetailsProvider
    {
        private readonly IResultDocumentQuery resultDocumentQuery;
        private readonly IResultDataConvertor resultDataConvertor;
        private readonly ILogger<ResultDetailsProvider> logger;

        public ResultDetailsProvider(IResultDocumentQuery resultDocumentQuery, IResultDataConvertor resultDataConvertor,
            ILogger<ResultDetailsProvider> logger)
        {
            this.resultDocumentQuery = resultDocumentQuery;
            this.resultDataConvertor = resultDataConvertor;
            this.logger = logger;
        }

        /// <summary>
        /// The result's pages with the first page's data, or null when it has no page.
        /// </summary>
        public ResultContents GetResultContents(int resultId, BlobFileType type)
        {
            var pages = new List<ResultPage>();
            if (type == BlobFileType.EDoc)
            {
                var edoc = resultDocumentQuery.GetEDocData(resultId);
                if (edoc != null)
                {
                    // The converter appends to this list; a missing e-document leaves it empty.
                    resultDataConvertor.CreateEDocPages(edoc, pages);
                }
            }
            else
            {
                foreach (var document in resultDocumentQuery.GetImageDocData(resultId))
                {
                    // Extensions are matched as exact upper-case text; any other extension adds no
                    // page.
                    switch (document.FileExtension)
                    {
                        case "TIF":
                        case "TIFF":
                            // A three-page TIFF adds pages 1 to 3 here, each served later as PNG.
                            pages.AddRange(resultDataConvertor.GetResultPagesForTiff(document.PatientId, document.Id));
                            break;
                        case "JPG":
                            pages.Add(resultDataConvertor.GetResultPagesForImage(document, "image/jpeg"));
                            break;
                        case "BMP":
                            // BMP pages are listed as PNG, the format their data is converted to.
                            pages.Add(resultDataConvertor.GetResultPagesForImage(document, "image/png"));
                            break;
                    }
                }
            }
            if (pages.Count == 0)
            {
                return null;
            }
            var first = pages[0];
            // Example: a 3-page TIFF followed by a JPG gives four pages, and FirstPage is TIFF
            // page 1 as PNG.
            return new ResultContents { Pages = pages, FirstPage = GetResultPageData(first.PatientID, first.DocumentID, first.PageNo, type) };
        }

        /// <summary>
        /// A page's data: a blob of the e-document, or a page of an image document by its file type (else null).
        /// </summary>
        public ResultPageData GetResultPageData(int patientId, int documentId, int page, BlobFileType type)
        {
            if (type == BlobFileType.EDoc)
            {
                return resultDataConvertor.GetEdocResultData(patientId, documentId, page);
            }
            // The file type is looked up again by document id, not taken from the page list.
            string fileType = resultDocumentQuery.GetImageDocFileType(documentId);
            switch (fileType)
            {
                case "TIF":
                case "TIFF":
                    return resultDataConvertor.GetResultPageDataForTiff(patientId, documentId, page);
                case "JPG":
                    // JPG and BMP documents are single images, so the page number is ignored.
                    return resultDataConvertor.GetResultPageDataForJpeg(patientId, documentId);
                case "BMP":
                    return resultDataConvertor.GetResultPageDataForBmp(patientId, documentId);
                default:
                    logger.LogWarning("Image {DocumentID} has file type {FileType}, which is not shown", documentId, fileType);
                    return null;
            }
        }
    }
}
