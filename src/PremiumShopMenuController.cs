using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.Util;
using Velrovo;

/// <summary>
/// Premium shop: help items bought with dia (timed digging, drill and auto-open-chest boosts),
/// shop items (dia packs through the store, gold packs for dia) and store packages.
/// </summary>
public class PremiumShopMenuController : MonoBehaviour
{
    public Transform itemRoot;

    private List<GameObject> itemRows = new List<GameObject>();
    private float remainUpdateTime = 0f;

    /// <summary>
    /// Rows are made on the first open: help items "Help_i", shop items "Shop_i", packages
    /// "Package_i", one under the other.
    /// </summary>
    public void ShowShop()
    {
        UIHelper.ResetForwardTweener(gameObject, true);
        gameObject.SetActive(true);

        if (itemRows.Count == 0)
        {
            GameDataBase gameDataBase = GameDataBase.GetInstance();
            for (int i = 0; i < gameDataBase.helpItemDatabase.Count; i++)
                AddItemRow("Help_" + i);
            for (int i = 0; i < gameDataBase.shopDatase.Count; i++)
                AddItemRow("Shop_" + i);
            for (int i = 0; i < gameDataBase.packageDatase.Count; i++)
                AddItemRow("Package_" + i);
        }

        SetItem();
    }

    void AddItemRow(string rowName)
    {
        GameObject prefab = Common.ResourceLoad("Prefabs/UI/PremiumShopListItem", FileType.prefab, true) as GameObject;
        GameObject row = Instantiate(prefab, itemRoot);
        row.name = rowName;
        row.transform.localScale = Vector3.one;
        row.transform.localPosition = new Vector3(0, itemRows.Count * -125f, 0);

        EventDelegate ed = new EventDelegate(this, "OnClickBuyItem");
        ed.parameters[0].obj = row;
        EventDelegate.Add(row.transform.Find("BuyButton").GetComponent<UIButton>().onClick, ed);

        itemRows.Add(row);
    }

