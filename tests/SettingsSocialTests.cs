// J17 Settings, J18 Sign-in/cloud save/leaderboards, J19 More games, and their rule/branch tests.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Counts the messages LoginManager and MoreGameContainer send to their listener.</summary>
public class SettingsSocialListener : MonoBehaviour
{
    /// <summary>
    /// Count of OnLoginDone calls. The sign-in test uses it to check that each LoginCheck or LogOut
    /// request reaches the listener exactly once.
    /// </summary>
    public int loginTold;
    /// <summary>
    /// Count of OnMoreGameClosed calls. The more-games test expects exactly one per OnClose.
    /// </summary>
    public int closeTold;

    /// <summary>
    /// The LoginManager instance passed in is not used. Only the number of calls is counted.
    /// </summary>
    public void OnLoginDone(LoginManager manager) { loginTold++; }
    public void OnMoreGameClosed() { closeTold++; }
}

/// <summary>
/// Each test starts its own session through the GameTest helpers. It then drives the UI with Device
/// taps, key presses and time steps, and checks screen objects, Prefs and singletons.
/// </summary>
public class SettingsSocialTests : GameTest
{
    /// <summary>
    /// Taps the settings button and asserts that the panel is active in the hierarchy before
    /// returning it. Later steps that tap "Setting/..." buttons depend on the panel being open.
    /// </summary>
    static SettingContainer OpenSettings()
    {
        Device.Tap("TopLeftAnchor/SettingButton");
        SettingContainer setting = InGameManager._instance.settingContainer;
        Assert.True(setting.gameObject.activeInHierarchy);
        return setting;
    }

    static AudioSource Source(GameObject go)
    {
        return go.GetComponent<AudioSource>();
    }

    /// <summary>
    /// Passes true so that inactive items are also returned. The counts in the more-games tests
    /// therefore include hidden items.
    /// </summary>
    static List<MoreGameItemContainer> MoreGameItems(MoreGameContainer container)
    {
        return container.itemGrid.GetComponentsInChildren<MoreGameItemContainer>(true).ToList();
    }

    [Fact]
    public void J17_Settings()
    {
        // A returning player is used so that the settings button can be reached. After startup,
        // music, effects and high quality are expected on and the player is expected to be signed
        // out.
        InGameManager game = StartReturningPlayer();
        SettingContainer setting = OpenSettings();
        Assert.True(setting.bgmOnMark.activeSelf);
        Assert.True(setting.sfxOnMark.activeSelf);
        Assert.True(setting.highQualityMark.activeSelf);
        Assert.True(setting.loginButton.activeSelf);
        Assert.False(setting.logoutButton.activeSelf);

        // Switching high quality off stores false under isHighQuality (read with a default of
        // true) and caps the frame rate at 30.
        Device.Tap("Setting/QualityButton");
        Assert.False(setting.highQualityMark.activeSelf);
        Assert.False(Prefs.GetBoolean(PrefsKeys.isHighQuality, true));
        Assert.Equal(30, Application.targetFrameRate);

        // GDPR from the settings: refusing asks to quit, cancelling keeps playing.
        GDPRController gdpr = game.gdprController;
        Device.Tap("Setting/GDPRButton");
        Assert.True(gdpr.settingGDPRCheckObject.activeSelf);
        Assert.False(gdpr.introGDPRCheckObject.activeSelf);
        // Refusing consent does not quit straight away. It opens the app-close prompt, and Cancel
        // closes only that prompt.
        Device.Tap("SettingGDPR/DisagreeButton");
        Assert.True(gdpr.settingGDPRAppCloseObject.activeSelf);
        Device.Tap("AppClose/CancelButton");
        Assert.False(gdpr.settingGDPRAppCloseObject.activeSelf);
        Device.Tap("SettingGDPR/CloseButton");
        Assert.False(gdpr.settingGDPRCheckObject.activeSelf);

        // Closing the panel should leave the scene in Play, so opening and closing the settings
        // does not stop the game.
        Device.Tap("Setting/CloseButton");
        Assert.False(setting.gameObject.activeSelf);
        Assert.Equal(SceneState.Play, game.sceneState);
    }

