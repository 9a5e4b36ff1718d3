using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TWAINClient.Source
{
    /// <summary>
    /// Reads and writes keys of an INI file, in managed code over the file's text.
    /// </summary>
    public class IniFile
    {
        public const string IniTWAINClientSection = "TWAINClient";
        private readonly string path;

        public IniFile(string path)
        {
            this.path = path;
        }

        /// <summary>The key's value, or an empty string when the file, section or key is missing.</summary>
        public string Read(string key, string section)
        {
            var lines = ReadLines();
            int index = FindKey(lines, key, section);
            return index < 0 ? "" : lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
        }

        /// <summary>Sets the key in place, or adds it at the end of its section, adding the section when missing.</summary>
        public void Write(string key, string value, string section)
        {
            var lines = ReadLines();
            int index = FindKey(lines, key, section);
            if (index < 0)
            {
                int start = lines.FindIndex(line => string.Equals(SectionName(line), section, StringComparison.OrdinalIgnoreCase));
                if (start < 0)
                    lines.Add("[" + section + "]");
                int next = start < 0 ? -1 : lines.FindIndex(start + 1, line => SectionName(line) != null);
                index = next < 0 ? lines.Count : next;
                lines.Insert(index, "");
            }
            lines[index] = key + "=" + value;
            File.WriteAllLines(path, lines);
        }

        private List<string> ReadLines()
        {
            return File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
        }

        private static string SectionName(string line)
        {
            line = line.Trim();
            return line.StartsWith("[") && line.EndsWith("]") ? line.Substring(1, line.Length - 2).Trim() : null;
        }

        private static int FindKey(List<string> lines, string key, string section)
        {
            string current = null;
            for (int i = 0; i < lines.Count; i++)
            {
                int equals = lines[i].IndexOf('=');
                string name = SectionName(lines[i]);
                if (name != null)
                    current = name;
                else if (equals > 0 && section.Equals(current, StringComparison.OrdinalIgnoreCase)
                         && lines[i].Substring(0, equals).Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }
    }
}
