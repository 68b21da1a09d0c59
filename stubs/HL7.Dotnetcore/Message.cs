// Stand-in for the HL7-dotnetcore package, which is not served here: an HL7 v2 message split into segments
// (one a line), fields and components by the delimiters that its MSH segment names.
using System;
using System.Collections.Generic;
using System.Linq;

namespace HL7.Dotnetcore
{
    public class Message
    {
        private readonly string text;
        private readonly List<Segment> segments = new List<Segment>();

        public Message()
        {
        }

        public Message(string text)
        {
            this.text = text;
        }

        public void ParseMessage()
        {
            var encoding = new HL7Encoding();
            if (text.StartsWith("MSH"))
            {
                encoding.FieldDelimiter = text[3];
                encoding.ComponentDelimiter = text[4];
            }
            foreach (var line in text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var values = line.Split(encoding.FieldDelimiter);
                var segment = new Segment(values[0], encoding);
                foreach (var value in values.Skip(1))
                {
                    segment.AddNewField(new Field(value, encoding));
                }
                AddNewSegment(segment);
            }
        }

        public void AddNewSegment(Segment segment)
        {
            segments.Add(segment);
        }

        public List<Segment> Segments(string name)
        {
            return segments.Where(s => s.Name == name).ToList();
        }
    }
}
