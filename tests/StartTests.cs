/*
 * Drives the game through the Device harness (Start, Frame, Step, StepUntil, Tap, Quit) and checks
 * the startup sequence, the privacy and GDPR consent flows, floor digging and durability, drill
 * boost, miner output and storage limits, and the settings-driven restart. Each test either starts
 * fresh or uses the inherited StartReturningPlayer with a lambda that edits the player's data
 * before play, then reads state mostly through the static InGameManager._instance,
 * Common.mainUserInfo and the saved prefs. The consent tests steer the start through environment
 * variables and reset Common.isGDPRCountry first. Those variables, the statics and the prefs all
 * carry state between starts within a test, which the Quit-then-restart checks rely on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Inherits the start helpers and the dataPath used for saves from GameTest.
/// </summary>
public class StartTests : GameTest
{
    [Fact]
    public void J01_Start()
    {
        Device.Start();
        // Each stage has its own timeout, so a stall fails at the stage that hung rather than at a
        // single overall timeout.
        Assert.True(Device.StepUntil(() => InGameManager._instance != null, 20f));
        // Captured once so the later lambdas read the same manager instance.
        InGameManager game = InGameManager._instance;
        Assert.True(Device.StepUntil(() => game.sceneState == SceneState.Intro, 5f));
        Assert.True(Device.StepUntil(() => game.sceneState == SceneState.AgreeCheck, 10f));
        Assert.True(Device.StepUntil(() => game.sceneState == SceneState.Play, 10f));
        // A new player starts with 100 coins, no diamonds and an empty storage.
        Assert.Equal("100", game.coinLabel.text);
        Assert.Equal("0", game.diaLabel.text);
        Assert.Equal("0", game.currentFrontStoragePerLabel.text);
    }

    /// <summary>
    /// Starts the device and steps for up to 30 s until a manager exists and the condition holds on
    /// it, then returns that manager. The null check comes first, so the condition never receives
    /// null.
    /// </summary>
    static InGameManager StartUntil(Func<InGameManager, bool> condition)
    {
        Device.Start();
        Assert.True(Device.StepUntil(() => InGameManager._instance != null && condition(InGameManager._instance), 30f));
        return InGameManager._instance;
    }

    /// <summary>
    /// Counts every object carrying a DialogController; the tests use it to demand exactly one open
    /// dialog or none.
    /// </summary>
    static int DialogCount()
    {
        int count = 0;
        foreach (GameObject go in Device.AllObjects())
            if (go.GetComponent<DialogController>() != null) count++;
        return count;
    }

    /// <summary>
    /// The game reads these variables when it starts, so they must be set before Device.Start.
    /// Passing null removes the variable. The flag is cleared so that a later true proves this
    /// start set it.
    /// </summary>
    static void SetConsentSettings(string language, string country)
    {
        Environment.SetEnvironmentVariable("GAME_DEVICE_LANGUAGE", language);
        Environment.SetEnvironmentVariable("GAME_COUNTRY_CODE", country);
        Common.isGDPRCountry = false;
    }

    [Fact]
    public void J02_Consent()
    {
        // Korean gets the privacy dialog and "de" the GDPR panel, so both consent steps run here,
        // one after the other.
        SetConsentSettings("Korean", "de");
        InGameManager game = StartUntil(g => g.applyTextDialog.activeInHierarchy);
        // Selecting both items accepts the dialog, and the acceptance is saved at once.
        Device.Tap("ApplyTextDialog/TopButton");
        Device.Tap("ApplyTextDialog/BottomButton");
        Assert.True(Prefs.GetBoolean(PrefsKeys.ApplyPrivate));
        Assert.False(game.applyTextDialog.activeInHierarchy);

        GDPRController gdpr = game.gdprController;
        // The GDPR panel follows while the scene is still in AgreeCheck.
        Assert.True(Device.StepUntil(() => gdpr.introGDPRCheckObject.activeInHierarchy, 5f));
        Assert.Equal(SceneState.AgreeCheck, game.sceneState);
        Device.Tap("GDPR/IntroGDPR/AgreeButton");
        Assert.False(gdpr.introGDPRCheckObject.activeInHierarchy);
        Assert.True(Prefs.GetBoolean(PrefsKeys.isAgreeGDPR));
        Assert.True(Device.StepUntil(() => game.sceneState == SceneState.Play, 5f));
        Assert.True(Common.isGDPRCountry);

        // The saved consent lets the next start pass straight through.
        Device.Quit();
        game = StartUntil(g => g.sceneState == SceneState.Play || g.gdprController.introGDPRCheckObject.activeInHierarchy);
        Assert.Equal(SceneState.Play, game.sceneState);
    }

    /// <summary>
    /// "us" is not a GDPR country, so only the privacy dialog appears.
    /// </summary>
    [Fact]
    public void KoreanPrivacy_NeedsBothItemsAndIsSavedOnce()
    {
        SetConsentSettings("Korean", "us");
        InGameManager game = StartUntil(g => g.applyTextDialog.activeInHierarchy);
        Device.Tap("ApplyTextDialog/TopButton");
        Assert.True(game.topSelected.activeSelf);
        // A second tap deselects the item, so the top item is now off again.
        Device.Tap("ApplyTextDialog/TopButton");
        Assert.False(game.topSelected.activeSelf);
        Device.Tap("ApplyTextDialog/BottomButton");
        Assert.True(game.bottomSelected.activeSelf);
        // Two seconds with only one item selected show that the dialog neither closes nor saves
        // the acceptance.
        Device.Step(2f);
        Assert.True(game.applyTextDialog.activeInHierarchy);
        Assert.Equal(SceneState.AgreeCheck, game.sceneState);
        Assert.False(Prefs.GetBoolean(PrefsKeys.ApplyPrivate));

        // Selecting the second item completes the pair and saves the acceptance on the same tap.
        Device.Tap("ApplyTextDialog/TopButton");
        Assert.True(Prefs.GetBoolean(PrefsKeys.ApplyPrivate));
        Assert.True(Device.StepUntil(() => game.sceneState == SceneState.Play, 5f));

        Device.Quit();
        game = StartUntil(g => g.sceneState == SceneState.Play || g.applyTextDialog.activeInHierarchy);
        Assert.Equal(SceneState.Play, game.sceneState);
    }

    [Theory]
    [InlineData("DE", true, 1)]   // the list matches without case
    [InlineData("us", false, 0)]  // a known code outside the list: saved as not EU
    [InlineData("UN", true, 1)]   // unknown: the EU check server isn't here, and a failed check counts as EU
    public void GdprCountry_PanelForListedCodesAndFailedEuCheck(string code, bool panel, int savedEuFlag)
    {
        // No language is passed, which keeps the privacy dialog out of the way, so only the
        // country decides.
        SetConsentSettings(null, code);
        InGameManager game = StartUntil(g => g.sceneState == SceneState.Play || g.gdprController.introGDPRCheckObject.activeInHierarchy);
        Assert.Equal(panel, game.gdprController.introGDPRCheckObject.activeInHierarchy);
        Assert.Equal(panel, game.sceneState == SceneState.AgreeCheck);
        Assert.Equal(panel, Common.isGDPRCountry);
        // -1 means the key was never written; the check saved 1 for DE and UN and 0 for us.
        Assert.Equal(savedEuFlag, PlayerPrefs.GetInt("is_GDPR_EU_Country", -1));
        // Passing without the panel is no consent.
        Assert.Equal(-1, PlayerPrefs.GetInt("isAgreeGDPR", -1));
    }

    [Fact]
    public void GdprDisagreeOnIntro_ClearsConsentSavesAndQuits()
    {
        // The refusal kills its process, so the host runs as a child with this test's saves.
        ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\"")
            { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        // The child writes its saves under this test's data path, so ResetWorld below can read
        // them.
        info.Environment["GAME_PERSISTENT_DATA_PATH"] = dataPath;
        info.Environment["GAME_COUNTRY_CODE"] = "de";
        info.Environment["GAME_DEVICE_LANGUAGE"] = "English";
        string output;
        using (Process host = Process.Start(info))
        {
            // The script waits 9 s for the panel, taps Disagree, waits 2 s and asks for the
            // screen; closing stdin ends the script.
            host.StandardInput.Write("wait 9\ntap GDPR/IntroGDPR/DisagreeButton\nwait 2\nscreen\n");
            host.StandardInput.Close();
            // Output is read to the end before WaitForExit, so a full pipe cannot block the child.
            output = host.StandardOutput.ReadToEnd();
            // The timeout is 60 000 ms; the refusal ends the process with a nonzero code.
            Assert.True(host.WaitForExit(60000));
            Assert.NotEqual(0, host.ExitCode);
        }
        // The tap was echoed and its target found, and the process was gone before it reached the
        // final screen command.
        Assert.Contains("> tap GDPR/IntroGDPR/DisagreeButton", output);
        Assert.DoesNotContain("not on screen", output);
        Assert.DoesNotContain("> screen", output);

        PlayerLoop.ResetWorld(); // reloads the prefs the child saved
        // The default of true means a false result proves consent was written as false.
        Assert.False(Prefs.GetBoolean(PrefsKeys.isAgreeGDPR, true));
        Assert.True(Prefs.GetBoolean(PrefsKeys.UserSaved)); // GameRestart saved the progress
    }

    [Fact]
    public void SceneStates_RunInOrderWithTheirWaits()
    {
        Device.Start();
        // The company logo is up before any manager exists.
        Assert.True(Device.FindByPath("UI Root/CompanyLogo").activeSelf);
        List<SceneState> states = new List<SceneState>();
        List<float> times = new List<float>();
        bool cameraOffInIntro = false;
        // Samples once per frame and records each state change with its time, until Play is
        // recorded.
        while (states.Count == 0 || states[states.Count - 1] != SceneState.Play)
        {
            Device.Frame();
            // Guards the loop against a start that never reaches Play.
            Assert.True(Time.time < 30f);
            InGameManager g = InGameManager._instance;
            // Frames before the manager exists are skipped.
            if (g == null) continue;
            if (states.Count == 0) Assert.InRange(Time.time, 2f, 2.2f); // logo 1 s, loaded scene held 1 s
            // Set if the camera is off during any frame of Intro.
            if (g.sceneState == SceneState.Intro) cameraOffInIntro |= !g.mainCameraObj.activeSelf;
            if (states.Count == 0 || states[states.Count - 1] != g.sceneState)
            {
                states.Add(g.sceneState);
                times.Add(Time.time);
            }
        }
        // Agree is a separate state between AgreeCheck and Play.
        Assert.Equal(new[] { SceneState.Intro, SceneState.AgreeCheck, SceneState.Agree, SceneState.Play }, states);
        Assert.True(cameraOffInIntro);
        Assert.InRange(times[1] - times[0], 4f, 4.2f); // intro 3 s, blur 1 s
        Assert.InRange(times[2] - times[1], 1f, 1.2f); // consent check's intro wait
        Assert.InRange(times[3] - times[2], 2f, 2.2f); // SDK starts
        InGameManager game = InGameManager._instance;
        Assert.True(game.mainCameraObj.activeSelf);
        Assert.True(game.ingameUI.activeSelf);

        // Missions (and with them the daily mission) start half a second into Play.
        Assert.Equal(0, Common.mainUserInfo.updateDailyMissionTime);
        // 0.4 s into Play the missions have not started; 0.6 s in they have.
        Device.Step(0.4f);
        Assert.Equal(0, Common.mainUserInfo.updateDailyMissionTime);
        Device.Step(0.2f);
        Assert.NotEqual(0, Common.mainUserInfo.updateDailyMissionTime);
    }

    [Fact]
    public void J03_Digging()
    {
        InGameManager game = StartReturningPlayer(u => { u.currentFloor = 19; u.remainFloorDur = 5; });
        // Full durability is 414 at floor 19 and 447 at floor 20.
        Assert.Equal(414UL, game.maxCurrentFloorDur);
        Device.Step(0.2f);
        Assert.True(Common.mainUserInfo.remainFloorDur < 5);

        Assert.True(Device.StepUntil(() => Common.mainUserInfo.currentFloor == 20, 1f));
        Assert.Equal(447UL, game.maxCurrentFloorDur);
        // The new floor starts at 447, less what was dug in the frames since the change.
        Assert.InRange(Common.mainUserInfo.remainFloorDur, 440.0, 447.0);
        Device.Frame();
        Assert.Equal("20", game.currentUnderDistanceDotFrontLabel.text);
        // Floors are 5.5 units apart, so floor 20 sits at -110.
        Assert.Equal(-20 * 5.5f, game.lastFloorObject.transform.localPosition.y, 3);
        Assert.InRange(game.drillerObject.transform.localPosition.y, -110f - 3.7f, -110f + 2f);
        // The camera may go 10.8 units below the last floor.
        Assert.Equal(-20 * 5.5f - 10.8f, game.mainCameraObj.GetComponent<BitBenderGames.MobileTouchCamera>().BoundaryMin.y, 3);
        Transform number = game.lastFloorObject.transform.Find("Marker/ModelNumber");
        Assert.NotNull(number.Find("SM_UI_Number_02(Clone)"));
        Assert.NotNull(number.Find("SM_UI_Number_01(Clone)"));
        // Distance mission level 0 (10 floors) reached; floor 20 forces the Rock floor event.
        Assert.Equal(1, Common.mainUserInfo.missionData[(int)MissionType.Distance][0]);
        Assert.Equal(0, Common.mainUserInfo.floorEventType);
        Assert.True(game.lastFloorObject.transform.Find("Models/Rock").gameObject.activeSelf);
    }

    [Theory]
    [InlineData(8, 150UL, 180UL)]  // custom table, next from the table
    [InlineData(9, 180UL, 210UL)]  // last table floor, next by growth (100 * 1.08^n, truncated)
    [InlineData(12, 244UL, 263UL)] // growth on both
    public void FloorDurability_CustomTableThenGrowth(int floor, ulong full, ulong nextFull)
    {
        // A saved durability of 0 is replaced by the floor's full value on load.
        StartReturningPlayer(u => { u.currentFloor = floor; u.remainFloorDur = 0; });
        Assert.Equal((double)full, Common.mainUserInfo.remainFloorDur);

        // A remainder below one ends the floor on the next frame.
        Common.mainUserInfo.remainFloorDur = 0.5;
        Device.Frame();
        Assert.Equal(floor + 1, Common.mainUserInfo.currentFloor);
        // The next floor's full value, less up to one frame of digging.
        Assert.InRange(Common.mainUserInfo.remainFloorDur, nextFull - 1.0, (double)nextFull);
    }

    [Theory]
    [InlineData(1.2, true)]  // 1.2 - 11/30 leaves 0.83: below one, the floor is done
    [InlineData(1.5, false)] // 1.13 left
    public void FloorChange_AtRemainderBelowOne(double remain, bool changes)
    {
        StartReturningPlayer(u => { u.currentFloor = 2; u.remainFloorDur = remain; });
        Device.Frame();
        // 1.5 - 11/30 leaves about 1.13, which is not below one, so the floor stays at 2; 1.2
        // leaves 0.83 and advances to 3.
        Assert.Equal(changes ? 3 : 2, Common.mainUserInfo.currentFloor);
    }

    [Fact]
    public void Digging_ReviewPromptOnceAtItsFloor()
    {
        StartReturningPlayer(u => { u.currentFloor = 29; u.remainFloorDur = 0.5; });
        Device.Frame();
        Assert.Equal(30, Common.mainUserInfo.currentFloor);
        // The only dialog open is the review prompt, and its show count is saved as 1.
        Assert.Equal(1, DialogCount());
        Assert.Equal(1, Prefs.GetInt(PrefsKeys.ReviewPopupShowCount));
        Device.Tap("DialogController(Clone)/ButtonGrid/CancelButton");
        // Digging past floor 30 again must not reopen the prompt.
        Common.mainUserInfo.remainFloorDur = 0.5;
        Device.Step(0.1f);
        Assert.Equal(31, Common.mainUserInfo.currentFloor);
        Assert.Equal(0, DialogCount());
    }

    [Fact]
    public void J04_DrillBoost()
    {
        InGameManager game = StartReturningPlayer(u => u.remainFloorDur = 1000); // stays below floor 5: no market event
        Assert.False(game.isBoostTime);
        Assert.Equal(30f, game.boostMaxCoolTime);
        // The gauge drains as the boost cooldown counts down.
        float fill = game.drillHitGage.fillAmount;
        Device.Step(1f);
        Assert.True(game.drillHitGage.fillAmount < fill);
        // After 1 s of the 30 s cooldown, about 29 s remain.
        Assert.InRange(game.boostRemainCoolTime, 28.8f, 29.2f);

        Assert.True(Device.StepUntil(() => game.isBoostTime, 30f));
        Assert.True(game.drillController.boostEffect.activeSelf);
        Assert.True(game.boostIconEffect.activeSelf);
        // During boost the amp part turns once a second, against 15 s outside it.
        Assert.Equal(1f, game.drillController.ampPartsPos.GetComponent<TweenRotation>().duration);
        // 10 * (1 + 0.1 + 0.5) = 16, and 10 * 1.1 = 11 once the boost ends.
        Assert.Equal(10f * (1f + 0.1f + 0.5f), game.totalDrillPower, 3);

        // The boost lasts at most about 5.2 s, after which the cooldown resets to 30.
        Assert.True(Device.StepUntil(() => !game.isBoostTime, 5.2f));
        Assert.Equal(30f, game.boostRemainCoolTime, 1);
        Assert.False(game.drillController.boostEffect.activeSelf);
        Assert.False(game.boostIconEffect.activeSelf);
        Assert.Equal(15f, game.drillController.ampPartsPos.GetComponent<TweenRotation>().duration);
        Assert.Equal(10f * 1.1f, game.totalDrillPower, 3);
    }

    [Fact]
    public void Boost_AddsItsAmpToDigging()
    {
        // Below floor 5 no market event changes the drill power.
        InGameManager game = StartReturningPlayer(u => { u.currentFloor = 4; u.remainFloorDur = 60; });
        double before = Common.mainUserInfo.remainFloorDur;
        Device.Step(1f);
        // About 11 durability a second without boost; this is the power of 11 checked in J04.
        Assert.InRange(before - Common.mainUserInfo.remainFloorDur, 10.5, 11.5);

        // A nearly spent cooldown starts the boost on the next frame.
        game.boostRemainCoolTime = 0.01f;
        Device.Frame();
        Assert.True(game.isBoostTime);
        before = Common.mainUserInfo.remainFloorDur;
        Device.Step(1f);
        // About 16 a second during boost, matching the boosted power of 16.
        Assert.InRange(before - Common.mainUserInfo.remainFloorDur, 15.5, 16.5);
    }

    [Fact]
    public void J05_Mining()
    {
        InGameManager game = StartReturningPlayer(u =>
        {
            u.currentFloor = 2;
            u.remainFloorDur = 1000;
            // Miner 0 in slot 0 mines stones 0 and 1.
            u.unitIndexInSlots[0] = 0;
            u.drillLevels[(int)DrillPartsType.Screw][0] = 10;
            // Stone 1 is one short of 50, so the alarm check below only has to wait one more
            // stone.
            u.stoneCounts[1] = 49;
            u.stoneCounts[2] = 591;
            u.storageLevel = 3;
        });
        // The new-drill alarm starts hidden.
        Assert.False(game.newDrillBuyAlarm_UI.activeSelf);
        Device.Step(3f);
        ulong[] stones = Common.mainUserInfo.stoneCounts;
        // 0.3 and 0.1 per second per floor, three ticks on floor 2: 0.6 carries to 1, 0.2 to 0.
        Assert.Equal(1UL, stones[0]);
        Assert.Equal(49UL, stones[1]);
        Assert.Equal(1UL, Common.mainUserInfo.missionTotalMiningCount);
        Assert.Equal("1", game.totalStoneCounts[0].countLabel.text);
        // 641 = 1 + 49 + 591.
        Assert.Equal(641UL, game.totalStoneCount);
        // 641 of 1687 is 37.996%: the fraction is capped at .99, not rounded up to a whole 1.
        Assert.Equal("37", game.currentFrontStoragePerLabel.text);
        Assert.Equal(".99", game.currentRearStoragePerLabel.text);

        // Once stone 1 reaches 50 and about a second passes, the alarm shows the Drill_1 sprite.
        Assert.True(Device.StepUntil(() => stones[1] == 50, 3f));
        Device.Step(1.1f);
        Assert.True(game.newDrillBuyAlarm_UI.activeSelf);
        Assert.Equal("Drill_1", game.newDrillBuyAlarm_UI.transform.Find("DrillMask/DrillSprite").GetComponent<UISprite>().spriteName);
    }

    [Fact]
    public void Mining_CarriesFractionsOnce()
    {
        // Floor 1 with miners 0 and 2: stone 0 at 0.3 a tick, stone 1 at 0.1 + 0.4 = 0.5.
        StartReturningPlayer(u =>
        {
            u.currentFloor = 1;
            u.remainFloorDur = 1000;
            u.unitLevels[2] = 1;
            u.unitIndexInSlots[0] = 0;
            u.unitIndexInSlots[1] = 2;
        });
        ulong[] stones = Common.mainUserInfo.stoneCounts;
        // Stone 0 runs 0.3, 0.6, 0.9, 1.2 and stone 1 runs 0.5, 1.0, 1.5, 2.0, so whole stones
        // appear at the fourth and the second tick respectively.
        ulong[] expect0 = { 0, 0, 0, 1 };
        ulong[] expect1 = { 0, 1, 1, 2 };
        Device.Step(0.5f); // the first tick comes right away, then one a second: sample between them
        for (int tick = 0; tick < 4; tick++)
        {
            Assert.Equal(expect0[tick], stones[0]);
            Assert.Equal(expect1[tick], stones[1]);
            Device.Step(1f);
        }
    }

    [Fact]
    public void Mining_FullStorageClampsAndOffersTheSellMenuOnce()
    {
        // Stone 2 alone, at 600, exceeds the 500 capacity.
        InGameManager game = StartReturningPlayer(u => { u.currentFloor = 3; u.remainFloorDur = 1000; u.unitIndexInSlots[0] = 0; u.stoneCounts[2] = 600; });
        Assert.Equal(500UL, game.maxStorageCount);
        Device.Step(1.2f);
        // The total is clamped to capacity, and the fuller storage shows as 100%.
        Assert.Equal(500UL, game.totalStoneCount);
        Assert.Equal("100", game.currentFrontStoragePerLabel.text);
        // A full storage offers the sell menu once.
        Assert.Equal(1, DialogCount());
        Device.Tap("DialogController(Clone)/ButtonGrid/CancelButton");
        Device.Step(3f);
        Assert.Equal(0, DialogCount());
        // With storage full, no new stone 0 is mined, and the clamp leaves the stored counts
        // untouched.
        Assert.Equal(0UL, Common.mainUserInfo.stoneCounts[0]);
        Assert.Equal(600UL, Common.mainUserInfo.stoneCounts[2]);

        // The offer is made again only after a tick with free space.
        Common.mainUserInfo.stoneCounts[2] = 100; // as a sale leaves it
        // Recomputes the total after the direct edit, so the next tick sees free space.
        game.ForceTotalStoneUpdate();
        // A tick with free space: mining resumes and no offer is made.
        Device.Step(2.1f);
        Assert.Equal(0, DialogCount());
        Assert.True(Common.mainUserInfo.stoneCounts[0] > 0);
        Common.mainUserInfo.stoneCounts[2] = 600;
        // Full again after a tick with free space, so the offer returns.
        Device.Step(2.1f);
        Assert.Equal(1, DialogCount());
        // Confirming opens the sell menu.
        Device.Tap("DialogController(Clone)/ButtonGrid/ConfirmButton");
        Assert.True(game.sellStoneMenu.activeInHierarchy);
    }

    [Fact]
    public void J28_Restart()
    {
        InGameManager game = StartReturningPlayer(u => { u.currentFloor = 4; u.coin = 1234; u.unitIndexInSlots[0] = 0; });
        Device.Step(2.1f);
        // Keeps the old player object to prove a new one is loaded after the restart.
        UserInfo before = Common.mainUserInfo;
        ulong stone0 = before.stoneCounts[0];
        Assert.True(stone0 > 0);
        Assert.Equal(0.3f, game.totalMiningCountPerSec[0], 4);
        Device.Tap("TopLeftAnchor/SettingButton");
        Device.Tap("Setting/LanguageButton");
        // Progress made in play, not saved yet.
        before.currentFloor = 3;
        before.remainFloorDur = 30.5;
        before.SetUnitLevel(0, 3);
        before.SetDrillLevel(DrillPartsType.Screw, 0, 2);
        // Picking a language sets Common.isGameRestart and rebuilds the game.
        Device.Tap("LanguageSelect/Korean");
        Assert.True(Common.isGameRestart);
        // Waits for a new manager instance, not the old one, to reach Play.
        Assert.True(Device.StepUntil(() => InGameManager._instance != null && InGameManager._instance != game
            && InGameManager._instance.sceneState == SceneState.Play, 30f));

        game = InGameManager._instance;
        UserInfo after = Common.mainUserInfo;
        Assert.NotSame(before, after);
        Assert.Equal(LanguageType.Korean, GameManager.Instance.defalutLanguage);
        Assert.Equal(3, after.currentFloor);
        Assert.Equal(30.5, after.remainFloorDur, 3);
        // Floor 3 uses the custom durability of 50.
        Assert.Equal(50UL, game.customMaxCurrentFloorDur);
        Assert.Equal(1234UL, after.coin);
        // 1234 coins display as 1.23K.
        Assert.Equal("1.23K", game.coinLabel.text);
        Assert.Equal(stone0, after.stoneCounts[0]);
        Assert.Equal(0, after.unitIndexInSlots[0]);
        // Tables rebuilt from the files, then raised once to the saved levels: 0.3 * 1.1^2, 10 * 1.1.
        Assert.Equal(0.363f, game.totalMiningCountPerSec[0], 3);
        Assert.Equal(11f * 1.1f, game.totalDrillPower, 3);
        // The quality setting still scales the first launch's screen size.
        Assert.Equal(720, Screen.width);
        Assert.Equal(1280, Screen.height);
    }
    [Fact]
    public void Restart_KeepsTheRunningMarketEvent()
    {
        // The running event is saved before the start, so it comes from the loaded data.
        SaveReturningPlayer(u => { u.currentFloor = 6; u.eventType = 5; u.remainEventTime = 60f; });
        Device.Start();
        Assert.True(Device.StepUntil(() => InGameManager._instance != null, 20f));
        // A new event would be forced the moment the manager saw no event running.
        InGameManager._instance.eventManager.eventRunRemainTime = float.MinValue;
        Assert.True(Device.StepUntil(() => InGameManager._instance.sceneState == SceneState.Play, 30f));
        // Event 5 is still running, with the same database entry.
        Assert.Equal(5, Common.mainUserInfo.eventType);
        Assert.Same(GameDataBase.GetInstance().eventDatabase[5], InGameManager._instance.eventManager.currentEventData);
    }
}
