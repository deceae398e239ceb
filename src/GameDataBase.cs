/*
 * Builds one shared instance, made on first GetInstance, whose Initialize fills every list from
 * the text tables and the loose settings from the GameData table. Each table goes through
 * LoadTable, which turns lines into dictionaries keyed by header name, and the To* helpers parse
 * each cell with the invariant culture, so a missing column or bad cell throws. Initialize must
 * run before the lookup methods or Common's Max*Count properties read the lists.
 * GetRewardVideoPrice also needs Common.mainUserInfo to be set. The lookups scan their list from
 * the start each call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

// The game's tables and settings, read from the tab-separated text files in Resources/Data.
public class GameDataBase
{
	/// <summary>
	/// Kept for the app's life; Initialize refills this same object's lists in place.
	/// </summary>
	private static GameDataBase instance = null;

	public static GameDataBase GetInstance()
	{
		if (instance == null)
			instance = new GameDataBase();
		return instance;
	}

	public List<StoneData> stoneDatabase = new List<StoneData>();
	public List<UnitData> unitDatabase = new List<UnitData>();
	/// <summary>
	/// Only the Base, Amp and Screw keys are added, each holding its own subclass, which callers
	/// cast to by key; Size has no entry.
	/// </summary>
	public Dictionary<DrillPartsType, List<DrillRootData>> drillDatabases = new Dictionary<DrillPartsType, List<DrillRootData>>();
	public List<EventData> eventDatabase = new List<EventData>();
	public List<FloorEventData> floorEventDatabase = new List<FloorEventData>();
	public List<MissionData> missionDatabase = new List<MissionData>();
	public List<MissionDataSort> missionDataSortbase = new List<MissionDataSort>();
	public List<DailyMissionData> dailyMissionDatabase = new List<DailyMissionData>();
	public List<HelpItemData> helpItemDatabase = new List<HelpItemData>();
	public List<ShopData> shopDatase = new List<ShopData>();
	public List<PackageData> packageDatase = new List<PackageData>();
	public List<CustomFloorDurData> customFloorDurDatabase = new List<CustomFloorDurData>();
	public List<RewardVideoPriceData> rewardVideoPriceDatabase = new List<RewardVideoPriceData>();
	/// <summary>
	/// Raw GameData values by key; a repeated key keeps the later row's value.
	/// </summary>
	public Dictionary<string, string> gameDatabase = new Dictionary<string, string>();

	/// <summary>
	/// Set by LoadGameData; each key must be in GameData or the indexer throws
	/// KeyNotFoundException.
	/// </summary>
	public float autoOpenChestBoxPer;
	public float autoOpenChestBoxDiaPer;
	public float autoOpenChestBoxRemainTime;
	public int newEventAppear;
	public float newEventProb;
	public float newEventTimePeriod;
	public int floorEventAppear;
	public int floorEventFloorPeriod;
	public float floorEventProb;
	public ulong groundDur;
	public double groundDurIncRate;
	public ulong storageSize;
	public double storageIncRate;
	public ulong storageCost;
	public double storageCostIncRate;
	public int storageMaxUpgradeLevel;
	public double timePerRewardVideo;
	public int showReviewPopupStageClearIndex;
	public int tutorialClearRewardDia;
	public int tutorialClearRewardCoin;

	// Runs on every start and restart. Rows are rebuilt from the files each time, because
	// UnitData and DrillRootData compound their figures in place from the base values.
	public void Initialize()
	{
		// A bad or missing GameData key throws here, before any list is cleared, so the lists keep
		// the previous load's rows.
		LoadGameData();

		stoneDatabase.Clear();
		// Rows are added in file order; lookups such as unitDatabase[unitIndex] read by position,
		// so files meant to be read that way must list indexes from 0 without gaps.
		foreach (Dictionary<string, string> row in LoadTable("Stone"))
		{
			StoneData data = new StoneData();
			data.index = ToInt(row["index"]);
			data.stoneType = ToInt(row["stoneType"]);
			data.price = ToULong(row["price"]);
			stoneDatabase.Add(data);
		}

		unitDatabase.Clear();
		foreach (Dictionary<string, string> row in LoadTable("Unit"))
		{
			UnitData data = new UnitData();
			data.index = ToInt(row["index"]);
			data.openGoldPrice = ToULong(row["openGoldPrice"]);
			data.openDiaPrice = ToULong(row["openDiaPrice"]);
			data.upgradeCost = ToULong(row["upgradeCost"]);
			data.upgradeRate = ToFloat(row["upgradeRate"]);
			data.upgradeCostIncRate = ToFloat(row["upgradeCostIncRate"]);
			data.maxUpgradeLevel = ToInt(row["maxUpgradeLevel"]);

			// One rate per stone kind, comma separated; missing kinds mine nothing.
			data.miningDatas = new float[Common.MaxStoneCount];
			string[] rates = row["miningDatas"].Split(',');
			for (int i = 0; i < rates.Length && i < Common.MaxStoneCount; i++)
				data.miningDatas[i] = ToFloat(rates[i]);

			unitDatabase.Add(data);
		}

		// New lists are made on each load, so a list reference kept from an earlier load still
		// holds the old rows.
		drillDatabases.Clear();
		List<DrillRootData> bases = new List<DrillRootData>();
		foreach (Dictionary<string, string> row in LoadTable("DrillBase"))
		{
			DrillBaseData data = new DrillBaseData();
			// Level stays 0 here; DrillRootData.InitializeData sets it and compounds the figures.
			SetDrillRootData(data, row);
			data.amp = ToFloat(row["amp"]);
			bases.Add(data);
		}
		drillDatabases.Add(DrillPartsType.Base, bases);

		List<DrillRootData> amps = new List<DrillRootData>();
		foreach (Dictionary<string, string> row in LoadTable("DrillAmp"))
		{
			DrillAmpData data = new DrillAmpData();
			SetDrillRootData(data, row);
			data.addAmp = ToFloat(row["addAmp"]);
			data.coolTime = ToFloat(row["coolTime"]);
			data.boostTime = ToFloat(row["boostTime"]);
			amps.Add(data);
		}
		drillDatabases.Add(DrillPartsType.Amp, amps);

		List<DrillRootData> screws = new List<DrillRootData>();
		foreach (Dictionary<string, string> row in LoadTable("DrillScrew"))
		{
			DrillScrewData data = new DrillScrewData();
			SetDrillRootData(data, row);
			data.power = ToFloat(row["power"]);
			screws.Add(data);
		}
		drillDatabases.Add(DrillPartsType.Screw, screws);

		eventDatabase.Clear();
		foreach (Dictionary<string, string> row in LoadTable("Event"))
		{
			EventData data = new EventData();
			data.index = ToInt(row["index"]);
			// Enum.Parse takes a member name (case-sensitive) or a number; an unknown name throws.
			data.eventType = (GameEventType)Enum.Parse(typeof(GameEventType), row["eventType"]);
			data.titleKey = row["titleKey"];
			data.descKey = row["descKey"];
			data.data_0 = ToInt(row["data_0"]);
			data.value = ToFloat(row["value"]);
			data.time = ToFloat(row["time"]);
			eventDatabase.Add(data);
		}

		floorEventDatabase.Clear();
		foreach (Dictionary<string, string> row in LoadTable("FloorEvent"))
		{
			FloorEventData data = new FloorEventData();
			data.index = ToInt(row["index"]);
			data.eventType = (FloorEventType)Enum.Parse(typeof(FloorEventType), row["eventType"]);
			data.forceFloor = ToInt(row["forceFloor"]);
			data.time = ToFloat(row["time"]);
			data.value = ToFloat(row["value"]);
			data.rewardStone = ToInt(row["rewardStone"]);
			data.rewardStoneCnt = ToULong(row["rewardStoneCnt"]);
			data.plusRate = ToDouble(row["plusRate"]);
			data.useDiaCost = ToULong(row["useDiaCost"]);
			data.useDiaDisTime = ToFloat(row["useDiaDisTime"]);
			data.useADDisTime = ToFloat(row["useADDisTime"]);
			floorEventDatabase.Add(data);
		}

		missionDatabase.Clear();
		foreach (Dictionary<string, string> row in LoadTable("Mission"))
		{
			MissionData data = new MissionData();
			data.index = ToInt(row["index"]);
			data.type = (MissionType)Enum.Parse(typeof(MissionType), row["type"]);
			data.level = ToInt(row["level"]);
			data.iconName = row["iconName"];
			data.title = row["title"];
			data.desc = row["desc"];
			data.value = ToULong(row["value"]);
			// _Coin and _Gold share the value 0, so either name in the table gives the same
			// reward.
			data.rewardType = (MissionRewardType)Enum.Parse(typeof(MissionRewardType), row["rewardType"]);
			data.rewardValue = ToULong(row["rewardValue"]);
			missionDatabase.Add(data);
		}

		missionDataSortbase.Clear();
		foreach (Dictionary<string, string> row in LoadTable("MissionSort"))
		{
			MissionDataSort data = new MissionDataSort();
			data.index = ToInt(row["index"]);
			data.type = (MissionType)Enum.Parse(typeof(MissionType), row["type"]);
			missionDataSortbase.Add(data);
		}

		dailyMissionDatabase.Clear();
		foreach (Dictionary<string, string> row in LoadTable("DailyMission"))
		{
			DailyMissionData data = new DailyMissionData();
			data.index = ToInt(row["index"]);
			data.type = (DailyMissionType)Enum.Parse(typeof(DailyMissionType), row["type"]);
			data.iconName = row["iconName"];
			data.value = ToULong(row["value"]);
			data.rewardType = (MissionRewardType)Enum.Parse(typeof(MissionRewardType), row["rewardType"]);
			data.rewardValue = ToULong(row["rewardValue"]);
			dailyMissionDatabase.Add(data);
		}

		helpItemDatabase.Clear();
		foreach (Dictionary<string, string> row in LoadTable("HelpItem"))
		{
			HelpItemData data = new HelpItemData();
			data.index = ToInt(row["index"]);
			data.value = ToFloat(row["value"]);
			data.time = ToFloat(row["time"]);
			data.price = ToULong(row["price"]);
			helpItemDatabase.Add(data);
		}

		shopDatase.Clear();
		foreach (Dictionary<string, string> row in LoadTable("Shop"))
		{
			ShopData data = new ShopData();
			data.index = ToInt(row["index"]);
			data.itemId = row["itemId"];
			data.localPrice = row["localPrice"];
			data.rewardType = (MissionRewardType)Enum.Parse(typeof(MissionRewardType), row["rewardType"]);
			data.rewardValue = ToULong(row["rewardValue"]);
			data.price = ToULong(row["price"]);
			shopDatase.Add(data);
		}

		packageDatase.Clear();
		foreach (Dictionary<string, string> row in LoadTable("Package"))
		{
			PackageData data = new PackageData();
			data.index = ToInt(row["index"]);
			data.itemId = row["itemId"];
			data.localPrice = row["localPrice"];
			// bool.Parse accepts true or false in any letter case; 1 or 0 throws.
			data.isNonConsume = bool.Parse(row["isNonConsume"]);
			data.rewardDia = ToULong(row["rewardDia"]);
			data.rewardCoin = ToULong(row["rewardCoin"]);
			data.rewardItemTime = ToFloat(row["rewardItemTime"]);
			packageDatase.Add(data);
		}

		customFloorDurDatabase.Clear();
		foreach (Dictionary<string, string> row in LoadTable("CustomFloorDur"))
		{
			CustomFloorDurData data = new CustomFloorDurData();
			data.floor = ToInt(row["floor"]);
			data.durability = ToULong(row["durability"]);
			customFloorDurDatabase.Add(data);
		}

		rewardVideoPriceDatabase.Clear();
		// GetRewardVideoPrice keeps the last row reached, so these rows must be in rising floor
		// order.
		foreach (Dictionary<string, string> row in LoadTable("RewardVideoPrice"))
		{
			RewardVideoPriceData data = new RewardVideoPriceData();
			data.floor = ToInt(row["floor"]);
			data.price = ToFloat(row["price"]);
			rewardVideoPriceDatabase.Add(data);
		}
	}

	// Returns null for a level outside the table, including -1.
	public MissionData GetMissionDateLevel(MissionType type, int level)
	{
		// Returns the first row with both type and level; a level past a type's last row gives
		// null.
		for (int i = 0; i < missionDatabase.Count; i++)
		{
			if (missionDatabase[i].type == type && missionDatabase[i].level == level)
				return missionDatabase[i];
		}
		return null;
	}

	public FloorEventData GetForceFloorEvent(int floor)
	{
		// First row whose forceFloor equals floor; rows with -1 match only a call with -1.
		for (int i = 0; i < floorEventDatabase.Count; i++)
		{
			if (floorEventDatabase[i].forceFloor == floor)
				return floorEventDatabase[i];
		}
		return null;
	}

	// The factor of the last row whose floor has been reached; rows are sorted by floor.
	public float GetRewardVideoPrice()
	{
		// Stays 0 when no row's floor has been reached. Example: rows (0, 1.0), (50, 1.5), (100,
		// 2.0) at currentFloor 75 give 1.5, as the third row is skipped.
		float price = 0f;
		for (int i = 0; i < rewardVideoPriceDatabase.Count; i++)
		{
			if (rewardVideoPriceDatabase[i].floor <= Common.mainUserInfo.currentFloor)
				price = rewardVideoPriceDatabase[i].price;
		}
		return price;
	}

	void LoadGameData()
	{
		// Cleared first so keys removed from the file do not linger between loads.
		gameDatabase.Clear();
		foreach (Dictionary<string, string> row in LoadTable("GameData"))
			gameDatabase[row["key"]] = row["value"];

		autoOpenChestBoxPer = ToFloat(gameDatabase["autoOpenChestBoxPer"]);
		autoOpenChestBoxDiaPer = ToFloat(gameDatabase["autoOpenChestBoxDiaPer"]);
		autoOpenChestBoxRemainTime = ToFloat(gameDatabase["autoOpenChestBoxRemainTime"]);
		newEventAppear = ToInt(gameDatabase["newEventAppear"]);
		newEventProb = ToFloat(gameDatabase["newEventProb"]);
		newEventTimePeriod = ToFloat(gameDatabase["newEventTimePeriod"]);
		floorEventAppear = ToInt(gameDatabase["floorEventAppear"]);
		floorEventFloorPeriod = ToInt(gameDatabase["floorEventFloorPeriod"]);
		floorEventProb = ToFloat(gameDatabase["floorEventProb"]);
		groundDur = ToULong(gameDatabase["groundDur"]);
		groundDurIncRate = ToDouble(gameDatabase["groundDurIncRate"]);
		storageSize = ToULong(gameDatabase["storageSize"]);
		storageIncRate = ToDouble(gameDatabase["storageIncRate"]);
		storageCost = ToULong(gameDatabase["storageCost"]);
		storageCostIncRate = ToDouble(gameDatabase["storageCostIncRate"]);
		storageMaxUpgradeLevel = ToInt(gameDatabase["storageMaxUpgradeLevel"]);
		timePerRewardVideo = ToDouble(gameDatabase["timePerRewardVideo"]);
		showReviewPopupStageClearIndex = ToInt(gameDatabase["showReviewPopupStageClearIndex"]);
		tutorialClearRewardDia = ToInt(gameDatabase["tutorialClearRewardDia"]);
		tutorialClearRewardCoin = ToInt(gameDatabase["tutorialClearRewardCoin"]);
	}

	/// <summary>
	/// Fills the columns all three drill part tables share; each caller then reads its part's own
	/// columns.
	/// </summary>
	void SetDrillRootData(DrillRootData data, Dictionary<string, string> row)
	{
		data.index = ToInt(row["index"]);
		data.frontLevel = ToInt(row["frontLevel"]);
		data.openStoneType = ToInt(row["openStoneType"]);
		data.openStoneCnt = ToULong(row["openStoneCnt"]);
		data.upgradeCost = ToULong(row["upgradeCost"]);
		data.upgradeCostIncRate = ToFloat(row["upgradeCostIncRate"]);
		data.upgradeRate = ToFloat(row["upgradeRate"]);
		data.maxUpgradeLevel = ToInt(row["maxUpgradeLevel"]);
	}

	// A table is a header line of column names, then one row per line, cells separated by tabs.
	// Blank lines and lines starting with '#' are skipped.
	public static List<Dictionary<string, string>> LoadTable(string name)
	{
		List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
		// A missing file leaves textAsset null, and reading its text below then throws.
		TextAsset textAsset = Resources.Load(ResourcePath.GameDataPath + "/" + name) as TextAsset;
		// Dropping "\r" lets files with Windows line ends split like plain "\n" ones; the empty
		// line after a final newline is skipped below.
		string[] lines = textAsset.text.Replace("\r", string.Empty).Split('\n');
		string[] header = lines[0].Split('\t');

		for (int i = 1; i < lines.Length; i++)
		{
			// The '#' test is on the untrimmed line, so an indented '#' line is read as data.
			if (lines[i].Trim().Length == 0 || lines[i].StartsWith("#"))
				continue;

			string[] cells = lines[i].Split('\t');
			Dictionary<string, string> row = new Dictionary<string, string>();
			// Cells past the header are dropped; a short row lacks the later columns, and reading
			// one of them throws KeyNotFoundException.
			for (int j = 0; j < header.Length && j < cells.Length; j++)
				row[header[j].Trim()] = cells[j].Trim();
			rows.Add(row);
		}
		return rows;
	}

	static int ToInt(string value)
	{
		// Invariant culture parses the same on every device locale; an empty cell or "1.5" throws.
		return int.Parse(value, CultureInfo.InvariantCulture);
	}

	static ulong ToULong(string value)
	{
		// A negative cell such as "-1" throws OverflowException.
		return ulong.Parse(value, CultureInfo.InvariantCulture);
	}

	static float ToFloat(string value)
	{
		// Invariant culture always reads '.' as the decimal point, whatever the device language.
		return float.Parse(value, CultureInfo.InvariantCulture);
	}

	static double ToDouble(string value)
	{
		return double.Parse(value, CultureInfo.InvariantCulture);
	}
}
