// The tests' start: a fresh world per test with its own saves, built through the host's scenes.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string dataPath;

    protected GameTest()
    {
        dataPath = Path.Combine(Path.GetTempPath(), "minegame-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", dataPath);
        Environment.SetEnvironmentVariable("GAME_DEVICE_LANGUAGE", null);
        // A known country outside the EU list; with none the EU check runs, and it fails here.
        Environment.SetEnvironmentVariable("GAME_COUNTRY_CODE", "us");
        Common.isGameRestart = false;
        Common.showAdsGameOffTime = 0;
        Common.isStartTutorialCreateChest = false;
        Common.isStartTutorialCreateStoneMount = false;
        Time.timeScale = 1f;
    }

    /// <summary>Loads Intro and runs until InGame reaches the Play state.</summary>
    protected static InGameManager StartToPlay()
    {
        Device.Start();
        Assert.True(Device.StepUntil(() => InGameManager._instance != null && InGameManager._instance.sceneState == SceneState.Play, 40f));
        return InGameManager._instance;
    }

    /// <summary>A returning player who finished the tutorial, saved before the start (setUp may change it).</summary>
    protected static InGameManager StartReturningPlayer(Action<UserInfo> setUp = null)
    {
        SaveReturningPlayer(setUp);
        return StartToPlay();
    }

    protected static void SaveReturningPlayer(Action<UserInfo> setUp)
    {
        PlayerLoop.ResetWorld();
        GameDataBase.GetInstance().Initialize();
        UserInfo user = new UserInfo();
        user.tutorialClearIndex = 5;
        if (setUp != null) setUp(user);
        user.SaveData();
    }

    /// <summary>The text of the label at that path.</summary>
    protected static string Text(string path)
    {
        return Device.FindByPath(path).GetComponent<UILabel>().text;
    }

    public void Dispose()
    {
        PlayerLoop.ResetWorld();
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
