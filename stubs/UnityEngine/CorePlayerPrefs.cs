// Stand-in for UnityEngine.PlayerPrefs: int/float/string keys kept in a plain file in EngineHost.DataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static Dictionary<string, (char kind, string value)> s_values;
        static string s_loadedFrom;

        static string FilePath => Path.Combine(EngineHost.DataPath ?? ".", FileName);

        internal static void Reload() { s_values = null; s_loadedFrom = null; }

        static Dictionary<string, (char kind, string value)> Values()
        {
            string path = FilePath;
            if (s_values != null && s_loadedFrom == path) return s_values;
            s_values = new Dictionary<string, (char, string)>();
            s_loadedFrom = path;
            if (File.Exists(path))
            {
                foreach (var line in File.ReadAllLines(path, Encoding.UTF8))
                {
                    var parts = line.Split('\t');
                    if (parts.Length != 3 || parts[0].Length != 1) continue;
                    s_values[Unescape(parts[1])] = (parts[0][0], Unescape(parts[2]));
                }
            }
            return s_values;
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        static void Write()
        {
            var sb = new StringBuilder();
            foreach (var kv in Values()) sb.Append(kv.Value.kind).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value.value)).Append('\n');
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
                string tmp = FilePath + ".tmp";
                File.WriteAllText(tmp, sb.ToString(), new UTF8Encoding(false));
                File.Move(tmp, FilePath, true);
            }
            catch (Exception e) { Console.Error.WriteLine("PlayerPrefs: cannot write " + FilePath + ": " + e.Message); }
        }

        /// <summary>
        /// Each Set, and DeleteAll, rewrites the whole file at once, while Unity keeps changes in
        /// memory until Save or application quit.
        /// </summary>
        static void Set(string key, char kind, string value) { if (key == null) return; Values()[key] = (kind, value); Write(); }

        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, 's', value ?? "");

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue)
            => key != null && Values().TryGetValue(key, out var v) && v.kind == 'i' && int.TryParse(v.value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int r) ? r : defaultValue;
        public static float GetFloat(string key, float defaultValue)
            => key != null && Values().TryGetValue(key, out var v) && v.kind == 'f' && float.TryParse(v.value, NumberStyles.Float, CultureInfo.InvariantCulture, out float r) ? r : defaultValue;
        public static string GetString(string key, string defaultValue)
            => key != null && Values().TryGetValue(key, out var v) && v.kind == 's' ? v.value : defaultValue;

        public static bool HasKey(string key) => key != null && Values().ContainsKey(key);
        public static void DeleteAll() { Values().Clear(); Write(); }
        public static void Save() => Write();
    }
}
