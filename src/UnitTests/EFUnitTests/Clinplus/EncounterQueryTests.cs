/*
 * Unit tests for EncounterQuery that run its patient-encounter lookups against an in-memory
 * ClinplusDB built from fixed arrays of CRS_* rows rather than a database. The constructor builds
 * the rows, then registers each array as the DbSet behind the matching context property, so every
 * query the tests make reads only those rows. Each fact wraps the mocked context in a new
 * EncounterQuery, calls one lookup with IDs chosen to hit or miss the fixture, and asserts the
 * count, order and field mapping of the result. Because xUnit constructs the class anew for every
 * fact, no test sees rows changed by another.
 */
using EF6Model.Clinplus;
using EntityFrameworkMock;
using Moq.Language.Flow;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using RenmeraAPI.DataObjects;
using RenmeraAPI.Providers.Database;

namespace UnitTests.EFUnitTests.Clinplus
{
    public class EncounterQueryTests
    {
        /// <summary>
        /// Fixture tables, one array per entity set, linked only by matching ENCOUNTER_ID,
        /// SEGMENT_ID, PATIENT_ID, PROBLEM_ID and IMM_TYPE_ID values, so editing an ID in one array
        /// can silently change what several tests find.
        /// </summary>
        readonly CRS_ENCOUNTER[] encounters;
        readonly CRS_ENC_SEGMENT[] encSegment;
        readonly CRS_PATIENT_PROBLEM[] patProb;
        readonly CRS_ENC_SEGMENT_NOTES[] encSegNotes;
        readonly CRS_ENC_SEGMENT_IMM[] encSegImm;
        readonly CRS_IMM_TYPE[] immType;
        readonly CRS_REFERRAL[] referrals;
        readonly CRS_ENC_SEGMENT_DRUG[] drugs;
        /// <summary>
        /// Context whose DbSet properties are backed by the arrays above; its Object is what each
        /// test hands to EncounterQuery.
        /// </summary>
        readonly DbContextMock<ClinplusDB> mockContext;

