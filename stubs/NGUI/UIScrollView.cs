// Stand-in for NGUI's UIScrollView: knows its panel and centring helper, and returns to its start position.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public UICenterOnChild centerOnChild;

	// Where the view sits unscrolled; its parent-space position is the centre of what is shown.
	internal Vector3 m_startPosition;

	public UIPanel panel
	{
		get { return GetComponent<UIPanel>(); }
	}

	private void Awake()
	{
		m_startPosition = transform.localPosition;
	}

	public void ResetPosition()
	{
		transform.localPosition = m_startPosition;
	}
}
