/*
 * Runs the mission screen: MissionController fills one daily mission row and a grid of mission
 * rows from Common.mainUserInfo progress and GameDataBase definitions. It creates the rows from
 * prefabs on the first call and only refreshes them on later calls. Turning the panel on runs
 * OnEnable, which redraws both parts and repositions the grid. A row's OnClickGetReward pays coin,
 * dia or stones into mainUserInfo, marks the level or the daily mission as rewarded, and calls
 * back into the controller to redraw. It then starts a particle effect whose speed and lifetime
 * depend on the distance to the matching currency label. OnClose stops those effects, hides the
 * panel and refreshes the completion alarm.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.Util;

//미션 UI 컨트롤.
public class MissionController : MonoBehaviour
{
    public GameObject dailyMissionPanel = null;
    public GameObject missionPanel = null;
    /// <summary>
    /// Parent transform for the daily mission row that SetDailyMissionUI instantiates on its
    /// creation path.
    /// </summary>
    public GameObject dailyMissionItemPanel = null;
    /// <summary>
    /// Hidden in Awake, so it stays off unless other code activates it; DebugUpdateDailyMission is
    /// the action tied to it.
    /// </summary>
    public GameObject debugDailyMissionUpdateButton = null;
    /// <summary>
    /// The scroll view is reset and the grid is re-laid out only when SetMissionUI is called with
    /// isListReposition set. The grid is also the parent of every mission row.
    /// </summary>
    public UIScrollView scrollView = null;
    public UIGrid grid = null;

    /// <summary>
    /// Today's daily mission definition, kept between calls. SetDailyMissionUI only replaces it
    /// from dailyMissionDatabase when CheckDailyMissionUpdateTime reports a refresh.
    /// </summary>
    DailyMissionData dailyMissionData = null;
    /// <summary>
    /// One row per mission type, in missionDataSortbase order. Once the list is non-empty,
    /// SetMissionUI updates these rows and creates no new ones.
    /// </summary>
    List<MissionListItem> missionListItem = new List<MissionListItem>();
    DailyMissionItem dailyMissionItem = new DailyMissionItem();

    void Awake()
    {
        debugDailyMissionUpdateButton.SetActive(false);
    }

    public void SetMission()
    {
        // An already visible panel is left alone, so repeated calls neither reset the tween nor
        // trigger OnEnable again.
        if (!gameObject.activeInHierarchy)
        {
            // The tweener is reset before SetActive. Activating the object then fires OnEnable,
            // which fills both sections.
            UIHelper.ResetForwardTweener(gameObject);
            gameObject.SetActive(true);
        }
    }

    public void OnEnable()
    {
        // Every activation redraws both sections and repositions the grid, so progress made while
        // the panel was hidden is shown.
        SetUI(true);
        // Daily data is rechecked only while the daily mission is still in progress (state 0), and
        // only if MissionManager holds a daily mission, whose type is passed on.
        if (Common.mainUserInfo.dailyMissionState == 0)
        {
            if (MissionManager.Instance.dailyMissionData != null)
            {
                MissionManager.Instance.CheckDailyData(MissionManager.Instance.dailyMissionData.type);
            }            
        }
    }

    //UI 설정
    public void SetUI(bool isListReposition)
    {
        // The daily row is drawn first, then the mission list. Only the list takes the reposition
        // flag.
        SetDailyMissionUI();
        SetMissionUI(isListReposition);
    }

    //일일미션 UI 설정
    public void SetDailyMissionUI()
    {
        // Asked on every call. A true result is the only way the cached dailyMissionData is
        // replaced with the entry at dailyMissionIndex on the update path.
        bool isDailyMissionUpdated = MissionManager.Instance.CheckDailyMissionUpdateTime();

        //일일미션 데이터가 있을 경우 UI 업데이트
        if (dailyMissionItem != null)
        {         
            //새로 갱신됐을때
            if (isDailyMissionUpdated)
            {
                //오늘의 미션 가져오기
                dailyMissionData = GameDataBase.GetInstance().dailyMissionDatabase[Common.mainUserInfo.dailyMissionIndex];
            }

            // Without a refresh the cached definition is reused. If nothing was ever cached, the
            // row keeps whatever it showed before.
            if (dailyMissionData != null)
            {                
                dailyMissionItem.SetItem(dailyMissionData);
            }
        }
        //일일미션 데이터가 없을 경우 UI 생성
        else
        {
            //오늘의 미션 가져오기
            dailyMissionData = GameDataBase.GetInstance().dailyMissionDatabase[Common.mainUserInfo.dailyMissionIndex];

            if (dailyMissionData != null)
            {
                // The prefab loaded through Common.ResourceLoad is instantiated under
                // dailyMissionItemPanel. Its scale and local position are then reset so the row
                // sits at the panel's origin at normal size.
                DailyMissionItem tempDailyMissionItem = ((GameObject)GameObject.Instantiate(Common.ResourceLoad("Prefabs/UI/DailyMissionItem", FileType.prefab), Vector3.zero, Quaternion.identity, dailyMissionItemPanel.transform)).GetComponent<DailyMissionItem>();
                tempDailyMissionItem.gameObject.transform.localScale = new Vector3(1, 1, 1);
                tempDailyMissionItem.gameObject.transform.localPosition = Vector3.zero;

                tempDailyMissionItem.SetItem(dailyMissionData);
                // Stored so that later calls take the update branch and reuse this instance.
                dailyMissionItem = tempDailyMissionItem;
            }            
        }
    }

    //미션 UI 설정
    public void SetMissionUI(bool isListReposition)
    {        
        // currentLevel is the zero-based level shown for a type, isReward turns the claim button
        // on, and isCloseMission marks a type whose last defined level is finished.
        int currentLevel = 0;

        bool isReward = false;
        bool isCloseMission = false;

        //미션UI 데이터가 있을 경우 UI 업데이트
        if (missionListItem.Count > 0)
        {
            for (int i = 0; i < missionListItem.Count; i++)
            {
                currentLevel = 0;
                isReward = false;
                isCloseMission = false;

                // The type comes from the definition each row already holds, so rows keep their
                // creation order.
                MissionType type = missionListItem[i].missionData.type;

                // Stops at the first level whose state is 1 (reached, reward waiting) or 0 or less
                // (not reached). Levels holding 2, written when a reward is claimed, are skipped.
                // Example: states [2, 2, 1, 0] give level 2 with the button on; states [2, 0, 0]
                // give level 1 with it off. If no level matches, currentLevel stays 0.
                for (int j = 0; j < Common.MaxMissionLevelCount; j++)
                {
                    //미션값, 보상 모두 수집했을 때
                    if (Common.mainUserInfo.missionData[(int)type][j] == 1)
                    {
                        currentLevel = j;
                        isReward = true;
                        break;
                    }  
                    //미션값, 보상 미 수집했을 때
                    else if (Common.mainUserInfo.missionData[(int)type][j] <= 0)
                    {
                        currentLevel = j;
                        isReward = false;
                        break;
                    }         
                }

                //마지막 레벨까지 완료했을 때는 이전단계의 미션 데이터를 보여줌
                MissionData missionData = GameDataBase.GetInstance().GetMissionDateLevel(type, currentLevel);

                // A null lookup means currentLevel is past the last defined level, so the previous
                // level's data is shown with the closed marker. Example: states [2, 2, 2, 2, 2, 0]
                // with only levels 0 to 4 defined give currentLevel 5, show level 4's data and set
                // isCloseMission.
                if (missionData == null)
                {
                    isCloseMission = true;
                    missionData = GameDataBase.GetInstance().GetMissionDateLevel(type, currentLevel - 1);

                    if (missionData == null)
                    {
                        // With no data at either level, this row keeps what it showed before.
                        continue;
                    }            
                }

                missionListItem[i].SetItem(missionData, isReward, isCloseMission, currentLevel);
            }
        }
        //미션UI 데이터가 없을 경우 UI 생성
        else
        {
            // Size is only a starting value; each iteration overwrites type from
            // missionDataSortbase.
            MissionType type = MissionType.Size;
            // Builds rows in missionDataSortbase order, using the same level scan and fallback as
            // the update branch. A type with no data at either level gets no row. If every type is
            // skipped, the list stays empty and the next call tries to create rows again.
            for (int i = 0; i < GameDataBase.GetInstance().missionDataSortbase.Count; i++)
            {
                type = GameDataBase.GetInstance().missionDataSortbase[i].type;
                currentLevel = 0;
                isReward = false;
                isCloseMission = false;

                for (int j = 0; j < Common.MaxMissionLevelCount; j++)
                {
                    //미션값, 보상 모두 수집했을 때
                    if (Common.mainUserInfo.missionData[(int)type][j] == 1)
                    {
                        currentLevel = j;
                        isReward = true;
                        break;
                    }  
                    //미션값, 보상 미 수집했을 때
                    else if (Common.mainUserInfo.missionData[(int)type][j] <= 0)
                    {
                        currentLevel = j;
                        isReward = false;
                        break;
                    }         
                }

                //마지막 레벨까지 완료했을 때는 이전단계의 미션 데이터를 보여줌
                MissionData missionData = GameDataBase.GetInstance().GetMissionDateLevel(type, currentLevel);

                if (missionData == null)
                {
                    isCloseMission = true;
                    missionData = GameDataBase.GetInstance().GetMissionDateLevel(type, currentLevel - 1);

                    if (missionData == null)
                    {
                        continue;
                    }            
                }

                // Parenting to grid.transform lets the grid lay the row out. Only the scale is
                // reset here, because positions come from Reposition.
                MissionListItem tempMissionListItem = ((GameObject)GameObject.Instantiate(Common.ResourceLoad("Prefabs/UI/MissionListItem", FileType.prefab), Vector3.zero, Quaternion.identity, grid.transform)).GetComponent<MissionListItem>();
                tempMissionListItem.gameObject.transform.localScale = new Vector3(1, 1, 1);               

                tempMissionListItem.SetItem(missionData, isReward, isCloseMission, currentLevel);
                missionListItem.Add(tempMissionListItem);                
            }
        }

        //그리드 재정렬
        if (isListReposition)
        {
            // Setting repositionNow and calling Reposition lays the rows out at once, and
            // ResetPosition returns the scroll view to its start. The reward click passes false so
            // the player's scroll position is kept.
            grid.repositionNow = true;
            grid.Reposition();
            scrollView.ResetPosition();
        }
    }

    public void OnClose()
    {
        // Stops every row's flying coin or dia effect before hiding, so none stays visible after
        // the panel closes.
        for(int i = 0; i < missionListItem.Count; i++)
        {
            missionListItem[i].OnCLoseCoinEffect();
        }

        dailyMissionItem.OnCLoseCoinEffect();

        // The panel is hidden first, then SetMissionCompleteAlarm is called with every reward
        // claimed here already written to mainUserInfo.
        gameObject.SetActive(false);
        MissionManager.Instance.SetMissionCompleteAlarm();
    }

    //업데이트타임 과거로 돌리기
    public void DebugUpdateDailyMission()
    {
        // Zeroing the stored update time and redrawing at once makes the
        // CheckDailyMissionUpdateTime call inside SetDailyMissionUI run against a time of 0.
        Common.mainUserInfo.updateDailyMissionTime = 0;
        SetDailyMissionUI();
    }
}

//미션 UI 아이템
public class MissionListItem : MonoBehaviour
{
    /// <summary>
    /// One row of the mission grid. It shows one level of one mission type, with a progress gauge,
    /// and pays that level's reward when clicked.
    /// </summary>
    public UISprite missionIcon = null;
    public UISprite rewardIcon = null;
    public UISprite gage = null;
    public UILabel missionTitleLabel = null;
    public UILabel missionDescLabel = null;
    public UILabel rewardLabel = null;
    public UILabel missionLevel = null;
    public UILabel gagePer = null;
    public UIButton rewardButton = null;
    public GameObject closeMission = null; //마지막레벨의 미션을 완료했는지 체크하는 오브젝트

    /// <summary>
    /// The definition this row currently shows. OnClickGetReward pays and marks this level.
    /// </summary>
    public MissionData missionData;
    /// <summary>
    /// The definition of the level below. Its value is the gauge's starting point; it is null for
    /// level 0.
    /// </summary>
    public MissionData beforMissionData;
    /// <summary>
    /// Effect instances that CoinEffect makes lazily under the reward button and reuses for later
    /// claims.
    /// </summary>
    GameObject buttonCoinEffect = null;
    GameObject buttonDiaEffect = null;

    //UI데이터 설정
    public void SetItem(MissionData missionData, bool isRewardOpen, bool isCloseMission, int level)
    {
        this.missionData = missionData;

        // Level 0 has no lower level, so its gauge is measured from zero.
        if (missionData.level == 0)
        {
            beforMissionData = null;
        }
        else
        {
            beforMissionData = GameDataBase.GetInstance().GetMissionDateLevel(missionData.type, missionData.level - 1);
        }
        
        missionIcon.spriteName = missionData.iconName;
        // The unit icon is widened by 1.2 on x. Every other icon is reset to normal scale because
        // rows are redrawn with other levels and types.
        if (missionData.iconName == "UnitIcon")
        {
            missionIcon.gameObject.transform.localScale = new Vector3(1.2f, 1, 1);
        }
        else
        {
            missionIcon.gameObject.transform.localScale = Vector3.one;
        }

        missionTitleLabel.text = StringDatabase.GetString(missionData.title);

        switch (missionData.rewardType)
        {
            case MissionRewardType._Coin:
                rewardIcon.spriteName = "Coin";
                break;
            case MissionRewardType._Dia:
                rewardIcon.spriteName = "Dia";
                break;
            default:
                // Reward types after _Dia are stones. The type's integer value minus 2 picks the
                // stone sprite here and the stoneCounts slot in OnClickGetReward. Example: a
                // reward type whose value is 4 shows Stone_2.
                rewardIcon.spriteName = "Stone_" + ((int)missionData.rewardType - 2);
                break;
        }
        rewardLabel.text = missionData.rewardValue.ToShortString();

        // The claim button is on only when the level scan found a reached, unclaimed level.
        if (isRewardOpen)
        {
            rewardButton.isEnabled = true;
        }
        else
        {
            rewardButton.isEnabled = false;
        }

        if (isCloseMission)
        {
            closeMission.SetActive(true);
            // missionLevel shows one-based numbers: level + 1 normally, or level itself on a
            // closed row, whose data is the previous level's. Example: a closed row at level 5
            // shows the fifth level's numbers and the label 5.
            missionLevel.text = level.ToString();
        }
        else
        {
            closeMission.SetActive(false);
            missionLevel.text = (level + 1).ToString();
        }

        //미션별 진행도 확인
        string subDesc = string.Empty; //미션설명에 들어갈 목표값 텍스트
        ulong currentValue = 0; //현재 수집되어있는 값
        float gageValue = 0; //진행도

        // Reads the running total for this type from InGameManager or mainUserInfo; types not
        // listed leave currentValue at 0. subDesc holds the target, written with thousands
        // separators, as a short number, or as a time for PlayTime.
        switch (missionData.type)
        {
            case MissionType.DrillPower:
                currentValue = (ulong)InGameManager._instance.missionTotalDrillPower;
                subDesc = missionData.value.ToString("#,##0");
                break;
            case MissionType.MinerCount:
                // Counts the unit indices below unitDatabase.Count whose level in mainUserInfo is
                // above zero.
                for (int i = 0; i < GameDataBase.GetInstance().unitDatabase.Count; i++)
                {
                    if (Common.mainUserInfo.GetUnitLevel(i) > 0)
                    {
                        currentValue++;
                    }
                }
                subDesc = missionData.value.ToString("#,##0");
                break;
            case MissionType.MinerSlot:
                for (int i = 0; i < Common.mainUserInfo.unitIndexInSlots.Length; i++)
                {
                    if (Common.mainUserInfo.unitIndexInSlots[i] >= -1)
                    {
                        currentValue++;
                    }
                }
                subDesc = missionData.value.ToString("#,##0");
                break;
            case MissionType.PlayTime:
                currentValue = (ulong)Common.mainUserInfo.totalPlayTime;
                subDesc = GetStringTime(missionData.value);
                break;
            case MissionType.Distance:
                currentValue = (ulong)Common.mainUserInfo.currentFloor;
                subDesc = missionData.value.ToString("#,##0");
                break;
            case MissionType.FindingBox:
                currentValue = (ulong)Common.mainUserInfo.missionFindBox;
                subDesc = missionData.value.ToString("#,##0");
                break;
            case MissionType.StorageSizeOver:
                currentValue = InGameManager._instance.maxStorageCount;
                subDesc = missionData.value.ToShortString();
                break;
            case MissionType.GoldSaving:
                currentValue = Common.mainUserInfo.missionTotalGetCoin;
                subDesc = missionData.value.ToShortString();
                break;
            case MissionType.TotalMiningCount:
                currentValue = Common.mainUserInfo.missionTotalMiningCount;
                subDesc = missionData.value.ToShortString();
                break;
            case MissionType.MiningSales:
                currentValue = Common.mainUserInfo.missionMiningSales;
                subDesc = missionData.value.ToShortString();
                break;
            case MissionType.UnitUpgrade:
                currentValue = Common.mainUserInfo.missionUnitUpgrade;
                subDesc = missionData.value.ToString("#,##0");
                break;
        }

        // Progress runs from the previous level's target to this level's target. Example: a
        // previous target of 100, a target of 300 and 200 collected give (200 - 100) / (300 - 100)
        // = 0.5. At level 0 it is measured from zero, so 150 of 300 is also 0.5.
        if (beforMissionData != null)
        {
            gageValue = ((float)currentValue - (float)beforMissionData.value) / ((float)missionData.value - (float)beforMissionData.value);       
        }
        else
        {
            gageValue = ((float)currentValue) / ((float)missionData.value);
        }

        gage.fillAmount = gageValue;

        float temp = 0f;
        // The percentage text is pinned to 100 when the ratio exceeds 1, when the reward is
        // waiting, or when the mission is closed. It is pinned to 0 when the ratio is negative.
        // Example: 0.4567 shows as 45.67%, and 1.3 shows as 100%.
        if (gageValue * 100 > 100 || isRewardOpen || isCloseMission)
        {
            temp = 100f;
        }
        else if (gageValue * 100 < 0)
        {
            temp = 0f;
        }
        else
        {
            temp = gageValue * 100;
        }

        gagePer.text = temp.ToString("##0.##") + "%";

        // The localized description receives the target text as its {0} argument.
        missionDescLabel.text = string.Format(StringDatabase.GetString(missionData.desc), subDesc);

    }

    /// <summary>
    /// Pays the shown level's reward, marks the level as claimed, starts the currency effect and
    /// redraws the mission list through the controller.
    /// </summary>
    public void OnClickGetReward()
    {
        string rewardValueString = string.Empty;
        switch (missionData.rewardType)
        {
            case MissionRewardType._Coin:
                Common.mainUserInfo.PlusCoin(missionData.rewardValue);
                rewardValueString = string.Format(StringDatabase.GetString("UI_RestorePurchasesGold"), missionData.rewardValue.ToShortString());
                break;
            case MissionRewardType._Dia:
                Common.mainUserInfo.PlusDia(missionData.rewardValue);
                rewardValueString = string.Format(StringDatabase.GetString("UI_RestorePurchasesCash"), missionData.rewardValue.ToShortString());
                break;
            default:
                // Stones are added directly to the stoneCounts slot at rewardType - 2, the same
                // index SetItem uses for the sprite.
                Common.mainUserInfo.stoneCounts[(int)missionData.rewardType - 2] += missionData.rewardValue;
                rewardValueString = StringDatabase.GetString("UI_Stone_" + ((int)missionData.rewardType - 2).ToString(string.Empty)) + " " + missionData.rewardValue.ToShortString();
                break;
        }

        // Writing 2 makes the level scan in SetMissionUI skip this level from now on, so the row
        // moves to the next level on the redraw below.
        Common.mainUserInfo.missionData[(int)missionData.type][missionData.level] = 2; //보상받음으로 체크

        // Runs before the SetMissionUI redraw, so any change it makes to this type's mission state
        // is already in place when the rows are rebuilt.
        MissionManager.Instance.CheckSingleMissionData(missionData.type);

        // The start speed depends on whether the UI root fits width and on the reward type;
        // CoinEffect then adds to it by distance. Stone rewards also reach CoinEffect, which
        // returns without playing anything.
        if (InGameManager._instance.uiRoot.fitWidth)
        {
            if (missionData.rewardType == MissionRewardType._Coin)
            {
                CoinEffect(rewardButton.gameObject, -0.2f, missionData.rewardType);
            }
            else
            {
                CoinEffect(rewardButton.gameObject, -0.8f, missionData.rewardType);
            }
        }
        else
        {
            if (missionData.rewardType == MissionRewardType._Coin)
            {
                CoinEffect(rewardButton.gameObject, -0.6f, missionData.rewardType);
            }
            else
            {
                CoinEffect(rewardButton.gameObject, -1.2f, missionData.rewardType);
            }
        }       

        // Redraws all rows without repositioning, so the grid and scroll view stay where the
        // player left them.
        InGameManager._instance.missionController.SetMissionUI(false);
        MissionManager.Instance.SetMissionCompleteAlarm();
        InGameManager._instance.OnUpdateDiaGold();
        SoundManager.Instance.PlaySFX("std_getMissionReward", 0f, false);
    }

    public string GetStringTime(double timeValue)
    {
        float seconds, minutes, hours, day;
        // Hours are shown modulo 24, with the days in front from one day on, so 90000 seconds is
        // shown as "1d 01h 00m 00s".
        day = (int)(timeValue / (24 * 3600));

        hours = (int)(timeValue / 3600) % 24;
        // Minutes and seconds come from the remainder within the hour. Example: 3725 seconds gives
        // 01h 02m 05s, with no day part.
        minutes = (int)(timeValue % 3600) / 60;
        seconds = (int)((timeValue % 3600) % 60);

        // Placeholder {3} is the day count, so both formats take the same argument order.
        return string.Format(day > 0 ? "{3}d {0:00}h {1:00}m {2:00}s" : "{0:00}h {1:00}m {2:00}s", hours, minutes, seconds, day);
    }

    public void CoinEffect(GameObject parentObj, float startSpeed, MissionRewardType type)
    {
        // Only _Coin and _Dia have effects; any reward type ordered after _Dia returns here.
        if(type > MissionRewardType._Dia)
        {
            return;
        }

        if (type == MissionRewardType._Coin)
        {
            // The first claim creates the effect under the button. Later claims switch the
            // existing effect off first, so the SetActive(true) below activates it afresh even
            // while it is still playing.
            if (buttonCoinEffect == null)
            {
                buttonCoinEffect = GameObject.Instantiate(InGameManager._instance.chestOpenInMenuCoinEffect, Vector3.zero, Quaternion.identity, parentObj.transform);
            }
            else
            {
                buttonCoinEffect.SetActive(false);
            }

            // Every claim moves the effect onto the button and copies the template's rotation and
            // scale.
            buttonCoinEffect.transform.position = parentObj.transform.position;
            buttonCoinEffect.transform.rotation = InGameManager._instance.chestOpenInMenuCoinEffect.transform.rotation;
            buttonCoinEffect.transform.localScale = InGameManager._instance.chestOpenInMenuCoinEffect.transform.localScale;
            buttonCoinEffect.SetActive(true);

            // Speed grows with the distance to the coin label. Each whole 0.01 beyond 1 unit adds
            // 0.01, a distance up to 0.99 subtracts 0.01, and a distance between 0.99 and 1 gives
            // temp 0 and no change. Example: a distance of 1.5 gives temp 50, so a start of -0.2
            // becomes about 0.3, and the lifetime is 1.5 / 1.5 = 1.
            float distance = Vector3.Distance(InGameManager._instance.coinLabel.transform.position, parentObj.transform.position);
            int temp = 0;
            if (distance > 0.99f)
            {
                temp = (int)((distance - 1) * 100);
                for (int i = 0; i < temp; i++)
                {
                    startSpeed += 0.01f;
                }
            }
            else
            {
                startSpeed -= 0.01f;
            }

            buttonCoinEffect.GetComponent<ParticleSystem>().startLifetime = distance / 1.5f;
            buttonCoinEffect.GetComponent<ParticleSystem>().startSpeed = startSpeed;
        }
        else if (type == MissionRewardType._Dia)
        {
            if (buttonDiaEffect == null)
            {
                buttonDiaEffect = GameObject.Instantiate(InGameManager._instance.chestOpenInMenuDiaEffect, Vector3.zero, Quaternion.identity, parentObj.transform);
            }
            else
            {
                buttonDiaEffect.SetActive(false);
            }

            buttonDiaEffect.transform.position = parentObj.transform.position;
            buttonDiaEffect.transform.rotation = InGameManager._instance.chestOpenInMenuDiaEffect.transform.rotation;
            buttonDiaEffect.transform.localScale = InGameManager._instance.chestOpenInMenuDiaEffect.transform.localScale;
            buttonDiaEffect.SetActive(true);

            // Same scheme as the coin branch, measured to the dia label instead of the coin label.
            float distance = Vector3.Distance(InGameManager._instance.diaLabel.transform.position, parentObj.transform.position);
            int temp = 0;
            if (distance > 0.99f)
            {
                temp = (int)((distance - 1) * 100);
                for (int i = 0; i < temp; i++)
                {
                    startSpeed += 0.01f;
                }
            }
            else
            {
                startSpeed -= 0.01f;
            }

            buttonDiaEffect.GetComponent<ParticleSystem>().startLifetime = distance / 1.5f;
            buttonDiaEffect.GetComponent<ParticleSystem>().startSpeed = startSpeed;
        }       
    }

    /// <summary>
    /// Hides only effects that exist and are active; MissionController.OnClose calls this for every
    /// row.
    /// </summary>
    public void OnCLoseCoinEffect()
    {
        if(buttonCoinEffect != null)
        {
            if (buttonCoinEffect.activeInHierarchy)
            {
                buttonCoinEffect.SetActive(false);
            }
        }

        if(buttonDiaEffect != null)
        {
            if (buttonDiaEffect.activeInHierarchy)
            {
                buttonDiaEffect.SetActive(false);
            }
        }
    }
}

/// <summary>
/// The single daily mission row. Unlike MissionListItem, its progress and claim state come from the
/// dailyMission fields of mainUserInfo, not from per-level state arrays.
/// </summary>
public class DailyMissionItem : MonoBehaviour
{
    public UISprite missionIcon = null;
    public UISprite rewardIcon = null;
    public UISprite gage = null;
    public UILabel missionTitleLabel = null;
    public UILabel missionDescLabel = null;
    public UILabel rewardLabel = null;
    public UILabel gagePer = null;
    public UIButton rewardButton = null;
    public GameObject closeMission = null;

    /// <summary>
    /// Set by SetItem; OnClickGetReward reads its reward type and value.
    /// </summary>
    DailyMissionData missionData;
    GameObject buttonCoinEffect = null;
    GameObject buttonDiaEffect = null;

    public void SetItem(DailyMissionData missionData)
    {
        this.missionData = missionData;

        missionIcon.spriteName = missionData.iconName;
        if (missionData.iconName == "UnitIcon")
        {
            missionIcon.gameObject.transform.localScale = new Vector3(1.2f, 1, 1);
        }
        else
        {
            missionIcon.gameObject.transform.localScale = Vector3.one;
        }

        // Title and description keys are built by appending the mission's index.
        missionTitleLabel.text = StringDatabase.GetString("Daily_Title" + missionData.index);

        switch (missionData.rewardType)
        {
            case MissionRewardType._Coin:
                rewardIcon.spriteName = "Coin";
                break;
            case MissionRewardType._Dia:
                rewardIcon.spriteName = "Dia";
                break;
            default:
                rewardIcon.spriteName = "Stone_" + ((int)missionData.rewardType - 2);
                break;
        }
        rewardLabel.text = missionData.rewardValue.ToShortString();

        //미션 달성했는지 체크
        if(Common.mainUserInfo.dailyMissionState == 0)
        {
            rewardButton.isEnabled = false;
            closeMission.SetActive(false);
        }
        else if(Common.mainUserInfo.dailyMissionState == 1)
        {
            rewardButton.isEnabled = true;
            closeMission.SetActive(false);
        }
        else
        {
            rewardButton.isEnabled = false;
            closeMission.SetActive(true);
        }

        //미션별 진행도 확인
        string subDesc = string.Empty; //미션설명에 들어갈 목표값 텍스트
        ulong currentValue = 0;
        float gageValue = 0; //진행도
        float temp = 0;

        // DrillPower, PlayTime and Distance measure from a baseline
        // (dailyMissionSuccessDefaultValue, or the DefaultTime field for PlayTime) toward the
        // success value. Example: a baseline floor of 10, a target of 30 and a current floor of 20
        // give (20 - 10) / (30 - 10) = 0.5, shown as 50%.
        switch (missionData.type)
        {
            case DailyMissionType.DrillPower:
                subDesc = Common.mainUserInfo.dailyMissionSuccessValue.ToString("#,##0");
                gageValue = (InGameManager._instance.missionTotalDrillPower - (float)Common.mainUserInfo.dailyMissionSuccessDefaultValue) 
                    / ((float)Common.mainUserInfo.dailyMissionSuccessValue - (float)Common.mainUserInfo.dailyMissionSuccessDefaultValue);
                gage.fillAmount = gageValue;

                temp = 0f;
                // Unlike the mission list, this text reaches 100 only through the ratio, not
                // through the claim state.
                if (gageValue * 100 > 100)
                {
                    temp = 100f;
                }
                else if (gageValue * 100 < 0)
                {
                    temp = 0f;
                }
                else
                {
                    temp = gageValue * 100;
                }
                gagePer.text = temp.ToString("##0.##") + "%";
                break;            
            case DailyMissionType.PlayTime:
                // The PlayTime target and baseline use the separate time fields, and the target is
                // written by GetStringTime.
                subDesc = GetStringTime(Common.mainUserInfo.dailyMissionSuccessValueTime);
                gageValue = ((float)Common.mainUserInfo.totalPlayTime - (float)Common.mainUserInfo.dailyMissionSuccessValueDefaultTime)
                    / ((float)Common.mainUserInfo.dailyMissionSuccessValueTime - (float)Common.mainUserInfo.dailyMissionSuccessValueDefaultTime);
                gage.fillAmount = gageValue;

                temp = 0f;
                if (gageValue * 100 > 100)
                {
                    temp = 100f;
                }
                else if (gageValue * 100 < 0)
                {
                    temp = 0f;
                }
                else
                {
                    temp = gageValue * 100;
                }
                gagePer.text = temp.ToString("##0.##") + "%";
                break;       
            case DailyMissionType.Distance:
                subDesc = Common.mainUserInfo.dailyMissionSuccessValue.ToString("#,##0");
                gageValue = ((float)Common.mainUserInfo.currentFloor - (float)Common.mainUserInfo.dailyMissionSuccessDefaultValue) 
                    / ((float)Common.mainUserInfo.dailyMissionSuccessValue - (float)Common.mainUserInfo.dailyMissionSuccessDefaultValue);
                gage.fillAmount = gageValue;

                temp = 0f;
                if (gageValue * 100 > 100)
                {
                    temp = 100f;
                }
                else if (gageValue * 100 < 0)
                {
                    temp = 0f;
                }
                else
                {
                    temp = gageValue * 100;
                }
                gagePer.text = temp.ToString("##0.##") + "%";
                break;            
            case DailyMissionType.FindingBox:
                // FindingBox, MiningCount, Sales and UnitUpgrade treat
                // dailyMissionSuccessDefaultValue as the goal and dailyMissionSuccessValue as what
                // is left, so progress is the share already used up. Example: a goal of 10 with 4
                // left gives (10 - 4) / 10 = 0.6, shown as 60%. The goal is also the value subDesc
                // shows.
                subDesc = Common.mainUserInfo.dailyMissionSuccessDefaultValue.ToString("#,##0");
                gageValue = ((float)(Common.mainUserInfo.dailyMissionSuccessDefaultValue - Common.mainUserInfo.dailyMissionSuccessValue)) 
                    / (float)Common.mainUserInfo.dailyMissionSuccessDefaultValue;
                gage.fillAmount = gageValue;

                temp = 0f;
                if (gageValue * 100 > 100)
                {
                    temp = 100f;
                }
                else if (gageValue * 100 < 0)
                {
                    temp = 0f;
                }
                else
                {
                    temp = gageValue * 100;
                }
                gagePer.text = temp.ToString("##0.##") + "%";

                break;
            case DailyMissionType.MiningCount:
                subDesc = Common.mainUserInfo.dailyMissionSuccessDefaultValue.ToShortString();
                gageValue = ((float)(Common.mainUserInfo.dailyMissionSuccessDefaultValue - Common.mainUserInfo.dailyMissionSuccessValue)) 
                    / (float)Common.mainUserInfo.dailyMissionSuccessDefaultValue;
                gage.fillAmount = gageValue;

                temp = 0f;
                if (gageValue * 100 > 100)
                {
                    temp = 100f;
                }
                else if (gageValue * 100 < 0)
                {
                    temp = 0f;
                }
                else
                {
                    temp = gageValue * 100;
                }
                gagePer.text = temp.ToString("##0.##") + "%";
                break;
            case DailyMissionType.Sales:
                subDesc = Common.mainUserInfo.dailyMissionSuccessDefaultValue.ToShortString();
                gageValue = ((float)(Common.mainUserInfo.dailyMissionSuccessDefaultValue - Common.mainUserInfo.dailyMissionSuccessValue)) 
                    / (float)Common.mainUserInfo.dailyMissionSuccessDefaultValue;
                gage.fillAmount = gageValue;

                temp = 0f;
                if (gageValue * 100 > 100)
                {
                    temp = 100f;
                }
                else if (gageValue * 100 < 0)
                {
                    temp = 0f;
                }
                else
                {
                    temp = gageValue * 100;
                }
                gagePer.text = temp.ToString("##0.##") + "%";
                break;
            case DailyMissionType.UnitUpgrade:
                subDesc = Common.mainUserInfo.dailyMissionSuccessDefaultValue.ToString("#,##0");
                gageValue = ((float)(Common.mainUserInfo.dailyMissionSuccessDefaultValue - Common.mainUserInfo.dailyMissionSuccessValue)) 
                    / (float)Common.mainUserInfo.dailyMissionSuccessDefaultValue;
                gage.fillAmount = gageValue;

                temp = 0f;
                if (gageValue * 100 > 100)
                {
                    temp = 100f;
                }
                else if (gageValue * 100 < 0)
                {
                    temp = 0f;
                }
                else
                {
                    temp = gageValue * 100;
                }
                gagePer.text = temp.ToString("##0.##") + "%";
                break;
        }

        missionDescLabel.text = string.Format(StringDatabase.GetString("Daily_Desc" + missionData.index), subDesc);
    }

    /// <summary>
    /// Pays the daily reward, marks the daily mission as claimed, redraws the daily row, and then
    /// starts the effect and the sound.
    /// </summary>
    public void OnClickGetReward()
    {
        string rewardValueString = string.Empty;

        switch (missionData.rewardType)
        {
            case MissionRewardType._Coin:
                // The extra string passed with the coin and dia amounts is absent from
                // MissionListItem's calls to PlusCoin and PlusDia.
                Common.mainUserInfo.PlusCoin(missionData.rewardValue, "MissionRewardGold");
                rewardValueString = string.Format(StringDatabase.GetString("UI_RestorePurchasesGold"), missionData.rewardValue.ToShortString());
                break;
            case MissionRewardType._Dia:
                Common.mainUserInfo.PlusDia(missionData.rewardValue, "MissionRewardDia");
                rewardValueString = string.Format(StringDatabase.GetString("UI_RestorePurchasesCash"), missionData.rewardValue.ToShortString());
                break;
            default:
                Common.mainUserInfo.stoneCounts[(int)missionData.rewardType - 2] += missionData.rewardValue;
                rewardValueString = StringDatabase.GetString("UI_Stone_" + ((int)missionData.rewardType - 2).ToString(string.Empty)) + " " + missionData.rewardValue.ToShortString();
                break;
        }

        // State 2 makes SetItem show the closed marker with the button off, and makes OnEnable
        // stop rechecking daily data.
        Common.mainUserInfo.dailyMissionState = 2; //보상받음으로 체크

        // Only the daily row is redrawn; the mission list is left as it is.
        InGameManager._instance.missionController.SetDailyMissionUI();
        MissionManager.Instance.SetMissionCompleteAlarm();
        InGameManager._instance.OnUpdateDiaGold();

        // These start speeds are larger in magnitude than MissionListItem's, and this class's
        // CoinEffect divides the distance by 2 for the lifetime.
        if (InGameManager._instance.uiRoot.fitWidth)
        {
            if (missionData.rewardType == MissionRewardType._Coin)
            {
                CoinEffect(rewardButton.gameObject, -0.4f, missionData.rewardType);
            }
            else
            {
                CoinEffect(rewardButton.gameObject, -1f, missionData.rewardType);
            }
        }
        else
        {
            if (missionData.rewardType == MissionRewardType._Coin)
            {
                CoinEffect(rewardButton.gameObject, -0.8f, missionData.rewardType);
            }
            else
            {
                CoinEffect(rewardButton.gameObject, -1.6f, missionData.rewardType);
            }
        }
        SoundManager.Instance.PlaySFX("std_getMissionReward", 0f, false);
    }

    /// <summary>
    /// Same formatting as MissionListItem.GetStringTime. Example: 90061 seconds gives day 1, hours
    /// 25 % 24 = 1, minutes 61 / 60 = 1 and seconds 1, written as 1d 01h 01m 01s.
    /// </summary>
    public string GetStringTime(double timeValue)
    {
        float seconds, minutes, hours, day;
        day = (int)(timeValue / (24 * 3600));

        hours = (int)(timeValue / 3600) % 24;
        minutes = (int)(timeValue % 3600) / 60;
        seconds = (int)((timeValue % 3600) % 60);

        return string.Format(day > 0 ? "{3}d {0:00}h {1:00}m {2:00}s" : "{0:00}h {1:00}m {2:00}s", hours, minutes, seconds, day);
    }

    public void CoinEffect(GameObject parentObj, float startSpeed, MissionRewardType type)
    {
        // Stone rewards and any other type ordered after _Dia get no effect.
        if (type > MissionRewardType._Dia)
        {
            return;
        }

        if (type == MissionRewardType._Coin)
        {
            // While an earlier effect is still active, a new claim returns without restarting it.
            // MissionListItem restarts the effect instead.
            if (buttonCoinEffect != null)
            {
                if (buttonCoinEffect.activeInHierarchy)
                {
                    return;
                }
            }

            if (buttonCoinEffect == null)
            {
                buttonCoinEffect = GameObject.Instantiate(InGameManager._instance.chestOpenInMenuCoinEffect, Vector3.zero, Quaternion.identity, parentObj.transform);
            }

            buttonCoinEffect.transform.position = parentObj.transform.position;
            buttonCoinEffect.transform.rotation = InGameManager._instance.chestOpenInMenuCoinEffect.transform.rotation;
            buttonCoinEffect.transform.localScale = InGameManager._instance.chestOpenInMenuCoinEffect.transform.localScale;
            buttonCoinEffect.SetActive(true);

            // The distance to the coin label adjusts speed as in MissionListItem. Example: a
            // distance of 2 gives temp 100, so a start of -0.4 becomes about 0.6, and the lifetime
            // is 2 / 2 = 1.
            float distance = Vector3.Distance(InGameManager._instance.coinLabel.transform.position, parentObj.transform.position);
            int temp = 0;
            if (distance > 0.99f)
            {
                temp = (int)((distance - 1) * 100);
                for (int i = 0; i < temp; i++)
                {
                    startSpeed += 0.01f;
                }
            }
            else
            {
                startSpeed -= 0.01f;
            }

            buttonCoinEffect.GetComponent<ParticleSystem>().startLifetime = distance / 2f;
            buttonCoinEffect.GetComponent<ParticleSystem>().startSpeed = startSpeed;
        }
        else if (type == MissionRewardType._Dia)
        {
            if (buttonDiaEffect != null)
            {
                if (buttonDiaEffect.activeInHierarchy)
                {
                    return;
                }
            }

            if (buttonDiaEffect == null)
            {
                buttonDiaEffect = GameObject.Instantiate(InGameManager._instance.chestOpenInMenuDiaEffect, Vector3.zero, Quaternion.identity, parentObj.transform);
            }

            buttonDiaEffect.transform.position = parentObj.transform.position;
            buttonDiaEffect.transform.rotation = InGameManager._instance.chestOpenInMenuDiaEffect.transform.rotation;
            buttonDiaEffect.transform.localScale = InGameManager._instance.chestOpenInMenuDiaEffect.transform.localScale;
            buttonDiaEffect.SetActive(true);

            // Same scheme as the coin branch, measured to the dia label instead of the coin label.
            float distance = Vector3.Distance(InGameManager._instance.diaLabel.transform.position, parentObj.transform.position);
            int temp = 0;
            if (distance > 0.99f)
            {
                temp = (int)((distance - 1) * 100);
                for (int i = 0; i < temp; i++)
                {
                    startSpeed += 0.01f;
                }
            }
            else
            {
                startSpeed -= 0.01f;
            }

            buttonDiaEffect.GetComponent<ParticleSystem>().startLifetime = distance / 2f;
            buttonDiaEffect.GetComponent<ParticleSystem>().startSpeed = startSpeed;
        }
    }

    /// <summary>
    /// Hides only effects that exist and are active, so calling it with none created does nothing.
    /// </summary>
    public void OnCLoseCoinEffect()
    {
        if (buttonCoinEffect != null)
        {
            if (buttonCoinEffect.activeInHierarchy)
            {
                buttonCoinEffect.SetActive(false);
            }
        }

        if (buttonDiaEffect != null)
        {
            if (buttonDiaEffect.activeInHierarchy)
            {
                buttonDiaEffect.SetActive(false);
            }
        }
    }
}

/// <summary>
/// Definition of one daily mission as stored in dailyMissionDatabase: its type, the index used for
/// its text keys, its icon and its reward. type and rewardType start as Size until they are filled
/// in.
/// </summary>
public class DailyMissionData
{
    public DailyMissionType type = DailyMissionType.Size;
    public int index;
    public string iconName = string.Empty;
    public MissionRewardType rewardType = MissionRewardType.Size;
    public ulong value;
    public ulong rewardValue;
}
