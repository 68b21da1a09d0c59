/*
 * Declares reads of a patient's clinical encounters, optionally limited to history groups and
 * paged, and of an encounter's segments. It also declares reads of a segment's immunisations,
 * referrals and scripts, each fetched by encounter and segment id.
 */
using System.Collections.Generic;
using RenmeraAPI.DataObjects;

namespace RenmeraAPI.Providers.Database
{
    public interface IEncounterQuery
    {
        bool PatientHasEncounters(int patientId, List<int> groups = null);
        List<PatientEncounter> GetEncountersForPatient(int patientId, List<int> groups = null, int? offset = null, int limit = 1);
        List<EncounterSegment> GetSegmentsForEncounter(int encounterId);
        List<EncounterImmunisation> GetImmunisationsForSegment(int encounterId, int segmentId);
        List<EncounterReferral> GetReferralsForSegment(int encounterId, int segmentId);
        List<EncounterScript> GetScriptsForSegment(int encounterId, int segmentId);
    }
}
