// J10-J13: missions and the daily mission, market events, floor events, auto-opened chests.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Util;
using UnityEngine;
using Xunit;

public class MissionEventTests : GameTest
{
    static GameDataBase Db { get { return GameDataBase.GetInstance(); } }
    static UserInfo User { get { return Common.mainUserInfo; } }

    static void Today(UserInfo u, int dailyIndex)
    {
        u.updateDailyMissionTime = DateTime.UtcNow.ToBinary();
        u.dailyMissionIndex = dailyIndex;
    }

    /// <summary>A returning player (no digging through a floor unless the test says so), one second
    /// into Play so the missions are set up.</summary>
    static InGameManager Play(Action<UserInfo> setUp = null)
    {
        InGameManager gm = StartReturningPlayer(u =>
        {
            u.remainFloorDur = 1e12;
            if (setUp != null) setUp(u);
        });
        Device.Step(1f);
        return gm;
    }

    static MissionListItem Item(InGameManager gm, MissionType type)
    {
        return gm.missionController.GetComponentsInChildren<MissionListItem>().First(i => i.missionData.type == type);
    }

    static DailyMissionItem Daily(InGameManager gm)
    {
        return gm.missionController.GetComponentInChildren<DailyMissionItem>();
    }

    static string Badge(InGameManager gm)
    {
        return gm.missionCompleteAlarm_UI.activeSelf ? gm.missionCompleteAlarm_UI.GetComponent<UILabel>().text : "off";
    }

    static EventData Ev(GameEventType type, int data0 = 0, float value = 0.5f)
    {
        return new EventData { eventType = type, titleKey = "EventTitle_MiningUp", descKey = "EventDesc_MiningUp", data_0 = data0, value = value, time = 100f };
    }

    /// <summary>No market event now and none drawn for a long while (a returning player below may
    /// have drawn one during the intro).</summary>
    static void NoMarketEvent(EventManager em)
    {
        em.currentEventData = null;
        em.uiEventGroup.SetActive(false);
        em.eventRunRemainTime = 1e6f;
        Device.Frame();
        Device.Frame();
    }

    /// <summary>Ends any market event, lets a frame pass without one, then forces a draw (the debug
    /// button's float.MinValue) from the given table on the given floor.</summary>
    static EventData Draw(EventManager em, int floor, params EventData[] table)
    {
        Db.eventDatabase = table.ToList();
        User.currentFloor = floor;
        User.remainFloorDur = 1e12;
        NoMarketEvent(em);
        em.eventRunRemainTime = float.MinValue;
        Device.Frame();
        return em.currentEventData;
    }

    [Fact]
    public void J10_MissionsAndDailyMission()
    {
        InGameManager gm = Play(u =>
        {
            u.currentFloor = 9;
            Today(u, 2); // Distance: 1 floor from floor 9
            u.dailyMissionSuccessDefaultValue = 9;
            u.dailyMissionSuccessValue = 10;
        });
        Assert.Equal("off", Badge(gm));
        User.remainFloorDur = 1;
        Assert.True(Device.StepUntil(() => User.currentFloor == 10, 5f));
        Assert.Equal(1, User.missionData[(int)MissionType.Distance][0]);
        Assert.Equal(1, User.dailyMissionState);
        Assert.Equal("2", Badge(gm));

        Device.Tap("Buttons/MissionButton");
        Assert.True(gm.missionController.gameObject.activeInHierarchy);
        Assert.Equal(Db.missionDataSortbase.Count, gm.missionController.GetComponentsInChildren<MissionListItem>().Length);
        MissionListItem distance = Item(gm, MissionType.Distance);
        Assert.Equal("1", distance.missionLevel.text);
        Assert.Equal("100%", distance.gagePer.text);
        Assert.True(distance.rewardButton.isEnabled);
        Assert.False(Item(gm, MissionType.FindingBox).rewardButton.isEnabled);

        Assert.True(Device.Tap(distance.rewardButton.gameObject));
        Assert.Equal(5UL, User.dia);
        Assert.Equal(2, User.missionData[(int)MissionType.Distance][0]);
        Assert.Equal("2", distance.missionLevel.text);
        Assert.False(distance.rewardButton.isEnabled);
        Assert.Equal("1", Badge(gm));

        DailyMissionItem daily = Daily(gm);
        Assert.Equal("100%", daily.gagePer.text);
        Assert.True(Device.Tap(daily.rewardButton.gameObject));
        Assert.Equal(15UL, User.dia);
        Assert.Equal(2, User.dailyMissionState);
        Assert.True(daily.closeMission.activeSelf);
        Assert.Equal("off", Badge(gm));
        // Paid once: the button is off and the check leaves the state at 2.
        Assert.False(Device.Tap(daily.rewardButton.gameObject));
        MissionManager.Instance.CheckDailyData(DailyMissionType.Distance);
        Assert.Equal(2, User.dailyMissionState);
        Assert.Equal(15UL, User.dia);
        Assert.Equal("15", gm.diaLabel.text);
    }

