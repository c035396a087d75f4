// Stands in for SecPlayerPrefs (encrypted PlayerPrefs): values in memory, read lazily from a JSON file in
// Application.persistentDataPath and written there by Save. No encryption.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace SecPlayerPrefs
{
    public static class SecurePlayerPrefs
    {
        private const string kFileName = "SecurePlayerPrefs.json";

        private static Dictionary<string, object> _values;

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            return Values.TryGetValue(key, out object value) && value is int number ? number : 0;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static bool GetBool(string key)
        {
            return GetInt(key) != 0;
        }

        public static void SetBool(string key, bool value)
        {
            Values[key] = value ? 1 : 0;
        }

        public static string GetString(string key)
        {
            return Values.TryGetValue(key, out object value) && value is string text ? text : string.Empty;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, kFileName); }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        var stored = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath));
                        foreach (KeyValuePair<string, JsonElement> pair in stored)
                        {
                            _values[pair.Key] = pair.Value.ValueKind == JsonValueKind.Number
                                ? pair.Value.GetInt32() : (object)pair.Value.GetString();
                        }
                    }
                }
                return _values;
            }
        }

        [RuntimeInitializeOnLoadMethod]
        private static void Forget()
        {
            _values = null;
        }
    }
}
