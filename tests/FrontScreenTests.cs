using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using ScreenType = ScreenManager.ScreenType;
using WalkthroughType = WalkthroughRoot.WalkthroughType;

// Log-in, landing, walkthrough, world map and the screens around them.
public class FrontScreenTests : EngineTest
{
	/// <summary>
	/// Only StartServer sets this; tests with no server leave it null, and Dispose stops the one
	/// that was started.
	/// </summary>
	ServerStandIn m_server;

	public FrontScreenTests()
	{
		// Each test starts as a fresh program: the screens' one-shot statics are unset.
		WalkthroughRoot.m_nextWalkthroughType = WalkthroughType.None;
		WalkthroughRoot.m_screenTypeAfterWalkthrough = ScreenType.None;
		// The flag is private, so it is cleared by reflection. If the field is renamed, GetField
		// returns null and every test fails here with a null reference.
		typeof(WorldMapRoot).GetField("m_playStagesInSequence", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
	}

	public override void Dispose()
	{
		// Cleared first, so a later test with no server of its own cannot reach this one's port.
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		if (m_server != null)
			m_server.Dispose();
		base.Dispose();
	}

	void StartServer(params string[] teacherCodes)
	{
		m_server = ServerStandIn.Start(0, teacherCodes);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + m_server.Port);
	}

	// The player's boot, from the given save (none: first start), up to its first screen.
	void Boot(string save = null)
	{
		// Written before the scene is built, because boot reads the save on the way to its first
		// screen.
		if (save != null)
			File.WriteAllText(SavePath, save);
		FirstScene.Build();
		// The first screen depends on the save, so this waits for any screen that is neither None
		// nor Loading.
		RunUntil(() => Current != ScreenType.None && Current != ScreenType.Loading);
	}

	static ScreenType Current { get { return ScreenManager.Instance.CurrentScreenType; } }

	// Runs frames until the given screen shows, building on the way the scene part of each screen
	// that has one here, as loading its scene would. Frames also wait a little for the server.
	void RunToScreen(ScreenType target)
	{
		// Starts from the screen already showing, so a screen the test built itself is not built a
		// second time.
		ScreenType built = Current;
		RunUntil(() =>
		{
			if (Current != built)
			{
				built = Current;
				// A walkthrough is built whenever one shows. A world map passed on the way to
				// another target gets no scene part.
				if (built == ScreenType.Walkthrough)
					BuildWalkthrough();
				else if (built == ScreenType.WorldMap && target == ScreenType.WorldMap)
					BuildWorldMap();
			}
			Thread.Sleep(1);
			return Current == target;
		}, 60f);
	}

	// A clickable widget whose click sends `function` to the handler's object, as the scene wires it.
	static T Button<T>(string name, Transform parent, Component handler, string function) where T : Component
	{
		T button = Add<T>(name, parent);
		// Screens turn this collider on and off to allow or refuse clicks, and the tests read it
		// back.
		button.gameObject.AddComponent<BoxCollider>();
		// With no handler the widget sends nothing when clicked; tests then call the screen's
		// method directly.
		if (handler != null)
		{
			UIButtonMessage message = button.gameObject.AddComponent<UIButtonMessage>();
			message.target = handler.gameObject;
			message.functionName = function;
		}
		return button;
	}

	static UIImageButton Button(string name, Transform parent, Component handler = null, string function = null)
	{
		UIImageButton button = Button<UIImageButton>(name, parent, handler, function);
		// The image button's target sprite is the one screens fade; the finished-activity test
		// reads its alpha.
		button.target = Add<UISprite>("Sprite", button.transform);
		return button;
	}

	static LoginOnlinePanel BuildLogin(string code, string firstName, string lastName)
	{
		// Every field is wired while the root is inactive, so the screen wakes with all its
		// references in place when SetActive runs.
		GameObject root = Inactive("LoginRoot");
		LoginRoot login = root.AddComponent<LoginRoot>();
		login.m_alertWindow = Add<LoginAlertWindow>("AlertWindow", root.transform);
		login.m_alertWindow.m_headerLabel = Add<UILabel>("Header", login.m_alertWindow.transform);
		login.m_alertWindow.m_messageLabel = Add<UILabel>("Message", login.m_alertWindow.transform);
		login.m_connectingWindow = Add<Window>("ConnectingWindow", root.transform);
		login.m_versionNumberLabel = Add<UILabel>("Version", root.transform);
		LoginOnlinePanel panel = login.m_onlinePanel = Add<LoginOnlinePanel>("OnlinePanel", root.transform);
		panel.m_teachersCodeInput = Add<UIInput>("TeacherCode", panel.transform);
		panel.m_firstNameInput = Add<UIInput>("FirstName", panel.transform);
		panel.m_lastNameInput = Add<UIInput>("LastName", panel.transform);
		panel.m_signInButton = Button("SignIn", panel.transform, panel, "SignInButtonPressed");
		root.SetActive(true);
		panel.m_teachersCodeInput.value = code;
		panel.m_firstNameInput.value = firstName;
		panel.m_lastNameInput.value = lastName;
		return panel;
	}

