// Stand-in for the DORRENO.Common.TextTools library, which is not available here: the INI reader
// that the settings classes call, reading real INI files.
using System;
using System.Collections.Generic;
using System.IO;

namespace DORRENO.Common.TextTools
{
    /// <summary>
    /// One INI entry: the section it stands in, its name and its value.
    /// </summary>
    public class Setting
    {
        public string Section { get; set; }
        public string Parameter { get; set; }
        public string Value { get; set; }
    }

    public static class IniManager
    {
        /// <summary>
        /// Reads every "name=value" line of an INI file with the section it stands in. Blank lines
        /// and lines starting with ';' or '#' are skipped.
        /// </summary>
        public static List<Setting> ReadAllSettings(string path)
        {
            var result = new List<Setting>();
            string section = string.Empty;
            foreach (var raw in File.ReadAllLines(Environment.ExpandEnvironmentVariables(path)))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                {
                    continue;
                }

                if (line[0] == '[' && line[line.Length - 1] == ']')
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }

                int split = line.IndexOf('=');
                if (split <= 0)
                {
                    continue;
                }

                result.Add(new Setting
                {
                    Section = section,
                    Parameter = line.Substring(0, split).Trim(),
                    Value = line.Substring(split + 1).Trim()
                });
            }

            return result;
        }
    }
}
