using System;
using System.Threading.Tasks;
using GatewayHelper;

namespace RenmeraAPI.WebSocketsClient
{
    /// <summary>The part of a SignalR hub connection that the gateway client uses.</summary>
    public interface IHubConnectionWrapper
    {
        void On(string methodName, Func<SignalRRequestMessage, Task> handler);
        Task StartAsync();
        Task InvokeAsync(string methodName, params object[] args);
    }
}
