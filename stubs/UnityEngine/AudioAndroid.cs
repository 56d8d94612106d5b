// Stand-in for Unity's audio (AudioClip, AudioSource: silent, one log line a play) and Android bridge (AndroidJavaClass/Object: log each call, answer defaults).
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        bool playing;
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public void Play() { playing = true; Debug.Log($"AudioSource.Play clip={clip?.name} loop={loop} volume={volume} on {name}"); }
        public void PlayOneShot(AudioClip clip) => Debug.Log($"AudioSource.PlayOneShot clip={clip?.name} loop=False volume={volume} on {name}");
        public void Stop() { if (playing) Debug.Log($"AudioSource.Stop clip={clip?.name} on {name}"); playing = false; }
    }

    // The phone and its SDK: each call is logged and nothing answers; answers come back through SendMessage (the console's `send`).
    public class AndroidJavaObject
    {
        readonly string what;
        internal AndroidJavaObject(string what) { this.what = what; }
        void Log(string call, object[] args) => Debug.Log($"Android {what}.{call}({string.Join(", ", (args ?? new object[0]).Select(a => a is bool[] b ? "[" + string.Join(",", b) + "]" : a?.ToString() ?? "null"))})");
        public void Call(string methodName, params object[] args) => Log(methodName, args);
        public void CallStatic(string methodName, params object[] args) => Log(methodName, args);
        // A static object field (e.g. UnityPlayer.currentActivity) stands for that Java object.
        public T GetStatic<T>(string fieldName)
        {
            Log("GetStatic", new object[] { fieldName });
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(fieldName) : default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
