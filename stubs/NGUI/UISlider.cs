// Stand-in for NGUI's UISlider: holds a 0..1 value and raises onChange when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public UIWidget backgroundWidget;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	private float m_value;

	public float value
	{
		get { return m_value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == m_value)
			{
				return;
			}
			m_value = v;
			EventDelegate.Execute(onChange);
		}
	}
}
