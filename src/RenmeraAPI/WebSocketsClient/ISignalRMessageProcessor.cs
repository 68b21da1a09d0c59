using System;
using System.Threading.Tasks;
using GatewayHelper;

namespace RenmeraAPI.WebSocketsClient
{
    public interface ISignalRMessageProcessor
    {
        /// <summary>Raised when a sign-in needs an OTP code that has to be texted to the user.</summary>
        event Func<AuthResult, Task> OtpGenerated;

        /// <summary>Answers a request relayed by the gateway by filling in its Response.</summary>
        Task ProcessMessage(SignalRRequestMessage message);
    }
}
