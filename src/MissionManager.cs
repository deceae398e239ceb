/*
 * Tracks progress on leveled missions and on the single daily mission, marks each completion as a
 * flag in Common.mainUserInfo, and keeps an in-game badge counting completed items. Initialize
 * must run first. It refreshes the daily mission when the stored update day differs from today's
 * UTC day, loads the current daily row, and only then lets Update poll. Every ten seconds Update
 * checks the play-time and mining-count missions through CheckSingleMissionData, which finds the
 * next open level and passes its target to CheckData. CheckSingleMissionData and CheckDailyData
 * are public and accept any mission type. Each new completion recounts the badge through
 * SetMissionCompleteAlarm and refreshes the mission window if it is open.
 */
using UnityEngine;
using System.Collections.Generic;

/*
 * 게임내 미션 관리 매니저
 */
public class MissionManager : MonoBehaviour
{
	/// <summary>
	/// Cached by Instance, which finds the component in the scene or creates it on first access.
	/// </summary>
	static MissionManager _instance = null;
	/// <summary>
	/// Time.time after which Update runs its next check; it starts at 0, so the first frame after
	/// initialization checks at once.
	/// </summary>
	private float nextTime;
	private bool isInitialized = false;
	/// <summary>
	/// Compared with the fresh count in SetMissionCompleteAlarm, so the sound and effect play only
	/// when the count rises, not on every recount.
	/// </summary>
	private int precompleteCount = 0;	// 이전 프레임까지의 미션보상한 갯수

	/// <summary>
	/// Interval in seconds added to Time.time to set nextTime.
	/// </summary>
	private float TimeLeft = 10.0f; //10초 마다 체크함

	// 미션
	public List<MissionData> missionDataPlayTimes = new List<MissionData>();
	// 일간 미션
	public DailyMissionData dailyMissionData = new DailyMissionData();

	// 인스턴스
	public static MissionManager Instance { get {
			// UnityEngine.Object's overloaded null check also treats a destroyed component as
			// null, so a destroyed instance is looked up again or recreated.
			if( null == _instance ) {
				_instance = Object.FindObjectOfType<MissionManager> ();
				if( !_instance ) {
					// Only an object created here is marked DontDestroyOnLoad at this point; one
					// found in the scene gets that in Initialize.
					GameObject go = new GameObject ("MissionManager");
					_instance = go.AddComponent (typeof(MissionManager)) as MissionManager;

					// 신간 전환에도 파괴 되지 않도록
					DontDestroyOnLoad (go);
				}
			}
			return _instance;
		}
	}

	public void Initialize()
	{
		// The guard makes repeat calls skip setup and only recount the badge.
		if( !isInitialized )
		{
			DontDestroyOnLoad (gameObject);

			// Runs before the daily row is loaded, so that after a day change the load below reads
			// the refreshed dailyMissionIndex.
			CheckDailyMissionUpdateTime();

			// Setting this flag lets Update start polling.
			isInitialized = true;

			dailyMissionData = GameDataBase.GetInstance().dailyMissionDatabase[Common.mainUserInfo.dailyMissionIndex];
		}
		// Runs on every call, so calling Initialize again refreshes the badge.
		SetMissionCompleteAlarm();
	}

	/// <summary>
	/// Checks one mission type at its lowest unfinished level. For example, entries {1, 1, 0, ...}
	/// give level 2, and that level's table value becomes the target passed to CheckData.
	/// </summary>
	public void CheckSingleMissionData(MissionType missionType )
	{
		int level = -1;
		// The level to check is the first one whose entry is not yet marked above zero. With none
		// left, -1 has no table row, so nothing is checked.
		for(int idx = 0; idx < Common.MaxMissionLevelCount; ++idx)
		{
			if( Common.mainUserInfo.missionData[(int)missionType][idx] <= 0 )
			{
				level = idx;
				break;
			}
		}
		
		// 미션 테이블 
		MissionData missionData = GameDataBase.GetInstance ().GetMissionDateLevel( missionType, level );
		// With no table row for the level, including -1 when every level is done, nothing is
		// checked.
		if( missionData != null )
		{
			CheckData( missionType, missionData.value, level );
		}
	}

	void Update()
	{
		// 일정 시간마다 체크
		if (Time.time > nextTime && isInitialized)
		{
			// 시간 설정
			nextTime = Time.time + TimeLeft;

			// Only these two leveled types are polled on the timer.
			CheckSingleMissionData(MissionType.PlayTime);
			CheckSingleMissionData(MissionType.TotalMiningCount);

			// The daily mission is checked only while dailyMissionState is 0 or less. Only a
			// PlayTime daily mission is polled here; other daily types are checked only when
			// CheckDailyData is called with them.
			if( 0 >= Common.mainUserInfo.dailyMissionState && dailyMissionData != null )
			{
				if(dailyMissionData.type == DailyMissionType.PlayTime)
				{ 
					Instance.CheckDailyData(DailyMissionType.PlayTime);
				}
			}

		}
	}

