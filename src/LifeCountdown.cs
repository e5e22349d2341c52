using UnityEngine;

/// <summary>
/// Counts the ships down on the GUI; once lives are disabled it turns itself off.
/// </summary>
public class LifeCountdown : MonoBehaviour
{
    public void DisableShipsCounter()
    {
        enabled = false;
    }
}
