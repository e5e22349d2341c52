// Stands in for the sprite-GUI toolkit's sprites and texts: a colour and a text kept on a rendered object.
using UnityEngine;

/// <summary>A drawn sprite: its colour.</summary>
[RequireComponent(typeof(Renderer))]
public class SpriteRoot : MonoBehaviour
{
	public Color color = Color.white;

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	public virtual void SetColor(Color c)
	{
		color = c;
	}
}

public class AutoSprite : SpriteRoot
{
}

public class PackedSprite : SpriteRoot
{
}

/// <summary>A text drawn with a sprite font; `color` and `Color` are the same value.</summary>
[RequireComponent(typeof(Renderer))]
public class SpriteText : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;

	public string Text
	{
		get { return text; }
		set { text = value ?? ""; }
	}

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	public void SetColor(Color c)
	{
		color = c;
	}
}
