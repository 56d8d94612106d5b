// Stand-in for Unity's runtime services: Time, Input, Screen, Application, Debug, PlayerPrefs, SystemInfo, Handheld, GUI, SceneManager, Physics.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, WindowsWebPlayer, WindowsEditor, IPhonePlayer, Android }
    public enum LogType { Error, Warning, Log, Exception }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum KeyCode { Escape = 27, A = 97, D = 100, S = 115, W = 119, LeftControl = 306, Mouse0 = 323 }
    public enum TouchPhase { Began }
    public enum DeviceType { Handheld, Desktop }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Time
    {
        internal static readonly Stopwatch clock = Stopwatch.StartNew();
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float timeScale { get; set; } = 1;
        internal static double suspended;   // seconds the app spent in the background (StandIn.Suspend)
        public static float realtimeSinceStartup => (float)(clock.Elapsed.TotalSeconds + suspended);
        internal static void Advance(float realDelta) { deltaTime = realDelta * timeScale; time += deltaTime; }
    }

    // Keys and the mouse button (KeyCode.Mouse0) are set by StandIn; each press or release takes effect at the next frame.
    public static class Input
    {
        static readonly object gate = new object();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly Queue<(KeyCode key, bool down)> queued = new Queue<(KeyCode, bool)>();
        static Vector3 mouse;

        internal static void Queue(KeyCode key, bool isDown) { lock (gate) queued.Enqueue((key, isDown)); }
        internal static void SetMouse(float x, float y) { lock (gate) mouse = new Vector3(x, y, 0); }
        internal static void BeginFrame()
        {
            lock (gate)
            {
                down.Clear();
                up.Clear();
                // One edge per key a frame, so a press and its release land in different frames.
                while (queued.Count > 0 && !down.Contains(queued.Peek().key) && !up.Contains(queued.Peek().key))
                {
                    var (k, d) = queued.Dequeue();
                    if (d) { if (held.Add(k)) down.Add(k); }
                    else if (held.Remove(k)) up.Add(k);
                }
            }
        }

        public static bool GetKeyDown(KeyCode key) { lock (gate) return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { lock (gate) return up.Contains(key); }
        public static bool GetButtonDown(string buttonName) => Fire(buttonName, down);
        public static bool GetButtonUp(string buttonName) => Fire(buttonName, up);
        // Unity's default "Fire1" axis: left ctrl or the left mouse button.
        static bool Fire(string name, HashSet<KeyCode> set)
        {
            if (name != "Fire1") throw new ArgumentException("Input Button " + name + " is not setup.");
            lock (gate) return set.Contains(KeyCode.LeftControl) || set.Contains(KeyCode.Mouse0);
        }
        public static Vector3 mousePosition { get { lock (gate) return mouse; } }
        public static int touchCount => 0;   // the stand-in has a mouse, no touch screen
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 in this stub, unlike Unity, which reports the real window or
        /// display size; the camera conversions depend on these two values.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
        /// <summary>
        /// Only stored in this stub: changing it has no effect, unlike on a Unity mobile player,
        /// where it controls screen dimming.
        /// </summary>
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        public static string operatingSystem => Environment.OSVersion.ToString();
        /// <summary>
        /// The computer's network name in this stub, unlike Unity, which reports the hardware
        /// model.
        /// </summary>
        public static string deviceModel => Environment.MachineName;
        /// <summary>
        /// Derived only from the platform setting, so IPhonePlayer gives Desktop here, unlike
        /// Unity, which reports Handheld on a phone.
        /// </summary>
        public static DeviceType deviceType => Application.platform == RuntimePlatform.Android ? DeviceType.Handheld : DeviceType.Desktop;
    }

    public static class Handheld
    {
        /// <summary>
        /// Only logs in this stub, unlike Unity, which vibrates the device.
        /// </summary>
        public static void Vibrate() => Debug.Log("Handheld.Vibrate()");
    }

    public static class Application
    {
        static string data;
        /// <summary>
        /// Read from the UNITY_PLATFORM environment variable, with WindowsEditor when it is missing
        /// or unparsable, unlike Unity, which reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform =>
            Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), out RuntimePlatform p) ? p : RuntimePlatform.WindowsEditor;
        public static string dataPath => Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? (data = data ?? FindAssets());
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_PATH")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".ballgame");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static int targetFrameRate { get; set; } = -1;
        // The application's version is the game assembly's version.
        public static string version => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Game")?.GetName().Version.ToString() ?? "";
        /// <summary>
        /// A fixed value in this stub, unlike Unity, which reports the device's actual connection.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void Quit() => StandIn.Quit();
        /// <summary>
        /// Only logs in this stub, unlike Unity, which opens the address in the system browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL(" + url + ")");
        // Scenes are not rebuilt here: the load is done at once.
        public static AsyncOperation LoadLevelAsync(string levelName) { Debug.Log("Application.LoadLevelAsync(" + levelName + ")"); return new AsyncOperation(); }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void Deliver(string condition, string stackTrace, LogType type)
        {
            try { logMessageReceived?.Invoke(condition, stackTrace, type); } catch (Exception) { }
        }

        static string FindAssets()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppDomain.CurrentDomain.BaseDirectory })
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    if (Directory.Exists(Path.Combine(dir.FullName, "Assets"))) return Path.Combine(dir.FullName, "Assets").Replace('\\', '/');
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        }
    }

    // Log lines go to standard output as "[Log] text", "[Warning] text", "[Error] text", "[Exception] Type: message" (+ stack).
    // Application.logMessageReceived hears them on the main thread; lines from other threads reach it at the next frame.
    public static class Debug
    {
        static readonly object gate = new object();
        static readonly Queue<(string, string, LogType)> pending = new Queue<(string, string, LogType)>();

        public static void Log(object message) => Write(LogType.Log, message, "");
        public static void LogWarning(object message) => Write(LogType.Warning, message, "");
        public static void LogError(object message) => Write(LogType.Error, message, new StackTrace(1, true).ToString());
        // The stack is cut where the stand-in's reflection call begins.
        public static void LogException(Exception exception) =>
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message,
                string.Join("\n", (exception.StackTrace ?? "").Split('\n').TakeWhile(l => !l.Contains("(wrapper managed-to-native)") && !l.Contains("System.Reflection."))));

        static void Write(LogType type, object message, string stack)
        {
            string text = message?.ToString() ?? "Null";
            lock (gate)
            {
                Console.Out.WriteLine("[" + type + "] " + text);
                if (type == LogType.Exception && stack != "") Console.Out.WriteLine(stack);
                Console.Out.Flush();
                if (Thread.CurrentThread != StandIn.mainThread) { pending.Enqueue((text, stack, type)); return; }
            }
            Application.Deliver(text, stack, type);
        }

        internal static void Flush()
        {
            (string, string, LogType)[] items;
            lock (gate) { items = pending.ToArray(); pending.Clear(); }
            foreach (var (text, stack, type) in items) Application.Deliver(text, stack, type);
        }
    }

    // Kept as lines "kind<TAB>key<TAB>value" in persistentDataPath/PlayerPrefs.txt, written on every change.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string loadedFrom;

        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
        static Dictionary<string, object> Values
        {
            get
            {
                if (loadedFrom == File) return values;
                loadedFrom = File;
                values.Clear();
                if (System.IO.File.Exists(loadedFrom))
                    foreach (var line in System.IO.File.ReadAllLines(loadedFrom, Encoding.UTF8))
                    {
                        var f = line.Split('\t');
                        if (f.Length != 3) continue;
                        string key = Unescape(f[1]), v = Unescape(f[2]);
                        values[key] = f[0] == "i" ? int.Parse(v) : f[0] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
                    }
                return values;
            }
        }

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        static void Save()
        {
            var lines = Values.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Escape(kv.Key) + "\t"
                + Escape(kv.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString()));
            System.IO.File.WriteAllLines(loadedFrom, lines, new UTF8Encoding(false));
        }
        static void Set(string key, object value) { Values[key] = value; Save(); }
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }
    }

    public struct NetworkPlayer
    {
        public string ipAddress;
    }

    public static class Network
    {
        // This machine's first IPv4 address that is up and not loopback ("" if none).
        public static NetworkPlayer player => new NetworkPlayer
        {
            ipAddress = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(u => u.Address)
                .FirstOrDefault(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && !System.Net.IPAddress.IsLoopback(a))?.ToString() ?? ""
        };
    }

    public static class GUI
    {
        // There is no screen: OnGUI is not called and nothing is drawn.
        public static void Label(Rect position, string text) { }
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        // The stand-in scene holds no 3D colliders, so a line hits nothing.
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) { hitInfo = default; return false; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Scenes are not rebuilt here; the request is only logged.
        public static void LoadScene(string sceneName) => Debug.Log("SceneManager.LoadScene(" + sceneName + ")");
    }
}
