/*
 * A single-window transition page. CreatePage clones a LandUseTransitionWindow from a template,
 * fills its pages from m_pageInfo and hides it. ShowPage sets the bottom toolbar and shows the
 * window. Update polls the window and reports the page completed once, the first frame after every
 * page has been seen.
 */
using UnityEngine;

public class LandUseQuestionnaireTransitionPage : LandUseQuestionnairePage
{
    public enum State
    {
        WaitingToViewAllPages = 0,
        SeenAllPages = 1,
    }
    /// <summary>
    /// Like the BMP page's entry, but each page can choose whether its continue control is shown.
    /// </summary>
    [System.Serializable]
    public class PageInfo
    {
        public string m_spriteName;
        public string m_title;
        public string m_text;
        public bool m_showContinue = true;
    }

    public PageInfo[] m_pageInfo;
    /// <summary>
    /// Cloned in CreatePage; the template itself is never shown.
    /// </summary>
    public LandUseTransitionWindow m_windowTemplate;
    public string m_globalHeader = string.Empty;
    public string m_globalBody = string.Empty;

    public LandUseBottomToolBar.ModeType m_bottomToolBarMode;
    public string m_bottomToolBarText = string.Empty;    

    private LandUseTransitionWindow m_window;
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

        // The clone is parented under this page and copies the template's scale and position.
        m_window = (Instantiate(m_windowTemplate.gameObject) as GameObject).GetComponent<LandUseTransitionWindow>();
        m_window.transform.parent = this.transform;
        m_window.transform.localScale = m_windowTemplate.transform.localScale;
        m_window.transform.localPosition = m_windowTemplate.transform.localPosition;

        m_window.CreatePages(m_pageInfo.Length, m_globalHeader, m_globalBody);
        for (int i = 0; i < m_pageInfo.Length; ++i)
        {
            m_window.SetupPage(i, m_pageInfo[i].m_title, m_pageInfo[i].m_text, m_pageInfo[i].m_spriteName, m_pageInfo[i].m_showContinue);
        }
        // Stays hidden until ShowPage.
        NGUITools.SetActive(m_window.gameObject, false);

        m_state = State.WaitingToViewAllPages;
    }

    public override void ShowPage()
    {
        base.ShowPage();

        if (m_bottomToolBarMode != LandUseBottomToolBar.ModeType.Hidden)
        {
            LandUseRoot.Instance.m_interface.m_bottomToolBar.Text = m_bottomToolBarText;
        }
        // The mode is always applied; the text only when the mode is not Hidden.
        LandUseRoot.Instance.m_interface.m_bottomToolBar.Mode = m_bottomToolBarMode;

        NGUITools.SetActive(m_window.gameObject, true);
    }

    public void Update()
    {
        switch (m_state)
        {
            case State.WaitingToViewAllPages:
            {
                // Fire off events if all pages have been seen...
                if (m_window.SeenAllPages)
                {
                    m_state = State.SeenAllPages;
                    LandUseRoot.Instance.m_questionnaire.PageCompleted(this);
                }
            }
            break;

            case State.SeenAllPages:
            {
                
            }
            break;
        }
    }
}
