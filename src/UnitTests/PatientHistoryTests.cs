/*
 * Unit tests for PatientHistoryProvider.GetHistoryForPatient, with the patient query, the
 * appointment, result summary and encounter providers, and the logger all mocked by Moq. Neither
 * test looks at the return value; both use Verify to count which dependency calls the provider
 * makes. When the patient lookup returns a history, each of the five lookups is expected exactly
 * once. When it returns null, only the lookup itself runs, and every other call is expected never
 * to happen.
 */
using Moq;
using Xunit;
using RenmeraAPI.DataObjects;
using RenmeraAPI.Providers.DataObjects;
using RenmeraAPI.Providers.Database;

namespace UnitTests
{
    public class PatientHistoryTests
    {
        private readonly Mock<IPatientQuery> mockPatientQuery;
        private readonly Mock<IAppointmentProvider> mockApptProvider;
        private readonly Mock<IResultSummaryProvider> mockResultProvider;
        private readonly Mock<IPatientEncounterProvider> mockEnconterProvider;
        private readonly Mock<Microsoft.Extensions.Logging.ILogger<PatientHistoryProvider>> mockLogger;

        public PatientHistoryTests()
        {
            mockPatientQuery = new Mock<IPatientQuery>();
            mockApptProvider = new Mock<IAppointmentProvider>();
            mockResultProvider = new Mock<IResultSummaryProvider>();
            mockEnconterProvider = new Mock<IPatientEncounterProvider>();
            mockLogger = new Mock<Microsoft.Extensions.Logging.ILogger<PatientHistoryProvider>>();
        }

        [Fact]
        public void GetHistoryForPatientTest()
        {
            // A non-null history is what lets the provider go on to the appointment, encounter,
            // result and recall lookups verified below.
            mockPatientQuery.Setup(x => x.GetPatientHistoryFromID(1234)).Returns(new PatientHistory { PatientID = 1234, FamilyName = "Test", GivenName = "Patient" });
            var patientHistoryProvider = new PatientHistoryProvider(mockPatientQuery.Object, mockApptProvider.Object, mockResultProvider.Object, mockEnconterProvider.Object, mockLogger.Object);
            patientHistoryProvider.GetHistoryForPatient(1234, "PD ");

            mockPatientQuery.Verify(x => x.GetPatientHistoryFromID(1234), Times.Once);
            mockApptProvider.Verify(x => x.GetNextAppointmentForPatient(1234), Times.Once);

            // The doctor code "PD " is verified with its trailing space, so the provider must pass
            // the code on as given; null and 5 must match the remaining arguments of the
            // provider's call exactly.
            mockEnconterProvider.Verify(x => x.GetPatientEncounters(1234, "PD ", null, 5), Times.Once);
            mockResultProvider.Verify(x => x.GetCurrentResultSummariesForPatient(1234, null, 5), Times.Once);
            mockPatientQuery.Verify(x => x.GetRecallsForPatient(1234, null, 5), Times.Once);
        }

        [Fact]
        public void GetHistoryForPatientTestNoResults()
        {
            // The lambda form makes the stub return null, which stands for a patient with no
            // history.
            mockPatientQuery.Setup(x => x.GetPatientHistoryFromID(1234)).Returns(() => { return null; });
            var patientHistoryProvider = new PatientHistoryProvider(mockPatientQuery.Object, mockApptProvider.Object, mockResultProvider.Object, mockEnconterProvider.Object, mockLogger.Object);
            patientHistoryProvider.GetHistoryForPatient(1234, "PD ");

            mockPatientQuery.Verify(x => x.GetPatientHistoryFromID(1234), Times.Once);
            // Times.Never on all four follow-up calls means the provider must stop after the null
            // lookup instead of querying for a missing patient.
            mockApptProvider.Verify(x => x.GetNextAppointmentForPatient(1234), Times.Never);

            mockEnconterProvider.Verify(x => x.GetPatientEncounters(1234, "PD ", null, 5), Times.Never);
            mockResultProvider.Verify(x => x.GetCurrentResultSummariesForPatient(1234, null, 5), Times.Never);
            mockPatientQuery.Verify(x => x.GetRecallsForPatient(1234, null, 5), Times.Never);
        }
    }
}
