/*
 * Loads every PersonageParameters asset under a Resources path at Awake into one static array
 * shared by all instances, then serves characters by index or at random from those the player has
 * bought or gets by default.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterManager : MonoBehaviour {

    static PersonageParameters[] AllChars;
    public string path = "Personage/";

    /// <summary>
    /// Count and lookups need an instance to have run Awake first, since AllChars is null before
    /// that.
    /// </summary>
    public static int Count
    {
        get { return AllChars.Length; }
    }

    void Awake ()
    {
    	AllChars = Resources.LoadAll<PersonageParameters>(path);
    }
    public static PersonageParameters GetCharacter(int index)
    {
        if (index >= AllChars.Length)
        {
            Debug.LogError("No character with this number.");
            return null;
        }
        return AllChars[index];
    }
    public static PersonageParameters RandomAvailableCharacter()
    {
        List<PersonageParameters> charList = new List<PersonageParameters>();
        foreach (PersonageParameters p in AllChars)
        {
            if (GameController.Instance.Passport.IsBought(p.PersonageID) || p.TypeOfReceipt == TypeOfPersonageReceipt.DefaultOne)
                charList.Add(p);
        }
        // Random.value can return exactly 1, which would give Count, so the next line clamps it to
        // the last index; with 3 characters, 0.5 gives index 1.
        int num = (int)(UnityEngine.Random.value * charList.Count);
        if (num == charList.Count) num = charList.Count - 1;


        return charList[num];
    }
}
