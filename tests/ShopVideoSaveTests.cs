// J14 premium shop, J15 reward videos, J16 offline reward and save, and their rules.
// Cool-downs, speed x2 and time away run on the wall clock (DateTime.UtcNow), so the tests move the
// saved start times back instead of waiting.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopVideoSaveTests : GameTest
{
    const string Confirm = "DialogController(Clone)/ButtonGrid/ConfirmButton";
    const string GoldVideo = "BottomLeftAnchor/RewardVideoButton";
    const string SpeedVideo = "BottomLeftAnchor/SpeedX2Button";

    static UserInfo User { get { return Common.mainUserInfo; } }

    /// <summary>A returning player on floor 3 with the first miner (0.3 and 0.1 stones per second and
    /// floor, 6.9 gold a second), digging a floor that outlasts the test, a second into Play (the
    /// start's offline check and the missions done).</summary>
    static InGameManager Play(Action<UserInfo> setUp = null)
    {
        InGameManager game = StartReturningPlayer(u =>
        {
            u.currentFloor = 3;
            u.remainFloorDur = 100000;
            u.unitIndexInSlots[0] = 0;
            if (setUp != null) setUp(u);
        });
        Device.Step(1f);
        return game;
    }

    /// <summary>The texts of the open dialogs.</summary>
    static string Dialogs()
    {
        return string.Join(" | ", Device.ActiveLabels()
            .Where(l => l.Key.Contains("DialogController(Clone)/Context")).Select(l => l.Value));
    }

    static void WatchVideo(string button)
    {
        Device.Tap(button);
        Device.Tap(Confirm);
        Device.Step(2f);
    }

    static void Buy(string row)
    {
        Device.Tap("PremiumShop/ScrollView/" + row + "/BuyButton");
    }

    static float RemainTime(int item)
    {
        return item == 0 ? User.shopDiggingUPRemainTime : item == 1 ? User.shopDrillUPRemainTime : User.shopOpenChestRemainTime;
    }

    static void SetRemainTime(int item, float time)
    {
        if (item == 0) User.shopDiggingUPRemainTime = time;
        else if (item == 1) User.shopDrillUPRemainTime = time;
        else User.shopOpenChestRemainTime = time;
    }

    /// <summary>What the item changes: the first stone's mining rate, the drill amp, or the boxes
    /// opened on their own in 1.5 s.</summary>
    static float Effect(InGameManager game, int item)
    {
        if (item == 0) return game.totalMiningCountPerSec[0];
        if (item == 1) return game.totalAmp;
        int before = User.missionFindBox;
        Device.Step(1.5f);
        return User.missionFindBox - before;
    }

    // ---------------------------------------------------------------- J14 premium shop

    [Fact]
    public void J14_PremiumShop()
    {
        InGameManager game = Play(u => u.dia = 200);
        GameDataBase data = GameDataBase.GetInstance();

        Device.Tap("TopRightAnchor/ShopButton");
        Assert.Equal(data.helpItemDatabase.Count + data.shopDatase.Count + data.packageDatase.Count,
            game.premiumShopMenu.itemRoot.childCount);
        Assert.Equal("+50% 00:30:00", Text("ScrollView/Help_0/DescLabel"));
        Assert.Equal("$0.99", Text("ScrollView/Shop_0/BuyButton/PriceLabel"));

        // Help items: dia pays, each timer starts and the item works at once.
        Buy("Help_0");
        Buy("Help_1");
        Buy("Help_2");
        Assert.Equal(200UL - 30 - 30 - 50, User.dia);
        Assert.InRange(User.shopDiggingUPRemainTime, 1799f, 1800f);
        Assert.InRange(User.shopDrillUPRemainTime, 1799f, 1800f);
        Assert.InRange(User.shopOpenChestRemainTime, 3599f, 3600f);
        Assert.Equal(0.45f, game.totalMiningCountPerSec[0], 4);
        Assert.Equal(1.1f, game.totalAmp, 4);
        Assert.Equal("90", game.diaLabel.text);
        Device.Step(1.1f);
        Assert.StartsWith("+50% 00:29:5", Text("ScrollView/Help_0/DescLabel"));

        // A dia pack goes to billing, which answers unpaid: nothing is granted.
        Buy("Shop_0");
        Assert.Equal(90UL, User.dia);
        Assert.Equal("The payment was not completed.", Dialogs());
    }

    [Fact]
    public void HelpItem_WithTooFewDia_BuysNothing()
    {
        InGameManager game = Play(u => u.dia = 29);
        Device.Tap("TopRightAnchor/ShopButton");

        Buy("Help_0");

        Assert.Equal(29UL, User.dia);
        Assert.Equal(float.MinValue, User.shopDiggingUPRemainTime);
        Assert.Equal(0.3f, game.totalMiningCountPerSec[0], 4);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    public void HelpItem_WorksUntilItsTimerRunsOut(int item)
    {
        InGameManager game = Play(u => u.dia = 100);
        // Every roll opens a box, one roll a second.
        GameDataBase.GetInstance().autoOpenChestBoxPer = 1f;
        GameDataBase.GetInstance().autoOpenChestBoxRemainTime = 1f;
        float off = Effect(game, item);
        Device.Tap("TopRightAnchor/ShopButton");

        Buy("Help_" + item);
        Assert.True(Effect(game, item) > off);

        SetRemainTime(item, 0.01f);
        Device.Step(0.2f);
        Assert.Equal(float.MinValue, RemainTime(item));
        Assert.Equal(off, Effect(game, item));
    }

    [Theory]
    [InlineData("Package_0", false)]
    [InlineData("Package_0", true)]
    [InlineData("Shop_0", true)]
    public void MoneyPurchase_GrantsOnlyWhatBillingAnswersPaid(string row, bool paid)
    {
        Play();
        Velrovo.VelrovoIABManager.SetTestPaid(paid);
        Device.Tap("TopRightAnchor/ShopButton");
        ulong coin = User.coin;

        Buy(row);

        // Package_0: 300 dia, 10000 gold, an hour on each help item; Shop_0: 100 dia.
        bool package = row == "Package_0";
        Assert.Equal(paid ? (package ? 300UL : 100UL) : 0UL, User.dia);
        Assert.Equal(coin + (paid && package ? 10000UL : 0UL), User.coin);
        Assert.Equal(paid && package, User.shopDiggingUPRemainTime > 3599f);
        Assert.Equal(paid ? "" : "The payment was not completed.", Dialogs());
    }

    // ---------------------------------------------------------------- J15 reward videos

    [Fact]
    public void J15_RewardVideos()
    {
        InGameManager game = Play();
        ulong coin = User.coin;

        // Gold: the offer (floor 3 mines less than the 5000 minimum), the ad, the payout, the cool-down.
        Device.Tap(GoldVideo);
        Assert.Equal("Watch a video to get 5K gold?", Dialogs());
        Device.Tap(Confirm);
        Assert.True(game.loadingUI.activeSelf);
        Device.Step(2f);
        Assert.False(game.loadingUI.activeSelf);
        Assert.Equal(coin + 5000, User.coin);
        Assert.True(game.rewardVideoRemainTimeLabel.gameObject.activeInHierarchy);
        Assert.StartsWith("09:5", game.rewardVideoRemainTimeLabel.text);

        // Speed x2: twice the time scale for 30 minutes, the label counts down, then it ends.
        WatchVideo(SpeedVideo);
        Assert.Equal(2f, Time.timeScale);
        Assert.StartsWith("29:5", game.gameSpeedX2RemainTimeLabel.text);
        Assert.False(game.gameSpeedX2Button.GetComponent<UIButton>().enabled);
        User.SetShowSpeedX2VideoTime(DateTime.UtcNow.AddMinutes(-10));
        Device.Step(0.1f);
        Assert.StartsWith("19:5", game.gameSpeedX2RemainTimeLabel.text);
        User.SetShowSpeedX2VideoTime(DateTime.UtcNow.AddMinutes(-30));
        Device.Step(0.1f);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(game.gameSpeedX2RemainTimeLabel.gameObject.activeInHierarchy);
        Assert.True(game.gameSpeedX2Button.GetComponent<UIButton>().enabled);
    }

    [Theory]
    [InlineData(996000UL, false)]
    [InlineData(994000UL, true)]
    public void GoldVideo_RefusesGoldPastTheCapBeforeTheAdAndAtPayout(ulong coin, bool offered)
    {
        ulong cap = Common.maxStoneCount;
        try
        {
            Play(u => u.coin = coin);
            // coin + 5000 (the reward on floor 3) is checked before the ad, and again at payout
            // after gold rose while the ad played.
            Common.maxStoneCount = 1000000;

            Device.Tap(GoldVideo);
            if (offered)
            {
                Assert.Equal("Watch a video to get 5K gold?", Dialogs());
                Device.Tap(Confirm);
                User.coin += 2000;
                Device.Step(2f);
            }

            Assert.Equal(coin + (offered ? 2000UL : 0UL), User.coin);
            Assert.Equal("You cannot hold any more Gold.", Dialogs());
        }
        finally
        {
            Common.maxStoneCount = cap;
        }
    }

    [Fact]
    public void GoldVideo_WaitsOutItsCoolDownAfterARestart()
    {
        InGameManager game = Play(u => u.SetShowRewardVideoTime(DateTime.UtcNow.AddMinutes(-9)));
        Device.Step(0.1f);
        Assert.StartsWith("00:5", game.rewardVideoRemainTimeLabel.text);
        Device.Tap(GoldVideo);
        Assert.Equal("", Dialogs());

        User.SetShowRewardVideoTime(DateTime.UtcNow.AddMinutes(-10));
        Device.Step(0.1f);
        Assert.False(game.rewardVideoRemainTimeLabel.gameObject.activeInHierarchy);
        Device.Tap(GoldVideo);
        Assert.Equal("Watch a video to get 5K gold?", Dialogs());
    }

    [Theory]
    [InlineData(GoldVideo, AdMobMediationManager.AdsResult.Failed)]
    [InlineData(GoldVideo, AdMobMediationManager.AdsResult.Closed)]
    [InlineData(SpeedVideo, AdMobMediationManager.AdsResult.Failed)]
    [InlineData(SpeedVideo, AdMobMediationManager.AdsResult.Closed)]
    public void FailedOrClosedAd_GivesNothing_OnlyAFailureIsTold(string button, AdMobMediationManager.AdsResult result)
    {
        InGameManager game = Play();
        AdMobMediationManager.Instance.testResult = result;
        ulong coin = User.coin;

        WatchVideo(button);

        Assert.Equal(coin, User.coin);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(game.loadingUI.activeSelf);
        Assert.Equal(0L, User.showRewardVideoTime);
        Assert.Equal(0L, User.showSpeedX2VideoTime);
        Assert.Equal(result == AdMobMediationManager.AdsResult.Failed, Dialogs().Contains("No video ad available."));
    }

    [Theory]
    [InlineData(5, true)]
    [InlineData(31, false)]
    public void SpeedX2_ComesBackAfterARestartWithinItsTime(int minutesAgo, bool running)
    {
        InGameManager game = Play(u => u.SetShowSpeedX2VideoTime(DateTime.UtcNow.AddMinutes(-minutesAgo)));
        Device.Step(0.1f);

        Assert.Equal(running ? 2f : 1f, Time.timeScale);
        Assert.Equal(running, game.gameSpeedX2RemainTimeLabel.gameObject.activeInHierarchy);
        Assert.Equal(!running, game.gameSpeedX2Button.GetComponent<UIButton>().enabled);
        if (running)
            Assert.StartsWith("24:5", game.gameSpeedX2RemainTimeLabel.text);
    }

    // ---------------------------------------------------------------- J16 offline reward and save

    [Fact]
    public void J16_OfflineRewardAndSave()
    {
        Play();
        Device.Step(2f);

        // Saved on pause: a fresh start (the paused app was ended) loads it.
        Device.Pause(true);
        ulong stones = User.stoneCounts[0];
        ulong coin = User.coin;
        Assert.True(stones > 0);
        StartToPlay();
        Assert.Equal(stones, User.stoneCounts[0]);
        Assert.Equal(3, User.currentFloor);
        Assert.Equal(coin, User.coin);
        Device.Step(1f);
        Assert.Equal("", Dialogs());

        // Two hours away: 6.9 gold a second x 7200 s x 0.06 = 2980.8, paid as shown ("2.98K").
        Device.Pause(true);
        User.gameOffTime = DateTime.UtcNow.AddHours(-2).ToBinary();
        Device.Pause(false);
        Assert.Equal(coin + 2980, User.coin);
        Assert.Contains("2.98K", Dialogs());

        // Saved on quit and loaded at the next start.
        Device.Quit();
        StartToPlay();
        Assert.Equal(coin + 2980, User.coin);
    }

    [Theory]
    [InlineData(30, 0UL)]
    [InlineData(3 * 86400, 35700UL)]
    public void OfflineGold_NoneUnderAMinute_CappedAtADay_PaidOnce(int secondsAway, ulong gold)
    {
        Play();
        ulong coin = User.coin;

        Device.Pause(true);
        User.gameOffTime = DateTime.UtcNow.AddSeconds(-secondsAway).ToBinary();
        Device.Pause(false);
        Assert.Equal(coin + gold, User.coin);
        Assert.Equal(long.MaxValue, User.gameOffTime);

        Device.Step(0.1f);
        Device.Pause(false);
        Assert.Equal(coin + gold, User.coin);
    }

    static double StoredStones()
    {
        return User.stoneCounts.Aggregate(0.0, (sum, count) => sum + count);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(495)]
    public void AdPause_IsReplayedTickByTick_NotPaidAsOfflineGold(int unminedStones)
    {
        // Stones of a kind no miner digs take room in the 500 of storage.
        InGameManager game = Play(u => u.stoneCounts[5] = (ulong)unminedStones);
        ulong coin = User.coin;

        // The app is paused while the ad plays, for 30 s.
        Device.Tap(GoldVideo);
        Device.Tap(Confirm);
        Device.Pause(true);
        double stones = StoredStones();
        double dur = User.remainFloorDur;
        Common.showAdsGameOffTime = DateTime.UtcNow.AddSeconds(-30).ToBinary();
        User.gameOffTime = DateTime.UtcNow.AddHours(-2).ToBinary();
        Device.Pause(false);

        // One tick a second: drill power 11, and 0.9 + 0.3 stones (rates x floor 3) while the
        // storage has room.
        double ticks = (dur - User.remainFloorDur) / game.totalDrillPower;
        Assert.InRange(ticks, 29.99, 31.01);
        double expected = Math.Min(stones + 1.2 * ticks, 500);
        Assert.InRange(StoredStones(), expected - 1.5, expected + 2);
        Assert.Equal(0L, Common.showAdsGameOffTime);
        Assert.Equal(coin, User.coin);

        // The ad then pays its gold as usual.
        Device.Step(2f);
        Assert.Equal(coin + 5000, User.coin);
    }
}
