/*
 * Stores one character's settings as an asset: its number, id and display name, how it is obtained
 * with the amount that goes with it, its store and in-game prefabs, and a planet prefab.
 * GetPersonage finds a character by id among the assets under the Personage folder of Resources.
 */
using UnityEngine;

public class PersonageParameters : ScriptableObject
{
    [SerializeField, Header("Инфо персонажа")]
    private int personageNumber;
    [SerializeField] private string personageId;
    [SerializeField] private string personageName;

    [SerializeField, Header("Получение персонажа")]
    private TypeOfPersonageReceipt typeOfReceipt;
    /// <summary>
    /// Store shows this as the crystal price or the money amount, depending on the receipt type,
    /// and subtracts it from crystals on a crystal purchase.
    /// </summary>
    [SerializeField] private int count;

    [SerializeField, Header("Префабы персонажа")]
    private GameObject inStorePrefab;
    [SerializeField] private GameObject inGamePrefab;

    [SerializeField, Header("Префаб Планеты")]
    private GameObject planetPrefab;

    public int PersonageNumber
    {
        get
        {
            return personageNumber;
        }
    }

    public string PersonageID
    {
        get
        {
            return personageId;
        }
    }

    public string PersonageName
    {
        get
        {
            return personageName;
        }
    }

    public TypeOfPersonageReceipt TypeOfReceipt
    {
        get
        {
            return typeOfReceipt;
        }
    }

    public int Count
    {
        get
        {
            return count;
        }
    }

    public GameObject InStorePrefab
    {
        get
        {
            return inStorePrefab;
        }
    }

    public GameObject InGamePrefab
    {
        get
        {
            return inGamePrefab;
        }
    }

    public GameObject PlanetPrefab
    {
        get
        {
            return planetPrefab;
        }
    }

    public static PersonageParameters GetPersonage(string id)
    {
        // Every call loads all character assets again, then searches them in order, returning the
        // first id match or null.
        var pers = Resources.LoadAll<PersonageParameters>("Personage/");

        foreach(var p in pers)
        {
            Debug.Log(p.personageId + " = " + id);
            if (p.personageId.Equals(id))
            {
                return p;
            }
        }
        return null;
    }
}
