using UnityEngine;
using Assets.Scripts.Util;

/// <summary>
/// Settings panel: music, effects, quality, language, GDPR consent and game-service sign-in.
/// The switches are saved in Prefs, which SoundManager and InGameManager read at start.
/// </summary>
public class SettingContainer : MonoBehaviour
{
    public GDPRController gdprController;
    public GameObject languageTypeSelect;

    public GameObject bgmOnMark;
    public GameObject sfxOnMark;
    public GameObject highQualityMark;

    public GameObject loginButton;
    public GameObject logoutButton;

    private GameObject loadingUI;

    /// <summary>
    /// Opens the panel. loadingUI is shown by LoginManager while signing in or out.
    /// </summary>
    public void Initialize(GameObject loadingUI)
    {
        this.loadingUI = loadingUI;

        UIHelper.ResetForwardTweener(gameObject, true);
        gameObject.SetActive(true);
        languageTypeSelect.SetActive(false);

        ResetSwitches();
        GoogleLoginButtonUpdate();
    }

    void ResetSwitches()
    {
        bgmOnMark.SetActive(SoundManager.Instance.isEnableBGM);
        sfxOnMark.SetActive(SoundManager.Instance.isEnableSFX);
        highQualityMark.SetActive(Prefs.GetBoolean(PrefsKeys.isHighQuality, true));
    }

    public void OnClickBGM()
    {
        bool isEnable = !SoundManager.Instance.isEnableBGM;

        Prefs.SetBoolean(PrefsKeys.SettingBGM, isEnable);
        SoundManager.Instance.SetEnableBGM(isEnable);
        ResetSwitches();
    }

    public void OnClickSFX()
    {
        bool isEnable = !SoundManager.Instance.isEnableSFX;

        Prefs.SetBoolean(PrefsKeys.SettingSFX, isEnable);
        SoundManager.Instance.SetEnableSFX(isEnable);
        ResetSwitches();
    }

    public void OnClickQuality()
    {
        bool isHigh = !Prefs.GetBoolean(PrefsKeys.isHighQuality, true);

        Prefs.SetBoolean(PrefsKeys.isHighQuality, isHigh);
        InGameManager._instance.ChangeQuality(isHigh);
        ResetSwitches();
    }

    public void OnClickLanguage()
    {
        languageTypeSelect.SetActive(true);
    }

    /// <summary>
    /// Each language button is named after its LanguageType member. The strings are loaded at
    /// start, so a new choice is saved and the game restarts into it.
    /// </summary>
    public void OnSelectLanguage(GameObject selectedObject)
    {
        LanguageType languageType = EnumUtil<LanguageType>.Parse(selectedObject.name);

        languageTypeSelect.SetActive(false);

        if (languageType == GameManager.Instance.defalutLanguage)
            return;

        Common.SetSystemLanguage(languageType);
        GameManager.Instance.GameRestart();
    }

    public void OnCloseLanguageTypeSelect()
    {
        languageTypeSelect.SetActive(false);
    }

    /// <summary>
    /// Shows the consent panel of the settings. Agreeing only saves the consent: the intro's
    /// callback is dropped so the scene does not start over. Refusing asks to quit.
    /// </summary>
    public void OnClickGDPR()
    {
        gdprController.onAgree = null;
        gdprController.OnStartGDPRCheck(false);
    }

    public void OnClickLogin()
    {
        LoginManager.Instance.LoginCheck(loadingUI);
    }

    public void OnClickLogout()
    {
        LoginManager.Instance.LogOut(loadingUI);
    }

    /// <summary>
    /// LoginManager calls this after every sign-in or sign-out while the panel is open.
    /// </summary>
    public void GoogleLoginButtonUpdate()
    {
        bool isConnected = UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.CONNECTED;

        loginButton.SetActive(!isConnected);
        logoutButton.SetActive(isConnected);
    }

    public void OnClickCloseSetting()
    {
        languageTypeSelect.SetActive(false);
        gameObject.SetActive(false);
    }
}
