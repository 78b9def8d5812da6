using System;
using System.Collections.Generic;
using System.IO;

namespace PubOperate
{
    /// <summary>
    /// Reads and writes "key=value" lines under "[section]" headers of an INI text file, in managed
    /// code. Sections and keys match case-insensitively, as in the Windows profile API.
    /// </summary>
    public class IniFile
    {
        private readonly string path;

        public IniFile(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Returns the key's value in the section, or "" when the file, section or key is absent.
        /// </summary>
        public string ReadContentValue(string section, string key)
        {
            if (!File.Exists(path)) return "";
            string[] lines = File.ReadAllLines(path);
            int end;
            int at = Find(lines, section, key, out end);
            return at < 0 ? "" : lines[at].Substring(lines[at].IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// Replaces the key's line in its section, or adds the key at the end of the section, or
        /// adds the section with the key at the end of the file.
        /// </summary>
        public void WriteContentValue(string section, string key, string value)
        {
            var lines = new List<string>(File.Exists(path) ? File.ReadAllLines(path) : new string[0]);
            string entry = key + "=" + value;
            int end;
            int at = Find(lines, section, key, out end);
            if (at >= 0)
            {
                lines[at] = entry;
            }
            else if (end >= 0)
            {
                lines.Insert(end, entry);
            }
            else
            {
                lines.Add("[" + section + "]");
                lines.Add(entry);
            }
            File.WriteAllLines(path, lines);
        }

        // The index of the key's line inside the section, or -1; end is the index just after the
        // section's last non-blank line, or -1 when there is no such section.
        private static int Find(IList<string> lines, string section, string key, out int end)
        {
            int at = -1;
            end = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("["))
                {
                    inSection = SameName(line.Trim('[', ']'), section);
                }
                else if (!inSection || line.Length == 0)
                {
                    continue;
                }
                else if (at < 0 && line.IndexOf('=') > 0 && SameName(line.Substring(0, line.IndexOf('=')), key))
                {
                    at = i;
                }
                if (inSection) end = i + 1;
            }
            return at;
        }

        private static bool SameName(string a, string b)
        {
            return string.Equals(a.Trim(), b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
