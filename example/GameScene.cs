/*
 * Assembles the whole game scene in code: the service components, the sound manager, the camera
 * rig, the UI canvas and its panels, the spiral tower with its obstacle patterns, and one player
 * object per skin. Each component's fields are wired in turn, and then Host.Load runs. Skins are
 * built last because they reference World from BuildCamera and InGame from BuildUi. After loading,
 * the driver methods advance fixed 1/60 s frames through Host and inject clicks, swipes, keys and
 * taps. Show renders the visible state as text from the Buttons, Bars, Hearts, Indicators and
 * Promo collected while building.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lean.Touch;
using PribeNex;
using SandboxVideoAds;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// The engine's part: builds the scene as Unity would load it (plain objects, blank sprites, clips and meshes), sets
/// each field as the Inspector would, loads it, runs frames, feeds input and prints what the screen shows.
/// </summary>
public class GameScene
{
    /// <summary>
    /// One simulated frame lasts 1/60 s; Frames advances the host by this step, and Wait converts
    /// seconds into a count of it.
    /// </summary>
    public const float FrameTime = 1f / 60;
    /// <summary>
    /// Build makes one skin object and SkinManager entry per id in this order, and BuildUi makes
    /// one achievement button per id.
    /// </summary>
    public static readonly string[] SkinIds = { "Default", "twister_score_achievement_01", "twister_score_achievement_03" };

    // The tower: a spiral ramp of 0.25-high steps, 50 steps a turn (12.5 units), at the player's distance from the axis.
    const float Radius = 20.248f, StepAngle = 7.2f, Rise = 0.25f, FirstTop = 0.5f, Slot = 5f;
    /// <summary>
    /// This is the angle in degrees at which OnRamp puts a point at x 11, z -17, about 147.1°.
    /// Radius is the length of (11, -17), √410 ≈ 20.248, so OnRamp(PlayerAngle, y) returns (11, y,
    /// -17).
    /// </summary>
    static readonly float PlayerAngle = (float)(Math.Atan2(11, -17) * 180 / Math.PI);

    /// <summary>
    /// Holds every button made here, searched by name in Click and Show. Names repeat (two Cancel
    /// buttons and one Buy per skin button), and the first visible match wins.
    /// </summary>
    public readonly List<Button> Buttons = new List<Button>();
    /// <summary>
    /// Maps each skin id to its player root object; filled by Build.
    /// </summary>
    public readonly Dictionary<string, GameObject> Skins = new Dictionary<string, GameObject>();
    /// <summary>
    /// Holds every obstacle of every pattern, in layout order.
    /// </summary>
    public readonly List<Obstacle> Obstacles = new List<Obstacle>();
    public UiManager Ui;
    public GameManager Game;
    public UiPanel_InGame InGame;
    public Transform Cylinder, World, CameraTransform;
    public Collider Vinyl;
    public MeshFilter Sky;
    public readonly List<Image> Bars = new List<Image>(), Hearts = new List<Image>();
    public readonly List<GameObject> Indicators = new List<GameObject>();
    public CanvasGroup Promo;

    /// <summary>
    /// Returns the Player on the first active skin object, or null while no skin is active;
    /// BuildSkin creates every skin inactive.
    /// </summary>
    public Player Player => Skins.Values.Where(s => s.activeSelf).Select(s => s.GetComponent<Player>()).FirstOrDefault();

    public static GameScene Load(string dataPath, string adsSettingsUrl, string appIdentifier)
    {
        // Both values are set before Build and before the host loads, so the components made there
        // read the given values.
        Application.persistentDataPath = dataPath;
        Application.identifier = appIdentifier;
        var scene = new GameScene();
        scene.Build(adsSettingsUrl);
        // The host loads the scene only after every object and field has been set.
        Host.Load();
        return scene;
    }

    static GameObject Make(string name, Transform parent = null, Vector3 position = default)
    {
        var g = new GameObject(name);
        // The world position is not kept, so position is taken as local to the parent, or as world
        // position when there is no parent.
        g.transform.SetParent(parent, false);
        g.transform.localPosition = position;
        return g;
    }

    static T Add<T>(string name, Transform parent) where T : Component => Make(name, parent).AddComponent<T>();

    static Sprite Blank(string name) => new Sprite { name = name };

    /// <summary>
    /// 22050 samples at 44100 Hz on one channel make a clip half a second long.
    /// </summary>
    static AudioClip Clip(string name) => AudioClip.Create(name, 22050, 1, 44100, false);

    /// <summary>
    /// Puts a Button with an Image on a new child and registers it in Buttons. Without onClick, no
    /// listener is added here.
    /// </summary>
    Button MakeButton(string name, Transform parent, Action onClick = null)
    {
        var button = Add<Button>(name, parent);
        button.gameObject.AddComponent<Image>();
        if (onClick != null)
            button.onClick.AddListener(() => onClick());
        Buttons.Add(button);
        return button;
    }

    void Build(string adsSettingsUrl)
    {
        var services = Make("Services");
        // All the services share one object. IapManager, an MSingleton, therefore resolves its
        // Instance to this component through FindObjectOfType instead of creating its own.
        Game = services.AddComponent<GameManager>();
        var skinManager = services.AddComponent<SkinManager>();
        var progression = services.AddComponent<GameProgression>();
        services.AddComponent<SandboxAchievements>();
        var achievementController = services.AddComponent<SanboxAchievementController>();
        services.AddComponent<SocialManager>();
        services.AddComponent<IapManager>();
        Make("Ads").AddComponent<AdMediation>();
        Make("RewardedVideo").AddComponent<AdMediationRewardedVideoController>();
        var crossPromotion = Make("CrossPromotion");
        // The remote settings manager loads from this URL, and SandboxVideoAdManager appends each
        // video_name to it to download the videos.
        crossPromotion.AddComponent<SandboxVideoAdRemoteSettingsManager>().adsSettingsUrl = adsSettingsUrl;
        crossPromotion.AddComponent<SandboxVideoAdManager>();
        Make("Touch").AddComponent<LeanTouch>();

        BuildSoundManager();
        BuildCamera();
        BuildUi(achievementController);

        var wind = Add<ParticleSystem>("Wind", null);
        var vinyl = Make("Vinyl", null, new Vector3(-6, 2, -20));
        vinyl.AddComponent<VinylButton>();
        Vinyl = vinyl.AddComponent<BoxCollider>();
        var sky = Make("Sky", null, new Vector3(0, -500, 0));
        Sky = sky.AddComponent<MeshFilter>();
        // A one-unit quad made of two triangles, with all four normals facing -z.
        Sky.sharedMesh = new Mesh
        {
            name = "Quad",
            vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0) },
            normals = Enumerable.Repeat(new Vector3(0, 0, -1), 4).ToArray(),
            triangles = new[] { 0, 2, 1, 2, 3, 1 }
        };
        sky.AddComponent<MeshCollider>();
        sky.AddComponent<ReverseNormals>();

        // The tower must exist before the GameManager wiring below, which needs its
        // ObstacleManager.
        var obstacleManager = BuildTower();
        Game.ui = Ui;
        Game.cameraAnimation = CameraTransform.GetComponent<Animator>();
        Game.obstacleManager = obstacleManager;
        Game.progressionManager = progression;
        Game.windFx = wind;
        Game.vinylButton = vinyl;
        Game.inGameUI = InGame;
        progression.progressionObjects = new[] { obstacleManager.gameObject };

        // Two particle prefabs, shared by every skin's PlayerTrigger as its red and blue effects.
        var red = Effect("FxRed");
        var blue = Effect("FxBlue");
        foreach (var id in SkinIds)
        {
            var skin = BuildSkin(id, red, blue);
            Skins[id] = skin;
            skinManager.skins.Add(new SkinData { skinID = id, skin = skin });
        }
    }

    /// <summary>
    /// Makes one SfxSingle per E_SFX_Single value except None, each on its own child with a
    /// half-second clip named after the value and a pitch range of 0.9 to 1.1. It also adds a
    /// two-clip Run sequence and a two-clip random Eat sound, then registers the root under the
    /// resource path Prefabs/SoundManager.
    /// </summary>
    void BuildSoundManager()
    {
        var root = new GameObject("SoundManager");
        var manager = root.AddComponent<SoundManager>();
        foreach (E_SFX_Single type in Enum.GetValues(typeof(E_SFX_Single)))
        {
            if (type == E_SFX_Single.None)
                continue;
            var sfx = Add<SfxSingle>(type.ToString(), root.transform);
            sfx.sfxType = type;
            sfx.audioSource = sfx.gameObject.AddComponent<AudioSource>();
            sfx.audioSource.clip = Clip(type.ToString());
            sfx.minPith = 0.9f;
            sfx.maxPith = 1.1f;
            manager.sfxSinleSounds.Add(sfx);
        }
        var run = Add<SfxSeqence>("Run", root.transform);
        run.seqenceType = E_SFX_Seqence.Run;
        run.audioSource = run.gameObject.AddComponent<AudioSource>();
        run.seqenceClips = new[] { Clip("Step1"), Clip("Step2") };
        manager.sfxSeqences.Add(run);
        var eat = Add<SfxRandom>("Eat", root.transform);
        eat.sfxRandomType = E_SfxRandomType.Eat;
        eat.audioSource = eat.gameObject.AddComponent<AudioSource>();
        eat.clips = new[] { Clip("Eat1"), Clip("Eat2") };
        manager.sfxRandomSounds.Add(eat);
        Resources.Register("Prefabs/SoundManager", root);
    }

    /// <summary>
    /// World is the root of the camera rig. Its LerpTo records the start local position in Awake
    /// and then eases toward start + direction × offset, carrying the child camera with it. Every
    /// skin's Player gets this LerpTo as its world.
    /// </summary>
    void BuildCamera()
    {
        World = Make("World", null, new Vector3(30, 12, -45)).transform;
        var lerp = World.gameObject.AddComponent<LerpTo>();
        lerp.direction = new Vector3(0.5f, 0.3f, -0.8f);
        var camera = Make("Main Camera", World);
        CameraTransform = camera.transform;
        var cam = camera.AddComponent<Camera>();
        camera.AddComponent<CameraLookAt>();
        camera.AddComponent<CameraShake>().settings = new[] { new ShakeSetings { shake_decay = 0.002f, baseShake_intensity = 0.1f } };
        var theme = camera.AddComponent<ThemeManager>();
        theme.camera = cam;
        theme.gradient = Add<SpriteRenderer>("Gradient", camera.transform);
        theme.gradient.sprite = Blank("Gradient");
        theme.themes = new List<ThemeSettig>
        {
            new ThemeSettig { cameraColor = new Color(0.4f, 0.7f, 1f), gradientColor = Color.white, ambientColor = new Color(0.8f, 0.8f, 0.8f) },
            new ThemeSettig { cameraColor = new Color(1f, 0.6f, 0.3f), gradientColor = new Color(1f, 0.8f, 0.6f), ambientColor = new Color(0.9f, 0.6f, 0.5f) },
            new ThemeSettig { cameraColor = new Color(0.8f, 0.1f, 0.1f), gradientColor = new Color(1f, 0.3f, 0.3f), ambientColor = new Color(0.9f, 0.2f, 0.2f) }
        };
        camera.AddComponent<ScreenShoot>();
        camera.AddComponent<Animator>();
    }

    /// <summary>
    /// Builds the canvas and its seven panels, filling each panel's fields with new children, and
    /// leaves every panel object active. As MController relies on, each panel's Awake then runs at
    /// load, and SwitchPanel later hides all but one.
    /// </summary>
    void BuildUi(SanboxAchievementController achievementController)
    {
        var canvas = Make("Canvas");
        Ui = canvas.AddComponent<UiManager>();
        var waiting = Make("WaitingScreen", canvas.transform);
        // The waiting screen starts hidden but is still tracked as an indicator, so Show lists it
        // once something activates it.
        waiting.SetActive(false);
        var musicBand = Make("MusicBand", canvas.transform);
        Indicators.Add(waiting);
        Indicators.Add(musicBand);

        var menu = Add<UiPanel_Menu>("Menu", canvas.transform);
        var t = menu.transform;
        menu.uiManager = Ui;
        menu.lvlLabel = Add<Text>("LvlLabel", t);
        menu.soundSprites = new[] { Blank("SoundOn"), Blank("SoundOff") };
        menu.soundStatusSprites = menu.soundSprites;
        MakeButton("Start", t, menu.OnButtonStart);
        var mute = MakeButton("Mute", t, menu.OnButtonMute);
        // soundIcon and muteImage are the same Image, the Mute button's, and it starts on the
        // first sprite; Show reports that sprite's name.
        menu.soundIcon = menu.muteImage = mute.GetComponent<Image>();
        menu.soundIcon.sprite = menu.soundSprites[0];
        MakeButton("Leaderboard", t, menu.OnButtonLeaderboard);
        MakeButton("Achievements", t, menu.OnButtonOpenAchievementPanel);
        menu.shopButton = MakeButton("Shop", t, menu.OnButtonOpenCloseShop).gameObject;
        menu.shopSubPanel = Make("ShopPanel", t);
        // The shop panel starts hidden, so the RemoveAds button inside it is not visible to Click
        // or Show until the panel is shown.
        menu.shopSubPanel.SetActive(false);
        menu.removeAdsButton = MakeButton("RemoveAds", menu.shopSubPanel.transform, menu.OnButtonRemoveAds).gameObject;
        menu.restorePurchasesBtn = MakeButton("Restore", t, menu.OnButtonRestorePurchases).gameObject;
        menu.waitingScreen = waiting;
        menu.newSkinIndicator = Make("NewSkinIndicator", t);
        Indicators.Add(menu.newSkinIndicator);

        InGame = Add<UiPanel_InGame>("InGame", canvas.transform);
        t = InGame.transform;
        InGame.scoreLabel = Add<Text>("Score", t);
        InGame.heartColor = new Color(1f, 0.2f, 0.3f);
        // Heart1 to Heart3, kept in Hearts for Show.
        InGame.hearts = Enumerable.Range(1, 3).Select(i => Add<Image>("Heart" + i, t)).ToArray();
        Hearts.AddRange(InGame.hearts);
        InGame.progressBar = Add<Image>("LevelBar", t);
        Bars.Add(InGame.progressBar);
        InGame.currentLvlLabel = Add<Text>("CurrentLevel", t);
        InGame.nextLvlLabel = Add<Text>("NextLevel", t);
        MakeButton("Pause", t, InGame.OnButtonPause);

        var empty = Add<UiPanel_Empty>("Empty", canvas.transform);

        var pause = Add<UiPanel_Pause>("PausePanel", canvas.transform);
        MakeButton("Resume", pause.transform, pause.OnButtonResume);
        MakeButton("Cancel", pause.transform, pause.OnButtonCancel);

        var gameOver = Add<UiPanel_GameOver>("GameOver", canvas.transform);
        gameOver.finalScoreLabel = Add<Text>("FinalScore", gameOver.transform);
        gameOver.highscoreObj = Make("NewHighscore", gameOver.transform);
        Indicators.Add(gameOver.highscoreObj);
        MakeButton("Cancel", gameOver.transform, gameOver.OnButtonCancel);
        var promo = Make("Promo", gameOver.transform);
        promo.AddComponent<VideoPlayer>();
        Promo = promo.AddComponent<CanvasGroup>();
        // The promo's Button gets no listener here and is registered under the object's name,
        // Promo.
        Buttons.Add(promo.AddComponent<Button>());
        promo.AddComponent<Animator>();
        promo.AddComponent<SandboxVideoAdPlayer>();
        gameOver.sandboxAd = promo;

        var revive = Add<UiPanel_Revive>("RevivePanel", canvas.transform);
        revive.reviveButton = MakeButton("Revive", revive.transform, revive.OnButtonTryToRevive).gameObject;
        MakeButton("CancelRevive", revive.transform, revive.OnButtonCancelRevive);

        var achievements = Add<UiPanel_Achievements>("AchievementsPanel", canvas.transform);
        achievements.uiManager = Ui;
        achievements.mainBar = Add<Image>("AchievementsBar", achievements.transform);
        Bars.Add(achievements.mainBar);
        achievements.btnMusicBand = musicBand;
        MakeButton("Back", achievements.transform, achievements.OnButtonBack);
        // Makes one achievement button per skin id, named by the id, each with a Buy child button.
        // canBePurchased is true only for ids listed as non-consumable purchases.
        foreach (var id in SkinIds)
        {
            var button = MakeButton(id, achievements.transform);
            var skinButton = button.gameObject.AddComponent<UiSkinButton>();
            skinButton.achievementID = id;
            skinButton.canBePurchased = SandboxLibrarySettings.NON_CONSUMABLE_IAPS.Contains(id);
            skinButton.iapButton = MakeButton("Buy", button.transform, skinButton.OnButtonPurchase).gameObject;
            skinButton.lockIndicator = Add<Image>("Lock", button.transform);
            skinButton.goalLabel = Add<Text>("Goal", button.transform);
            skinButton.spriteIndicatorLocked = Blank("LockClosed");
            skinButton.spriteIndicatorUnlocked = Blank("LockOpen");
            skinButton.spriteLocked = Blank("Locked");
            skinButton.spriteUnlocked = Blank("Unlocked");
            skinButton.spriteSelected = Blank("Selected");
            achievements.skinButtons.Add(skinButton);
        }
        achievementController.waitingScreen = waiting;
        achievementController.achievementsPanel = achievements;

        // Show scans the panels in this order for the first active one.
        Ui.panels.AddRange(new MUI.MView<UiPanelType>[] { menu, InGame, empty, pause, gameOver, revive, achievements });
    }

    /// <summary>
    /// Builds a particle object with random z rotation and hands it to Host.Asset; objects named
    /// with the (Clone) suffix appear in Show's effects line.
    /// </summary>
    static GameObject Effect(string name)
    {
        var fx = new GameObject(name);
        fx.AddComponent<ParticleSystem>();
        var rotation = fx.AddComponent<randomParticleRotation>();
        rotation.z = true;
        Host.Asset(fx);
        return fx;
    }

    /// <summary>
    /// Returns a point on the circle of Radius around the y axis: angle 0 lies on +z and 90 on +x.
    /// For example, OnRamp(PlayerAngle, 1.7) gives (11, 1.7, -17).
    /// </summary>
    static Vector3 OnRamp(float angle, float y) =>
        new Vector3(Radius * (float)Math.Sin(angle * Math.PI / 180), y, Radius * (float)Math.Cos(angle * Math.PI / 180));

    /// <summary>
    /// Lays 665 steps, k from -4 to 660, each 7.2° further on, at decreasing angles. Step k's
    /// centre is at 0.25 + 0.25k and its scale is 0.5 high, so its top is at 0.5 + 0.25k. That puts
    /// k = 0 at FirstTop and k = 660 at 165.5, above the highest obstacle at 162.
    /// </summary>
    ObstacleManager BuildTower()
    {
        Cylinder = Make("Cylinder").transform;
        for (int k = -4; k <= 660; k++)
        {
            var step = Make("Step", Cylinder, OnRamp(PlayerAngle - k * StepAngle, FirstTop + k * Rise - 0.25f));
            step.transform.localScale = new Vector3(3, 0.5f, 3);
            step.AddComponent<BoxCollider>();
        }

        // The manager has no parent and sits at the origin, so a pattern's local height plus its
        // obstacle's local top equals the layout height in world space.
        var manager = Add<ObstacleManager>("Obstacles", null);
        manager.cylinder = Cylinder;
        manager.cameraPivot = World;
        // Pattern i stands at 50i - 20 and is recycled once the player passes its top; obstacles by (height, high, name).
        // The one at 117.5 stands a turn above the third hit's, within the 30 units that a revive clears.
        var layout = new[]
        {
            new[] { (15f, false, "Low"), (25f, true, "High") },
            new[] { (65f, false, "T"), (77f, true, "High") },
            new[] { (105f, true, "High"), (117.5f, false, "Low") },
            new[] { (155f, false, "Low"), (162f, true, "High") }
        };
        for (int i = 0; i < layout.Length; i++)
        {
            var pattern = Add<ObstaclePattern>("Pattern" + i, manager.transform);
            pattern.transform.localPosition = new Vector3(0, 50 * i - 20, 0);
            foreach (var (height, high, name) in layout[i])
            {
                // Snaps the height to the step with the nearest top, and the obstacle takes that
                // step's angle. For example, 117.5 gives k = 468 and a top of 0.5 + 468 × 0.25 =
                // 117.5, which is 37.5 local to pattern 2 at y 80.
                int k = (int)Math.Round((height - FirstTop) / Rise);
                float top = FirstTop + k * Rise - (50 * i - 20);
                var obstacle = Add<Obstacle>("Obstacle", pattern.transform);
                obstacle.transform.localPosition = OnRamp(PlayerAngle - k * StepAngle, top);
                // Obstacles are created inactive, so their triggers cannot hit until
                // Obstacle.Activate shows them.
                obstacle.gameObject.SetActive(false);
                // A low one reaches 1.1 above the step, under a jump; a high one starts 1.88 above it, over a slide.
                var collider = Make(name, obstacle.transform, new Vector3(0, high ? 2.48f : 0.55f, 0));
                collider.tag = "Obstacle";
                collider.transform.localScale = new Vector3(0.6f, high ? 1.2f : 1.1f, 0.6f);
                collider.AddComponent<BoxCollider>().isTrigger = true;
                pattern.obstacles.Add(obstacle);
                Obstacles.Add(obstacle);
            }
            manager.initialPatterns.Add(pattern);
        }
        return manager;
    }

    /// <summary>
    /// Makes one inactive player object per skin at (11, 1.7, -17), which is OnRamp(PlayerAngle,
    /// 1.7). Its trigger child carries the shared hit effects.
    /// </summary>
    GameObject BuildSkin(string id, GameObject red, GameObject blue)
    {
        var skin = Make(id, null, new Vector3(11, 1.7f, -17));
        skin.transform.eulerAngles = new Vector3(-10, 60, 0);
        skin.SetActive(false);
        var player = skin.AddComponent<Player>();
        // Read after Player has been added; the particle arrays below are filled on it.
        var fx = skin.GetComponent<PlayerFx>();
        ParticleSystem[] Systems(string name, int count) =>
            Enumerable.Range(0, count).Select(i => Add<ParticleSystem>(name + i, skin.transform)).ToArray();
        fx.footFX = Systems("Foot", 2);
        fx.slideFx = Systems("Slide", 2);
        fx.getHitFx = Systems("Hit", 1);
        skin.AddComponent<Animator>();
        skin.AddComponent<CharacterController>();
        var trigger = Make("collisionTrigger", skin.transform);
        trigger.transform.localScale = new Vector3(1, 2, 1);
        trigger.AddComponent<BoxCollider>().isTrigger = true;
        var playerTrigger = trigger.AddComponent<PlayerTrigger>();
        playerTrigger.player = player;
        playerTrigger.fxPrefabRed = red;
        playerTrigger.fxPrefabBlue = blue;
        player.lookAtTargetReference = Make("LookTarget", skin.transform, new Vector3(0, 1, 0)).transform;
        // Slot s sits at PlayerAngle + 5s degrees and height 1.7, so slot 0 is the spawn point.
        // slotEulers step 5° along with the slots.
        player.slotPositions = Enumerable.Range(0, 3).Select(s => OnRamp(PlayerAngle + s * Slot, 1.7f)).ToArray();
        player.slotEulers = new[] { 60, 65, 70 };
        player.world = World.GetComponent<LerpTo>();
        player.inGameUI = InGame;
        return skin;
    }

    /// <summary>
    /// Each pass advances the host by one FrameTime step; a count of zero or less runs no frames.
    /// </summary>
    public void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Host.Frame(FrameTime);
    }

    /// <summary>
    /// Rounds the time to whole frames: 0.5 s gives 30 frames and 0.1 s gives 6. Anything under
    /// half a frame, about 0.0083 s, gives none.
    /// </summary>
    public void Wait(float seconds) => Frames((int)Math.Round(seconds / FrameTime));

    /// <summary>
    /// A component is visible when it is active in the hierarchy and, if it has a CanvasGroup, that
    /// group is interactable with alpha above zero.
    /// </summary>
    public static bool Visible(Component c) =>
        c.gameObject.activeInHierarchy && (c.GetComponent<CanvasGroup>() is not CanvasGroup g || g.interactable && g.alpha > 0);

    // A press on a visible button, then the frame it happens in.
    public bool Click(string name)
    {
        // Takes the first registered match that is visible, so among buttons with the same name
        // the earliest-created one showing is pressed.
        var button = Buttons.FirstOrDefault(b => b.name == name && Visible(b));
        if (button == null)
            return false;
        // Invokes the listeners directly, without pointer events, then runs one frame so their
        // effects take hold.
        button.onClick.Invoke();
        Frames(1);
        return true;
    }

    // One finger moving the given pixels a frame over the given frames, then lifted.
    public void Swipe(float pixelsPerFrame, int frames)
    {
        // The finger starts at the screen centre. Pass i holds it down i × pixelsPerFrame above
        // the centre, so frames + 1 pressed frames cover pixelsPerFrame × frames in total, e.g. 40
        // × 6 = 240 px.
        var at = new Vector2(Screen.width / 2f, Screen.height / 2f);
        for (int i = 0; i <= frames; i++)
        {
            Input.SetMouse(true, at + new Vector2(0, pixelsPerFrame * i));
            Frames(1);
        }
        // The release is reported back at the start point, not at the last pressed position.
        Input.SetMouse(false, at);
        Frames(1);
    }

    public void Key(KeyCode key)
    {
        Input.PressKey(key);
        Frames(1);
    }

    public void TapVinyl()
    {
        // Reports a mouse-down on the vinyl's box collider through the host, then runs one frame.
        Host.MouseDownOn(Vinyl);
        Frames(1);
    }

    /// <summary>
    /// Builds the report in a fixed order of lines. The lines are: the panel, enabled labels as
    /// parent/name, visible bars with two-decimal fill, hearts, skin button sprites, visible
    /// buttons, active indicators, the Mute sprite, the promo URL when visible, the player, and the
    /// clone effects.
    /// </summary>
    public string Show()
    {
        var lines = new List<string>();
        // Takes the first active panel in Ui.panels order, or reports none.
        var panel = Ui.panels.FirstOrDefault(p => p.gameObject.activeSelf);
        lines.Add("panel: " + (panel == null ? "none" : panel.Type.ToString()));
        foreach (var text in Host.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Text>()).Where(x => x.enabled))
            lines.Add($"label {text.transform.parent.name}/{text.name}: {text.text}");
        foreach (var bar in Bars.Where(Visible))
            lines.Add($"bar {bar.name}: {bar.fillAmount:0.00}");
        foreach (var heart in Hearts.Where(Visible))
            lines.Add($"{heart.name}: {(heart.color == Color.black ? "black" : "red")}");
        foreach (var skinButton in Host.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<UiSkinButton>()).Where(b => b != null))
            lines.Add($"skin button {skinButton.name}: {skinButton.GetComponent<Image>().sprite?.name}");
        lines.Add("buttons: " + string.Join(", ", Buttons.Where(Visible).Select(b => b.name)));
        lines.Add("indicators: " + string.Join(", ", Indicators.Where(o => o.activeInHierarchy).Select(o => o.name)));
        lines.Add("sound icon: " + Buttons.First(b => b.name == "Mute").GetComponent<Image>().sprite.name);
        if (Visible(Promo))
            lines.Add("promo video: " + Promo.GetComponent<VideoPlayer>().url);
        var player = Player;
        if (player != null)
        {
            var anim = player.GetComponent<Animator>();
            // Tests layer 0's current state against the four names in order; a state matching none
            // of them is reported as Idle_n.
            string state = new[] { "Idle", "Run", "Jump", "Slide" }.FirstOrDefault(s => anim.GetCurrentAnimatorStateInfo(0).IsName(s)) ?? "Idle_n";
            lines.Add($"player {player.name}: height {player.transform.position.y:0.0}, slot {player.currentSlot}, animation {state}");
        }
        // Unity appends (Clone) to the names of objects instantiated from a prefab.
        lines.Add("effects: " + string.Join(", ", Host.Objects.Where(o => o.name.EndsWith("(Clone)")).Select(o => o.name)));
        return string.Join("\n", lines);
    }
}
