// Stand-in of the Unity engine (UnityEngine): PlayerPrefs, kept in the file playerprefs.txt of a folder so that a save outlives the run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    // File format: one key a line, "key<TAB>type<TAB>value", type i (int), f (float) or s (string);
    // backslash, tab, carriage return and newline are escaped as \\ \t \r \n in keys and values.
    public static class PlayerPrefs
    {
        struct Entry { public char type; public string value; }

        static readonly object gate = new object();
        static Dictionary<string, Entry> entries;
        static string folder;

        // Default: the environment variable LIFTOFF_PREFS_DIR, else <LocalApplicationData>/LiftOff. Setting it reloads from the new folder.
        public static string Folder
        {
            get
            {
                lock (gate)
                {
                    if (folder == null)
                    {
                        string env = Environment.GetEnvironmentVariable("LIFTOFF_PREFS_DIR");
                        folder = !string.IsNullOrEmpty(env) ? env
                            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LiftOff");
                    }
                    return folder;
                }
            }
            set { lock (gate) { folder = value; entries = null; } }
        }

        static string FilePath { get { return Path.Combine(Folder, "playerprefs.txt"); } }

        static Dictionary<string, Entry> Entries
        {
            get
            {
                if (entries != null) return entries;
                entries = new Dictionary<string, Entry>();
                string path = FilePath;
                if (!File.Exists(path)) return entries;
                foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                {
                    string[] parts = line.Split('\t');
                    if (parts.Length != 3 || parts[1].Length != 1) continue;
                    entries[Unescape(parts[0])] = new Entry { type = parts[1][0], value = Unescape(parts[2]) };
                }
                return entries;
            }
        }

        static void Put(string key, char type, string value)
        {
            // Each Set rewrites the whole file at once, so a change reaches disk even without
            // Save; Unity's PlayerPrefs keeps changes in memory and writes them to disk on Save or
            // when the application quits.
            lock (gate) { Entries[key] = new Entry { type = type, value = value }; Write(); }
        }

        static bool TryGet(string key, char type, out string value)
        {
            lock (gate)
            {
                Entry e;
                bool found = key != null && Entries.TryGetValue(key, out e) && e.type == type;
                value = found ? Entries[key].value : null;
                return found;
            }
        }

        public static void SetInt(string key, int value) { Put(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Put(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Put(key, 's', value ?? ""); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            string v; int r;
            return TryGet(key, 'i', out v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out r) ? r : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            string v; float r;
            return TryGet(key, 'f', out v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out r) ? r : defaultValue;
        }

        public static string GetString(string key)
        {
            string v;
            return TryGet(key, 's', out v) ? v : "";
        }

        public static bool HasKey(string key) { lock (gate) return key != null && Entries.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            lock (gate) { if (key != null && Entries.Remove(key)) Write(); }
        }

        public static void Save() { lock (gate) Write(); }

        // Written whole to a temporary file, then moved over the old one.
        static void Write()
        {
            var sb = new StringBuilder();
            foreach (var kv in Entries) sb.Append(Escape(kv.Key)).Append('\t').Append(kv.Value.type).Append('\t').Append(Escape(kv.Value.value)).Append('\n');
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string tmp = path + ".tmp";
            File.WriteAllText(tmp, sb.ToString(), new UTF8Encoding(false));
            File.Move(tmp, path, true);
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        static string Unescape(string s)
        {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c != '\\' || i + 1 == s.Length) { sb.Append(c); continue; }
                char n = s[++i];
                sb.Append(n == 't' ? '\t' : n == 'r' ? '\r' : n == 'n' ? '\n' : n);
            }
            return sb.ToString();
        }
    }
}
