using System;
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Singleton that drives every screen change: a screen is only created while the fade panels are
/// opaque, then the panels fade back to transparent.
/// </summary>
public class ScreenManager : Base
{
	/// <summary>
	/// Each value maps to one screen class in SetCurrentScreen; None means no screen or no pending
	/// change, and Num only counts the values.
	/// </summary>
	public enum ScreenType
	{
		None = 0,
		Loading,
		Landing,
		WorldMap,
		InGame,
        Waiting,
        Results,
	    Login,
        RotundaSharedScreen,
        ClassroomSharedScreen,
        Walkthrough,
	    WhosWho,
	    WhereInTheWorld,
	    LandUse,
	    Notes,
        TeacherRemote,
		ExplainExternalVideos,
		Num
	}

    /// <summary>
    /// FadingIn and FadingOut turn into FadedIn and FadedOut only when Update sees the background
    /// panel reach alpha 0 or 1.
    /// </summary>
    public enum FadeState
    {
        FadingIn,
        FadedIn,
        FadingOut,
        FadedOut
    }

    public enum StatusBarType
    {
        Info,
        Warning,
        Error
    }

	public UIPanel m_foregroundFadePanel = null;
	public UIPanel m_backgroundFadePanel = null;
	public UITexture m_fadeLayer = null;
	public Camera m_fadeCamera = null;
    public UISprite m_loadingIndicatorSprite = null;
    public UISprite m_longLoadingBackgroundSprite = null;
	public UISprite m_loadingProgressFillSprite = null;
    public UIPanel m_statusBarPanel = null;
    public UISprite m_statusBarBackground = null;
    public UILabel m_statusBarLabel = null;

	private BaseScreen m_currentScreen = null;
	private ScreenType m_currentScreenType = ScreenType.None;
	private ScreenType m_afterLoadScreenType = ScreenType.None;
	private ScreenType m_nextScreenType = ScreenType.None;
	/// <summary>
	/// Starts faded out, so the first ChangeScreen builds its screen on the next Update without a
	/// fade-out first.
	/// </summary>
	private FadeState m_fadeState = FadeState.FadedOut;
    private bool m_setupFadeScreen = false;
	private float m_loadingIndicatorProgress = 0f;
	/// <summary>
	/// Counts frames until the fade camera switches to depth-only clearing.
	/// </summary>
	private int m_numFrames = 0;

	private static ScreenManager m_instance = null;
    public static ScreenManager Instance
    {
        get
        {
            // Finds an existing ScreenManager in the scene, or creates a bare one with no fade
            // panels or status bar assigned.
            if (m_instance == null)
            {
                m_instance = UnityEngine.Object.FindObjectOfType(typeof(ScreenManager)) as ScreenManager;
                if (m_instance == null)
                {
                    GameObject obj = new GameObject("ScreenManager");
					m_instance = obj.AddComponent<ScreenManager>();
                }
            }
            return m_instance;
        }
    }

    void OnApplicationQuit()
    {
        // Drops the static reference on quit so Instance does not hand back a destroyed object.
        m_instance = null;
    }

	// Awake is called once right when the game starts
    public override void Awake()
    {
        base.Awake();

		m_currentScreen = null;
		m_currentScreenType = ScreenType.None;
		m_numFrames = 0;
		m_fadeState = FadeState.FadedOut;

		// Sets the fade panels opaque at startup, so the first screen appears through a fade-in.
		SetupFullscreenFade();
        SetupStatusBar();

        // DontDestroyOnLoad only applies to root objects, so it is called only when there is no
        // parent.
        if (transform.parent == null)
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

		m_foregroundFadePanel = null;
		m_backgroundFadePanel = null;
		m_fadeLayer = null;
		m_fadeCamera = null;
		m_loadingIndicatorSprite = null;
		m_longLoadingBackgroundSprite = null;
		m_currentScreen = null;
		m_instance = null;
   }

