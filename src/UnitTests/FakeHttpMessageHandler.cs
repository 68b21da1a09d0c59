/*
 * Fake HTTP handler that answers every request with the one response object given to the
 * constructor, so HttpClient code can be tested without a network.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnitTests
{
    internal class FakeHttpMessageHandler : HttpMessageHandler
    {
        private readonly HttpResponseMessage message;

        public FakeHttpMessageHandler(HttpResponseMessage message)
        {
            this.message = message ?? throw new ArgumentNullException(nameof(message));
        }

        /// <summary>
        /// Virtual, so a derived fake can vary the reply per request.
        /// </summary>
        public virtual HttpResponseMessage Send(HttpRequestMessage request)
        {
            return message;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            return Task.FromResult(Send(request));
        }
    }
}
