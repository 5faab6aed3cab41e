/*
 * Serializable holder for an array of floats, each limited to 0–1 in the inspector.
 */
using UnityEngine;

[System.Serializable]
public class ComplicationLevel
{
    [Range(0, 1)]
    [SerializeField]
    public float[] Mechanic0;
}
