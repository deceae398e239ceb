/*
 * Runs timed game events, floor events, and the chests and stone mounts that appear on floors.
 * Update does nothing until ResetEvents has restored the saved event state. After that, each frame
 * it may draw a new timed event from GameDataBase, counts down the running timed event and floor
 * event against remaining times stored in Common.mainUserInfo, pays the floor reward when that
 * timer runs out, and periodically rolls automatic chest openings. CheckFloorEvent starts floor
 * events, and the Get…AddPerb methods expose the active modifiers to other systems. Banner touches
 * lead to menus, diamond spending or rewarded ads whose callbacks shorten or end an event.
 */
using Assets.Scripts.Util;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EventManager : MonoBehaviour {

    /// <summary>
    /// Taken from the same GameObject in Awake, so this component must sit next to an
    /// InGameManager; used for menu navigation and the delayed gold/diamond display refresh.
    /// </summary>
    InGameManager ingameManager;

    // Event
    public EventData currentEventData = null;
    public FloorEventData currentFloorEventData = null;

    /// <summary>
    /// Time.time of the last chest or stone mount creation; the Create methods refuse a new one
    /// within 0.3 seconds of the previous one.
    /// </summary>
    float lastCreateChest = 0;
    float lastCreateStoneMount = 0;

    /// <summary>
    /// Probabilities in the 0–1 range compared against Random.Range(0, 1). The two ...CountPerb
    /// fields scale the current floor number into a cap on how many chests or mounts may be cached
    /// at once.
    /// </summary>
    public float apearBoxPerb = 0.1f;
    public float apearDiaPerb = 0.3f;
    public float delayApearTime = 0.2f;
    public float maxBoxCountPerb = 0.1f;
    public float apearStoneMountPerb = 0.1f;
    public float maxStoneMountCountPerb = 0.1f;

    /// <summary>
    /// Countdown in seconds until Update may try to draw a new timed event. A negative value allows
    /// a draw; Update subtracts deltaTime from it every frame.
    /// </summary>
    public float eventRunRemainTime;
    float floorEventRunRemainTime;

    // UI
    public GameObject uiEventGroup;
    public GameObject uiFloorEventGroup;
    public GameObject uiEventGroupBanner;
    public GameObject uiFloorEventGroupBanner;
    public GameObject uiFloorGroup;

    public UISprite eventTimeGage;
    public UISprite eventFloorTopTimeGage;
    public UILabel eventTimeRemainTimeLabel;
    public UILabel eventFloorTopTimeRemainTimeLabel;
    public GameObject eventFloorBottomTimeGage;
    public UILabel floorEventRemainTimeLabel;
    public UILabel floorEventUseDiaDisTimeLabel;
    public UILabel floorEventUseDiaLabel;
    public UILabel floorEventUseDiaADTimeLabel;

    public GameObject newEventAlert;
    public GameObject floorEventAlert;

    public GameObject eventBG;

    int openChestFloor = -1;

    /// <summary>
    /// Per-floor caches keyed by floor index. Entries expire 30 seconds after createTime, and stone
    /// mounts also expire once their damage reaches zero (see the Get methods).
    /// </summary>
    Dictionary<int, ChestData> currentChestDatas = new Dictionary<int, ChestData>();
    Dictionary<int, StoneMountData> currentStoneMountDatas = new Dictionary<int, StoneMountData>();

    /// <summary>
    /// Reward paid when the floor event ends, computed once in SetFloorEventUI from the event's
    /// base count, growth rate and the current floor.
    /// </summary>
    ulong floorRewardCount = 0;

    public GameObject effectRoot;
    public GameObject rewardCoinEffect;
    public GameObject rewardDiaEffect;
    public GameObject rewardStoneEffect;

    public GameObject eventTutorialAlarm_1;
    public GameObject eventTutorialAlarm_2;

    /// <summary>
    /// Set by ResetEvents; Update returns immediately until then, so nothing runs before the saved
    /// event state has been restored.
    /// </summary>
    bool isResetEventManager = false;

    /// <summary>
    /// Countdown for the automatic chest roll, measured in unscaled time. Starting at
    /// float.MinValue means the first frame with shop time left rolls at once, unless
    /// SetOpneAutoChestBoxRemainTime has set a full interval first.
    /// </summary>
    float autoOpenChectBoxRemainTime = float.MinValue;

    /// <summary>
    /// Hides every event panel and tutorial alarm at startup; ResetEvents, or a newly drawn event,
    /// turns them on again.
    /// </summary>
    void Awake()
    {
        ingameManager = this.gameObject.GetComponent<InGameManager>();

        uiEventGroup.SetActive(false);
        uiFloorEventGroup.SetActive(false);
        uiFloorGroup.SetActive(false);

        eventTutorialAlarm_1.SetActive(false);
        eventTutorialAlarm_2.SetActive(false);
    }

    #region Treasure Event
    /// <summary>
    /// Creates and caches a chest for floorIndex, or returns null. When isFirst is false, three
    /// gates apply. The floor must be at least two floors above the current one and not below 10.
    /// At least 0.3 seconds must have passed since the last chest. The cache must not exceed
    /// currentFloor * maxBoxCountPerb. Only then does the apearBoxPerb roll run. Passing isFirst
    /// skips all of these gates.
    /// </summary>
    ChestData CreateChestData(int floorIndex, bool isFirst)
    {
        if (isFirst == false)
        {
            if (floorIndex > Common.mainUserInfo.currentFloor - 2 || floorIndex < 10 || lastCreateChest + 0.3f > Time.time)
            {
                return null;
            }

            // Example: at floor 200 with maxBoxCountPerb 0.1 the limit is 20. Creation is refused
            // only once more than 20 chests are cached, so a 21st can still be added.
            if (Common.mainUserInfo.currentFloor * maxBoxCountPerb < currentChestDatas.Count)
            {
                return null;
            }

            if (Random.Range(0.0f, 1.0f) > apearBoxPerb)
            {
                return null;
            }
        }

        // The chest reward is picked here. With probability apearDiaPerb it is one diamond;
        // otherwise it is gold equal to currentFloor^1.75.
        openChestFloor = int.MaxValue;
        ChestData newData = new ChestData();
        newData.createTime = Time.time;

        if (Random.Range(0.0f, 1.0f) < apearDiaPerb)
        {
            newData.rewardType = (int)MissionRewardType._Dia;
            newData.rewardValue = 1;
        }
        else
        {
            newData.rewardType = (int)MissionRewardType._Gold;
            // Gold reward traced: at floor 100, 100^1.75 is about 3162. At floor 50 it is about
            // 940, which is raised to the 1000 minimum below.
            ulong gold = (ulong)Mathf.Pow(Common.mainUserInfo.currentFloor, 1.75f);
            if (gold < 1000)
            {
                gold = 1000;
            }

            newData.rewardValue = gold;
        }

        // Dictionary.Add throws if floorIndex already has an entry. GetChestData only calls this
        // after finding no entry or removing an expired one.
        currentChestDatas.Add(floorIndex, newData);

        lastCreateChest = Time.time;

        return newData;
    }

    /// <summary>
    /// Same gates as CreateChestData, using the stone mount timer, cap and probability. A new mount
    /// starts with currentDamage 100, and GetStoneMountData discards it once that value reaches
    /// zero.
    /// </summary>
    StoneMountData CreateStoneMountData(int floorIndex, bool isFirst)
    {
        if (isFirst == false)
        {
            if (floorIndex > Common.mainUserInfo.currentFloor - 2 || floorIndex < 10 || lastCreateStoneMount + 0.3f > Time.time)
            {
                return null;
            }

            if (Common.mainUserInfo.currentFloor * maxStoneMountCountPerb < currentStoneMountDatas.Count)
            {
                return null;
            }

            if (Random.Range(0.0f, 1.0f) > apearStoneMountPerb)
            {
                return null;
            }
        }

        StoneMountData newData = new StoneMountData();
        newData.createTime = Time.time;
        newData.currentDamage = 100;

        currentStoneMountDatas.Add(floorIndex, newData);

        lastCreateStoneMount = Time.time;

        return newData;
    }

    /// <summary>
    /// Two independent rolls. First, the whole check passes with probability autoOpenChestBoxPer.
    /// Then the reward is one diamond with probability autoOpenChestBoxDiaPer, or else gold of
    /// currentFloor^1.75. Unlike CreateChestData, no 1000 minimum is applied to the gold here.
    /// </summary>
    private void CheckOpneAutoChestBoxData()
    {
        if (Random.Range(0.0f, 1.0f) > GameDataBase.GetInstance().autoOpenChestBoxPer)
        {
            return;
        }

        if (Random.Range(0.0f, 1.0f) < GameDataBase.GetInstance().autoOpenChestBoxDiaPer)
        {
            InGameManager._instance.AutoOpenChestBox(MissionRewardType._Dia, 1);
        }
        else
        {
            InGameManager._instance.AutoOpenChestBox(MissionRewardType._Gold, (ulong)Mathf.Pow(Common.mainUserInfo.currentFloor, 1.75f));
        }
    }

    /// <summary>
    /// Restarts the auto-open countdown at the full configured interval, but only while the shop's
    /// open-chest time is positive; otherwise the countdown keeps its current value.
    /// </summary>
    public void SetOpneAutoChestBoxRemainTime()
    {
        if (Common.mainUserInfo.shopOpenChestRemainTime > 0)
        {
            autoOpenChectBoxRemainTime = GameDataBase.GetInstance().autoOpenChestBoxRemainTime;
        }
    }

    /// <summary>
    /// Returns the cached chest for floorIndex while it is younger than 30 seconds. An older entry
    /// is dropped, and the call falls through to CreateChestData, which may return a fresh chest or
    /// null.
    /// </summary>
    public ChestData GetChestData(int floorIndex, bool isFirst)
    {
        if (currentChestDatas.ContainsKey(floorIndex))
        {
            if (currentChestDatas[floorIndex].createTime + 30 < Time.time)
            {
                currentChestDatas.Remove(floorIndex);
            }
            else
            {
                return currentChestDatas[floorIndex];
            }
        }

        return CreateChestData(floorIndex, isFirst);
    }

    /// <summary>
    /// Like GetChestData, but a mount is also dropped once its damage is zero or less. When isFirst
    /// is false, no new mount is created on a floor whose neighbour directly above or below already
    /// holds a mount or a chest.
    /// </summary>
    public StoneMountData GetStoneMountData(int floorIndex, bool isFirst)
    {
        if (currentStoneMountDatas.ContainsKey(floorIndex))
        {
            if (currentStoneMountDatas[floorIndex].createTime + 30 < Time.time || currentStoneMountDatas[floorIndex].currentDamage <= 0)
            {
                currentStoneMountDatas.Remove(floorIndex);
            }
            else
            {
                return currentStoneMountDatas[floorIndex];
            }
        }
        
        if(isFirst == false)
        {
            if( currentStoneMountDatas.ContainsKey(floorIndex - 1) ||
                currentStoneMountDatas.ContainsKey(floorIndex + 1) ||
                currentChestDatas.ContainsKey(floorIndex - 1) ||
                currentChestDatas.ContainsKey(floorIndex + 1))
            {
                return null;
            }
        }

        return CreateStoneMountData(floorIndex, isFirst);
    }
    
    /// <summary>
    /// The floor must have a cached chest: the dictionary indexer throws KeyNotFoundException
    /// otherwise. The reward is credited immediately, but the gold/diamond display is refreshed 1.5
    /// seconds later through Invoke.
    /// </summary>
    public void OpenChest(int floorIndex)
    {
        ChestData chestData = currentChestDatas[floorIndex];

        if (chestData.rewardType == (int)MissionRewardType._Dia)
        {
            Common.mainUserInfo.PlusDia(chestData.rewardValue, "OpenBox_Dia");
        }
        else
        {
            Common.mainUserInfo.PlusCoin(chestData.rewardValue, "OpenBox_Coin");
        }

        SoundManager.Instance.PlaySFX("std_treasurebox_open");

        // Invoke finds the method by its string name, so renaming DelayCoinUpdate would silently
        // stop the refresh.
        Invoke("DelayCoinUpdate", 1.5f);

        currentChestDatas.Remove(floorIndex);

        // Mission care
        Common.mainUserInfo.missionFindBox += 1;
        MissionManager.Instance.CheckSingleMissionData(MissionType.FindingBox);

        // Counts the opened chest toward the daily mission only when the mission is still open
        // (state <= 0), has progress left, and is of the FindingBox type. Once the remaining count
        // reaches zero, CheckDailyData is asked to complete it.
        if (Common.mainUserInfo.dailyMissionState <= 0 && Common.mainUserInfo.dailyMissionSuccessValue > 0
                                                       && MissionManager.Instance.dailyMissionData != null 
                                                       && MissionManager.Instance.dailyMissionData.type == DailyMissionType.FindingBox)
        {
                Common.mainUserInfo.dailyMissionSuccessValue -= 1;

                if(Common.mainUserInfo.dailyMissionSuccessValue <= 0)
                {
                        MissionManager.Instance.CheckDailyData(DailyMissionType.FindingBox);
                }
        }
    }

    void DelayCoinUpdate()
    {
        ingameManager.OnUpdateDiaGold();
    }
    #endregion

    /// <summary>
    /// Restores events saved in Common.mainUserInfo. A stored event index of -1 means none. An
    /// index past the end of eventDatabase is cleared to -1 rather than used. Without a saved floor
    /// event, the last floor is given the Normal ground model. Finally this enables Update and
    /// hides any leftover reward effects.
    /// </summary>
    public void ResetEvents()
    {
        if (Common.mainUserInfo.eventType != -1)
        {
            if (Common.mainUserInfo.eventType >= GameDataBase.GetInstance().eventDatabase.Count)
            {
                Common.mainUserInfo.eventType = -1;
            }
            else
            {
                currentEventData = GameDataBase.GetInstance().eventDatabase[Common.mainUserInfo.eventType];
                SetEventUI();
            }
        }

        if (Common.mainUserInfo.floorEventType != -1)
        {
            currentFloorEventData = GameDataBase.GetInstance().floorEventDatabase[Common.mainUserInfo.floorEventType];
            SetFloorEventUI();
        }
        else
        {
            InGameManager._instance.lastFloorObject.GetComponent<LastFloorController>().SetLastGroundModel(FloorEventType.Normal);
        }

        isResetEventManager = true;

        rewardCoinEffect.SetActive(false);
        rewardDiaEffect.SetActive(false);
        rewardStoneEffect.SetActive(false);

        // Gives the automatic chest roll a full interval before its first check, instead of the
        // immediate roll that float.MinValue would cause.
        SetOpneAutoChestBoxRemainTime();
    }

    /// <summary>
    /// Fills the timed-event banner. For the two stone-price event pairs, the description gets {0}
    /// as the stone or grade name and {1} as a coloured percentage. Example: value -0.3 produces
    /// "[FF0000]30%[-]". The NGUI colour tag is green when value is positive and red otherwise, and
    /// "[-]" ends the colour.
    /// </summary>
    void SetEventUI()
    {
        uiEventGroup.transform.Find("EventBanner/TitleLabel").GetComponent<UILabel>().text = StringDatabase.GetString("UI_" + currentEventData.titleKey);

        // data_0이 석재일 때임
        switch (currentEventData.eventType)
        {
            case GameEventType.StoneCost_UP:
            case GameEventType.StoneCost_DOWN:
                // exp> 녹색 동광석 비용 30% 상승
                UILabel eventDecStonePriceLabel = uiEventGroup.transform.Find("EventBanner/ContextLabel").GetComponent<UILabel>();

                string stringDecStonePrice = StringDatabase.GetString("UI_" + currentEventData.descKey);
                string stoneName = StringDatabase.GetString("UI_Stone_" + currentEventData.data_0);
                string stringDecStonePriceColor = currentEventData.value > 0 ? "[00FF00]" : "[FF0000]";
                float decPrice = Mathf.Abs(currentEventData.value);

                eventDecStonePriceLabel.text = string.Format(stringDecStonePrice, stoneName, stringDecStonePriceColor + decPrice.ToString("#.##%") + "[-]");
                break;
            case GameEventType.StoneGroupCost_UP:
            case GameEventType.StoneGroupCost_DOWN:
                // exp> 녹색 동광석 비용 30% 상승
                UILabel eventDecStonePriceGroupLabel = uiEventGroup.transform.Find("EventBanner/ContextLabel").GetComponent<UILabel>();

                string stringDecStonePriceGroup = StringDatabase.GetString("UI_" + currentEventData.descKey);
                string stoneGroupName = StringDatabase.GetString("UI_StoneGrade_" + currentEventData.data_0);
                string stringDecStonePriceGroupColor = currentEventData.value > 0 ? "[00FF00]" : "[FF0000]";
                float decPriceGroup = Mathf.Abs(currentEventData.value);

                eventDecStonePriceGroupLabel.text = string.Format(stringDecStonePriceGroup, stoneGroupName, stringDecStonePriceGroupColor + decPriceGroup.ToString("#.##%") + "[-]");
                break;
            default:
                // Other event types get the magnitude as a plain number. For example, value 0.25
                // becomes "25" for the localized format string.
                uiEventGroup.transform.Find("EventBanner/ContextLabel").GetComponent<UILabel>().text = string.Format(StringDatabase.GetString("UI_" + currentEventData.descKey), (Mathf.Abs(currentEventData.value) * 100f).ToString("#.##"));
                break;
        }

        eventTimeGage.fillAmount = 1f;
        // The label shows the event's full duration plus one second, the same +1 that Update adds
        // on every later frame.
        eventTimeRemainTimeLabel.text = FMUtil.GetStringTime(currentEventData.time + 1f, false);

        // Moves the floor event banner down to y -115 while a timed event banner is showing;
        // Update moves it back up by 115 when the timed event ends.
        uiFloorEventGroup.transform.localPosition = new Vector3(81.6992f, -115f, 0);

        uiEventGroup.SetActive(true);
        SoundManager.Instance.PlaySFX("std_news_alarm");
        newEventAlert.SetActive(true);
        // Places the banner at its tween's from position. OnShowEventBanner treats that position
        // as closed, so the next touch opens it.
        uiEventGroupBanner.transform.localPosition = uiEventGroupBanner.GetComponent<TweenPosition>().from;
        // A mask built from int.MaxValue has every non-sign bit set, so the bitmask test in
        // SetEventMark passes for any non-negative event type, and eventBG just shows the good or
        // bad mark.
        InGameManager._instance.eventManager.SetEventMark(eventBG, (GameEventType)int.MaxValue);

        // While the event tutorial is unfinished, a bad event shows the first tutorial alarm; any
        // other event hides both alarms.
        if (Common.mainUserInfo.isEventTutorialClear == false)
        {
            if (IsKindNewType() == EventKindType.Bad)
            {
                eventTutorialAlarm_1.SetActive(true);
                eventTutorialAlarm_2.SetActive(false);
            }
            else if (IsKindNewType() != EventKindType.Bad)
            {
                eventTutorialAlarm_1.SetActive(false);
                eventTutorialAlarm_2.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Builds the floor event's reward and UI. The reward compounds once per floor below the
    /// current one: each step adds the truncated product count * plusRate. Example: base 10, rate
    /// 0.1, floor 4 gives 10, 11, 12, 13. A step adding less than 1 adds nothing. Once the count
    /// passes 100000000000000, it is set to FMUtil.Pow(10, 15) and the loop stops.
    /// </summary>
    void SetFloorEventUI()
    {
        floorRewardCount = currentFloorEventData.rewardStoneCnt;
        for (int i = 1; i < Common.mainUserInfo.currentFloor; ++i )
        {
            floorRewardCount += (ulong)(floorRewardCount * currentFloorEventData.plusRate);

            if(floorRewardCount > 100000000000000)
            {
                floorRewardCount = FMUtil.Pow(10, 15);
                break;
            }
        }

        UILabel titleLabel = uiFloorGroup.transform.Find("CenterAnchor/TitleLabel").GetComponent<UILabel>();

        string titleString = StringDatabase.GetString("UI_" + currentFloorEventData.eventType.ToString() + "FloorEvent_Title");
        uiFloorEventGroup.transform.Find("EventBanner/TitleLabel").GetComponent<UILabel>().text = titleString;
        titleLabel.text = titleString;

        string rewardTypeName = string.Empty;

        // rewardStone 1000 selects the diamond reward and 2000 selects gold; any other value is a
        // stone index. The same three-way split decides the icon here, the payout in Update, and
        // the effect in RunRewardEffect.
        if (currentFloorEventData.rewardStone == 1000)
        {
            rewardTypeName = StringDatabase.GetString("UI_Cash");
        }
        else if (currentFloorEventData.rewardStone == 2000)
        {
            rewardTypeName = StringDatabase.GetString("UI_Gold");
        }
        else
        {
            rewardTypeName = StringDatabase.GetString("UI_Stone_" + currentFloorEventData.rewardStone);
        }

        uiFloorEventGroup.transform.Find("EventBanner/ContextLabel").GetComponent<UILabel>().text = string.Format(StringDatabase.GetString("UI_FloorEvent_Desc"),
            rewardTypeName,
            FMUtil.ToShortString(floorRewardCount));

        eventFloorTopTimeGage.fillAmount = 1f;
        eventFloorTopTimeRemainTimeLabel.text = FMUtil.GetStringTime(currentFloorEventData.time + 1f, false);

        eventFloorBottomTimeGage.transform.localScale = Vector3.one;

        uiFloorEventGroup.SetActive(true);
        SoundManager.Instance.PlaySFX("std_news_alarm");

        uiFloorGroup.transform.Find("CenterAnchor/RewardStoneLabel").GetComponent<UILabel>().text = FMUtil.ToShortString(floorRewardCount);

        if (currentFloorEventData.rewardStone == 1000)
        {
            uiFloorGroup.transform.Find("CenterAnchor/RewardStoneLabel/Icon").GetComponent<UISprite>().spriteName = "Dia";
        }
        else if (currentFloorEventData.rewardStone == 2000)
        {
            uiFloorGroup.transform.Find("CenterAnchor/RewardStoneLabel/Icon").GetComponent<UISprite>().spriteName = "Coin";
        }
        else
        {
            uiFloorGroup.transform.Find("CenterAnchor/RewardStoneLabel/Icon").GetComponent<UISprite>().spriteName = "Stone_" + currentFloorEventData.rewardStone;
        }

        // The custom format prints a literal minus sign before the percentage; for example, value
        // 0.25 shows as "-25%". This matches GetMinningAddPerb, which subtracts the floor event
        // value from mining.
        uiFloorGroup.transform.Find("CenterAnchor/DrillPowerLabel").GetComponent<UILabel>().text = currentFloorEventData.value.ToString("-#.#%");

        // The bottom time label passes true as the second argument to GetStringTime, while the top
        // gauge labels pass false.
        floorEventRemainTimeLabel.text = FMUtil.GetStringTime(Common.mainUserInfo.remainFloorEventTime + 1f, true);
        floorEventUseDiaDisTimeLabel.text = "-" + FMUtil.GetStringTime(currentFloorEventData.useDiaDisTime, false);
        floorEventUseDiaLabel.text = FMUtil.ToShortString(currentFloorEventData.useDiaCost);
        floorEventUseDiaADTimeLabel.text = "-" + FMUtil.GetStringTime(currentFloorEventData.useADDisTime, false);

        uiFloorGroup.SetActive(true);
        uiFloorEventGroupBanner.transform.localPosition = uiFloorEventGroupBanner.GetComponent<TweenPosition>().from;
        floorEventAlert.SetActive(true);

        //layout
        InGameManager._instance.lastFloorObject.GetComponent<LastFloorController>().SetLastGroundModel(currentFloorEventData.eventType);
        InGameManager._instance.openFloorEffect.SetActive(false);
        // Turns the open-floor effect off and on again so it re-enables at the current floor's
        // depth, y = -FloorHeight * currentFloor.
        InGameManager._instance.openFloorEffect.transform.localPosition = new Vector3(0.0f, -InGameManager.FloorHeight * Common.mainUserInfo.currentFloor, 0.0f);
        InGameManager._instance.openFloorEffect.SetActive(true);
    }

    /// <summary>
    /// Plays the reward effect that matches the reward code: diamond for 1000, coin for 2000, or
    /// the stone particle effect with that stone's texture loaded from Graphics/Texture/Stones. It
    /// also replays the open-floor effect at the current depth.
    /// </summary>
    private void RunRewardEffect(int stoneIndex)
    {
        if(stoneIndex == 1000)
        {
            rewardDiaEffect.SetActive(true);
        }
        else if(stoneIndex == 2000)
        {
            rewardCoinEffect.SetActive(true);
        }
        else
        {
            string material = "Graphics/Texture/Stones/Stone_" + stoneIndex;
            Texture tex = Common.ResourceLoad(material, FileType.prefab, true) as Texture;

            rewardStoneEffect.GetComponent<ParticleSystemRenderer>().material.mainTexture = tex;
            rewardStoneEffect.SetActive(true);
        }

        InGameManager._instance.openFloorEffect.SetActive(false);
        InGameManager._instance.openFloorEffect.transform.localPosition = new Vector3(0.0f, -InGameManager.FloorHeight * Common.mainUserInfo.currentFloor, 0.0f);
        InGameManager._instance.openFloorEffect.SetActive(true);
    }

    /// <summary>
    /// Per-frame driver. It is skipped entirely before ResetEvents and while a rewarded video ad is
    /// being processed, so timers stop counting during ads.
    /// </summary>
    void Update()
    {
        if (!isResetEventManager)
        {
            return;
        }

        if (AdMobMediationManager.Instance.isProcessingVideoAd)
            return;

        // A new timed event is considered only when no event banner is showing, the cooldown has
        // gone negative, and the player has reached floor newEventAppear.
        if (uiEventGroup.activeInHierarchy == false && eventRunRemainTime < 0 && GameDataBase.GetInstance().newEventAppear <= Common.mainUserInfo.currentFloor)
        {
            // A failed roll against newEventProb waits another newEventTimePeriod. A cooldown of
            // exactly float.MinValue bypasses the roll and forces a draw.
            if (Random.Range(0, 1.0f) > GameDataBase.GetInstance().newEventProb && eventRunRemainTime != float.MinValue)
            {
                eventRunRemainTime = GameDataBase.GetInstance().newEventTimePeriod;
            }
            else
            {
                // Redraws random table entries until one is accepted. The loop has no other exit,
                // so the table needs at least one entry that is acceptable at the current floor.
                // The saved event index follows every draw, and currentEventData is set before
                // IsKindNewType reads it.
                while(true)
                {
                    // 새로 이벤트 생성
                    int index = Random.Range(0, GameDataBase.GetInstance().eventDatabase.Count);
                    Common.mainUserInfo.eventType = index;
                    currentEventData = GameDataBase.GetInstance().eventDatabase[index];

                    // 효과적인 이벤트가 나오도록 층수에에다 나쁜 이벤트일 경우 상당히 밸런스를 맞춤..
                    bool isDeepFloor = Random.Range(0.5f, 1.5f) * 100f < Common.mainUserInfo.currentFloor;

                    // A bad event needs the current floor to exceed a random threshold between 50
                    // and 150. Example: at floor 120 it passes with probability 0.7. It never
                    // passes at floor 50 or below and always passes from floor 150 up.
                    if (IsKindNewType() == EventKindType.Bad && !isDeepFloor)
                    {
                        continue;
                    }

                    // A single-stone price event is accepted only if that stone (data_0) is mined
                    // at more than 0.5 per second; otherwise the loop draws again.
                    if (currentEventData.eventType == GameEventType.StoneCost_UP || currentEventData.eventType == GameEventType.StoneCost_DOWN)
                    {
			if (InGameManager._instance.totalMiningCountPerSec[currentEventData.data_0] > 0.5)
                        {
                            break;
                        }
                    }
                    else if (currentEventData.eventType == GameEventType.StoneGroupCost_DOWN || currentEventData.eventType == GameEventType.StoneGroupCost_UP)
                    {
                        // Stone grade events unlock by floor: grade 1 needs floor 100, grade 2
                        // needs floor 300, grade 3 needs floor 500. Grade 0 and any other grade
                        // are always accepted.
                        if (currentEventData.data_0 == 1 && Common.mainUserInfo.currentFloor < 100)
                        {
                            continue;
                        }
                        else if (currentEventData.data_0 == 2 && Common.mainUserInfo.currentFloor < 300)
                        {
                            continue;
                        }
                        else if (currentEventData.data_0 == 3 && Common.mainUserInfo.currentFloor < 500)
                        {
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else if (currentEventData.eventType == GameEventType.Mining_STOP)
                    {
                        // Mining stop is accepted only above floor 100; everything not matched
                        // above is accepted at once.
                        if (Common.mainUserInfo.currentFloor > 100)
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                Common.mainUserInfo.remainEventTime = currentEventData.time;
                SetEventUI();
            }
        }
        else if (uiEventGroup.activeInHierarchy == true && currentEventData != null)
        {
            // Fill and label use the remaining time before this frame's subtraction. The gauge
            // goes from 1 toward 0 as remainEventTime falls from the event's full time.
            eventTimeGage.fillAmount = Common.mainUserInfo.remainEventTime / currentEventData.time;
            eventTimeRemainTimeLabel.text = FMUtil.GetStringTime(Common.mainUserInfo.remainEventTime + 1f, false);
            Common.mainUserInfo.remainEventTime -= Time.deltaTime;

            if (Common.mainUserInfo.remainEventTime <= 0f)
            {
                Common.mainUserInfo.eventType = -1;
                currentEventData = null;
                uiEventGroup.SetActive(false);
                eventRunRemainTime = GameDataBase.GetInstance().newEventTimePeriod;
                // Ends the timed event: clears the saved index, restarts the cooldown, and lifts
                // the floor event banner back by the 115 that SetEventUI lowered it.
                uiFloorEventGroup.transform.localPosition += new Vector3(0f, 115f, 0f);
            }
        }

        // The cooldown also runs down while an event is active, but it is reset to a full period
        // when the event ends.
        eventRunRemainTime -= Time.deltaTime;

        // 층 제한 이벤트
        if (uiFloorEventGroup.activeInHierarchy == true && currentFloorEventData != null)
        {
            // Same countdown as the timed event, also scaling the bottom gauge's x. A remaining
            // time pushed below zero by diamond or ad reductions ends the event on the next frame.
            eventFloorTopTimeGage.fillAmount = Common.mainUserInfo.remainFloorEventTime / currentFloorEventData.time;
            eventFloorTopTimeRemainTimeLabel.text = FMUtil.GetStringTime(Common.mainUserInfo.remainFloorEventTime + 1f, false);

            eventFloorBottomTimeGage.transform.localScale = new Vector3(Common.mainUserInfo.remainFloorEventTime / currentFloorEventData.time, 1f, 1f);
            Common.mainUserInfo.remainFloorEventTime -= Time.deltaTime;
            floorEventRemainTimeLabel.text = FMUtil.GetStringTime(Common.mainUserInfo.remainFloorEventTime + 1f, true);

            if (Common.mainUserInfo.remainFloorEventTime <= 0f)
            {
                if (currentFloorEventData.rewardStone == 1000)
                {
                    Common.mainUserInfo.PlusDia(floorRewardCount, "FloorEvent_AddDia");
                }
                else if (currentFloorEventData.rewardStone == 2000)
                {
                    Common.mainUserInfo.PlusCoin(floorRewardCount, "FloorEvent_AddGold");
                }
                else
                {
                    // Stone rewards are added straight to the stone count at index rewardStone;
                    // diamond and gold go through PlusDia and PlusCoin with a log reason.
                    Common.mainUserInfo.stoneCounts[currentFloorEventData.rewardStone] += floorRewardCount;
                }

                InGameManager._instance.OnUpdateDiaGold();

                RunRewardEffect(currentFloorEventData.rewardStone);

                Common.mainUserInfo.floorEventType = -1;
                currentFloorEventData = null;
                uiFloorEventGroup.SetActive(false);
                uiFloorGroup.SetActive(false);
                SoundManager.Instance.PlaySFX("std_floorevent_success");

                //layout
                InGameManager._instance.lastFloorObject.GetComponent<LastFloorController>().SetLastGroundModel(FloorEventType.Normal);
            }
        }

        floorEventRunRemainTime -= Time.deltaTime;

        // Keeps the reward effects positioned on the floor event panel every frame.
        effectRoot.transform.position = uiFloorGroup.transform.position;

        // 자동 상자 오픈 처리
        if (Common.mainUserInfo.shopOpenChestRemainTime > 0)
        {
            // Automatic chest rolls happen only while shop open-chest time remains. The countdown
            // uses unscaled time, so the time scale does not change how often it rolls. After each
            // roll the full interval is set again.
            if (autoOpenChectBoxRemainTime > 0)
            {
                autoOpenChectBoxRemainTime -= Time.unscaledDeltaTime;
            }
            else
            {
                CheckOpneAutoChestBoxData();

                autoOpenChectBoxRemainTime = GameDataBase.GetInstance().autoOpenChestBoxRemainTime;
            }
        }
    }

    /// <summary>
    /// Called from outside to maybe start a floor event at the current floor. Nothing happens if
    /// one is already running or the floor is below floorEventAppear. A floor-specific forced event
    /// takes priority. Otherwise an event can start only on multiples of floorEventFloorPeriod (for
    /// example 50, 100, 150 with a period of 50), after a floorEventProb roll.
    /// </summary>
    public void CheckFloorEvent()
    {
        if (currentFloorEventData != null ||
            GameDataBase.GetInstance().floorEventAppear > Common.mainUserInfo.currentFloor)
        {
            return;
        }

        FloorEventData floorEventData = GameDataBase.GetInstance().GetForceFloorEvent(Common.mainUserInfo.currentFloor);

        if(floorEventData != null)
        {
            Common.mainUserInfo.floorEventType = floorEventData.index;
            currentFloorEventData = floorEventData;

            Common.mainUserInfo.remainFloorEventTime = currentFloorEventData.time;

            SetFloorEventUI();
        }
        else
        {
            if (Common.mainUserInfo.currentFloor % GameDataBase.GetInstance().floorEventFloorPeriod != 0)
            {
                return;
            }

            if (Random.Range(0, 1.0f) < GameDataBase.GetInstance().floorEventProb)
            {
                int index = Random.Range(0, GameDataBase.GetInstance().floorEventDatabase.Count);
                Common.mainUserInfo.floorEventType = index;
                currentFloorEventData = GameDataBase.GetInstance().floorEventDatabase[index];

                Common.mainUserInfo.remainFloorEventTime = currentFloorEventData.time;

                SetFloorEventUI();
            }
        }        
    }

    /// <summary>
    /// Clear the active timed or floor event data and its remaining time without touching the UI;
    /// Update's display branches check for null data.
    /// </summary>
    void ResetEvent()
    {
        currentEventData = null;
        Common.mainUserInfo.remainEventTime = 0f;
    }

    void ResetFloorEvent()
    {
        currentFloorEventData = null;
        Common.mainUserInfo.remainFloorEventTime = 0f;
    }

    public void OnFloorDisDia()
    {
    }

    public void OnFloorDisAD()
    {
    }

    /// <summary>
    /// Needs an active timed event, since currentEventData is dereferenced directly. Good events
    /// open the related menu. Bad events offer a rewarded ad that ends the event, after first
    /// checking connectivity.
    /// </summary>
    public void OnTouchedEventBanner()
    {
        switch (currentEventData.eventType)
        {
            case GameEventType.StoneCost_UP:
            case GameEventType.StoneGroupCost_UP:
                ingameManager.OnOpenSellStoneMenu();
                break;
            case GameEventType.Mining_UP:
                ingameManager.OnMoveBottomFloor();
                break;
            case GameEventType.DiggingPower_UP:
                ingameManager.OnOpenTotalInfoMenu();
                break;
            case GameEventType.UpgradeDrillCost_DOWN:
                ingameManager.OnOpenDrillMenu();
                break;
            case GameEventType.UpgradeUnitCost_DOWN:
                ingameManager.OnOpenUnitMenu();
                break;
            case GameEventType.StoneCost_DOWN:
            case GameEventType.StoneGroupCost_DOWN:
            case GameEventType.Mining_STOP:
            case GameEventType.Mining_DOWN:
            case GameEventType.UpgradeDrillCost_UP:
            case GameEventType.UpgradeUnitCost_UP:
            case GameEventType.DiggingPower_DOWN:
                // When offline, this returns before the banner toggle and tutorial handling below,
                // so the banner stays as it was.
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    DialogController.CreateDialog(DialogController.DialogType.MB_OK, StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("SYSTEM_MSG_UnableConnectNetwork"));
                    return;
                }

                DialogController.CreateDialog(DialogController.DialogType.MB_OKCANCEL, StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("UI_EventCancelAD_Desc"), OnShowRewardedVideoAd_CancelEvent);
                break;
        }

        // Toggles the banner without sound; touching it while the tutorial alarm shows marks the
        // event tutorial as done.
        OnShowEventBanner(true);

        if (Common.mainUserInfo.isEventTutorialClear == false)
        {
            if (eventTutorialAlarm_1.activeInHierarchy == true ||
                eventTutorialAlarm_2.activeInHierarchy == true )
            {
                eventTutorialAlarm_1.SetActive(false);
                eventTutorialAlarm_2.SetActive(false);
                Common.mainUserInfo.isEventTutorialClear = true;
            }
        }
    }

    public void OnTouchedFloorEventBanner()
    {
        OnShowFloorEventBanner(true);
        ingameManager.OnMoveBottomFloor();
    }

    /// <summary>
    /// The configured cost is converted by FMUtil.GetShortValue before it is compared with the
    /// diamond balance. With too few diamonds the shop opens instead. A purchase subtracts
    /// useDiaDisTime from the floor event's remaining time.
    /// </summary>
    public void OnTouchedFloorEventUseDia()
    {
        ulong useValue = FMUtil.GetShortValue(currentFloorEventData.useDiaCost);

        if (useValue > Common.mainUserInfo.dia)
        {
            InGameManager._instance.OnShop();
        }
        else
        {
            Common.mainUserInfo.UseDia(useValue, "BuyFloorTime");
            InGameManager._instance.OnUpdateDiaGold();
            Common.mainUserInfo.remainFloorEventTime -= currentFloorEventData.useDiaDisTime;
        }
    }

    /// <summary>
    /// The dialog text gives the ad's time reduction in hours, wrapped at 24. Example: 1800 s gives
    /// "0.5", 7200 s gives "2", and 90000 s gives "1".
    /// </summary>
    public void OnTouchedFloorEventUseAD()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            DialogController.CreateDialog(DialogController.DialogType.MB_OK, StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("SYSTEM_MSG_UnableConnectNetwork"));
        }
        else
        {
            string useValueString = string.Empty;
            float TimeHour = 0f;

            TimeHour = currentFloorEventData.useADDisTime / 3600f % 24f;

            if (TimeHour < 1)
                useValueString = TimeHour.ToString();
            else
                useValueString = ((int)TimeHour).ToString();

            DialogController.CreateDialog(DialogController.DialogType.MB_OKCANCEL, StringDatabase.GetString("UI_DialogTitleMessage"), string.Format(StringDatabase.GetString("UI_UseFloorEventViewAD_Desc"), useValueString), OnShowRewardedVideoAd_InsertStone);
        }
    }

    /// <summary>
    /// Both ad entry points store their reward action in adCallBack before showing the ad, so only
    /// the most recently requested action runs when the reward arrives.
    /// </summary>
    public void OnShowRewardedVideoAd_InsertStone()
    {
        adCallBack = ShowRewardedVideoAd_InsertStone;
        InGameManager._instance.loadingUI.SetActive(true);
        AdMobMediationManager.Instance.ShowRewardBasedVideo_Adx(AdCallback, InGameManager._instance.SetLoading);
    }

    public void OnShowRewardedVideoAd_CancelEvent()
    {
        adCallBack = ShowRewardedVideoAd_CancelEvent;
        InGameManager._instance.loadingUI.SetActive(true);
        AdMobMediationManager.Instance.ShowRewardBasedVideo_Adx(AdCallback, InGameManager._instance.SetLoading);
    }

    /// <summary>
    /// Ad result handler. It starts the background music check and a coroutine that applies the
    /// result after a short delay.
    /// </summary>
    public void AdCallback(AdMobMediationManager.AdsResult adResult, string msg)
    {
        StartCoroutine(InGameManager._instance.RewardAdsEndBGMCheck());
        StartCoroutine(AddRewardAds(adResult, msg));
    }

    /// <summary>
    /// Reward action for the pending rewarded ad, set by the OnShowRewardedVideoAd_ methods and
    /// invoked by AddRewardAds only on a Rewarded result.
    /// </summary>
    System.Action adCallBack = null;

    /// <summary>
    /// Waits half a second, then hides the loading UI. Rewarded runs the stored action, Failed
    /// shows an error dialog with the message, and any other result just closes the loading screen.
    /// </summary>
    public IEnumerator AddRewardAds(AdMobMediationManager.AdsResult adResult, string msg)
    {
        yield return new WaitForSeconds(0.5f);

        InGameManager._instance.loadingUI.SetActive(false);

        if (adResult == AdMobMediationManager.AdsResult.Rewarded)
        {
            adCallBack();
        }
        else if (adResult == AdMobMediationManager.AdsResult.Failed)
        {
            DialogController.CreateDialog(DialogController.DialogType.MB_OK,
                StringDatabase.GetString("UI_VideoAdFailTitle"), StringDatabase.GetString("UI_VideoAdFailContinueGameDesc") + "\n\n" + msg);
        }
    }

    /// <summary>
    /// Ad reward for the floor event: subtracts useADDisTime from the remaining floor time; Update
    /// pays out on the next frame if this drops it to zero or below.
    /// </summary>
    public void ShowRewardedVideoAd_InsertStone()
    {
        Common.mainUserInfo.remainFloorEventTime -= currentFloorEventData.useADDisTime;
        ExtraSDKManager.Instance.LogEvent("show_ad", "event", BuyType.Size, "floor");
    }

    /// <summary>
    /// Ad reward for cancelling a bad event: setting the remaining time to zero lets Update end the
    /// event on its next frame while the banner is active.
    /// </summary>
    public void ShowRewardedVideoAd_CancelEvent()
    {
        Common.mainUserInfo.remainEventTime = 0f;
        ExtraSDKManager.Instance.LogEvent("show_ad", "event", BuyType.Size, "bad");
    }

    /// <summary>
    /// Opens the banner if it sits exactly at its tween's from x, and closes it otherwise, so a
    /// banner stopped mid-tween counts as open. Sound plays only when isSfxMute is false. During
    /// the tutorial, opening swaps alarm 1 for alarm 2 and closing swaps back.
    /// </summary>
    public void OnShowEventBanner(bool isSfxMute = true)
    {
        if (uiEventGroupBanner.transform.localPosition.x == uiEventGroupBanner.GetComponent<TweenPosition>().from.x)
        {
            if (isSfxMute == false)
            {
                SoundManager.Instance.PlaySFX("std_news_button");
            }

            uiEventGroupBanner.ResetForwardTweener(true);

            if (Common.mainUserInfo.isEventTutorialClear == false)
            {
                if (eventTutorialAlarm_1.activeInHierarchy == true)
                {
                    eventTutorialAlarm_1.SetActive(false);
                    eventTutorialAlarm_2.SetActive(true);
                }
            }
        }
        else
        {
            if (isSfxMute == false)
            {
                SoundManager.Instance.PlaySFX("std_news_button_close");
            }

            uiEventGroupBanner.ResetReverseTweener(true);

            if (Common.mainUserInfo.isEventTutorialClear == false)
            {
                if (eventTutorialAlarm_2.activeInHierarchy == true)
                {
                    eventTutorialAlarm_1.SetActive(true);
                    eventTutorialAlarm_2.SetActive(false);
                }
            }
        }

        newEventAlert.SetActive(false);
    }

    /// <summary>
    /// Same open/close toggle as OnShowEventBanner for the floor event banner, without tutorial
    /// handling.
    /// </summary>
    public void OnShowFloorEventBanner(bool isSfxMute = true)
    {
        if (uiFloorEventGroupBanner.transform.localPosition.x == uiFloorEventGroupBanner.GetComponent<TweenPosition>().from.x)
        {
            if (isSfxMute == false)
            {
                SoundManager.Instance.PlaySFX("std_news_button");
            }
            uiFloorEventGroupBanner.ResetForwardTweener(true);
        }
        else
        {
            if (isSfxMute == false)
            {
                SoundManager.Instance.PlaySFX("std_news_button_close");
            }
            uiFloorEventGroupBanner.ResetReverseTweener(true);
        }

        floorEventAlert.SetActive(false);
    }

    /// <summary>
    /// Signed price modifier for selling a stone. Grade ranges by stone index: grade 0 covers 0–5,
    /// grade 1 covers 6–11, grade 2 covers 12–16, grade 3 covers 17–19. Example: stone 14 during a
    /// grade 2 event returns the event value; stone 20 matches no grade and gets 0.
    /// </summary>
    public float GetSellStoneAddPerb(int stoneIndex)
    {
        if (currentEventData == null)
        {
            return 0f;
        }

        switch (currentEventData.eventType)
        {
            case GameEventType.StoneCost_UP:
            case GameEventType.StoneCost_DOWN:
                if (stoneIndex == currentEventData.data_0)
                {
                    return currentEventData.value;
                }
                break;
            case GameEventType.StoneGroupCost_UP:
            case GameEventType.StoneGroupCost_DOWN:
                if (
                    (currentEventData.data_0 == 0 && stoneIndex < 6) ||
                    (currentEventData.data_0 == 1 && 6 <= stoneIndex && stoneIndex < 12) ||
                    (currentEventData.data_0 == 2 && 12 <= stoneIndex && stoneIndex < 17) ||
                    (currentEventData.data_0 == 3 && 17 <= stoneIndex && stoneIndex < 20)
                    )
                {
                    return currentEventData.value;
                }
                break;
        }

        return 0f;
    }

    /// <summary>
    /// These return the signed event value only for the matching UP/DOWN pair, and 0 when no event
    /// or another event is active.
    /// </summary>
    public float GetUpgradeDrillAddPerb()
    {
        if (currentEventData == null)
        {
            return 0f;
        }

        switch (currentEventData.eventType)
        {
            case GameEventType.UpgradeDrillCost_UP:
            case GameEventType.UpgradeDrillCost_DOWN:
                return currentEventData.value;
        }

        return 0f;
    }

    public float GetUpgradeUnitAddPerb()
    {
        if (currentEventData == null)
        {
            return 0f;
        }

        switch (currentEventData.eventType)
        {
            case GameEventType.UpgradeUnitCost_UP:
            case GameEventType.UpgradeUnitCost_DOWN:
                return currentEventData.value;
        }

        return 0f;
    }

    /// <summary>
    /// Combines both event kinds. The floor event always lowers mining by its value, and a mining
    /// timed event adds its own value. Example: floor value 0.3 with a Mining_UP value of 0.5 gives
    /// 0.2.
    /// </summary>
    public float GetMinningAddPerb()
    {
        float perb = 0f;

		if (currentFloorEventData != null)
		{
            perb = -currentFloorEventData.value;
		}

        if (currentEventData != null)
        {
            switch (currentEventData.eventType)
            {
                case GameEventType.Mining_DOWN:
                case GameEventType.Mining_UP:
                case GameEventType.Mining_STOP:
                    perb += currentEventData.value;
                    break;
            }
        }
        
		return perb;
    }

    public float GetDiggingAddPerb()
    {
        if (currentEventData == null)
        {
            return 0f;
        }

        switch (currentEventData.eventType)
        {
            case GameEventType.DiggingPower_UP:
            case GameEventType.DiggingPower_DOWN:
                return currentEventData.value;
        }

        return 0f;
    }

    /// <summary>
    /// Normal only when no timed event is active. The seven listed types count as bad, and every
    /// other type counts as good.
    /// </summary>
    public EventKindType IsKindNewType()
    {
        if (currentEventData == null)
        {
            return EventKindType.Normal;
        }

        switch (currentEventData.eventType)
        {
            case GameEventType.StoneCost_DOWN:
            case GameEventType.StoneGroupCost_DOWN:
            case GameEventType.Mining_STOP:
            case GameEventType.Mining_DOWN:
            case GameEventType.UpgradeDrillCost_UP:
            case GameEventType.UpgradeUnitCost_UP:
            case GameEventType.DiggingPower_DOWN:
                return EventKindType.Bad;
        }

        return EventKindType.Good;
    }

    /// <summary>
    /// 이벤트 마크 UI를 지정된 eventTypeMask값으로부터 활성화, 값이 맞지 않으면 비활성화 처리를 하고 활성화/비활성여부에 따라서 컬러를 전달한다. 
    /// </summary>
    /// <param name="eventMarkRoot">마크 UI 적용 위치 parent</param>
    public Color SetEventMark (GameObject eventMarkRoot, GameEventType eventTypeMask)
    {
        // The mark shows only if every bit of the running event type is also set in eventTypeMask.
        // With no event, or a type outside the mask, the mark is hidden and white is returned. An
        // eventMarkRoot of null only skips the UI changes; the color is still returned.
        if (currentEventData == null || ((int)currentEventData.eventType & (int)eventTypeMask) != (int)currentEventData.eventType)
        {
            if (null != eventMarkRoot)
                eventMarkRoot.SetActive(false);

            return Color.white;
        }
        else
        {
            if (null != eventMarkRoot)
                eventMarkRoot.SetActive(true);
        }

        // The mark root must contain children named GoodMark and BadMark. Good events get green
        // and bad events get red.
        if (IsKindNewType() == EventKindType.Good)
        {
            if (null != eventMarkRoot)
            {
                eventMarkRoot.transform.Find("GoodMark").gameObject.SetActive(true);
                eventMarkRoot.transform.Find("BadMark").gameObject.SetActive(false);
            }

            return Color.green;

        }
        if (IsKindNewType() == EventKindType.Bad)
        {
            if (null != eventMarkRoot)
            {
                eventMarkRoot.transform.Find("GoodMark").gameObject.SetActive(false);
                eventMarkRoot.transform.Find("BadMark").gameObject.SetActive(true);
            }

            return Color.red;
        }

        return Color.white;
    }

    /// <summary>
    /// Returns the first table entry of the given type, or null if none exists. The entry's table
    /// index is saved as the running event, as a drawn event's is.
    /// </summary>
    EventData GetDebugEventData(GameEventType eventType)
    {
        for (int i = 0; i < GameDataBase.GetInstance().eventDatabase.Count; i++)
        {
            if (GameDataBase.GetInstance().eventDatabase[i].eventType == eventType)
            {
                Common.mainUserInfo.eventType = i;
                return GameDataBase.GetInstance().eventDatabase[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Each of these handlers forces one event type. The constant written to eventType is replaced
    /// by the matched table index inside GetDebugEventData. If no table entry has that type,
    /// currentEventData is null and reading its time throws.
    /// </summary>
    public void OnIncStone()
    {
        int index = Random.Range(0, GameDataBase.GetInstance().stoneDatabase.Count);
        Common.mainUserInfo.eventType = 1;
        currentEventData = GetDebugEventData(GameEventType.StoneCost_UP);

        Common.mainUserInfo.remainEventTime = currentEventData.time;
        SetEventUI();
    }
    public void OnDecStone()
    {
        int index = Random.Range(0, GameDataBase.GetInstance().stoneDatabase.Count);
        Common.mainUserInfo.eventType = 2;
        currentEventData = GetDebugEventData(GameEventType.StoneCost_DOWN);

        Common.mainUserInfo.remainEventTime = currentEventData.time;
        SetEventUI();
    }
    public void OnIncGroupStone()
    {
        int index = Random.Range(0, 4);
        Common.mainUserInfo.eventType = 4;
        currentEventData = GetDebugEventData(GameEventType.StoneGroupCost_UP);

        Common.mainUserInfo.remainEventTime = currentEventData.time;
        SetEventUI();
    }
    public void OnDecGroupStone()
    {
        int index = Random.Range(0, 4);
        Common.mainUserInfo.eventType = 8;
        currentEventData = GetDebugEventData(GameEventType.StoneGroupCost_DOWN);

        Common.mainUserInfo.remainEventTime = currentEventData.time;
        SetEventUI();
    }
    public void OnIncDrillUpgrade()
    {
        Common.mainUserInfo.eventType = 128;
        currentEventData = GetDebugEventData(GameEventType.UpgradeDrillCost_UP);

        Common.mainUserInfo.remainEventTime = currentEventData.time;
        SetEventUI();
    }
    public void OnDecDrillUpgrade()
    {
        Common.mainUserInfo.eventType = 256;
        currentEventData = GetDebugEventData(GameEventType.UpgradeDrillCost_DOWN);

        Common.mainUserInfo.remainEventTime = currentEventData.time;
        SetEventUI();
    }
    public void OnIncUnitUpgrade()
    {
        Common.mainUserInfo.eventType = 512;
        currentEventData = GetDebugEventData(GameEventType.UpgradeUnitCost_UP);

        Common.mainUserInfo.remainEventTime = currentEventData.time;
        SetEventUI();
    }
    public void OnDecUnitUpgrade()
    {
        Common.mainUserInfo.eventType = 1024;
        currentEventData = GetDebugEventData(GameEventType.UpgradeUnitCost_DOWN);

        Common.mainUserInfo.remainEventTime = currentEventData.time;
        SetEventUI();
    }
    public void OnDecMinning()
    {
        Common.mainUserInfo.eventType = 64;
        currentEventData = GetDebugEventData(GameEventType.Mining_DOWN);

        Common.mainUserInfo.remainEventTime = currentEventData.time;
        SetEventUI();
    }
    public void OnIncMinning()
    {
        Common.mainUserInfo.eventType = 16;
        currentEventData = GetDebugEventData(GameEventType.Mining_UP);

        Common.mainUserInfo.remainEventTime = currentEventData.time;
        SetEventUI();
    }
    public void OnStopMinning()
    {
        Common.mainUserInfo.eventType = 32;
        currentEventData = GetDebugEventData(GameEventType.Mining_STOP);

        Common.mainUserInfo.remainEventTime = currentEventData.time;
        SetEventUI();
    }
    public void OnDecDigging()
    {
        Common.mainUserInfo.eventType = 4096;
        currentEventData = GetDebugEventData(GameEventType.DiggingPower_DOWN);

        Common.mainUserInfo.remainEventTime = currentEventData.time;
        SetEventUI();
    }
    public void OnIncDigging()
    {
        Common.mainUserInfo.eventType = 2048;
        currentEventData = GetDebugEventData(GameEventType.DiggingPower_UP);

        Common.mainUserInfo.remainEventTime = currentEventData.time;
        SetEventUI();
    }
    /// <summary>
    /// Cycles through the floor event table. From -1 it starts at 0, and it wraps after the last
    /// entry; with three entries, index 2 is followed by 0.
    /// </summary>
    public void OnRunFloorEvent()
    {
        Common.mainUserInfo.floorEventType = (Common.mainUserInfo.floorEventType + 1) % GameDataBase.GetInstance().floorEventDatabase.Count;
        currentFloorEventData = GameDataBase.GetInstance().floorEventDatabase[Common.mainUserInfo.floorEventType];
        Common.mainUserInfo.remainFloorEventTime = currentFloorEventData.time;
        SetFloorEventUI();
    }
}
