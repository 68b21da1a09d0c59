/*
 * Unit tests for SignalRMessageProcessor, which turns a SignalR request message into an HTTP call
 * against a base URL and writes the outcome into a response object. Each test follows the same
 * path: build a SignalRRequestMessage, a canned HttpResponseMessage, a fake or mocked handler
 * behind a real HttpClient, and a mocked IApiUserAuthentication. It then calls
 * ProcessNormalMessage or ProcessAuthMessage and checks the response's Code, Data and Headers,
 * plus the returned status for auth calls. The auth tests go through missing fields, a missing
 * token, denied API access, an OTP challenge and a valid OTP.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GatewayHelper;
using Microsoft.Extensions.Logging;
using Moq;
using Moq.Protected;
using RenmeraAPI.Authentication;
using RenmeraAPI.WebSocketsClient;
using Xunit;

namespace UnitTests
{
    public class SignalRMessageProcessorTests
    {
        /// <summary>
        /// Base URL passed to every processor call; the tests expect the message's Url and Query to
        /// be appended to it unchanged.
        /// </summary>
        private const string CBaseUrl = "http://localhost:11001";
        private readonly Mock<ILogger<SignalRMessageProcessor>> mockLogger;

        public SignalRMessageProcessorTests()
        {
            // xUnit builds a new class instance per test, so each test gets its own logger mock
            // with no calls carried over.
            mockLogger = new Mock<ILogger<SignalRMessageProcessor>>();
        }

        [Fact]
        public async Task TestProcessNormalMessage()
        {
            // A plain GET with an empty header dictionary and no Body, so this is the simplest
            // request path through ProcessNormalMessage.
            var message = new SignalRRequestMessage
            {
                Url = "/api/v1/noauth",
                Query = "?value=something",
                Method = "GET",
                Headers = new Dictionary<string, string>()
            };

            // Empty response that the processor fills in; the assertions read it afterwards rather
            // than a return value.
            var response = new SignalRResponseMessage();

            var expectedUrl = CBaseUrl + message.Url + message.Query;

            var httpResponseMessage = new HttpResponseMessage()
            {
                StatusCode = HttpStatusCode.OK,
                Content = new StringContent("This is valid, OK")
            };

            // The handler is given the canned response, and the assertions below expect that
            // status and body to come back through HttpClient without any network access.
            var mockHandler = new FakeHttpMessageHandler(httpResponseMessage);

            var mockApiUserAuth = new Mock<IApiUserAuthentication>();

            var sut = new SignalRMessageProcessor(new HttpClient(mockHandler), mockApiUserAuth.Object, mockLogger.Object);

            await sut.ProcessNormalMessage(message, CBaseUrl, response);

            // Code holds the numeric HTTP status, so OK maps to 200, and Data holds the response
            // body read as a string.
            Assert.Equal(200, response.Code);
            Assert.Equal("This is valid, OK", response.Data);
        }

        [Fact]
        public async Task TestProcessNormalMessageCheckContentHeader()
        {
            var message = new SignalRRequestMessage
            {
                Url = "/api/v1/noauth",
                Query = "?value=something",
                Method = "GET",
                Headers = new Dictionary<string, string>(),
                Body = Encoding.UTF8.GetBytes("Test input")
            };
            // Content-Type is supplied through the message's own header dictionary; the handler
            // setup below checks that it ends up on the request content.
            message.Headers.Add("Content-Type", "application/json");

            var response = new SignalRResponseMessage();

            var expectedUrl = CBaseUrl + message.Url + message.Query;

            var httpResponseMessage = new HttpResponseMessage()
            {
                StatusCode = HttpStatusCode.OK,
                Content = new StringContent("This is valid, OK")
            };

            // Strict behaviour means a request that matches no setup throws instead of returning a
            // default, so the predicate in the setup acts as the real check of this test.
            var mockHandler = new Mock<HttpMessageHandler>(MockBehavior.Strict);
            mockHandler.Protected()
                .Setup<Task<HttpResponseMessage>>(
                    "SendAsync",
                    ItExpr.Is<HttpRequestMessage>(reqMessage=>reqMessage.Content.Headers.ContentType.MediaType == "application/json"),
                    ItExpr.IsAny<CancellationToken>())
                .ReturnsAsync(httpResponseMessage).Verifiable();
                
            var mockApiUserAuth = new Mock<IApiUserAuthentication>();

            var sut = new SignalRMessageProcessor(new HttpClient(mockHandler.Object), mockApiUserAuth.Object, mockLogger.Object);

            await sut.ProcessNormalMessage(message, CBaseUrl, response);

            Assert.Equal(200, response.Code);
            Assert.Equal("This is valid, OK", response.Data);
        }

        [Fact]
        public async Task TestProcessNormalMessageCheckContentHeaderDefault()
        {
            // Same request as the previous test but with a Body and no Content-Type header, to
            // exercise the fallback content type.
            var message = new SignalRRequestMessage
            {
                Url = "/api/v1/noauth",
                Query = "?value=something",
                Method = "GET",
                Headers = new Dictionary<string, string>(),
                Body = Encoding.UTF8.GetBytes("Test input")
            };

            var response = new SignalRResponseMessage();

            var expectedUrl = CBaseUrl + message.Url + message.Query;

            var httpResponseMessage = new HttpResponseMessage()
            {
                StatusCode = HttpStatusCode.OK,
                Content = new StringContent("This is valid, OK")
            };

            var mockHandler = new Mock<HttpMessageHandler>(MockBehavior.Strict);
            mockHandler.Protected()
                .Setup<Task<HttpResponseMessage>>(
                    "SendAsync",
                    ItExpr.Is<HttpRequestMessage>(reqMessage => reqMessage.Content.Headers.ContentType.MediaType == "application/octet-stream"),
                    ItExpr.IsAny<CancellationToken>())
                .ReturnsAsync(httpResponseMessage).Verifiable();

            var mockApiUserAuth = new Mock<IApiUserAuthentication>();

            var sut = new SignalRMessageProcessor(new HttpClient(mockHandler.Object), mockApiUserAuth.Object, mockLogger.Object);

            await sut.ProcessNormalMessage(message, CBaseUrl, response);

            Assert.Equal(200, response.Code);
            Assert.Equal("This is valid, OK", response.Data);
        }

        [Fact]
        public async Task TestProcessAuthMessageInvalidMessage()
        {
            // The exact JSON text the processor must write into Data when the auth request is
            // malformed; the comparison is an exact string match.
            var errorText = "{\"error\":\"invalid_format\",\"error_description\":\"Invalid authorisation request message format\"}";

            var message = new SignalRRequestMessage
            {
                Url = "/api/v1/auth",
                Query = "",
                Method = "POST",
                Headers = new Dictionary<string, string> {{"access_token", "ZED:00000000000:0123456789abcdef0123456789abcde"}},
                Body = Encoding.UTF8.GetBytes("grant_type=password&password=123&otp_code=123456")
            };

            var response = new SignalRResponseMessage();

            var expectedUrl = CBaseUrl + message.Url + message.Query;

            var httpResponseMessage = new HttpResponseMessage()
            {
                StatusCode = HttpStatusCode.OK,
                Content = new StringContent("This is valid, OK")
            };

            var mockHandler = new FakeHttpMessageHandler(httpResponseMessage);
                
            // No setups here, so the loose mock would return defaults for any call; the test
            // expects rejection before anything from it matters.
            var mockApiUserAuth = new Mock<IApiUserAuthentication>();

            var sut = new SignalRMessageProcessor(new HttpClient(mockHandler), mockApiUserAuth.Object, mockLogger.Object);

            await sut.ProcessAuthMessage(message, CBaseUrl, response);

            // A rejected auth request is reported as 400 in the response, not as an exception.
            Assert.Equal(400, response.Code);
            Assert.Equal(errorText, response.Data);
        }

        [Fact]
        public async Task TestProcessAuthMessageNoApiAuth()
        {
            // Error returned when the token is present but the user is not allowed API access.
            var errorText = "{\"error\":\"access_token\",\"error_description\":\"access_token is not authorised for this user\"}";

            var message = new SignalRRequestMessage
            {
                Url = "/api/v1/auth",
                Query = "",
                Method = "POST",
                Headers = new Dictionary<string, string> { { "access_token", "ZED:00000000000:0123456789abcdef0123456789abcde" } },
                Body = Encoding.UTF8.GetBytes("grant_type=password&username=TESTUSER&password=123&otp_code=123456")
            };

            var response = new SignalRResponseMessage();

            var expectedUrl = CBaseUrl + message.Url + message.Query;

            var httpResponseMessage = new HttpResponseMessage()
            {
                StatusCode = HttpStatusCode.OK,
                Content = new StringContent("This is valid, OK")
            };

            var mockHandler = new FakeHttpMessageHandler(httpResponseMessage);

            var mockApiUserAuth = new Mock<IApiUserAuthentication>();
            // ApiAccess false is the only reason this request should fail.
            mockApiUserAuth.Setup(x => x.ApiAccess).Returns(false);

            var sut = new SignalRMessageProcessor(new HttpClient(mockHandler), mockApiUserAuth.Object, mockLogger.Object);

            await sut.ProcessAuthMessage(message, CBaseUrl, response);

            // SetUser still runs once before the rejection; its second argument is the third
            // colon-separated segment of access_token, and the first is the username from the form
            // body.
            mockApiUserAuth.Verify(x=>x.SetUser("TESTUSER","0123456789abcdef0123456789abcde"), Times.Once);

            Assert.Equal(400, response.Code);
            Assert.Equal(errorText, response.Data);
        }

        [Fact]
        public async Task TestProcessAuthMessageMissingAccessToken()
        {
            // Error returned when the header dictionary has no access_token entry.
            var errorText = "{\"error\":\"access_token\",\"error_description\":\"access_token field missing from header\"}";

            var message = new SignalRRequestMessage
            {
                Url = "/api/v1/auth",
                Query = "",
                Method = "POST",
                Headers = new Dictionary<string, string> (),
                Body = Encoding.UTF8.GetBytes("grant_type=password&username=TESTUSER&password=123&otp_code=123456")
            };

            var response = new SignalRResponseMessage();

            var expectedUrl = CBaseUrl + message.Url + message.Query;

            var httpResponseMessage = new HttpResponseMessage()
            {
                StatusCode = HttpStatusCode.OK,
                Content = new StringContent("This is valid, OK")
            };

            var mockHandler = new FakeHttpMessageHandler(httpResponseMessage);

            var mockApiUserAuth = new Mock<IApiUserAuthentication>();

            var sut = new SignalRMessageProcessor(new HttpClient(mockHandler), mockApiUserAuth.Object, mockLogger.Object);

            await sut.ProcessAuthMessage(message, CBaseUrl, response);

            Assert.Equal(400, response.Code);
            Assert.Equal(errorText, response.Data);
        }

        [Fact]
        public async Task TestProcessAuthMessageNoOTP()
        {
            // A valid request without otp_code; it should succeed only because OTP is turned off
            // below.
            var message = new SignalRRequestMessage
            {
                Url = "/api/v1/auth",
                Query = "",
                Method = "POST",
                Headers = new Dictionary<string, string> { { "access_token", "ZED:00000000000:0123456789abcdef0123456789abcde" } },
                Body = Encoding.UTF8.GetBytes("grant_type=password&username=TESTUSER&password=123")
            };

            var response = new SignalRResponseMessage();

            var expectedUrl = CBaseUrl + message.Url + message.Query;

            var httpResponseMessage = new HttpResponseMessage()
            {
                StatusCode = HttpStatusCode.OK,
                Content = new StringContent("I am a bearer token")
            };

            var mockHandler = new FakeHttpMessageHandler(httpResponseMessage);
            
            var mockApiUserAuth = new Mock<IApiUserAuthentication>();
            // API access is allowed and OTP is not required, so the processor should forward the
            // request and pass the backend reply through.
            mockApiUserAuth.Setup(x => x.ApiAccess).Returns(true);
            mockApiUserAuth.Setup(x => x.OtpRequired).Returns(false);

            var sut = new SignalRMessageProcessor(new HttpClient(mockHandler), mockApiUserAuth.Object, mockLogger.Object);

            await sut.ProcessAuthMessage(message, CBaseUrl, response);

            mockApiUserAuth.Verify(x => x.SetUser("TESTUSER", "0123456789abcdef0123456789abcde"), Times.Once);

            Assert.Equal(200, response.Code);
            Assert.Equal("I am a bearer token", response.Data);
        }

        [Fact]
        public async Task TestProcessAuthMessageOTPMissing()
        {
            // Error text for the OTP challenge path; it sits alongside the WWW-Authenticate header
            // checked below.
            var errorText = "{\"error\":\"otp\",\"error_description\":\"OTP Required or invalid\"}";

            var message = new SignalRRequestMessage
            {
                Url = "/api/v1/auth",
                Query = "",
                Method = "POST",
                Headers = new Dictionary<string, string> { { "access_token", "ZED:00000000000:0123456789abcdef0123456789abcde" } },
                Body = Encoding.UTF8.GetBytes("grant_type=password&username=TESTUSER&password=123")
            };

            var response = new SignalRResponseMessage();

            var expectedUrl = CBaseUrl + message.Url + message.Query;

            var httpResponseMessage = new HttpResponseMessage()
            {
                StatusCode = HttpStatusCode.OK,
                Content = new StringContent("I am a bearer token")
            };

            var mockHandler = new FakeHttpMessageHandler(httpResponseMessage);
               
            var mockApiUserAuth = new Mock<IApiUserAuthentication>();
            mockApiUserAuth.Setup(x => x.ApiAccess).Returns(true);
            mockApiUserAuth.Setup(x => x.OtpRequired).Returns(true);
            // The body has no otp_code, so the validator is expected to be called with null; on a
            // loose mock any other argument would also return false.
            mockApiUserAuth.Setup(x => x.ValidateOtpCode(null)).Returns(false);
            // The generated code and the phone number are returned to the caller in the result,
            // which lets the caller deliver the code.
            mockApiUserAuth.Setup(x => x.GenerateOtpCode()).Returns("123456");
            mockApiUserAuth.Setup(x => x.UserMobilePhone).Returns("0400000000");

            var sut = new SignalRMessageProcessor(new HttpClient(mockHandler), mockApiUserAuth.Object, mockLogger.Object);

            // ProcessAuthMessage returns a result object as well as filling response; only the
            // auth path's result is inspected.
            var result=await sut.ProcessAuthMessage(message, CBaseUrl, response);

            mockApiUserAuth.Verify(x => x.SetUser("TESTUSER", "0123456789abcdef0123456789abcde"), Times.Once);

            // An OTP challenge must generate exactly one new code.
            mockApiUserAuth.Verify(x => x.GenerateOtpCode(), Times.Once);

            Assert.Equal(400, response.Code);
            Assert.Equal(errorText, response.Data);
            // The challenge sets WWW-Authenticate to OTP on the response headers, so the client
            // can tell this 400 apart from the other auth errors.
            Assert.Equal("OTP", response.Headers["WWW-Authenticate"]);

            // The result carries the OtpRequired status together with the code from
            // GenerateOtpCode and the number from UserMobilePhone.
            Assert.Equal(AuthStatus.OtpRequired, result.Status);
            Assert.Equal("123456", result.OtpCode);
            Assert.Equal("0400000000", result.MobileNumber);
        }

        [Fact]
        public async Task TestProcessAuthMessageOTPValid()
        {
            var message = new SignalRRequestMessage
            {
                Url = "/api/v1/auth",
                Query = "",
                Method = "POST",
                Headers = new Dictionary<string, string> { { "access_token", "ZED:00000000000:0123456789abcdef0123456789abcde" } },
                Body = Encoding.UTF8.GetBytes("grant_type=password&username=TESTUSER&password=123&otp_code=123456")
            };

            var response = new SignalRResponseMessage();

            var expectedUrl = CBaseUrl + message.Url + message.Query;

            var httpResponseMessage = new HttpResponseMessage()
            {
                StatusCode = HttpStatusCode.OK,
                Content = new StringContent("I am a bearer token")
            };

            var mockHandler = new FakeHttpMessageHandler(httpResponseMessage);

            var mockApiUserAuth = new Mock<IApiUserAuthentication>();
            mockApiUserAuth.Setup(x => x.ApiAccess).Returns(true);
            mockApiUserAuth.Setup(x => x.OtpRequired).Returns(true);
            // Validation succeeds only for the exact otp_code sent in the body, 123456; any other
            // argument would get the loose default of false.
            mockApiUserAuth.Setup(x => x.ValidateOtpCode("123456")).Returns(true);

            var sut = new SignalRMessageProcessor(new HttpClient(mockHandler), mockApiUserAuth.Object, mockLogger.Object);

            var result = await sut.ProcessAuthMessage(message, CBaseUrl, response);

            mockApiUserAuth.Verify(x => x.SetUser("TESTUSER", "0123456789abcdef0123456789abcde"), Times.Once);
            // A valid code must not trigger a new challenge, so GenerateOtpCode is never called.
            mockApiUserAuth.Verify(x => x.GenerateOtpCode(), Times.Never);

            Assert.Equal(200, response.Code);
            Assert.Equal("I am a bearer token", response.Data);

            // Success on the auth path gives both a 200 response and an Ok status in the result.
            Assert.Equal(AuthStatus.Ok, result.Status);
        }

        [Fact]
        public async Task TestProcessNormalMessagePathWithoutLeadingSlash()
        {
            // Url has no leading slash; the processor must still insert one between the base URL
            // and the path.
            var message = new SignalRRequestMessage { Url = "api/v1/noauth", Query = "?value=something", Method = "GET", Headers = new Dictionary<string, string>() };
            var mockHandler = new Mock<HttpMessageHandler>(MockBehavior.Strict);
            mockHandler.Protected()
                .Setup<Task<HttpResponseMessage>>(
                    "SendAsync",
                    ItExpr.Is<HttpRequestMessage>(reqMessage => reqMessage.RequestUri == new Uri(CBaseUrl + "/api/v1/noauth?value=something")),
                    ItExpr.IsAny<CancellationToken>())
                .ReturnsAsync(new HttpResponseMessage(HttpStatusCode.OK));
            var sut = new SignalRMessageProcessor(new HttpClient(mockHandler.Object), new Mock<IApiUserAuthentication>().Object, mockLogger.Object);

            // The response is created and stored on message.Response in the same expression, so
            // the assertion can read it back from the message.
            await sut.ProcessNormalMessage(message, CBaseUrl, message.Response = new SignalRResponseMessage());

            Assert.Equal(200, message.Response.Code);
        }
    }
}