	static WalkthroughRoot BuildWalkthrough()
	{
		GameObject root = Inactive("WalkthroughRoot");
		WalkthroughRoot walkthrough = root.AddComponent<WalkthroughRoot>();
		walkthrough.m_streamedVideoPlayer = Add<StreamedVideoPlayer>("Video", root.transform);
		walkthrough.m_playPauseButton = Button("PlayPause", root.transform, walkthrough, "PlayPausePressed");
		walkthrough.m_skipButton = Button("Skip", root.transform, walkthrough, "SkipPressed");
		walkthrough.m_clickToContinueLabel = Add<UILabel>("ClickToContinue", root.transform);
		walkthrough.m_failedToPlayVideo = Add<UILabel>("FailedToPlay", root.transform).gameObject;
		root.SetActive(true);
		return walkthrough;
	}

	// The world map with one stage button per entry of the game's stage order; Kenya 0 is the
	// tutorial, then each round of stages is one time phase later.
	static WorldMapRoot BuildWorldMap()
	{
		GameObject root = Inactive("WorldMapRoot");
		WorldMapRoot map = root.AddComponent<WorldMapRoot>();
		map.m_worldMapCamera = Add<Camera>("Camera", root.transform);
		map.m_worldPopulationVariable = Add<UILabel>("Population", root.transform);
		map.m_yearVariable = Add<UILabel>("Year", root.transform);
		map.m_locationVariable = Add<UILabel>("Location", root.transform);
		map.m_flagSprite = Add<UISprite>("Flag", root.transform);
		map.m_pointer = Add<UISprite>("Pointer", root.transform);
		map.m_bubble = Add<UIPanel>("Bubble", root.transform);
		// The bar is awake before the root reads its transform: it sits in the scene's _grid.
		GameObject grid = Inactive("_grid");
		map.m_globalFoodProductionProgressBar = Add<ProgressBar>("Bar", Add<UIPanel>("Food", grid.transform).transform);
		map.m_globalFoodProductionProgressBar.m_fillSprite = Add<UISprite>("Fill", map.m_globalFoodProductionProgressBar.transform);
		grid.SetActive(true);
		Transform stages = Add<UIPanel>("Stages", root.transform).transform;
		// One button per entry of the stage order, in that order, so m_buttons[0] is the tutorial.
		// Names join location and stage, such as Kenya0.
		map.m_buttons = Global.m_rotundaStageSequence.Select(p => new WorldMapRoot.ButtonInfo
		{
			m_button = Button(p.Key + p.Value.ToString(), stages, map, "StageButtonClicked"),
			m_location = p.Key,
			m_stage = p.Value,
			m_timePhase = (Global.RotundaFeedTheWorldTimePhase)(p.Key == Global.RotundaLocation.Kenya ? p.Value : p.Value + 1),
		}).ToArray();
		root.SetActive(true);
		return map;
	}

	static StandAloneLandingRoot BuildLanding()
	{
		GameObject root = Inactive("StandAloneLandingRoot");
		StandAloneLandingRoot landing = root.AddComponent<StandAloneLandingRoot>();
		landing.m_studentsNameLabel = Add<UILabel>("Name", root.transform);
		// One button per sequence value below Num, in enum order, so the array index equals (int)
		// of its sequence stage. The level-button test relies on this.
		landing.m_levelButtons = Enumerable.Range(0, (int)Global.StandAloneSequence.Num).Select(i =>
		{
			UIButton button = Button<UIButton>(((Global.StandAloneSequence)i).ToString(), root.transform, landing, "LevelButtonClicked");
			// Found by this name when the landing test reads which stages are checked.
			Add<UISprite>("Checkmark", button.transform);
			return new StandAloneLandingRoot.LevelButton { m_button = button, m_sequenceStage = (Global.StandAloneSequence)i };
		}).ToArray();
		root.SetActive(true);
		return landing;
	}

	static string Save(string userData, string more = "")
	{
		// userData goes inside m_userData after the names; more goes after it. Both must start
		// with a comma. Save("") gives
		// {"m_userData":{"m_isLoggedIn":true,"m_firstName":"Ada","m_lastName":"Lovelace"}}.
		return "{\"m_userData\":{\"m_isLoggedIn\":true,\"m_firstName\":\"Ada\",\"m_lastName\":\"Lovelace\"" + userData + "}" + more + "}";
	}

	// ---- Log in ----

	[Fact]
	public void SignInWithAKnownTeacherCodeGoesThroughTheWalkthroughToLanding()
	{
		StartServer("AB12");
		Boot();
		// Typed in lower case against the server's AB12; the save below holds the teacher uid as
		// AB12.
		LoginOnlinePanel panel = BuildLogin("ab12", "Ada", "Lovelace");
		Click(panel.m_signInButton);
		// Checked before any frame runs: the click itself shows the connecting window and hides
		// the button.
		Assert.True(LoginRoot.Instance.m_connectingWindow.gameObject.activeSelf);
		Assert.False(panel.m_signInButton.gameObject.activeSelf);
		RunToScreen(ScreenType.Walkthrough);
		StorageManager.UserData user = StorageManager.Instance.GetUserData();
		Assert.True(user.IsLoggedIn && user.ReportsEnabled && user.LoggedInWithValidTeacherCode);
		string save = File.ReadAllText(SavePath);
		Assert.Contains("\"m_firstName\":\"Ada\",\"m_lastName\":\"Lovelace\",\"m_teacherUid\":\"AB12\"", save);
		RunToScreen(ScreenType.Landing);
		// A sign-in with a valid teacher code opens no external video on the way to landing.
		Assert.DoesNotContain("[OpenURL]", Log.ToString());
	}

