/// <summary>
/// Full-screen ads between screens, not shown to premium players.
/// </summary>
public static class AdMobInterstitialController
{
    public static void ShowInterstitial()
    {
        if (!AdSettings.isPremium)
            AdNetwork.ShowInterstitial();
    }
}
