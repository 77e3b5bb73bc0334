// Stand-in for the Unity engine: the player loop. EngineLoop.RunFrame() runs one frame as Unity does (Start, FixedUpdate, Update,
// Invoke, coroutines, LateUpdate, end of frame, pending Destroy and LoadLevel); the start and the tests call it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>Game seconds that one frame lasts (Time.deltaTime at timeScale 1).</summary>
        public static float FrameStep = 1f / 30f;
        /// <summary>Builds the named scene; the start registers it. Application.LoadLevel calls it after clearing the scene.</summary>
        public static Action<string> SceneBuilder;
        /// <summary>The script that a prefab placeholder of this name carries (from the game's script index); the game side fills it.</summary>
        public static Func<string, Type> PrefabScript;
        /// <summary>Called with each prefab placeholder once it carries its script: the game side adds what the editor set on it (its buttons' messages).</summary>
        public static Action<GameObject> PrefabMade;

        internal static readonly List<GameObject> SceneObjects = new List<GameObject>();
        internal static int buildingAssets;
        static int cloning;   // no Awake before a clone's fields are copied
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        internal static string pendingLevel; internal static bool pendingAdditive; internal static AsyncOperation pendingLevelOp;

        class InvokeEntry { public MonoBehaviour b; public string name; public float at, rate; }

        public static void RunFrame()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameStep;
            // Frame time is fixed here, unlike Unity, which measures real frames: at timeScale 0.5
            // each frame adds 1/60 s to time and timeSinceLevelLoad, while realtimeSinceStartup
            // gains 1/30 s whatever the wall clock did.
            Time.deltaTime = FrameStep * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += FrameStep;
            Time.timeSinceLevelLoad += Time.deltaTime;

            foreach (var b in behaviours.ToArray())
                if (b.live && !b.started && !b.destroyed)
                {
                    b.started = true;
                    if (Call(b, "Start", null, false, out _) is IEnumerator r) StartCoroutine(b, r, "Start");
                }
            // Runs once per frame whatever the time step, unlike Unity, which calls FixedUpdate as
            // many times as fixedDeltaTime fits the elapsed time, sometimes none.
            Broadcast("FixedUpdate");
            Triggers.Step();
            Resume(w => w is WaitForFixedUpdate);
            foreach (var m in deviceMessages.ToArray()) { deviceMessages.Remove(m); GameObject.Find(m[0])?.SendMessage(m[1], m[2]); }
            Broadcast("Update");
            foreach (var i in invokes.ToArray())
            {
                if (Time.time < i.at || !invokes.Contains(i)) continue;
                if (i.rate < 0) invokes.Remove(i); else i.at += Math.Max(i.rate, 1e-4f);
                if (!i.b.destroyed) Call(i.b, i.name, null, false, out _);
            }
            Resume(w => !(w is WaitForFixedUpdate) && !(w is WaitForEndOfFrame));
            Broadcast("LateUpdate");
            // the enabled cameras render (nothing is drawn): their live scripts get OnPreRender and OnRenderImage(target, null)
            foreach (var cam in Camera.allCameras)
                foreach (var b in cam.GetComponents<MonoBehaviour>().Where(c => c.live && c.started && !c.destroyed))
                {
                    Call(b, "OnPreRender", null, false, out _);
                    try { b.GetType().GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(RenderTexture), typeof(RenderTexture) }, null)?.Invoke(b, new object[] { cam.targetTexture, null }); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                }
            Resume(w => w is WaitForEndOfFrame);

            // a Destroy asked for by an OnDestroy of this pass is done in the same pass, as in Unity
            for (var due = doomed.Where(d => d.Value <= Time.time).ToArray(); due.Length > 0; due = doomed.Where(d => d.Value <= Time.time).ToArray())
                foreach (var d in due) { doomed.Remove(d); DestroyNow(d.Key); }
            if (pendingLevel != null)
            {   // an async load waits at 0.9 until its scene may be activated, as in Unity
                if (pendingLevelOp != null && !pendingLevelOp.allowSceneActivation) pendingLevelOp.progress = 0.9f;
                else LoadPendingLevel();
            }
            Input.EndFrame();
        }

        static readonly List<string[]> deviceMessages = new List<string[]>();
        /// <summary>The device's UnitySendMessage: the GameObject so named gets the message on the frame loop, before the next Update.</summary>
        internal static void UnitySendMessage(string objectName, string methodName, string message) => deviceMessages.Add(new[] { objectName, methodName, message });

        static void Broadcast(string message)
        {
            foreach (var b in behaviours.ToArray())
                if (b.live && b.started && !b.destroyed) Call(b, message, null, false, out _);
        }

        // ---- messages, found by name on the script's own classes (private ones too) ----
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> methodCache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();
        static MethodInfo[] Methods(Type t, string name)
        {
            var key = new KeyValuePair<Type, string>(t, name);
            if (methodCache.TryGetValue(key, out var ms)) return ms;
            var found = new List<MethodInfo>();
            for (var k = t; k != null && k.Assembly != typeof(Object).Assembly; k = k.BaseType)
                found.AddRange(k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !found.Any(f => f.GetParameters().Length == m.GetParameters().Length)));
            return methodCache[key] = found.ToArray();
        }

        internal static object Call(Component target, string name, object arg, bool hasArg, out bool found)
        {
            var ms = Methods(target.GetType(), name);
            found = ms.Length > 0;
            if (!found) return null;
            var m = ms.FirstOrDefault(x => x.GetParameters().Length == (hasArg ? 1 : 0)) ?? ms[0];
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        internal static void Send(GameObject g, string name, object value, SendMessageOptions options)
        {
            bool any = false;
            if (g != null && g.activeInHierarchy)
                foreach (var c in g.comps.ToArray())
                    if (c is MonoBehaviour && !c.destroyed) { Call(c, name, value, value != null, out bool f); any |= f; }
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        /// <summary>Sends a message (e.g. OnApplicationPause, OnApplicationQuit) to every live script of the scene.</summary>
        public static void SendToAll(string name, object value = null)
        {
            foreach (var b in behaviours.ToArray())
                if (b.live && !b.destroyed) Call(b, name, value, value != null, out _);
        }

        // ---- lifetime: Awake and OnEnable when a component comes alive, OnDisable when it goes ----
        internal static void Refresh(Component c)
        {
            var g = c.go;
            if (g == null || g.isAsset || c.destroyed || cloning > 0) return;
            if (!g.activeInHierarchy)
            {
                if (c.live) { c.live = false; if (c is MonoBehaviour m) { Call(m, "OnDisable", null, false, out _); StopCoroutines(m, x => true); } }
                return;
            }
            if (!(c is MonoBehaviour b)) { c.awoken = c.live = true; return; }
            if (!c.awoken)
            {
                c.awoken = true;
                if (!behaviours.Contains(b)) behaviours.Add(b);
                Call(b, "Awake", null, false, out _);
                if (c.destroyed) return;
            }
            bool shouldLive = b.enabled;
            if (shouldLive == c.live) return;
            c.live = shouldLive;
            Call(b, shouldLive ? "OnEnable" : "OnDisable", null, false, out _);
        }

        internal static void RefreshTree(GameObject g)
        {
            if (g.isAsset) return;
            foreach (var t in g.transform.SelfAndDescendants(true).ToArray())
                foreach (var c in t.gameObject.comps.ToArray()) Refresh(c);
        }

        internal static void DestroyLater(Object o, float t) => doomed.Add(new KeyValuePair<Object, float>(o, Time.time + t));

        internal static void DestroyNow(Object o)
        {
            if ((object)o == null || o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (var child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in g.comps.ToArray()) KillComponent(c);
                g.transform.parent?.children.Remove(g.transform);
                SceneObjects.Remove(g);
                g.destroyed = true;
            }
            else if (o is Transform) DestroyNow(((Transform)o).gameObject);
            else if (o is Component c) { KillComponent(c); c.go.comps.Remove(c); }
            else o.destroyed = true;
        }

        static void KillComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour m)
            {
                if (c.live) Call(m, "OnDisable", null, false, out _);
                if (c.awoken) Call(m, "OnDestroy", null, false, out _);
                StopCoroutines(m, x => true);
                invokes.RemoveAll(i => i.b == m);
                behaviours.Remove(m);
            }
            c.live = false;
            c.destroyed = true;
        }

        static void LoadPendingLevel()
        {
            string level = pendingLevel; var op = pendingLevelOp;
            pendingLevel = null; pendingLevelOp = null;
            if (!pendingAdditive)
                foreach (var g in SceneObjects.ToArray())
                    if (!g.destroyed && g.transform.parent == null && !g.keptOnLoad) DestroyNow(g);
            Application.SetLoadedLevel(level, pendingAdditive);
            SceneBuilder?.Invoke(level);
            if (op != null) { op.progress = 1; op.isDone = true; }
            SendToAll("OnLevelWasLoaded", Application.loadedLevel);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            while (c.stack.Count > 0)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.stack.Clear(); break; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.waitFrame = Time.frameCount;
                if (y is WaitForSeconds s) c.waitUntil = Time.time + s.seconds;
                return;
            }
            c.done = true;
            coroutines.Remove(c);
            foreach (var parent in coroutines.Where(x => x.wait == c).ToArray()) Step(parent);   // the caller goes on in the same frame
        }

        static bool Ready(Coroutine c)
        {
            switch (c.wait)
            {
                case WaitForSeconds _: return Time.time >= c.waitUntil - 1e-5f;
                case Coroutine other: return other.done;
                case WWW w: return w.isDone;
                case AsyncOperation op: return op.isDone;
                case WaitForEndOfFrame _: return true;
                default: return c.waitFrame < Time.frameCount;
            }
        }

        static void Resume(Func<object, bool> kind)
        {
            foreach (var c in coroutines.ToArray())
                if (!c.done && kind(c.wait) && Ready(c) && !c.owner.destroyed) Step(c);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.Where(x => x.owner == owner && which(x)).ToArray()) { c.done = true; coroutines.Remove(c); }
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour b, string name, float time, float rate) =>
            invokes.Add(new InvokeEntry { b = b, name = name, at = Time.time + time, rate = rate });
        internal static void CancelInvoke(MonoBehaviour b, string name) => invokes.RemoveAll(i => i.b == b && (name == null || i.name == name));
        internal static bool IsInvoking(MonoBehaviour b, string name) => invokes.Any(i => i.b == b && (name == null || i.name == name));

        // ---- Instantiate ----
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) { var a = original.CloneAsset(); a.name = original.name + "(Clone)"; return a; }
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            cloning++;
            try
            {
                copy = CopyTree(srcGo, map);
                copy.name = srcGo.name + "(Clone)";
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
                foreach (var pair in map)
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            }
            finally { cloning--; }
            RefreshTree(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag, layer = src.layer, isStatic = src.isStatic };
            g.activeField = src.activeField;
            map[src] = g;
            Transform st = src.transform, t = g.transform;
            map[st] = t;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            foreach (var c in src.comps)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                g.comps.Add(n);
                map[c] = n;
            }
            foreach (var child in src.transform.children)
                if (!child.destroyed) CopyTree(child.gameObject, map).transform.SetParent(t, false);
            return g;
        }

        static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (var k = t; k != null && k != typeof(Component) && k != typeof(Behaviour) && k != typeof(MonoBehaviour); k = k.BaseType)
                foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool engineType = from.GetType().Assembly == typeof(Object).Assembly;
            foreach (var f in Fields(from.GetType()))
                if (engineType ? !f.IsStatic && !f.IsNotSerialized : Serialized(f)) f.SetValue(to, Remap(f.GetValue(from), map, 0));
            if (from is Behaviour fb) ((Behaviour)to).enabled = fb.enabled;
        }

        static object Remap(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var n) ? n : o;
                case string _: return v;
                case Array a:
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(Remap(arr.GetValue(i), map, depth + 1), i);
                    return arr;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) list.Add(Remap(e, map, depth + 1));
                    return list;
            }
            var t = v.GetType();
            if (t.IsClass && t.IsSerializable && depth < 8 && !(v is Delegate))
            {
                var copy = Activator.CreateInstance(t, true);
                for (var k = t; k != null && k != typeof(object); k = k.BaseType)
                    foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(copy, Serialized(f) ? Remap(f.GetValue(v), map, depth + 1) : f.GetValue(v));
                return copy;
            }
            // A public or [SerializeField] value that Unity would not serialize, such as a
            // delegate or an object of a class without [Serializable], reaches the clone as the
            // same reference here. Unity instead leaves such a field of the clone at its own
            // initial value.
            return v;
        }

        // ---- blank placeholders for what the editor would have set ----
        /// <summary>Gives each editor-set field of c (public or [SerializeField], of a GameObject or Component type) that is
        /// still null a blank child object carrying that component, as the scene or prefab would have. Under a prefab's path, a
        /// child whose path (prefab/field/field) PrefabScript names carries that script too (further ones named path#1, path#2),
        /// and its components' fields are filled the same way: the prefab's nested parts, such as a list's row template (a field of
        /// a type that the part itself carries is that component, such as a row's own toggle). A blank part carrying a game's own
        /// script (one in a namespace; NGUI's widgets are in none) gets its fields the same way, as the editor set them: all of
        /// them are in place before the prefab's copy wakes.</summary>
        public static void FillEditorFields(Component c, string path = null) => Fill(c, path, new List<Type>());

        static void Fill(Component c, string path, List<Type> filling)
        {
            filling.Add(c.GetType());
            foreach (var f in Fields(c.GetType()))
            {
                if (!Serialized(f) || f.GetValue(c) != null) continue;
                var t = f.FieldType;
                if (t != typeof(GameObject) && !(typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)) continue;
                var own = path != null && path.Contains("/") && t != typeof(GameObject) ? c.GetComponent(t) : null;
                if (own != null && own != c) { f.SetValue(c, own); continue; }
                var child = new GameObject(f.Name);
                child.transform.SetParent(c.transform, false);
                string at = path + "/" + f.Name;
                var kind = path != null ? PrefabScript?.Invoke(at) : null;     // the part's script where it is of the field's type (a rich text of its own kind)
                f.SetValue(c, t == typeof(GameObject) ? (object)child : child.GetComponent(t) ?? child.AddComponent(kind != null && t.IsAssignableFrom(kind) ? kind : t));
                bool nested = typeof(MonoBehaviour).IsAssignableFrom(t) && t.Namespace != null && t.Assembly != typeof(Object).Assembly && !filling.Contains(t);
                for (int n = 0; path != null && PrefabScript?.Invoke(n == 0 ? at : at + "#" + n) is Type script; n++, nested = true)
                    if (child.GetComponent(script) == null) child.AddComponent(script);
                if (nested)
                    foreach (var part in child.GetComponents<Component>())
                        if (!(part is Transform)) Fill(part, at, filling);
            }
            filling.RemoveAt(filling.Count - 1);
        }

        /// <summary>A prefab placeholder: a GameObject outside the scene carrying the script that PrefabScript names for it.</summary>
        internal static GameObject MakePrefab(string name)
        {
            buildingAssets++;
            try
            {
                var g = new GameObject(name);
                var script = PrefabScript?.Invoke(name);
                if (script != null) FillEditorFields(g.AddComponent(script), name);
                for (int n = 1; script != null && PrefabScript(name + "#" + n) is Type more; n++) if (g.GetComponent(more) == null) g.AddComponent(more);
                PrefabMade?.Invoke(g);
                return g;
            }
            finally { buildingAssets--; }
        }

        internal static Type FindType(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name) ?? a.GetType("UnityEngine." + name)).FirstOrDefault(t => t != null);
    }
}
