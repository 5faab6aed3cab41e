/*
 * Rolls a weighted rarity tier and returns a random Fruit from that tier's array; Fruit holds an
 * inspector-set type, amount and picture exposed read-only.
 */
using UnityEngine;

public class FruitParameters : ScriptableObject
{
    [SerializeField] private Fruit[] commonFruits;
    [SerializeField] private Fruit[] rareFruits;
    [SerializeField] private Fruit[] legendaryFruits;

    public Fruit GetFruit(float commonChance, float rareChance, float legendaryChance)
    {
        // The chances need not add up to 1: with 6, 3 and 1 the roll spans 0 to 10, giving common
        // below 6, rare below 9 and legendary otherwise.
        float sum = commonChance + rareChance + legendaryChance;

        float chanceRnd = Random.value * sum;

        if (chanceRnd < commonChance)
            return RandomFruit(commonFruits);
        if (chanceRnd < commonChance + rareChance)
            return RandomFruit(rareFruits);

        return RandomFruit(legendaryFruits);
    }

    private Fruit RandomFruit(Fruit[] arr)
    {
        int rnd = (int)(Random.value * arr.Length);

        // Random.value can return exactly 1, which would otherwise index one past the end.
        if (rnd == arr.Length)
            --rnd;

        return arr[rnd];
    }
}

[System.Serializable]
public class Fruit
{
    [SerializeField] private FruitType type;
    [SerializeField] private int amount;
    [SerializeField] private Texture2D image;

    public FruitType Type
    {
        get
        {
            return type;
        }
    }

    public int Amount
    {
        get
        {
            return amount;
        }
    }

    public Texture2D Image
    {
        get
        {
            return image;
        }
    }

    public enum FruitType
    {
        Crystals,
        Character
    }
}
