// J10-J13: missions and the daily mission, market events, floor events, auto-opened chests.
using System;
using System.Linq;
using Assets.Scripts.Util;
using UnityEngine;
using Xunit;
using static GameEventType;

/// <summary>
/// Runs the game for a returning player and checks missions, the daily mission, market events,
/// floor events and auto-opened chests. The tests change the shared UserInfo and the GameDataBase
/// singleton in place: event tables, draw chances and forced floors are all edited while the game
/// runs.
/// </summary>
public class MissionEventTests : GameTest
{
    /// <summary>
    /// Reads the singleton on each use, so edits made through Db reach the same database the game
    /// reads.
    /// </summary>
    static GameDataBase Db { get { return GameDataBase.GetInstance(); } }
    /// <summary>
    /// Read on each use, so it follows whatever Common.mainUserInfo holds at that moment.
    /// </summary>
    static UserInfo User { get { return Common.mainUserInfo; } }

    /// <summary>
    /// Marks the daily mission as renewed now, in UTC, with the given index. A start on the same
    /// UTC day then keeps this index instead of drawing today's one (see
    /// DailyMission_RenewsOnANewUtcDayOnly).
    /// </summary>
    static void Today(UserInfo u, int dailyIndex)
    {
        // Stored with ToBinary; elsewhere it is read back with DateTime.FromBinary and compared
        // with UtcNow.
        u.updateDailyMissionTime = DateTime.UtcNow.ToBinary();
        u.dailyMissionIndex = dailyIndex;
    }

    // A returning player who digs no floor unless the test says so, 1 s into Play (missions set up).
    static InGameManager Play(Action<UserInfo> setUp = null)
    {
        InGameManager gm = StartReturningPlayer(u =>
        {
            // A huge remaining duration keeps the floor from finishing during a test. A test that
            // wants a floor dug sets this to 1 or less while it runs.
            u.remainFloorDur = 1e12;
            // Runs after the duration is set, so a test's setUp can override it.
            if (setUp != null) setUp(u);
        });
        Device.Step(1f);
        return gm;
    }

    static MissionListItem Item(InGameManager gm, MissionType type)
    {
        // GetComponentsInChildren without includeInactive skips inactive rows, so the mission
        // panel must be showing. First throws if no active row has that type.
        return gm.missionController.GetComponentsInChildren<MissionListItem>().First(i => i.missionData.type == type);
    }

    static string Badge(InGameManager gm)
    {
        // Yields "off" when the alarm object is inactive, and its label text otherwise, so a
        // hidden badge is never mistaken for a stale count.
        return gm.missionCompleteAlarm_UI.activeSelf ? gm.missionCompleteAlarm_UI.GetComponent<UILabel>().text : "off";
    }

    static EventData Ev(GameEventType type, int data0 = 0, float value = 0.5f)
    {
        // A bare event for hand-built draw tables, always lasting 100 s. data_0 is the stone index
        // or stone group the event targets, and value is its rate.
        return new EventData { eventType = type, data_0 = data0, value = value, time = 100f };
    }

    // No market event now and none drawn for a long while.
    static void NoMarketEvent(EventManager em)
    {
        em.currentEventData = null;
        em.uiEventGroup.SetActive(false);
        // Pushes the next draw a million seconds away, so no event appears while a test runs
        // unless it forces one.
        em.eventRunRemainTime = 1e6f;
        Device.Step(0.1f);
    }

    // Forces a draw (the debug button's float.MinValue) from the table on that floor.
    static EventData Draw(EventManager em, int floor, params EventData[] table)
    {
        // Replaces the whole table, so only the given entries can be drawn; the real table stays
        // replaced for the rest of that test.
        Db.eventDatabase = table.ToList();
        User.currentFloor = floor;
        NoMarketEvent(em);
        em.eventRunRemainTime = float.MinValue;
        Device.Frame();
        // Null when no entry passes the draw rules on that floor, as with floor 4 below.
        return em.currentEventData;
    }

