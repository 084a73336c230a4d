// The start of the game: loads the scene Logo as Unity would, drives the frame loop and turns typed
// commands into touches, keys, taps and contacts. See README.md for the options and commands.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        string prefs = "runningdog.prefs", server = null, serverData = "game-server.json";
        var serverSettings = new System.Collections.Generic.List<string>();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            string value = args[i + 1];
            switch (args[i])
            {
                case "--prefs": prefs = value; break;
                case "--server": server = value; break;
                case "--server-data": serverData = value; break;
                case "--server-setting": serverSettings.Add(value); break;
                case "--fb-user": Facebook.Unity.FB.UserId = value.Split(':')[0]; Facebook.Unity.FB.UserName = value.Substring(value.IndexOf(':') + 1); break;
                case "--fb-friends": Facebook.Unity.FB.FriendIds = value.Split(',').ToList(); break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
            }
        }

        StandIn.GameServer own = server == null ? new StandIn.GameServer(0, serverData) : null;
        if (own != null)
        {
            DateTime started = DateTime.UtcNow;
            own.Clock = () => started.AddSeconds(Time.realtimeSinceStartup);
            foreach (string s in serverSettings) own.Settings.Set(s.Split('=')[0], s.Substring(s.IndexOf('=') + 1));
        }
        Environment.SetEnvironmentVariable(WWW.ServerSetting, server ?? own.Url);
        Engine.OnLog += Console.WriteLine;
        Engine.UsePrefsFile(prefs);
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Logo");
        Engine.Frame();

        string line;
        while (!Application.Quitted && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (words[0] == "quit") break;
            Command(words);
            Engine.Frame();
        }

        foreach (GameObject g in Engine.Live.ToList()) g.SendMessage("OnApplicationQuit");
        if (own != null) own.Dispose();
        return 0;
    }

    static void Command(string[] words)
    {
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "wait": Engine.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
            case "tap": Console.WriteLine(Tap(arg)); break;
            case "hold": Engine.Touch = true; break;
            case "release": Engine.Touch = false; break;
            case "back": Engine.PressKey(KeyCode.Escape); break;
            case "score": Console.WriteLine(Contact.Score()); break;
            case "hit": Console.WriteLine(Contact.Hit(arg)); break;
            case "look": Look(); break;
            default: Console.WriteLine("commands: wait S, tap NAME, hold, release, back, score, hit left|right|top, look, quit"); break;
        }
    }

    /// <summary>Calls the public method NAME on the newest active component that has it, as a button
    /// or an animation event does.</summary>
    public static string Tap(string method)
    {
        foreach (GameObject g in Engine.Live.Where(o => o.activeInHierarchy).Reverse())
            foreach (MonoBehaviour b in g.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
                if (m == null || !b.enabled) continue;
                m.Invoke(b, null);
                return "tap " + method + ": " + b.GetType().Name + " on " + g.name;
            }
        return "tap " + method + ": no active component has it";
    }

    static void Look()
    {
        Console.WriteLine("screen: " + Engine.SceneName);
        foreach (GameObject g in Engine.Live.Where(o => o.activeInHierarchy))
        {
            Text t = g.GetComponent<Text>();
            if (t != null && t.text.Length > 0) Console.WriteLine("  " + g.name + ": " + t.text);
        }
    }
}
