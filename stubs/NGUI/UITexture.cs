// Stand-in for NGUI's UITexture: holds texture, material and UV rect; draws nothing.
using UnityEngine;

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Material material;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}
