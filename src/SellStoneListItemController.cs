/*
 * Drives one stone row in the sell menu. Initilaize fills its icon, counts, prices, event marking
 * and lock icon from the user's stone count and the stone database. OnAllSellStone sells the whole
 * stack and OnSellStone sells a tenth. Each sale credits coin, updates the in-game totals and
 * mission progress, then calls Initilaize again to refresh the row and asks the menu to refresh
 * storage. A locked row ignores both sell calls.
 */
using System;
using UnityEngine;
using Assets.Scripts.Util;

public class SellStoneListItemController : MonoBehaviour
{

    public SellStonMenuController menuController;
    public UISprite stoneIcon;
    public UILabel stoneNameLabel;
    public UILabel stoneCountLabel;

    public UILabel allSellCoinLabel;
    public UILabel sellCoinLabel;

    public GameObject[] rareBGs;

    public UIButton allSellButton;
    public UIButton sellButton;
    public UIButton sellLockButton;

    public GameObject eventBG;
    public GameObject sellLockIcon;
    /// <summary>
    /// Event bonus fraction for this stone; the unit price is the base price times (1 +
    /// addIncValue).
    /// </summary>
    public float addIncValue;
    /// <summary>
    /// Coin for selling the whole stack at the price shown when the row was last filled.
    /// </summary>
    public ulong allSellCoin;
    public bool isSellLock;

    StoneData stoneData;

    /// <summary>
    /// One coin-effect instance, created on first use and reused for later sales.
    /// </summary>
    GameObject buttonEffect;

    /// <summary>
    /// Must run before any sell or lock call, since those read stoneData.
    /// </summary>
    public void Initilaize(StoneData stoneData)
    {
        this.stoneData = stoneData;

        stoneIcon.spriteName = "Stone_" + stoneData.index;
        stoneNameLabel.text = StringDatabase.GetString("UI_Stone_" + stoneData.index);

        // Example: 37 stones at base price 100 with addIncValue 0.5 give a price of 150. All-sell
        // then pays 5550, and a partial sell takes (UInt64)(3.7) = 3 stones for 450.
        UInt64 allSellAmount = Common.mainUserInfo.stoneCounts[stoneData.index];
        UInt64 sellAmount = (UInt64)(Common.mainUserInfo.stoneCounts[stoneData.index] * 0.1f);
        // Only the background for this stoneType is switched on; the others are not touched here.
        rareBGs[stoneData.stoneType].SetActive(true);
        stoneCountLabel.text = allSellAmount > 0 ? allSellAmount.ToShortString() : "0";

        // With fewer than 10 stones the tenth rounds down to 0, so the sell button is disabled
        // even when all-sell is enabled.
        allSellButton.isEnabled = allSellAmount == 0 ? false : true;
        allSellButton.ResetDefaultColor();
        addIncValue = InGameManager._instance.eventManager.GetSellStoneAddPerb(stoneData.index);

        double price = GameDataBase.GetInstance().stoneDatabase[stoneData.index].price + ((double)GameDataBase.GetInstance().stoneDatabase[stoneData.index].price * (double)addIncValue);

        allSellCoin = (UInt64)(allSellAmount * price);
        allSellCoinLabel.text = allSellAmount > 0 ? allSellCoin.ToShortString() : "0";
        sellCoinLabel.text = sellAmount > 0 ? ((UInt64)(sellAmount * price)).ToShortString() : "0";

        sellButton.isEnabled = sellAmount == 0 ? false : true;
        sellButton.ResetDefaultColor();

        // Any nonzero bonus shows the event background and uses the event manager's color for both
        // coin labels.
        if (addIncValue != 0)
        {
            eventBG.SetActive(true);
            allSellCoinLabel.color = sellCoinLabel.color =  InGameManager._instance.eventManager.SetEventMark(eventBG, GameEventType.SALE_UP);
        }
        else
        {
            eventBG.SetActive(false);
            allSellCoinLabel.color = sellCoinLabel.color = Color.white;
        }
        isSellLock = Common.mainUserInfo.stoneSellLocks[stoneData.index];
        if (isSellLock)
        {
            sellLockIcon.SetActive(true);
        }
        else
        {
            sellLockIcon.SetActive(false);
        }
    }

