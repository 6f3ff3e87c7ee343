/*
 * Plays runs of the loaded game scene through SceneTest's clicks, swipes, frame steps and waits,
 * then checks what they leave behind: the active panel, label texts, heart colours, player and
 * trigger transforms, animator state, PlayerPrefs and the lines printed to Output such as "[Sound]
 * Jump". Most tests start with the Start click and then use Until to poll frame by frame until the
 * player is hit or the panel changes, so they follow the climb itself rather than fixed timings.
 * Output is read as the full text printed so far, so a DoesNotContain check covers every earlier
 * step of the test. PlayerPrefs outlive Restart, which is how the saved level and highscore are
 * checked.
 */
using System;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

public class GameplayTests : SceneTest
{
    Player P => Scene.Player;
    Animator Anim => P.GetComponent<Animator>();
    Transform Trigger => P.transform.Find("collisionTrigger");
    /// <summary>
    /// Parses the in-game score label, so it throws if the label ever shows anything but a whole
    /// number.
    /// </summary>
    int Score => int.Parse(Scene.InGame.scoreLabel.text);

    /// <summary>
    /// Steps one frame at a time, counting 60 frames per second, and stops as soon as done is true;
    /// with the default of 40 that is at most 2400 frames. The final assert calls done again, so a
    /// condition first met on the last frame still passes.
    /// </summary>
    void Until(Func<bool> done, float seconds = 40)
    {
        for (int i = 0; i < seconds * 60 && !done(); i++)
            Scene.Frames(1);
        Assert.True(done(), "not reached in " + seconds + " s");
    }

    /// <summary>
    /// Compares the hearts in order with the given flags, so (true, false, false) means only the
    /// first heart is black; there must be one flag per heart or the sequences differ in length.
    /// </summary>
    void AssertHearts(params bool[] black) =>
        Assert.Equal(black, Scene.Hearts.Select(h => h.color == Color.black));

    static float Distance(Component a, Component b) => (a.transform.position - b.transform.position).magnitude;

    [Fact]
    public void StartingARunShowsTheInGamePanelWithFullHeartsAndTheLevelBar()
    {
        // Click's result is asserted, since a false result is how other tests show that a button
        // is hidden or not clickable.
        Assert.True(Scene.Click("Start"));

        Assert.Equal("InGame", Panel);
        Assert.Equal("0", Scene.InGame.scoreLabel.text);
        Assert.All(Scene.Hearts, h => Assert.NotEqual(Color.black, h.color));
        Assert.Equal("0", Scene.InGame.currentLvlLabel.text);
        Assert.Equal("1", Scene.InGame.nextLvlLabel.text);
        Assert.Equal(6, Scene.Obstacles.FindAll(o => o.gameObject.activeSelf).Count);
        Assert.False(Scene.Vinyl.gameObject.activeSelf);
        // The cylinder's y angle must change within one second of play, showing that the tower
        // turns during a run.
        float angle = Scene.Cylinder.eulerAngles.y;
        Scene.Wait(1);
        Assert.NotEqual(angle, Scene.Cylinder.eulerAngles.y);
    }

    [Fact]
    public void QuickSwipesJumpAndSlideOnlyWhileRunning()
    {
        // Swipes before Start must print neither sound; the sign of the first argument picks the
        // move, positive for a jump and negative for a slide.
        Scene.Swipe(40, 6);
        Scene.Swipe(-40, 6);
        Assert.DoesNotContain("[Sound] Jump", Output.ToString());
        Assert.DoesNotContain("[Sound] Slide", Output.ToString());

        Scene.Click("Start");
        Scene.Swipe(40, 6);
        Assert.Contains("[Sound] Jump", Output.ToString());
        Assert.True(Anim.GetCurrentAnimatorStateInfo(0).IsName("Jump"));
        // While jumping, the collision trigger is raised; one second later it is back at the
        // origin with its resting scale of (1, 2, 1).
        Assert.True(Trigger.localPosition.y > 0.3f, "trigger raised");
        Scene.Wait(1);
        Assert.True(Trigger.localPosition == Vector3.zero && Trigger.localScale == new Vector3(1, 2, 1));

        Scene.Swipe(-40, 6);
        Assert.Contains("[Sound] Slide", Output.ToString());
        Assert.True(Anim.GetCurrentAnimatorStateInfo(0).IsName("Slide"));
        // The slide shrinks the trigger below 1.7 in height and keeps it at or under its resting
        // height; after one second the height is 2 again.
        Assert.True(Trigger.localScale.y < 1.7f && Trigger.localPosition.y <= 0, "trigger lowered");
        Scene.Wait(1);
        Assert.Equal(2f, Trigger.localScale.y);
    }

    [Fact]
    public void SlowDragBelowTheSwipeThresholdDoesNothing()
    {
        Scene.Click("Start");
        // The same directions as the quick swipes but with a distance of 1 spread over 90 frames:
        // no move, so the animator stays in Run and the trigger keeps its height.
        Scene.Swipe(1, 90);
        Scene.Swipe(-1, 90);
        Assert.DoesNotContain("[Sound] Jump", Output.ToString());
        Assert.DoesNotContain("[Sound] Slide", Output.ToString());
        Assert.True(Anim.GetCurrentAnimatorStateInfo(0).IsName("Run"));
        Assert.Equal(2f, Trigger.localScale.y);
    }

