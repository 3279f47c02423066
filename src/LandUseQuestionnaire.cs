/*
 * Paged questionnaire laid out as a horizontal strip. Start creates each page and places it 1024
 * units after the one before, and changing page moves this object to the negative of the target
 * page's offset. Pages unlock one at a time: only page 0 is available at first, and PageCompleted
 * opens the page after the completed one. Back and forward buttons show only where a neighbouring
 * unlocked page exists and the current page allows them.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core.Easing;

public class LandUseQuestionnaire : Base
{
    /// <summary>
    /// Starts at -1, so the ChangePage(0) call in Start is not skipped as a repeat of the current
    /// page.
    /// </summary>
    int m_currentPageIndex = -1;
    int m_numAvailablePages = 1;
    public UIImageButton m_backButton = null;
    public UIImageButton m_forwardButton = null;
    public LandUseQuestionnairePage[] m_pages = null;
    public GameObject[] m_template = null;
	public UIInput m_natualInput = null;
    public UIInput m_urbanInput = null;
    public UIInput m_agricultureInput = null;
    public LandUseQuestionnairePieChartPage m_1900NaturalUrbanAgriculturePieChartPage = null;
    public LandUseQuestionnairePieChartPage m_2000NaturalUrbanAgriculturePieChartPage = null;
    
#region Public Methods
    public override void Awake()
    {
        base.Awake();
        foreach(GameObject g in m_template)
        {
            g.SetActive(false);
        }
    }
    public override void OnDestroy()
    {
        base.OnDestroy();
    }
    public override void Start()
    {
        base.Start();
        for (int i = 0; i < m_pages.Length; i++)
        {
            m_pages[i].CreatePage();
            m_pages[i].transform.localPosition = new Vector3(1024 * i, 0, 0);
            m_pages[i].gameObject.SetActive(false);
        }
		m_numAvailablePages = 1;
        ChangePage(0, true);
    }

    private void ChangePage(int nextPageIndex, bool snap)
	{
		if (nextPageIndex == m_currentPageIndex)
		{
			return;
		}
		// Requests beyond the unlocked pages are ignored. With m_numAvailablePages at 2, index 2
		// returns here, so forward presses cannot skip ahead.
		if (nextPageIndex >= m_numAvailablePages)
		{
			return;
		}
		if (nextPageIndex < 0)
		{
			return;
		}
		m_currentPageIndex = nextPageIndex;

        m_pages[m_currentPageIndex].gameObject.SetActive(true);
		// Page 2 sits at x 2048, so the strip moves to x -2048 to bring it into view.
		Vector3 nextLocalPosition = new Vector3(-(1024 * m_currentPageIndex), 0.0f, 0.0f);
		if (snap)
		{
			transform.localPosition = nextLocalPosition;
		}
		else
		{
			HOTween.Kill(transform);
			HOTween.To(transform, 0.4f, new TweenParms().Prop("localPosition", nextLocalPosition).Ease(EaseType.EaseOutCubic).OnComplete(ScrollPageFinished));
		}
		NGUITools.SetActive(m_backButton.gameObject, m_currentPageIndex > 0 && m_pages[m_currentPageIndex].m_backButtonEnabled);
		NGUITools.SetActive(m_forwardButton.gameObject, m_currentPageIndex < (m_numAvailablePages - 1) && m_pages[m_currentPageIndex].m_forwardButtonEnabled);

	    // The target page is activated before the move, and the other pages are deactivated only
	    // when an animated scroll ends.
	    m_pages[m_currentPageIndex].ShowPage();
    }

    public void BackButtonPressed(GameObject go)
	{
        ChangePage(m_currentPageIndex - 1, false);
	}
    public void ForwardButtonPressed(GameObject go)
    {
        ChangePage(m_currentPageIndex + 1, false);
    }
    public void PageCompleted(LandUseQuestionnairePage page)
    {
        int pageIndex = -1;
        for (int i = 0; i < m_pages.Length; i++)
        {
            if (m_pages[i] == page)
            {
                pageIndex = i;
                break;
            }
        }
        if (pageIndex != -1)
        {
            // Completing page 1 raises the available count to 3. Completing an earlier page never
            // lowers the count, and a page not found in m_pages changes nothing.
            if (NumAvailablePages < (pageIndex + 2))
            {
                NumAvailablePages = (pageIndex + 2);
            }
        }
    }

    int NumAvailablePages
    {
        get { return m_numAvailablePages; }
        set
        {
            m_numAvailablePages = value;
            // Clamped to the page count, so completing the last page cannot unlock a page that
            // does not exist.
            if (m_numAvailablePages > m_pages.Length)
            {
                m_numAvailablePages = m_pages.Length;
            }
            // Button visibility is refreshed here so the forward button can appear as soon as the
            // current page is completed, without a page change.
            NGUITools.SetActive(m_backButton.gameObject, m_currentPageIndex > 0 && m_pages[m_currentPageIndex].m_backButtonEnabled);
            NGUITools.SetActive(m_forwardButton.gameObject, m_currentPageIndex < (m_numAvailablePages - 1) && m_pages[m_currentPageIndex].m_forwardButtonEnabled);
        }
    }

    void ScrollPageFinished(Holoville.HOTween.TweenEvent e)
    {
        for (int i = 0; i < m_pages.Length; i++)
        {
            if (i != m_currentPageIndex)
            {
                m_pages[i].gameObject.SetActive(false);
            }
        }
    }
#endregion
}