	[Fact]
	public void SignInWithAnUnknownCodeShowsLoginFailed()
	{
		StartServer("AB12");
		Boot();
		LoginOnlinePanel panel = BuildLogin("zz99", "Ada", "Lovelace");
		Click(panel.m_signInButton);
		// Sleeping gives the server time to answer within each frame.
		RunUntil(() => { Thread.Sleep(1); return LoginRoot.Instance.m_alertWindow.gameObject.activeSelf; }, 60f);
		Assert.Equal("Error!", LoginRoot.Instance.m_alertWindow.m_headerLabel.text);
		Assert.StartsWith("Login failed!", LoginRoot.Instance.m_alertWindow.m_messageLabel.text);
		// After a refused code the button and input come back, so the player can try again.
		Assert.True(panel.m_signInButton.gameObject.activeSelf);
		Assert.True(InputManager.Instance.IsEnabled);
		Assert.False(StorageManager.Instance.GetUserData().IsLoggedIn);
		Assert.Equal(ScreenType.Login, Current);
	}

	[Fact]
	public void SignInWithNoCodeGoesToExplainExternalVideosAndOnToLanding()
	{
		// No server is started: signing in with an empty code sends no request.
		Boot();
		Click(BuildLogin("", "Ada", "Lovelace").m_signInButton);
		RunToScreen(ScreenType.ExplainExternalVideos);
		StorageManager.UserData user = StorageManager.Instance.GetUserData();
		Assert.True(user.IsLoggedIn);
		Assert.False(user.LoggedInWithValidTeacherCode || user.ReportsEnabled);
		// An empty code is stored as an empty uid, not null.
		Assert.Equal("", user.TeacherUid);

		GameObject root = Inactive("ExplainExternalVideosRoot");
		ExplainExternalVideosRoot explain = root.AddComponent<ExplainExternalVideosRoot>();
		UIImageButton next = Button("Continue", root.transform, explain, "ContinueButtonPressed");
		root.SetActive(true);
		Click(next);
		RunToScreen(ScreenType.Landing);
		Assert.Contains("[OpenURL] " + WalkthroughRoot.GetVideoPathForWalkthrough(WalkthroughType.Introduction), Log.ToString());
	}

	[Theory]
	[InlineData("o001", ScreenType.Walkthrough, true)]
	[InlineData("T001", ScreenType.TeacherRemote, false)]
	public void SpecialCodesSignInWithoutTheServer(string code, ScreenType screen, bool loggedIn)
	{
		Boot();
		Click(BuildLogin(code, "Ada", "Lovelace").m_signInButton);
		// Neither case starts a server: these codes sign in without a request, and neither enables
		// reports.
		RunToScreen(screen);
		StorageManager.UserData user = StorageManager.Instance.GetUserData();
		Assert.Equal(loggedIn, user.IsLoggedIn);
		Assert.Equal(loggedIn, user.LoggedInWithValidTeacherCode);
		Assert.False(user.ReportsEnabled);
	}

	[Theory]
	[InlineData("", "Lovelace", "", "One or more of the required items")]
	[InlineData("Ada", "Lovelace", "ab1", "The teacher code must be exactly four characters")]
	public void HarmlessMistakesShowTheirMessageAndStartNoSignIn(string firstName, string lastName, string code, string message)
	{
		Boot();
		LoginOnlinePanel panel = BuildLogin(code, firstName, lastName);
		Click(panel.m_signInButton);
		// Three seconds give a sign-in that was wrongly started time to show its connecting window
		// or change screen.
		EngineLoop.Run(3f);
		Assert.Equal("Oops!", LoginRoot.Instance.m_alertWindow.m_headerLabel.text);
		Assert.StartsWith(message, LoginRoot.Instance.m_alertWindow.m_messageLabel.text);
		Assert.False(LoginRoot.Instance.m_connectingWindow.gameObject.activeSelf);
		Assert.False(StorageManager.Instance.GetUserData().IsLoggedIn);
		Assert.Equal(ScreenType.Login, Current);
	}

