/*
 * Tests ActiveProviderCountReport, building it in each test with only the dependencies that test
 * needs and null for the rest. Report generation runs against mocked doctor and active-provider
 * queries and a mocked provider, and the test checks both the no-report case and the produced
 * figures. Sending goes through a stubbed HTTP handler that only answers a JSON body equal to the
 * serialized report. The stats-date update is read back through a real ActiveProvidersQuery over a
 * mocked Entity Framework context, and all dates come from DateTime.Today.
 */
using EntityFrameworkMock;
using EF6Model.Superplus;
using Moq;
using Moq.Protected;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using RenmeraAPI.ActiveProviders;
using RenmeraAPI.DataObjects;
using RenmeraAPI.Providers.Database;
using RenmeraAPI.Providers.DataObjects;

namespace UnitTests
{
    public class ActiveProviderCountReportTests
    {
        /// <summary>
        /// Passed to every report built here; the generate test expects it to be copied to
        /// DatabaseId.
        /// </summary>
        const int CDummyDatabaseId = 123;
        private readonly Mock<IDoctorQuery> mockDoctorQuery;
        private readonly Mock<IActiveProvidersQuery> mockActiveProvidersQuery;
        private readonly Mock<IActiveProvidersProvider> mockActiveProvidersProvider;

        public ActiveProviderCountReportTests()
        {
            mockDoctorQuery = new Mock<IDoctorQuery>();
            mockActiveProvidersQuery = new Mock<IActiveProvidersQuery>();
            mockActiveProvidersProvider = new Mock<IActiveProvidersProvider>();
        }

        [Fact]
        public void GenerateReportTests()
        {
            IActiveProviderCountReport report = new ActiveProviderCountReport(
                CDummyDatabaseId,
                mockDoctorQuery.Object,
                mockActiveProvidersQuery.Object,
                mockActiveProvidersProvider.Object,
                null,
                null);

            var yesterday = DateTime.Today.AddDays(-1);
            var theDayBeforeYesterday = yesterday.AddDays(-1);

            // Need to wait once midnight due to check to make sure we don't have a report for yesterday
            mockActiveProvidersQuery.Setup(x => x.GetLastStatsDate()).Returns(yesterday);
            // With the last stats date already yesterday, GenerateReport is expected to return
            // null; this setup also answers false for the day before yesterday.
            mockActiveProvidersProvider.Setup(x => x.IsActiveProviderCountRequired(theDayBeforeYesterday)).Returns(false);

            var reportData = report.GenerateReport();

            Assert.Null(reportData);

            // These setups replace the earlier ones for the same calls, because Moq uses the
            // latest matching setup, so the second run sees a last stats date of the day before
            // yesterday.
            mockActiveProvidersQuery.Setup(x => x.GetLastStatsDate()).Returns(theDayBeforeYesterday);
            mockActiveProvidersProvider.Setup(x => x.IsActiveProviderCountRequired(theDayBeforeYesterday)).Returns(true);

            List<string> doctorCodes = new List<string> { "TD1", "TD2", "TD3" };
            mockDoctorQuery.Setup(x => x.GetUniqueDoctorCodesHavingProviderNumbers()).Returns(doctorCodes);

            // Stubbed for yesterday with the code count, 3, so the asserts tie Date to the day
            // after the last stats date and TotalActiveProviders to this setup.
            mockActiveProvidersProvider.Setup(x => x.GetActiveProviderCount(doctorCodes, yesterday)).Returns(doctorCodes.Count);

            reportData = report.GenerateReport();

            Assert.Equal(yesterday, reportData.Date);
            Assert.Equal(CDummyDatabaseId, reportData.DatabaseId);
            Assert.Equal(doctorCodes.Count, reportData.TotalActiveProviders);
        }

        [Fact]
        public async Task SendReportTests()
        {
            // Arrange
            var dummyReport = new ActiveProvidersReport
            {
                Date = DateTime.Today.AddDays(-1),
                DatabaseId = CDummyDatabaseId,
                TotalActiveProviders = 10
            };

            var apiResponse = new HttpResponseMessage
            {
                StatusCode = HttpStatusCode.OK,
                Content = new StringContent("The request is OK")
            };

            // The stub accepts a request only if its content type is application/json and its body
            // equals JsonConvert's serialization of dummyReport, so any difference in how
            // SendReport serializes would lose the canned response.
            Func<HttpRequestMessage, bool> isCorrectRequestMessage = x =>
            {
                if (x.Content.Headers.ContentType.MediaType != "application/json")
                {
                    return false;
                }

                // Moq evaluates the matcher synchronously, so the body is read by blocking on the
                // task.
                Task<string> content = x.Content.ReadAsStringAsync();
                content.Wait();

                return content.Result == JsonConvert.SerializeObject(dummyReport);
            };

            Mock<HttpMessageHandler> clientHandlerStub = new Mock<HttpMessageHandler>();

            // SendAsync is protected on HttpMessageHandler, so it can only be set up by name
            // through Protected().
            clientHandlerStub.Protected()
                .Setup<Task<HttpResponseMessage>>("SendAsync", ItExpr.Is<HttpRequestMessage>(x => isCorrectRequestMessage(x)), ItExpr.IsAny<CancellationToken>())
                .ReturnsAsync(apiResponse)
                .Verifiable();

            HttpClient httpClientMock = new HttpClient(clientHandlerStub.Object);

            IActiveProviderCountReport report = new ActiveProviderCountReport(
                CDummyDatabaseId,
                null,
                null,
                null,
                httpClientMock,
                null);

            // ACT
            HttpResponseMessage response = await report.SendReport(dummyReport);

            // Assert
            Assert.Equal(System.Net.HttpStatusCode.OK, response.StatusCode);

            string responseContent = await response.Content.ReadAsStringAsync();

            Assert.Equal("The request is OK", responseContent);
        }

        [Fact]
        private void UpdateStatsDateTests()
        {
            // Arrange
            DateTime yesterday = DateTime.Today.AddDays(-2);
            // The seeded date below is two days before today and the written date is the day
            // before today, so the assertion can tell the new value from the seed.
            DateTime todayData = yesterday.AddDays(1);

            LIC_DATABASE[] dataset = { new LIC_DATABASE
            {
                STATS_DATE = yesterday
            }};

            var mockContext = new DbContextMock<SuperplusDB>("mock");
            var mockLicDatabase = mockContext.CreateDbSetMock(x => x.LIC_DATABASE, dataset);
            var stubContext = mockContext.Object;

            IActiveProviderCountReport report = new ActiveProviderCountReport(
                CDummyDatabaseId,
                null,
                null,
                null,
                null,
                stubContext);

            // Act
            report.UpdateStatsDate(todayData);

            // A separate ActiveProvidersQuery over the same context checks that the new date
            // reached the shared LIC_DATABASE set.
            IActiveProvidersQuery latestQuery = new ActiveProvidersQuery(stubContext, null);

            // Assert
            Assert.Equal(todayData, latestQuery.GetLastStatsDate());
        }
    }
}
