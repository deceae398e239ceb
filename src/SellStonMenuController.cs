using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.Util;

/// <summary>
/// Stone sell menu on the storage building: one row per stone, selling everything not locked, and
/// the storage upgrade.
/// </summary>
public class SellStonMenuController : MonoBehaviour
{
    public UILabel storageCountLabel;
    public UILabel storageLevelLabel;
    public UILabel upgradeCostLabel;
    public UILabel allSellCoinLabel;

    private List<SellStoneListItemController> sellItems = new List<SellStoneListItemController>();

    void OnEnable()
    {
        List<StoneData> stoneDatas = GameDataBase.GetInstance().stoneDatabase;
        Transform scrollView = transform.Find("ScrollGroup/ScrollView");

        // Rows are made on the first open and named by stone index, so the tutorial reaches the
        // first one as "ScrollGroup/ScrollView/0".
        if (sellItems.Count == 0)
        {
            GameObject prefab = Common.ResourceLoad("Prefabs/UI/SellStoneListItem", FileType.prefab, true) as GameObject;
            for (int i = 0; i < stoneDatas.Count; i++)
            {
                GameObject item = Instantiate(prefab, scrollView);
                item.name = i.ToString();
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = new Vector3(0, i * -110f, 0);

                sellItems.Add(item.GetComponent<SellStoneListItemController>());
            }
        }

        // Counts, prices and event bonuses are redrawn on every open.
        for (int i = 0; i < sellItems.Count; i++)
        {
            sellItems[i].menuController = this;
            sellItems[i].Initilaize(stoneDatas[i]);
        }

        OnUpdateStorage();

        // Tutorial slot 10 is the sell-all button of the first row and slot 11 the close button,
        // registered once like the drill and unit menus do.
        if (GameManager.Instance.isTutorial && GameManager.Instance.isAddTutorialEventButtonStorege == false)
        {
            GameManager.Instance.isAddTutorialEventButtonStorege = true;
            InGameManager._instance.tutorialController.AddEventButtonList(10, transform.Find("ScrollGroup/ScrollView/0/OnAllSellButton").gameObject);
            InGameManager._instance.tutorialController.AddEventButtonList(11, transform.Find("CloseButton").gameObject);
        }
    }

    public void CloseButton()
    {
        for (int i = 0; i < sellItems.Count; i++)
        {
            sellItems[i].OnCLoseCoinEffect();
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Called by a row after each sale.
    /// </summary>
    public void OnUpdateStorage()
    {
        InGameManager ingameManager = InGameManager._instance;

        storageCountLabel.text = ingameManager.totalStoneCount.ToShortString() + "/" + ingameManager.maxStorageCount.ToShortString();
        storageLevelLabel.text = "LV" + (Common.mainUserInfo.storageLevel + 1);

        if (Common.mainUserInfo.storageLevel >= GameDataBase.GetInstance().storageMaxUpgradeLevel)
            upgradeCostLabel.text = "[ff0000]MAX[-]";
        else
            upgradeCostLabel.text = ingameManager.upgradeStorageCost.ToShortString();

        ResetAllSellItemCost();
    }

    /// <summary>
    /// The sell-all total leaves out locked rows.
    /// </summary>
    public void ResetAllSellItemCost()
    {
        ulong total = 0;
        for (int i = 0; i < sellItems.Count; i++)
        {
            if (sellItems[i].isSellLock == false)
                total += sellItems[i].allSellCoin;
        }

        allSellCoinLabel.text = total.ToShortString();
    }

    /// <summary>
    /// Sells every stone of every unlocked row. The rows stay silent and the menu plays the sound
    /// and coin effect once.
    /// </summary>
    public void OnAllSellStone()
    {
        ulong preCoin = Common.mainUserInfo.coin;

        for (int i = 0; i < sellItems.Count; i++)
        {
            if (Common.mainUserInfo.stoneCounts[i] > 0)
                sellItems[i].OnAllSellStone(true, false);
        }

        if (Common.mainUserInfo.coin > preCoin)
        {
            SoundManager.Instance.PlaySFX("std_sellStone");
            InGameManager._instance.chestOpenInMenuCoinEffect.SetActive(false);
            InGameManager._instance.chestOpenInMenuCoinEffect.SetActive(true);
        }
    }

    /// <summary>
    /// Pays upgradeStorageCost and raises the storage by one level. Capacity and the next cost
    /// grow by one step of the same compounding InGameManager.Start applies per level.
    /// </summary>
    public void OnUpgradeStorage()
    {
        InGameManager ingameManager = InGameManager._instance;

        if (Common.mainUserInfo.storageLevel >= GameDataBase.GetInstance().storageMaxUpgradeLevel)
            return;

        if (ingameManager.upgradeStorageCost > Common.mainUserInfo.coin)
        {
            ingameManager.OnShop();
            return;
        }

        Common.mainUserInfo.UseCoin(ingameManager.upgradeStorageCost, "UpgradeStorage");
        Common.mainUserInfo.storageLevel++;

        ingameManager.maxStorageCount += (ulong)(ingameManager.maxStorageCount * GameDataBase.GetInstance().storageIncRate);
        ingameManager.upgradeStorageCost += (ulong)(ingameManager.upgradeStorageCost * GameDataBase.GetInstance().storageCostIncRate);

        ingameManager.OnChangeBuilding();
        ingameManager.OnUpdateDiaGold();
        MissionManager.Instance.CheckSingleMissionData(MissionType.StorageSizeOver);

        OnUpdateStorage();
    }
}
