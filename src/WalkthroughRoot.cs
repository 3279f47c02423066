/*
 * Plays an optional walkthrough video, then moves on to another screen. Callers set the static
 * m_nextWalkthroughType and m_screenTypeAfterWalkthrough before loading this screen; each is read
 * once and then cleared. Start puts the object in ChoosingVideo, and Update runs a small state
 * machine from there. After a one-second unscaled delay it picks a walkthrough and opens its path.
 * It then waits on the streamed player through LoadingVideo and PlayingVideo. Skip, a closed
 * web-view popup or a decision to show no video all end in ChangeToNextScreen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class WalkthroughRoot : Base {

	/// <summary>
	/// Sized by WalkthroughType.Num, with one entry per walkthrough from Introduction onward in
	/// enum order; GetVideoPathForWalkthrough indexes it by the enum's int value.
	/// </summary>
	public static string[] m_externalYoutubeBrowserVideoPath = new string[ (int)WalkthroughType.Num ] {
		"https://www.youtube.com/embed/42JEkYvi4cc?rel=0&showinfo=0&autoplay=1",
		"https://www.youtube.com/embed/d4XT5UxRfYs?rel=0&showinfo=0&autoplay=1",
		"https://www.youtube.com/embed/zdrzktN0Q4c?rel=0&showinfo=0&autoplay=1",
		"https://www.youtube.com/embed/LGrTnTdBVBU?rel=0&showinfo=0&autoplay=1",
		"https://www.youtube.com/embed/bgoay3kTk64?rel=0&showinfo=0&autoplay=1",
		"https://www.youtube.com/embed/QDL4UE5Cl1w?rel=0&showinfo=0&autoplay=1",
	};

	//------------------------------------------------------
	public StreamedVideoPlayer m_streamedVideoPlayer = null;
	public UIImageButton m_playPauseButton = null;
	public UIImageButton m_skipButton = null;
	public UILabel m_clickToContinueLabel = null;
	public GameObject m_failedToPlayVideo = null;

	/// <summary>
	/// One-shot override that Update reads and resets to None in ChoosingVideo;
	/// ExplainExternalVideosRoot.ContinueButtonPressed sets it to Introduction.
	/// </summary>
	public static WalkthroughType m_nextWalkthroughType = WalkthroughType.None;
	/// <summary>
	/// Destination after the walkthrough; ChangeToNextScreen substitutes WorldMap for None and
	/// clears it back to None after loading.
	/// </summary>
	public static ScreenManager.ScreenType m_screenTypeAfterWalkthrough = ScreenManager.ScreenType.None;
	/// <summary>
	/// Lets one walkthrough play for a user logged in with a valid teacher code; Update resets it
	/// after every check.
	/// </summary>
	public static bool m_allowVideoPlaybackWithTeacherCode = false;

	private static WalkthroughRoot m_instance = null;

	private WalkthroughType m_currentWalkthroughType = WalkthroughType.None;

	/// <summary>
	/// None is -1, so Introduction is 0 and the values map straight to array indices; Num counts
	/// the real walkthroughs and must stay last.
	/// </summary>
	public enum WalkthroughType {
		None = -1,
		Introduction,
		RotundaNutrients,
		RotundaWater,
		RotundaMarkets,
		ClassroomLandUse,
		ClassroomWhereInTheWorld,
		Num
	}
	//------------------------------------------------------
	private enum State {
		None = -1,
		ChoosingVideo,
		LoadingVideo,
		PlayingVideo,
		Finished
	}

	private State m_state = State.None;
	private float m_timer = 1.0f;

	public static WalkthroughRoot Instance {
		get {
			if (m_instance == null) {
				m_instance = FindObjectOfType(typeof(WalkthroughRoot)) as WalkthroughRoot;
			}

			return m_instance;
		}
	}

	void OnApplicationQuit() {
		//statics are not deleted when switching levels so we have to do this. make sure it always gets reset
		m_instance = null;
	}

	public override void Awake() {
		base.Awake();

		m_state = State.None;
		m_currentWalkthroughType = WalkthroughType.None;

		m_failedToPlayVideo.SetActive( false );
	}

	public override void Start() {
		base.Start();

		m_playPauseButton.GetComponent<Collider>().enabled = false;
		m_playPauseButton.target.alpha = 0.0f;
		NGUITools.SetActive(m_playPauseButton.gameObject, false);

		NGUITools.SetActive(m_skipButton.gameObject, false);

		NGUITools.SetActive(m_clickToContinueLabel.gameObject, false);

		m_state = State.ChoosingVideo;
		m_timer = 1.0f;

		AudioManager.Instance.ChangeMusicTrack(null, true, 2.0f, 2.0f);
	}

	public override void OnDestroy()
	{
		base.OnDestroy();

		m_streamedVideoPlayer = null;
		m_playPauseButton = null;
		m_skipButton = null;
		m_instance = null;
		m_failedToPlayVideo = null;
	}

	public void PlayPausePressed()
	{
		if( m_streamedVideoPlayer != null )
		{
			m_streamedVideoPlayer.PauseOrResume();
			RefreshPauseButton();
		}
	}

	void RefreshPauseButton()
	{
		if( m_streamedVideoPlayer != null )
		{
			string spriteName = m_streamedVideoPlayer.IsPaused ? "icon_play" : "icon_pause";
			// Shows the action a press will perform, "icon_play" while paused and "icon_pause"
			// while playing; all four sprite slots are set so hover and press states match.
			m_playPauseButton.target.spriteName = m_playPauseButton.normalSprite = m_playPauseButton.pressedSprite = m_playPauseButton.hoverSprite = spriteName;
		}
	}

	public void SkipPressed()
	{
		if( m_streamedVideoPlayer != null )
		{
			m_streamedVideoPlayer.StopPlayback();
		}

		// Finished is set before the screen change so Update stops acting on the player in later
		// frames.
		m_state = State.Finished;
		NGUITools.SetActive(m_playPauseButton.gameObject, false);
		NGUITools.SetActive(m_skipButton.gameObject, false);

		ChangeToNextScreen();
	}

	void StartWalkthrough(WalkthroughType walkthroughType)
	{
		// Ignores a second start while a walkthrough is active; m_currentWalkthroughType is only
		// reset in Awake.
		if( m_currentWalkthroughType != WalkthroughType.None )
		{
			//already started
			return;
		}

		m_currentWalkthroughType = walkthroughType;

		m_timer = 0.0f;
		NGUITools.SetActive(m_clickToContinueLabel.gameObject, true);

		// After the path is opened, LoadingVideo gives the player one second before a finished
		// state counts as the end.
		Global.OpenURL(GetVideoPathForWalkthrough(m_currentWalkthroughType));

		m_timer = 1.0f;
		m_state = State.LoadingVideo;
	}

	void Update()
	{
		if( m_state == State.ChoosingVideo )
		{
			m_timer -= Time.unscaledDeltaTime;

			if( m_timer <= 0.0f )
			{
				// Fetched first so that the player's stage can pick a walkthrough when no override
				// was set.
				KeyValuePair<Global.RotundaLocation, int> rotundaLocationAndStage = Global.GetNextRotundaLocationAndStage();

				// override with specific walkthrough if required
				WalkthroughType walkthroughType = m_nextWalkthroughType;
				m_nextWalkthroughType = WalkthroughType.None;

				// Without an override, only Kenya stages 1, 2 and 3 map to a video; for example,
				// Kenya stage 2 gives RotundaWater, while any other location or stage leaves None
				// and goes straight to the next screen.
				if( walkthroughType == WalkthroughType.None )
				{
					if( rotundaLocationAndStage.Key == Global.RotundaLocation.Kenya && rotundaLocationAndStage.Value == 1 )
					{
						walkthroughType = WalkthroughType.RotundaNutrients;
					}
					else if( rotundaLocationAndStage.Key == Global.RotundaLocation.Kenya && rotundaLocationAndStage.Value == 2 )
					{
						walkthroughType = WalkthroughType.RotundaWater;
					}
					else if( rotundaLocationAndStage.Key == Global.RotundaLocation.Kenya && rotundaLocationAndStage.Value == 3 )
					{
						walkthroughType = WalkthroughType.RotundaMarkets;
					}
				}

				bool canDoVideo = true;
				StorageManager.UserData userData = StorageManager.Instance.GetUserData();
				// A user with a valid teacher code skips the video unless the one-shot allow flag
				// was set; null user data skips this check.
				if( userData != null && userData.LoggedInWithValidTeacherCode && !m_allowVideoPlaybackWithTeacherCode )
				{
					canDoVideo = false;
				}
				m_allowVideoPlaybackWithTeacherCode = false;

				if( walkthroughType != WalkthroughType.None && canDoVideo ) // do walkthrough
				{
					StartWalkthrough(walkthroughType);
				}
				else // don't do walkthrough, straighty to next screen
				{
					// set the right state
					m_state = State.Finished;
					NGUITools.SetActive(m_playPauseButton.gameObject, false);

					ChangeToNextScreen();
				}
			}
		}
		else if( m_state == State.LoadingVideo )
		{
			// The countdown keeps IsFinished from ending the load until one second has passed.
			m_timer -= Time.unscaledDeltaTime;

			// Playing is checked before finished: once the player reports IsPlaying, the controls
			// appear and the play/pause button fades to full alpha over half a second, independent
			// of time scale.
			if( m_streamedVideoPlayer.IsPlaying )
			{
				m_state = State.PlayingVideo;
				NGUITools.SetActive(m_playPauseButton.gameObject, true);
				NGUITools.SetActive(m_skipButton.gameObject, true);
				RefreshPauseButton();
				m_playPauseButton.GetComponent<Collider>().enabled = true;

				HOTween.To(m_playPauseButton.target, 0.5f, new TweenParms().Prop("alpha", 1.0f).UpdateType(UpdateType.TimeScaleIndependentUpdate));

			}
			else if( m_streamedVideoPlayer.IsFinished && m_timer <= 0.0f )
			{
				// set the right state
				m_state = State.Finished;
				NGUITools.SetActive(m_playPauseButton.gameObject, false);

				ChangeToNextScreen();
			}
		}
		else if( m_state == State.PlayingVideo )
		{
			// A video that reports finished while paused does not end the walkthrough; the screen
			// stays until it is resumed or skipped.
			if( m_streamedVideoPlayer.IsFinished &&
				!m_streamedVideoPlayer.IsPaused )
			{
				// set the right state
				m_state = State.Finished;
				NGUITools.SetActive(m_playPauseButton.gameObject, false);

				ChangeToNextScreen();
				return;
			}
		}
		else if( m_state == State.Finished )
		{
		}
	}

	void ChangeToNextScreen()
	{
		// None means no destination was set, so the world map is the default; the static is
		// cleared after loading so the next walkthrough does not reuse it.
		if( m_screenTypeAfterWalkthrough == ScreenManager.ScreenType.None )
		{
			m_screenTypeAfterWalkthrough = ScreenManager.ScreenType.WorldMap;
		}

		ScreenManager.Instance.LoadAndChangeScreen(m_screenTypeAfterWalkthrough);
		m_screenTypeAfterWalkthrough = ScreenManager.ScreenType.None;
	}

	IEnumerator NotifyVideoFailed()
	{
		// Shows the failure notice for two seconds of scaled time before leaving the screen.
		m_failedToPlayVideo.SetActive( true );
		yield return new WaitForSeconds(2.0f);

		ChangeToNextScreen();
	}

	void FinishedPlayingVideo( bool didPlayVideo )
	{
		// A video that played leaves at once; a failure first shows the notice through the
		// NotifyVideoFailed coroutine.
		if( didPlayVideo )
		{
			ChangeToNextScreen();
		}
		else
		{
			StartCoroutine(NotifyVideoFailed());
		}
	}

	// for external video, callback from to web view
	public void VideoPopupClosed(string param)
	{
		// Leaves for the next screen whatever state Update is in.
		Debug.Log("Walkthrough VideoPopupClosed");
		ChangeToNextScreen();
	}

	public static string GetVideoPathForWalkthrough(WalkthroughType walkthroughType )
	{
		// Returns an empty string for None, Num or any other out-of-range value instead of
		// indexing past the array; for example, RotundaMarkets (3) returns the fourth entry.
		if( walkthroughType < WalkthroughType.Introduction || walkthroughType >= WalkthroughType.Num )
		{
			return string.Empty;
		}
		return m_externalYoutubeBrowserVideoPath[(int)walkthroughType];
	}
}
