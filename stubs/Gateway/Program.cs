// Stand-in for the Renmera cloud gateway (the maker's cloud server, which cannot be had here): the hub at /hub,
// the relay route /practices/{practiceId}/{path} and the active-provider report route.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using GatewayHelper;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Gateway
{
    public class Program
    {
        private static readonly HashSet<string> HopHeaders = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "Connection", "Keep-Alive", "Transfer-Encoding", "Upgrade", "Trailer", "Content-Length"
        };

        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Services.AddSignalR(options => options.MaximumReceiveMessageSize = null);
            var app = builder.Build();
            app.MapHub<GatewayHub>("/hub");
            app.Map("/practices/{practiceId}/{**path}", Relay);
            app.MapPost("/api/v1/activeproviders", async (HttpRequest request, ILogger<GatewayHub> logger) =>
            {
                logger.LogInformation("Active-provider report: {Report}", await new StreamReader(request.Body).ReadToEndAsync());
                return Results.Ok();
            });
            app.Run();
        }

        /// <summary>
        /// Sends the request to the practice's connection and writes back its answer, decoded where it came in base64
        /// (404 if none is connected, 504 if none comes in 100 s).
        /// </summary>
        private static async Task Relay(HttpContext context, string practiceId, string path, IHubContext<GatewayHub> hub)
        {
            if (!GatewayHub.Practices.TryGetValue(practiceId, out var connectionId))
            {
                context.Response.StatusCode = StatusCodes.Status404NotFound;
                return;
            }
            var body = new MemoryStream();
            await context.Request.Body.CopyToAsync(body);
            var message = new SignalRRequestMessage
            {
                Id = Guid.NewGuid().ToString(),
                Url = "/" + path,
                Query = context.Request.QueryString.Value,
                Method = context.Request.Method,
                Headers = context.Request.Headers.ToDictionary(h => h.Key, h => h.Value.ToString()),
                Body = body.Length > 0 ? body.ToArray() : null
            };
            var waiting = new TaskCompletionSource<SignalRResponseMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
            GatewayHub.Waiting[message.Id] = waiting;
            SignalRResponseMessage response;
            try
            {
                await hub.Clients.Client(connectionId).SendAsync("ProcessMessage", message);
                response = await waiting.Task.WaitAsync(TimeSpan.FromSeconds(100));
            }
            catch (TimeoutException)
            {
                context.Response.StatusCode = StatusCodes.Status504GatewayTimeout;
                return;
            }
            finally
            {
                GatewayHub.Waiting.TryRemove(message.Id, out _);
            }
            context.Response.StatusCode = response.Code;
            bool base64 = response.Headers.Remove(SignalRResponseMessage.CBase64Header, out string encoding) && encoding == "base64";
            foreach (var header in response.Headers.Where(h => !HopHeaders.Contains(h.Key)))
            {
                context.Response.Headers[header.Key] = header.Value;
            }
            await context.Response.Body.WriteAsync(base64 ? Convert.FromBase64String(response.Data) : Encoding.UTF8.GetBytes(response.Data ?? ""));
        }
    }
}
