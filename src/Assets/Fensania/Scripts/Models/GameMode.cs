/// <summary>
/// Lists the four game modes, from pre-game through running, paused and game over.
/// </summary>
public enum GameMode
{
    PreGame = 0,
    Running = 1,
    Paused = 2,
    GameOver = 3
}
