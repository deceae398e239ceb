/*
 * Holds one unit's mining output and upgrade cost, and compounds them level by level;
 * InitializeData builds level values from base figures, RecalcUpgradeData advances further.
 */
using UnityEngine;

public class UnitData
{	

	public int index;
	public int level;
	public ulong openGoldPrice;
	public ulong openDiaPrice;
	public ulong upgradeCost;
	public float upgradeRate;
	public float upgradeCostIncRate;
	public float[] miningDatas;
	public int maxUpgradeLevel;
	public float totalMiningPerSec;
	
	public UnitData() 
	{
	}
	
	/// <summary>
	/// Expects base (level 1) figures already set; applies level-1 compounding steps, e.g. cost
	/// 100, rate 0.1, level 3 gives 110 then 121.
	/// </summary>
	public void InitializeData(int requstLevel) {
		level = requstLevel;
		totalMiningPerSec = 0.0f;
		for (int i=1; i<level; ++i) {
			upgradeCost += (ulong)((double)upgradeCost * (double)upgradeCostIncRate);
			for (int j=0; j<Common.MaxStoneCount; ++j) {
				miningDatas[j] = miningDatas[j] + (miningDatas[j]*upgradeRate);
			}
		}
		
		for (int k=0; k<Common.MaxStoneCount; ++k) {
			totalMiningPerSec += miningDatas[k];
		}
	}
	
	/// <summary>
	/// With addLevel zero, nothing changes.
	/// </summary>
	public void RecalcUpgradeData(int addLevel) {
		for (int i=level; i < level+addLevel; ++i) {
			// Reset every pass so only the final level's sum survives.
			totalMiningPerSec = 0.0f;
			upgradeCost += (ulong)((double)upgradeCost * (double)upgradeCostIncRate);
			for (int j=0; j<Common.MaxStoneCount; ++j) {
				miningDatas[j] = miningDatas[j] + (miningDatas[j]*upgradeRate);
				totalMiningPerSec += miningDatas[j];
			}
		}
		level += addLevel;
	}
}
