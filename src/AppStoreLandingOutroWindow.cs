/// <summary>
/// Final landing window. Its continue handler hides the window, resets the saved profile, marks the
/// landing intro as seen, saves, and then opens the intro window.
/// </summary>
public class AppStoreLandingOutroWindow : Window
{
#region Public Fields
	public UnityEngine.GameObject m_page1 = null;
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
		NGUITools.SetActive(m_page1.gameObject, true);
	}
#endregion

#region Private Methods
	private void ContinueButtonClicked(UnityEngine.GameObject go)
	{
		HideWindow();
		StorageManager.Instance.ResetProfile();
		StorageManager.UserData userData = StorageManager.Instance.GetUserData();
		// The flag is set after ResetProfile and before Serialize, so it is part of the data that
		// gets written.
		userData.m_seenLandingIntroWindow = true;
		StorageManager.Instance.Serialize();
		AppStoreLandingRoot.Instance.m_introWindow.ShowWindow(true);
	}
#endregion
}
