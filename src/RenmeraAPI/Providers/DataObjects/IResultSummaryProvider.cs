/*
 * Lists current results for a doctor or a patient in pages, ten by default for a doctor, and
 * counts a doctor's current results.
 */
using System.Collections.Generic;
using RenmeraAPI.DataObjects;

namespace RenmeraAPI.Providers.DataObjects
{
    public interface IResultSummaryProvider
    {
        List<ResultSummary> GetCurrentResultSummariesForDoctor(string doctorCode, int? offset = null, int limit = 10);
        List<ResultSummary> GetCurrentResultSummariesForPatient(int patientId, int? offset, int limit);
        int GetDoctorResultCount(string doctorCode);
    }
}
