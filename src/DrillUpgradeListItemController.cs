using UnityEngine;
using Assets.Scripts.Util;

/// <summary>
/// One drill part row of the drill menu: buy the part with stones, upgrade it with coins, equip it.
/// The menu sets the row's colours and which of its buttons show.
/// </summary>
public class DrillUpgradeListItemController : MonoBehaviour
{
    public DrillUpgradeMenuController menuController;
    public GameObject equipGroup;

    public UILabel nameLabel;
    public UILabel levelLabel;
    public UILabel valueLabel;
    public UILabel upgradeCostLabel;

    private DrillPartsType type;
    private DrillRootData data;

    public void Initilaize(DrillPartsType type, DrillRootData data)
    {
        this.type = type;
        this.data = data;

        string spriteName = "Base_";
        if (type == DrillPartsType.Amp)
            spriteName = "Amp_";
        else if (type == DrillPartsType.Screw)
            spriteName = "Drill_";

        transform.Find("Icon").GetComponent<UISprite>().spriteName = spriteName + data.index;
        nameLabel.text = StringDatabase.GetString("UI_Drill_" + type.ToString() + "_" + data.index);
        levelLabel.text = "LV" + Common.mainUserInfo.GetDrillLevel(type, data.index);

        // Screws show their power, bases their amp and amps the boost amp, e.g. 0.25 as "+25%".
        if (type == DrillPartsType.Screw)
            valueLabel.text = ((DrillScrewData)data).power.ToString("#,##0.#");
        else if (type == DrillPartsType.Base)
            valueLabel.text = "+" + (((DrillBaseData)data).amp * 100f).ToString("0.#") + "%";
        else
            valueLabel.text = "+" + (((DrillAmpData)data).addAmp * 100f).ToString("0.#") + "%";

        // A cost event raises the price (red) or lowers it (green).
        upgradeCostLabel.color = InGameManager._instance.eventManager.SetEventMark(null, GameEventType.UpgradeDrillCost_UP | GameEventType.UpgradeDrillCost_DOWN);

        if (Common.mainUserInfo.GetDrillLevel(type, data.index) >= data.maxUpgradeLevel)
            upgradeCostLabel.text = "[ff0000]MAX[-]";
        else
            upgradeCostLabel.text = GetUpgradeCost().ToShortString();
    }

    /// <summary>
    /// The event bonus is a fraction of the cost, e.g. 1000 with 0.2 gives 1200 and with -0.3 gives
    /// 700 (the cut goes through long, since a negative float cast straight to ulong gives 0 here).
    /// </summary>
    ulong GetUpgradeCost()
    {
        float eventAddPerb = InGameManager._instance.eventManager.GetUpgradeDrillAddPerb();
        return data.upgradeCost + (ulong)(long)(data.upgradeCost * eventAddPerb);
    }

    /// <summary>
    /// Handler of the row's upgrade button. During the tutorial the highlighted copy of this
    /// button only moves the tutorial on, and TutorialController performs the upgrade itself.
    /// </summary>
    public void OnClickUpgradeButton()
    {
        if (GameManager.Instance.isTutorial)
            return;

        OnUpgradeButton();
    }

    /// <summary>
    /// One level up for coins, up to the part's max level. Short of coins opens the shop.
    /// </summary>
    public void OnUpgradeButton()
    {
        int level = Common.mainUserInfo.GetDrillLevel(type, data.index);
        if (level <= 0 || level >= data.maxUpgradeLevel)
            return;

        ulong cost = GetUpgradeCost();
        if (cost > Common.mainUserInfo.coin)
        {
            // No shop over the tutorial, which holds the screen.
            if (GameManager.Instance.isTutorial == false)
                InGameManager._instance.OnShop();
            return;
        }

        Common.mainUserInfo.UseCoin(cost, "DrillUpgrade_" + type.ToString() + "_" + data.index);
        data.RecalcUpgradeData(1);
        Common.mainUserInfo.SetDrillLevel(type, data.index, level + 1);

        InGameManager._instance.OnUpdateDiaGold();
        menuController.OnListUpdate();
        // The boost keeps its progress; only the figures change.
        menuController.OnResetDrill(true, false);
    }

    /// <summary>
    /// Buys the part for openStoneCnt stones of openStoneType. The menu shows this button only when
    /// the part before it has reached frontLevel.
    /// </summary>
    public void OnBuyButton()
    {
        if (Common.mainUserInfo.GetDrillLevel(type, data.index) > 0)
            return;

        if (Common.mainUserInfo.stoneCounts[data.openStoneType] < data.openStoneCnt)
            return;

        Common.mainUserInfo.stoneCounts[data.openStoneType] -= data.openStoneCnt;
        InGameManager._instance.ForceTotalStoneUpdate();
        InGameManager._instance.totalStoneCounts[data.openStoneType].SetValue(Common.mainUserInfo.stoneCounts[data.openStoneType]);

        Common.mainUserInfo.SetDrillLevel(type, data.index, 1);
        data.InitializeData(1);

        menuController.OnListUpdate();
    }

    /// <summary>
    /// Tapping an owned row equips the part.
    /// </summary>
    public void OnEquipButton()
    {
        if (Common.mainUserInfo.GetDrillLevel(type, data.index) <= 0)
            return;

        if (Common.mainUserInfo.GetEquipDrillParts(type) == data.index)
            return;

        Common.mainUserInfo.SetEquipDrillParts(type, data.index);

        menuController.OnListUpdate();
        menuController.OnResetDrill();
    }
}
