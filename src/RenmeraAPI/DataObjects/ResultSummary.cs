/*
 * Summarises one result document for the current-result lists of a doctor or a patient. It holds
 * the result's ids, status, priority, interim flag, assigned user, description, dates and,
 * optionally, the patient it belongs to.
 */
using System;

namespace RenmeraAPI.DataObjects
{
    public class ResultSummary
    {
        public int? DocumentID { get; set; }
        /// <summary>
        /// DocumentType is a BlobFile kind, the same value that BlobProvider.GetBlobSummaries takes
        /// to tell an image document from a result.
        /// </summary>
        public Providers.DataObjects.BlobFile.BlobFileType DocumentType { get; set; }
        public int ResultID { get; set; }
        public int? Status { get; set; }
        public int? Priority { get; set; }
        public string InterimFlag { get; set; }
        public int PatientID { get; set; }
        public string AssignedUser { get; set; }
        public string Description { get; set; }
        public int? EdocID { get; set; }
        public int? ImageDocID { get; set; }
        public DateTime? CollectedDate { get; set; }
        public DateTime? ReportedDate { get; set; }
        public DateTime? RequestedDate { get; set; }
        public DateTime? RecievedByLabDate { get; set; }
        public DateTime? DocumentDate { get; set; }
        public RenmeraPatient Patient { get; set; }
    }
}
