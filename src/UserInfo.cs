using System;
using UnityEngine;

// The player's progress. A new instance holds a new player's start; LoadData replaces it with
// the saved progress, SaveData writes it through Prefs.
public class UserInfo
{
	const int UnitSlotCount = 5;

	// unitIndexInSlots codes: locked (buyable), open and empty; other values are unit indexes.
	const int SlotLocked = -10;
	const int SlotEmpty = -1;

	// A new player starts with enough gold for the tutorial's first drill and unit upgrades.
	public ulong coin = 100;
	public ulong dia = 0;

	// Floors completed; the floor being dug is currentFloor.
	public int currentFloor = 0;
	// Durability left on the floor being dug; 0 or less starts the floor full.
	public double remainFloorDur = 0;

	public ulong[] stoneCounts;
	public bool[] stoneSellLocks;
	public int storageLevel = 0;

	// [(int)DrillPartsType][part index]; 0 = not owned.
	public int[][] drillLevels;
	// The equipped part index per DrillPartsType.
	public int[] equipDrillParts;
	// Level per unit index; 0 = not owned.
	public int[] unitLevels;
	public int[] unitIndexInSlots;

	// [(int)MissionType][level]: 0 not reached, 1 reached (reward claimable), 2 reward taken.
	public int[][] missionData;
	public int missionFindBox = 0;
	public ulong missionTotalGetCoin = 0;
	public ulong missionTotalMiningCount = 0;
	public ulong missionMiningSales = 0;
	public ulong missionUnitUpgrade = 0;

	public int dailyMissionIndex = 0;
	// 0 counting, 1 goal reached (DailyButtonState.CLEAR), 2 reward taken.
	public int dailyMissionState = 0;
	// The target for DrillPower and Distance; what is left to do for the other counted types
	// (a double, so a count that passes 0 in one step goes below 0 instead of wrapping).
	public double dailyMissionSuccessValue = 0;
	// The start value for DrillPower and Distance; the total for the other counted types.
	public ulong dailyMissionSuccessDefaultValue = 0;
	// PlayTime: the totalPlayTime to reach, and totalPlayTime when the mission was set.
	public double dailyMissionSuccessValueTime = 0;
	public double dailyMissionSuccessValueDefaultTime = 0;
	// DateTime.ToBinary of the last daily refresh; 0 makes the next check refresh.
	public long updateDailyMissionTime = 0;

	// Index into eventDatabase, -1 = no event.
	public int eventType = -1;
	public float remainEventTime = 0f;
	// Index into floorEventDatabase, -1 = no floor event.
	public int floorEventType = -1;
	public float remainFloorEventTime = 0f;
	public bool isEventTutorialClear = false;

	// Tutorial stages cleared; 5 = tutorial done.
	public int tutorialClearIndex = 0;
	// Seconds played.
	public double totalPlayTime = 0;
	// DateTime.ToBinary when the game was left; long.MaxValue = already rewarded.
	public long gameOffTime = long.MaxValue;

	// Seconds left on the shop boosts; float.MinValue = off.
	public float shopDiggingUPRemainTime = float.MinValue;
	public float shopDrillUPRemainTime = float.MinValue;
	public float shopOpenChestRemainTime = float.MinValue;

	// DateTime.ToBinary of the last reward video and of the speed x2 start; 0 = DateTime.MinValue.
	public long showRewardVideoTime = 0;
	public long showSpeedX2VideoTime = 0;

	public string countryCode = string.Empty;
	public string userUUID = string.Empty;

	public UserInfo()
	{
		stoneCounts = new ulong[Common.MaxStoneCount];
		stoneSellLocks = new bool[Common.MaxStoneCount];

		// The first part of each drill type is owned and equipped.
		drillLevels = new int[(int)DrillPartsType.Size][];
		drillLevels[(int)DrillPartsType.Base] = new int[Common.MaxDrillBaseCount];
		drillLevels[(int)DrillPartsType.Amp] = new int[Common.MaxDrillAmpCount];
		drillLevels[(int)DrillPartsType.Screw] = new int[Common.MaxDrillScrewCount];
		for (int i = 0; i < drillLevels.Length; i++)
		{
			if (drillLevels[i].Length > 0)
				drillLevels[i][0] = 1;
		}
		equipDrillParts = new int[(int)DrillPartsType.Size];

		// The first miner is owned; the tutorial puts it into the open first slot.
		unitLevels = new int[Common.MaxUnitCount];
		if (unitLevels.Length > 0)
			unitLevels[0] = 1;

		unitIndexInSlots = new int[UnitSlotCount];
		for (int i = 0; i < unitIndexInSlots.Length; i++)
		{
			unitIndexInSlots[i] = i == 0 ? SlotEmpty : SlotLocked;
		}

		missionData = new int[(int)MissionType.Size][];
		for (int i = 0; i < missionData.Length; i++)
		{
			missionData[i] = new int[Common.MaxMissionLevelCount];
		}
	}

