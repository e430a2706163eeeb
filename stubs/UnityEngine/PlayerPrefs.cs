// Stand-in for UnityEngine.PlayerPrefs (Unity cannot be had here): kept in a JSON file whose path the host may set.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> data;
        static string _path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-playerprefs.json");

        /// <summary>Not Unity API: the file the prefs live in.</summary>
        public static string path { get => _path; set { _path = value; data = null; } }

        static Dictionary<string, string> Data => data ??= File.Exists(_path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(_path)) ?? new Dictionary<string, string>() : new Dictionary<string, string>();
        static void Save() => File.WriteAllText(_path, JsonConvert.SerializeObject(Data));

        public static void SetString(string key, string value) { Data[key] = value; Save(); }
        public static string GetString(string key) => Data.TryGetValue(key, out var v) ? v : "";
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteAll() { Data.Clear(); Save(); }
    }
}
