/*
 * Shows the world map, picks the next stage to play and launches it. Awake chooses the target
 * location and stage, either from a start point queued by PlayStageInSequenceFrom or as the first
 * incomplete stage in button order. It then fills the info bubble, music and buttons and starts
 * the camera intro. The intro tween's completion opens selection, a click starts the outro, and
 * Update's outro timer calls StartStateFinished, which stores the choice on Game and loads InGame.
 * The order of m_buttons is the play order for both stage selection and unlocking.
 */
using UnityEngine;
using Holoville.HOTween;

public class WorldMapRoot : Base {
	/// <summary>
	/// Length of the selection wait; the progress fill is the remaining timer divided by this, so 5
	/// seconds left gives 0.5.
	/// </summary>
	private const float WAIT_TIME_IN_SECONDS = 10.0f;

	public Camera m_worldMapCamera = null;

	public UILabel m_worldPopulationVariable = null;
	public UILabel m_yearVariable = null;

	public ProgressBar m_globalFoodProductionProgressBar = null;

	public UILabel m_locationVariable = null;
	public UISprite m_flagSprite = null;

	public UIImageButton m_unlockAllStagesButton = null;

	/// <summary>
	/// Inspector-set list in play order; Awake hides all of them, and SetupButtons reveals the
	/// completed stages and the next one.
	/// </summary>
	public ButtonInfo[] m_buttons = null;

	public UIPanel m_bubble = null;
	public UISprite m_waitProgressSprite = null;
	public UISprite m_pointer = null;

	public Vector3 m_kenyaPointerPosition;
	public Vector3 m_indiaPointerPosition;
	public Vector3 m_canadaPointerPosition;

	public Vector3 m_kenyaBubblePosition;
	public Vector3 m_indiaBubblePosition;
	public Vector3 m_canadaBubblePosition;

	public AudioClip m_kenyaAudioClip = null;
	public AudioClip m_indiaAudioClip = null;
	public AudioClip m_canadaAudioClip = null;

	/// <summary>
	/// Alias of m_buttons set in Awake; every later lookup goes through it.
	/// </summary>
	private ButtonInfo[] m_worldMapButtons = null;

	private Global.RotundaFeedTheWorldTimePhase m_currentTimePhase = Global.RotundaFeedTheWorldTimePhase.None;

	[System.Serializable]
	public class ButtonInfo {
		public UIImageButton m_button;
		public Global.RotundaLocation m_location;
		public int m_stage;
		public Global.RotundaFeedTheWorldTimePhase m_timePhase;
	}

	public enum State {
		None,
		Intro,
		WaitingForSelection,
		Outro,
		Finished
	}
	private State m_state = State.None;

	private float m_timer = 0.0f;

	/// <summary>
	/// Stage to launch; set in Awake, overwritten by StageButtonClicked and written to Game in
	/// StartStateFinished.
	/// </summary>
	private Global.RotundaLocation m_nextLocation;
	private int m_nextStage;

	/// <summary>
	/// Static so a request made by PlayStageInSequenceFrom survives into the next WorldMapRoot's
	/// Awake, which uses it once and resets it to None and -1.
	/// </summary>
	private static Global.RotundaLocation m_playLocation = Global.RotundaLocation.None;
	private static int m_playStage = -1;

	/// <summary>
	/// This class never clears it, so once set, every later Awake advances to the stage after
	/// Game's current one.
	/// </summary>
	private static bool m_playStagesInSequence = false;

	private static WorldMapRoot m_instance = null;

