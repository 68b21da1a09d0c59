/*
 * Looks up, through LINQ queries on the Clinplus context, the documents attached to a result: its
 * e-document id and patient, the pages of its image document in page order, and the date and file
 * extension of an image document. Each query runs as soon as it is called. A missing row gives
 * null, or an empty list for the pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EF6Model.Clinplus;
using RenmeraAPI.DataObjects;

namespace RenmeraAPI.Providers.Database
{
    /// <summary>
    /// The documents of a result: its e-document, and the pages (images) of its image document.
    /// </summary>
    public class ResultDocumentQuery : IResultDocumentQuery
    {
        private readonly ClinplusDB clinplus;

        public ResultDocumentQuery(ClinplusDB clinplus)
        {
            this.clinplus = clinplus;
        }

        /// <summary>
        /// Rows with a null EDOC_ID are filtered out, so a result without an e-document gives null,
        /// just as an unknown result id does.
        /// </summary>
        public ZedDocData GetEDocData(int resultId)
        {
            return clinplus.CRS_REF_RESULT
                .Where(r => r.RESULT_ID == resultId && r.EDOC_ID != null)
                .Select(r => new ZedDocData { Id = r.EDOC_ID.Value, PatientId = r.PATIENT_ID })
                .FirstOrDefault();
        }

        /// <summary>
        /// Joins the result to its image-document pages on IMAGE_DOC_ID, then each page to its
        /// IMAGE row. The key is cast to int? to match the nullable column, so a result with no
        /// image document joins nothing. A page with no image row is dropped.
        /// </summary>
        public List<ZedDocData> GetImageDocData(int resultId)
        {
            return clinplus.CRS_REF_RESULT
                .Where(r => r.RESULT_ID == resultId)
                .Join(clinplus.CRS_IMAGE2, r => r.IMAGE_DOC_ID, p => (int?)p.IMAGE_DOC_ID, (r, p) => p)
                .Join(clinplus.IMAGE, p => p.IMAGE_ID, i => i.IMAGE_ID, (p, i) => new ZedDocData
                {
                    Id = i.IMAGE_ID,
                    PatientId = i.PATIENT_ID,
                    ImageDocID = p.IMAGE_DOC_ID,
                    PageNo = p.PAGE_NO,
                    FileExtension = i.FILE_EXTENSION
                })
                .OrderBy(d => d.PageNo)
                .ToList();
        }

        /// <summary>
        /// The date of the image document's first page, or null.
        /// </summary>
        public DateTime? GetImageDocDate(int imageDocId)
        {
            return clinplus.CRS_IMAGE2
                .Where(p => p.IMAGE_DOC_ID == imageDocId)
                .OrderBy(p => p.PAGE_NO)
                .Select(p => p.DOCUMENT_DATETIME)
                .FirstOrDefault();
        }

        public string GetImageDocFileType(int imageId)
        {
            return clinplus.IMAGE
                .Where(i => i.IMAGE_ID == imageId)
                .Select(i => i.FILE_EXTENSION)
                .FirstOrDefault();
        }
    }
}
