/*
 * Gives a page of a patient's encounters that a given doctor may see, five by default.
 */
using System.Collections.Generic;
using RenmeraAPI.DataObjects;

namespace RenmeraAPI.Providers.DataObjects
{
    public interface IPatientEncounterProvider
    {
        List<PatientEncounter> GetPatientEncounters(int patientId, string doctorCode, int? offset = null, int limit = 5);
    }
}