    [Fact]
    public void MusicAndEffectsSwitches_ReachSourcesAndPrefs()
    {
        InGameManager game = StartReturningPlayer();
        SoundManager sound = SoundManager.Instance;
        SettingContainer setting = OpenSettings();
        Assert.True(sound.IsPlayBGM());

        Device.Tap("Setting/BGMButton");
        Assert.False(setting.bgmOnMark.activeSelf);
        Assert.False(Prefs.GetBoolean(PrefsKeys.SettingBGM, true));
        Assert.False(sound.IsPlayBGM());
        // Muting music also disables the AudioSource on the building group, not only the manager
        // flag.
        Assert.False(Source(game.buildingGroup).enabled);

        Device.Tap("Setting/SFXButton");
        Assert.False(setting.sfxOnMark.activeSelf);
        Assert.False(Prefs.GetBoolean(PrefsKeys.SettingSFX, true));
        // Turning effects off sets the NGUI sound volume to 0 and disables every AudioSource on
        // the drill and the boost effect.
        Assert.Equal(0f, NGUITools.soundVolume);
        Assert.All(game.drillController.GetComponents<AudioSource>(), s => Assert.False(s.enabled));
        Assert.False(Source(game.drillBoostEffect).enabled);
        // lastSFXPlayTime is cleared first, so an empty dictionary after PlaySFX shows that the
        // effect was never recorded while effects were off.
        sound.lastSFXPlayTime.Clear();
        sound.PlaySFX("std_open_menu");
        Assert.Empty(sound.lastSFXPlayTime);

        // Both stay off in the next session.
        game = StartToPlay();
        // A new session reads the Prefs written above. Both switches and their sources come back
        // off without any tap.
        Assert.False(SoundManager.Instance.isEnableBGM);
        Assert.False(SoundManager.Instance.IsPlayBGM());
        Assert.False(Source(game.buildingGroup).enabled);
        Assert.False(SoundManager.Instance.isEnableSFX);
        Assert.Equal(0f, NGUITools.soundVolume);

        setting = OpenSettings();
        Assert.False(setting.bgmOnMark.activeSelf);
        // One tap on each button turns it back on. The Prefs are then read with a default of
        // false, so a true value proves it was written.
        Device.Tap("Setting/BGMButton");
        Device.Tap("Setting/SFXButton");
        Assert.True(setting.bgmOnMark.activeSelf);
        Assert.True(setting.sfxOnMark.activeSelf);
        Assert.True(Prefs.GetBoolean(PrefsKeys.SettingBGM, false));
        Assert.True(Prefs.GetBoolean(PrefsKeys.SettingSFX, false));
        Assert.True(SoundManager.Instance.IsPlayBGM());
        Assert.True(Source(game.buildingGroup).enabled);
        Assert.Equal(1f, NGUITools.soundVolume);
        Assert.All(game.drillController.GetComponents<AudioSource>(), s => Assert.True(s.enabled));
        Assert.True(Source(game.drillBoostEffect).enabled);
    }

    [Theory]
    [InlineData("Korean", true)]
    [InlineData("English", false)]
    public void LanguageChoice_RestartsIntoANewLanguageOnly(string language, bool restarts)
    {
        // dia is set to 42 so that the test can check the value survives the restart that the
        // language change triggers.
        InGameManager game = StartReturningPlayer(u => u.dia = 42);
        SettingContainer setting = OpenSettings();
        Device.Tap("Setting/LanguageButton");
        Assert.True(setting.languageTypeSelect.activeSelf);

        // Korean differs from the session's current language, so choosing it sets
        // Common.isGameRestart. Choosing English sets neither the restart flag nor the
        // SettingLanguage pref.
        Device.Tap("LanguageSelect/" + language);
        Assert.False(setting.languageTypeSelect.activeSelf);
        Assert.Equal(restarts, Common.isGameRestart);
        if (restarts)
        {
            // Waits up to 40 seconds of game time for a new InGameManager instance to reach Play.
            // The first condition rules out the old instance still being in place.
            Assert.True(Device.StepUntil(() => InGameManager._instance != null && InGameManager._instance != game
                && InGameManager._instance.sceneState == SceneState.Play, 40f));
            Assert.Equal(LanguageType.Korean, GameManager.Instance.defalutLanguage);
            Assert.Equal((int)LanguageType.Korean, Prefs.GetInt(PrefsKeys.SettingLanguage, -1));
            Assert.Equal(42UL, Common.mainUserInfo.dia);
        }
        else
        {
            Assert.Same(game, InGameManager._instance);
            // -1 is the default of the read, so this shows that nothing was stored for the
            // language choice that leaves the game running.
            Assert.Equal(-1, Prefs.GetInt(PrefsKeys.SettingLanguage, -1));
            Device.Tap("Setting/CloseButton");
        }

        // Escape opens the quit dialog. Its text shows which language is active after the choice:
        // the Korean prompt after the restart, the English one otherwise.
        Device.Key(KeyCode.Escape);
        string quitText = restarts ? "게임을 종료할까요?" : "Do you want to quit the game?";
        Assert.Contains(Device.ActiveLabels(), l => l.Key.EndsWith("DialogController(Clone)/Context") && l.Value == quitText);
    }

