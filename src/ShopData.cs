using UnityEngine;

// A timed shop boost: [0] digging up, [1] drill up, [2] auto-open chests.
public class HelpItemData
{
	public int index;
	public float value;
	public float time;
	// Price in dia.
	public ulong price;
}

public class ShopData
{
	public int index;
	// "none" when the item is bought with dia instead of through the store.
	public string itemId;
	public string localPrice;
	public MissionRewardType rewardType;
	public ulong rewardValue;
	// Price in dia for the "none" items.
	public ulong price;
}

public class PackageData
{
	public int index;
	public string itemId;
	public string localPrice;
	public bool isNonConsume;
	public ulong rewardDia;
	public ulong rewardCoin;
	// Seconds added to each help-item timer.
	public float rewardItemTime;
}