	[Fact]
	public void OfflinePanelSignsInWithNamesOnly()
	{
		Boot();
		Transform root = BuildLogin("", "", "").transform.parent;
		// The root is switched off again so the offline panel, added afterwards, wakes with its
		// fields wired.
		root.gameObject.SetActive(false);
		LoginOfflinePanel panel = Add<LoginOfflinePanel>("OfflinePanel", root);
		panel.m_firstNameInput = Add<UIInput>("FirstName", panel.transform);
		panel.m_lastNameInput = Add<UIInput>("LastName", panel.transform);
		panel.m_continueButton = Button("Continue", panel.transform, panel, "ContinueButtonPressed");
		root.gameObject.SetActive(true);
		panel.m_firstNameInput.value = "Ada";
		panel.m_lastNameInput.value = "Lovelace";
		Click(panel.m_continueButton);
		RunToScreen(ScreenType.Landing);
		// The offline sign-in stores an empty teacher uid beside the names.
		Assert.Contains("\"m_firstName\":\"Ada\",\"m_lastName\":\"Lovelace\",\"m_teacherUid\":\"\"", File.ReadAllText(SavePath));
		Assert.True(StorageManager.Instance.GetUserData().IsLoggedIn);
	}

	// ---- Landing ----

	[Fact]
	public void LandingShowsTheNameAndACheckmarkOnEachFinishedStage()
	{
		// The first round (Kenya 1, India 0, Canada 0) ends with Canada 0.
		Boot(Save("", ",\"m_locationData\":{\"Kenya\":{\"m_completedStages\":[0,1]},\"Canada\":{\"m_completedStages\":[0]}},\"m_reportData\":{\"m_landUseReportData\":{\"m_isComplete\":true}}"));
		StandAloneLandingRoot landing = BuildLanding();
		EngineLoop.Frame();
		Assert.Equal("Ada Lovelace", landing.m_studentsNameLabel.text);
		bool[] checks = landing.m_levelButtons.Select(b => b.m_button.transform.FindChild("Checkmark").gameObject.activeSelf).ToArray();
		// Seven buttons in sequence order. The checked ones are KenyaIntro, Stage1 (the round
		// ending Canada 0) and LandUse, at indices 0, 1 and 4.
		Assert.Equal(new[] { true, true, false, false, true, false, false }, checks);
		// Only the checkmarks shown are recorded as seen, in button order.
		Assert.Contains("\"m_seenButtonCheckmark\":[\"KenyaIntro\",\"Stage1\",\"LandUse\"]", File.ReadAllText(SavePath));
	}

	[Theory]
	[InlineData(Global.StandAloneSequence.KenyaIntro, WalkthroughType.None, ScreenType.WorldMap, 0)]
	[InlineData(Global.StandAloneSequence.Stage2, WalkthroughType.RotundaWater, ScreenType.WorldMap, 2)]
	[InlineData(Global.StandAloneSequence.LandUse, WalkthroughType.ClassroomLandUse, ScreenType.LandUse, -1)]
	[InlineData(Global.StandAloneSequence.WhereInTheWorld, WalkthroughType.ClassroomWhereInTheWorld, ScreenType.WhereInTheWorld, -1)]
	public void LevelButtonsGoWhereTheCodeSends(Global.StandAloneSequence button, WalkthroughType video, ScreenType screen, int kenyaStage)
	{
		Boot(Save(""));
		StandAloneLandingRoot landing = BuildLanding();
		EngineLoop.Frame();
		Click(landing.m_levelButtons[(int)button].m_button);
		RunToScreen(screen);
		Assert.Equal(video != WalkthroughType.None, Log.ToString().Contains("[OpenURL] " + WalkthroughRoot.GetVideoPathForWalkthrough(video)));
		// A negative stage marks a button that leads away from the world map, so no stage is
		// played.
		if (kenyaStage >= 0)
		{
			Assert.Equal("KENYA", WorldMapRoot.Instance.m_locationVariable.text);
			WorldMapRoot.Instance.PlayButtonClicked(null);
			// The check waits only until the load heads for InGame; the stage is chosen by then.
			RunUntil(() => ScreenManager.Instance.AfterLoadScreenType == ScreenType.InGame);
			Assert.Equal(kenyaStage, Game.Instance.RotundaStage);
		}
	}

	// ---- Walkthrough ----

	[Fact]
	public void WalkthroughOpensItsVideoAndThenGoesOn()
	{
		Boot(Save(""));
		// Both statics are set before the walkthrough wakes; the constructor puts them back for
		// the next test.
		WalkthroughRoot.m_nextWalkthroughType = WalkthroughType.ClassroomLandUse;
		WalkthroughRoot.m_screenTypeAfterWalkthrough = ScreenType.LandUse;
		WalkthroughRoot walkthrough = BuildWalkthrough();
		EngineLoop.Frame();
		Assert.False(walkthrough.m_clickToContinueLabel.gameObject.activeSelf);
		// The label stays hidden on the first frame and shows only once the video has been opened.
		RunUntil(() => walkthrough.m_clickToContinueLabel.gameObject.activeSelf);
		Assert.Contains("[OpenURL] " + WalkthroughRoot.m_externalYoutubeBrowserVideoPath[4], Log.ToString());
		RunToScreen(ScreenType.LandUse);
	}

