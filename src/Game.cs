/*
 * A persistent Unity component that boots the app, applies stored audio volumes, and opens the
 * first screen. After that, each frame it turns two counters of pause requests into changes of
 * time scale and audio state. Callers pause and resume through static methods that only move a
 * counter. Update is the one place that compares each counter with its paused flag and calls
 * Time.timeScale or AudioManager, so a request takes effect on the next frame. Instance finds an
 * existing Game or creates one, so the static methods work before any scene object exists.
 */
using UnityEngine;
using System.Collections;
using System;
using Newtonsoft.Json;

public class Game : BaseLoader
{
	///////////////////////
	// Constructor
	///////////////////////
	public Game()
	{
	}
	
	///////////////////////
	// Singleton
	///////////////////////
	private static Game m_instance = null;
	public static Game Instance
	{
		get
		{
			// A Game already in the scene wins. Only when none is found is a new GameObject
			// created; its Awake then runs and marks it to survive scene loads.
			if(m_instance == null)
			{
				m_instance = FindObjectOfType(typeof(Game)) as Game;
				if(m_instance == null)
				{
					GameObject gameObject = new GameObject("Game");
					m_instance = gameObject.AddComponent<Game>();
				}
			}
			return m_instance;
		}
	}
	private void OnApplicationQuit()
	{
		// Clearing the reference makes a later Instance call search again instead of handing out
		// this component after it is torn down.
		m_instance = null;
	}
	
	///////////////////////
	// Unity Awake
	///////////////////////
    public void Awake()
	{
		// Seeds Unity's generator with only the millisecond part of the clock, so the seed is
		// always between 0 and 999.
		UnityEngine.Random.seed = DateTime.Now.Millisecond;
		
		// Initialize HOTween.
		Holoville.HOTween.HOTween.Init(true, false, false); 
			
		Application.targetFrameRate = 60; 
			
		Input.multiTouchEnabled = true; 
		
		// Counters at zero and flags false mean Update treats the game and audio as running until
		// a Pause call arrives.
		m_isGamePausedStack = 0;
		m_isGamePaused = false;
		
		m_isAudioPausedStack = 0;
		m_isAudioPaused = false;
			
		DontDestroyOnLoad(gameObject);
	}
	
	//////////////////////////////////////////
	// Unity OnDestroy
	//////////////////////////////////////////
	public void OnDestroy()
	{
		m_instance = null;
	}
					
	///////////////////////
	// Unity Start
	///////////////////////
    public IEnumerator Start()
    {		
		// None of the steps below run until the Initialize coroutine has completed.
		yield return StartCoroutine(Initialize());
		
		SetupCaching();
						
		StorageManager.UserData userData = StorageManager.Instance.GetUserData();
		AudioManager.Instance.MusicVolume = userData.MusicVolume;
		AudioManager.Instance.SoundEffectVolume = userData.SoundEffectVolume;
		// Logged-in users go to the Landing screen and others to Login. The analytics session
		// starts only after the screen change is requested.
		if(userData.m_isLoggedIn)
		{
			ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Landing);
		}
		else
		{
			ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Login);
		}
		
		AnalyticsManager.FlurryStartSession(BuildSystemConstants.FlurryAPIKey);
    }
	
	private void SetupCaching()
	{		
		
	}
	
	//////////////////////////////////
	// Game pausing
	//////////////////////////////////
	bool m_isGamePaused;
	int m_isGamePausedStack;
	
	/// <summary>
	/// Requests nest. For example, two PauseGame calls and one ResumeGame leave the counter at 1,
	/// so the game stays paused.
	/// </summary>
	public static void PauseGame()
	{
		Instance.m_isGamePausedStack++;		
	}
	
	public static void ResumeGame()
	{
		Instance.m_isGamePausedStack--;		
		// Clamping at zero makes an unmatched ResumeGame harmless, so a later single PauseGame
		// still pauses.
		if(Instance.m_isGamePausedStack < 0)
		{
			Instance.m_isGamePausedStack = 0;
		}
	}
	
	/// <summary>
	/// Drops every outstanding pause request at once; the next Update then restores normal time.
	/// </summary>
	public static void ForceResumeGame()
	{
		Instance.m_isGamePausedStack = 0;		
	}

	//////////////////////////////////
	// Audio pausing
	//////////////////////////////////
	bool m_isAudioPaused;
	int m_isAudioPausedStack;
	
	/// <summary>
	/// Counts requests the same way as PauseGame, but Update applies them to AudioManager instead
	/// of the time scale.
	/// </summary>
	public static void PauseAudio()
	{
		Instance.m_isAudioPausedStack++;		
	}
	
	public static void ResumeAudio()
	{
		Instance.m_isAudioPausedStack--;		
		if(Instance.m_isAudioPausedStack < 0)
		{
			Instance.m_isAudioPausedStack = 0;
		}
	}	
	
	public static void ForceResumeAudio()
	{
		Instance.m_isAudioPausedStack = 0;		
	}	
	
	///////////////////////
	// Unity Update
	///////////////////////
	private void Update()
	{	
		// Acts only on transitions. A false flag with a nonzero counter pauses once, and a true
		// flag with a zero counter resumes once, so the time scale and AudioManager are not
		// written every frame.
		if(!m_isGamePaused)
		{
			if(Instance.m_isGamePausedStack != 0)
			{					
				m_isGamePaused = true;
				
				// Have to use 0.00000001f because of HOTween. ARGH.
                Time.timeScale = 0.00000001f;
			}
		}
		else
		{
			if(Instance.m_isGamePausedStack == 0)
			{					
				m_isGamePaused = false;
			
				Time.timeScale = 1.0f;
			}
		}
		
		if(!m_isAudioPaused)
		{
			if(Instance.m_isAudioPausedStack != 0)
			{					
				m_isAudioPaused = true;
				
				AudioManager.Instance.Pause();
			}
		}
		else
		{
			if(Instance.m_isAudioPausedStack == 0)
			{					
				m_isAudioPaused = false;
			
				AudioManager.Instance.Resume();
			}
		}
			
		// Escape only leaves fullscreen mode; it does nothing when the window is already windowed.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(Screen.fullScreen)
			{
				Screen.fullScreen = false;
			}
		}
	}
	
	public Global.RotundaLocation RotundaLocation {
		get
		{
			return m_rotundaLocation;
		}
		set
		{
			m_rotundaLocation = value;
		}
	}
	
	public int RotundaStage {
		get
		{
			return m_rotundaStage;
		}
		set
		{
			m_rotundaStage = value;
		}
	}
	
	public bool IsPaused
	{
		get
		{
			// Returns the flag Update maintains, so this can lag a PauseGame call by up to one
			// frame.
			return m_isGamePaused;	
		}
	}
	
	private int m_rotundaStage = 0;
	private Global.RotundaLocation m_rotundaLocation = Global.RotundaLocation.None;
	
	/// <summary>
	/// Forwards the parameter to WalkthroughRoot when an instance exists; otherwise the call only
	/// logs.
	/// </summary>
	public void VideoPopupClosed(string param)
	{
		Debug.Log("Game VideoPopupClosed");
		if(WalkthroughRoot.Instance != null)
			WalkthroughRoot.Instance.VideoPopupClosed(param);
	}
}
