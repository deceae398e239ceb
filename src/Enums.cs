// The game's enums, with the values the scripts rely on.

public enum SceneState
{
	Intro,
	Initialize,
	AgreeCheck,
	Agree,
	Play,
}

public enum LanguageType
{
	English = 0,
	Korean = 1,
}

public enum FileType
{
	prefab,
	wav,
	mp3,
}

// SoundManager loads the values below 2; each loads from "Sound/BGM/" + its name.
public enum BGMSound
{
	LOBBY = 0,
	INGAME = 1,
}

// Used as the index of UserInfo.drillLevels and of the drill menu tabs.
public enum DrillPartsType
{
	Base = 0,
	Amp = 1,
	Screw = 2,
	Size = 3,
}

// The first index of UserInfo.missionData (0..10).
public enum MissionType
{
	DrillPower = 0,
	MinerCount = 1,
	MinerSlot = 2,
	PlayTime = 3,
	Distance = 4,
	FindingBox = 5,
	StorageSizeOver = 6,
	GoldSaving = 7,
	TotalMiningCount = 8,
	MiningSales = 9,
	UnitUpgrade = 10,
	Size = 11,
}

// Gold is the same reward as coin. Stone i is i + 2.
public enum MissionRewardType
{
	_Coin = 0,
	_Gold = 0,
	_Dia = 1,
	_Stone0 = 2,
	_Stone1 = 3,
	_Stone2 = 4,
	_Stone3 = 5,
	_Stone4 = 6,
	_Stone5 = 7,
	_Stone6 = 8,
	_Stone7 = 9,
	_Stone8 = 10,
	_Stone9 = 11,
	_Stone10 = 12,
	_Stone11 = 13,
	_Stone12 = 14,
	_Stone13 = 15,
	_Stone14 = 16,
	_Stone15 = 17,
	_Stone16 = 18,
	_Stone17 = 19,
	_Stone18 = 20,
	_Stone19 = 21,
	Size = 22,
}

public enum DailyMissionType
{
	DrillPower = 0,
	PlayTime = 1,
	Distance = 2,
	FindingBox = 3,
	MiningCount = 4,
	Sales = 5,
	UnitUpgrade = 6,
	Size = 7,
}

// UserInfo.dailyMissionState: 0 counting, 1 goal reached (reward claimable), 2 reward taken.
public enum DailyButtonState
{
	CLEAR = 1,
}

// One bit per event type, in the order of EventManager's debug triggers. The masks cover the
// event types whose effect the screen using them shows.
[System.Flags]
public enum GameEventType
{
	StoneCost_UP = 1,
	StoneCost_DOWN = 2,
	StoneGroupCost_UP = 4,
	StoneGroupCost_DOWN = 8,
	Mining_UP = 16,
	Mining_STOP = 32,
	Mining_DOWN = 64,
	UpgradeDrillCost_UP = 128,
	UpgradeDrillCost_DOWN = 256,
	UpgradeUnitCost_UP = 512,
	UpgradeUnitCost_DOWN = 1024,
	DiggingPower_UP = 2048,
	DiggingPower_DOWN = 4096,

	// sell prices (GetSellStoneAddPerb)
	SALE_UP = StoneCost_UP | StoneCost_DOWN | StoneGroupCost_UP | StoneGroupCost_DOWN,
	// drill power (GetMinningAddPerb)
	MinnigPowerPer = Mining_UP | Mining_STOP | Mining_DOWN,
	// unit upgrade cost (GetUpgradeUnitAddPerb)
	UPGRADE_UNIT_PERB = UpgradeUnitCost_UP | UpgradeUnitCost_DOWN,
	// mining per stone (GetDiggingAddPerb)
	HIT_RATE_UP = DiggingPower_UP | DiggingPower_DOWN,
	// drill power (GetMinningAddPerb)
	COOL_TIME_UP = Mining_UP | Mining_STOP | Mining_DOWN,
}

// Index of LastFloorController.groundModel, so the values run from 0 without gaps.
public enum FloorEventType
{
	Normal = 0,
	Rock = 1,
	Lava = 2,
}

public enum EventKindType
{
	Normal,
	Good,
	Bad,
}

// Only Size ("not a purchase") is logged by the game.
public enum BuyType
{
	Size,
}

public enum SocialAchievementType
{
	StackMining,
	TotalFloor,
}
