/*
 * Persists single values in PlayerPrefs as JSON. Setting Value or calling ChangeValue writes the
 * whole Savable, key included, through JsonUtility under its key. LoadOrCreate restores an
 * existing entry, or creates one with a default and saves it at once. JsonableDateTime stores a
 * DateTime as six int fields so it can pass through JsonUtility.
 */
using UnityEngine;

public class Savable<T>
{
    [SerializeField]
    private string key;
    [SerializeField]
    private T value;

    public Savable(string key, T value)
    {
        this.key = key;
        this.value = value;
    }

    public T Value
    {
        get
        {
            return value;
        }
        set
        {
            this.value = value;
            Save();
        }
    }

    public void Save()
    {
        // The JSON holds both key and value, so a loaded object keeps its key and later saves
        // overwrite the same entry.
        PlayerPrefs.SetString(key, JsonUtility.ToJson(this));
    }

    public static Savable<T> LoadOrCreate(string key, T val)
    {
        if (PlayerPrefs.HasKey(key))
        {
            // An existing entry wins; the passed default is ignored.
            return JsonUtility.FromJson<Savable<T>>(PlayerPrefs.GetString(key));
        }
        else
        {
            Savable<T> savable = new Savable<T>(key, val);
            savable.Save();
            return savable;
        }
    }

    /// <summary>
    /// Same effect as setting Value.
    /// </summary>
    public void ChangeValue(T newValue)
    {
        value = newValue;
        Save();
    }
}

[System.Serializable]
public class JsonableDateTime
{
    [SerializeField]
    private int year;
    [SerializeField]
    private int month;
    [SerializeField]
    private int day;
    [SerializeField]
    private int hour;
    [SerializeField]
    private int minute;
    [SerializeField]
    private int second;

    /// <summary>
    /// Kept to whole seconds; milliseconds and Kind are dropped.
    /// </summary>
    public JsonableDateTime(System.DateTime source)
    {
        year = source.Year;
        month = source.Month;
        day = source.Day;

        hour = source.Hour;
        minute = source.Minute;
        second = source.Second;
    }

    public int Year
    {
        get
        {
            return year;
        }
    }

    public int Month
    {
        get
        {
            return month;
        }
    }

    public int Day
    {
        get
        {
            return day;
        }
    }

    public int Hour
    {
        get
        {
            return hour;
        }
    }

    public int Minute
    {
        get
        {
            return minute;
        }
    }

    public int Second
    {
        get
        {
            return second;
        }
    }

    public System.DateTime ToSystemDateTime()
    {
        // Rebuilds a DateTime of Unspecified kind from the stored fields.
        return new System.DateTime(year, month, day, hour, minute, second);
    }
}
