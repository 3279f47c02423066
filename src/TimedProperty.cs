/*
 * Moves a float linearly from a start value to an end value over a duration in seconds, timed with
 * DateTime.Now, and Modify starts a new ramp from the current value.
 */
using UnityEngine;
using System;

public class TimedProperty {

	private bool m_isValid;
	private DateTime m_startTime;
	private float m_startValue;
	private float m_endValue;
	private float m_duration;

	public void SetValue(float value) {
		m_startTime = DateTime.Now;
		m_startValue = value;
		m_endValue = value;
		m_duration = 0.0f;
		m_isValid = true;
	}

	public void SetValue(float startValue, float endValue, float duration) {
		m_startTime = DateTime.Now;
		m_startValue = startValue;
		m_endValue = endValue;
		m_duration = duration;
		// Putting start onto end makes the slope zero, so a zero or negative duration gives the
		// end value at once.
		if(m_duration <= 0.0f) {
			m_startValue = m_endValue;
		}
		m_isValid = true;
	}

	public float GetValue() {
		if(!m_isValid) {
			return m_startValue;
		}

		double perMSSpeed = 0.0;	// Per MilliSecond speed
		if(m_duration != 0) {
			// The slope is in units per millisecond: from 0 to 10 over 2 s it is 10 / 2000 =
			// 0.005, so after 500 ms the value is 2.5.
			perMSSpeed = (m_endValue - m_startValue) / (m_duration * 1000.0);
		}

		TimeSpan timeDiff = (DateTime.Now - m_startTime);

		double msDiff = timeDiff.TotalMilliseconds;

		float msDiffTotalValue = (float)(perMSSpeed * msDiff);

		float toReturnValue = m_startValue + msDiffTotalValue;
		// Clamping in the direction of travel holds the value at the end once the duration has
		// passed.
		if(perMSSpeed >= 0.0) {
			if(toReturnValue > m_endValue) {
				toReturnValue = m_endValue;
			}
		} else {
			if(toReturnValue < m_endValue) {
				toReturnValue = m_endValue;
			}
		}


		return toReturnValue;
	}

	public void Modify(float amount, float duration) {
		float currentValue = GetValue();
		SetValue(currentValue, currentValue + amount, duration);
	}
}
