/*
 * Maps a complication level to the offset of the next Earth piece from the previous one. It uses
 * the ComplicationParameters asset that Init loads for a character.
 */
using UnityEngine;

public class PlanetRules
{
    private static ComplicationParameters param;

    public static void Init(string character_id)
    {
        // Loads e.g. Complication_bebe for id bebe; Init must run before GetNewPosition.
        param = Resources.Load<ComplicationParameters>("Complication_" + character_id);
    }

    public static Vector3 GetNewPosition(ElementType type, int complication, ref bool addNext)
    {
        switch (type)
        {
            case ElementType.Earth:
                // Ids 0–5 are handled; any other id falls through to one unit forward.
                int rand = param.GetMechanikId(complication);
                switch (rand)
                {
                    case 0:
                        return Vector3.forward * 1;
                    case 1:
                        // A rise or drop keeps the previous z, so the caller is told to add a
                        // piece right after it.
                        addNext = true;
                        return Vector3.up * 1;
                    case 2:
                        addNext = true;
                        return Vector3.up * -1;
                    case 3:
                        // Mathf.Pow(-1, 0 or 1) gives +1 or -1, a random one-lane sideways shift.
                        return Vector3.right * Mathf.Pow(-1, Random.Range(0, 2));
                    case 4:
                        return Vector3.forward * 2;
                    case 5:
                        return Vector3.forward * 2 + Vector3.right * Mathf.Pow(-1, Random.Range(0, 2));
                }
                break;
        }
        return Vector3.forward * 1;
    }
}
