// J06-J09: the sell menu and storage, drill upgrades, miners, and the cave floors with their chests
// and stone mounds, played through the host's InGame scene.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class EconomyTests : GameTest
{
    const string Sell = "SellStoneMenu/ScrollGroup/ScrollView/";
    const string Drill = "DrillMenu/UpLayer/ScrollView/";
    const string Units = "UnitMenu/Layer/UnitSlotList/BaseScrollView/";
    const string Slots = "UnitMenu/Layer/TopUnitSlot/TopSlot/";

    static UserInfo User { get { return Common.mainUserInfo; } }

    /// <summary>A returning player on a floor under the market events' floor, digging too slowly to
    /// reach another floor, with no miner in the slots (so the stock only changes by the test).
    /// A miner's figures compound in float, e.g. unit 0's next cost 300 * 1.12 shows 335.</summary>
    static InGameManager Play(Action<UserInfo> setUp, int floor = 3)
    {
        InGameManager game = StartReturningPlayer(u =>
        {
            u.currentFloor = floor;
            u.remainFloorDur = 1e9;
            u.coin = 0;
            setUp(u);
        });
        Device.Step(0.6f); // the missions are set up half a second into Play
        return game;
    }

    static GameObject Find(string path)
    {
        GameObject go = Device.FindByPath(path);
        Assert.NotNull(go);
        return go;
    }

    static string Text(string path) { return Find(path).GetComponent<UILabel>().text; }
    static bool Shown(string path) { return Find(path).activeInHierarchy; }
    static float Y(string path) { return Find(path).transform.localPosition.y; }
    static int Mission(MissionType type, int level) { return User.missionData[(int)type][level]; }
    static bool ShopOpen(InGameManager game) { return game.premiumShopMenu.gameObject.activeSelf; }

    static void Event(UserInfo u, int index)
    {
        u.eventType = index;
        u.remainEventTime = 180f;
    }

    // ------------------------------------------------------------------ J06

    [Fact]
    public void J06_SellStonesAndStorage()
    {
        InGameManager game = Play(u =>
        {
            u.coin = 1000;
            u.storageLevel = 1;
            u.stoneCounts[0] = 250;
            u.stoneCounts[1] = 35;
            u.stoneCounts[2] = 10;
            u.dailyMissionIndex = 5; // Sales: 5000 coins
            u.updateDailyMissionTime = DateTime.UtcNow.ToBinary();
            u.dailyMissionSuccessValue = 5000;
        });
        Device.Tap(game.buildings[0]);
        Assert.True(game.sellStoneMenu.activeSelf);
        Assert.Equal("250", Text(Sell + "0/CountLabel"));
        Assert.Equal("1.25K", Text(Sell + "0/OnAllSellButton/CoinLabel"));
        Assert.Equal("125", Text(Sell + "0/On10SellButton/CoinLabel"));

        Device.Tap(Sell + "1/On10SellButton");
        Assert.Equal(32UL, User.stoneCounts[1]);
        Assert.Equal(1024UL, User.coin);

        Device.Tap(Sell + "2/SellLockButton");
        Assert.True(Shown(Sell + "2/SellLockButton/LockIcon"));
        Assert.Equal("1.5K", Text("SellStoneMenu/AllSellButton/CoinLabel"));
        Device.Tap("SellStoneMenu/AllSellButton");
        Assert.Equal(2530UL, User.coin);
        Assert.Equal("2.53K", game.coinLabel.text);
        Assert.Equal(new ulong[] { 0, 0, 10 }, User.stoneCounts.Take(3));
        Assert.Equal(1530UL, User.missionMiningSales);
        Assert.Equal(1, Mission(MissionType.MiningSales, 0));
        Assert.Equal(5000 - 1530, User.dailyMissionSuccessValue);
        Assert.Equal("10/750", Text("SellStoneMenu/Storage/CountLabel"));

        Device.Tap("SellStoneMenu/Storage/UpgradeButton");
        Assert.Equal(2530UL - 480, User.coin);
        Assert.Equal(2, User.storageLevel);
        Assert.Equal(1125UL, game.maxStorageCount);
        Assert.Equal("LV3", Text("SellStoneMenu/Storage/LevelLabel"));
        Assert.Equal("768", Text("SellStoneMenu/Storage/UpgradeButton/CostLabel"));
        Assert.Equal(1, Mission(MissionType.StorageSizeOver, 0));
    }

    [Theory]
    [InlineData(-1, "50", "80", false)]  // no event
    [InlineData(0, "75", "80", true)]    // coal +50%
    [InlineData(2, "65", "104", true)]   // common ores (group 0) +30%
    public void SellPrice_FollowsPriceEvent(int eventIndex, string coal, string copper, bool mark)
    {
        InGameManager game = Play(u =>
        {
            u.stoneCounts[0] = 10;
            u.stoneCounts[1] = 10;
            Event(u, eventIndex);
        });
        Device.Tap(game.buildings[0]);
        Assert.Equal(coal, Text(Sell + "0/OnAllSellButton/CoinLabel"));
        Assert.Equal(copper, Text(Sell + "1/OnAllSellButton/CoinLabel"));
        Assert.Equal(mark, Shown(Sell + "0/EventBG"));

        Device.Tap(Sell + "0/OnAllSellButton");
        Assert.Equal(ulong.Parse(coal), User.coin);
        Assert.Equal(0UL, User.stoneCounts[0]);
    }

    [Fact]
    public void SellTenth_RoundsDownToNothing()
    {
        InGameManager game = Play(u => u.stoneCounts[0] = 9);
        Device.Tap(game.buildings[0]);
        Assert.Equal("0", Text(Sell + "0/On10SellButton/CoinLabel"));
        Assert.False(Device.Tap(Sell + "0/On10SellButton"));
        Assert.Equal(9UL, User.stoneCounts[0]);
        Assert.Equal(0UL, User.coin);
        // A row with nothing in stock cannot sell at all.
        Assert.False(Device.Tap(Sell + "1/OnAllSellButton"));
    }

    [Fact]
    public void LockedRow_KeptOutOfSellingAndTotal()
    {
        InGameManager game = Play(u =>
        {
            u.stoneCounts[0] = 10;
            u.stoneCounts[1] = 10;
        });
        Device.Tap(game.buildings[0]);
        Assert.Equal("130", Text("SellStoneMenu/AllSellButton/CoinLabel"));
        Device.Tap(Sell + "0/SellLockButton");
        Assert.Equal("80", Text("SellStoneMenu/AllSellButton/CoinLabel"));
        Assert.True(User.stoneSellLocks[0]);

        Device.Tap(Sell + "0/OnAllSellButton");
        Device.Tap(Sell + "0/On10SellButton");
        Assert.Equal(10UL, User.stoneCounts[0]);
        Device.Tap("SellStoneMenu/AllSellButton");
        Assert.Equal(80UL, User.coin);
        Assert.Equal(10UL, User.stoneCounts[0]);

        // The lock is kept when the menu opens again.
        Device.Tap("SellStoneMenu/CloseButton");
        Device.Tap(game.buildings[0]);
        Assert.True(Shown(Sell + "0/SellLockButton/LockIcon"));
        Assert.Equal("0", Text("SellStoneMenu/AllSellButton/CoinLabel"));
    }

    [Fact]
    public void CoinCap_RefusesSale()
    {
        ulong start = Common.maxStoneCount - 40;
        InGameManager game = Play(u =>
        {
            u.coin = start;
            u.stoneCounts[0] = 10;
        });
        Device.Tap(game.buildings[0]);
        // A tenth (5 coins) stays under the cap and is sold.
        Device.Tap(Sell + "0/On10SellButton");
        Assert.Equal(start + 5, User.coin);

        // The rest (45 coins) would pass it: nothing is sold and a dialog says so.
        Device.Tap(Sell + "0/OnAllSellButton");
        Assert.Equal(start + 5, User.coin);
        Assert.Equal(9UL, User.stoneCounts[0]);
        Assert.Equal(string.Format(StringDatabase.GetString("UI_CanNotGetAnyMoreDesc"), StringDatabase.GetString("UI_Gold")),
            Text("DialogController(Clone)/Context"));
    }

    [Fact]
    public void StorageUpgrade_CompoundsCostAndCapacity()
    {
        InGameManager game = Play(u => u.coin = 800);
        Device.Tap(game.buildings[0]);
        Assert.Equal("300", Text("SellStoneMenu/Storage/UpgradeButton/CostLabel"));
        Device.Tap("SellStoneMenu/Storage/UpgradeButton");
        Assert.Equal(750UL, game.maxStorageCount);
        Assert.Equal("480", Text("SellStoneMenu/Storage/UpgradeButton/CostLabel"));
        Device.Tap("SellStoneMenu/Storage/UpgradeButton");
        Assert.Equal(1125UL, game.maxStorageCount);
        Assert.Equal(20UL, User.coin);

        // 768 coins are needed now: the shop opens instead.
        Device.Tap("SellStoneMenu/Storage/UpgradeButton");
        Assert.Equal(2, User.storageLevel);
        Assert.Equal(20UL, User.coin);
        Assert.True(ShopOpen(game));
    }

    [Fact]
    public void StorageUpgrade_LastLevelKeepsLastBuilding()
    {
        InGameManager game = Play(u =>
        {
            u.storageLevel = 29;
            u.coin = 1000000000;
        });
        Assert.True(game.buildings[3].activeSelf);
        Device.Tap(game.buildings[3]);
        Device.Tap("SellStoneMenu/Storage/UpgradeButton");
        Assert.Equal(30, User.storageLevel);
        Assert.Equal(new[] { false, false, false, true }, game.buildings.Select(b => b.activeSelf));
        Assert.Equal("[ff0000]MAX[-]", Text("SellStoneMenu/Storage/UpgradeButton/CostLabel"));

        ulong coin = User.coin;
        Device.Tap("SellStoneMenu/Storage/UpgradeButton");
        Assert.Equal(30, User.storageLevel);
        Assert.Equal(coin, User.coin);
    }

    // ------------------------------------------------------------------ J07

    [Fact]
    public void J07_DrillUpgrades()
    {
        InGameManager game = Play(u =>
        {
            u.coin = 2000;
            u.stoneCounts[1] = 50;
            u.drillLevels[(int)DrillPartsType.Screw][0] = 10;
            u.drillLevels[(int)DrillPartsType.Base][1] = 1;
            u.equipDrillParts[(int)DrillPartsType.Base] = 1;
            Event(u, 7); // drill upgrades +30%
        });
        Device.Tap("World/Drill");
        Assert.True(game.drillMenu.activeSelf);
        Assert.True(Shown("DrillMenu/UpLayer/Tabs/Screw/Selected"));
        Assert.Equal("LV10", Text(Drill + "0/LevelLabel"));
        Assert.True(Shown(Drill + "2/LockIcon"));
        Assert.Equal("50", Text(Drill + "1/OnBuyButton/Value"));

        Device.Tap(Drill + "1/OnBuyButton");
        Assert.Equal(0UL, User.stoneCounts[1]);
        Assert.Equal(1, User.GetDrillLevel(DrillPartsType.Screw, 1));
        Assert.True(Shown(Drill + "1/OnUpgradeButton"));
        Assert.Equal("650", Text(Drill + "1/OnUpgradeButton/CostLabel"));

        Assert.Equal(0, Mission(MissionType.DrillPower, 1));
        Device.Tap(Drill + "1");
        Assert.Equal(1, User.GetEquipDrillParts(DrillPartsType.Screw));
        Assert.Equal("52", Text("DrillMenu/UpLayer/DrillPowerLabel"));
        Assert.Equal(1, Mission(MissionType.DrillPower, 1));

        Device.Tap(Drill + "1/OnUpgradeButton");
        Assert.Equal(1350UL, User.coin);
        Assert.Equal(2, User.GetDrillLevel(DrillPartsType.Screw, 1));
        Assert.Equal("57", Text("DrillMenu/UpLayer/DrillPowerLabel"));
        Assert.Equal("747", Text(Drill + "1/OnUpgradeButton/CostLabel"));

        Device.Tap("DrillMenu/UpLayer/Tabs/Base");
        Assert.Equal(StringDatabase.GetString("UI_Drill_Base_0"), Text(Drill + "0/NameLabel"));
        Device.Tap("DrillMenu/UpLayer/CloseButton");
        Assert.False(game.drillMenu.activeSelf);
        Assert.True(game.mainCameraObj.GetComponent<Camera>().enabled);
    }

    [Fact]
    public void LockLine_MovesWhenPreviousPartReachesFrontLevel()
    {
        Play(u =>
        {
            u.coin = 100000;
            u.drillLevels[(int)DrillPartsType.Screw][0] = 9;
        });
        Device.Tap("World/Drill");
        string line = Drill + "LockLimitLine(Clone)";
        Assert.Equal("LV10", Text(line + "/BlockLabel"));
        Assert.Equal(-125f, Y(line));
        Assert.Equal(-250f, Y(Drill + "1"));
        Assert.True(Shown(Drill + "1/LockIcon"));
        Assert.False(Shown(Drill + "1/OnBuyButton"));

        Device.Tap(Drill + "0/OnUpgradeButton");
        Assert.Equal(10, User.GetDrillLevel(DrillPartsType.Screw, 0));
        Assert.Equal(-250f, Y(line));
        Assert.Equal(-125f, Y(Drill + "1"));
        Assert.True(Shown(Drill + "1/OnBuyButton"));
        Assert.False(Shown(Drill + "1/LockIcon"));
        Assert.True(Shown(Drill + "2/LockIcon"));
    }

    [Fact]
    public void DrillRow_RefusesWhenShort()
    {
        InGameManager game = Play(u =>
        {
            u.coin = 10;
            u.stoneCounts[4] = 199;
            u.drillLevels[(int)DrillPartsType.Screw][0] = 50;
            u.drillLevels[(int)DrillPartsType.Screw][1] = 10;
        });
        Device.Tap("World/Drill");
        // At its max level a part shows MAX and does not upgrade.
        Assert.Equal("[ff0000]MAX[-]", Text(Drill + "0/OnUpgradeButton/CostLabel"));
        Device.Tap(Drill + "0/OnUpgradeButton");
        Assert.Equal(50, User.GetDrillLevel(DrillPartsType.Screw, 0));
        // 199 of the 200 stones: no purchase.
        Device.Tap(Drill + "2/OnBuyButton");
        Assert.Equal(0, User.GetDrillLevel(DrillPartsType.Screw, 2));
        Assert.Equal(199UL, User.stoneCounts[4]);
        Assert.False(ShopOpen(game));
        // Too few coins: the shop opens.
        Device.Tap(Drill + "1/OnUpgradeButton");
        Assert.Equal(10, User.GetDrillLevel(DrillPartsType.Screw, 1));
        Assert.Equal(10UL, User.coin);
        Assert.True(ShopOpen(game));
    }

    [Fact]
    public void EquipBase_ChangesDrillPower()
    {
        InGameManager game = Play(u => u.drillLevels[(int)DrillPartsType.Base][1] = 1);
        Device.Tap("World/Drill");
        Device.Tap("DrillMenu/UpLayer/Tabs/Base");
        Assert.Equal("11", Text("DrillMenu/UpLayer/DrillPowerLabel"));
        Device.Tap(Drill + "1");
        Assert.Equal(1, User.GetEquipDrillParts(DrillPartsType.Base));
        Assert.Equal("13", Text("DrillMenu/UpLayer/DrillPowerLabel"));
        Assert.Equal(13f, game.totalDrillPower, 3);
        // A part not owned is not equipped.
        Device.Tap(Drill + "2");
        Assert.Equal(1, User.GetEquipDrillParts(DrillPartsType.Base));
    }

    // ------------------------------------------------------------------ J08

    [Fact]
    public void J08_Miners()
    {
        InGameManager game = Play(u =>
        {
            u.coin = 2000;
            u.unitIndexInSlots[0] = 0;
        });
        Device.Tap("Buttons/UnitIcon");
        Assert.True(game.unitMenu.activeSelf);
        Assert.Equal("500", Text(Slots + "1/Lock/CoinLabel"));
        Assert.Equal("1K", Text(Units + "1/BuyButton/PriceLabel"));

        Device.Tap(Units + "1/BuyButton");
        Assert.Equal(1000UL, User.coin);
        Assert.Equal(1, User.GetUnitLevel(1));
        Assert.Equal(1, Mission(MissionType.MinerCount, 0));

        Device.Tap(Slots + "1");
        Device.Tap("DialogController(Clone)/ButtonGrid/ConfirmButton");
        Assert.Equal(500UL, User.coin);
        Assert.Equal(-1, User.unitIndexInSlots[1]);
        Assert.Equal(1, Mission(MissionType.MinerSlot, 0));

        Device.Tap(Units + "1/EquipButton");
        Device.Tap(Slots + "1");
        Assert.Equal(1, User.unitIndexInSlots[1]);
        Assert.True(Shown(Units + "1/EquipGroup"));
        Assert.Equal(0.7f, game.totalMiningCountPerSec[0], 4);
        Assert.Equal(0.1f, game.totalMiningCountPerSec[2], 4);
        Assert.True(Shown("MapGroup/Ground(Clone)/Units/1/Worker_1(Clone)"));

        Device.Tap(Units + "1/OnUpgradeButton");
        Assert.Equal(200UL, User.coin);
        Assert.Equal(2, User.GetUnitLevel(1));
        Assert.Equal(1UL, User.missionUnitUpgrade);
        Assert.Equal(0.11f, game.totalMiningCountPerSec[2], 4);
        Assert.Equal("LV2", Text(Slots + "1/UnitIcon/Level"));

        Device.Tap(Units + "1");
        Assert.True(Shown("UnitMenu/UnitInfoDialog"));
        Assert.Equal("LV2", Text("UnitMenu/UnitInfoDialog/Name/Level"));
        Assert.Equal("335", Text("UnitMenu/UnitInfoDialog/ButtonAnchor/Grid/OnUpgradeButton/CoinLabel"));
    }

    [Theory]
    [InlineData(1, 1000, 5, "Coin", 1, 0, 5)]     // bought with coins
    [InlineData(3, 50, 30, "Dia", 1, 50, 0)]      // bought with dia
    [InlineData(3, 5000, 29, "Dia", 0, 5000, 29)] // a dia short: the shop opens
    public void UnitBuy_PaysCoinOrDia(int unit, int coin, int dia, string icon, int level, int coinLeft, int diaLeft)
    {
        InGameManager game = Play(u =>
        {
            u.coin = (ulong)coin;
            u.dia = (ulong)dia;
        });
        Device.Tap("Buttons/UnitIcon");
        Assert.Equal(icon, Find(Units + unit + "/BuyButton/PriceLabel/Icon").GetComponent<UISprite>().spriteName);
        Device.Tap(Units + unit + "/BuyButton");
        Assert.Equal(level, User.GetUnitLevel(unit));
        Assert.Equal((ulong)coinLeft, User.coin);
        Assert.Equal((ulong)diaLeft, User.dia);
        Assert.Equal(level == 0, ShopOpen(game));
        Assert.Equal(level == 1, Shown(Units + unit + "/EquipButton"));
    }

    [Theory]
    [InlineData(-1, 30)]
    [InlineData(9, 39)]  // unit upgrades +30%
    [InlineData(10, 21)] // unit upgrades -30%
    public void UnitUpgradeCost_FollowsEvent(int eventIndex, int cost)
    {
        Play(u =>
        {
            u.coin = 100;
            Event(u, eventIndex);
        });
        Device.Tap("Buttons/UnitIcon");
        Assert.Equal(cost.ToString(), Text(Units + "0/OnUpgradeButton/CoinLabel"));
        Device.Tap(Units + "0");
        Assert.Equal(cost.ToString(), Text("UnitMenu/UnitInfoDialog/ButtonAnchor/Grid/OnUpgradeButton/CoinLabel"));
        Device.Tap("UnitMenu/UnitInfoDialog/ButtonAnchor/Grid/OnUpgradeButton");
        Assert.Equal(2, User.GetUnitLevel(0));
        Assert.Equal((ulong)(100 - cost), User.coin);
    }

    [Theory]
    [InlineData(1230, -1, 0)]     // 1234 shows as 1.23K and 1230 is charged
    [InlineData(1229, -10, 1229)] // short of the shown price: the shop opens
    public void SlotOpening_ChargesShownPrice(int coin, int slotCode, int coinLeft)
    {
        InGameManager game = Play(u => u.coin = (ulong)coin);
        GameDataBase.GetInstance().gameDatabase["Slot_1"] = "1234";
        Device.Tap("Buttons/UnitIcon");
        Assert.Equal("1.23K", Text(Slots + "1/Lock/CoinLabel"));
        Device.Tap(Slots + "1");
        Device.Tap("DialogController(Clone)/ButtonGrid/ConfirmButton");
        Assert.Equal(slotCode, User.unitIndexInSlots[1]);
        Assert.Equal((ulong)coinLeft, User.coin);
        Assert.Equal(slotCode == -10, Shown(Slots + "1/Lock"));
        Assert.Equal(slotCode == -10, ShopOpen(game));
    }

    [Fact]
    public void Equip_OneUnitNeverInTwoSlots()
    {
        InGameManager game = Play(u =>
        {
            u.unitLevels[1] = 1;
            u.unitIndexInSlots[0] = 0;
            u.unitIndexInSlots[1] = 1;
        });
        Device.Tap("Buttons/UnitIcon");
        Device.Tap(Units + "0/EquipButton");
        Device.Tap(Slots + "1");
        Assert.Equal(new[] { -1, 0 }, User.unitIndexInSlots.Take(2));
        Assert.False(Shown(Slots + "0/UnitIcon"));
        Assert.True(Shown(Units + "0/EquipGroup"));
        Assert.False(Shown(Units + "1/EquipGroup"));
        Assert.Equal(0.3f, game.totalMiningCountPerSec[0], 4);
        Assert.Equal(0f, game.totalMiningCountPerSec[2]);
    }

    // ------------------------------------------------------------------ J09

    static InGameManager Cave(bool miner, float chest, float mound)
    {
        InGameManager game = Play(u => { if (miner) u.unitIndexInSlots[0] = 0; }, 20);
        game.eventManager.apearBoxPerb = chest;
        game.eventManager.apearDiaPerb = -1f;
        game.eventManager.apearStoneMountPerb = mound;
        return game;
    }

    /// <summary>Drags the map down floor by floor, as slowly as a player looks at each.</summary>
    static void ScrollDown(int floors)
    {
        for (int i = 0; i < floors; i++)
        {
            Device.Scroll(-InGameManager.FloorHeight);
            Device.Step(0.4f);
        }
    }

    static CaveGroundController Ground(InGameManager game, int floor)
    {
        return game.floorGroundConts.Single(g => g.floorIndex == floor && g.gameObject.activeSelf);
    }

    [Fact]
    public void J09_CaveFloorsChestsAndStoneMounds()
    {
        InGameManager game = Cave(true, 1f, 1f);
        ScrollDown(11);
        Assert.True(Ground(game, 8).units[0][0].gameObject.activeInHierarchy);
        // Chests from floor 10 on (three at most on floor 20), mounds apart from them.
        Assert.Equal(new[] { 10, 11, 12 }, game.floorGroundConts.Where(g => g.gameObject.activeSelf && g.chestObject.activeSelf).Select(g => g.floorIndex).OrderBy(f => f));
        Assert.Equal(new[] { 14 }, game.floorGroundConts.Where(g => g.gameObject.activeSelf && g.stoneMount.gameObject.activeSelf).Select(g => g.floorIndex));

        Device.Tap(Ground(game, 10).chestObject);
        Assert.Equal(1000UL, User.coin);
        Assert.Equal(1, User.missionFindBox);
        Assert.Equal(1, Mission(MissionType.FindingBox, 0));
        Assert.False(Ground(game, 10).chestObject.activeSelf);

        GameObject mound = Ground(game, 14).stoneMount.gameObject;
        ulong coal = User.stoneCounts[0];
        for (int i = 0; i < 10; i++)
            Device.Tap(mound);
        Assert.False(mound.activeSelf);
        Assert.InRange(User.stoneCounts[0] - coal, 360UL, 366UL);
    }

    [Fact]
    public void ChestSpawnGates()
    {
        EventManager events = Cave(false, 1f, -1f).eventManager;
        Assert.Null(events.GetChestData(9, false));   // above floor 10
        Assert.Null(events.GetChestData(19, false));  // the floor just dug
        ChestData chest = events.GetChestData(18, false);
        Assert.NotNull(chest);
        Assert.Same(chest, events.GetChestData(18, false));
        Assert.Null(events.GetChestData(17, false));  // within 0.3 s of the last one
        Device.Step(0.4f);
        Assert.NotNull(events.GetChestData(17, false));
        Device.Step(0.4f);
        Assert.NotNull(events.GetChestData(16, false)); // the third: two on floor 20, plus one
        Device.Step(0.4f);
        Assert.Null(events.GetChestData(15, false));
        // The tutorial's chest passes every gate.
        Assert.NotNull(events.GetChestData(3, true));
    }

    [Fact]
    public void MoundSpawnGates()
    {
        EventManager events = Cave(false, 1f, 1f).eventManager;
        Assert.NotNull(events.GetChestData(14, true));
        Assert.Null(events.GetStoneMountData(13, false)); // next to the chest
        Assert.Null(events.GetStoneMountData(15, false));
        Assert.Null(events.GetStoneMountData(9, false));  // above floor 10
        Device.Step(0.4f);
        Assert.NotNull(events.GetStoneMountData(17, false));
        // Mounds and chests keep their own spacing.
        Assert.Null(events.GetStoneMountData(11, false));
        Assert.NotNull(events.GetChestData(12, false));
        Device.Step(0.4f);
        Assert.NotNull(events.GetStoneMountData(10, false));
        Device.Step(0.4f);
        Assert.Null(events.GetStoneMountData(16, false)); // next to the mound on 17
        Assert.Null(events.GetStoneMountData(18, false));
    }

    [Theory]
    [InlineData(false, 1000, 0)]
    [InlineData(true, 0, 1)]
    public void Chest_PaysOnce(bool diaChest, int coin, int dia)
    {
        InGameManager game = Cave(false, 1f, -1f);
        game.eventManager.apearDiaPerb = diaChest ? 2f : -1f;
        ScrollDown(6);
        CaveGroundController ground = Ground(game, 10);
        Device.Tap(ground.chestObject);
        Assert.Equal((ulong)coin, User.coin);
        Assert.Equal((ulong)dia, User.dia);
        Assert.True((diaChest ? game.chestOpenDiaEffect : game.chestOpenCoinEffect).activeSelf);

        // The opened chest is gone, also after the floor comes round again.
        game.eventManager.apearBoxPerb = -1f;
        ground.OnOpenChestBox();
        ScrollDown(10);
        Device.Scroll(InGameManager.FloorHeight);
        Device.Step(0.4f);
        Assert.False(Ground(game, 10).chestObject.activeSelf);
        Assert.Equal((ulong)coin, User.coin);
        Assert.Equal((ulong)dia, User.dia);
        Assert.Equal(1, User.missionFindBox);
    }

    [Theory]
    [InlineData(true, 360, 120)]
    [InlineData(false, 10, 0)]
    public void Mound_BreaksAfterTenTaps(bool miner, int coal, int copper)
    {
        InGameManager game = Cave(miner, -1f, 1f);
        ScrollDown(6);
        StoneMountController mound = Ground(game, 10).stoneMount;
        StoneMountData data = mound.stoneMountData;
        for (int i = 0; i < 9; i++)
            Device.Tap(mound.gameObject);
        Assert.True(mound.gameObject.activeSelf);
        Assert.Equal(10f, data.currentDamage);

        ulong[] before = (ulong[])User.stoneCounts.Clone();
        Device.Tap(mound.gameObject);
        Assert.False(mound.gameObject.activeSelf);
        // 60 s of the miners' output on floor 20 (a mining tick may fall into the tap), else 10 coal.
        int tick = miner ? 1 : 0;
        Assert.InRange(User.stoneCounts[0] - before[0], (ulong)coal, (ulong)(coal + 6 * tick));
        Assert.InRange(User.stoneCounts[1] - before[1], (ulong)copper, (ulong)(copper + 2 * tick));
        // The broken mound is dropped: the floor rolls anew.
        game.eventManager.apearStoneMountPerb = -1f;
        Assert.Null(game.eventManager.GetStoneMountData(10, false));
    }
}
