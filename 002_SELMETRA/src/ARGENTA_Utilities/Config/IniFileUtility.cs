using System;
using System.IO;

namespace ARGENTA_Utilities.Config
{
    /// <summary>
    /// Reads "key=value" entries under "[section]" from an .ini file in the program's folder.
    /// </summary>
    public static class IniFileUtility
    {
        /// <summary>
        /// Returns "" when the file, the section or the key is missing.
        /// </summary>
        public static string ReadStringData(string section, string key, string fileName)
        {
            try
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
                if (!File.Exists(path))
                    return "";
                string current = "";
                foreach (string rawLine in File.ReadAllLines(path))
                {
                    string line = rawLine.Trim();
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        current = line.Substring(1, line.Length - 2).Trim();
                        continue;
                    }
                    int equals = line.IndexOf('=');
                    if (equals > 0 && string.Equals(current, section, StringComparison.OrdinalIgnoreCase)
                        && string.Equals(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        return line.Substring(equals + 1).Trim();
                    }
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// Returns 0 when the entry is missing or not a number.
        /// </summary>
        public static int ReadintData(string section, string key, string fileName)
        {
            int value;
            return int.TryParse(ReadStringData(section, key, fileName), out value) ? value : 0;
        }
    }
}
