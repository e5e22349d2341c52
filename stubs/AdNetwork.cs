// Stands in for the AdMob ad network: interstitials it is asked to show, and a banner the host shows and hides.
using System;

public static class AdNetwork
{
    public static int InterstitialsShown { get; private set; }

    public static event Action<float, float> BannerShown;
    public static event Action BannerHidden;

    public static void ShowInterstitial()
    {
        InterstitialsShown++;
        UnityEngine.Debug.Log("AdNetwork: interstitial shown (" + InterstitialsShown + ")");
    }

    // Host side: the banner's size as fractions of the screen.
    public static void ShowBanner(float widthFraction, float heightFraction)
    {
        if (BannerShown != null)
            BannerShown(widthFraction, heightFraction);
    }

    public static void HideBanner()
    {
        if (BannerHidden != null)
            BannerHidden();
    }

    public static void Reset()
    {
        InterstitialsShown = 0;
        BannerShown = null;
        BannerHidden = null;
    }
}
