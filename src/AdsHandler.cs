using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using GoogleMobileAds.Api;
using System;

public class AdsHandler : MonoBehaviour
{
    [SerializeField] string banner_id_android, banner_id_ios, interstitial_id_android, interstitial_id_ios;

    BannerView bannerView;
    InterstitialAd interstitial;

    public static AdsHandler Instance { get; private set; }

    void Start()
    {
        Instance = this;
        Debug.Log("<b>SHOW ADS!</b>");
        ShowBanner();
    }

    public void ShowBanner()
    {
        RequestBanner();
    }

    public void ShowInterstitial()
    {
        RequestInterstitial();
    }

    AdRequest CreateAdRequest()
    {
        return new AdRequest.Builder()
            .AddKeyword("game")
            .SetGender(Gender.Male)
            .SetBirthday(new DateTime(1995, 1, 1))
            .TagForChildDirectedTreatment(false)
            .Build();
    }

    private void RequestBanner()
    {
        #if UNITY_ANDROID
        string adUnitId = banner_id_android;
        #elif UNITY_IPHONE
        string adUnitId = banner_id_ios;
        #else
        string adUnitId = "unexpected_platform";
        #endif
        bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);
        bannerView.LoadAd(CreateAdRequest());
    }

    private void RequestInterstitial()
    {
        #if UNITY_ANDROID
        string adUnitId = interstitial_id_android;
        #elif UNITY_IPHONE
        string adUnitId = interstitial_id_ios;
        #else
        string adUnitId = "unexpected_platform";
        #endif
        if (interstitial != null)
            interstitial.Destroy();
        interstitial = new InterstitialAd(adUnitId);
        interstitial.OnAdLoaded += (sender, args) => interstitial.Show();
        interstitial.LoadAd(CreateAdRequest());
    }
}