    [Fact]
    public void Missions_GrowingCountersPassSeveralLevelsAtOnce_OthersOne()
    {
        Play(u => u.currentFloor = 60);
        User.missionTotalGetCoin = 150000;     // 1K, 10K, 100K
        User.missionMiningSales = 10000;       // 1K, 10K
        User.missionTotalMiningCount = 1500;   // 100, 1K
        User.missionFindBox = 12;              // 1, 5, 10
        User.missionUnitUpgrade = 60;          // 5, 20, 50
        var cases = new (MissionType type, int first, int second)[]
        {
            (MissionType.GoldSaving, 3, 3), (MissionType.MiningSales, 2, 2), (MissionType.TotalMiningCount, 2, 2),
            (MissionType.FindingBox, 1, 2), (MissionType.UnitUpgrade, 1, 2), (MissionType.Distance, 1, 2),
        };
        foreach (var c in cases)
        {
            MissionManager.Instance.CheckSingleMissionData(c.type);
            Assert.Equal(c.first, User.missionData[(int)c.type].Count(s => s == 1));
            MissionManager.Instance.CheckSingleMissionData(c.type);
            Assert.Equal(c.second, User.missionData[(int)c.type].Count(s => s == 1));
        }
    }

    [Fact]
    public void Missions_ClaimMovesOneToTwo_BadgeCountsOnes_LastLevelCloses()
    {
        InGameManager gm = Play(u =>
        {
            u.missionData[(int)MissionType.GoldSaving] = new[] { 1, 1, 0, 0, 0, 0, 0, 0, 0, 0 };
            u.missionData[(int)MissionType.FindingBox] = new[] { 2, 1, 0, 0, 0, 0, 0, 0, 0, 0 };
            u.missionData[(int)MissionType.MinerSlot] = new[] { 2, 2, 2, 2, 0, 0, 0, 0, 0, 0 };
            Today(u, 0);
            u.dailyMissionState = 1;
        });
        Assert.Equal("4", Badge(gm));
        Device.Tap("Buttons/MissionButton");

        MissionListItem gold = Item(gm, MissionType.GoldSaving);
        Assert.Equal("1", gold.missionLevel.text);
        Device.Tap(gold.rewardButton.gameObject);
        Assert.Equal(new[] { 2, 1, 0 }, User.missionData[(int)MissionType.GoldSaving].Take(3));
        Assert.Equal(5UL, User.dia);
        Assert.Equal("2", gold.missionLevel.text);
        Assert.True(gold.rewardButton.isEnabled);
        Assert.Equal("3", Badge(gm));

        Device.Tap(gold.rewardButton.gameObject);
        Assert.Equal(15UL, User.dia);
        Assert.Equal("3", gold.missionLevel.text);
        Assert.False(gold.rewardButton.isEnabled);
        Assert.Equal("2", Badge(gm));

        MissionListItem slot = Item(gm, MissionType.MinerSlot);
        Assert.True(slot.closeMission.activeSelf);
        Assert.Equal("4", slot.missionLevel.text);
        Assert.Equal("100%", slot.gagePer.text);
        Assert.False(slot.rewardButton.isEnabled);

        Device.Tap(Item(gm, MissionType.FindingBox).rewardButton.gameObject);
        Assert.Equal(2000UL + 100UL, User.coin);
        Device.Tap(Daily(gm).rewardButton.gameObject);
        Assert.Equal("off", Badge(gm));
    }