        public EncounterQueryTests()
        {
            // Encounters 1000 and 3000 share patient 11421 so date ordering and limits can be
            // tested; 2000 belongs to patient 1123 and is the only one with a USER_GROUP_ID, which
            // the group filter tests depend on.
            encounters = new CRS_ENCOUNTER[]
            {
                new CRS_ENCOUNTER()
                {
                    // The navigation segment here carries only IDs; the full segment data lives in
                    // encSegment, and GetSegmentsForEncounterTestMultiple expects two segments for
                    // 3000 although its navigation array holds one.
                    ENCOUNTER_ID = 1000,
                    PATIENT_ID = 11421,
                    CRS_ENC_SEGMENT = new CRS_ENC_SEGMENT[] { new CRS_ENC_SEGMENT() { ENCOUNTER_ID = 1000, SEGMENT_ID = 1001 } },
                    PATIENT_FULLNAME = "Test Patient",
                    START_DATETIME = new DateTime(2019, 7, 11, 14, 00, 00),
                    END_DATETIME = new DateTime(2019, 7, 11, 14, 17, 00),
                    ACTUAL_DURATION = new DateTime(1900, 01, 01, 00, 12, 23),
                    DOCTOR_CODE = "TD ",
                    CONV_DOCTOR_NAME = "Dr. Test Doctor"
                },
                new CRS_ENCOUNTER()
                {
                    ENCOUNTER_ID = 2000,
                    PATIENT_ID = 1123,
                    CRS_ENC_SEGMENT = new CRS_ENC_SEGMENT[] { new CRS_ENC_SEGMENT() { ENCOUNTER_ID = 2000, SEGMENT_ID = 2001 } },
                    USER_GROUP_ID = 11,
                    PATIENT_FULLNAME = "Test Patient2",
                    START_DATETIME = new DateTime(2019, 6, 11, 14, 00, 00),
                    END_DATETIME = new DateTime(2019, 6, 11, 14, 45, 00),
                    ACTUAL_DURATION = new DateTime(1900, 01, 01, 00, 17, 23),
                    DOCTOR_CODE = "TD2",
                    CONV_DOCTOR_NAME = "Dr. Test Doctor2"
                },
                new CRS_ENCOUNTER()
                {
                    ENCOUNTER_ID = 3000,
                    PATIENT_ID = 11421,
                    CRS_ENC_SEGMENT = new CRS_ENC_SEGMENT[] { new CRS_ENC_SEGMENT() { ENCOUNTER_ID = 3000, SEGMENT_ID = 3001 } },
                    PATIENT_FULLNAME = "Test Patient",
                    START_DATETIME = new DateTime(2019, 7, 6, 14, 00, 00),
                    END_DATETIME = new DateTime(2019, 7, 6, 14, 17, 00),
                    ACTUAL_DURATION = new DateTime(1900, 01, 01, 00, 12, 23),
                    DOCTOR_CODE = "TD ",
                    CONV_DOCTOR_NAME = "Dr. Test Doctor"
                }
            };
            // Segments 1001 and 3001 point at problem 1 and have allergy text, while 3002 has
            // neither, giving the null cases checked for the second segment of encounter 3000.
            encSegment = new CRS_ENC_SEGMENT[]
            {
                new CRS_ENC_SEGMENT()
                {
                     // No segment row exists for encounter 2000, so segments are only queried for
                     // 1000 and 3000.
                     ENCOUNTER_ID = 1000,
                     SEGMENT_ID = 1001,
                     ALLERGY_TYPE_DESCRIPTION = "Test Allergy",
                     RFE_TEXT = "TestRFE",
                     SEGMENT_TYPE = "T",
                     PATIENT_ID = 11421,
                     PROBLEM_ID = 1
                },
                new CRS_ENC_SEGMENT()
                {
                    ENCOUNTER_ID = 3000,
                    SEGMENT_ID = 3001,
                    ALLERGY_TYPE_DESCRIPTION = "Test Allergy",
                    RFE_TEXT = "TestRFE",
                    SEGMENT_TYPE = "T",
                    PATIENT_ID = 11421,
                    PROBLEM_ID = 1
                },
                new CRS_ENC_SEGMENT()
                {
                    ENCOUNTER_ID = 3000,
                    SEGMENT_ID = 3002,
                    RFE_TEXT = "TestRFE2",
                    SEGMENT_TYPE = "2",
                    PATIENT_ID = 11421
                }
            };
            // The single problem row matches segments 1001 and 3001 on both PATIENT_ID 11421 and
            // PROBLEM_ID 1, which is how the tests expect "Test problem text" to reach
            // ProblemText.
            patProb = new CRS_PATIENT_PROBLEM[]
            {
                new CRS_PATIENT_PROBLEM()
                {
                    PATIENT_ID = 11421,
                    PROBLEM_ID = 1,
                    PROBLEM_TEXT = "Test problem text"
                }
            };
            // Notes exist only for segment 1001 of encounter 1000, so segment 3001 is expected to
            // come back with null Notes.
            encSegNotes = new CRS_ENC_SEGMENT_NOTES[]
            {
                new CRS_ENC_SEGMENT_NOTES()
                {
                    ENCOUNTER_ID = 1000,
                    SEGMENT_ID = 1001,
                    NOTES_ID = 1,
                    SECTION_NOTES = "Test encounter segment notes"
                }
            };
            // Two rows for the same segment differ in IMM_COUNT and SEQ; the test reads IMM_COUNT
            // back as Dose (1 then 2) and expects them in this order.
            encSegImm = new CRS_ENC_SEGMENT_IMM[]
            {
                new CRS_ENC_SEGMENT_IMM()
                {
                    ENCOUNTER_ID = 1000,
                    SEGMENT_ID = 1001,
                    IMM_COUNT = 1,
                    SEQ = 1,
                    COMMENT = "Immunisation comment 1",
                    IMM_TYPE_ID = 1
                },
                new CRS_ENC_SEGMENT_IMM()
                {
                    ENCOUNTER_ID = 1000,
                    IMM_COUNT = 2,
                    SEGMENT_ID = 1001,
                    SEQ = 2,
                    COMMENT = "Immunisation comment 2",
                    IMM_TYPE_ID = 1
                }
            };
            // Lookup row resolving IMM_TYPE_ID 1 to the description both immunisation rows report.
            immType = new CRS_IMM_TYPE[]
            {
                new CRS_IMM_TYPE()
                {
                    IMM_TYPE_ID = 1,
                    IMM_DESC = "TestImm1"
                }
            };
            // Referrals 1 to 3 belong to segment 1001 and each covers one description source:
            // radiology text, pathology text, or only a SUBJECT. Referral 4 sits under encounter
            // 2000 so the per-segment lookup must exclude it.
            referrals = new CRS_REFERRAL[]
            {
                new CRS_REFERRAL()
                {
                    // Every referral sets both CRS_REF_RADIOLOGY and CRS_REF_PATHOLOGY, empty
                    // where unused, so TEST_TEXT is null rather than the related object being
                    // missing.
                    ENCOUNTER_ID = 1000,
                    SEGMENT_ID = 1001,
                    REFERRAL_ID = 1,
                    ADDRESSBOOK_NAME = "Referree1",
                    REF_TYPE = "Type1",
                    CRS_REF_RADIOLOGY = new CRS_REF_RADIOLOGY()
                    {
                        TEST_TEXT = "Radiology Text 1"
                    },
                    CRS_REF_PATHOLOGY = new CRS_REF_PATHOLOGY()
                },
                new CRS_REFERRAL()
                {
                    ENCOUNTER_ID = 1000,
                    SEGMENT_ID = 1001,
                    REFERRAL_ID = 2,
                    ADDRESSBOOK_NAME = "Referree2",
                    REF_TYPE = "Type2",
                    CRS_REF_RADIOLOGY = new CRS_REF_RADIOLOGY(),
                    CRS_REF_PATHOLOGY = new CRS_REF_PATHOLOGY()
                    {
                        TEST_TEXT = "Pathology Text 2"
                    }
                },
                new CRS_REFERRAL()
                {
                    ENCOUNTER_ID = 1000,
                    SEGMENT_ID = 1001,
                    REFERRAL_ID = 3,
                    ADDRESSBOOK_NAME = "Referree3",
                    SUBJECT = "Referral3",
                    REF_TYPE = "Type3",
                    CRS_REF_RADIOLOGY = new CRS_REF_RADIOLOGY(),
                    CRS_REF_PATHOLOGY = new CRS_REF_PATHOLOGY()
                },
                new CRS_REFERRAL()
                {
                    ENCOUNTER_ID = 2000,
                    SEGMENT_ID = 2001,
                    REFERRAL_ID = 4,
                    ADDRESSBOOK_NAME = "Referree1",
                    REF_TYPE = "Type1",
                    CRS_REF_RADIOLOGY = new CRS_REF_RADIOLOGY()
                    {
                        TEST_TEXT = "Radiology Text 1"
                    },
                    CRS_REF_PATHOLOGY = new CRS_REF_PATHOLOGY()
                }
            };
            // Two drugs belong to segment 1001 and a third to encounter 2000, which the script
            // test must leave out.
            drugs = new CRS_ENC_SEGMENT_DRUG[]
            {
                new CRS_ENC_SEGMENT_DRUG()
                {
                    // DRUG_ID values 10 and 12 are listed first and second; the script test
                    // expects results in this same order.
                    ENCOUNTER_ID = 1000,
                    SEGMENT_ID = 1001,
                    DRUG_ID = 10,
                    DRUG_COUNT = 1,
                    SHORT_DESC = "Drug 1 short description",
                    DOSAGE_FULL_TEXT = "Drug 1 full dosage text"
                },
                new CRS_ENC_SEGMENT_DRUG()
                {
                    ENCOUNTER_ID = 1000,
                    SEGMENT_ID = 1001,
                    DRUG_ID = 12,
                    DRUG_COUNT = 1,
                    SHORT_DESC = "Drug 2 short description",
                    DOSAGE_FULL_TEXT = "Drug 2 full dosage text"
                },
                new CRS_ENC_SEGMENT_DRUG()
                {
                    ENCOUNTER_ID = 2000,
                    SEGMENT_ID = 2001,
                    DRUG_ID = 11,
                    DRUG_COUNT = 1,
                    SHORT_DESC = "Drug 3 short description",
                    DOSAGE_FULL_TEXT = "Drug 3 full dosage text"
                }
            };

            // The string passed is only a constructor argument for the mocked context; no
            // connection is opened.
            mockContext = new DbContextMock<ClinplusDB>("connection");
            // Each call binds one context property to its array, so a query on an entity set left
            // unregistered here would not see these rows.
            mockContext.CreateDbSetMock(x => x.CRS_ENCOUNTER, encounters);
            mockContext.CreateDbSetMock(x => x.CRS_ENC_SEGMENT, encSegment);
            mockContext.CreateDbSetMock(x => x.CRS_PATIENT_PROBLEM, patProb);
            mockContext.CreateDbSetMock(x => x.CRS_ENC_SEGMENT_NOTES, encSegNotes);
            mockContext.CreateDbSetMock(x => x.CRS_ENC_SEGMENT_IMM, encSegImm);
            mockContext.CreateDbSetMock(x => x.CRS_IMM_TYPE, immType);
            mockContext.CreateDbSetMock(x => x.CRS_REFERRAL, referrals);
            mockContext.CreateDbSetMock(x => x.CRS_ENC_SEGMENT_DRUG, drugs);
        }

