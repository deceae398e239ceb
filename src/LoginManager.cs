/*
 * Runs a sign-in or sign-out request against UM_GameServiceManager and reports when it ends to a
 * caller-chosen object. LoginCheck and LogOut store an optional loading object, a listener object
 * and a method name. They then either finish at once through EndLoginWork, or call Connect or
 * Disconnect and subscribe to the player events, whose handlers also finish through EndLoginWork.
 * EndLoginWork hides the loading object, notifies the listener, clears the stored request and
 * copies the player name into the main user info. Only one request is held at a time, so a new
 * call overwrites the loading object and listener of one still pending.
 */
using UnityEngine;

/// <summary>
/// 로그인을 관리해주는 매니저
/// </summary>
public class LoginManager : MonoBehaviour
{
    private static LoginManager _instance;

    /// <summary>
    /// Lazily finds a LoginManager already in the scene, or else creates a GameObject named
    /// LoginManager that carries one and survives scene loads; later reads return the cached
    /// instance.
    /// </summary>
    public static LoginManager Instance
    {
        get
        {
            if (null == _instance)
            {
                _instance = FindObjectOfType(typeof(LoginManager)) as LoginManager;
                if (!_instance)
                {
                    GameObject go = new GameObject();
                    go.name = "LoginManager";
                    _instance = go.AddComponent(typeof(LoginManager)) as LoginManager;
                    DontDestroyOnLoad(go);
                }
            }
            return _instance;
        }
    }

    private bool resetAdmob = false;

    private GameObject loadingObject = null;
    private GameObject eventListenerObject = null;
    private string listenerFuncName = "";

	void Start ()
	{
	}

    void Update()
    {
    }

    public void Initialize()
    {
        resetAdmob = false;

        loadingObject = null;
        eventListenerObject = null;
        listenerFuncName = string.Empty;
    }

    /// <summary>
    /// Offline, or when already connected, the request ends at once, so the listener is still
    /// called back; otherwise the loading object stays shown until a connect or disconnect event
    /// arrives.
    /// </summary>
    public void LoginCheck(GameObject loadingObject = null, GameObject eventListenerObject = null, string listenerFuncName = "", bool resetAdmob = false)
    {
        this.resetAdmob = resetAdmob;

        this.loadingObject = loadingObject;
        this.eventListenerObject = eventListenerObject;
        this.listenerFuncName = listenerFuncName;

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            EndLoginWork();
            return;
        }

        if (UM_GameServiceManager.Instance.ConnectionSate != UM_ConnectionState.CONNECTED)
        {
            if (null != loadingObject)
                loadingObject.SetActive(true);

            // Handlers are subscribed after Connect is requested, once: a repeated call replaces its
            // own handlers rather than adding more.
            UM_GameServiceManager.Instance.Connect();

            UM_GameServiceManager.OnPlayerConnected -= OnPlayerConnected;
            UM_GameServiceManager.OnPlayerConnected += OnPlayerConnected;
            UM_GameServiceManager.OnPlayerDisconnected -= OnPlayerDisconnected;
            UM_GameServiceManager.OnPlayerDisconnected += OnPlayerDisconnected;
        }
        else
        {
            EndLoginWork();
        }
    }

    public void LogOut(GameObject loadingObject = null, GameObject eventListenerObject = null, string listenerFuncName = "")
    {
        this.loadingObject = loadingObject;
        this.eventListenerObject = eventListenerObject;
        this.listenerFuncName = listenerFuncName;

        // When not connected, or offline, this ends the work here once; only a connected,
        // reachable player is signed out.
        if (UM_GameServiceManager.Instance.ConnectionSate != UM_ConnectionState.CONNECTED || Application.internetReachability == NetworkReachability.NotReachable)
        {
            EndLoginWork();
        }
        else if (UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.CONNECTED)
        {
            if (null != loadingObject)
                loadingObject.SetActive(true);

            UM_GameServiceManager.OnPlayerDisconnected -= OnPlayerDisconnected;
            UM_GameServiceManager.OnPlayerDisconnected += OnPlayerDisconnected;
            UM_GameServiceManager.Instance.Disconnect();
        }
        else
        {
            EndLoginWork();
        }
    }

    /// <summary>
    /// After a connect, the cloud save manager is initialised again before the loading object is
    /// hidden and the listener is notified.
    /// </summary>
    public void OnPlayerConnected()
    {
        // 유저의 세이브 데이터를 다시 불러온다.
        GameCloudSaveManager.Instance.Initialize();

        EndLoginWork();
    }

    public void OnPlayerDisconnected()
    {
        EndLoginWork();
    }

    public void EndLoginWork()
    {
        if (null != loadingObject)
            loadingObject.SetActive(false);

        // The listener receives this manager as the argument, and with DontRequireReceiver a
        // missing method on that object raises no error.
        if (null != eventListenerObject && !string.IsNullOrEmpty(listenerFuncName))
            eventListenerObject.SendMessage(listenerFuncName, this, SendMessageOptions.DontRequireReceiver);

        resetAdmob = false;

        // Clearing these ends the request, so a later connect or disconnect event with no new call
        // runs these steps without a loading object or listener.
        loadingObject = null;
        eventListenerObject = null;
        listenerFuncName = string.Empty;

        //유저 UUID set
        Common.mainUserInfo.userUUID = UM_GameServiceManager.Instance.player.Name;

        // The Google login button is refreshed only when an InGameManager exists and its settings
        // container is active in the hierarchy.
        if (InGameManager._instance != null && InGameManager._instance.settingContainer.gameObject.activeInHierarchy)
            InGameManager._instance.settingContainer.GoogleLoginButtonUpdate();
    }
}
