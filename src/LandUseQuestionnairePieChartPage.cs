/*
 * A guess-then-compare pie chart page that moves through Adjust, Guess, Compare and Finished.
 * CreatePage clones the big chart, two small charts and two stats panels from templates and hides
 * them. In Adjust, ShowPage shows the big chart with live sliders, and the first change reveals
 * the guess button. Pressing it shrinks the big chart into two small copies that split left and
 * right under their stats. When the split finishes, the right chart animates to the actual values
 * and the page reports completion. ReportValues returns the guess followed by the actual values.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class LandUseQuestionnairePieChartPage : LandUseQuestionnairePage
{
    /// <summary>
    /// Advanced by Update (Adjust to Guess), GuessButtonPressed (to Compare) and
    /// PieChartSplitFinished (to Finished).
    /// </summary>
    public enum State
    {
        Adjust = 0,
        Guess = 1,
        Compare = 2,
        Finished = 3,
    }

    public PieChart m_pieChartTemplate;
    public PieChart m_pieChartSmallTemplate;
    public PieChartStats m_pieChartStatsTemplate;

    // The values to use for the actual pie chart...
    public float[] m_actualPieChartValues = new float[] { 25.0f, 4.0f, 71.0f } ;
    public string m_actualOrProjectedTitle = "Actual";
    /// <summary>
    /// CreatePage checks this for null, but Update and GuessButtonPressed use it directly, so it
    /// must be assigned for the guess step.
    /// </summary>
    public UIImageButton m_guessButton;

    public string m_bottomToolbarText;

    private PieChart m_yourPieChart;
    private PieChart m_yourPieChartSmall;
    private PieChartStats m_yourPieChartStats;

    private PieChart m_actualPieChartSmall;
    private PieChartStats m_actualPieChartStats;

    private State m_state;
    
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

        m_state = State.Adjust;

        // Each clone is parented under this page and copies its template's scale and position.
        m_yourPieChart = (Instantiate(m_pieChartTemplate.gameObject) as GameObject).GetComponent<PieChart>();
        m_yourPieChart.transform.parent = this.transform;
        m_yourPieChart.transform.localScale = m_pieChartTemplate.transform.localScale;
        m_yourPieChart.transform.localPosition = m_pieChartTemplate.transform.localPosition;

        m_yourPieChartSmall = (Instantiate(m_pieChartSmallTemplate.gameObject) as GameObject).GetComponent<PieChart>();
        m_yourPieChartSmall.transform.parent = this.transform;
        m_yourPieChartSmall.transform.localScale = m_pieChartSmallTemplate.transform.localScale;
        // Both small charts take the big chart template's position, so they start stacked on the
        // big chart before splitting apart.
        m_yourPieChartSmall.transform.localPosition = m_pieChartTemplate.transform.localPosition;

        m_yourPieChartStats = (Instantiate(m_pieChartStatsTemplate.gameObject) as GameObject).GetComponent<PieChartStats>();
        m_yourPieChartStats.transform.parent = this.transform;
        m_yourPieChartStats.transform.localScale = m_pieChartStatsTemplate.transform.localScale;
        m_yourPieChartStats.transform.localPosition = m_pieChartStatsTemplate.transform.localPosition;

        m_actualPieChartSmall = (Instantiate(m_pieChartSmallTemplate.gameObject) as GameObject).GetComponent<PieChart>();
        m_actualPieChartSmall.transform.parent = this.transform;
        m_actualPieChartSmall.transform.localScale = m_pieChartSmallTemplate.transform.localScale;
        m_actualPieChartSmall.transform.localPosition = m_pieChartTemplate.transform.localPosition;

        m_actualPieChartStats = (Instantiate(m_pieChartStatsTemplate.gameObject) as GameObject).GetComponent<PieChartStats>();
        m_actualPieChartStats.transform.parent = this.transform;
        m_actualPieChartStats.transform.localScale = m_pieChartStatsTemplate.transform.localScale;
        m_actualPieChartStats.transform.localPosition = m_pieChartStatsTemplate.transform.localPosition;

        NGUITools.SetActive(m_yourPieChart.gameObject, false);
        NGUITools.SetActive(m_yourPieChartSmall.gameObject, false);
        NGUITools.SetActive(m_yourPieChartStats.gameObject, false);
        NGUITools.SetActive(m_actualPieChartSmall.gameObject, false);
        NGUITools.SetActive(m_actualPieChartStats.gameObject, false);
        if (m_guessButton != null)
        {
            NGUITools.SetActive(m_guessButton.gameObject, false);
        }
    }

    public override void ShowPage()
    {
        base.ShowPage();

        // Sliders drive the big chart only in Adjust. Showing the page again in a later state
        // keeps it frozen.
        if (m_state == State.Adjust)
        {
            m_yourPieChart.Show(0.25f);
            m_yourPieChart.ShowSliders(1.0f);
            m_yourPieChart.UseValuesFromSliders = true;
            m_yourPieChart.SmoothDampingTime = 0.05f; // Small dampling time so the pie chart is smooth but reacts quickly to user input...
        }
        else
        {
            m_yourPieChart.UseValuesFromSliders = false;
        }

        LandUseRoot.Instance.m_interface.m_bottomToolBar.Text = m_bottomToolbarText;
        LandUseRoot.Instance.m_interface.m_bottomToolBar.Mode = (m_state == State.Adjust) ? LandUseBottomToolBar.ModeType.Sliders : LandUseBottomToolBar.ModeType.Text;
    }

    public void Update()
    {
        if (m_state == State.Adjust)
        {
            // The first slider change after showing moves to Guess, after which Update does
            // nothing more.
            if (m_yourPieChart.HasChangedSinceShown)
            {
                m_state = State.Guess;
                NGUITools.SetActive(m_guessButton.gameObject, true);
                m_guessButton.target.alpha = 0.0f;
                HOTween.To(m_guessButton.target, 0.5f, new TweenParms().Prop("alpha", 1.0f));
            }
        }
    }

    public void GuessButtonPressed(GameObject go)
    {
        // A second press during Compare returns at once.
        if (m_state == State.Compare) return;
        
        m_state = State.Compare;
        NGUITools.SetActive(m_guessButton.gameObject, false);

        NGUITools.SetActive(m_yourPieChartSmall.gameObject, true);
        m_yourPieChartSmall.panel.alpha = 0.0f;

        NGUITools.SetActive(m_actualPieChartSmall.gameObject, true);
        m_actualPieChartSmall.panel.alpha = 0.0f;

        m_yourPieChartSmall.UseValuesFromSliders = false;
        m_yourPieChartSmall.SmoothDampingTime = 0.0f;
        // Damping 0 snaps both small charts to the guess. The right one later eases to the actual
        // values in PieChartSplitFinished, so the player sees it move from guess to actual.
        m_yourPieChartSmall.SetFromPieChart(m_yourPieChart);
        m_actualPieChartSmall.UseValuesFromSliders = false;
        m_actualPieChartSmall.SmoothDampingTime = 0.0f;
        m_actualPieChartSmall.SetFromPieChart(m_yourPieChart);

        // Timeline: 0 to 0.25 s the big chart shrinks to small-chart scale; 0.25 to 0.75 s the
        // small charts fade in while the big one fades out; 0.6 to 1.1 s they split 200 units each
        // way with overshoot, and the right chart's tween then calls PieChartSplitFinished.
        HOTween.To(m_yourPieChart.transform, 0.25f, new TweenParms().Prop("localScale", m_yourPieChartSmall.transform.localScale));
        HOTween.To(m_yourPieChartSmall.panel, 0.5f, new TweenParms().Prop("alpha", 1.0f).Delay(0.25f));
        HOTween.To(m_actualPieChartSmall.panel, 0.5f, new TweenParms().Prop("alpha", 1.0f).Delay(0.25f));
        HOTween.To(m_yourPieChart.panel, 0.5f, new TweenParms().Prop("alpha", 0.0f).Delay(0.25f));
        Vector3 pos = m_yourPieChart.transform.localPosition;
        HOTween.To(m_yourPieChartSmall.transform, 0.5f, new TweenParms().Prop("localPosition", pos + new Vector3(-200.0f, 0.0f, 0.0f)).Delay(0.6f).Ease(EaseType.EaseOutBack));
        HOTween.To(m_actualPieChartSmall.transform, 0.5f, new TweenParms().Prop("localPosition", pos + new Vector3(200.0f, 0.0f, 0.0f)).Delay(0.6f).Ease(EaseType.EaseOutBack).OnComplete(PieChartSplitFinished));
        
        NGUITools.SetActive(m_yourPieChartStats.gameObject, true);
        NGUITools.SetActive(m_actualPieChartStats.gameObject, true);
        m_yourPieChartStats.panel.alpha = 0.0f;
        m_actualPieChartStats.panel.alpha = 0.0f;
        // The stats panels are placed at their final offsets at once and only fade in, from 0.7 to
        // 1.2 s.
        pos = m_pieChartStatsTemplate.transform.localPosition;
        m_yourPieChartStats.transform.localPosition = pos + new Vector3(-200.0f, 0.0f, 0.0f);
        m_actualPieChartStats.transform.localPosition = pos + new Vector3(200.0f, 0.0f, 0.0f);
        HOTween.To(m_yourPieChartStats.panel, 0.5f, new TweenParms().Prop("alpha", 1.0f).Delay(0.7f));
        HOTween.To(m_actualPieChartStats.panel, 0.5f, new TweenParms().Prop("alpha", 1.0f).Delay(0.7f));
        // One percentage is taken per slider index of the big chart, in slider order.
        List<float> yourValues = new List<float>() ;
        for (int i = 0; i < m_yourPieChart.m_sliders.Length; ++i)
        {
            yourValues.Add(m_yourPieChart.Percentage(i));
        }
        m_yourPieChartStats.Setup("Your Guess", yourValues.ToArray());
        m_actualPieChartStats.Setup(m_actualOrProjectedTitle, m_actualPieChartValues);

        m_yourPieChart.HideSliders(0.0f);
        // Frozen at the guess, since the next pie page resets the shared sliders.
        m_yourPieChart.UseValuesFromSliders = false;

        LandUseRoot.Instance.m_interface.m_bottomToolBar.Mode = LandUseBottomToolBar.ModeType.Text;
    }

    public void PieChartSplitFinished(TweenEvent e)
    {
        // The state guard reports completion only once.
        if (m_state != State.Finished)
        {
            m_state = State.Finished;
            m_actualPieChartSmall.UseValuesFromSliders = false;
            m_actualPieChartSmall.SmoothDampingTime = 0.5f;
            m_actualPieChartSmall.SetFromPieChartValues(m_actualPieChartValues);
            LandUseRoot.Instance.m_questionnaire.PageCompleted(this);
        }
    }

    /// <summary>
    /// With three slices and the default values, this returns six entries, for example guesses g0,
    /// g1, g2 followed by 25, 4 and 71. It needs CreatePage to have created the big chart.
    /// </summary>
    public List<float> ReportValues
    {
        get 
        {
            List<float> newValues = new List<float>();

            for (int i = 0; i < m_yourPieChart.m_slices.Length; ++i)
            {
                newValues.Add(m_yourPieChart.Percentage(i));
            }
            for (int i = 0; i < m_actualPieChartValues.Length; ++i)
            {
                newValues.Add(m_actualPieChartValues[i]);
            }

            return newValues;
        }
    }
}
