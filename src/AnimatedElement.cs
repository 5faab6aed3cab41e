/*
 * Serializable pair of an ElementAnimation value and a name, editable in the inspector.
 */
using UnityEngine;

[System.Serializable]
public class AnimatedElement
{
    [SerializeField]
    public ElementAnimation Type;
    [SerializeField]
    public string Name;
}
