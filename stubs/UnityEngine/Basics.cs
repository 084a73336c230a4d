// Stand-in for Unity (UnityEngine): values and static services (vectors, colours, time, screen,
// input, PlayerPrefs, Resources, logging), only the members the game calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public override string ToString() { return string.Format("({0}, {1})", x, y); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 right { get { return new Vector3(1, 0, 0); } }
        public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public override string ToString() { return string.Format("({0}, {1}, {2})", x, y, z); }
    }

    public struct Quaternion
    {
        /// <summary>
        /// The stub holds no components, so identity is just an empty value; Unity's identity is
        /// the rotation (0, 0, 0, 1).
        /// </summary>
        public static Quaternion identity { get { return new Quaternion(); } }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color green { get { return new Color(0, 1, 0, 1); } }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public enum KeyCode { Escape }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static void InitState(int seed) { rng = new System.Random(seed); }
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        /// <summary>
        /// The result never reaches max here, while Unity's float Range can also return max itself.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        /// <summary>
        /// Engine.Frame adds the fixed step to this, so unlike Unity it follows simulated frames,
        /// not the wall clock.
        /// </summary>
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public static class Screen
    {
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
        public static float dpi { get; set; } = 320;
        /// <summary>
        /// The fullscreen argument is ignored here; Unity applies it.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static bool Quitted;
        public static readonly List<string> OpenedUrls = new List<string>();
        public static void OpenURL(string url) { OpenedUrls.Add(url); Engine.Log("open url " + url); }
        /// <summary>
        /// Only a flag is set and logged; unlike Unity, nothing stops and later frames still run.
        /// </summary>
        public static void Quit() { Quitted = true; Engine.Log("application quit"); }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Log("log: " + message); }
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
        public static bool GetMouseButton(int button) { return button == 0 && Engine.Touch; }
    }

    /// <summary>In memory; Save writes Engine.PrefsPath as "key=value" lines when the host names one.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out int v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteAll() { values.Clear(); }
        /// <summary>
        /// Unlike Unity, nothing reaches disk unless a prefs file was named through
        /// Engine.UsePrefsFile.
        /// </summary>
        public static void Save()
        {
            if (!string.IsNullOrEmpty(Engine.PrefsPath))
                File.WriteAllLines(Engine.PrefsPath, values.Select(p => p.Key + "=" + p.Value));
        }
        internal static void Load(string path)
        {
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                int i = line.LastIndexOf('=');
                if (i > 0) values[line.Substring(0, i)] = int.Parse(line.Substring(i + 1));
            }
        }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Engine.assets.TryGetValue(path, out Object o) ? o : null; }
        public static Object Load(string path, Type type) { Object o = Load(path); return type.IsInstanceOfType(o) ? o : null; }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
        public static Object[] LoadAll(string folder)
        {
            return Engine.assets.Where(p => p.Key.StartsWith(folder)).Select(p => p.Value).ToArray();
        }
        public static void UnloadUnusedAssets() { Engine.Log("unused assets unloaded"); }
    }
}
