// Stand-in for Stan's Assets Ultimate Mobile's in-app product settings (UltimateMobileSettings,
// UM_InAppProduct, UM_InAppType): the product list InGameManager.InAppItemIDInitialize fills.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum UM_InAppType
{
    CONSUMABLE,
    NON_CONSUMABLE,
}

[Serializable]
public class UM_InAppProduct
{
    public bool IsOpen;
    public string id;
    public UM_InAppType Type;
    public ISN_InAppPriceTier PriceTier;
    public Texture2D Texture;
    public string DisplayName;
    public string Description;
    public string IOSId;
    public string AndroidId;
    public string WP8Id;
    public string AmazonId;
}

public class UltimateMobileSettings
{
    private static UltimateMobileSettings _instance;

    public static UltimateMobileSettings Instance
    {
        get
        {
            if (_instance == null)
                _instance = new UltimateMobileSettings();
            return _instance;
        }
    }

    public List<UM_InAppProduct> InAppProducts = new List<UM_InAppProduct>();

    public void AddProduct(UM_InAppProduct product)
    {
        InAppProducts.Add(product);
    }
}
