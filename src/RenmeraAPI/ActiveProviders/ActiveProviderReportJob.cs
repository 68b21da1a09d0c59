/*
 * Each pass opens a DI scope and builds an ActiveProviderCountReport over that scope's database
 * context and queries. It then loops: make the next due day's report, post it, and on success move
 * the stats date to that day, so the next report is for the following day. An answer that is not a
 * success ends the pass, leaving that day and later ones for the next pass a day later. An
 * exception is logged, and the day's wait still follows.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using EF6Model.Superplus;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using RenmeraAPI.Configuration;
using RenmeraAPI.Providers.Database;
using RenmeraAPI.Providers.DataObjects;

namespace RenmeraAPI.ActiveProviders
{
    /// <summary>
    /// Runs the active-provider report at start and then once a day: the report of each finished day after the last
    /// stats date goes, in order, to the report URL setting, and the stats date moves on as each one arrives.
    /// </summary>
    public class ActiveProviderReportJob : BackgroundService
    {
        private readonly IServiceScopeFactory scopeFactory;
        private readonly AppConfiguration configuration;
        private readonly ILogger<ActiveProviderReportJob> logger;
        /// <summary>
        /// One client for the service's lifetime, shared by every pass, while the database context
        /// and queries are new on each pass.
        /// </summary>
        private readonly HttpClient httpClient = new HttpClient();

        public ActiveProviderReportJob(IServiceScopeFactory scopeFactory, AppConfiguration configuration, ILogger<ActiveProviderReportJob> logger)
        {
            this.scopeFactory = scopeFactory;
            this.configuration = configuration;
            this.logger = logger;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    await Report();
                }
                catch (Exception exception)
                {
                    logger.LogError(exception, "The active-provider report failed");
                }
                // Throws when stopping is requested, which ends the service instead of waiting out
                // the day.
                await Task.Delay(TimeSpan.FromDays(1), stoppingToken);
            }
        }

        private async Task Report()
        {
            using (var scope = scopeFactory.CreateScope())
            {
                var services = scope.ServiceProvider;
                var superplus = services.GetRequiredService<SuperplusDB>();
                // First() throws when LIC_DATABASE has no row; ExecuteAsync catches and logs that
                // exception.
                var report = new ActiveProviderCountReport(superplus.LIC_DATABASE.Select(l => l.DATABASE_ID).First(),
                    services.GetRequiredService<IDoctorQuery>(), services.GetRequiredService<IActiveProvidersQuery>(),
                    services.GetRequiredService<IActiveProvidersProvider>(), httpClient, superplus, configuration.ActiveProvidersReportUrl);

                for (var reportData = report.GenerateReport(); reportData != null; reportData = report.GenerateReport())
                {
                    var response = await report.SendReport(reportData);
                    if (!response.IsSuccessStatusCode)
                    {
                        logger.LogWarning("The active-provider report for {Date} was answered {StatusCode}", reportData.Date, (int)response.StatusCode);
                        return;
                    }
                    // Must come before the next GenerateReport: it moves the last stats date
                    // forward, and without it the same day would be made and sent again without
                    // end.
                    report.UpdateStatsDate(reportData.Date);
                    logger.LogInformation("Active-provider report sent for {Date}", reportData.Date);
                }
            }
        }
    }
}
