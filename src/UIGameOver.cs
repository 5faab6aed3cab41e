/*
 * Fills the game-over screen each time it is enabled with the run's coins, the best score and,
 * when the run beat it, the margin. It then starts a coroutine that gets an app access token from
 * VK's OAuth endpoint using client credentials. For a logged-in user only, the coroutine sends the
 * coins as an app event and then asks MyVKLeaderboard to reload. Runs above 30 coins also trigger
 * a rewarded ad.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using com.playGenesis.VkUnityPlugin;
using com.playGenesis.VkUnityPlugin.MiniJSON;

public class UIGameOver : MonoBehaviour
{
    const string AppId = "YOUR_VK_APP_ID";
    const string AppSecret = "YOUR_VK_APP_SECRET";

    [SerializeField]
    Text txtScore;
    [SerializeField]
    Text txtBestScore;
    [SerializeField]
    Text txtDebug;

    [SerializeField]
    Animator anim;
	
	void OnEnable ()
    {
        txtScore.text = GameController.Instance.Score.Coins.ToString();
        txtBestScore.text = GameController.Instance.Score.BestScore.ToString();

        // For example, 45 coins against a best of 40 makes the label read "40 (+5)".
        if (GameController.Instance.Score.Coins > GameController.Instance.Score.BestScore)
            txtBestScore.text += " (+" + (GameController.Instance.Score.Coins - GameController.Instance.Score.BestScore).ToString() + ")";

        anim.Play("result_appear");

		StartCoroutine(GetAppToken());

        if (GameController.Instance.Score.Coins > 30)
        {
            RewardedAdsHandler.Instance.ShowRewardedAd();
        }
    }

	private IEnumerator GetAppToken()
	{
		WWW www = new WWW("https://oauth.vk.com/access_token?client_id=" + AppId + "&client_secret=" + AppSecret + "&v=5.60&grant_type=client_credentials");
		yield return www;
		Dictionary<string,object> reply = Json.Deserialize(www.text) as Dictionary<string, object>;
		// A reply that does not parse as an object, or lacks access_token, ends the coroutine
		// quietly, so no event is sent and no reload happens.
		if (reply == null || !reply.ContainsKey("access_token"))
			yield break;
		string token = reply["access_token"].ToString();
		if (VkApi.VkApiInstance.IsUserLoggedIn)
		{
			VKRequest req = new VKRequest();
			req.url = "apps.getLeaderboard?type=score&global=1&token=" + token + "&client_secret=" + AppSecret;
			req.CallBackFunction = SetLeaderBoard;
			// Sends the current coin count as the event value for the logged-in user id,
			// authorised with the app token just obtained.
			WWW www2 = new WWW ("https://api.vk.com/method/secure.addAppEvent?user_id=" + VkApi.CurrentToken.user_id + "&activity_id=2&value=" + GameController.Instance.Score.Coins + "&access_token=" + token + "&client_secret=" + AppSecret);
			yield return www2;
			txtDebug.text += www2.text;
        	// Runs only after the event request has completed, so the reload comes after the score
        	// was sent.
        	MyVKLeaderboard.CheckLeaders();
		}
	}

    void SetLeaderBoard(VKRequest req)
    {
        if (req.error != null)
            return;

        Dictionary<string, object> result = Json.Deserialize(req.response) as Dictionary<string, object>;
        Dictionary<string, object> response = result["response"] as Dictionary<string, object>;
        Debug.Log(string.Empty);
    }

    void OnDisable()
    {
    }

    public void ToMenu()
    {
        ScreenController.Instance.State = ScreenState.MainMenu;
    }
}