	[Theory]
	[InlineData("", WalkthroughType.None)]
	[InlineData("\"Kenya\":{\"m_lastCompletedStage\":0}", WalkthroughType.RotundaNutrients)]
	[InlineData("\"Kenya\":{\"m_lastCompletedStage\":1},\"India\":{\"m_lastCompletedStage\":0},\"Canada\":{\"m_lastCompletedStage\":0}", WalkthroughType.RotundaWater)]
	[InlineData("\"Kenya\":{\"m_lastCompletedStage\":1}", WalkthroughType.None)]
	public void WithNoVideoAskedTheNextStageChoosesItThenTheWorldMap(string locations, WalkthroughType video)
	{
		// With no walkthrough asked for, progress picks the video. None done or only Kenya 1 done
		// plays nothing. Kenya 0 done plays nutrients. The first round done plays water.
		Boot(Save("", ",\"m_locationData\":{" + locations + "}"));
		BuildWalkthrough();
		RunToScreen(ScreenType.WorldMap);
		// When no video is expected, this checks that nothing at all was opened.
		string opened = video == WalkthroughType.None ? "[OpenURL]" : "[OpenURL] " + WalkthroughRoot.GetVideoPathForWalkthrough(video);
		Assert.Equal(video != WalkthroughType.None, Log.ToString().Contains(opened));
	}

	// ---- World map ----

	[Fact]
	public void WorldMapOffersTheFirstStageAndPlayGoesInGame()
	{
		Boot(Save(""));
		WorldMapRoot map = BuildWorldMap();
		Assert.Equal("KENYA", map.m_locationVariable.text);
		Assert.Equal("flag_kenya", map.m_flagSprite.spriteName);
		Assert.True(map.m_buttons[0].m_button.GetComponent<Collider>().enabled);
		// With no progress only the first stage is offered; the next button stays hidden.
		Assert.False(map.m_buttons[1].m_button.gameObject.activeSelf);
		map.PlayButtonClicked(null);
		RunToScreen(ScreenType.InGame);
		Assert.Equal(Global.RotundaLocation.Kenya, Game.Instance.RotundaLocation);
		Assert.Equal(0, Game.Instance.RotundaStage);
	}

	[Theory]
	[InlineData("\"Kenya\":{\"m_lastCompletedStage\":1}", Global.RotundaLocation.None, Global.RotundaLocation.India, 0)]
	[InlineData("", Global.RotundaLocation.Canada, Global.RotundaLocation.Canada, 1)]
	public void WorldMapPicksTheFirstStageNotDoneOrTheOneAskedFor(string locations, Global.RotundaLocation asked, Global.RotundaLocation location, int stage)
	{
		Boot(Save("", ",\"m_locationData\":{" + locations + "}"));
		if (asked != Global.RotundaLocation.None)
			WorldMapRoot.PlayStageInSequenceFrom(asked, stage);
		BuildWorldMap().PlayButtonClicked(null);
		RunUntil(() => ScreenManager.Instance.AfterLoadScreenType == ScreenType.InGame);
		Assert.Equal(location, Game.Instance.RotundaLocation);
		Assert.Equal(stage, Game.Instance.RotundaStage);
	}

	[Fact]
	public void WorldMapInSequenceGoesOnToTheStageAfterTheLastPlayed()
	{
		Boot(Save(""));
		WorldMapRoot.PlayStageInSequenceFrom(Global.RotundaLocation.Kenya, 1);
		// The first map takes the request and is destroyed unplayed; the request outlives it,
		// which is why the constructor clears it.
		UnityEngine.Object.Destroy(BuildWorldMap().gameObject);
		EngineLoop.Frame();
		Game.Instance.RotundaLocation = Global.RotundaLocation.Kenya;
		// Kenya 1 is the last stage played, so the next map picks India 0, the entry after it in
		// the stage order.
		Game.Instance.RotundaStage = 1;
		BuildWorldMap().PlayButtonClicked(null);
		RunUntil(() => ScreenManager.Instance.AfterLoadScreenType == ScreenType.InGame);
		Assert.Equal(Global.RotundaLocation.India, Game.Instance.RotundaLocation);
		Assert.Equal(0, Game.Instance.RotundaStage);
	}

	// ---- Waiting and the app-store landing ----

	[Fact]
	public void WaitingShowsContinueForAValidRotundaCodeAndGoesToTheWorldMap()
	{
		Boot(Save(""));
		GameObject root = Inactive("WaitingRoot");
		WaitingRoot waiting = root.AddComponent<WaitingRoot>();
		waiting.m_mainPanel = Add<UIPanel>("Panel", root.transform);
		waiting.m_codeInput = Add<UIInput>("Code", root.transform);
		waiting.m_continueButton = Button("Continue", root.transform, waiting, "ContinueButtonPressed");
		root.SetActive(true);
		// A classroom code keeps Continue hidden; only a rotunda code shows it.
		waiting.m_codeInput.value = CodeGenerator.GetNextCode(Global.RoomType.Classroom);
		EngineLoop.Frame();
		Assert.False(waiting.m_continueButton.gameObject.activeSelf);
		waiting.m_codeInput.value = CodeGenerator.GetNextCode(Global.RoomType.Rotunda);
		EngineLoop.Frame();
		Assert.True(waiting.m_continueButton.gameObject.activeSelf);
		Click(waiting.m_continueButton);
		RunToScreen(ScreenType.WorldMap);
	}

