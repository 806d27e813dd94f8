// Stand-in for the Unity engine: Time, Debug, Application, Screen, SystemInfo, Resources,
// PlayerPrefs, Input and the inspector attributes (not the real engine).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, unscaledD;
        static float scale = 1f;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get { return (float)timeD; } }
        public static float unscaledTime { get { return (float)unscaledD; } }
        public static int frameCount { get; private set; }
        public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * scale;
            timeD += deltaTime;
            unscaledD += step;
        }

        internal static void Reset()
        {
            timeD = unscaledD = 0;
            scale = 1f;
            deltaTime = unscaledDeltaTime = 0f;
            frameCount = 0;
        }
    }

    // Log goes to standard output; warnings, errors and exceptions to standard error (errors and
    // exceptions are also kept in Engine.Errors).
    public static class Debug
    {
        /// <summary>
        /// Always false in this stub, unlike Unity, where it is true in the Editor and in
        /// development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message)
        {
            Console.Out.WriteLine(message == null ? "Null" : message.ToString());
            Console.Out.Flush();
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Engine.Errors.Add(message == null ? "Null" : message.ToString());
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Engine.Errors.Add(exception.GetType().Name + ": " + exception.Message);
            Console.Error.WriteLine(exception);
        }
    }

    public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Spanish = 34, Unknown = 42 }

    public static class Application
    {
        static string madeDir;

        // Stand-in only: set by Quit() and Engine.Shutdown(); the host reads it to stop.
        public static bool isQuitting;

        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// A fixed string in this stub; Unity returns the application identifier set in the player
        /// settings.
        /// </summary>
        public static string identifier { get { return "com.example.towergame"; } }

        public static SystemLanguage systemLanguage
        {
            // Only Korean or English here, taken from the current UI culture; Unity reports the
            // device language from its full list of languages.
            get { return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ko" ? SystemLanguage.Korean : SystemLanguage.English; }
        }

        // GAME_DATA_DIR when set, else ~/.towergame; created when missing.
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".towergame");
                if (dir != madeDir) Directory.CreateDirectory(madeDir = dir);
                return dir;
            }
        }

        public static void Quit() { isQuitting = true; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed, writable values in this stub; in Unity these are read-only and give the size and
        /// dpi of the actual screen.
        /// </summary>
        public static int width = 1080, height = 1920;
        public static float dpi = 420f;
    }

    public static class SystemInfo
    {
        // A stable id: a hash of the machine and user names.
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    public static class Resources
    {
        // Resources/<path>.json beside the program, as a TextAsset; null when missing.
        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } : null;
        }
    }

    // Kept in prefs.json under Application.persistentDataPath, written on every change and read
    // again whenever that folder changes.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();
        static string loadedFrom;

        static string PrefsFile { get { return Path.Combine(Application.persistentDataPath, "prefs.json"); } }

        internal static void Forget() { loadedFrom = null; }

        static Dictionary<string, object> Values
        {
            get
            {
                string file = PrefsFile;
                if (file == loadedFrom) return values;
                loadedFrom = file;
                values = new Dictionary<string, object>();
                if (!File.Exists(file)) return values;
                try
                {
                    // Each value is stored as a type letter ('i' or 's'), ':' and the invariant text.
                    foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)))
                    {
                        string v = pair.Value.Substring(2);
                        values[pair.Key] = pair.Value[0] == 'i' ? int.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning("PlayerPrefs: " + file + " unreadable, starting empty: " + e.Message);
                }
                return values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        static T Get<T>(string key, T defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

        public static void Save()
        {
            var stored = new Dictionary<string, string>();
            foreach (var pair in Values)
            {
                stored[pair.Key] = (pair.Value is int ? "i:" : "s:") + Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
            }
            string file = PrefsFile;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonSerializer.Serialize(stored));
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl, Mouse0 = 323, Mouse1, Mouse2
    }

    // The host sets the input for the coming frames through the stand-in-only setters.
    public static class Input
    {
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static bool buttonWanted, button, buttonBefore;

        public static Vector3 mousePosition { get; private set; }

        // Stand-in only: GetKeyDown and GetKey are true for the next frame only.
        public static void PressKey(KeyCode key) { pressed.Add(key); }

        // Stand-in only: GetKey is true from the next frame while held.
        public static void HoldKey(KeyCode key, bool hold)
        {
            if (hold) held.Add(key);
            else held.Remove(key);
        }

        // Stand-in only: mouse button 0 from the next frame; Down/Up come from the change.
        public static void SetMouseButton(bool held) { buttonWanted = held; }
        public static void SetMousePosition(Vector3 position) { mousePosition = position; }

        public static bool GetKey(KeyCode key) { return down.Contains(key) || held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        /// <summary>
        /// Only mouse button 0 is tracked in this stub, so buttons 1 and 2 are always false; Unity
        /// also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && Input.button; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && Input.button && !buttonBefore; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !Input.button && buttonBefore; }

        internal static void NextFrame()
        {
            down = pressed;
            pressed = new HashSet<KeyCode>();
            buttonBefore = button;
            button = buttonWanted;
        }

        internal static void Reset()
        {
            pressed.Clear();
            down.Clear();
            held.Clear();
            buttonWanted = button = buttonBefore = false;
            mousePosition = Vector3.zero;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute { }

    // AddComponent of a class with it adds the required components first when missing.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type m_Type0;

        /// <summary>
        /// Only the one-type constructor exists in this stub; Unity also accepts two or three
        /// required types.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
