/*
 * Holds the player's persistent profile as Savable fields, each loaded from PlayerPrefs on
 * construction or created with a default. Property setters write through to PlayerPrefs
 * immediately. Bought characters are tracked separately, as PlayerPrefs int entries named by a
 * prefix plus the character id.
 */
using UnityEngine;

public class UserPassport
{
    private Savable<int> _cry;
    private Savable<string> _pers_selected;
    private Savable<int> _bestScore;
    private Savable<int> _treeLevel;
    private Savable<int> _treeWaterings;
    private Savable<JsonableDateTime> _lastWatering;
    private Savable<bool> _music;
    private Savable<bool> _sound;
    private Savable<bool> _isJoinedUs;

    /// <summary>
    /// Prefix for purchase keys; fox, for example, is stored as user_default_personage_fox.
    /// </summary>
    private string BoughtCharsFormat = "user_default_personage_";

    public UserPassport()
    {
        // Defaults apply only when a key is absent: 10, "bebe", 0, false, true, true, then 0, 0
        // and DateTime.MinValue.
        _cry = Savable<int>.LoadOrCreate("user_default_crystal_count", 10);
        _pers_selected = Savable<string>.LoadOrCreate("user_default_personage_id", "bebe");
        _bestScore = Savable<int>.LoadOrCreate("user_default_best_score", 0);
        _isJoinedUs = Savable<bool>.LoadOrCreate("user_default_joined_garnotor", false);
        _music = Savable<bool>.LoadOrCreate("user_default_music", true);
        _sound = Savable<bool>.LoadOrCreate("user_default_sound", true);

        _treeLevel = Savable<int>.LoadOrCreate("user_default_tree_level", 0);
        _treeWaterings = Savable<int>.LoadOrCreate("user_default_tree_wwaterings", 0);
        _lastWatering = Savable<JsonableDateTime>.LoadOrCreate("user_default_last_watering", new JsonableDateTime(System.DateTime.MinValue));

        // Each construction grants fox if the joined flag is set and fox isn't bought yet.
        if (IsJoinedUs && !IsBought("fox"))
            AddToBought("fox");
    }

    /// <summary>
    /// Returns the Savable itself; changes go through Value or ChangeValue, both of which save.
    /// </summary>
    public Savable<int> Cry
    {
        get { return _cry; }
    }

    public Savable<string> PersonageSelected
    {
        get { return _pers_selected; }
    }

    public int BestScore
    {
        get
        {
            return _bestScore.Value;
        }
        set
        {
            // Only higher values are saved: with a best of 120, setting 90 does nothing and
            // setting 150 stores 150.
            if (value > _bestScore.Value)
                _bestScore.Value = value;
        }
    }

    public int TreeLevel
    {
        get
        {
            return _treeLevel.Value;
        }
        set
        {
            _treeLevel.Value = value;
        }
    }

    public int TreeWaterings
    {
        get
        {
            return _treeWaterings.Value;
        }
        set
        {
            _treeWaterings.Value = value;
        }
    }

    public JsonableDateTime LastWatering
    {
        get
        {
            return _lastWatering.Value;
        }
        set
        {
            _lastWatering.Value = value;
        }
    }

    public bool Music
    {
        get
        {
            return _music.Value;
        }
        set
        {
            _music.Value = value;
        }
    }

    public bool Sound
    {
        get
        {
            return _sound.Value;
        }
        set
        {
            _sound.Value = value;
        }
    }

    public bool IsJoinedUs
    {
        get
        {
            return _isJoinedUs.Value;
        }
        set
        {
            _isJoinedUs.Value = value;
        }
    }

    public void AddToBought(string id)
    {
        PlayerPrefs.SetInt(BoughtCharsFormat + id, 1);
    }

    public bool IsBought(string id)
    {
        // Any existing key counts as bought, whatever int it holds.
        if (PlayerPrefs.HasKey(BoughtCharsFormat + id))
            return true;
        else
            return false;
    }
}
