/*
 * Turns a relayed gateway request into an HTTP call to the local service and writes the outcome
 * into the message's Response. ProcessMessage decides by normalised path whether the request is
 * the sign-in. Other requests go straight to ProcessNormalMessage, while a sign-in must first pass
 * ProcessAuthMessage's API-key and OTP checks and is then forwarded the same way. A refused
 * sign-in gets a 400 JSON error from Fail. When the refusal is for a missing or wrong OTP, a fresh
 * code is generated and handed to OtpGenerated subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using GatewayHelper;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using RenmeraAPI.Authentication;

namespace RenmeraAPI.WebSocketsClient
{
    /// <summary>
    /// Answers requests relayed by the gateway by sending them to this service (the HttpClient's BaseAddress).
    /// A sign-in (/api/v1/auth, however the path is written) must first pass the API key in its access_token header
    /// (XXX:id:apikey) and, where the user needs one, an OTP code. An answer that is not text goes back in base64.
    /// </summary>
    public class SignalRMessageProcessor : ISignalRMessageProcessor
    {
        private const string CAuthUrl = "/api/v1/auth";
        private const string CContentType = "Content-Type";
        private readonly HttpClient httpClient;
        private readonly IApiUserAuthentication apiUserAuthentication;
        private readonly ILogger<SignalRMessageProcessor> logger;

        public event Func<AuthResult, Task> OtpGenerated;

        public SignalRMessageProcessor(HttpClient httpClient, IApiUserAuthentication apiUserAuthentication, ILogger<SignalRMessageProcessor> logger)
        {
            this.httpClient = httpClient;
            this.apiUserAuthentication = apiUserAuthentication;
            this.logger = logger;
        }

        public async Task ProcessMessage(SignalRRequestMessage message)
        {
            var baseUrl = httpClient.BaseAddress.GetLeftPart(UriPartial.Authority);
            message.Response = new SignalRResponseMessage();
            // Building a Uri normalises the path before comparing: "API/v1/auth/", "/api/v1/Auth"
            // and "api/v1/x/../auth" all match, while the query is held separately and plays no
            // part.
            if (!string.Equals(new Uri(baseUrl + "/" + message.Url.TrimStart('/')).AbsolutePath.TrimEnd('/'), CAuthUrl, StringComparison.OrdinalIgnoreCase))
            {
                await ProcessNormalMessage(message, baseUrl, message.Response);
                return;
            }
            var result = await ProcessAuthMessage(message, baseUrl, message.Response);
            // Only an OTP refusal raises the event; with no subscriber the code is generated but
            // sent nowhere.
            if (result.Status == AuthStatus.OtpRequired && OtpGenerated != null)
            {
                await OtpGenerated(result);
            }
        }

        public async Task<AuthResult> ProcessAuthMessage(SignalRRequestMessage message, string baseUrl, SignalRResponseMessage response)
        {
            if (!message.Headers.TryGetValue("access_token", out var accessToken))
            {
                return Fail(response, "access_token", "access_token field missing from header");
            }
            // e.g. "a:b:c" splits into three parts and the third, "c", is the key checked; extra
            // colons add parts, but only the third is used.
            var token = accessToken.Split(':');
            // The body is read as a URL-encoded form; a null body becomes empty, so username is
            // then missing and the format check refuses it.
            var form = QueryHelpers.ParseQuery(Encoding.UTF8.GetString(message.Body ?? Array.Empty<byte>()));
            string userName = form.GetValueOrDefault("username");
            // Fewer than three token parts or no username gives invalid_format without consulting
            // the user store.
            if (token.Length < 3 || userName == null)
            {
                return Fail(response, "invalid_format", "Invalid authorisation request message format");
            }
            // SetUser must run first, because ApiAccess, OtpRequired, ValidateOtpCode,
            // GenerateOtpCode and UserMobilePhone all describe the user set here.
            apiUserAuthentication.SetUser(userName, token[2]);
            if (!apiUserAuthentication.ApiAccess)
            {
                return Fail(response, "access_token", "access_token is not authorised for this user");
            }
            // A missing otp_code reaches ValidateOtpCode as null; the code is only checked for
            // users that need an OTP.
            if (apiUserAuthentication.OtpRequired && !apiUserAuthentication.ValidateOtpCode(form.GetValueOrDefault("otp_code")))
            {
                var result = Fail(response, "otp", "OTP Required or invalid");
                response.Headers["WWW-Authenticate"] = "OTP";
                // Fail sets Failed; overriding it here is what makes ProcessMessage raise
                // OtpGenerated.
                result.Status = AuthStatus.OtpRequired;
                result.OtpCode = apiUserAuthentication.GenerateOtpCode();
                result.MobileNumber = apiUserAuthentication.UserMobilePhone;
                return result;
            }
            // Once the key and any OTP pass, the original sign-in is sent on to the service, and
            // the service's own answer (a token or an error) becomes the response.
            await ProcessNormalMessage(message, baseUrl, response);
            return new AuthResult { Status = AuthStatus.Ok };
        }

        public async Task ProcessNormalMessage(SignalRRequestMessage message, string baseUrl, SignalRResponseMessage response)
        {
            logger.LogInformation("Gateway request {Method} {Url}", message.Method, message.Url);
            // Query is appended straight after the path, so it must carry its own leading "?";
            // e.g. Url "patients" and Query "?search=x" give baseUrl/patients?search=x.
            var request = new HttpRequestMessage(new HttpMethod(message.Method), baseUrl + "/" + message.Url.TrimStart('/') + message.Query);
            foreach (var header in message.Headers)
            {
                // TryAddWithoutValidation skips headers it cannot take instead of throwing;
                // content headers such as Content-Type cannot sit on the request and are set on
                // the body below.
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            if (message.Body != null)
            {
                request.Content = new ByteArrayContent(message.Body);
                // Without a Content-Type header the body goes as application/octet-stream; a
                // malformed one makes Parse throw, which SignalRClientMethods turns into a 500.
                request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(
                    message.Headers.GetValueOrDefault(CContentType) ?? "application/octet-stream");
            }
            using (var httpResponse = await httpClient.SendAsync(request))
            {
                response.Code = (int)httpResponse.StatusCode;
                // A response with no Content-Type is treated as text.
                string mediaType = httpResponse.Content.Headers.ContentType?.MediaType ?? "text/plain";
                // e.g. application/json and application/fhir+json are read as text, while
                // application/pdf or image/jpeg is base64-encoded and flagged with the base64
                // header so the receiver can restore the bytes.
                if (mediaType.StartsWith("text/") || mediaType.EndsWith("json") || mediaType.EndsWith("xml"))
                {
                    response.Data = await httpResponse.Content.ReadAsStringAsync();
                }
                else
                {
                    response.Data = Convert.ToBase64String(await httpResponse.Content.ReadAsByteArrayAsync());
                    response.Headers[SignalRResponseMessage.CBase64Header] = "base64";
                }
                // Response and content headers are merged; a name present in both keeps the
                // content header's value, and multiple values are joined with commas.
                foreach (var header in httpResponse.Headers.Concat(httpResponse.Content.Headers))
                {
                    response.Headers[header.Key] = string.Join(",", header.Value);
                }
            }
        }

        /// <summary>
        /// Logs the refusal and writes a 400 with a body such as
        /// {"error":"otp","error_description":"OTP Required or invalid"}; the caller may still
        /// change Status afterwards.
        /// </summary>
        private AuthResult Fail(SignalRResponseMessage response, string error, string description)
        {
            logger.LogWarning("Gateway sign-in refused: {Description}", description);
            response.Code = 400;
            response.Data = JsonSerializer.Serialize(new { error, error_description = description });
            return new AuthResult { Status = AuthStatus.Failed };
        }
    }
}
