/*
 * Drives a VK account panel whose button label and enabled actions follow the plugin's login
 * state, and whose join actions send groups.join requests through the shared VkApi instance. Start
 * runs UpdateUI once and subscribes it to the LoggedIn and LoggedOut events, which OnDestroy
 * unsubscribes. A successful join is recorded in one of two places: the game passport flag for the
 * first group, or a PlayerPrefs key for the second. UpdateUI reads both back, so each join button
 * stays disabled once its join has succeeded.
 */
using UnityEngine;
using UnityEngine.UI;
using com.playGenesis.VkUnityPlugin;

namespace Garnotor.VK.Utils
{
    public class MySocialFriend
    {
        string id;
        string name;
        string photopath;
        Texture2D photo;
        public MySocialFriend(string id, string name, string photoPath)
        {
            this.id = id;
            this.name = name;
            this.photopath = photoPath;
        }
    }
}

public class UIVKManager : MonoBehaviour
{
    [SerializeField]
    GameObject FriendZoneWindow;

    [SerializeField]
    Text txtLoginBtnText;
    [SerializeField]
    string garnotorGroupId, VKGamemesGroup;
    [SerializeField]
    Button btnJoinUs, btnJoinVKCommunity, btnInviteFriends;

    void Start()
    {
        UpdateUI();

        VkApi.VkApiInstance.LoggedIn += VkApiInstance_LoggedIn;
        VkApi.VkApiInstance.LoggedOut += VkApiInstance_LoggedOut;
    }



    /// <summary>
    /// When logged out, all three action buttons are disabled regardless of earlier joins. When
    /// logged in, invite is enabled, and each join button is enabled only while its recorded join
    /// is absent.
    /// </summary>
    void UpdateUI()
    {
        if (!VkApi.VkApiInstance.IsUserLoggedIn)
        {
            txtLoginBtnText.text = "Войти в VK";

            btnJoinUs.interactable = false;
            btnJoinVKCommunity.interactable = false;
            btnInviteFriends.interactable = false;
        }
        else
        {
            txtLoginBtnText.text = "Выйти";

            if (GameController.Instance.Passport.IsJoinedUs)
                btnJoinUs.interactable = false;
            else
                btnJoinUs.interactable = true;


            // Only the key's presence counts; the stored value is never read.
            if (PlayerPrefs.HasKey("user_default_joined_vkgames"))
                btnJoinVKCommunity.interactable = false;
            else
                btnJoinVKCommunity.interactable = true;

            btnInviteFriends.interactable = true;
        }
    }


    void VkApiInstance_LoggedOut()
    {
        UpdateUI();
    }

    void VkApiInstance_LoggedIn()
    {
        UpdateUI();
    }

    void OnDestroy()
    {
        // Removes the handlers added in Start so later login changes no longer call UpdateUI on
        // this destroyed component.
        VkApi.VkApiInstance.LoggedIn -= VkApiInstance_LoggedIn;
        VkApi.VkApiInstance.LoggedOut -= VkApiInstance_LoggedOut;
    }

    public void Close()
    {
        GameController.Instance.State = GameState.StartMenu;
    }

    public void LoginOrLogout()
    {
        if (!VkApi.VkApiInstance.IsUserLoggedIn)
        {
            VkApi.VkApiInstance.Login(); // открывает окно авторизации VK
        }
        else
        {
            VkApi.VkApiInstance.Logout();
        }
    }


    public void JoinUS()
    {
        VKRequest req = new VKRequest();
        req.url = "groups.join?group_id=" + garnotorGroupId;
        // Runs when the plugin delivers the response. On error, the button and passport are left
        // unchanged, so the user can press again. On success, the passport grants "fox" and
        // records the join that UpdateUI later reads.
        req.CallBackFunction = t =>
          {
              if (t.error == null)
              {
                  btnJoinUs.interactable = false;
                  GameController.Instance.Passport.AddToBought("fox");
                  GameController.Instance.Passport.IsJoinedUs = true;
              }
          };
        VkApi.VkApiInstance.Call(req);
    }

    public void JoinVKGames()
    {
        VKRequest req = new VKRequest();
        req.url = "groups.join?group_id=" + VKGamemesGroup;
        req.CallBackFunction = t =>
        {
            if (t.error == null)
            {
                btnJoinVKCommunity.interactable = false;
                // Writes the key that UpdateUI tests for presence.
                PlayerPrefs.SetInt("user_default_joined_vkgames", 1);
            }
        };

        VkApi.VkApiInstance.Call(req);
    }

    public void ShowFriendZone()
    {
        FriendZoneWindow.SetActive(true);
    }

}
