/*
 * Reads a patient's clinical encounters from the Clinplus context, along with the details of each
 * encounter. The private Encounters query holds the patient and history-group filter that
 * PatientHasEncounters and GetEncountersForPatient share. The other methods are keyed by encounter
 * id and segment id alone and apply no group filter. Encounters come back with an empty segment
 * list; GetSegmentsForEncounter and the per-segment methods supply the rest call by call.
 */
using System.Collections.Generic;
using System.Linq;
using EF6Model.Clinplus;
using RenmeraAPI.DataObjects;

namespace RenmeraAPI.Providers.Database
{
    /// <summary>
    /// Clinical encounters and their segments. Where history groups are given, only the encounters of those
    /// groups, or of no group, are seen.
    /// </summary>
    public class EncounterQuery : IEncounterQuery
    {
        private readonly ClinplusDB clinplus;

        public EncounterQuery(ClinplusDB clinplus)
        {
            this.clinplus = clinplus;
        }

        public bool PatientHasEncounters(int patientId, List<int> groups = null)
        {
            // Any runs as an existence check, so no encounter rows are loaded.
            return Encounters(patientId, groups).Any();
        }

        /// <summary>
        /// The patient's encounters, latest first, without their segments.
        /// </summary>
        public List<PatientEncounter> GetEncountersForPatient(int patientId, List<int> groups = null, int? offset = null, int limit = 1)
        {
            // Ordering by START_DATETIME descending before Skip and Take makes the page well
            // defined. With offset null and limit 1, only the latest encounter is returned; offset
            // 2 with limit 5 gives the third to seventh latest. The page is fetched with ToList
            // before mapping, so the empty segment lists are built in memory.
            return Encounters(patientId, groups)
                .OrderByDescending(e => e.START_DATETIME)
                .Skip(offset ?? 0)
                .Take(limit)
                .ToList()
                .Select(e => new PatientEncounter
                {
                    EncounterID = e.ENCOUNTER_ID,
                    PatientID = e.PATIENT_ID,
                    PatientName = e.PATIENT_FULLNAME,
                    StartDate = e.START_DATETIME,
                    Duration = e.ACTUAL_DURATION,
                    DoctorCode = e.DOCTOR_CODE,
                    DoctorName = e.CONV_DOCTOR_NAME,
                    Segments = new List<EncounterSegment>()
                })
                .ToList();
        }

        /// <summary>
        /// The segments of the encounter with their problem and notes; immunisations, referrals and scripts are left out.
        /// </summary>
        public List<EncounterSegment> GetSegmentsForEncounter(int encounterId)
        {
            // Segments come in SEGMENT_ID order. ProblemText and Notes are subqueries on the same
            // segment; each takes the first matching row and is null when there is none.
            return clinplus.CRS_ENC_SEGMENT
                .Where(s => s.ENCOUNTER_ID == encounterId)
                .OrderBy(s => s.SEGMENT_ID)
                .Select(s => new EncounterSegment
                {
                    SegmentID = s.SEGMENT_ID,
                    SegmentType = s.SEGMENT_TYPE,
                    AllergyText = s.ALLERGY_TYPE_DESCRIPTION,
                    RFEText = s.RFE_TEXT,
                    ProblemText = clinplus.CRS_PATIENT_PROBLEM
                        .Where(p => p.PATIENT_ID == s.PATIENT_ID && p.PROBLEM_ID == s.PROBLEM_ID)
                        .Select(p => p.PROBLEM_TEXT)
                        .FirstOrDefault(),
                    Notes = clinplus.CRS_ENC_SEGMENT_NOTES
                        .Where(n => n.ENCOUNTER_ID == s.ENCOUNTER_ID && n.SEGMENT_ID == s.SEGMENT_ID)
                        .Select(n => n.SECTION_NOTES)
                        .FirstOrDefault()
                })
                .ToList();
        }

        public List<EncounterImmunisation> GetImmunisationsForSegment(int encounterId, int segmentId)
        {
            // Ordered by SEQ. Description is the text of the matching immunisation type, or null
            // when the type id has no row.
            return clinplus.CRS_ENC_SEGMENT_IMM
                .Where(i => i.ENCOUNTER_ID == encounterId && i.SEGMENT_ID == segmentId)
                .OrderBy(i => i.SEQ)
                .Select(i => new EncounterImmunisation
                {
                    Dose = i.IMM_COUNT,
                    Comment = i.COMMENT,
                    Description = clinplus.CRS_IMM_TYPE
                        .Where(t => t.IMM_TYPE_ID == i.IMM_TYPE_ID)
                        .Select(t => t.IMM_DESC)
                        .FirstOrDefault()
                })
                .ToList();
        }

        /// <summary>
        /// The referrals of the segment, described by their radiology test, else their pathology test, else their subject.
        /// </summary>
        public List<EncounterReferral> GetReferralsForSegment(int encounterId, int segmentId)
        {
            // The referral rows are fetched first and mapped in memory, so the null-conditional
            // reads of the radiology and pathology records run as C#. A referral with no radiology
            // record and a pathology test "FBC" gets Description "FBC"; with neither record, it
            // gets its SUBJECT.
            return clinplus.CRS_REFERRAL
                .Where(r => r.ENCOUNTER_ID == encounterId && r.SEGMENT_ID == segmentId)
                .OrderBy(r => r.REFERRAL_ID)
                .ToList()
                .Select(r => new EncounterReferral
                {
                    Type = r.REF_TYPE,
                    Recipient = r.ADDRESSBOOK_NAME,
                    RadText = r.CRS_REF_RADIOLOGY?.TEST_TEXT,
                    PathTest = r.CRS_REF_PATHOLOGY?.TEST_TEXT,
                    Description = r.CRS_REF_RADIOLOGY?.TEST_TEXT ?? r.CRS_REF_PATHOLOGY?.TEST_TEXT ?? r.SUBJECT
                })
                .ToList();
        }

        public List<EncounterScript> GetScriptsForSegment(int encounterId, int segmentId)
        {
            // Scripts come in DRUG_ID order, each giving its short description and full dosage
            // text.
            return clinplus.CRS_ENC_SEGMENT_DRUG
                .Where(d => d.ENCOUNTER_ID == encounterId && d.SEGMENT_ID == segmentId)
                .OrderBy(d => d.DRUG_ID)
                .Select(d => new EncounterScript
                {
                    Description = d.SHORT_DESC,
                    Dosage = d.DOSAGE_FULL_TEXT
                })
                .ToList();
        }

        private IQueryable<CRS_ENCOUNTER> Encounters(int patientId, List<int> groups)
        {
            // A null groups list applies no group filter. Otherwise an encounter passes when it
            // has no USER_GROUP_ID or its group is in the list, so an empty list leaves only
            // ungrouped encounters.
            return clinplus.CRS_ENCOUNTER.Where(e => e.PATIENT_ID == patientId
                && (groups == null || e.USER_GROUP_ID == null || groups.Contains(e.USER_GROUP_ID.Value)));
        }
    }
}
