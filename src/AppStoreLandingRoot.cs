/*
 * Drives the landing screen. Other landing windows reach this object through a lazily found static
 * instance. Start shows the outro window when no next rotunda stage remains, and otherwise shows
 * the intro window once. The rotunda button plays the introduction video once, or goes straight to
 * the world map. Both seen flags live in StorageManager user data and are saved with Serialize
 * right after they change.
 */
using System.Collections.Generic;
using UnityEngine;

public class AppStoreLandingRoot : Base
{
#region Public Fields
	public AudioClip m_invalidAudioClip = null;
	public UIImageButton[] m_rotundaButtons = null;
	public AppStoreLandingVideoWindow m_videoWindow = null;
	public AppStoreLandingIntroWindow m_introWindow = null;
	public AppStoreLandingOutroWindow m_outroWindow = null;
#endregion
	
#region Private Fields
	private static AppStoreLandingRoot m_instance = null;
#endregion

#region Properties
    public static AppStoreLandingRoot Instance
	{
		get
		{
			// Found with FindObjectOfType on first access and cached after that; it stays null if
			// no AppStoreLandingRoot is in the scene.
			if (m_instance == null)
			{
				m_instance = FindObjectOfType(typeof(AppStoreLandingRoot)) as AppStoreLandingRoot;
			}
			return m_instance;
		}
	}
#endregion

#region MonoBehaviour Methods
    private void OnApplicationQuit()
    {
        // Clearing the cache at quit means a later access looks the object up again instead of
        // returning a stale reference.
        m_instance = null;
    }
#endregion

#region BaseScreen Methods
    public override void Awake()
    {
        base.Awake();
    }
    public override void Start()
    {
		base.Start();
		AudioManager.Instance.ChangeMusicTrack(null, false, 2.0f, 2.0f);
		KeyValuePair<Global.RotundaLocation, int> rotundaLocationAndStageIndex = Global.GetNextRotundaLocationAndStage();
		// A None location and a -1 stage index each mean there is no next stage, so the outro is
		// shown instead of the intro.
		if ((rotundaLocationAndStageIndex.Key == Global.RotundaLocation.None) || (rotundaLocationAndStageIndex.Value == -1))
		{
			m_outroWindow.ShowWindow(true);
		}
		else
		{
			StorageManager.UserData userData = StorageManager.Instance.GetUserData();
			if (!userData.m_seenLandingIntroWindow)
			{
				// The flag is saved before the window opens, so the intro appears only on the
				// first visit, even if the app stops while it is showing.
				userData.m_seenLandingIntroWindow = true;
				StorageManager.Instance.Serialize();
				m_introWindow.ShowWindow(true);
			}
		}
    }
    public override void OnDestroy()
    {
        base.OnDestroy();
		m_rotundaButtons = null;
    }
#endregion

#region Public Methods
	public void RotundaButtonClicked()
	{
		AnalyticsManager.LogEvent("landing_button_play");
		StorageManager.UserData userData = StorageManager.Instance.GetUserData();
		if (!userData.m_seenIntroVideo)
		{
			// IntroVideoFinishedPlaying is the callback, and it takes over the move to the world
			// map.
			VideoManager.PlayFullScreenMovie(WalkthroughRoot.GetVideoPathForWalkthrough(WalkthroughRoot.WalkthroughType.Introduction), IntroVideoFinishedPlaying);
		}
		else
		{
			ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.WorldMap);
		}
	}
	public void IntroVideoFinishedPlaying(bool didPlayVideo)
	{
		StorageManager.UserData userData = StorageManager.Instance.GetUserData();
		// The video counts as seen only when it actually played; either way the world map loads
		// next.
		if (!userData.m_seenIntroVideo && didPlayVideo)
		{
			userData.m_seenIntroVideo = true;
			StorageManager.Instance.Serialize();
		}
		ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.WorldMap);
	}
	public void VideoButtonClicked()
	{
		AnalyticsManager.LogEvent("landing_button_videos");
		m_videoWindow.ShowWindow(true);
	}
	public void BarrelButtonClicked()
	{
		AnalyticsManager.LogEvent("landing_button_barrel");
	}
#endregion
}
