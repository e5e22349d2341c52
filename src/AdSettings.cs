/// <summary>
/// Ad rewards and switches.
/// </summary>
public static class AdSettings
{
    public static bool SaveMeForAdsDisabled = false;

    public static int freeCoinsAmount = 20;

    public static int freeLivesAmount = 1;

    public static int specialFreeLivesAmount = 5;

    public static bool isPremium = false;
}
