/*
 * Draws three gizmo lines of length 2 × size through position, along x, y and z; CrossHair calls
 * it from OnDrawGizmos.
 */
using UnityEngine;

public class EditorHelpers : MonoBehaviour
{
	public static void DrawCrossHair(Vector3 position, float size, Color color)
	{
		Gizmos.color = color;
		Gizmos.DrawLine(position + Vector3.left * size, position + Vector3.right * size);
		Gizmos.DrawLine(position + Vector3.down * size, position + Vector3.up * size);
		Gizmos.DrawLine(position + Vector3.forward * size, position + Vector3.back * size);
	}
}