    [Theory]
    [InlineData("AgreeButton")]
    [InlineData("QuitButton")]
    public void SettingsGDPR_AgreeSavesConsent_QuitClearsIt(string choice)
    {
        InGameManager game = StartReturningPlayer();
        OpenSettings();
        Device.Tap("Setting/GDPRButton");
        // Both cases first agree. The quit case then reopens the GDPR check, refuses, and confirms
        // the quit.
        if (choice == "AgreeButton")
        {
            Device.Tap("SettingGDPR/AgreeButton");
            Assert.True(Prefs.GetBoolean(PrefsKeys.isAgreeGDPR, false));
            Assert.False(game.gdprController.settingGDPRCheckObject.activeSelf);
            // No restart: the intro's callback was dropped.
            Device.Step(1f);
            Assert.Same(game, InGameManager._instance);
            Assert.Equal(SceneState.Play, game.sceneState);
        }
        else
        {
            Device.Tap("SettingGDPR/AgreeButton");
            Device.Tap("Setting/GDPRButton");
            Device.Tap("SettingGDPR/DisagreeButton");
            Device.Tap("AppClose/QuitButton");
            // Stops before the quit's 0.5 s wait ends (it kills the process).
            Device.Step(0.2f);
            Assert.False(Prefs.GetBoolean(PrefsKeys.isAgreeGDPR, true));
            Assert.True(game.loadingUI.activeSelf);
        }
    }

    [Fact]
    public void J18_SignInCloudSaveLeaderboards()
    {
        Environment.SetEnvironmentVariable("GAME_PLAYER_NAME", "Tester");
        try
        {
            StartReturningPlayer(u => { u.dia = 7; u.currentFloor = 3; });
            UM_GameServiceManager service = UM_GameServiceManager.Instance;

            // Signed out: a new floor is not reported.
            Common.mainUserInfo.remainFloorDur = 0.5;
            // With 0.5 s left on floor 3, the floor should reach 4 within 2 s. While signed out,
            // no leaderboard score may be recorded.
            Assert.True(Device.StepUntil(() => Common.mainUserInfo.currentFloor == 4, 2f));
            Assert.Empty(service.leaderboardScores);

            // This value is never saved. Sign-in loads the cloud save, which still holds the 7 set
            // at start, so dia reads 7 afterwards.
            Common.mainUserInfo.dia = 500;    // not saved: the cloud save brings back 7
            SettingContainer setting = OpenSettings();
            Device.Tap("Setting/LoginButton");
            Assert.Equal(UM_ConnectionState.CONNECTED, service.ConnectionSate);
            Assert.Equal("Tester", Common.mainUserInfo.userUUID);
            Assert.Equal(7UL, Common.mainUserInfo.dia);
            Assert.False(setting.loginButton.activeSelf);
            Assert.True(setting.logoutButton.activeSelf);
            Assert.False(InGameManager._instance.loadingUI.activeSelf);

            // Some leaderboard reporting happens after sign-in, because the StackMining score only
            // appears after a 0.1 s step.
            Device.Step(0.1f);
            Assert.True(service.leaderboardScores.ContainsKey("StackMining"));
            Common.mainUserInfo.remainFloorDur = 0.5;
            int floor = Common.mainUserInfo.currentFloor;
            Assert.True(Device.StepUntil(() => Common.mainUserInfo.currentFloor == floor + 1, 2f));
            // Once signed in, finishing a floor reports the new floor count to both the TotalFloor
            // leaderboard and the TotalFloor achievement. For example, floor 4 done reports 5.
            Assert.Equal(floor + 1, service.leaderboardScores["TotalFloor"]);
            Assert.Equal(floor + 1, service.achievementValues["TotalFloor"]);

            Device.Tap("Setting/LogoutButton");
            Assert.NotEqual(UM_ConnectionState.CONNECTED, service.ConnectionSate);
            Assert.True(setting.loginButton.activeSelf);
            Assert.False(setting.logoutButton.activeSelf);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_PLAYER_NAME", null);
        }
    }

