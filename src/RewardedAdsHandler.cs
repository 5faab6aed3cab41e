/*
 * Shows the Unity Ads rewardedVideo placement on request. RewardedVideoFinish is raised only when
 * the ad plays to the end; skips and failures are only logged. Instance is set in Start, so it is
 * null before that.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class RewardedAdsHandler : MonoBehaviour
{
    public static event System.Action RewardedVideoFinish;

    public static RewardedAdsHandler Instance
    {
        get; private set;
    }

    void Start()
    {
        Instance = this;
    }

    public void ShowRewardedAd()
    {
        // If the placement isn't ready, nothing is shown and no callback or event follows.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
            Debug.Log("Show Rewarded");
        }
        else
        {
            Debug.Log("Rewarded not ready");
        }
    }

    /// <summary>
    /// Unity Ads calls this with the outcome through the resultCallback set in ShowRewardedAd.
    /// </summary>
    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                if (RewardedVideoFinish != null)
                    RewardedVideoFinish();
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }

}
