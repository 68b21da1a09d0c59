/*
 * Checks that RecallProvider.GetRecallsForPatient passes its first two arguments on to the mocked
 * IPatientQuery.GetRecallsForPatient. A third argument that is given goes through unchanged, and
 * one that is left out reaches the query as 20.
 */
using System;
using Microsoft.Extensions.Logging;
using Moq;
using Xunit;
using RenmeraAPI;
using RenmeraAPI.DataObjects;
using RenmeraAPI.Providers.DataObjects;
using RenmeraAPI.Providers.Database;
using EF6Model;

namespace UnitTests
{
    public class RecallTests
    {
        public readonly Mock<IPatientQuery> mockPatientQuery;
        public readonly Mock<ILogger<RecallProvider>> mockLogger;

        public RecallTests()
        {
            mockPatientQuery = new Mock<IPatientQuery>();
            mockLogger = new Mock<ILogger<RecallProvider>>();
        }

        // Test that we actually call PatientQuery correctly in all the different circumstances
        [Fact]
        public void GetReacallsForPatientTestSpecifyLimit()
        {
            // The mock is loose, so the call with no setup returns a default value and only the
            // recorded arguments are checked.
            RecallProvider _do = new RecallProvider(mockPatientQuery.Object, mockLogger.Object);
            _do.GetRecallsForPatient(1234, 11, 25);
            mockPatientQuery.Verify(x => x.GetRecallsForPatient(1234, 11, 25),
                                    Times.Once);
        }
        
        [Fact]
        public void GetReacallsForPatientTestDefaultLimit()
        {
            RecallProvider _do = new RecallProvider(mockPatientQuery.Object, mockLogger.Object);
            // Leaving out the third argument uses the provider's optional parameter; Verify fails
            // if any other value reaches the query.
            _do.GetRecallsForPatient(1234, 11);
            mockPatientQuery.Verify(x => x.GetRecallsForPatient(1234, 11, 20),   // 20 is the default
                                    Times.Once);
        }

    }
}
