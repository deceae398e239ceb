// J20 tutorial, J21 camera and floor window, J22 back key and dialogs, J23 sound.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialCameraDialogSoundTests : GameTest
{
    static InGameManager Gm { get { return InGameManager._instance; } }
    static float CameraY { get { return Gm.mainCameraObj.transform.position.y; } }
    static DialogController Dialog() { return UnityEngine.Object.FindObjectOfType<DialogController>(); }

    // Floors given to the ten ground objects, and the ones on screen (dug floors only).
    static int[] Window() { return Gm.floorGroundConts.Select(c => c.floorIndex).OrderBy(f => f).ToArray(); }
    static int[] Shown() { return Gm.floorGroundConts.Where(c => c.gameObject.activeSelf).Select(c => c.floorIndex).OrderBy(f => f).ToArray(); }
    static int[] Floors(int from, int to) { return Enumerable.Range(from, to - from + 1).ToArray(); }

    /// <summary>Plays like the host does (acting on the tutorial's prompt every 10 frames) until done holds.</summary>
    static bool PlayTutorialUntil(Func<bool> done, float maxSeconds)
    {
        for (int frame = 0; frame < maxSeconds * Device.FramesPerSecond; frame++)
        {
            if (done()) return true;
            if (frame % 10 != 0 || !Device.AdvanceTutorial()) Device.Frame();
        }
        return done();
    }

    static void AssertTutorialReward()
    {
        ulong coin = Common.mainUserInfo.coin, dia = Common.mainUserInfo.dia;
        Assert.True(Gm.tutorialController.gameObject.activeSelf);
        Device.Step(1.5f);
        Assert.Equal(dia + 30, Common.mainUserInfo.dia);
        Assert.Equal(coin + 1000, Common.mainUserInfo.coin);
        Assert.False(GameManager.Instance.isTutorial);
        Assert.False(Gm.tutorialController.gameObject.activeSelf);
        Device.Step(2f);
        Assert.Equal(dia + 30, Common.mainUserInfo.dia);
    }

    [Fact]
    public void J20_Tutorial()
    {
        InGameManager gm = StartToPlay();
        TutorialController tutorial = gm.tutorialController;
        Assert.True(GameManager.Instance.isTutorial);
        Assert.Equal(StringDatabase.GetString("TUTORIAL_0_0"), tutorial.tutorialTextPopupLabel.text);
        double durability = Common.mainUserInfo.remainFloorDur;
        Device.Step(1f);
        Assert.Equal(durability, Common.mainUserInfo.remainFloorDur);

        // Dialogs are held back: the back key's quit question does not come.
        Device.Key(KeyCode.Escape);
        Assert.Null(Dialog());

        // The upgrade step highlights the Screw tab's first row, the one it upgrades.
        Assert.True(PlayTutorialUntil(() => tutorial.tutoralButton.transform.Find("OnUpgradeButton") != null, 30f));
        Assert.Equal(Text("UpLayer/ScrollView/0/OnUpgradeButton/CostLabel"),
            tutorial.tutoralButton.transform.Find("OnUpgradeButton/CostLabel").GetComponent<UILabel>().text);

        // The drill run digs the first floor; the miner demo credits 20 coal; the storage steps sell it.
        Assert.True(PlayTutorialUntil(() => tutorial.show_unit_BG.activeSelf, 60f));
        Assert.Equal(1, Common.mainUserInfo.currentFloor);
        Assert.Equal(2, Common.mainUserInfo.drillLevels[(int)DrillPartsType.Screw][0]);
        Assert.Equal(0, Common.mainUserInfo.unitIndexInSlots[0]);
        Assert.Equal(2, Common.mainUserInfo.GetUnitLevel(0));
        Assert.True(PlayTutorialUntil(() => tutorial.tutorialTextPopup.activeSelf, 10f));
        Assert.True(Common.mainUserInfo.stoneCounts[0] >= 20);
        Assert.True(PlayTutorialUntil(() => Common.mainUserInfo.tutorialClearIndex == 3, 30f));
        Assert.Equal(0UL, Common.mainUserInfo.stoneCounts[0]);
        Assert.Null(Dialog());

        Assert.True(PlayTutorialUntil(() => Common.mainUserInfo.tutorialClearIndex == 5, 30f));
        AssertTutorialReward();

        // Past the tutorial, dialogs come again.
        Device.Key(KeyCode.Escape);
        Assert.NotNull(Dialog());
    }

    [Theory]
    [InlineData(1, "UnitIcon")]
    [InlineData(2, "StorageButton")]
    [InlineData(3, null)]
    public void Tutorial_ResumesAtSavedStage(int stage, string highlight)
    {
        InGameManager gm = StartReturningPlayer(u =>
        {
            u.tutorialClearIndex = stage;
            u.unitIndexInSlots[0] = 0;
            u.stoneCounts[0] = 20;
        });
        TutorialController tutorial = gm.tutorialController;
        Assert.True(GameManager.Instance.isTutorial);
        Assert.Equal(StringDatabase.GetString("TUTORIAL_" + stage + "_0"),
            highlight == null ? tutorial.tutorialTextPopupLabel.text : tutorial.tutorialButtonPopupLabel.text);
        Transform highlights = tutorial.tutoralButton.transform;
        if (highlight == null)
            Assert.Equal(0, highlights.childCount);
        else
            Assert.True(highlights.Find(highlight).gameObject.activeSelf);
        Assert.Equal(stage != 3, tutorial.bg.activeSelf);

        // The miner stage needs a dug floor and an empty first slot to repeat its steps.
        Device.Step(1f);
        Assert.Equal(stage == 1 ? 1 : 0, Common.mainUserInfo.currentFloor);
        Assert.Equal(stage == 1 ? -1 : 0, Common.mainUserInfo.unitIndexInSlots[0]);

        Device.Key(KeyCode.Escape);
        Assert.Null(Dialog());
        Assert.True(PlayTutorialUntil(() => Common.mainUserInfo.tutorialClearIndex == 5, 40f));
        AssertTutorialReward();
    }

    [Fact]
    public void J21_CameraAndFloorWindow()
    {
        InGameManager gm = StartReturningPlayer(u => u.currentFloor = 40);
        float bottom = 40 * -InGameManager.FloorHeight - 10.8f;
        Device.Frame();
        Assert.Equal(2.5f, CameraY);
        Assert.Equal(Floors(0, 9), Shown());
        Assert.False(gm.topFloorMoveButton.activeSelf);
        Assert.True(gm.bottomFloorMoveButton.activeSelf);

        // Bottom button: the camera jumps to the last floor and follows it.
        Device.Tap("BottomAnchor/DownArrowButton");
        Device.Frame();
        Assert.Equal(bottom, CameraY, 3);
        Assert.True(gm.isFollowLastFloor);
        Assert.Equal(Floors(37, 46), Window());
        Assert.Equal(Floors(37, 39), Shown());
        Assert.True(gm.topFloorMoveButton.activeSelf);
        Assert.False(gm.bottomFloorMoveButton.activeSelf);

        // A new floor: the camera glides down with it and the floor comes into the window.
        Common.mainUserInfo.remainFloorDur = 0;
        Device.Step(1f);
        Assert.Equal(41, Common.mainUserInfo.currentFloor);
        Assert.Equal(bottom - InGameManager.FloorHeight, CameraY, 3);
        Assert.Contains(40, Shown());

        // Scrolling up leaves follow mode and the camera stays.
        Device.Scroll(30f);
        Device.Step(1f);
        Assert.False(gm.isFollowLastFloor);
        Assert.Equal(bottom - InGameManager.FloorHeight + 30f, CameraY, 3);
        Assert.Equal(Floors(33, 40), Shown());
        Assert.True(gm.bottomFloorMoveButton.activeSelf);

        // Top button: back to the surface, window on floors 0-9; no glide follows.
        Device.Tap("FloorMoveButtons/UpArrowButton");
        Device.Step(1f);
        Assert.Equal(2.5f, CameraY);
        Assert.Equal(Floors(0, 9), Window());
        Assert.False(gm.topFloorMoveButton.activeSelf);
    }

    [Theory]
    [InlineData(6, 7, 3, 12)]     // down one floor: the top object moves to the bottom
    [InlineData(14, 13, 9, 18)]   // up one floor: the bottom object moves to the top
    [InlineData(0, 4, 0, 9)]      // pinned to floors 0-9 near the top
    [InlineData(9, 1, 0, 9)]      // and again when coming back up
    public void FloorWindow_FollowsTheCameraFloor(int fromFloor, int toFloor, int first, int last)
    {
        StartReturningPlayer(u => u.currentFloor = 40);
        DragToFloor(4);
        DragToFloor(fromFloor);
        DragToFloor(toFloor);
        Assert.Equal(toFloor, (int)(-CameraY / InGameManager.FloorHeight));
        Assert.Equal(Floors(first, last), Window());
        Assert.Equal(Floors(first, last), Shown());
    }

    [Fact]
    public void FloorWindow_AtTheSurfaceShowsTheDugFloorsOnly()
    {
        StartReturningPlayer(u => u.currentFloor = 6);
        Device.Step(1f);
        Device.Tap("BottomAnchor/DownArrowButton");
        Device.Step(1f);
        DragToFloor(0);
        Device.Scroll(3f);
        Device.Frame();
        Assert.True(CameraY >= 0f);
        Assert.Equal(Floors(0, 5), Shown());
    }

    /// <summary>Drags the camera to a floor (the drag crosses the floors one a frame).</summary>
    static void DragToFloor(int floor)
    {
        float target = -(floor * InGameManager.FloorHeight + 1f);
        while (CameraY != target)
            Device.Scroll(target - CameraY);
    }

    [Fact]
    public void J22_BackKeyAndDialogs()
    {
        InGameManager gm = StartReturningPlayer();
        Device.Tap("Buttons/UnitIcon");
        Device.Tap("UnitMenu/Layer/UnitSlotList/BaseScrollView/0");
        Device.Tap("TopLeftAnchor/SettingButton");
        Device.Tap("Setting/LanguageButton");
        int confirmed = 0;
        DialogController.CreateDialog(DialogController.DialogType.MB_OK, "t", "c", () => confirmed++);
        Device.Frame();
        UnitUpgradeMenuController unitMenu = gm.unitMenu.GetComponent<UnitUpgradeMenuController>();

        // Each press closes the topmost layer only.
        Func<bool>[] layers =
        {
            () => Dialog() != null,
            () => gm.settingContainer.languageTypeSelect.activeInHierarchy,
            () => gm.settingContainer.gameObject.activeInHierarchy,
            () => unitMenu.unitInfoDialog.activeInHierarchy,
            () => gm.unitMenu.activeInHierarchy,
        };
        for (int i = 0; i < layers.Length; i++)
        {
            Assert.All(layers.Skip(i), open => Assert.True(open()));
            Device.Key(KeyCode.Escape);
            Assert.False(layers[i]());
        }
        Assert.Equal(1, confirmed);

        // Nothing open: the quit question (with the more-games button); back again cancels it.
        Device.Key(KeyCode.Escape);
        DialogController quit = Dialog();
        Assert.Equal(StringDatabase.GetString("UI_ApplicationQuitTitle"), quit.title.text);
        Assert.True(quit.cancelButton.activeSelf);
        Assert.True(quit.moreGameButton.activeSelf);
        Device.Key(KeyCode.Escape);
        Device.Frame();
        Assert.Null(Dialog());
        Assert.False(Application.quitRequested);
    }

    [Theory]
    [InlineData(DialogController.DialogType.MB_OK, "ConfirmButton", true, 1, 0)]
    [InlineData(DialogController.DialogType.MB_OK, "back", true, 1, 0)]
    [InlineData(DialogController.DialogType.MB_OK, "back", false, 0, 1)]
    [InlineData(DialogController.DialogType.MB_OKCANCEL, "ConfirmButton", true, 1, 0)]
    [InlineData(DialogController.DialogType.MB_OKCANCEL, "CancelButton", true, 0, 1)]
    [InlineData(DialogController.DialogType.MB_OKCANCEL, "back", true, 0, 1)]
    [InlineData(DialogController.DialogType.Size, "back", true, 0, 1)]
    public void Dialog_RunsOneCallbackAndCloses(DialogController.DialogType type, string press, bool withConfirm, int confirms, int cancels)
    {
        StartReturningPlayer();
        int confirmed = 0, cancelled = 0;
        DialogController.CreateDialog(type, "Title", "Text", withConfirm ? () => confirmed++ : (Action)null, () => cancelled++, "Yes");
        Device.Frame();
        DialogController dialog = Dialog();
        Assert.Equal("Text", dialog.context.text);
        Assert.Equal("Yes", dialog.confirmButton.GetComponentInChildren<UILabel>().text);
        Assert.Equal(type == DialogController.DialogType.MB_OKCANCEL, dialog.cancelButton.activeSelf);
        Assert.False(dialog.moreGameButton.activeSelf);

        if (press == "back")
            Device.Key(KeyCode.Escape);
        else
            Device.Tap(dialog.transform.Find("ButtonGrid/" + press).gameObject);
        Device.Step(0.5f);
        Assert.Null(Dialog());
        Assert.Equal(confirms, confirmed);
        Assert.Equal(cancels, cancelled);
    }

    static AudioSource[] Sources() { return SoundManager.Instance.GetComponents<AudioSource>(); }
    static AudioSource Music() { return Sources()[0]; }
    static int[] PlayingChannels() { return Enumerable.Range(0, 16).Where(i => Sources()[i + 1].isPlaying).ToArray(); }

    [Fact]
    public void J23_Sound()
    {
        StartReturningPlayer();
        Assert.Equal("LOBBY", Music().clip.name);
        Assert.True(Music().isPlaying);
        Assert.Equal(0.5f, Music().volume);

        // Opening a menu plays its effects on effect channels.
        Device.Step(1.5f);
        Assert.Empty(PlayingChannels());
        Device.Tap("Buttons/DrillButton");
        Assert.NotEmpty(PlayingChannels());

        // Switched off in the settings: music stops and no effect plays.
        Device.Step(1.5f);
        Device.Tap("TopLeftAnchor/SettingButton");
        Device.Tap("Setting/BGMButton");
        Device.Tap("Setting/SFXButton");
        Device.Step(1.5f);
        Assert.False(Music().isPlaying);
        Device.Key(KeyCode.Escape);
        Device.Key(KeyCode.Escape);
        Device.Tap("Buttons/UnitIcon");
        Assert.Empty(PlayingChannels());
        Assert.False(Music().isPlaying);
    }

    [Fact]
    public void Sound_MusicFadesBetweenTracksAndEffectsTakeChannelsInTurn()
    {
        StartReturningPlayer();
        SoundManager sound = SoundManager.Instance;

        // The same track again changes nothing; another one fades out over a second, then in.
        sound.PlayBGM(BGMSound.LOBBY);
        Assert.False(sound.isFadeOut);
        sound.PlayBGM(BGMSound.INGAME);
        Device.Step(0.1f);
        Assert.Equal("LOBBY", Music().clip.name);
        Assert.InRange(Music().volume, 0.05f, 0.49f);
        Assert.True(Device.StepUntil(() => Music().clip.name == "INGAME", 1f));
        Assert.True(Music().isPlaying);
        Assert.True(Music().volume < 0.1f);
        Device.Step(0.5f);
        Assert.InRange(Music().volume, 0.1f, 0.45f);
        Device.Step(1f);
        Assert.Equal(0.5f, Music().volume);
        Assert.False(sound.isFadeIn);

        // Effects go to the next channel each time and wrap after 16.
        Device.Step(1.5f);
        Assert.Empty(PlayingChannels());
        sound.PlaySFX("sys_button");
        int first = PlayingChannels().Single();
        for (int i = 1; i < 16; i++)
            sound.PlaySFX("sys_button");
        Assert.Equal(16, PlayingChannels().Length);
        sound.PlaySFX("std_open_dialog", 0.5f);
        Assert.Equal("std_open_dialog", Sources()[first + 1].clip.name);

        // A minimum gap between plays of one name; an unknown name plays nothing.
        Device.Step(2f);
        sound.PlaySFX("sys_button", 0f, false, 1f);
        sound.PlaySFX("sys_button", 0f, false, 1f);
        sound.PlaySFX("no_such_sound");
        Assert.Single(PlayingChannels());

        // A one-shot is found and stopped by its name.
        Assert.True(sound.IsPlayingSFX("sys_button"));
        sound.StopSFX("sys_button");
        Assert.Empty(PlayingChannels());

        // A master fade-out leaves the next fade-in to start from silence.
        sound.StartCoroutine(sound.FadeOutMasterVolume(0.5f));
        Device.Step(1f);
        Assert.Equal(0f, Music().volume);
        sound.StartCoroutine(sound.FadeInMasterVolume(1f));
        Device.Step(0.1f);
        Assert.InRange(Music().volume, 0f, 0.1f);
    }
}
