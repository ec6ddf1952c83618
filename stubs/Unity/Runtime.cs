// Stands in for UnityEngine's runtime services: Time, Input, Screen, Application, Debug,
// PlayerPrefs, ScreenCapture, Resources, the sprite/renderer/camera components, WaitForSeconds,
// WWWForm and the Android bridge. The player sets Time and feeds Input; art is blank.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Set by the player each frame.</summary>
    public static class Time
    {
        /// <summary>
        /// These are plain writable fields, where Unity's are read-only properties, so the player
        /// can set them.
        /// </summary>
        public static float deltaTime = 1f / 60f;
        public static float time;
    }

    public enum KeyCode { UpArrow, DownArrow, LeftArrow, RightArrow, LeftShift }
    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public int fingerId { get; set; }
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    /// <summary>State the player feeds through the Set* methods; the Down/Up edges last one frame (until EndFrame).</summary>
    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>();
        static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        static Touch[] touches = new Touch[0];

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];

        public static bool GetKeyDown(string name) => down.Contains(name);
        public static bool GetKey(KeyCode key) => held.Contains(Name(key));
        public static bool GetKeyDown(KeyCode key) => down.Contains(Name(key));
        public static bool GetMouseButton(int button) => mouseHeld[button];
        public static bool GetMouseButtonDown(int button) => mouseDown[button];
        public static bool GetMouseButtonUp(int button) => mouseUp[button];

        static string Name(KeyCode key) => key switch
        {
            KeyCode.UpArrow => "up", KeyCode.DownArrow => "down", KeyCode.LeftArrow => "left",
            KeyCode.RightArrow => "right", _ => "left shift",
        };

        /// <summary>Presses or releases a key by its Unity name ("a", "1", "up", "left shift").</summary>
        public static void SetKey(string name, bool pressed)
        {
            if (pressed && held.Add(name)) down.Add(name);
            if (!pressed) held.Remove(name);
        }

        public static void SetMouse(int button, bool pressed, Vector3 position)
        {
            mousePosition = position;
            if (pressed && !mouseHeld[button]) mouseDown[button] = true;
            if (!pressed && mouseHeld[button]) mouseUp[button] = true;
            mouseHeld[button] = pressed;
        }

        public static void SetTouches(params Touch[] current) => touches = current;

        /// <summary>Ends the frame: edges clear, ended touches go, the rest become stationary.</summary>
        public static void EndFrame()
        {
            down.Clear();
            Array.Clear(mouseDown);
            Array.Clear(mouseUp);
            touches = touches.Where(t => t.phase != TouchPhase.Ended)
                .Select(t => new Touch { fingerId = t.fingerId, phase = TouchPhase.Stationary, position = t.position }).ToArray();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is a fixed portrait 1080 by 1920 whatever the window, and safeArea is the
        /// whole of it; Unity reports the real display.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static Rect safeArea => new Rect(0f, 0f, width, height);
    }

    public enum RuntimePlatform { OSXPlayer, IPhonePlayer, LinuxPlayer }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        /// <summary>
        /// The folder comes from the GAME_DATA environment variable, else a savedata folder under
        /// the working directory; Unity uses a per-app folder of its own.
        /// </summary>
        public static string persistentDataPath =>
            Directory.CreateDirectory(Environment.GetEnvironmentVariable("GAME_DATA") ?? "savedata").FullName;
        /// <summary>
        /// This is never IPhonePlayer, so iOS-only branches don't run here; any host other than
        /// macOS reports LinuxPlayer.
        /// </summary>
        public static RuntimePlatform platform => OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        /// <summary>The player program's version (there are no Unity project settings here).</summary>
        public static string version =>
            Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion.Split('+')[0] ?? "1.0.0";

        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
        /// <summary>
        /// Quit only prints; unlike Unity's, the program keeps running.
        /// </summary>
        public static void Quit() => Console.WriteLine("Application.Quit");

        internal static void Send(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
            Application.Send(message?.ToString(), "", LogType.Log);
        }

        public static void LogException(Exception e)
        {
            Console.Error.WriteLine(e);
            Application.Send(e.GetType().Name + ": " + e.Message, e.StackTrace ?? "", LogType.Exception);
        }
    }

    /// <summary>Kept in persistentDataPath/playerprefs.txt, a "key=value" line each.</summary>
    public static class PlayerPrefs
    {
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        static Dictionary<string, int> Read() => File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key) => Read().TryGetValue(key, out var v) ? v : 0;

        /// <summary>
        /// Every call rewrites the whole file, so a value is on disk at once; Unity holds changes
        /// until PlayerPrefs.Save or quitting.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            var all = Read();
            all[key] = value;
            File.WriteAllLines(FilePath, all.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class ScreenCapture
    {
        /// <summary>Writes a blank (white) PNG of the screen's size; a relative path is under persistentDataPath, as on a device.</summary>
        public static void CaptureScreenshot(string filename)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + Screen.width * 3];
                Array.Fill(row, (byte)255);
                row[0] = 0;
                for (int y = 0; y < Screen.height; y++) z.Write(row);
            }
            using var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            BitConverter.GetBytes(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(Screen.width)).CopyTo(ihdr, 0);
            BitConverter.GetBytes(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(Screen.height)).CopyTo(ihdr, 4);
            ihdr[8] = 8; ihdr[9] = 2;   // 8 bits, RGB
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename), png.ToArray());
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(BitConverter.GetBytes(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(data.Length)));
            s.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            s.Write(BitConverter.GetBytes(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(~crc)));
        }
    }

    public static class Resources
    {
        /// <summary>A blank asset named after the last part of the path.</summary>
        public static T Load<T>(string path) where T : Object
        {
            // Load never returns null, unlike Unity's, which gives null when no asset is at the
            // path; a GameObject made here also joins the live roots, as a loaded prefab would
            // not.
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = Path.GetFileName(path);
            return asset;
        }
    }

    public sealed class Sprite : Object
    {
        internal Sprite() { }
        internal Sprite(string name) { this.name = name; }
        /// <summary>
        /// This is always an empty rect, where Unity gives the sprite's own size.
        /// </summary>
        public Rect rect => new Rect();
    }

    public abstract class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>Half the view's height in world units, as Unity's (default 5).</summary>
        public float orthographicSize { get; set; } = 5f;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WWWForm
    {
        internal readonly List<Action<System.Net.Http.MultipartFormDataContent>> parts = new List<Action<System.Net.Http.MultipartFormDataContent>>();

        public void AddField(string fieldName, int i) =>
            parts.Add(m => m.Add(new System.Net.Http.StringContent(i.ToString()), fieldName));

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) => parts.Add(m =>
        {
            var c = new System.Net.Http.ByteArrayContent(contents);
            c.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(mimeType);
            m.Add(c, fieldName, fileName);
        });
    }

    /// <summary>No Android device here: calls are printed.</summary>
    public class AndroidJavaObject
    {
        readonly string path;
        public AndroidJavaObject(string path) { this.path = path; }
        /// <summary>
        /// Only a T of AndroidJavaObject works, since any other cast throws; Unity returns the Java
        /// field's value.
        /// </summary>
        public T GetStatic<T>(string fieldName) => (T)(object)new AndroidJavaObject(path + "." + fieldName);
        public void Call(string methodName, params object[] args) =>
            Console.WriteLine("AndroidJavaObject " + path + "." + methodName + "(" + string.Join(", ", args) + ")");
    }

    public sealed class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
