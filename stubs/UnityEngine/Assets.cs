// Stand-in for the Unity engine: Resources, TextAsset, AssetBundle and WWW, reading files.
//
// Views (prefabs) are text files ("*.view" under Data/Resources, or the bytes of a bundle file)
// read by ViewLoader, one object a line:
//   <path>[ !][ pos=x,y,z][ scale=x,y,z][ layer=n] [| <Component> field=value ...]...
// <path> is the object's names from the view's root, separated by '/'; the first line is the
// root. '!' makes the object start inactive. Each '|' adds a component by class name (the
// engine's, a library's or the game's) and sets its fields or properties: numbers, true/false,
// enum names, text ("..." when it holds spaces), vectors and colours as x,y,z / r,g,b,a, and
// other objects of the view by their path as @path. Lines starting with '#' are comments.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        public TextAsset(byte[] bytes) { m_bytes = bytes ?? new byte[0]; }
        public byte[] bytes { get { return m_bytes; } }
        public string text { get { return Encoding.UTF8.GetString(m_bytes).TrimStart('\uFEFF'); } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        public static string RootPath { get { return Path.GetFullPath(Path.Combine(Application.dataPath, "../Data/Resources")); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            string key = path + "|" + type.FullName;
            if (s_cache.TryGetValue(key, out Object cached) && cached) return cached;
            Object o = LoadFile(Path.Combine(RootPath, path), path, type);
            if (o != null) s_cache[key] = o;
            return o;
        }
        public static Object LoadAssetAtPath(string assetPath, Type type) { return LoadFile(Path.Combine(Path.GetDirectoryName(Application.dataPath), assetPath), Path.GetFileNameWithoutExtension(assetPath), type); } // editor: "Assets/..." beside dataPath
        /// <summary>
        /// Unloads nothing and hands back an operation whose isDone is already true; Unity frees
        /// the assets that nothing references any more and completes the operation asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

        // The player's file system (Windows) ignores case: a path that is not found as written is
        // looked up folder by folder without regard to case.
        internal static string ResolvePath(string path)
        {
            if (File.Exists(path) || Directory.Exists(path)) return path;
            string full = Path.GetFullPath(path);
            string dir = Path.GetDirectoryName(full);
            if (dir == null || dir == full) return path;
            dir = ResolvePath(dir);
            if (!Directory.Exists(dir)) return path;
            string name = Path.GetFileName(full);
            string match = Directory.EnumerateFileSystemEntries(dir).FirstOrDefault(e => string.Equals(Path.GetFileName(e), name, StringComparison.OrdinalIgnoreCase));
            return match ?? path;
        }

        internal static Object LoadFile(string fullNoExt, string name, Type type)
        {
            string file = null;
            foreach (string ext in new[] { ".view", ".txt", ".xml", ".bytes", ".json", ".ini", ".png", ".jpg", "" })
                if (File.Exists(ResolvePath(fullNoExt + ext))) { file = ResolvePath(fullNoExt + ext); break; }
            if (file == null) return null;
            byte[] bytes = File.ReadAllBytes(file);
            return FromBytes(bytes, Path.GetFileNameWithoutExtension(name), type, file.EndsWith(".view"));
        }

        internal static Object FromBytes(byte[] bytes, string name, Type type, bool isView)
        {
            Object o;
            // A texture is decoded from the file bytes, as Unity would load it. An audio clip, in
            // the next branch, is different: it is a silent one-channel clip of 44100 samples that
            // never reads the bytes, where Unity plays the sound stored in the asset.
            if (typeof(Texture).IsAssignableFrom(type)) { var t = new Texture2D(2, 2); t.LoadImage(bytes); o = t; }
            else if (typeof(AudioClip).IsAssignableFrom(type)) o = AudioClip.Create(name, 44100, 1, 44100, false);
            else if (typeof(TextAsset) == type || !(isView || ViewLoader.LooksLikeView(bytes))) o = new TextAsset(bytes);
            else
            {
                GameObject view = ViewLoader.Parse(Encoding.UTF8.GetString(bytes), name);
                o = type == typeof(Object) || type == typeof(GameObject) ? (Object)view : view.GetComponent(type);
            }
            if (o != null) o.name = name;
            return type.IsInstanceOfType(o) ? o : null;
        }
    }

    public static class ViewLoader
    {
        public static bool LooksLikeView(byte[] bytes)
        {
            if (bytes.Length == 0 || bytes.Length > 4 << 20 || bytes.Contains((byte)0)) return false;
            string first = Encoding.UTF8.GetString(bytes).Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0 && !l.StartsWith("#"));
            return first != null && !first.StartsWith("<") && (first.Contains(" | ") || !first.Contains(' '));
        }

        public static GameObject Parse(string text, string fallbackName)
        {
            GameObject root = null;
            var byPath = new Dictionary<string, GameObject>();
            var fields = new List<(Component c, string field, string value)>();
            foreach (string raw in text.Replace("\r", "").Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] parts = SplitOutside(line, '|');
                List<string> head = Tokens(parts[0]);
                string path = head[0];
                string name = path.Substring(path.LastIndexOf('/') + 1);
                var go = new GameObject(name, true);
                if (root == null) root = go;
                else
                {
                    int cut = path.LastIndexOf('/');
                    string parentPath = cut < 0 ? "" : path.Substring(0, cut);
                    Transform parent = parentPath.Length == 0 ? root.transform : byPath.TryGetValue(parentPath, out GameObject p) ? p.transform : root.transform;
                    go.transform.SetParentRaw(parent);
                }
                byPath[path] = go;
                if (go == root) byPath[""] = go;
                foreach (string tok in head.Skip(1))
                {
                    if (tok == "!") { go.m_activeSelf = false; continue; }
                    int eq = tok.IndexOf('=');
                    if (eq < 0) continue;
                    string k = tok.Substring(0, eq), v = tok.Substring(eq + 1);
                    if (k == "pos") go.transform.localPosition = (Vector3)Convert(v, typeof(Vector3), null);
                    else if (k == "scale") go.transform.localScale = (Vector3)Convert(v, typeof(Vector3), null);
                    else if (k == "layer") go.layer = int.Parse(v);
                }
                foreach (string spec in parts.Skip(1))
                {
                    List<string> toks = Tokens(spec);
                    if (toks.Count == 0) continue;
                    Type t = EngineLoop.FindType(toks[0]);
                    if (t == null) { Debug.LogWarning("view " + fallbackName + ": no component " + toks[0]); continue; }
                    Component c = t == typeof(Transform) ? go.transform : null;
                    if (c == null) { c = (Component)Activator.CreateInstance(t, true); go.AttachComponent(c); }
                    foreach (string tok in toks.Skip(1))
                    {
                        int eq = tok.IndexOf('=');
                        if (eq > 0) fields.Add((c, tok.Substring(0, eq), tok.Substring(eq + 1)));
                    }
                }
            }
            if (root == null) root = new GameObject(fallbackName, true);
            foreach (var (c, field, value) in fields) Set(c, field, value, byPath);
            return root;
        }

        static void Set(Component c, string member, string value, Dictionary<string, GameObject> byPath)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = c.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(member, all | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(c, Convert(value, f.FieldType, byPath)); return; }
                PropertyInfo p = t.GetProperty(member, all | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite) { p.SetValue(c, Convert(value, p.PropertyType, byPath)); return; }
            }
            Debug.LogWarning("view: " + c.GetType().Name + " has no member " + member);
        }

        static object Convert(string v, Type type, Dictionary<string, GameObject> byPath)
        {
            if (v.StartsWith("@") && byPath != null)
            {
                byPath.TryGetValue(v.Substring(1), out GameObject go);
                if (go == null || type == typeof(GameObject)) return go;
                return type == typeof(Transform) ? go.transform : go.GetComponent(type);
            }
            var inv = CultureInfo.InvariantCulture;
            float[] nums() => v.Split(',').Select(x => float.Parse(x, inv)).ToArray();
            if (type == typeof(string)) return v;
            if (type == typeof(RuntimeAnimatorController)) return new RuntimeAnimatorController { name = v };
            if (type == typeof(Vector3)) { float[] n = nums(); return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0f); }
            if (type == typeof(Vector2)) { float[] n = nums(); return new Vector2(n[0], n[1]); }
            if (type == typeof(Vector4)) { float[] n = nums(); return new Vector4(n[0], n[1], n[2], n[3]); }
            if (type == typeof(Color)) { float[] n = nums(); return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f); }
            if (type == typeof(List<string>) || type == typeof(string[]))
            {
                var items = v.Split(',').ToList();
                return type == typeof(string[]) ? (object)items.ToArray() : items;
            }
            if (type.IsEnum) return Enum.Parse(type, v, true);
            return System.Convert.ChangeType(v, type, inv);
        }

        // Splits at a separator that is not inside quotes.
        static string[] SplitOutside(string s, char sep)
        {
            var parts = new List<string>();
            var cur = new StringBuilder();
            bool quoted = false;
            foreach (char ch in s)
            {
                if (ch == '"') quoted = !quoted;
                if (ch == sep && !quoted) { parts.Add(cur.ToString()); cur.Clear(); }
                else cur.Append(ch);
            }
            parts.Add(cur.ToString());
            return parts.ToArray();
        }
        // Words separated by spaces; "..." keeps spaces (the quotes are dropped).
        static List<string> Tokens(string s)
        {
            var list = new List<string>();
            var cur = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char ch in s.Trim())
            {
                if (ch == '"') { quoted = !quoted; any = true; continue; }
                if (ch == ' ' && !quoted) { if (any) list.Add(cur.ToString()); cur.Clear(); any = false; continue; }
                cur.Append(ch); any = true;
            }
            if (any) list.Add(cur.ToString());
            return list;
        }
    }

    public class AssetBundleRequest : AsyncOperation { public Object asset { get; internal set; } }

    // A bundle file: a view's text (its main asset is that view) or any other bytes (a text asset).
    public class AssetBundle : Object
    {
        readonly byte[] m_bytes;
        Object m_main;
        internal AssetBundle(byte[] bytes, string name) { m_bytes = bytes; this.name = name; }
        public Object mainAsset { get { return m_main ?? (m_main = Resources.FromBytes(m_bytes, name, typeof(Object), false)); } }
        public Object Load(string name, Type type) { return type.IsInstanceOfType(mainAsset) ? mainAsset : Resources.FromBytes(m_bytes, name, type, false); }
        /// <summary>
        /// Loads before returning, so the request already has isDone true and its asset set; in
        /// Unity the request completes asynchronously over later frames.
        /// </summary>
        public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest { asset = Load(name, type), isDone = true }; }
        /// <summary>
        /// Keeps everything and ignores the argument; Unity's Unload frees the bundle's data and,
        /// given true, also destroys the objects loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();
    }

    // Reads "file://" URLs and plain paths at once; fetches "http(s)://" URLs on a worker.
    public class WWW : IDisposable
    {
        static readonly HttpClient s_http = new HttpClient();
        volatile bool m_done;
        byte[] m_bytes;
        string m_error;
        AssetBundle m_bundle;

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                Task.Run(async () =>
                {
                    try
                    {
                        HttpResponseMessage r = form == null ? await s_http.GetAsync(url) : await s_http.PostAsync(url, new FormUrlEncodedContent(form.Fields));
                        m_bytes = await r.Content.ReadAsByteArrayAsync();
                        if (!r.IsSuccessStatusCode) m_error = (int)r.StatusCode + " " + r.ReasonPhrase;
                    }
                    catch (Exception e) { m_error = e.Message; }
                    m_done = true;
                });
                return;
            }
            string path = Resources.ResolvePath(url.StartsWith("file://") ? url.Substring(7) : url);
            if (File.Exists(path)) m_bytes = File.ReadAllBytes(path);
            else m_error = "Couldn't open file " + path;
            m_done = true;
        }

        public string url { get; private set; }
        public bool isDone { get { return m_done; } }
        public string error { get { return m_done ? m_error : null; } }
        public byte[] bytes { get { return m_done ? m_bytes ?? new byte[0] : new byte[0]; } }
        public Texture2D texture { get { var t = new Texture2D(2, 2); if (m_bytes != null) t.LoadImage(m_bytes); return t; } }
        public AudioClip audioClip { get { return GetAudioClip(false); } }
        /// <summary>
        /// Gives a silent clip named after the URL's file and ignores threeD; the downloaded bytes
        /// are only checked for being there. Unity's decodes the downloaded audio.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD) { return m_bytes == null ? null : AudioClip.Create(Path.GetFileNameWithoutExtension(url), 44100, 1, 44100, false); }
        public AssetBundle assetBundle
        {
            get
            {
                if (m_bundle == null && m_bytes != null && m_error == null)
                    m_bundle = new AssetBundle(m_bytes, Path.GetFileNameWithoutExtension(url.Replace('\\', '/')));
                return m_bundle;
            }
        }
        /// <summary>
        /// Does nothing, not even stopping a download still running on the worker; Unity's Dispose
        /// aborts a request in progress and frees its resources.
        /// </summary>
        public void Dispose() { }
    }
}
