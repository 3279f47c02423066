/*
 * Runs the standalone landing screen. On Start it shows the student's name, enables every level
 * button and sets each button's check mark from stored progress, then saves storage. A completed
 * stage whose check mark has not been seen before gets an animated check mark and a badge sound,
 * and a per-stage flag stops that animation from playing again. A click is matched back to its
 * button's sequence stage, which decides which world-map stage to queue, which walkthrough to set
 * up and which screen to load. The instance is looked up in the scene on first access and cleared
 * on quit, and the nested button class reaches the badge clip through it.
 */
using System;
using Holoville.HOTween;
using UnityEngine;

public class StandAloneLandingRoot : Base 
{
	// Static
	private static StandAloneLandingRoot m_instance = null;
	/// <summary>
	/// Found with FindObjectOfType on first access and cached, so it returns null when no such
	/// object is in the scene. OnApplicationQuit clears the cache.
	/// </summary>
	public static StandAloneLandingRoot Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = GameObject.FindObjectOfType(typeof(StandAloneLandingRoot)) as StandAloneLandingRoot;
			}
			return m_instance;
		}
	}
	
	// Interface
	
	[System.Serializable]
	public class LevelButton
	{
		public UIButton m_button;
		public Global.StandAloneSequence m_sequenceStage;
		
		/// <summary>
		/// Toggles only the button's Collider. It does nothing if the button or its collider is
		/// missing.
		/// </summary>
		public void SetButtonEnabled(bool value)
		{
			if (m_button != null && m_button.GetComponent<Collider>() != null)
			{
				m_button.GetComponent<Collider>().enabled = value;
			}
		}
		
		/// <summary>
		/// Completion comes from two sources. KenyaIntro reads Kenya stage 0, and Stage1, Stage2
		/// and Stage3 read Canada stages 0, 1 and 2; for example, Stage2 calls
		/// GetCompletedStage(1). The three classroom activities read the report's m_isComplete
		/// flags. Any stage not listed in the switch stays incomplete.
		/// </summary>
		public void SetupCheckMark()
		{
			StorageManager.ReportData reportData = StorageManager.Instance.GetReportData();
			
			StorageManager.LocationData locationData;
			bool isCompleted=false;
			
			switch (m_sequenceStage)
			{
			case Global.StandAloneSequence.KenyaIntro:
				locationData = StorageManager.Instance.GetLocationData(Global.RotundaLocation.Kenya);
				if (locationData != null)
				{
					isCompleted = locationData.GetCompletedStage(0);
				}
				break;
			case Global.StandAloneSequence.Stage1:
				locationData = StorageManager.Instance.GetLocationData(Global.RotundaLocation.Canada);
				if (locationData != null)
				{
					isCompleted = locationData.GetCompletedStage(0);
				}
				break;
			case Global.StandAloneSequence.Stage2:
				locationData = StorageManager.Instance.GetLocationData(Global.RotundaLocation.Canada);
				if (locationData != null)
				{
					isCompleted = locationData.GetCompletedStage(1);
				}
				break;
			case Global.StandAloneSequence.Stage3:
				locationData = StorageManager.Instance.GetLocationData(Global.RotundaLocation.Canada);
				if (locationData != null)
				{
					isCompleted = locationData.GetCompletedStage(2);
				}
				break;
			case Global.StandAloneSequence.LandUse:
				isCompleted = reportData.m_landUseReportData.m_isComplete;
				break;
			case Global.StandAloneSequence.WhereInTheWorld:
				isCompleted = reportData.m_whereInTheWorldReportData.m_isComplete;
				break;
			case Global.StandAloneSequence.WhosWho:
				isCompleted = reportData.m_whosWhoReportData.m_isComplete;
				break;
			}
			
			// The mark is found only as a direct child named "Checkmark". Without that child
			// nothing is shown or animated.
			Transform checkTransform = m_button.transform.FindChild("Checkmark");
			if (checkTransform != null)
			{
				checkTransform.gameObject.SetActive(isCompleted);
				
				// animate in
				UISprite checkSprite = checkTransform.gameObject.GetComponent<UISprite>();
				if (checkSprite != null)
				{
					StorageManager.LandingData landingData = StorageManager.Instance.GetLandingData();
					if (landingData != null)
					{
						// The seen flag is keyed by the stage's enum name and is set before the
						// tween starts, so every later setup shows the mark statically. The flag
						// is saved by the Serialize call in SetupLevelButtons.
						if (isCompleted == true && landingData.GetSeenButtonCheckmark(m_sequenceStage.ToString()) == false)
						{
							landingData.SetSeenButtonCheckmark(m_sequenceStage.ToString(), true);
							
							float duration = 1;
							float delay = 1;
							
							// The mark starts invisible at 20x scale. After the 1 s delay it
							// shrinks to scale 1 and fades in over 1 s, and the badge sound is
							// scheduled at duration + delay = 2 s, when both tweens end.
							checkSprite.alpha = 0;
							checkSprite.transform.localScale = new Vector3(20, 20, 1);
							
							HOTween.To(checkSprite.transform, duration, new TweenParms().Prop("localScale", Vector3.one).Delay(delay));
				            HOTween.To(checkSprite, duration, new TweenParms().Prop("alpha", 1.0f).Delay(delay));

							// LevelButton holds no reference to its owner, so the clip is read
							// through the singleton.
							AudioManager.Instance.PlayAfterDelay(StandAloneLandingRoot.Instance.m_badgeAudioClip,duration + delay);
						}
					}
				}
			}
		}
	}
	
	public LevelButton[] m_levelButtons;
	public UILabel m_studentsNameLabel;
	
	void OnApplicationQuit()
	{
		m_instance = null;
	}
	
	// MonoBehaviour functions
	public override void Awake() 
	{
		base.Awake();
		
	}
	
	public override void Start() 
	{
		base.Start();
		
		AudioManager.Instance.ChangeMusicTrack(null, false, 2, 2);
		
		StorageManager.UserData userData = StorageManager.Instance.GetUserData();
		m_studentsNameLabel.text = userData.FirstName + " " + userData.LastName;
		
		SetupLevelButtons();
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
		
		m_levelButtons = null;
		m_studentsNameLabel = null;
	}
	
	/// <summary>
	/// Serialize runs after the loop so that the seen-checkmark flags set during SetupCheckMark are
	/// persisted.
	/// </summary>
	private void SetupLevelButtons()
	{
		for (int i = 0; i < m_levelButtons.Length; ++i)
		{
			m_levelButtons[i].SetButtonEnabled(true);
			m_levelButtons[i].SetupCheckMark();
		}
		
		StorageManager.Instance.Serialize();
	}
	
	/// <summary>
	/// The clicked object is matched against each button's GameObject. If none matches, the stage
	/// stays None and the click is ignored.
	/// </summary>
	private void LevelButtonClicked(GameObject go)
	{
		Global.StandAloneSequence sequenceStage = Global.StandAloneSequence.None;
		
		foreach (LevelButton levelButton in m_levelButtons)
		{
			if (levelButton.m_button.gameObject == go)
			{
				sequenceStage = levelButton.m_sequenceStage;
				break;
			}
		}
		
		if (sequenceStage == Global.StandAloneSequence.None)
		{
			return;
		}
		
		switch (sequenceStage)
		{
		// KenyaIntro queues Kenya stage 0 and goes straight to the world map. Stage1 to Stage3
		// queue Kenya stages 1 to 3 and first show a walkthrough that returns to the world map.
		case Global.StandAloneSequence.KenyaIntro:
			WorldMapRoot.PlayStageInSequenceFrom(Global.RotundaLocation.Kenya, 0);
			ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.WorldMap);
			break;
		case Global.StandAloneSequence.Stage1:
			WorldMapRoot.PlayStageInSequenceFrom(Global.RotundaLocation.Kenya, 1);
			WalkthroughRoot.m_nextWalkthroughType = WalkthroughRoot.WalkthroughType.RotundaNutrients;
			WalkthroughRoot.m_screenTypeAfterWalkthrough = ScreenManager.ScreenType.WorldMap;
			ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Walkthrough);
			break;
		case Global.StandAloneSequence.Stage2:
			WorldMapRoot.PlayStageInSequenceFrom(Global.RotundaLocation.Kenya, 2);
			WalkthroughRoot.m_nextWalkthroughType = WalkthroughRoot.WalkthroughType.RotundaWater;
			WalkthroughRoot.m_screenTypeAfterWalkthrough = ScreenManager.ScreenType.WorldMap;
			ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Walkthrough);
			break;
		case Global.StandAloneSequence.Stage3:
			WorldMapRoot.PlayStageInSequenceFrom(Global.RotundaLocation.Kenya, 3);
			WalkthroughRoot.m_nextWalkthroughType = WalkthroughRoot.WalkthroughType.RotundaMarkets;
			WalkthroughRoot.m_screenTypeAfterWalkthrough = ScreenManager.ScreenType.WorldMap;
			ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Walkthrough);
			break;
		// The classroom activities queue no world-map stage. They show a walkthrough and then load
		// the activity's own screen.
		case Global.StandAloneSequence.LandUse:
			WalkthroughRoot.m_nextWalkthroughType = WalkthroughRoot.WalkthroughType.ClassroomLandUse;
			WalkthroughRoot.m_screenTypeAfterWalkthrough = ScreenManager.ScreenType.LandUse;
			ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Walkthrough);
			break;
		case Global.StandAloneSequence.WhereInTheWorld:
			WalkthroughRoot.m_nextWalkthroughType = WalkthroughRoot.WalkthroughType.ClassroomWhereInTheWorld;
			WalkthroughRoot.m_screenTypeAfterWalkthrough = ScreenManager.ScreenType.WhereInTheWorld;
			ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Walkthrough);
			break;
		case Global.StandAloneSequence.WhosWho:
			WalkthroughRoot.m_nextWalkthroughType = WalkthroughRoot.WalkthroughType.ClassroomWhereInTheWorld;
			WalkthroughRoot.m_screenTypeAfterWalkthrough = ScreenManager.ScreenType.WhosWho;
			ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Walkthrough);
			break;
		}
	}
	
	public AudioClip m_badgeAudioClip;
}
