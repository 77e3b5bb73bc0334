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
using Assets.Script.Logic.Models;

static class Program
{
    static void Main(string[] args)
    {
        string top = FindTop();
        Application.streamingAssetsPath = Path.Combine(top, "StreamingAssets");

        // the one setting: the server's address and port (args, else START_SERVER, else 127.0.0.1:7000)
        string setting = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("START_SERVER");
        if (string.IsNullOrEmpty(setting)) setting = "127.0.0.1:" + server::GameServer.Server.默认登陆端口;
        string[] hp = setting.Split(':');
        SharedGlobalParams.LoginHost = hp[0];
        SharedGlobalParams.LoginPort = hp.Length > 1 ? int.Parse(hp[1]) : server::GameServer.Server.默认登陆端口;
        LoginUIView.更新服地址 = "http://" + SharedGlobalParams.LoginHost + ":" + SharedGlobalParams.LoginPort + "/";
        if (!Listening(SharedGlobalParams.LoginHost, SharedGlobalParams.LoginPort))
        {
            new server::GameServer.Server().Start(SharedGlobalParams.LoginPort, SharedGlobalParams.LoginPort + 1);
            Console.WriteLine("started the stand-in server on " + SharedGlobalParams.LoginPort + "/" + (SharedGlobalParams.LoginPort + 1));
        }

        // the script index: a prefab placeholder carries the script that UIScriptIndex.idx names for it
        var scripts = typeof(LoginLogicModel).Assembly.GetTypes().Where(t => typeof(MonoBehaviour).IsAssignableFrom(t)).GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());
        var index = File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "UIScriptIndex.idx")).Select(l => l.Split(' ')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
        EngineLoop.PrefabScript = n => index.TryGetValue(n, out var s) && scripts.TryGetValue(s, out var t) ? t : null;
        EngineLoop.SceneBuilder = BuildScene;
        BuildScene("Login");

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] w = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            try
            {
                switch (w[0])
                {
                    case "quit": Environment.Exit(0); break;
                    case "frames": for (int i = int.Parse(w[1]); i > 0; i--) EngineLoop.RunFrame(); break;
                    case "tap": Console.WriteLine(UICamera.Tap(Find(w[1])) ? "tapped" : "not there: " + w[1]); break;
                    case "type":
                        Console.WriteLine(UICamera.Type(Find(w[1]), w.Length > 2 ? w[2] : "", false) ? "typed" : "not there: " + w[1]); break;
                    case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); break;
                    case "screens": Screens(); break;
                    default: Console.WriteLine("commands: frames N | tap PATH | type PATH TEXT | key NAME | screens | quit"); break;
                }
            }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
        Environment.Exit(0);
    }

    // the scene's name to its logic model: the login scene carries LoginLogicModel, the others InSceneLogicModel
    static void BuildScene(string name)
    {
        bool login = name == "Login" || name == "00" || name == "01";
        var go = new GameObject(login ? "LoginLogicModel" : "InSceneLogicModel");
        Component logic = login ? (Component)go.AddComponent<LoginLogicModel>() : go.AddComponent<InSceneLogicModel>();
        EngineLoop.FillEditorFields(logic);
        Console.WriteLine("scene " + name + ": " + logic.GetType().Name);
    }

    static GameObject Find(string path) => GameObject.Find(path);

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
    }

    static string PathOf(Transform t, Transform top) => t.parent == null || t.parent == top ? t.name : PathOf(t.parent, top) + "/" + t.name;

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
