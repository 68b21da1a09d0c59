using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using EF6Model.Superplus;
using GatewayHelper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using RenmeraAPI.Authentication;
using RenmeraAPI.Configuration;

namespace RenmeraAPI.WebSocketsClient
{
    /// <summary>
    /// At start, opens a connection to each gateway server of the settings and keeps it; the requests that arrive
    /// through it are sent on to this service's own URL.
    /// </summary>
    public class GatewayConnections : BackgroundService
    {
        private readonly IServiceScopeFactory scopeFactory;
        private readonly AppConfiguration configuration;
        private readonly ILogger<SignalRMessageProcessor> logger;
        private readonly List<SignalRClientMethods> connections = new List<SignalRClientMethods>();

        public GatewayConnections(IServiceScopeFactory scopeFactory, AppConfiguration configuration, ILogger<SignalRMessageProcessor> logger)
        {
            this.scopeFactory = scopeFactory;
            this.configuration = configuration;
            this.logger = logger;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            var ownUrl = new Uri((configuration.UseHttps ? "https" : "http") + "://localhost:" + configuration.Port);
            foreach (string gatewayUrl in configuration.GatewayServers)
            {
                var superplus = scopeFactory.CreateScope().ServiceProvider.GetRequiredService<SuperplusDB>();
                var processor = new SignalRMessageProcessor(new HttpClient { BaseAddress = ownUrl }, new ApiUserAuthentication(superplus), logger);
                var connection = new SignalRClientMethods(gatewayUrl, configuration.GatewayPracticeId, null, Destination.Practice, processor);
                try
                {
                    await connection.StartAsync();
                    connections.Add(connection);
                    logger.LogInformation("Connected to the gateway {GatewayUrl}", gatewayUrl);
                }
                catch (Exception exception)
                {
                    logger.LogError(exception, "Cannot connect to the gateway {GatewayUrl}", gatewayUrl);
                }
            }
        }
    }
}
