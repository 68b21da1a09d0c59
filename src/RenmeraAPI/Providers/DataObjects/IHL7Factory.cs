/*
 * Makes a parsed HL7 message from its text.
 */
using HL7.Dotnetcore;

namespace RenmeraAPI.Providers.DataObjects
{
    public interface IHL7Factory
    {
        Message CreateHL7Message(string text);
    }
}
