// Stand-in for NGUI's UIPanel: holds alpha, sorting order and clip region; draws nothing.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public int sortingOrder;
	public Vector4 baseClipRegion;

	private float m_alpha = 1f;

	public float alpha
	{
		get { return m_alpha; }
		set { m_alpha = Mathf.Clamp01(value); }
	}

	public Vector4 finalClipRegion
	{
		get { return baseClipRegion; }
	}

	public Transform cachedTransform
	{
		get { return transform; }
	}

	// Nothing is drawn, so there is no geometry to rebuild.
	public void Refresh()
	{
	}

	public void SetDirty()
	{
	}
}
