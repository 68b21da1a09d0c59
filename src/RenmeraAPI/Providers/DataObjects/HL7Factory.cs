/*
 * Turns HL7 text into a parsed message whose segments can then be looked up.
 */
using HL7.Dotnetcore;

namespace RenmeraAPI.Providers.DataObjects
{
    public class HL7Factory : IHL7Factory
    {
        public Message CreateHL7Message(string text)
        {
            var message = new Message(text);
            // The message's segments can only be read after ParseMessage has run.
            message.ParseMessage();
            return message;
        }
    }
}