    [Fact]
    public void SignInThenSignOut_TellsListenerOncePerRequest()
    {
        InGameManager game = StartReturningPlayer();
        SettingsSocialListener listener = new GameObject("Listener").AddComponent<SettingsSocialListener>();
        LoginManager login = LoginManager.Instance;
        UM_GameServiceManager service = UM_GameServiceManager.Instance;

        // The overlay is shown while the request runs. The listener is told only after the 0.5 s
        // step, when the connection is up and the overlay has been hidden.
        login.LoginCheck(game.loadingUI, listener.gameObject, "OnLoginDone");
        Assert.True(game.loadingUI.activeSelf);
        Assert.Equal(0, listener.loginTold);
        Device.Step(0.5f);
        Assert.Equal(UM_ConnectionState.CONNECTED, service.ConnectionSate);
        Assert.False(game.loadingUI.activeSelf);
        Assert.Equal(1, listener.loginTold);

        // Already signed in: told at once.
        login.LoginCheck(null, listener.gameObject, "OnLoginDone");
        // The count goes from 1 to 2 without any step, so a request made while already signed in
        // answers at once.
        Assert.Equal(2, listener.loginTold);

        login.LogOut(game.loadingUI, listener.gameObject, "OnLoginDone");
        Device.Step(0.5f);
        Assert.Equal(UM_ConnectionState.DISCONNECTED, service.ConnectionSate);
        Assert.Equal(3, listener.loginTold);

        // Signed out already: told once, not once per end of work.
        login.LogOut(null, listener.gameObject, "OnLoginDone");
        // Signing out while already signed out raises the count by exactly one, with no extra call
        // for each finished piece of work.
        Assert.Equal(4, listener.loginTold);

        // A second sign-in finds the first request's handlers still subscribed.
        login.LoginCheck(null, listener.gameObject, "OnLoginDone");
        Device.Step(0.5f);
        Assert.Equal(UM_ConnectionState.CONNECTED, service.ConnectionSate);
        // This sign-in starts from the disconnected state and still raises the count by only one,
        // even though handlers from the first request are still subscribed.
        Assert.Equal(5, listener.loginTold);

        // Offline: the request ends at once without signing out.
        Application.internetReachability = NetworkReachability.NotReachable;
        login.LoginCheck(game.loadingUI, listener.gameObject, "OnLoginDone");
        // Offline, the request completes at once and hides the overlay. The 0.5 s step afterwards
        // must not add a late second call.
        Assert.Equal(6, listener.loginTold);
        Assert.False(game.loadingUI.activeSelf);
        Device.Step(0.5f);
        Assert.Equal(6, listener.loginTold);

        // Offline sign-out: the request ends once, the overlay goes and the player stays signed in.
        login.LogOut(game.loadingUI, listener.gameObject, "OnLoginDone");
        Device.Step(0.5f);
        Assert.False(game.loadingUI.activeSelf);
        Assert.Equal(7, listener.loginTold);
        // Signing out offline still tells the listener once and hides the overlay, but the
        // connection stays CONNECTED.
        Assert.Equal(UM_ConnectionState.CONNECTED, service.ConnectionSate);
    }

