/*
 * Assembles a page of a patient's encounters for one doctor. After checking the doctor code, it
 * fetches the encounters limited by the doctor's groups, then loads each encounter's segments and,
 * for problem segments, their referrals and scripts. These child lists are set in place on the
 * objects the encounter query returned.
 */
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using RenmeraAPI.DataObjects;
using RenmeraAPI.Providers.Database;

namespace RenmeraAPI.Providers.DataObjects
{
    public class PatientEncounterProvider : IPatientEncounterProvider
    {
        private readonly IDoctorQuery doctorQuery;
        private readonly IEncounterQuery encounterQuery;
        private readonly ILogger<PatientEncounterProvider> logger;

        public PatientEncounterProvider(IDoctorQuery doctorQuery, IEncounterQuery encounterQuery, ILogger<PatientEncounterProvider> logger)
        {
            this.doctorQuery = doctorQuery;
            this.encounterQuery = encounterQuery;
            this.logger = logger;
        }

        /// <summary>
        /// The patient's latest encounters that the doctor's history groups let the doctor see, with their segments;
        /// problem segments (type P) with their referrals and scripts. Empty for an unknown doctor.
        /// </summary>
        public List<PatientEncounter> GetPatientEncounters(int patientId, string doctorCode, int? offset = null, int limit = 5)
        {
            // The check runs before the group lookup, so an unknown code never reaches the
            // encounter query.
            if (!doctorQuery.IsValidDoctorID(doctorCode))
            {
                logger.LogWarning("No active doctor {DoctorCode}", doctorCode);
                return new List<PatientEncounter>();
            }

            // Offset and limit page the encounters inside the query, so children are loaded only
            // for that page. For example, with limit 5 this makes at most five segment queries,
            // plus two more for each problem segment.
            var encounters = encounterQuery.GetEncountersForPatient(patientId, doctorQuery.GetDoctorGroupID(doctorCode), offset, limit);
            foreach (var encounter in encounters)
            {
                encounter.Segments = encounterQuery.GetSegmentsForEncounter(encounter.EncounterID);
                foreach (var segment in encounter.Segments)
                {
                    // Segments of any other type are left exactly as the segment query returned
                    // them.
                    if (segment.SegmentType == "P")
                    {
                        segment.Referrals = encounterQuery.GetReferralsForSegment(encounter.EncounterID, segment.SegmentID);
                        segment.Scripts = encounterQuery.GetScriptsForSegment(encounter.EncounterID, segment.SegmentID);
                    }
                }
            }
            return encounters;
        }
    }
}
