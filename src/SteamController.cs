/// <summary>
/// The Steam client's lifetime in the game.
/// </summary>
public static class SteamController
{
    public static void SteamShutdown()
    {
        Steam.Shutdown();
    }
}
