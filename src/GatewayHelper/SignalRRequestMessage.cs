using System.Collections.Generic;

namespace GatewayHelper
{
    /// <summary>
    /// An HTTP request that the gateway relays to a practice. The practice fills in Response and sends the
    /// message back; the gateway finds the waiting request by Id.
    /// </summary>
    public class SignalRRequestMessage
    {
        public string Id { get; set; }
        public string Url { get; set; }
        public string Query { get; set; }
        public string Method { get; set; }
        public Dictionary<string, string> Headers { get; set; }
        public byte[] Body { get; set; }
        public SignalRResponseMessage Response { get; set; }
    }
}
