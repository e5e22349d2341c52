using UnityEngine;

/// <summary>
/// The platform's social sign-in (achievements and leaderboards).
/// </summary>
public class SocialPlatformController : MonoBehaviour
{
    public bool IsSignedIn()
    {
        return Social.localUser.authenticated;
    }
}