    /// <summary>
    /// The menu passes isMenuControllerAllSell as true to skip the sound and coin effect for this
    /// row. isAdsX2 doubles only the coin credited. The cap check, mission sales and daily progress
    /// all use the undoubled gold.
    /// </summary>
    public void OnAllSellStone(bool isMenuControllerAllSell = false, bool isAdsX2 = false)
    {
        if (isSellLock) return;

        UInt64 amount = Common.mainUserInfo.stoneCounts[stoneData.index];
        // The bonus and price are read again at sale time, so the row's labels may hold older
        // figures.
        addIncValue = InGameManager._instance.eventManager.GetSellStoneAddPerb(stoneData.index);

        double price = GameDataBase.GetInstance().stoneDatabase[stoneData.index].price + ((double)GameDataBase.GetInstance().stoneDatabase[stoneData.index].price * (double)addIncValue);

        UInt64 gold = ((UInt64)(amount * price)).GetShortValue();


        // A sale that would take coin above 1e+20 shows a dialog and returns before any stones are
        // removed.
        if (Common.mainUserInfo.coin + gold > 1e+20)
        {
            DialogController.CreateDialog(DialogController.DialogType.MB_OK,
                StringDatabase.GetString("UI_VelrovoRewardFailTitle"),
                string.Format(StringDatabase.GetString("UI_CanNotGetAnyMoreDesc"), StringDatabase.GetString("UI_Gold")), null, null);
            return;
        }

        Common.mainUserInfo.stoneCounts[stoneData.index] -= amount;

        if(isAdsX2)
            Common.mainUserInfo.PlusCoin(gold * 2, "SellStone_" + stoneData.index);
        else
            Common.mainUserInfo.PlusCoin(gold, "SellStone_" + stoneData.index);

        InGameManager._instance.totalStoneCount -= amount;
        InGameManager._instance.OnUpdateDiaGold();

        // Refilling the row after the count changes updates the labels and button states for the
        // remaining stones.
        Initilaize(stoneData);
        menuController.OnUpdateStorage();

        // The cumulative sales counter is left unchanged when adding this sale would pass 1e+20.
        if (Common.mainUserInfo.missionMiningSales + gold <= 1e+20)
        {
            Common.mainUserInfo.missionMiningSales += gold;
        }

        MissionManager.Instance.CheckSingleMissionData(MissionType.MiningSales);

        // Daily progress counts down the gold still needed. It clamps at zero, and the mission is
        // checked once zero is reached. Example: 500 needed and a 450 sale leaves 50; the next 450
        // sale sets it to 0.
        if (Common.mainUserInfo.dailyMissionState <= (int)DailyButtonState.CLEAR
                && Common.mainUserInfo.dailyMissionSuccessValue > 0)
        {
            if (MissionManager.Instance.dailyMissionData != null)
            {
                if (MissionManager.Instance.dailyMissionData.type == DailyMissionType.Sales)
                {
                    if (gold >= Common.mainUserInfo.dailyMissionSuccessValue)
                        Common.mainUserInfo.dailyMissionSuccessValue = 0;
                    else
                        Common.mainUserInfo.dailyMissionSuccessValue -= gold;
                    if (Common.mainUserInfo.dailyMissionSuccessValue <= 0)
                        MissionManager.Instance.CheckDailyData(DailyMissionType.Sales);
                }
            }
        }

        if (isMenuControllerAllSell == false)
        {
            SoundManager.Instance.PlaySFX("std_sellStone");
            CoinEffect(allSellButton.gameObject, 0.62f);
        }
        
    }

