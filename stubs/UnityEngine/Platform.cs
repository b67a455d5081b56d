// Stand-in for the Unity engine's platform services: Application, SystemInfo, Screen, Input,
// PlayerPrefs (a file in the data folder), Debug (Player.log in the data folder) and Resources
// (files under Resources/ beside the binaries, and assets that the host registers).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        IPhonePlayer = 8,
        Android = 11
    }

    public enum SystemLanguage
    {
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        Thai = 36,
        Turkish = 37,
        Vietnamese = 39,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public enum KeyCode
    {
        Escape = 27,
        E = 101,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }

    /// <summary>
    /// Settings of the stand-in, read from environment variables (the README lists them).
    /// </summary>
    internal static class Settings
    {
        internal static string Get(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        internal static string DataFolder
        {
            get
            {
                string folder = Path.GetFullPath(Get("GAME_DATA_DIR", "player-data"));
                Directory.CreateDirectory(folder);
                return folder;
            }
        }
    }

    public static class Application
    {
        public static RuntimePlatform platform
        {
            // Unity reports the platform it actually runs on, but this stub always reports
            // Android.
            get { return RuntimePlatform.Android; }
        }

        public static string version
        {
            get { return "1.0.0"; }
        }

        public static string identifier
        {
            get { return "com.example.buildingmerge"; }
        }

        public static SystemLanguage systemLanguage
        {
            // Unity reads the language from the device, but this stub parses the GAME_LANGUAGE
            // variable case-insensitively, defaulting to English, and gives Unknown for a name
            // that is not in the enum.
            get { return Enum.TryParse(Settings.Get("GAME_LANGUAGE", "English"), true, out SystemLanguage language) ? language : SystemLanguage.Unknown; }
        }

        public static int targetFrameRate { get; set; }

        public static NetworkReachability internetReachability
        {
            get { return WWW.RouteAddress == null ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        /// <summary>
        /// Unity ends the player here, but this stub saves the prefs and only sets a flag for the
        /// host.
        /// </summary>
        public static void Quit()
        {
            PlayerPrefs.Save();
            EngineHost.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Unity hands the URL to the system browser, but this stub only writes it to the log.
            EngineHost.Log("[device] open URL " + url);
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Settings.DataFolder, "device-id");
                if (!File.Exists(file))
                    File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }

        public static string operatingSystem
        {
            get { return "Android OS 14 / API-34 (stand-in)"; }
        }

        public static string deviceModel
        {
            get { return "Stand-in Phone"; }
        }

        public static string deviceName
        {
            get { return "Stand-in Phone"; }
        }
    }

    public static class Screen
    {
        public static int width
        {
            // The size is fixed at a 1080 by 1920 portrait phone, while Unity reports the real
            // window.
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _keysUp = new HashSet<KeyCode>();
        static bool _mouseDown;
        static bool _mouseUp;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKeyDown(KeyCode key)
        {
            return _keysDown.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return _keysUp.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            // Only button 0 is tracked, so buttons 1 and 2 always give false here, unlike Unity.
            return button == 0 && _mouseDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && _mouseUp;
        }

        /// <summary>
        /// Host input for the next frame: a key going down or up, the pointer moving, pressing or
        /// releasing.
        /// </summary>
        public static void FeedKey(KeyCode key, bool down)
        {
            (down ? _keysDown : _keysUp).Add(key);
        }

        public static void FeedMouse(Vector3 position, bool down, bool up)
        {
            mousePosition = position;
            _mouseDown |= down;
            _mouseUp |= up;
        }

        internal static void EndFrame()
        {
            _keysDown.Clear();
            _keysUp.Clear();
            _mouseDown = false;
            _mouseUp = false;
            GUI._pressed = null;
        }
    }

    public static class Debug
    {
        static StreamWriter _log;

        static void Write(string line)
        {
            if (_log == null)
                _log = new StreamWriter(Path.Combine(Settings.DataFolder, "Player.log"), true) { AutoFlush = true };
            _log.WriteLine(line);
        }

        public static void Log(object message)
        {
            Write(message == null ? "Null" : message.ToString());
        }

        public static void LogWarning(object message)
        {
            Write("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Write("Error: " + message);
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Write(exception.ToString());
            Console.Error.WriteLine(exception);
        }

        internal static void Reopen()
        {
            if (_log != null)
                _log.Dispose();
            _log = null;
        }
    }

    /// <summary>
    /// Kept as JSON in the file PlayerPrefs.json of the data folder, written at the end of every
    /// frame in which something changed, so progress survives a restart.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> _values;
        static bool _dirty;

        static string FilePath
        {
            get { return Path.Combine(Settings.DataFolder, "PlayerPrefs.json"); }
        }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (_values == null)
                    Load();
                return _values;
            }
        }

        internal static void Load()
        {
            Debug.Reopen();
            _values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
            _dirty = false;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out JsonElement value) && value.ValueKind == JsonValueKind.Number ? value.GetInt32() : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            _dirty = true;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out JsonElement value) && value.ValueKind == JsonValueKind.String ? value.GetString() : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            _dirty = true;
        }

        public static void Save()
        {
            if (!_dirty)
                return;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(_values));
            _dirty = false;
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Func<Object>> _builders = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            if (_loaded.TryGetValue(path, out Object loaded))
                return loaded;
            if (_builders.TryGetValue(path, out Func<Object> build))
            {
                Engine._buildingAsset++;
                try
                {
                    loaded = build();
                }
                finally
                {
                    Engine._buildingAsset--;
                }
            }
            else
            {
                foreach (string extension in new[] { ".xml", ".txt", ".json", ".bytes" })
                {
                    string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
                    if (File.Exists(file))
                    {
                        loaded = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                        break;
                    }
                }
            }
            if (loaded != null)
                _loaded[path] = loaded;
            return loaded;
        }

        public static Object GetBuiltinResource(Type type, string path)
        {
            // Unity returns the built-in asset of the requested type, but this stub ignores the
            // type and builds a new Font named after the path on every call.
            return new Font { name = path };
        }

        internal static void Clear()
        {
            _loaded.Clear();
        }
    }

    public class TextAsset : Object
    {
        readonly string _text;

        public TextAsset(string text)
        {
            _text = text;
        }

        public string text
        {
            get { return _text; }
        }
    }

    public class Font : Object
    {
    }

    public class Sprite : Object
    {
        public Sprite(string name, float width, float height)
        {
            this.name = name;
            rect = new Rect(0f, 0f, width, height);
        }

        public Rect rect { get; private set; }
    }
}
