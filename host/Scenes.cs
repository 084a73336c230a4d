// The host's part of Unity: the scenes Logo, Main, Game and Rank built as GameObjects with the
// components and inspector values that their scripts use, the prefabs that PrefabControl names, and
// blank placeholder art and sounds under the names the code loads.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Sets how many dogs get sprites in Art and how many buttons the select slider gets.
    /// </summary>
    public const int DogCount = 16;
    /// <summary>
    /// Matched by index with buyPoints in the BuyPoint prefab, so "point_3600" sells 3600 points.
    /// </summary>
    public static readonly string[] PointProducts = { "point_1200", "point_3600", "point_8000", "point_30000" };
    /// <summary>
    /// The effect clips registered under Sound/Sfx/, one per name.
    /// </summary>
    static readonly string[] Effects = { "logo", "click", "count", "damage", "doghit_1", "doghit_2", "score", "new", "newrecord", "gacha", "gameover_1", "gameover_2", "gameover_3", "gameover_4" };
    /// <summary>
    /// Guards Register, so a second call adds no assets or scenes twice.
    /// </summary>
    static bool registered;

    public static void Register()
    {
        if (registered) return;
        registered = true;
        Art();
        Prefabs();
        Engine.RegisterScene("Logo", LogoScene);
        Engine.RegisterScene("Main", MainScene);
        Engine.RegisterScene("Game", GameScene);
        Engine.RegisterScene("Rank", RankScene);
    }

    // ---- helpers ----
    static GameObject Obj(string name, Transform parent = null, bool active = true, string tag = "Untagged")
    {
        // Every object gets a RectTransform. That lets BuyPoint's bgRtr cast succeed and gives UI
        // and field objects the same transform type.
        GameObject g = new GameObject(name, typeof(RectTransform));
        g.tag = tag;
        // The false keeps the child's local position, so values set after parenting are relative
        // to the parent.
        if (parent != null) g.transform.SetParent(parent, false);
        // Activation is set last. An object created inactive stays hidden, together with its
        // children, until a script turns it on.
        g.SetActive(active);
        return g;
    }
    static T Add<T>(string name, Transform parent, bool active = true) where T : Component { return Obj(name, parent, active).AddComponent<T>(); }
    static Text Label(string name, Transform parent, string text = "") { Text t = Add<Text>(name, parent); t.text = text; return t; }
    static Sprite Art(string path) { return Resources.Load<Sprite>(path); }

    static void Art()
    {
        // Each sprite is named by the last part of its path, so "Image/Character/dog03_walk_01" is
        // named "dog03_walk_01". Each sprite has a 1×1 texture as its art.
        Action<string> sprite = path => Engine.AddAsset(path, () => new Sprite { name = path.Substring(path.LastIndexOf('/') + 1), texture = new Texture2D(1, 1) });
        // Registers 16 dogs × 5 poses = 80 sprites, numbered with two digits from dog01 to dog16.
        for (int i = 1; i <= DogCount; i++)
            foreach (string pose in new[] { "_damage", "_front_01", "_front_02", "_walk_01", "_walk_02" })
                sprite("Image/Character/dog" + i.ToString("00") + pose);
        // The first map has four pieces and the second has three.
        for (int i = 1; i <= 4; i++) sprite("Image/Game/map_01_" + i);
        for (int i = 1; i <= 3; i++) sprite("Image/Game/map_02_" + i);
        foreach (string s in new[] { "Main/bt_sound_on", "Main/bt_sound_off", "Game/bt_get_lock", "Game/bt_continue", "Game/buypoint_bonus_lock", "Game/bt_buypoint_0", "Game/bt_buypoint_1", "Rank/Flag/flag_UN", "Rank/Flag/flag_KR", "Rank/Flag/flag_US" })
            sprite("Image/" + s);
        // foreach gives each iteration its own s, so each deferred factory names its clip after
        // its own path rather than the last one.
        foreach (string s in new[] { "bgm_main", "bgm_game" }) Engine.AddAsset("Sound/Bgm/" + s, () => new AudioClip { name = s });
        foreach (string s in Effects) Engine.AddAsset("Sound/Sfx/" + s, () => new AudioClip { name = s });
    }

    static void Prefabs()
    {
        foreach (string fade in new[] { "FadeIn", "FadeOut" })
            Engine.AddAsset("Prefabs/Etc/" + fade, () => { Image i = Add<Image>(fade, null); i.color = new Color(0, 0, 0, 1); return i.gameObject; });
        // The overlay's Animator is turned off, so it plays nothing.
        Engine.AddAsset("Prefabs/Etc/Overlay", () => { GameObject g = Obj("Overlay"); g.AddComponent<Animator>().enabled = false; return g; });
        Engine.AddAsset("Prefabs/Etc/NetworkLib", () => { GameObject g = Obj("NetworkLib"); g.AddComponent<NetworkLib>(); return g; });
        Engine.AddAsset("Prefabs/Etc/NativeAd", () => { GameObject g = Obj("NativeAd"); Label("AdText", g.transform, "native ad"); return g; });
        Engine.AddAsset("Prefabs/Etc/JalterenGameAds", () =>
        {
            GameObject g = Obj("JalterenGameAds");
            JalterenGameAds ads = g.AddComponent<JalterenGameAds>();
            ads.gameAdsButton = Add<SoundButton>("AdsButton", g.transform);
            // The ads button starts non-interactable and, once enabled, calls OnClickAds.
            ads.gameAdsButton.interactable = false;
            ads.gameAdsButton.onClick.AddListener(ads.OnClickAds);
            ads.gameAdsImage = Add<Image>("AdsImage", g.transform);
            return g;
        });
        Engine.AddAsset("Prefabs/Game/BuyPoint", () =>
        {
            GameObject g = Obj("BuyPoint");
            BuyPoint b = g.AddComponent<BuyPoint>();
            b.bgRtr = (RectTransform)Obj("Bg", g.transform).transform;
            b.giftEventSlot = Obj("GiftEventSlot", g.transform).transform;
            b.giftEventText = Label("giftEventText", b.giftEventSlot);
            b.specialEventSlot = Obj("SpecialEventSlot", g.transform).transform;
            b.specialEventText = Label("specialEventText", b.specialEventSlot);
            b.fixSlotsTr = Obj("FixSlots", g.transform).transform;
            b.titleTr = Label("title", g.transform, "SHOP").transform;
            b.timeEventButtonImage = Add<Image>("TimeEventButton", g.transform);
            b.timeEventText = Label("timeEventText", b.timeEventButtonImage.transform);
            // Builds four labels, buyButton1 to buyButton4, under FixSlots. Slot i lines up with
            // buySlotIds[i] and buyPoints[i].
            b.buyButtonText = Enumerable.Range(1, 4).Select(i => Label("buyButton" + i, b.fixSlotsTr)).ToArray();
            b.buySlotIds = PointProducts;
            b.buyPoints = new[] { 1200, 3600, 8000, 30000 };
            return g;
        });
        Engine.AddAsset("Prefabs/Game/Bubble", () => Obj("Bubble"));
        // Both notice prefabs remove themselves through SelfDestroy with a destroyTime of 2.
        Engine.AddAsset("Prefabs/Game/NoticeText", () => { GameObject g = Obj("NoticeText"); Label("noticeText", g.transform); g.AddComponent<SelfDestroy>().destroyTime = 2; return g; });
        Engine.AddAsset("Prefabs/Game/NoticePoint", () => { GameObject g = Obj("NoticePoint"); Label("noticePoint", g.transform); g.AddComponent<SelfDestroy>().destroyTime = 2; return g; });
        Engine.AddAsset("Prefabs/ConnectionError", () => { GameObject g = Obj("ConnectionError"); g.AddComponent<ConnectionError>(); Label("errorText", g.transform, "CONNECTION ERROR"); return g; });
        Engine.AddAsset("Prefabs/Main/GameQuit", () => { GameObject g = Obj("GameQuit"); g.AddComponent<GameQuit>(); Label("quitText", g.transform, "QUIT?"); return g; });
        Engine.AddAsset("Prefabs/Rank/RankQuit", () => { GameObject g = Obj("RankQuit"); g.AddComponent<RankQuit>(); return g; });
    }

    static GameObject Camera()
    {
        // The camera is tagged MainCamera.
        GameObject cam = Obj("Main Camera", null, true, "MainCamera");
        cam.AddComponent<Camera>();
        return cam;
    }

    // ---- scenes ----
    static void LogoScene()
    {
        Camera();
        GameObject g = Obj("Logo");
        Logo logo = g.AddComponent<Logo>();
        // Logo gets two empty containers, one for its UI and one for its field.
        logo.ui = Obj("UI", g.transform);
        logo.field = Obj("Field", g.transform);
        Label("logoText", logo.ui.transform, "THE GAME");
    }

    static void MainScene()
    {
        Camera();
        GameObject g = Obj("Main");
        Main main = g.AddComponent<Main>();
        main.ui = Obj("UI", g.transform);
        main.field = Obj("Field", g.transform);
        main.bgTr = Obj("Bg", main.field.transform).transform;
        main.soundButtonImage = Add<Image>("SoundButton", main.ui.transform);
        main.androidRecommend = "com.example.game";
        main.iosRecommend = "000000000";
        main.androidLeaderBoard = "YOUR_ANDROID_LEADERBOARD";
        main.iosLeaderBoard = "YOUR_IOS_LEADERBOARD";
        main.version = "1.0";
        main.gameNumber = "1";
        main.serviceUI = Obj("ServiceUI", main.ui.transform).transform;
        // The maintenance and disabled screens start hidden, each carrying a single label.
        main.MaintenanceUI = Obj("MaintenanceUI", main.ui.transform, false);
        Label("maintenanceText", main.MaintenanceUI.transform, "MAINTENANCE");
        main.DisableUI = Obj("DisableUI", main.ui.transform, false);
        Label("disableText", main.DisableUI.transform, "DISABLED");
        Label("title", main.ui.transform, "THE GAME");
    }

    /// <summary>
    /// Registers an obstacle prefab under path and returns it. The root is tagged "obstacle" and
    /// its child score_check is tagged "score", one unit above. Contact looks up these tags: Score
    /// touches the lowest "score" object and prints its parent's name, which is this obstacle's.
    /// Hit uses the lowest "obstacle".
    /// </summary>
    static GameObject Obstacle(string path, int kind)
    {
        return Engine.AddAsset(path, () =>
        {
            // The name is the last part of the path, so "Game/Obstacle2_1" is named "Obstacle2_1".
            GameObject o = Obj(path.Substring(path.LastIndexOf('/') + 1), null, true, "obstacle");
            o.AddComponent<Collider2D>();
            o.AddComponent<DestroyObjectByCamera>();
            GameObject check = Obj("score_check", o.transform, true, "score");
            check.AddComponent<Collider2D>();
            check.transform.localPosition = new Vector3(0, 1, 0);
            // Kind 1 moves back and forth along x, 2 units over 1 time unit, ping-pong. Kind 2
            // turns about z on a repeating loop. Kind 0 gets no motion script.
            if (kind == 1)
            {
                Move_Oneway m = o.AddComponent<Move_Oneway>();
                m.MoveTo = Move_Oneway.coordinate.x; m.MoveLength = 2; m.MoveTime = 1; m.loopType = iTween.LoopType.pingPong;
            }
            if (kind == 2)
            {
                Rotate_Oneway r = o.AddComponent<Rotate_Oneway>();
                r.MoveTo = Rotate_Oneway.coordinate.z; r.MoveLength = 1; r.MoveTime = 2; r.loopType = iTween.LoopType.loop;
            }
            return o;
        });
    }

    static void GameScene()
    {
        GameObject cam = Camera();
        GameObject g = Obj("Game");
        Game game = g.AddComponent<Game>();
        // The UI root has no parent, so it stands apart from the Game object and the field.
        GameObject ui = game.ui = Obj("UI", null);
        Transform uiTr = ui.transform;
        game.scoreText = Label("scoreText", uiTr, "0");
        game.bestScoreText = Label("bestScoreText", uiTr, "0");
        game.pointBgImage = Add<Image>("pointBg", uiTr);
        game.pointText = Label("pointText", uiTr);
        game.pointText.fontSize = 40;

        // The field: background, the line, the obstacles that scroll and the dog.
        GameObject bg = Obj("BG");
        // Sets a layer's local y under BG. The second background pair sits at 8, above the first
        // at 0.
        Func<string, float, SpriteRenderer> layer = (name, y) => { SpriteRenderer s = Add<SpriteRenderer>(name, bg.transform); s.transform.localPosition = new Vector3(0, y, 0); return s; };
        game.Bg1_layer1 = layer("Bg1_layer1", 0); game.Bg1_layer2 = layer("Bg1_layer2", 0);
        game.Bg2_layer1 = layer("Bg2_layer1", 8); game.Bg2_layer2 = layer("Bg2_layer2", 8);
        GameObject line = Obj("Line");
        game.startLine = Obj("startLine", line.transform);
        // The same Obstacles root is where the game spawns, what the scroll moves and where
        // SpawnScript places obstacles.
        GameObject obstacles = game.SpawnObstacle = Obj("Obstacles");
        ScrollScript scroll = Add<ScrollScript>("Scroll", null);
        scroll.BG = bg; scroll.Obstacle = obstacles; scroll.Line = line;
        // The Destroyer sits at y -8. BelowTrigger sends it OnTriggerEnter2D once for each object
        // with a Collider2D that drops below that line, which DestroyScript then receives.
        GameObject destroyer = Obj("Destroyer");
        destroyer.AddComponent<DestroyScript>();
        destroyer.AddComponent<BelowTrigger>();
        destroyer.transform.localPosition = new Vector3(0, -8, 0);

        SpawnScript spawn = game.p_SpawnScript = Add<SpawnScript>("Spawn", null);
        spawn.SpawnObstacle = obstacles;
        // The best-score line prefab has its own collider, so it can also cross the Destroyer.
        spawn.Best_Line_Pre = Engine.AddAsset("Game/BestLine", () => { GameObject l = Obj("BestLine"); l.AddComponent<Collider2D>(); l.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "best_line", texture = new Texture2D(1, 1) }; return l; });
        spawn.FB_Slot_Pre = Engine.AddAsset("Game/FBSlot", () =>
        {
            GameObject s = Obj("FBSlot");
            FBSlotScript fb = s.AddComponent<FBSlotScript>();
            // Three frames start hidden, each with a Picture renderer. Slot[i] is the picture
            // inside Frame[i].
            fb.Frame = Enumerable.Range(0, 3).Select(i => Obj("Frame" + i, s.transform, false)).ToArray();
            fb.Slot = fb.Frame.Select(f => Add<SpriteRenderer>("Picture", f.transform).gameObject).ToArray();
            return s;
        });
        // Builds one ObstacleListScript per level, from 0 to spawn.maxLevel inclusive, each
        // holding three obstacle prefabs.
        spawn.p_ObstacleListScript = Enumerable.Range(0, spawn.maxLevel + 1).Select(level =>
        {
            ObstacleListScript list = Add<ObstacleListScript>("Level" + level, spawn.transform);
            // Level 0 has only still obstacles. Every other level has obstacle 0 still, 1 moving
            // and 2 rotating: for level 2 that is Obstacle2_0, Obstacle2_1 and Obstacle2_2.
            list.obj = Enumerable.Range(0, 3).Select(i => Obstacle("Game/Obstacle" + level + "_" + i, level == 0 ? 0 : i)).ToArray();
            return list;
        }).ToArray();

        GameObject dog = Obj("Dog");
        dog.transform.localPosition = new Vector3(0, -2, 0);
        dog.AddComponent<SpriteRenderer>();
        dog.AddComponent<Rigidbody2D>();
        PlayerAniScript player = dog.AddComponent<PlayerAniScript>();
        player.p_Game = game;
        // Each score particle removes itself through DestroyTime after 0.5.
        player.ScoreParticle = Engine.AddAsset("Game/ScoreParticle", () => { GameObject p = Obj("ScoreParticle"); p.AddComponent<DestroyTime>().fTime = 0.5f; return p; });
        // Adds one detector child per side, named Left, Right and Top. Contact.Hit parses "left"
        // case-insensitively and picks the detector whose CollisionDirection matches.
        foreach (Direction d in new[] { Direction.Left, Direction.Right, Direction.Top })
        {
            PlayerDetectScript detect = Add<PlayerDetectScript>(d.ToString(), dog.transform);
            detect.gameObject.AddComponent<Collider2D>();
            detect.p_PlayerScript = player;
            detect.CollisionDirection = d;
        }

        // The popups, hidden until the game opens them.
        ContinueUI cont = Add<ContinueUI>("ContinueUI", uiTr, false);
        // Every popup below starts inactive and is opened by the game through the field it is
        // assigned to.
        game.ContinueUIObj = cont.gameObject;
        cont.continueCountShadowText = Label("continueCountShadowText", cont.transform);
        cont.continueCountText = Label("continueCountText", cont.transform);
        cont.numberText = Label("numberText", cont.transform);
        cont.pointText = Label("continuePointText", cont.transform);
        cont.gauge = Add<Image>("gauge", cont.transform);
        cont.continueButton = Add<SoundButton>("continueButton", cont.transform);
        cont.continueButton.onClick.AddListener(cont.OnClickContinue);
        cont.continueButton.gameObject.AddComponent<Image>();
        cont.moveShop = Obj("moveShop", cont.transform, false);

        GameOver over = Add<GameOver>("GameOver", uiTr, false);
        game.GameOverUI = over.gameObject;
        over.game = game;
        over.title = Label("title", over.transform, "GAME OVER").gameObject;
        over.buttons = Obj("buttons", over.transform, false);
        over.timeEventInactive = Obj("timeEventInactive", over.transform, false);
        over.timeEventInactiveTimeText = Label("timeEventTime", over.timeEventInactive.transform);
        over.timeEventActive = Obj("timeEventActive", over.transform, false);
        over.timeEventActiveButton = Obj("timeEventActiveButton", over.timeEventActive.transform);
        over.pickNewDog = Obj("pickNewDog", over.transform, false);
        over.pickNewDogButton = Obj("pickNewDogButton", over.pickNewDog.transform);
        over.tapjoy = Obj("tapjoy", over.transform, false);
        over.tapjoyButton = Obj("tapjoyButton", over.tapjoy.transform);
        over.shopButton = Obj("shopButton", over.buttons.transform);

        GetDog getDog = Add<GetDog>("GetDog", over.transform, false);
        // Game and GameOver both refer to this same GetDog object.
        game.GetDogUI = over.GetDogUI = getDog.gameObject;
        getDog.m_szName = Label("dogName", getDog.transform);
        getDog.m_walk_1 = Add<Image>("walk_1", getDog.transform);
        getDog.m_walk_2 = Add<Image>("walk_2", getDog.transform);
        getDog.m_front_1 = Add<Image>("front_1", getDog.transform);
        getDog.NewImage = Label("newMark", getDog.transform, "NEW").gameObject;

        SelectDogScript select = game.m_pSelectDogScript = Add<SelectDogScript>("SelectDogUI", uiTr, false);
        game.SelectDogUI = select.gameObject;
        select.m_szName = Label("dogName", select.transform);
        select.SelectButton = Obj("SelectButton", select.transform);
        select.BuyButton = Obj("BuyButton", select.transform);
        select.LockButton = Obj("LockButton", select.transform);
        select.RestoreButton = Obj("RestoreButton", select.transform);
        select.FbLoginButton = Obj("FbLoginButton", select.transform);
        select.AppRateButton = Obj("AppRateButton", select.transform);
        select.FbLikeButton = Obj("FbLikeButton", select.transform);
        select.pickNewDog = Obj("pickNewDog", select.transform);
        select.pickNewDogButton = Add<SoundButton>("pickNewDogButton", select.pickNewDog.transform);
        // The pick-new-dog button on the select screen calls game.GetDog.
        select.pickNewDogButton.onClick.AddListener(game.GetDog);
        select.pickNewDogAnimator = select.pickNewDogButton.gameObject.AddComponent<Animator>();
        SliderMenu slider = Add<SliderMenu>("Slider", select.transform);
        slider.content = Obj("Buttons", slider.transform).transform;
        for (int i = 1; i <= DogCount; i++)
        {
            Image button = Add<Image>("Button " + i.ToString("00"), slider.content);
            // Button i sits at x = (i - 1) × itemWidth, so Button 03 is at 2 × itemWidth.
            button.transform.localPosition = new Vector3((i - 1) * slider.itemWidth, 0, 0);
            // Register runs Art before any scene is built, so these dog sprites are already
            // registered here.
            button.sprite = Art("Image/Character/dog" + i.ToString("00") + "_front_01");
        }

        BestScore best = Add<BestScore>("BestScoreUI", uiTr, false);
        game.BestScoreUI = best.gameObject;
        best.Pic = Add<Image>("Pic", best.transform);
        best.Current_Rank = Label("rank", best.transform);
        best.Current_Score = Label("bestScore", best.transform);
        best.Rank_Arrow = Obj("Rank_Arrow", best.transform, false);
        best.Score_Arrow = Obj("Score_Arrow", best.transform, false);

        game.ServiceUI = Obj("ServiceUI", uiTr, false);
        ChangeUIHeight heightUI = Add<ChangeUIHeight>("HeightUI", uiTr);
        // The Option popup is a prefab that OptionButton instantiates. Its OnClickOption is
        // public, so "tap OnClickOption" reaches it.
        Add<Image>("OptionButton", heightUI.transform).gameObject.AddComponent<OptionButton>().popup = Engine.AddAsset("Game/Option", () => { GameObject o = Obj("Option"); o.AddComponent<Option>(); Label("optionText", o.transform, "OPTION"); return o; });
        game.androidRecommend = "com.example.game";
        game.iosRecommend = "000000000";
    }

    /// <summary>
    /// Builds one ranking row. Of its three backgrounds only Bg_Odd starts shown; the row's script
    /// switches between them.
    /// </summary>
    static Slot SlotRow(string name, Transform parent)
    {
        GameObject g = Obj(name, parent);
        Slot slot = g.AddComponent<Slot>();
        slot.BgType = new[] { Obj("Bg_Odd", g.transform), Obj("Bg_Even", g.transform, false), Obj("Bg_You", g.transform, false) };
        slot.t_RankNo = Label("rank", g.transform);
        slot.Flag = Add<Image>("flag", g.transform);
        slot.Pic = Add<Image>("pic", g.transform);
        slot.t_Name = Label("name", g.transform);
        slot.t_Score = Label("score", g.transform);
        return slot;
    }

    static void RankScene()
    {
        Camera();
        GameObject g = Obj("Rank");
        Rank rank = g.AddComponent<Rank>();
        rank.ui = Obj("UI", g.transform);
        Transform uiTr = rank.ui.transform;
        // A single row prefab is shared by the global, country and friends lists.
        GameObject row = Engine.AddAsset("Rank/Slot", () => SlotRow("Slot", null).gameObject);

        // The global tab starts selected: Tab_Global_On is shown and its Off object hidden, while
        // the country and friends tabs are the reverse. Only the global "my info" panel is shown.
        rank.Tab_Global_Off = Obj("Tab_Global_Off", uiTr, false);
        rank.Tab_Global_On = Obj("Tab_Global_On", uiTr);
        rank.Tab_Country_Off = Obj("Tab_Country_Off", uiTr);
        rank.Tab_Country_On = Obj("Tab_Country_On", uiTr, false);
        rank.Tab_Friends_Off = Obj("Tab_Friends_Off", uiTr);
        rank.Tab_Friends_On = Obj("Tab_Friends_On", uiTr, false);
        rank.FaceBook_On = Obj("FaceBook_On", uiTr, false);
        rank.GlobalMyInfo = Obj("GlobalMyInfo", uiTr);
        rank.CountryMyInfo = Obj("CountryMyInfo", uiTr, false);

        GlobalSlot global = Add<GlobalSlot>("Slot_Global", uiTr);
        rank.Slot_Global = global.gameObject;
        // Each list gets its own ScrollRect and its own Content transform to fill with rows.
        global.scrollRect = global.gameObject.AddComponent<ScrollRect>();
        global.Slot = row;
        global.GlobalTransform = Obj("Content", global.transform).transform;
        // Global and country each get a "my info" row under their info panel; friends has none.
        global.GlobalMyInfo_Slot = SlotRow("MySlot", rank.GlobalMyInfo.transform);

        CountrySlot country = Add<CountrySlot>("Slot_Country", uiTr, false);
        rank.Slot_Country = country.gameObject;
        country.scrollRect = country.gameObject.AddComponent<ScrollRect>();
        country.Slot = row;
        country.CountryTransform = Obj("Content", country.transform).transform;
        country.CountryMyInfo_Slot = SlotRow("MySlot", rank.CountryMyInfo.transform);

        FriendsSlot friends = Add<FriendsSlot>("Slot_Friends", uiTr, false);
        rank.Slot_Friends = friends.gameObject;
        friends.scrollRect = friends.gameObject.AddComponent<ScrollRect>();
        friends.Slot = row;
        friends.FriendsTransform = Obj("Content", friends.transform).transform;
    }
}

/// <summary>The Game scene's option button, as its scene wires it: each click opens the Option popup
/// anew from its prefab, since closing the popup destroys it.</summary>
public class OptionButton : MonoBehaviour
{
    public GameObject popup;
    /// <summary>
    /// The popup becomes a sibling of the button. The false keeps the prefab's local layout instead
    /// of its world position.
    /// </summary>
    public void OnClickOption() { Instantiate(popup).transform.SetParent(transform.parent, false); }
}
