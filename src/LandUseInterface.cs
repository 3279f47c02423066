/*
 * Land use screen interface holding year and population tallies, six slider panels, a bottom
 * toolbar and six info windows. Awake switches off every slider panel and the toolbar, so other
 * code must turn them back on. Each info button handler opens its matching window modally, and
 * ShowYearPopulationUI shows or hides every listed object together.
 */
using UnityEngine;

public class LandUseInterface : Base
{
	public NumberTally m_yearTally = null;
	public NumberTally m_populationTally = null;
	/// <summary>
	/// Objects that ShowYearPopulationUI switches on or off together; each entry must be non-null
	/// for the loop to get through.
	/// </summary>
	public GameObject[] m_year_population_ui_to_hide;
	public UIPanel m_landSliderPanel = null;
	public UIPanel m_iceSliderPanel = null;
	public UIPanel m_waterSliderPanel = null;
	public UIPanel m_naturalSliderPanel = null;
	public UIPanel m_urbanSliderPanel = null;
	public UIPanel m_agriSliderPanel = null;
	public LandUseBottomToolBar m_bottomToolBar = null;
	public LandUseInfoWindow m_landInfoWindow = null;
	public LandUseInfoWindow m_iceInfoWindow = null;
	public LandUseInfoWindow m_waterInfoWindow = null;
	public LandUseInfoWindow m_naturalInfoWindow = null;
	public LandUseInfoWindow m_urbanInfoWindow = null;
	public LandUseInfoWindow m_agricultureInfoWindow = null;
    #region Public Methods
    public override void Awake()
	{
		base.Awake();
		// Done in Awake so the panels and toolbar start hidden. The toolbar's Mode setter
		// reactivates the toolbar whenever a mode is set.
		NGUITools.SetActive(m_landSliderPanel.gameObject, false);
		NGUITools.SetActive(m_iceSliderPanel.gameObject, false);
		NGUITools.SetActive(m_waterSliderPanel.gameObject, false);
		NGUITools.SetActive(m_naturalSliderPanel.gameObject, false);
		NGUITools.SetActive(m_urbanSliderPanel.gameObject, false);
		NGUITools.SetActive(m_agriSliderPanel.gameObject, false);
		NGUITools.SetActive(m_bottomToolBar.gameObject, false);
    }
    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void Start()
    {
        base.Start();
    }

	public void LandInfoButtonPressed(GameObject go)
	{
		m_landInfoWindow.ShowWindow(true);
	}
	public void IceInfoButtonPressed(GameObject go)
	{
		m_iceInfoWindow.ShowWindow(true);
	}
	public void WaterInfoButtonPressed(GameObject go)
	{
		m_waterInfoWindow.ShowWindow(true);
	}
	public void NaturalInfoButtonPressed(GameObject go)
	{
		m_naturalInfoWindow.ShowWindow(true);
	}
	public void UrbanInfoButtonPressed(GameObject go)
	{
		m_urbanInfoWindow.ShowWindow(true);
	}
	public void AgricultureInfoButtonPressed(GameObject go)
	{
		m_agricultureInfoWindow.ShowWindow(true);
	}
	public void ShowYearPopulationUI(bool show)
	{
		foreach (GameObject article in m_year_population_ui_to_hide)
		{
			article.SetActive(show);
		}
	}
    #endregion
}