    [Fact]
    public void ClimbingScoresPerUnitFillsTheBarPerSampleAndLevelsUpAt40SavedAcrossRestart()
    {
        Scene.Click("Start");
        float bar = Scene.InGame.progressBar.fillAmount;
        // The first height sample is counted at Start, so the bar already holds 1/40 before the
        // first frame, compared to 4 decimal places.
        Assert.Equal(1 / 40f, bar, 4);
        // Each height sample adds 1/40; the 40th raises the level and empties the bar.
        Until(() =>
        {
            // The bar is read before the level label so that, on the level-up frame, bar still
            // holds the last value before the reset.
            float now = Scene.InGame.progressBar.fillAmount;
            if (Scene.InGame.currentLvlLabel.text != "0")
                return true;
            // Between samples the bar may stay the same but must never jump by more than one step:
            // 0.1, for example, may only be followed by 0.1 or 0.125.
            if (now != bar)
                Assert.Equal(bar + 1 / 40f, now, 4);
            bar = now;
            return false;
        }, 25);
        // The loop left bar at the 39th sample, and the 40th raised the level and emptied the bar
        // to 0.
        Assert.Equal(39 / 40f, bar, 4);
        Assert.Equal(0f, Scene.InGame.progressBar.fillAmount);
        Assert.Equal("1", Scene.InGame.currentLvlLabel.text);
        Assert.Equal("2", Scene.InGame.nextLvlLabel.text);
        // The new level is saved under currentPlayerLevel and also reported as achievement
        // progress.
        Assert.Equal(1, PlayerPrefs.GetInt("currentPlayerLevel"));
        Assert.Equal(1, PlayerPrefs.GetInt(SandboxAchievements.SAVE_KEY));
        // The score follows the climb height, 2 to 3 units below the whole part of the player's y:
        // at y 57.4, for example, a score of 54 or 55.
        int y = (int)P.transform.position.y;
        Assert.InRange(Score, y - 3, y - 2);
        // The lowest pattern, passed at y 30, now stands 50 above the top one (130).
        var lowest = Scene.Game.obstacleManager.initialPatterns[0];
        Assert.Equal(180f, lowest.transform.position.y, 3);
        Assert.All(lowest.obstacles, o => Assert.True(o.gameObject.activeSelf));

        // After Restart the menu shows the level read back from PlayerPrefs.
        Restart();
        Assert.Equal("LVL 1", Scene.Ui.GetPanel<UiPanel_Menu>(UiPanelType.Menu).lvlLabel.text);
    }

    [Fact]
    public void EachHitBlackensAHeartAndMovesASlotAndTheThirdEndsTheRun()
    {
        Scene.Click("Start");
        // The world's z position is taken before the first hit so the view's move back can be
        // measured afterwards.
        var camera = Scene.CameraTransform.GetComponent<Camera>();
        float worldZ = Scene.World.localPosition.z;
        Until(() => P.currentSlot == 1);
        Assert.Contains("[Sound] GetHit", Output.ToString());
        AssertHearts(true, false, false);
        Assert.Contains(Host.Objects, o => o.name == "FxBlue(Clone)");
        // The hit turns the camera background's red to 0.4 at once; two seconds later it is above
        // 0.95, faded to a theme colour.
        Assert.Equal(0.4f, camera.backgroundColor.r, 2);
        Scene.Frames(1);
        // One frame after the hit the camera sits off its resting local position, which shows it
        // is being shaken.
        Assert.NotEqual(Vector3.zero, Scene.CameraTransform.localPosition);
        Scene.Wait(2);
        Assert.True(camera.backgroundColor.r > 0.95f, "theme of one hit");
        Assert.True(Scene.World.localPosition.z < worldZ - 1, "view moved back");

        Until(() => P.currentSlot == 2);
        AssertHearts(true, true, false);
        Assert.Contains(Host.Objects, o => o.name == "FxRed(Clone)");
        // After the second hit the run ends on the Revive panel, with the slot still at 2 and the
        // third heart not black.
        Until(() => Panel != "InGame");
        Assert.Equal("Revive", Panel);
        Assert.Equal(2, P.currentSlot);
        AssertHearts(true, true, false);
    }