	public static WorldMapRoot Instance {
		get {
			if (m_instance == null) {
				m_instance = FindObjectOfType(typeof(WorldMapRoot)) as WorldMapRoot;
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

		// Hidden first; SetupButtons reactivates the ones that should show.
		foreach (ButtonInfo bi in m_buttons) {
			bi.m_button.gameObject.SetActive(false);
		}

		m_worldMapButtons = m_buttons;
		ScreenManager.Instance.SetCurrentScreen(ScreenManager.ScreenType.WorldMap);

		// reset what to load to
		m_nextLocation = Global.RotundaLocation.None;
		m_nextStage = -1;

		if (m_playStagesInSequence) {
			// A queued start point wins and is used exactly once; otherwise the button after
			// Game's current location and stage is chosen.
			if ( (m_playLocation != Global.RotundaLocation.None) && (m_playStage != -1) )
			{
				m_nextLocation = m_playLocation;
				m_nextStage = m_playStage;

				m_playLocation = Global.RotundaLocation.None;
				m_playStage = -1;
			}
			else
			{
				m_nextLocation = Game.Instance.RotundaLocation;
				m_nextStage = Game.Instance.RotundaStage;

															// -1 so that this won't accidentally be the last one
				for (int i = 0; i < m_worldMapButtons.Length-1; ++i) {
					if (m_worldMapButtons[i].m_location == m_nextLocation && m_worldMapButtons[i].m_stage == m_nextStage)
					{
						m_nextLocation = m_worldMapButtons[i+1].m_location;
						m_nextStage = m_worldMapButtons[i+1].m_stage;
						break;
					}
				}
			}
		}

		// if set to None and -1, set to first in order of map stages that is not complete
		if (m_nextLocation == Global.RotundaLocation.None && m_nextStage == -1) {
			// Falls back to the first button in order whose stage is above its location's last
			// completed stage; with Kenya completed to stage 1 and buttons Kenya 0, 1 and 2, Kenya
			// 2 is chosen. Missing location data counts as nothing completed.
			bool canPlay = true;
			foreach (ButtonInfo bi in m_worldMapButtons) {
				int lastCompletedStage = -1;
				// Once a match is found canPlay is false, so later buttons skip the storage lookup
				// and cannot replace the choice.
				if (canPlay) {
					StorageManager.LocationData locationData = StorageManager.Instance.GetLocationData(bi.m_location);
					if (locationData != null) {
						lastCompletedStage = locationData.m_lastCompletedStage;
					}
				}
				bool alreadyCompleted = (bi.m_stage <= lastCompletedStage); // remember for future visual styles, eg cake icon

				if ((!alreadyCompleted) && canPlay) {
					canPlay = false;

					m_nextLocation = bi.m_location;
					m_nextStage = bi.m_stage;
				}
			}
		}

		// Stays null when the target matches no button; then no bubble, flag, music or intro is
		// set up and the state stays None.
		ButtonInfo playButton = null;
		// go find it
		foreach (ButtonInfo bi in m_worldMapButtons) {
			if (bi.m_location == m_nextLocation && bi.m_stage == m_nextStage) {
				playButton = bi;
				break;
			}
		}

		SetupButtons();

		// The bubble starts at 80% scale and invisible; after a one-second delay it grows
		// elastically to full size over four seconds and fades in over half a second.
		m_bubble.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
		m_bubble.alpha = 0.0f;

		if (playButton != null) {
			m_currentTimePhase = playButton.m_timePhase;

			m_worldPopulationVariable.text = Global.ToScoreString(Global.GetPopulationSizeForTimePhase(m_currentTimePhase));
			m_yearVariable.text = Global.GetYearForTimePhase(m_currentTimePhase).ToString();

			m_locationVariable.text = playButton.m_location.ToString().ToUpper();
			// The sprite name is built from the lower-cased enum name, so Kenya gives
			// "flag_kenya".
			m_flagSprite.spriteName = "flag_" + playButton.m_location.ToString().ToLower();

			AudioClip music = null;
			// Only Canada, India and Kenya set a pointer position, a bubble position and music;
			// any other location keeps the existing positions and leaves the music unchanged.
			switch(playButton.m_location)
			{
			case Global.RotundaLocation.Canada:
				m_pointer.transform.localPosition = m_canadaPointerPosition;
				m_bubble.transform.localPosition = m_canadaBubblePosition;
				music = m_canadaAudioClip;
				break;
			case Global.RotundaLocation.India:
				m_pointer.transform.localPosition = m_indiaPointerPosition;	
				m_bubble.transform.localPosition = m_indiaBubblePosition;
				music = m_indiaAudioClip;
				break;
			case Global.RotundaLocation.Kenya:
				m_pointer.transform.localPosition = m_kenyaPointerPosition;
				m_bubble.transform.localPosition = m_kenyaBubblePosition;
				music = m_kenyaAudioClip;
				break;
			}

			HOTween.To(m_bubble.transform, 4.0f, new TweenParms().Prop("localScale", new Vector3(1.0f, 1.0f, 1.0f)).Ease(EaseType.EaseOutElastic).UpdateType(UpdateType.TimeScaleIndependentUpdate).Delay(1.0f));
			HOTween.To(m_bubble, 0.5f, new TweenParms().Prop("alpha", 1.0f).UpdateType(UpdateType.TimeScaleIndependentUpdate).Delay(1.0f));

			if (music != null) {
				AudioManager.Instance.ChangeMusicTrack(music, true, 2.0f, 2.0f);
			}
			
			StartStateIntro();
		}

		if (m_waitProgressSprite != null) {
			// The wait indicator starts full with its parent hidden; Update keeps refreshing the
			// fill.
			m_waitProgressSprite.fillAmount = 1.0f;
			NGUITools.SetActive(m_waitProgressSprite.transform.parent.gameObject, false);
		}

		/////////////////

		NetworkManager.Instance.ConnectAs( NetworkManager.ConnectionType.RotundaGameClient );
		// After connecting as a rotunda game client, reads the food production progress for the
		// chosen time phase, which is still None when no button matched.
		NetworkManager.ServerDataOnClient serverData = NetworkManager.Instance.GetServerDataOnClient();
		NetworkManager.TimePhaseData timePhaseData = serverData.GetTimePhaseData( m_currentTimePhase );
		m_globalFoodProductionProgressBar.SetValue( timePhaseData.m_foodProductionProgress, false );

		if (m_nextLocation == Global.RotundaLocation.Kenya && m_nextStage == 0) {
			m_globalFoodProductionProgressBar.transform.parent.gameObject.SetActive(false);
		}

		// leave off for now
		m_globalFoodProductionProgressBar.transform.parent.gameObject.SetActive(false);
	}

	public override void OnDestroy()
	{
		base.OnDestroy();

		m_worldMapCamera = null;

		m_worldPopulationVariable = null;
		m_yearVariable = null;

		m_globalFoodProductionProgressBar = null;

		m_locationVariable = null;
		m_flagSprite = null;

		m_unlockAllStagesButton = null;

		m_buttons = null;

		m_bubble = null;
		m_waitProgressSprite = null;
		m_pointer = null;

		m_kenyaAudioClip = null;
		m_indiaAudioClip = null;
		m_canadaAudioClip = null;

		m_worldMapButtons = null;
		m_instance = null;
	}

	public void Update()
	{
		switch (m_state) {
		case State.WaitingForSelection:
			break;
		case State.Outro:
			// Uses scaled Time.deltaTime while the camera tween ignores time scale, so at normal
			// speed the screen changes after one second, before the three-second camera move ends.
			m_timer -= Time.deltaTime;
			if( m_timer <= 0.0f )
			{
				StartStateFinished();
			}
			break;
		}

		if( m_waitProgressSprite != null ) {
			float amount = 1.0f;

			// Relies on enum order: None and Intro show a full bar, WaitingForSelection shows the
			// remaining fraction, and Outro and Finished show an empty bar.
			if( m_state < State.WaitingForSelection ) {
				amount = 1.0f;
			}
			else if( m_state == State.WaitingForSelection ) {
				amount = Mathf.Clamp01(m_timer / WAIT_TIME_IN_SECONDS );
			}//... Outro
			else {
				amount = 0.0f;
			}

			m_waitProgressSprite.fillAmount = amount;
		}

		/////////////////

		NetworkManager.ServerDataOnClient serverData = NetworkManager.Instance.GetServerDataOnClient();
		// Polled every frame so the progress bar follows the server data for the current time
		// phase.
		NetworkManager.TimePhaseData timePhaseData = serverData.GetTimePhaseData( m_currentTimePhase );
		m_globalFoodProductionProgressBar.SetValue( timePhaseData.m_foodProductionProgress, false );
	}

	public void StageButtonClicked(GameObject go) {
		ButtonInfo clickedButton = null;
		foreach (ButtonInfo bi in m_worldMapButtons) {
			// Matches the clicked object against each button's GameObject; a click from any other
			// object is ignored.
			if (bi.m_button.gameObject == go) {
				clickedButton = bi;
				break;
			}
		}
		if (clickedButton == null) {
			return;
		}

		m_nextLocation = clickedButton.m_location;
		m_nextStage = clickedButton.m_stage;
		StartStateOutro();
	}

	/// <summary>
	/// Launches whatever Awake picked, without changing the target.
	/// </summary>
	public void PlayButtonClicked(GameObject go) {
		StartStateOutro();
	}

	public void SetupButtons() {
		bool canPlay = true;
		// Walks the buttons the same way as Awake's fallback. Completed stages show dimmed to 0.25
		// alpha and unclickable, and the first incomplete one is fully shown and clickable. Every
		// later one is hidden, because its lastCompletedStage stays -1.
		foreach (ButtonInfo bi in m_worldMapButtons) {
			int lastCompletedStage = -1;
			if (canPlay) {
				StorageManager.LocationData locationData = StorageManager.Instance.GetLocationData(bi.m_location);
				if (locationData != null) {
					lastCompletedStage = locationData.m_lastCompletedStage;
				}
			}
			bool alreadyCompleted = (bi.m_stage <= lastCompletedStage); // remember for future visual styles, eg cake icon
			
			bi.m_button.gameObject.SetActive(true);
			if (alreadyCompleted) {
				bi.m_button.target.alpha = 0.25f;
				bi.m_button.GetComponent<Collider>().enabled = false;
			} else if (canPlay) {
				canPlay = false;
				bi.m_button.target.alpha = 1.0f;
				bi.m_button.GetComponent<Collider>().enabled = true;
			} else {
				bi.m_button.gameObject.SetActive(false);
			}
		}
	}

	public void UnlockAllStagesClicked()
	{
		// Activates each button and its parent at full alpha with the collider on, including the
		// ones SetupButtons dimmed or hid.
		foreach (ButtonInfo bi in m_worldMapButtons)
		{
			bi.m_button.transform.parent.gameObject.SetActive(true);
			bi.m_button.target.alpha = 1.0f;
			bi.m_button.GetComponent<Collider>().enabled = true;
			bi.m_button.gameObject.SetActive(true);
		}
	}

	private void StartStateIntro()
	{
		m_state = State.Intro;

		// Snaps the camera to z -200 and pulls it back to -665 over two seconds. Killing existing
		// tweens first keeps an earlier camera move from fighting this one. Completion calls
		// IntroStateFinished.
		m_worldMapCamera.transform.localPosition = new Vector3(0.0f, 0.0f, -200.0f);
		HOTween.Kill(m_worldMapCamera.transform);
		HOTween.To(m_worldMapCamera.transform, 2.0f, new TweenParms().Prop("localPosition", new Vector3(0.0f, 0.0f, -665.0f))
		           															 .Ease(EaseType.EaseOutCubic)
		           															 .OnComplete(IntroStateFinished)
		           															 .UpdateType(UpdateType.TimeScaleIndependentUpdate));
	}

	private void IntroStateFinished()
	{
		// Ignores a repeat call so the ten-second wait is not restarted.
		if( m_state == State.WaitingForSelection )
		{
			return;
		}
		
		m_state = State.WaitingForSelection;
		m_timer = WAIT_TIME_IN_SECONDS;
	}
	
	private void StartStateOutro() {
		// Repeat clicks during the outro are ignored; input is then disabled and the music track
		// is changed to null.
		if (m_state == State.Outro) {
			return;
		}
		InputManager.Instance.IsEnabled = false;
		
		m_state = State.Outro;
		m_timer = 1.0f;

		HOTween.Kill(m_worldMapCamera.transform);
		HOTween.To(m_worldMapCamera.transform, 3.0f, new TweenParms().Prop("localPosition", new Vector3(0.0f, 0.0f, -400.0f))
		           															 .UpdateType(UpdateType.TimeScaleIndependentUpdate));

		AudioManager.Instance.ChangeMusicTrack(null, false, 1.5f, 1.5f);
	}

	private void StartStateFinished()
	{
		m_state = State.Finished;

		// Game carries the chosen stage into the InGame screen; the analytics label joins the
		// lower-cased location and the stage, so Kenya stage 2 gives "kenya-2".
		Game.Instance.RotundaLocation = m_nextLocation;
		Game.Instance.RotundaStage = m_nextStage;

		string label = m_nextLocation.ToString().ToLower() + "-" + m_nextStage.ToString();
		AnalyticsManager.LogEventWithParameter("worldmap_launch_stage", "stage", label);

		ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.InGame);
	}

	/// <summary>
	/// Queues a start point for the next WorldMapRoot Awake and switches on sequence mode.
	/// </summary>
	public static void PlayStageInSequenceFrom(Global.RotundaLocation location, int stage) {
		m_playLocation = location;
		m_playStage = stage;
		m_playStagesInSequence = true;
	}
}