	static AppStoreLandingRoot BuildAppStoreLanding()
	{
		GameObject root = Inactive("AppStoreLandingRoot");
		AppStoreLandingRoot landing = root.AddComponent<AppStoreLandingRoot>();
		landing.m_rotundaButtons = new[] { Button("Play", root.transform, landing, "RotundaButtonClicked") };
		landing.m_introWindow = Add<AppStoreLandingIntroWindow>("IntroWindow", root.transform);
		landing.m_introWindow.m_page1 = Add<UIPanel>("Page1", landing.m_introWindow.transform).gameObject;
		landing.m_introWindow.m_page2 = Add<UIPanel>("Page2", landing.m_introWindow.transform).gameObject;
		landing.m_outroWindow = Add<AppStoreLandingOutroWindow>("OutroWindow", root.transform);
		landing.m_outroWindow.m_page1 = Add<UIPanel>("Page1", landing.m_outroWindow.transform).gameObject;
		landing.m_videoWindow = Add<AppStoreLandingVideoWindow>("VideoWindow", root.transform);
		landing.m_videoWindow.m_videoButtons = new[] { new AppStoreLandingVideoWindow.VideoButton
		{
			m_button = Button("Water", landing.m_videoWindow.transform, landing.m_videoWindow, "VideoButtonClicked"),
			m_walkthroughType = WalkthroughType.RotundaWater,
		} };
		root.SetActive(true);
		// One frame lets the landing choose its opening window before the caller looks.
		EngineLoop.Frame();
		return landing;
	}

	[Fact]
	public void AppStoreIntroShowsOnceAndPagesOn()
	{
		Boot(Save(""));
		AppStoreLandingIntroWindow intro = BuildAppStoreLanding().m_introWindow;
		Assert.True(intro.gameObject.activeSelf && intro.m_page1.activeSelf && !intro.m_page2.activeSelf);
		// Seeing the intro is saved as soon as it shows, before any page is read.
		Assert.Contains("\"m_seenLandingIntroWindow\":true", File.ReadAllText(SavePath));
		intro.SendMessage("Page1ContinueButtonClicked", intro.gameObject);
		Assert.True(intro.m_page2.activeSelf && !intro.m_page1.activeSelf);
		intro.SendMessage("Page2ContinueButtonClicked", intro.gameObject);
		// The window is still up right after the second page; it is hidden only after a second has
		// run.
		EngineLoop.Run(1f);
		Assert.False(intro.gameObject.activeSelf);
	}

	[Fact]
	public void AppStoreOutroAfterTheLastStageResetsTheProfile()
	{
		// Every location is past its last stage, so the landing opens on the outro instead of the
		// intro.
		Boot(Save("", ",\"m_locationData\":{\"Kenya\":{\"m_lastCompletedStage\":3},\"India\":{\"m_lastCompletedStage\":2},\"Canada\":{\"m_lastCompletedStage\":2}}"));
		AppStoreLandingRoot landing = BuildAppStoreLanding();
		Assert.True(landing.m_outroWindow.gameObject.activeSelf);
		Assert.False(landing.m_introWindow.gameObject.activeSelf);
		landing.m_outroWindow.SendMessage("ContinueButtonClicked", landing.m_outroWindow.gameObject);
		Assert.True(landing.m_introWindow.gameObject.activeSelf);
		// The reset profile marks Kenya as never completed with -1.
		Assert.Equal(-1, StorageManager.Instance.GetLocationData(Global.RotundaLocation.Kenya).m_lastCompletedStage);
		Assert.Contains("\"m_seenLandingIntroWindow\":true", File.ReadAllText(SavePath));
	}

	[Fact]
	public void AppStoreVideosPlayAndPlayGoesToTheWorldMap()
	{
		Boot(Save(""));
		AppStoreLandingRoot landing = BuildAppStoreLanding();
		landing.SendMessage("VideoButtonClicked");
		Assert.True(landing.m_videoWindow.gameObject.activeSelf);
		Click(landing.m_videoWindow.m_videoButtons[0].m_button);
		// Landing videos play full screen inside the app, not through an opened URL.
		Assert.Contains("play_fullscreen_movie " + WalkthroughRoot.GetVideoPathForWalkthrough(WalkthroughType.RotundaWater), Log.ToString());
		Click(landing.m_rotundaButtons[0]);
		RunToScreen(ScreenType.WorldMap);
		// Watching from the video window does not count as seeing the intro video.
		Assert.False(StorageManager.Instance.GetUserData().m_seenIntroVideo);
	}

	// ---- The older landing (LandingRoot) ----

