using UnityEngine;

/// <summary>
/// Steers the camera (the ship) across the tube with the mouse while a run is on.
/// </summary>
public class Pilot : MonoBehaviour
{
    public static float sensitivity = 3f;

    /// <summary>
    /// Lowest (x) and highest (y) sensitivity the settings slider maps to.
    /// </summary>
    public static Vector2 sensitivityRange = new Vector2(1f, 5f);

    /// <summary>
    /// How far from the tube's axis the ship may go.
    /// </summary>
    public float radius = 2f;

    /// <summary>
    /// Distance moved per unit of mouse axis at sensitivity 1.
    /// </summary>
    public float steerScale = 0.05f;

    /// <summary>
    /// Applies the saved sensitivity to the sliders and the ship; GUIController's Awake has found the
    /// sliders by now.
    /// </summary>
    void Start()
    {
        GUIController.GetSavedSensitivity();
    }

    void Update()
    {
        if (!GameController.IsGameRunning())
            return;

        Vector3 pos = transform.localPosition;
        float step = sensitivity * steerScale;
        Vector2 xy = new Vector2(pos.x + Input.GetAxis("Mouse X") * step, pos.y + Input.GetAxis("Mouse Y") * step);
        if (xy.magnitude > radius)
            xy = xy.normalized * radius;
        transform.localPosition = new Vector3(xy.x, xy.y, pos.z);
    }

    public void ResetControls()
    {
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3(0f, 0f, pos.z);
    }
}