    [Fact]
    public void DailyMission_RenewsOnANewUtcDayOnly()
    {
        int today = DateTime.UtcNow.DayOfYear % 7;
        Play(u =>
        {
            u.updateDailyMissionTime = DateTime.UtcNow.AddDays(-1).ToBinary();
            u.dailyMissionIndex = (today + 1) % 7;
            u.dailyMissionState = 2;
        });
        Assert.Equal(today, User.dailyMissionIndex);
        Assert.Equal(0, User.dailyMissionState);
        Assert.Equal(DateTime.UtcNow.Day, DateTime.FromBinary(User.updateDailyMissionTime).Day);
        Assert.Same(Db.dailyMissionDatabase[today], MissionManager.Instance.dailyMissionData);

        User.dailyMissionState = 2;
        Assert.False(MissionManager.Instance.CheckDailyMissionUpdateTime());
        Assert.Equal(2, User.dailyMissionState);
    }

    [Fact]
    public void DailyMission_CountdownTypesCompleteAtZero_OthersAtTarget()
    {
        InGameManager gm = Play(u => { Today(u, 0); u.currentFloor = 5; u.totalPlayTime = 100; });
        foreach (DailyMissionType type in new[] { DailyMissionType.FindingBox, DailyMissionType.MiningCount, DailyMissionType.Sales, DailyMissionType.UnitUpgrade })
        {
            User.dailyMissionState = 0;
            User.dailyMissionSuccessValue = 1;
            MissionManager.Instance.CheckDailyData(type);
            Assert.Equal(0, User.dailyMissionState);
            User.dailyMissionSuccessValue = 0;
            MissionManager.Instance.CheckDailyData(type);
            Assert.Equal(1, User.dailyMissionState);
        }
        var targets = new (DailyMissionType type, Action<double> target)[]
        {
            (DailyMissionType.Distance, v => User.dailyMissionSuccessValue = User.currentFloor + v),
            (DailyMissionType.PlayTime, v => User.dailyMissionSuccessValueTime = User.totalPlayTime + v),
            (DailyMissionType.DrillPower, v => User.dailyMissionSuccessValue = gm.missionTotalDrillPower + v),
        };
        foreach (var t in targets)
        {
            User.dailyMissionState = 0;
            t.target(1);
            MissionManager.Instance.CheckDailyData(t.type);
            Assert.Equal(0, User.dailyMissionState);
            t.target(0);
            MissionManager.Instance.CheckDailyData(t.type);
            Assert.Equal(1, User.dailyMissionState);
        }
        Assert.Equal("1", Badge(gm));
    }

