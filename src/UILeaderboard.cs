/*
 * Renders two leaderboard text panels, one for friends and one for all players, from lists that
 * MyVKLeaderboard raises through static events. Two toggles switch between the panels. Start asks
 * for a reload and subscribes both handlers, and OnDestroy removes them. Each handler rebuilds its
 * text with up to ten ranked rows, highlighting the current user in red rich text. If the user is
 * ranked lower, the handler appends their row with its real position. Close hands control back to
 * the GameController start menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using com.playGenesis.VkUnityPlugin;

public class UILeaderboard : MonoBehaviour
{
    [SerializeField]
    GameObject LeadersFriends;
    [SerializeField]
    GameObject LeadersAll;

    [SerializeField]
    Toggle ToggleFriends;
    [SerializeField]
    Toggle ToggleAll;

    [SerializeField]
    Text TextAll, TextFriends;


    void Start()
    {
        MyVKLeaderboard.CheckLeaders();
        MyVKLeaderboard.OnLeadersAllLoaded += MyVKLeaderboard_OnLeadersAllLoaded;
        MyVKLeaderboard.OnLeadersFriendsLoaded += MyVKLeaderboard_OnLeadersFriendsLoaded;
    }

    void OnDestroy()
    {
        MyVKLeaderboard.OnLeadersAllLoaded -= MyVKLeaderboard_OnLeadersAllLoaded;
        MyVKLeaderboard.OnLeadersFriendsLoaded -= MyVKLeaderboard_OnLeadersFriendsLoaded;
    }

    /// <summary>
    /// Rank is the list position plus one, and each score is looked up by id through
    /// MyVKLeaderboard.GetScore. Names longer than 16 characters are cut to 16 and followed by
    /// "...", so a 20-character name shows its first 16 characters and an ellipsis.
    /// </summary>
    private void MyVKLeaderboard_OnLeadersFriendsLoaded(List<VKUser> leaders)
    {
        TextFriends.text = string.Empty;
        bool isUserInTop = false;
        // Caps the rows at ten: a 4-entry list gives 4 rows, and a 25-entry list gives 10.
        for (int i = 0; i < (leaders.Count < 10 ? leaders.Count : 10); i++)
        {
            string name = leaders[i].first_name + " " + leaders[i].last_name;
            if (name.Length > 16)
            {
                name = name.Substring(0,16) + "...";

            }

            // Ids are compared as strings with the logged-in token's user_id; the same test below
            // closes the red tag after the row.
            if (leaders[i].id.ToString().Equals(VkApi.CurrentToken.user_id))
            {
                TextFriends.text += "<color=red>";
                isUserInTop = true;
            }

            TextFriends.text += (i + 1).ToString() + ". " + name + " - " + MyVKLeaderboard.GetScore(leaders[i].id.ToString());

            if (leaders[i].id.ToString().Equals(VkApi.CurrentToken.user_id))
                TextFriends.text += "</color>";

            TextFriends.text += "\n";
        }

        // Reached only when the user is not among the first ten. It scans the whole list and
        // appends the user's row with rank i + 1, so position 14 shows as "14.". Here names are
        // cut to 20 characters only once they exceed 22. If the user is absent, nothing is added.
        if (!isUserInTop)
        {
            for (int i = 0; i < leaders.Count; i++)
            {
                if (leaders[i].id.ToString().Equals(VkApi.CurrentToken.user_id))
                {
                    string name = leaders[i].first_name + " " + leaders[i].last_name;
                    if (name.Length > 22)
                    {
                        name = name.Substring(0, 20) + "...";

                    }
                    TextFriends.text += "<color=red>";
                    TextFriends.text += (i + 1).ToString() + ". " + name + " - " + MyVKLeaderboard.GetScore(leaders[i].id.ToString());
                    TextFriends.text += "</color>";
                    TextFriends.text += "\n";
                }
            }
        }
    }


    /// <summary>
    /// Same layout as the friends handler, applied to TextAll: a ten-row cap, the same truncation,
    /// and the red highlight with a fallback row for a user ranked below ten.
    /// </summary>
    private void MyVKLeaderboard_OnLeadersAllLoaded(List<VKUser> leaders)
    {
        TextAll.text = string.Empty;
        bool isUserInTop = false;
        for (int i = 0; i < (leaders.Count < 10 ? leaders.Count : 10); i++)
        {
            string name = leaders[i].first_name + " " + leaders[i].last_name;
            if (name.Length > 16)
            {
                name =name.Substring(0, 16) + "...";
            }

            if (leaders[i].id.ToString().Equals(VkApi.CurrentToken.user_id))
            {
                TextAll.text += "<color=red>";
                isUserInTop = true;
            }

            TextAll.text += (i + 1).ToString() + ". " + name + " - " + MyVKLeaderboard.GetScore(leaders[i].id.ToString());

            if (leaders[i].id.ToString().Equals(VkApi.CurrentToken.user_id))
                TextAll.text += "</color>";

            TextAll.text += "\n";
        }

        if (!isUserInTop)
        {
            for (int i = 0; i < leaders.Count; i++)
            {
                if (leaders[i].id.ToString().Equals(VkApi.CurrentToken.user_id))
                {
                    string name = leaders[i].first_name + " " + leaders[i].last_name;
                    if (name.Length > 22)
                    {
                        name = name.Substring(0, 20) + "...";

                    }
                    TextAll.text += "<color=red>";
                    TextAll.text += (i + 1).ToString() + ". " + name + " - " + MyVKLeaderboard.GetScore(leaders[i].id.ToString());
                    TextAll.text += "</color>";
                    TextAll.text += "\n";
                }
            }
        }
    }



    public void Close()
    {
        GameController.Instance.State = GameState.StartMenu;
    }

    /// <summary>
    /// Each toggle passes itself. A panel is shown when the toggle's state equals whether it is
    /// that panel's toggle. Turning Friends on shows Friends and hides All. Turning Friends off
    /// hides Friends but shows All, since false equals false.
    /// </summary>
    public void Switch(Toggle tg)
    {
        LeadersFriends.gameObject.SetActive(tg.isOn == tg.Equals(ToggleFriends));

        LeadersAll.gameObject.SetActive(tg.isOn == tg.Equals(ToggleAll));
    }
}
