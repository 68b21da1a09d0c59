/*
 * Turns stored result documents into pages and page data. It builds an electronic document's
 * pages, lists a TIFF's pages, and reads the data of an electronic document sequence, a TIFF page,
 * a JPEG or a BMP.
 */
using System.Collections.Generic;
using RenmeraAPI.DataObjects;

namespace RenmeraAPI.Providers.DataObjects
{
    public interface IResultDataConvertor
    {
        void CreateEDocPages(ZedDocData edocData, List<ResultPage> pages);
        List<ResultPage> GetResultPagesForTiff(int patientId, int documentId);
        ResultPage GetResultPagesForImage(ZedDocData document, string mimeType);
        ResultPageData GetEdocResultData(int patientId, int documentId, int sequence);
        ResultPageData GetResultPageDataForTiff(int patientId, int documentId, int page);
        ResultPageData GetResultPageDataForJpeg(int patientId, int documentId);
        ResultPageData GetResultPageDataForBmp(int patientId, int documentId);
    }
}
