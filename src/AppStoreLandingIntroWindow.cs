/// <summary>
/// Two-page modal intro for the landing screen. ShowWindow resets it to page one, and the page-one
/// continue handler swaps to page two. The page-two continue, close and barrel handlers each hide
/// the window, and the continue and barrel handlers log analytics events.
/// </summary>
public class AppStoreLandingIntroWindow : Window
{
#region Public Fields
	public UnityEngine.GameObject m_page1 = null;
	public UnityEngine.GameObject m_page2 = null;
#endregion

#region Public Methods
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
    }
	public override void ShowWindow(bool modal)
	{
		base.ShowWindow(modal);
		// Resetting both pages here means reopening the window after it was closed on page two
		// starts again from page one.
		NGUITools.SetActive(m_page1.gameObject, true);
		NGUITools.SetActive(m_page2.gameObject, false);
	}
#endregion

#region Private Methods
	private void CloseButtonPressed(UnityEngine.GameObject go)
	{
		HideWindow();
	}
	private void Page1ContinueButtonClicked(UnityEngine.GameObject go)
	{
		AnalyticsManager.LogEvent("landing_intro_continue_page1");
		NGUITools.SetActive(m_page1.gameObject, false);
		NGUITools.SetActive(m_page2.gameObject, true);
	}
	private void Page2ContinueButtonClicked(UnityEngine.GameObject go)
	{
		AnalyticsManager.LogEvent("landing_intro_continue_page2");
		HideWindow();
	}
	public void BarrelButtonClicked()
	{
		HideWindow();
		AnalyticsManager.LogEvent("landing_intro_barrel");
	}
#endregion
}
