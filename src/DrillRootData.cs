using UnityEngine;

public class DrillRootData
{
	public int index;
	public int level;
	// Part i can be bought once part i-1 reaches this level.
	public int frontLevel;
	public int openStoneType;
	public ulong openStoneCnt;
	public ulong upgradeCost;
	public float upgradeCostIncRate;
	public float upgradeRate;
	public int maxUpgradeLevel;

	public DrillRootData()
	{
	}

	// Compounds from the current figures like UnitData.InitializeData, so call once on base
	// figures; levels 0 and 1 leave them unchanged.
	public void InitializeData(int requstLevel)
	{
		level = requstLevel;
		for (int i = 1; i < level; ++i)
		{
			UpgradeOnce();
		}
	}

	public void RecalcUpgradeData(int addLevel)
	{
		for (int i = level; i < level + addLevel; ++i)
		{
			UpgradeOnce();
		}
		level += addLevel;
	}

	protected virtual void UpgradeOnce()
	{
		upgradeCost += (ulong)((double)upgradeCost * (double)upgradeCostIncRate);
	}
}

public class DrillBaseData : DrillRootData
{
	public float amp;

	protected override void UpgradeOnce()
	{
		base.UpgradeOnce();
		amp = amp + (amp * upgradeRate);
	}
}

public class DrillAmpData : DrillRootData
{
	public float addAmp;
	public float coolTime;
	public float boostTime;

	protected override void UpgradeOnce()
	{
		base.UpgradeOnce();
		addAmp = addAmp + (addAmp * upgradeRate);
	}
}

public class DrillScrewData : DrillRootData
{
	public float power;

	protected override void UpgradeOnce()
	{
		base.UpgradeOnce();
		power = power + (power * upgradeRate);
	}
}
