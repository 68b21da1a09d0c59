// Stand-in for the HL7-dotnetcore package (see Message.cs): the delimiters of a message.
namespace HL7.Dotnetcore
{
    public class HL7Encoding
    {
        public char FieldDelimiter { get; set; } = '|';

        public char ComponentDelimiter { get; set; } = '^';
    }
}
