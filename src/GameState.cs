/// <summary>
/// The phases GameController switches between; Paused is the one with time scale 0.
/// </summary>
public enum GameState
{
    MainMenu,
    InGame,
    Paused,
    SaveMe
}
