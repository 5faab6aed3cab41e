/*
 * Singleton that runs the game's state machine and handles player failure. Setting State to Game
 * first resets complication and score. It then spawns the selected character's player and planet
 * prefabs, links the player's Control and the camera, and loads planet rules. Finally it shows the
 * play screen, activates control and raises StartAction. Other states only switch the screen. A
 * failure from Control deactivates control, moves to GameOver, raises FailAction and destroys
 * every Player- and Planet-tagged object.
 */
using UnityEngine;

public class GameController : MonoBehaviour
{
    private static GameController _instance;

    public static GameController Instance
    {
        get { return _instance; }
    }

    private FailType failType;

    [HideInInspector]
    public int Complication;

    public UserPassport Passport;
    public GameScore Score;

    private GameState _state;

    public static event System.Action FailAction;
    public static event System.Action StartAction;
    /// <summary>
    /// Called directly when entering Game and on failure; Control subscribes in Init, which the
    /// Game branch runs just before the call.
    /// </summary>
    public static System.Action<bool> OnActivateControl = null;

    void Awake()
    {
        _instance = this;
        Passport = new UserPassport();
        // Failures from any player instance arrive in OnFail; unsubscribed in OnDestroy.
        Control.OnFailBy += OnFail;
    }

    private void OnDestroy()
    {
        Control.OnFailBy -= OnFail;
    }

    public GameState State
    {
        get { return _state; }
        set
        {
            switch (value)
            {
                case GameState.Game:
                    Complication = 0;
                    Score = new GameScore();
                    {
                        // The persisted character id from UserPassport; the same id selects the
                        // planet rules below.
                        PersonageParameters p = PersonageParameters.GetPersonage(Passport.PersonageSelected.Value);
                        if (p == null)
                        {
                            Debug.LogError("Personage not found");
                            Debug.Break();
                        }
                        GameObject p_go = Instantiate(p.InGamePrefab);

                        // Set before Init, because Init records the current position as the
                        // player's reset point.
                        p_go.transform.position = Vector3.up * 1;
                        p_go.GetComponent<Control>().Init();
                        CameraFollow.Instance.Follow(p_go.transform);

                        Instantiate(p.PlanetPrefab);

                        // Loads the character's complication asset, which
                        // PlanetRules.GetNewPosition needs before the planet spawns new pieces.
                        PlanetRules.Init(Passport.PersonageSelected.Value);

                        ScreenController.Instance.State = ScreenState.MenuPlay;
                    }

                    OnActivateControl(true);

                    // PlanetBase listens here to lay its starting pieces and start raising
                    // Complication.
                    if (StartAction != null)
                        StartAction();
                    break;

                case GameState.GameOver:
                    Score.Finish();
                    ScreenController.Instance.State = ScreenState.GameOver;
                    break;

                case GameState.VKMenu:
                    ScreenController.Instance.State = ScreenState.VKManager;
                    break;

                case GameState.StartMenu:
                    ScreenController.Instance.State = ScreenState.MainMenu;
                    break;

                case GameState.Leaderboard:
                    ScreenController.Instance.State = ScreenState.Leaderboard;
                    break;
            }
            // Stored after the branch, so code run inside the branch still sees the previous
            // state.
            _state = value;
        }
    }

    private void OnFail(FailType type)
    {
        failType = type;
        // Stopping control first resets the player before the GameOver screen is shown.
        OnActivateControl(false);
        State = GameState.GameOver;

        // PlanetBase returns its pieces to the pool on this event, before the planet object is
        // destroyed below.
        if (FailAction != null)
            FailAction();

        GameObject[] playerGameObjects = GameObject.FindGameObjectsWithTag("Player");
        foreach (GameObject t in playerGameObjects)
            Destroy(t);

        GameObject[] planetGameObjects = GameObject.FindGameObjectsWithTag("Planet");
        foreach (GameObject t in planetGameObjects)
            Destroy(t);

        Debug.Log("Fail by " + type.ToString());
    }
}
