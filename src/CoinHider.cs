/*
 * Fades a coin's material alpha as its z position falls from farDistance to nearDistance. Nothing
 * is written while alpha is 1.
 */
using UnityEngine;

public class CoinHider : MonoBehaviour
{
	public float farDistance = 3.0f;
	public float nearDistance = 0.5f;

	void Update ()
	{
		float depth = this.transform.position.z;
		// With near 0.5 and far 3, z 1.75 gives 1.25 / 2.5 = 0.5.
		float alphaLevel = Mathf.Clamp01((depth - nearDistance) / (farDistance - nearDistance));

		if (alphaLevel < 1f)
		{
			Color c = this.renderer.material.GetColor("_TexColor");
			c.a = alphaLevel;
			this.renderer.material.SetColor("_TexColor", c);
		}
	}
}
