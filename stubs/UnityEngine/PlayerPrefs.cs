// Stand-in for the game engine (UnityEngine): PlayerPrefs, kept as plain JSON in the file
// PlayerPrefs.json of HostSettings.PlayerPrefsFolder. The file is read when the prefs are first
// used and again whenever that folder setting has changed (a host pointing it to a new folder
// starts from that folder's file, or empty); Save writes it.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";
        private static Dictionary<string, object> _values;
        private static string _folder;

        // ints are kept as long and floats as double, the types that JSON numbers read back as
        private static Dictionary<string, object> Values
        {
            get
            {
                string folder = HostSettings.PlayerPrefsFolder;
                if (_values == null || folder != _folder)
                {
                    _folder = folder;
                    string path = Path.Combine(folder, FileName);
                    _values = File.Exists(path)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path))
                        : new Dictionary<string, object>();
                }
                return _values;
            }
        }

        /// <summary>0 also when the key holds another type, as in the engine.</summary>
        public static int GetInt(string key)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is long l ? (int)l : 0;
        }

        public static void SetInt(string key, int value) { Values[key] = (long)value; }

        public static float GetFloat(string key)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is double d ? (float)d : 0f;
        }

        public static void SetFloat(string key, float value) { Values[key] = (double)value; }

        public static void Save()
        {
            Dictionary<string, object> values = Values;
            Directory.CreateDirectory(_folder);
            File.WriteAllText(Path.Combine(_folder, FileName), JsonConvert.SerializeObject(values, Formatting.Indented));
        }
    }
}