        /// <summary>
        /// Patient 11421 has encounters 1000 and 3000, neither with a user group, so the call
        /// without a group list is expected to report true.
        /// </summary>
        [Fact]
        public void PatientHasEncountersTestTrue()
        {
            EncounterQuery query = new EncounterQuery(mockContext.Object);

            bool response = query.PatientHasEncounters(11421);

            Assert.True(response);
        }

        /// <summary>
        /// No encounter has PATIENT_ID 115.
        /// </summary>
        [Fact]
        public void PatientHasEncountersTestFalse()
        {
            EncounterQuery query = new EncounterQuery(mockContext.Object);

            bool response = query.PatientHasEncounters(115);

            Assert.False(response);
        }

        /// <summary>
        /// Encounter 2000 has USER_GROUP_ID 11, which appears in the list, so the patient counts as
        /// having encounters.
        /// </summary>
        [Fact]
        public void PatientHasEncountersTestGroupMatch()
        {
            EncounterQuery query = new EncounterQuery(mockContext.Object);

            bool response = query.PatientHasEncounters(1123, new List<int> { 11, 6 });

            Assert.True(response);
        }

        /// <summary>
        /// Patient 1123 still has encounter 2000, but its group 11 is not in the list, so false is
        /// expected: the group list narrows the match rather than being ignored.
        /// </summary>
        [Fact]
        public void PatientHasEncountersTestGroupNoMatch()
        {
            EncounterQuery query = new EncounterQuery(mockContext.Object);

            bool response = query.PatientHasEncounters(1123, new List<int> { 10, 6 });

            Assert.False(response);
        }

