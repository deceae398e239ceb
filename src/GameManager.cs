/*
 * Holds app-wide state for a single GameManager component and runs startup and restart. Instance
 * returns the cached component, otherwise one found in the scene, otherwise a new one on a fresh
 * object that is kept across scene loads. Init brings up prefs, game data, sound, the user
 * profile, languages and string tables, in that order, before setting isInit.
 */
using UnityEngine;

public class GameManager : MonoBehaviour 
{
	private static GameManager _instance;

	public static GameManager Instance
	{
		get
		{
			if(null == _instance)
			{
				_instance = FindObjectOfType<GameManager>();
				// Only a component created here gets DontDestroyOnLoad; one found in the scene
				// keeps its own lifetime.
				if(!_instance)
				{
					GameObject inst = new GameObject();
					inst.name = "GameManager";
					_instance = inst.AddComponent(typeof(GameManager)) as GameManager;
					DontDestroyOnLoad(inst);
				}
			}
			return _instance;
		}
	}

	public LanguageType deviceLanguage;
	public LanguageType defalutLanguage;

	public string crossPromotionBannerImage_url = string.Empty;
	public string crossPromotionBannerLink_url = string.Empty;
	public bool crossPromotionBannerShowed = false;
	public Texture2D crossPromotionBannerImage = null;
	public int showedInterstitialAdCount = 0;

	public bool isInit = false;
	public bool isTutorial = false;
	public bool isAddTutorialEventButtonDrill = false;
	public bool isAddTutorialEventButtonUnit = false;
	public bool isAddTutorialEventButtonStorege = false;

	public void Init()
	{
		crossPromotionBannerImage_url = string.Empty;
		crossPromotionBannerLink_url = string.Empty;
		crossPromotionBannerShowed = false;
		crossPromotionBannerImage = null;
		showedInterstitialAdCount = 0;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		Prefs.Initialize();
		GameDataBase.GetInstance().Initialize();
		SoundManager.Instance.InitializeBGM();

		Common.mainUserInfo = new UserInfo();
		Common.mainUserInfo.LoadData();

		deviceLanguage = Common.GetDeviceLang();
		defalutLanguage = Common.GetSystemLanguage();

		CountryCodeDatabase.Initialize();
		StringDatabase.Initialize();

		// Set last, so isInit is true only after every call above has returned.
		isInit = true;
	}

	void Awake()
	{
	}

	public void GameRestart()
	{
		// The user profile is saved before game data is reset and the Intro scene loads.
		Common.mainUserInfo.SaveData();
		Common.isGameRestart = true;
		GameDataBase.GetInstance().Initialize();
		defalutLanguage = Common.GetSystemLanguage();
		Application.LoadLevel("Intro");
	}
}
