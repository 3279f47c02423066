/*
 * Window listing walkthrough videos. Each VideoButton pairs a button with a walkthrough type. A
 * click finds the pressed button's type and plays that walkthrough's video full screen, with no
 * completion callback.
 */
using UnityEngine;

public class AppStoreLandingVideoWindow : Window
{
	[System.Serializable]
	public class VideoButton
	{
		public UIImageButton m_button = null;
		public WalkthroughRoot.WalkthroughType m_walkthroughType = WalkthroughRoot.WalkthroughType.None;
	}
	
	public VideoButton[] m_videoButtons = null;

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
	}
#endregion

#region Private Methods
	private void VideoButtonClicked(GameObject go)
	{
		// This stays None when the clicked object matches no configured button, so nothing plays;
		// if several entries match, the first one wins.
		WalkthroughRoot.WalkthroughType walkthroughType = WalkthroughRoot.WalkthroughType.None;
		foreach (VideoButton videoButton in m_videoButtons)
		{
			if (videoButton.m_button.gameObject == go)
			{
				walkthroughType = videoButton.m_walkthroughType;
				break;
			}
		}
		if (walkthroughType != WalkthroughRoot.WalkthroughType.None)
		{
			VideoManager.PlayFullScreenMovie(WalkthroughRoot.GetVideoPathForWalkthrough(walkthroughType), null);
		}
	}
	private void CloseButtonPressed(GameObject go)
	{
		HideWindow();
	}
#endregion
}
