/*
 * Builds the CommonMenu scene by hand and drives it with clicks, direct handler messages and
 * engine frames. Each button is wired through a UIButtonMessage to the handler the scene would
 * call. The tests cover the sliding menu panel and the buttons it lists for each screen. They also
 * cover the settings, information, video, exit, logout, reset, get-involved and share paths, and
 * how common-menu windows count modal windows together with game windows. Some tests first boot
 * the first scene onto Landing so screen changes and the save file are real; others only set the
 * current screen type and build the menu.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class CommonMenuTests : EngineTest
{
	/// <summary>
	/// Set anew by BuildMenu in each test; the root holds the windows, and the panel holds the
	/// buttons and the two slide positions.
	/// </summary>
	CommonMenuRoot m_root;
	CommonMenuMenuPanel m_panel;

	// The CommonMenu scene: the root, its windows and the sliding menu panel with its buttons.
	void BuildMenu()
	{
		// The root stays inactive while its children and references are set, and is switched on
		// only at the end of BuildMenu, once everything is wired.
		GameObject root = Inactive("CommonMenuRoot");
		m_root = root.AddComponent<CommonMenuRoot>();
		m_root.m_settingsWindow = Add<CommonMenuSettingsWindow>("Settings", root.transform);
		m_root.m_settingsWindow.m_musicButton = Button("Music", m_root.m_settingsWindow, "MusicButtonClicked");
		m_root.m_settingsWindow.m_soundEffectButton = Button("Effects", m_root.m_settingsWindow, "SoundEffectsButtonClicked");
		m_root.m_informationWindow = Add<CommonMenuInformationWindow>("Information", root.transform);
		m_root.m_informationWindow.m_pages = new[] { Page("Farming"), Page("Credits") };
		m_root.m_videoWindow = Add<CommonMenuVideoWindow>("Videos", root.transform);
		m_root.m_videoWindow.m_videoButtons = new[] { new CommonMenuVideoWindow.VideoButton { m_button = Button("Water", m_root.m_videoWindow, "VideoButtonClicked"), m_walkthroughType = WalkthroughRoot.WalkthroughType.RotundaWater } };
		m_root.m_exitConfirmationWindow = Add<CommonMenuExitConfirmationWindow>("Exit", root.transform);
		m_root.m_logoutConfirmationWindow = Add<CommonMenuLogoutConfirmationWindow>("Logout", root.transform);
		m_root.m_resetConfirmationWindow = Add<CommonMenuResetConfirmationWindow>("Reset", root.transform);
		m_root.m_getInvolvedWindow = Add<CommonMenuGetInvolvedWindow>("GetInvolved", root.transform);

		m_panel = Add<CommonMenuMenuPanel>("MenuPanel", root.transform);
		// The panel starts at its closed position, 300 units left of the open one; the slide
		// checks compare against these two values.
		m_panel.m_closedPosition = new Vector3(-300, 0, 0);
		m_panel.m_openPosition = Vector3.zero;
		m_panel.gameObject.transform.localPosition = m_panel.m_closedPosition;
		m_panel.m_openButton = Add<UIButton>("Open", root.transform);
		m_panel.m_openButton.gameObject.AddComponent<UIButtonMessage>().functionName = "OpenButtonClicked";
		m_panel.m_openButton.GetComponent<UIButtonMessage>().target = m_panel.gameObject;
		m_panel.m_extendedTimerLabel = Add<UILabel>("ExtendedTimerLabel", root.transform);
		m_panel.m_settingsButton = Button("Settings", m_panel, "SettingsButtonClicked");
		m_panel.m_resetButton = Button("Reset", m_panel, "ResetButtonClicked");
		m_panel.m_extendedTimerButton = Button("ExtendedTimer", m_panel, "ExtendedTimerButtonClicked");
		m_panel.m_informationButton = Button("Information", m_panel, "InformationButtonClicked");
		m_panel.m_shareButton = Button("Share", m_panel, "ShareButtonClicked");
		m_panel.m_exitButton = Button("Exit", m_panel, "ExitButtonClicked");
		m_panel.m_getInvolvedButton = Button("GetInvolved", m_panel, "GetInvolvedButtonClicked");
		m_panel.m_videosButton = Button("Videos", m_panel, "VideosButtonClicked");
		m_panel.m_logoutButton = Button("Logout", m_panel, "LogoutButtonClicked");
		// m_buttons holds all nine buttons. Which of them show, and where, is left to the panel,
		// and ShownButtons reads that back.
		m_panel.m_buttons = new[] { m_panel.m_settingsButton, m_panel.m_resetButton, m_panel.m_extendedTimerButton, m_panel.m_informationButton,
			m_panel.m_shareButton, m_panel.m_exitButton, m_panel.m_getInvolvedButton, m_panel.m_videosButton, m_panel.m_logoutButton };
		root.SetActive(true);
	}

	// A button whose click sends the handler to the receiver, as the scene wires it.
	static UIImageButton Button(string name, Component receiver, string handler)
	{
		// Each button gets a collider and a sprite as its target; the tests read target.spriteName
		// for toggle and tab states.
		UIImageButton button = Add<UIImageButton>(name, receiver.gameObject.transform);
		button.gameObject.AddComponent<BoxCollider>();
		button.target = Add<UISprite>("Sprite", button.gameObject.transform);
		UIButtonMessage message = button.gameObject.AddComponent<UIButtonMessage>();
		message.target = receiver.gameObject;
		message.functionName = handler;
		return button;
	}

	CommonMenuInformationWindow.Page Page(string name)
	{
		// Each page root starts inactive, and its tab sends PageButtonPressed to the information
		// window.
		return new CommonMenuInformationWindow.Page { m_pageRoot = Inactive(name, m_root.m_informationWindow.gameObject.transform), m_pageButton = Button(name + "Tab", m_root.m_informationWindow, "PageButtonPressed") };
	}

	/// <summary>
	/// Sends the handler straight to the component's object, passing that object as the argument.
	/// This reaches handlers without a click, including those for buttons the menu does not list.
	/// </summary>
	static void Press(Component window, string handler) { window.gameObject.SendMessage(handler, window.gameObject); }

	void OpenMenu()
	{
		// Waits until the panel has slid all the way to its open position, then runs one more
		// frame before any checks.
		Click(m_panel.m_openButton);
		RunUntil(() => m_panel.gameObject.transform.localPosition == m_panel.m_openPosition);
		EngineLoop.Frame();
	}

	// Boots the first scene from a save that is logged in, onto Landing.
	void BootToLanding()
	{
		// Unlike the tests that only set the screen type, this runs the real boot, so later screen
		// changes go through ScreenManager and the save file.
		File.WriteAllText(SavePath, "{\"m_userData\":{\"m_isLoggedIn\":true,\"m_firstName\":\"Ada\",\"m_lastName\":\"Lovelace\"}}");
		FirstScene.Build();
		RunUntil(() => ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.Landing);
	}

	static string CaptureLog(Action action)
	{
		// The console is swapped for a StringWriter and restored in finally, so an action that
		// throws does not leave later output going into the capture.
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(console);
		}
		return log.ToString();
	}

	string[] ShownButtons()
	{
		// Lists the active buttons from top to bottom by their y position, so the expected strings
		// follow on-screen order.
		return m_panel.m_buttons.Where(b => b.gameObject.activeSelf).OrderByDescending(b => b.transform.localPosition.y).Select(b => b.name).ToArray();
	}

	[Fact]
	public void MenuSlidesInStopsWorldTimeAndClosesAgain()
	{
		// Only the screen type is set and no scene is booted, so this test drives the panel on its
		// own.
		ScreenManager.Instance.CurrentScreenType = ScreenManager.ScreenType.Landing;
		BuildMenu();
		OpenMenu();
		// Opening stops the in-game world clock and hides the open button. On Landing the
		// extended-timer button is third in the list, at y -160.
		Assert.Equal(0f, InGameWorld.TimeScale);
		Assert.False(m_panel.m_openButton.gameObject.activeSelf);
		Assert.Equal(-160f, m_panel.m_extendedTimerButton.transform.localPosition.y);

		// Closing restores world time at once, but the open button only comes back after the panel
		// has slid back to its closed position.
		Press(m_panel, "CloseButtonClicked");
		Assert.Equal(1f, InGameWorld.TimeScale);
		RunUntil(() => m_panel.m_openButton.gameObject.activeSelf);
		Assert.Equal(m_panel.m_closedPosition, m_panel.gameObject.transform.localPosition);
	}

	[Theory]
	[InlineData(ScreenManager.ScreenType.Landing, "Settings,Information,ExtendedTimer,Videos,Logout")]
	[InlineData(ScreenManager.ScreenType.InGame, "Settings,Information,Exit")]
	[InlineData(ScreenManager.ScreenType.Login, "Settings,Information")]
	public void MenuListsTheButtonsOfTheCurrentScreen(ScreenManager.ScreenType screen, string buttons)
	{
		ScreenManager.Instance.CurrentScreenType = screen;
		BuildMenu();
		OpenMenu();
		Assert.Equal(buttons, string.Join(",", ShownButtons()));
	}

	[Fact]
	public void SettingsTurnMusicAndEffectsOffAndANewStartReadsThemBack()
	{
		BuildMenu();
		Click(m_panel.m_settingsButton);
		Assert.True(m_root.m_settingsWindow.gameObject.activeSelf);
		// The toggle sprite shows the state: on before any click, off after one.
		Assert.Equal("button_toggle_on_idle", m_root.m_settingsWindow.m_musicButton.target.spriteName);

		Click(m_root.m_settingsWindow.m_musicButton);
		Click(m_root.m_settingsWindow.m_soundEffectButton);
		// Turning music off sets the music volume to 0, and turning effects off sets the
		// listener's master volume to 0; a second click on music gives 1 again.
		Assert.Equal(0f, AudioManager.Instance.MusicVolume);
		Assert.Equal(0f, AudioListener.volume);
		Assert.Equal("button_toggle_off_idle", m_root.m_settingsWindow.m_soundEffectButton.target.spriteName);
		Click(m_root.m_settingsWindow.m_musicButton);
		Assert.Equal(1f, AudioManager.Instance.MusicVolume);

		// After a reset and a fresh boot the settings come back from the save: music on as last
		// set, effects still off.
		EngineLoop.Reset();
		FirstScene.Build();
		RunUntil(() => ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.Login);
		Assert.Equal(1f, AudioManager.Instance.MusicVolume);
		Assert.Equal(0f, AudioManager.Instance.SoundEffectVolume);
	}

	[Fact]
	public void InformationTabsShowOnePageAtATime()
	{
		BuildMenu();
		Click(m_panel.m_informationButton);
		CommonMenuInformationWindow.Page[] pages = m_root.m_informationWindow.m_pages;
		Assert.True(pages[0].m_pageRoot.activeSelf);
		Assert.False(pages[1].m_pageRoot.activeSelf);
		// The selected tab's collider is disabled, so that tab ignores clicks while its page
		// shows.
		Assert.False(pages[0].m_pageButton.GetComponent<Collider>().enabled);

		Click(pages[1].m_pageButton);
		Assert.False(pages[0].m_pageRoot.activeSelf);
		Assert.True(pages[1].m_pageRoot.activeSelf);
		Assert.Equal("button_tab_selected", pages[1].m_pageButton.target.spriteName);
		Assert.Equal("button_tab_idle", pages[0].m_pageButton.target.spriteName);
	}

	[Fact]
	public void ExtendedTimerIsSavedAndDoublesTheStageDuration()
	{
		ScreenManager.Instance.CurrentScreenType = ScreenManager.ScreenType.Landing;
		BuildMenu();
		OpenMenu();
		// One StageAsset instance reports 60, then 120, then 60 as the timer is toggled, so the
		// doubling follows the setting even after the asset was created.
		StageAsset stage = ScriptableObject.CreateInstance<StageAsset>();
		Assert.Equal("Extended Timer: Off", m_panel.m_extendedTimerLabel.text);
		Assert.Equal(60f, stage.timeLineDurationInSeconds);

		Click(m_panel.m_extendedTimerButton);
		Assert.Equal("Extended Timer: On", m_panel.m_extendedTimerLabel.text);
		// Each toggle is written to the save file at once, without a separate Serialize call.
		Assert.Contains("\"m_extendedTimer\":true", File.ReadAllText(SavePath));
		Assert.Equal(120f, stage.timeLineDurationInSeconds);

		Click(m_panel.m_extendedTimerButton);
		Assert.Equal(60f, stage.timeLineDurationInSeconds);
	}

	[Fact]
	public void VideoButtonPlaysThatWalkthroughThenReturnsToLanding()
	{
		BootToLanding();
		BuildMenu();
		OpenMenu();
		Click(m_panel.m_videosButton);
		Click(m_root.m_videoWindow.m_videoButtons[0].m_button);
		// Once the screen is Walkthrough, its root is built here with the player, the buttons, the
		// label and the failure object.
		RunUntil(() => ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.Walkthrough);

		// The Walkthrough scene's root.
		GameObject go = Inactive("WalkthroughRoot");
		WalkthroughRoot walkthrough = go.AddComponent<WalkthroughRoot>();
		walkthrough.m_streamedVideoPlayer = Add<StreamedVideoPlayer>("Player", go.transform);
		walkthrough.m_playPauseButton = Button("PlayPause", walkthrough, "PlayPausePressed");
		walkthrough.m_skipButton = Button("Skip", walkthrough, "SkipPressed");
		walkthrough.m_clickToContinueLabel = Add<UILabel>("ClickToContinue", go.transform);
		walkthrough.m_failedToPlayVideo = Inactive("Failed", go.transform);
		go.SetActive(true);
		// Running until Landing covers playback and the return; the captured log must show the
		// walkthrough's video path opened through OpenURL.
		string log = CaptureLog(() => RunUntil(() => ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.Landing));
		Assert.Contains("[OpenURL] " + WalkthroughRoot.GetVideoPathForWalkthrough(WalkthroughRoot.WalkthroughType.RotundaWater), log);
	}

	[Fact]
	public void ExitAsksThenClosesAllWindowsAndGoesToLanding()
	{
		BootToLanding();
		ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.WorldMap);
		RunUntil(() => ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.WorldMap);
		BuildMenu();
		// A game window left open before the menu opens. Cancelling the exit must keep it open,
		// and confirming must close it together with every modal window.
		Window gameWindow = Add<Window>("GameWindow");
		gameWindow.ShowWindow(true);
		OpenMenu();

		Click(m_panel.m_exitButton);
		Assert.True(m_root.m_exitConfirmationWindow.gameObject.activeSelf);
		Press(m_root.m_exitConfirmationWindow, "CloseButtonPressed");
		// One second is run before the confirmation window is checked as closed; cancelling leaves
		// both the game window and the screen unchanged.
		EngineLoop.Run(1f);
		Assert.False(m_root.m_exitConfirmationWindow.gameObject.activeSelf);
		Assert.True(gameWindow.gameObject.activeSelf);
		Assert.Equal(ScreenManager.ScreenType.WorldMap, ScreenManager.Instance.CurrentScreenType);

		Click(m_panel.m_exitButton);
		Press(m_root.m_exitConfirmationWindow, "YesButtonClicked");
		Assert.False(gameWindow.gameObject.activeSelf);
		Assert.False(Window.ModalWindowsActive);
		RunUntil(() => ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.Landing);
	}

	[Fact]
	public void LogoutAsksThenClearsTheProfileAndGoesToLogin()
	{
		BootToLanding();
		BuildMenu();
		OpenMenu();
		Click(m_panel.m_logoutButton);
		Assert.True(m_root.m_logoutConfirmationWindow.gameObject.activeSelf);

		// Confirming logout leads to Login, and the save must then hold the login flag as false
		// and an empty first name.
		Press(m_root.m_logoutConfirmationWindow, "YesButtonPressed");
		RunUntil(() => ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.Login);
		string save = File.ReadAllText(SavePath);
		Assert.Contains("\"m_isLoggedIn\":false", save);
		Assert.Contains("\"m_firstName\":\"\"", save);
	}

	// The menu never lists these three buttons, so only their handlers reach the windows.
	[Fact]
	public void ResetGetInvolvedAndShareThroughTheirHandlers()
	{
		BootToLanding();
		BuildMenu();
		// m_seenIntroVideo is set true first so the check can see the reset clear it. The same
		// reset must set m_seenLandingIntroWindow to true.
		StorageManager.Instance.GetUserData().m_seenIntroVideo = true;
		Press(m_panel, "ResetButtonClicked");
		Assert.True(m_root.m_resetConfirmationWindow.gameObject.activeSelf);
		Press(m_root.m_resetConfirmationWindow, "YesButtonClicked");
		Assert.Contains("\"m_seenLandingIntroWindow\":true", File.ReadAllText(SavePath));
		Assert.Contains("\"m_seenIntroVideo\":false", File.ReadAllText(SavePath));

		Press(m_panel, "GetInvolvedButtonClicked");
		Assert.True(m_root.m_getInvolvedWindow.gameObject.activeSelf);

		// Share is pressed with the menu open. World time must read 1 straight after, the share
		// text must reach the log, and within half a second the panel must be back at its closed
		// position.
		OpenMenu();
		string log = CaptureLog(() =>
		{
			Press(m_panel, "ShareButtonClicked");
			Assert.Equal(1f, InGameWorld.TimeScale);
			EngineLoop.Run(0.5f);
		});
		Assert.Contains("Share sheet: How will we sustainably feed 10 billion people", log);
		Assert.Equal(m_panel.m_closedPosition, m_panel.gameObject.transform.localPosition);
	}

	[Fact]
	public void ModalCountWithACommonMenuWindowOverAGameWindow()
	{
		BuildMenu();
		Window gameWindow = Add<Window>("GameWindow");
		gameWindow.ShowWindow(true);
		Click(m_panel.m_settingsButton);
		// With both the settings window and the game window open, the common menu reports modal
		// windows as active; the flag turns false only after both have closed.
		Assert.True(CommonMenuWindow.ModalWindowsActive);

		// One stack: the game window left open still counts for the common menu's check.
		Press(m_root.m_settingsWindow, "CloseButtonPressed");
		Assert.True(CommonMenuWindow.ModalWindowsActive);
		gameWindow.HideWindow();
		Assert.False(CommonMenuWindow.ModalWindowsActive);
	}
}
