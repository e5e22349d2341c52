/*
 * Draws a small magenta cross at this object's position as an editor gizmo.
 */
using UnityEngine;

public class CrossHair : MonoBehaviour
{
	void OnDrawGizmos()
	{
		EditorHelpers.DrawCrossHair(transform.position, 0.1f, Color.magenta);
	}
}