	public void LoadData()
	{
		if (Prefs.GetBoolean(PrefsKeys.UserSaved) == false)
			return;

		coin = Prefs.GetULong(PrefsKeys.UserCoin, coin);
		dia = Prefs.GetULong(PrefsKeys.UserDia);
		currentFloor = Prefs.GetInt(PrefsKeys.UserCurrentFloor);
		remainFloorDur = Prefs.GetDouble(PrefsKeys.UserRemainFloorDur);

		LoadArray(Prefs.GetString(PrefsKeys.UserStoneCounts), stoneCounts);
		LoadArray(Prefs.GetString(PrefsKeys.UserStoneSellLocks), stoneSellLocks);
		storageLevel = Prefs.GetInt(PrefsKeys.UserStorageLevel);

		LoadArrays(Prefs.GetString(PrefsKeys.UserDrillLevels), drillLevels);
		LoadArray(Prefs.GetString(PrefsKeys.UserEquipDrillParts), equipDrillParts);
		LoadArray(Prefs.GetString(PrefsKeys.UserUnitLevels), unitLevels);
		LoadArray(Prefs.GetString(PrefsKeys.UserUnitIndexInSlots), unitIndexInSlots);

		LoadArrays(Prefs.GetString(PrefsKeys.UserMissionData), missionData);
		missionFindBox = Prefs.GetInt(PrefsKeys.UserMissionFindBox);
		missionTotalGetCoin = Prefs.GetULong(PrefsKeys.UserMissionTotalGetCoin);
		missionTotalMiningCount = Prefs.GetULong(PrefsKeys.UserMissionTotalMiningCount);
		missionMiningSales = Prefs.GetULong(PrefsKeys.UserMissionMiningSales);
		missionUnitUpgrade = Prefs.GetULong(PrefsKeys.UserMissionUnitUpgrade);

		dailyMissionIndex = Prefs.GetInt(PrefsKeys.UserDailyMissionIndex);
		dailyMissionState = Prefs.GetInt(PrefsKeys.UserDailyMissionState);
		dailyMissionSuccessValue = Prefs.GetDouble(PrefsKeys.UserDailyMissionSuccessValue);
		dailyMissionSuccessDefaultValue = Prefs.GetULong(PrefsKeys.UserDailyMissionSuccessDefaultValue);
		dailyMissionSuccessValueTime = Prefs.GetDouble(PrefsKeys.UserDailyMissionSuccessValueTime);
		dailyMissionSuccessValueDefaultTime = Prefs.GetDouble(PrefsKeys.UserDailyMissionSuccessValueDefaultTime);
		updateDailyMissionTime = Prefs.GetLong(PrefsKeys.UserUpdateDailyMissionTime);

		eventType = Prefs.GetInt(PrefsKeys.UserEventType, -1);
		remainEventTime = (float)Prefs.GetDouble(PrefsKeys.UserRemainEventTime);
		floorEventType = Prefs.GetInt(PrefsKeys.UserFloorEventType, -1);
		remainFloorEventTime = (float)Prefs.GetDouble(PrefsKeys.UserRemainFloorEventTime);
		isEventTutorialClear = Prefs.GetBoolean(PrefsKeys.UserIsEventTutorialClear);

		tutorialClearIndex = Prefs.GetInt(PrefsKeys.UserTutorialClearIndex);
		totalPlayTime = Prefs.GetDouble(PrefsKeys.UserTotalPlayTime);
		gameOffTime = Prefs.GetLong(PrefsKeys.UserGameOffTime, long.MaxValue);

		shopDiggingUPRemainTime = (float)Prefs.GetDouble(PrefsKeys.UserShopDiggingUPRemainTime, float.MinValue);
		shopDrillUPRemainTime = (float)Prefs.GetDouble(PrefsKeys.UserShopDrillUPRemainTime, float.MinValue);
		shopOpenChestRemainTime = (float)Prefs.GetDouble(PrefsKeys.UserShopOpenChestRemainTime, float.MinValue);

		showRewardVideoTime = Prefs.GetLong(PrefsKeys.UserShowRewardVideoTime);
		showSpeedX2VideoTime = Prefs.GetLong(PrefsKeys.UserShowSpeedX2VideoTime);

		countryCode = Prefs.GetString(PrefsKeys.UserCountryCode);
		userUUID = Prefs.GetString(PrefsKeys.UserUUID);
	}

