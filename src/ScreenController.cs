/*
 * Keeps one UI screen object active at a time, keyed by ScreenState. Awake publishes the static
 * Instance, maps each state to its inspector-assigned object and then selects MainMenu. The State
 * setter walks every enum value and indexes the dictionary for each, so every ScreenState member
 * must be mapped or setting State throws KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScreenController : MonoBehaviour
{
    public static ScreenController Instance { get; private set; }
    public ScreenState State
    {
        get
        {
            return _state;
        }
        set
        {
            foreach (ScreenState s in Enum.GetValues(typeof(ScreenState)))
            {
                if (s == value)
                    screens[s].SetActive(true);
                else
                    screens[s].SetActive(false);
            }

            _state = value;
        }
    }

    //Ссылки на экраны
    [SerializeField]
    GameObject UIMainMenu;
    [SerializeField]
    GameObject UIPlayMenu;
    [SerializeField]
    GameObject UIGameOver;
    [SerializeField]
    GameObject UIStore;
    [SerializeField]
    GameObject UIVKManager;
    [SerializeField]
    GameObject UILeaderboard;

    Dictionary<ScreenState, GameObject> screens = new Dictionary<ScreenState, GameObject>();
    ScreenState _state;
	
	void Awake ()
    {
        Instance = this;
        screens.Add(ScreenState.MainMenu, UIMainMenu);
        screens.Add(ScreenState.MenuPlay, UIPlayMenu);
        screens.Add(ScreenState.GameOver, UIGameOver);
        screens.Add(ScreenState.MenuStore, UIStore);
        screens.Add(ScreenState.VKManager, UIVKManager);
        screens.Add(ScreenState.Leaderboard, UILeaderboard);
        // Must come after the Adds, because the setter indexes screens for every state.
        State = ScreenState.MainMenu;
    }
	
	void Update ()
    {
	}
}
