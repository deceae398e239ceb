using UnityEngine;

// A market event: a price, cost or mining change for a while.
public class EventData
{
	public int index;
	public GameEventType eventType;
	public string titleKey;
	public string descKey;
	// Stone index for StoneCost_*, stone grade for StoneGroupCost_*.
	public int data_0;
	public float value;
	public float time;
}

// A floor event: the bottom floor slows the drill for a while, then pays its reward.
public class FloorEventData
{
	public int index;
	public FloorEventType eventType;
	// The floor on which this event always starts, -1 for none.
	public int forceFloor;
	public float time;
	public float value;
	// 1000 is dia, 2000 is gold, anything else a stone index.
	public int rewardStone;
	public ulong rewardStoneCnt;
	public double plusRate;
	public ulong useDiaCost;
	public float useDiaDisTime;
	public float useADDisTime;
}