	public void SaveData()
	{
		Prefs.SetULong(PrefsKeys.UserCoin, coin);
		Prefs.SetULong(PrefsKeys.UserDia, dia);
		Prefs.SetInt(PrefsKeys.UserCurrentFloor, currentFloor);
		Prefs.SetDouble(PrefsKeys.UserRemainFloorDur, remainFloorDur);

		Prefs.SetString(PrefsKeys.UserStoneCounts, JoinArray(stoneCounts));
		Prefs.SetString(PrefsKeys.UserStoneSellLocks, JoinArray(stoneSellLocks));
		Prefs.SetInt(PrefsKeys.UserStorageLevel, storageLevel);

		Prefs.SetString(PrefsKeys.UserDrillLevels, JoinArrays(drillLevels));
		Prefs.SetString(PrefsKeys.UserEquipDrillParts, JoinArray(equipDrillParts));
		Prefs.SetString(PrefsKeys.UserUnitLevels, JoinArray(unitLevels));
		Prefs.SetString(PrefsKeys.UserUnitIndexInSlots, JoinArray(unitIndexInSlots));

		Prefs.SetString(PrefsKeys.UserMissionData, JoinArrays(missionData));
		Prefs.SetInt(PrefsKeys.UserMissionFindBox, missionFindBox);
		Prefs.SetULong(PrefsKeys.UserMissionTotalGetCoin, missionTotalGetCoin);
		Prefs.SetULong(PrefsKeys.UserMissionTotalMiningCount, missionTotalMiningCount);
		Prefs.SetULong(PrefsKeys.UserMissionMiningSales, missionMiningSales);
		Prefs.SetULong(PrefsKeys.UserMissionUnitUpgrade, missionUnitUpgrade);

		Prefs.SetInt(PrefsKeys.UserDailyMissionIndex, dailyMissionIndex);
		Prefs.SetInt(PrefsKeys.UserDailyMissionState, dailyMissionState);
		Prefs.SetDouble(PrefsKeys.UserDailyMissionSuccessValue, dailyMissionSuccessValue);
		Prefs.SetULong(PrefsKeys.UserDailyMissionSuccessDefaultValue, dailyMissionSuccessDefaultValue);
		Prefs.SetDouble(PrefsKeys.UserDailyMissionSuccessValueTime, dailyMissionSuccessValueTime);
		Prefs.SetDouble(PrefsKeys.UserDailyMissionSuccessValueDefaultTime, dailyMissionSuccessValueDefaultTime);
		Prefs.SetLong(PrefsKeys.UserUpdateDailyMissionTime, updateDailyMissionTime);

		Prefs.SetInt(PrefsKeys.UserEventType, eventType);
		Prefs.SetDouble(PrefsKeys.UserRemainEventTime, remainEventTime);
		Prefs.SetInt(PrefsKeys.UserFloorEventType, floorEventType);
		Prefs.SetDouble(PrefsKeys.UserRemainFloorEventTime, remainFloorEventTime);
		Prefs.SetBoolean(PrefsKeys.UserIsEventTutorialClear, isEventTutorialClear);

		Prefs.SetInt(PrefsKeys.UserTutorialClearIndex, tutorialClearIndex);
		Prefs.SetDouble(PrefsKeys.UserTotalPlayTime, totalPlayTime);
		Prefs.SetLong(PrefsKeys.UserGameOffTime, gameOffTime);

		Prefs.SetDouble(PrefsKeys.UserShopDiggingUPRemainTime, shopDiggingUPRemainTime);
		Prefs.SetDouble(PrefsKeys.UserShopDrillUPRemainTime, shopDrillUPRemainTime);
		Prefs.SetDouble(PrefsKeys.UserShopOpenChestRemainTime, shopOpenChestRemainTime);

		Prefs.SetLong(PrefsKeys.UserShowRewardVideoTime, showRewardVideoTime);
		Prefs.SetLong(PrefsKeys.UserShowSpeedX2VideoTime, showSpeedX2VideoTime);

		Prefs.SetString(PrefsKeys.UserCountryCode, countryCode);
		Prefs.SetString(PrefsKeys.UserUUID, userUUID);

		Prefs.SetBoolean(PrefsKeys.UserSaved, true);
		Prefs.Save();
	}

	// Gold earned also counts toward the GoldSaving mission. Both stop at ulong.MaxValue.
	public void PlusCoin(ulong value, string reason = "")
	{
		coin = AddClamped(coin, value);
		missionTotalGetCoin = AddClamped(missionTotalGetCoin, value);

		if (InGameManager._instance != null)
			MissionManager.Instance.CheckSingleMissionData(MissionType.GoldSaving);
	}

	public void PlusDia(ulong value, string reason = "")
	{
		dia = AddClamped(dia, value);
	}

	// The callers check the balance first; a larger value leaves 0.
	public void UseCoin(ulong value, string reason = "")
	{
		coin = coin > value ? coin - value : 0;
	}

	public void UseDia(ulong value, string reason = "")
	{
		dia = dia > value ? dia - value : 0;
	}

