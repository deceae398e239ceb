// J24 info panel, J25 scene components, J26 resource loading, J27 debug buttons.
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Assets.Scripts.Util;
using UnityStandardAssets.ImageEffects;
using Kirnu;
using Xunit;
using static GameEventType;

public class InfoComponentsResourceDebugTests : GameTest
{
    static string Clip(UnitController unit) => unit.unitAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.name;
    static UnitController[] Miners(InGameManager game) => game.floorGroundConts.SelectMany(g => g.GetComponentsInChildren<UnitController>()).ToArray();
    static string[] Names(Transform t) => Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).name).ToArray();

    static float Facing(Transform camera, Transform target)
    {
        Vector3 f = camera.forward, d = (target.position - camera.position).normalized;
        return f.x * d.x + f.y * d.y + f.z * d.z;
    }

    static string Time(double seconds) => string.Format("0d 00h {0:00}m {1:00}s", (int)seconds / 60, (int)seconds % 60);

    [Fact]
    public void J24_InfoPanel()
    {
        // Floor 4: below the market events' floor, so no event changes the numbers.
        InGameManager game = StartReturningPlayer(u => { u.currentFloor = 4; u.unitIndexInSlots[0] = 0; u.stoneCounts[0] = 250; });
        Device.Tap("TopRightAnchor/InfoButton");

        Assert.Equal(Text("Distance/Front") + Text("Distance/Rear") + " KM", Text("TotalInfoMenu/Floor"));
        Assert.Equal("[ffffff]11[-] [00ff00](10%)[-]", Text("TotalInfoMenu/DrillPower"));
        Assert.Equal("500", Text("TotalInfoMenu/Storage"));
        Assert.Equal("250 (50%)", Text("TotalInfoMenu/CurrentStorage"));
        Assert.Equal(Time(Common.mainUserInfo.remainFloorDur / 11), Text("TotalInfoMenu/RemainTime"));
        // Per second at this floor: miner 0 mines 0.3 and 0.1 per floor.
        Assert.Equal("1.2", Text("TotalInfoMenu/AbilityGroup/0/Value"));
        Assert.Equal("0.4", Text("TotalInfoMenu/AbilityGroup/1/Value"));

        // Refreshed once a second.
        string storage = Text("TotalInfoMenu/CurrentStorage");
        Device.Step(0.5f);
        Assert.Equal(storage, Text("TotalInfoMenu/CurrentStorage"));
        Device.Step(0.5f);
        Assert.NotEqual(storage, Text("TotalInfoMenu/CurrentStorage"));
        Assert.Equal("0d 00h 00m 01s", Text("TotalInfoMenu/MiningTime"));
        Assert.Equal(Time((500 - game.totalStoneCount) / game.oneTimeMiningCount), Text("TotalInfoMenu/MaxRemainTime"));

        Device.Tap("TotalInfoMenu/CloseButton");
        Assert.False(game.totalInfoMenu.activeInHierarchy);
    }

    // Zero drill power (mining stop): no time to finish the floor; the time to fill the storage
    // is endless with empty storage (no miners) and MAX with full storage.
    [Theory]
    [InlineData(0UL, "STOP")]
    [InlineData(500UL, "[ff0000]MAX[-]")]
    public void InfoPanel_TimesForZeroDrillPower(ulong stones, string fillTime)
    {
        StartReturningPlayer(u => u.stoneCounts[0] = stones);
        Device.Tap("DebugPanel/Events/OnStopMinning");
        Device.Tap("TopRightAnchor/InfoButton");

        Assert.Equal("[ff0000]0[-] [ff0000](-100%)[-]", Text("TotalInfoMenu/DrillPower"));
        Assert.Equal("STOP", Text("TotalInfoMenu/RemainTime"));
        Assert.Equal(fillTime, Text("TotalInfoMenu/MaxRemainTime"));
    }

    [Fact]
    public void J25_SceneComponents()
    {
        // A returning player (as StartReturningPlayer), stopped at the intro.
        PlayerLoop.ResetWorld();
        GameDataBase.GetInstance().Initialize();
        UserInfo user = new UserInfo { tutorialClearIndex = 5, currentFloor = 12 };
        user.unitIndexInSlots[0] = 0;
        user.SaveData();
        Device.Start();
        Assert.True(Device.StepUntil(() => InGameManager._instance != null && InGameManager._instance.sceneState == SceneState.Intro, 20f));
        InGameManager game = InGameManager._instance;

        // The blurred intro camera turns to its target each physics step.
        Transform camera = game.introCameraObj.transform;
        Transform target = camera.GetComponent<FollowCamera>().target;
        Device.Frame();
        Assert.True(Facing(camera, target) > 0.9999f);
        target.position += new Vector3(3f, 0f, 0f);
        Device.Frame();
        Assert.True(Facing(camera, target) > 0.9999f);

        Assert.True(Device.StepUntil(() => game.sceneState == SceneState.Play, 20f));
        Device.Tap("TopLeftAnchor/MoreGameButton");
        Device.Step(0.2f);
        string[] kinds = { "LastFloorController", "ModelNumberController", "UnitController", "StoneListItemController",
            "AudoDelayDeactive", "LoadingTopPanel", "HUDFPS", "FollowCamera", "FollowViewPosAtUI", "LocalPositionFrontMove",
            "HitMaterialEffect", "AnimatedTextureUVs", "RenderFrontThanNGUI", "UIScaleOnCenter" };
        foreach (string kind in kinds)
            Assert.True(Device.AllObjects().Any(go => go.GetComponents<MonoBehaviour>().Any(c => c.GetType().Name == kind)), kind);
    }

    // The last floor's UI marker and the storage title stay over their world objects; the floor
    // number is laid out in digit models that move to the front; the lava texture runs its tiles.
    [Fact]
    public void Components_FollowCameraAndLastFloor()
    {
        InGameManager game = StartReturningPlayer(u => { u.currentFloor = 12; u.floorEventType = 2; u.remainFloorEventTime = 100f; });
        Camera mainCamera = game.mainCameraObj.GetComponent<Camera>();
        LastFloorController lastFloor = game.lastFloorObject.GetComponent<LastFloorController>();
        Device.Scroll(-5.5f);
        Assert.Equal(FMUtil.GetUIHudPosition(lastFloor.transform, mainCamera, game.uiCamera, new Vector3(0f, 0.9f, 0f)), lastFloor.eventGroundUI.transform.position);
        Assert.Equal(FMUtil.GetUIHudPosition(game.buildMapTitle.targetObject.transform, mainCamera, game.uiCamera, Vector3.zero), game.buildMapTitle.transform.position);

        // Floor 13 is dug next: "13" then the km mark after it; a new floor gives "14".
        Transform number = game.lastFloorObject.transform.Find("Marker/ModelNumber");
        Assert.Equal(new[] { "Km", "SM_UI_Number_01(Clone)", "SM_UI_Number_03(Clone)" }, Names(number));
        Assert.Equal(-1.02f, number.Find("Km").localPosition.x, 2);
        Common.mainUserInfo.remainFloorDur = 0.5;
        Device.Step(2f / Device.FramesPerSecond);
        Assert.Equal(new[] { "Km", "SM_UI_Number_01(Clone)", "SM_UI_Number_04(Clone)" }, Names(number));
        Transform digit = number.Find("SM_UI_Number_04(Clone)");
        float start = digit.position.z;
        Device.Step(0.6f);
        float front = digit.position.z;
        Device.Step(0.4f);
        Assert.True(front < start);
        Assert.Equal(front, digit.position.z);

        // Lava floor event: the offset moves on over the 4 x 4 tile sheet.
        GameObject lava = Device.FindByPath("World/LastFloor/Models/Lava");
        Assert.True(lava.activeInHierarchy);
        Material material = lava.GetComponent<MeshRenderer>().material;
        Assert.Equal(new Vector2(0.25f, 0.25f), material.GetTextureScale("_MainTex"));
        Vector2 tile = material.GetTextureOffset("_MainTex");
        Device.Step(0.1f);
        Vector2 next = material.GetTextureOffset("_MainTex");
        Assert.NotEqual(tile, next);
    }

    // Miners idle, wait when the storage is full (from their next reset), and now and then show a
    // balloon of a stone they mine, drawn in front of NGUI, that hides itself.
    [Fact]
    public void Components_MinersIdleWaitWhenFullAndBalloons()
    {
        InGameManager game = StartReturningPlayer(u => { u.currentFloor = 12; u.unitIndexInSlots[0] = 0; u.stoneCounts[0] = 490; });
        UnitController[] miners = Miners(game);
        Assert.NotEmpty(miners);
        Assert.All(miners, m => Assert.StartsWith("Idle_", Clip(m)));

        Assert.True(Device.StepUntil(() => miners.Any(m => m.popupEffectCircle.activeSelf), 2f));
        GameObject balloon = miners.First(m => m.popupEffectCircle.activeSelf).popupEffectCircle;
        Device.Frame();
        Renderer stoneImage = balloon.transform.Find("StoneImage").GetComponent<MeshRenderer>();
        Assert.Contains(stoneImage.materials[0].mainTexture.name, new[] { "Stone_0", "Stone_1" }); // one of the miner's two stones
        Assert.Equal(3100, balloon.GetComponent<MeshRenderer>().material.renderQueue);
        Assert.Equal(3100, stoneImage.material.renderQueue);
        Assert.True(Device.StepUntil(() => !balloon.activeSelf, 2.1f));

        Assert.True(Device.StepUntil(game.IsFullStorage, 4f));
        Device.Scroll(-11f);
        Device.Step(2.5f);
        Assert.All(Miners(game), m => Assert.True(Clip(m) == "Wait" && !m.popupEffectCircle.activeSelf));
    }

    // A stone row counts up to its new count over a second, the FPS counter reads the frame rate,
    // the loading overlay hides itself after its wait, the more-games list enlarges the centre item.
    [Fact]
    public void Components_UiCountersAndPanels()
    {
        InGameManager game = StartReturningPlayer(u => { u.currentFloor = 12; u.unitIndexInSlots[0] = 0; u.stoneCounts[0] = 100; });
        ulong before = Common.mainUserInfo.stoneCounts[0];
        Assert.True(Device.StepUntil(() => Common.mainUserInfo.stoneCounts[0] != before, 1.1f));
        ulong after = Common.mainUserInfo.stoneCounts[0];
        Device.Step(0.5f);
        Assert.InRange(ulong.Parse(game.totalStoneCounts[0].countLabel.text), before + 1, after - 1);

        Assert.Equal("30.0", Device.FindByPath("UI Root").GetComponent<HUDFPS>().sFPS);

        int closed = 0;
        game.loadingUI.SetActive(true);
        game.loadingUI.GetComponent<LoadingTopPanel>().closeCallback = () => closed++;
        Device.Step(Common.LoadingWaitingTime - 0.5f);
        Assert.True(game.loadingUI.activeSelf);
        Device.Step(1f);
        Assert.False(game.loadingUI.activeSelf);
        Assert.Equal(1, closed);

        Device.Tap("TopLeftAnchor/MoreGameButton");
        Device.Step(0.2f);
        Transform grid = Device.FindByPath("MoreGameContainer(Clone)/ScrollView/Grid").transform;
        Assert.Equal(new Vector3(1.2f, 1.2f, 1f), grid.GetChild(0).localScale);
        grid.parent.localPosition = new Vector3(-150f, 0f, 0f);
        Device.Frame();
        Assert.Equal(new Vector3(1.1f, 1.1f, 1f), grid.GetChild(0).localScale);
        Assert.Equal(new Vector3(1.1f, 1.1f, 1f), grid.GetChild(1).localScale);
        Assert.Equal(0.5f, grid.GetChild(1).GetComponentInChildren<UITexture>().color.r, 3);

        // A tweener last played in reverse is played again from its start.
        TweenScale tween = new GameObject("Tween").AddComponent<TweenScale>();
        tween.to = new Vector3(2f, 2f, 2f);
        tween.PlayReverse();
        Device.Frame();
        UIHelper.IsPlayingTweener(tween.gameObject);
        Device.Step(0.5f);
        Assert.InRange(tween.transform.localScale.x, 1.3f, 1.7f);
    }

    // A hit by a moving body (as physics would report it) flashes the stone mound red three times.
    [Fact]
    public void Components_MoundHitFlash()
    {
        Common.isStartTutorialCreateStoneMount = true;
        InGameManager game = StartReturningPlayer(u => u.currentFloor = 5);
        Device.Step(0.5f);
        GameObject mound = game.floorGroundConts.Select(g => g.stoneMount.gameObject).First(m => m.activeInHierarchy);
        Material material = mound.GetComponent<MeshRenderer>().material;
        GameObject body = new GameObject("Body");
        body.layer = 19;
        body.AddComponent<Rigidbody>().velocity = new Vector3(0f, -2f, 0f);
        Collision collision = new Collision();
        typeof(Collision).GetProperty("gameObject").SetValue(collision, body);
        mound.SendMessage("OnCollisionEnter", collision);

        int flashes = 0;
        bool red = false;
        for (int i = 0; i < 8 * Device.FramesPerSecond; i++)
        {
            Device.Frame();
            bool isRed = material.GetColor("_Color").g < 0.5f;
            if (isRed && !red) flashes++;
            red = isRed;
        }
        Assert.Equal(3, flashes);
        Assert.True(material.GetColor("_Color") == Color.white);
    }

    [Fact]
    public void J26_ResourceLoading()
    {
        StartReturningPlayer();
        Device.Tap("TopRightAnchor/InfoButton");
        // The panel's rows came from Resources through the pool (by path).
        UnityEngine.Object row = ObjectPoolManager.GetResource("Prefabs/UI", "InfoStoneCount");
        Assert.Same(Resources.Load("Prefabs/UI/InfoStoneCount"), row);
        Assert.Same(row, Common.ResourceLoad("Prefabs/UI/InfoStoneCount", FileType.prefab, true));

        // Not in Resources: a patch file under the persistent data path, pooled too; else nothing.
        byte[] bytes = Encoding.UTF8.GetBytes("patched stone table");
        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Patch"));
        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "Patch", "Extra"), bytes);
        TextAsset patch = Common.ResourceLoad("Patch/Extra") as TextAsset;
        Assert.Equal(bytes, patch.bytes);
        Assert.Same(patch, Common.ResourceLoad("Patch/Extra", FileType.prefab, true));
        byte[] other = Encoding.UTF8.GetBytes("other folder's table");
        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Other"));
        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "Other", "Extra"), other);
        Assert.Equal(other, (Common.ResourceLoad("Other/Extra", FileType.prefab, true) as TextAsset).bytes);
        Assert.Null(Common.ResourceLoad("Patch/Missing", FileType.prefab, true));
    }

    // Patch files: plain outside the data folder; in the data folder encrypted with EncryptFile
    // (decrypted on load), or a plain bundle (starting "Unity") read as it is.
    [Theory]
    [InlineData("Bundles/Plain", false)]
    [InlineData("Data/Secret", true)]
    [InlineData("Data/PlainBundle", false)]
    public void PatchFile_ReadPlainOrAfterEncryptFile(string path, bool encrypt)
    {
        StartReturningPlayer();
        byte[] bytes = Encoding.UTF8.GetBytes("UnityFS patch of " + path);
        string file = Path.Combine(Application.persistentDataPath, path);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllBytes(encrypt ? file + ".plain" : file, bytes);
        if (encrypt)
        {
            ObjectPoolManager.InitializeCryptoProvider();
            ObjectPoolManager.EncryptFile(file + ".plain", file, ObjectPoolManager.cryptoProvider);
            Assert.NotEqual(bytes, File.ReadAllBytes(file));
        }

        Assert.Equal(bytes, (Common.ResourceLoad(path) as TextAsset).bytes);
    }

    [Fact]
    public void J27_DebugButtons()
    {
        InGameManager game = StartReturningPlayer(u => { u.currentFloor = 12; u.dailyMissionState = 2; });
        EventManager events = game.eventManager;

        Device.Tap("DebugPanel/AddStone/3");
        Assert.Equal(100000UL, Common.mainUserInfo.stoneCounts[3]);

        Assert.False(game.isBoostTime);
        Device.Tap("DebugPanel/DrillBooster");
        Assert.True(game.isBoostTime);
        Assert.True(game.drillController.boostEffect.activeSelf);

        // ChangeEvent ends the running event, and with none running draws one at once.
        if (events.currentEventData == null)
            Device.Tap("DebugPanel/ChangeEvent");
        Assert.NotNull(events.currentEventData);
        Device.Tap("DebugPanel/ChangeEvent");
        Assert.Null(events.currentEventData);
        Assert.False(events.uiEventGroup.activeSelf);
        Device.Tap("DebugPanel/ChangeEvent");
        Assert.NotNull(events.currentEventData);
        Assert.True(events.uiEventGroup.activeSelf);

        // Floor events in table order, round to the first after the last.
        Device.Tap("DebugPanel/Events/OnRunFloorEvent");
        Assert.Equal(0, Common.mainUserInfo.floorEventType);
        Assert.True(events.uiFloorGroup.activeSelf);
        Assert.True(Device.FindByPath("World/LastFloor/Models/Rock").activeSelf);
        for (int i = 0; i < 3; i++) Device.Tap("DebugPanel/Events/OnRunFloorEvent");
        Assert.True(Device.FindByPath("World/LastFloor/Models/Lava").activeSelf);
        Device.Tap("DebugPanel/Events/OnRunFloorEvent");
        Assert.Equal(0, Common.mainUserInfo.floorEventType);

        Device.Tap("DebugPanel/DrillObject/5");
        foreach (GameObject[] parts in new[] { game.drillController.baseParts, game.drillController.ampParts, game.drillController.screwParts })
            Assert.Equal(new[] { 5 }, Enumerable.Range(0, parts.Length).Where(i => parts[i].activeSelf));

        // The mission panel's debug button (hidden by the panel) renews the day's mission.
        Device.Tap("MissionButton");
        game.missionController.debugDailyMissionUpdateButton.GetComponent<UIButton>().OnClick();
        Assert.Equal(0, Common.mainUserInfo.dailyMissionState);
        Assert.True((DateTime.UtcNow - DateTime.FromBinary(Common.mainUserInfo.updateDailyMissionTime)).TotalMinutes < 1);

        // Image-effect toggles.
        GameObject camera = game.mainCameraObj;
        Device.Tap("DebugPanel/DepthEffect");
        Assert.False(camera.GetComponent<DepthOfField>().enabled);
        Device.Tap("DebugPanel/VineEffect");
        Assert.False(camera.GetComponent<ScreenTextureBlend>().enabled);
        Device.Tap("DebugPanel/ImageEffects");
        Assert.True(camera.GetComponent<DepthOfField>().enabled);
        Assert.False(camera.GetComponent<MarvelousBloom>().enabled);
    }

    // Each event trigger starts its event from the table: its banner and its full time.
    [Theory]
    [InlineData("OnIncStone", StoneCost_UP)]
    [InlineData("OnDecStone", StoneCost_DOWN)]
    [InlineData("OnIncGroupStone", StoneGroupCost_UP)]
    [InlineData("OnDecGroupStone", StoneGroupCost_DOWN)]
    [InlineData("OnIncDrillUpgrade", UpgradeDrillCost_UP)]
    [InlineData("OnDecDrillUpgrade", UpgradeDrillCost_DOWN)]
    [InlineData("OnIncUnitUpgrade", UpgradeUnitCost_UP)]
    [InlineData("OnDecUnitUpgrade", UpgradeUnitCost_DOWN)]
    [InlineData("OnDecMinning", Mining_DOWN)]
    [InlineData("OnIncMinning", Mining_UP)]
    [InlineData("OnStopMinning", Mining_STOP)]
    [InlineData("OnDecDigging", DiggingPower_DOWN)]
    [InlineData("OnIncDigging", DiggingPower_UP)]
    public void DebugEventTrigger_StartsItsEvent(string trigger, GameEventType type)
    {
        EventManager events = StartReturningPlayer().eventManager;
        Device.Tap("DebugPanel/Events/" + trigger);

        Assert.Equal(type, events.currentEventData.eventType);
        Assert.True(events.uiEventGroup.activeSelf);
        Assert.Equal(StringDatabase.GetString("UI_" + events.currentEventData.titleKey), Text("EventGroup/EventBanner/TitleLabel"));
        Assert.InRange(Common.mainUserInfo.remainEventTime, events.currentEventData.time - 0.1f, events.currentEventData.time);
    }
}
