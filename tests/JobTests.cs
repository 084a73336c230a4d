/*
 * Drives the game through each job a player can start, one xUnit fact per job, and checks three
 * things: what the screen shows, the values the game keeps, and what the test server received.
 * Each fact builds on GameTest's constructor, which resets the shared server, so players, settings
 * and counters added in one fact are cleared before the next. Most facts begin with Launch or
 * Play. They then act through Tap, Contact, key presses and drags, advance time with Engine.Run
 * and Engine.Frame, and read results back through Find, Count, Logged and Me. The server's clock
 * follows the engine's time, so event countdowns move with Engine.Run.
 */
using System;
using StandIn;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each job of the game, started where the player starts it.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void Job01_LaunchStartsTheServicesAndMovesToMain()
    {
        // Points earned before launch must reach the game's balance and also the server, where
        // set_tapjoy.php adds POINT to the stored TapjoyPoints.
        TapjoyUnity.Tapjoy.Earn(30);
        Launch();
        Assert.NotEqual(0, DataControl.GetUID());
        Assert.NotNull(Me);
        Assert.Contains("get_event.php", Server.Requests);
        // 230 is the 30 earned on top of the 200 that Job14 sees before its own Tapjoy points are
        // collected.
        Assert.Equal(230, DataControl.Point);
        Assert.Equal(30, Me.TapjoyPoints);
        Assert.True(FB.IsInitialized);
        Assert.True(Logged("tnk application started"));
        Assert.True(Logged("play logo"));
    }

    [Fact]
    public void Job02_MainMenuMusicScrollAndSoundButton()
    {
        Launch();
        Main main = Find<Main>();
        Assert.True(Logged("play bgm_main"));
        // The menu background scrolls downward, so its y must be lower half a second later.
        float y = main.bgTr.localPosition.y;
        Engine.Run(0.5f);
        Assert.True(main.bgTr.localPosition.y < y);

        Tap("OnClickSoundButton");
        Assert.False(BgmControl.IsOn());
        Assert.False(SfxControl.IsOn());
        // Turning sound off stores 1 under BgmControl. The log is cleared before the second tap so
        // that the check below can only pass if the menu music starts again.
        Assert.Equal(1, PlayerPrefs.GetInt("BgmControl"));
        Assert.Equal("bt_sound_off", main.soundButtonImage.sprite.name);

        Engine.Logs.Clear();
        Tap("OnClickSoundButton");
        Assert.True(BgmControl.IsOn() && SfxControl.IsOn());
        Assert.Equal("bt_sound_on", main.soundButtonImage.sprite.name);
        Assert.True(Logged("play bgm_main"));
    }

    [Fact]
    public void Job03_AudienceNetworkBannerFallsBackToAdmob()
    {
        // get_ad_type.php returns this as BANNER_TYPE. With every Audience Network load failing,
        // that network's "shown" line must still be logged, its view list must end empty, and an
        // AdMob banner must be shown instead.
        Server.Settings.BannerType = 1;
        AudienceNetwork.AdView.FailLoads = true;
        Launch();
        Engine.Run(0.5f);
        Assert.True(Logged("audience network banner shown"));
        Assert.Empty(AudienceNetwork.AdView.Views);
        Assert.True(BannerShown);
    }

    [Fact]
    public void Job04_HousePromotionOpensAndReportsTheClick()
    {
        Load("Logo");
        DataControl.PlayCount = 10;
        Engine.Run(2);
        JalterenGameAds ads = Find<JalterenGameAds>();
        Assert.NotNull(ads);
        Assert.Equal(1, ads.gameAdsImage.sprite.texture.width);
        Assert.False(BannerShown);

        Tap("OnClickAds");
        Engine.Run(0.1f);
        // clickpromotion.php counts exactly one click, the URLLINK setting is opened, and the
        // AdMob banner that was absent while the promotion showed appears afterwards.
        Assert.Equal(1, Server.PromotionClicks);
        Assert.Contains(Server.Settings.PromotionUrlLink, Application.OpenedUrls);
        Assert.True(BannerShown);
        Assert.True(DataControl.IsOpenJalterenGameAds);
    }

    [Fact]
    public void Job05_MainLinksUnlockDogsAndNoticesOpenAndClose()
    {
        Launch();
        Tap("OnClickRecommend");
        Tap("OnClickLike");
        Tap("OnClickMoreApps");
        // The expected list fixes both the order of the three taps and that no other URL was
        // opened since launch.
        Assert.Equal(new[] { "market://details?id=com.example.game", "https://www.facebook.com/profile.php?id=000000000000000", "http://moreapps.example/moreapps.php?OS=0" }, Application.OpenedUrls);
        Assert.True(DataControl.GetUsableChar(3));
        Assert.True(DataControl.GetUsableChar(4));

        Main main = Find<Main>();
        // The maintenance notice is closed before the disable notice opens, so the checks below
        // show that the two panels never stay open together.
        Tap("OnClickMaintenanceUI");
        Assert.True(main.MaintenanceUI.activeSelf);
        Tap("OnCloseMaintenanceUI");
        Tap("OnClickDisableUI");
        Assert.False(main.MaintenanceUI.activeSelf);
        Assert.True(main.DisableUI.activeSelf);
        Tap("OnCloseDisableUI");
        Assert.False(main.DisableUI.activeSelf);
    }

    [Fact]
    public void Job06_QuitDialogWithNativeAd()
    {
        Launch();
        // Escape opens the quit dialog with one native ad, and a second Escape must remove both.
        // Quitting must also leave no AdMob view behind.
        Engine.PressKey(KeyCode.Escape);
        Engine.Frame();
        Assert.NotNull(Find<GameQuit>());
        Assert.Equal(1, Count("NativeAd"));

        Engine.PressKey(KeyCode.Escape);
        Engine.Run(0.1f);
        Assert.Null(Find<GameQuit>());
        Assert.Equal(0, Count("NativeAd"));

        Engine.PressKey(KeyCode.Escape);
        Engine.Frame();
        Tap("OnClickMoreApps");
        Tap("OnClickQuit");
        Engine.Run(0.3f);
        Assert.True(Application.Quitted);
        Assert.Empty(GoogleMobileAds.Api.AdBase.Views);
        Assert.Equal(0, Count("NativeAd"));
    }

    [Fact]
    public void Job07_RunScrollsScoresSpawnsAndRemovesPassedObstacles()
    {
        Game game = Play();
        Transform obstacles = game.SpawnObstacle.transform;
        // A run starts with three obstacles under the spawner.
        Assert.Equal(3, obstacles.childCount);

        // Holding a touch for a second moves the obstacles and the start line's parent below zero.
        // After the release the obstacles must stay exactly where they were.
        Engine.Touch = true;
        Engine.Run(1);
        float y = obstacles.localPosition.y;
        Assert.True(y < 0 && game.startLine.transform.parent.localPosition.y < 0);
        Engine.Touch = false;
        Engine.Run(0.5f);
        Assert.Equal(y, obstacles.localPosition.y);
        Engine.Run(2);
        Assert.StartsWith("dog01_front", Find<PlayerAniScript>().GetComponent<SpriteRenderer>().sprite.name);

        // One point takes Score to 1 and Point from 200 to 201 and spawns a fourth obstacle.
        // Holding for 1.5 seconds then passes one obstacle, which is removed, leaving three.
        Contact.Score();
        Engine.Frame();
        Assert.Equal(1, DataControl.Score);
        Assert.Equal(201, DataControl.Point);
        Assert.Equal("1", game.scoreText.text);
        Assert.Equal(4, obstacles.childCount);

        Engine.Touch = true;
        Engine.Run(1.5f);
        Assert.Equal(3, obstacles.childCount);
    }

    [Fact]
    public void Job08_HitFromTheLeftEndsTheRun()
    {
        Game game = Play();
        Contact.Score();
        Contact.Score();
        // A hit from the left shows the damage sprite flipped and pushes the dog with an x force
        // of 200. It also ends the run and sends score.php, so the server's Best becomes the 2
        // points scored. After 1.1 seconds the continue offer shows, not the game-over popup.
        Contact.Hit("left");
        PlayerAniScript dog = Find<PlayerAniScript>();
        SpriteRenderer sprite = dog.GetComponent<SpriteRenderer>();
        Assert.Equal("dog01_damage", sprite.sprite.name);
        Assert.True(sprite.flipX);
        Assert.Equal(200, dog.GetComponent<Rigidbody2D>().force.x);
        Assert.True(Logged("play doghit_2"));
        Assert.True(game.bGameOver);
        Assert.Equal(2, DataControl.Best_Score);
        Assert.Equal(1, DataControl.PlayCount);
        Assert.Contains("score.php", Server.Requests);
        Assert.Equal(2, Me.Best);
        Engine.Run(1.1f);
        Assert.True(game.ContinueUIObj.activeSelf);
        Assert.False(game.GameOverUI.activeSelf);
    }

    [Fact]
    public void Job09_NewBestOpensTheRecordPopupThatCountsUp()
    {
        // The server ranks by Best, highest first. The seeded player with Best 2 is ahead of the
        // new player's 0, so score.php returns BEFORE_RANK 2 and BEFORE_SCORE 0. After 3 points, 3
        // beats 2, giving AFTER_RANK 1 and AFTER_SCORE 3. The popup starts at the before values,
        // and StartRankAni must count up to the after values within 1.2 seconds, colouring the
        // rank green.
        Server.Players.Add(new StandIn.Player { Uid = 1, Best = 2, Country = "KR" });
        Game game = Play();
        for (int i = 0; i < 3; i++) { Contact.Score(); Engine.Frame(); }
        Contact.Hit("top");
        Engine.Run(1.1f);
        Tap("OnClickClose");
        Engine.Run(0.1f);
        Assert.True(game.BestScoreUI.activeSelf);
        BestScore best = game.BestScoreUI.GetComponent<BestScore>();
        Assert.Equal("2", best.Current_Rank.text);
        Assert.Equal("0", best.Current_Score.text);
        best.StartRankAni();
        Engine.Run(1.2f);
        Assert.Equal("1", best.Current_Rank.text);
        Assert.Equal("3", best.Current_Score.text);
        Assert.Equal(Color.green, best.Current_Rank.color);
    }

    [Fact]
    public void Job10_ContinueCostsPointsAndResumesTheRun()
    {
        Game game = Play();
        Contact.Score(); Engine.Frame();
        Contact.Score(); Engine.Frame();
        Contact.Hit("right");
        Engine.Run(1.1f);
        ContinueUI cont = game.ContinueUIObj.GetComponent<ContinueUI>();
        // "202 / 20" is the balance after two points (200 + 2) against a price of 20. Continuing
        // leaves 182, keeps the score at 2, hides the start line and restores three obstacles.
        Assert.Equal("10", cont.numberText.text);
        Assert.Equal("202 / 20", cont.pointText.text);
        Assert.True(cont.continueButton.interactable);

        Tap("OnClickContinue");
        Engine.Run(1);
        game = Find<Game>();
        Assert.Equal(182, DataControl.Point);
        Assert.Equal(1, DataControl.ContinueCount);
        Assert.Equal("2", game.scoreText.text);
        Assert.False(game.startLine.activeSelf);
        Assert.Equal(3, game.SpawnObstacle.GetComponentsInChildren<Collider2D>().Count(c => c.tag == "obstacle"));

        // With no points the continue button is disabled and a shop link shows. The number must
        // still read 10 after two seconds in the shop. Closing the shop and waiting 12 seconds
        // must then end in the game-over popup with IsContinue false.
        DataControl.Point = 0;
        Contact.Hit("left");
        Engine.Run(1.1f);
        cont = game.ContinueUIObj.GetComponent<ContinueUI>();
        Assert.True(cont.moveShop.activeSelf);
        Assert.False(cont.continueButton.interactable);
        game.MakeBuyPoint();
        Engine.Run(2);
        Assert.Equal("10", cont.numberText.text);
        Tap("OnClickClose");
        Engine.Run(12);
        Assert.True(game.GameOverUI.activeSelf);
        Assert.False(DataControl.IsContinue);
    }

    [Fact]
    public void Job11_GameOverPopupRowsAndBackKey()
    {
        Game game = Play();
        Contact.Hit("top");
        Engine.Run(1.1f);
        GameOver over = game.GameOverUI.GetComponent<GameOver>();
        Assert.True(game.GameOverUI.activeSelf);
        // The popup opens 1.1 seconds after the hit but shows its buttons only 1.3 seconds later.
        // The time-event row stays inactive because the 21600-second default is far from due.
        Assert.False(over.buttons.activeSelf);
        Engine.Run(1.3f);
        Assert.True(over.buttons.activeSelf);
        Assert.True(over.pickNewDog.activeSelf);
        Assert.False(over.tapjoy.activeSelf);
        Assert.True(over.timeEventInactive.activeSelf);
        Assert.Equal(1, Count("Bubble"));

        // Escape closes the top layer first: the point shop, then the dog chooser. The third press
        // leaves the run for Main.
        Tap("OnClickShop");
        Engine.Frame();
        Engine.PressKey(KeyCode.Escape);
        Engine.Frame();
        Assert.Null(Find<BuyPoint>());
        game.Show_Select_Dog_UI();
        Engine.PressKey(KeyCode.Escape);
        Engine.Frame();
        Assert.False(game.SelectDogUI.activeSelf);
        Engine.PressKey(KeyCode.Escape);
        Engine.Run(1);
        Assert.Equal("Main", Engine.SceneName);
    }

    [Fact]
    public void Job12_PickANewDogForPoints()
    {
        Game game = Play();
        Contact.Hit("top");
        Engine.Run(2.5f);
        Tap("GetDog");
        GetDog getDog = game.GetDogUI.GetComponent<GetDog>();
        // The picked dog's index is looked up from its shown name, lowercased and prefixed like a
        // dog product id.
        int dog = DataControl.GetCharacterIndex(IapControl.productDogPrefix + getDog.m_szName.text.ToLower());
        // The pick spends all 200 starting points and counts one gacha. Select then puts that dog
        // in the run, whose sprite names start with the index plus one in two digits; index 6, for
        // example, gives "dog07_".
        Assert.Equal(0, DataControl.Point);
        Assert.True(game.GetDogUI.activeSelf);
        Assert.DoesNotContain(dog, new[] { 0, 2, 3, 4 });
        Assert.True(DataControl.GetUsableChar(dog));
        Assert.True(getDog.NewImage.activeSelf);
        Assert.Equal(1, DataControl.GachaCount);
        getDog.NewSound();
        Assert.True(Logged("play new"));

        Tap("Select");
        Engine.Run(1);
        Assert.Equal(dog, DataControl.SelectChar);
        Assert.StartsWith("dog" + (dog + 1).ToString("00") + "_", Find<PlayerAniScript>().GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void Job13_ChooseADog()
    {
        Game game = Play();
        Contact.Hit("top");
        Engine.Run(2.5f);
        game.Show_Select_Dog_UI();
        SelectDogScript select = game.m_pSelectDogScript;
        Assert.Equal("Coni", select.m_szName.text);
        Image wolly = select.GetComponentsInChildren<Image>().First(i => i.name == "Button 02");
        Assert.Equal(0, wolly.color.r);

        SliderMenu slider = select.GetComponentInChildren<SliderMenu>();
        // A drag of two item widths less 40 pixels still settles on item 2, which asks for a
        // Facebook login; accepting it unlocks the dog.
        slider.OnDrag(new PointerEventData { delta = new Vector2(-2 * slider.itemWidth + 40, 0) });
        slider.OnEndDrag(new PointerEventData());
        Assert.Equal(2, select.m_iSelectIndexUI);
        Assert.True(select.FbLoginButton.activeSelf);
        Tap("Ok_FbLogin_Dog_UI");
        Assert.True(DataControl.GetUsableChar(2));
        Assert.True(select.SelectButton.activeSelf);

        // One more width settles on item 3. The first buy tap, with no payment queued, leaves it
        // locked. After PayNextPurchase, buydog.php stores "dog_coca" because SIGNEDDATA's
        // productId matches PRODUCTID, and no overlay may remain.
        slider.OnDrag(new PointerEventData { delta = new Vector2(-slider.itemWidth, 0) });
        slider.OnEndDrag(new PointerEventData());
        Tap("OnClickBuyButton");
        Assert.False(DataControl.GetUsableChar(3));
        UnityEngine.Purchasing.UnityPurchasing.PayNextPurchase();
        Tap("OnClickBuyButton");
        Engine.Run(0.1f);
        Assert.True(DataControl.GetUsableChar(3));
        Assert.Contains("dog_coca", Me.Bought);
        Assert.Equal(0, Count("Overlay"));

        Tap("Ok_Select_Dog_UI");
        Engine.Run(1);
        Assert.Equal(3, DataControl.SelectChar);
    }

    [Fact]
    public void Job14_PointShop()
    {
        // The shop must show the store's price text as given, so slot 2 reads "4.900 KRW" between
        // dollar prices.
        UnityEngine.Purchasing.UnityPurchasing.SetPrice(Scenes.PointProducts[1], "4.900 KRW");
        // The connection drops between the launch's balance reply and its spend: the shop still collects.
        bool dropped = false;
        // The dropped flag makes this handler cut the connection only on the first balance reply.
        TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponse += (name, balance) => { if (!dropped) TapjoyUnity.Tapjoy.DropConnection(); dropped = true; };
        TapjoyUnity.Tapjoy.Earn(15);
        Game game = Play();
        // The 15 earned points are missing after Play (200) and collected once the shop opens
        // (215).
        Assert.Equal(200, DataControl.Point);
        Contact.Hit("top");
        Engine.Run(2.5f);
        game.MakeBuyPoint();
        Engine.Run(0.1f);
        BuyPoint shop = Find<BuyPoint>();
        Assert.Equal(215, DataControl.Point);
        Assert.Equal(new[] { "$1.99", "4.900 KRW", "$9.99", "$29.99" }, shop.buyButtonText.Select(t => t.text));
        Assert.Equal("100", shop.giftEventText.text);

        UnityEngine.Purchasing.UnityPurchasing.PayNextPurchase();
        Tap("OnClickBuySlot1");
        Engine.Run(0.1f);
        // A paid slot 1 adds 1200 (215 to 1415). The first gift adds the default GiftEventPoint of
        // 100. After that claim, set_gift_event.php sends no EVENT_POINT, so the second tap shows
        // the expired notice.
        Assert.Equal(1415, DataControl.Point);

        Tap("OnClickGift");
        Engine.Run(0.1f);
        Assert.Equal(1515, DataControl.Point);
        Tap("OnClickGift");
        Engine.Run(0.1f);
        Assert.Contains(Engine.Live, g => g.name == "noticeText" && g.GetComponent<Text>().text == "EVENT BONUS HAS EXPIRED");

        // Without offers the Tapjoy tap must show nothing and leave the overlay count unchanged.
        TapjoyUnity.TJPlacement.HasOffers = false;
        int overlays = Count("Overlay");
        Tap("OnClickTapjoy");
        Engine.Run(0.1f);
        Assert.False(TapjoyControl.IsShow());
        Assert.Equal(overlays, Count("Overlay"));
        TapjoyUnity.TJPlacement.HasOffers = true;
        Tap("OnClickTapjoy");
        Engine.Run(0.1f);
        Assert.True(Logged("tapjoy offerwall shown"));
        Tap("OnClickClose");
        Engine.Frame();
        Assert.Null(Find<BuyPoint>());
    }

    [Fact]
    public void Job15_RankingShowsRowsAndMarksThePlayer()
    {
        // The seeded player (JP, Best 9) outranks the new player, whose local best of 4 must reach
        // the server before the Rank scene shows. GLOBAL_RANK therefore has two rows. COUNTRY_RANK
        // holds only the player, because regist.php gives new players Settings.Country, which is
        // KR by default. The seeded row's TEMP_NAME "1" shows as "User #1", and its dog index 5 as
        // dog06.
        Server.Players.Add(new StandIn.Player { Uid = 1, Best = 9, Country = "JP", DogIndex = 5 });
        Launch();
        DataControl.Best_Score = 4;
        Tap("OnClickRanking");
        Engine.Run(1);
        Assert.Equal("Rank", Engine.SceneName);
        Assert.Equal(4, Me.Best);
        GlobalSlot global = Find<GlobalSlot>();
        Assert.Equal(2, global.Slot_List.Length);
        Slot first = global.Slot_List[0], mine = global.Slot_List[1];
        Assert.Equal("flag_UN", first.Flag.sprite.name);
        Assert.Equal("dog06_front_01", first.Pic.sprite.name);
        Assert.Equal("User #1", first.t_Name.text);
        Assert.Equal("9", first.t_Score.text);
        Assert.Equal("You", mine.t_Name.text);
        Assert.Equal("flag_KR", mine.Flag.sprite.name);
        Assert.True(mine.BgType[2].activeSelf);

        Tap("OnClickCountry");
        Engine.Frame();
        Assert.Single(Find<CountrySlot>().Slot_List);
        Engine.PressKey(KeyCode.Escape);
        Engine.Run(1);
        Assert.Equal("Main", Engine.SceneName);

        // While Failing is set every request gets RESULT FAIL, so the ranking must stay on Main
        // and open a connection error.
        Server.Failing = true;
        Tap("OnClickRanking");
        Engine.Run(0.5f);
        Assert.Equal("Main", Engine.SceneName);
        Assert.NotNull(Find<ConnectionError>());
    }

    [Fact]
    public void Job16_FacebookLoginInTheRanking()
    {
        Server.Players.Add(new StandIn.Player { Uid = 1, Best = 3, FbId = "201", FbName = "Ann", Country = "KR" });
        Server.Players.Add(new StandIn.Player { Uid = 2, Best = 8, FbId = "202", FbName = "Bob", Country = "KR" });
        // Only 201 and 202 exist on the server; facebook_info.php returns null DATA for 299. The
        // list comes back by score (Bob 8, Ann 3) with the player last.
        FB.FriendIds.AddRange(new[] { "201", "202", "299" });
        Launch();
        Tap("OnClickRanking");
        Engine.Run(1);
        Rank rank = Find<Rank>();
        Tap("OnFaceBook_Login");
        Engine.Run(0.5f);
        Assert.Equal(FB.UserId, Me.FbId);
        Assert.True(DataControl.GetUsableChar((int)CharacterKind.Tongsuri));
        Assert.True(rank.FaceBook_On.activeSelf);
        Assert.Equal(new[] { "202", "201", FB.UserId }, DataControl.FriendList.Select(f => f["FB_ID"].ToString()));
        Assert.Equal(3, Me.FriendCount);
        Tap("OnClickFriends");
        Engine.Run(0.5f);
        Slot row = rank.Slot_Friends.GetComponentsInChildren<Slot>().First();
        Assert.Equal("Bob", row.t_Name.text);
        Assert.Equal("texture", row.Pic.sprite.name);

        // A second tap logs out. facebook_delete.php resets FB_ID to "0", and the refreshed
        // ranking data must show that too.
        Tap("OnFaceBook_Login");
        Engine.Run(0.2f);
        Assert.Equal("0", Me.FbId);
        Assert.False(FB.IsLoggedIn);
        Assert.Equal("0", DataControl.RankData["MY_DATA"]["FB_ID"].ToString());
    }

    [Fact]
    public void Job17_EventsArePolledAndCountDown()
    {
        // The time event is shortened to 100 seconds. The countdown reads 95 to 100 after launch,
        // 5 to 10 after 90 more seconds, and 0 after another 20. Across the following 600 seconds
        // the game must poll get_event.php exactly once more.
        Server.Settings.TimeEventSeconds = 100;
        Launch();
        Assert.InRange(DataControl.EventTime, 95, 100);
        int polls = Server.Requests.Count(r => r == "get_event.php");
        Engine.Run(90);
        Assert.InRange(DataControl.EventTime, 5, 10);
        Engine.Run(20);
        Assert.Equal(0, DataControl.EventTime);
        Engine.Run(600);
        Assert.Equal(polls + 1, Server.Requests.Count(r => r == "get_event.php"));
    }

    [Fact]
    public void Job18_ProgressSurvivesARestart()
    {
        // This fact runs its own GameServer with a data file and points WWW at it. The file is
        // written whenever the players change and read by the next server, while the prefs file
        // keeps the game's own values.
        string file = System.IO.Path.GetTempFileName(), data = file + ".server";
        GameServer server = new GameServer(0, data);
        Environment.SetEnvironmentVariable(WWW.ServerSetting, server.Url);
        Engine.UsePrefsFile(file);
        Launch();
        long uid = DataControl.GetUID();
        DataControl.Point = 345;
        DataControl.Best_Score = 12;
        DataControl.SetUsableChar(7, true);
        DataControl.PlayCount = 4;
        // Sending OnApplicationQuit to every live object imitates quitting before the server is
        // disposed.
        foreach (GameObject g in Engine.Live.ToList()) g.SendMessage("OnApplicationQuit");
        server.Dispose();

        // After the restart the UID must be kept, no regist.php may be sent, and the new server
        // must know the player from the file.
        server = new GameServer(0, data);
        Environment.SetEnvironmentVariable(WWW.ServerSetting, server.Url);
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        Engine.UsePrefsFile(file);
        Launch();
        Assert.Equal(uid, DataControl.GetUID());
        Assert.Equal(345, DataControl.Point);
        Assert.Equal(12, DataControl.Best_Score);
        Assert.True(DataControl.GetUsableChar(7));
        Assert.Equal(4, DataControl.PlayCount);
        Assert.DoesNotContain("regist.php", server.Requests);
        Assert.NotNull(server.Find(uid));
        server.Dispose();
        System.IO.File.Delete(file);
        System.IO.File.Delete(data);
    }

    [Fact]
    public void Job19_TrackingRegistersTheAdIdAndSendsConversions()
    {
        Launch();
        // Launch registers the ad id through set_adid.php and sends one conversion. Loading Main
        // again must repeat neither.
        Assert.Equal(AndroidJavaClass.StandInAdsId, Me.AdId);
        Assert.True(DataControl.IsRegistAdsId);
        Assert.Single(Server.Conversions);
        Load("Main");
        Assert.Single(Server.Requests, "set_adid.php");
        Assert.Single(Server.Conversions);

        Tap("OnClickStartButton");
        Engine.Run(1);
        Find<Game>().MakeBuyPoint();
        Engine.Frame();
        UnityEngine.Purchasing.UnityPurchasing.PayNextPurchase();
        Tap("OnClickBuySlot2");
        Engine.Run(0.1f);
        // The slot 2 purchase adds a second conversion naming the purchase action and logs a
        // Tapjoy purchase for PointProducts[1].
        Assert.Equal(2, Server.Conversions.Count);
        Assert.Contains("data.action_name=purchase", Server.Conversions[1]);
        Assert.True(Logged("tapjoy purchase " + Scenes.PointProducts[1]));
    }

    [Fact]
    public void Job20_OptionPausesResumesAndGoesToTheLobby()
    {
        Play();
        Contact.Score(); Engine.Frame();
        Contact.Hit("top");
        Engine.Run(1.1f);
        Tap("OnClickContinue");
        Engine.Run(1);
        // The option panel pauses the game with timeScale 0, and closing it restores 1. Leaving
        // for the lobby from the panel must also restore 1, and the next run must start at score
        // 0.
        Tap("OnClickOption");
        Engine.Frame();
        Assert.Equal(0, Time.timeScale);
        Tap("OnClickCloseButton");
        Assert.Equal(1, Time.timeScale);
        Engine.Frame();
        Assert.Null(Find<Option>());

        Tap("OnClickOption");
        Engine.Frame();
        Tap("OnClickLobbyButton");
        Engine.Run(1);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal("Main", Engine.SceneName);
        Tap("OnClickStartButton");
        Engine.Run(1);
        Assert.Equal("0", Find<Game>().scoreText.text);
    }

    [Fact]
    public void Job21_ScenesFadeOutOnEnteringAndFadeInBeforeLoading()
    {
        Launch();
        Assert.Equal(0, Count("FadeOut"));
        Tap("OnClickStartButton");
        // Tapping start shows a FadeIn at once and loads Game within 0.6 seconds. The new scene
        // then shows a FadeOut, which must be gone within another 0.5.
        Assert.Equal(1, Count("FadeIn"));
        Engine.Run(0.6f);
        Assert.Equal("Game", Engine.SceneName);
        Assert.Equal(0, Count("FadeIn"));
        Assert.Equal(1, Count("FadeOut"));
        Engine.Run(0.5f);
        Assert.Equal(0, Count("FadeOut"));
    }

    [Fact]
    public void Job22_SmallParts()
    {
        // At dpi 320, a 1280-pixel screen puts HeightUI at y 0 and a 2000-pixel screen at y 20.
        Screen.height = 1280; Screen.dpi = 320;
        Game game = Play();
        Assert.Equal(0, game.ui.transform.FindChild("HeightUI").localPosition.y);
        Screen.height = 2000;
        Load("Game");
        Assert.Equal(20, Find<Game>().ui.transform.FindChild("HeightUI").localPosition.y);

        Contact.Score();
        Engine.Frame();
        // Each score spawns one particle, which must be gone within 0.6 seconds.
        Assert.Equal(1, Count("ScoreParticle"));
        Engine.Run(0.6f);
        Assert.Equal(0, Count("ScoreParticle"));

        GameObject error = PrefabControl.MakeConnectionError(null);
        Engine.Frame();
        error.GetComponent<ConnectionError>().OnClickOk();
        Engine.Frame();
        // Assert.False relies on the object's bool conversion, which turns false once OK has
        // destroyed it.
        Assert.False(error);

        Contact.Hit("top");
        Engine.Run(1.1f);
        // Clicking continueButton by name must report a SoundButton, log the click sound and still
        // count exactly one continue.
        Assert.Equal("click continueButton: SoundButton", Program.Click("continueButton"));
        Assert.True(Logged("play click"));
        Assert.Equal(1, DataControl.ContinueCount);
    }
}
