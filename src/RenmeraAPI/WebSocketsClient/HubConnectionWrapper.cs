/*
 * Wraps a SignalR HubConnection built for one URL and bearer token, exposing only handler
 * registration, start and invocation, and acting as its own reconnect policy.
 */
using System;
using System.Threading.Tasks;
using GatewayHelper;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;

namespace RenmeraAPI.WebSocketsClient
{
    /// <summary>
    /// A hub connection that, once lost, tries to reconnect every RetryDelay until it is stopped, and logs each loss
    /// and each reconnection.
    /// </summary>
    public class HubConnectionWrapper : IHubConnectionWrapper, IRetryPolicy
    {
        public static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(5);

        private readonly HubConnection hubConnection;

        public HubConnectionWrapper(string url, string accessToken, ILogger logger)
        {
            // Passing this as the IRetryPolicy makes the client call NextRetryDelay after each
            // failed reconnect attempt. Automatic reconnect applies only after a started
            // connection is lost, not to the first StartAsync.
            hubConnection = new HubConnectionBuilder()
                .WithUrl(url, options => options.AccessTokenProvider = () => Task.FromResult(accessToken))
                .WithAutomaticReconnect(this)
                .Build();
            hubConnection.Reconnecting += exception =>
            {
                // The Reconnecting exception may be null, hence the null-conditional access.
                logger.LogWarning("Lost the connection to the gateway {Url} ({Error}); reconnecting", url, exception?.Message);
                return Task.CompletedTask;
            };
            hubConnection.Reconnected += connectionId =>
            {
                logger.LogInformation("Reconnected to the gateway {Url}", url);
                return Task.CompletedTask;
            };
        }

        public TimeSpan? NextRetryDelay(RetryContext retryContext)
        {
            // retryContext is ignored, so the first attempt and every later one all wait the same
            // 5 seconds.
            return RetryDelay;
        }

        public void On(string methodName, Func<SignalRRequestMessage, Task> handler)
        {
            hubConnection.On(methodName, handler);
        }

        public Task StartAsync()
        {
            return hubConnection.StartAsync();
        }

        public Task InvokeAsync(string methodName, params object[] args)
        {
            // InvokeCoreAsync takes args as the argument array itself, so each element becomes one
            // argument of the hub method.
            return hubConnection.InvokeCoreAsync(methodName, args);
        }
    }
}
