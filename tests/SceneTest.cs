using System;
using System.IO;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test launches the start's scene in its own data folder, captures what is printed, and fails if a script threw.
/// </summary>
public abstract class SceneTest : IDisposable
{
    static readonly TextWriter Stdout = Console.Out;
    readonly string _data = Path.Combine(Path.GetTempPath(), "climber-tests", Guid.NewGuid().ToString("N"));
    protected readonly StringWriter Output = new StringWriter();
    protected GameScene Scene;

    protected SceneTest()
    {
        Console.SetOut(Output);
        Host.Exceptions.Clear();
        Launch();
    }

    protected GameScene Launch()
    {
        // A new process: the game's and the engine's static state start afresh.
        SandboxLibrarySettings.achievementData.ForEach(a => a.isUnlocked = false);
        SandboxLibrarySettings.IS_PRO = false;
        UnityPurchasing.TestCompletesPurchases = false;
        RewardBasedVideoAd.ClosesEarly = false;
        AudioListener.pause = false;
        Scene = GameScene.Load(_data, Program.LocalAdsUrl(), "com.sandbox.climber");
        Scene.Frames(1);
        return Scene;
    }

    protected GameScene Restart()
    {
        Host.Unload();
        return Launch();
    }

    protected string Panel => Scene.Ui.panels.Find(p => p.gameObject.activeSelf).Type.ToString();

    // Plays from the menu until the panel changes or the time runs out.
    protected void RunUntilPanelIsNot(string panel, float seconds = 60)
    {
        for (int i = 0; i < seconds * 60 && Panel == panel; i++)
            Scene.Frames(1);
    }

    public void Dispose()
    {
        Host.Unload();
        Console.SetOut(Stdout);
        Directory.Delete(_data, true);
        Assert.Empty(Host.Exceptions);
    }
}
