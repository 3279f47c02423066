/*
 * Shows three paged info windows (natural, urban, agriculture) built from the serialized PageInfo
 * arrays and unlocks their buttons one at a time: natural first, then urban once natural is fully
 * read, then agriculture once urban is. CreatePage fills the windows and resets the buttons and
 * checkmarks. Update polls the windows every frame, pops in an animated checkmark for each
 * finished window, and advances the button sequence. When all three windows have been seen and
 * none is open, it reports the page completed once and swaps to a continue button. The button
 * handlers open the matching window or move the questionnaire forward.
 */
using UnityEngine;
using Holoville.HOTween;


public class LandUseQuestionnaireBMPTransitionPage : LandUseQuestionnairePage
{
    /// <summary>
    /// Moves one way only: CreatePage sets WaitingToViewAllPages, and Update switches to
    /// SeenAllPages once every window has been read.
    /// </summary>
    public enum State
    {
        WaitingToViewAllPages = 0,
        SeenAllPages = 1,
    }

    /// <summary>
    /// One entry per window page; the sprite, title and text are passed straight to
    /// LandUseTransitionWindow.SetupPage.
    /// </summary>
    [System.Serializable]
    public class PageInfo
    {
        public string m_spriteName;
        public string m_title;
        public string m_text;
    }

    /// <summary>
    /// Each array's length sets how many pages CreatePage creates in that window, and array index i
    /// fills page i.
    /// </summary>
    public PageInfo[] m_naturalPageInfo;
    public PageInfo[] m_urbanPageInfo;
    public PageInfo[] m_agriculturePageInfo;
    /// <summary>
    /// The global header and body for each window go to CreatePages alongside the page count.
    /// </summary>
    public string m_globalNaturalHeader = string.Empty;
    public string m_globalUrbanHeader = string.Empty;
    public string m_globalAgricultureHeader = string.Empty;
    public string m_globalNaturalBody = string.Empty;
    public string m_globalUrbanBody = string.Empty;
    public string m_globalAgricultureBody = string.Empty;

    /// <summary>
    /// Scene references that are filled in place, unlike the transition page, which clones its
    /// window from a template.
    /// </summary>
    public LandUseTransitionWindow m_naturalWindow;
    public LandUseTransitionWindow m_urbanWindow;
    public LandUseTransitionWindow m_agricultureWindow;
    public UIImageButton m_naturalButton;
    public UIImageButton m_urbanButton;
    public UIImageButton m_agricultureButton;
    public UIImageButton m_continueButton;
    public UISprite m_naturalCheckmark;
    public UISprite m_urbanCheckmark;
    public UISprite m_agricultureCheckmark;

    /// <summary>
    /// ShowPage always applies this mode, but writes the toolbar text only when the mode is not
    /// Hidden.
    /// </summary>
    public LandUseBottomToolBar.ModeType m_bottomToolBarMode;
    public string m_bottomToolBarText = string.Empty;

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

        // CreatePages must run before the SetupPage loop, which fills pages by index. The final
        // true is the flag that the plain transition page reads from m_showContinue per page.
        m_naturalWindow.CreatePages(m_naturalPageInfo.Length, m_globalNaturalHeader, m_globalNaturalBody);
        for (int i = 0; i < m_naturalPageInfo.Length; ++i)
        {
            m_naturalWindow.SetupPage(i, m_naturalPageInfo[i].m_title, m_naturalPageInfo[i].m_text, m_naturalPageInfo[i].m_spriteName, true);
        }
        m_naturalWindow.ResetWindow();

        m_urbanWindow.CreatePages(m_urbanPageInfo.Length, m_globalUrbanHeader, m_globalUrbanBody);
        for (int i = 0; i < m_urbanPageInfo.Length; ++i)
        {
            m_urbanWindow.SetupPage(i, m_urbanPageInfo[i].m_title, m_urbanPageInfo[i].m_text, m_urbanPageInfo[i].m_spriteName, true);
        }
        m_urbanWindow.ResetWindow();

        m_agricultureWindow.CreatePages(m_agriculturePageInfo.Length, m_globalAgricultureHeader, m_globalAgricultureBody);
        for (int i = 0; i < m_agriculturePageInfo.Length; ++i)
        {
            m_agricultureWindow.SetupPage(i, m_agriculturePageInfo[i].m_title, m_agriculturePageInfo[i].m_text, m_agriculturePageInfo[i].m_spriteName, true);
        }
        m_agricultureWindow.ResetWindow();

        // Only the natural button starts visible; Update reveals the urban and agriculture buttons
        // in turn.
        NGUITools.SetActive(m_naturalButton.gameObject, true);
        NGUITools.SetActive(m_urbanButton.gameObject, false);
        NGUITools.SetActive(m_agricultureButton.gameObject, false);
        NGUITools.SetActive(m_continueButton.gameObject, false);
        NGUITools.SetActive(m_naturalCheckmark.gameObject, false);
        NGUITools.SetActive(m_urbanCheckmark.gameObject, false);
        NGUITools.SetActive(m_agricultureCheckmark.gameObject, false);

