/*
 * Decides whether the player must see a data-consent screen and, if so, shows it and records the
 * answer. Initialize, run as a coroutine, stores the onAgree callback and shows the loading UI. It
 * then matches Common.gdprCountryCode against a fixed list or, when the code is unknown, starts
 * CheckEUWebServer. Each path saves the EU flag to Prefs and then either opens the intro or
 * settings consent panel through OnStartGDPRCheck, when isAgreeGDPR is not yet set, or calls
 * PassGDPR. Agreeing stores isAgreeGDPR and runs onAgree. Disagreeing ends the app from the intro,
 * or asks for confirmation from settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;

public class GDPRController : MonoBehaviour {

	public UILabel debugLabel;

	public GameObject introGDPRCheckObject;
	public GameObject settingGDPRCheckObject;
	public GameObject settingGDPRAppCloseObject;
	public GameObject loadingUI;	
	public GameObject introCloseButton;
	public GameObject settingCloseButton;
	
	/// <summary>
	/// Matched ignoring case, so "DE" counts as listed; a known code that is missing here, such as
	/// "us", goes straight to PassGDPR with the EU flag saved as false.
	/// </summary>
	string[] gdprCountryCodes = {"gr", "nl", "dk", "de", "lv", "ro", "lu", "lt", "mt", "be", "bg", "se", "es", "sk", "si", "ie", "ee", "gb", "at", "it", "cz", "hr", "cy", "pt", "pl", "fr", "fi", "hu", "is", "li", "no"};

	public Action onAgree = null;

	public bool isIntro = false;

	private void Awake()
	{
		debugLabel.gameObject.SetActive( false );

		introGDPRCheckObject.SetActive( false );
		settingGDPRCheckObject.SetActive( false );
		
		settingGDPRAppCloseObject.SetActive( false );
	}

	/// <summary>
	/// Must be run through StartCoroutine. isIntro picks both the wait (1 s versus 0.1 s) and which
	/// consent panel appears later. onAgree is called by PassGDPR as well as by OnAgrre, so it
	/// fires both when consent was saved earlier and when it is just given.
	/// </summary>
	public IEnumerator Initialize( Action onAgree, bool isIntro )
	{
		this.onAgree = onAgree;
		this.isIntro = isIntro;

		if ( isIntro )
		{
			yield return new WaitForSeconds( 1.0f );
		}
		else
		{
			yield return new WaitForSeconds( 0.1f );
		}

		loadingUI.SetActive( true );

		bool isStartGDPR = false;

		// Codes "none" and "UN" and the empty string all count as unknown, and an unknown country
		// is asked of the EU web server. The empty check appears twice, so the second test adds
		// nothing.
		if(Common.gdprCountryCode == "none" || Common.gdprCountryCode == "UN" || Common.gdprCountryCode == string.Empty || Common.gdprCountryCode == string.Empty )
		{
			if ( debugLabel.gameObject.activeInHierarchy )
				debugLabel.text += "\nNone GDPR Country Code, Start Check EU Web Server : " + Common.gdprCountryCode;

			// Initialize does not wait for this coroutine; the server reply decides the panel or
			// PassGDPR on its own.
			StartCoroutine( CheckEUWebServer() );
		}
		else
		{
			for ( int i = 0; i < gdprCountryCodes.Length; i++ )
			{
				if ( gdprCountryCodes[i].Equals( Common.gdprCountryCode, StringComparison.OrdinalIgnoreCase ) )
				{
					isStartGDPR = true;
					break;
				}
			}

			yield return new WaitForSeconds( 0.1f );

			if ( debugLabel.gameObject.activeInHierarchy )
				debugLabel.text += "\nCheck GDPR Country Code : " + Common.gdprCountryCode + " , " + isStartGDPR;

			if ( isStartGDPR )
			{
				// The EU flag is saved here, in the else below, and by CheckEUWebServer for an unknown code.
				Prefs.SetBoolean( PrefsKeys.is_GDPR_EU_Country, true );
				Common.isGDPRCountry = true;

				if ( !Prefs.GetBoolean( PrefsKeys.isAgreeGDPR ) )
				{
					OnStartGDPRCheck(isIntro);
				}
				else
				{
					PassGDPR();
				}
			}
			else
			{
				Prefs.SetBoolean( PrefsKeys.is_GDPR_EU_Country, false );
				PassGDPR();
			}
		}
	}


	/// <summary>
	/// Also stores isIntro, because OnDisagree and the Escape handling in Update read it to choose
	/// between quitting and showing the close-app panel.
	/// </summary>
	public void OnStartGDPRCheck( bool isIntro )
	{
		this.isIntro = isIntro;

		loadingUI.SetActive( false );

		if ( isIntro )
		{
			introGDPRCheckObject.SetActive( true );
			settingGDPRCheckObject.SetActive( false );
		}
		else
		{
			introGDPRCheckObject.SetActive( false );
			settingGDPRCheckObject.SetActive( true );
		}

		introCloseButton.SetActive( true );
		settingCloseButton.SetActive( true );
	}


	/// <summary>
	/// Saving isAgreeGDPR makes later Initialize calls for an EU code skip the panel and go to
	/// PassGDPR.
	/// </summary>
	public void OnAgrre()
	{
		if ( introGDPRCheckObject.activeInHierarchy )
		{
			introGDPRCheckObject.SetActive( false );
		}
		
		if ( settingGDPRCheckObject.activeInHierarchy )
		{
			settingGDPRCheckObject.SetActive( false );
		}

		Prefs.SetBoolean( PrefsKeys.isAgreeGDPR, true );

		if ( onAgree != null )
			onAgree();
	}


	/// <summary>
	/// In settings the confirm panel's buttons lead to OnClickAppQuit or OnClickCloseAppQuit.
	/// </summary>
	public void OnDisagree()
	{
		if ( isIntro )
		{
			AppQuit();
		}
		else
		{
			settingGDPRAppCloseObject.SetActive( true );
		}
	}

	public void OnCloseSettingGDPRCheckObject()
	{
		if ( settingGDPRCheckObject.activeInHierarchy )
		{
			settingGDPRCheckObject.SetActive( false );
		}
	}

	public void OnClickAppQuit()
	{
		AppQuit();
	}

	public void OnClickCloseAppQuit()
	{
		settingGDPRAppCloseObject.SetActive( false );
	}

	/// <summary>
	/// Runs whenever the player may continue, including non-EU players, so onAgree does not by
	/// itself mean consent was given.
	/// </summary>
	public void PassGDPR()
	{
		loadingUI.SetActive( false );

		if ( introGDPRCheckObject.activeInHierarchy )
		{
			introGDPRCheckObject.SetActive( false );
		}
		
		if ( settingGDPRCheckObject.activeInHierarchy )
		{
			settingGDPRCheckObject.SetActive( false );
		}

		if ( onAgree != null )
			onAgree();
	}

	public void OnClickLearnMoreButton()
	{
	}

	IEnumerator CheckEUWebServer()
	{
		string url = "http://gdprinfo.example:33364/GdprServer/euip.aspx";
		// timer adds each frame's deltaTime; at 60 fps about 180 frames pass before it exceeds 3.0
		// and the wait is marked failed.
		float timer = 0.0f;
		float timeOut = 3.0f;
		bool failed = false;

		WWW www = new WWW( url );

		do
		{
			if (timer > timeOut)
			{
				failed = true;
				break;
			}
			timer += Time.deltaTime;

			yield return null;
		}
		while (www.isDone == false);

		// A timeout or request error is handled the same as a "Y" reply: the EU flag is set and
		// the panel is shown unless consent is already saved.
		if (failed || string.IsNullOrEmpty(www.error) == false)
		{
			UnityEngine.Debug.LogError("www.error=" + www.error);

			if (debugLabel.gameObject.activeInHierarchy)
			{
				debugLabel.text += "\nChecked EU Web Server WWW error OR TimeOut";
			}

			www.Dispose();

			Common.isGDPRCountry = true;
			Prefs.SetBoolean(PrefsKeys.is_GDPR_EU_Country, true);

			if (!Prefs.GetBoolean(PrefsKeys.isAgreeGDPR))
			{
				OnStartGDPRCheck(isIntro);
			}
			else
			{
				PassGDPR();
			}

			yield break;
		}
			
		if ( debugLabel.gameObject.activeInHierarchy )
			debugLabel.text += "\nChecked EU Web Server : " + www.text;

		// Only the exact body "Y" counts as EU; any other text, including "y" or "Y" with a
		// trailing newline, is saved as non-EU.
		if ( www.text == "Y" )
		{
			Common.isGDPRCountry = true;
			Prefs.SetBoolean( PrefsKeys.is_GDPR_EU_Country, true );

			if ( !Prefs.GetBoolean( PrefsKeys.isAgreeGDPR ) )
			{
				OnStartGDPRCheck(isIntro);
			}
			else
			{
				PassGDPR();
			}
		}
		else
		{
			Common.isGDPRCountry = false;
			Prefs.SetBoolean( PrefsKeys.is_GDPR_EU_Country, false );

			PassGDPR();
		}

		www.Dispose();
		yield break;
	}

	private void Update()
	{
		// Escape quits only from the intro consent panel, and is ignored while loading or while
		// any DialogController exists in the scene.
		if ( Input.GetKeyDown( KeyCode.Escape ) )
		{
			if ( isIntro == false )
				return;

			if ( loadingUI.gameObject.activeInHierarchy )
				return;

			DialogController dc = FindObjectOfType<DialogController>();
			if ( dc != null )
				return;

			if ( introGDPRCheckObject.activeInHierarchy == true )
			{
				SoundManager.Instance.PlaySFX("sys_back_button");
				AppQuit();
			}
		}
	}


	public void AppQuit()
	{
		StartCoroutine(OnConfirmAppQuit());
	}

	/// <summary>
	/// Clears isAgreeGDPR first so the next launch asks again, shows the loading UI, waits 0.5 s,
	/// restarts the game, then ends the process.
	/// </summary>
	private IEnumerator OnConfirmAppQuit()
	{
		Prefs.SetBoolean( PrefsKeys.isAgreeGDPR, false );

		loadingUI.SetActive( true );

		yield return new WaitForSeconds( 0.5f );

		GameManager.Instance.GameRestart();

		ProcessThreadCollection pt = Process.GetCurrentProcess().Threads;

		foreach (ProcessThread pro in pt)
		{
			pro.Dispose();
		}
		Process.GetCurrentProcess().Kill();

		Application.Quit();

	}
	
}