    [Fact]
    public void J11_MarketEvents()
    {
        InGameManager gm = Play(u => { u.currentFloor = 10; u.unitIndexInSlots[0] = 0; u.storageLevel = 5; });
        EventManager em = gm.eventManager;
        NoMarketEvent(em);
        float baseRate = gm.totalMiningCountPerSec[0];
        Assert.True(baseRate > 0f);
        Draw(em, 10, Db.eventDatabase[11]);   // DiggingPower_UP +50%, 120 s
        Assert.True(em.uiEventGroup.activeInHierarchy);
        Assert.Equal("Miners Fired Up!", Device.FindByPath("EventGroup/EventBanner/TitleLabel").GetComponent<UILabel>().text);
        Device.Step(0.5f);
        Assert.Equal(baseRate * 1.5f, gm.totalMiningCountPerSec[0], 4);
        Assert.Equal("02:00", em.eventTimeRemainTimeLabel.text);

        // The banner slides out and back.
        Transform banner = em.uiEventGroupBanner.transform;
        Assert.Equal(-300f, banner.localPosition.x);
        Device.Tap("EventGroup/EventBanner/TabButton");
        Device.Step(0.5f);
        Assert.Equal(0f, banner.localPosition.x);
        Device.Tap("EventGroup/EventBanner/TabButton");
        Device.Step(0.5f);
        Assert.Equal(-300f, banner.localPosition.x);

        // Ends on time; mining goes back.
        Device.Step(119f);
        Assert.False(em.uiEventGroup.activeInHierarchy);
        Assert.Null(em.currentEventData);
        Assert.Equal(-1, User.eventType);
        Assert.Equal(baseRate, gm.totalMiningCountPerSec[0], 4);

        // A bad one is cancelled through an ad.
        Draw(em, 151, Ev(GameEventType.Mining_STOP, 0, -1f));
        Assert.Equal(GameEventType.Mining_STOP, em.currentEventData.eventType);
        Assert.Equal(0f, gm.totalDrillPower);
        Device.Tap("EventGroup/EventBanner");
        Device.Tap("DialogController(Clone)/ButtonGrid/ConfirmButton");
        Assert.True(Device.StepUntil(() => !em.uiEventGroup.activeInHierarchy, 5f));
        Assert.True(gm.totalDrillPower > 0f);
        Assert.True(em.eventRunRemainTime > 80f);
    }

    [Fact]
    public void MarketEvent_DrawRules()
    {
        InGameManager gm = Play(u =>
        {
            u.currentFloor = 10;
            u.unitLevels[1] = 1;
            u.unitIndexInSlots = new[] { 0, 1, -1, -10, -10 }; // stone 0 at 0.7/s, stone 1 at 0.4/s
        });
        EventManager em = gm.eventManager;
        Assert.Null(Draw(em, 4, Ev(GameEventType.Mining_UP)));           // before newEventAppear
        for (int i = 0; i < 20; i++)
        {
            Assert.Equal(GameEventType.Mining_UP, Draw(em, 49, Ev(GameEventType.Mining_DOWN), Ev(GameEventType.Mining_UP)).eventType);
            Assert.Equal(0, Draw(em, 10, Ev(GameEventType.StoneCost_UP, 1), Ev(GameEventType.StoneCost_UP, 0)).data_0);
            Assert.Equal(1, User.eventType);
            Assert.Equal(GameEventType.Mining_UP, Draw(em, 99, Ev(GameEventType.StoneGroupCost_UP, 1), Ev(GameEventType.Mining_UP)).eventType);
            Assert.Equal(GameEventType.Mining_UP, Draw(em, 299, Ev(GameEventType.StoneGroupCost_UP, 2), Ev(GameEventType.Mining_UP)).eventType);
            Assert.Equal(GameEventType.Mining_UP, Draw(em, 499, Ev(GameEventType.StoneGroupCost_UP, 3), Ev(GameEventType.Mining_UP)).eventType);
            Assert.Equal(GameEventType.Mining_UP, Draw(em, 100, Ev(GameEventType.Mining_STOP), Ev(GameEventType.Mining_UP)).eventType);
        }
        Assert.Equal(GameEventType.Mining_DOWN, Draw(em, 151, Ev(GameEventType.Mining_DOWN)).eventType);
        Assert.Equal(3, Draw(em, 500, Ev(GameEventType.StoneGroupCost_UP, 3)).data_0);
        Assert.Equal(GameEventType.Mining_STOP, Draw(em, 151, Ev(GameEventType.Mining_STOP)).eventType);

        // The periodic roll: a failed one waits newEventTimePeriod.
        Db.newEventProb = 0f;
        NoMarketEvent(em);
        em.eventRunRemainTime = -1f;
        Device.Frame();
        Assert.Null(em.currentEventData);
        Assert.True(em.eventRunRemainTime > 80f);
    }

