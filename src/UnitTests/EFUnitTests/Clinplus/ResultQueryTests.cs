/*
 * Checks ResultQuery.PatientHasResults against a mocked ClinplusDB holding one reference result
 * for patient 11421, with the logger and raw SQL runner supplied as bare Moq mocks. A seeded
 * patient id should yield true and any other id false.
 */
using EF6Model.Clinplus;
using EntityFrameworkMock;
using Microsoft.Extensions.Logging;
using Moq;
using Xunit;
using RenmeraAPI.Providers.Database;

namespace UnitTests.EFUnitTests.Clinplus
{
    public class ResultQueryTests
    {
        /// <summary>
        /// In this composite format, {0} is the row count to return, {1} the rows to skip, {2} the
        /// WHERE text and {3} the ORDER BY text. The left outer join keeps results with no
        /// CRS_EDOCUMENT row, leaving their date columns null.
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
        const string CResultDrWhere = @"(ASSIGNED_TO_USER = @user
                      OR 
                      ((ASSIGNED_TO_USER = '' OR ASSIGNED_TO_USER IS NULL) 
                      AND 
                      (ASSIGNED_TO_ROLE = '' OR ASSIGNED_TO_ROLE IS NULL)) 
                      OR 
                      (Upper(ASSIGNED_TO_ROLE) IN ({0})
                      AND 
                      (ASSIGNED_TO_USER = '' OR  ASSIGNED_TO_USER IS NULL)))  AND  RESULT_STATUS in (1, 2)";
        /// <summary>
        /// The patient id goes into {0} as literal text, not as a parameter.
        /// </summary>
        const string CResultPatWhere = @"rr.PATIENT_ID = {0}";
        const string CDoctorOrder = @"RESULT_PRIORITY DESC NULLS LAST, rr.SAVED_DATETIME DESC NULLS LAST, RESULT_ID DESC NULLS FIRST";
        /// <summary>
        /// Same as the doctor ordering, except document time replaces save time as the second key.
        /// </summary>
        const string CPatientOrder = @"RESULT_PRIORITY DESC NULLS LAST, rr.DOCUMENT_DATETIME DESC NULLS LAST, RESULT_ID DESC NULLS FIRST";

        private readonly CRS_REF_RESULT[] results;
        private readonly DbContextMock<ClinplusDB> mockContext;
        private readonly Mock<ILogger<ResultQuery>> mockLogger;
        private readonly Mock<IRawSqlRunner<ClinplusDB>> mockRawSql;
        private readonly DbSetMock<CRS_REF_RESULT> mockResults;

        public ResultQueryTests()
        {
            results = new[]
            {
                new CRS_REF_RESULT { RESULT_ID = 187, PATIENT_ID = 11421 },
            };

            mockContext = new DbContextMock<ClinplusDB>(new object[] { "connection" });
            mockResults = mockContext.CreateDbSetMock(x => x.CRS_REF_RESULT, results);
            mockLogger = new Mock<ILogger<ResultQuery>>();
            // No setups are made, so under Moq's default loose behaviour any call returns default
            // values.
            mockRawSql = new Mock<IRawSqlRunner<ClinplusDB>>();
        }

        [Fact]
        public void PatientHasResultsTestMatch()
        {
            var rq = new ResultQuery(mockLogger.Object, mockContext.Object, mockRawSql.Object);
            bool result = rq.PatientHasResults(11421);

            Assert.True(result);
        }

        [Fact]
        public void PatientHasResultsTestNoMatch()
        {
            var rq = new ResultQuery(mockLogger.Object, mockContext.Object, mockRawSql.Object);
            bool result = rq.PatientHasResults(1145);

            Assert.False(result);
        }
    }
}
