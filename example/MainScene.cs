// Builds in code what the game's two scene files would hold: the splash scene and the main scene.
using System;
using System.Reflection;
using EZObjectPools;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using static StatePersister;

public static class MainScene
{
    /// <summary>
    /// World units per lane step. A 16-pixel Blank sprite at one pixel per unit is exactly one step
    /// wide, and the camera's orthographic size of 8 steps (128 units) shows 8 steps above and
    /// below the centre.
    /// </summary>
    const float StepSize = 16f;

    /// <summary>
    /// Program calls this before loading "Splash", so both builders are known by name before any
    /// scene loads.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterScene("Splash", BuildSplash);
        EngineHost.RegisterScene("Main", BuildMain);
    }

    static void BuildSplash()
    {
        // The splash holds only the loader, set to go on to "Main", and a frame counter.
        Add<NextSceneLoader>("SceneLoader").sceneToLoad = "Main";
        Add<FPSCounter>("FPSCounter");
    }

    static void BuildMain()
    {
        // Managers first: creation order is Awake order.
        var sp = Add<StatePersister>("StatePersister");
        // ParseManager is handed to the private _pm field of StatePersister by reflection, as a
        // serialized reference would be.
        var pm = Add<ParseManager>("ParseManager");
        Set(sp, "_pm", pm);
        // Array order is the char index everywhere: openedByDefault below, shop card positions and
        // the carousel's objects all follow it. The tier picks the price below: 0 gives $0.99, any
        // other tier $1.99, so Master and Robot cost $1.99.
        sp.chars = new[]
        {
            Char("Kid", 0, OpensFor.Coins, CharAbility.None, BolidType.Objects),
            Char("Master", 1, OpensFor.Coins, CharAbility.None, BolidType.Lights),
            Char("Monk", 0, OpensFor.CoinsAndMoney, CharAbility.None, BolidType.Objects),
            Char("Robot", 1, OpensFor.Money, CharAbility.DoubleCoins, BolidType.Machingun),
            Char("Ninja", 0, OpensFor.Like, CharAbility.None, BolidType.Lights)
        };
        // Kid and Master, the first two entries, start unlocked.
        sp.chars[0].openedByDefault = true;
        sp.chars[1].openedByDefault = true;
        // Only the fifth char, Ninja, gets another game's name and page.
        sp.chars[4].fromGame = "Other Game";
        sp.chars[4].url = "https://games.example/other-game";

        var sound = Add<SoundManager>("SoundManager");
        // Type.GetFields with no flags returns public fields only; each one whose type is exactly
        // InAudioNode gets a node named after the field, and fields of any other type are left
        // alone.
        foreach (var field in typeof(SoundManager).GetFields())
        {
            if (field.FieldType == typeof(InAudioNode))
            {
                field.SetValue(sound, new InAudioNode(field.Name));
            }
        }
        sound.musicGroup = new InMusicGroup("music");
        sound.playMusicOnStart = true;

        // Leaderboards go into a private field, each with its name and Android ID.
        Set(Add<GameCenterManager>("GameCenterManager"), "_leaderboards", new[]
        {
            new GameCenterManager.Leaderboard { name = "BEST_SCORE", androidID = "lb_best_score" },
            new GameCenterManager.Leaderboard { name = "TOTAL_SCORE", androidID = "lb_total_score" }
        });

        // The verifier sits on the InAppManager's own GameObject and gets the same ParseManager as
        // StatePersister.
        var iap = Add<InAppManager>("InAppManager");
        var verifier = iap.gameObject.AddComponent<InAppVerifier>();
        Set(verifier, "_pm", pm);
        Set(iap, "_verifier", verifier);
        // Product IDs here must match InAppManager's: identifier, a dot, then the postfix. For
        // identifier "app.id", Kid's product is "app.id.kid" at $0.99.
        string id = Application.identifier + ".";
        foreach (var c in sp.chars)
        {
            BillingHost.SetPrice(id + c.iapPostfix, c.priceTier == 0 ? "$0.99" : "$1.99");
        }
        BillingHost.SetPrice(id + "removeads", "$1.99");
        BillingHost.SetPrice(id + "unlockall", "$4.99");
        BillingHost.SetPrice(id + "unlockallremoveads", "$5.99");

        // The camera's Animator is handed to GameManager below as its cameraAnimator.
        var cam = new GameObject("Main Camera", typeof(Camera), typeof(Animator));
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        // 8 * 16 = 128 units of half-height, so the visible height is 256 units, or 16 steps.
        cam.GetComponent<Camera>().orthographicSize = 8 * StepSize;

        // The game: lanes 4 steps long, so slot 3 is one step from the player at the origin.
        var gm = Add<GameManager>("GameManager");
        gm.cameraAnimator = cam.GetComponent<Animator>();
        // Effect pools fill at Awake; the enemy pool further down passes false and does not.
        gm.particlesExplPool = Pool("ExplosionPool", EngineHost.CreatePrefab("Explosion", typeof(SpriteRenderer)), true);
        gm.particlesTrailPool = Pool("TrailPool", EngineHost.CreatePrefab("Trail", typeof(SpriteRenderer)), true);
        // The "Enemy" tag is what Program's status line searches for. The 12x12 collider matches
        // the 12x12 sprite, and the shadow is a child so it moves with the enemy.
        var enemy = EngineHost.CreatePrefab("Enemy", typeof(SpriteRenderer), typeof(Animator), typeof(Collider2D), typeof(EnemyController));
        enemy.tag = "Enemy";
        enemy.GetComponent<SpriteRenderer>().sprite = Blank("enemy", 12, 12);
        enemy.GetComponent<Collider2D>().size = new Vector2(12, 12);
        var shadow = new GameObject("Shadow", typeof(SpriteRenderer));
        shadow.transform.SetParent(enemy.transform);
        enemy.GetComponent<EnemyController>().shadow = shadow;
        gm.enemyPool = Pool("EnemyPool", enemy, false);
        // The same enemy prefab is both the pool template and GameManager's enemyPrefab.
        gm.enemyPrefab = enemy;
        gm.coinPrefab = EngineHost.CreatePrefab("Coin", typeof(SpriteRenderer), typeof(DestroyOverTime));
        gm.stepSize = StepSize;
        // Program measures enemy distance from this point in units of stepSize, so both must stay
        // in the same scale.
        gm.playerStartPoint = Point("PlayerStart", 0, 0);
        gm.enemiesContainer = new GameObject("Enemies").transform;
        gm.whiteFlash = new GameObject("WhiteFlash", typeof(Animator));

        // Both weather particle objects start inactive.
        var weather = Add<WeatherManager>("Weather");
        weather.snowParticle = Hidden(new GameObject("Snow"));
        weather.sakuraParticle = Hidden(new GameObject("Sakura"));
        var zones = Add<ZoneManager>("Zones");
        zones.weatherManager = weather;
        // Each zone gets its own inactive cross object and a weather type.
        zones.zones = new[]
        {
            Zone("Mountain", Constants.WeatherType.Snow),
            Zone("Garden", Constants.WeatherType.Sakura),
            Zone("Street", Constants.WeatherType.None)
        };
        gm.zoneManager = zones;

        var tutorial = Add<TutorialShadowController>("Tutorial");
        Set(tutorial, "_tutorialShadow", Hidden(new GameObject("TutorialShadow", typeof(SpriteRenderer))));
        // Index i gives the same direction in each array: Left (-1,0), Right (1,0), Up (0,1), Down
        // (0,-1).
        string[] sides = { "Left", "Right", "Up", "Down" };
        float[] x = { -1, 1, 0, 0 }, y = { 0, 0, 1, -1 };
        for (int i = 0; i < 4; i++)
        {
            string side = sides[i];
            // Field names are built from the side, e.g. "leftStartPoint"; for Left the start point
            // is at (-4, 0) steps, i.e. (-64, 0) units.
            Set(gm, side.ToLower() + "StartPoint", Point(side + "Start", 4 * x[i], 4 * y[i]));
            // Fly starts are 7 steps out sideways but 9 vertically, e.g. Up at (0, 144) units,
            // beyond the camera's 128-unit half-height.
            Set(gm, side.ToLower() + "FlyStartPoint", Point(side + "FlyStart", 7 * x[i], 9 * y[i]));
            Set(tutorial, "_animation" + side + "HandPrefab", EngineHost.CreatePrefab("Hand" + side, typeof(SpriteRenderer), typeof(Animator)));
            // Tutorial hands stand halfway to the start points, 2 steps from the player.
            Set(tutorial, "_animationHand" + side + "Position", Point("Hand" + side, 2 * x[i], 2 * y[i]));
        }
        gm.tutorialShadowCtrl = tutorial;

        // The player gets three AudioSources before its PlayerController is added.
        var player = new GameObject("Player", typeof(Animator), typeof(SpriteRenderer));
        for (int i = 0; i < 3; i++)
        {
            player.AddComponent<AudioSource>();
        }
        var pc = player.AddComponent<PlayerController>();
        string[] points = { "Left", "Right", "Up", "UpLeft", "UpRight", "Down", "DownLeft", "DownRight" };
        float[] px = { -1, 1, 0, -1, 1, 0, -1, 1 }, py = { 0, 0, 1, 1, 1, -1, -1, -1 };
        // Eight attack points sit half a step from the player, e.g. UpRight at (0.5, 0.5) steps =
        // (8, 8) units. They are parented to the player, which is still at the origin, so world
        // and local positions agree.
        for (int i = 0; i < 8; i++)
        {
            Set(pc, "attackPoint" + points[i], Point("Attack" + points[i], px[i] / 2, py[i] / 2, player.transform));
        }
        pc.particleTrailPool = Pool("PlayerTrailPool", EngineHost.CreatePrefab("PlayerTrail", typeof(Animator)), true);
        pc.attackEffectsPool = Pool("AttackEffectsPool", EngineHost.CreatePrefab("AttackEffect", typeof(Animator)), true);
        // Each PlayerController event is a UnityEvent with one GameManager method as its listener.
        pc.ShakeCamera = Event(gm.ShakeCameraOnSuperStrike);
        pc.ActivateAfterStrikePause = Event(gm.ActivateAfterStrikePause);
        pc.ClearEnemyArrays = Event(gm.PrepareArrays);
        gm.playerController = pc;

        var swipe = Add<SwipeDetectorController>("SwipeDetector");
        // Swipe detection starts disabled.
        swipe.enabled = false;
        gm.swipeDetector = swipe;

        BuildUi(sp, gm);

        // Each of these is a GameObject with a 64x64 blank sprite and the given component.
        Sprited<OverlayController>("SuperStrikeOverlay").autoDisableSprite = true;
        Sprited<ResizerForCamera>("Background").resizeType = ResizerForCamera.ResizeType.SaveAspect;
        Sprited<SpaceLilyController>("SpaceLily");
    }

    static void BuildUi(StatePersister sp, GameManager gm)
    {
        // The canvas size and the scaler's reference resolution are both 1080x1920; share and icon
        // support live on the canvas itself.
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(CanvasScaler), typeof(Animator), typeof(NativeShare));
        canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, 1920);
        canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1080, 1920);
        var ui = canvas.AddComponent<UIManager>();
        var root = canvas.transform;
        ui.uiAnimator = canvas.GetComponent<Animator>();
        ui.gameManager = gm;
        gm.uiManager = ui;
        Set(ui, "_icon", new Texture2D(16, 16));

        // Gameplay screen: bitmap digits are looked up in Resources.
        for (int i = 0; i < 10; i++)
        {
            // Registers "Font/g_0" to "Font/g_9", which is fontPath plus fontPrefix plus the digit
            // set in Digits, each sprite 8x12.
            EngineHost.RegisterResource("Font/g_" + i, Blank("g_" + i, 8, 12));
        }
        var ingame = Ui("ingame", root);
        ui.inGameUIObject = Hidden(ingame);
        ui.currentScoreText = Digits("score", ingame.transform);
        ui.totalCoinsText = Digits("coins", ingame.transform);
        // The bar controller goes on the bar Image's object, with the fill image as a child;
        // regular and super sprites exist for both bar and fill.
        var bar = Ui<Image>("bar", ingame.transform).gameObject.AddComponent<ProgressBarController>();
        bar.progressImage = Ui<Image>("progress", bar.transform);
        bar.regularBarSprite = Blank("bar");
        bar.superBarSprite = Blank("superbar");
        bar.regularProgressBarSprite = Blank("progress");
        bar.superProgressBarSprite = Blank("superprogress");
        ui.barController = bar;

        // Start and end screens, bottom buttons, settings.
        var play = Btn("play", root, ui.PlayButtonPressed);
        // Pressing play moves the label child by the offset, 8 units down.
        var mover = play.gameObject.AddComponent<ButtonObjectsMover>();
        mover.objectsToMove = new[] { Ui("playlabel", play.transform, typeof(Text)) };
        mover.offset = new Vector2(0, -8);
        ui.shopButtonController = Btn("shop", root, ui.ShopButtonPressed).gameObject.AddComponent<ShopButtonController>();
        Btn("leaders", root, ui.LeadersButtonPressed);
        Btn("share", root, ui.ShareButtonPressed);
        Btn("back", root, ui.BackButtonPressed);
        ui.upgradeButton = Btn("upgrade", root, ui.UpgradeButtonPressed).gameObject;
        var earn = Btn("earn", root, ui.WatchVideoButtonPressed);
        ui.watchVideoButton = Hidden(earn.gameObject);
        ui.watchVideoButtonText = Ui<Text>("earntext", earn.transform);
        ui.endgameScoreText = Ui<Text>("endscore", root);
        ui.bestScoreText = Ui<Text>("best", root);
        ui.endgameTotalCoinsText = Ui<TextMeshProUGUI>("endcoins", Ui("endcoinsline", root).transform);
        ui.newBestImage = Hidden(Ui("newbest", root, typeof(Image)));
        // No action is passed because the listener is a method of a controller that can only be
        // added once Btn has made the button's GameObject; it is attached right after.
        var settings = Btn("settings", root, null);
        ui.settButtonController = settings.gameObject.AddComponent<SettingsButtonController>();
        settings.onClick.AddListener(ui.settButtonController.SettingsButtonClicked);
        var panel = Ui("settingspanel", root);
        ui.settButtonController.panel = Hidden(panel);
        ui.soundImage = Btn("sound", panel.transform, ui.SoundButtonPressed).GetComponent<Image>();
        ui.musicImage = Btn("music", panel.transform, ui.MusicButtonPressed).GetComponent<Image>();
        ui.soundEnabledIcon = Blank("sound_on");
        ui.soundDisabledIcon = Blank("sound_off");
        ui.musicEnabledIcon = Blank("music_on");
        ui.musicDisabledIcon = Blank("music_off");

        // Shop: one card per char, left to right; the carousel centres the current one.
        var shop = Ui("shopscreen", root).transform;
        ui.charName = Ui<Text>("charname", shop);
        var scroll = Ui("carousel", shop).AddComponent<ScrollControllerNew>();
        var cards = new RectTransform[sp.chars.Length];
        for (int i = 0; i < cards.Length; i++)
        {
            // Cards are 400 wide with a 16 gap, so centres are 416 apart starting at 540, half the
            // 1080 reference width: card 2 sits at 540 + 832 = 1372. Each card's image is named
            // after the char's iapPostfix.
            cards[i] = Ui("card" + i, scroll.transform).GetComponent<RectTransform>();
            cards[i].sizeDelta = new Vector2(400, 400);
            cards[i].anchoredPosition = new Vector2(540 + i * 416, 0);
            Ui<Image>("CharImage", cards[i]).sprite = Blank(sp.chars[i].iapPostfix);
        }
        // The carousel's spacing matches the 16-unit gap between cards.
        Set(scroll, "_spacing", 16f);
        Set(scroll, "_objects", cards);
        Set(scroll, "_bwMaterial", new Material("BlackAndWhite"));
        ui.scrollController = scroll;
        ui.selectButton = Btn("select", shop, ui.ShopSelectButtonPressed).gameObject;
        ui.likeButton = Btn("like", shop, ui.ShopLikeButtonPressed).gameObject;
        ui.selectedSprite = Ui("selected", shop, typeof(Image));
        var buyCoins = Btn("buycoins", shop, ui.BuyCoinsButtonPressed);
        ui.buyCoinsButton = buyCoins.gameObject;
        ui.buyCoinsButtonText = Ui<Text>("buycoinstext", buyCoins.transform);
        // The buy-coins controller is stored on UIManager and also gets the button's own text,
        // icon, image, Button and a new EventTrigger, with half opacity when disabled.
        var coinsButton = ui.buyCoinsButtonController = buyCoins.gameObject.AddComponent<BuyCoinsButtonController>();
        Set(coinsButton, "_text", ui.buyCoinsButtonText);
        Set(coinsButton, "_pic", Ui<Image>("buycoinsicon", buyCoins.transform));
        Set(coinsButton, "_selfPic", buyCoins.GetComponent<Image>());
        Set(coinsButton, "_button", buyCoins);
        Set(coinsButton, "_eventTrigger", buyCoins.gameObject.AddComponent<EventTrigger>());
        Set(coinsButton, "_disabledOpacity", 0.5f);
        var buyMoney = Btn("buymoney", shop, ui.BuyMoneyButtonPressed);
        ui.buyMoneyButton = buyMoney.gameObject;
        ui.buyMoneyButtonText = Ui<Text>("buymoneytext", buyMoney.transform);
        var allCoins = Ui("allcoins", shop);
        ui.allCoinsTransorm = allCoins.GetComponent<RectTransform>();
        ui.allCoinsNumber = Ui<Text>("allcoinsnumber", allCoins.transform);
        var url = Btn("url", shop, ui.UrlButtonPressed);
        ui.fromText = url.gameObject;
        ui.fromGameName = Ui<TextMeshProUGUI>("fromgame", url.transform);

        // Upgrade screen: a buy button, its price and a done mark for each extra.
        var upgrade = Ui("upgradescreen", root).transform;
        Set(ui, "_restorePurchasesItem", Btn("restore", upgrade, ui.RestorePurchasesButtonPressed).gameObject);
        // Each extra's name is its product postfix, and its field prefix builds three UIManager
        // field names, e.g. "_removeAdsButton", "_removeAdsPrice" and "_removeAdsDoneImage"; the
        // done mark starts hidden.
        var extras = new (string name, string field, UnityAction action)[]
        {
            ("removeads", "_removeAds", ui.BuyRemoveAdsButtonPressed),
            ("unlockall", "_unlockAll", ui.BuyUnlockAllButtonPressed),
            ("unlockallremoveads", "_unlockAllRemoveAds", ui.BuyUnlockAllRemoveAdsButtonPressed)
        };
        foreach (var e in extras)
        {
            var button = Btn(e.name, upgrade, e.action);
            Set(ui, e.field + "Button", button.gameObject);
            Set(ui, e.field + "Price", Ui<TextMeshProUGUI>(e.name + "price", button.transform));
            Set(ui, e.field + "DoneImage", Hidden(Ui(e.name + "done", upgrade, typeof(Image))));
        }

        // The hider is a full UI object with an Image and Animator, added last so it is the last
        // child of the canvas.
        Ui("hider", root, typeof(Image), typeof(Animator)).AddComponent<ScreenHiderController>();
    }

    /// <summary>
    /// The lower-case name serves as iapPostfix, audio node name and sprite name. Lights get a
    /// 144-unit bolid, 9 steps, other types an 8-unit one; only Machingun gets two extra bolids,
    /// e.g. Robot has "robot_0" and "robot_1", while every other type's multiBolids is null.
    /// </summary>
    static CharInfo Char(string name, int tier, OpensFor opensFor, CharAbility ability, BolidType bolidType)
    {
        string id = name.ToLowerInvariant();
        return new CharInfo
        {
            name = name, iapPostfix = id, priceTier = tier, opensFor = opensFor, ability = ability,
            bolidType = bolidType, openedByDefault = false, sound = new InAudioNode(id),
            superSound = new InAudioNode(id + "_super"), shopButton = Blank(id), shopButtonTapped = Blank(id + "_tapped"),
            bolid = Bolid(id, bolidType == BolidType.Lights ? 9 * StepSize : 8),
            multiBolids = bolidType == BolidType.Machingun ? new[] { Bolid(id + "_0", 8), Bolid(id + "_1", 8) } : null
        };
    }

    // Lights stay where they flash, so theirs reach over the lanes. Every bolid is gone once its flight ends.
    static GameObject Bolid(string name, float size)
    {
        // The sprite is always 8x8; only the collider takes the size, so a Lights bolid's collider
        // is far larger than its sprite.
        var bolid = EngineHost.CreatePrefab(name, typeof(SpriteRenderer), typeof(Collider2D), typeof(DestroyOverTime));
        bolid.tag = "Bolid";
        bolid.GetComponent<SpriteRenderer>().sprite = Blank(name, 8, 8);
        bolid.GetComponent<Collider2D>().size = new Vector2(size, size);
        bolid.GetComponent<DestroyOverTime>().time = 0.5f;
        return bolid;
    }

    static ZoneManager.ZoneInfo Zone(string name, Constants.WeatherType weather)
    {
        return new ZoneManager.ZoneInfo { name = name, cross = Hidden(new GameObject(name + "Cross")), weather = weather };
    }

    /// <summary>
    /// Every pool starts with 8 objects and grows when empty; its PoolName equals its GameObject
    /// name.
    /// </summary>
    static EZObjectPool Pool(string name, GameObject template, bool instantiateOnAwake)
    {
        var pool = Add<EZObjectPool>(name);
        pool.Template = template;
        pool.PoolName = name;
        pool.StartSize = 8;
        pool.AutoResize = true;
        pool.InstantiateOnAwake = instantiateOnAwake;
        return pool;
    }

    static UnityEvent Event(UnityAction action)
    {
        var e = new UnityEvent();
        e.AddListener(action);
        return e;
    }

    static BitmapText Digits(string name, Transform parent)
    {
        var text = Add<BitmapText>(name, parent);
        text.fontPath = "Font/";
        text.fontPrefix = "g_";
        text.xAlign = BitmapText.XAlignment.Center;
        return text;
    }

    /// <summary>
    /// The parent is set before the world position, so the point lands at steps times StepSize
    /// whatever the parent: Point("X", 4, 0) sits at (64, 0, 0).
    /// </summary>
    static Transform Point(string name, float steps, float upSteps, Transform parent = null)
    {
        var t = new GameObject(name).transform;
        t.SetParent(parent);
        t.position = new Vector3(steps, upSteps) * StepSize;
        return t;
    }

    /// <summary>
    /// Passing no parent leaves the new object at the scene root.
    /// </summary>
    static T Add<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }

    static T Sprited<T>(string name) where T : Component
    {
        var go = new GameObject(name, typeof(SpriteRenderer));
        go.GetComponent<SpriteRenderer>().sprite = Blank(name, 64, 64);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// The RectTransform is given at construction, so UI objects never carry a plain Transform;
    /// extra component types are added in order.
    /// </summary>
    static GameObject Ui(string name, Transform parent, params Type[] types)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent);
        foreach (var type in types)
        {
            go.AddComponent(type);
        }
        return go;
    }

    /// <summary>
    /// Every button carries an Image and a Button; a null action leaves onClick without a listener.
    /// </summary>
    static Button Btn(string name, Transform parent, UnityAction action)
    {
        var button = Ui(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
        if (action != null)
        {
            button.onClick.AddListener(action);
        }
        return button;
    }

    static T Ui<T>(string name, Transform parent) where T : Component
    {
        return Ui(name, parent, typeof(T)).GetComponent<T>();
    }

    /// <summary>
    /// Returns the same object so deactivation can be chained inside an assignment.
    /// </summary>
    static GameObject Hidden(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    static Sprite Blank(string name, int width = 16, int height = 16)
    {
        // The pivot is the centre and the scale one pixel per unit, so the sprite's size in world
        // units equals its pixel size.
        var sprite = Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), 1);
        sprite.name = name;
        return sprite;
    }

    // Private [SerializeField] fields, as the scene file would set them.
    static void Set(object target, string field, object value)
    {
        // Finds public or non-public instance fields. A name with no such field makes GetField
        // return null, so SetValue throws at scene build time.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
