// Stand-in for the mobile-ads script of the Google Mobile Ads plug-in, an ad service: what it asks
// for and shows are printed lines.
using System;
using UnityEngine;

public class GoogleMobileAdsDemoScript : MonoBehaviour
{
    public static GoogleMobileAdsDemoScript instance;
    bool interstitialRequested;

    void Awake()
    {
        instance = this;
    }

    public void RequestBanner()
    {
        Console.WriteLine("Mobile Ads: a banner is asked for");
    }

    public void RequestInterstitial()
    {
        interstitialRequested = true;
        Console.WriteLine("Mobile Ads: an interstitial is asked for");
    }

    // Shows only an interstitial that was asked for, once.
    public void ShowInterstitial()
    {
        if (interstitialRequested)
        {
            interstitialRequested = false;
            Console.WriteLine("Mobile Ads: an interstitial shows");
        }
    }
}
