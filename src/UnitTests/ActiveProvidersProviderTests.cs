/*
 * Tests ActiveProvidersProvider on two points: whether a count is needed for a given day, and how
 * it merges the doctor codes found active through appointments, invoices and clinical encounters
 * into one count.
 */
using Moq;
using System;
using System.Collections.Generic;
using Xunit;
using RenmeraAPI.Providers.Database;
using RenmeraAPI.Providers.DataObjects;

namespace UnitTests
{
    public class ActiveProvidersProviderTests
    {
        private readonly DateTime yesterday;

        private readonly DateTime theDayBeforeYesterday;
        /// <summary>
        /// The required-count test adds no setups to this mock, so its result rests only on the
        /// date passed in.
        /// </summary>
        private readonly Mock<IActiveProvidersQuery> mockActiveProvidersQuery;

        public ActiveProvidersProviderTests()
        {
            yesterday = DateTime.Today.AddDays(-1);
            theDayBeforeYesterday = yesterday.AddDays(-1);
            mockActiveProvidersQuery = new Mock<IActiveProvidersQuery>();
        }

        [Fact]
        public void IsActiveProviderCountRequiredTest()
        {
            IActiveProvidersProvider activeProvidersProvider = new ActiveProvidersProvider(mockActiveProvidersQuery.Object);

            // Need to wait once midnight due to check to make sure we don't have a report for yesterday
            Assert.False(activeProvidersProvider.IsActiveProviderCountRequired(yesterday));

            Assert.True(activeProvidersProvider.IsActiveProviderCountRequired(theDayBeforeYesterday));
        }

        [Fact]
        public void GetActiveProviderCountTests()
        {
            // Each code carries a trailing space, so matching them against the trimmed codes below
            // depends on trimming inside the provider.
            var doctorCodes = new List<string> { "T1 ", "T2 ", "T3 ", "T4 " };

            var activeDocCodes1 = new List<string>();
            activeDocCodes1.Add(doctorCodes[0]);
            activeDocCodes1.Add(doctorCodes[1]);

            var activeDocCodes2 = new List<string>();
            activeDocCodes2.Add(doctorCodes[1]);
            activeDocCodes2.Add(doctorCodes[2]);

            var activeDocCodes3 = new List<string>();

            // Trim is being applied here to ensure the Trim behaviour is verified
            activeDocCodes3.Add(doctorCodes[2].Trim()); 
            activeDocCodes3.Add(doctorCodes[3].Trim());

            IActiveProvidersProvider activeProvidersProvider = new ActiveProvidersProvider(mockActiveProvidersQuery.Object);

            mockActiveProvidersQuery.Setup(x => x.GetUniqueDoctorCodesHavingAppointments(doctorCodes, theDayBeforeYesterday))
                .Returns(activeDocCodes1);

            mockActiveProvidersQuery.Setup(x => x.GetUniqueDoctorCodesHavingInvoices(doctorCodes, theDayBeforeYesterday))
                .Returns(activeDocCodes2);

            mockActiveProvidersQuery.Setup(x => x.GetUniqueDoctorCodesHavingClinicalEncounters(doctorCodes, theDayBeforeYesterday))
                .Returns(activeDocCodes3);

            // The three sources return {T1,T2}, {T2,T3} and {T3,T4}. After trimming and removing
            // duplicates that leaves T1, T2, T3 and T4, a count of 4. Counting "T3 " and "T3"
            // separately would give 5, and summing the lists would give 6.
            var activeProviders = activeProvidersProvider.GetActiveProviderCount(doctorCodes, theDayBeforeYesterday);

            Assert.Equal(doctorCodes.Count, activeProviders);
        }
    }
}
