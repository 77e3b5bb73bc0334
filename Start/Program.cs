// The start: does the engine's part (StreamingAssets, the server setting, the scenes) and reads the device's commands from standard input.
extern alias server;
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using UnityEngine;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.UIView;
using Assets.Script.UIView.Login;
using Assets.Script.UIView.Popup;
using Assets.Script.Logic.Models;

public static class Program
{
    static System.Collections.Generic.Dictionary<string, Type> scripts;

    static void Main(string[] args)
    {
        Setup(args);
        Commands(Console.In);
        Environment.Exit(0);
    }

    /// <summary>The engine's part: StreamingAssets, the server setting (and the stand-in server), the platform's user, the script index, the login scene.</summary>
    public static void Setup(string[] args)
    {
        string top = FindTop();
        Application.streamingAssetsPath = Path.Combine(top, "StreamingAssets");

        // the one setting: the server's address and port (args, else START_SERVER, else 127.0.0.1:7000)
        string setting = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("START_SERVER");
        if (string.IsNullOrEmpty(setting)) setting = "127.0.0.1:" + server::GameServer.Server.默认登陆端口;
        string[] hp = setting.Split(':');
        SharedGlobalParams.LoginHost = hp[0];
        SharedGlobalParams.LoginPort = hp.Length > 1 ? int.Parse(hp[1]) : server::GameServer.Server.默认登陆端口;
        // the platform's user that its sign-in signs in (args' second, else START_USER; none: the sign-in is cancelled)
        AndroidJavaObject.PlatformUser = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("START_USER");
        if (!Listening(SharedGlobalParams.LoginHost, SharedGlobalParams.LoginPort))
        {
            new server::GameServer.Server().Start(SharedGlobalParams.LoginPort, SharedGlobalParams.LoginPort + 1);
            Console.WriteLine("started the stand-in server on " + SharedGlobalParams.LoginPort + "/" + (SharedGlobalParams.LoginPort + 1) + " (update server on " + (SharedGlobalParams.LoginPort + 2) + ")");
        }

        Indexes();
        EngineLoop.SceneBuilder = BuildScene;
        BuildScene("Login");
    }