    [Fact]
    public void J10_MissionsAndDailyMission()
    {
        InGameManager gm = Play(u =>
        {
            u.currentFloor = 9;
            Today(u, 2); // Distance: one floor from floor 9
            // With default 9 and target 10, the Distance daily mission completes when the player
            // reaches floor 10.
            u.dailyMissionSuccessDefaultValue = 9;
            u.dailyMissionSuccessValue = 10;
        });
        Assert.Equal("off", Badge(gm));
        // Lets the current floor finish within a second, moving from 9 to 10.
        User.remainFloorDur = 1;
        Assert.True(Device.StepUntil(() => User.currentFloor == 10, 5f));
        // Two completed items: Distance level 1 (floor 10 is its first step) and the daily
        // mission.
        Assert.Equal("2", Badge(gm));

        Device.Tap("Buttons/MissionButton");
        // One row per entry of missionDataSortbase.
        Assert.Equal(Db.missionDataSortbase.Count, gm.missionController.GetComponentsInChildren<MissionListItem>().Length);
        MissionListItem distance = Item(gm, MissionType.Distance);
        Assert.Equal("1", distance.missionLevel.text);
        Assert.Equal("100%", distance.gagePer.text);
        // Tap reports whether it hit a usable button. It is asserted true here and false once the
        // daily button is paid and off.
        Assert.True(Device.Tap(distance.rewardButton.gameObject));
        // Distance level 1 pays 5 dia, which leaves only the daily mission counted in the badge.
        Assert.Equal(5UL, User.dia);
        Assert.Equal("2", distance.missionLevel.text);
        Assert.False(distance.rewardButton.isEnabled);
        Assert.Equal("1", Badge(gm));

        DailyMissionItem daily = gm.missionController.GetComponentInChildren<DailyMissionItem>();
        Assert.True(Device.Tap(daily.rewardButton.gameObject));
        // The daily reward adds 10 dia: 5 + 10 = 15.
        Assert.Equal(15UL, User.dia);
        // States seen in these tests: 0 means open, 1 complete and unpaid, 2 paid.
        Assert.Equal(2, User.dailyMissionState);
        Assert.True(daily.closeMission.activeSelf);
        Assert.Equal("off", Badge(gm));
        // Paid once: the button is off and a later check leaves state 2.
        Assert.False(Device.Tap(daily.rewardButton.gameObject));
        MissionManager.Instance.CheckDailyData(DailyMissionType.Distance);
        Assert.Equal(2, User.dailyMissionState);
        Assert.Equal("15", gm.diaLabel.text);

        // A row other than the first, claimed through the path that the screen prints.
        User.missionTotalMiningCount = 100;
        MissionManager.Instance.CheckSingleMissionData(MissionType.TotalMiningCount);
        MissionListItem mining = Item(gm, MissionType.TotalMiningCount);
        string path = Device.PathOf(mining.rewardButton.gameObject);
        // Rows share the name MissionListItem(Clone), so the printed path carries a #6 suffix. A
        // tap by that string must reach this row's button.
        Assert.EndsWith("Grid/MissionListItem(Clone)#6/RewardButton", path);
        ulong coin = User.coin;
        Assert.True(Device.Tap(path));
        // The TotalMiningCount level 1 reward is 500 coin.
        Assert.Equal(coin + 500, User.coin);
        Assert.Equal("2", mining.missionLevel.text);
    }

    [Fact]
    public void Missions_GrowingCountersPassSeveralLevelsAtOnce_OthersOne()
    {
        Play(u => u.currentFloor = 60);        // 10, 30, 50
        User.missionTotalGetCoin = 150000;     // 1K, 10K, 100K
        User.missionMiningSales = 10000;       // 1K, 10K
        User.missionTotalMiningCount = 1500;   // 100, 1K
        User.missionFindBox = 12;              // 1, 5, 10
        User.missionUnitUpgrade = 60;          // 5, 20, 50
        // first is the count of complete levels after one check, and second is the count after
        // another check. GoldSaving at 150000 passes all three steps in one check and stays at 3.
        // FindingBox at 12 also passes three steps but gains only one per check: 1, then 2.
        var cases = new (MissionType type, int first, int second)[]
        {
            (MissionType.GoldSaving, 3, 3), (MissionType.MiningSales, 2, 2), (MissionType.TotalMiningCount, 2, 2),
            (MissionType.FindingBox, 1, 2), (MissionType.UnitUpgrade, 1, 2), (MissionType.Distance, 1, 2),
        };
        foreach (var c in cases)
        {
            MissionManager.Instance.CheckSingleMissionData(c.type);
            // Counts levels in state 1 (complete, unpaid) in the per-type level array.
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
            // Two GoldSaving levels are complete and unpaid.
            u.missionData[(int)MissionType.GoldSaving] = new[] { 1, 1, 0, 0, 0, 0, 0, 0, 0, 0 };
            // The first FindingBox level is paid and the second is complete.
            u.missionData[(int)MissionType.FindingBox] = new[] { 2, 1, 0, 0, 0, 0, 0, 0, 0, 0 };
            u.missionData[(int)MissionType.MinerSlot] = new[] { 2, 2, 2, 2, 0, 0, 0, 0, 0, 0 };
            Today(u, 0);
            // Badge 4 = two GoldSaving + one FindingBox + the complete daily mission.
            u.dailyMissionState = 1;
        });
        Assert.Equal("4", Badge(gm));
        Device.Tap("Buttons/MissionButton");

