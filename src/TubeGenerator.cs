using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The tube the ship flies through. During a run its speed rises with time and unlocks each
/// threshold it passes; in the main menu it follows the chosen starting speed.
/// </summary>
public class TubeGenerator : MonoBehaviour
{
    /// <summary>
    /// The speed shown to the player.
    /// </summary>
    public float displaySpeed;

    /// <summary>
    /// Speed units gained per second of a run.
    /// </summary>
    public float acceleration = 2f;

    private float menuSpeed;

    /// <summary>
    /// The menu speed is taken on the next frame, so at game over the run's speed stays readable
    /// while the game-over handlers run.
    /// </summary>
    public void SetMenuSpeed(float speed)
    {
        menuSpeed = speed;
    }

    void Update()
    {
        GameController gc = GameController.instance;
        if (gc == null)
            return;

        if (GameController.IsGameRunning())
        {
            displaySpeed += acceleration * Time.deltaTime;

            List<float> thresholds = gc.thresholds;
            int next = UserProfile.MaxUnlockedSpeedIndex() + 1;
            if (next < thresholds.Count && displaySpeed >= thresholds[next])
            {
                UserProfile.SpeedThresholdUnlocked(next);
            }
        }
        else if (gc.gameState == GameState.MainMenu)
        {
            displaySpeed = menuSpeed;
        }
    }
}
