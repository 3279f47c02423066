/*
 * Holds a float clamped between a minimum and a maximum, which default to zero and float.MaxValue.
 */
using UnityEngine;

public class Property
{
	float m_value = 0.0f;
	float m_minValue = 0.0f;
	float m_maxValue = float.MaxValue;

	public void SetValue(float value)
	{
		m_value = value;

		if (m_value > m_maxValue)
		{
			m_value = m_maxValue;
		}

		// The minimum is checked last, so if min exceeds max the value ends at min. SetMinMax does
		// not reclamp the stored value.
		if (m_value < m_minValue)
		{
			m_value = m_minValue;
		}
	}

	public void SetMinMax(float minValue, float maxValue)
	{
		m_minValue = minValue;
		m_maxValue = maxValue;
	}

	public float GetValue()
	{
		return m_value;
	}

	public void Modify(float amount)
	{
		float currentValue = GetValue();
		SetValue(currentValue + amount);
	}
}
