/*
 * Declares result summary reads: whether a patient has results, paged summaries for a user with
 * roles or for a patient, and a user's result count.
 */
using System.Collections.Generic;
using RenmeraAPI.DataObjects;

namespace RenmeraAPI.Providers.Database
{
    public interface IResultQuery
    {
        bool PatientHasResults(int patientId);
        List<ResultSummary> GetResultSummary(string userName, List<string> roles, int? offset, int limit);
        List<ResultSummary> GetResultSummaryForPatient(int patientId, int? offset, int limit);
        int GetDoctorResultCount(string userName, List<string> roles);
    }
}
