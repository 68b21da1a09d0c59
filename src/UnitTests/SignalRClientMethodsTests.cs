/*
 * Unit tests for SignalRClientMethods that replace its hub connection and message processor with
 * Moq mocks. Each test builds a request message and injects the processor mock through the
 * constructor and the hub mock through SetUpHubConnectionWrapper. It then calls ProcessMessage
 * through the ISignalRMessageProcessor interface and checks that the message was sent back over
 * the hub under CMethodName.
 */
using System.Net.Http;
using System.Threading.Tasks;
using GatewayHelper;
using Hl7.Fhir.Rest;
using Moq;
using Xunit;
using RenmeraAPI.WebSocketsClient;

namespace UnitTests
{
    public class SignalRClientMethodsTests
    {
        /// <summary>
        /// The hub method name the tests expect the client to invoke when replying; the InvokeAsync
        /// setups only match this exact string.
        /// </summary>
        private const string CMethodName = "RecieveMessage";
        private const string CAuthPath = "/api/v1/auth";
        private const string CPort = "9181";
        /// <summary>
        /// The API address handed to the constructor, built from CPort at compile time.
        /// </summary>
        private const string CAPIUrl = "https://localhost:" + CPort;

        [Fact]
        public async Task TestProcessIncomingMessageAuth()
        {
            // Setup test data
            var message = new SignalRRequestMessage
            {
                Url = CAuthPath,
                Method = "POST"
            };
            var mockMessage = new Mock<ISignalRMessageProcessor>();
            var mockHubConnection = new Mock<IHubConnectionWrapper>();

            // Mock setup
            mockHubConnection.Setup(m => m.InvokeAsync(CMethodName, message)).Verifiable();
            // The processor mock completes at once, so this test covers only what the client does
            // after forwarding succeeds.
            mockMessage.Setup(m => m.ProcessMessage(message)).Returns(Task.CompletedTask);

            // Passing the local gateway address here but we don't want to send
            // anything there so that is okay.
            var signalrClient = new SignalRClientMethods(CAPIUrl, "", "", Destination.Practice, _signalRProcessor: mockMessage.Object);
            // The hub mock is attached before ProcessMessage runs, so the Verify call below can
            // see the reply.
            signalrClient.SetUpHubConnectionWrapper(mockHubConnection.Object);
            
            // Call the procedure being tested
            await ((ISignalRMessageProcessor)signalrClient).ProcessMessage(message);

            // Test validation
            mockHubConnection.Verify();
        }

        [Fact]
        public async Task TestProcessIncomingMessageNotAuth()
        {
            // Setup test data
            var message = new SignalRRequestMessage
            {
                Url = "/api/v1/patient",
                Method = "POST"
            };
            var mockMessage = new Mock<ISignalRMessageProcessor>();
            var mockHubConnection = new Mock<IHubConnectionWrapper>();

            // Mock setup
            mockHubConnection.Setup(m => m.InvokeAsync(CMethodName, message)).Verifiable();
            mockMessage.Setup(m => m.ProcessMessage(message)).Returns(Task.CompletedTask);

            // Passing the local gateway address here but we don't want to send
            // anything there so that is okay.
            var signalrClient = new SignalRClientMethods(CAPIUrl, "", "", Destination.Practice, _signalRProcessor: mockMessage.Object);
            // This follows the same flow as the auth test but uses a non-auth URL; the expected
            // hub call is identical, so both paths must reply over the hub.
            signalrClient.SetUpHubConnectionWrapper(mockHubConnection.Object);

            // Call the procedure being tested
            await ((ISignalRMessageProcessor)signalrClient).ProcessMessage(message);

            // Test validation
            mockHubConnection.Verify();
        }

        [Fact]
        public async Task TestProcessIncomingMessageForwardingFails()
        {
            var message = new SignalRRequestMessage { Url = "/api/v1/patient", Method = "GET" };
            var mockMessage = new Mock<ISignalRMessageProcessor>();
            var mockHubConnection = new Mock<IHubConnectionWrapper>();
            // ThrowsAsync makes the processor's task fault, simulating a refused connection to the
            // forwarding target.
            mockMessage.Setup(m => m.ProcessMessage(message)).ThrowsAsync(new HttpRequestException("Connection refused"));

            var signalrClient = new SignalRClientMethods(CAPIUrl, "", "", Destination.Practice, _signalRProcessor: mockMessage.Object);
            signalrClient.SetUpHubConnectionWrapper(mockHubConnection.Object);
            await ((ISignalRMessageProcessor)signalrClient).ProcessMessage(message);

            // This passes only if the client absorbs the exception and still replies over the hub
            // with the same message instance, with its Response.Code set to 500.
            mockHubConnection.Verify(m => m.InvokeAsync(CMethodName, It.Is<SignalRRequestMessage>(sent => sent == message && sent.Response.Code == 500)));
        }
    }
}
