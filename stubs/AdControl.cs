// Stand-in of the ad service's controller: it logs each ad and shows none. A rewarded ad counts
// as watched to the end.
using System;
using UnityEngine;

public class AdControl : ControlsBase<AdControl>
{
    public void ShowSplash()
    {
        Debug.Log("ad: splash");
    }

    public void ShowBanner()
    {
        Debug.Log("ad: banner");
    }

    public void ShowIntAd(string placement)
    {
        Debug.Log("ad: interstitial " + placement);
    }

    public void ShowRwAd(string placement, Action onReward, Action onClose, Action onShown)
    {
        Debug.Log("ad: rewarded " + placement);
        onShown();
        onReward();
        onClose();
    }
}
