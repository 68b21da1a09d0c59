/*
 * Each Read scans the whole file line by line and returns the trimmed value of the first matching
 * key in a matching section. It returns an empty string when there is none, and lines before any
 * header belong to no section.
 */
using System;
using System.IO;

namespace RenmeraAPI.Configuration
{
    /// <summary>
    /// Reads an INI file as Windows does: <c>[section]</c> headers and <c>key=value</c> lines, names in any case.
    /// </summary>
    public class IniFile : IIniFile
    {
        private readonly string path;

        public IniFile(string path)
        {
            // Backslashes become the platform separator, so a Windows-style path also opens on
            // other systems.
            this.path = path.Replace('\\', Path.DirectorySeparatorChar);
        }

        public string Read(string key, string section)
        {
            string current = null;
            foreach (string raw in File.ReadLines(path))
            {
                string line = raw.Trim();
                // A line that starts with = has no key and is skipped; a value may contain =
                // itself, since only the first one splits the line.
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                }
                else if (equals > 0 && string.Equals(current, section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(equals + 1).Trim();
                }
            }

            return "";
        }
    }
}
