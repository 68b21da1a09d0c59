/*
 * Passes a patient's recall request, with its offset and limit, straight to the patient query
 * after logging it at debug level.
 */
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using RenmeraAPI.DataObjects;
using RenmeraAPI.Providers.Database;

namespace RenmeraAPI.Providers.DataObjects
{
    public class RecallProvider
    {
        private readonly IPatientQuery patientQuery;
        private readonly ILogger<RecallProvider> logger;

        public RecallProvider(IPatientQuery patientQuery, ILogger<RecallProvider> logger)
        {
            this.patientQuery = patientQuery;
            this.logger = logger;
        }

        /// <summary>
        /// The limit defaults to twenty; the offset is passed on as given, null included.
        /// </summary>
        public List<Recall> GetRecallsForPatient(int patientId, int? offset, int limit = 20)
        {
            logger.LogDebug("Recalls for patient {PatientId}", patientId);
            return patientQuery.GetRecallsForPatient(patientId, offset, limit);
        }
    }
}
