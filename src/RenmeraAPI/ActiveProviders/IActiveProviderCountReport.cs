/*
 * Makes the next due daily report, posts it, and records the reported day as the stats date.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace RenmeraAPI.ActiveProviders
{
    public interface IActiveProviderCountReport
    {
        ActiveProvidersReport GenerateReport();
        Task<HttpResponseMessage> SendReport(ActiveProvidersReport report);
        void UpdateStatsDate(DateTime date);
    }
}
