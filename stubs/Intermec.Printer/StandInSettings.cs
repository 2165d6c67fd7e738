// Stands in for the Intermec printer SDK (a device): the stand-in printer's own settings (media size, print-head
// resolution, display size, where printed labels go), kept in one small text file of "key = value" lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Intermec.Printer
{
    /// <summary>
    /// Each Get reads the whole settings file again, so edits take effect at once; a value in the
    /// file wins over Defaults, and a key in neither gives null, which makes GetInt throw. Read
    /// skips blank lines, lines starting with '#' and lines with no key before '='. When a key
    /// appears twice, Get uses the later line but Set rewrites only the first.
    /// </summary>
    internal static class StandInSettings
    {
        /// <summary>Names the settings file; without it the file is DefaultPath.</summary>
        public const string PathVariable = "INTERMEC_PRINTER_SETTINGS";
        public const string DefaultPath = "/home/user/.intermec-printer.ini";

        public const string LabelFolder = "Label Folder";
        public const string PrintheadResolution = "Printhead Resolution";
        public const string MediaWidth = "Printing,Media,Print Area,Media Width";
        public const string MediaLength = "Printing,Media,Print Area,Media Length";
        public const string DisplayWidth = "Display Width";
        public const string DisplayHeight = "Display Height";

        private static readonly Dictionary<string, string> Defaults = new Dictionary<string, string>
        {
            { LabelFolder, "/home/user/printed-labels" },
            { PrintheadResolution, "203" },
            { MediaWidth, "832" },
            { MediaLength, "800" },
            { DisplayWidth, "320" },
            { DisplayHeight, "240" },
            { "System Settings,Manage Services,Time Server", "Disable" },
        };

        private static readonly object Sync = new object();

        public static string FilePath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable(PathVariable);
                return string.IsNullOrEmpty(path) ? DefaultPath : path;
            }
        }

        /// <summary>The value in the file, else the default, else null.</summary>
        public static string Get(string key)
        {
            lock (Sync)
            {
                string value;
                if (Read().TryGetValue(key, out value) || Defaults.TryGetValue(key, out value))
                    return value;
                return null;
            }
        }

        public static int GetInt(string key)
        {
            return int.Parse(Get(key));
        }

        public static void Set(string key, string value)
        {
            lock (Sync)
            {
                var path = FilePath;
                var lines = File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
                var index = lines.FindIndex(l => KeyOf(l) == key);
                var line = key + " = " + value;
                if (index >= 0)
                    lines[index] = line;
                else
                    lines.Add(line);
                var dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir))
                    Directory.CreateDirectory(dir);
                File.WriteAllLines(path, lines);
            }
        }

        private static Dictionary<string, string> Read()
        {
            var result = new Dictionary<string, string>();
            var path = FilePath;
            if (!File.Exists(path))
                return result;
            foreach (var line in File.ReadAllLines(path))
            {
                var key = KeyOf(line);
                if (key != null)
                    result[key] = line.Substring(line.IndexOf('=') + 1).Trim();
            }
            return result;
        }

        private static string KeyOf(string line)
        {
            var text = line.Trim();
            var eq = text.IndexOf('=');
            if (text.Length == 0 || text[0] == '#' || eq <= 0)
                return null;
            return text.Substring(0, eq).Trim();
        }
    }
}
