using UnityEngine;

/// <summary>
/// HUD label with the tube's current speed.
/// </summary>
public class SpeedCounter : MonoBehaviour
{
    /// <summary>
    /// The speed as shown, a whole number.
    /// </summary>
    public static string fakedSpeed;

    private SpriteText label;

    private TubeGenerator tube;

    void Start()
    {
        label = GetComponent<SpriteText>();
        tube = GameObject.Find("Tube").GetComponent<TubeGenerator>();
    }

    void Update()
    {
        fakedSpeed = string.Format("{0}", (int)tube.displaySpeed);
        label.Text = fakedSpeed;
    }
}