    /// <summary>
    /// Redraws every row. Gold packs grow with the floor, so InGameManager calls this on each new
    /// floor while the shop is open.
    /// </summary>
    public void SetItem()
    {
        GameDataBase gameDataBase = GameDataBase.GetInstance();

        for (int i = 0; i < itemRows.Count; i++)
        {
            GameObject row = itemRows[i];
            string[] rowName = row.name.Split('_');
            int index = int.Parse(rowName[1]);

            UILabel nameLabel = row.transform.Find("NameLabel").GetComponent<UILabel>();
            UILabel descLabel = row.transform.Find("DescLabel").GetComponent<UILabel>();
            UILabel priceLabel = row.transform.Find("BuyButton/PriceLabel").GetComponent<UILabel>();
            GameObject priceIcon = row.transform.Find("BuyButton/PriceLabel/Icon").gameObject;
            UISprite icon = row.transform.Find("Icon").GetComponent<UISprite>();

            if (rowName[0] == "Help")
            {
                HelpItemData data = gameDataBase.helpItemDatabase[index];

                icon.spriteName = "HelpItem_" + index;
                nameLabel.text = StringDatabase.GetString("UI_HelpItem_" + index);

                // Shows the bonus (the chest item has none) and the item's time, or the time left
                // while it runs, e.g. "+50% 00:29:58".
                float remainTime = GetHelpItemRemainTime(index);
                descLabel.text = data.value > 0 ? "+" + (data.value * 100f).ToString("0.#") + "% " : string.Empty;
                descLabel.text += FMUtil.GetStringTime(remainTime > 0 ? remainTime : data.time, true);

                priceLabel.text = data.price.ToShortString();
                priceIcon.SetActive(true);
            }
            else if (rowName[0] == "Shop")
            {
                ShopData data = gameDataBase.shopDatase[index];

                icon.spriteName = data.rewardType == MissionRewardType._Dia ? "Dia" : "Coin";
                nameLabel.text = StringDatabase.GetString("UI_ShopItem_" + index);
                descLabel.text = GetShopRewardValue(data).ToShortString();

                // "none" items cost dia; the others are store products shown with the store price.
                if (data.itemId == "none")
                {
                    priceLabel.text = data.price.ToShortString();
                    priceIcon.SetActive(true);
                }
                else
                {
                    priceLabel.text = data.localPrice;
                    priceIcon.SetActive(false);
                }
            }
            else
            {
                PackageData data = gameDataBase.packageDatase[index];

                icon.spriteName = "Package_" + index;
                nameLabel.text = StringDatabase.GetString("UI_Package_" + index);
                descLabel.text = data.rewardDia.ToShortString() + " " + StringDatabase.GetString("UI_Cash") + " / "
                    + data.rewardCoin.ToShortString() + " " + StringDatabase.GetString("UI_Gold");
                priceLabel.text = data.localPrice;
                priceIcon.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Gold packs pay rewardValue per floor reached, e.g. 500 on floor 30 gives 15000.
    /// </summary>
    ulong GetShopRewardValue(ShopData data)
    {
        if (data.rewardType == MissionRewardType._Dia)
            return data.rewardValue;

        return data.rewardValue * (ulong)Mathf.Max(1, Common.mainUserInfo.currentFloor);
    }

    float GetHelpItemRemainTime(int index)
    {
        if (index == 0)
            return Common.mainUserInfo.shopDiggingUPRemainTime;
        if (index == 1)
            return Common.mainUserInfo.shopDrillUPRemainTime;
        return Common.mainUserInfo.shopOpenChestRemainTime;
    }

    void Update()
    {
        // The help items' time left is redrawn once a second.
        remainUpdateTime -= Time.unscaledDeltaTime;
        if (remainUpdateTime < 0)
        {
            remainUpdateTime = 1f;
            SetItem();
        }
    }

    public void CloseButton()
    {
        gameObject.SetActive(false);
    }

    public void OnClickBuyItem(GameObject row)
    {
        string[] rowName = row.name.Split('_');
        int index = int.Parse(rowName[1]);

        if (rowName[0] == "Help")
            BuyHelpItem(index);
        else if (rowName[0] == "Shop")
            BuyShopItem(index);
        else
            BuyPackage(index);
    }

    /// <summary>
    /// Pays dia and adds the item's time to its timer (a running timer is extended). The item
    /// takes effect at once.
    /// </summary>
    void BuyHelpItem(int index)
    {
        HelpItemData data = GameDataBase.GetInstance().helpItemDatabase[index];

        if (data.price > Common.mainUserInfo.dia)
            return;

        Common.mainUserInfo.UseDia(data.price, "HelpItem_" + index);
        AddHelpItemTime(index, data.time);

        InGameManager._instance.OnUpdateDiaGold();
        SetItem();
    }

    /// <summary>
    /// [0] digging speed for the miners, [1] drill amp, [2] auto-opened chests.
    /// </summary>
    void AddHelpItemTime(int index, float time)
    {
        if (index == 0)
        {
            Common.mainUserInfo.shopDiggingUPRemainTime = Mathf.Max(0f, Common.mainUserInfo.shopDiggingUPRemainTime) + time;
            InGameManager._instance.OnResetUnits();
        }
        else if (index == 1)
        {
            Common.mainUserInfo.shopDrillUPRemainTime = Mathf.Max(0f, Common.mainUserInfo.shopDrillUPRemainTime) + time;
            InGameManager._instance.OnResetDrill(false);
        }
        else
        {
            Common.mainUserInfo.shopOpenChestRemainTime = Mathf.Max(0f, Common.mainUserInfo.shopOpenChestRemainTime) + time;
            InGameManager._instance.eventManager.SetOpneAutoChestBoxRemainTime();
        }
    }

    /// <summary>
    /// "none" items are paid with dia here; the others go to the store and pay out only when the
    /// store answers paid.
    /// </summary>
    void BuyShopItem(int index)
    {
        ShopData data = GameDataBase.GetInstance().shopDatase[index];

        if (data.itemId == "none")
        {
            if (data.price > Common.mainUserInfo.dia)
                return;

            Common.mainUserInfo.UseDia(data.price, "Shop_" + index);
            GiveShopReward(data);
            return;
        }

        VelrovoIABManager.Instance.Purchase(data.itemId, (isPaid, msg) =>
        {
            if (isPaid)
                GiveShopReward(data);
            else
                OnPurchaseFail(msg);
        });
    }

    void GiveShopReward(ShopData data)
    {
        ulong value = GetShopRewardValue(data);

        if (data.rewardType == MissionRewardType._Dia)
        {
            Common.mainUserInfo.PlusDia(value, "Shop_" + data.index);
            PlayEffect(InGameManager._instance.chestOpenInMenuDiaEffect);
        }
        else
        {
            Common.mainUserInfo.PlusCoin(value, "Shop_" + data.index);
            PlayEffect(InGameManager._instance.chestOpenInMenuCoinEffect);
        }

        InGameManager._instance.OnUpdateDiaGold();
    }

    void BuyPackage(int index)
    {
        PackageData data = GameDataBase.GetInstance().packageDatase[index];

        VelrovoIABManager.Instance.Purchase(data.itemId, (isPaid, msg) =>
        {
            if (isPaid == false)
            {
                OnPurchaseFail(msg);
                return;
            }

            Common.mainUserInfo.PlusDia(data.rewardDia, "Package_" + index);
            Common.mainUserInfo.PlusCoin(data.rewardCoin, "Package_" + index);

            if (data.rewardItemTime > 0)
            {
                AddHelpItemTime(0, data.rewardItemTime);
                AddHelpItemTime(1, data.rewardItemTime);
                AddHelpItemTime(2, data.rewardItemTime);
            }

            PlayEffect(InGameManager._instance.chestOpenInMenuDiaEffect);
            InGameManager._instance.OnUpdateDiaGold();
            SetItem();
        });
    }

    void OnPurchaseFail(string msg)
    {
        if (string.IsNullOrEmpty(msg))
            return;

        DialogController.CreateDialog(DialogController.DialogType.MB_OK,
            StringDatabase.GetString("UI_DialogTitleMessage"),
            msg);
    }

    void PlayEffect(GameObject effect)
    {
        effect.SetActive(false);
        effect.SetActive(true);
    }
}
