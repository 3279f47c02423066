// The start: does the Unity player's part. It builds the first scene's objects, runs frames,
// and prints what the engine logs and each screen change. It stops when the game calls
// Application.Quit, or after the seconds of game time given as its one argument.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : float.PositiveInfinity;
		FirstScene.Build();
		ScreenManager.ScreenType shown = ScreenManager.ScreenType.None;
		while (Time.realtimeSinceStartup < seconds && !EngineLoop.QuitRequested)
		{
			EngineLoop.Frame();
			ScreenManager.ScreenType now = ScreenManager.Instance.CurrentScreenType;
			if (now != shown && now != ScreenManager.ScreenType.None)
			{
				Console.WriteLine("[Screen] " + now);
				shown = now;
			}
		}
		return 0;
	}
}

// The objects that the first scene holds: Game, the ScreenManager with its fade panels, fade
// layer, camera and status bar, the AudioManager and the ReportManager.
public static class FirstScene
{
	public static void Build()
	{
		GameObject game = new GameObject("Game");
		game.SetActive(false);
		game.AddComponent<Game>();

		GameObject screens = new GameObject("ScreenManager");
		screens.SetActive(false);
		ScreenManager screenManager = screens.AddComponent<ScreenManager>();
		screenManager.m_fadeCamera = Child(screens, "FadeCamera").AddComponent<Camera>();
		screenManager.m_backgroundFadePanel = Child(screens, "BackgroundFadePanel").AddComponent<UIPanel>();
		screenManager.m_foregroundFadePanel = Child(screens, "ForegroundFadePanel").AddComponent<UIPanel>();
		screenManager.m_fadeLayer = Child(screenManager.m_backgroundFadePanel.gameObject, "FadeLayer").AddComponent<UITexture>();
		screenManager.m_loadingIndicatorSprite = Child(screenManager.m_foregroundFadePanel.gameObject, "LoadingIndicator").AddComponent<UISprite>();
		screenManager.m_loadingProgressFillSprite = Child(screenManager.m_foregroundFadePanel.gameObject, "LoadingProgressFill").AddComponent<UISprite>();
		screenManager.m_longLoadingBackgroundSprite = Child(screenManager.m_foregroundFadePanel.gameObject, "LongLoadingBackground").AddComponent<UISprite>();
		screenManager.m_statusBarPanel = Child(screens, "StatusBar").AddComponent<UIPanel>();
		screenManager.m_statusBarBackground = Child(screenManager.m_statusBarPanel.gameObject, "Background").AddComponent<UISprite>();
		screenManager.m_statusBarLabel = Child(screenManager.m_statusBarPanel.gameObject, "Label").AddComponent<UILabel>();

		GameObject audio = new GameObject("AudioManager");
		audio.SetActive(false);
		AudioManager audioManager = audio.AddComponent<AudioManager>();
		audioManager.m_defaultButtonAudioClip = new AudioClip { name = "ButtonClick" };
		audioManager.m_defaultTutorialWindowAudioClip = new AudioClip { name = "TutorialWindow" };

		GameObject reports = new GameObject("ReportManager");
		reports.SetActive(false);
		reports.AddComponent<ReportManager>();

		game.SetActive(true);
		screens.SetActive(true);
		audio.SetActive(true);
		reports.SetActive(true);
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}
}