	static LandingRoot BuildOldLanding()
	{
		GameObject root = Inactive("LandingRoot");
		LandingRoot landing = root.AddComponent<LandingRoot>();
		// The name matters: the refused-click test looks for the object named "Audio: Invalid".
		landing.m_invalidAudioClip = new AudioClip { name = "Invalid" };
		landing.m_studentsNameLabel = Add<UILabel>("Name", root.transform);
		string[] activities = { "RotundaButtonClicked", "WhosWhoButtonClicked", "WhereInTheWorldButtonClicked", "NotesButtonClicked" };
		// Each name serves as both the button name and its handler, in this order: world map,
		// who's who, where in the world, notes. The activity test indexes them this way.
		landing.m_rotundaButtons = activities.Select(a => Button(a, root.transform, landing, a)).ToArray();
		foreach (UIImageButton button in landing.m_rotundaButtons)
			Add<UISprite>("Check", button.transform);
		landing.m_sharedScreenButtons = new[] { Button("RotundaSharedScreen", root.transform, landing, "RotundaSharedScreenClicked") };
		landing.m_logoutButton = Button("Logout", root.transform, landing, "LogoutClicked");
		landing.m_logoutConfirmationWindow = Add<LandingLogoutConfirmationWindow>("LogoutWindow", root.transform);
		LandingPassCodeWindow passCode = landing.m_passCodeWindow = Add<LandingPassCodeWindow>("PassCodeWindow", root.transform);
		passCode.m_codeInput = Add<UIInput>("Code", passCode.transform);
		passCode.m_tempCodeLabel = Add<UILabel>("TempCode", passCode.transform);
		passCode.m_continueButton = Button("Continue", passCode.transform, passCode, "ContinueButtonPressed");
		LandingGenerateReportWindow report = landing.m_generateReportWindow = Add<LandingGenerateReportWindow>("ReportWindow", root.transform);
		report.m_bodyLabel = Add<UILabel>("Body", report.transform);
		report.m_continueButton = Button("Continue", report.transform, report, "ContinueButtonPressed");
		root.SetActive(true);
		EngineLoop.Frame();
		return landing;
	}

	[Theory]
	[InlineData(0, ScreenType.WorldMap)]
	[InlineData(1, ScreenType.WhosWho)]
	[InlineData(2, ScreenType.WhereInTheWorld)]
	public void OldLandingActivityButtonsGoToTheirScreens(int button, ScreenType screen)
	{
		Boot(Save(""));
		LandingRoot landing = BuildOldLanding();
		Assert.Equal("Ada Lovelace", landing.m_studentsNameLabel.text);
		// The shared-screen button is hidden for this profile.
		Assert.False(landing.m_sharedScreenButtons[0].gameObject.activeSelf);
		Click(landing.m_rotundaButtons[button]);
		RunToScreen(screen);
	}

	[Fact]
	public void OldLandingRefusesAFinishedActivity()
	{
		Boot(Save("", ",\"m_reportData\":{\"m_whosWhoReportData\":{\"m_isComplete\":true}}"));
		LandingRoot landing = BuildOldLanding();
		UIImageButton whosWho = landing.m_rotundaButtons[1];
		Assert.False(whosWho.GetComponent<Collider>().enabled);
		Assert.True(whosWho.transform.FindChild("Check").gameObject.activeSelf);
		// A finished activity is faded to a quarter alpha, checked and made unclickable.
		Assert.Equal(0.25f, whosWho.target.alpha);
		Assert.True(landing.m_rotundaButtons[0].GetComponent<Collider>().enabled);
		// Calling the handler directly gets past the disabled collider; the landing still refuses
		// and plays the invalid clip.
		landing.WhosWhoButtonClicked();
		Assert.NotNull(GameObject.Find("Audio: Invalid"));
		EngineLoop.Run(2f);
		Assert.Equal(ScreenType.Landing, Current);
	}

	[Fact]
	public void OldLandingPassCodeWindowContinuesOnlyWithAValidCode()
	{
		Boot(Save(""));
		LandingPassCodeWindow window = BuildOldLanding().m_passCodeWindow;
		// This window only accepts a classroom code; until one is typed, Continue stays hidden.
		window.ShowWindow(Global.RoomType.Classroom, "", ScreenType.WhosWho);
		EngineLoop.Frame();
		Assert.False(window.m_continueButton.gameObject.activeSelf);
		window.m_codeInput.value = CodeGenerator.GetNextCode(Global.RoomType.Rotunda);
		EngineLoop.Frame();
		Assert.False(window.m_continueButton.gameObject.activeSelf);
		window.m_codeInput.value = CodeGenerator.GetNextCode(Global.RoomType.Classroom);
		EngineLoop.Frame();
		Assert.True(window.m_continueButton.gameObject.activeSelf);
		Click(window.m_continueButton);
		RunToScreen(ScreenType.WhosWho);
	}

	[Fact]
	public void OldLandingLogoutAsksThenClearsTheProfileAndGoesToLogin()
	{
		Boot(Save("", ",\"m_locationData\":{\"Kenya\":{\"m_lastCompletedStage\":1}}"));
		LandingRoot landing = BuildOldLanding();
		Click(landing.m_logoutButton);
		Assert.True(landing.m_logoutConfirmationWindow.gameObject.activeSelf);
		Assert.Equal(ScreenType.Landing, Current);
		landing.m_logoutConfirmationWindow.SendMessage("YesButtonPressed", landing.m_logoutConfirmationWindow.gameObject);
		RunToScreen(ScreenType.Login);
		string save = File.ReadAllText(SavePath);
		// Logout blanks the names and the login flag and empties all location progress.
		Assert.Contains("\"m_firstName\":\"\",\"m_lastName\":\"\"", save);
		Assert.Contains("\"m_isLoggedIn\":false", save);
		Assert.Contains("\"m_locationData\":{}", save);
	}

