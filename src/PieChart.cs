/*
 * Draws a pie chart from a ring of filled sprites. Each frame, Update eases every slice's drawn
 * value toward its target and then sizes and rotates the sprites so the slices sit end to end.
 * Targets come from SetFromPieChart, from SetFromPieChartValues, or from the matching sliders
 * while UseValuesFromSliders is on. Show resets the sliders to the middle and fades the panel in,
 * and Update then sets HasChangedSinceShown once any slider moves. Hide and HideSliders fade
 * panels out and deactivate them when the tween completes.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class PieChart : Base 
{
	public const float BLEND_SMOOTH_DAMPING_TIME = 0.5f;
	public const float SLIDER_SMOOTH_DAMPING_TIME = 0.05f;

	/// <summary>
	/// m_value is the value drawn now and m_desiredValue is the target it is damped toward.
	/// m_valueVelocity holds SmoothDamp's running velocity between frames.
	/// </summary>
	[System.Serializable]
	public class Slice
	{
		public UISprite m_sprite;
		public UISprite m_arrowSprite;
		public float m_value = 1.0f;
		[HideInInspector]
		public float m_desiredValue = 0.0f;
		public float m_valueVelocity = 0.0f;
	}
	
	[System.Serializable]
	public class Slider
	{
		public UIPanel m_panel;
		public UISlider m_slider;
		public UILabel m_percentageLabel;
		/// <summary>
		/// Show records the slider value here, and Update compares against it to notice that the
		/// slider was moved.
		/// </summary>
		[HideInInspector]
		public float m_sliderValueWhenShow = 0.0f;
	}

	public Slice[] m_slices;
	public Slider[] m_sliders;

	bool m_hasChangedSinceShown = false;

	/// <summary>
	/// Used as the SmoothDamp smoothing time for every slice; larger values make slices ease more
	/// slowly.
	/// </summary>
	float m_smoothDampingTime = 0.0f;
	bool m_useValuesFromSliders = false;

	UIPanel m_panel = null;
	
	public override void Awake()
	{
		base.Awake();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override void Start()
	{
		base.Start();
	}
	
	// Update is called once per frame
	void Update() 
	{
		if (m_useValuesFromSliders)
		{
			for (int i = 0; i < m_slices.Length; i++)
			{
				// Slider i drives slice i, and a slider value of 0 to 1 becomes a target of 0 to
				// 100. Slices without a matching slider keep their current target.
				if (i >= 0 && i < m_sliders.Length)
					m_slices[i].m_desiredValue = m_sliders[i].m_slider.value * 100.0f;
			}
		}

		for (int i = 0; i < m_slices.Length; i++)
		{
			m_slices[i].m_value = Mathf.SmoothDamp(m_slices[i].m_value, m_slices[i].m_desiredValue, ref m_slices[i].m_valueVelocity, m_smoothDampingTime);
		}

		float combinedValues = 0.0f;

		for (int i = 0; i < m_slices.Length; i++)
		{
			// Every slice is held at 0.0001 or more, so the total stays positive and the division
			// below is safe.
			if (m_slices[i].m_value < 0.0001f)
			{
				m_slices[i].m_value = 0.0001f;
			}
			
			combinedValues += m_slices[i].m_value;
		}

		float percentage = 0.0f;
		
		if (combinedValues != 0.0f)
			percentage = Mathf.Clamp01(m_slices[0].m_value / combinedValues);

		// Rotation starts at minus half the first slice's angle, which centres the first slice on
		// zero. For values 50 and 50, rotation starts at -90; slice 0 fills half the ring at -90,
		// and slice 1 then starts at 90.
		float rotation = -(360.0f * percentage * 0.5f);
		
		for (int i = 0; i < m_slices.Length; i++)
		{
			percentage = 0.0f;

			if (combinedValues != 0.0f)
				percentage = Mathf.Clamp01(m_slices[i].m_value / combinedValues);
			
			m_slices[i].m_sprite.fillAmount = percentage;
			Quaternion rot = Quaternion.Euler(0.0f, 0.0f, rotation);
			m_slices[i].m_sprite.transform.localRotation = rot;

			if (m_slices[i].m_arrowSprite != null)
				m_slices[i].m_arrowSprite.transform.parent.transform.localRotation = rot;

            rotation += (360.0f * percentage);

			float slicePercentage = percentage * 100.0f;

			if (i >= 0 && i < m_sliders.Length)
			{
				if (m_sliders[i].m_percentageLabel != null)
					m_sliders[i].m_percentageLabel.text = slicePercentage.ToString("0.0") + "%";
			}
		}

		// Only checked until the first change is found; after that the flag stays set until the
		// next Show.
		if (!m_hasChangedSinceShown)
		{
			foreach(Slider slider in m_sliders)
			{
				if (slider.m_slider != null)
				{
					if (slider.m_sliderValueWhenShow != slider.m_slider.value)
					{
						m_hasChangedSinceShown = true;
						break;
					}
				}
			}
		}
	}
	
	public void Show(float delay)
	{
		foreach(Slider slider in m_sliders)
		{
			if (slider.m_slider != null)
			{
				// Every slider restarts at 0.5, and that value becomes the baseline for change
				// detection.
				slider.m_slider.value = 0.5f;
				slider.m_sliderValueWhenShow = slider.m_slider.value;
			}
		}

		NGUITools.SetActive(gameObject, true);

		UIPanel panel = gameObject.GetComponent<UIPanel>();
		panel.alpha = 0.0f;

		HOTween.To(panel, BLEND_SMOOTH_DAMPING_TIME, new TweenParms().Prop("alpha", 1.0f).Delay(delay));

		m_hasChangedSinceShown = false;
	}
	
	public void Hide(float delay)
	{
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		
		// HideFinished receives the panel's GameObject and deactivates it once the fade ends.
		HOTween.To(panel, BLEND_SMOOTH_DAMPING_TIME, new TweenParms().Prop("alpha", 0.0f).Delay(delay).OnComplete(HideFinished, panel.gameObject));
	}

	public void ShowSliders(float delay)
	{
		float delayDelta = 0.0f;

		foreach(Slider slider in m_sliders)
		{
			if (slider.m_panel != null)
			{
				NGUITools.SetActive(slider.m_panel.gameObject, true);

				slider.m_panel.alpha = 0.0f;

				HOTween.To(slider.m_panel, BLEND_SMOOTH_DAMPING_TIME, new TweenParms().Prop("alpha", 1.0f).Delay(delay + delayDelta));
			}

			// The delay grows by 0.25 for every entry, including entries without a panel. For
			// example, the third slider starts fading at delay + 0.5.
			delayDelta += 0.25f;
		}
	}
	
	public void HideSliders(float delay)
	{
		float delayDelta = 0.0f;

		foreach(Slider slider in m_sliders)
		{
			if (slider.m_panel != null)
				HOTween.To(slider.m_panel, BLEND_SMOOTH_DAMPING_TIME, new TweenParms().Prop("alpha", 0.0f).Delay(delay + delayDelta).OnComplete(HideFinished, slider.m_panel.gameObject));

			delayDelta += 0.25f;
		}
	}

	public void SetFromPieChart(PieChart fromPieChart, Color32[] colors = null)
	{
		// Copies the other chart's drawn values into this chart's targets. The loop follows the
		// source's slice count, so this chart and colors need at least that many entries.
		for (int i = 0; i < fromPieChart.m_slices.Length; i++)
		{
			m_slices[i].m_desiredValue = fromPieChart.m_slices[i].m_value;

			if (colors != null)
				m_slices[i].m_sprite.color = colors[i];
		}
	}
	
	public void SetFromPieChartValues(float[] values, Color32[] colors = null)
	{
		for (int i = 0; i < m_slices.Length; i++)
		{
			m_slices[i].m_desiredValue = values[i];
			
			if (colors != null)
				m_slices[i].m_sprite.color = colors[i];
		}
	}

	void HideFinished(TweenEvent e)
	{
		// The first OnComplete parameter is the GameObject passed by Hide or HideSliders.
		GameObject gameObject = (GameObject)((object[])e.parms)[0];
		NGUITools.SetActive(gameObject, false);
	}

	public float Percentage(int slice)
	{
		float combinedValues = 0.0f;
		
		// Raises any target below 0.0001 to that floor in place, then returns the slice's share of
		// the total on a 0 to 100 scale. For targets 1 and 3, slice 0 gives 25.
		for (int i = 0; i < m_slices.Length; i++)
		{
			if (m_slices[i].m_desiredValue < 0.0001f)
			{
				m_slices[i].m_desiredValue = 0.0001f;
			}
			
			combinedValues += m_slices[i].m_desiredValue;
		}
		
		if (combinedValues != 0.0f)
			return Mathf.Clamp01(m_slices[slice].m_desiredValue / combinedValues) * 100.0f;

		return 0.0f;
	}

	public bool HasChangedSinceShown
	{
		get
		{
			return m_hasChangedSinceShown;
		}
	}

	public bool UseValuesFromSliders
	{
		get
		{
			return m_useValuesFromSliders;
		}
		set
		{
			m_useValuesFromSliders = value;
		}
	}

	public float SmoothDampingTime
	{
		get
		{
			return m_smoothDampingTime;
		}
		set
		{
			m_smoothDampingTime = value;
		}
	}

	public UIPanel panel
	{
		get 
		{
			if (m_panel == null)
			{
				m_panel = gameObject.GetComponent<UIPanel>();
			}

			return m_panel;
		}
	}
}
