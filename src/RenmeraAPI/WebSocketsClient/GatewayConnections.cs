/*
 * Runs as a hosted background service that, at start, opens one gateway connection per configured
 * server and retries each until it starts. Each message arriving through a connection is handled
 * in a dependency-injection scope of its own. That scope supplies a fresh SuperplusDB and a
 * SignalRMessageProcessor, which forwards the request over HTTP to this service on localhost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    /// At start, opens a connection to each gateway server of the settings, trying again until it is open, and keeps
    /// it; the requests that arrive through it are sent on to this service's own URL.
    /// </summary>
    public class GatewayConnections : BackgroundService
    {
        private readonly IServiceScopeFactory scopeFactory;
        private readonly AppConfiguration configuration;
        private readonly ILogger<SignalRMessageProcessor> logger;
        /// <summary>
        /// Each Add runs before that Connect call's first await, while WhenAll enumerates the
        /// Select, so the adds happen one after another.
        /// </summary>
        private readonly List<SignalRClientMethods> connections = new List<SignalRClientMethods>();

        public GatewayConnections(IServiceScopeFactory scopeFactory, AppConfiguration configuration, ILogger<SignalRMessageProcessor> logger)
        {
            this.scopeFactory = scopeFactory;
            this.configuration = configuration;
            this.logger = logger;
        }

        protected override Task ExecuteAsync(CancellationToken stoppingToken)
        {
            var ownUrl = new Uri((configuration.UseHttps ? "https" : "http") + "://localhost:" + configuration.Port);
            // Each gateway connects on its own. The returned task completes once every connection
            // has started, or faults when stopping cancels a retry delay.
            return Task.WhenAll(configuration.GatewayServers.Select(gatewayUrl => Connect(gatewayUrl, ownUrl, stoppingToken)));
        }

        private async Task Connect(string gatewayUrl, Uri ownUrl, CancellationToken stoppingToken)
        {
            // Each gateway gets one HttpClient, reused for all of its requests.
            var processor = new ScopedMessageProcessor(this, new HttpClient { BaseAddress = ownUrl });
            var connection = new SignalRClientMethods(gatewayUrl, configuration.GatewayPracticeId, null, Destination.Practice, processor, logger);
            connections.Add(connection);
            while (true)
            {
                try
                {
                    await connection.StartAsync();
                    logger.LogInformation("Connected to the gateway {GatewayUrl}", gatewayUrl);
                    return;
                }
                catch (Exception exception)
                {
                    logger.LogWarning("Cannot connect to the gateway {GatewayUrl} ({Error}); trying again", gatewayUrl, exception.Message);
                }
                // Reached only after a failed start. Cancelling stoppingToken makes Task.Delay
                // throw, which ends the retry loop.
                await Task.Delay(HubConnectionWrapper.RetryDelay, stoppingToken);
            }
        }

        /// <summary>
        /// Answers each relayed request through a processor over a scope of its own, so that a sign-in reads the
        /// API access records as they stand in the database then.
        /// </summary>
        private class ScopedMessageProcessor : ISignalRMessageProcessor
        {
            private readonly GatewayConnections owner;
            private readonly HttpClient httpClient;

            public event Func<AuthResult, Task> OtpGenerated;

            public ScopedMessageProcessor(GatewayConnections owner, HttpClient httpClient)
            {
                this.owner = owner;
                this.httpClient = httpClient;
            }

            public async Task ProcessMessage(SignalRRequestMessage message)
            {
                // The scope, and with it the SuperplusDB it resolves, is disposed once the message
                // has been answered.
                using (var scope = owner.scopeFactory.CreateScope())
                {
                    var superplus = scope.ServiceProvider.GetRequiredService<SuperplusDB>();
                    var processor = new SignalRMessageProcessor(httpClient, new ApiUserAuthentication(superplus), owner.logger);
                    // Copies the outer event's handlers as they are at this moment, so a handler
                    // added later reaches only later messages.
                    processor.OtpGenerated += OtpGenerated;
                    await processor.ProcessMessage(message);
                }
            }
        }
    }
}
