// Stand-in for Unity's runtime services: Application, Time, Input, PlayerPrefs, Resources,
// SceneManager, Debug, QualitySettings, SystemInfo and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, OSXPlayer, Android, IPhonePlayer }
    public enum SystemLanguage { English, Russian, German, French, Spanish, Unknown }
    public enum KeyCode { None, F, T, Space, Escape, Return }

    public static class Application
    {
        public static string loadedLevelName = "";
        /// <summary>
        /// Always "1.0" in this stub, where Unity returns the version set in the player settings.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static string dataPath { get { return Path.GetFullPath("Assets"); } }
        public static RuntimePlatform platform
        {
            get
            {
                if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
                return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }
        public static SystemLanguage systemLanguage
        {
            get
            {
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "ru": return SystemLanguage.Russian;
                    case "de": return SystemLanguage.German;
                    case "fr": return SystemLanguage.French;
                    case "es": return SystemLanguage.Spanish;
                    // Any other UI language gives English here, where Unity reports the actual
                    // language or Unknown.
                    default: return SystemLanguage.English;
                }
            }
        }
        public static void LoadLevel(string name) { Engine.LoadScene(name, true); }
        /// <summary>
        /// Only sets Engine.quit in this stub, where Unity closes the player.
        /// </summary>
        public static void Quit() { Engine.quit = true; }
        /// <summary>
        /// Only logs the URL in this stub, where Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Open URL (the browser is a host): " + url); }
    }

    public static class Time
    {
        public static float time { get { return (float)Engine.time; } }
        public static float deltaTime;
        public static int frameCount;
        public static int renderedFrameCount { get { return frameCount; } }
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return Engine.keys_now.Contains(key); }
    }

    public static class PlayerPrefs
    {
        private static string file = Path.GetFullPath("PlayerPrefs.json");
        private static Dictionary<string, string> values = Read();

        private static Dictionary<string, string> Read()
        {
            return File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
        }
        private static void Set(string key, string value)
        {
            values[key] = value;
            // Each set rewrites the JSON file at once, where Unity keeps changes in memory until
            // PlayerPrefs.Save or quitting.
            File.WriteAllText(file, JsonSerializer.Serialize(values));
        }
        private static string Get(string key, char type)
        {
            string v;
            return values.TryGetValue(key, out v) && v[0] == type ? v.Substring(1) : null;
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void SetInt(string key, int value) { Set(key, "i" + value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "f" + value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s" + value); }
        public static int GetInt(string key, int defaultValue = 0)
        {
            string v = Get(key, 'i');
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }
        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string v = Get(key, 'f');
            return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
        }
        public static string GetString(string key, string defaultValue = "") { return Get(key, 's') ?? defaultValue; }
        public static void DeleteAll()
        {
            values.Clear();
            File.Delete(file);
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            GameObject prefab;
            if (Engine.prefabs.TryGetValue(path, out prefab)) return prefab;
            string folder = Path.Combine("Assets", "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(folder)) return null;
            string file = Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault();
            return file == null ? null : new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
        }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
    }

    public static class QualitySettings
    {
        private static int level = 3;
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index) { level = index; }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                var hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(id));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    /// <summary>
    /// The header and range arguments are dropped in this stub, where Unity's attributes keep them
    /// as fields for the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type[] types;
        public RequireComponent(Type type) { types = new[] { type }; }
        public RequireComponent(Type type, Type type2) { types = new[] { type, type2 }; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string name) { Engine.LoadScene(name, true); }
    }
}
