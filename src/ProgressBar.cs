/*
 * Drives a fill bar whose sprite length eases toward a value from 0 to 1. Awake measures the
 * sprite, Start shrinks it to its minimum length, and Update resizes it using SmoothDamp with a
 * one-second smoothing time. SetValue sets the target and can snap to it.
 */
using UnityEngine;

public class ProgressBar : Base 
{
	public enum OrientationType
	{
		Horizontal,
		Vertical
	};

	public UISprite m_fillSprite;
	public OrientationType m_orientationType = OrientationType.Horizontal;

	float m_value = 0.0f;
	float m_renderValue = 0.0f;
	float m_renderVelocity = 0.0f;
	bool m_snapped = false;

	float m_barMinLength = 0.0f;
	float m_barLength = 0.0f;
	float m_barHeight = 0.0f;

	public override void Awake()
	{
		base.Awake();

		Vector4 border = m_fillSprite.border;

		if (m_orientationType == OrientationType.Horizontal)
		{
			// The minimum length is the sum of the two end borders, and the rest of the sprite is
			// the length the value scales. With a 200-wide sprite and borders of 10 and 10, the
			// minimum is 20 and the length is 180, so a value of 0.5 draws 110.
			m_barMinLength = Mathf.Max(border.x + border.z, 0.01f);
			m_barLength = Mathf.Max(m_fillSprite.width - m_barMinLength, 0.01f);
			m_barHeight = Mathf.Max(m_fillSprite.height, 0.01f);
		}
		else
		{
			m_barMinLength = Mathf.Max(border.y + border.w, 0.01f);
			m_barLength = Mathf.Max(m_fillSprite.height - m_barMinLength, 0.01f);
			m_barHeight = Mathf.Max(m_fillSprite.width, 0.01f);
		}
	}

	public override void Start()
	{
		base.Start();

		if (m_orientationType == OrientationType.Horizontal)
		{
			// Shows the bar as empty, using the sizes that Awake measured before this resize.
			m_fillSprite.width = (int)m_barMinLength;
			m_fillSprite.height = (int)m_barHeight;
		}
		else
		{
			m_fillSprite.width = (int)m_barHeight;
			m_fillSprite.height = (int)m_barMinLength;
		}
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		m_fillSprite = null;
	}
	
	void Update()
	{
		float renderValue = Mathf.SmoothDamp(m_renderValue, m_value, ref m_renderVelocity, 1.0f);
		
		// Resizes only when the damped value moves or a snap requests a redraw.
		if (m_renderValue != renderValue || m_snapped)
		{
			m_renderValue = renderValue;
			m_snapped = false;

			if (m_orientationType == OrientationType.Horizontal)
			{
				m_fillSprite.width = (int)Mathf.Max(m_barMinLength + (m_barLength * m_renderValue), 0.01f);
			}
			else
			{
				m_fillSprite.height = (int)Mathf.Max(m_barMinLength + (m_barLength * m_renderValue), 0.01f);
			}
		}
	}

	public void SetValue(float value, bool snap)
	{
		// An unchanged value returns here, so snapping to the same value does nothing.
		if (m_value == value)
			return;
		
		m_value = value;

		m_value = Mathf.Clamp01(m_value);

		if (snap)
		{
			m_renderValue = m_value;
			// Update resizes only on a change, so it is told to draw the snapped value.
			m_snapped = true;
		}
	}

	public float BarLength
	{
		get 
		{
			return m_barLength;
		}
		set 
		{
			m_barLength = value;
		}
	}
}
