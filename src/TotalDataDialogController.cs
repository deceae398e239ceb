/*
 * Fills a statistics dialog from InGameManager and the user record. It shows depth, drill power
 * with event and amplification colouring, storage totals and fill percentage, time until storage
 * is full, remaining floor duration divided by drill power, total play time, and per-stone rates.
 * Awake builds one row per stone type under AbilityGroup. OnEnable zeroes the timer so the first
 * frame after opening refreshes, and Update then repeats the refresh once per second.
 * GetStringTime formats seconds as days, hours, minutes and seconds, or as STOP.
 */
using UnityEngine;
/**
 * TotalDataDialog UI를 관리한다.
 **/
using System.Collections.Generic;
public class TotalDataDialogController : MonoBehaviour {
	public UILabel totalMiningTimeLB;
	public UILabel totalFloorLB;
	public UILabel totalDrillPowerLB;
	public UILabel totalRemainTimeLB;
	public UILabel totalStorageLB;
	public UILabel currentStorageLB;
	public UILabel maxRemainTimeLB;
	public GameObject eventBG;
	
	/// <summary>
	/// Countdown in seconds; the refresh runs when it reaches 0 or less.
	/// </summary>
	float lastUpdateTime = 1.0f;

	private List<GameObject> stoneUIList = new List<GameObject>();

	void Awake()
	{
		Transform grid = transform.Find("AbilityGroup");
		
		stoneUIList.Clear ();
		// 돌갯수 
		for (int i = 0; i < Common.MaxStoneCount; ++i)
		{
			// Rows are created once here and ordered by stone index, which lines up with
			// totalMiningCountPerSec in Update.
			GameObject stoneUI = Instantiate (Common.ResourceLoad ("Prefabs/UI/InfoStoneCount", FileType.prefab, true), Vector3.zero, Quaternion.identity, grid.gameObject.transform) as GameObject;
			stoneUI.transform.localPosition = Vector3.zero;
			stoneUI.transform.localScale = new Vector3(1f,1f,1f);
			// The row name and icon sprite both carry the stone index.
			stoneUI.name = i.ToString();
			stoneUI.transform.Find("Icon").GetComponent<UISprite>().spriteName = "Stone_" + i;			
			stoneUIList.Add (stoneUI);
		}
		// The grid is repositioned only after all rows are added.
		transform.Find("AbilityGroup").gameObject.GetComponent<UIGrid>().repositionNow = true;
		transform.Find("AbilityGroup").gameObject.GetComponent<UIGrid>().Reposition();
		
		// Hidden at start until SetEventMark updates it.
		eventBG.SetActive(false);
	}

	public void CloseButton()
	{
		gameObject.SetActive (false);
	}

	void OnEnable() {
		// Forces a refresh on the first Update after the dialog opens.
		lastUpdateTime = 0.0f;
	}
	