    [Fact]
    public void ReviveContinuesOnceARunAtTwoHitsAndALowerNextScoreKeepsTheHighscore()
    {
        // The Animator is fetched once, before the run, and its RunSpeed is read only after the
        // run has ended.
        var anim = Anim;
        Scene.Click("Start");
        Until(() => Panel != "InGame");
        Assert.Equal("Revive", Panel);
        int score = Score;
        // At least one active obstacle lies within 30 units of the player when the run ends; a
        // revive must clear all of them.
        Assert.Contains(Scene.Obstacles, o => o.gameObject.activeSelf && Distance(o, P) < 30);
        Assert.True(Scene.Click("Revive"));
        Assert.Contains("[Ads] rewarded video shown, watched to the end", Output.ToString());
        Assert.Equal("InGame", Panel);
        Assert.Equal(2, P.currentSlot);
        AssertHearts(true, true, false);
        Assert.DoesNotContain(Scene.Obstacles, o => o.gameObject.activeSelf && Distance(o, P) < 30);
        Scene.Wait(1);
        // Play goes on after the revive, so within a second the score has risen above the one at
        // the first end.
        Assert.True(Score > score);
        Until(() => Panel != "InGame");
        // The second end of the same run goes straight to GameOver, so a run gets only one revive.
        Assert.Equal("GameOver", Panel);
        // Past topSessionTime (30 s) of play the progression stays at 1, so 8 + 1 * 12.
        Assert.Equal(20f, anim.GetFloat("RunSpeed"));
        // The game-over score of this first run becomes the highscore that the second run must not
        // replace.
        int best = Scene.Game.score;

        Scene.Click("Cancel");
        Scene.Click("Start");
        Until(() => Panel != "InGame");
        Assert.Equal("Revive", Panel);
        // With ClosesEarly set, the rewarded video is not watched to the end, so the revive is
        // refused and the run goes to GameOver.
        RewardBasedVideoAd.ClosesEarly = true;
        Scene.Click("Revive");
        Assert.Equal("GameOver", Panel);
        Assert.True(Scene.Game.score < best);
        // The lower second score leaves _highscore at the first run's value, and the NewHighscore
        // indicator stays hidden.
        Assert.Equal(best, PlayerPrefs.GetInt("_highscore"));
        Assert.False(Scene.Indicators.Find(o => o.name == "NewHighscore").activeInHierarchy);
    }

    [Fact]
    public void GameOverShowsSavesAndReportsTheScoreAndCancelResetsTheRun()
    {
        // The Leaderboard click signs in before the run, and the game-over score is then reported
        // as "Score submitted".
        Scene.Click("Leaderboard");
        Scene.Click("Start");
        Until(() => Panel != "InGame");
        // CancelRevive declines the revive and goes straight to GameOver.
        Assert.True(Scene.Click("CancelRevive"));
        Assert.Equal("GameOver", Panel);
        string score = Scene.Game.score.ToString();
        Assert.Equal(score, Scene.Ui.GetPanel<UiPanel_GameOver>(UiPanelType.GameOver).finalScoreLabel.text);
        // On a first run the score is also the highscore, so it is saved and the NewHighscore
        // indicator shows.
        Assert.Equal(score, PlayerPrefs.GetInt("_highscore").ToString());
        Assert.True(Scene.Indicators.Find(o => o.name == "NewHighscore").activeInHierarchy);
        Assert.Contains("[Leaderboard] Score submitted: " + score, Output.ToString());

        Assert.True(Scene.Click("Cancel"));
        Assert.Equal("Menu", Panel);
        // Cancel puts the run back at its start: cylinder angle 0, player at (11, 1.7, -17) and a
        // score of 0.
        Assert.Equal(0f, Scene.Cylinder.eulerAngles.y);
        Assert.True(P.transform.position == new Vector3(11, 1.7f, -17));
        Assert.Equal(0, Score);
    }

    [Fact]
    public void PauseStopsTimeAndProgressionResumeGoesOnAndCancelReturnsToTheMenu()
    {
        Scene.Click("Start");
        // The run is played for 2.5 s before pausing so the later checks can compare RunSpeed and
        // height with values that have already changed.
        Scene.Wait(2.5f);
        Assert.True(Scene.Click("Pause"));
        Assert.Equal("Pause", Panel);
        // Pausing sets timeScale to 0, so the cylinder angle, the player's height and RunSpeed all
        // stay the same through two seconds of waiting.
        Assert.Equal(0f, Time.timeScale);
        float angle = Scene.Cylinder.eulerAngles.y, y = P.transform.position.y, speed = Anim.GetFloat("RunSpeed");
        Scene.Wait(2);
        Assert.Equal(angle, Scene.Cylinder.eulerAngles.y);
        Assert.Equal(y, P.transform.position.y);
        Assert.Equal(speed, Anim.GetFloat("RunSpeed"));

        Assert.True(Scene.Click("Resume"));
        Assert.Equal("InGame", Panel);
        // Resume sets timeScale back to 1; within two seconds the player climbs more than 2 units
        // and RunSpeed keeps growing.
        Assert.Equal(1f, Time.timeScale);
        Scene.Wait(2);
        Assert.NotEqual(angle, Scene.Cylinder.eulerAngles.y);
        Assert.True(P.transform.position.y > y + 2);
        Assert.True(Anim.GetFloat("RunSpeed") > speed);

        Scene.Click("Pause");
        Assert.True(Scene.Click("Cancel"));
        Assert.Equal("Menu", Panel);
        // Cancel from the pause panel must also put timeScale back to 1, or the menu and the next
        // run would stay frozen.
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0, Score);
    }
}
