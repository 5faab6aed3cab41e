/*
 * MonoBehaviour exposing one Animator reference set in the inspector.
 */
using UnityEngine;

public class CubeBase : MonoBehaviour
{
    [SerializeField]
    public Animator anim;
}
