public enum ScreenState
{
    MainMenu,
    MenuPlay,
    GameOver,
    MenuStore,
    VKManager,
    Leaderboard
}
