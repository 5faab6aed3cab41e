/*
 * Runs the main menu: the player's VK name and avatar, the random-character option, the top three
 * of the all-players leaderboard, and buttons that lead to play, VK, leaderboard, store and tree.
 * The name is cached in PlayerPrefs, and the avatar is cached as avatar.png under
 * persistentDataPath and in the static avaTexture; Start restores both. After a VK login, a
 * users.get request fetches the name and photo URL. The name is applied at once, but the photo is
 * downloaded only when the object is next enabled, one second later through StartCor. The download
 * then replaces the cached file and clears the pending URL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using com.playGenesis.VkUnityPlugin;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIMainMenu : MonoBehaviour
{
    string photourl = string.Empty;
    [SerializeField]
    VkApi vkApi;
    [SerializeField]
    Image imgAva;
    [SerializeField]
    Image imgIsRandomChar;
    [SerializeField]
    Text txtName;
    [SerializeField]
    Text txtLeaders;
    [SerializeField]
    Texture2D default_tex;
    [SerializeField]
    Sprite no, yes;
    /// <summary>
    /// Static, so a loaded avatar carries over to later instances in the same run, and Start reuses
    /// it instead of reading the file.
    /// </summary>
    public static Texture2D avaTexture;

	/// <summary>
	/// Shown until a VK name is cached or fetched; as a static field, it also carries the last
	/// loaded name to later instances.
	/// </summary>
	public static string name = "Мистер";	
    public static string lastname = "Вхо";

    bool isRandomCharacter
    {
        get
        {
            // A missing key reads as 0, so random selection is off until the player toggles it.
            return PlayerPrefs.GetInt("user_default_random_char") > 0;
        }
        set
        {
            if (value)
            {
                PlayerPrefs.SetInt("user_default_random_char", 1);
                imgIsRandomChar.sprite = yes;
            }
            else
            {
                PlayerPrefs.SetInt("user_default_random_char", 0);
                imgIsRandomChar.sprite = no;
            }
        }
    }

    void Start()
    {


        MyVKLeaderboard.CheckLeaders();


        // Assigning the property to itself runs the setter, which writes the stored value back and
        // shows the matching yes or no sprite.
        isRandomCharacter = isRandomCharacter;

        if (PlayerPrefs.HasKey("user_vk_name"))
        {
            name = PlayerPrefs.GetString("user_vk_name");
        }
        if (PlayerPrefs.HasKey("user_vk_lastname"))
        {
            lastname = PlayerPrefs.GetString("user_vk_lastname");
        }

        txtName.text = name + "\n" + lastname;



        // Only when no avatar is held yet: load the cached PNG if one exists, otherwise save the
        // default texture as the cache.
        if (avaTexture == null)
        {
            if (File.Exists(Application.persistentDataPath + "/avatar.png"))
            {
                FileStream file = File.OpenRead(Application.persistentDataPath + "/avatar.png");
                byte[] readBinary = new byte[file.Length];
                file.Read(readBinary, 0, readBinary.Length);
                file.Close();
                // LoadImage resizes this texture to the decoded PNG's own dimensions, replacing
                // the initial 100 by 100.
                Texture2D avatex = new Texture2D(100, 100);
                avatex.LoadImage(readBinary);
                avaTexture = avatex;
                imgAva.sprite = Sprite.Create(avatex, new Rect(0F, 0F, 100F, 100F), Vector2.one * 0.5F);
            }
            else
            {
                avaTexture = default_tex;
                byte[] export = avaTexture.EncodeToPNG();
                FileStream file2 = File.Create(Application.persistentDataPath + "/avatar.png");
                file2.Write(export, 0, export.Length);
                file2.Close();
            }
        }
        else
        {
            imgAva.sprite = Sprite.Create(avaTexture, new Rect(0F, 0F, 100F, 100F), Vector2.one * 0.5F);
        }

		VkApi.VkApiInstance.LoggedIn += VkApiInstance_LoggedIn;
		MyVKLeaderboard.OnLeadersAllLoaded += OnLeadersLoaded;
    }

	void OnDestroy()
	{
		VkApi.VkApiInstance.LoggedIn -= VkApiInstance_LoggedIn;
		MyVKLeaderboard.OnLeadersAllLoaded -= OnLeadersLoaded;
	}

    /// <summary>
    /// Shows only the top three of the all-players list, with 16-character truncation and the
    /// current user in red.
    /// </summary>
    void OnLeadersLoaded(List<VKUser> leaders)
    {

        txtLeaders.text = string.Empty;
        for (int i = 0; i < (leaders.Count < 3 ? leaders.Count : 3); i++)
        {
            string name = leaders[i].first_name + " " + leaders[i].last_name;
            if (name.Length > 16)
            {
                name = name.Substring(0, 16) + "...";
            }

            if (leaders[i].id.ToString().Equals(VkApi.CurrentToken.user_id))
                txtLeaders.text += "<color=red>";

            txtLeaders.text += (i + 1).ToString() + ". " + name + " - " + MyVKLeaderboard.GetScore(leaders[i].id.ToString());

            if (leaders[i].id.ToString().Equals(VkApi.CurrentToken.user_id))
                txtLeaders.text += "</color>";

            txtLeaders.text += "\n";
        }
    }

    void OnEnable()
    {
        // photourl is non-empty only between OnUserGet and the end of a successful download, so
        // only re-enabling after a login starts the delayed download.
        if (photourl != string.Empty)
            Invoke("StartCor", 1f);
    }

    void StartCor()
    {
        // Checked again because the delay leaves time for the URL to be cleared.
        if (photourl != string.Empty)
            StartCoroutine(LoadUserAva(photourl));
    }


    void VkApiInstance_LoggedIn()
    {
        VKRequest req = new VKRequest();
        req.url = "users.get?user_id=" + VkApi.CurrentToken.user_id + "&fields=photo_100";
        req.CallBackFunction = OnUserGet;
        VkApi.VkApiInstance.Call(req);
    }

    void OnUserGet(VKRequest request)
    {
        if (request.error != null)
            return;
        // Expects a response array whose first entry is this user, with photo_100 present because
        // the request asked for that field.
        Dictionary<string, object> result = com.playGenesis.VkUnityPlugin.MiniJSON.Json.Deserialize(request.response) as Dictionary<string, object>;
        List<object> response = result["response"] as List<object>;
        VKUser user = VKUser.Deserialize(response[0]);
        photourl = user.photo_100;

		name = user.first_name;	
        lastname = user.last_name;
        // Cached so that Start shows this name on later launches before any login.
        PlayerPrefs.SetString("user_vk_name", name);
        PlayerPrefs.SetString("user_vk_lastname", lastname);
        txtName.text = name +"\n"+ lastname;
    }

    public void Play()
    {
		if (isRandomCharacter)
		{
            // In random mode, each Play overwrites the selected character with a randomly chosen
            // available one.
            GameController.Instance.Passport.PersonageSelected.Value = CharacterManager.RandomAvailableCharacter().PersonageID;

		}
		GameController.Instance.State = GameState.Game;
    }

    public void PlayRandom()
	{
		isRandomCharacter = !isRandomCharacter;
	}

    public void LoginVK()
    {
		GameController.Instance.State = GameState.VKMenu;
    }

    public void OpenLeaderboard()
    {
		// Does nothing while logged out.
		if (VkApi.VkApiInstance.IsUserLoggedIn)
		{
			GameController.Instance.State = GameState.Leaderboard;
		}
    }

    public void GoToStore()
    {
        SceneManager.LoadScene("store");
    }

    IEnumerator LoadUserAva(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null)
            yield break;

        avaTexture = www.texture;

        // Unlike the rectangle in Start, this sprite rectangle spans the downloaded texture's full
        // size.
        imgAva.sprite = Sprite.Create(avaTexture, new Rect(0F, 0F, avaTexture.width, avaTexture.height), Vector2.one * 0.5F);

        ReSaveAvatar();
        // Clearing the URL stops later OnEnable calls from downloading the same photo again.
        photourl = string.Empty;
    }

    void ReSaveAvatar()
    {
        // Replaces the cached file that Start reads on a later launch.
        File.Delete(Application.persistentDataPath + "/avatar.png");
        byte[] export = avaTexture.EncodeToPNG();
        FileStream file2 = File.Create(Application.persistentDataPath + "/avatar.png");
        file2.Write(export, 0, export.Length);
        file2.Close();
    }


    public void OpenTree()
    {
        SceneManager.LoadScene("tree");
    }
}