        /// <summary>
        /// With default arguments, patient 11421 gets only encounter 1000 back, the later of its
        /// two encounters (11 July against 6 July).
        /// </summary>
        [Fact]
        public void GetEncountersForPatientTestFields()
        {
            EncounterQuery query = new EncounterQuery(mockContext.Object);

            List<PatientEncounter> response = query.GetEncountersForPatient(11421);

            Assert.Single(response);

            PatientEncounter enc = response[0];

            Assert.Equal(11421, enc.PatientID);
            Assert.Equal(1000, enc.EncounterID);
            Assert.Equal("Test Patient", enc.PatientName);
            Assert.Equal(new DateTime(2019, 7, 11, 14, 00, 00), enc.StartDate);
            // EndDate is expected null although END_DATETIME is set in the fixture, and Segments
            // is expected empty although the encounter carries a navigation segment; these
            // assertions pin that mapping.
            Assert.Null(enc.EndDate);
            Assert.Equal(new DateTime(1900, 01, 01, 00, 12, 23), enc.Duration);
            Assert.Equal("TD ", enc.DoctorCode);
            Assert.Equal("Dr. Test Doctor", enc.DoctorName);
            Assert.Empty(enc.Segments);
        }

        /// <summary>
        /// Passing 1 or 5 as the fourth argument yields one or both of the patient's encounters, so
        /// that argument sets how many come back.
        /// </summary>
        [Fact]
        public void GetEncountersForPatientTestLimit()
        {
            EncounterQuery query = new EncounterQuery(mockContext.Object);

            List<PatientEncounter> response = query.GetEncountersForPatient(11421,null,null,1);

            Assert.Single(response);

            response = query.GetEncountersForPatient(11421, null, null, 5);

            Assert.Equal(2, response.Count());

            // With 1 as the third argument, the single result is 3000, the encounter that starts
            // earlier than 1000.
            response = query.GetEncountersForPatient(11421, null, 1);

            Assert.Single(response);

            Assert.Equal(3000, response[0].EncounterID);
        }

