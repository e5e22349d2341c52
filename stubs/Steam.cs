// Stands in for the Steam client API: only its shutdown.
public static class Steam
{
    public static bool IsShutDown { get; private set; }

    public static void Shutdown()
    {
        IsShutDown = true;
        UnityEngine.Debug.Log("Steam: shut down");
    }

    public static void Reset()
    {
        IsShutDown = false;
    }
}
