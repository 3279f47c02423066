// Stand-in for NGUI's UITweener: advances a 0..1 factor over duration; SyncWith is from the game's NGUI copy.
using UnityEngine;

public class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Style style = Style.Once;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public float tweenFactor;

	private float m_direction = 1f;

	// Puts this tween at the same point and heading as the other one, so both run in step.
	public void SyncWith(UITweener other)
	{
		tweenFactor = other.tweenFactor;
		m_direction = other.m_direction;
	}

	private void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		tweenFactor += m_direction * (duration > 0f ? delta / duration : 1f);
		bool finished = false;
		if (style == Style.Loop)
		{
			tweenFactor -= Mathf.Floor(tweenFactor);
		}
		else if (style == Style.PingPong)
		{
			if (tweenFactor > 1f)
			{
				tweenFactor = 2f - tweenFactor;
				m_direction = -1f;
			}
			else if (tweenFactor < 0f)
			{
				tweenFactor = -tweenFactor;
				m_direction = 1f;
			}
		}
		else if (tweenFactor >= 1f)
		{
			tweenFactor = 1f;
			finished = true;
		}
		OnUpdate(tweenFactor, finished);
		if (finished)
		{
			enabled = false;
		}
	}

	// A concrete tween applies the factor to what it animates.
	protected virtual void OnUpdate(float factor, bool isFinished)
	{
	}
}
