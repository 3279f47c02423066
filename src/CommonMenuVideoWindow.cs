/*
 * Window listing video buttons, each tied to a walkthrough type. Clicking one sets up the
 * walkthrough screen to play that entry and return to the landing screen afterwards.
 */
using System;
using UnityEngine;

public class CommonMenuVideoWindow : CommonMenuWindow
{
	public CommonMenuVideoWindow.VideoButton[] m_videoButtons;

	public CommonMenuVideoWindow()
	{
	}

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
	}

	/// <summary>
	/// The clicked entry is found by comparing each button's GameObject with go. The first match
	/// wins, and an unmatched click does nothing. The WalkthroughRoot statics are assigned before
	/// the screen load is requested, including the flag that permits video playback with a teacher
	/// code.
	/// </summary>
	private void VideoButtonClicked(GameObject go)
	{
		CommonMenuVideoWindow.VideoButton videoButton = null;
		CommonMenuVideoWindow.VideoButton[] videoButtons = this.m_videoButtons;
		int num = 0;
		while (num < (int)videoButtons.Length)
		{
			CommonMenuVideoWindow.VideoButton videoButton1 = videoButtons[num];
			if (videoButton1.m_button.gameObject != go)
			{
				num++;
			}
			else
			{
				videoButton = videoButton1;
				break;
			}
		}
		if (videoButton == null)
		{
			return;
		}
		WalkthroughRoot.m_nextWalkthroughType = videoButton.m_walkthroughType;
		WalkthroughRoot.m_screenTypeAfterWalkthrough = ScreenManager.ScreenType.Landing;
		WalkthroughRoot.m_allowVideoPlaybackWithTeacherCode = true;
		ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Walkthrough);
	}

	private void CloseButtonPressed(GameObject go)
	{
		this.HideWindow();
	}

	/// <summary>
	/// Inspector-editable entry that pairs a button with the walkthrough it starts.
	/// </summary>
	[Serializable]
	public class VideoButton
	{
		public UIImageButton m_button;

		public string m_path;

		public WalkthroughRoot.WalkthroughType m_walkthroughType;

		public VideoButton()
		{
		}
	}
}
