// Stand-in for the Renmera cloud gateway (the maker's cloud server, which cannot be had here): the SignalR hub
// that a practice's service connects to. Any access token is accepted.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using GatewayHelper;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;

namespace Gateway
{
    /// <summary>
    /// Keeps which connection serves which practice (the practiceId in the connection's query string) and hands
    /// each relayed request's answer to the request waiting for it by Id.
    /// </summary>
    public class GatewayHub : Hub
    {
        public static readonly ConcurrentDictionary<string, string> Practices = new ConcurrentDictionary<string, string>();
        public static readonly ConcurrentDictionary<string, TaskCompletionSource<SignalRResponseMessage>> Waiting =
            new ConcurrentDictionary<string, TaskCompletionSource<SignalRResponseMessage>>();

        private readonly ILogger<GatewayHub> logger;

        public GatewayHub(ILogger<GatewayHub> logger)
        {
            this.logger = logger;
        }

        public override Task OnConnectedAsync()
        {
            string practiceId = Context.GetHttpContext().Request.Query["practiceId"];
            Practices[practiceId] = Context.ConnectionId;
            logger.LogInformation("Practice {PracticeId} connected", practiceId);
            return base.OnConnectedAsync();
        }

        public override Task OnDisconnectedAsync(Exception exception)
        {
            string practiceId = Context.GetHttpContext().Request.Query["practiceId"];
            Practices.TryRemove(new KeyValuePair<string, string>(practiceId, Context.ConnectionId));
            return base.OnDisconnectedAsync(exception);
        }

        public void RecieveMessage(SignalRRequestMessage message)
        {
            if (Waiting.TryRemove(message.Id, out var waiting))
            {
                waiting.TrySetResult(message.Response);
            }
        }

        /// <summary>Stands in for sending a text message: logs it, so that the OTP code can be read from the log.</summary>
        public void SendTextMessage(string mobile, string text)
        {
            logger.LogInformation("Text message to {Mobile}: {Text}", mobile, text);
        }
    }
}
