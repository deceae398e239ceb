/*
 * Sets up the app at launch: it chooses how the UI root scales, starts the platform, prefs, login
 * and SDK managers, then shows the logo. After one second it loads the "InGame" scene in the
 * background and activates it one second after loading reaches 0.9.
 */
using UnityEngine;
using System.Collections;

public class IntroManager : MonoBehaviour
{
    public UIRoot uiRoot;
    public GameObject loading;
    public GameObject companyLogo;

    AsyncOperation async;

    void Awake()
    {
        Input.multiTouchEnabled = false;
        PlatformToolsManager.Instance.Initialize();

        // Tall screens fit by width, others by height: 2340x1080 gives 2.17, above 16/9, so it
        // fits width, while 1920x1080 gives exactly 16/9 and fits height.
        if (PlatformToolsManager.Instance.isiPhoneXDevice)
        {
            uiRoot.fitWidth = true;
            uiRoot.fitHeight = false;
        }
        else if ((float)Screen.height / (float)Screen.width > (16f / 9f))
        {
            uiRoot.fitWidth = true;
            uiRoot.fitHeight = false;
        }
        else
        {
            uiRoot.fitWidth = false;
            uiRoot.fitHeight = true;
        }

        Common.GetGDPRCountryCode();

        // Vsync is turned off so the frame-rate target below takes effect.
        QualitySettings.vSyncCount = 0;
        

        Application.targetFrameRate = 35;
        Prefs.Initialize();
        LoginManager.Instance.Initialize();

        StartCoroutine(GameLoadingStart());
    }

    IEnumerator GameLoadingStart()
    {
        GameManager.Instance.Init();
        ExtraSDKManager.Instance.Initialize();       
        
        companyLogo.SetActive(true);

        yield return new WaitForSeconds(1.0f);

        loading.SetActive(true);
        async = Application.LoadLevelAsync("InGame");
        async.allowSceneActivation = false;

        // With activation held back, Unity reports progress up to 0.9 until activation is allowed.
        while (async.progress < 0.9f)
        {
            yield return null;
        }

        yield return new WaitForSeconds(1f);

        async.allowSceneActivation = true;
    }
}
