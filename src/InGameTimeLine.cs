/*
 * Draws the stage timeline bar. Setup converts the stage length to seconds and the year span to
 * pixels across a 1024-wide bar less margins, and places pooled year markers. Update advances the
 * current time by frame time times InGameWorld.TimeScale. Once time runs out and no modal window
 * is open, it closes all windows and shows the times-up banner a single time. Every frame it also
 * places the current marker and splits the two dashed lines at it.
 */
using UnityEngine;

public class InGameTimeLine : Base 
{
	public enum State
	{
		None = 0,
		Active = 1,
		Finished = 2,
	}
	
	public GameObject m_yearMarkerPrefab;
	public GameObject m_currentMarker;
	public GameObject m_scrollContainer;
	public UITexture m_beforeDashedLine;
	public UITexture m_afterDashedLine;
	public UISprite m_currentMarkerLocationIcon;
	
	private PoolingSystem<GameObject> m_yearMarkerPool;
	
	private int m_timeLineTotalMonths;
	private float m_timeLineLength;
	private float m_timeLineWidth;
	private float m_monthLengthInPixels;
	
	private float m_totalTimeInSeconds;
	private float m_currentTimeInSeconds;
	
	private State m_state;
	
	public float m_timeLineMargin = 50.0f;
	
	public override void Awake()
	{
		base.Awake();
		
		m_state = State.Active;

		switch (Game.Instance.RotundaLocation)
		{
		case Global.RotundaLocation.Canada:
			m_currentMarkerLocationIcon.spriteName = "gauge_time_pin_canada";
				break;
		case Global.RotundaLocation.Kenya:
			m_currentMarkerLocationIcon.spriteName = "gauge_time_pin_kenya";
				break;
		case Global.RotundaLocation.India:
			m_currentMarkerLocationIcon.spriteName = "gauge_time_pin_india";
				break;
		}
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
		
		// The pool is created in Setup.
		m_yearMarkerPool.Destroy();
	}
	
	public void Setup(StageAsset stageAsset)
	{
		if (stageAsset == null)
			return;
		
		// For example, 2 minutes and 30 seconds give 150 seconds.
		m_totalTimeInSeconds = stageAsset.timeLineDurationInMinutes * 60.0f + stageAsset.timeLineDurationInSeconds;
		
		m_timeLineTotalMonths = (stageAsset.m_timeLineEndYear - stageAsset.m_timeLineStartYear) * 12;
		
		// With the default 50 margin the bar is 924 units wide. A start year of 2000 and an end
		// year of 2010 give 120 months of 7.7 units each.
		m_timeLineWidth = 1024.0f - m_timeLineMargin * 2.0f;
		
		m_timeLineLength = m_timeLineWidth;
		
		m_yearMarkerPool = new PoolingSystem<GameObject>(m_yearMarkerPrefab, 1);
				
		m_scrollContainer.transform.localPosition = new Vector3(m_timeLineMargin, 0.0f, 0.0f);
		
		m_monthLengthInPixels = m_timeLineLength/m_timeLineTotalMonths;
		
		int year = stageAsset.m_timeLineStartYear;
		while (year <= stageAsset.m_timeLineEndYear)
		{
			GameObject lineMarker = m_yearMarkerPool.GetElement();
			
			if (lineMarker != null)
			{
				lineMarker.transform.parent = m_scrollContainer.transform;
				lineMarker.transform.localPosition = new Vector3((year - stageAsset.m_timeLineStartYear) * 12 * m_monthLengthInPixels, -40.0f, -1.0f);
				lineMarker.transform.localScale = Vector3.one;
				
				UILabel label = lineMarker.GetComponentInChildren<UILabel>();
				if (label != null)
				{
					label.text = year.ToString();
				}
			}
			// The step equals the whole span, so markers go only at the start year (x 0) and the
			// end year (x 924 in the example).
			year += stageAsset.m_timeLineEndYear - stageAsset.m_timeLineStartYear;
		}
		
		// Each line gets its own material copy, so the per-frame texture scale and offset do not
		// change the shared material.
		m_beforeDashedLine.material = new Material(m_beforeDashedLine.material);
		m_afterDashedLine.material = new Material(m_afterDashedLine.material);
	}
	
	public void Update()
	{
		switch (m_state)
		{
		case State.None:
			break;
		case State.Active:
		
			// While the intro window holds InGameWorld.TimeScale at 0, the timeline does not move.
			m_currentTimeInSeconds += Time.deltaTime * InGameWorld.TimeScale;
			if (m_currentTimeInSeconds > m_totalTimeInSeconds)
			{
				m_currentTimeInSeconds = m_totalTimeInSeconds;
				
				// Time is held at the total, and each frame retries until no modal window is open.
				if( !Window.ModalWindowsActive )
				{	
					m_state = State.Finished;
					InGameRoot.Instance.CloseAllWindows();
					InGameRoot.Instance.m_timesUpBanner.ShowWindow(true);
				}
			}
			break;
			
		case State.Finished:
			break;
		}

		// At 75 of 150 seconds, x2 = 462. Because the length equals the width, x1 is always
		// clamped to 0, so the container stays at the margin.
		float x2 = m_timeLineLength * (m_currentTimeInSeconds/(float)m_totalTimeInSeconds);
		float x1 = x2 - m_timeLineWidth * 1.0f;
		
		if (x2 < 0.0f)
			x2 = 0.0f;
		
		if (x2 > m_timeLineLength)
			x2 = m_timeLineLength;

		if (x1 < 0.0f)
			x1 = 0.0f;
		
		if (x1 > m_timeLineLength - m_timeLineWidth)
			x1 = m_timeLineLength - m_timeLineWidth;
		
		m_currentMarker.transform.localPosition = new Vector3(x2, -20.0f, -5.0f);
		m_scrollContainer.transform.localPosition = new Vector3(m_timeLineMargin + -x1, 0.0f, 0.0f);

		float dx;
		float width;
		
		dx = x2 - x1;
		
		// The before line runs from the left edge to the marker (50 + 462 = 512), and the after
		// line fills the rest of the 1024 (512). Dividing by 32 repeats the texture once every 32
		// units.
		width = m_timeLineMargin + dx;
		m_beforeDashedLine.transform.localPosition = new Vector3(0.0f, -20.0f, -1.0f);
		m_beforeDashedLine.transform.localScale = new Vector3(width, 4.0f, 0.0f);				
		m_beforeDashedLine.material.mainTextureScale = new Vector2(width/32.0f, 1.0f);
		
		width = 1024.0f - (m_timeLineMargin + dx);
		m_afterDashedLine.transform.localPosition = new Vector3(m_timeLineMargin + dx, -20.0f, -1.0f);
		m_afterDashedLine.transform.localScale = new Vector3(1024.0f - (m_timeLineMargin + dx), 4.0f, 0.0f);		
		m_afterDashedLine.material.mainTextureScale = new Vector2(width/32.0f, 1.0f);
		
		float x = x1/32.0f;
		float y = (x1 - width)/32.0f;
		
		m_beforeDashedLine.material.mainTextureOffset = new Vector2(x, 0.0f);
		m_afterDashedLine.material.mainTextureOffset = new Vector2(y, 0.0f);
	}
}