    [Theory]
    [InlineData(GameEventType.StoneCost_UP, 0, false)]
    [InlineData(GameEventType.StoneCost_DOWN, 0, true)]
    [InlineData(GameEventType.StoneGroupCost_UP, 0, false)]
    [InlineData(GameEventType.StoneGroupCost_DOWN, 0, true)]
    [InlineData(GameEventType.UpgradeDrillCost_UP, 1, true)]
    [InlineData(GameEventType.UpgradeDrillCost_DOWN, 1, false)]
    [InlineData(GameEventType.UpgradeUnitCost_UP, 2, true)]
    [InlineData(GameEventType.UpgradeUnitCost_DOWN, 2, false)]
    [InlineData(GameEventType.Mining_UP, 3, false)]
    [InlineData(GameEventType.Mining_DOWN, 3, true)]
    [InlineData(GameEventType.Mining_STOP, 3, true)]
    [InlineData(GameEventType.DiggingPower_UP, 4, false)]
    [InlineData(GameEventType.DiggingPower_DOWN, 4, true)]
    public void MarketEvent_EachKindsEffectAndMark(GameEventType type, int getter, bool bad)
    {
        EventManager em = Play().eventManager;
        EventData data = Db.eventDatabase.First(e => e.eventType == type);
        em.currentEventData = data;
        float v = data.value;
        Assert.Equal(getter == 0 ? v : 0f, em.GetSellStoneAddPerb(0));
        Assert.Equal(getter == 1 ? v : 0f, em.GetUpgradeDrillAddPerb());
        Assert.Equal(getter == 2 ? v : 0f, em.GetUpgradeUnitAddPerb());
        Assert.Equal(getter == 3 ? v : 0f, em.GetMinningAddPerb());
        Assert.Equal(getter == 4 ? v : 0f, em.GetDiggingAddPerb());
        if (getter == 0)
            Assert.Equal(type == GameEventType.StoneCost_UP || type == GameEventType.StoneCost_DOWN ? 0f : v, em.GetSellStoneAddPerb(5));
        Assert.Equal(0f, em.GetSellStoneAddPerb(6));
        Assert.Equal(bad ? EventKindType.Bad : EventKindType.Good, em.IsKindNewType());

        GameObject mark = Device.FindByPath("EventBanner/EventBG");
        Assert.Equal(bad ? Color.red : Color.green, em.SetEventMark(mark, type));
        Assert.True(mark.activeSelf);
        Assert.Equal(bad, mark.transform.Find("BadMark").gameObject.activeSelf);
        Assert.Equal(!bad, mark.transform.Find("GoodMark").gameObject.activeSelf);
        Assert.Equal(Color.white, em.SetEventMark(mark, (GameEventType)0x1FFF & ~type));
        Assert.False(mark.activeSelf);
    }

    [Fact]
    public void MarketEvent_SellGroupRangesAndFloorPenaltyAddUp()
    {
        EventManager em = Play().eventManager;
        int[][] groups = { new[] { 0, 5, 6 }, new[] { 6, 11, 12 }, new[] { 12, 16, 17 }, new[] { 17, 19, 5 } };
        for (int g = 0; g < groups.Length; g++)
        {
            em.currentEventData = Ev(GameEventType.StoneGroupCost_UP, g, 0.3f);
            Assert.Equal(0.3f, em.GetSellStoneAddPerb(groups[g][0]));
            Assert.Equal(0.3f, em.GetSellStoneAddPerb(groups[g][1]));
            Assert.Equal(0f, em.GetSellStoneAddPerb(groups[g][2]));
        }
        em.currentEventData = Ev(GameEventType.StoneCost_UP, 3, 0.5f);
        Assert.Equal(0.5f, em.GetSellStoneAddPerb(3));
        Assert.Equal(0f, em.GetSellStoneAddPerb(0));

        em.currentFloorEventData = Db.floorEventDatabase[0];   // -0.3
        em.currentEventData = Ev(GameEventType.Mining_UP, 0, 0.5f);
        Assert.Equal(0.2f, em.GetMinningAddPerb(), 5);
        em.currentEventData = null;
        Assert.Equal(-0.3f, em.GetMinningAddPerb(), 5);
        Assert.Equal(Color.white, em.SetEventMark(null, GameEventType.SALE_UP));
    }

