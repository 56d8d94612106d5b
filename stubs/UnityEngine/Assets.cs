// Stand-in for Unity's asset loading: TextAsset, Sprite, AssetBundle (a folder), AssetBundleManifest, AsyncOperation, WWW, Resources, and prefabs in the text format of the team contract.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Sprite : Object { }

    // Loads here are done at once.
    public class AsyncOperation { }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleManifest : Object
    {
        internal readonly Dictionary<string, string[]> deps = new Dictionary<string, string[]>();
        public string[] GetAllAssetBundles() => deps.Keys.ToArray();
        public string[] GetAllDependencies(string assetBundleName)
        {
            var all = new List<string>();
            void Add(string name)
            {
                if (!deps.TryGetValue(name, out var direct)) return;
                foreach (var d in direct) if (!all.Contains(d)) { all.Add(d); Add(d); }
            }
            Add(assetBundleName);
            return all.ToArray();
        }
    }

    // A bundle is a folder; its assets are its files (also in subfolders), named by file name without extension.
    public class AssetBundle : Object
    {
        readonly string dir;
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        internal AssetBundle(string dir) { this.dir = dir; name = Path.GetFileName(dir.TrimEnd('/')); }

        IEnumerable<Object> Load(IEnumerable<string> files) => files.OrderBy(f => f, StringComparer.Ordinal)
            .Select(f => loaded.TryGetValue(f, out var o) ? o : loaded[f] = AssetFiles.Load(f)).Where(o => o != null);
        IEnumerable<Object> All() => Load(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
        IEnumerable<Object> Named(string assetName) => Load(Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
            .Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), Path.GetFileNameWithoutExtension(assetName), StringComparison.OrdinalIgnoreCase)));

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        public Object LoadAsset(string name, Type type) => Named(name).FirstOrDefault(type.IsInstanceOfType);
        public T[] LoadAllAssets<T>() where T : Object => All().OfType<T>().ToArray();
        public AssetBundleRequest LoadAssetAsync(string name, Type type) => new AssetBundleRequest { asset = LoadAsset(name, type) };
        // The main asset: the asset named like the bundle, else the bundle's only asset.
        public Object mainAsset
        {
            get
            {
                var all = All().ToList();
                return Named(name.Split('.')[0]).FirstOrDefault() ?? (all.Count == 1 ? all[0] : null);
            }
        }
        /// <summary>
        /// Unlike Unity, where an unloaded bundle can load nothing more, this stub keeps its folder
        /// after Unload, so a later LoadAsset reads the files again and caches them anew.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var o in loaded.Values) if (o != null) o.destroyed = true;
            loaded.Clear();
            destroyed = true;
        }
    }

    // file:// URLs (or plain paths) read a file, or open a folder as an asset bundle; http(s):// is fetched on a thread, through http_proxy if set.
    public class WWW : IDisposable
    {
        volatile bool done;
        readonly string path;
        AssetBundle bundle;
        readonly string url;
        public byte[] bytes { get; private set; } = new byte[0];
        public string error { get; private set; }
        public bool isDone => done;
        /// <summary>
        /// Only a local folder path gives a bundle here; a file or an http download gives null,
        /// whereas Unity builds the bundle from the downloaded bytes.
        /// </summary>
        public AssetBundle assetBundle => bundle ?? (bundle = path != null && Directory.Exists(path) ? new AssetBundle(path) : null);

        /// <summary>
        /// A local file or folder is read inside the constructor, so isDone is already true when it
        /// returns; Unity's WWW loads local files in the background as well.
        /// </summary>
        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                new Thread(Fetch) { IsBackground = true }.Start();
                return;
            }
            path = url;
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring(7).TrimStart('/');
                if (!(path.Length > 1 && path[1] == ':')) path = "/" + path;
            }
            if (File.Exists(path)) bytes = File.ReadAllBytes(path);
            else if (!Directory.Exists(path)) error = "Couldn't open file " + path;
            done = true;
        }

        void Fetch()
        {
            try
            {
                var req = (HttpWebRequest)WebRequest.Create(url);
                var proxy = Environment.GetEnvironmentVariable("http_proxy");
                req.Proxy = string.IsNullOrEmpty(proxy) ? null : new WebProxy(proxy.Contains("://") ? proxy : "http://" + proxy);
                using (var resp = req.GetResponse())
                using (var ms = new MemoryStream())
                {
                    resp.GetResponseStream().CopyTo(ms);
                    bytes = ms.ToArray();
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse r)
            {
                error = (int)r.StatusCode + " " + r.StatusDescription;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            done = true;
        }

        /// <summary>
        /// Dispose does nothing in this stub, so a running http fetch goes on to its end; Unity's
        /// Dispose aborts the download.
        /// </summary>
        public void Dispose() { }
    }

    // Resources.Load reads Assets/Resources/<path>.<ext>; LoadAll takes every asset under a folder (or the one file).
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static string Root => Path.Combine(Application.dataPath, "Resources");

        static IEnumerable<Object> Files(IEnumerable<string> files) => files.OrderBy(f => f, StringComparer.Ordinal)
            .Select(f => loaded.TryGetValue(f, out var o) && o != null ? o : loaded[f] = AssetFiles.Load(f)).Where(o => o != null);
        static IEnumerable<string> Matching(string path)
        {
            var full = Path.Combine(Root, path);
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return new string[0];
            return Directory.GetFiles(dir).Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), Path.GetFileName(full), StringComparison.OrdinalIgnoreCase));
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance) => Files(Matching(path)).FirstOrDefault(systemTypeInstance.IsInstanceOfType);
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var full = Path.Combine(Root, path);
            var files = Directory.Exists(full) ? Directory.GetFiles(full, "*", SearchOption.AllDirectories) : Matching(path);
            return Files(files).OfType<T>().ToArray();
        }
        /// <summary>
        /// Nothing is unloaded here and the loaded cache keeps every asset it has read, whereas
        /// Unity frees the assets nothing refers to any more.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    // Turns one asset file into its asset, by extension (see the team contract).
    static class AssetFiles
    {
        public static Object Load(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".xml":
                case ".txt":
                    return new TextAsset { name = name, text = Encoding.UTF8.GetString(File.ReadAllBytes(file)).TrimStart('\uFEFF') };
                case ".prefab": return Prefab.Load(file);
                // A .png gives a Sprite that holds only its name, since no pixels are read.
                case ".png": return new Sprite { name = name };
                case ".wav":
                case ".mp3":
                // Audio files give an AudioClip that holds only its name, since no samples are
                // read.
                case ".ogg": return new AudioClip { name = name };
                case ".manifest":
                    var m = new AssetBundleManifest { name = name };
                    foreach (var raw in File.ReadAllLines(file))
                    {
                        var line = raw.Trim();
                        if (line == "" || line.StartsWith("#")) continue;
                        int colon = line.IndexOf(':');
                        var bundle = (colon < 0 ? line : line.Substring(0, colon)).Trim();
                        m.deps[bundle] = colon < 0 ? new string[0] : line.Substring(colon + 1).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    }
                    return m;
                default: return null;
            }
        }
    }

    // Builds a prefab asset (a template outside the scene; Instantiate makes live copies) from the indented node list.
    static class Prefab
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static Type FindType(string name)
        {
            lock (types)
            {
                if (!types.TryGetValue(name, out var t))
                    types[name] = t = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                        .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                        .FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
                return t;
            }
        }

        public static GameObject Load(string file)
        {
            var stack = new List<GameObject>();
            var refs = new List<(Component c, MemberInfo m, string path)>();
            GameObject root = null;
            foreach (var raw in File.ReadAllLines(file, Encoding.UTF8))
            {
                if (raw.Trim() == "" || raw.TrimStart().StartsWith("#")) continue;
                int depth = (raw.Length - raw.TrimStart(' ').Length) / 2;
                var tokens = Tokens(raw.Trim());
                var go = new GameObject(tokens[0], true);
                if (root == null) { root = go; depth = 0; }
                else
                {
                    depth = Math.Max(1, Math.Min(depth, stack.Count));
                    go.transform.Link(stack[depth - 1].transform);
                }
                stack.RemoveRange(depth, stack.Count - depth);
                stack.Add(go);
                foreach (var tok in tokens.Skip(1).Where(t => !t.Contains("=")))
                {
                    var type = FindType(tok);
                    if (type == null) Debug.LogError($"{file}: no component type {tok}");
                    else if (type != typeof(Transform)) go.AddComponent(type);
                }
                foreach (var tok in tokens.Skip(1).Where(t => t.Contains("=")))
                {
                    int eq = tok.IndexOf('=');
                    string key = tok.Substring(0, eq), value = tok.Substring(eq + 1);
                    if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"') value = value.Substring(1, value.Length - 2);
                    try { Set(go, key, value, refs); }
                    catch (Exception e) { Debug.LogError($"{file}: {go.name} {key}={value}: {e.Message}"); }
                }
            }
            if (root == null) return null;
            foreach (var (c, m, path) in refs)
            {
                var t = path == "" ? root.transform : root.transform.Find(path);
                var mt = m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType;
                object target = t == null ? null : mt == typeof(GameObject) ? (object)t.gameObject : t.gameObject.GetComponent(mt);
                if (target == null) Debug.LogError($"{file}: @{path} has no {mt.Name}");
                else if (m is FieldInfo fi) fi.SetValue(c, target);
                else ((PropertyInfo)m).SetValue(c, target);
            }
            return root;
        }

        static void Set(GameObject go, string key, string value, List<(Component, MemberInfo, string)> refs)
        {
            var tr = go.transform;
            switch (key)
            {
                case "active": go.self = bool.Parse(value); return;
                case "pos": tr.localPosition = (Vector3)Convert(value, typeof(Vector3)); return;
                case "scale": tr.localScale = (Vector3)Convert(value, typeof(Vector3)); return;
                case "layer": go.layer = int.Parse(value); return;
                case "tag": go.tag = value; return;
            }
            int dot = key.IndexOf('.');
            if (dot < 0) throw new ArgumentException("unknown key");
            var type = FindType(key.Substring(0, dot)) ?? throw new ArgumentException("no component type " + key.Substring(0, dot));
            var c = go.GetComponent(type) ?? throw new ArgumentException("no " + type.Name + " on the node");
            var member = (MemberInfo)type.GetField(key.Substring(dot + 1)) ?? type.GetProperty(key.Substring(dot + 1))
                ?? throw new ArgumentException("no member " + key.Substring(dot + 1));
            if (value.StartsWith("@")) { refs.Add((c, member, value.Substring(1))); return; }
            if (member is FieldInfo f) f.SetValue(c, Convert(value, f.FieldType));
            else ((PropertyInfo)member).SetValue(c, Convert(value, ((PropertyInfo)member).PropertyType));
        }

        static object Convert(string value, Type type)
        {
            var inv = CultureInfo.InvariantCulture;
            float[] F() => value.Split(',').Select(s => float.Parse(s.Trim(), inv)).ToArray();
            if (type == typeof(string)) return value;
            if (type.IsEnum) return Enum.Parse(type, value, true);
            if (type == typeof(Color)) { var f = F(); return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1); }
            if (type == typeof(Vector2)) { var f = F(); return new Vector2(f[0], f[1]); }
            if (type == typeof(Vector3)) { var f = F(); return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0); }
            return System.Convert.ChangeType(value, type, inv);
        }

        static List<string> Tokens(string line)
        {
            var list = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false;
            foreach (char ch in line)
            {
                if (ch == '"') quoted = !quoted;
                if (!quoted && char.IsWhiteSpace(ch)) { if (sb.Length > 0) { list.Add(sb.ToString()); sb.Clear(); } continue; }
                sb.Append(ch);
            }
            if (sb.Length > 0) list.Add(sb.ToString());
            return list;
        }
    }
}
