/*
 * Shows two pie charts side by side, each with a stats panel labelled "2050", plus a series of
 * message labels revealed one at a time. CreatePage snaps both charts to equal thirds. ShowPage
 * then moves them to the configured values and shows the first message. Each continue press plays
 * a fade-in and shrink tween on the pressed item's sprite, waits, and then advances to the next
 * message. Finish copies the questionnaire answers and pie-chart report values into the stored
 * report data, marks the report complete and unsent, saves, and returns to the landing screen.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

using System.Linq;

public class LandUseQuestionnaireBMPComparisonPage : LandUseQuestionnairePage 
{
	public PieChart m_withPieChart;
	public PieChart m_withoutPieChart;

	public PieChartStats m_withPieChartStats;
	public PieChartStats m_withoutPieChartStats;
	
	public UILabel[] m_messageLabels;
	
	public float[] m_withPieChartValues = new float[] { 83, 0.1f, 17 };
	public float[] m_withoutPieChartValues = new float[] { 62, 0.4f, 38 };

	/// <summary>
	/// Starts at -1 so the first ShowNextMessage call lands on index 0.
	/// </summary>
	private int m_messageIndex = -1;

	public override void Awake()
	{
		base.Awake();
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	// Use this for initialization
	public override void Start () 
	{
		base.Start();		
	}
	
	public override void CreatePage()
	{
		base.CreatePage();

		// Equal thirds with zero damping put each chart straight into a neutral state that
		// ShowPage then changes from.
		if (m_withPieChart != null)
		{
			m_withPieChart.UseValuesFromSliders = false;
			m_withPieChart.SmoothDampingTime = 0;
			m_withPieChart.SetFromPieChartValues(new float[] { 33.33f, 33.33f, 33.33f });
		}
		if (m_withoutPieChart != null)
		{
			m_withoutPieChart.UseValuesFromSliders = false;
			m_withoutPieChart.SmoothDampingTime = 0;
			m_withoutPieChart.SetFromPieChartValues(new float[] { 33.33f, 33.33f, 33.33f });
		}
	}
	
	public override void ShowPage()
	{
		base.ShowPage();

		if (m_withPieChart != null)
		{
			m_withPieChart.UseValuesFromSliders = false;
			// Damping is nonzero here, unlike the zero used in CreatePage.
			m_withPieChart.SmoothDampingTime = 0.5f;
			m_withPieChart.SetFromPieChartValues(m_withPieChartValues);

			// The stats setup sits inside the chart's null check, so a missing chart also skips
			// its stats.
			m_withPieChartStats.Setup( "2050", m_withPieChartValues );
		}
		if (m_withoutPieChart != null)
		{
			m_withoutPieChart.UseValuesFromSliders = false;
			m_withoutPieChart.SmoothDampingTime = 0.5f;
			m_withoutPieChart.SetFromPieChartValues(m_withoutPieChartValues);
			
			m_withoutPieChartStats.Setup( "2050", m_withoutPieChartValues );
		}
		
		LandUseRoot.Instance.m_interface.m_bottomToolBar.Mode = LandUseBottomToolBar.ModeType.Hidden;
		
		// Every ShowPage advances the message index, so showing the page again moves on rather
		// than starting over at the first message.
		ShowNextMessage();
	}
	
	public void Update()
	{
	}

	public void FinishButtonPressed( GameObject go )
	{
		var reportData = StorageManager.Instance.GetReportData();

		var landUseQuestionnaire = LandUseRoot.Instance.m_questionnaire;

		reportData.m_landUseReportData.m_isComplete = true;
		// Cleared on every finish, even if an earlier report was already sent.
		reportData.m_landUseReportData.m_didSendReport = false;
		
		reportData.m_landUseReportData.m_naturalAnswer = landUseQuestionnaire.m_natualInput.value;
		reportData.m_landUseReportData.m_urbanAnswer = landUseQuestionnaire.m_urbanInput.value;
		reportData.m_landUseReportData.m_agricultureAnswer = landUseQuestionnaire.m_agricultureInput.value;	
		
		reportData.m_landUseReportData.m_1900NaturalUrbanAgricultureGuessAndActual = landUseQuestionnaire.m_1900NaturalUrbanAgriculturePieChartPage.ReportValues;
		reportData.m_landUseReportData.m_2000NaturalUrbanAgricultureGuessAndActual = landUseQuestionnaire.m_2000NaturalUrbanAgriculturePieChartPage.ReportValues;
		
		// Saved only after all fields are filled and before the screen changes.
		StorageManager.Instance.Serialize();
		
		ScreenManager.Instance.LoadAndChangeScreen( ScreenManager.ScreenType.Landing );
	}

	public void ContinueButtonPressed( GameObject go )
	{
		UISprite sprite = go.GetComponentInChildren<UISprite>();
		UIButton button = go.GetComponentInChildren<UIButton>();
		
		// The button is hidden at once so it cannot be pressed again while the tween runs.
		NGUITools.SetActive( button.gameObject, false );
		
		Vector3 spriteSize = sprite.transform.localScale;
		
		var tweenSequence = new Sequence();
		// The sprite starts invisible at four times its size. It fades in over 0.25 s, shrinks
		// back to its stored scale over 0.5 s, and holds for 1 s, so the next message appears
		// after 1.75 s.
		sprite.alpha = 0;
		sprite.transform.localScale = spriteSize * 4;
		
		tweenSequence.Append(HOTween.To(sprite, 0.25f, new TweenParms().Prop("alpha", 1.0f)));
		
		tweenSequence.Append(
			HOTween.To( sprite.transform,
			0.5f,
			new TweenParms().Prop("localScale", spriteSize).Ease(EaseType.EaseInSine) ) );
		
		tweenSequence.AppendInterval(1f);
		tweenSequence.AppendCallback( ShowNextMessage );
		
		tweenSequence.Play();
	}

	void ShowNextMessage()
	{
		for( int i = 0; i < m_messageLabels.Length; i++ )
		{
			NGUITools.SetActive( m_messageLabels[i].gameObject, false );
		}
		
		++m_messageIndex;
		// Clamped to the last label: with 3 labels the index goes 0, 1, 2, 2, so extra calls
		// re-show the last message.
		if( m_messageIndex >= m_messageLabels.Length )
		{
			m_messageIndex = m_messageLabels.Length - 1;
		}

		UILabel messageLabel = m_messageLabels[m_messageIndex];

		NGUITools.SetActive( messageLabel.gameObject, true );
		
		UISprite sprite = messageLabel.GetComponentInChildren<UISprite>();
		UIButton button = messageLabel.GetComponentInChildren<UIButton>();	
		
		NGUITools.SetActive( sprite.gameObject, true );
		NGUITools.SetActive( button.gameObject, true );
		// The sprite stays active but invisible until ContinueButtonPressed fades it in.
		sprite.alpha = 0;
	}
	
}
