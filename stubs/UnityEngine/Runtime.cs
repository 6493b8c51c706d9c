// Stand-in for Unity: time, input, settings, the application and scene loading. Input is fed by the
// player's typed commands (Player.cs); there is no renderer, so a screenshot is a blank PNG.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    // A fixed 1/60 s frame, so a run repeats.
    public static class Time
    {
        public const float deltaTime = 1 / 60f, unscaledDeltaTime = deltaTime;
        public static float time => Player.frame * deltaTime;
    }

    public enum KeyCode { Escape, F3, F4, Q, Y, LeftShift, LeftControl, Mouse0, Mouse2 }

    public static class Input
    {
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>(), held = new HashSet<KeyCode>();
        internal static Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition;

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKey(KeyCode key) => held.Contains(key);
        /// <summary>
        /// Returns the raw value, without the smoothing that Unity's GetAxis applies to keyboard
        /// and joystick axes.
        /// </summary>
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);
        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0;
    }

    // Kept in a plain key=value file in the working folder, which outlives the run.
    public static class PlayerPrefs
    {
        const string path = "PlayerPrefs.txt";
        static Dictionary<string, float> values;

        static Dictionary<string, float> Values => values ??= File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => float.Parse(p[1], CultureInfo.InvariantCulture))
            : new Dictionary<string, float>();

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out var v) ? v : defaultValue;

        /// <summary>
        /// Writes the file on every call, whereas Unity keeps changes in memory until
        /// PlayerPrefs.Save or a normal quit.
        /// </summary>
        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
            File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value.ToString("R", CultureInfo.InvariantCulture)));
        }

        public static void DeleteAll()
        {
            values = new Dictionary<string, float>();
            File.Delete(path);
        }
    }

    public static class QualitySettings
    {
        static int level = 3;
        public static string[] names => new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = Math.Clamp(index, 0, names.Length - 1);
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class Application
    {
        /// <summary>
        /// Only sets a flag for the player loop to read, whereas Unity's Quit closes the running
        /// application.
        /// </summary>
        public static void Quit() => Player.quit = true;

        // There is no browser here.
        public static void OpenURL(string url) => Player.Print("open URL: " + url);

        // There is no renderer: writes a blank PNG of the screen's size.
        public static void CaptureScreenshot(string filename)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal))
                z.Write(new byte[Screen.height * (1 + Screen.width * 3)]);
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, Screen.width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), Screen.height);
            header[8] = 8;
            header[9] = 2;
            using (var f = File.Create(filename))
            {
                f.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
                Chunk(f, "IHDR", header);
                Chunk(f, "IDAT", raw.ToArray());
                Chunk(f, "IEND", new byte[0]);
            }
            Player.Print($"screenshot: {filename} (cursor {(Cursor.visible ? "visible" : "hidden")})");
        }

        static void Chunk(Stream f, string type, byte[] data)
        {
            var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var number = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
            f.Write(number);
            f.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
            }
            BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
            f.Write(number);
        }
    }

    public static class Debug
    {
        public static void LogWarning(object message) => Player.Print("warning: " + message);
        /// <summary>
        /// Ignores the context object, which Unity uses to tie the message to that object in the
        /// editor.
        /// </summary>
        public static void LogError(object message, Object context) => Player.Print("error: " + message);
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name;
    }

    // A load happens at the start of the next frame.
    public static class SceneManager
    {
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Player.pendingScene = sceneName;
        public static Scene GetActiveScene() => new Scene { name = Player.activeScene };
    }
}
