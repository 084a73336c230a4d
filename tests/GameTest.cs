using System;
using System.Linq;
using Facebook.Unity;
using StandIn;
using UnityEngine;
using Xunit;

// The engine stand-in is one global world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts a fresh world: the host's scenes, the stand-ins reset, and the server
/// stand-in on a loopback port, on the engine's clock.</summary>
public abstract class GameTest
{
    protected static readonly GameServer Server = new GameServer { Clock = () => new DateTime(2026, 1, 1).AddSeconds(Time.realtimeSinceStartup) };

    protected GameTest()
    {
        Scenes.Register();
        Environment.SetEnvironmentVariable(WWW.ServerSetting, Server.Url);
        Engine.Reset();
        Engine.PrefsPath = null;
        PlayerPrefs.DeleteAll();
        Server.Reset();
        TapjoyUnity.Tapjoy.ResetStandIn();
        FB.ResetStandIn();
        UnityEngine.Purchasing.UnityPurchasing.ResetStandIn();
        GoogleMobileAds.Api.AdBase.FailLoads = false;
        GoogleMobileAds.Api.AdBase.Views.Clear();
        AudienceNetwork.AdView.FailLoads = false;
        AudienceNetwork.AdView.Views.Clear();
        UnityEngine.Random.InitState(7);
    }

    /// <summary>Starts at Logo, as the host does, and runs until the main menu has loaded.</summary>
    protected void Launch()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("Logo");
        Engine.Run(3);
        Assert.Equal("Main", Engine.SceneName);
    }

    protected void Load(string scene, float seconds = 1)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
        Engine.Run(seconds);
    }

    /// <summary>Launches and starts a run from the main menu.</summary>
    protected Game Play()
    {
        Launch();
        Tap("OnClickStartButton");
        Engine.Run(1);
        return Find<Game>();
    }

    protected static T Find<T>() where T : class
    {
        return Engine.Live.Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    protected static int Count(string name) { return Engine.Live.Count(g => g.name == name || g.name == name + "(Clone)"); }

    protected static void Tap(string method)
    {
        string answer = Program.Tap(method);
        Assert.DoesNotContain("no active component", answer);
    }

    protected static bool Logged(string text) { return Engine.Logs.Any(l => l.Contains(text)); }

    protected static bool BannerShown { get { return GoogleMobileAds.Api.AdBase.Views.OfType<GoogleMobileAds.Api.BannerView>().Any(v => v.IsShown); } }

    protected static Player Me { get { return Server.Find(DataControl.GetUID()); } }
}
