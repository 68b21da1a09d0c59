/*
 * Checks that DoctorDashboardProvider.GetDashboardForDoctor returns null when the doctor query
 * finds no dashboard. The appointment and result summary providers are passed in as mocks with no
 * setups.
 */
using System;
using Hl7.Fhir.Model;
using Moq;
using RenmeraAPI.DataObjects;
using RenmeraAPI.Providers.Database;
using RenmeraAPI.Providers.DataObjects;
using Xunit;

namespace UnitTests
{
    public class DoctorDashboardTests
    {
        private readonly Mock<IDoctorQuery> mockDoctorQuery;
        private readonly Mock<IAppointmentProvider> mockAppointmentProvider;
        private readonly Mock<IResultSummaryProvider> mockResultSummaryProvider;
        private const string CClinicCode = "med";

        public DoctorDashboardTests()
        {
            mockDoctorQuery = new Mock<IDoctorQuery>();
            mockAppointmentProvider = new Mock<IAppointmentProvider>();
            mockResultSummaryProvider = new Mock<IResultSummaryProvider>();
        }

        [Fact]
        public void GetDashboardForDoctorTestNoResult()
        {
            // Returns(() => null) uses the factory overload, because a bare null would be
            // ambiguous between Moq's Returns overloads. The provider is expected to pass this
            // null through rather than build a dashboard.
            mockDoctorQuery.Setup(x => x.GetDashboard("ABC"))
                .Returns(() => null);
            
            var dataObject = new DoctorDashboardProvider(mockDoctorQuery.Object, mockAppointmentProvider.Object, mockResultSummaryProvider.Object);

            var dashboard = dataObject.GetDashboardForDoctor("ABC");
            
            Assert.Null(dashboard);
        }
    }
}
