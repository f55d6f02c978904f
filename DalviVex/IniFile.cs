using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace INI
{
    /// <summary>
    /// A plain INI file: "[section]" lines, each followed by its "key=value" lines. The file is
    /// read again at every call and rewritten at every write, as the Windows profile API does.
    /// Keys and sections are matched ignoring case.
    /// </summary>
    public class IniFile
    {
        private string path;

        public IniFile(string INIPath)
        {
            path = INIPath;
        }

        public void deleteFile()
        {
            if (File.Exists(path))
                File.Delete(path);
        }

        /// <summary>
        /// Creates the file and the section when missing and replaces a key that is already in
        /// the section. A null value removes the key and writes nothing.
        /// </summary>
        public void IniWriteValue(string Section, string Key, string Value)
        {
            List<string> lines = File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
            int start = lines.FindIndex(l => l.Trim().Equals("[" + Section + "]", StringComparison.OrdinalIgnoreCase));
            if (start < 0)
            {
                if (Value == null)
                    return;
                lines.Add("[" + Section + "]");
                start = lines.Count - 1;
            }
            int end = start + 1;
            while (end < lines.Count && !lines[end].TrimStart().StartsWith("["))
                end++;
            int at = lines.FindIndex(start + 1, end - start - 1, l => Key.Equals(KeyOf(l), StringComparison.OrdinalIgnoreCase));
            if (at >= 0)
                lines.RemoveAt(at);
            if (Value != null)
                lines.Insert(at >= 0 ? at : end, Key + "=" + Value);
            File.WriteAllLines(path, lines);
        }

        /// <summary>
        /// The value of the first line that holds the key, whatever section it stands in, trimmed.
        /// </summary>
        public string IniReadWithoutSections(string Key, string Default = "")
        {
            return Values(Key).DefaultIfEmpty(Default).First();
        }

        /// <summary>
        /// Every value of a key that repeats, in file order, empty values included.
        /// </summary>
        public string[] IniReadWithoutSectionsMultiple(string Key)
        {
            return Values(Key).ToArray();
        }

        /// <summary>
        /// A line is split at its first '=' only, so the padding of a Base64 value stays.
        /// </summary>
        public string IniReadBase64(string Key)
        {
            return IniReadWithoutSections(Key);
        }

        private IEnumerable<string> Values(string Key)
        {
            if (!File.Exists(path))
                return Enumerable.Empty<string>();
            return File.ReadAllLines(path).Where(l => Key.Equals(KeyOf(l), StringComparison.OrdinalIgnoreCase)).Select(l => l.Substring(l.IndexOf('=') + 1).Trim());
        }

        private static string KeyOf(string line)
        {
            int eq = line.IndexOf('=');
            return eq < 0 || line.TrimStart().StartsWith("[") || line.TrimStart().StartsWith(";") ? null : line.Substring(0, eq).Trim();
        }
    }
}