    [Fact]
    public void J12_FloorEvents()
    {
        InGameManager gm = Play(u => { u.currentFloor = 19; u.dia = 30; });
        EventManager em = gm.eventManager;
        NoMarketEvent(em);
        LastFloorController last = gm.lastFloorObject.GetComponent<LastFloorController>();
        float amp = gm.totalAmp;
        User.remainFloorDur = 1;
        Assert.True(Device.StepUntil(() => User.currentFloor == 20, 5f));
        Assert.Same(Db.floorEventDatabase[0], em.currentFloorEventData);   // forced at floor 20
        Assert.True(em.uiFloorGroup.activeInHierarchy);
        Assert.Equal("864", Device.FindByPath("FloorGroup/CenterAnchor/RewardStoneLabel").GetComponent<UILabel>().text);
        Assert.Equal("-30%", Device.FindByPath("FloorGroup/CenterAnchor/DrillPowerLabel").GetComponent<UILabel>().text);
        Assert.True(last.groundModel[(int)FloorEventType.Rock].activeSelf);
        Assert.False(last.groundModel[(int)FloorEventType.Normal].activeSelf);
        Assert.Equal(amp - 0.3f, gm.totalAmp, 4);

        float before = User.remainFloorEventTime;
        Device.Tap("FloorGroup/CenterAnchor/UseDiaButton");
        Assert.Equal(25UL, User.dia);
        Assert.InRange(User.remainFloorEventTime, before - 301f, before - 299f);

        ulong coin = User.coin;
        Device.Tap("FloorGroup/CenterAnchor/UseADButton");
        Device.Tap("DialogController(Clone)/ButtonGrid/ConfirmButton");
        Assert.True(Device.StepUntil(() => em.currentFloorEventData == null, 5f));
        Assert.Equal(coin + 864UL, User.coin);
        Assert.False(em.uiFloorGroup.activeInHierarchy);
        Assert.Equal(-1, User.floorEventType);
        Assert.True(last.groundModel[(int)FloorEventType.Normal].activeSelf);
        Assert.Equal(amp, gm.totalAmp, 4);
    }

    [Fact]
    public void FloorEvent_StartsFromItsFloorForcedOrByPeriod()
    {
        EventManager em = Play().eventManager;
        var cases = new (int floor, float prob, bool starts)[]
        {
            (10, 1f, false),   // before floorEventAppear
            (20, 0f, true),    // forced
            (35, 1f, false),   // off the period
            (40, 0f, false),   // the roll fails
            (40, 1f, true),
        };
        foreach (var c in cases)
        {
            em.currentFloorEventData = null;
            User.currentFloor = c.floor;
            Db.floorEventProb = c.prob;
            em.CheckFloorEvent();
            Assert.Equal(c.starts, em.currentFloorEventData != null);
        }
        FloorEventData running = em.currentFloorEventData;
        User.currentFloor = 20;
        em.CheckFloorEvent();
        Assert.Same(running, em.currentFloorEventData);
    }

    [Theory]
    [InlineData(0, 20, "coin", 864UL)]                   // gold, 500 grown 3% a floor
    [InlineData(1, 20, "stone0", 339UL)]                 // stone 0, 200 grown 3% a floor
    [InlineData(2, 50, "dia", 5UL)]                      // dia, plusRate 0
    [InlineData(3, 1000, "coin", 1000000000000000UL)]    // gold, capped at 10^15
    public void FloorEvent_RewardGrowsToItsCapAndPaysByCode(int index, int floor, string kind, ulong amount)
    {
        EventManager em = Play(u => u.currentFloor = 20).eventManager;
        User.currentFloor = floor;
        foreach (FloorEventData f in Db.floorEventDatabase) f.forceFloor = -1;
        Db.floorEventDatabase[index].forceFloor = floor;
        em.CheckFloorEvent();
        Assert.Equal(FMUtil.ToShortString(amount), Device.FindByPath("FloorGroup/CenterAnchor/RewardStoneLabel").GetComponent<UILabel>().text);
        ulong coin = User.coin, dia = User.dia, stone = User.stoneCounts[0];
        User.remainFloorEventTime = 0.01f;
        Device.Frame();
        Assert.Null(em.currentFloorEventData);
        Assert.Equal(kind == "coin" ? amount : 0UL, User.coin - coin);
        Assert.Equal(kind == "dia" ? amount : 0UL, User.dia - dia);
        Assert.Equal(kind == "stone0" ? amount : 0UL, User.stoneCounts[0] - stone);
    }

