// Stand-in for the HL7-dotnetcore package (see Message.cs): a segment, its fields numbered from 1.
using System.Collections.Generic;

namespace HL7.Dotnetcore
{
    public class Segment
    {
        private readonly List<Field> fields = new List<Field>();

        public Segment(string name, HL7Encoding encoding)
        {
            Name = name;
        }

        public string Name { get; }

        public void AddNewField(Field field)
        {
            fields.Add(field);
        }

        public Field Fields(int position)
        {
            return fields[position - 1];
        }
    }
}
