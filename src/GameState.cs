public enum GameState
{
    Game,
    GameOver,
    VKMenu,
    StartMenu,
    Leaderboard
}
