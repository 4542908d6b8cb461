// Stand-in for the Unity engine's components that the scripts use (UnityEngine, UnityEngine.UI). Each one's
// ToString says its state, so the host can show the screen.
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
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, name = texture.name };
        public override string ToString() => name != "" ? name : $"picture {rect.width}x{rect.height}";
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public AudioClip played;
        /// <summary>
        /// Nothing is heard: Play only records the clip for ToString, where Unity plays it.
        /// </summary>
        public void Play() => played = clip;
        public override string ToString() => played is null ? "" : "played " + played;
    }

    public class Animator : Behaviour
    {
        public string state = "", trigger = "";
        public void Play(string stateName) => state = stateName;
        /// <summary>
        /// Layer and normalizedTime are ignored; only the state name is kept.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) => state = stateName;
        public void SetTrigger(string name) => trigger = name;
        public override string ToString() => $"animator {state} {trigger}".TrimEnd();
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public override string ToString() => $"sprite {sprite}" + (enabled ? "" : " (hidden)");
    }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, LinuxPlayer }

    public static class Application
    {
        /// <summary>Setting GAME_PLATFORM; by default the platform of this machine.</summary>
        public static RuntimePlatform platform =>
            Enum.TryParse(Environment.GetEnvironmentVariable("GAME_PLATFORM"), out RuntimePlatform p) ? p
            : OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
            : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
    }

    public static class SystemInfo
    {
        /// <summary>Setting GAME_DEVICE_ID; by default the id of this machine.</summary>
        public static string deviceUniqueIdentifier =>
            Environment.GetEnvironmentVariable("GAME_DEVICE_ID")
            ?? (File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName);
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard output, so log lines mix with the host's replies.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Random
    {
        static System.Random generator = new System.Random();
        public static int Range(int min, int max) => generator.Next(min, max);
    }

    /// <summary>int and string values in a text file of key=value lines, whose path is the setting GAME_PREFS.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static Dictionary<string, string> Values
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_PREFS") ?? "playerprefs.txt";
                if (values == null || loadedFrom != path)
                {
                    loadedFrom = path;
                    values = File.Exists(path)
                        ? File.ReadAllLines(path).Where(l => l.Contains('=')).ToDictionary(l => l[..l.IndexOf('=')], l => l[(l.IndexOf('=') + 1)..])
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetInt(string key, int value) => SetString(key, value.ToString());
        public static void SetString(string key, string value)
        {
            // Every set rewrites the whole file at once, where Unity keeps changes in memory until
            // Save or quit.
            Values[key] = value;
            Save();
        }
        public static void Save() => File.WriteAllLines(loadedFrom, Values.Select(p => p.Key + "=" + p.Value));
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        /// <summary>
        /// Not clamped here; Unity clamps fillAmount to 0..1.
        /// </summary>
        public float fillAmount = 1;
        public override string ToString() => $"image {sprite}".TrimEnd() + (fillAmount == 1 ? "" : $" fill {fillAmount:0.##}");
    }

    public class Text : Behaviour
    {
        public string text = "";
        public override string ToString() => $"text \"{text}\"";
    }

    public class InputField : Behaviour
    {
        public string text = "";
        public void SetTextWithoutNotify(string input) => text = input;
        public override string ToString() => $"input \"{text}\"";
    }
}
