// Stand-in for the Unity engine: time, input, application, logging, saved preferences, resources and screenshots.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; private set; }
        public static float smoothDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float seconds)
        {
            realtimeSinceStartup += seconds;
            // smoothDeltaTime is the same as deltaTime here, while Unity smooths it over recent
            // frames.
            deltaTime = smoothDeltaTime = seconds * timeScale;
            time += deltaTime;
            frameCount++;
        }
    }

    public enum KeyCode
    {
        A = 97,
        S = 115
    }

    // The host feeds the keys and the mouse; a key pressed counts as down during the next frame.
    public static class Input
    {
        static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>(), _next = new HashSet<KeyCode>();
        static bool _mouse;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
        /// <summary>
        /// Only the left button (0) can read as held here; Unity also reports the right and middle
        /// buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && _mouse;

        public static void PressKey(KeyCode key) => _next.Add(key);

        public static void SetMouse(bool pressed, Vector2 position)
        {
            _mouse = pressed;
            mousePosition = position;
        }

        internal static void BeginFrame()
        {
            _down.UnionWith(_next);
            _next.Clear();
        }

        internal static void EndFrame() => _down.Clear();
    }

    public enum RuntimePlatform
    {
        LinuxPlayer = 13,
        IPhonePlayer = 8,
        Android = 11
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        /// <summary>
        /// Always false here, while Unity reports true when the game runs inside the editor.
        /// </summary>
        public static bool isEditor => false;
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static string identifier = "";
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-data");

        public static void OpenURL(string url) => Console.WriteLine("[OpenURL] " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("[Error] " + message);
    }

    // Kept in a file under Application.persistentDataPath, so progress survives a restart.
    public static class PlayerPrefs
    {
        static string _path;
        static Dictionary<string, string> _data;

        static Dictionary<string, string> Data
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (path != _path)
                {
                    _path = path;
                    _data = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
                }
                return _data;
            }
        }

        static void Set(string key, string value)
        {
            Data[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            // Writes the whole file on every set, while Unity keeps changes in memory until
            // PlayerPrefs.Save or quitting.
            File.WriteAllText(_path, JsonSerializer.Serialize(_data));
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            Data.TryGetValue(key, out var v) && v.StartsWith("i:") ? int.Parse(v.Substring(2)) : defaultValue;
        public static void SetInt(string key, int value) => Set(key, "i:" + value);
        public static string GetString(string key, string defaultValue = "") =>
            Data.TryGetValue(key, out var v) && v.StartsWith("s:") ? v.Substring(2) : defaultValue;
        public static void SetString(string key, string value) => Set(key, "s:" + value);
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        public static void Register(string path, GameObject asset)
        {
            Host.Asset(asset);
            _assets[path] = asset;
        }

        /// <summary>
        /// Finds only what Register has added; Unity loads from the project's Resources folders,
        /// and there is nothing like that to load from here.
        /// </summary>
        public static Object Load(string path) => _assets.TryGetValue(path, out var o) ? o : null;
    }

    public static class Screen
    {
        public static int width = 720, height = 1280;
    }

    public static class ScreenCapture
    {
        // Writes a blank PNG of the screen size times superSize (there is no renderer).
        public static void CaptureScreenshot(string filename, int superSize)
        {
            int w = Screen.width * superSize, h = Screen.height * superSize, rowBytes = (w + 7) / 8;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                var row = new byte[rowBytes + 1];
                for (int i = 1; i < row.Length; i++)
                    row[i] = 0xFF;
                for (int y = 0; y < h; y++)
                    z.Write(row);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BigEndian(header, 0, w);
            BigEndian(header, 4, h);
            header[8] = 1;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            string path = Path.Combine(Application.persistentDataPath, filename);
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllBytes(path, png.ToArray());
            Console.WriteLine($"[Screenshot] {path} ({w}x{h})");
        }

        static void BigEndian(byte[] b, int at, int v)
        {
            for (int i = 0; i < 4; i++)
                b[at + i] = (byte)(v >> (24 - 8 * i));
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[12 + data.Length];
            BigEndian(b, 0, data.Length);
            for (int i = 0; i < 4; i++)
                b[4 + i] = (byte)type[i];
            data.CopyTo(b, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++)
                    crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            BigEndian(b, 8 + data.Length, (int)~crc);
            s.Write(b);
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly System.Net.Http.HttpClient _client;
        readonly System.Threading.Tasks.Task<byte[]> _task;
        byte[] _bytes;
        string _error;

        public WWW(string url)
        {
            try
            {
                if (url.StartsWith("file://"))
                    _bytes = File.ReadAllBytes(new Uri(url).LocalPath);
                else
                    _task = (_client = new System.Net.Http.HttpClient()).GetByteArrayAsync(url);
            }
            catch (Exception e)
            {
                _error = e.Message;
            }
        }

        public bool isDone => _task == null || _task.IsCompleted;
        public override bool keepWaiting => !isDone;

        public string error
        {
            get
            {
                if (_task != null && _task.IsCompleted && !_task.IsCompletedSuccessfully)
                    return _task.Exception?.InnerException?.Message ?? "failed";
                return _error;
            }
        }

        public byte[] bytes => _task != null && _task.IsCompletedSuccessfully ? _task.Result : _bytes ?? new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);

        public void Dispose() => _client?.Dispose();
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }
}
