// Stand-in for NGUI's UIImageButton: swaps the target sprite's name on press, hover and enable.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	// Used when the button has no collider to hold the flag.
	private bool m_enabled = true;

	public bool isEnabled
	{
		get
		{
			Collider col = GetComponent<Collider>();
			return col != null ? col.enabled : m_enabled;
		}
		set
		{
			Collider col = GetComponent<Collider>();
			if (col != null)
			{
				col.enabled = value;
			}
			m_enabled = value;
			UpdateImage();
		}
	}

	protected virtual void Awake()
	{
		if (target == null)
		{
			target = GetComponentInChildren<UISprite>();
		}
	}

	protected virtual void OnEnable()
	{
		UpdateImage();
	}

	protected virtual void OnHover(bool isOver)
	{
		if (isEnabled)
		{
			SetSprite(isOver ? hoverSprite : normalSprite);
		}
	}

	protected virtual void OnPress(bool pressed)
	{
		if (isEnabled)
		{
			SetSprite(pressed ? pressedSprite : normalSprite);
		}
	}

	private void UpdateImage()
	{
		SetSprite(isEnabled ? normalSprite : disabledSprite);
	}

	private void SetSprite(string spriteName)
	{
		if (target != null && !string.IsNullOrEmpty(spriteName))
		{
			target.spriteName = spriteName;
		}
	}
}