    [Fact]
    public void J19_MoreGames()
    {
        InGameManager game = StartReturningPlayer();
        // The flag is cleared so the test can see that closing the container sets it again.
        Common.isFirstShowMoreGame = false;

        Device.Tap("TopLeftAnchor/MoreGameButton");
        MoreGameContainer container = UnityEngine.Object.FindObjectOfType<MoreGameContainer>();
        Assert.True(container != null);
        // Twelve items are shown from the default package list. The loading overlay must not stay
        // up after the container opens.
        Assert.Equal(12, MoreGameItems(container).Count);
        Assert.False(game.loadingUI.activeSelf);

        // The start button closes and destroys the container and sets isFirstShowMoreGame to true.
        Device.Tap("MoreGameContainer(Clone)/StartButton");
        Assert.True(UnityEngine.Object.FindObjectOfType<MoreGameContainer>() == null);
        Assert.True(Common.isFirstShowMoreGame);

        // From the quit dialog's more button: the dialog closes, the container opens.
        Device.Key(KeyCode.Escape);
        Assert.True(UnityEngine.Object.FindObjectOfType<DialogController>() != null);
        // The quit dialog's more-games button closes the dialog and opens the container. The 0.1 s
        // step lets both changes happen before the checks.
        Device.Tap("DialogController(Clone)/ButtonGrid/MoreGameButton");
        Device.Step(0.1f);
        Assert.True(UnityEngine.Object.FindObjectOfType<DialogController>() == null);
        Assert.True(UnityEngine.Object.FindObjectOfType<MoreGameContainer>() != null);
    }

    [Theory]
    [InlineData(14, 12)]
    [InlineData(5, 5)]
    public void MoreGames_DistinctPackagesInRandomOrder(int packageCount, int shown)
    {
        StartReturningPlayer();
        MoreGameManager manager = MoreGameManager.Instance;
        List<MoreGamePackage> packages = manager.moreGamePackages;
        // Trims the package list to its first packageCount entries, for example from the full list
        // down to 5. With 14 packages only 12 are shown; with 5, all 5 are shown.
        packages.RemoveRange(packageCount, packages.Count - packageCount);
        GameObject prefab = Resources.Load("Prefabs/UI/MoreGameContainer") as GameObject;

        HashSet<string> orders = new HashSet<string>();
        for (int n = 0; n < 4; n++)
        {
            // Each round makes a new listener, so closeTold starts at zero and the check after
            // OnClose counts only that round.
            SettingsSocialListener listener = new GameObject("Listener").AddComponent<SettingsSocialListener>();
            MoreGameContainer container = UnityEngine.Object.Instantiate(prefab).GetComponent<MoreGameContainer>();
            container.SetMoreGame(listener.gameObject, "OnMoreGameClosed");

            // Each item is matched to its package index by comparing its background texture. -1
            // would mean an item shows no package from the list.
            List<int> chosen = MoreGameItems(container)
                .Select(item => packages.FindIndex(p => p.itemBGTexture == item.ItemBGTexture.mainTexture)).ToList();
            Assert.Equal(shown, chosen.Count);
            Assert.DoesNotContain(-1, chosen);
            // If every index is distinct, no package is shown twice in one container.
            Assert.Equal(shown, chosen.Distinct().Count());
            orders.Add(string.Join(",", chosen));

            container.OnClose();
            Assert.Equal(1, listener.closeTold);
            // The container is destroyed by the end of the next frame, not at once. Unity's
            // overloaded == then reports it as null.
            Device.Frame();
            Assert.True(container == null);
        }
        // Across four containers, at least two different orders must appear, which shows that the
        // order changes between openings.
        Assert.True(orders.Count > 1);
    }

    [Fact]
    public void MoreGames_EmptyListOpensStorePage()
    {
        InGameManager game = StartReturningPlayer();
        // No package list this time: Resources.Load("Data/MoreGames") finds nothing.
        Resources.RegisterPrefab("Data/MoreGames", () => null);

        // With the package list empty, the button opens no container. The store page URL is opened
        // instead and the overlay is not left on.
        Device.Tap("TopLeftAnchor/MoreGameButton");
        Assert.Empty(MoreGameManager.Instance.moreGamePackages);
        Assert.True(UnityEngine.Object.FindObjectOfType<MoreGameContainer>() == null);
        Assert.False(game.loadingUI.activeSelf);
        Assert.Equal(PlatformToolsManager.MoreGameURL, Application.lastOpenedURL);
    }
}
