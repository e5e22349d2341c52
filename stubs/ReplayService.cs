// Stands in for the replay sharing service: its share dialog and its replay hub.
public static class ReplayService
{
    public static int ShareDialogsOpened { get; private set; }
    public static int HubsOpened { get; private set; }

    public static void OpenShareDialog()
    {
        ShareDialogsOpened++;
        UnityEngine.Debug.Log("ReplayService: share dialog opened");
    }

    public static void OpenHub()
    {
        HubsOpened++;
        UnityEngine.Debug.Log("ReplayService: replay hub opened");
    }

    public static void Reset()
    {
        ShareDialogsOpened = HubsOpened = 0;
    }
}
