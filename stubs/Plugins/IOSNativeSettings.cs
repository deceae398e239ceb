// Stand-in for Stan's Assets IOS Native's in-app product settings (IOSNativeSettings,
// IOSProductTemplate, ISN_InAppPriceTier, ISN_InAppType): the App Store product list
// InGameManager.InAppItemIDInitialize fills.
using System;
using System.Collections.Generic;

public enum ISN_InAppPriceTier
{
    Tier_1,
}

public enum ISN_InAppType
{
    Consumable,
    NonConsumable,
}

[Serializable]
public class IOSProductTemplate
{
    public bool IsOpen;
    public string Id { get; set; }
    public string DisplayName { get; set; }
    public ISN_InAppPriceTier PriceTier { get; set; }
    public ISN_InAppType ProductType { get; set; }
}

public class IOSNativeSettings
{
    private static IOSNativeSettings _instance;

    public static IOSNativeSettings Instance
    {
        get
        {
            if (_instance == null)
                _instance = new IOSNativeSettings();
            return _instance;
        }
    }

    public List<IOSProductTemplate> InAppProducts = new List<IOSProductTemplate>();
}
