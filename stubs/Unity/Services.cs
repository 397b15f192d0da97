// A plain stand-in for the Unity engine's time, input, logging, saved settings and attributes,
// written from what the game's scripts call. It is not Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime;
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1;
        /// <summary>Scaled seconds since the world was cleared.</summary>
        public static float time;
        public static int frameCount;
    }

    public enum KeyCode
    {
        R,
        Space
    }

    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        /// <summary>
        /// An axis that was never set reads 0 here, unlike Unity, which throws for an axis its
        /// input settings do not define.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>
        /// This only raises quitting and returns, unlike Unity, which also ends the player outside
        /// the editor.
        /// </summary>
        public static void Quit()
        {
            quitting?.Invoke();
        }
    }

    /// <summary>
    /// Kept in one JSON file, written on every change, so a later run sees what an earlier one saved.
    /// </summary>
    public static class PlayerPrefs
    {
        public static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-stand-in", "PlayerPrefs.json");
        private static Dictionary<string, string> values;
        private static string loadedFrom;

        public static int GetInt(string key, int defaultValue = 0) => int.TryParse(GetString(key, null), out int value) ? value : defaultValue;
        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        public static string GetString(string key, string defaultValue = "")
        {
            return Values().TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values()[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Values().Clear();
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(Values()));
        }

        private static Dictionary<string, string> Values()
        {
            if (loadedFrom != path)
            {
                loadedFrom = path;
                values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
            }
            return values;
        }
    }

    /// <summary>Public fields to and from JSON, handed on to System.Text.Json.</summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are dropped, unlike Unity, whose RangeAttribute keeps them in its min and max
        /// fields.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    public class MinAttribute : Attribute
    {
        public MinAttribute(float min)
        {
        }
    }

    public class HideInInspector : Attribute
    {
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
        public int order;
    }
}