	[Fact]
	public void OldLandingReportWindowSendsAReport()
	{
		StartServer("AB12");
		m_server.ReportsPath = Path.Combine(DataPath, "reports");
		Boot(Save(",\"m_teacherUid\":\"AB12\""));
		LandingGenerateReportWindow window = BuildOldLanding().m_generateReportWindow;
		window.ShowWindow(PDFReportGenerator.ReportPage.Notes);
		Assert.Equal("Sending report...", window.m_bodyLabel.text);
		Assert.False(window.m_continueButton.gameObject.activeSelf);
		RunUntil(() => { Thread.Sleep(1); return window.m_continueButton.gameObject.activeSelf; }, 60f);
		Assert.Equal("Report Sent", window.m_bodyLabel.text);
		Assert.StartsWith("1.pdf AB12 Ada Lovelace Notes", File.ReadAllText(Path.Combine(m_server.ReportsPath, "received.txt")));
	}

	// ---- The rules the log-in rests on ----

	[Theory]
	[InlineData("{\"status\":\"304\"}", 304)]
	[InlineData("{\"status\":\"ok\"}", 404)]
	[InlineData("{\"teacher\":\"AB12\"}", 404)]
	[InlineData("", 404)]
	public void StatusWithoutAStatusLineComesFromTheBody(string body, int status)
	{
		string file = Path.Combine(DataPath, "response.json");
		File.WriteAllText(file, body);
		WWW www = new WWW("file://" + file);
		RunUntil(() => { Thread.Sleep(1); return www.isDone; }, 60f);
		// A file read gives a response with no status line, so only the body's status field
		// counts. A non-numeric or absent status gives 404.
		Assert.Equal(status, Global.GetHTTPStatusCodeFromWWWResponse(www));
	}

	[Fact]
	public void StatusLineWinsAndNoResponseIs404()
	{
		StartServer("AB12");
		WWW known = new WWW(Global.GetLoginURL() + "AB12?API_KEY=YOUR_API_KEY");
		WWW unknown = new WWW(Global.GetLoginURL() + "CD34?API_KEY=YOUR_API_KEY");
		RunUntil(() => { Thread.Sleep(1); return known.isDone && unknown.isDone; }, 60f);
		Assert.Equal(200, Global.GetHTTPStatusCodeFromWWWResponse(known));
		Assert.Equal(404, Global.GetHTTPStatusCodeFromWWWResponse(unknown));
		// A null response counts as 404 rather than throwing.
		Assert.Equal(404, Global.GetHTTPStatusCodeFromWWWResponse(null));
	}

	// ---- Pass codes ----

	[Theory]
	[InlineData(Global.RoomType.Rotunda, Global.RoomType.Classroom)]
	[InlineData(Global.RoomType.Classroom, Global.RoomType.Rotunda)]
	public void NextCodesAreFreshAndOpenOnlyTheirRoom(Global.RoomType room, Global.RoomType other)
	{
		// Starts as null, so the first code is compared with nothing.
		string last = null;
		for (int i = 0; i < 50; i++)
		{
			// Lower-cased before checking: validation must accept a code in lower case.
			string code = CodeGenerator.GetNextCode(room).ToLower();
			Assert.NotEqual(last, code);
			Assert.True(CodeGenerator.IsValidCode(room, code));
			Assert.True(CodeGenerator.IsValidCode(Global.RoomType.Either, code));
			Assert.False(CodeGenerator.IsValidCode(other, code));
			last = code;
		}
	}

	[Fact]
	public void MistypedCodesAreRefusedAndTheUniversalCodeOpensEveryRoom()
	{
		string code = CodeGenerator.GetNextCode(Global.RoomType.Rotunda).ToLower();
		// Changes only the fourth character, so the code keeps its length. This needs codes of at
		// least five characters, since code[4] is read.
		char wrong = code[3] == 'a' ? 'b' : 'a';
		Assert.False(CodeGenerator.IsValidCode(Global.RoomType.Rotunda, code.Substring(0, 3) + wrong + code[4]));
		Assert.False(CodeGenerator.IsValidCode(Global.RoomType.Rotunda, code.Substring(0, 4)));
		Assert.False(CodeGenerator.IsValidCode(Global.RoomType.Rotunda, ""));
		Assert.False(CodeGenerator.IsValidCode(Global.RoomType.Rotunda, "r0o1!"));
		foreach (Global.RoomType room in new[] { Global.RoomType.Rotunda, Global.RoomType.Classroom })
			Assert.True(CodeGenerator.IsValidCode(room, Global.UNIVERSAL_PASS_CODE.ToLower()));
	}
}