	// Update is called once per frame
	public void Update()
	{
		// The state machine advances only when a background fade panel is assigned; without one,
		// pending screen changes never run.
		if (m_backgroundFadePanel != null)
		{
			switch(m_fadeState)
			{
				case FadeState.FadingIn:
					if (m_backgroundFadePanel.alpha <= 0f)
					{
						m_fadeState = FadeState.FadedIn;
					}
					break;

				case FadeState.FadedIn:
					// A queued change made while faded in first fades out; the next screen is
					// built once FadedOut is reached.
					if (m_nextScreenType != ScreenType.None)
					{
						// fade out
						FadeOutCurrentScreen();
					}
					break;

				case FadeState.FadingOut:
					if (m_backgroundFadePanel.alpha >= 1f)
					{
						m_fadeState = FadeState.FadedOut;
					}
					break;

				case FadeState.FadedOut:
					// This runs every frame while faded out, so a new ChangeScreen request during
					// this phase is picked up right away.
					if (m_nextScreenType != ScreenType.None)
					{
						FadeInNextScreen();
					}
					break;
			}
		}

		// update fill amount of loading indicator
		if (m_fadeState != FadeState.FadedIn)
		{
			// The fill wraps roughly once per second, e.g. at 60 fps each frame adds about 0.017.
			m_loadingIndicatorProgress += 1f * Time.deltaTime;
			if (m_loadingIndicatorProgress > 1f)
			{
				m_loadingIndicatorProgress = 1f;
			}

			if (m_loadingProgressFillSprite != null)
			{
				m_loadingProgressFillSprite.fillAmount = Mathf.Clamp01(m_loadingIndicatorProgress);
			}

			// endlessly repeat the tween
			if (m_loadingIndicatorProgress >= 1f)
			{
				m_loadingIndicatorProgress = 0f;
			}
		}

		// The fade camera keeps its first clear mode for about five frames, then only clears depth
		// so the screens below stay visible.
		if (m_fadeCamera != null && m_fadeCamera.clearFlags != CameraClearFlags.Depth)
		{
			if (m_numFrames++ >= 5)
			{
				m_fadeCamera.clearFlags = CameraClearFlags.Depth;
			}
		}

	}

	// go to next screen
	private void CreateNextScreen()
	{
		// clear the selected object in UICamera reference when changing screens or you break things!
		UICamera.selectedObject = null;

        // clean up memory (see if we can free any unwanted up or lingering things
        // 1) destroy any game objects hanging out
        if (m_currentScreen != null)
        {
            // Destroy is deferred to the end of the frame, so the old screen still exists while
            // the cleanup below runs.
            UnityEngine.Object.Destroy(m_currentScreen.gameObject);
			m_currentScreen = null;
			m_currentScreenType = ScreenType.None;
        }


		// Stops only the coroutines started on the AudioManager component.
		AudioManager.Instance.StopAllCoroutines();

        // 2) destroy caches of UI draw calls that are issued but not used between screens
        UIDrawCall.ReleaseInactive();

        // 3) destroy any unused assets that our screens and sub-objects may no longer need
		// even though these persist throughout the game (like fonts or utility graphics), if a screen
		// doesn't need something it will disappear - double caching will cause performance probs and
		// may cause odd bugs + crashes if you don't do this...
        Resources.UnloadUnusedAssets();

        // 4) force the garbage collector to free up any GCd memory (we want to be pretty agressive here
		// to ensure we don't run into memory problems
        System.GC.Collect();

		// create the next screen in the transition chain
		SetCurrentScreen(m_nextScreenType);

		// clear next screen ptr
		m_nextScreenType = ScreenType.None;

		// un pause the game
		Game.ForceResumeGame();
		// This undoes the pause set in LoadAndChangeScreen.
		Game.ForceResumeAudio();

	  // back to normal
	  RenderSettings.ambientLight = Color.white;
	}