        m_state = State.WaitingToViewAllPages;
    }

    public override void ShowPage()
    {
        base.ShowPage();

        if (m_bottomToolBarMode != LandUseBottomToolBar.ModeType.Hidden)
        {
            LandUseRoot.Instance.m_interface.m_bottomToolBar.Text = m_bottomToolBarText;
        }
        LandUseRoot.Instance.m_interface.m_bottomToolBar.Mode = m_bottomToolBarMode;
    }

    public void Update()
    {
        // For the checkmark...
        bool allWindowsClosed = m_naturalWindow.gameObject.activeSelf || m_urbanWindow.gameObject.activeSelf || m_agricultureWindow.gameObject.activeSelf;
        // The variable is true while any of the three windows is active, so this block runs only
        // when every window is closed and the checkmark pops in after the player leaves the
        // window.
        if (!allWindowsClosed)
        {
            // The checkmark's own active flag is the one-shot guard: once shown, the animation is
            // not restarted.
            if (m_naturalWindow.SeenAllPages == true && m_naturalCheckmark.gameObject.activeSelf == false)
            {
                NGUITools.SetActive(m_naturalCheckmark.gameObject, true);
                // The resting scale is captured before enlarging. For example, a scale of 1 starts
                // at 4 and eases back to 1 over 0.5 s while alpha fades from 0 to 1.
                Vector3 scale = m_naturalCheckmark.transform.localScale;
                m_naturalCheckmark.alpha = 0.0f;
                m_naturalCheckmark.transform.localScale = scale * 4.0f;
                HOTween.To(m_naturalCheckmark.transform, 0.5f, new TweenParms().Prop("localScale", scale).Ease(EaseType.EaseInSine));
                HOTween.To(m_naturalCheckmark, 0.5f, new TweenParms().Prop("alpha", 1.0f));
            }
            if (m_urbanWindow.SeenAllPages == true && m_urbanCheckmark.gameObject.activeSelf == false)
            {
                NGUITools.SetActive(m_urbanCheckmark.gameObject, true);
                Vector3 scale = m_urbanCheckmark.transform.localScale;
                m_urbanCheckmark.alpha = 0.0f;
                m_urbanCheckmark.transform.localScale = scale * 4.0f;
                HOTween.To(m_urbanCheckmark.transform, 0.5f, new TweenParms().Prop("localScale", scale).Ease(EaseType.EaseInSine));
                HOTween.To(m_urbanCheckmark, 0.5f, new TweenParms().Prop("alpha", 1.0f));
            }
            if (m_agricultureWindow.SeenAllPages == true && m_agricultureCheckmark.gameObject.activeSelf == false)
            {
                NGUITools.SetActive(m_agricultureCheckmark.gameObject, true);
                Vector3 scale = m_agricultureCheckmark.transform.localScale;
                m_agricultureCheckmark.alpha = 0.0f;
                m_agricultureCheckmark.transform.localScale = scale * 4.0f;
                HOTween.To(m_agricultureCheckmark.transform, 0.5f, new TweenParms().Prop("localScale", scale).Ease(EaseType.EaseInSine));
                HOTween.To(m_agricultureCheckmark, 0.5f, new TweenParms().Prop("alpha", 1.0f));
            }
        }

        switch (m_state)
        {
            case State.WaitingToViewAllPages:
            {
                // For updating the displayed buttons...
                if (m_agricultureButton.gameObject.activeSelf == false && m_urbanWindow.SeenAllPages == true)
                {
                    NGUITools.SetActive(m_naturalButton.gameObject, false);
                    NGUITools.SetActive(m_urbanButton.gameObject, false);
                    NGUITools.SetActive(m_agricultureButton.gameObject, true);
                }
                else if (m_agricultureButton.gameObject.activeSelf == false && m_urbanButton.gameObject.activeSelf == false && m_naturalWindow.SeenAllPages == true)
                {
                    NGUITools.SetActive(m_naturalButton.gameObject, false);
                    NGUITools.SetActive(m_urbanButton.gameObject, true);
                }

                // Fire off events if all pages have been seen...
                if (m_naturalWindow.SeenAllPages && m_urbanWindow.SeenAllPages && m_agricultureWindow.SeenAllPages && !allWindowsClosed)
                {
                    m_state = State.SeenAllPages;
                    LandUseRoot.Instance.m_questionnaire.PageCompleted(this);
                }
            }
            break;

            case State.SeenAllPages:
            {
                // Testing the continue button's active flag makes this setup run once after the
                // state change.
                if (NGUITools.GetActive(m_continueButton.gameObject) == false)
                {
                    NGUITools.SetActive(m_continueButton.gameObject, true);
                    NGUITools.SetActive(m_naturalButton.gameObject, false);
                    NGUITools.SetActive(m_urbanButton.gameObject, false);
                    NGUITools.SetActive(m_agricultureButton.gameObject, false);
                    // Hiding the questionnaire's own back and forward buttons leaves the continue
                    // button as the only way on.
                    NGUITools.SetActive(LandUseRoot.Instance.m_questionnaire.m_backButton.gameObject, false);
                    NGUITools.SetActive(LandUseRoot.Instance.m_questionnaire.m_forwardButton.gameObject, false);
                }
            }
            break;
        }
    }

    /// <summary>
    /// Advances through the questionnaire, passing this page's GameObject rather than the pressed
    /// button.
    /// </summary>
    public void ContinueButtonPressed(GameObject go)
    {
        LandUseRoot.Instance.m_questionnaire.ForwardButtonPressed(this.gameObject);
    }
	
    /// <summary>
    /// Opens the window through its Window component. If that component is absent on the same
    /// GameObject, the press does nothing.
    /// </summary>
    public void NaturalButtonPressed(GameObject go)
    {
        Window window = m_naturalWindow.gameObject.GetComponent<Window>();
        if (window != null)
        {
            window.ShowWindow(true);
        }
    }

    public void UrbanButtonPressed(GameObject go)
    {
        Window window = m_urbanWindow.gameObject.GetComponent<Window>();
        if (window != null)
        {
            window.ShowWindow(true);
        }
    }

    public void AgricultureButtonPressed(GameObject go)
    {
        Window window = m_agricultureWindow.gameObject.GetComponent<Window>();
        if (window != null)
        {
            window.ShowWindow(true);
        }
    }
}