    [Fact]
    public void FloorEvent_DiaShortensOrWithTooFewOpensTheShop()
    {
        InGameManager gm = Play(u => { u.currentFloor = 20; u.dia = 9; });
        EventManager em = gm.eventManager;
        Db.floorEventDatabase[1].forceFloor = 20;   // costs 10 dia for 600 s
        Db.floorEventDatabase[0].forceFloor = -1;
        em.CheckFloorEvent();
        float before = User.remainFloorEventTime;
        Device.Tap("FloorGroup/CenterAnchor/UseDiaButton");
        Assert.True(gm.premiumShopMenu.gameObject.activeInHierarchy);
        Assert.Equal(9UL, User.dia);
        Assert.True(User.remainFloorEventTime > before - 1f);

        gm.premiumShopMenu.CloseButton();
        User.dia = 10;
        User.remainFloorEventTime = 500f;
        ulong stones = User.stoneCounts[0];
        Device.Tap("FloorGroup/CenterAnchor/UseDiaButton");   // past zero: paid on the next frame
        Device.Frame();
        Assert.Equal(0UL, User.dia);
        Assert.Null(em.currentFloorEventData);
        Assert.True(User.stoneCounts[0] > stones);
    }

    [Fact]
    public void J13_AutoOpenChests()
    {
        InGameManager gm = Play(u =>
        {
            u.currentFloor = 10;
            u.shopOpenChestRemainTime = 600f;
            Today(u, 3); // FindingBox, one box left
            u.dailyMissionSuccessDefaultValue = 3;
            u.dailyMissionSuccessValue = 1;
        });
        Db.autoOpenChestBoxPer = 1f;
        Db.autoOpenChestBoxDiaPer = 0f;
        ulong coin = User.coin;
        Assert.True(Device.StepUntil(() => gm.autoOpenChestBoxPopup.activeSelf, 31f));
        ulong gold = (ulong)Mathf.Pow(10, 1.75f);   // 56: no 1000 floor here
        Assert.Equal(coin + gold, User.coin);
        Assert.Contains("Gold x" + gold, gm.autoOpenChestBoxPopupLabel.text);
        Assert.Equal(1, User.missionFindBox);
        Assert.Equal(1, User.missionData[(int)MissionType.FindingBox][0]);
        Assert.Equal(1, User.dailyMissionState);
    }

    [Fact]
    public void AutoOpen_RollAndItsUnscaledInterval()
    {
        InGameManager gm = Play(u => { u.currentFloor = 10; u.shopOpenChestRemainTime = 600f; });
        Db.autoOpenChestBoxPer = 0f;
        Device.Step(31f);
        Assert.Equal(0, User.missionFindBox);   // rolled and missed

        Db.autoOpenChestBoxPer = 1f;
        Db.autoOpenChestBoxDiaPer = 1f;
        Assert.True(Device.StepUntil(() => User.missionFindBox == 1, 31f));
        Assert.Equal(1UL, User.dia);
        Time.timeScale = 2f;
        int start = PlayerLoop.frameCount;
        Assert.True(Device.StepUntil(() => User.missionFindBox == 2, 31f));
        Assert.InRange((PlayerLoop.frameCount - start) * Device.FrameTime, 29.5f, 30.5f);

        User.shopOpenChestRemainTime = 0.01f;   // the shop time runs out
        Device.Step(31f);
        Assert.Equal(2, User.missionFindBox);
    }
}
