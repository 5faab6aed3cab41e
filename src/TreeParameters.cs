/*
 * Holds the tree's level table as an asset. Each level has a number, a list of fruit chance
 * triples, the waterings needed to reach it and a model. GetLevel finds an entry by its number,
 * and NextLevel returns the entry after it in array order. Both log an error and return a default
 * level when nothing fits.
 */
using UnityEngine;

public class TreeParameters : ScriptableObject
{
    [SerializeField] private TreeLevel[] levels;

    public TreeLevel[] Levels
    {
        get
        {
            return levels;
        }
    }

    public TreeLevel GetLevel(int index)
    {
        foreach(TreeLevel l in Levels)
        {
            if(l.Level == index)
            {
                return l;
            }
        }

        Debug.LogError("No level with this number");
        // The default struct has Level 0, Waterings 0, and null Chances and Model.
        return default(TreeLevel);
    }

    public TreeLevel NextLevel(int previousIndex)
    {
        // The loop leaves nextLevelNumber at the matching array index, or at Levels.Length if
        // nothing matches; with levels 0, 1, 2 and previousIndex 1 it stops at 1 and returns the
        // entry for level 2.
        int nextLevelNumber = -1;

        for (nextLevelNumber = 0; nextLevelNumber < Levels.Length; ++nextLevelNumber)
        {
            if (Levels[nextLevelNumber].Level == previousIndex)
                break;
        }

        if (nextLevelNumber < 0 || nextLevelNumber >= Levels.Length)
        {
            Debug.LogError("No level with this number");
            return default(TreeLevel);
        }

        // The last entry has no successor, so asking past the top level logs and returns the
        // default.
        if (nextLevelNumber >= Levels.Length - 1)
        {
            Debug.LogError("No next level");
            return default(TreeLevel);
        }

        return Levels[nextLevelNumber +1];
    }


    [System.Serializable]
    public struct TreeLevel
    {
        [SerializeField] private int level;
        [SerializeField] private FruitChances[] chances;
        [SerializeField] private int waterings;
        [SerializeField] private GameObject model;

        public int Level {
            get { return level; }
        }

        public FruitChances[] Chances
        {
            get { return chances; }
        }

        public int Waterings
        {
            get { return waterings; }
        }

        public GameObject Model
        {
            get { return model; }
        }
    }

    /// <summary>
    /// Relative weights passed straight to FruitParameters.GetFruit; they need not add up to 1.
    /// </summary>
    [System.Serializable]
    public struct FruitChances
    {
        [SerializeField] private float commonChance;
        [SerializeField] private float rareChance;
        [SerializeField] private float legendaryChance;

        public float CommonChance
        {
            get
            {
                return commonChance;
            }
        }

        public float RareChance
        {
            get
            {
                return rareChance;
            }
        }

        public float LegendaryChance
        {
            get
            {
                return legendaryChance;
            }
        }

    }
}
