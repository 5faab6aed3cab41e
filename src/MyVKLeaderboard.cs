/*
 * Fetches two VK leaderboards through the VK API plugin: a global board and a friends board. Each
 * response records every listed user's score in one shared static dictionary and sends a users.get
 * request for those ids with the photo_50 field. That reply is parsed into VKUser objects and
 * passed to subscribers through an event, so results arrive through two chained callbacks.
 * CheckLeaders runs on Start and again on each login. GetScore reads back the stored score.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Networking;
using UnityEngine.UI;

using com.playGenesis.VkUnityPlugin.MiniJSON;
using com.playGenesis.VkUnityPlugin;

/// <summary>
/// Keeps the global and friends leaderboards and the last score seen for each user
/// id.
/// </summary>
public class MyVKLeaderboard : MonoBehaviour
{
    private static List<VKUser> leadersAll;
    private static List<VKUser> leadersFriends;

    private static Dictionary<string, Texture2D> photosAll = new Dictionary<string, Texture2D>();

    public static event Action<List<VKUser>> OnLeadersAllLoaded;
    public static event Action<List<VKUser>> OnLeadersFriendsLoaded;

    /// <summary>
    /// Shared by both loaders; the latest score parsed for an id overwrites any earlier one,
    /// whichever board it came from.
    /// </summary>
    private static Dictionary<string, int> score = new Dictionary<string, int>();

    /// <summary>
    /// Unknown ids give 0, so a zero can also mean no board listing that id has loaded.
    /// </summary>
    public static int GetScore(string id)
    {
        if (score.ContainsKey(id))
            return score[id];
        else
            return 0;
    }

    void Start()
    {
        CheckLeaders();
        VkApi.VkApiInstance.LoggedIn += () =>
        {
            CheckLeaders();
        };
    }

    public static void CheckLeaders()
    {
        // The two requests differ only in global=1 versus global=0 and in which loader handles the
        // reply.
        VKRequest req = new VKRequest()
        {
            url = "apps.getLeaderboard?type=score&global=1&client_secret=YOUR_CLIENT_SECRET",
            CallBackFunction = LoadLeadersAll,
        };
        VKRequest req2 = new VKRequest()
        {
            url = "apps.getLeaderboard?type=score&global=0&client_secret=YOUR_CLIENT_SECRET",
            CallBackFunction = LoadLeadersFriends,
        };

        Debug.Log(VkApi.VkApiInstance);

        VkApi.VkApiInstance.Call(req);
        VkApi.VkApiInstance.Call(req2);

        Debug.Log("Проверяй");
    }

    private static void LoadLeadersAll(VKRequest req)
    {
        // On error, scores stay as they were and no users.get request is sent.
        if (req.error != null)
            return;

        // Expects response.items to be a list of objects with user_id and score keys.
        var dict = Json.Deserialize(req.response) as Dictionary<string, object>;
        var respDict = dict["response"] as Dictionary<string, object>;
        var listDict = (respDict["items"] as List<object>);

        string ids = string.Empty;

        // Every entry is kept, so a user outside the top ten can be shown below it; an empty list
        // gives an empty id string.
        int count = listDict.Count;

        for (int i = 0; i < count; i++)
        {
            string id = (listDict[i] as Dictionary<string, object>)["user_id"].ToString();
            int s = 0;
            // A score that doesn't parse as an integer is stored as 0.
            int.TryParse((listDict[i] as Dictionary<string, object>)["score"].ToString(), out s);
            ids += id;
            // Comma between ids but not after the last: ids 1, 2, 3 give "1,2,3".
            if (i < count - 1)
                ids += ",";

            if (score.ContainsKey(id))
            {
                score[id] = s;
            }
            else
            {
                score.Add(id, s);
            }
        }

        // One users.get call covers every id on the board.
        VKRequest req_photos = new VKRequest()
        {
            url = "users.get?user_ids=" + ids + "&fields=photo_50",
            CallBackFunction = (t) =>
            {
                LoadUsers(leadersAll, t);
            },
        };

        VkApi.VkApiInstance.Call(req_photos);
    }

    /// <summary>
    /// Same flow as LoadLeadersAll, writing into the same score dictionary.
    /// </summary>
    private static void LoadLeadersFriends(VKRequest req)
    {
        if (req.error != null)
            return;

        var dict = Json.Deserialize(req.response) as Dictionary<string, object>;
        var respDict = dict["response"] as Dictionary<string, object>;
        var listDict = (respDict["items"] as List<object>);

        string ids = string.Empty;

        int count = listDict.Count;

        for (int i = 0; i < count; i++)
        {
            string id = (listDict[i] as Dictionary<string, object>)["user_id"].ToString();
            int s = 0;
            int.TryParse((listDict[i] as Dictionary<string, object>)["score"].ToString(), out s);
            ids += id;
            if (i < count - 1)
                ids += ",";

            if (score.ContainsKey(id))
            {
                score[id] = s;
            }
            else
            {
                score.Add(id, s);
            }
        }

        VKRequest req_photos = new VKRequest()
        {
            url = "users.get?user_ids=" + ids + "&fields=photo_50",
            CallBackFunction = (t) =>
            {
                LoadUsersFriends(leadersAll, t);
            },
        };

        VkApi.VkApiInstance.Call(req_photos);
    }

    private static void LoadUsers(List<VKUser> users, VKRequest req)
    {
        // A new list is built on each call; it reaches callers only through OnLeadersAllLoaded.
        users = new List<VKUser>();

        if (req.error != null)
            return;

        var dict = Json.Deserialize(req.response) as Dictionary<string, object>;
        // Here response is a list of user objects, each turned into a VKUser in order.
        var listDict = dict["response"] as List<object>;

        for (int i = 0; i < listDict.Count; i++)
            users.Add(VKUser.Deserialize(listDict[i]));

        // Raised only on success; on error nothing is raised.
        if (OnLeadersAllLoaded != null)
            OnLeadersAllLoaded(users);
    }

    /// <summary>
    /// Mirrors LoadUsers but raises OnLeadersFriendsLoaded.
    /// </summary>
    private static void LoadUsersFriends(List<VKUser> users, VKRequest req)
    {
        users = new List<VKUser>();

        if (req.error != null)
            return;

        var dict = Json.Deserialize(req.response) as Dictionary<string, object>;
        var listDict = dict["response"] as List<object>;

        for (int i = 0; i < listDict.Count; i++)
            users.Add(VKUser.Deserialize(listDict[i]));

        if (OnLeadersFriendsLoaded != null)
            OnLeadersFriendsLoaded(users);
    }
}
