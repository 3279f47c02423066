// Stand-in for NGUI's UISprite: holds sprite name, atlas, fill and border; draws nothing.
using UnityEngine;

public class UISprite : UIWidget
{
	public string spriteName;
	public UIAtlas atlas;
	public Vector4 border;
	// This game's NGUI copy let a sprite set its own pixel-to-world scale (world-space sprites).
	public float pixelToWorldScale = 1f;

	private float m_fillAmount = 1f;

	public float fillAmount
	{
		get { return m_fillAmount; }
		set { m_fillAmount = Mathf.Clamp01(value); }
	}
}
