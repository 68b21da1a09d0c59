using System;
using System.Threading.Tasks;
using GatewayHelper;
using Microsoft.AspNetCore.SignalR.Client;

namespace RenmeraAPI.WebSocketsClient
{
    public class HubConnectionWrapper : IHubConnectionWrapper
    {
        private readonly HubConnection hubConnection;

        public HubConnectionWrapper(string url, string accessToken)
        {
            hubConnection = new HubConnectionBuilder()
                .WithUrl(url, options => options.AccessTokenProvider = () => Task.FromResult(accessToken))
                .WithAutomaticReconnect()
                .Build();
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
            return hubConnection.InvokeCoreAsync(methodName, args);
        }
    }
}
