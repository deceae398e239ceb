/*
 * Plays music and sound effects through one persistent object holding a single looping music
 * source and 16 effect channels. Music changes are requested by PlayBGM and carried out over later
 * frames by Update, which fades the old track out, swaps the clip and fades the new one in.
 * Effects are loaded into a name-keyed cache on first use and played on the channels in turn. The
 * BGM and SFX switches come from stored settings and also turn on or off audio sources owned by
 * InGameManager, the drill and the UI sounds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{	
    public float bgmVolumeScale = 0.5f;
    public float sfxVolumeScale = 1.0f;

    private static SoundManager _instance;

    private Dictionary<BGMSound, AudioClip> bgms;   

    private Dictionary<string, AudioClip> sfxs;
    /// <summary>
    /// Index of the next effect channel to use; it wraps after the last channel, so the 17th effect
    /// reuses channel 0.
    /// </summary>
    private int sfxAudioSouceSeek = 0;
    private int sfxAudioSouceMaxChannel = 16;

    private AudioSource bgmAudioSource;
    private AudioSource[] sfxAudioSource;

    /// <summary>
    /// Shared by the music fades in Update and the master fade coroutines, which each count it up
    /// from 0 and reset it when they finish, so only one fade should run at a time.
    /// </summary>
    private float fadeTime = 0;
    private bool  isChangeBGM = false;
    public BGMSound changeBGM;
    public bool isFadeIn = false;
    public bool isFadeOut = false;
    private bool initBGM = false;
    public bool isEnableBGM = true;     // 설정에서 setting가능
    public bool isEnableSFX = true;     // 설정에서 setting가능

    // 동시에 같은 사운드가 불리지 않도록하는 array.
    public Dictionary<string, float> lastSFXPlayTime = new Dictionary<string, float>();

    #region Public Static Method
    public static SoundManager Instance
    {
        get
        {
            // Looks for an existing instance first; Initialize runs only for an object created
            // here.
            if (null == _instance)
            {
                _instance = GameObject.FindObjectOfType<SoundManager>();

                // 인스턴스를 찾을 수 없으면 생성해준다.
                if (!_instance)
                {
                    GameObject obj = new GameObject();
                    obj.name = "SoundManager";

                    _instance = obj.AddComponent(typeof(SoundManager)) as SoundManager;
                    _instance.Initialize();

                    if (Application.isPlaying)
                    {
                        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
                        {
                            // In the editor the created object is hidden and not saved with the
                            // scene.
                            obj.hideFlags = HideFlags.HideAndDontSave;
                        }
                    }

                    DontDestroyOnLoad(obj);
                }
            }

            return _instance;
        }
    }
    #endregion
    #region Private & Protected Methods
    private void Initialize()
    {
        bgms = new Dictionary<BGMSound, AudioClip>();
        sfxs = new Dictionary<string, AudioClip>();
        sfxAudioSource = new AudioSource[sfxAudioSouceMaxChannel];

        bgmAudioSource = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;

        for (int i = 0; i < sfxAudioSouceMaxChannel; i++)
        {
            sfxAudioSource[i] = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
            // A spatial blend of 0 plays effects as 2D sound, unaffected by listener position.
            sfxAudioSource[i].spatialBlend = 0.0f;
        }

        bgmAudioSource.loop = true;
        
        isEnableBGM = Prefs.GetBoolean(PrefsKeys.SettingBGM, true);       
        // Applies the stored settings, which default to enabled, through the setters so all linked
        // sources follow them.
        SetEnableBGM(this.isEnableBGM);

        isEnableSFX = Prefs.GetBoolean(PrefsKeys.SettingSFX, true);        
        SetEnableSFX(this.isEnableSFX);
    }

    public bool InitializeBGM()
    {
        // Clips are loaded only once; later calls return at once.
        if( initBGM)
        {
            return true;
        }


        for (BGMSound value = BGMSound.LOBBY; (int)value < 2; value++)
        {
            bgms[value] = Common.ResourceLoad("Sound/BGM/" + value.ToString(), FileType.wav, true) as AudioClip;
        }

        initBGM = true;
        return true;
    }
    public void ReleaseSFXResource()
    {
        sfxs.Clear();
    }
    public void StopBGM()
    {
        bgmAudioSource.Stop();
    }
    public bool IsPlayBGM()
    {
        return bgmAudioSource.isPlaying;
    }
    public void PlayBGM(BGMSound bgmSound)
    {
        if( !initBGM)
        {
            InitializeBGM();
        }


        // Asking for the track already playing does nothing; the check compares the clip name with
        // the enum's name.
        if (null != bgmAudioSource.clip && IsPlayBGM())
        {
            if (bgmAudioSource.clip.name == bgmSound.ToString())
            {
                return;
            }
        }

        this.isChangeBGM = true;
        this.changeBGM = bgmSound;

        // With nothing playing the new clip starts at volume 0 and fades in; otherwise the current
        // track fades out first and Update swaps the clip once the volume reaches 0.
        if (!bgmAudioSource.isPlaying && bgms.ContainsKey(this.changeBGM))
        {
            bgmAudioSource.clip = bgms[this.changeBGM];
            bgmAudioSource.volume = 0.0f;
            bgmAudioSource.loop = true;

            if (this.isEnableBGM)
            {
                bgmAudioSource.Play();
            }

            this.isFadeIn = true;
        }
        else
        {
            this.isFadeOut = true;
        }
    }
	
    void Update()
    {
        // Fades advance only while a change is pending and music is enabled.
        if (this.isChangeBGM && this.isEnableBGM)
        {
            if (this.isFadeOut)
            {
                // Lerps from the current volume toward 0 with fadeTime as the weight, so the
                // volume becomes exactly 0 once fadeTime reaches 1 second.
                float volume = Mathf.Lerp(bgmAudioSource.volume, 0.0f, this.fadeTime / 1.0f);
                this.fadeTime += Time.deltaTime;

                this.bgmAudioSource.volume = volume;

                if (volume == 0.0f)
                {
                    // If the requested clip was never loaded, the track stays silent at volume 0
                    // and the fade-out state remains set.
                    if (bgms.ContainsKey(this.changeBGM))
                    {
                        this.isFadeOut = false;
                        this.isFadeIn = true;
                        this.fadeTime = 0.0f;

                        bgmAudioSource.Stop();
                        bgmAudioSource.clip = bgms[this.changeBGM];
                        bgmAudioSource.Play();
                    }
                }
            }
            else if (this.isFadeIn)
            {
                // For example, with bgmVolumeScale 0.5 and fadeTime 0.5 the volume is 0.25; after
                // one second Lerp clamps to exactly 0.5 and the change ends.
                float volume = Mathf.Lerp(0.0f, this.bgmVolumeScale, this.fadeTime / 1.0f);
                this.fadeTime += Time.deltaTime;

                this.bgmAudioSource.volume = volume;

                if (this.bgmVolumeScale == volume)
                {
                    this.isFadeIn = false;
                    this.fadeTime = 0.0f;
                    this.isChangeBGM = false;
                }
            }
        }
    }

    /// <summary>
    /// Master 볼륨을 조절.
    /// </summary>
    public IEnumerator FadeOutMasterVolume(float fadeOutTime)
    {
        
        // Runs each frame until both music and effect channel 0 hit 0. It relies on fadeTime
        // starting near 0, and resets it for the next fade.
        while (bgmAudioSource.volume != 0 || sfxAudioSource[0].volume != 0)
        {
            float volume = Mathf.Lerp(this.bgmVolumeScale, 0, this.fadeTime / fadeOutTime);
            this.bgmAudioSource.volume = volume;

            foreach (AudioSource ads in sfxAudioSource)
            {
                volume = Mathf.Lerp(this.sfxVolumeScale, 0, this.fadeTime / fadeOutTime);
                ads.volume = volume;
            }

            this.fadeTime += Time.deltaTime;

            yield return null; 
        }

        this.fadeTime = 0;
    }

    public IEnumerator FadeInMasterVolume(float fadeInTime)
    {
        // Ends only when the music and channel 0 reach their full scale exactly, which Lerp gives
        // once fadeTime reaches fadeInTime.
        while (bgmAudioSource.volume != bgmVolumeScale || sfxAudioSource[0].volume != sfxVolumeScale)
        {
            float volume = Mathf.Lerp(0, this.bgmVolumeScale, this.fadeTime / fadeInTime);
            this.bgmAudioSource.volume = volume;

            foreach (AudioSource ads in sfxAudioSource)
            {
                volume = Mathf.Lerp(0, this.sfxVolumeScale, this.fadeTime / fadeInTime);
                ads.volume = volume;
            }

            this.fadeTime += Time.deltaTime;

            yield return null;
        }
        
        this.fadeTime = 0;
    }

    public bool IsPlayingSFX(string sfxName)
    {
        foreach (AudioSource ads in sfxAudioSource)
        {
            // Finds one-shot effects too, because PlaySFX also stores the clip on the channel for
            // those.
            if (null != ads.clip && ads.clip.name == sfxName && ads.isPlaying)
            {
                return true;
            }
        }
        return false;
    }

    public void PlaySFX(string sfxName, float delayTime = 0, bool loop = false, float noPlayMultiTime = 0)
    {
        // The name none means no sound and is ignored.
        if (!this.isEnableSFX || sfxName == "none")
            return;
		
        if (this.lastSFXPlayTime.ContainsKey(sfxName))
        {			
            // Blocks a repeat within noPlayMultiTime seconds of the last accepted play, for
            // example last at 10.0 with 0.2 blocks a call at 10.1; a blocked call does not move
            // the timestamp, and with 0 nothing is blocked.
            if (Time.time < this.lastSFXPlayTime[sfxName] + noPlayMultiTime) {

                return;
            }						
        }
        this.lastSFXPlayTime[sfxName] = Time.time;
		
        if (!(this.sfxs.ContainsKey(sfxName)))
        {
            // A clip that cannot be loaded is skipped, but its play time was already stored.
            if (!(this.PreloadSFX(sfxName)))
            {
                return;
            }
        }		

        // Delayed or looping effects need Play with a delay, which replaces the channel's clip.
        // One-shots can overlap on a channel; the clip is set so the effect can be found by name.
        if (delayTime != 0 || loop)
        {
            this.sfxAudioSource[this.sfxAudioSouceSeek].volume = this.sfxVolumeScale;
            this.sfxAudioSource[this.sfxAudioSouceSeek].clip = sfxs[sfxName];
            this.sfxAudioSource[this.sfxAudioSouceSeek].loop = loop;
            
            // The frequency cancels, leaving 44100 times delayTime, so a 0.5 second delay gives
            // 22050 samples for Play.
            float delayUnit =  44100f/sfxs[sfxName].frequency * (sfxs[sfxName].frequency * delayTime);
            this.sfxAudioSource[this.sfxAudioSouceSeek].Play((ulong)delayUnit);
        }
        else
        {
            this.sfxAudioSource[this.sfxAudioSouceSeek].clip = sfxs[sfxName];
            this.sfxAudioSource[this.sfxAudioSouceSeek].PlayOneShot(sfxs[sfxName], this.sfxVolumeScale);
        }

        // Moves to the next channel after every played effect, delayed or not.
        this.sfxAudioSouceSeek = ((this.sfxAudioSouceSeek + 1) % sfxAudioSouceMaxChannel);
    }

    public void AllStopSFX()
    {
        foreach (AudioSource ads in sfxAudioSource)
        {
            ads.Stop();
        }
    }

    public void StopSFX(string sfxName)
    {
        foreach (AudioSource ads in sfxAudioSource)
        {
            // Matches by the clip last stored on each channel.
            if (ads.clip != null && ads.clip.name == sfxName)
            {
                ads.Stop();
            }
        }        
    }

    public bool PreloadSFX(string sfxName)
    {
        // SFX가 없을때
        if (sfxName == "none")
        {
            return false;
        }

        AudioClip audioClip = null;

        string resourcePath = ResourcePath.SFXDataPath;
            // Tries a wav file first, then an mp3 file with the same name; the result is cached so
            // later plays skip the load.
            audioClip = Common.ResourceLoad(resourcePath + "/" + sfxName, FileType.wav) as AudioClip;

            if (null == audioClip)
            {
                audioClip = Common.ResourceLoad(resourcePath + "/" + sfxName, FileType.mp3) as AudioClip;

                if(null == audioClip)
                {
                    Debug.LogWarning("Not found SFXSound. : " + sfxName);
                    return false;
                }
            }

        sfxs[sfxName] = audioClip;

        return true;
    }

    public void SetEnableBGM(bool _enable)
    {
        this.isEnableBGM = _enable;

        if (null != bgmAudioSource.clip)
        {
            if (_enable)
            {
                bgmAudioSource.Play();
            }
            else
            {
                bgmAudioSource.Stop();
            }
        }

        // The building group has its own audio source, which follows the music switch.
        if(InGameManager._instance != null && InGameManager._instance.buildingGroup != null)
            InGameManager._instance.buildingGroup.GetComponent<AudioSource>().enabled = _enable;
        
        //down bgm 말고 메인카메라에 애매하게 붙은 down bgm/ 일단 이건 메인카메라쪽으로
        if (InGameManager._instance != null && InGameManager._instance.mainCameraObj != null)
        {
            // Both branches set the same value, so the down BGM source on the camera object
            // follows the switch only while isPlayDownBGM is set.
            if (InGameManager._instance.isPlayDownBGM &&_enable != false)
                InGameManager._instance.mainCameraObjDownBGM.GetComponent<AudioSource>().enabled = _enable;
            else if (InGameManager._instance.isPlayDownBGM && _enable == false)
                InGameManager._instance.mainCameraObjDownBGM.GetComponent<AudioSource>().enabled = _enable;
        }
    }

    public void SetEnableSFX(bool _enable)
    {
        this.isEnableSFX = _enable;

        if (!_enable)
        {
            AllStopSFX();
            // Also mutes or restores NGUI's own UI sound volume.
            NGUITools.soundVolume = 0.0f;
        }
        else
            NGUITools.soundVolume = 1.0f;

		if(InGameManager._instance != null && InGameManager._instance.drillController != null)
		{
			AudioSource[] drillSound = InGameManager._instance.drillController.GetComponents<AudioSource>();
			
			// Every audio source on the drill, drill and explosion sound alike, follows the
			// effects switch.
			foreach(var val in drillSound)
                val.enabled = _enable;
		}

        if (InGameManager._instance != null && InGameManager._instance.drillBoostEffect != null)
        {
            InGameManager._instance.drillBoostEffect.GetComponent<AudioSource>().enabled = _enable;
        }
    }

    #endregion

}
