// Stand-in for the Unity engine's static services: prefs kept in a file, Resources read from the output folder, log, input, screen, time, random.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();
        static string file;

        // The prefs of a run: read from the file that the last Save wrote, or none.
        internal static void Load(string _file)
        {
            file = _file;
            values = new Dictionary<string, object>();
            if (_file == null || !File.Exists(_file)) return;
            foreach (KeyValuePair<string, JsonElement> _pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(_file)))
                values[_pair.Key] = _pair.Value.ValueKind == JsonValueKind.Number ? _pair.Value.GetInt32() : _pair.Value.GetString();
        }

        // As in the engine, the prefs may be used from the main thread only.
        static void OnMainThread(string _method)
        {
            if (Thread.CurrentThread != Host.mainThread) throw new InvalidOperationException(_method + " can only be called from the main thread.");
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            OnMainThread("GetInt");
            return values.TryGetValue(key, out object _value) && _value is int _int ? _int : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            OnMainThread("GetString");
            return values.TryGetValue(key, out object _value) && _value is string _text ? _text : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            OnMainThread("SetInt");
            values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            OnMainThread("SetString");
            values[key] = value;
        }

        public static void Save()
        {
            OnMainThread("Save");
            if (file != null) File.WriteAllText(file, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }

    public static class Resources
    {
        /// <summary>
        /// Every file found comes back as a TextAsset of its text, so Load&lt;T&gt; for any other
        /// asset type gives null. Unity returns the asset as its own type.
        /// </summary>
        public static Object Load(string path)
        {
            string _folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string _file = Directory.Exists(_folder) ? Directory.GetFiles(_folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            return _file == null ? null : new TextAsset(File.ReadAllText(_file)) { name = Path.GetFileName(path) };
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class Application
    {
        /// <summary>
        /// Only stored: game time still advances 1/60 s per frame whatever it is set to.
        /// </summary>
        public static int targetFrameRate { get; set; }
        public static void Quit() => Host.quitRequested = true;
        public static void OpenURL(string url) => Host.Report("open " + url);
    }

    public static class Random
    {
        internal static System.Random generator = new System.Random();
        public static int Range(int min, int max) => generator.Next(min, max);
        /// <summary>
        /// Never returns max here, since NextDouble stays below 1. Unity's float Range can return
        /// max itself.
        /// </summary>
        public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float deltaTime => Host.frameTime;
        /// <summary>
        /// Fixed at 0.02 s, Unity's default, and read-only here. Unity lets it be set.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; }
        public static bool GetKeyDown(KeyCode key) => Host.keysDown.Contains(key);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }
}
