/*
 * Plays an Animator state chosen by a game state: Play looks up the clip name mapped to that state
 * in an inspector-set table and plays it.
 */
using UnityEngine;

public class PersonageAnimator : MonoBehaviour
{
    [SerializeField] private Animator animator;
    [SerializeField] private PersonageAnimationState[] states;

    void Start()
    {
    }

    public void Play(AnimationState state)
    {
        string clipName = PersonageAnimationState.GetAnimationName(state, states);

        // An unmapped state, or one mapped to an empty clip name, leaves the current animation
        // playing.
        if (clipName != string.Empty)
        {
            animator.Play(clipName);
        }
    }
}

[System.Serializable]
public class PersonageAnimationState
{
    [SerializeField] private AnimationState state;
    [SerializeField] private string clip;

    public AnimationState State
    {
        get { return state; }
    }

    public string Clip
    {
        get { return clip; }
    }

    public static string GetAnimationName(AnimationState state, PersonageAnimationState[] anims)
    {
        // The first matching entry wins if a state is listed twice.
        foreach (var anim in anims)
        {
            if (anim.State == state)
            {
                return anim.Clip;
            }
        }

        return string.Empty;
    }
}
