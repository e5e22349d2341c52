using UnityEngine;

/// <summary>
/// The save-me countdown circle; progress goes from 1 (full) to 0 (empty) and is drawn by the
/// material's "_Progress" value.
/// </summary>
public class ProgressCircle : MonoBehaviour
{
    public float progress = 1f;

    void Update()
    {
        if (renderer != null)
            renderer.material.SetFloat("_Progress", progress);
    }
}
