// J06-J09 through the host's InGame scene: selling and storage, drill upgrades, miners, chests and mounds.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class EconomyTests : GameTest
{
    /// <summary>
    /// Object paths under the menu root; Device.FindByPath and Device.Tap resolve these as scene
    /// hierarchy paths, and a row's index is joined on as a child name, as in Sell +
    /// "1/On10SellButton".
    /// </summary>
    const string Menu = "SellStoneMenu/";
    const string Sell = Menu + "ScrollGroup/ScrollView/";
    const string Drill = "DrillMenu/UpLayer/ScrollView/";
    const string Power = "DrillMenu/UpLayer/DrillPowerLabel";
    const string Units = "UnitMenu/Layer/UnitSlotList/BaseScrollView/";
    const string Slots = "UnitMenu/Layer/TopUnitSlot/TopSlot/";
    const string Info = "UnitMenu/UnitInfoDialog/";
    const string Confirm = "DialogController(Clone)/ButtonGrid/ConfirmButton";
    const string StorageCost = Menu + "Storage/UpgradeButton/CostLabel";
    const string InfoCost = Info + "ButtonAnchor/Grid/OnUpgradeButton/CoinLabel";
    /// <summary>
    /// The drill part types as ints, because UserInfo.drillLevels and equipDrillParts are indexed
    /// by the enum's int value.
    /// </summary>
    const int Base = (int)DrillPartsType.Base, Screws = (int)DrillPartsType.Screw;

    /// <summary>
    /// The user the running game loaded from the save, not the one setUp filled in before saving,
    /// so every assertion reads the live state after taps.
    /// </summary>
    static UserInfo User { get { return Common.mainUserInfo; } }

    // A returning player below the market events' floor, not reaching the next floor, with no coins
    // and no miner unless setUp says so.
    static InGameManager Play(Action<UserInfo> setUp, int floor = 3)
    {
        // The setUp delegate runs after these defaults, so a test can override coin or floor as
        // well.
        InGameManager game = StartReturningPlayer(u =>
        {
            u.currentFloor = floor;
            // A huge remaining duration keeps the floor timer from reaching the next floor while a
            // test runs.
            u.remainFloorDur = 1e9;
            u.coin = 0;
            setUp(u);
        });
        Device.Step(0.6f); // the missions are set up half a second into Play
        return game;
    }

    /// <summary>
    /// Tap returns whether the tap did anything; tests assert false where a button must have no
    /// effect, such as a tenth of nine stones.
    /// </summary>
    static bool Tap(string path) { return Device.Tap(path); }
    static bool Tap(GameObject go) { return Device.Tap(go); }
    static bool Shown(string path) { return Device.FindByPath(path).activeInHierarchy; }
    static float Y(string path) { return Device.FindByPath(path).transform.localPosition.y; }
    /// <summary>
    /// missionData is indexed first by mission type and then by mission level, so
    /// Mission(MiningSales, 0) reads the first level's entry.
    /// </summary>
    static int Mission(MissionType type, int level) { return User.missionData[(int)type][level]; }
    static bool ShopOpen(InGameManager game) { return game.premiumShopMenu.gameObject.activeSelf; }
    static int Screw(int part) { return User.GetDrillLevel(DrillPartsType.Screw, part); }

    /// <summary>
    /// 180 seconds of event time outlasts every test here, so the price or cost modifier stays on
    /// throughout.
    /// </summary>
    static void Event(UserInfo u, int index) { u.eventType = index; u.remainEventTime = 180f; }

    [Fact]
    public void J06_SellStonesAndStorage()
    {
        var game = Play(u =>
        {
            u.coin = 1000;
            u.storageLevel = 1;
            u.stoneCounts[0] = 250; u.stoneCounts[1] = 35; u.stoneCounts[2] = 10;
            u.dailyMissionIndex = 5; // Sales: 5000 coins
            u.updateDailyMissionTime = DateTime.UtcNow.ToBinary();
            u.dailyMissionSuccessValue = 5000;
        });
        Tap(game.buildings[0]);
        // 250 coal shows 1.25K for selling all and 125 for a tenth (25 stones), so coal sells at 5
        // coins each.
        Assert.Equal("1.25K", Text(Sell + "0/OnAllSellButton/CoinLabel"));
        Assert.Equal("125", Text(Sell + "0/On10SellButton/CoinLabel"));

        // A tenth of 35 copper is 3 stones; coin goes from 1000 to 1024, so copper sells at 8.
        Tap(Sell + "1/On10SellButton");
        Assert.Equal(1024UL, User.coin);
        Tap(Sell + "2/SellLockButton");
        // With row 2 locked, sell-all counts only coal and copper: 250 × 5 + 32 × 8 = 1506, shown
        // rounded as 1.5K.
        Assert.Equal("1.5K", Text(Menu + "AllSellButton/CoinLabel"));
        Tap(Menu + "AllSellButton");
        // 1024 + 1506 = 2530, and the locked row keeps its 10 stones.
        Assert.Equal(2530UL, User.coin);
        Assert.Equal("2.53K", game.coinLabel.text);
        Assert.Equal(new ulong[] { 0, 0, 10 }, User.stoneCounts.Take(3));
        // Sales from both taps add up: 24 + 1506 = 1530, which is also taken off the daily sales
        // target of 5000.
        Assert.Equal(1530UL, User.missionMiningSales);
        Assert.Equal(1, Mission(MissionType.MiningSales, 0));
        Assert.Equal(5000 - 1530, User.dailyMissionSuccessValue);
        Assert.Equal("10/750", Text(Menu + "Storage/CountLabel"));

        // Level 1 to 2 costs 480 and raises capacity from 750 to 1125; the next cost shown is 768.
        Tap(Menu + "Storage/UpgradeButton");
        Assert.Equal(2530UL - 480, User.coin);
        Assert.Equal(1125UL, game.maxStorageCount);
        Assert.Equal("768", Text(StorageCost));
        Assert.Equal(1, Mission(MissionType.StorageSizeOver, 0));
    }

    [Theory]
    [InlineData(0, "75", "80")]  // coal +50%
    [InlineData(2, "65", "104")] // common ores +30%
    public void SellPrice_FollowsPriceEvent(int eventIndex, string coal, string copper)
    {
        // Ten coal and ten copper sell at 50 and 80 without an event; event 0 raises only coal to
        // 75, while event 2 raises both by 30% to 65 and 104.
        var game = Play(u => { u.stoneCounts[0] = 10; u.stoneCounts[1] = 10; Event(u, eventIndex); });
        Tap(game.buildings[0]);
        Assert.Equal(coal, Text(Sell + "0/OnAllSellButton/CoinLabel"));
        Assert.Equal(copper, Text(Sell + "1/OnAllSellButton/CoinLabel"));
        Assert.True(Shown(Sell + "0/EventBG"));
        Tap(Sell + "0/OnAllSellButton");
        Assert.Equal(ulong.Parse(coal), User.coin);
    }

    [Fact]
    public void SellRow_TenthRoundsDownAndLockHoldsBack()
    {
        var game = Play(u => { u.stoneCounts[0] = 9; u.stoneCounts[1] = 10; });
        Tap(game.buildings[0]);
        Assert.Equal("0", Text(Sell + "0/On10SellButton/CoinLabel"));
        // 9 / 10 rounds down to 0 stones, so the label shows 0 and the tap sells nothing.
        Assert.False(Tap(Sell + "0/On10SellButton")); // a tenth of 9 is nothing
        Assert.Equal(9UL, User.stoneCounts[0]);

        // 9 coal × 5 + 10 copper × 8 = 125; locking copper leaves 45.
        Assert.Equal("125", Text(Menu + "AllSellButton/CoinLabel"));
        Tap(Sell + "1/SellLockButton");
        Assert.Equal("45", Text(Menu + "AllSellButton/CoinLabel"));
        // Both per-row buttons on the locked row are tapped too; the coin total of 45 and the 10
        // copper left show the lock holds back every kind of sale.
        Tap(Sell + "1/OnAllSellButton");
        Tap(Sell + "1/On10SellButton");
        Tap(Menu + "AllSellButton");
        Assert.Equal(45UL, User.coin);
        Assert.Equal(new ulong[] { 0, 10 }, User.stoneCounts.Take(2));
        Assert.False(Tap(Sell + "0/OnAllSellButton")); // nothing left

        // Closing and reopening the menu shows that the lock state outlives the menu, and sell-all
        // stays at 0 with coal gone and copper locked.
        Tap(Menu + "CloseButton"); // the lock is kept
        Tap(game.buildings[0]);
        Assert.True(Shown(Sell + "1/SellLockButton/LockIcon"));
        Assert.Equal("0", Text(Menu + "AllSellButton/CoinLabel"));
    }

    [Fact]
    public void StorageUpgrade_LastLevelKeepsLastBuilding()
    {
        // Level 29 with a billion coins makes the next upgrade reach the last level; any storage
        // building opens the same menu.
        var game = Play(u => { u.storageLevel = 29; u.coin = 1000000000; });
        Tap(game.buildings[3]);
        Tap(Menu + "Storage/UpgradeButton");
        Assert.Equal(30, User.storageLevel);
        // At level 30 only the fourth building stays active.
        Assert.Equal(new[] { false, false, false, true }, game.buildings.Select(b => b.activeSelf));
        Assert.Equal("[ff0000]MAX[-]", Text(StorageCost));

        ulong coin = User.coin;
        // A second tap at the last level changes neither the level nor the coins.
        Tap(Menu + "Storage/UpgradeButton");
        Assert.Equal(30, User.storageLevel);
        Assert.Equal(coin, User.coin);
    }

    [Fact]
    public void J07_DrillUpgrades()
    {
        var game = Play(u =>
        {
            u.coin = 2000;
            u.stoneCounts[1] = 50;
            u.drillLevels[Screws][0] = 10;
            u.drillLevels[Base][1] = 1;
            u.equipDrillParts[Base] = 1; // amp 0.3
            // Event 7 raises drill upgrade costs by 30%, which the 650 and 747 cost labels below
            // include.
            Event(u, 7); // drill upgrades +30%
        });
        Tap("World/Drill");
        Assert.True(Shown("DrillMenu/UpLayer/Tabs/Screw/Selected"));
        Assert.True(Shown(Drill + "2/LockIcon"));

        // Buying screw part 1 takes all 50 of its stones and gives it level 1; equipping it is a
        // separate tap on the row.
        Tap(Drill + "1/OnBuyButton");
        Assert.Equal(0UL, User.stoneCounts[1]);
        Assert.Equal(1, Screw(1));
        Assert.Equal("650", Text(Drill + "1/OnUpgradeButton/CostLabel"));

        Assert.Equal(0, Mission(MissionType.DrillPower, 1));
        // Tapping the row equips the part, which lifts the power label to 52 and sets the
        // DrillPower mission's level-1 flag.
        Tap(Drill + "1");
        Assert.Equal(1, User.GetEquipDrillParts(DrillPartsType.Screw));
        Assert.Equal("52", Text(Power));
        Assert.Equal(1, Mission(MissionType.DrillPower, 1));

        // 2000 − 650 = 1350; level 2 raises power to 57 and the next cost to 747.
        Tap(Drill + "1/OnUpgradeButton");
        Assert.Equal(1350UL, User.coin);
        Assert.Equal(2, Screw(1));
        Assert.Equal("57", Text(Power));
        Assert.Equal("747", Text(Drill + "1/OnUpgradeButton/CostLabel"));

        Tap("DrillMenu/UpLayer/Tabs/Base");
        Assert.Equal(StringDatabase.GetString("UI_Drill_Base_0"), Text(Drill + "0/NameLabel"));
        // Closing the drill menu re-enables the main camera.
        Tap("DrillMenu/UpLayer/CloseButton");
        Assert.True(game.mainCameraObj.GetComponent<Camera>().enabled);
    }

    [Fact]
    public void LockLine_MovesWhenPreviousPartReachesFrontLevel()
    {
        // Part 0 at level 9 is one level short of the LV10 line that gates part 1.
        Play(u => { u.coin = 100000; u.drillLevels[Screws][0] = 9; });
        Tap("World/Drill");
        string line = Drill + "LockLimitLine(Clone)";
        Assert.Equal("LV10", Text(line + "/BlockLabel"));
        // Before the upgrade the lock line sits above row 1 (−125 against −250), and row 1 shows
        // its lock icon without a buy button.
        Assert.Equal(new[] { -125f, -250f }, new[] { Y(line), Y(Drill + "1") });
        Assert.True(Shown(Drill + "1/LockIcon"));
        Assert.False(Shown(Drill + "1/OnBuyButton"));

        // Reaching level 10 swaps the line and row 1, so the row moves above the line and its buy
        // button appears.
        Tap(Drill + "0/OnUpgradeButton");
        Assert.Equal(10, Screw(0));
        Assert.Equal(new[] { -250f, -125f }, new[] { Y(line), Y(Drill + "1") });
        Assert.True(Shown(Drill + "1/OnBuyButton"));
    }

    [Fact]
    public void DrillRow_Refuses()
    {
        var game = Play(u =>
        {
            u.coin = 10;
            u.stoneCounts[4] = 199;
            // Part 0 at level 50 is shown as MAX, and tapping its upgrade leaves the level at 50.
            u.drillLevels[Screws][0] = 50;
            u.drillLevels[Screws][1] = 10;
        });
        Tap("World/Drill");
        Assert.Equal("[ff0000]MAX[-]", Text(Drill + "0/OnUpgradeButton/CostLabel"));
        Tap(Drill + "0/OnUpgradeButton");
        Assert.Equal(50, Screw(0));
        // Short stones does not open the shop, unlike the coin shortfall further down.
        Tap(Drill + "2/OnBuyButton"); // 199 of 200 stones
        Assert.Equal(0, Screw(2));
        Assert.Equal(199UL, User.stoneCounts[4]);
        Assert.False(ShopOpen(game));

        Tap(Drill + "2"); // a part not owned is not equipped
        Assert.Equal(0, User.GetEquipDrillParts(DrillPartsType.Screw));

        Tap(Drill + "1/OnUpgradeButton"); // too few coins: the shop opens
        Assert.Equal(10, Screw(1));
        Assert.Equal(10UL, User.coin);
        Assert.True(ShopOpen(game));
    }

    [Fact]
    public void J08_Miners()
    {
        // Slot 0 already holds unit 0; 2000 coins cover unit 1 at 1K and the slot at 500, leaving
        // 500 for the upgrade below.
        var game = Play(u => { u.coin = 2000; u.unitIndexInSlots[0] = 0; });
        Tap("Buttons/UnitIcon");
        Assert.Equal("1K", Text(Units + "1/BuyButton/PriceLabel"));
        Tap(Units + "1/BuyButton");
        Assert.Equal(1000UL, User.coin);
        Assert.Equal(1, Mission(MissionType.MinerCount, 0));

        // Slot 1 is locked, so tapping it raises a confirm dialog, and confirming pays 500.
        Tap(Slots + "1");
        Tap(Confirm);
        Assert.Equal(500UL, User.coin);
        Assert.Equal(1, Mission(MissionType.MinerSlot, 0));

        // Equipping is two taps: the unit's equip button, then the target slot.
        Tap(Units + "1/EquipButton");
        Tap(Slots + "1");
        Assert.Equal(1, User.unitIndexInSlots[1]);
        // Unit 0 alone mines 0.3 of stone 0 (see Equip_OneUnitNeverInTwoSlots), so unit 1 adds 0.4
        // of stone 0 and 0.1 of stone 2.
        Assert.Equal(0.7f, game.totalMiningCountPerSec[0], 4);
        Assert.Equal(0.1f, game.totalMiningCountPerSec[2], 4);
        Assert.True(Shown("MapGroup/Ground(Clone)/Units/1/Worker_1(Clone)"));

        // The upgrade costs 300 (500 → 200); level 2 lifts unit 1's stone-2 rate from 0.1 to 0.11.
        Tap(Units + "1/OnUpgradeButton");
        Assert.Equal(200UL, User.coin);
        Assert.Equal(2, User.GetUnitLevel(1));
        Assert.Equal(1UL, User.missionUnitUpgrade);
        Assert.Equal(0.11f, game.totalMiningCountPerSec[2], 4);
        Assert.Equal("LV2", Text(Slots + "1/UnitIcon/Level"));

        Tap(Units + "1");
        Assert.Equal("LV2", Text(Info + "Name/Level"));
        Assert.Equal("335", Text(InfoCost)); // 300 * 1.12f, truncated
    }

    [Theory]
    [InlineData(3, 50, 30, "Dia", 1, 50, 0)]
    [InlineData(3, 5000, 29, "Dia", 0, 5000, 29)] // a dia short: the shop opens
    [InlineData(1, 999, 100, "Coin", 0, 999, 100)] // a coin short: the shop opens
    public void UnitBuy_PaysCoinOrDia(int unit, int coin, int dia, string icon, int level, int coinLeft, int diaLeft)
    {
        // Each row sets one currency; the other is left out of reach so the check shows which one
        // is charged: unit 3 costs 30 dia and unit 1 costs 1000 coins.
        var game = Play(u => { u.coin = (ulong)coin; u.dia = (ulong)dia; });
        Tap("Buttons/UnitIcon");
        Assert.Equal(icon, Device.FindByPath(Units + unit + "/BuyButton/PriceLabel/Icon").GetComponent<UISprite>().spriteName);
        Tap(Units + unit + "/BuyButton");
        Assert.Equal(level, User.GetUnitLevel(unit));
        Assert.Equal(new[] { (ulong)coinLeft, (ulong)diaLeft }, new[] { User.coin, User.dia });
        // A refused purchase leaves the unit at level 0 and opens the premium shop, and only then
        // is the shop open.
        Assert.Equal(level == 0, ShopOpen(game));
    }

    [Theory]
    [InlineData(9, 39)]  // unit upgrades +30%
    [InlineData(10, 21)] // unit upgrades -30%
    public void UnitUpgradeCost_FollowsEvent(int eventIndex, int cost)
    {
        // The base cost is 30: event 9 makes it 39 and event 10 makes it 21, and the list row and
        // the info dialog show the same figure.
        Play(u => { u.coin = 100; Event(u, eventIndex); });
        Tap("Buttons/UnitIcon");
        Assert.Equal(cost.ToString(), Text(Units + "0/OnUpgradeButton/CoinLabel"));
        Tap(Units + "0");
        Assert.Equal(cost.ToString(), Text(InfoCost));
        Tap(Info + "ButtonAnchor/Grid/OnUpgradeButton");
        Assert.Equal(2, User.GetUnitLevel(0));
        Assert.Equal((ulong)(100 - cost), User.coin);
    }

    [Theory]
    [InlineData(1230, -1, 0)]     // 1234 shows as 1.23K: 1230 is charged
    [InlineData(1229, -10, 1229)] // short of that: the shop opens
    public void SlotOpening_ChargesShownPrice(int coin, int slotCode, int coinLeft)
    {
        var game = Play(u => u.coin = (ulong)coin);
        // Overriding the slot price after Play and before the menu opens lets the price label be
        // built from 1234.
        GameDataBase.GetInstance().gameDatabase["Slot_1"] = "1234";
        Tap("Buttons/UnitIcon");
        Assert.Equal("1.23K", Text(Slots + "1/Lock/CoinLabel"));
        Tap(Slots + "1");
        Tap(Confirm);
        // After opening, the slot holds −1 (empty); a slot that stays locked holds −10.
        Assert.Equal(slotCode, User.unitIndexInSlots[1]);
        Assert.Equal((ulong)coinLeft, User.coin);
        Assert.Equal(slotCode == -10, ShopOpen(game));
    }

    [Fact]
    public void Equip_OneUnitNeverInTwoSlots()
    {
        // Unit 1 is given level 1 so it is owned and can sit in slot 1.
        var game = Play(u => { u.unitLevels[1] = 1; u.unitIndexInSlots[0] = 0; u.unitIndexInSlots[1] = 1; });
        Tap("Buttons/UnitIcon");
        Tap(Units + "0/EquipButton");
        Tap(Slots + "1");
        // Equipping unit 0 into slot 1 empties slot 0 (−1) and drops unit 1 from the slots.
        Assert.Equal(new[] { -1, 0 }, User.unitIndexInSlots.Take(2));
        Assert.False(Shown(Slots + "0/UnitIcon"));
        Assert.Equal(new[] { true, false }, new[] { Shown(Units + "0/EquipGroup"), Shown(Units + "1/EquipGroup") });
        Assert.Equal(0.3f, game.totalMiningCountPerSec[0], 4);
        // With only unit 0 working, stone 2 is no longer mined at all.
        Assert.Equal(0f, game.totalMiningCountPerSec[2]);
    }

    static InGameManager Cave(bool miner, float chest, float mound, int floor = 20)
    {
        // The spawn chances are set after Play; the tests use 1 to have every allowed floor spawn
        // and −1 for none, and dia chests are barred unless a test raises apearDiaPerb again.
        var game = Play(u => { if (miner) u.unitIndexInSlots[0] = 0; }, floor);
        game.eventManager.apearBoxPerb = chest;
        game.eventManager.apearDiaPerb = -1f;
        game.eventManager.apearStoneMountPerb = mound;
        return game;
    }

    // Drags the map down floor by floor (up for a negative count), a moment on each.
    static void Scroll(int floors)
    {
        for (int i = 0; i < Math.Abs(floors); i++)
        {
            // One floor height per step; the 0.4 s wait is longer than the 0.3 s spawn spacing
            // tested in ChestAndMoundSpawnGates, so each floor can roll its own spawn.
            Device.Scroll(-Math.Sign(floors) * InGameManager.FloorHeight);
            Device.Step(0.4f);
        }
    }

    static CaveGroundController Ground(InGameManager game, int floor)
    {
        // Ground controllers are reused as the map scrolls, so only the active one counts; Single
        // throws if none or more than one active controller has that floor.
        return game.floorGroundConts.Single(g => g.floorIndex == floor && g.gameObject.activeSelf);
    }

    static int[] FloorsWith(InGameManager game, Func<CaveGroundController, GameObject> part)
    {
        // Floor numbers sorted ascending, so they compare to a literal array.
        return game.floorGroundConts.Where(g => g.gameObject.activeSelf && part(g).activeSelf).Select(g => g.floorIndex).OrderBy(f => f).ToArray();
    }

    [Fact]
    public void J09_CaveFloorsChestsAndStoneMounds()
    {
        var game = Cave(true, 1f, 1f);
        Scroll(11);
        // The miner in slot 0 shows up on floor 8's ground.
        Assert.True(Ground(game, 8).units[0][0].gameObject.activeInHierarchy);
        // Chests fill 10 to 12, and 13 is skipped for the mound because mounds are never next to a
        // chest.
        Assert.Equal(new[] { 10, 11, 12 }, FloorsWith(game, g => g.chestObject));
        Assert.Equal(new[] { 14 }, FloorsWith(game, g => g.stoneMount.gameObject));

        Tap(Ground(game, 10).chestObject);
        // Coin starts at 0, so the chest on floor 10 paid 1000.
        Assert.Equal(1000UL, User.coin);
        Assert.Equal(1, Mission(MissionType.FindingBox, 0));
        Assert.False(Ground(game, 10).chestObject.activeSelf);

        GameObject mound = Ground(game, 14).stoneMount.gameObject;
        for (int i = 0; i < 9; i++)
            Tap(mound);
        ulong coal = User.stoneCounts[0];
        ulong pay = (ulong)(game.totalMiningCountPerSec[0] * 20 * 60f); // a minute on floor 20: 360, more in a digging event
        Assert.True(pay >= 360);
        Tap(mound);
        Assert.False(mound.activeSelf);
        Assert.InRange(User.stoneCounts[0] - coal, pay, pay + 10); // a mining tick may fall into the tap
    }

    [Fact]
    public void ChestAndMoundSpawnGates()
    {
        // On floor 30, with no miners, and with spawn chance 1, each refusal below comes from a
        // gate, not from the roll.
        EventManager events = Cave(false, 1f, 1f, 30).eventManager;
        Assert.Null(events.GetChestData(9, false));  // above floor 10
        Assert.Null(events.GetChestData(29, false)); // the floor just dug
        ChestData chest = events.GetChestData(28, false);
        // A second query for the same floor returns the cached instance, not a new roll.
        Assert.Same(chest, events.GetChestData(28, false));
        Assert.NotNull(chest);
        Assert.Null(events.GetChestData(27, false)); // within 0.3 s of the last one
        for (int floor = 27; floor >= 25; floor--)   // floor 30 allows three, and one more
        {
            Device.Step(0.4f);
            Assert.NotNull(events.GetChestData(floor, false));
        }
        Device.Step(0.4f);
        // Floors 28 to 25 took four chests, and the fourth query after a wait is refused.
        Assert.Null(events.GetChestData(24, false));
        Assert.NotNull(events.GetChestData(3, true)); // the tutorial's chest passes every gate

        // Mounds: never next to a chest or mound, spaced only from each other.
        Assert.NotNull(events.GetChestData(15, true));
        // 14 and 16 sit next to the tutorial chest on 15; that chest is not spacing-limited, yet
        // still blocks neighbouring mounds.
        Assert.Null(events.GetStoneMountData(14, false)); // next to the chest on 15
        Assert.Null(events.GetStoneMountData(16, false));
        Assert.NotNull(events.GetStoneMountData(18, false));
        Assert.Null(events.GetStoneMountData(11, false)); // within 0.3 s of the mound on 18
        Device.Step(0.4f);
        Assert.Null(events.GetStoneMountData(5, false));  // above floor 10
        Assert.NotNull(events.GetStoneMountData(11, false));
        Device.Step(0.4f);
        Assert.Null(events.GetStoneMountData(19, false)); // next to the mounds on 18 and 11
        Assert.Null(events.GetStoneMountData(10, false));

        // Past 30 seconds a cached chest or mound is dropped and its floor rolls anew.
        events.apearBoxPerb = -1f;
        events.apearStoneMountPerb = -1f;
        Device.Step(30.5f);
        Assert.Null(events.GetChestData(28, false));
        Assert.Null(events.GetStoneMountData(18, false));
    }

    [Fact]
    public void DiaChest_PaysOnce()
    {
        var game = Cave(false, 1f, -1f);
        // A dia chance of 2 makes the floor-10 chest pay 1 dia instead of coins.
        game.eventManager.apearDiaPerb = 2f;
        Scroll(6);
        CaveGroundController ground = Ground(game, 10);
        Tap(ground.chestObject);
        Assert.Equal(1UL, User.dia);
        Assert.True(game.chestOpenDiaEffect.activeSelf);

        // Gone, also when the floor comes round again.
        game.eventManager.apearBoxPerb = -1f;
        // Opening the same chest a second time must not pay again; dia stays at 1.
        ground.OnOpenChestBox();
        // Scrolling ten floors down and one back brings floor 10 round again with its ground
        // rebuilt.
        Scroll(10);
        Scroll(-1);
        Assert.False(Ground(game, 10).chestObject.activeSelf);
        Assert.Equal(1UL, User.dia);
        // The chest was counted once in missionFindBox.
        Assert.Equal(1, User.missionFindBox);
    }

    [Fact]
    public void Mound_BreaksAtTheTenthTap()
    {
        var game = Cave(false, -1f, 1f);
        Scroll(6);
        StoneMountController mound = Ground(game, 10).stoneMount;
        StoneMountData data = mound.stoneMountData;
        for (int i = 0; i < 9; i++)
            Tap(mound.gameObject);
        Assert.True(mound.gameObject.activeSelf);
        // Nine taps leave the mound standing with no stones paid.
        Assert.Equal(10f, data.currentDamage);
        Assert.Equal(0UL, User.stoneCounts[0]);

        Tap(mound.gameObject);
        Assert.False(mound.gameObject.activeSelf);
        Assert.Equal(10UL, User.stoneCounts[0]); // with no miners, 10 coal
        // The broken mound is dropped: the floor rolls anew.
        game.eventManager.apearStoneMountPerb = -1f;
        Assert.Null(game.eventManager.GetStoneMountData(10, false));
    }
}