	// load a screen type
	public void LoadAndChangeScreen(ScreenType newScreenType)
	{
		// check if no change required
		if (m_currentScreenType == newScreenType || newScreenType == ScreenType.Loading)
		{
			// Loading is refused here because it is only reached as the middle step of this
			// method.
			return;
		}

		// pause the game in any intermediate change
		Game.PauseGame();

		// disable input manager (can't click while things are loading)
		InputManager.Instance.IsEnabled = false;

		// remember the screen we're going to transition to
		m_afterLoadScreenType = newScreenType;

		// only show the loading screen long background sprite if we're going to the InGame screen
		if (m_longLoadingBackgroundSprite != null)
		{
			// Only shown when the target is InGame; it is hidden for every other target.
			if (m_afterLoadScreenType == ScreenType.InGame)
			{
				m_longLoadingBackgroundSprite.gameObject.SetActive(true);
			}
			else
			{
				m_longLoadingBackgroundSprite.gameObject.SetActive(false);
			}
		}

		// go to Loading first
		ChangeScreen(ScreenType.Loading);
	}

    // go to any screen
    public void ChangeScreen(ScreenType newScreenType)
    {
		// store desired next screen
        m_nextScreenType = newScreenType;
    }

	// set current screen type and create its screen
	public void SetCurrentScreen(ScreenType screenType)
	{
		// bail if the current screen exists already to prevent doing this twice
		if (m_currentScreen != null)
		{
			// CreateNextScreen destroys the old screen first, so this guard only blocks direct
			// calls made while a screen already exists.
			return;
		}

		// store screen type
		m_currentScreenType = screenType;

		// create the correct class
		switch(m_currentScreenType)
		{
			// ScreenType.None and Num have no case, so they leave m_currentScreen null but still
			// set the type.
			case ScreenType.Loading:
			{
				GameObject loadingScreenGameObj = new GameObject();
				loadingScreenGameObj.name = "LoadingScreen";
				m_currentScreen = loadingScreenGameObj.AddComponent<LoadingScreen>();
				break;
			}

			case ScreenType.Login:
			{
				GameObject loginScreenGameObj = new GameObject();
				loginScreenGameObj.name = "LoginScreen";
				m_currentScreen = loginScreenGameObj.AddComponent<LoginScreen>();
				break;
			}
            case ScreenType.Waiting:
                {
                    GameObject loginScreenGameObj = new GameObject();
                    loginScreenGameObj.name = "WaitingScreen";
                    m_currentScreen = loginScreenGameObj.AddComponent<WaitingScreen>();
                    break;
                }
            case ScreenType.Results:
                {
                    GameObject loginScreenGameObj = new GameObject();
                    loginScreenGameObj.name = "ResultsScreen";
                    m_currentScreen = loginScreenGameObj.AddComponent<ResultsScreen>();
                    break;
                }
            case ScreenType.Landing:
                {
                    GameObject loginScreenGameObj = new GameObject();
                    loginScreenGameObj.name = "StandAloneLandingScreen";
                    m_currentScreen = loginScreenGameObj.AddComponent<StandAloneLandingScreen>();
                    break;
                }
			case ScreenType.WorldMap:
			{
				GameObject worldMapScreenGameObj = new GameObject();
				worldMapScreenGameObj.name = "WorldMapScreen";
				m_currentScreen = worldMapScreenGameObj.AddComponent<WorldMapScreen>();
				break;
			}

			case ScreenType.InGame:
			{
				GameObject inGameScreenGameObj = new GameObject();
				inGameScreenGameObj.name = "InGameScreen";
				m_currentScreen = inGameScreenGameObj.AddComponent<InGameScreen>();
				break;
			}

            case ScreenType.RotundaSharedScreen:
            {
                GameObject rotundaSharedScreenGameObj = new GameObject();
                rotundaSharedScreenGameObj.name = "RotundaSharedScreen";
                m_currentScreen = rotundaSharedScreenGameObj.AddComponent<RotundaSharedScreenScreen>();
                break;
            } 
            case ScreenType.ClassroomSharedScreen:
            {
                    GameObject classroomSharedScreenGameObj = new GameObject();
                    classroomSharedScreenGameObj.name = "ClassroomSharedScreen";
                    m_currentScreen = classroomSharedScreenGameObj.AddComponent<ClassroomSharedScreenScreen>();
                    break;
            }
            case ScreenType.Walkthrough:
            {
                GameObject walkthroughScreenGameObj = new GameObject();
                walkthroughScreenGameObj.name = "WalkthroughScreen";
                m_currentScreen = walkthroughScreenGameObj.AddComponent<WalkthroughScreen>();
                break;
            }
			case ScreenType.WhosWho:
            {
                GameObject gameGameObj = new GameObject();
                gameGameObj.name = "WhosWho";
                m_currentScreen = gameGameObj.AddComponent<WhosWhoScreen>();
                break;
            }
			case ScreenType.WhereInTheWorld:
            {
                GameObject gameGameObj = new GameObject();
                gameGameObj.name = "WhereInTheWorld";
                m_currentScreen = gameGameObj.AddComponent<WhereInTheWorldScreen>();
                break;
            }
			case ScreenType.LandUse:
            {
                GameObject gameGameObj = new GameObject();
                gameGameObj.name = "LandUse";
                m_currentScreen = gameGameObj.AddComponent<LandUseScreen>();
                break;
            }
			case ScreenType.Notes:
            {
                GameObject gameGameObj = new GameObject();
                gameGameObj.name = "Notes";
                m_currentScreen = gameGameObj.AddComponent<NotesScreen>();
                break;
            }
			case ScreenType.TeacherRemote:
            {
                GameObject gameGameObj = new GameObject();
                gameGameObj.name = "TeacherRemoteScreen";
                m_currentScreen = gameGameObj.AddComponent<TeacherRemoteScreen>();
                break;
            }
			case ScreenType.ExplainExternalVideos:
            {
                GameObject explainExternalVideosGameObj = new GameObject();
                explainExternalVideosGameObj.name = "ExplainExternalVideosScreen";
                m_currentScreen = explainExternalVideosGameObj.AddComponent<ExplainExternalVideosScreen>();
                break;
            }
        }

		// clear next screen ptr
		m_nextScreenType = ScreenType.None;
	}

