using UnityEngine;
using Xunit;

public class JobTests : SceneTest
{
    [Fact]
    public void StartingARunShowsTheInGamePanelWithFullHeartsAndTheLevelBar()
    {
        Assert.True(Scene.Click("Start"));

        Assert.Equal("InGame", Panel);
        Assert.Equal("0", Scene.InGame.scoreLabel.text);
        Assert.All(Scene.Hearts, h => Assert.NotEqual(Color.black, h.color));
        Assert.Equal("0", Scene.InGame.currentLvlLabel.text);
        Assert.Equal("1", Scene.InGame.nextLvlLabel.text);
        Assert.Equal(6, Scene.Obstacles.FindAll(o => o.gameObject.activeSelf).Count);
        Assert.False(Scene.Vinyl.gameObject.activeSelf);
        float angle = Scene.Cylinder.eulerAngles.y;
        Scene.Wait(1);
        Assert.NotEqual(angle, Scene.Cylinder.eulerAngles.y);
    }
}
