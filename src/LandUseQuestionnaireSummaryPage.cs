/*
 * A fixed summary page that shows three pie charts with their stats from serialized values.
 * ShowPage hides the year and population display and the bottom toolbar, and reports the page
 * completed straight away, so no player input is needed. The continue button moves the
 * questionnaire forward.
 */
using UnityEngine;

public class LandUseQuestionnaireSummaryPage : LandUseQuestionnairePage
{
    public PieChart m_1900PieChart;
    public PieChart m_2000PieChart;
    public PieChart m_2050PieChart;
    public PieChartStats m_1900PieChartStats;
    public PieChartStats m_2000PieChartStats;
    public PieChartStats m_2050PieChartStats;
    
    /// <summary>
    /// Three values per chart, in the same slice order as the other pie chart pages.
    /// </summary>
    public float[] m_1900PieChartValues = new float[] { 83.0f, 0.1f, 17.0f };
    public float[] m_2000PieChartValues = new float[] { 62.0f, 0.4f, 38.0f };
    public float[] m_2050PieChartValues = new float[] { 55.0f, 1.2f, 44.0f };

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

    public override void CreatePage()
    {
        base.CreatePage();
    }

    public override void ShowPage()
    {
        base.ShowPage();
        // This undoes the year and population display that base.ShowPage has just turned on.
        m_root.m_interface.ShowYearPopulationUI(false);

        // With sliders off, each chart takes its values from SetFromPieChartValues and eases to
        // them with 0.5 s damping.
        m_1900PieChart.UseValuesFromSliders = false;
        m_1900PieChart.SmoothDampingTime = 0.5f;
        m_2000PieChart.UseValuesFromSliders = false;
        m_2000PieChart.SmoothDampingTime = 0.5f;
        m_2050PieChart.UseValuesFromSliders = false;
        m_2050PieChart.SmoothDampingTime = 0.5f;

        m_1900PieChartStats.Setup("1900", m_1900PieChartValues);
        m_2000PieChartStats.Setup("2000", m_2000PieChartValues);
        m_2050PieChartStats.Setup("2050", m_2050PieChartValues);

        m_1900PieChart.SetFromPieChartValues(m_1900PieChartValues);
        m_2000PieChart.SetFromPieChartValues(m_2000PieChartValues);
        m_2050PieChart.SetFromPieChartValues(m_2050PieChartValues);

        LandUseRoot.Instance.m_interface.m_bottomToolBar.Mode = LandUseBottomToolBar.ModeType.Hidden;

        // Called on every show, with no condition.
        LandUseRoot.Instance.m_questionnaire.PageCompleted(this);
    }

    public void Update()
    {
    }

    public void ContinueButtonPressed(GameObject go)
    {
        LandUseRoot.Instance.m_questionnaire.ForwardButtonPressed(this.gameObject);
    }
}
