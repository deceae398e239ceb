using UnityEngine;

// Durability of one of the first floors; deeper floors grow from GameDataBase.groundDur.
public class CustomFloorDurData
{
	public int floor;
	public ulong durability;
}

// Reward-video factor from this floor on.
public class RewardVideoPriceData
{
	public int floor;
	public float price;
}
