/*
 * Builds one patient's history view by starting from the patient record and filling in four lists
 * from separate providers. The patient record comes first; when it is missing, nothing else is
 * fetched and null is returned. Encounters, results and recalls are each capped at the same item
 * count and read with a null offset.
 */
using Microsoft.Extensions.Logging;
using RenmeraAPI.DataObjects;
using RenmeraAPI.Providers.Database;

namespace RenmeraAPI.Providers.DataObjects
{
    public class PatientHistoryProvider
    {
        /// <summary>
        /// Shared cap for encounters, results and recalls; the next appointment is not limited by
        /// it.
        /// </summary>
        private const int CHistoryItems = 5;

        private readonly IPatientQuery patientQuery;
        private readonly IAppointmentProvider appointmentProvider;
        private readonly IResultSummaryProvider resultSummaryProvider;
        private readonly IPatientEncounterProvider encounterProvider;
        private readonly ILogger<PatientHistoryProvider> logger;

        public PatientHistoryProvider(IPatientQuery patientQuery, IAppointmentProvider appointmentProvider, IResultSummaryProvider resultSummaryProvider,
            IPatientEncounterProvider encounterProvider, ILogger<PatientHistoryProvider> logger)
        {
            this.patientQuery = patientQuery;
            this.appointmentProvider = appointmentProvider;
            this.resultSummaryProvider = resultSummaryProvider;
            this.encounterProvider = encounterProvider;
            this.logger = logger;
        }

        /// <summary>
        /// The patient with the next appointment and the latest five encounters (as the doctor may see them), results
        /// and recalls; null for an unknown patient.
        /// </summary>
        public PatientHistory GetHistoryForPatient(int patientId, string doctorCode)
        {
            var history = patientQuery.GetPatientHistoryFromID(patientId);
            if (history == null)
            {
                logger.LogWarning("No patient {PatientId}", patientId);
                return null;
            }

            history.NextAppointment = appointmentProvider.GetNextAppointmentForPatient(patientId);
            // Only the encounter lookup gets the doctor code; results and recalls are taken for
            // the patient whoever asks.
            history.Encounters = encounterProvider.GetPatientEncounters(patientId, doctorCode, null, CHistoryItems);
            history.Results = resultSummaryProvider.GetCurrentResultSummariesForPatient(patientId, null, CHistoryItems);
            history.Recalls = patientQuery.GetRecallsForPatient(patientId, null, CHistoryItems);
            return history;
        }
    }
}