    /// <summary>The prefabs as the editor made them: the script indexes and the editor index under Application.streamingAssetsPath.</summary>
    public static void Indexes()
    {
        // the login prefab runs its update check (更新流程): the update server is the setting's, never the address that the code names
        LoginUIView.更新服地址 = "http://" + SharedGlobalParams.LoginHost + ":" + (SharedGlobalParams.LoginPort + 2) + "/";
        // the script indexes: a prefab placeholder carries the script that UIScriptIndex.idx (screens), ModelMonoIndex.idx (models) or ResourcesScriptIndex.idx (Resources.Load's prefabs) names for it
        scripts = typeof(LoginLogicModel).Assembly.GetTypes().Concat(typeof(Camera).Assembly.GetTypes()).Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract).GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());
        var index = new[] { "UIScriptIndex.idx", "ModelMonoIndex.idx", "ResourcesScriptIndex.idx" }.SelectMany(f => File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, f)))
            .Select(l => l.Split(' ')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
        EngineLoop.PrefabScript = n => index.TryGetValue(n, out var s) && scripts.TryGetValue(s, out var t) ? t : null;
        // what the editor set on the prefabs beyond their script (UIEditorIndex.idx, a line each): "PREFAB/FIELD N [COMPONENT...]" gives an array field
        // N blank elements FIELD0.. carrying the element type (and the components named); "PREFAB/PATH METHOD" sends the click of the object at PATH
        // (a toggle, an input: its change) to METHOD of the prefab's script, the object made blank where the script names no field for it; "PREFAB/PATH
        // COMPONENT [FIELD=VALUE...]" gives the prefab a part at PATH that its script names no field for, carrying COMPONENT with those values;
        // "PREFAB/PATH grouped [COMPONENT]" puts the object at PATH in a blank group of its own (carrying COMPONENT, a widget for a widget's
        // parent), as the prefab's layout holds it (the screen shows and hides the group);
        // "PREFAB/PATH" alone a blank part that the script finds by its name (a name may hold a bracketed part after a space); "PREFAB/ tagged TAG" the prefab's tag;
        // "PREFAB/PATH hidden" a part that the editor left inactive (a template until the screen shows a copy); "PREFAB/PATH under PART" a part
        // that the prefab holds inside another (it shows and hides with it)
        var edits = File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "UIEditorIndex.idx"))
            .Select(l => System.Text.RegularExpressions.Regex.Match(l.Trim(), @"^((?:[^ (]| ?\([^)]*\))+) ?(.*)$")).Where(m => m.Success)
            .Select(m => new[] { m.Groups[1].Value }.Concat(m.Groups[2].Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)).ToArray()).ToList();
        EngineLoop.PrefabMade = g => { foreach (var e in edits.Where(e => e[0].StartsWith(g.name + "/"))) EditorSet(g, e[0].Substring(g.name.Length + 1), e.Skip(1).ToArray()); };
    }

    /// <summary>The device: one command a line until quit or the end of the input.</summary>
    public static void Commands(TextReader input)
    {
        string line;
        while ((line = input.ReadLine()) != null)
        {
            string[] w = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            try
            {
                switch (w[0])
                {
                    case "quit": return;
                    case "frames": Frames(w[1]); break;
                    case "tap": Console.WriteLine(UICamera.Tap(Find(w[1])) ? "tapped" : "not there: " + w[1]); break;
                    case "hold": UICamera.Notify(Find(w[1]), "OnPress", true); Frames(w[2]); UICamera.Notify(Find(w[1]), "OnPress", false); break;
                    case "type":
                        Console.WriteLine(UICamera.Type(Find(w[1]), w.Length > 2 ? w[2] : "", false) ? "typed" : "not there: " + w[1]); break;
                    case "key":
                        var key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
                        if (w.Length < 3) { Input.PressKey(key); break; }
                        Input.HoldKey(key, true); Frames(w[2]); Input.HoldKey(key, false); break;
                    case "popup": Console.WriteLine(PopupDialogView.Popup((弹框类型)Enum.Parse(typeof(弹框类型), w[1])) != null ? "popped" : "no popup: " + w[1]); break;
                    case "screens": Screens(); break;
                    default: Console.WriteLine("commands: frames N | tap PATH | hold PATH N | type PATH TEXT | key NAME [N] | popup NAME | screens | quit"); break;
                }
            }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
    }

    // the scene's name to its logic model: the login scene carries LoginLogicModel, the others InSceneLogicModel
    static void BuildScene(string name)
    {
        bool login = name == "Login" || name == "00" || name == "01";
        var go = new GameObject(login ? "LoginLogicModel" : "InSceneLogicModel");
        Component logic = login ? (Component)go.AddComponent<LoginLogicModel>() : go.AddComponent<InSceneLogicModel>();
        EngineLoop.FillEditorFields(logic);
        if (login) new GameObject("PlatformSDKInterface").AddComponent<PlatformSDKInterface>();
        Console.WriteLine("scene " + name + ": " + logic.GetType().Name);
    }

    static void EditorSet(GameObject prefab, string path, string[] what)
    {
        var script = prefab.GetComponent(EngineLoop.PrefabScript(prefab.name) ?? typeof(Transform)) as MonoBehaviour;
        if (what.Length > 0 && int.TryParse(what[0], out int n))
        {
            // the array field of the prefab's script, or of a nested part's (PART/FIELD, such as a list row's)
            int cut = path.LastIndexOf('/');
            var holderT = cut < 0 ? prefab.transform : Part(prefab.transform, path.Substring(0, cut));
            string name = path.Substring(cut + 1);
            var holder = cut < 0 ? script : holderT.GetComponents<MonoBehaviour>().First(c => c.GetType().GetField(name) != null);
            var f = holder.GetType().GetField(name);
            var et = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];     // an array or a List<T>
            var a = Array.CreateInstance(et, n);
            for (int i = 0; i < n; i++)
            {
                var child = new GameObject(name + i);
                child.transform.SetParent(holderT, false);
                foreach (var c in what.Skip(1)) child.AddComponent(scripts[c]);
                a.SetValue(et == typeof(GameObject) ? (object)child : child.GetComponent(et) ?? child.AddComponent(et), i);
            }
            f.SetValue(holder, f.FieldType.IsArray ? a : Activator.CreateInstance(f.FieldType, a));
            return;
        }
        var t = Part(prefab.transform, path);
        if (what.Length == 0) return;
        if (what[0] == "tagged") { t.gameObject.tag = what[1]; return; }
        if (what[0] == "hidden") { t.gameObject.SetActive(false); return; }
        if (what[0] == "under") { t.SetParent(Part(prefab.transform, what[1]), false); return; }
        if (what[0] == "grouped")
        {
            var g = new GameObject(t.name + "组").transform;
            foreach (var c in what.Skip(1)) g.gameObject.AddComponent(scripts[c]);
            g.SetParent(t.parent, false);
            t.SetParent(g, false);
            return;
        }
        if (scripts.TryGetValue(what[0], out var partType))
        {
            var part = t.gameObject.GetComponent(partType) ?? t.gameObject.AddComponent(partType);
            EngineLoop.FillEditorFields(part, prefab.name + "/" + path);
            foreach (var v in what.Skip(1).Select(w => w.Split('=')))
            {
                // a field (the editor's serialized private ones too), else a property such as a button's isEnabled
                var f = partType.GetField(v[0], System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                var ft = f?.FieldType ?? partType.GetProperty(v[0]).PropertyType;
                var value = v[1] == "null" ? null : ft.IsEnum ? Enum.Parse(ft, v[1]) : ft == typeof(System.Collections.Generic.List<string>) ? new System.Collections.Generic.List<string>(v[1].Split(','))
                    : ft == typeof(System.Collections.Generic.List<UISpriteData>) ? v[1].Split(',').Select(n => new UISpriteData { name = n }).ToList()     // an atlas's sprites by name
                    : ft.IsArray ? Values(ft.GetElementType(), v[1].Split(';'))     // values a;b;c, positions x,y;x,y or x,y,z;x,y,z
                    : ft == typeof(Vector2) || ft == typeof(Vector3) ? Values(ft, new[] { v[1] }).GetValue(0)     // a position x,y or x,y,z
                    : Convert.ChangeType(v[1], ft);
                // a field the editor left unset has no part: the blank one that the fill gave it goes
                if (value == null && f?.GetValue(part) is Component blank && blank.name == v[0]) UnityEngine.Object.DestroyImmediate(blank.gameObject);
                if (f != null) f.SetValue(part, value); else partType.GetProperty(v[0]).SetValue(part, value);
            }
            return;
        }
        // the script that takes it: the nearest one up from PATH that has METHOD (a list row's own), else the prefab's
        var owner = script;
        for (var up = t; up != null && owner == script; up = up.parent)
            owner = up.GetComponents<MonoBehaviour>().FirstOrDefault(c => Declares(c.GetType(), what[0])) ?? script;
        // a toggle's or an input's change, else the part's click
        var handlers = t.GetComponent<UIToggle>()?.onChange ?? t.GetComponent<UIInput>()?.onChange;
        if (handlers != null) EventDelegate.Add(handlers, new EventDelegate(owner, what[0]));
        else { var m = t.gameObject.AddComponent<UIButtonMessage>(); m.target = owner.gameObject; m.functionName = what[0]; }
    }

    // N frames, each lasting a few milliseconds of real time too, so that the server's answers come in between
    static void Frames(string n)
    {
        for (int i = int.Parse(n); i > 0; i--) { EngineLoop.RunFrame(); System.Threading.Thread.Sleep(2); }
    }

    // a method of the class or of one it derives from, their private ones too, as Unity's messages find it (a room player row's OnAddFirend is its base class's)
    static bool Declares(Type t, string method) => t != null && (t.GetMember(method, System.Reflection.MemberTypes.Method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
        | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly).Length > 0 || Declares(t.BaseType, method));

    static Array Values(Type et, string[] items)
    {
        var a = Array.CreateInstance(et, items.Length);
        for (int i = 0; i < items.Length; i++)
        {
            var n = items[i].Split(',').Select(x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            a.SetValue(et == typeof(Vector2) ? new Vector2(n[0], n[1]) : et == typeof(Vector3) ? new Vector3(n[0], n[1], n[2]) : Convert.ChangeType(n[0], et), i);
        }
        return a;
    }

    // the part at the path under t, made blank where it isn't there
    static Transform Part(Transform t, string path)
    {
        foreach (var n in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
        {
            var c = t.Find(n) ?? t.Find(n + "组/" + n);     // a grouped part sits in its group
            if (c == null) { c = new GameObject(n).transform; c.SetParent(t, false); }
            t = c;
        }
        return t;
    }

    // a step NAME#N is the N-th (from 0) of the parts so named under the one before, as the rows that one template makes; a step =TEXT the first part
    // under the one before that shows a label TEXT (a row by what screens prints, where the rows' order changes)
    static GameObject Find(string path)
    {
        int cut = path.LastIndexOf('/', Math.Max(0, path.IndexOfAny(new[] { '#', '=' })));
        if (path.IndexOfAny(new[] { '#', '=' }) < 0 || cut < 0) return GameObject.Find(path);
        Transform t = GameObject.Find(path.Substring(0, cut))?.transform;
        foreach (string[] step in path.Substring(cut + 1).Split('/').Select(p => p.Split('#')))
            t = step[0].StartsWith("=") ? t?.Cast<Transform>().FirstOrDefault(c => c.GetComponentsInChildren<UILabel>().Any(l => l.text == step[0].Substring(1)))
                : t?.Cast<Transform>().Where(c => c.name == step[0]).ElementAtOrDefault(step.Length > 1 ? int.Parse(step[1]) : 0);
        return t?.gameObject;
    }

    static void Screens()
    {
        var root = SingletonMBT<NGUI2DRootPanel>.Inst;
        if (root == null) { Console.WriteLine("no NGUI2DRootPanel"); return; }
        foreach (Transform t in root.transform)
        {
            if (!t.gameObject.activeInHierarchy) continue;
            var texts = t.GetComponentsInChildren<UILabel>().Where(l => !string.IsNullOrEmpty(l.text))
                .Select(l => PathOf(l.transform, root.transform) + "=\"" + l.text + "\"");
            Console.WriteLine("screen " + t.name + ": " + string.Join(", ", texts));
        }
        // the characters' head texts in the scene (name, level) with where each head stands (x,y: it follows its character), and the floating texts over them (an image number's characters, a text)
        var heads = GameObject.Find("CharaRootNode");
        if (heads != null)
            foreach (Transform h in heads.transform)
                if (h.GetComponent<Assets.Script.Events.FloatingTextEffect>() is Assets.Script.Events.FloatingTextEffect f)
                    Console.WriteLine("float over " + f.挂载对象?.Controller?.name + ": \"" + string.Concat(h.GetComponentsInChildren<SpriteRenderer>().Select(s => s.name).Concat(h.GetComponentsInChildren<TextMesh>().Select(m => m.text))) + "\"");
                else Console.WriteLine("head " + h.name + FormattableString.Invariant($" ({h.localPosition.x:F1},{h.localPosition.y:F1})") + ": " + string.Join(", ", h.GetComponentsInChildren<TextMesh>().Select(m => "\"" + m.text + "\"")));
    }

    static string PathOf(Transform t, Transform top) => (t.parent == null || t.parent == top ? "" : PathOf(t.parent, top) + "/") + t.name + Nth(t);

    // "#N" after the N-th (from 0, N > 0) of the parts so named under one parent, as Find takes it
    static string Nth(Transform t)
    {
        int n = t.parent == null ? 0 : t.parent.Cast<Transform>().Where(c => c.name == t.name).ToList().IndexOf(t);
        return n > 0 ? "#" + n : "";
    }

    static bool Listening(string host, int port)
    {
        try { using (var c = new TcpClient()) return c.ConnectAsync(host, port).Wait(500) && c.Connected; }
        catch { return false; }
    }

    static string FindTop()
    {
        var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        while (d != null && !Directory.Exists(System.IO.Path.Combine(d.FullName, "StreamingAssets"))) d = d.Parent;
        return d != null ? d.FullName : Directory.GetCurrentDirectory();
    }
}
