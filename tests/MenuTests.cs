/*
 * Checks the menu and the services around the game: saved level and skin on launch, mute, the
 * skins panel and purchases, shop and restore, leaderboard, cross-promotion videos, the vinyl
 * link, the S and A keys, sound loading, ads, the sky mesh, achievement progress and the
 * cross-promotion settings list. Each test prepares PlayerPrefs or files, often calls Restart so
 * the scene starts from them, then drives it with clicks and frame steps and checks buttons,
 * sprites, PlayerPrefs and printed lines. Spy and WaitingShownWhenPrinted swap the console writer
 * for one click, so a check runs at the moment a service prints and can see whether the waiting
 * screen is up right then. Mark and Since cut Output at a point, so a check can ignore lines
 * printed by earlier steps.
 */
using System;
using System.IO;
using System.Linq;
using PribeNex;
using SandboxVideoAds;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class MenuTests : SceneTest
{
    /// <summary>
    /// Skin ids that are also the names of their buttons and the PlayerPrefs key for a bought skin;
    /// Skin3 is the one with a "LVL 40" goal and the Buy button.
    /// </summary>
    const string Skin1 = "twister_score_achievement_01", Skin3 = "twister_score_achievement_03";

    // Echoes each printed line and hands it to a check, to see the screen while a service answers.
    sealed class Spy : StringWriter
    {
        readonly TextWriter _inner;
        readonly Action<string> _seen;

        public Spy(TextWriter inner, Action<string> seen)
        {
            _inner = inner;
            _seen = seen;
        }

        public override void WriteLine(string s)
        {
            _inner.WriteLine(s);
            _seen(s);
        }
    }

    /// <summary>
    /// Indicators[0] is treated as the waiting screen shown while the store answers.
    /// </summary>
    GameObject WaitingScreen => Scene.Indicators[0];

    /// <summary>
    /// shown is ORed over every printed line, so it is true if at least one line containing printed
    /// came out while the waiting screen was active. Output is put back as the console writer right
    /// after the click.
    /// </summary>
    bool WaitingShownWhenPrinted(string printed, string button)
    {
        bool shown = false;
        Console.SetOut(new Spy(Output, s => shown |= s.Contains(printed) && WaitingScreen.activeSelf));
        Assert.True(Scene.Click(button));
        Console.SetOut(Output);
        return shown;
    }

    /// <summary>
    /// The number of characters printed so far; Since returns only the text printed after it.
    /// </summary>
    int Mark => Output.GetStringBuilder().Length;

    string Since(int mark) => Output.ToString().Substring(mark);

    Button ButtonNamed(string name) => Scene.Buttons.First(b => b.name == name);

    string SpriteOf(string button) => ButtonNamed(button).GetComponent<Image>().sprite.name;

    string CurrentPromo => SandboxVideoAdManager.Instance.CurrentSetting.id;

    /// <summary>
    /// Dot product of the camera's forward direction and the unit direction to the player's look-at
    /// target: 1 means facing it exactly, and 0.999 is within about 2.6 degrees.
    /// </summary>
    float Facing()
    {
        var cam = Scene.CameraTransform;
        return Vector3.Dot(cam.rotation * Vector3.forward, (Scene.Player.lookAtTargetReference.position - cam.position).normalized);
    }

    /// <summary>
    /// Declines the revive, so every call ends on GameOver with the score already reported.
    /// </summary>
    void RunToGameOver()
    {
        Assert.True(Scene.Click("Start"));
        RunUntilPanelIsNot("InGame", 40);
        Assert.True(Scene.Click("CancelRevive"));
        Assert.Equal("GameOver", Panel);
    }

    [Fact]
    public void LaunchShowsSavedLevelAndSkinTurnsCameraToItFlagsNewSkinStartsAnalyticsAndRelogsIn()
    {
        // Signing in first stores a token in sbp.txt, so the Relogin made after Restart finds it
        // and prints the new access token line.
        Assert.True(Scene.Click("Leaderboard"));
        // The prefs are written before Restart so the new scene starts from level 7, Skin1 and the
        // new-skin flag.
        PlayerPrefs.SetInt("currentPlayerLevel", 7);
        PlayerPrefs.SetString("CURRENT_SKIN", Skin1);
        PlayerPrefs.SetInt("newSkinAvailable", 1);
        Restart();

        Assert.Equal("LVL 7", Scene.Ui.GetPanel<UiPanel_Menu>(UiPanelType.Menu).lvlLabel.text);
        Assert.True(Scene.Skins[Skin1].activeSelf);
        Assert.False(Scene.Skins["Default"].activeSelf);
        // The camera turns toward the target over the first second: it faces it more closely than
        // before, to within 0.999.
        float before = Facing();
        Scene.Wait(1);
        Assert.True(Facing() > before && Facing() > 0.999f);
        // Indicators[2] is the new-skin flag, shown until the Achievements panel has been opened
        // once.
        Assert.True(Scene.Indicators[2].activeInHierarchy);
        Scene.Click("Achievements");
        Scene.Click("Back");
        Assert.False(Scene.Indicators[2].activeInHierarchy);
        Assert.Contains("[Analytics] GameAnalytics started", Output.ToString());
        Assert.Contains("Relogin new Access token", Output.ToString());
    }

    [Fact]
    public void MuteTogglesTheIconOnEachClickAndStaysSilentAfterRestart()
    {
        // Each click flips the icon, so after three clicks sound is off.
        Assert.True(Scene.Click("Mute"));
        Assert.Equal("SoundOff", SpriteOf("Mute"));
        Scene.Click("Mute");
        Assert.Equal("SoundOn", SpriteOf("Mute"));
        Scene.Click("Mute");
        Assert.Equal("SoundOff", SpriteOf("Mute"));
        Restart();
        // The mark is taken after Restart so that only sounds of the new run are checked.
        int mark = Mark;

        Scene.Click("Start");
        Scene.Wait(1);
        Scene.Swipe(40, 6);
        // isJumping proves the swipe worked, so a missing "[Sound]" line comes from the mute, not
        // from a failed jump.
        Assert.True(Scene.Player.isJumping);
        Scene.Wait(1);

        Assert.DoesNotContain("[Sound]", Since(mark));
        Assert.Equal(1, PlayerPrefs.GetInt("soundPause"));
    }

    [Fact]
    public void SkinsPanelShowsGoalsSelectsOnlyUnlockedSkinsKeptAfterRestartAndBackReturnsToMenu()
    {
        // Progress 15 unlocks Skin1 but not Skin3; Restart makes the scene read the new value.
        PlayerPrefs.SetInt(SandboxAchievements.SAVE_KEY, 15);
        Restart();
        Assert.True(Scene.Click("Achievements"));

        // At progress 15 the second bar is 1/9 full, compared to 4 decimal places.
        Assert.Equal(1f / 9, Scene.Bars[1].fillAmount, 4);
        // Sprites in the order of SkinIds: Default is selected, Skin1 unlocked and Skin3 locked.
        Assert.Equal(new[] { "Selected", "Unlocked", "Locked" }, GameScene.SkinIds.Select(SpriteOf));
        // An unlocked skin hides its goal text; the locked Skin3 shows "LVL 40".
        Assert.False(ButtonNamed(Skin1).GetComponentInChildren<Text>().enabled);
        var goal = ButtonNamed(Skin3).GetComponentInChildren<Text>();
        Assert.True(goal.enabled);
        Assert.Equal("LVL 40", goal.text);

        Assert.True(Scene.Click(Skin1));
        Assert.True(Scene.Skins[Skin1].activeSelf);
        Assert.False(Scene.Skins["Default"].activeSelf);
        Assert.Equal("Selected", SpriteOf(Skin1));
        Assert.Equal("Unlocked", SpriteOf("Default"));
        // A locked skin prints "[Error] Locked!" and is neither shown nor selected.
        Scene.Click(Skin3);
        Assert.Contains("[Error] Locked!", Output.ToString());
        Assert.False(Scene.Skins[Skin3].activeSelf);
        Assert.True(Scene.Click("Back"));
        Assert.Equal("Menu", Panel);

        // The chosen skin is saved, so it is still shown after Restart.
        Restart();
        Assert.True(Scene.Skins[Skin1].activeSelf);
    }

    [Fact]
    public void BuyingASkinShowsTheWaitingScreenAndTheStoreRefusalLeavesItLocked()
    {
        Scene.Click("Achievements");

        // With no purchase completed, the store prints a refusal; the waiting screen must be up at
        // that moment and hidden again afterwards.
        Assert.True(WaitingShownWhenPrinted("[Store] purchase of " + Skin3 + " refused: unpaid", "Buy"));

        Assert.False(WaitingScreen.activeSelf);
        Assert.Equal("Locked", SpriteOf(Skin3));
        // A refused purchase writes nothing, so the Skin3 key still reads 0.
        Assert.Equal(0, PlayerPrefs.GetInt(Skin3));
    }

    [Fact]
    public void ShopIsHiddenOnEveryMenuVisitRestoreShowsWaitingAndIsHiddenOnAndroid()
    {
        // Shop and RemoveAds are not clickable, and going to Achievements and back must not bring
        // Shop back.
        Assert.False(Scene.Click("Shop"));
        Assert.False(Scene.Click("RemoveAds"));
        Scene.Click("Achievements");
        Scene.Click("Back");
        Assert.False(Scene.Click("Shop"));

        Assert.True(WaitingShownWhenPrinted("[Store] restore purchases", "Restore"));
        Assert.False(WaitingScreen.activeSelf);

        // Application.platform is set before Restart so the new menu is built for Android, and it
        // is set back in finally so later code sees LinuxPlayer even if the assert fails.
        Application.platform = RuntimePlatform.Android;
        try
        {
            Restart();
            Assert.False(Scene.Click("Restore"));
        }
        finally
        {
            Application.platform = RuntimePlatform.LinuxPlayer;
        }
    }

    [Fact]
    public void LeaderboardSignsInFirstThenListsTheScoreReportedAtGameOver()
    {
        // The first click only signs in; nothing lists scores yet.
        Assert.True(Scene.Click("Leaderboard"));
        Assert.Contains("[Leaderboard] Signed in", Output.ToString());
        Assert.DoesNotContain("Best scores", Output.ToString());

        RunToGameOver();
        string score = Scene.Ui.GetPanel<UiPanel_GameOver>(UiPanelType.GameOver).finalScoreLabel.text;
        Assert.Contains("[Leaderboard] Score submitted: " + score, Output.ToString());
        Scene.Click("Cancel");
        Assert.True(Scene.Click("Leaderboard"));

        // After one reported score, that score comes first in the listing, as the best one kept.
        Assert.Contains("[Leaderboard] Best scores: 1. " + score, Output.ToString());
    }

    [Fact]
    public void CrossPromotionCachesTwoVideosShowsOnGameOverOpensTheStoreAndMovesOnEachMenuVisit()
    {
        // After 0.2 s two promo videos are stored in the data folder, and neither promo3 nor
        // climber is.
        Scene.Wait(0.2f);
        string data = Application.persistentDataPath;
        Assert.True(File.Exists(Path.Combine(data, "promo1.mp4")) && File.Exists(Path.Combine(data, "promo2.mp4")));
        Assert.False(File.Exists(Path.Combine(data, "promo3.mp4")) || File.Exists(Path.Combine(data, "climber.mp4")));

        RunToGameOver();
        Assert.True(GameScene.Visible(Scene.Promo));
        // The promo at GameOver plays the cached file of promo1 from the data folder.
        Assert.Equal(Path.Combine(data, "promo1.mp4"), Scene.Promo.GetComponent<VideoPlayer>().url);
        Assert.True(Scene.Click("Promo"));
        Assert.Contains("[OpenURL] market://details?id=com.sandbox.promo1", Output.ToString());

        // Returning to the menu moves the promo on to promo2, and the next menu visit wraps back
        // to promo1.
        Scene.Click("Cancel");
        Assert.Equal("promo2", CurrentPromo);
        Scene.Click("Achievements");
        Scene.Click("Back");
        Assert.Equal("promo1", CurrentPromo);
    }

    [Fact]
    public void VinylTapOpensTheAlbumPageButNotDuringARun()
    {
        Scene.TapVinyl();
        Assert.Contains("[OpenURL] https://band.example/album/sample-album", Output.ToString());

        Scene.Click("Start");
        // The mark is taken after the first tap so only a tap made during the run is checked.
        int mark = Mark;
        Scene.TapVinyl();
        Assert.DoesNotContain("[OpenURL]", Since(mark));
    }

    [Fact]
    public void KeySSavesAPngInTheDataFolderAndKeyAFadesToATheme()
    {
        Scene.Key(KeyCode.S);
        // Single() needs exactly one PNG in the data folder, and its first four bytes must be the
        // PNG file signature.
        var png = Directory.GetFiles(Application.persistentDataPath, "*.png").Single();
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(png).Take(4));

        var camera = Scene.CameraTransform.GetComponent<Camera>();
        var themes = Scene.CameraTransform.GetComponent<ThemeManager>().themes;
        // The wait lets any fade still running end; the background is then forced to black so a
        // reached theme colour can only come from the A key.
        Scene.Wait(2);
        camera.backgroundColor = Color.black;
        Scene.Key(KeyCode.A);
        Scene.Wait(2.1f);
        var c = camera.backgroundColor;
        // The colour counts as a theme's when the summed difference of its red, green and blue is
        // below 0.03.
        Assert.Contains(themes, t => Math.Abs(t.cameraColor.r - c.r) + Math.Abs(t.cameraColor.g - c.g) + Math.Abs(t.cameraColor.b - c.b) < 0.03f);
    }

    [Fact]
    public void SoundManagerLoadsFromItsPrefabOnTheFirstSoundPlaysByTypeAndFadesTheVolumeIn()
    {
        // No SoundManager exists before the first sound; the first jump creates one from its
        // prefab, hence "(Clone)".
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<SoundManager>());
        Scene.Click("Start");
        Scene.Wait(1);

        Scene.Swipe(40, 6);
        Assert.Contains("[Sound] Jump", Output.ToString());
        Assert.Equal("SoundManager(Clone)", UnityEngine.Object.FindObjectsOfType<SoundManager>().Single().name);
        // Right after the first sound the volume is between 0.01 and 0.5, and 0.7 s later it has
        // reached 1.
        Assert.InRange(AudioListener.volume, 0.01f, 0.5f);
        Scene.Wait(0.7f);
        Assert.Equal(1f, AudioListener.volume);
        Scene.Swipe(-40, 6);
        Assert.Contains("[Sound] Slide", Output.ToString());
        // The second sound reuses the same SoundManager, so there is still only one.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<SoundManager>());
    }

    [Fact]
    public void GameRemovesBannersAndInterstitialsLoadsRewardedAndAdMediationCountsInterstitialCalls()
    {
        // The game's own ads are removed, so after 1.1 s only the rewarded video has been loaded.
        Scene.Wait(1.1f);
        Assert.Contains("Ads are removed...", Output.ToString());
        Assert.Contains("[Ads] rewarded video loaded", Output.ToString());
        Assert.DoesNotContain("banner loaded", Output.ToString());
        Assert.DoesNotContain("interstitial loaded", Output.ToString());

        // A second AdMediation on a new object loads an interstitial, which the game's own one
        // never does.
        var ads = new GameObject("OtherAds").AddComponent<AdMediation>();
        Scene.Wait(1.1f);
        Assert.Contains("[Ads] interstitial loaded", Output.ToString());
        var calls = Enumerable.Range(0, 10).Select(_ => ads.IsInterstitialAvailable()).ToArray();

        // Of ten calls in a row, only the 7th and the 10th report an interstitial as available.
        Assert.Equal(new[] { false, false, false, false, false, false, true, false, false, true }, calls);
    }

    [Fact]
    public void SkyMeshIsFlippedOnItsOwnCopyAndHitEffectsGetARandomZRotation()
    {
        // The scene is loaded again without a frame, so the sky's shared mesh is read before
        // ReverseNormals runs on the first frame.
        Host.Unload();
        Scene = GameScene.Load(Application.persistentDataPath, Program.LocalAdsUrl(), Application.identifier);
        var shared = Scene.Sky.sharedMesh;
        Scene.Frames(1);

        var mesh = Scene.Sky.sharedMesh;
        // The flip works on a new mesh: the copy's normals point along +z and each triangle has
        // its first two indices swapped, so (0, 2, 1) becomes (2, 0, 1), while the old mesh keeps
        // -z and its order.
        Assert.NotSame(shared, mesh);
        Assert.All(mesh.normals, n => Assert.Equal(new Vector3(0, 0, 1), n));
        Assert.Equal(new[] { 2, 0, 1, 3, 2, 1 }, mesh.triangles);
        Assert.All(shared.normals, n => Assert.Equal(new Vector3(0, 0, -1), n));
        Assert.Equal(new[] { 0, 2, 1, 2, 3, 1 }, shared.triangles);
        // The MeshCollider is given the same flipped copy.
        Assert.Same(mesh, Scene.Sky.GetComponent<MeshCollider>().sharedMesh);

        // ReverseNormals on an object with no MeshCollider must run without exceptions and still
        // flip the normals.
        var bare = new GameObject("NoCollider").AddComponent<MeshFilter>();
        bare.sharedMesh = shared;
        bare.gameObject.AddComponent<ReverseNormals>();
        Scene.Frames(1);
        Assert.Empty(Host.Exceptions);
        Assert.All(bare.sharedMesh.normals, n => Assert.Equal(new Vector3(0, 0, 1), n));

        Scene.Click("Start");
        GameObject fx = null;
        // Waits up to 1800 frames, 30 s at 60 frames per second, for the first hit effect to
        // appear.
        for (int i = 0; i < 1800 && fx == null; i++)
        {
            Scene.Frames(1);
            fx = Host.Objects.FirstOrDefault(o => o.name == "FxBlue(Clone)");
        }
        Assert.NotNull(fx);
        float prefabZ = Scene.Player.GetComponentInChildren<PlayerTrigger>().fxPrefabBlue.transform.eulerAngles.z;
        // The effect's z rotation must differ from the prefab's when rounded to 2 decimals.
        Assert.NotEqual(prefabZ, fx.transform.eulerAngles.z, 2);
    }

    [Fact]
    public void AchievementProgressUnlocksEveryReachedThresholdRaisesTheNewSkinFlagAndFillsTheBarBetweenThresholds()
    {
        var data = SandboxLibrarySettings.achievementData;
        // Progress 20 unlocks the first achievement only, and any new unlock sets
        // newSkinAvailable.
        SandboxAchievements.Instance.SetAchievementProgress(20);
        Assert.Equal(new[] { true, false, false }, data.Take(3).Select(a => a.isUnlocked));
        Assert.Equal(1, PlayerPrefs.GetInt("newSkinAvailable"));

        Scene.Click("Achievements");
        // At progress 20 the bar is 1.5/9 full, and opening the panel clears the new-skin flag.
        Assert.Equal(1.5f / 9, Scene.Bars[1].fillAmount, 4);
        Assert.Equal("Unlocked", SpriteOf(Skin1));
        Assert.Equal(0, PlayerPrefs.GetInt("newSkinAvailable"));

        // Progress 40 unlocks each threshold it has reached at once, the first three here, and
        // sets the flag again.
        SandboxAchievements.Instance.SetAchievementProgress(40);
        Assert.Equal(new[] { true, true, true, false }, data.Take(4).Select(a => a.isUnlocked));
        Assert.Equal(1, PlayerPrefs.GetInt("newSkinAvailable"));
    }

    [Fact]
    public void UnknownSavedSkinFallsBackToDefault()
    {
        // "nope" matches no skin, so the scene must fall back to Default and write Default into
        // both the static field and PlayerPrefs.
        PlayerPrefs.SetString("CURRENT_SKIN", "nope");
        Restart();
        Scene.Frames(2);

        Assert.True(Scene.Skins["Default"].activeSelf);
        Assert.Equal("Default", SkinManager.CURRENT_SKIN);
        Assert.Equal("Default", PlayerPrefs.GetString("CURRENT_SKIN"));
    }

    [Fact]
    public void CompletedPurchaseUnlocksThePurchasableSkinNowAndAfterRestart()
    {
        // With TestCompletesPurchases set, Buy completes instead of being refused.
        UnityPurchasing.TestCompletesPurchases = true;
        Scene.Click("Achievements");

        Assert.True(Scene.Click("Buy"));
        Assert.Equal(1, PlayerPrefs.GetInt(Skin3));
        Assert.False(WaitingScreen.activeSelf);
        Assert.Equal("Unlocked", SpriteOf(Skin3));
        // Once the skin is owned, Buy is no longer clickable.
        Assert.False(Scene.Click("Buy"));
        Assert.True(Scene.Click(Skin3));
        Assert.True(Scene.Skins[Skin3].activeSelf);

        Restart();
        // The purchase is saved, so after Restart the achievement reads as unlocked and the skin
        // picked before Restart is selected.
        Assert.True(SandboxAchievements.Instance.GetAchievement(Skin3).isUnlocked);
        Scene.Click("Achievements");
        Assert.Equal("Selected", SpriteOf(Skin3));
    }

    [Fact]
    public void CrossPromotionListDropsTheOwnAppOrdersByPriorityCutsAtTheLimitAndWrapsRound()
    {
        // Builds one settings entry as JSON text, with the doubled braces giving literal braces
        // inside the interpolated string.
        string Entry(string id, int priority, string app) =>
            $"{{\"android_id\":\"{app}\",\"id\":\"{id}\",\"priority\":{priority},\"video_name\":\"{id}.mp4\"}}";
        var cdn = Path.Combine(Application.persistentDataPath, "cdn");
        Directory.CreateDirectory(cdn);
        // Five entries and a limit of 3; "me" has the app's own id com.sandbox.climber.
        File.WriteAllText(Path.Combine(cdn, "video_settings.json"), "{\"settings\":[" + string.Join(",", Entry("a", 10, "com.a"),
            Entry("me", 50, "com.sandbox.climber"), Entry("b", 30, "com.b"), Entry("c", 20, "com.c"), Entry("d", 5, "com.d")) +
            "],\"appCanCacheVideosLimit\":3}");
        var remote = Host.Objects.First(o => o.name == "CrossPromotion").GetComponent<SandboxVideoAdRemoteSettingsManager>();
        // The trailing slash keeps cdn as a folder in the file URI.
        remote.adsSettingsUrl = new Uri(cdn + "/").AbsoluteUri;
        bool loaded = false;

        remote.LoadSettings(() => loaded = true);
        Scene.Frames(2);

        Assert.True(loaded);
        Assert.Equal("me", remote.thisAppSetting.id);
        // The own app's entry is kept apart as thisAppSetting; the other four sort by priority, b
        // 30, c 20, a 10, d 5, and the limit of 3 drops d.
        Assert.Equal(new[] { "b", "c", "a" }, remote.adsList.Select(s => s.id));
        // null gives the first entry b, b gives c, the last entry a wraps round to b, and the
        // unknown id zzz also gives b.
        Assert.Equal(new[] { "b", "c", "b", "b" }, new[] { null, "b", "a", "zzz" }.Select(id => remote.GetNextSettingAfter(id).id));
    }
}