	// 미션을 클리어 했는지
	void CheckData( MissionType missionType, ulong value, int level )
	{
		// Stays 0 for any type without a case below, so that type completes only when its target
		// is 0.
		ulong nValue = 0;
		
		// 미션별 수치 얻기
		switch (missionType) {
		case MissionType.DrillPower:
			nValue = (ulong)InGameManager._instance.missionTotalDrillPower;
			break;
			
		case MissionType.MinerCount:
			// Counts units whose level is above zero.
			for( int idx = 0; idx < GameDataBase.GetInstance().unitDatabase.Count; ++idx )
			{
				if(Common.mainUserInfo.GetUnitLevel(idx) > 0)
					++nValue;
			}
			break;
			
		case MissionType.MinerSlot:
			for( int idx = 0; idx < Common.mainUserInfo.unitIndexInSlots.Length; ++idx )
			{
				if(Common.mainUserInfo.unitIndexInSlots[idx] >= -1)
					++nValue;
			}
			break;
			
		case MissionType.PlayTime:
			nValue = (ulong)Common.mainUserInfo.totalPlayTime;
			break;
			
		case MissionType.Distance:
			nValue = (ulong)Common.mainUserInfo.currentFloor;
			break;
			
		case MissionType.FindingBox:
			nValue = (ulong)Common.mainUserInfo.missionFindBox;
			break;
			
		case MissionType.StorageSizeOver:
			nValue = InGameManager._instance.maxStorageCount;
			break;
			
		case MissionType.GoldSaving:
			nValue = Common.mainUserInfo.missionTotalGetCoin;
			break;
			
		case MissionType.TotalMiningCount:
			nValue = Common.mainUserInfo.missionTotalMiningCount;
			break;
			
		case MissionType.MiningSales:
			nValue = Common.mainUserInfo.missionMiningSales;

			break;
			
		case MissionType.UnitUpgrade:
			nValue = Common.mainUserInfo.missionUnitUpgrade;
			break;
		}
		
		// Example: GoldSaving targets of 100, 500 and 2000, called at level 0 with 700 coins
		// collected. Level 0 is flagged, then level 1 (700 >= 500), and the loop stops at 2000.
		if(nValue >= value) {
			// These three cumulative counters can pass several thresholds between checks, so
			// consecutive levels are flagged in one call; other types flag only the given level.
			if(missionType == MissionType.GoldSaving 
			    || missionType == MissionType.MiningSales
			    || missionType == MissionType.TotalMiningCount
			    )
			{
				Common.mainUserInfo.missionData[(int)missionType][level] = 1;
				
				level ++;
				for(int idx = level; idx < Common.MaxMissionLevelCount; ++idx)
				{
					// 미션 테이블 
					MissionData missionData = GameDataBase.GetInstance().GetMissionDateLevel( missionType, idx );
					if(missionData != null && nValue >= missionData.value)
					{
						Common.mainUserInfo.missionData[(int)missionType][idx] = 1;
					}
					else
					{
						// Stops at the first missing or unmet level, so the flagged levels stay
						// contiguous.
						break;
					}
				}
			}
			else
			{
				Common.mainUserInfo.missionData[(int)missionType][level] = 1;
			}
			// Recounts after any new flag so the badge and sound follow.
			SetMissionCompleteAlarm();
		}
		// 미션 창 열려 있는 상태라면
		if( InGameManager._instance.missionController != null 
		    && InGameManager._instance.missionController.gameObject.activeInHierarchy )
		{
			// Refreshes the open mission window whether or not anything was completed.
			InGameManager._instance.missionController.SetUI(false);
		}
	}

	/// <summary>
	/// Returns true only when the stored day differs from today's UTC day and the user record's
	/// UpdateDailyMissionTime reports a refresh. In that case dailyMissionData is reloaded from the
	/// new index.
	/// </summary>
	public bool CheckDailyMissionUpdateTime()
	{
		bool res = false;		// 일일미션 갱신 했는지 여부 

		// 다음 일일미션 갱신 시간 확인 
		System.DateTime dsmUpdateTime = Common.mainUserInfo.GetDailyMissionUpdateTime();

		int iDsmDay = dsmUpdateTime.Day;

		// Compares only the day of the month, not the full date.
		if (iDsmDay != System.DateTime.UtcNow.Day) {
			// 미션 갱신 
			res = UpdateDailyMission ();
			
			// 갱신되었다면 
			if(res){
				dailyMissionData = GameDataBase.GetInstance().dailyMissionDatabase[Common.mainUserInfo.dailyMissionIndex];
			}
			return res;
		}

		return false;
	}

	private bool UpdateDailyMission()
	{

		// 일간 미션 달성도 리셋 flag=true, 미션 갱신 flag=true는 Common.mainUserInfo.UpdateDailyMissionTime()내부에서 처리 
		return Common.mainUserInfo.UpdateDailyMissionTime();
	}

