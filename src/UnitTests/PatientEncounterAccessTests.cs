/*
 * Unit tests for PatientEncounterProvider.GetPatientEncounters, with the doctor query, the
 * encounter query and the logger replaced by Moq mocks. The constructor builds one encounter and
 * three segments, which the tests hand back from the mocked queries. xUnit makes a new instance of
 * the class for each test, so these lists and the mock setups never carry over from one test to
 * the next. The invalid-doctor test expects an empty result once the doctor check fails. The
 * valid-doctor test stubs the chain of queries the provider is expected to make and checks that
 * the one encounter comes back.
 */
using System;
using System.Collections.Generic;
using Moq;
using Xunit;
using RenmeraAPI.DataObjects;
using RenmeraAPI.Providers.DataObjects;
using RenmeraAPI.Providers.Database;

namespace UnitTests
{
    public class PatientEncounterAccessTests
    {
        private readonly Mock<IDoctorQuery> mockDoctorQuery;
        private readonly Mock<IEncounterQuery> mockEncounterQuery;
        private readonly int patientId = 10;
        private readonly string docCodeInvalid = "RR";
        private readonly string docCodeValid = "PD";
        /// <summary>
        /// Left empty on purpose: it is both what GetDoctorGroupID returns and the argument the
        /// GetEncountersForPatient setup matches on. List&lt;int&gt; compares by reference, so that
        /// setup only fires if the provider passes on this same instance.
        /// </summary>
        private readonly List<int> groupIds = new List<int>();
        private readonly List<PatientEncounter> pEncounterlist = new List<PatientEncounter>();
        private readonly List<EncounterSegment> eSegments = new List<EncounterSegment>();

        private readonly Mock<Microsoft.Extensions.Logging.ILogger<PatientEncounterProvider>> mockLogger;

        public PatientEncounterAccessTests()
        {
            mockDoctorQuery = new Mock<IDoctorQuery>();
            mockEncounterQuery = new Mock<IEncounterQuery>();
            mockLogger = new Mock<Microsoft.Extensions.Logging.ILogger<PatientEncounterProvider>>();

            // Sole entry of pEncounterlist; its EncounterID of 14 keys the segment setup and is
            // the value the valid-doctor test asserts on.
            var encounter = new PatientEncounter()
            {
                EncounterID = 14,
                PatientID = patientId,
                PatientName = "Sample, Jane",
                StartDate = new DateTime(2019, 03, 10),
                Duration = new DateTime(1899, 12, 10, 12, 10, 00),
                DoctorCode = "DH",
                DoctorName = "Dr Alex, Example"
            };
            pEncounterlist.Add(encounter);

            //populate the list of segments also. 
            CreateSegments(4000, "", "Cold and Flu", "Test Ref Text for problem", "Test Notes", "P");
            CreateSegments(4001, "", "Panadol Cold & Flu Hot Lemon", "1 Text for Action", "Test Notes1", "A");
            CreateSegments(4002, "", "Vitamin C Tablets", "2 Text for Action", "Test Notes2", "A");

        }

        /// <summary>
        /// Builds one EncounterSegment from the arguments and appends it to eSegments in call
        /// order, so eSegments[0] is segment 4000.
        /// </summary>
        void CreateSegments(int segId, string allergyText, string problem, string refText, string notes, string segtype)
        {
            var x = new EncounterSegment()
            {
                SegmentID = segId,
                AllergyText = allergyText,
                ProblemText = problem,
                RFEText = refText,
                Notes = notes,
                SegmentType = segtype
            };
            eSegments.Add(x);
        }


        [Fact]
        public void TestGetPatientEncountersInvalidDoctor()
        {
            //arrange
            //Mock the doctor query object with queries that will support GetPatientEncounters call. 

            //is valid doctor 
            mockDoctorQuery.Setup(x => x.IsValidDoctorID(docCodeInvalid)).Returns(false);

            //act
            var provider = new PatientEncounterProvider(mockDoctorQuery.Object, mockEncounterQuery.Object, mockLogger.Object);
            // Only IsValidDoctorID is stubbed here, so any other call the provider makes on these
            // loose mocks gets Moq's default return value.
            var encounters = provider.GetPatientEncounters(patientId, docCodeInvalid);

            //assert
            Assert.Empty(encounters);
        }

        [Fact]
        public void TestGetPatientEncountersValidDoctor()
        {
            //arrange
            //Mock the doctor query object with queries that will support GetPatientEncounters call. 

            //check for Valid Doc 
            mockDoctorQuery.Setup(x => x.IsValidDoctorID(docCodeValid)).Returns(true);

            //needs to get the doctor group ids
            mockDoctorQuery.Setup(x => x.GetDoctorGroupID(docCodeValid)).Returns(groupIds);

            //then dependant on these.  
            mockEncounterQuery.Setup(x => x.GetEncountersForPatient(patientId, groupIds, null, 5)).Returns(pEncounterlist);

            //then needs to get this
            mockEncounterQuery.Setup(x => x.GetSegmentsForEncounter(pEncounterlist[0].EncounterID)).Returns(eSegments);

            //if type is 'P' also needs the referrals and scripts for this segment

            mockEncounterQuery.Setup(x => x.GetReferralsForSegment(pEncounterlist[0].EncounterID, eSegments[0].SegmentID)).Returns(new List<EncounterReferral>());
            // Only segment 4000 has type "P", so referrals and scripts are stubbed for that
            // segment alone; segments 4001 and 4002 have type "A" and get no such setup.
            mockEncounterQuery.Setup(x => x.GetScriptsForSegment(pEncounterlist[0].EncounterID, eSegments[0].SegmentID)).Returns(new List<EncounterScript>());

            //act
            var provider = new PatientEncounterProvider(mockDoctorQuery.Object, mockEncounterQuery.Object, mockLogger.Object);
            var encounters = provider.GetPatientEncounters(patientId, docCodeValid);

            //assert
            Assert.Single(encounters);
            // Checks that the returned item is the encounter built in the constructor, not just
            // that one item came back.
            Assert.Equal(14, encounters[0].EncounterID);
        }
    }
}
