/*
 * Copies the public Color field to the first component found among SpriteText, UIButton,
 * AutoSprite and PackedSprite, checked in that order. The copy happens only in a LateUpdate where
 * the field differs from the last value copied. StartMe and StopMe toggle enabled, which turns
 * these LateUpdate checks on and off.
 */
using UnityEngine;

public class EZGuiColorAnimationHelper : MonoBehaviour
{
	SpriteText m_Text;
	AutoSprite m_Sprite;
	PackedSprite m_PackedSprite;
	UIButton m_Button;
	public Color Color = Color.white;
	/// <summary>
	/// Starts as (0,0,0,0), so the default white differs from it and is applied on the first
	/// LateUpdate.
	/// </summary>
	private Color m_PrevColor;

	private void Awake()
	{
		m_Text = gameObject.GetComponent<SpriteText>();
		m_Sprite = gameObject.GetComponent<AutoSprite>();
		m_PackedSprite = gameObject.GetComponent<PackedSprite>();
		m_Button = gameObject.GetComponent<UIButton>();
	}

	private void Start()
	{

	}

    private void StartMe()
    {
        enabled = true;
    }

    private void StopMe()
    {
        enabled = false;
    }

	public void LateUpdate()
	{
		if (Color != m_PrevColor)
		{
			m_PrevColor = Color;

			if (m_Text != null)
			{
				m_Text.Color = Color;
			}
			else if (m_Button != null)
			{
				m_Button.SetColor(Color);
			}
			else if (m_Sprite != null)
			{
				m_Sprite.SetColor(Color);
			}
			else if (m_PackedSprite)
			{
				m_PackedSprite.SetColor(Color);
			}
		}
	}

	public void SetColors()
	{
	}
}
