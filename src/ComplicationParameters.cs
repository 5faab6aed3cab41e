/*
 * Chooses a mechanic index for a difficulty level: each entry of that level's Mechanic0 gets a
 * random draw up to its value, and the largest draw wins.
 */
using UnityEngine;

public class ComplicationParameters : ScriptableObject
{
    [SerializeField] private ComplicationLevel[] levels;

    public int GetMechanikId(int complication)
    {
        float[] choices = new float[levels[0].Mechanic0.Length];
        // Difficulty values past the end of levels are clamped to the last level.
        if (complication >= levels.Length)
            complication = levels.Length - 1;

        float max = 0f;
        int mechanikID = 0;

        for (int i = 0; i< choices.Length; i++)
        {
            choices[i] = Random.Range(0, levels[complication].Mechanic0[i]);
            if (choices[i]> max)
            {
                max = choices[i];
                mechanikID = i;
            }
        }
        return mechanikID;
    }

}