        MissionListItem gold = Item(gm, MissionType.GoldSaving);
        Device.Tap(gold.rewardButton.gameObject);
        // A claim turns only the first 1 into 2 and leaves the next level waiting.
        Assert.Equal(new[] { 2, 1, 0 }, User.missionData[(int)MissionType.GoldSaving].Take(3));
        Assert.Equal("2", gold.missionLevel.text);
        Assert.Equal("3", Badge(gm));
        Device.Tap(gold.rewardButton.gameObject);
        Assert.Equal("3", gold.missionLevel.text);
        // Level 3 is still 0 (not reached), so there is nothing to claim.
        Assert.False(gold.rewardButton.isEnabled);
        // 2 = the FindingBox level + the daily mission.
        Assert.Equal("2", Badge(gm));

        MissionListItem slot = Item(gm, MissionType.MinerSlot);   // every level taken
        Assert.True(slot.closeMission.activeSelf);
        Assert.Equal("4", slot.missionLevel.text);
        Assert.Equal("100%", slot.gagePer.text);
        Assert.False(slot.rewardButton.isEnabled);
    }

    [Fact]
    public void DailyMission_RenewsOnANewUtcDayOnly()
    {
        // Today's daily mission index is the UTC day of the year modulo the table size.
        int today = DateTime.UtcNow.DayOfYear % Db.dailyMissionDatabase.Count;
        Play(u =>
        {
            u.updateDailyMissionTime = DateTime.UtcNow.AddDays(-1).ToBinary();
            // A stale index, yesterday's timestamp and a paid state; starting must renew the index
            // and reset the state to 0.
            u.dailyMissionIndex = (today + 1) % 7;
            u.dailyMissionState = 2;
        });
        Assert.Equal(today, User.dailyMissionIndex);
        Assert.Equal(0, User.dailyMissionState);
        Assert.Same(Db.dailyMissionDatabase[today], MissionManager.Instance.dailyMissionData);

        User.dailyMissionState = 2;
        // Same UTC day: no renewal, so the paid state 2 stays.
        Assert.False(MissionManager.Instance.CheckDailyMissionUpdateTime());
        Assert.Equal(2, User.dailyMissionState);
    }

    [Fact]
    public void DailyMission_CountdownTypesCompleteAtZero_OthersAtTheirTarget()
    {
        InGameManager gm = Play(u => { Today(u, 0); u.currentFloor = 5; u.totalPlayTime = 100; });
        // These types count down, so the stored value is what is left: 1 means one short, 0 means
        // done.
        Action<double> left = v => User.dailyMissionSuccessValue = v;
        var cases = new (DailyMissionType type, Action<double> set)[]
        {
            (DailyMissionType.FindingBox, left), (DailyMissionType.MiningCount, left),
            (DailyMissionType.Sales, left), (DailyMissionType.UnitUpgrade, left),
            (DailyMissionType.Distance, v => User.dailyMissionSuccessValue = User.currentFloor + v),
            (DailyMissionType.PlayTime, v => User.dailyMissionSuccessValueTime = User.totalPlayTime + v),
            (DailyMissionType.DrillPower, v => User.dailyMissionSuccessValue = gm.missionTotalDrillPower + v),
        };
        foreach (var c in cases)
        {
            // Reset before each type so one type's completion does not carry into the next.
            User.dailyMissionState = 0;
            c.set(1);
            MissionManager.Instance.CheckDailyData(c.type);
            Assert.Equal(0, User.dailyMissionState);
            c.set(0);
            MissionManager.Instance.CheckDailyData(c.type);
            Assert.Equal(1, User.dailyMissionState);
        }
        // Only the completed daily mission shows in the badge.
        Assert.Equal("1", Badge(gm));
    }

    [Fact]
    public void J11_MarketEvents()
    {
        InGameManager gm = Play(u => { u.currentFloor = 10; u.unitIndexInSlots[0] = 0; u.storageLevel = 5; });
        EventManager em = gm.eventManager;
        NoMarketEvent(em);
        // Miner 0's rate before any event, kept to check the boost and its reset.
        float baseRate = gm.totalMiningCountPerSec[0];
        Draw(em, 10, Db.eventDatabase[11]);   // DiggingPower_UP +50%, 120 s
        Assert.Equal("Miners Fired Up!", Text("EventGroup/EventBanner/TitleLabel"));
        Device.Step(0.5f);
        // Half a second lets the rate pick up the +50%: baseRate × 1.5.
        Assert.Equal(baseRate * 1.5f, gm.totalMiningCountPerSec[0], 4);
        Assert.Equal("02:00", em.eventTimeRemainTimeLabel.text);

        Transform banner = em.uiEventGroupBanner.transform;   // slides out and back
        // -300 is the banner's tucked-away x. Each tab tap slides it by 300, and half a second
        // completes the slide.
        Assert.Equal(-300f, banner.localPosition.x);
        Device.Tap("EventGroup/EventBanner/TabButton");
        Device.Step(0.5f);
        Assert.Equal(0f, banner.localPosition.x);
        Device.Tap("EventGroup/EventBanner/TabButton");
        Device.Step(0.5f);
        Assert.Equal(-300f, banner.localPosition.x);

        // 0.5 + 0.5 + 0.5 + 119 = 120.5 s have passed since the draw, past the 120 s event.
        Device.Step(119f);   // ends on time
        Assert.False(em.uiEventGroup.activeInHierarchy);
        // -1 in eventType means no market event.
        Assert.Equal(-1, User.eventType);
        Assert.Equal(baseRate, gm.totalMiningCountPerSec[0], 4);

        // Floor 151 is past 100, the only depth where a mining stop can be drawn. Its -1 value
        // cuts drill power to zero.
        Draw(em, 151, Ev(Mining_STOP, 0, -1f));   // a bad one, cancelled through an ad
        Assert.Equal(0f, gm.totalDrillPower);
        Device.Tap("EventGroup/EventBanner");
        Device.Tap("DialogController(Clone)/ButtonGrid/ConfirmButton");
        // Confirming the ad dialog ends the event within a few seconds.
        Assert.True(Device.StepUntil(() => !em.uiEventGroup.activeInHierarchy, 5f));
        Assert.True(gm.totalDrillPower > 0f);
        // After a cancelled event, the next draw waits more than 80 s.
        Assert.True(em.eventRunRemainTime > 80f);
    }

    [Fact]
    public void MarketEvent_DrawRules()
    {
        // Two miners: level 0 in slot 0 and level 1 in slot 1. The next line checks that only
        // miner 0 mines above 0.5 per second.
        InGameManager gm = Play(u => { u.unitLevels[1] = 1; u.unitIndexInSlots = new[] { 0, 1, -1, -10, -10 }; });
        EventManager em = gm.eventManager;
        Assert.True(gm.totalMiningCountPerSec[0] > 0.5f && gm.totalMiningCountPerSec[1] <= 0.5f);
        EventData up = Ev(Mining_UP);
        // Floor 4 is before newEventAppear, so even a forced draw gives nothing.
        Assert.Null(Draw(em, 4, up));   // before newEventAppear
        // Draws are random, so each rule is checked twenty times to make a chance pass unlikely.
        for (int i = 0; i < 20; i++)
        {
            // Bad ones wait for deeper floors, one stone's price for a stone mined above 0.5/s,
            // stone groups for floors 100/300/500, the mining stop for floors past 100.
            Assert.Same(up, Draw(em, 49, Ev(Mining_DOWN), up));
            // Miner 1's stone (index 1) is never picked for a price event, so the draw must land
            // on stone 0.
            Assert.Equal(0, Draw(em, 10, Ev(StoneCost_UP, 1), Ev(StoneCost_UP, 0)).data_0);
            Assert.Equal(1, User.eventType);
            for (int g = 1; g <= 3; g++)
                Assert.Same(up, Draw(em, g * 200 - 101, Ev(StoneGroupCost_UP, g), up));
            // Floor 100 is not past 100, so the stop is not drawn.
            Assert.Same(up, Draw(em, 100, Ev(Mining_STOP), up));
        }
        foreach (EventData deep in new[] { Ev(Mining_DOWN), Ev(StoneGroupCost_UP, 3), Ev(Mining_STOP) })
            Assert.Same(deep, Draw(em, 500, deep));

        Db.newEventProb = 0f;   // a failed roll waits newEventTimePeriod
        NoMarketEvent(em);
        // -1 asks for an ordinary, unforced draw, whose roll fails with newEventProb 0.
        em.eventRunRemainTime = -1f;
        Device.Frame();
        Assert.Null(em.currentEventData);
        Assert.True(em.eventRunRemainTime > 80f);
    }

    [Theory]
    [InlineData(StoneCost_UP, 0, false)]
    [InlineData(StoneCost_DOWN, 0, true)]
    [InlineData(StoneGroupCost_UP, 0, false)]
    [InlineData(StoneGroupCost_DOWN, 0, true)]
    [InlineData(UpgradeDrillCost_UP, 1, true)]
    [InlineData(UpgradeDrillCost_DOWN, 1, false)]
    [InlineData(UpgradeUnitCost_UP, 2, true)]
    [InlineData(UpgradeUnitCost_DOWN, 2, false)]
    [InlineData(Mining_UP, 3, false)]
    [InlineData(Mining_DOWN, 3, true)]
    [InlineData(Mining_STOP, 3, true)]
    [InlineData(DiggingPower_UP, 4, false)]
    [InlineData(DiggingPower_DOWN, 4, true)]
    public void MarketEvent_EachKindsEffectAndMark(GameEventType type, int getter, bool bad)
    {
        EventManager em = Play().eventManager;
        em.currentEventData = Db.eventDatabase.First(e => e.eventType == type);
        // Only the getter named by getter returns this value; the other four must return 0.
        float v = em.currentEventData.value;
        Assert.Equal(getter == 0 ? v : 0f, em.GetSellStoneAddPerb(0));
        Assert.Equal(getter == 1 ? v : 0f, em.GetUpgradeDrillAddPerb());
        Assert.Equal(getter == 2 ? v : 0f, em.GetUpgradeUnitAddPerb());
        Assert.Equal(getter == 3 ? v : 0f, em.GetMinningAddPerb());
        Assert.Equal(getter == 4 ? v : 0f, em.GetDiggingAddPerb());

        GameObject mark = Device.FindByPath("EventBanner/EventBG");
        Assert.Equal(bad ? Color.red : Color.green, em.SetEventMark(mark, type));
        Assert.True(mark.activeSelf);
        Assert.Equal(bad, mark.transform.Find("BadMark").gameObject.activeSelf);
        Assert.Equal(!bad, mark.transform.Find("GoodMark").gameObject.activeSelf);
        // Masking type's bits out of 0x1FFF yields a value other than type; for it the mark is
        // hidden and white.
        Assert.Equal(Color.white, em.SetEventMark(mark, (GameEventType)0x1FFF & ~type));
        Assert.False(mark.activeSelf);
    }

    [Fact]
    public void MarketEvent_PricesReachTheirStonesOnly_FloorPenaltyAddsUp()
    {
        EventManager em = Play().eventManager;
        // Each triple holds the two ends of group g and then a stone just outside it. For example,
        // group 3 spans 17 to 19 and excludes 16.
        int[][] groups = { new[] { 0, 5, 6 }, new[] { 6, 11, 12 }, new[] { 12, 16, 17 }, new[] { 17, 19, 16 } };
        for (int g = 0; g < groups.Length; g++)
        {
            em.currentEventData = Ev(StoneGroupCost_DOWN, g, -0.2f);
            Assert.Equal(new[] { -0.2f, -0.2f, 0f }, groups[g].Select(em.GetSellStoneAddPerb));
        }
        em.currentEventData = Ev(StoneCost_UP, 3, 0.5f);
        // A single-stone event reaches stone 3 only, not its neighbours.
        Assert.Equal(new[] { 0f, 0.5f, 0f }, new[] { 2, 3, 4 }.Select(em.GetSellStoneAddPerb));
        em.currentFloorEventData = Db.floorEventDatabase[0];   // -0.3 with the market's +0.5
        em.currentEventData = Ev(Mining_UP, 0, 0.5f);
        Assert.Equal(0.2f, em.GetMinningAddPerb(), 5);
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
        // Floor 20's forced event: 500 gold grown 3% a floor, shown as 864 (same as the reward
        // theory below).
        Assert.Equal("864", Text("FloorGroup/CenterAnchor/RewardStoneLabel"));
        Assert.Equal("-30%", Text("FloorGroup/CenterAnchor/DrillPowerLabel"));
        Assert.True(last.groundModel[(int)FloorEventType.Rock].activeSelf);
        // Drill amp drops by 0.3, matching the -30% label.
        Assert.Equal(amp - 0.3f, gm.totalAmp, 4);

        float before = User.remainFloorEventTime;
        Device.Tap("FloorGroup/CenterAnchor/UseDiaButton");
        // Entry 0 takes 5 dia, 30 - 5 = 25, for 300 s off the timer.
        Assert.Equal(25UL, User.dia);
        // A one-second margin on each side covers frame timing.
        Assert.InRange(User.remainFloorEventTime, before - 301f, before - 299f);

        ulong coin = User.coin;
        Device.Tap("FloorGroup/CenterAnchor/UseADButton");
        Device.Tap("DialogController(Clone)/ButtonGrid/ConfirmButton");
        // Watching the ad ends the floor event early and still pays its full reward.
        Assert.True(Device.StepUntil(() => em.currentFloorEventData == null, 5f));
        Assert.Equal(coin + 864UL, User.coin);
        Assert.False(em.uiFloorGroup.activeInHierarchy);
        Assert.True(last.groundModel[(int)FloorEventType.Normal].activeSelf);
        Assert.Equal(amp, gm.totalAmp, 4);
    }

    [Fact]
    public void FloorEvent_StartsOnItsForcedFloorOrByPeriodAndRoll()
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
            // Cleared each time, because a running floor event blocks any new one (last check
            // below).
            em.currentFloorEventData = null;
            User.currentFloor = c.floor;
            // With prob 1 only floor rules can stop a start; with 0 only the forced floor starts
            // one.
            Db.floorEventProb = c.prob;
            em.CheckFloorEvent();
            Assert.Equal(c.starts, em.currentFloorEventData != null);
        }
        FloorEventData running = em.currentFloorEventData;   // one at a time
        User.currentFloor = 20;
        em.CheckFloorEvent();
        // A floor event already running is kept even on another entry's forced floor.
        Assert.Same(running, em.currentFloorEventData);
    }

    [Theory]
    [InlineData(0, 20, "coin", 864UL)]                   // gold, 500 grown 3% a floor
    [InlineData(1, 20, "stone0", 339UL)]                 // stone 0, 200 grown 3% a floor
    [InlineData(2, 50, "dia", 5UL)]                      // dia, plusRate 0
    [InlineData(3, 1000, "coin", 1000000000000000UL)]    // gold, capped at 10^15
    public void FloorEvent_RewardGrowsToItsCapAndPaysByCode(int index, int floor, string kind, ulong amount)
    {
        EventManager em = Play().eventManager;
        User.currentFloor = floor;
        // Clears every forced floor so only the chosen entry starts on this floor.
        foreach (FloorEventData f in Db.floorEventDatabase) f.forceFloor = -1;
        Db.floorEventDatabase[index].forceFloor = floor;
        em.CheckFloorEvent();
        Assert.Equal(FMUtil.ToShortString(amount), Text("FloorGroup/CenterAnchor/RewardStoneLabel"));
        ulong coin = User.coin, dia = User.dia, stone = User.stoneCounts[0];
        // One frame takes the timer past zero, ending the event and paying it.
        User.remainFloorEventTime = 0.01f;
        Device.Frame();
        Assert.Null(em.currentFloorEventData);
        // Only the reward's own currency changes; the others gain exactly 0.
        Assert.Equal(kind == "coin" ? amount : 0UL, User.coin - coin);
        Assert.Equal(kind == "dia" ? amount : 0UL, User.dia - dia);
        Assert.Equal(kind == "stone0" ? amount : 0UL, User.stoneCounts[0] - stone);
    }

    [Fact]
    public void FloorEvent_DiaShortensTheTimer_TooFewOpensTheShop()
    {
        InGameManager gm = Play(u => { u.currentFloor = 20; u.dia = 9; });
        EventManager em = gm.eventManager;
        Db.floorEventDatabase[0].forceFloor = -1;
        // Entry 1 is forced instead, whose 10-dia step is out of reach with 9 dia.
        Db.floorEventDatabase[1].forceFloor = 20;   // 10 dia take 600 s off
        em.CheckFloorEvent();
        float before = User.remainFloorEventTime;
        Device.Tap("FloorGroup/CenterAnchor/UseDiaButton");
        Assert.True(gm.premiumShopMenu.gameObject.activeInHierarchy);
        Assert.Equal(9UL, User.dia);
        // Neither dia nor time is spent when the player is short; the 1 s allows for frames
        // passing.
        Assert.True(User.remainFloorEventTime > before - 1f);

        gm.premiumShopMenu.CloseButton();
        User.dia = 10;
        User.remainFloorEventTime = 500f;
        ulong stones = User.stoneCounts[0];
        // 600 s off a 500 s timer ends the event and pays entry 1's stone-0 reward.
        Device.Tap("FloorGroup/CenterAnchor/UseDiaButton");   // past zero: paid in that frame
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
        // Every roll opens a chest, and none of them pays dia.
        Db.autoOpenChestBoxPer = 1f;
        Db.autoOpenChestBoxDiaPer = 0f;
        // The 30 s interval plus a second of slack.
        Assert.True(Device.StepUntil(() => gm.autoOpenChestBoxPopup.activeSelf, 31f));
        Assert.Equal(100UL + 56UL, User.coin);   // 10^1.75, no 1000 floor here
        Assert.Contains("Gold x56", gm.autoOpenChestBoxPopupLabel.text);
        // The opened chest counts toward the FindingBox mission's first level and finishes the
        // daily box count.
        Assert.Equal(1, User.missionFindBox);
        Assert.Equal(1, User.missionData[(int)MissionType.FindingBox][0]);
        Assert.Equal(1, User.dailyMissionState);
    }

    [Fact]
    public void AutoOpen_RollAndItsUnscaledInterval()
    {
        Play(u => { u.currentFloor = 10; u.shopOpenChestRemainTime = 600f; });
        // A zero chance: the 30 s roll runs and misses, so no box is counted.
        Db.autoOpenChestBoxPer = 0f;
        Device.Step(31f);
        Assert.Equal(0, User.missionFindBox);   // rolled and missed

        Db.autoOpenChestBoxPer = 1f;
        // A dia chance of 1 makes the next chest pay dia instead: exactly 1.
        Db.autoOpenChestBoxDiaPer = 1f;
        Assert.True(Device.StepUntil(() => User.missionFindBox == 1, 31f));
        Assert.Equal(1UL, User.dia);
        // With time doubled, elapsed frames × FrameTime still come to about 30 s, so the interval
        // runs on unscaled time.
        Time.timeScale = 2f;
        int start = PlayerLoop.frameCount;
        Assert.True(Device.StepUntil(() => User.missionFindBox == 2, 31f));
        Assert.InRange((PlayerLoop.frameCount - start) * Device.FrameTime, 29.5f, 30.5f);

        // With the shop's chest time over, auto-opening stops and the count stays at 2.
        User.shopOpenChestRemainTime = 0.01f;   // the shop time runs out
        Device.Step(31f);
        Assert.Equal(2, User.missionFindBox);
    }
}
