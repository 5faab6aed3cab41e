/*
 * Plays the game's sound effects through serialized audio sources, reached anywhere through a
 * static instance.
 */
using UnityEngine;

public class AudioPlayer : MonoBehaviour
{
    [SerializeField] AudioSource inGameMusic, flyUp, flySide, pickUp;

    static AudioPlayer _instance = null;

    void Awake()
    {
        // The most recently awakened AudioPlayer replaces any earlier one; Instance stays null
        // until some Awake runs.
        _instance = this;
    }

    public static AudioPlayer Instance
    {
        get
        {
            return _instance;
        }
    }

    public void PlayFlyUp()
    {
        flyUp.Play();
    }

    public void PlayFlySide()
    {
        flySide.Play();
    }

    public void PlayPickup()
    {
        pickUp.Play();
    }
}
