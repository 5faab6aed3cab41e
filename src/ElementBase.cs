/*
 * A spawnable level piece that knows its ElementType. When an Animator is assigned, it plays an
 * idle clip on enable and, for coins, a pickup clip when picked.
 */
using UnityEngine;

public class ElementBase : MonoBehaviour
{
    [SerializeField]
    private ElementType type;

    public ElementType Type
    {
        get { return type; }
    }

    [SerializeField]
    public Animator animator;
    /// <summary>
    /// Set once OnEnable finds an Animator; nothing sets it back to false.
    /// </summary>
    private bool isAnimated;

    [SerializeField]
    private string animKey_Idle;

    [SerializeField]
    private string animKey_PickUp;

    void OnEnable()
    {
        if (animator != null)
        {
            isAnimated = true;
        }

        if (isAnimated)
        {
            animator.Play(animKey_Idle);
        }
    }

    void OnDisable()
    {
    }

    public override string ToString()
    {
        return type.ToString() + " element...";
    }

    public void Pick()
    {
        // Only coins react to Pick; every other type does nothing.
        switch (type)
        {
            case ElementType.Coin:
                if (isAnimated)
                {
                    animator.Play(animKey_PickUp);
                }
                break;
        }
    }
}