    /// <summary>
    /// Follows the same steps as OnAllSellStone for a tenth of the stack, with no doubling, and
    /// always plays the sound and effect.
    /// </summary>
    public void OnSellStone()
    {
        if (isSellLock) return;

        // The float multiply truncates, so a stack of 9 or fewer sells nothing and gives 0 gold.
        UInt64 amount = (UInt64)(Common.mainUserInfo.stoneCounts[stoneData.index] * 0.1f);
        addIncValue = InGameManager._instance.eventManager.GetSellStoneAddPerb(stoneData.index);

        double price = GameDataBase.GetInstance().stoneDatabase[stoneData.index].price + ((double)GameDataBase.GetInstance().stoneDatabase[stoneData.index].price * (double)addIncValue);

        UInt64 gold = ((UInt64)(amount * price)).GetShortValue();

        if (Common.mainUserInfo.coin + gold > 1e+20)
        {
            DialogController.CreateDialog(DialogController.DialogType.MB_OK,
                StringDatabase.GetString("UI_VelrovoRewardFailTitle"),
                string.Format(StringDatabase.GetString("UI_CanNotGetAnyMoreDesc"), StringDatabase.GetString("UI_Gold")), null, null);
            return;
        }

        Common.mainUserInfo.stoneCounts[stoneData.index] -= amount;

        Common.mainUserInfo.PlusCoin(gold, "SellStone_" + stoneData.index);

        InGameManager._instance.totalStoneCount -= amount;
        InGameManager._instance.OnUpdateDiaGold();

        Initilaize(stoneData);
        menuController.OnUpdateStorage();

        if (Common.mainUserInfo.missionMiningSales + gold <= 1e+20)
        {
            Common.mainUserInfo.missionMiningSales += gold;
        }

        MissionManager.Instance.CheckSingleMissionData(MissionType.MiningSales);
        if (Common.mainUserInfo.dailyMissionState <= (int)DailyButtonState.CLEAR
                && Common.mainUserInfo.dailyMissionSuccessValue > 0)
        {
            if (MissionManager.Instance.dailyMissionData != null)
            {
                if (MissionManager.Instance.dailyMissionData.type == DailyMissionType.Sales)
                {
                    if (gold >= Common.mainUserInfo.dailyMissionSuccessValue)
                        Common.mainUserInfo.dailyMissionSuccessValue = 0;
                    else
                        Common.mainUserInfo.dailyMissionSuccessValue -= gold;
                    if (Common.mainUserInfo.dailyMissionSuccessValue <= 0)
                        MissionManager.Instance.CheckDailyData(DailyMissionType.Sales);
                }
            }
        }

        SoundManager.Instance.PlaySFX("std_sellStone");
        CoinEffect(sellButton.gameObject, 0.18f);
    }

    /// <summary>
    /// The instance stays parented to the button from the first call; later calls only move it to
    /// the given button. It is switched off before being moved and then on again.
    /// </summary>
    public void CoinEffect(GameObject parentObj, float startSpeed)
    {
        if (buttonEffect == null)
        {
            buttonEffect = Instantiate(InGameManager._instance.chestOpenInMenuCoinEffect, Vector3.zero, Quaternion.identity, parentObj.transform);
        }
        else
            buttonEffect.SetActive(false);

        buttonEffect.transform.position = parentObj.transform.position;
        buttonEffect.transform.rotation = InGameManager._instance.chestOpenInMenuCoinEffect.transform.rotation;
        buttonEffect.transform.localScale = InGameManager._instance.chestOpenInMenuCoinEffect.transform.localScale;
        buttonEffect.SetActive(true);

        // Particle lifetime is set to the distance to the coin label, and speed grows with it.
        // Example: distance 1.55 gives speedScale 5, so 0.62 becomes 0.87. At 0.99 or below, 0.05
        // is taken off; between 0.99 and 1 speedScale is 0 and nothing changes.
        float distance = Vector3.Distance(InGameManager._instance.coinLabel.transform.position, parentObj.transform.position);

        int speedScale = 0;
        if (distance > 0.99)
        {
            speedScale = (int)((distance - 1) * 10);

            for (int i = 0; i < speedScale; i++ )
            {
                startSpeed = startSpeed + 0.05f;
            }
        }
        else
        {
            startSpeed = startSpeed - 0.05f;
        }

        buttonEffect.GetComponent<ParticleSystem>().startLifetime = distance;
        buttonEffect.GetComponent<ParticleSystem>().startSpeed = startSpeed;
    }

    /// <summary>
    /// Does nothing if no effect has been created or if it is already hidden.
    /// </summary>
    public void OnCLoseCoinEffect()
    {
        if (buttonEffect != null && buttonEffect.activeInHierarchy)
        {
            buttonEffect.SetActive(false);
        }
    }

    /// <summary>
    /// Flips the lock and its icon, stores the result per stone index in the user info, then has
    /// the menu recompute the all-sell cost.
    /// </summary>
    public void OnClickSellLock()
    {
        if (isSellLock == true)
        {
            isSellLock = false;
            sellLockIcon.SetActive(false);
        }
        else
        {
            isSellLock = true;
            sellLockIcon.SetActive(true);
        }
        Common.mainUserInfo.stoneSellLocks[stoneData.index] = isSellLock;
        menuController.ResetAllSellItemCost();
    }

}
