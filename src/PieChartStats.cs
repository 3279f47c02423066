/*
 * Fills a title label and one percentage label per entry from the given values, and looks up its
 * UIPanel on first use.
 */
using UnityEngine;

public class PieChartStats : Base 
{
	public UILabel m_titleLabel;
	public UILabel[] m_percentageLabel;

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

	public void Setup(string title, float[] values)
	{
		m_titleLabel.text = title;

		// The loop runs over the labels, so values needs at least as many entries. Each value is
		// printed as a percentage with one decimal, so 12.34 shows as 12.3%.
		for (int i = 0; i < m_percentageLabel.Length; i++)
		{
			m_percentageLabel[i].text = values[i].ToString("0.0") + "%";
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
