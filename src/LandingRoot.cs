/*
 * Controller for the landing screen. It shows the student's name, greys out activities whose
 * report data is already complete, and routes each activity button to its screen; land use and
 * where-in-the-world go through the walkthrough screen first. Clicking a completed activity plays
 * the invalid sound instead of navigating. Completion flags and names come from StorageManager,
 * and navigation goes through ScreenManager.LoadAndChangeScreen.
 */
using UnityEngine;

public class LandingRoot : Base
{
	public AudioClip m_invalidAudioClip;

	public LandingPassCodeWindow m_passCodeWindow;

	public LandingGenerateReportWindow m_generateReportWindow;

	public LandingLogoutConfirmationWindow m_logoutConfirmationWindow;

	public UIImageButton[] m_rotundaButtons;

	public UIImageButton[] m_sharedScreenButtons;

	public UIImageButton m_logoutButton;

	public UILabel m_studentsNameLabel;

	public LandingRoot()
	{
	}

	/// <summary>
	/// flag is always false here, so every rotunda button is activated and every shared-screen
	/// button is deactivated.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		bool flag = false;
		UIImageButton[] mRotundaButtons = this.m_rotundaButtons;
		for (int i = 0; i < (int)mRotundaButtons.Length; i++)
		{
			NGUITools.SetActive(mRotundaButtons[i].gameObject, !flag);
		}
		UIImageButton[] mSharedScreenButtons = this.m_sharedScreenButtons;
		for (int j = 0; j < (int)mSharedScreenButtons.Length; j++)
		{
			NGUITools.SetActive(mSharedScreenButtons[j].gameObject, flag);
		}
	}

	public void ClassroomSharedScreenClicked(GameObject go)
	{
		ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.ClassroomSharedScreen);
	}

	/// <summary>
	/// The collider is always switched, so a disabled button stops receiving clicks. The check mark
	/// and alpha change apply only when a child named Check exists: disabling shows the check and
	/// fades the button to 0.25 alpha.
	/// </summary>
	private void EnableButton(UIImageButton button, bool value)
	{
		button.GetComponent<Collider>().enabled = value;
		Transform transforms = button.transform.FindChild("Check");
		if (transforms != null)
		{
			transforms.gameObject.SetActive(!value);
			button.target.alpha = (value ? 1f : 0.25f);
		}
	}

	/// <summary>
	/// The walkthrough statics are set before loading, so the land use screen opens only after the
	/// classroom land use walkthrough.
	/// </summary>
	public void LandUseButtonClicked()
	{
		StorageManager.ReportData reportDatum = StorageManager.Instance.GetReportData();
		if (reportDatum.m_landUseReportData.m_isComplete)
		{
			AudioManager.Instance.Play(this.m_invalidAudioClip, null, false, 1f, 1f);
			return;
		}
		WalkthroughRoot.m_nextWalkthroughType = WalkthroughRoot.WalkthroughType.ClassroomLandUse;
		WalkthroughRoot.m_screenTypeAfterWalkthrough = ScreenManager.ScreenType.LandUse;
		ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Walkthrough);
	}

	public void LogoutClicked(GameObject go)
	{
		this.m_logoutConfirmationWindow.ShowWindow();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		this.m_passCodeWindow = null;
		this.m_generateReportWindow = null;
		this.m_rotundaButtons = null;
		this.m_sharedScreenButtons = null;
		this.m_studentsNameLabel = null;
	}

	public void NotesButtonClicked()
	{
		StorageManager.ReportData reportDatum = StorageManager.Instance.GetReportData();
		if (reportDatum.m_notesReportData.m_isComplete)
		{
			AudioManager.Instance.Play(this.m_invalidAudioClip, null, false, 1f, 1f);
			return;
		}
		ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Notes);
	}

	/// <summary>
	/// This resets and saves the profile without changing screen, so the buttons set up in Start
	/// keep their current look until the screen is loaded again.
	/// </summary>
	public void ResetProgressClicked(GameObject go)
	{
		StorageManager.Instance.ResetProfile();
		StorageManager.Instance.Serialize();
	}

	/// <summary>
	/// Rotunda leads to the world map and is blocked once the sustainability report is complete.
	/// </summary>
	public void RotundaButtonClicked()
	{
		StorageManager.ReportData reportDatum = StorageManager.Instance.GetReportData();
		if (reportDatum.m_sustainabilityReportData.m_isComplete)
		{
			AudioManager.Instance.Play(this.m_invalidAudioClip, null, false, 1f, 1f);
			return;
		}
		ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.WorldMap);
	}

	public void RotundaSharedScreenClicked(GameObject go)
	{
		ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.RotundaSharedScreen);
	}

	public void TeacherRemoteClicked(GameObject go)
	{
		ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.TeacherRemote);
	}

	/// <summary>
	/// This needs at least four rotunda buttons. Indices 0 to 3 follow the sustainability, who's
	/// who, where-in-the-world and notes reports, and a complete report disables its button.
	/// </summary>
	public override void Start()
	{
		base.Start();
		StorageManager.ReportData reportDatum = StorageManager.Instance.GetReportData();
		AudioManager.Instance.ChangeMusicTrack(null, false, 2f, 2f);
		StorageManager.UserData userDatum = StorageManager.Instance.GetUserData();
		this.m_studentsNameLabel.text = string.Concat(userDatum.FirstName, " ", userDatum.LastName);
		this.EnableButton(this.m_rotundaButtons[0], !reportDatum.m_sustainabilityReportData.m_isComplete);
		this.EnableButton(this.m_rotundaButtons[1], !reportDatum.m_whosWhoReportData.m_isComplete);
		this.EnableButton(this.m_rotundaButtons[2], !reportDatum.m_whereInTheWorldReportData.m_isComplete);
		this.EnableButton(this.m_rotundaButtons[3], !reportDatum.m_notesReportData.m_isComplete);
	}

	/// <summary>
	/// Like land use, this routes through its classroom walkthrough first and is blocked once the
	/// where-in-the-world report is complete.
	/// </summary>
	public void WhereInTheWorldButtonClicked()
	{
		StorageManager.ReportData reportDatum = StorageManager.Instance.GetReportData();
		if (reportDatum.m_whereInTheWorldReportData.m_isComplete)
		{
			AudioManager.Instance.Play(this.m_invalidAudioClip, null, false, 1f, 1f);
			return;
		}
		WalkthroughRoot.m_nextWalkthroughType = WalkthroughRoot.WalkthroughType.ClassroomWhereInTheWorld;
		WalkthroughRoot.m_screenTypeAfterWalkthrough = ScreenManager.ScreenType.WhereInTheWorld;
		ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Walkthrough);
	}

	public void WhosWhoButtonClicked()
	{
		StorageManager.ReportData reportDatum = StorageManager.Instance.GetReportData();
		if (reportDatum.m_whosWhoReportData.m_isComplete)
		{
			AudioManager.Instance.Play(this.m_invalidAudioClip, null, false, 1f, 1f);
			return;
		}
		ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.WhosWho);
	}
}
