using UnityEngine;

public class StoneData
{
	public int index;
	// Grade of the stone (0..3), the index of the sell row's rareBGs.
	public int stoneType;
	public ulong price;
}