	/// <summary>
	/// Update calls this once the current screen is fully faded in and another screen is queued.
	/// </summary>
	private void FadeOutCurrentScreen()
	{
		StartFadeOut();
	}

	/// <summary>
	/// The screen is built while everything is faded out. Loading stays behind the opaque panels,
	/// so input stays disabled until the next real screen fades in.
	/// </summary>
	private void FadeInNextScreen()
	{
		CreateNextScreen();

		// fade in next screen
		if (m_currentScreenType != ScreenType.Loading)
		{
			StartFadeIn();
		}
	}

	private void SetupFullscreenFade()
	{
		// Runs only once, even if Awake is called again.
		if (m_setupFadeScreen)
			return;

		m_setupFadeScreen = true;

		if (m_backgroundFadePanel != null)
		{
			m_backgroundFadePanel.alpha = 1f;
		}

		if (m_foregroundFadePanel != null)
		{
			m_foregroundFadePanel.alpha = 1f;
		}

		if (m_fadeLayer != null)
		{
			// ensure texture appears white
			m_fadeLayer.color = Color.white;
			m_fadeLayer.alpha = 1f;
			// Scaled to cover a 1024x768 area so the 2x2 white texture fills the screen.
			m_fadeLayer.transform.localScale = new Vector3(1024f, 768f, 1f);
			m_fadeLayer.mainTexture = Global.MakeTexture(2, 2, Color.white);

			// create unlit transparent colored material without saving it to disk - 
			// let the game Resource.UnloadUnusedAssets by itself !
			m_fadeLayer.material = new Material(Shader.Find("Unlit/Transparent Colored"));
		}

		if (m_fadeCamera != null)
		{
            // The camera draws only the ScreenManagerFade layer, so the fade objects must sit on
            // that layer.
            m_fadeCamera.cullingMask = 1 << LayerMask.NameToLayer("ScreenManagerFade");
			m_fadeCamera.farClipPlane = 2000f;
			m_fadeCamera.orthographic = true;
			m_fadeCamera.transform.localPosition = new Vector3(0f, 0f, -2000f);
		}
	}

