/*
 * Wraps a message processor for one gateway hub connection. StartAsync builds the hub URL from the
 * destination and the escaped practice id, connects, and through SetUpHubConnectionWrapper
 * registers the ProcessMessage handler on that connection. Each relayed request goes to the inner
 * processor; any exception it throws becomes a 500 answer carrying the exception message, and the
 * request with its Response filled in is then sent back to the hub. OTP events from the inner
 * processor become hub text-message calls, so a connection must be set up before any sign-in needs
 * an OTP.
 */
using System;
using System.Threading.Tasks;
using GatewayHelper;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace RenmeraAPI.WebSocketsClient
{
    /// <summary>
    /// One connection to a gateway hub: the hub calls ProcessMessage with a relayed request, the processor
    /// answers it (500 where it fails), and the answered message goes back through the hub's RecieveMessage. OTP
    /// codes are texted through the hub's SendTextMessage.
    /// </summary>
    public class SignalRClientMethods : ISignalRMessageProcessor
    {
        private const string CRequestMethod = "ProcessMessage";
        private const string CResponseMethod = "RecieveMessage";
        private const string CTextMethod = "SendTextMessage";
        private readonly string gatewayUrl;
        private readonly string practiceId;
        private readonly string accessToken;
        private readonly Destination destination;
        private readonly ISignalRMessageProcessor signalRProcessor;
        private readonly ILogger logger;
        private IHubConnectionWrapper hubConnection;

        public SignalRClientMethods(string gatewayUrl, string practiceId, string accessToken, Destination destination, ISignalRMessageProcessor _signalRProcessor,
            ILogger logger = null)
        {
            this.gatewayUrl = gatewayUrl;
            this.practiceId = practiceId;
            this.accessToken = accessToken;
            this.destination = destination;
            signalRProcessor = _signalRProcessor;
            this.logger = logger ?? NullLogger.Instance;
            // Subscribed once here, so each OTP the inner processor raises is texted through the
            // hub.
            signalRProcessor.OtpGenerated += SendOtp;
        }

        /// <summary>
        /// Handlers added or removed through this interface go straight to the inner processor's
        /// event, so they run alongside SendOtp.
        /// </summary>
        event Func<AuthResult, Task> ISignalRMessageProcessor.OtpGenerated
        {
            add { signalRProcessor.OtpGenerated += value; }
            remove { signalRProcessor.OtpGenerated -= value; }
        }

        /// <summary>Connects to the gateway as this practice.</summary>
        public Task StartAsync()
        {
            // Only the practice id is escaped, e.g. "A&B" becomes "A%26B" so it cannot start
            // another query parameter; the destination goes in as its ToString text.
            var url = $"{gatewayUrl}?destination={destination}&practiceId={Uri.EscapeDataString(practiceId)}";
            SetUpHubConnectionWrapper(new HubConnectionWrapper(url, accessToken, logger));
            return hubConnection.StartAsync();
        }

        /// <summary>
        /// Replaces any earlier connection; a caller can hand in its own connection here instead of
        /// going through StartAsync.
        /// </summary>
        public void SetUpHubConnectionWrapper(IHubConnectionWrapper hubConnectionWrapper)
        {
            hubConnection = hubConnectionWrapper;
            hubConnection.On(CRequestMethod, ((ISignalRMessageProcessor)this).ProcessMessage);
        }

        async Task ISignalRMessageProcessor.ProcessMessage(SignalRRequestMessage message)
        {
            try
            {
                await signalRProcessor.ProcessMessage(message);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Gateway request {Method} {Url} failed", message.Method, message.Url);
                message.Response = new SignalRResponseMessage { Code = 500, Data = exception.Message };
            }
            // Reached on success and on failure alike, so the hub always gets an answer; when the
            // inner processor throws before setting Response, the catch has already set one.
            await hubConnection.InvokeAsync(CResponseMethod, message);
        }

        private Task SendOtp(AuthResult result)
        {
            return hubConnection.InvokeAsync(CTextMethod, result.MobileNumber, $"Your Renmera API code is {result.OtpCode}");
        }
    }
}
