/*
 * Forwards the ad network's banner shown and hidden events to its own static events. It subscribes
 * in Awake and unsubscribes in OnDestroy, so a destroyed controller stops relaying.
 */
using UnityEngine;

/// <summary>
/// Relays the ad banner's showing (its size as fractions of the screen) and hiding.
/// </summary>
public class AdMobBannerController : MonoBehaviour
{
    public delegate void AdBannerShownHandler(float width, float height);
    public static event AdBannerShownHandler OnAdBannerShown;

    public delegate void AdBannerHiddenHandler();
    public static event AdBannerHiddenHandler OnAdBannerHidden;

    void Awake()
    {
        AdNetwork.BannerShown += BannerShown;
        AdNetwork.BannerHidden += BannerHidden;
    }

    void OnDestroy()
    {
        AdNetwork.BannerShown -= BannerShown;
        AdNetwork.BannerHidden -= BannerHidden;
    }

    private void BannerShown(float width, float height)
    {
        // A static event is null while nobody listens.
        if (OnAdBannerShown != null)
            OnAdBannerShown(width, height);
    }

    private void BannerHidden()
    {
        if (OnAdBannerHidden != null)
            OnAdBannerHidden();
    }
}
