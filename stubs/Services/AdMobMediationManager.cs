// Stand-in for the maker's ad-mediation SDK (AdMob mediation): no ad is loaded or played. A
// rewarded video "plays" for a moment of game time, then reports testResult (Rewarded unless a
// test set Failed or Closed). No interstitial is ever shown.
using System;
using System.Collections;
using UnityEngine;

public class AdMobMediationManager : SA.Common.Pattern.Singleton<AdMobMediationManager>
{
    public enum AdsResult
    {
        Rewarded,
        Failed,
        Closed,
    }

    public const float VideoPlayTime = 1.0f;

    // What the next videos report. Only a test sets it.
    public AdsResult testResult = AdsResult.Rewarded;

    public bool isProcessingVideoAd = false;
    public bool isPlayInterstitial = false;

    // Nothing to start; callers may call it more than once.
    public void Initialize()
    {
    }

    public void ShowRewardBasedVideo_Adx(Action<AdsResult, string> onResult, Action onLoading)
    {
        // The callers clear the flag themselves, half a second after the result.
        isProcessingVideoAd = true;
        StartCoroutine(PlayRewardVideo(onResult, onLoading));
    }

    IEnumerator PlayRewardVideo(Action<AdsResult, string> onResult, Action onLoading)
    {
        if (onLoading != null)
            onLoading();

        yield return new WaitForSeconds(VideoPlayTime);

        AdsResult result = testResult;
        string msg = string.Empty;
        if (result == AdsResult.Failed)
            msg = "No video ad available.";

        Debug.Log("AdMobMediationManager: rewarded video " + result);
        if (onResult != null)
            onResult(result, msg);
    }
}
