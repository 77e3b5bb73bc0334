// Stand-in for the Unity engine: yield instructions, WWW, AssetBundle (a text file, one asset a line: name and type), Resources and TextAsset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal float waitUntil;
        internal bool done;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public class TextAsset : Object
    {
        internal byte[] data = new byte[0];
        public TextAsset() { }
        internal TextAsset(string name, byte[] data) { this.name = name; this.data = data; }
        public string text => Encoding.UTF8.GetString(data);
        public byte[] bytes => data;
    }

    /// <summary>Reads a file from a path or a file:// address; other addresses answer with an error (no network here).</summary>
    public class WWW : IDisposable
    {
        byte[] data;
        AssetBundle bundle;
        public string url { get; }
        public string error { get; }
        /// <summary>
        /// Every request finishes inside the constructor, so isDone and progress never change;
        /// Unity's WWW completes over later frames.
        /// </summary>
        public bool isDone => true;
        public float progress => 1;
        public int size => bytes.Length;
        public int bytesDownloaded => bytes.Length;
        public float uploadProgress => 1;
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();

        public WWW(string url)
        {
            this.url = url;
            var path = LocalPath(url);
            if (path == null) error = "Couldn't resolve host: " + url;
            else if (!File.Exists(path)) error = "404 Not Found: " + path;
            else data = File.ReadAllBytes(path);
        }
        /// <summary>
        /// The post data and the form are ignored, so this is a plain read of url, where Unity
        /// would send a POST.
        /// </summary>
        public WWW(string url, byte[] postData) : this(url) { }
        public WWW(string url, WWWForm form) : this(url) { }

        internal static string LocalPath(string url)
        {
            if (url.StartsWith("jar:")) url = url.Substring(4);
            if (url.StartsWith("file://")) return Uri.UnescapeDataString(url.Substring(7).Replace("file://", ""));
            return url.Contains("://") ? null : url;
        }

        public byte[] bytes => data ?? new byte[0];
        public string text => data == null ? "" : Encoding.UTF8.GetString(data);
        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && data != null) bundle = AssetBundle.FromText(Path.GetFileNameWithoutExtension(LocalPath(url)), text);
                return bundle;
            }
        }
        public Texture2D texture { get { var t = new Texture2D(2, 2); if (data != null) t.LoadImage(data); return t; } }
        /// <summary>
        /// A blank clip that carries only the name; Unity decodes the downloaded audio.
        /// </summary>
        public AudioClip audioClip => new AudioClip { name = Path.GetFileNameWithoutExtension(url) };
        public AudioClip GetAudioClip(bool threeD) => audioClip;
        public void LoadImageIntoTexture(Texture2D tex) { if (data != null) tex.LoadImage(data); }
        public void Dispose() { data = null; }
        /// <summary>
        /// version is ignored and nothing is cached; Unity keeps the bundle in its cache and reuses
        /// it for the same version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);
        public static string EscapeURL(string s) => Uri.EscapeDataString(s);
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s);
    }

    public class WWWForm
    {
        internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        public void AddField(string name, string value) => fields[name] = value;
        public void AddField(string name, int value) => fields[name] = value.ToString();
        /// <summary>
        /// Binary fields are dropped, so data carries only the text fields; Unity adds them to a
        /// multipart form.
        /// </summary>
        public void AddBinaryData(string name, byte[] contents) { }
        public void AddBinaryData(string name, byte[] contents, string fileName, string mimeType) { }
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(p => WWW.EscapeURL(p.Key) + "=" + WWW.EscapeURL(p.Value)).ToArray()));
        public Dictionary<string, string> headers { get; } = new Dictionary<string, string>();
    }

    /// <summary>An asset bundle: a text file, one asset a line, its name and then its type (Material, Texture2D, TextAsset, GameObject...).
    /// Its assets are blank placeholders of that name; a GameObject asset is a prefab placeholder.</summary>
    public class AssetBundle : Object
    {
        readonly List<KeyValuePair<string, Type>> entries = new List<KeyValuePair<string, Type>>();
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        internal static AssetBundle FromText(string name, string text)
        {
            var b = new AssetBundle { name = name };
            foreach (var raw in text.Split('\n'))
            {
                var line = raw.Trim();
                int sp = line.LastIndexOfAny(new[] { ' ', '\t' });
                if (line.Length == 0 || line.StartsWith("#") || sp < 0) continue;
                var type = EngineLoop.FindType(line.Substring(sp + 1)) ?? typeof(Object);
                b.entries.Add(new KeyValuePair<string, Type>(line.Substring(0, sp).Trim(), type));
            }
            return b;
        }
        public static AssetBundle CreateFromFile(string path) => File.Exists(path) ? FromText(Path.GetFileNameWithoutExtension(path), File.ReadAllText(path)) : null;
        public static AssetBundle LoadFromFile(string path) => CreateFromFile(path);
        public static AssetBundle CreateFromMemoryImmediate(byte[] binary) => FromText("", Encoding.UTF8.GetString(binary));

        public Object mainAsset => entries.Count == 0 ? null : Get(entries[0]);
        public bool Contains(string name) => entries.Any(e => e.Key == name);
        public string[] GetAllAssetNames() => entries.Select(e => e.Key).ToArray();

        Object Get(KeyValuePair<string, Type> e)
        {
            var key = e.Key + "\n" + e.Value.FullName;
            if (!loaded.TryGetValue(key, out var o)) loaded[key] = o = Resources.Blank(e.Key, e.Value, null);
            return o;
        }
        public Object Load(string name) => entries.Where(e => e.Key == name).Select(Get).FirstOrDefault();
        public Object Load(string name, Type type) => entries.Where(e => e.Key == name && type.IsAssignableFrom(e.Value)).Select(Get).FirstOrDefault();
        public T Load<T>(string name) where T : Object => (T)Load(name, typeof(T));
        public Object LoadAsset(string name) => Load(name);
        public Object LoadAsset(string name, Type type) => Load(name, type);
        public T LoadAsset<T>(string name) where T : Object => Load<T>(name);
        /// <summary>
        /// Loads at once and returns a finished request; Unity's load runs over later frames.
        /// </summary>
        public AssetBundleRequest LoadAsync(string name, Type type) => new AssetBundleRequest { asset = Load(name, type), isDone = true, progress = 1 };
        public Object[] LoadAll() => entries.Select(Get).ToArray();
        public Object[] LoadAll(Type type) => entries.Where(e => type.IsAssignableFrom(e.Value)).Select(Get).ToArray();
        public Object[] LoadAllAssets() => LoadAll();
        /// <summary>
        /// With false the cache is only cleared, so the bundle still hands out fresh placeholders;
        /// in Unity an unloaded bundle can load nothing more.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var o in loaded.Values) o.destroyed = true;
            loaded.Clear();
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        // A blank placeholder asset of this name and type; a GameObject is a prefab placeholder carrying its script.
        internal static Object Blank(string name, Type type, byte[] data)
        {
            if (type == typeof(GameObject)) return EngineLoop.MakePrefab(name);
            if (type == typeof(TextAsset)) return new TextAsset(name, data ?? new byte[0]);
            if (typeof(Component).IsAssignableFrom(type)) { var g = EngineLoop.MakePrefab(name); return g.GetComponent(type) ?? g.AddComponent(type); }     // the prefab's own (as the editor set it), else a blank one
            if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) type = typeof(Object);
            var o = (Object)Activator.CreateInstance(type);
            o.name = name;
            return o;
        }

        static string FileOf(string path)
        {
            var dir = Path.Combine(Application.streamingAssetsPath, "Resources");
            var full = Path.Combine(dir, path);
            if (File.Exists(full)) return full;
            var parent = Path.GetDirectoryName(full);
            return Directory.Exists(parent) ? Directory.GetFiles(parent, Path.GetFileName(full) + ".*").FirstOrDefault() : null;
        }

        /// <summary>A file StreamingAssets/Resources/path.* is a TextAsset, or a blank asset of the engine type that its extension
        /// names (RT_CharacterBG.Mesh); other paths give a blank placeholder of the asked type (a prefab placeholder when no type is asked).</summary>
        public static Object Load(string path) => Load(path, null);
        public static Object Load(string path, Type type)
        {
            var file = FileOf(path);
            var named = file == null ? null : EngineLoop.FindType(Path.GetExtension(file).TrimStart('.'));
            if (named != null && typeof(Object).IsAssignableFrom(named)) return type == null || type.IsAssignableFrom(named) ? Blank(Path.GetFileName(path), named, null) : null;
            if (file != null && (type == null || type == typeof(TextAsset) || type == typeof(Object))) return new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
            if (type == typeof(TextAsset)) return null;
            // A path with no file still gives a placeholder; Unity's Resources.Load gives null for
            // a missing resource.
            return Blank(Path.GetFileName(path), type == null || type == typeof(Object) ? typeof(GameObject) : type, null);
        }
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object LoadAssetAtPath(string path, Type type) => Load(Path.ChangeExtension(path, null), type);
        /// <summary>
        /// Always empty here, whereas Unity loads every asset of that type under the folder.
        /// </summary>
        public static Object[] LoadAll(string path, Type type) => new Object[0];
        public static ResourceRequest LoadAsync(string path) => new ResourceRequest { asset = Load(path), isDone = true, progress = 1 };
        /// <summary>
        /// Does nothing; Unity unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object asset) { }
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1 };
        public static Object[] FindObjectsOfTypeAll(Type type) => Object.FindObjectsOfType(type);
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Caching
    {
        /// <summary>
        /// Clears nothing; Unity deletes the cached bundles.
        /// </summary>
        public static bool CleanCache() => true;
        public static bool ready => true;
        public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;
    }
}
