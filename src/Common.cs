using System;
using System.IO;
using UnityEngine;

// Game-wide constants, the current user's data and the shared flags.
public static class Common
{
	// Number of stone kinds (stone indexes 0..19).
	public const int MaxStoneCount = 20;

	// Levels per mission type. It must be larger than the number of levels any type has in the
	// mission table, so that a finished type finds its first empty level without a table row.
	public static int MaxMissionLevelCount = 10;

	// Cap of the mining mission count and of gold from the reward video.
	public static ulong maxStoneCount = 9999999999999999999;

	public static int MaxUnitCount
	{
		get { return GameDataBase.GetInstance().unitDatabase.Count; }
	}

	public static int MaxDrillBaseCount
	{
		get { return GameDataBase.GetInstance().drillDatabases[DrillPartsType.Base].Count; }
	}

	public static int MaxDrillAmpCount
	{
		get { return GameDataBase.GetInstance().drillDatabases[DrillPartsType.Amp].Count; }
	}

	public static int MaxDrillScrewCount
	{
		get { return GameDataBase.GetInstance().drillDatabases[DrillPartsType.Screw].Count; }
	}

	public static UserInfo mainUserInfo = null;

	public static bool isGameRestart = false;
	public static bool isGDPRCountry = false;
	public static bool isFirstShowMoreGame = false;
	public static bool isStartTutorialCreateChest = false;
	public static bool isStartTutorialCreateStoneMount = false;

	// DateTime.ToBinary of the pause during a video ad; 0 when there is nothing to replay.
	public static long showAdsGameOffTime = 0;

	// Minutes that the speed x2 reward lasts.
	public static double gameSpeedX2KeepTime = 30;

	// Seconds before the loading overlay hides itself.
	public static float LoadingWaitingTime = 10f;

	public static string gdprCountryCode = "none";
	public static string userCountryCode = "none";

	// Loads an asset from Resources, else from a patch file under the persistent data path, and
	// returns null when neither has it. With isPool the asset is kept in ObjectPoolManager's pool
	// (by its path), as patch files always are.
	public static UnityEngine.Object ResourceLoad(string path, FileType fileType = FileType.prefab, bool isPool = false)
	{
		string patchFilePath = ResourcePath.PatchFileFullPathFromDisk + "/" + path;
		bool isPatchFile = File.Exists(patchFilePath);

		if (isPool == false)
		{
			UnityEngine.Object asset = Resources.Load(path);
			if (null != asset || isPatchFile == false)
				return asset;
		}
		else if (isPatchFile == false && null == Resources.Load(path))
		{
			return null;
		}

		if (isPatchFile && IsEncryptDir(patchFilePath))
			ObjectPoolManager.InitializeCryptoProvider();

		// The pool loads from Resources first, then from the patch file at dir + "/" + fileName.
		int slash = path.LastIndexOf('/');
		string dir = slash < 0 ? string.Empty : path.Substring(0, slash);
		string fileName = path.Substring(slash + 1);
		return ObjectPoolManager.GetResource(dir, fileName, fileType);
	}

	// Patch files of the game data folder are encrypted; the others are plain asset bundles.
	public static bool IsEncryptDir(string fullFilePath)
	{
		string path = fullFilePath.Replace('\\', '/');
		return path.Contains("/" + ResourcePath.GameDataPath + "/");
	}

	// The device language, from the GAME_DEVICE_LANGUAGE setting (English when unset or unknown).
	public static LanguageType GetDeviceLang()
	{
		string name = Environment.GetEnvironmentVariable("GAME_DEVICE_LANGUAGE");
		LanguageType type;
		if (!string.IsNullOrEmpty(name) && Enum.TryParse<LanguageType>(name.Trim(), true, out type) && Enum.IsDefined(typeof(LanguageType), type))
			return type;

		return LanguageType.English;
	}

	// The language the strings use: the player's saved choice, else the device language.
	public static LanguageType GetSystemLanguage()
	{
		int saved = Prefs.GetInt(PrefsKeys.SettingLanguage, -1);
		if (saved >= 0 && Enum.IsDefined(typeof(LanguageType), saved))
			return (LanguageType)saved;

		return GetDeviceLang();
	}

	public static void SetSystemLanguage(LanguageType type)
	{
		Prefs.SetInt(PrefsKeys.SettingLanguage, (int)type);
		Prefs.Save();
	}

	// The short language code the ad and consent flow uses ("kr", not ISO "ko").
	public static string GetDeviceLangByAds()
	{
		switch (GetDeviceLang())
		{
			case LanguageType.Korean:
				return "kr";
		}

		return "en";
	}

	public static void GetGDPRCountryCode()
	{
		gdprCountryCode = GetDeviceCountryCode();
	}

	public static void GetCountryCode()
	{
		userCountryCode = GetDeviceCountryCode();
	}

	// The country code from the GAME_COUNTRY_CODE setting, "none" when unknown.
	static string GetDeviceCountryCode()
	{
		string code = Environment.GetEnvironmentVariable("GAME_COUNTRY_CODE");
		if (string.IsNullOrEmpty(code) || code.Trim() == string.Empty)
			return "none";

		return code.Trim();
	}
}
