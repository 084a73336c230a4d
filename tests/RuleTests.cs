/*
 * Checks the game's rules and error paths by driving it through the GameTest helpers and asserting
 * on DataControl state, UI objects, logs and server requests. Play and Launch start a session,
 * Contact and AddScore push play forward, Tap presses buttons by handler name, and Engine.Run or
 * Engine.Frame advances time. Many tests first set Server.Settings, failure flags or PlayerPrefs,
 * then act, then advance time before asserting, because much of the game's work runs across
 * frames.
 */
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// Returns obstacle-tagged collider names under the spawn root with "(Clone)" removed, so they
    /// compare with prefab names such as "Obstacle4_2". The tests treat the last entry as the
    /// newest spawn.
    /// </summary>
    static string[] ObstacleKinds(Game game)
    {
        return game.SpawnObstacle.GetComponentsInChildren<Collider2D>().Where(c => c.tag == "obstacle")
            .Select(c => c.name.Replace("(Clone)", "")).ToArray();
    }

    [Fact]
    public void SavedValues_TamperFallsBackAndTheUidSplitsAt10e7()
    {
        // Writing the two stored halves by hand leaves a mismatched pair, so the value is read as
        // tampered and the 200 default comes back.
        PlayerPrefs.SetInt("point_1", 1);
        PlayerPrefs.SetInt("point_2", 2);
        Assert.Equal(200, new IntEncrypt(200, "point", true).Get());
        // A fresh instance reads 77, so Set persists the value and does not just keep it in the
        // object.
        IntEncrypt best = new IntEncrypt(0, "best_score", true);
        best.Set(77);
        Assert.Equal(77, new IntEncrypt(0, "best_score", true).Get());

        // The UID is stored as two parts split at 10^7: 123456789012 / 10^7 = 12345 and
        // 123456789012 % 10^7 = 6789012.
        DataControl.SetUID(123456789012);
        Assert.Equal(123456789012, DataControl.GetUID());
        Assert.Equal(12345, new IntEncrypt(0, "uid_1", true).Get());
        Assert.Equal(6789012, new IntEncrypt(0, "uid_2", true).Get());
    }

    [Fact]
    public void Continue_CostIsScoreTimesTenAndStopsAfterFive()
    {
        // Three scores make the continue cost 3 × 10 = 30, one more than the 29 points held, so
        // the continue is refused: the same Game stays and no points are spent.
        Game game = Play();
        for (int i = 0; i < 3; i++) { Contact.Score(); Engine.Frame(); }
        DataControl.Point = 29;
        game.OnClickContinue();
        Engine.Run(1);
        Assert.Same(game, Find<Game>());
        Assert.Equal(29, DataControl.Point);

        // With the continue count at its maximum, a hit skips the continue prompt, goes straight
        // to game over and resets the count to 0.
        DataControl.ContinueCount = DataControl.MaxContinueCount;
        Contact.Hit("top");
        Engine.Run(1.1f);
        Assert.False(game.ContinueUIObj.activeSelf);
        Assert.True(game.GameOverUI.activeSelf);
        Assert.Equal(0, DataControl.ContinueCount);
    }

    [Fact]
    public void Spawn_LevelRisesEveryTenSpawnsUpToMaxLevel()
    {
        // Seven AddScore calls leave ilevel at 0 and the eighth lifts it to 1, after which the
        // newest obstacle comes from the Obstacle1_ family.
        Game game = Play();
        for (int i = 0; i < 7; i++) game.AddScore();
        Assert.Equal(0, game.ilevel);
        game.AddScore();
        Assert.Equal(1, game.ilevel);
        Assert.StartsWith("Obstacle1_", ObstacleKinds(game).Last());

        // Forcing ilevel to 9 and scoring three more times reaches the Obstacle4_ family. Half a
        // second later that obstacle carries an iTween, so it is animated.
        game.ilevel = 9;
        for (int i = 0; i < 3; i++) game.AddScore();
        Assert.StartsWith("Obstacle4_", ObstacleKinds(game).Last());
        Assert.InRange(game.p_SpawnScript.GetLevelInfo(), 5001, 5003);
        Engine.Run(0.5f);
        Assert.NotNull(Engine.Live.Last(g => g.name.StartsWith("Obstacle4_")).GetComponent<iTween>());
    }

    [Fact]
    public void Spawn_ContinueRebuildsTheSavedQueueWithOtherObstacles()
    {
        // Queue entries encode family and variant as family × 1000 + variant, so 4002 maps to
        // "Obstacle4" and "Obstacle4_2".
        Game game = Play();
        for (int i = 0; i < 8; i++) game.AddScore();
        int[] saved = game.p_SpawnScript.GetQueue().ToArray();
        Contact.Hit("top");
        Engine.Run(1.1f);
        Tap("OnClickContinue");
        Engine.Run(1);

        game = Find<Game>();
        string[] rebuilt = ObstacleKinds(game);
        // After a continue the families match the saved queue in order, but the first obstacle is
        // a different variant. Level 1 and score 8 carry over. Substring(0, 9) holds only for
        // single-digit families.
        Assert.Equal(saved.Select(s => "Obstacle" + s / 1000).ToArray(), rebuilt.Select(r => r.Substring(0, 9)).ToArray());
        Assert.NotEqual("Obstacle" + saved[0] / 1000 + "_" + saved[0] % 1000, rebuilt[0]);
        Assert.Equal(1, game.ilevel);
        Assert.Equal(8, DataControl.Score);
    }

    [Fact]
    public void Spawn_BestLineAndFriendMarkersStandAtTheirScores()
    {
        // A server player whose picture id is also a Facebook friend id becomes the single friend
        // once the login, profile and friend-check chain finishes.
        Server.Players.Add(new StandIn.Player { Uid = 1, Best = 5, FbId = "201", Country = "KR" });
        FB.FriendIds.Add("201");
        Launch();
        FacebookControl.Login(ok => FacebookControl.LoadUserInfo(loaded => DataControl.CheckFriendData()));
        DataControl.Best_Score = 4;
        Engine.Run(0.1f);
        Assert.Single(DataControl.FriendList);
        Tap("OnClickStartButton");
        Engine.Run(1);
        Game game = Find<Game>();
        // The first AddScore places a BestLine but no friend marker yet. The second, after 0.2 s,
        // shows the friend's frame with the downloaded picture, whose sprite is named "texture".
        game.AddScore();
        Assert.Equal(1, Count("BestLine"));
        Assert.Equal(0, Count("FBSlot"));
        game.AddScore();
        Engine.Run(0.2f);
        FBSlotScript marker = Find<FBSlotScript>();
        Assert.True(marker.Frame[0].activeSelf);
        Assert.Equal("texture", marker.Slot[0].GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void Launch_ASignedInPlayerLoadsTheProfile()
    {
        // Logging in before Launch means startup finds a signed-in user and fetches the profile
        // name.
        FB.LogInWithReadPermissions(null, r => { });
        Launch();
        Assert.True(FB.IsLoggedIn);
        Assert.Equal("Stand-in Player", FacebookControl.GetName(FB.UserId));

    }

    [Fact]
    public void RankData_RepeatedPicturesAreDroppedAndTheOwnIdIsPatchedInsideTheList()
    {
        Launch();
        // Setting RankData blanks a repeated picture id to "0" after its first appearance. The own
        // id "7" keeps its repeat, so GLOBAL_RANK 5,7,5,0,7 becomes 5,7,0,0,7.
        DataControl.RankData = JsonMapper.ToObject(
            "{\"MY_DATA\":{\"FB_ID\":\"7\"},\"MY_GLOBAL_RANK\":2,\"MY_COUNTRY_RANK\":3," +
            "\"GLOBAL_RANK\":[{\"FB_ID\":\"5\"},{\"FB_ID\":\"7\"},{\"FB_ID\":\"5\"},{\"FB_ID\":\"0\"},{\"FB_ID\":\"7\"}]," +
            "\"COUNTRY_RANK\":[{\"FB_ID\":\"5\"},{\"FB_ID\":\"5\"}]}");
        JsonData global = DataControl.RankData["GLOBAL_RANK"];
        Assert.Equal(new[] { "5", "7", "0", "0", "7" }, Enumerable.Range(0, 5).Select(i => global[i]["FB_ID"].ToString()));
        Assert.Equal("0", DataControl.RankData["COUNTRY_RANK"][1]["FB_ID"].ToString());

        // global was taken before this call and still sees "9" at index 1, so the own id is
        // patched in place in the existing JsonData. COUNTRY_RANK holds no own id and stays 5,0.
        DataControl.SetMyFacebookID("9");
        Assert.Equal("9", DataControl.RankData["MY_DATA"]["FB_ID"].ToString());
        Assert.Equal("9", global[1]["FB_ID"].ToString());
        Assert.Equal(new[] { "5", "0" }, Enumerable.Range(0, 2).Select(i => DataControl.RankData["COUNTRY_RANK"][i]["FB_ID"].ToString()));
    }

    [Fact]
    public void EventTime_IsClaimedAtTheCountdownsZeroAndShownAsHoursMinutesSeconds()
    {
        // The first countdown runs out during game over. The shorter 3-second setting then makes
        // the time reward show as active within half a second.
        Server.Settings.TimeEventSeconds = 10;
        Game game = Play();
        Contact.Hit("top");
        Engine.Run(2.5f);
        GameOver over = game.GameOverUI.GetComponent<GameOver>();
        while (DataControl.EventTime > 0) Engine.Frame();
        Server.Settings.TimeEventSeconds = 3;
        Engine.Run(0.5f);
        Assert.True(over.timeEventActive.activeSelf);
        // Each claim adds 50 points, giving 250 here and 300 after the second claim.
        Tap("OnClickTime");
        Engine.Run(0.1f);
        Assert.Equal(250, DataControl.Point);
        // The countdown restarted half a tick off the game's own second: its zero comes early.
        while (DataControl.EventTime > 0) Engine.Frame();
        // 3725 s is 1 h 2 min 5 s. After 0.1 s the value may have dropped a little, so only
        // "1:02:0" is compared, and GameOver and BuyPoint format it the same way.
        Server.Settings.TimeEventSeconds = 3725;
        Tap("OnClickTime");
        Engine.Run(0.1f);
        Assert.Equal(300, DataControl.Point);
        Assert.InRange(DataControl.EventTime, 3720, 3725);

        Assert.Equal("1:02:0", over.timeEventInactiveTimeText.text.Substring(0, 6));
        game.MakeBuyPoint();
        Engine.Frame();
        Assert.Equal("1:02:0", Find<BuyPoint>().timeEventText.text.Substring(0, 6));
    }

    [Fact]
    public void Ads_InterstitialEveryThirdGameOverAndNativeAtGameOverBySetting()
    {
        Server.Settings.NativeGameOver = 1;
        Launch();
        // Seven interstitial requests produce exactly three shown ads.
        for (int i = 0; i < 7; i++) { AdControl.ShowInterstitial(0); Engine.Frame(); }
        Assert.Equal(3, Engine.Logs.Count(l => l == "admob interstitial shown"));

        // With NativeGameOver set to 1, game over holds one native ad, and leaving for the main
        // screen removes it.
        Game game = Play();
        Contact.Hit("top");
        Engine.Run(2.5f);
        Assert.Equal(1, game.GameOverUI.GetComponentsInChildren<Transform>().Count(t => t.name == "NativeAd(Clone)"));
        Tap("OnClickMain");
        Engine.Frame();
        Assert.Equal(0, Count("NativeAd"));
    }

    [Fact]
    public void Ads_WithoutAnAdTypeReplyTheBannerIsAdmob()
    {
        // A banner type is set but the server fails, so no ad-type reply arrives and the banner
        // falls back to AdMob with no Audience Network view created.
        Server.Settings.BannerType = 1;
        Server.Failing = true;
        Launch();
        Engine.Run(5);
        Assert.True(BannerShown);
        Assert.Empty(AudienceNetwork.AdView.Views);
    }

    [Fact]
    public void Ads_AdmobBannerShowsAgainAfterAFailedLoadReloaded()
    {
        // A failed banner load is not retried on its own: the banner stays hidden after loads work
        // again, until the Main scene is loaded anew.
        GoogleMobileAds.Api.AdBase.FailLoads = true;
        Launch();
        Engine.Run(0.5f);
        GoogleMobileAds.Api.AdBase.FailLoads = false;
        Engine.Run(0.2f);
        Assert.False(BannerShown);
        Tap("OnClickStartButton");
        Engine.Run(1);
        Load("Main");
        Assert.True(BannerShown);
    }

    [Fact]
    public void Promotion_AReplyMissingAKeyOrAnErrorBringsTheBanner()
    {
        // A promotion reply without a click game id shows no promotion panel. The banner appears
        // instead and the promotion-open flag is set.
        Server.Settings.PromotionClickGameId = null;
        Load("Logo");
        DataControl.PlayCount = 10;
        Engine.Run(2.5f);
        Assert.Contains("promotion.php", Server.Requests);
        Assert.Null(Find<JalterenGameAds>());
        Assert.True(BannerShown);
        Assert.True(DataControl.IsOpenJalterenGameAds);
    }

    [Fact]
    public void Network_ErrorsReachTheErrorDelegate()
    {
        // Three separate failures each reach the error delegate once and never the reply delegate:
        // a failing server, an unset server address, and a ranking request made with UID 0.
        // Engine.Run(6) gives the last request time to finish.
        Launch();
        int errors = 0, replies = 0;
        Server.Failing = true;
        NetworkControl.Send_Get_Event("1", item => replies++, () => errors++);
        Engine.Frame();
        Server.Failing = false;
        System.Environment.SetEnvironmentVariable(WWW.ServerSetting, null);
        NetworkControl.Send_Get_Event(DataControl.GetUID().ToString(), item => replies++, () => errors++);
        Engine.Frame();
        System.Environment.SetEnvironmentVariable(WWW.ServerSetting, Server.Url);
        DataControl.SetUID(0);
        NetworkControl.Send_Get_Ranking(item => replies++, () => errors++);
        Engine.Run(6);
        Assert.Equal(3, errors);
        Assert.Equal(0, replies);
    }

    [Fact]
    public void Tapjoy_ABalanceCheckWhileOneIsInFlightGetsZeroAndTheFirstCallerTheBalance()
    {
        // Two balance checks in the same frame: the first gets the earned 40, and the second, made
        // while the first is pending, gets 0.
        Launch();
        TapjoyUnity.Tapjoy.Earn(40);
        List<int> first = new List<int>(), second = new List<int>();
        TapjoyControl.GetPoint(first.Add);
        TapjoyControl.GetPoint(second.Add);
        Engine.Frame();
        Assert.Equal(new[] { 40 }, first);
        Assert.Equal(new[] { 0 }, second);
    }

    [Fact]
    public void GetDog_DrawsNeverGiveTheSocialDogsAndNeedPoints()
    {
        // At 199 points a draw does nothing, so it costs at least 200. The forty draws at 200 each
        // never yield dogs 0, 2, 3 or 4, reach 12 distinct dogs and never show the new-dog badge.
        Game game = Play();
        Contact.Hit("top");
        Engine.Run(2.5f);
        DataControl.Point = 199;
        game.GetDog();
        Assert.Equal(199, DataControl.Point);
        Assert.False(game.GetDogUI.activeSelf);

        HashSet<int> drawn = new HashSet<int>();
        GetDog getDog = game.GetDogUI.GetComponent<GetDog>();
        for (int i = 0; i < 40; i++)
        {
            DataControl.Point = 200;
            game.GetDog();
            drawn.Add(DataControl.GetCharacterIndex(IapControl.productDogPrefix + getDog.m_szName.text.ToLower()));
        }
        Assert.Empty(drawn.Intersect(new[] { 0, 2, 3, 4 }));
        Assert.False(getDog.NewImage.activeSelf);
        Assert.True(DataControl.IsMaxUsableChar() == false && drawn.Count == 12);
        // At game over, 200 points shows the pick-new-dog button and 0 points shows the Tapjoy
        // offer in its place.
        GameOver over = game.GameOverUI.GetComponent<GameOver>();
        DataControl.Point = 200;
        game.UpdateUIGameOver();
        Assert.True(over.pickNewDog.activeSelf && !over.tapjoy.activeSelf);
        DataControl.Point = 0;
        game.UpdateUIGameOver();
        Assert.True(over.tapjoy.activeSelf && !over.pickNewDog.activeSelf);
    }

    [Fact]
    public void GetCharacterIndex_ReadsTheDogFromTheProductId()
    {
        Launch();
        // The dog is found from the product id suffix: "hao" gives 7, "coon" gives 15, and an
        // unknown name gives -1.
        Assert.Equal(7, DataControl.GetCharacterIndex(IapControl.productDogPrefix + "hao"));
        Assert.Equal(15, DataControl.GetCharacterIndex(IapControl.productDogPrefix + "coon"));
        Assert.Equal(-1, DataControl.GetCharacterIndex(IapControl.productDogPrefix + "rex"));
    }

    [Fact]
    public void Restore_RunsThroughTheStoreAndRemovesTheOverlay()
    {
        Game game = Play();
        Contact.Hit("top");
        Engine.Run(2.5f);
        game.Show_Select_Dog_UI();
        SliderMenu slider = game.m_pSelectDogScript.GetComponentInChildren<SliderMenu>();
        // Dragging three item widths left moves the slider to a later dog before the paid
        // purchase.
        slider.OnDrag(new PointerEventData { delta = new Vector2(-3 * slider.itemWidth, 0) });
        slider.OnEndDrag(new PointerEventData());
        UnityEngine.Purchasing.UnityPurchasing.PayNextPurchase();
        Tap("OnClickBuyButton");
        Engine.Run(0.1f);
        long paidBy = DataControl.GetUID();

        // Clearing the engine and PlayerPrefs starts over with a new UID and without dog 3.
        // Restore then returns the dog through the store, logs the callback, records "dog_coca"
        // and removes the overlay.
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        game = Play();
        Assert.NotEqual(paidBy, DataControl.GetUID());
        Contact.Hit("top");
        Engine.Run(2.5f);
        game.Show_Select_Dog_UI();
        Assert.False(DataControl.GetUsableChar(3));
        Tap("OnClickRestore");
        Engine.Run(0.1f);
        Assert.True(Logged("CallbackRestoreDog"));
        Assert.True(DataControl.GetUsableChar(3));
        Assert.Contains("dog_coca", Me.Bought);
        Assert.Equal(0, Count("Overlay"));
    }
}
