// Stand-in for the ad SDK (AdMob and the GoogleMobileAds types) — not the real thing; see README.md.
using System;
using UnityEngine;

/// <summary>
/// No ad can be shown here: a rewarded video reports "not shown", unless a test called
/// ShowNextVideoForTest, which makes the next one report "shown". Interstitials only print.
/// </summary>
public class AdMob : MonoBehaviour
{
    public static AdMob Instance;

    public static event Action OnRewardedVideoShown;
    public static event Action OnRewardedVideoNotShown;
    /// <summary>Raised (before OnRewardedVideoShown) when a video is shown; its handlers are then dropped.</summary>
    public static event Action OnRewardedVideoShown_Clear;

    public bool useRewardBasedVideo = true;

    static bool showNext;

    /// <summary>Test entry: the next rewarded video reports "shown".</summary>
    public static void ShowNextVideoForTest() { showNext = true; }

    void Awake()
    {
        Instance = this;
    }

    public void ShowVideoBanner()
    {
        if (showNext)
        {
            showNext = false;
            Console.WriteLine("[ad] rewarded video shown");
            Action clear = OnRewardedVideoShown_Clear;
            OnRewardedVideoShown_Clear = null;
            if (clear != null) clear();
            if (OnRewardedVideoShown != null) OnRewardedVideoShown();
        }
        else
        {
            Console.WriteLine("[ad] rewarded video not shown");
            if (OnRewardedVideoNotShown != null) OnRewardedVideoNotShown();
        }
    }

    public void ShowInterstitialBanner()
    {
        Console.WriteLine("[ad] interstitial not shown");
    }
}

namespace GoogleMobileAds.Api
{
    public class AdRequest { }

    public class AdFailedToLoadEventArgs : EventArgs { }

    public class CustomNativeEventArgs : EventArgs { }
}
