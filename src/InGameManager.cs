/*
 * Runs the main mining scene as a single instance published through _instance. Awake fits cameras
 * and UI to the screen. Start derives floor durability, storage capacity and upgrade cost from the
 * saved levels, and SetSceneState chains coroutines through Initialize, Intro, AgreeCheck, Agree
 * and Play. During Play, Update drains the current floor's durability by drill power, adds ore
 * into the saved stone counts about once a second, cycles the drill boost between cooldown and
 * active phases, and routes taps and the back key to menus. Ten recycled ground objects in
 * floorQueue render only the floors near the camera. OnResetUnits and OnResetDrill supply the
 * rates those loops read, so they must be re-run whenever units, parts, events or shop items
 * change.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using BitBenderGames;
using UnityStandardAssets.ImageEffects;
using System;
using Kirnu;
using System.Diagnostics;
using SA.Common.Pattern;
using Assets.Scripts.Util;
using Velrovo;

/// <summary>
/// 인게임 매니저
/// </summary>
public class InGameManager : MonoBehaviour
{
    /// <summary>
    /// 인스턴스
    /// </summary>
    public static InGameManager _instance;

    /// <summary>
    /// World-space height of one floor: floor n's line sits at y = -5.5 × n, so floor 3 is at
    /// -16.5. Camera bounds, the driller's depth, the open effect and the last-floor marker are all
    /// placed with this step.
    /// </summary>
    public const float FloorHeight = 5.5f;
    /// <summary>
    /// Number of ground objects created in the Initialize state and cycled by UpdateFloor. Indexes
    /// into floorQueue and floorGroundConts therefore run from 0 to 9.
    /// </summary>
    private const int MaxRenderFloorCount = 10;
    /// <summary>
    /// How many floors above the camera's floor the rendered window starts. For example,
    /// UpdateFloor's jump branch with camera floor 12 refills the window with floors 8 to 17.
    /// </summary>
    private const int RenderFloorFirstView = 5;
    
    /// <summary>
    /// Update handles only the back key while this is AgreeCheck, and returns at once in every
    /// other state except Play.
    /// </summary>
    public SceneState sceneState = SceneState.Intro;

    /// <summary>
    /// UIRoot
    /// </summary>
    public UIRoot uiRoot;
    /// <summary>
    /// 인트로 UIRoot
    /// </summary>
    public UIRoot introUiRoot;
    /// <summary>
    /// 인트로 카메라 오브젝트
    /// </summary>
    public GameObject introCameraObj;

    /// <summary>
    /// 메인 카메라 오브젝트
    /// </summary>
    public GameObject mainCameraObj;
    /// <summary>
    /// Child audio source under the main camera. Update enables it when the camera crosses below y
    /// = 0 and disables it when the camera goes back above, in both cases only if BGM is enabled.
    /// </summary>
    public GameObject mainCameraObjDownBGM;
    /// <summary>
    /// 메인 카메라 터치 입력 제어기
    /// </summary>
    MobileTouchCamera mainCameraTouchCont;
    
    /// <summary>
    /// 이벤트 매니저
    /// </summary>
    public EventManager eventManager;

    /// <summary>
    /// 가지고 있는 지층 그라운드 매니저 리스트
    /// </summary>
    public List<CaveGroundController> floorGroundConts = new List<CaveGroundController>();
    /// <summary>
    /// 가지고 있는 지층 그라운드 오브젝트 리스트
    /// </summary>
    List<GameObject> floorGrounds = new List<GameObject>();

    /// <summary>
    /// 지층 이동 이펙트
    /// </summary>
    public GameObject openFloorEffect;
    /// <summary>
    /// 지층 이동 가림막 이펙트
    /// </summary>
    public GameObject openUpperBlindEffect;
    /// <summary>
    /// 지층 이동 하단 가림막 이펙트
    /// </summary>
    public GameObject openBlindEffect;
    /// <summary>
    /// 지층 이동 모래 올라오는 이펙트
    /// </summary>
    public GameObject groundHit;

    /// <summary>
    /// 마지막 지층 오브젝트
    /// </summary>
    public GameObject lastFloorObject;
    /// <summary>
    /// 드릴 프리팹
    /// </summary>
    public GameObject drillerObject;
    /// <summary>
    /// 드릴 매니저
    /// </summary>
    public DrillController drillController;

    /// <summary>
    /// 드릴 부스터 이펙트
    /// </summary>
    public GameObject drillBoostEffect;
    /// <summary>
    /// Start hides all of these reward effects. AddRewardAds shows chestOpenAdRewardCoinEffect
    /// after a rewarded video pays out.
    /// </summary>
    public GameObject chestOpenCoinEffect;
    public GameObject chestOpenDiaEffect;
    public GameObject chestOpenAdRewardCoinEffect;
    public GameObject chestOpenInMenuCoinEffect;
    public GameObject chestOpenInMenuDiaEffect;

    /// <summary>
    /// Recomputed every Play frame as whether the camera's view has reached the lower scroll bound.
    /// While it is true, Update sets a fixed scroll velocity each frame, OnAddFloor lowers the
    /// camera by 1 unit, and OnMoveBottomFloor does nothing.
    /// </summary>
    public bool isFollowLastFloor = false;
    /// <summary>
    /// 새로운 지층 오픈 체크 변수
    /// </summary>
    public bool isNewFloorOpen = false;
    
    /// <summary>
    /// 지층 마지막 체크 변수
    /// </summary>
    public int preCurrentCameraFloor = 5;

    /// <summary>
    /// 건물 인덱스
    /// </summary>
    public int buildingIndex = 0;
    /// <summary>
    /// 초당 채굴량 배열
    /// </summary>
    public float[] totalMiningCountPerSec = new float[Common.MaxStoneCount];
    /// <summary>
    /// 초당 남은 채굴량 실수값 체크용 배열
    /// </summary>
    private float[] remainMiningCountPerSec = new float[Common.MaxStoneCount];
    /// <summary>
    /// 저장소에 가진 모든 광물의 합
    /// </summary>
    public int lastMiningStoneCount = 0;

    /// <summary>
    /// 드릴 스크류 화력
    /// </summary>
    public float screwPower = 0;
    /// <summary>
    /// 드릴 Amp 화력
    /// </summary>
    public float baseAmpValue = 0;
    /// <summary>
    /// 부스터 작동시에 적용되는 증폭값
    /// </summary>
    public float boostAddAmpValue = 0;
    /// <summary>
    /// 드릴 지속 시간
    /// </summary>
    public float boostRemainTime = 0;
    /// <summary>
    /// 드릴 지속 시간 맥스
    /// </summary>
    public float boostMaxTime = 0;
    /// <summary>
    /// 드릴 쿨 시간
    /// </summary>
    public float boostRemainCoolTime = 0;
    /// <summary>
    /// 드릴 쿨 시간 맥스
    /// </summary>
    public float boostMaxCoolTime = 0;
    /// <summary>
    /// 드릴 작동 여부
    /// </summary>
    public bool isBoostTime = false;

    /// <summary>
    /// 현재 층의 전체 내구도 
    /// </summary>
    public ulong maxCurrentFloorDur = 0;
    /// <summary>
    /// 커스터마이징 된 현재 층의 전체 내구도
    /// </summary>
    public ulong customMaxCurrentFloorDur = 0;
    /// <summary>
    /// 드릴 1회 드릴량
    /// </summary>
    public double oneTimeMiningCount = 0;
    /// <summary>
    /// 저장된 전체 광물
    /// </summary>
    public ulong totalStoneCount = 0;
    /// <summary>
    /// 저장소 증설 비용
    /// </summary>
    public ulong upgradeStorageCost = 0;

    /// <summary>
    /// Set when the storage-full dialog is raised, so the dialog appears once per full spell. The
    /// next tick below capacity clears it and, because it was set, rebuilds the mining rates
    /// through OnResetUnits.
    /// </summary>
    private bool isShowSellDialog = false;
    /// <summary>
    /// 맥스 저장소 용량
    /// </summary>
    public ulong maxStorageCount = ulong.MaxValue;
    /// <summary>
    /// 전체 광물량 리스트
    /// </summary>
    public List<StoneListItemController> totalStoneCounts = new List<StoneListItemController>();

    /// <summary>
    /// 인트로 오브젝트
    /// </summary>
    public GameObject introPanelGroup;
    /// <summary>
    /// 인트로 보기 체크
    /// </summary>
    bool isViewIntro = true;
    /// <summary>
    /// 원 화면 가로
    /// </summary>
    static int oriWidth = 0;
    /// <summary>
    /// 원 화면 세로
    /// </summary>
    static int oriHeight = 0;

    /// <summary>
    /// Consent panel shown in AgreeCheck on Korean-language devices until both the top and bottom
    /// items are ticked, unless ApplyPrivate was already saved.
    /// </summary>
    public GameObject applyTextDialog;
    public GameObject topSelected;
    public GameObject bottomSelected;

    /// <summary>
    /// 버전 라벨
    /// </summary>
    public UILabel versionLabel;
    /// <summary>
    /// Toggle states of the two consent items. When both become true, ApplyPrivate is saved, the
    /// panel closes and OnCheckGDPR runs.
    /// </summary>
    bool isTopEnable = false;
	bool isBottomEnable = false;
	
	/// <summary>
    /// 로딩 UI
    /// </summary>
    public GameObject loadingUI;
    
    /// <summary>
    /// 다이아 라벨
    /// </summary>
    public UILabel diaLabel;
    /// <summary>
    /// 골드 라벨
    /// </summary>
    public UILabel coinLabel;
    /// <summary>
    /// 광물 꽉참 앞부분
    /// </summary>
    public UILabel currentFrontStoragePerLabel;
    /// <summary>
    /// 광물 꽉참 뒤부분
    /// </summary>
    public UILabel currentRearStoragePerLabel;
    /// <summary>
    /// 드릴 부스터 가이지
    /// </summary>
    public UISprite drillHitGage;

    /// <summary>
    /// 앵커
    /// </summary>
    public UIAnchor topLeftAnchor;
    /// <summary>
    /// On devices flagged as iPhone X, Awake moves the top anchors down by 100 pixels and the
    /// bottom anchors up by 70.
    /// </summary>
    public UIAnchor topAnchor;
    public UIAnchor topRightAnchor;
    public UIAnchor centerAnchor;
    public UIAnchor bottomLeftAnchor;
    public UIAnchor bottomAnchor;
    public UIAnchor bottomRightAnchor;
    /// <summary>
    /// 카메라
    /// </summary>
    public Camera uiCamera;
    /// <summary>
    /// 인게임 UI
    /// </summary>
    public GameObject ingameUI;
    /// <summary>
    /// 하단 거리 앞쪽 라벨
    /// </summary>
    public UILabel currentUnderDistanceDotFrontLabel;
    /// <summary>
    /// 하단 거리 뒤쪽 라벨
    /// </summary>
    public UILabel currentUnderDistanceDotRearLabel;

    /// <summary>
    /// Countdown labels in mm:ss form. FixedUpdate refreshes them while the 2× speed window or the
    /// reward-video cooldown is running.
    /// </summary>
    public UILabel gameSpeedX2RemainTimeLabel;
    public UILabel rewardVideoRemainTimeLabel;

    /// <summary>
    /// Grid holding the jump-to-top and jump-to-bottom buttons. Update shows or hides each button
    /// by camera height and asks the grid to reposition.
    /// </summary>
    public UIGrid floorMoveBottonsGrid;
    public GameObject topFloorMoveButton;
    public GameObject bottomFloorMoveButton;
    public GameObject gameSpeedX2Button;

    /// <summary>
    /// Filled in Initialize with one StoneListItem per stone type, so child i shows the count of
    /// stone i.
    /// </summary>
    public UIGrid totalStoneCountList;
    /// <summary>
    /// Assigned into settingContainer during Initialize. The back-key chain in Update then reads it
    /// through settingContainer.
    /// </summary>
    public GDPRController gdprController;
    public SettingContainer settingContainer;
    public MissionController missionController;

    /// <summary>
    /// Menu panels. AllCloseMenu hides them, and the back key closes whichever is open in a fixed
    /// priority order.
    /// </summary>
    public GameObject sellStoneMenu;
    public GameObject drillMenu;
    public GameObject unitMenu;
    public GameObject totalInfoMenu;
    public PremiumShopMenuController premiumShopMenu;

    /// <summary>
    /// Exactly one of these two is active: the first while currentFloor is 0, the second from floor
    /// 1 onwards.
    /// </summary>
    public GameObject topOneFloorObject;
    public GameObject topOneFloorObjectNormal;
    /// <summary>
    /// buildings holds one model per storage tier. OnChangeBuilding activates one of them and
    /// points buildMapTitle at its UITitleViewPos child.
    /// </summary>
    public FollowViewPosAtUI buildMapTitle;
    public GameObject buildingGroup;
    public GameObject[] buildings;

    /// <summary>
    /// Shown while the drill boost is active. It is hidden when the boost ends and whenever
    /// OnResetDrill runs.
    /// </summary>
    public GameObject boostIconEffect;

    public GameObject missionCompleteAlarm_UI;
    public GameObject missionCompleteAlarmEffect;
    public GameObject missionCompleteAlarmBalloom;
    /// <summary>
    /// OnUpdateDiaGold drives the unit alarm and the once-a-second tick in Update drives the drill
    /// alarm. Each alarm sprite is set to the first part or unit that can be unlocked.
    /// </summary>
    public GameObject newUnitBuyAlarm_UI;
    public GameObject newDrillBuyAlarm_UI;

    /// <summary>
    /// While its scroll_BG is active, nearly every menu, camera-jump and ad handler returns early.
    /// Its drill flags decide how durability drops in Update.
    /// </summary>
    public TutorialController tutorialController;
    /// <summary>
    /// Popup that AutoOpenChestBox fills with the text of the granted reward.
    /// </summary>
    public GameObject autoOpenChestBoxPopup;
    public UILabel autoOpenChestBoxPopupLabel;
    public GameObject blackMask;

    /// <summary>
    /// Starts at 0, and the tick only runs once it is below zero, so the first tick comes on the
    /// second Play frame. Each tick resets it to 1 and Update subtracts scaled deltaTime, so 2×
    /// timeScale doubles the tick rate.
    /// </summary>
    private float remainUpdateTime = 0f;
    /// <summary>
    /// Remembers which side of y = 0 the camera was last on, so the down BGM is switched only when
    /// the camera crosses that line.
    /// </summary>
    public bool isPlayDownBGM = false;
    /// <summary>
    /// Blur on the intro panel, faded by the Intro state from 20 iterations down to 0.
    /// </summary>
    Blur blurOpt;

    /// <summary>
    /// State carried from press to release. A menu opens only if the release hits the same drill or
    /// unit within 10 screen pixels of the press.
    /// </summary>
    GameObject touchedUnit;
    bool isFirstDrillTouch = false;
    Vector3 firstTouchPos = Vector3.zero;

    /// <summary>
    /// Whether a digging or mining event bonus was active on the previous frame, so that Update
    /// reacts only when a bonus starts or stops.
    /// </summary>
    bool isDiggingEvent = false;
    bool isMinningEvent = false;

    /// <summary>
    /// 드릴 총 화력
    /// </summary>
    public float totalDrillPower
    {
        get
        {
            // A Mining_STOP event halts digging entirely: drill power becomes 0 here and totalAmp
            // returns -1.
            if (eventManager.currentEventData != null && eventManager.currentEventData.eventType == GameEventType.Mining_STOP)
                return 0f;

            // Power is screwPower scaled by (1 + totalAmp). For example, screw 100 with amp 0.5
            // gives 150, which Update subtracts from durability per second of scaled time.
            return screwPower + screwPower * totalAmp;
        }
    }

    /// <summary>
    /// 드릴 총 증폭값
    /// </summary>
    public float totalAmp
    {
        get
        {
            if (eventManager.currentEventData != null && eventManager.currentEventData.eventType == GameEventType.Mining_STOP)
                return -1f;

            // Sums four parts: the base amp, the boost's extra amp only while isBoostTime, the
            // event mining bonus, and helpItemDatabase[1].value while the shop drill item is
            // running. For example, 0.2 + 0.5 + 0 + 0.3 = 1.0, which doubles screw power.
            return baseAmpValue
                + (isBoostTime ? boostAddAmpValue : 0f)
                + eventManager.GetMinningAddPerb()
                + (Common.mainUserInfo.shopDrillUPRemainTime > 0f ? GameDataBase.GetInstance().helpItemDatabase[1].value : 0f);
        }
    }

    /// <summary>
    /// 미션용 드릴 화력
    /// </summary>
    public float missionTotalDrillPower
    {
        get
        {
            // Leaves out boost, events and shop items, so mission figures depend only on the
            // equipped parts.
            return screwPower + screwPower * baseAmpValue;
        }
    }

    /// <summary>
    /// 광고 보상 골드
    /// </summary>
    public ulong showADRewardCoin
    {
        get
        {
            // Sums, over stone types, output per second × current floor × price, which is the coin
            // value of one second of mining. This is then scaled by the reward-video multiplier
            // with a floor of 5000. For example, rates 2 and 1 at floor 10 with prices 3 and 5
            // give 110; with a multiplier of 30 that is 3300, raised to 5000.
            double rewardCoin = 0;
            for (int i = 0; i < GameDataBase.GetInstance().stoneDatabase.Count; i++)
            {
                StoneData data = GameDataBase.GetInstance().stoneDatabase[i];
                rewardCoin += totalMiningCountPerSec[i] * Common.mainUserInfo.currentFloor * data.price;
            }

            rewardCoin *= GameDataBase.GetInstance().GetRewardVideoPrice();
            if (rewardCoin < 5000)
                rewardCoin = 5000;

            // The cast to ulong drops any fraction.
            return (ulong)rewardCoin;
        }
    }

    // Use this for initialization
    void Awake()
    {
        // Set before any other setup. The class itself also calls through _instance in Initialize
        // and in the shop-timer handling.
        _instance = this;
        // Initialises the shared game manager the first time it is needed.
        if (!GameManager.Instance.isInit)
            GameManager.Instance.Init();

        // On a restart, oriWidth and oriHeight are static and are not recaptured. They therefore
        // keep the size recorded before ChangeQuality changed the resolution, so later scaling is
        // always applied to that stored size.
        if (Common.isGameRestart == false)
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            oriWidth = Screen.width;
            oriHeight = Screen.height;
        }

        // The camera and its audio child are found by child path, so renaming MainCamera or
        // DownBGM in the hierarchy makes these lookups fail.
        mainCameraObj = transform.Find("MainCamera").gameObject;
        mainCameraObjDownBGM = transform.Find("MainCamera/DownBGM").gameObject;
        mainCameraTouchCont = mainCameraObj.GetComponent<MobileTouchCamera>();
        Camera camera = mainCameraObj.GetComponent<Camera>();
        // Default 60-degree field of view. Minimum and maximum zoom are both pinned to it, so
        // pinching cannot zoom.
        float fov = 60f;

        mainCameraTouchCont.CamZoomMin = fov;
        mainCameraTouchCont.CamZoomMax = fov;
        introCameraObj.GetComponent<Camera>().fieldOfView = fov;
        camera.fieldOfView = fov;

        eventManager = gameObject.GetComponent<EventManager>();

        preCurrentCameraFloor = 5;

        AllCloseMenu();

        // iPhone X layout: UI fits to width, anchors move away from the screen edges, field of
        // view widens to 70 (75 for the intro camera), and the camera's upper bound rises by 2.
        if (PlatformToolsManager.Instance.isiPhoneXDevice)
        {
            uiRoot.fitWidth = true;
            uiRoot.fitHeight = false;
            introUiRoot.fitWidth = true;
            introUiRoot.fitHeight = false;
            
            topAnchor.pixelOffset = new Vector2(0f, -100f);
            topLeftAnchor.pixelOffset = new Vector2(0f, -100f);
            topRightAnchor.pixelOffset = new Vector2(0f, -100f);

            bottomLeftAnchor.pixelOffset = new Vector2(0f, 70f);
            bottomAnchor.pixelOffset = new Vector2(0f, 70f);
            bottomRightAnchor.pixelOffset = new Vector2(0f, 70f);

            camera = mainCameraObj.GetComponent<Camera>();
            fov = 70f;

            mainCameraTouchCont.CamZoomMin = fov;
            mainCameraTouchCont.CamZoomMax = fov;
            camera.fieldOfView = fov;
            introCameraObj.GetComponent<Camera>().fieldOfView = 75f;

            mainCameraTouchCont.BoundaryMax += new Vector2(0f, 2f);
        }
        else
        {
            // Screens taller than this height-to-width ratio get the same width fit, wider field
            // of view and raised bound as the iPhone X branch, without the anchor offsets. All
            // other screens fit to height and keep 60 degrees.
            if (1.7888889f < (float)Screen.height / (float)Screen.width)
            {
                uiRoot.fitWidth = true;
                uiRoot.fitHeight = false;
                introUiRoot.fitWidth = true;
                introUiRoot.fitHeight = false;

                camera = mainCameraObj.GetComponent<Camera>();
                fov = 70f;

                mainCameraTouchCont.CamZoomMin = fov;
                mainCameraTouchCont.CamZoomMax = fov;
                camera.fieldOfView = fov;
                introCameraObj.GetComponent<Camera>().fieldOfView = 75f;

                mainCameraTouchCont.BoundaryMax += new Vector2(0f, 2f);
            }
            else
            {
                uiRoot.fitWidth = false;
                uiRoot.fitHeight = true;
                introUiRoot.fitWidth = false;
                introUiRoot.fitHeight = true;
            }
        }

        // The drill stays stopped until the Play state calls SetRunDrill.
        drillController.SetStopDrill();

        bool isActiveSFX = Prefs.GetBoolean(PrefsKeys.SettingSFX, true);
        SoundManager.Instance.SetEnableSFX(isActiveSFX);

        // Applies the saved quality choice, which sets frame rate and resolution from the oriWidth
        // and oriHeight captured above.
        ChangeQuality(Prefs.GetBoolean(PrefsKeys.isHighQuality, true));
    }

    // Use this for initialization
    void Start()
    {
        SoundManager.Instance.PlayBGM(BGMSound.LOBBY);

        // The Initialize case has no wait before its end, so the ground objects, stone list and
        // building already exist when this call returns. The unit and drill data below are
        // initialised only after that.
        StartCoroutine(SetSceneState(SceneState.Initialize));

        // Applies each saved level to its unit or drill part data before OnResetUnits and
        // OnResetDrill read that data further down.
        for (int i = 0; i < Common.MaxUnitCount; i++)
            GameDataBase.GetInstance().unitDatabase[i].InitializeData(Common.mainUserInfo.GetUnitLevel(i));

        for (int i = 0; i < Common.MaxDrillBaseCount; i++)
            GameDataBase.GetInstance().drillDatabases[DrillPartsType.Base][i].InitializeData(Common.mainUserInfo.drillLevels[(int)DrillPartsType.Base][i]);

        for (int i = 0; i < Common.MaxDrillAmpCount; i++)
            GameDataBase.GetInstance().drillDatabases[DrillPartsType.Amp][i].InitializeData(Common.mainUserInfo.drillLevels[(int)DrillPartsType.Amp][i]);

        for (int i = 0; i < Common.MaxDrillScrewCount; i++)
            GameDataBase.GetInstance().drillDatabases[DrillPartsType.Screw][i].InitializeData(Common.mainUserInfo.drillLevels[(int)DrillPartsType.Screw][i]);

        // Floor durability compounds once per floor already dug, truncated at each step. For
        // example, base 1000 at rate 0.1 gives 1100, 1210 and 1331 for floors 1 to 3.
        maxCurrentFloorDur = GameDataBase.GetInstance().groundDur;
        for (int i = 0; i < Common.mainUserInfo.currentFloor; i++)
        {
            maxCurrentFloorDur += (ulong)(maxCurrentFloorDur * GameDataBase.GetInstance().groundDurIncRate);
        }

        // Early floors listed in customFloorDurDatabase use their table durability instead. A
        // saved remaining durability of 0 or less is treated as a fresh floor and refilled.
        if (Common.mainUserInfo.currentFloor < GameDataBase.GetInstance().customFloorDurDatabase.Count)
        {
            customMaxCurrentFloorDur = GameDataBase.GetInstance().customFloorDurDatabase[Common.mainUserInfo.currentFloor].durability;

            if (Common.mainUserInfo.remainFloorDur <= 0)
            {
                Common.mainUserInfo.remainFloorDur = customMaxCurrentFloorDur;
            }
            
        }
        else
        {
            if (Common.mainUserInfo.remainFloorDur <= 0)
            {
                Common.mainUserInfo.remainFloorDur = maxCurrentFloorDur;
            }
        }

        // Storage capacity and upgrade cost compound the same way, once per storage level.
        maxStorageCount = GameDataBase.GetInstance().storageSize;
        for (int i = 0; i < Common.mainUserInfo.storageLevel; i++)
        {
            maxStorageCount += (ulong)(maxStorageCount * GameDataBase.GetInstance().storageIncRate);
        }

        upgradeStorageCost = GameDataBase.GetInstance().storageCost;
        for (int i = 0; i < Common.mainUserInfo.storageLevel; i++)
        {
            upgradeStorageCost += (ulong)(upgradeStorageCost * GameDataBase.GetInstance().storageCostIncRate);
        }

        chestOpenCoinEffect.SetActive(false);
        chestOpenDiaEffect.SetActive(false);
        chestOpenAdRewardCoinEffect.SetActive(false);
        chestOpenInMenuCoinEffect.SetActive(false);
        chestOpenInMenuDiaEffect.SetActive(false);
        autoOpenChestBoxPopup.SetActive(false);

        // Builds mining rates and drill stats from the equipped units and parts, then places the
        // last-floor marker at the current depth.
        OnResetUnits();
        OnResetDrill();

        UpdateLastGround();

        // The down BGM starts off; Update turns it on once the camera crosses below y = 0. The
        // building's ambient audio follows the BGM setting.
        mainCameraObjDownBGM.GetComponent<AudioSource>().enabled = false;
        buildingGroup.GetComponent<AudioSource>().enabled = SoundManager.Instance.isEnableBGM;
    }

    /// <summary>
    /// Stamps the quit time in UTC so that CheckRewardOffCoin can pay offline coins in the next
    /// session.
    /// </summary>
    void OnApplicationQuit()
    {
        Common.mainUserInfo.gameOffTime = System.DateTime.UtcNow.ToBinary();
        Common.mainUserInfo.SaveData();
    }

    /// <summary>
    /// Callback of the quit dialogs. It saves, disposes the process thread handles and kills the
    /// process before calling Application.Quit.
    /// </summary>
    void OnConfirmApplicationQuit()
    {
        Common.mainUserInfo.SaveData();
        ProcessThreadCollection curentThreads = Process.GetCurrentProcess().Threads;
        foreach (ProcessThread thread in curentThreads) thread.Dispose();
        Process.GetCurrentProcess().Kill();
        Application.Quit();
    }

    /// <summary>
    /// Pausing saves and stamps two times: gameOffTime for the offline coin reward, and
    /// showAdsGameOffTime for replaying mining when a video ad put the app in the background.
    /// </summary>
    void OnApplicationPause(bool flag)
    {
        if (flag)
        {
            Common.mainUserInfo.gameOffTime = System.DateTime.UtcNow.ToBinary();
            Common.mainUserInfo.SaveData();
            Common.showAdsGameOffTime = System.DateTime.UtcNow.ToBinary();
        }
        else
        {
            // Resuming pays offline rewards only once play has started; the earlier states reach
            // CheckRewardOffCoin at the end of entering Play.
            if(sceneState == SceneState.Play)
            {
                CheckRewardOffCoin();
            }
        }
    }

    /// <summary>
    /// 접속 보상 체크
    /// </summary>
    void CheckRewardOffCoin()
    {
        // When a rewarded video caused the pause, the gap is replayed as mining instead of being
        // paid as offline coins, and gameOffTime is left untouched.
        if(AdMobMediationManager.Instance.isProcessingVideoAd)
        {
            CheckShowAdsOffRunnigGame();

            return;
        }

        // Recounts the stored stones so the storage total is current before anything reads it.
        ForceTotalStoneUpdate();
        
        // long.MaxValue marks that the current absence has already been settled.
        if (Common.mainUserInfo.gameOffTime == long.MaxValue)
            return;

        TimeSpan totalRemainTime = System.DateTime.UtcNow - System.DateTime.FromBinary(Common.mainUserInfo.gameOffTime);
        // Absences shorter than a minute pay nothing, but still reach the marker reset at the end.
        if (totalRemainTime.TotalSeconds >= 60f)
        {
            // stoneTotalCount becomes the coin value of one second of mining: rate × floor ×
            // price, summed over stone types.
            double stoneTotalCount = 0;
            for (int i = 0; i < GameDataBase.GetInstance().stoneDatabase.Count; i++)
            {
                StoneData data = GameDataBase.GetInstance().stoneDatabase[i];
                stoneTotalCount += (totalMiningCountPerSec[i] * Common.mainUserInfo.currentFloor) * data.price;
            }

            // Pays 6% of that per second away, with the time capped at 86400 seconds. For example,
            // 110 per second over 2 hours gives 110 × 7200 × 0.06 = 47520 coins.
            ulong getCoin = (ulong)(stoneTotalCount * (totalRemainTime.TotalSeconds > 86400 ? 86400 : totalRemainTime.TotalSeconds) * 0.06f);
            if (getCoin <= 0)
                return;

            if (getCoin > 0)
            {
                // During the tutorial the dialog is skipped, but the coins are still added.
                if (GameManager.Instance.isTutorial == false)
                {
                    DialogController.CreateDialog(DialogController.DialogType.MB_OK,
                        StringDatabase.GetString("UI_OffRewardTitle"),
                        string.Format(StringDatabase.GetString("UI_OffReward"), (getCoin).ToShortString()),
                        null,
                        null,
                        string.Empty,
                        false,
                        string.Empty);
                }

                Common.mainUserInfo.PlusCoin((getCoin).GetShortValue(), "Off RewardCoin");
                OnUpdateDiaGold();
            }
        }

        // Marks this absence as settled, so a second resume without a new pause or quit pays
        // nothing.
        Common.mainUserInfo.gameOffTime = long.MaxValue;
    }

    /// <summary>
    /// Rebuilds totalStoneCount from the saved per-stone counts without mining anything.
    /// </summary>
    public void ForceTotalStoneUpdate()
    {
        totalStoneCount = 0;

        for (int i = 0; i < Common.MaxStoneCount; i++)
        {
            totalStoneCount += Common.mainUserInfo.stoneCounts[i];
        }
    }

    /// <summary>
    /// sceneState is written before the case runs, so Update sees the new state immediately even
    /// while the case is still waiting. Each case advances by starting another coroutine for the
    /// next state.
    /// </summary>
    IEnumerator SetSceneState(SceneState state)
    {
        sceneState = state;

        switch (state)
        {
            case SceneState.Initialize:
                {
                    // Started without waiting for it; MoreGame waits on the same initialise call
                    // again before showing its container.
                    StartCoroutine(MoreGameManager.Instance.Initialize());

                    // Creates the ten ground objects under MapGroup. They are added in creation
                    // order, so index i also starts as floor i.
                    Transform mapGroupTrans = GameObject.Find("MapGroup").transform;
                    for (int i = 0; i < MaxRenderFloorCount; i++)
                    {
                        GameObject obj = (GameObject)Common.ResourceLoad("Prefabs/Objects/Ground", FileType.prefab);
                        obj = Instantiate(obj, mapGroupTrans);

                        CaveGroundController contoller = obj.GetComponent<CaveGroundController>();
                        contoller.Initialize();

                        floorGroundConts.Add(contoller);
                    }
                    // Shows only the objects for floors already dug. floorQueue is still empty at
                    // this point, so it works on floorGroundConts.
                    ResetFloorGround();
                    
                    // isViewIntro starts true and nothing in this class sets it false, so the
                    // intro path is the one taken.
                    if (isViewIntro == false)
                    {
                        StartCoroutine(SetSceneState(SceneState.Play));

                        introPanelGroup.SetActive(false);
                        mainCameraObj.SetActive(true);
                        ingameUI.SetActive(true);
                    }
                    else
                    {
                        StartCoroutine(SetSceneState(SceneState.Intro));

                        introPanelGroup.SetActive(true);
                        mainCameraObj.SetActive(false);
                        ingameUI.SetActive(false);
                    }

                    OnUpdateDiaGold();

                    // Adds each stone's saved count onto totalStoneCount, which is 0 at scene
                    // start, while building one list row per stone.
                    totalStoneCounts.Clear();
                    for (int i = 0; i < Common.MaxStoneCount; i++)
                    {
                        totalStoneCount += Common.mainUserInfo.stoneCounts[i];

                        StoneListItemController itemContoller = (Instantiate(Common.ResourceLoad("Prefabs/UI/StoneListItem", FileType.prefab),
                            Vector3.zero, Quaternion.identity, totalStoneCountList.transform) as GameObject).GetComponent<StoneListItemController>();
                        itemContoller.gameObject.transform.localScale = new Vector3(1, 1, 1);

                        // Each row is named by its stone index; DebugAddStone parses such a name
                        // back into a stone index.
                        itemContoller.gameObject.name = i.ToString();
                        itemContoller.stoneIcon.spriteName = "Stone_" + (i).ToString();
                        itemContoller.SetValue(Common.mainUserInfo.stoneCounts[i]);
                        itemContoller.SetBG(i);

                        // NGUI binds the click by method name, so renaming OnOpenSellStoneMenu
                        // breaks every stone row's click without a compile error.
                        EventDelegate ed = new EventDelegate(this, "OnOpenSellStoneMenu");
                        EventDelegate.Add(itemContoller.GetComponent<UIButton>().onClick, ed);

                        totalStoneCounts.Add(itemContoller);
                    }
                    totalStoneCountList.repositionNow = true;
                    totalStoneCountList.Reposition();

                    // Sets the lower scroll limit from the saved depth before play begins.
                    ResetCameraBoundary();
                    _instance.OnChangeBuilding();

                    settingContainer.gdprController = gdprController;

                    eventManager.ResetEvents();
                }
                break;

            case SceneState.Intro:
                {
                    // Shows the blurred intro for 3 seconds, then over 1 second lowers blur
                    // iterations linearly from 20 to 0 (about 10 at the halfway point) before
                    // enabling the main camera.
                    blurOpt = introPanelGroup.GetComponentInChildren<Blur>();
                    blurOpt.gameObject.SetActive(true);

                    mainCameraObj.SetActive(false);
                    yield return new WaitForSeconds(3.0f);

                    float totalPlayTime = 1.0f;
                    float currentTime = 0.0f;

                    while (currentTime <= totalPlayTime)
                    {
						currentTime += Time.deltaTime;
						blurOpt.iterations = (int)Mathf.Lerp(20, 0 , currentTime / totalPlayTime);

						yield return null;
					}

                    blurOpt.gameObject.SetActive(false);

                    mainCameraObj.SetActive(true);
                    StartCoroutine(SetSceneState(SceneState.AgreeCheck));
                }
                break;

            case SceneState.AgreeCheck:
                {
                    // When the intro is skipped, consent is skipped too: ads start and play begins
                    // directly. Otherwise Korean-language devices must first tick both privacy
                    // items unless ApplyPrivate was saved, and then every device goes through
                    // OnCheckGDPR, which leads to Agree.
                    if(isViewIntro == false)
                    {
                        AdMobMediationManager.Instance.Initialize();
                        Common.GetCountryCode();
                        Common.mainUserInfo.countryCode = Common.userCountryCode;

                        ingameUI.SetActive(true);
                        StartCoroutine(SetSceneState(SceneState.Play));
                    }
                    else
                    {
                        loadingUI.SetActive(true);

                        if ("kr" == Common.GetDeviceLangByAds())
                        {
                            bool isApplyPrivate = Prefs.GetBoolean(PrefsKeys.ApplyPrivate, false);

                            if (isApplyPrivate == false)
                            {
                                applyTextDialog.SetActive(true);
                            }
                            else
                            {
                                OnCheckGDPR();
                            }
                        }
                        else
                        {
                            OnCheckGDPR();
                        }
                    }
                }
                break;

            // Registers store products, then brings up ads, in-app purchases and the country code
            // with short fixed waits between them, then enters Play.
            case SceneState.Agree:
                {
                    InAppItemIDInitialize();

                    AdMobMediationManager.Instance.Initialize();
                    yield return new WaitForSeconds(1.0f);

                    VelrovoIABManager.Instance.Initialize();
                    yield return new WaitForSeconds(0.5f);
                    
                    Common.GetCountryCode();
                    yield return new WaitForSeconds(0.5f);

                    Common.mainUserInfo.countryCode = Common.userCountryCode;

                    loadingUI.SetActive(false);
                    ingameUI.SetActive(true);
                    StartCoroutine(SetSceneState(SceneState.Play));
                }
                break;

            case SceneState.Play:
                {
                    // Starts the drill and restores each ad's availability from saved timestamps,
                    // where DateTime.MinValue means none has been recorded. It then starts the
                    // tutorial if fewer than 5 steps are cleared.
                    drillController.SetRunDrill(true);
                    CheckFirstShowMoreGame();

                    if(Common.mainUserInfo.GetShowRewardVideoTime() == DateTime.MinValue)
                    {
                        isPossibleShowRewardVideo = true;
                        rewardVideoRemainTimeLabel.gameObject.SetActive(false);
                    }
                    else
                    {
                        isPossibleShowRewardVideo = false;
                    }

                    if(Common.mainUserInfo.GetShowSpeedX2VideoTime() == DateTime.MinValue)
                    {
                        isPossibleShowSpeedX2Video = true;
                        gameSpeedX2RemainTimeLabel.gameObject.SetActive(false);
                    }
                    else
                    {
                        // A saved 2× start time is checked: UpdateSpeedX2AdsTime either resumes
                        // double speed or ends it if the window has passed.
                        UpdateSpeedX2AdsTime();
                    }

                    if (Common.mainUserInfo.tutorialClearIndex < 5)
                    {
                        tutorialController.StartTutoral();
                    }

                    // Mission setup and the offline reward wait half a second after entering Play.
                    yield return new WaitForSeconds(0.5f);
                    MissionManager.Instance.Initialize();
                    CheckRewardOffCoin();
                }
                break;
        }

        yield return null;
    }

    public void ResetCameraBoundary()
    {
        // The lower scroll limit sits 10.8 below the current floor's line; for example, floor 4
        // gives -4 × 5.5 - 10.8 = -32.8. This must be re-run whenever currentFloor changes, as
        // OnAddFloor does.
        Vector2 min = mainCameraTouchCont.BoundaryMin;
        min.y = Common.mainUserInfo.currentFloor * -FloorHeight - 10.8f;
        mainCameraTouchCont.BoundaryMin = min;
        mainCameraTouchCont.ResetCameraBoundaries();
    }

    private void Update()
    {
        // Before play, only the back key is handled, and only while the consent panel is up: an
        // open dialog handles it, otherwise a quit confirmation is created.
        if (sceneState == SceneState.AgreeCheck)
        {
            if (Input.GetKeyDown(KeyCode.Escape) == true)
            {
                if (applyTextDialog.activeInHierarchy)
                {
                    DialogController dialog = FindObjectOfType<DialogController>();

                    if (dialog != null)
                    {
                        dialog.AndroidBackKey();
                        return;
                    }
                    else
                    {
                        SoundManager.Instance.PlaySFX("sys_back_button");
                        DialogController.CreateDialogFromIntro(DialogController.DialogType.MB_OKCANCEL, StringDatabase.GetString("UI_ApplicationQuitTitle"), StringDatabase.GetString("UI_ApplicationQuitMsg"), OnConfirmApplicationQuit, null);
                        return;
                    }
                }
            }

            return;
        }

        if (sceneState != SceneState.Play)
            return;

        // On press, a UI-layer hit from the UI camera turns off camera dragging and touch input
        // for this gesture. Otherwise a hit on the drill or a unit records the press for the
        // release check.
        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit hit;
            Ray uiRay = uiCamera.ScreenPointToRay(Input.mousePosition);
            Ray cameraRay = mainCameraObj.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);

            if (Physics.Raycast(uiRay, out hit, 1 << LayerMask.NameToLayer("UI")))
            {
                if (null != hit.collider && LayerMask.NameToLayer("UI") == hit.collider.gameObject.layer)
                {
                    mainCameraTouchCont.enabled = false;
                    mainCameraObj.GetComponent<TouchInputController>().enabled = false;
                }
            }
            else if (Physics.Raycast(cameraRay, out hit))
            {
                if (null != hit.collider && LayerMask.NameToLayer("Drill") == hit.collider.gameObject.layer)
                {
                    isFirstDrillTouch = true;
                    firstTouchPos = Input.mousePosition;
                }
                else if (null != hit.collider && LayerMask.NameToLayer("Unit") == hit.collider.gameObject.layer)
                {
                    touchedUnit = hit.collider.gameObject;
                    firstTouchPos = Input.mousePosition;
                }
            }
        }

        // On release, a tap on the drill, or on the same unit, within 10 pixels of the press opens
        // its menu. The sell point, shop, chests and stone mounts act on release alone.
        if (Input.GetMouseButtonUp(0))
        {
            RaycastHit hit;
            Ray uiRay = uiCamera.ScreenPointToRay(Input.mousePosition);
            Ray cameraRay = mainCameraObj.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);

            if (Physics.Raycast(uiRay, out hit, 1 << LayerMask.NameToLayer("UI")))
            {
                if (null != hit.collider && LayerMask.NameToLayer("UI") == hit.collider.gameObject.layer)
                {
                    mainCameraTouchCont.enabled = false;
                    mainCameraObj.GetComponent<TouchInputController>().enabled = false;
                }
            }
            else if (Physics.Raycast(cameraRay, out hit))
            {
                if (isFirstDrillTouch == true && null != hit.collider && LayerMask.NameToLayer("Drill") == hit.collider.gameObject.layer && Vector3.Distance(firstTouchPos, Input.mousePosition) < 10)
                {
                    OnOpenDrillMenu();
                }
                else if (touchedUnit == hit.collider.gameObject && null != hit.collider && LayerMask.NameToLayer("Unit") == hit.collider.gameObject.layer && Vector3.Distance(firstTouchPos, Input.mousePosition) < 10)
                {
                    OnOpenUnitMenu();
                }
                else if (null != hit.collider && LayerMask.NameToLayer("SellStone") == hit.collider.gameObject.layer)
                {
                    OnOpenSellStoneMenu();
                }
                else if (null != hit.collider && LayerMask.NameToLayer("PremiumShop") == hit.collider.gameObject.layer)
                {
                    OnShop();
                }
                else if (null != hit.collider && LayerMask.NameToLayer("Chest") == hit.collider.gameObject.layer)
                {
                    OnOpenChest(hit.collider.gameObject);
                }
                else if (null != hit.collider && LayerMask.NameToLayer("StoneMount") == hit.collider.gameObject.layer)
                {
                    hit.collider.gameObject.GetComponent<StoneMountController>().OnJackingStoneMount(hit.point);
                }

                firstTouchPos = Vector3.zero;
            }

            // Camera control and touch state are restored on every release, whatever was hit.
            mainCameraTouchCont.enabled = true;
            touchedUnit = null;
            isFirstDrillTouch = false;
            mainCameraObj.GetComponent<TouchInputController>().enabled = true;
        }

        // Boost cycle: while cooling down, the gauge drains from full; at zero the boost turns on
        // for boostMaxTime. For example, cool time 10 with 4 seconds left shows a fill of 0.4.
        if (!isBoostTime)
        {
            boostRemainCoolTime -= Time.deltaTime;
            drillHitGage.fillAmount = boostRemainCoolTime / boostMaxCoolTime;
            if (boostRemainCoolTime <= 0)
            {
                drillHitGage.color = NGUIMath.HexToColor(0xFF7272FF);
                isBoostTime = true;
                boostRemainTime = boostMaxTime;
                drillController.SetBoostEffect(true);
                boostIconEffect.SetActive(true);
            }
        }
        else
        {
            boostRemainTime -= Time.deltaTime;
            // Fill is the elapsed fraction of the boost; for example, a 5-second boost with 2
            // seconds left gives (5 - 2) / 5 = 0.6. When it runs out, the cooldown restarts.
            drillHitGage.fillAmount = (boostMaxTime - boostRemainTime) / boostMaxTime;
            if (boostRemainTime <= 0)
            {
                drillHitGage.color = NGUIMath.HexToColor(0x6DE1FFFF);
                isBoostTime = false;
                boostRemainCoolTime = boostMaxCoolTime;
                drillController.SetBoostEffect(false);
                boostIconEffect.SetActive(false);
            }
        }

        // Economy tick, run about once per second of scaled time.
        if (remainUpdateTime < 0)
        {
            // At capacity no stones are added. The sell prompt is raised once, and only while the
            // sell menu is closed.
            if (totalStoneCount >= maxStorageCount)
            {
                totalStoneCount = maxStorageCount;

                if (sellStoneMenu.gameObject.activeInHierarchy == false && isShowSellDialog == false)
                {
                    DialogController.CreateDialog(DialogController.DialogType.MB_OKCANCEL,
                     StringDatabase.GetString("UI_DialogTitleMessage"),
                 StringDatabase.GetString("UI_FullFactoryDesc"),
                     OnOpenSellStoneMenu,
                     null);
                    isShowSellDialog = true;
                }
            }
            else
            {
                // Below capacity, each stone type gains rate × current floor per tick, and
                // totalStoneCount is rebuilt from the saved counts as it goes.
                totalStoneCount = 0;
                oneTimeMiningCount = 0;
                for (int i = 0; i < Common.MaxStoneCount; i++)
                {
                    if (totalMiningCountPerSec[i] > 0)
                    {
                        // The fractional part collects in remainMiningCountPerSec. For example,
                        // rate 0.3 at floor 5 gives 1.5: the first tick adds 1 and carries 0.5,
                        // the next adds 1 + 1 = 2 and the carry drops back to 0.
                        float count = totalMiningCountPerSec[i] * Common.mainUserInfo.currentFloor;
                        remainMiningCountPerSec[i] += (count - (int)count);
                        

                        Common.mainUserInfo.stoneCounts[i] += (ulong)count + (ulong)remainMiningCountPerSec[i];
                        // The mission total is raised only while the result stays at or below
                        // Common.maxStoneCount.
                        if (Common.mainUserInfo.missionTotalMiningCount + (ulong)count + (ulong)remainMiningCountPerSec[i] <= Common.maxStoneCount)
                        {
                            Common.mainUserInfo.missionTotalMiningCount += (ulong)count + (ulong)remainMiningCountPerSec[i];
                        }

                        // For an active MiningCount daily mission, the same gain is counted down
                        // from dailyMissionSuccessValue, and the mission is checked once the value
                        // reaches 0.
                        if (Common.mainUserInfo.dailyMissionState <= 0)
                        {
                            if (Common.mainUserInfo.dailyMissionSuccessValue > 0 && MissionManager.Instance.dailyMissionData != null)
                            {
                                if (MissionManager.Instance.dailyMissionData.type == DailyMissionType.MiningCount)
                                {
                                    Common.mainUserInfo.dailyMissionSuccessValue -= (ulong)count + (ulong)remainMiningCountPerSec[i];
                                    if (Common.mainUserInfo.dailyMissionSuccessValue <= 0)
                                    {
                                        MissionManager.Instance.CheckDailyData(DailyMissionType.MiningCount);
                                    }
                                }
                            }
                        }

                        // Once the carry's whole part has been paid out, it is removed and only
                        // the fraction is kept.
                        if (remainMiningCountPerSec[i] >= 1f)
                        {
                            remainMiningCountPerSec[i] -= (int)remainMiningCountPerSec[i];
                        }

                        // Sums this tick's rate × floor including fractions, rather than the whole
                        // stones actually added.
                        oneTimeMiningCount += count;
                    }

                    totalStoneCount += Common.mainUserInfo.stoneCounts[i];

                    totalStoneCounts[i].SetValue(Common.mainUserInfo.stoneCounts[i]);
                }
                
                // Looks for a drill part that can be unlocked. j = type % 3 starts at 2 and then
                // wraps to 0 and 1. Within a type, only the first locked part whose frontLevel the
                // previous part has reached is considered. The first affordable one sets the alarm
                // sprite: 0 uses Base_, 1 Amp_, 2 Drill_.
                var drillDatas = GameDataBase.GetInstance().drillDatabases;
                int openIndex = -1, openType = -1;
                newDrillBuyAlarm_UI.SetActive(false);

                for (int type = 2; type < drillDatas.Count + 3; type++)
                {
                    int j = type % 3; // start at 2 : screwArray
                    var drillArray = drillDatas[(DrillPartsType)j];

                    for (int i = 0; i < drillArray.Count; i++)
                    {
                        if (Common.mainUserInfo.drillLevels[j][i] > 0) // 도스리가 0인 상태
                            continue;

                        if (drillArray[i].frontLevel > Common.mainUserInfo.drillLevels[j][i-1]) // 도스리 0/ 이전 드릴이 3강화가 아님
                            break;

                        var drillData = drillArray[i];
                        // A part counts as unlockable when the saved count of its openStoneType
                        // reaches openStoneCnt.
                        if (drillData.openStoneCnt <= Common.mainUserInfo.stoneCounts[drillData.openStoneType])
                        {
                            openType = j;
                            openIndex = i;
                            break;
                        }
                    }

                    if (openType != -1)
                    {
                        string str = "Base_";

                        if (openType == 1)
                            str = "Amp_";
                        else if (openType == 2)
                            str = "Drill_";

                        newDrillBuyAlarm_UI.transform.Find("DrillMask/DrillSprite").GetComponent<UISprite>().spriteName = str + openIndex.ToString();
                        newDrillBuyAlarm_UI.SetActive(true);
                        break;
                    }
                }
                
                // Coming out of the full state after the sell prompt rebuilds the mining rates
                // once.
                if (isShowSellDialog)
                    OnResetUnits();

                isShowSellDialog = false;
            }

            // Storage gauge: whole percent and fraction are shown in separate labels. For example,
            // 1234 of 5000 is 24.68%, shown as "24" and ".68".
            if (totalStoneCount >= maxStorageCount)
            {
                currentFrontStoragePerLabel.text = "100";
                currentRearStoragePerLabel.text = string.Empty;
            }
            else
            {
                float percent = (float)((double)totalStoneCount / (double)maxStorageCount) * 100f;

                // The fraction is capped at 0.99 so it never rounds up to read as a full unit.
                float rearPercent = Mathf.Min(percent - (int)percent, 0.99f);
                currentFrontStoragePerLabel.text = ((int)percent).ToString();
                currentRearStoragePerLabel.text = rearPercent.ToString(".##");
            }

            remainUpdateTime = 1;
        }

        remainUpdateTime -= Time.deltaTime;

        // Normal play drains durability by totalDrillPower per scaled second. The tutorial's
        // fast-drill mode empties floor 0 in about 2.2 seconds. The drill-stop mode drains
        // nothing.
        if (tutorialController.isTutorialDrillStop == false && tutorialController.isTutorialFastDrill == false)
        {
            Common.mainUserInfo.remainFloorDur -= totalDrillPower * Time.deltaTime;
        }
        else if (tutorialController.isTutorialDrillStop == false && tutorialController.isTutorialFastDrill == true)
        {
            if (Common.mainUserInfo.currentFloor == 0)
            {
                Common.mainUserInfo.remainFloorDur -= ((float)GameDataBase.GetInstance().customFloorDurDatabase[0].durability / 2.2f) * Time.deltaTime;
            }
        }

        // Cast to long, so any remainder below 1 counts as broken; for example, 0.7 casts to 0.
        if ((long)Common.mainUserInfo.remainFloorDur <= 0)
        {
            OnAddFloor();
            UpdateLastGround();
        }



        float currentPercent = 0;

        // Floors 0 to 9 measure progress against the custom table durability; deeper floors
        // measure against the compounded value.
        if (Common.mainUserInfo.currentFloor <= 9)
        {
            currentPercent = ((float)Common.mainUserInfo.remainFloorDur / customMaxCurrentFloorDur);
        }
        else
        {
            currentPercent = ((float)Common.mainUserInfo.remainFloorDur / maxCurrentFloorDur);
        }

        // The driller moves from y 2.0 at full durability down to -3.7 when empty, offset by the
        // floor's depth. For example, half durability on floor 2 gives -0.85 - 11 = -11.85.
        Vector3 pos = drillerObject.transform.localPosition;
        pos.y = Mathf.Lerp(-3.7f, 2.0f, currentPercent);
        pos.y += Common.mainUserInfo.currentFloor * -FloorHeight;
        drillerObject.transform.localPosition = pos;

        // The three bottom pieces break once each as durability falls below 90%, 60% and 40%.
        // OnAddFloor and ResetFloorGround restore them.
        if (currentPercent < 0.9f && lastFloorObject.transform.Find("GroundBottom/0").gameObject.activeInHierarchy)
        {
            // Turning the effect off and on again restarts it even if it is still playing.
            groundHit.SetActive(false);
            groundHit.SetActive(true);
            drillController.PlayExplotionSound();
            lastFloorObject.transform.Find("GroundBottom/0").gameObject.SetActive(false);
        }
        if(currentPercent < 0.6f && lastFloorObject.transform.Find("GroundBottom/1").gameObject.activeInHierarchy)
        {
            groundHit.SetActive(false);
            groundHit.SetActive(true);
            drillController.PlayExplotionSound();
            lastFloorObject.transform.Find("GroundBottom/1").gameObject.SetActive(false);
        }
        if(currentPercent < 0.4f && lastFloorObject.transform.Find("GroundBottom/2").gameObject.activeInHierarchy)
        {
            groundHit.SetActive(false);
            groundHit.SetActive(true);
            drillController.PlayExplotionSound();
            lastFloorObject.transform.Find("GroundBottom/2").gameObject.SetActive(false);
        }

        if (isFollowLastFloor == true)
        {
            mainCameraTouchCont.cameraScrollVelocity = new Vector3(0, 20f, 0);
        }

        // Follow mode is on when the view's bottom is at or below the lower bound. The view's
        // bottom is taken as 10.8 below the camera, plus 2 more when the UI fits to width.
        isFollowLastFloor = mainCameraObj.transform.position.y - (uiRoot.fitWidth == true ? 2f : 0) - 10.8f <= mainCameraTouchCont.BoundaryMin.y;
        UpdateFloor();
        
        
        currentUnderDistanceDotFrontLabel.text = Common.mainUserInfo.currentFloor.ToString();
        // Depth label: floor number plus the dug fraction of the current floor, capped at .99 so
        // it never reads as the next floor. For example, 25% durability left shows ".75".
        float currentPercent2 = 1 - currentPercent;
        if (currentPercent2 >= 0.99)
            currentPercent2 = 0.99f;

        currentUnderDistanceDotRearLabel.text = string.Format("{0:#.00}", currentPercent2);
        // The jump-up button shows while the camera is below y 2.5; the jump-down button shows
        // while the camera is more than 20 above the lower bound.
        topFloorMoveButton.SetActive(mainCameraObj.transform.position.y < 2.5f);
        bottomFloorMoveButton.SetActive(mainCameraObj.transform.position.y > mainCameraTouchCont.BoundaryMin.y + 20f);
        floorMoveBottonsGrid.repositionNow = true;

        Common.mainUserInfo.totalPlayTime += Time.deltaTime;
        if(mainCameraObj.transform.position.y > 0 && isPlayDownBGM)
        {
            isPlayDownBGM = false;
            if(SoundManager.Instance.isEnableBGM)
                mainCameraObjDownBGM.GetComponent<AudioSource>().enabled = false;
        }
        else if(mainCameraObj.transform.position.y < 0 && isPlayDownBGM == false)
        {
            isPlayDownBGM = true;
            if (SoundManager.Instance.isEnableBGM)
                mainCameraObjDownBGM.GetComponent<AudioSource>().enabled = true;
        }

        // The back key closes the topmost open item in this order: dialog, more-game container,
        // GDPR panels, language picker, settings, shop, drill, sell, unit (its info dialog first),
        // total info, mission. With nothing open it asks to quit. It is ignored while loading or
        // while an interstitial plays.
        if (Input.GetKeyDown(KeyCode.Escape) == true)
        {
            if (loadingUI.activeInHierarchy || AdMobMediationManager.Instance.isPlayInterstitial)
                return;

            DialogController dialog = FindObjectOfType<DialogController>();
            MoreGameContainer moreGameContainer = FindObjectOfType<MoreGameContainer>();

            if (dialog != null)
            {
                dialog.AndroidBackKey();
                return;
            }else if(moreGameContainer != null)
            {
                SoundManager.Instance.PlaySFX("sys_back_button");
                moreGameContainer.OnClose();
            }
            else if (settingContainer.gdprController.settingGDPRAppCloseObject.activeInHierarchy)
            {
                SoundManager.Instance.PlaySFX("sys_back_button");
                settingContainer.gdprController.OnClickCloseAppQuit();
            }
            else if (settingContainer.gdprController.settingGDPRCheckObject.activeInHierarchy)
            {
                SoundManager.Instance.PlaySFX("sys_back_button");
                settingContainer.gdprController.OnCloseSettingGDPRCheckObject();
            }
            else if (settingContainer.languageTypeSelect.gameObject.activeInHierarchy)
            {
                SoundManager.Instance.PlaySFX("sys_back_button");
                settingContainer.OnCloseLanguageTypeSelect();
            }
            else if (settingContainer.gameObject.activeInHierarchy)
            {
                SoundManager.Instance.PlaySFX("sys_back_button");
                settingContainer.OnClickCloseSetting();
            }
            else if (premiumShopMenu.gameObject.activeInHierarchy)
            {
                SoundManager.Instance.PlaySFX("sys_back_button");
                premiumShopMenu.CloseButton();
            }
            else if (drillMenu.activeInHierarchy)
            {
                SoundManager.Instance.PlaySFX("sys_back_button");
                drillMenu.GetComponent<DrillUpgradeMenuController>().CloseButton();
            }
            else if (sellStoneMenu.activeInHierarchy)
            {
                SoundManager.Instance.PlaySFX("sys_back_button");
                sellStoneMenu.GetComponent<SellStonMenuController>().CloseButton();
            }
            else if (unitMenu.activeInHierarchy)
            {
                UnitUpgradeMenuController unitMenuController = unitMenu.GetComponent<UnitUpgradeMenuController>();
                SoundManager.Instance.PlaySFX("sys_back_button");

                if (unitMenuController.unitInfoDialog.activeInHierarchy)
                {
                    unitMenuController.unitInfoDialog.GetComponent<UnitInfoDialogController>().CloseButton();
                }
                else
                {
                    unitMenuController.CloseButton();
                }
            }
            else if (totalInfoMenu.activeInHierarchy)
            {
                SoundManager.Instance.PlaySFX("sys_back_button");
                totalInfoMenu.GetComponent<TotalDataDialogController>().CloseButton();
            }
            else if(missionController.gameObject.activeInHierarchy)
            {
                SoundManager.Instance.PlaySFX("sys_back_button");
                missionController.OnClose();
            }
            else
            {
                SoundManager.Instance.PlaySFX("sys_back_button");
                DialogController.CreateDialog(DialogController.DialogType.MB_OKCANCEL, 
                    StringDatabase.GetString("UI_ApplicationQuitTitle"), 
                    StringDatabase.GetString("UI_ApplicationQuitMsg"), 
                    OnConfirmApplicationQuit, 
                    null,
                    string.Empty,
                    true,
                    string.Empty);
            }
        }

        // When a digging event bonus starts or stops, the rates are rebuilt and the rest of the
        // frame is skipped, including the shop timers below.
        if (!isDiggingEvent && eventManager.GetDiggingAddPerb() != 0)
        {
            OnResetUnits();
            isDiggingEvent = true;
            return;
        }
        else if (isDiggingEvent && eventManager.GetDiggingAddPerb() == 0)
        {
            OnResetUnits();
            isDiggingEvent = false;
            return;
        }

        // When a mining bonus starts, a Mining_STOP event also stops the drill; when the bonus
        // ends, the drill restarts. Each change also ends the frame early.
        if (!isMinningEvent && eventManager.GetMinningAddPerb() != 0)
        {
            if (eventManager.currentEventData != null && eventManager.currentEventData.eventType == GameEventType.Mining_STOP)
            {
                drillController.SetStopDrill();
            }
            isMinningEvent = true;
            return;
        }
        else if (isMinningEvent && eventManager.GetMinningAddPerb() == 0)
        {
            drillController.SetRunDrill(true);
            isMinningEvent = false;
            return;
        }

        // Shop item timers count unscaled time, so the 2× speed window does not make them run out
        // faster.
        float deltaTime = Time.unscaledDeltaTime;

        if (Common.mainUserInfo.shopDiggingUPRemainTime > 0)
        {
            Common.mainUserInfo.shopDiggingUPRemainTime -= deltaTime;
        }
        else
        {
            // float.MinValue marks an expired timer, so the rates are rebuilt once when the
            // digging item runs out and not on every later frame.
            if(Common.mainUserInfo.shopDiggingUPRemainTime != float.MinValue)
                _instance.OnResetUnits();

            Common.mainUserInfo.shopDiggingUPRemainTime = float.MinValue;
        }

        if (Common.mainUserInfo.shopDrillUPRemainTime > 0)
        {
            Common.mainUserInfo.shopDrillUPRemainTime -= deltaTime;
        }
        else
        {
            Common.mainUserInfo.shopDrillUPRemainTime = float.MinValue;
        }

        if (Common.mainUserInfo.shopOpenChestRemainTime > 0)
        {
            Common.mainUserInfo.shopOpenChestRemainTime -= deltaTime;
        }
        else
        {
            Common.mainUserInfo.shopOpenChestRemainTime = float.MinValue;
        }
    }

    /// <summary>
    /// The StackMining leaderboard and achievements are pushed at most every 600 seconds of game
    /// time while connected, with the first push on the first connected FixedUpdate.
    /// </summary>
    private float UpdateLeaderBoardNextTime = 0f;
    private float UpdateLeaderBoardTimeLeft = 600f;

    /// <summary>
    /// Ad timers are polled here only while their video is on cooldown or the 2× window is running.
    /// </summary>
    void FixedUpdate()
    {
        if(isPossibleShowSpeedX2Video == false)
        {
            UpdateSpeedX2AdsTime();
        }

        if(isPossibleShowRewardVideo == false)
        {
            UpdateRewardAdsTime();
        }

        if (Time.time > UpdateLeaderBoardNextTime && UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.CONNECTED)
        {
            UpdateLeaderBoardNextTime = Time.time + UpdateLeaderBoardTimeLeft;
            SocialManager.Instance.UpdateLeaderBoard(SocialAchievementType.StackMining);
            SocialManager.Instance.UpdateAchievementDatas(SocialAchievementType.StackMining);
        }
    }

    /// <summary>
    /// The window ends gameSpeedX2KeepTime minutes after the saved start. Inside it, this shows the
    /// time left as mm:ss, locks the button and keeps timeScale at 2 or more.
    /// </summary>
    void UpdateSpeedX2AdsTime()
    {
        System.DateTime showVideoTime = Common.mainUserInfo.GetShowSpeedX2VideoTime();
        System.DateTime checkTime;

        checkTime = showVideoTime.AddMinutes(Common.gameSpeedX2KeepTime);

        TimeSpan diffTime = checkTime - System.DateTime.UtcNow;

        // With no minutes or seconds left, EndGameSpeedX2 restores normal speed and the button.
        if (diffTime.Minutes <= 0 && diffTime.Seconds <= 0)
        {
            EndGameSpeedX2();
            return;
        }

        gameSpeedX2RemainTimeLabel.text = string.Format("{0:D2}:{1:D2}", diffTime.Minutes, diffTime.Seconds);
        if (isPossibleShowSpeedX2Video)
        {
            isPossibleShowSpeedX2Video = false;
        }

		if(gameSpeedX2RemainTimeLabel.gameObject.activeInHierarchy == false)
		{
			gameSpeedX2RemainTimeLabel.gameObject.SetActive(true);
		}

		if (gameSpeedX2Button.GetComponent<UIButton>().enabled == true)
		{
			gameSpeedX2Button.GetComponent<UIButton>().enabled = false;
		}

		// Re-applies 2× if timeScale is below it while the window is still open, for example when
		// Play resumes a saved boost.
		if (Time.timeScale < 2f)
			Time.timeScale = 2f;
	}

    /// <summary>
    /// The cooldown lasts timePerRewardVideo minutes from the last paid video. During it the label
    /// counts down and OnViewADRewardCoin refuses.
    /// </summary>
    void UpdateRewardAdsTime()
    {
        System.DateTime showVideoTime = Common.mainUserInfo.GetShowRewardVideoTime();
        System.DateTime checkTime;

        checkTime = showVideoTime.AddMinutes(GameDataBase.GetInstance().timePerRewardVideo);

        TimeSpan diffTime = checkTime - System.DateTime.UtcNow;

        if (diffTime.Minutes <= 0 && diffTime.Seconds <= 0)
        {
            isPossibleShowRewardVideo = true;
            rewardVideoRemainTimeLabel.gameObject.SetActive(false);
            return;
        }

        isPossibleShowRewardVideo = false;
        rewardVideoRemainTimeLabel.text = string.Format("{0:D2}:{1:D2}", diffTime.Minutes, diffTime.Seconds);
        rewardVideoRemainTimeLabel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Camera floor at the last window update; -1 means the camera is above ground.
    /// </summary>
    int lastUpdateFloor = -1;
    private void UpdateFloor_New()
    {
        int currnetFloor = -1;

        if (mainCameraObj.transform.position.y < 0)
        {
            currnetFloor = Mathf.Abs((int)(mainCameraObj.transform.position.y / FloorHeight));
        }
        else
        {
            return;
        }

        if (lastUpdateFloor == currnetFloor || currnetFloor == Common.mainUserInfo.currentFloor)
        {
            return;
        }

        for (int i = 0; i < MaxRenderFloorCount; i++)
        {
            CaveGroundController contoller = floorGroundConts[i];
            int currentResetIndex = currnetFloor - RenderFloorFirstView + i;

            if (currentResetIndex < 0 || currentResetIndex >= Common.mainUserInfo.currentFloor)
            {
                contoller.gameObject.SetActive(false);
            }
            else
            {
                contoller.gameObject.SetActive(true);
                contoller.ResetFloor(currentResetIndex);

                if(isNewFloorOpen == true && contoller.floorIndex == Common.mainUserInfo.currentFloor - 1)
                {
                    contoller.NewOpenCave();
                    isNewFloorOpen = false;
                }
            }
        }

        lastUpdateFloor = currnetFloor;

        topOneFloorObject.SetActive(Common.mainUserInfo.currentFloor == 0);
        topOneFloorObjectNormal.SetActive(Common.mainUserInfo.currentFloor != 0);
    }
    
    /// <summary>
    /// Holds the ten ground objects in top-to-bottom order. UpdateFloor rotates it as the camera
    /// moves, so entry 0 holds the highest rendered floor.
    /// </summary>
    List<CaveGroundController> floorQueue = new List<CaveGroundController>();
    void UpdateFloor()
    {
        // Filled on the first call from floorGroundConts, with each object starting on floor index
        // i.
        if(floorQueue.Count == 0)
        {
            for(int i = 0; i < MaxRenderFloorCount; i++)
            {
                floorQueue.Add(floorGroundConts[i]);
                floorGroundConts[i].ResetFloor(i);
            }
        }

        topOneFloorObject.SetActive(Common.mainUserInfo.currentFloor == 0);
        topOneFloorObjectNormal.SetActive(Common.mainUserInfo.currentFloor != 0);

        // Camera floor from its height: y -12 gives floor 2 (12 / 5.5, truncated). Any height at
        // or above 0 leaves -1.
        int currentFloor = -1;
        if (mainCameraObj.transform.position.y < 0)
        {
            currentFloor = Mathf.Abs((int)(mainCameraObj.transform.position.y / FloorHeight));
        }

        if(lastUpdateFloor == currentFloor)
        {
            return;
        }

        // Going back above ground sends the window back to the top floors.
        if(currentFloor == -1)
        {
            lastUpdateFloor = -1;
            ResetFloorGround();
            return;
        }

        // Moving down near the surface keeps the window on floors 0 to 9. Deeper, the top object
        // moves to the bottom and takes floor currentFloor + 5. A jump of more than one floor
        // refills the whole window starting from currentFloor - 4.
        if (lastUpdateFloor < currentFloor)
        {
            if(currentFloor < RenderFloorFirstView)
            {
                for (int i = 0; i < MaxRenderFloorCount; i++)
                {
                    floorQueue[i].ResetFloor(i);
                }

                lastUpdateFloor = currentFloor;
                return;
            }
            else
            {
                CaveGroundController contoller = floorQueue[0];
                floorQueue.RemoveAt(0);
                floorQueue.Insert(floorQueue.Count, contoller);
                contoller.ResetFloor(currentFloor + 5);
            }

            if(currentFloor - lastUpdateFloor > 1)
            {
                for(int i = 0; i < MaxRenderFloorCount; i++)
                {
                    floorQueue[i].ResetFloor(((currentFloor + 1) - RenderFloorFirstView) + i);
                }
            }

            lastUpdateFloor = currentFloor;
        }
        else if(lastUpdateFloor > currentFloor)
        {
            // Moving up does nothing below camera floor 4. Otherwise the bottom object moves to
            // the top as floor currentFloor - 4, and a jump of more than one floor refills the
            // window.
            if (currentFloor < 4)
            {
                return;
            }

            CaveGroundController contoller = floorQueue[9];
            floorQueue.RemoveAt(9);
            floorQueue.Insert(0, contoller);
            contoller.ResetFloor((currentFloor + 1) - RenderFloorFirstView);

            if (lastUpdateFloor - currentFloor > 1)
            {
                for (int i = 0; i < MaxRenderFloorCount; i++)
                {
                    floorQueue[i].ResetFloor(((currentFloor + 1) - RenderFloorFirstView) + i);
                }
            }

            lastUpdateFloor = currentFloor;
        }
    }

    /// <summary>
    /// 지층 on/off 및 on된 지층 랜덤 타입 할당
    /// </summary>
    void ResetFloorGround()
    {
        // Once the window has recycled the objects, entry i of floorQueue is the one on floor i.
        List<CaveGroundController> grounds = floorQueue.Count == 0 ? floorGroundConts : floorQueue;
        // Only floors above the current one are dug, so objects 0 to currentFloor - 1 are
        // re-initialised and shown and the rest are hidden. For example, currentFloor 3 shows
        // objects 0, 1 and 2.
        for (int i = 0; i < MaxRenderFloorCount; i++)
        {
            if (i < Common.mainUserInfo.currentFloor)
            {
                grounds[i].Initialize(false);
            }

            grounds[i].gameObject.SetActive(i < Common.mainUserInfo.currentFloor);
        }

        preCurrentCameraFloor = 5;

        // Restores all three bottom pieces on the floor being drilled.
        lastFloorObject.transform.Find("GroundBottom/0").gameObject.SetActive(true);
        lastFloorObject.transform.Find("GroundBottom/1").gameObject.SetActive(true);
        lastFloorObject.transform.Find("GroundBottom/2").gameObject.SetActive(true);
    }

    /// <summary>
    /// 마지막 지층 정보 갱신 ( 마지막 지층 번호 및 3종류의 다이아 갱신처리 )
    /// </summary>
    void UpdateLastGround()
    {
        // The marker shows the floor being drilled as a one-based number, so currentFloor 0 reads
        // 1. The marker object sits on that floor's line.
        lastFloorObject.transform.Find("Marker/ModelNumber").GetComponent<ModelNumberController>().SetNumber(Common.mainUserInfo.currentFloor + 1);
        lastFloorObject.transform.localPosition = new Vector3(0, -FloorHeight * Common.mainUserInfo.currentFloor, 0);
    }

    /// <summary>
    /// 지층 addfloor처리
    /// </summary>
    public void OnAddFloor()
    {
        // Plays the open effect on the line of the next floor. For example, floor 3 opens at -5.5
        // × 3 - 5.5 = -22.
        groundHit.SetActive(false);
        openFloorEffect.SetActive(false);
        openFloorEffect.transform.localPosition = new Vector3(0, -FloorHeight * Common.mainUserInfo.currentFloor - FloorHeight, 0);
        openFloorEffect.SetActive(true);

        // The increment comes before the bounds, marker and durability updates, so they all use
        // the new floor.
        Common.mainUserInfo.currentFloor++;
        ResetCameraBoundary();
        UpdateLastGround();

        openBlindEffect.SetActive(false);
        openUpperBlindEffect.SetActive(false);
        UIHelper.ResetForwardTweener(openUpperBlindEffect, true);
        openUpperBlindEffect.SetActive(true);

        lastFloorObject.transform.Find("GroundBottom/0").gameObject.SetActive(true);
        lastFloorObject.transform.Find("GroundBottom/1").gameObject.SetActive(true);
        lastFloorObject.transform.Find("GroundBottom/2").gameObject.SetActive(true);

        isNewFloorOpen = true;
        // While following the bottom, the camera also drops by 1 unit.
        mainCameraObj.transform.position += new Vector3(0, isFollowLastFloor == true ? -1f : 0, 0);

        // The compounded value grows on every new floor, even while the table supplies the actual
        // durability. This keeps it equal to what Start computes for the same floor.
        maxCurrentFloorDur += (ulong)(maxCurrentFloorDur * GameDataBase.GetInstance().groundDurIncRate);

        // A new floor starts at full durability: from the custom table when the floor is listed,
        // otherwise from the compounded value.
        if (Common.mainUserInfo.currentFloor < GameDataBase.GetInstance().customFloorDurDatabase.Count)
        {
            customMaxCurrentFloorDur = GameDataBase.GetInstance().customFloorDurDatabase[Common.mainUserInfo.currentFloor].durability;
            Common.mainUserInfo.remainFloorDur = customMaxCurrentFloorDur;
        }
        else
        {
            Common.mainUserInfo.remainFloorDur = maxCurrentFloorDur;
        }

        if (premiumShopMenu.gameObject.activeInHierarchy == true)
        {
            premiumShopMenu.SetItem();
        }

        MissionManager.Instance.CheckSingleMissionData(MissionType.Distance);
        if(Common.mainUserInfo.dailyMissionState <= 0)
        {
            if (MissionManager.Instance.dailyMissionData != null && MissionManager.Instance.dailyMissionData.type == DailyMissionType.Distance)
            {
                MissionManager.Instance.CheckDailyData(DailyMissionType.Distance);
            }
        }

        // The review prompt is shown once, the first time the reached floor meets
        // showReviewPopupStageClearIndex. The count is stored before the dialog opens.
        if (Prefs.GetInt(PrefsKeys.ReviewPopupShowCount, 0) <= 0 && Common.mainUserInfo.currentFloor >= GameDataBase.GetInstance().showReviewPopupStageClearIndex)
        {
            Prefs.SetInt(PrefsKeys.ReviewPopupShowCount, Prefs.GetInt(PrefsKeys.ReviewPopupShowCount, 0) + 1);
            DialogController.CreateDialog(DialogController.DialogType.MB_OKCANCEL,
                StringDatabase.GetString("UI_ReviewTitle"),
                StringDatabase.GetString("UI_ReviewDesc"),
                OnReviewWrite,
                null);
        }

        if (SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.CONNECTED)
        {
            SocialManager.Instance.UpdateAchievementDatas(SocialAchievementType.TotalFloor);
            SocialManager.Instance.UpdateLeaderBoard(SocialAchievementType.TotalFloor);
        }

        eventManager.CheckFloorEvent();

        ExtraSDKManager.Instance.LogEvent("depth", "stage", BuyType.Size, Common.mainUserInfo.currentFloor.ToString() + "km");

        // Finds the ground object now holding the floor just broken and plays its opening.
        for (int i = 0; i < MaxRenderFloorCount; i++)
        {
            if (floorQueue[i].floorIndex == Common.mainUserInfo.currentFloor - 1)
            {
                floorQueue[i].gameObject.SetActive(true);
                floorQueue[i].ResetFloor(floorQueue[i].floorIndex);
                floorQueue[i].NewOpenCave();
            }
        }

        // Reaching floor 10 or 15 sets the chest or stone-mount tutorial flag and resets every
        // ground object on its current floor.
        if(Common.mainUserInfo.currentFloor == 10 || Common.mainUserInfo.currentFloor == 15)
        {
            if (Common.mainUserInfo.currentFloor == 10)
            {
                Common.isStartTutorialCreateChest = true;
            }
            else if (Common.mainUserInfo.currentFloor == 15)
            {
                Common.isStartTutorialCreateStoneMount = true;
            }

            for (int i = 0; i < floorGroundConts.Count; i++)
            {
                floorGroundConts[i].ResetFloor(floorGroundConts[i].floorIndex);
            }
            UpdateLastGround();
        }
    }

    /// <summary>
    /// up버튼 put
    /// </summary>
    public void OnMoveTopFloor()
    {
        // Jumps the camera above ground at y 2.5, stops scrolling, and resets the window to floors
        // 0 to 9.
        if (tutorialController.scroll_BG.activeInHierarchy == true)
            return;

        isFollowLastFloor = false;
        mainCameraObj.transform.localPosition = new Vector3(mainCameraObj.transform.localPosition.x, 2.5f, mainCameraObj.transform.localPosition.z);
        mainCameraTouchCont.cameraScrollVelocity = Vector2.zero;

        for (int i = 0; i < MaxRenderFloorCount; i++)
        {
            floorQueue[i].ResetFloor(i);
        }
    }

    /// <summary>
    /// down버튼 puts
    /// </summary>
    public void OnMoveBottomFloor()
    {
        if (tutorialController.scroll_BG.activeInHierarchy == true || isFollowLastFloor == true)
            return;

        // Jumps to 20 below the floor being drilled; for example, floor 4 gives y -47.5. The
        // window is filled starting from currentFloor - 5.
        mainCameraObj.transform.localPosition = new Vector3(mainCameraObj.transform.localPosition.x, -(Common.mainUserInfo.currentFloor + 1) * FloorHeight - 20f, mainCameraObj.transform.localPosition.z);
        mainCameraTouchCont.cameraScrollVelocity = Vector2.zero;
        
        for (int i = 0; i < MaxRenderFloorCount; i++)
        {
            floorQueue[i].ResetFloor(Common.mainUserInfo.currentFloor - RenderFloorFirstView + i);
        }
    }

    /// <summary>
    /// 건물 변경
    /// </summary>
    public void OnChangeBuilding()
    {
        for (int i = 0; i < buildings.Length; i++)
        {
            buildings[i].SetActive(false);
        }
        // Building tier is the storage level's share of storageMaxUpgradeLevel times the number of
        // buildings, clamped to the last. For example, level 7 of 20 with 4 buildings gives index
        // 1.
        buildingIndex = (int)(((float)Common.mainUserInfo.storageLevel / (float)GameDataBase.GetInstance().storageMaxUpgradeLevel) * buildings.Length);
        if (buildingIndex >= buildings.Length)
            buildingIndex = buildings.Length - 1;

        buildings[buildingIndex].SetActive(true);
        buildMapTitle.targetObject = buildings[buildingIndex].transform.Find("UITitleViewPos").gameObject;
    }

    /// <summary>
    /// 다이아 골드 갱신 처리
    /// </summary>
    public void OnUpdateDiaGold()
    {
        // Positive amounts use the short format; zero falls back to "#,##0", which prints "0".
        if (Common.mainUserInfo.dia > 0)
        {
            diaLabel.text = Common.mainUserInfo.dia.ToShortString();
        }
        else
        {
            diaLabel.text = Common.mainUserInfo.dia.ToString("#,##0");
        }

        if (Common.mainUserInfo.coin > 0)
        {
            coinLabel.text = Common.mainUserInfo.coin.ToShortString();
        }
        else
        {
            coinLabel.text = Common.mainUserInfo.coin.ToString("#,##0");
        }

        // Also flags the first locked unit that is affordable at its single-currency price. A unit
        // with both prices set never qualifies.
        List<UnitData> unitDatabase = GameDataBase.GetInstance().unitDatabase;
        int openUnitIndex = -1;
		for (int i = 0; i < unitDatabase.Count; i++)
		{
            if (Common.mainUserInfo.GetUnitLevel(i) > 0)
                continue;

			if(unitDatabase[i].openDiaPrice == 0 && unitDatabase[i].openGoldPrice <= Common.mainUserInfo.coin)
			{
                openUnitIndex = i;
                break;
			}
			else if(unitDatabase[i].openGoldPrice == 0 && unitDatabase[i].openDiaPrice <= Common.mainUserInfo.dia)
			{
				openUnitIndex = i;
                break;
			}
		}

        if(openUnitIndex >= 0)
		{
            newUnitBuyAlarm_UI.transform.Find("UnitMask/UnitSprite").GetComponent<UISprite>().spriteName = "Worker_" + openUnitIndex.ToString();
            newUnitBuyAlarm_UI.SetActive(true);
        }
		else
		{
			newUnitBuyAlarm_UI.SetActive(false);
		}
    }

    /// <summary>
    /// 팩토리 밟았을때 하판 up
    /// </summary>
    public void OnOpenSellStoneMenu()
    {
        // Closes every other menu first; the drill and unit menus open without doing so.
        if (tutorialController.scroll_BG.activeInHierarchy == true)
            return;

        if (sellStoneMenu.gameObject.activeInHierarchy == true)
            return;

        AllCloseMenu();

        UIHelper.ResetForwardTweener(sellStoneMenu, true);
        sellStoneMenu.SetActive(true);

        SoundManager.Instance.PlaySFX("sys_button");
        InterstitialAdCheck();
        SoundManager.Instance.PlaySFX("std_open_menu");
    }

    /// <summary>
    /// 드릴을 밟았을때 우판 up
    /// </summary>
    public void OnOpenDrillMenu()
    {
        if (tutorialController.scroll_BG.activeInHierarchy == true)
            return;

        if (drillMenu.gameObject.activeInHierarchy == true)
            return;

        UIHelper.ResetForwardTweener(drillMenu, false);
        drillMenu.SetActive(true);
        SoundManager.Instance.PlaySFX("sys_button");
        InterstitialAdCheck();
        SoundManager.Instance.PlaySFX("std_open_menu");
    }

    /// <summary>
    /// 유닛 밟았을때 하판 up
    /// </summary>
    public void OnOpenUnitMenu()
    {
        if (tutorialController.scroll_BG.activeInHierarchy == true)
            return;

        if (unitMenu.gameObject.activeInHierarchy == true)
            return;

        UIHelper.ResetForwardTweener(unitMenu, false);
        unitMenu.SetActive(true);
        SoundManager.Instance.PlaySFX("sys_button");
        InterstitialAdCheck();
        SoundManager.Instance.PlaySFX("std_open_menu");
    }

    /// <summary>
    /// 통합 정보 활성화
    /// </summary>
    public void OnOpenTotalInfoMenu()
    {
        if (tutorialController.scroll_BG.activeInHierarchy == true)
            return;

        UIHelper.ResetForwardTweener(totalInfoMenu, false);
        totalInfoMenu.SetActive(true);
        InterstitialAdCheck();
        SoundManager.Instance.PlaySFX("std_open_menu");
    }

    public void AllCloseMenu()
    {
        drillMenu.SetActive(false);
        sellStoneMenu.SetActive(false);
        drillMenu.SetActive(false);
        unitMenu.SetActive(false);
        totalInfoMenu.SetActive(false);
        premiumShopMenu.gameObject.SetActive(false);
    }

    /// <summary>
    /// 이미지 이펙트 리미트
    /// </summary>
    public void OnSetting()
    {
        // Toggles depth of field and bloom independently, so if only one of them was on, they
        // swap.
        mainCameraObj.GetComponent<DepthOfField>().enabled = !mainCameraObj.GetComponent<DepthOfField>().enabled;
        mainCameraObj.GetComponent<MarvelousBloom>().enabled = !mainCameraObj.GetComponent<MarvelousBloom>().enabled;
    }

    /// <summary>
    /// 프리미엄 상점
    /// </summary>
    public void OnShop()
    {
        if (tutorialController.scroll_BG.activeInHierarchy == true)
            return;

        if (premiumShopMenu.gameObject.activeInHierarchy == true)
            return;

        premiumShopMenu.ShowShop();

        SoundManager.Instance.PlaySFX("sys_button");
        SoundManager.Instance.PlaySFX("std_open_menu");
    }

    /// <summary>
    /// 상자 오픈 처리
    /// </summary>
    public void OnOpenChest(GameObject touchedBox)
    {
        if (tutorialController.scroll_BG.activeInHierarchy == true)
            return;

        // The touched chest's parent must carry the CaveGroundController that opens it.
        touchedBox.transform.parent.GetComponent<CaveGroundController>().OnOpenChestBox();
    }

    /// <summary>
    /// 채굴량 초기화
    /// </summary>
    public void OnResetUnits()
    {
        // Collects units from the five slots, skipping the empty markers -1 and -10.
        List<UnitData> units = new List<UnitData>();
        for (int i = 0; i < 5; i++)
        {
            int index = Common.mainUserInfo.unitIndexInSlots[i];
            if (index == -1 || index == -10)
                continue;

            UnitData data = GameDataBase.GetInstance().unitDatabase[index];
            units.Add(data);
        }

        // 초기화
        for (int stoneIndex = 0; stoneIndex < Common.MaxStoneCount; stoneIndex++)
        {
            totalMiningCountPerSec[stoneIndex] = 0;
        }

        // 값 계산
        for (int i = 0; i < units.Count; i++)
        {
            for (int stoneIndex = 0; stoneIndex < Common.MaxStoneCount; stoneIndex++)
            {
                // The digging multiplier combines the event bonus with helpItemDatabase[0].value
                // while the shop digging item runs. For example, a unit rate of 2 with bonus 0.5
                // yields 3 per second.
                float dig = eventManager.GetDiggingAddPerb() + (Common.mainUserInfo.shopDiggingUPRemainTime > 0f ? GameDataBase.GetInstance().helpItemDatabase[0].value : 0f);
                float miningRate = units[i].miningDatas[stoneIndex] + (units[i].miningDatas[stoneIndex] * dig);
                totalMiningCountPerSec[stoneIndex] += miningRate;

                // After the last unit, this holds the highest stone index whose total is positive.
                // It is left unchanged when no slot is filled.
                if (totalMiningCountPerSec[stoneIndex] > 0)
                {
                    lastMiningStoneCount = stoneIndex;
                }
            }
        }

        // Every ground object is re-initialised after the rates change.
        for (int i = 0; i < MaxRenderFloorCount; i++)
        {
            floorGroundConts[i].Initialize(false);
        }
    }

    /// <summary>
    /// 드릴 초기화
    /// </summary>
    public void OnResetDrill(bool isResetAmpTime = true)
    {
        // Reads the equipped screw power, the base amp, and the amp part's extra amp, cooldown and
        // duration. By default both timers refill; passing false keeps the running timers.
        drillController.SetDrillObject();

        int drillIndexBase = Common.mainUserInfo.GetEquipDrillParts(DrillPartsType.Base);
        int drillIndexAmp = Common.mainUserInfo.GetEquipDrillParts(DrillPartsType.Amp);
        int drillIndexScrew = Common.mainUserInfo.GetEquipDrillParts(DrillPartsType.Screw);
        screwPower = ((DrillScrewData)GameDataBase.GetInstance().drillDatabases[DrillPartsType.Screw][drillIndexScrew]).power;
        baseAmpValue = ((DrillBaseData)GameDataBase.GetInstance().drillDatabases[DrillPartsType.Base][drillIndexBase]).amp;
        boostAddAmpValue = ((DrillAmpData)GameDataBase.GetInstance().drillDatabases[DrillPartsType.Amp][drillIndexAmp]).addAmp;
        boostMaxCoolTime = ((DrillAmpData)GameDataBase.GetInstance().drillDatabases[DrillPartsType.Amp][drillIndexAmp]).coolTime;
        boostMaxTime = ((DrillAmpData)GameDataBase.GetInstance().drillDatabases[DrillPartsType.Amp][drillIndexAmp]).boostTime;

        if(isResetAmpTime)
        {
            boostRemainCoolTime = boostMaxCoolTime;
            boostRemainTime = boostMaxTime;
        }

        // The effect follows the current boost state, but the icon is hidden either way until
        // Update next switches the boost on.
        drillController.SetBoostEffect(isBoostTime);
        boostIconEffect.SetActive(false);
    }

    /// <summary>
    /// 설정 페이지 처리
    /// </summary>
    public void OnClickSetting()
    {
        if (tutorialController.scroll_BG.activeInHierarchy == true)
            return;

        settingContainer.Initialize(loadingUI);
        SoundManager.Instance.PlaySFX("std_open_menu");
    }

    public void CheckFirstShowMoreGame()
    {
    }

    /// <summary>
    /// 더보기 컨테이너 오픈 체크 처리 함수
    /// </summary>
    public void OnCloseMoreGame()
    {
        Common.isFirstShowMoreGame = true;
    }

    /// <summary>
    /// 더보기 버튼 처리
    /// </summary>
    public void OnClickMoreGame()
    {
        if (tutorialController.scroll_BG.activeInHierarchy == true)
            return;

        loadingUI.SetActive(true);
        StartCoroutine(MoreGame());
    }

    public IEnumerator MoreGame()
    {
        // Waits for the more-game list. With no packages, the platform's more-games page opens
        // instead of the container.
        yield return StartCoroutine(MoreGameManager.Instance.Initialize());

        loadingUI.SetActive(false);
        if (MoreGameManager.Instance.moreGamePackages.Count <= 0)
        {
            PlatformToolsManager.Instance.OpenMoregame();
            yield break;
        }

        GameObject container = Instantiate(Common.ResourceLoad("Prefabs/UI/MoreGameContainer", FileType.prefab),
            Vector3.zero, Quaternion.identity, centerAnchor.transform) as GameObject;
        container.transform.localScale = new Vector3(1f, 1f, 1f);
        // Placed at z -1000 under the center anchor. The container is given this object and the
        // method name OnCloseMoreGame.
        container.transform.localPosition = new Vector3(0, 0, -1000);

        container.GetComponent<MoreGameContainer>().SetMoreGame(gameObject, "OnCloseMoreGame");
    }

    public void OnApplyPrivateTop()
    {
        // Completing the pair from either toggle saves consent and moves on to the GDPR check.
        // Unticking later does not clear the saved flag.
        isTopEnable = !isTopEnable;
		topSelected.SetActive(isTopEnable);
		
		if(isBottomEnable == true && isTopEnable == true)
		{
			Prefs.SetBoolean(PrefsKeys.ApplyPrivate, true);
		}

        if (isTopEnable == true && isBottomEnable == true)
        {
            applyTextDialog.SetActive(false);
            OnCheckGDPR();
        }
    }

    public void OnApplyPrivateBottom()
    {
        isBottomEnable = !isBottomEnable;
        bottomSelected.SetActive(isBottomEnable);
		
		if(isBottomEnable == true && isTopEnable == true)
		{
			Prefs.SetBoolean(PrefsKeys.ApplyPrivate, true);
		}

        if (isTopEnable == true && isBottomEnable == true)
        {
            applyTextDialog.SetActive(false);
            OnCheckGDPR();
        }
    }

    public void OnCheckGDPR()
    {
        // Treats the device as an EU one until the saved flag says otherwise. Outside the EU the
        // consent step is skipped and OnAgreeGDPR runs at once.
        if (Prefs.GetBoolean(PrefsKeys.is_GDPR_EU_Country, true))
        {
            StartCoroutine(gdprController.Initialize(OnAgreeGDPR, true));
        }
        else
        {
            Common.isGDPRCountry = false;
            OnAgreeGDPR();
        }
    }

    public void OnAgreeGDPR()
    {
        StartCoroutine(SetSceneState(SceneState.Agree));
    }

    private void InAppItemIDInitialize()
    {
        // Rebuilds both product lists from the shop and package tables, skipping entries whose
        // itemId is "none". Shop items are always consumable, while packages follow isNonConsume.
        // localPrice is used as the display name, and only the iOS id is filled.
        IOSNativeSettings.Instance.InAppProducts.Clear();
        UltimateMobileSettings.Instance.InAppProducts.Clear();

        for (int i = 0; i < GameDataBase.GetInstance().shopDatase.Count; i++)
        {
            if (GameDataBase.GetInstance().shopDatase[i].itemId == "none")
                continue;

            IOSProductTemplate iosProduct = new IOSProductTemplate();
            iosProduct.IsOpen = true;
            iosProduct.Id = GameDataBase.GetInstance().shopDatase[i].itemId;
            iosProduct.PriceTier = ISN_InAppPriceTier.Tier_1;
            iosProduct.DisplayName = GameDataBase.GetInstance().shopDatase[i].localPrice;
            iosProduct.ProductType = ISN_InAppType.Consumable;
            IOSNativeSettings.Instance.InAppProducts.Add(iosProduct);

            UM_InAppProduct product = new UM_InAppProduct();
            product.IsOpen = true;
            product.id = GameDataBase.GetInstance().shopDatase[i].itemId;
            product.Type = UM_InAppType.CONSUMABLE;
            product.PriceTier = ISN_InAppPriceTier.Tier_1;
            product.Texture = null;

            product.DisplayName = GameDataBase.GetInstance().shopDatase[i].localPrice;
            product.Description = string.Empty;

            product.IOSId = GameDataBase.GetInstance().shopDatase[i].itemId;
            product.AndroidId = string.Empty;
            product.WP8Id = string.Empty;
            product.AmazonId = string.Empty;

            UltimateMobileSettings.Instance.AddProduct(product);
        }

        for (int i = 0; i < GameDataBase.GetInstance().packageDatase.Count; i++)
        {
            if (GameDataBase.GetInstance().packageDatase[i].itemId == "none")
                continue;

            IOSProductTemplate iosProduct = new IOSProductTemplate();
            iosProduct.IsOpen = true;
            iosProduct.Id = GameDataBase.GetInstance().packageDatase[i].itemId;
            iosProduct.PriceTier = ISN_InAppPriceTier.Tier_1;
            iosProduct.DisplayName = GameDataBase.GetInstance().packageDatase[i].localPrice;

            if (GameDataBase.GetInstance().packageDatase[i].isNonConsume == true)
                iosProduct.ProductType = ISN_InAppType.NonConsumable;
            else
                iosProduct.ProductType = ISN_InAppType.Consumable;

            IOSNativeSettings.Instance.InAppProducts.Add(iosProduct);

            UM_InAppProduct product = new UM_InAppProduct();
            product.IsOpen = true;
            product.id = GameDataBase.GetInstance().packageDatase[i].itemId;

            if (GameDataBase.GetInstance().packageDatase[i].isNonConsume == true)
                product.Type = UM_InAppType.NON_CONSUMABLE;
            else
                product.Type = UM_InAppType.CONSUMABLE;

            product.PriceTier = ISN_InAppPriceTier.Tier_1;
            product.Texture = null;

            product.DisplayName = GameDataBase.GetInstance().packageDatase[i].localPrice;
            product.Description = string.Empty;

            product.IOSId = GameDataBase.GetInstance().packageDatase[i].itemId;
            product.AndroidId = string.Empty;
            product.WP8Id = string.Empty;
            product.AmazonId = string.Empty;

            UltimateMobileSettings.Instance.AddProduct(product);
        }
    }

    /// <summary>
    /// False while a 2× window is running; FixedUpdate polls the window only then.
    /// </summary>
    private bool isPossibleShowSpeedX2Video = true;
    public void OnViewADSpeed()
    {
        if (tutorialController.scroll_BG.activeInHierarchy == true)
            return;

		if(isPossibleShowSpeedX2Video == false)
		{
			return;
		}
		
        // With no network an error is shown; otherwise a confirmation dialog leads to the video.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            DialogController.CreateDialog(DialogController.DialogType.MB_OK,
                                    StringDatabase.GetString("UI_DialogTitleMessage"),
                                    StringDatabase.GetString("SYSTEM_MSG_UnableConnectNetwork"));
        }
        else
        {
            DialogController.CreateDialog(DialogController.DialogType.MB_OKCANCEL,
                                "SPEED x2",
                              StringDatabase.GetString("UI_SpeedUpAdDesc"),
                              OnViewADRewardGameSpeedX2);
        }
    }

    public void OnViewADRewardGameSpeedX2()
    {
        loadingUI.SetActive(true);
        isRewardAdsSuccess = false;
        // Cleared because this video grants speed rather than coins.
        rewardVideoPrice = 0;

        AdMobMediationManager.Instance.ShowRewardBasedVideo_Adx(OnSpeedX2AdCallback, SetLoading);
    }

    public void OnSpeedX2AdCallback(AdMobMediationManager.AdsResult adResult, string msg)
    {
        loadingUI.SetActive(false);

        StartCoroutine(RewardAdsEndBGMCheck());
        // A reward starts 2× and saves the start time. Closing without a reward calls
        // EndGameSpeedX2. Any other result shows the failure message.
        if (adResult == AdMobMediationManager.AdsResult.Rewarded)
        {
            StartGameSpeedX2();
            ExtraSDKManager.Instance.LogEvent("show_ad", "game_speed", BuyType.Size, "x2");
        }
        else if(adResult == AdMobMediationManager.AdsResult.Closed)
        {
            EndGameSpeedX2();
        }
        else
        {
            isRewardAdsSuccess = false;
            DialogController.CreateDialog(DialogController.DialogType.MB_OK,
            StringDatabase.GetString("UI_VideoAdFailTitle"),
            StringDatabase.GetString("UI_VideoAdFailContinueGameDesc") + "\n\n" + msg);
        }
    }

    public void StartGameSpeedX2()
    {
        isPossibleShowSpeedX2Video = false;

        Time.timeScale = 2f;

        gameSpeedX2RemainTimeLabel.gameObject.SetActive(true);
        gameSpeedX2Button.GetComponent<UIButton>().enabled = false;
        // UpdateSpeedX2AdsTime measures the window from this saved time, so Play can resume the
        // boost in a later session.
        Common.mainUserInfo.SetShowSpeedX2VideoTime(System.DateTime.UtcNow);
    }

    public void EndGameSpeedX2()
    {
        isPossibleShowSpeedX2Video = true;

        Time.timeScale = 1f;
        gameSpeedX2RemainTimeLabel.gameObject.SetActive(false);
        gameSpeedX2Button.GetComponent<UIButton>().enabled = true;
    }

    /// <summary>
    /// isPossibleShowRewardVideo is first set when Play starts. rewardVideoPrice keeps the amount
    /// shown in the dialog, so the payout matches what was offered.
    /// </summary>
    private bool isPossibleShowRewardVideo;
    private bool isRewardAdsSuccess = false;
    private ulong rewardVideoPrice = 0;
    private string rewardAdsMsg = string.Empty;

    public void OnViewADRewardCoin()
    {
        if (tutorialController.scroll_BG.activeInHierarchy == true)
            return;

        if (isPossibleShowRewardVideo == false)
        {
            return;
        }
        
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            DialogController.CreateDialog(DialogController.DialogType.MB_OK,
                                    StringDatabase.GetString("UI_DialogTitleMessage"),
                                    StringDatabase.GetString("SYSTEM_MSG_UnableConnectNetwork"));
        }
        else
        {
            // Refuses up front if the reward would push coins over Common.maxStoneCount.
            if(Common.mainUserInfo.coin + showADRewardCoin > Common.maxStoneCount)
            {
                DialogController.CreateDialog(DialogController.DialogType.MB_OK,
                        StringDatabase.GetString("UI_VelrovoRewardFailTitle"),
                        string.Format(StringDatabase.GetString("UI_CanNotGetAnyMoreDesc"), StringDatabase.GetString("UI_Gold")));

                return;
            }

            // Fixes the offered amount now, before the ad plays.
            rewardVideoPrice = showADRewardCoin;

            DialogController.CreateDialog(DialogController.DialogType.MB_OKCANCEL,
            StringDatabase.GetString("UI_Gold"),
            string.Format(StringDatabase.GetString("UI_RewardAdPriceDesc"), rewardVideoPrice.ToShortString()),
                                ShowRewardedVideoAd);
        }
    }
	
    public void ShowRewardedVideoAd()
    {
        loadingUI.SetActive(true);
        isRewardAdsSuccess = false;
        AdMobMediationManager.Instance.ShowRewardBasedVideo_Adx(OnAdCallback, SetLoading);
    }

    /// <summary>
    /// A reward pays after a short delay, and closing early cancels without a message. Any other
    /// result runs the same coroutine with the failure message so that it can report it.
    /// </summary>
    public void OnAdCallback(AdMobMediationManager.AdsResult adResult, string msg)
    {
        rewardAdsMsg = string.Empty;

        if (adResult == AdMobMediationManager.AdsResult.Rewarded)
        {
            isRewardAdsSuccess = true;
            StartCoroutine(AddRewardAds());
            ExtraSDKManager.Instance.LogEvent("show_ad", "reward", BuyType.Size, rewardVideoPrice.ToString());
        }
        else if(adResult == AdMobMediationManager.AdsResult.Closed)
        {
            isRewardAdsSuccess = false;
            rewardVideoPrice = 0;
            loadingUI.SetActive(false);
        }
        else
        {
            rewardAdsMsg = msg;
            isRewardAdsSuccess = false;

            StartCoroutine(AddRewardAds());
        }

        // Clears the ad-processing flag half a second later. After that, CheckRewardOffCoin
        // settles pauses normally instead of replaying them.
        StartCoroutine(RewardAdsEndBGMCheck());
    }

    public IEnumerator AddRewardAds()
    {
        yield return new WaitForSeconds(0.5f);

        // A payout starts the cooldown and adds coins, unless the cap would be exceeded, in which
        // case a refusal is shown instead. The failure dialog below appears only when a price was
        // offered and not paid.
        if (isRewardAdsSuccess == true)
        {
            isPossibleShowRewardVideo = false;
            Common.mainUserInfo.SetShowRewardVideoTime(System.DateTime.UtcNow);

            if(Common.mainUserInfo.coin + rewardVideoPrice > Common.maxStoneCount)
            {
                isRewardAdsSuccess = false;
                rewardVideoPrice = 0;

                DialogController.CreateDialog(DialogController.DialogType.MB_OK,
                        StringDatabase.GetString("UI_VelrovoRewardFailTitle"),
                        string.Format(StringDatabase.GetString("UI_CanNotGetAnyMoreDesc"), StringDatabase.GetString("UI_Gold")));
            }
            else
            {
                Common.mainUserInfo.PlusCoin(rewardVideoPrice, "ShowRewardVideoCash");
            }
        }

        OnUpdateDiaGold();
        loadingUI.SetActive(false);

        if (isRewardAdsSuccess == true)
        {
            chestOpenAdRewardCoinEffect.SetActive(true);
        }
        else if (isRewardAdsSuccess == false && rewardVideoPrice > 0)
        {
            DialogController.CreateDialog(DialogController.DialogType.MB_OK,
            StringDatabase.GetString("UI_VideoAdFailTitle"),
            StringDatabase.GetString("UI_VideoAdFailContinueGameDesc") + "\n\n" + rewardAdsMsg);
        }
    }

    /// <summary>
    /// True once the recounted total reaches capacity.
    /// </summary>
    public bool IsFullStorage()
    {
        return totalStoneCount >= maxStorageCount;
    }

    public IEnumerator RewardAdsEndBGMCheck()
    {
        yield return new WaitForSeconds(0.5f);

        AdMobMediationManager.Instance.isProcessingVideoAd = false;
    }

    public void SetLoading()
    {
    }

    public void OnClickMission()
    {
        if (tutorialController.scroll_BG.activeInHierarchy == true)
            return;

        if (missionController.gameObject.activeInHierarchy == true)
            return;

        missionController.SetMission();
        InterstitialAdCheck();
        SoundManager.Instance.PlaySFX("std_open_menu");
        if(missionCompleteAlarmBalloom.activeInHierarchy == true)
        {
            missionCompleteAlarmBalloom.SetActive(false);
        }
    }

    public void OnReviewWrite()
    {
    }

    public void InterstitialAdCheck()
    {
    }

    public void EndShowInterstitial()
    {
        loadingUI.SetActive(false);
    }

    /// <summary>
    /// High quality runs at 40 fps, at 70% of the stored native size on high-resolution devices and
    /// at native size otherwise. Low quality runs at 30 fps, at 40% or 70%. Scaling always starts
    /// from the stored size, so repeated calls do not compound; for example, 1440×2560 at 70% gives
    /// 1008×1792.
    /// </summary>
    public void ChangeQuality(bool isHigh)
    {
        if (isHigh)
        {
            Application.targetFrameRate = 40;
            if (PlatformToolsManager.Instance.isDeviceResolutionHigh)
            {
                Screen.SetResolution((int)(oriWidth * 0.7f), (int)(oriHeight * 0.7f), true);
            }
            else
            {
                Screen.SetResolution(oriWidth, oriHeight, true);
            }
        }
        else
        {
            Application.targetFrameRate = 30;
            if (PlatformToolsManager.Instance.isDeviceResolutionHigh)
            {
                Screen.SetResolution((int)(oriWidth * 0.4f), (int)(oriHeight * 0.4f), true);
            }
            else
            {
                Screen.SetResolution((int)(oriWidth * 0.7f), (int)(oriHeight * 0.7f), true);
            }
        }
    }

    public void AutoOpenChestBox(MissionRewardType type, ulong value)
    {
        // Size is treated as no reward.
        if (type == MissionRewardType.Size)
            return;

        string msg = string.Empty;

        if (type == MissionRewardType._Dia)
        {
            Common.mainUserInfo.PlusDia(value, "AutoOpenBox_Dia");
            msg = string.Format(StringDatabase.GetString("UI_AutoOpenChestBoxDesc"), StringDatabase.GetString("UI_Cash"), value.ToShortString());
        }
        else if (type == MissionRewardType._Coin)
        {
            Common.mainUserInfo.PlusCoin(value, "AutoOpenBox_Coin");
            msg = string.Format(StringDatabase.GetString("UI_AutoOpenChestBoxDesc"), StringDatabase.GetString("UI_Gold"), value.ToShortString());
        }
        else
        {
            // Types other than _Dia and _Coin map to a stone index by subtracting 2; for example,
            // type value 5 adds to stone 3.
            int index = (int)type - 2;
            Common.mainUserInfo.stoneCounts[index] += value;
            msg = string.Format(StringDatabase.GetString("UI_AutoOpenChestBoxDesc"), StringDatabase.GetString("UI_Stone_" + index.ToString()), value.ToShortString());
        }

        autoOpenChestBoxPopupLabel.text = msg;
        autoOpenChestBoxPopup.SetActive(true);
        UIHelper.ResetForwardTweener(autoOpenChestBoxPopup, true);
        SoundManager.Instance.PlaySFX("std_alarm_appear");
        OnUpdateDiaGold();

        // Every opened box counts toward FindingBox missions, and an active daily FindingBox
        // mission counts down by 1.
        Common.mainUserInfo.missionFindBox++;
        MissionManager.Instance.CheckSingleMissionData(MissionType.FindingBox);

        if (Common.mainUserInfo.dailyMissionState <= 0)
        {
            if (Common.mainUserInfo.dailyMissionSuccessValue > 0 && MissionManager.Instance.dailyMissionData != null)
            {
                if (MissionManager.Instance.dailyMissionData.type == DailyMissionType.FindingBox)
                {
                    Common.mainUserInfo.dailyMissionSuccessValue -= 1;
                    if (Common.mainUserInfo.dailyMissionSuccessValue <= 0)
                    {
                        MissionManager.Instance.CheckDailyData(DailyMissionType.FindingBox);
                    }
                }
            }
        }
    }

    public void CheckShowAdsOffRunnigGame()
    {
        // A stamp of 0 means there is no ad break to replay.
        if (Common.showAdsGameOffTime == 0)
            return;

        TimeSpan totalRemainTime = System.DateTime.UtcNow - System.DateTime.FromBinary(Common.showAdsGameOffTime);

        // Replays the ad break one second per step, rounding up; for example, 30.4 seconds runs 31
        // steps.
        for (int i = 0; i < totalRemainTime.TotalSeconds; i++)
        {
            // Each step drains a full second of drill power and may break several floors in a row.
            Common.mainUserInfo.remainFloorDur -= totalDrillPower;

            if ((long)Common.mainUserInfo.remainFloorDur <= 0)
            {
                OnAddFloor();
                UpdateLastGround();
            }

            // Below capacity, a step mines exactly as Update's tick does; at capacity it adds
            // nothing.
            if (totalStoneCount < maxStorageCount)
            {
                totalStoneCount = 0;
                oneTimeMiningCount = 0;
                for (int j = 0; j < Common.MaxStoneCount; j++)
                {
                    if (totalMiningCountPerSec[j] > 0)
                    {
                        float count = totalMiningCountPerSec[j] * Common.mainUserInfo.currentFloor;
                        remainMiningCountPerSec[j] += (count - (int)count);

                        Common.mainUserInfo.stoneCounts[j] += (ulong)count + (ulong)remainMiningCountPerSec[j];
                        if (Common.mainUserInfo.missionTotalMiningCount + (ulong)count + (ulong)remainMiningCountPerSec[j] <= Common.maxStoneCount)
                        {
                            Common.mainUserInfo.missionTotalMiningCount += (ulong)count + (ulong)remainMiningCountPerSec[j];
                        }

                        if (Common.mainUserInfo.dailyMissionState <= 0)
                        {
                            if (Common.mainUserInfo.dailyMissionSuccessValue > 0 && MissionManager.Instance.dailyMissionData != null)
                            {
                                if (MissionManager.Instance.dailyMissionData.type == DailyMissionType.MiningCount)
                                {
                                    Common.mainUserInfo.dailyMissionSuccessValue -= (ulong)count + (ulong)remainMiningCountPerSec[j];
                                    if (Common.mainUserInfo.dailyMissionSuccessValue <= 0)
                                    {
                                        MissionManager.Instance.CheckDailyData(DailyMissionType.MiningCount);
                                    }
                                }
                            }
                        }

                        if (remainMiningCountPerSec[j] >= 1f)
                        {
                            remainMiningCountPerSec[j] -= (int)remainMiningCountPerSec[j];
                        }

                        oneTimeMiningCount += count;
                    }

                    totalStoneCount += Common.mainUserInfo.stoneCounts[j];

                    totalStoneCounts[j].SetValue(Common.mainUserInfo.stoneCounts[j]);
                }
            }
        }

        // Clears the stamp so the same ad break is not replayed twice.
        Common.showAdsGameOffTime = 0;
    }

    /// <summary>
    /// 드릴 부스터 작동처리 ( 쿨타임 없앰 )
    /// </summary>
    public void DebugDrillBooster()
    {
        // A negative cooldown makes the next Update turn the boost on.
        boostRemainCoolTime = -1;
    }

    /// <summary>
    /// 이벤트 무시하고 처리 ( 남은 이벤트 시간 -1 ? )
    /// </summary>
    public void DebugChangeEvent()
    {
        Common.mainUserInfo.remainEventTime = -1;
        eventManager.eventRunRemainTime = float.MinValue;
    }

    /// <summary>
    /// 광물 덩어리 추가 처리
    /// </summary>
    /// <param name="stoneName"></param>
    public void DebugAddStone(GameObject stoneName)
    {
        // The object's name must be a stone index, as with the stone list rows.
        int nowIdx = int.Parse(stoneName.name);
        Common.mainUserInfo.stoneCounts[nowIdx] += 100000;
        OnUpdateDiaGold();
    }

    /// <summary>
    /// 뎁스 off처리
    /// </summary>
    public void DebugOffDepthImageEffect()
    {
        mainCameraObj.GetComponent<DepthOfField>().enabled = !mainCameraObj.GetComponent<DepthOfField>().enabled;
    }

    /// <summary>
    /// 이미지 이펙트 off처리
    /// </summary>
    public void DebugOffVineImageEffect()
    {
        mainCameraObj.GetComponent<ScreenTextureBlend>().enabled = !mainCameraObj.GetComponent<ScreenTextureBlend>().enabled;
    }
}