	public int GetEquipDrillParts(DrillPartsType type)
	{
		return equipDrillParts[(int)type];
	}

	public void SetEquipDrillParts(DrillPartsType type, int index)
	{
		equipDrillParts[(int)type] = index;
	}

	public int GetDrillLevel(DrillPartsType type, int index)
	{
		return drillLevels[(int)type][index];
	}

	public void SetDrillLevel(DrillPartsType type, int index, int level)
	{
		drillLevels[(int)type][index] = level;
	}

	public int GetUnitLevel(int unitIndex)
	{
		return unitLevels[unitIndex];
	}

	public void SetUnitLevel(int unitIndex, int level)
	{
		unitLevels[unitIndex] = level;
	}

	// unitIndex -1 empties the slot.
	public void SetEquipUnit(int slotIndex, int unitIndex)
	{
		unitIndexInSlots[slotIndex] = unitIndex;
	}

	public void OpenUnitSlot(int slotIndex)
	{
		if (unitIndexInSlots[slotIndex] == SlotLocked)
			unitIndexInSlots[slotIndex] = SlotEmpty;
	}

	// Never refreshed (0) reads as yesterday, so the next check refreshes on any day.
	public DateTime GetDailyMissionUpdateTime()
	{
		if (updateDailyMissionTime == 0)
			return DateTime.UtcNow.AddDays(-1);

		return DateTime.FromBinary(updateDailyMissionTime);
	}

	// Sets the day's mission and resets its progress; true when a mission was set.
	public bool UpdateDailyMissionTime()
	{
		var database = GameDataBase.GetInstance().dailyMissionDatabase;
		if (database.Count <= 0)
			return false;

		DateTime now = DateTime.UtcNow;
		dailyMissionIndex = now.DayOfYear % database.Count;
		dailyMissionState = 0;
		updateDailyMissionTime = now.ToBinary();

		DailyMissionData data = database[dailyMissionIndex];
		switch (data.type)
		{
			case DailyMissionType.DrillPower:
				// Reach the drill power at the start plus the row's value.
				ulong power = InGameManager._instance != null ? (ulong)InGameManager._instance.missionTotalDrillPower : 0;
				dailyMissionSuccessDefaultValue = power;
				dailyMissionSuccessValue = (double)power + data.value;
				break;

			case DailyMissionType.Distance:
				// Dig the row's value of floors from the current floor.
				dailyMissionSuccessDefaultValue = (ulong)currentFloor;
				dailyMissionSuccessValue = (double)currentFloor + data.value;
				break;

			case DailyMissionType.PlayTime:
				// Play the row's value of seconds from now.
				dailyMissionSuccessValueDefaultTime = totalPlayTime;
				dailyMissionSuccessValueTime = totalPlayTime + data.value;
				break;

			default:
				// The callers count the value down to 0.
				dailyMissionSuccessDefaultValue = data.value;
				dailyMissionSuccessValue = data.value;
				break;
		}

		return true;
	}

	public DateTime GetShowRewardVideoTime()
	{
		return DateTime.FromBinary(showRewardVideoTime);
	}

	public void SetShowRewardVideoTime(DateTime time)
	{
		showRewardVideoTime = time.ToBinary();
	}

	public DateTime GetShowSpeedX2VideoTime()
	{
		return DateTime.FromBinary(showSpeedX2VideoTime);
	}

	public void SetShowSpeedX2VideoTime(DateTime time)
	{
		showSpeedX2VideoTime = time.ToBinary();
	}

	static ulong AddClamped(ulong a, ulong b)
	{
		return ulong.MaxValue - a < b ? ulong.MaxValue : a + b;
	}

	// Arrays are saved as comma-joined text, arrays of arrays with '|' between the rows.
	static string JoinArray<T>(T[] array)
	{
		return string.Join(",", array);
	}

	static string JoinArrays(int[][] arrays)
	{
		string[] texts = new string[arrays.Length];
		for (int i = 0; i < arrays.Length; i++)
		{
			texts[i] = JoinArray(arrays[i]);
		}
		return string.Join("|", texts);
	}

	// Saved values fill the array from the front; a table that grew keeps the new player's values
	// for the new entries.
	static void LoadArray<T>(string text, T[] array)
	{
		if (string.IsNullOrEmpty(text))
			return;

		string[] texts = text.Split(',');
		for (int i = 0; i < texts.Length && i < array.Length; i++)
		{
			array[i] = (T)Convert.ChangeType(texts[i], typeof(T), System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	static void LoadArrays(string text, int[][] arrays)
	{
		if (string.IsNullOrEmpty(text))
			return;

		string[] rows = text.Split('|');
		for (int i = 0; i < rows.Length && i < arrays.Length; i++)
		{
			LoadArray(rows[i], arrays[i]);
		}
	}
}
