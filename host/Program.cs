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
        // Defaults: saves go to game.prefs, and when no --server is given a local GameServer is
        // built from the data in game-server.json.
        string prefs = "game.prefs", server = null, serverData = "game-server.json";
        var serverSettings = new System.Collections.Generic.List<string>();
        bool signedIn = false;
        // Options that take a value end with break, so the i++ below skips that value. The two
        // bare flags end with continue and skip nothing. For example, "--prefs a.prefs
        // --fb-signed-in" reads a.prefs at i=0, jumps to i=2, then sets the flag.
        for (int i = 0; i < args.Length; i++)
        {
            // An option given last gets an empty value.
            string value = i + 1 < args.Length ? args[i + 1] : "";
            switch (args[i])
            {
                case "--fb-signed-in": signedIn = true; continue;
                case "--ads-fail": AudienceNetwork.AdView.FailLoads = true; continue;
                // "--screen 1920,440" sets the height to 1920 and the dpi to 440. The dpi is
                // parsed with the invariant culture, so a decimal point reads the same under any
                // locale.
                case "--screen": Screen.height = int.Parse(value.Split(',')[0]); Screen.dpi = float.Parse(value.Split(',')[1], System.Globalization.CultureInfo.InvariantCulture); break;
                case "--prefs": prefs = value; break;
                case "--server": server = value; break;
                case "--server-data": serverData = value; break;
                case "--server-setting": serverSettings.Add(value); break;
                // Everything before the first colon is the id and everything after it is the name:
                // "7:a:b" gives id "7" and name "a:b". With no colon, IndexOf is -1, so both the
                // id and the name are the whole value.
                case "--fb-user": Facebook.Unity.FB.UserId = value.Split(':')[0]; Facebook.Unity.FB.UserName = value.Substring(value.IndexOf(':') + 1); break;
                case "--fb-friends": Facebook.Unity.FB.FriendIds = value.Split(',').ToList(); break;
                // Exit code 2 is returned before any server, prefs or scene is set up.
                default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
            }
            i++;
        }

        StandIn.GameServer own = server == null ? new StandIn.GameServer(0, serverData) : null;
        if (own != null)
        {
            DateTime started = DateTime.UtcNow;
            // The server's clock starts at the launch time and advances with
            // Time.realtimeSinceStartup, so it follows the engine's time rather than the wall
            // clock.
            own.Clock = () => started.AddSeconds(Time.realtimeSinceStartup);
            // The key is the text before the first '=' and the value is all after it, so "a=b=c"
            // sets a to "b=c".
            foreach (string s in serverSettings) own.Settings.Set(s.Split('=')[0], s.Substring(s.IndexOf('=') + 1));
        }
        Environment.SetEnvironmentVariable(WWW.ServerSetting, server ?? own.Url);
        Engine.OnLog += Console.WriteLine;
        if (signedIn) Facebook.Unity.FB.LogInWithReadPermissions(new string[0], result => { });
        Engine.UsePrefsFile(prefs);
        // Scenes must be registered before LoadScene can find "Logo". A second Register call
        // returns at once.
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Logo");
        // One frame runs before the first command, so the Logo scene is already running when input
        // is read.
        Engine.Frame();

        string line;
        // The loop ends on "quit", on the end of input, or once the game itself has quit.
        while (!Application.Quitted && (line = Console.ReadLine()) != null)
        {
            // Empty entries are dropped, so extra spaces between words are ignored and a blank
            // line does nothing.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (words[0] == "quit") break;
            Command(words);
            // Each command is followed by exactly one frame; use wait to let more time pass.
            Engine.Frame();
        }

        // The list is copied first, because quit handlers may add or destroy objects while it is
        // being walked.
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
            case "tap": Console.WriteLine(Tap(arg, words.Length > 2 ? words[2] : null)); break;
            case "click": Console.WriteLine(Click(arg)); break;
            case "drag": Console.WriteLine(Drag(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture))); break;
            // The touch stays held across frames and later commands until release.
            case "hold": Engine.Touch = true; break;
            case "release": Engine.Touch = false; break;
            case "back": Engine.PressKey(KeyCode.Escape); break;
            case "score": Console.WriteLine(Contact.Score()); break;
            case "hit": Console.WriteLine(Contact.Hit(arg)); break;
            case "look": Look(); break;
            default: Console.WriteLine("commands: wait S, tap NAME [ARG], click NAME, drag DX, hold, release, back, score, hit left|right|top, look, quit"); break;
        }
    }

    /// <summary>Calls the public method NAME (with the string ARG, when given) on the newest active
    /// component that has it, as a button or an animation event does.</summary>
    public static string Tap(string method, string arg = null)
    {
        Type[] types = arg == null ? Type.EmptyTypes : new[] { typeof(string) };
        // The search walks from the newest object back, so a popup opened last wins over the scene
        // beneath it.
        foreach (GameObject g in Engine.Live.Where(o => o.activeInHierarchy).Reverse())
            foreach (MonoBehaviour b in g.GetComponents<MonoBehaviour>())
            {
                // The parameters must match exactly. With no ARG only a parameterless overload is
                // found; with ARG only one taking a single string is found.
                MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public, null, types, null);
                // A disabled component is passed over and the search moves on to the next one.
                if (m == null || !b.enabled) continue;
                m.Invoke(b, arg == null ? null : new object[] { arg });
                return "tap " + method + ": " + b.GetType().Name + " on " + g.name;
            }
        return "tap " + method + ": no active component has it";
    }

    /// <summary>Presses the active button object NAME, as a finger's click does.</summary>
    public static string Click(string name)
    {
        // LastOrDefault picks the newest active object of that name that has a Button.
        Button button = Engine.Live.Where(o => o.activeInHierarchy && o.name == name).Select(o => o.GetComponent<Button>()).LastOrDefault(b => b != null);
        if (button == null) return "click " + name + ": no active button";
        button.OnPointerClick(new UnityEngine.EventSystems.PointerEventData());
        return "click " + name + ": " + button.GetType().Name;
    }

    /// <summary>Drags the active SliderMenu by DX, then lets go, as a finger does.</summary>
    static string Drag(float dx)
    {
        SliderMenu slider = Engine.Live.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<SliderMenu>()).LastOrDefault(s => s != null);
        if (slider == null) return "drag: no active slider";
        // The slider gets one drag step with a horizontal delta only, then the end-of-drag event
        // that a lifted finger also sends.
        slider.OnDrag(new UnityEngine.EventSystems.PointerEventData { delta = new Vector2(dx, 0) });
        slider.OnEndDrag(new UnityEngine.EventSystems.PointerEventData());
        return "drag: " + dx;
    }

    /// <summary>Prints the scene's texts, and each object that shows a sprite with its height and
    /// its colour when that isn't plain white.</summary>
    static void Look()
    {
        Console.WriteLine("screen: " + Engine.SceneName);
        foreach (GameObject g in Engine.Live.Where(o => o.activeInHierarchy))
        {
            Text t = g.GetComponent<Text>();
            if (t != null && t.text.Length > 0) Console.WriteLine("  " + g.name + ": " + t.text);
            Image image = g.GetComponent<Image>();
            SpriteRenderer renderer = g.GetComponent<SpriteRenderer>();
            Sprite sprite = image != null ? image.sprite : renderer != null ? renderer.sprite : null;
            // Objects with neither an Image nor a sprite are skipped. An Image without a sprite is
            // still printed, as "no sprite".
            if (image == null && sprite == null) continue;
            Color c = image != null ? image.color : new Color(1, 1, 1, 1);
            // Only an Image's colour is read. A SpriteRenderer counts as opaque white, so its line
            // never gets a colour.
            string colour = c.r == 1 && c.g == 1 && c.b == 1 && c.a == 1 ? "" : " colour " + c.r + "," + c.g + "," + c.b + "," + c.a;
            Console.WriteLine("  " + g.name + " [" + (sprite == null ? "no sprite" : sprite.name) + "] at y " + g.transform.position.y + colour);
        }
    }
}
