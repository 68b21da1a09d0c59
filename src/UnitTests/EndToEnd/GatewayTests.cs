/*
 * Runs the gateway on a free loopback port with its log captured, plus a second service whose
 * settings point its hub connection, practice id and active-provider report at that gateway. The
 * tests then check requests that make the full round trip. Calls through Practice go to the
 * gateway's per-practice path, which relays them over the hub to the service and back. Events such
 * as the practice connecting, an OTP text or a daily report happen in the background, so tests
 * poll the gateway log with WaitForLog before acting or asserting.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using RenmeraAPI.Providers.Database;
using Xunit;

namespace UnitTests.EndToEnd
{
    /// <summary>
    /// The stand-in gateway on a port of this machine and a service, on another, whose settings point at it.
    /// </summary>
    public class GatewayFixture : IDisposable
    {
        public ConcurrentQueue<string> GatewayLog { get; } = new ConcurrentQueue<string>();
        public WebApplicationFactory<Gateway.Program> Gateway { get; }
        public ServiceFixture Service { get; }
        public HttpClient Practice { get; }

        public GatewayFixture()
        {
            // A real port is used because the service connects to the gateway by URL from its own
            // host.
            string gateway = "http://127.0.0.1:" + FreePort();
            Gateway = new WebApplicationFactory<Gateway.Program>().WithWebHostBuilder(builder => builder
                .UseUrls(gateway)
                .ConfigureLogging(logging => logging.AddProvider(new LogCapture(GatewayLog))));
            Gateway.UseKestrel();
            Gateway.StartServer();
            // The settings lines are joined with \n and written into the service's INI section;
            // the service also gets a free port of its own.
            Service = new ServiceFixture($"GatewayServers={gateway}/hub\nGatewayPracticeId=PRAC1\nActiveProvidersReportUrl={gateway}/api/v1/activeproviders", FreePort());
            Practice = new HttpClient { BaseAddress = new Uri(gateway + "/practices/PRAC1/api/v1/") };
        }

        /// <summary>
        /// The first gateway log line that matches, waiting for it up to a minute.
        /// </summary>
        public async Task<Match> WaitForLog(string pattern)
        {
            // 600 tries 100 ms apart, about a minute; the whole log is rescanned each time and
            // lines are never removed, so a line logged earlier still matches.
            for (int i = 0; i < 600; ++i)
            {
                // Regex.Match never returns null, so FirstOrDefault yields null only when no line
                // matched.
                var match = GatewayLog.Select(line => Regex.Match(line, pattern)).FirstOrDefault(m => m.Success);
                if (match != null)
                {
                    return match;
                }
                await Task.Delay(100);
            }
            throw new TimeoutException("The gateway did not log " + pattern);
        }

        public void Dispose()
        {
            Service.Dispose();
            Gateway.Dispose();
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free port; the listener is stopped at once so the
            // server can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// One object serves as both provider and logger for every category and level, adding each
        /// formatted message to the shared queue.
        /// </summary>
        private class LogCapture : ILoggerProvider, ILogger
        {
            private readonly ConcurrentQueue<string> lines;

            public LogCapture(ConcurrentQueue<string> lines)
            {
                this.lines = lines;
            }

            public ILogger CreateLogger(string categoryName) => this;
            public IDisposable BeginScope<TState>(TState state) => null;
            public bool IsEnabled(LogLevel logLevel) => true;
            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter) => lines.Enqueue(formatter(state, exception));
            public void Dispose()
            {
            }
        }
    }

    /// <summary>
    /// Being in the Service collection, these tests run one after another with that collection's
    /// other tests instead of in parallel.
    /// </summary>
    [Collection("Service")]
    public class GatewayTests : IClassFixture<GatewayFixture>
    {
        private readonly GatewayFixture fixture;

        public GatewayTests(GatewayFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public async Task SignInWithApiKeyAndOtpThenRequestThroughGateway()
        {
            // The service connects in the background; waiting for the gateway's connected line
            // keeps requests from arriving before the practice is reachable.
            await fixture.WaitForLog("Practice PRAC1 connected");
            var first = await SignIn(null);
            // Without otp_code the relayed sign-in is refused with 400 and the OTP challenge
            // header, passed back through the gateway.
            Assert.Equal(HttpStatusCode.BadRequest, first.StatusCode);
            Assert.Equal("OTP", first.Headers.WwwAuthenticate.Single().Scheme);

            // The gateway logs the text message it was asked to send, and the group captures the
            // six digits at its end.
            string otp = (await fixture.WaitForLog(@"Text message to 61400123456: .* (\d{6})$")).Groups[1].Value;
            var token = await (await SignIn(otp)).Content.ReadFromJsonAsync<JsonElement>();
            var request = new HttpRequestMessage(HttpMethod.Get, "patients/1001");
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token.GetProperty("accessToken").GetString());
            // The token issued through the gateway must work for an ordinary relayed request.
            var patient = await (await fixture.Practice.SendAsync(request)).Content.ReadFromJsonAsync<JsonElement>();
            Assert.Equal("Paul", patient.GetProperty("FamilyName").GetString());
        }

        [Fact]
        public async Task SignInWithTrailingSlashGetsOtpChallenge()
        {
            await fixture.WaitForLog("Practice PRAC1 connected");
            // A trailing slash and a second API key must still be recognised as the sign-in and
            // reach the OTP check.
            var response = await SignIn(null, "auth/", "XXX:2:KEY2");
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Equal("OTP", response.Headers.WwwAuthenticate.Single().Scheme);
        }

        [Fact]
        public async Task BlobFileArrivesByteForByte()
        {
            await fixture.WaitForLog("Practice PRAC1 connected");
            var request = new HttpRequestMessage(HttpMethod.Get, "blobs/1001/1/2");
            // Reuses the token the service fixture obtained directly from the same service.
            request.Headers.Authorization = fixture.Service.Client.DefaultRequestHeaders.Authorization;
            var response = await fixture.Practice.SendAsync(request);
            // The PDF is not text, so it crosses the hub as base64 and must come out identical.
            Assert.Equal(ServiceFixture.Pdf, await response.Content.ReadAsByteArrayAsync());
        }

        [Fact]
        public async Task DailyReportOfEveryFinishedDayReachesGatewayAndMovesStatsDate()
        {
            // The first report line holds the JSON the service sent, which must be for the seeded
            // day with one active provider.
            var report = JsonDocument.Parse((await fixture.WaitForLog("Active-provider report: (.*)")).Groups[1].Value).RootElement;
            Assert.Equal("2026-03-02T00:00:00", report.GetProperty("Date").GetString());
            Assert.Equal(42, report.GetProperty("DatabaseId").GetInt32());
            Assert.Equal(1, report.GetProperty("TotalActiveProviders").GetInt32());
            // A later report for the following day shows that each finished day is reported, not
            // only the first.
            await fixture.WaitForLog("Active-provider report: .*\"2026-03-03T00:00:00\"");

            // Waits up to about a minute for the stored stats date to reach yesterday.
            for (int i = 0; i < 600 && LastStatsDate() != DateTime.Today.AddDays(-1); ++i)
            {
                await Task.Delay(100);
            }
            Assert.Equal(DateTime.Today.AddDays(-1), LastStatsDate());
        }

        private DateTime? LastStatsDate()
        {
            // A scope is created for each read and disposed afterwards.
            using (var scope = fixture.Service.Factory.Services.CreateScope())
            {
                return scope.ServiceProvider.GetRequiredService<IActiveProvidersQuery>().GetLastStatsDate();
            }
        }

        /// <summary>
        /// url is relative to Practice's base address, so "auth" reaches the gateway's relayed
        /// sign-in path.
        /// </summary>
        private Task<HttpResponseMessage> SignIn(string otp, string url = "auth", string accessToken = "XXX:1:KEY1")
        {
            var form = new Dictionary<string, string> { ["grant_type"] = "password", ["username"] = "PDAWSON", ["password"] = "secret" };
            if (otp != null)
            {
                form["otp_code"] = otp;
            }
            var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form) };
            request.Headers.Add("access_token", accessToken);
            return fixture.Practice.SendAsync(request);
        }
    }
}
