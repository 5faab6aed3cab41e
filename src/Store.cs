/*
 * Character store screen. It cycles through CharacterManager's characters and shows the current
 * one's model, name and position. It also shows one action button, chosen by whether the character
 * is owned or selected and by how it is obtained. A crystal purchase takes the price from the
 * Passport. The social route logs in to VK if needed and joins a group, and success marks the
 * character fox as bought. Every change of index, selection or ownership ends in ChangeInfo, which
 * redraws the screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using com.playGenesis.VkUnityPlugin;

public class Store : MonoBehaviour
{
    public Text CharacterCounter;
    public Text CharacterName;

    /// <summary>
    /// Holds whichever button or panel is showing; ChangeInfo hides it before choosing the next, so
    /// only the new choice is left on.
    /// </summary>
    public GameObject CurrentButton;
    public GameObject SelectButton;
    public GameObject CrystalButton;
    public GameObject SocialButton;
    public GameObject RealButton;
    public GameObject SelectedPanel;
    
    public Text CrystalsCount;
    public Text MoneyCount;
    
    public GameObject CharacterModel;

    PersonageParameters CurrentCharacter;

    /// <summary>
    /// Zero-based position in CharacterManager, shown one-based, so index 0 of 5 characters reads
    /// 1/5.
    /// </summary>
    int Index;

    string counterFormat = "{0}/{1}";

    void Start()
    {
        // With no characters the store stays empty and the login handler is never subscribed.
        if (CharacterManager.Count == 0)
        {
            Debug.LogError("No characters.");
            return;
        }

        CurrentCharacter = CharacterManager.GetCharacter(Index);

        ChangeInfo();

        VkApi.VkApiInstance.LoggedIn += OnLogged;
    }

	void OnDestroy()
	{
		VkApi.VkApiInstance.LoggedIn -= OnLogged;
	}

	void ChangeInfo()
    {
        CharacterCounter.text = string.Format(counterFormat, Index + 1, CharacterManager.Count);
        CharacterName.text = CurrentCharacter.PersonageName;
        Destroy(CharacterModel);
        CharacterModel = Instantiate(CurrentCharacter.InStorePrefab);

        CurrentButton.SetActive(false);

        // Owned and default characters show Select, or the Selected panel when already chosen;
        // others show the button for their receipt type with its amount.
        if (GameController.Instance.Passport.IsBought(CurrentCharacter.PersonageID) || CurrentCharacter.TypeOfReceipt == TypeOfPersonageReceipt.DefaultOne)
        {
            if (CurrentCharacter.PersonageID == GameController.Instance.Passport.PersonageSelected.Value)
            {
                CurrentButton = SelectedPanel;
            }
            else
            {
                CurrentButton = SelectButton;
            }
        }
        else
        {
            switch (CurrentCharacter.TypeOfReceipt)
            {
                case TypeOfPersonageReceipt.Crystal:
                    CurrentButton = CrystalButton;
                    CrystalsCount.text = CurrentCharacter.Count.ToString();
                    break;
                case TypeOfPersonageReceipt.InappPurchase:
                    CurrentButton = RealButton;
                    MoneyCount.text = CurrentCharacter.Count.ToString();
                    break;
                case TypeOfPersonageReceipt.Social:
                    CurrentButton = SocialButton;
                    break;
            }
        }

        CurrentButton.SetActive(true);
    }

    public virtual void Next(bool right)
    {
        if (right)
        {
            // Navigation wraps: with 3 characters, right from index 2 goes to 0, and left from 0
            // goes to 2.
            if (Index == CharacterManager.Count - 1)
            {
                Index = 0;
            }
            else
            {
                ++Index;
            }
        }
        else
        {
            if (Index == 0)
            {
                Index = CharacterManager.Count - 1;
            }
            else
            {
                --Index;
            }
        }

        CurrentCharacter = CharacterManager.GetCharacter(Index);

        ChangeInfo();
    }

    public virtual void Select()
    {
        GameController.Instance.Passport.PersonageSelected.ChangeValue(CurrentCharacter.PersonageID);
        ChangeInfo();
    }

    public virtual void SocialByu()
    {
        if (VkApi.VkApiInstance.IsUserLoggedIn)
        {
            JoinGroup();
        }
        else
        {
            // Joining then waits for the LoggedIn event, which OnLogged handles.
            VkApi.VkApiInstance.Login();
        }
    }

    void OnLogged()
    {
        JoinGroup();
    }

    void JoinGroup()
    {
        VKRequest req = new VKRequest()
        {
            url = "groups.join?group_id=132382913",
            CallBackFunction = (response) =>
            {
                // On a response without error, fox is granted whichever character is on screen,
                // and the joined flag is set.
                if (response.error == null)
                {
                    GameController.Instance.Passport.AddToBought("fox");
                    GameController.Instance.Passport.IsJoinedUs = true;
                    ChangeInfo();
                }
            }
        };

        VkApi.VkApiInstance.Call(req);
    }

    public virtual void CrystalByu()
    {
        // Returns without change when crystals are below the price; for example, 30 crystals and a
        // price of 25 leave 5.
        if (GameController.Instance.Passport.Cry.Value < CurrentCharacter.Count)
            return;

        GameController.Instance.Passport.Cry.ChangeValue(GameController.Instance.Passport.Cry.Value - CurrentCharacter.Count);
        GameController.Instance.Passport.AddToBought(CurrentCharacter.PersonageID);
        ChangeInfo();
    }

    public virtual void RealByu()
    {
    }

    public void CloseStore()
    {
        SceneManager.LoadScene("game");
    }
}
