/*
 * Builds and runs raw Firebird SQL for result summaries: a page of a doctor's current results, a
 * page of a patient's results, and the doctor's result count. The SQL comes from constant
 * templates filled in with string.Format. The doctor filter binds the user name and one parameter
 * per role, while the patient filter writes the integer id into the text. DoctorParameters must
 * run before DoctorWhere, which names its placeholders from that list, and the same list then goes
 * to the runner.
 */
using System.Collections.Generic;
using System.Linq;
using EF6Model.Clinplus;
using FirebirdSql.Data.FirebirdClient;
using Microsoft.Extensions.Logging;
using RenmeraAPI.DataObjects;

namespace RenmeraAPI.Providers.Database
{
    /// <summary>
    /// Results (CRS_REF_RESULT). The current results of a doctor are those assigned to the doctor's user, to
    /// one of the doctor's roles with no user, or to nobody, with a status of 1 or 2.
    /// </summary>
    public class ResultQuery : IResultQuery
    {
        /// <summary>
        /// {0} is the FIRST row count (limit), {1} the SKIP count (offset), {2} the WHERE condition
        /// and {3} the ORDER BY. The constant null and 0 columns are returned under the names
        /// DocumentID, DocumentType, DocumentDate and Patient. The left join keeps results that
        /// have no e-document, with their dates null.
        /// </summary>
        const string CResultQuery = @"SELECT FIRST {0} SKIP {1} DISTINCT 
                    null as DocumentID,
                    0 as DocumentType,
                    rr.RESULT_ID as ResultID,
                    rr.RESULT_STATUS as Status,
                    rr.RESULT_PRIORITY as Priority,
                    rr.INTERIM_FLAG as InterimFlag,
                    rr.PATIENT_ID as PatientID,
                    rr.ASSIGNED_TO_USER as AssignedUser,
                    rr.DESCRIPTION as Description,
                    rr.EDOC_ID as EdocID,
                    rr.IMAGE_DOC_ID as ImageDocID,
                    ed.RST_COLLECTED_DATE as CollectedDate,
                    ed.RST_REPORTED_DATE as ReportedDate,
                    ed.RST_REQUESTED_DATE as RequestedDate,
                    ed.RST_RECEIVED_BY_LAB_DATE as RecievedByLabDate,
                    null as DocumentDate,
                    null as Patient

                     FROM CRS_REF_RESULT rr 
                    left outer join CRS_EDOCUMENT ed on ed.EDOC_ID = rr.EDOC_ID
                    WHERE 
                      {2} 
                    ORDER BY {3}";

        const string CResultCountQuery = @"SELECT DISTINCT count(rr.RESULT_ID) from CRS_REF_RESULT rr WHERE {0}";
        /// <summary>
        /// {0} is the comma-separated list of role parameter names. Upper on the column meets the
        /// upper-cased parameter values, so role matching ignores case. With no roles the list is
        /// '', and in effect only the user branch and the unassigned branch can match.
        /// </summary>
        const string CResultDrWhere = @"(ASSIGNED_TO_USER = @user
                      OR 
                      ((ASSIGNED_TO_USER = '' OR ASSIGNED_TO_USER IS NULL) 
                      AND 
                      (ASSIGNED_TO_ROLE = '' OR ASSIGNED_TO_ROLE IS NULL)) 
                      OR 
                      (Upper(ASSIGNED_TO_ROLE) IN ({0})
                      AND 
                      (ASSIGNED_TO_USER = '' OR  ASSIGNED_TO_USER IS NULL)))  AND  RESULT_STATUS in (1, 2)";
        const string CResultPatWhere = @"rr.PATIENT_ID = {0}";
        /// <summary>
        /// Ties on priority fall to the newest saved time and then the highest id, which gives
        /// paging with SKIP a fixed order.
        /// </summary>
        const string CDoctorOrder = @"RESULT_PRIORITY DESC NULLS LAST, rr.SAVED_DATETIME DESC NULLS LAST, RESULT_ID DESC NULLS FIRST";
        /// <summary>
        /// Same as the doctor order, except that it sorts by the document's date instead of the
        /// saved time.
        /// </summary>
        const string CPatientOrder = @"RESULT_PRIORITY DESC NULLS LAST, rr.DOCUMENT_DATETIME DESC NULLS LAST, RESULT_ID DESC NULLS FIRST";

        private readonly ILogger<ResultQuery> logger;
        private readonly ClinplusDB clinplus;
        private readonly IRawSqlRunner<ClinplusDB> rawSql;

        public ResultQuery(ILogger<ResultQuery> logger, ClinplusDB clinplus, IRawSqlRunner<ClinplusDB> rawSql)
        {
            this.logger = logger;
            this.clinplus = clinplus;
            this.rawSql = rawSql;
        }

        public bool PatientHasResults(int patientId)
        {
            return clinplus.CRS_REF_RESULT.Any(r => r.PATIENT_ID == patientId);
        }

        public List<ResultSummary> GetResultSummary(string userName, List<string> roles, int? offset, int limit)
        {
            var parameters = DoctorParameters(userName, roles);
            // A null offset starts at the first row. For example, limit 20 and offset 40 give
            // FIRST 20 SKIP 40, the third page of 20.
            string sql = string.Format(CResultQuery, limit, offset ?? 0, DoctorWhere(parameters), CDoctorOrder);
            logger.LogDebug("Result summary for user {UserName}", userName);
            return rawSql.SqlQuery<ResultSummary>(sql, parameters.ToArray());
        }

        public List<ResultSummary> GetResultSummaryForPatient(int patientId, int? offset, int limit)
        {
            string sql = string.Format(CResultQuery, limit, offset ?? 0, string.Format(CResultPatWhere, patientId), CPatientOrder);
            return rawSql.SqlQuery<ResultSummary>(sql);
        }

        public int GetDoctorResultCount(string userName, List<string> roles)
        {
            var parameters = DoctorParameters(userName, roles);
            // Single expects exactly one row, and a count query returns one.
            return rawSql.SqlQuery<int>(string.Format(CResultCountQuery, DoctorWhere(parameters)), parameters.ToArray()).Single();
        }

        /// <summary>
        /// The user parameter followed by one parameter a role, upper-cased.
        /// </summary>
        private static List<FbParameter> DoctorParameters(string userName, List<string> roles)
        {
            var parameters = new List<FbParameter> { new FbParameter("user", userName) };
            // For example, roles "gp" and "Nurse" give parameters role0 = "GP" and role1 =
            // "NURSE".
            parameters.AddRange(roles.Select((role, i) => new FbParameter("role" + i, role.ToUpper())));
            return parameters;
        }

        private static string DoctorWhere(List<FbParameter> parameters)
        {
            // Skip(1) passes over the user parameter, which DoctorParameters puts first.
            var roles = parameters.Skip(1).Select(p => "@" + p.ParameterName).ToList();
            return string.Format(CResultDrWhere, roles.Any() ? string.Join(", ", roles) : "''");
        }
    }
}
