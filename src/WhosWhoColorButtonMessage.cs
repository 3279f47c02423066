/*
 * Gives the tint of an optional sprite, or white when none is assigned.
 */
using UnityEngine;

public class WhosWhoColorButtonMessage : UIButtonMessage
{
	public UISprite	m_tintedSprite;

	public Color TintColor()
	{
		if (m_tintedSprite != null)
		{
			return m_tintedSprite.color;
		}

		return Color.white;
	}
}
