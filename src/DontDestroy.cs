/*
 * Keeps the first instance alive across scene loads and immediately destroys any later duplicate's
 * whole game object.
 */
using UnityEngine;

public class DontDestroy : MonoBehaviour
{
    static DontDestroy instance = null;
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (this != instance)
        {
            DestroyImmediate(gameObject);
        }
    }
}
