// Plain stand-ins for the ad SDKs: Unity Ads (UnityEngine.Advertisements) and Google Mobile Ads
// (GoogleMobileAds.Api). No ad is fetched or shown. A shown ad ends with the setting ADS_RESULT
// (Finished, Skipped or Failed; Finished by default); a loaded ad request, a shown and a destroyed
// interstitial are logged.
using System;
using UnityEngine;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId) { return true; }

        public static void Show(string placementId, ShowOptions options)
        {
            Enum.TryParse(Environment.GetEnvironmentVariable("ADS_RESULT"), out ShowResult result);
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ADS_RESULT")))
                result = ShowResult.Finished;
            Engine.Print("ad: " + placementId + " shown, " + result);
            options.resultCallback?.Invoke(result);
        }
    }
}

namespace GoogleMobileAds.Api
{
    public enum Gender
    {
        Male
    }

    public enum AdPosition
    {
        Bottom
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdRequest
    {
        internal string description = "";

        public class Builder
        {
            readonly AdRequest request = new AdRequest();

            Builder With(string part)
            {
                request.description += (request.description.Length > 0 ? ", " : "") + part;
                return this;
            }

            public Builder AddKeyword(string keyword) { return With("keyword " + keyword); }
            public Builder SetGender(Gender gender) { return With("gender " + gender); }
            public Builder SetBirthday(DateTime birthday) { return With("birthday " + birthday.ToString("yyyy-MM-dd")); }
            public Builder TagForChildDirectedTreatment(bool tag) { return With("child-directed " + tag); }
            public AdRequest Build() { return request; }
        }
    }

    public class BannerView
    {
        readonly string adUnitId;
        readonly AdPosition position;

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            this.adUnitId = adUnitId;
            this.position = position;
        }

        public void LoadAd(AdRequest request) { Engine.Print("ad: banner " + adUnitId + " at " + position + " requested (" + request.description + ")"); }
    }

    public class InterstitialAd
    {
        readonly string adUnitId;

        public event EventHandler<EventArgs> OnAdLoaded;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        /// <summary>Logs the request; the ad is loaded at once.</summary>
        public void LoadAd(AdRequest request)
        {
            Engine.Print("ad: interstitial " + adUnitId + " requested (" + request.description + ")");
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Show() { Engine.Print("ad: interstitial " + adUnitId + " shown"); }
        public void Destroy() { Engine.Print("ad: interstitial " + adUnitId + " destroyed"); }
    }
}
