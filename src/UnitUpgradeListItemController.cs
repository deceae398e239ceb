using UnityEngine;
using Assets.Scripts.Util;

/// <summary>
/// One unit row of the unit menu: select, equip request, buy, and upgrade (one level per tap, or
/// repeated while the info dialog's upgrade button is held).
/// </summary>
public class UnitUpgradeListItemController : MonoBehaviour
{
    public UnitUpgradeMenuController menuController;
    public UnitData unitData;

    public UISprite unitIcon;
    public UILabel nameLabel;
    public UILabel levelLabel;
    public UILabel miningLabel;

    public GameObject equipButton;
    public GameObject upgradeButton;
    public UILabel upgradeCostLabel;
    public GameObject buyButton;
    public UILabel buyPriceLabel;
    public UISprite buyPriceIcon;

    public GameObject equipGroup;
    public GameObject selectedGroup;

    private bool isUpgradePress = false;
    private float upgradeRepeatTime = 0f;

    public void SetUnitData(UnitData data)
    {
        unitData = data;

        bool isOwned = Common.mainUserInfo.GetUnitLevel(unitData.index) > 0;

        unitIcon.spriteName = "Worker_" + unitData.index;
        nameLabel.text = StringDatabase.GetString("UI_UNIT" + unitData.index + "_NAME");
        levelLabel.text = "LV" + unitData.level;
        miningLabel.text = unitData.totalMiningPerSec.ToString("0.###");

        equipButton.SetActive(isOwned);
        upgradeButton.SetActive(isOwned);
        buyButton.SetActive(!isOwned);

        upgradeCostLabel.color = InGameManager._instance.eventManager.SetEventMark(null, GameEventType.UPGRADE_UNIT_PERB);
        if (unitData.maxUpgradeLevel <= unitData.level)
            upgradeCostLabel.text = "-";
        else
            upgradeCostLabel.text = GetUpgradeCost().ToShortString();

        // Exactly one of the two prices is set; a unit with neither is free for coins.
        if (unitData.openDiaPrice > 0)
        {
            buyPriceLabel.text = unitData.openDiaPrice.ToShortString();
            buyPriceIcon.spriteName = "Dia";
        }
        else
        {
            buyPriceLabel.text = unitData.openGoldPrice.ToShortString();
            buyPriceIcon.spriteName = "Coin";
        }

        bool isEquip = false;
        for (int i = 0; i < Common.mainUserInfo.unitIndexInSlots.Length; i++)
        {
            if (Common.mainUserInfo.unitIndexInSlots[i] == unitData.index)
                isEquip = true;
        }
        equipGroup.SetActive(isEquip);
    }

    /// <summary>
    /// Same cost as the info dialog shows: the event bonus is a fraction of the cost.
    /// </summary>
    ulong GetUpgradeCost()
    {
        float eventAddPerb = InGameManager._instance.eventManager.GetUpgradeUnitAddPerb();
        return unitData.upgradeCost + (ulong)(long)(unitData.upgradeCost * eventAddPerb);
    }

    public void OnClickListItem()
    {
        menuController.SelectedListItem(unitData.index);
        selectedGroup.SetActive(true);
        menuController.OnOpenUnitDetail(unitData);
    }

    public void OnUnSelectedListItem()
    {
        selectedGroup.SetActive(false);
    }

    public void OnEquipButton()
    {
        menuController.RequestEuqipUnit(unitData.index);
    }

    /// <summary>
    /// Another unit takes this unit's slot.
    /// </summary>
    public void OnRequestUnEquipUnit()
    {
        equipGroup.SetActive(false);
    }

    public void OnBuyUnitButton()
    {
        if (Common.mainUserInfo.GetUnitLevel(unitData.index) > 0)
            return;

        // Short of coins or dia opens the shop and buys nothing.
        if (unitData.openDiaPrice > 0)
        {
            if (unitData.openDiaPrice > Common.mainUserInfo.dia)
            {
                InGameManager._instance.OnShop();
                return;
            }

            Common.mainUserInfo.UseDia(unitData.openDiaPrice, "BuyUnit_" + unitData.index);
        }
        else
        {
            if (unitData.openGoldPrice > Common.mainUserInfo.coin)
            {
                InGameManager._instance.OnShop();
                return;
            }

            Common.mainUserInfo.UseCoin(unitData.openGoldPrice, "BuyUnit_" + unitData.index);
        }

        Common.mainUserInfo.SetUnitLevel(unitData.index, 1);
        unitData.InitializeData(1);

        MissionManager.Instance.CheckSingleMissionData(MissionType.MinerCount);
        InGameManager._instance.OnUpdateDiaGold();

        SetUnitData(unitData);
    }

    /// <summary>
    /// The row's own upgrade button: one level per tap.
    /// </summary>
    public void OnUpgradeButton()
    {
        UpgradeUnit();
    }

    /// <summary>
    /// Press of the info dialog's upgrade button: one level at once, then one every 0.1 s after
    /// half a second, until OnEndUpgrade.
    /// </summary>
    public void OnStartUpgrade()
    {
        isUpgradePress = UpgradeUnit();
        upgradeRepeatTime = 0.5f;
    }

    public void OnEndUpgrade()
    {
        isUpgradePress = false;
    }

    void Update()
    {
        if (!isUpgradePress)
            return;

        upgradeRepeatTime -= Time.deltaTime;
        if (upgradeRepeatTime <= 0)
        {
            upgradeRepeatTime = 0.1f;
            isUpgradePress = UpgradeUnit();
        }
    }

    /// <summary>
    /// One level up for coins. Returns false when nothing was upgraded (not owned, max level, or
    /// short of coins, which opens the shop).
    /// </summary>
    bool UpgradeUnit()
    {
        int level = Common.mainUserInfo.GetUnitLevel(unitData.index);
        if (level <= 0 || unitData.maxUpgradeLevel <= level)
            return false;

        ulong cost = GetUpgradeCost();
        if (cost > Common.mainUserInfo.coin)
        {
            // No shop over the tutorial, which holds the screen.
            if (GameManager.Instance.isTutorial == false)
                InGameManager._instance.OnShop();
            return false;
        }

        Common.mainUserInfo.UseCoin(cost, "UnitUpgrade_" + unitData.index);
        unitData.RecalcUpgradeData(1);
        Common.mainUserInfo.SetUnitLevel(unitData.index, level + 1);

        Common.mainUserInfo.missionUnitUpgrade++;
        MissionManager.Instance.CheckSingleMissionData(MissionType.UnitUpgrade);

        // The daily upgrade mission counts down the upgrades still needed.
        if (Common.mainUserInfo.dailyMissionState <= 0 && Common.mainUserInfo.dailyMissionSuccessValue > 0
                                                       && MissionManager.Instance.dailyMissionData != null
                                                       && MissionManager.Instance.dailyMissionData.type == DailyMissionType.UnitUpgrade)
        {
            Common.mainUserInfo.dailyMissionSuccessValue -= 1;

            if (Common.mainUserInfo.dailyMissionSuccessValue <= 0)
            {
                MissionManager.Instance.CheckDailyData(DailyMissionType.UnitUpgrade);
            }
        }

        SetUnitData(unitData);
        menuController.ResetUpSlot(unitData);
        InGameManager._instance.OnResetUnits();
        InGameManager._instance.OnUpdateDiaGold();

        return true;
    }
}
