using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void J01_Start()
    {
        Device.Start();
        Assert.True(Device.StepUntil(() => InGameManager._instance != null, 20f));
        InGameManager game = InGameManager._instance;
        Assert.True(Device.StepUntil(() => game.sceneState == SceneState.Intro, 5f));
        Assert.True(Device.StepUntil(() => game.sceneState == SceneState.AgreeCheck, 10f));
        Assert.True(Device.StepUntil(() => game.sceneState == SceneState.Play, 10f));
        Assert.Equal("100", game.coinLabel.text);
        Assert.Equal("0", game.diaLabel.text);
        Assert.Equal("0", game.currentFrontStoragePerLabel.text);
    }
}
