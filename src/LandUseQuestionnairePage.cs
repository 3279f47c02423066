/*
 * A base for questionnaire pages. CreatePage is an empty hook for one-time setup. ShowPage turns
 * on the year and population display and sets both tallies from this page's fields, so subclasses
 * call it first.
 */
using UnityEngine;

public class LandUseQuestionnairePage : Base
{
    public LandUseRoot m_root;
    public int m_currentYear;
    public string m_currentPopulation = string.Empty;
    public bool m_forwardButtonEnabled = true;
    public bool m_backButtonEnabled = true;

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

    public virtual void CreatePage()
    {

    }

    public virtual void ShowPage()
    {
        // m_root must be assigned in the inspector, while the next lines reach the interface
        // through LandUseRoot.Instance.
        m_root.m_interface.ShowYearPopulationUI(true);
        LandUseRoot.Instance.m_interface.m_yearTally.SetValue(m_currentYear, false);
        // m_currentPopulation must hold an integer string for Convert.ToInt64 to parse it.
        LandUseRoot.Instance.m_interface.m_populationTally.SetValue(System.Convert.ToInt64(m_currentPopulation), false);
    }
}
