// Stand-in for the Unity engine's scripting API (Debug, Application, Screen, Input, attributes, Sprite, Texture2D, AssetBundle): the device and log side.
using System;
using System.IO;
using System.Net.NetworkInformation;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object s_lock = new object();
        static void Write(string kind, object message)
        {
            lock (s_lock) Console.Error.WriteLine(kind + (message == null ? "Null" : message.ToString()));
        }
        public static void Log(object message) { Write("", message); }
        /// <summary>
        /// The context object is ignored; in Unity it selects that object in the Editor.
        /// </summary>
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// Fixed values: the stub always reports an Android player in play mode, whatever it runs
        /// on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isPlaying { get { return true; } }

        // The installed package: env APP_DATA_PATH, else the nearest src folder (upwards) holding Resources/.
        public static string dataPath
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("APP_DATA_PATH");
                if (!string.IsNullOrEmpty(env)) return env.TrimEnd('/');
                for (var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "src/Resources"))) return Path.Combine(d.FullName, "src");
                return Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory).TrimEnd('/');
            }
        }

        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("APP_PERSISTENT_PATH");
                if (string.IsNullOrEmpty(p))
                    p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local/share/casestudy-app");
                p = p.TrimEnd('/');
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static NetworkReachability internetReachability
        {
            get
            {
                // Any available network interface counts as a local-area connection; the
                // carrier-data state is never reported.
                try { return NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
                catch (Exception) { return NetworkReachability.NotReachable; }
            }
        }

        // A blank screen-sized PNG (grey) at persistentDataPath/filename.
        public static void CaptureScreenshot(string filename)
        {
            var path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
            // The image is always a blank grey PNG at one eighth of the fixed screen size (1080/8
            // = 135 by 1920/8 = 240 pixels), not a capture of the rendered frame.
            File.WriteAllBytes(path, Texture2D.BlankPng(Screen.width / 8, Screen.height / 8));
            Debug.Log("Screenshot written: " + path);
        }

        public static void Quit() { Host.Quit(); }
    }

    public static class Screen
    {
        /// <summary>
        /// Assigning this only stores the value; nothing on the device changes.
        /// </summary>
        public static int sleepTimeout = SleepTimeout.SystemSetting;
        /// <summary>
        /// Width and height are fixed at 1080 by 1920; Unity reports the real screen.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Input
    {
        public static bool GetKeyUp(KeyCode key) { return Host.s_keysNow.Contains(key); }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Home = 278, End, Menu = 319
    }

    public class UnityException : Exception { public UnityException(string message) : base(message) { } }

    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        // A blank placeholder for art that is not in this package.
        public static Sprite Blank(string name)
        {
            var t = new Texture2D(4, 4);
            return new Sprite { name = name, texture = t, rect = new Rect(0, 0, 4, 4) };
        }
    }

    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        // Grey 8-bit greyscale PNG: IHDR, one stored-deflate IDAT, IEND.
        internal static byte[] BlankPng(int w, int h)
        {
            var raw = new byte[(w + 1) * h];
            for (int y = 0; y < h; y++) for (int x = 1; x <= w; x++) raw[y * (w + 1) + x] = 0xC0;
            var z = new MemoryStream();
            z.WriteByte(0x78); z.WriteByte(0x01);
            for (int off = 0; off < raw.Length || off == 0; off += 65535)
            {
                int n = Math.Min(65535, raw.Length - off);
                z.WriteByte((byte)(off + n >= raw.Length ? 1 : 0));
                z.WriteByte((byte)n); z.WriteByte((byte)(n >> 8)); z.WriteByte((byte)~n); z.WriteByte((byte)(~n >> 8));
                z.Write(raw, off, n);
                if (n == 0) break;
            }
            uint a = 1, b = 0;
            foreach (var v in raw) { a = (a + v) % 65521; b = (b + a) % 65521; }
            Be(z, (b << 16) | a);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new MemoryStream();
            Be(ihdr, (uint)w); Be(ihdr, (uint)h); ihdr.Write(new byte[] { 8, 0, 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", ihdr.ToArray()); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void Be(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        static void Chunk(Stream s, string type, byte[] data)
        {
            Be(s, (uint)data.Length);
            var td = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) td[i] = (byte)type[i];
            Array.Copy(data, 0, td, 4, data.Length);
            s.Write(td, 0, td.Length);
            uint c = 0xFFFFFFFF;
            foreach (var x in td) { c ^= x; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; }
            Be(s, ~c);
        }
    }

    // Holds the bundle's bytes; the bundle format is the engine's and is not read.
    public class AssetBundle : Object
    {
        public byte[] bytes { get; private set; }
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            if (binary == null) return null;
            // Any non-null bytes give a bundle; Unity returns null for data it cannot load.
            return new AssetBundle { bytes = binary, name = "AssetBundle(" + binary.Length + " bytes)" };
        }
    }
}
