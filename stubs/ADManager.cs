// Stand-in for the ad service's ADManager: no ad is shown; a rewarded video counts as watched to the end.
using System;
using UnityEngine;

public class ADManager : MonoBehaviour
{
    public static ADManager instance;
    // 1 once ads are removed.
    public int isDesAd;
    // A test may set it false: no video is loaded.
    public bool IsRewardVideoReady = true;

    void Awake()
    {
        instance = this;
        isDesAd = PlayerPrefs.GetInt("desAd");
    }

    public void ShowRewardVideo(Action onFinished)
    {
        Debug.Log("ad: rewarded video watched");
        onFinished();
    }

    public void HideBanner() => Debug.Log("ad: banner hidden");
}
