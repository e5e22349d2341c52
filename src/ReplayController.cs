/// <summary>
/// Sharing of recorded replays.
/// </summary>
public static class ReplayController
{
    public static void ShareReplay()
    {
        ReplayService.OpenShareDialog();
    }

    public static void ShowReplayHUB()
    {
        ReplayService.OpenHub();
    }
}
