using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using EF6Model.Superplus;
using Newtonsoft.Json;
using RenmeraAPI.Providers.Database;
using RenmeraAPI.Providers.DataObjects;

namespace RenmeraAPI.ActiveProviders
{
    /// <summary>
    /// The daily report of the count of active providers: made for the day after the last stats date once that day
    /// is over, posted as JSON to the report URL, and the stats date moved on.
    /// </summary>
    public class ActiveProviderCountReport : IActiveProviderCountReport
    {
        /// <summary>
        /// Used when no report URL is given; the service passes the [RenmeraAPIService] report URL setting instead.
        /// </summary>
        public const string CDefaultReportUrl = "http://localhost/api/v1/activeproviders";

        private readonly int databaseId;
        private readonly IDoctorQuery doctorQuery;
        private readonly IActiveProvidersQuery activeProvidersQuery;
        private readonly IActiveProvidersProvider activeProvidersProvider;
        private readonly HttpClient httpClient;
        private readonly SuperplusDB superplus;
        private readonly string reportUrl;

        public ActiveProviderCountReport(int databaseId, IDoctorQuery doctorQuery, IActiveProvidersQuery activeProvidersQuery,
            IActiveProvidersProvider activeProvidersProvider, HttpClient httpClient, SuperplusDB superplus, string reportUrl = CDefaultReportUrl)
        {
            this.databaseId = databaseId;
            this.doctorQuery = doctorQuery;
            this.activeProvidersQuery = activeProvidersQuery;
            this.activeProvidersProvider = activeProvidersProvider;
            this.httpClient = httpClient;
            this.superplus = superplus;
            this.reportUrl = reportUrl;
        }

        /// <summary>
        /// The report for the day after the last stats date, or null when none is due.
        /// </summary>
        public ActiveProvidersReport GenerateReport()
        {
            DateTime? lastStatsDate = activeProvidersQuery.GetLastStatsDate();
            if (lastStatsDate == null || !activeProvidersProvider.IsActiveProviderCountRequired(lastStatsDate.Value))
            {
                return null;
            }

            DateTime date = lastStatsDate.Value.AddDays(1);
            return new ActiveProvidersReport
            {
                Date = date,
                DatabaseId = databaseId,
                TotalActiveProviders = activeProvidersProvider.GetActiveProviderCount(doctorQuery.GetUniqueDoctorCodesHavingProviderNumbers(), date)
            };
        }

        public Task<HttpResponseMessage> SendReport(ActiveProvidersReport report)
        {
            return httpClient.PostAsync(reportUrl, new StringContent(JsonConvert.SerializeObject(report), Encoding.UTF8, "application/json"));
        }

        public void UpdateStatsDate(DateTime date)
        {
            superplus.LIC_DATABASE.First().STATS_DATE = date;
            superplus.SaveChanges();
        }
    }
}