	/// <summary>
	/// Needs the fade camera and both panels to be assigned. The FadedIn state is reached when
	/// Update sees the background alpha hit 0, after about half a second.
	/// </summary>
	private void StartFadeIn()
	{
		m_fadeState = FadeState.FadingIn;

        // reenable fade camera
        m_fadeCamera.gameObject.SetActive(true);

		// tween alpha of foreground to transparent
		HOTween.To(m_foregroundFadePanel, 0.5f, new TweenParms().Prop("alpha", 0f).UpdateType(UpdateType.TimeScaleIndependentUpdate));

		// tween alpha of background fade panel to transparent
        HOTween.To(m_backgroundFadePanel, 0.5f, new TweenParms().Prop("alpha", 0f).UpdateType(UpdateType.TimeScaleIndependentUpdate));

		// bring back input manager
		InputManager.Instance.IsEnabled = true;
	}

	/// <summary>
	/// Input is turned off at once, before the panels are opaque.
	/// </summary>
	private void StartFadeOut()
	{
		m_fadeState = FadeState.FadingOut;

        // reenable fade camera
        m_fadeCamera.gameObject.SetActive(true);

		// tween alpha of foreground to opaque
		HOTween.To(m_foregroundFadePanel, 0.5f, new TweenParms().Prop("alpha", 1f).UpdateType(UpdateType.TimeScaleIndependentUpdate));

		// tween alpha of background fade panel to opaque
        HOTween.To(m_backgroundFadePanel, 0.5f, new TweenParms().Prop("alpha", 1f).UpdateType(UpdateType.TimeScaleIndependentUpdate));

		// disable input manager on fade out
		InputManager.Instance.IsEnabled = false;
	}

    private void SetupStatusBar()
    {
        if (m_statusBarPanel == null)
            return;

        // Keeps the status bar hidden and transparent until ShowStatusBar is called.
        m_statusBarPanel.alpha = 0f;
        NGUITools.SetActive(m_statusBarPanel.gameObject, false);
    }

    /// <summary>
    /// Fades in for 0.5s, holds for timeInSeconds, then fades out for 0.5s. For example,
    /// timeInSeconds 3 gives about 4s in all. Needs the status bar panel, background and label to
    /// be assigned.
    /// </summary>
    public void ShowStatusBar(string text, StatusBarType statusBarType, float timeInSeconds)
    {
        switch (statusBarType)
        {
            case StatusBarType.Info:
            // Unknown types fall back to the Info colour.
            default:
                m_statusBarBackground.color = new Color32((byte)30, (byte)191, (byte)0, (byte)255);
                break;
            case StatusBarType.Warning:
                m_statusBarBackground.color = new Color32((byte)212, (byte)206, (byte)0, (byte)255);
                break;
            case StatusBarType.Error:
                m_statusBarBackground.color = new Color32((byte)176, (byte)0, (byte)0, (byte)255);
                break;
        }

        m_statusBarLabel.text = text;

        NGUITools.SetActive(m_statusBarPanel.gameObject, true);
        // Stops any running status bar tween so a new message restarts the full sequence.
        HOTween.Kill(m_statusBarPanel);

        Sequence s = new Sequence();
        s.Append(HOTween.To(m_statusBarPanel, 0.5f, new TweenParms().Prop("alpha", 1f).UpdateType(UpdateType.Update)));
        s.AppendInterval(timeInSeconds);
        s.Append(HOTween.To(m_statusBarPanel, 0.5f, new TweenParms().Prop("alpha", 0f).UpdateType(UpdateType.Update).OnComplete(HideStatusBar)));
        s.Play();
    }

    private void HideStatusBar(TweenEvent e)
    {
        NGUITools.SetActive(m_statusBarPanel.gameObject, false);
    }

    public BaseScreen CurrentScreen
    {
        get { return m_currentScreen; }
    }

	public ScreenType NextScreenType
    {
        get { return m_nextScreenType; }
    }

    public ScreenType CurrentScreenType
    {
        get { return m_currentScreenType; }
		// Setting this does not create or destroy a screen.
		set { m_currentScreenType = value; }
    }

	public ScreenType AfterLoadScreenType
    {
        get { return m_afterLoadScreenType; }
    }

}
