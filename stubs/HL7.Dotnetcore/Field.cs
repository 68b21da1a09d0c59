// Stand-in for the HL7-dotnetcore package (see Message.cs): a field, its components numbered from 1.
namespace HL7.Dotnetcore
{
    public class Field
    {
        private readonly HL7Encoding encoding;

        public Field(string value, HL7Encoding encoding)
        {
            Value = value;
            this.encoding = encoding;
        }

        public string Value { get; }

        public Component Components(int position)
        {
            return new Component(Value.Split(encoding.ComponentDelimiter)[position - 1]);
        }
    }

    public class Component
    {
        public Component(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
