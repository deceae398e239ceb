/*
 * Stores game settings and save data in Unity's PlayerPrefs under the name of each PrefsKeys
 * member, so renaming a member orphans the value saved under the old name. Booleans are kept as
 * int 1 or 0. The ulong, long and double values are written as text and parsed back. Each getter
 * returns the caller's default when the key is missing or the text does not parse.
 */
using UnityEngine;

// Keys of the saved preferences. The key name is the PlayerPrefs key.
public enum PrefsKeys
{
	// settings and consent
	is_GDPR_EU_Country,
	isAgreeGDPR,
	SettingSFX,
	SettingBGM,
	isHighQuality,
	ApplyPrivate,
	ReviewPopupShowCount,
	SettingLanguage,

	// user info
	UserSaved,
	UserCoin,
	UserDia,
	UserCurrentFloor,
	UserRemainFloorDur,
	UserStoneCounts,
	UserStoneSellLocks,
	UserStorageLevel,
	UserDrillLevels,
	UserEquipDrillParts,
	UserUnitLevels,
	UserUnitIndexInSlots,
	UserMissionData,
	UserMissionFindBox,
	UserMissionTotalGetCoin,
	UserMissionTotalMiningCount,
	UserMissionMiningSales,
	UserMissionUnitUpgrade,
	UserDailyMissionIndex,
	UserDailyMissionState,
	UserDailyMissionSuccessValue,
	UserDailyMissionSuccessDefaultValue,
	UserDailyMissionSuccessValueTime,
	UserDailyMissionSuccessValueDefaultTime,
	UserUpdateDailyMissionTime,
	UserEventType,
	UserRemainEventTime,
	UserFloorEventType,
	UserRemainFloorEventTime,
	UserIsEventTutorialClear,
	UserTutorialClearIndex,
	UserTotalPlayTime,
	UserGameOffTime,
	UserShopDiggingUPRemainTime,
	UserShopDrillUPRemainTime,
	UserShopOpenChestRemainTime,
	UserShowRewardVideoTime,
	UserShowSpeedX2VideoTime,
	UserCountryCode,
	UserUUID,
}

// Typed access to PlayerPrefs. Numbers that do not fit an int or a float are kept as text.
public static class Prefs
{
	// PlayerPrefs loads itself on first use, so there is nothing to set up; callers may call this
	// more than once.
	public static void Initialize()
	{
	}

	public static bool GetBoolean(PrefsKeys key, bool defaultValue = false)
	{
		// Any nonzero stored int reads as true, so a stored 2 also counts as true.
		return PlayerPrefs.GetInt(key.ToString(), defaultValue ? 1 : 0) != 0;
	}

	public static void SetBoolean(PrefsKeys key, bool value)
	{
		PlayerPrefs.SetInt(key.ToString(), value ? 1 : 0);
	}

	public static int GetInt(PrefsKeys key, int defaultValue = 0)
	{
		return PlayerPrefs.GetInt(key.ToString(), defaultValue);
	}

	public static void SetInt(PrefsKeys key, int value)
	{
		PlayerPrefs.SetInt(key.ToString(), value);
	}

	public static string GetString(PrefsKeys key, string defaultValue = "")
	{
		return PlayerPrefs.GetString(key.ToString(), defaultValue);
	}

	public static void SetString(PrefsKeys key, string value)
	{
		PlayerPrefs.SetString(key.ToString(), value);
	}

	public static ulong GetULong(PrefsKeys key, ulong defaultValue = 0)
	{
		ulong value;
		// A missing key, or text that is not a valid ulong, makes TryParse fail, so the default is
		// returned. Invalid text includes a negative number or a value above ulong.MaxValue.
		if (ulong.TryParse(GetString(key, string.Empty), out value))
			return value;

		return defaultValue;
	}

	public static void SetULong(PrefsKeys key, ulong value)
	{
		SetString(key, value.ToString());
	}

	public static long GetLong(PrefsKeys key, long defaultValue = 0)
	{
		long value;
		if (long.TryParse(GetString(key, string.Empty), out value))
			return value;

		return defaultValue;
	}

	public static void SetLong(PrefsKeys key, long value)
	{
		SetString(key, value.ToString());
	}

	public static double GetDouble(PrefsKeys key, double defaultValue = 0)
	{
		double value;
		// Invariant culture here and in SetDouble keeps the decimal separator the same on every
		// device locale. NumberStyles.Float also accepts the exponent form that "R" can write,
		// such as "1E+20".
		if (double.TryParse(GetString(key, string.Empty), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
			return value;

		return defaultValue;
	}

	public static void SetDouble(PrefsKeys key, double value)
	{
		// The "R" format writes enough digits for GetDouble to parse back the same double.
		SetString(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
	}

	public static void Save()
	{
		// Setters only change PlayerPrefs in memory. This call writes them to disk.
		PlayerPrefs.Save();
	}
}