	/// <summary>
	/// Sets dailyMissionState to 1 when the condition for the given type holds. It checks the type
	/// passed in, not dailyMissionData.type. A state above 0 returns at once, so a completed daily
	/// mission is not flagged again.
	/// </summary>
	public void CheckDailyData( DailyMissionType missionType )
	{
		if(0 < Common.mainUserInfo.dailyMissionState)
			return;
		
		switch (missionType) {
		case DailyMissionType.DrillPower:
			if(InGameManager._instance.missionTotalDrillPower>= Common.mainUserInfo.dailyMissionSuccessValue)
			{
				Common.mainUserInfo.dailyMissionState = 1;
				SetMissionCompleteAlarm();
			}
			break;
			
		case DailyMissionType.PlayTime:
			if(Common.mainUserInfo.totalPlayTime >= Common.mainUserInfo.dailyMissionSuccessValueTime)
			{
				Common.mainUserInfo.dailyMissionState = 1;
				SetMissionCompleteAlarm();
			}
			break;
			
		case DailyMissionType.Distance:
			if((ulong)Common.mainUserInfo.currentFloor >= Common.mainUserInfo.dailyMissionSuccessValue)
			{
				Common.mainUserInfo.dailyMissionState = 1;
				SetMissionCompleteAlarm();
			}
			break;
			
		case DailyMissionType.FindingBox:
			// For FindingBox, MiningCount, Sales and UnitUpgrade the success value is treated as a
			// remaining count, complete at zero or below. DrillPower, PlayTime and Distance
			// instead compare a current value with a target.
			if(Common.mainUserInfo.dailyMissionSuccessValue <= 0)
			{
				Common.mainUserInfo.dailyMissionState = 1;
				SetMissionCompleteAlarm();
			}
			break;
			
		case DailyMissionType.MiningCount:
			if(Common.mainUserInfo.dailyMissionSuccessValue <= 0)
			{
				Common.mainUserInfo.dailyMissionState = 1;
				SetMissionCompleteAlarm();
			}
			break;
			
		case DailyMissionType.Sales:
			if(Common.mainUserInfo.dailyMissionSuccessValue <= 0)
			{
				Common.mainUserInfo.dailyMissionState = 1;
				SetMissionCompleteAlarm();
			}
			break;
			
		case DailyMissionType.UnitUpgrade:
			if(Common.mainUserInfo.dailyMissionSuccessValue <= 0)
			{
				Common.mainUserInfo.dailyMissionState = 1;
				SetMissionCompleteAlarm();
			}
			break;
		}
		if( InGameManager._instance.missionController != null
		    && InGameManager._instance.missionController.gameObject.activeInHierarchy )
		{
			// Refreshes the open mission window whether or not the daily mission completed.
			InGameManager._instance.missionController.SetUI(false);
		}
	}
	

	// 미션 완료 UI 알람 표시
	public void SetMissionCompleteAlarm()
	{
		// Stays 0 when the badge object is null, and that 0 is then stored in precompleteCount.
		int count = 0;
		if (InGameManager._instance.missionCompleteAlarm_UI != null)
		{
			// 미션별 체크
			for (int i = 0; i < (int)MissionType.Size; i++)
			{
				// Counts each flag equal to 1 across every mission type below MissionType.Size;
				// other values are not counted.
				for(int j = 0; j < Common.mainUserInfo.missionData[i].Length; ++j)
				{
					if(Common.mainUserInfo.missionData[i][j] == 1)
					count+= 1;
				}
			}
			// 일일 미션
			if(Common.mainUserInfo.dailyMissionState == 1){
				count+= 1;
			}

			// The badge is hidden when nothing is waiting.
			InGameManager._instance.missionCompleteAlarm_UI.SetActive(count != 0);
			InGameManager._instance.missionCompleteAlarm_UI.GetComponent<UILabel>().text = count.ToString();	
		}
		
		// Example: a count of 2 last time and 3 now plays the sound and effect. Dropping back to 2
		// only updates the stored count.
		if(precompleteCount < count)
		{
			SoundManager.Instance.PlaySFX("std_missionCompleteAlert");
			UIHelper.ResetForwardTweener (InGameManager._instance.missionCompleteAlarmEffect, true);
			InGameManager._instance.missionCompleteAlarmEffect.SetActive(true);
		}
		precompleteCount = count;//갯수 갱신	
	}
	
}

#region Class
/// <summary>
/// One mission table row. CheckData compares value against the player's current figure, and type
/// and level identify which row applies.
/// </summary>
public class MissionData
{
	public int index = 0;

	public int level = 0;

	public MissionType type = MissionType.Size;

	public string iconName = string.Empty;

	public string title = string.Empty;

	public string desc = string.Empty;

	public ulong value = 0;

	public MissionRewardType rewardType = MissionRewardType.Size;

	public ulong rewardValue = 0;
}

public class MissionDataSort
{
	public int index = 0;

	public MissionType type = MissionType.Size;
}
#endregion
