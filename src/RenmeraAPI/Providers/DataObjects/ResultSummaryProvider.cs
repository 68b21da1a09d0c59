using System.Collections.Generic;
using RenmeraAPI.DataObjects;
using RenmeraAPI.Providers.Database;

namespace RenmeraAPI.Providers.DataObjects
{
    /// <summary>
    /// Result summaries, each with its document: the result's edocument, else its image (DICOMImage, dated by the image).
    /// A doctor's results are those of the doctor's user name and roles.
    /// </summary>
    public class ResultSummaryProvider : IResultSummaryProvider
    {
        private readonly IDoctorQuery doctorQuery;
        private readonly IResultQuery resultQuery;
        private readonly IResultDocumentQuery resultDocumentQuery;
        private readonly IPatientQuery patientQuery;

        public ResultSummaryProvider(IDoctorQuery doctorQuery, IResultQuery resultQuery, IResultDocumentQuery resultDocumentQuery, IPatientQuery patientQuery)
        {
            this.doctorQuery = doctorQuery;
            this.resultQuery = resultQuery;
            this.resultDocumentQuery = resultDocumentQuery;
            this.patientQuery = patientQuery;
        }

        /// <summary>
        /// The doctor's current results, each with its patient; none for a staff member without a doctor code.
        /// </summary>
        public List<ResultSummary> GetCurrentResultSummariesForDoctor(string doctorCode, int? offset = null, int limit = 10)
        {
            if (doctorCode == null)
            {
                return new List<ResultSummary>();
            }
            var roles = doctorQuery.GetDoctorRoles(doctorCode.ToUpper(), out string userName);
            var summaries = resultQuery.GetResultSummary(userName, roles, offset, limit);
            summaries.ForEach(s => s.Patient = patientQuery.GetPatientFromID(s.PatientID));
            return SetDocuments(summaries);
        }

        public List<ResultSummary> GetCurrentResultSummariesForPatient(int patientId, int? offset, int limit)
        {
            return SetDocuments(resultQuery.GetResultSummaryForPatient(patientId, offset, limit));
        }

        /// <summary>
        /// The count of the doctor's current results; 0 for an unknown doctor.
        /// </summary>
        public int GetDoctorResultCount(string doctorCode)
        {
            if (!doctorQuery.IsValidDoctorID(doctorCode))
            {
                return 0;
            }
            var roles = doctorQuery.GetDoctorRoles(doctorCode.ToUpper(), out string userName);
            return resultQuery.GetDoctorResultCount(userName, roles);
        }

        private List<ResultSummary> SetDocuments(List<ResultSummary> summaries)
        {
            foreach (var summary in summaries)
            {
                summary.DocumentID = summary.EdocID ?? summary.ImageDocID;
                if (summary.EdocID == null)
                {
                    summary.DocumentType = BlobFile.BlobFileType.DICOMImage;
                    summary.DocumentDate = summary.ImageDocID == null ? null : resultDocumentQuery.GetImageDocDate(summary.ImageDocID.Value);
                }
                else
                {
                    summary.DocumentType = BlobFile.BlobFileType.Result;
                }
            }
            return summaries;
        }
    }
}
