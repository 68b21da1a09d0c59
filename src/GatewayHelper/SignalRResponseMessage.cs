using System.Collections.Generic;

namespace GatewayHelper
{
    /// <summary>The practice's answer to a relayed request: status code, body text and headers.</summary>
    public class SignalRResponseMessage
    {
        public int Code { get; set; }
        public string Data { get; set; }
        public Dictionary<string, string> Headers { get; set; } = new Dictionary<string, string>();
    }
}