        /// <summary>
        /// Encounter 2000 passes the group filter through group 11; 6 matches nothing and does not
        /// block the result.
        /// </summary>
        [Fact]
        public void GetEncountersForPatientTestGroups()
        {
            EncounterQuery query = new EncounterQuery(mockContext.Object);

            List<PatientEncounter> response = query.GetEncountersForPatient(1123, new List<int> { 11, 6 });

            Assert.Single(response);

            PatientEncounter enc = response[0];

            Assert.Equal(1123, enc.PatientID);
            Assert.Equal(2000, enc.EncounterID);
        }

        /// <summary>
        /// Segment 1001 is expected with its problem text resolved through CRS_PATIENT_PROBLEM and
        /// its notes through CRS_ENC_SEGMENT_NOTES.
        /// </summary>
        [Fact]
        public void GetSegmentsForEncounterTestFields()
        {
            EncounterQuery query = new EncounterQuery(mockContext.Object);

            List<EncounterSegment> response = query.GetSegmentsForEncounter(1000);

            Assert.Single(response);

            EncounterSegment segment = response[0];

            Assert.Equal(1001, segment.SegmentID);
            Assert.Equal("Test Allergy", segment.AllergyText);
            Assert.Equal("TestRFE", segment.RFEText);
            Assert.Equal("Test problem text", segment.ProblemText);
            Assert.Equal("Test encounter segment notes", segment.Notes);
            Assert.Equal("T", segment.SegmentType);
            // Immunisations, referrals and scripts exist in the fixture for this segment but are
            // expected null here, as they are fetched by the separate per-segment lookups.
            Assert.Null(segment.Immunisations);
            Assert.Null(segment.Referrals);
            Assert.Null(segment.Scripts);
        }

