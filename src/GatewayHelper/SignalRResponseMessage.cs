using System.Collections.Generic;

namespace GatewayHelper
{
    /// <summary>
    /// The practice's answer to a relayed request: status code, body text and headers. A body that is not text is
    /// sent in base64, with the header CBase64Header set to "base64".
    /// </summary>
    public class SignalRResponseMessage
    {
        public const string CBase64Header = "Content-Transfer-Encoding";

        public int Code { get; set; }
        public string Data { get; set; }
        public Dictionary<string, string> Headers { get; set; } = new Dictionary<string, string>();
    }
}