	void Update()
	{
		lastUpdateTime -= Time.deltaTime;
		if (lastUpdateTime <= 0.0f) {
			// 총높이 
			totalFloorLB.text = InGameManager._instance.currentUnderDistanceDotFrontLabel.text + InGameManager._instance.currentUnderDistanceDotRearLabel.text + " KM";

			// Uses NGUI colour tags: green for a positive event value, red for negative, white for
			// zero. The [-] tag closes each colour.
			string eventString = "";
			float eventValue = InGameManager._instance.eventManager.GetMinningAddPerb();
			if(eventValue > 0f)
			{
				eventString = "[00ff00]";
			}
			else if(eventValue < 0f)
			{
				eventString = "[ff0000]";
			}
			else
			{
				eventString = "[ffffff]";
			}
			// 전체 시추력 
			eventString += InGameManager._instance.totalDrillPower.ToString("#,##0");
			eventString += "[-]";
			// 전체 시추력 증가율
			if(InGameManager._instance.totalAmp > 0f)
			{
				eventString += " [00ff00](";
			}
			else if(InGameManager._instance.totalAmp < 0f)
			{
				eventString += " [ff0000](";
			}
			else
			{
				eventString += " [ffffff](";
			}
			// Example: a totalAmp of 0.125 renders as "12.5%", because the percent format
			// multiplies by 100.
			eventString += InGameManager._instance.totalAmp.ToString("0.##%") + ")[-]";

			totalDrillPowerLB.text = eventString;
			
			// 총 창고 용량
			totalStorageLB.text = Assets.Scripts.Util.FMUtil.ToShortString(InGameManager._instance.maxStorageCount);	
			// 보유 갯수 
			float storagePercent = (float)((double)InGameManager._instance.totalStoneCount / (double)InGameManager._instance.maxStorageCount) * 100f;
			// The percentage is computed in doubles; for example, 250 stones of 1000 gives 25.
			currentStorageLB.text = Assets.Scripts.Util.FMUtil.ToShortString(InGameManager._instance.totalStoneCount) + " (" + storagePercent.ToString("0.##") + "%)";
			// 전체 시간 갱신
			double dMaxTIme = (InGameManager._instance.maxStorageCount - InGameManager._instance.totalStoneCount) / InGameManager._instance.oneTimeMiningCount;

			//  비정상 값 처리 
			if(!double.IsNaN(dMaxTIme))
				maxRemainTimeLB.text = GetStringTime( dMaxTIme );
			else
				maxRemainTimeLB.text = "[ff0000]MAX[-]";

			// 남은 시간 
			double dDur = Common.mainUserInfo.remainFloorDur / InGameManager._instance.totalDrillPower;
			// An infinite or NaN quotient is shown as STOP by GetStringTime.
			totalRemainTimeLB.text = GetStringTime( dDur );
			
			totalMiningTimeLB.text = GetStringTime( Common.mainUserInfo.totalPlayTime );
			// Restarts the one-second countdown.
			lastUpdateTime = 1.0f;

			// 광물별 시간 처리

			float[] fCountPerSec = InGameManager._instance.totalMiningCountPerSec;

			for(int i=0;i<stoneUIList.Count;i++)
			{
				UILabel countLabel =stoneUIList[i].transform.Find("Value").GetComponent<UILabel>();
				// Each per-second rate is multiplied by currentFloor before shortening.
				countLabel.text = Assets.Scripts.Util.FMUtil.ToShortStringFloat((fCountPerSec[i]*Common.mainUserInfo.currentFloor),5);

				// Every row reads the same digging event value, so all the labels share one
				// colour.
				eventValue = InGameManager._instance.eventManager.GetDiggingAddPerb();
				if(eventValue > 0f)
				{
					countLabel.color = Color.green;
				}
				else if(eventValue < 0f)
				{
					countLabel.color = Color.red;
				}
				else
				{
					countLabel.color = Color.white;
				}
			}

			InGameManager._instance.eventManager.SetEventMark(eventBG, GameEventType.HIT_RATE_UP | GameEventType.COOL_TIME_UP);
		}
	}

	/// <summary>
	/// Example: 90061 seconds gives 1 day, (90061 / 3600) % 24 = 1 hour, 61 / 60 = 1 minute and 1
	/// second, shown as "1d 01h 01m 01s".
	/// </summary>
	public string GetStringTime( double timeValue )
	{
		// 비정상 처리 --
		if (timeValue == double.PositiveInfinity || double.IsNaN(timeValue)) {
			return "STOP";
		}

		double day = System.Math.Truncate (timeValue / 86400);
		double hour = System.Math.Truncate ((timeValue / 3600) % 24);
		double minute = System.Math.Truncate ((timeValue % 3600) / 60);
		double second = System.Math.Truncate ((timeValue % 3600) % 60) ;
		return string.Format ("{0:#0}d {1:00}h {2:00}m {3:00}s", day, hour, minute, second);
	}
}