        /// <summary>
        /// Encounter 3000 has two rows in CRS_ENC_SEGMENT, so this result comes from that set
        /// rather than the encounter's one-item navigation array; order follows SEGMENT_ID 3001
        /// then 3002.
        /// </summary>
        [Fact]
        public void GetSegmentsForEncounterTestMultiple()
        {
            EncounterQuery query = new EncounterQuery(mockContext.Object);

            List<EncounterSegment> response = query.GetSegmentsForEncounter(3000);

            Assert.Equal(2, response.Count);

            EncounterSegment segment = response[0];

            Assert.Equal(3001, segment.SegmentID);
            Assert.Equal("Test Allergy", segment.AllergyText);
            Assert.Equal("TestRFE", segment.RFEText);
            Assert.Equal("Test problem text", segment.ProblemText);
            Assert.Null(segment.Notes);
            Assert.Equal("T", segment.SegmentType);
            Assert.Null(segment.Immunisations);
            Assert.Null(segment.Referrals);
            Assert.Null(segment.Scripts);

            EncounterSegment segment2 = response[1];

            Assert.Equal(3002, segment2.SegmentID);
            // Segment 3002 has no allergy text and no PROBLEM_ID, so both mapped texts are
            // expected null instead of throwing.
            Assert.Null(segment2.AllergyText);
            Assert.Equal("TestRFE2", segment2.RFEText);
            Assert.Null(segment2.ProblemText);
            Assert.Null(segment2.Notes);
            Assert.Equal("2", segment2.SegmentType);
            Assert.Null(segment2.Immunisations);
            Assert.Null(segment2.Referrals);
            Assert.Null(segment2.Scripts);
        }

        /// <summary>
        /// Both rows of segment 1000/1001 come back, each with its description resolved from
        /// CRS_IMM_TYPE through IMM_TYPE_ID 1.
        /// </summary>
        [Fact]
        public void GetImmunisationsForSegmentTestFields()
        {
            EncounterQuery query = new EncounterQuery(mockContext.Object);

            List<EncounterImmunisation> response = query.GetImmunisationsForSegment(1000,1001);

            Assert.Equal(2, response.Count());

            Assert.Equal(1, response[0].Dose);
            Assert.Equal("Immunisation comment 1", response[0].Comment);
            Assert.Equal("TestImm1", response[0].Description);
            Assert.Equal(2, response[1].Dose);
        }

        /// <summary>
        /// Referral 4, under encounter 2000, is excluded, leaving three results in REFERRAL_ID
        /// order.
        /// </summary>
        [Fact]
        public void GetReferralsForSegmentTestFields()
        {
            EncounterQuery query = new EncounterQuery(mockContext.Object);

            List<EncounterReferral> response = query.GetReferralsForSegment(1000, 1001);

            Assert.Equal(3, response.Count());

            Assert.Equal("Referree1", response[0].Recipient);
            // Description is expected to take the radiology text when set, else the pathology
            // text, else the SUBJECT, as the three referrals show in turn.
            Assert.Equal("Radiology Text 1", response[0].Description);
            Assert.Equal("Radiology Text 1", response[0].RadText);
            Assert.Null(response[0].PathTest);
            Assert.Equal("Type1", response[0].Type);

            Assert.Equal("Referree2", response[1].Recipient);
            Assert.Equal("Pathology Text 2", response[1].Description);
            Assert.Null(response[1].RadText);
            Assert.Equal("Pathology Text 2", response[1].PathTest);
            Assert.Equal("Type2", response[1].Type);

            Assert.Equal("Referree3", response[2].Recipient);
            Assert.Equal("Referral3", response[2].Description);
            Assert.Null(response[2].RadText);
            Assert.Null(response[2].PathTest);
            Assert.Equal("Type3", response[2].Type);
        }

        /// <summary>
        /// Only the two drugs of segment 1000/1001 are expected; the drug under encounter 2000 is
        /// left out.
        /// </summary>
        [Fact]
        public void GetScriptsForSegmentTestFields()
        {
            EncounterQuery query = new EncounterQuery(mockContext.Object);

            List<EncounterScript> response = query.GetScriptsForSegment(1000, 1001);

            Assert.Equal(2, response.Count());

            // SHORT_DESC maps to Description and DOSAGE_FULL_TEXT to Dosage.
            Assert.Equal("Drug 1 short description", response[0].Description);
            Assert.Equal("Drug 1 full dosage text", response[0].Dosage);


            Assert.Equal("Drug 2 short description", response[1].Description);
            Assert.Equal("Drug 2 full dosage text", response[1].Dosage);
        }
    }
}
