/*
 * Tests the shared classroom and rotunda displays against the teacher remote and a student game by
 * running the display in a second AssemblyLoadContext, so it keeps its own copy of every static
 * while the remote or client runs in the test's own world. DisplayWorld loads the game assemblies
 * again and calls DisplayScene's static methods by name; DisplayScene builds and queries the
 * display inside that context; SharedScreenTests steps both engines frame by frame in Until. The
 * constructor writes the media files the display reads, and Dispose stops the display and deletes
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using UnityEngine;
using Xunit;

// The display runs in a second copy of the engine and the game (its own load context), so it and
// the device in the test's own world each have their own statics, as two machines would; they talk
// over loopback TCP and find each other through the Bonjour stand-in.
public sealed class DisplayWorld : AssemblyLoadContext
{
	/// <summary>
	/// DisplayScene as loaded into this context, so each call through it reaches the display's
	/// statics, not the test's.
	/// </summary>
	readonly Type m_scene;

	/// <summary>
	/// base(true) makes the context collectible.
	/// </summary>
	public DisplayWorld() : base(true)
	{
		// Loading Game.Tests here gives a second copy of DisplayScene and of everything it uses.
		m_scene = LoadFromAssemblyName(new AssemblyName("Game.Tests")).GetType("DisplayScene");
	}

	protected override Assembly Load(AssemblyName name)
	{
		string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
		// Game, Stubs, Player and Game.Tests are loaded again from the output folder; returning
		// null for any other name defers to the default context, so the framework and other
		// libraries are shared by both worlds.
		return (name.Name == "Game" || name.Name == "Stubs" || name.Name == "Player" || name.Name == "Game.Tests") ? LoadFromAssemblyPath(path) : null;
	}

	public object Call(string method, params object[] args)
	{
		// Finds a public static method by name and calls it with no instance; the values returned
		// are strings, ints and floats from the shared core library, so Display<T> can cast them
		// in the test's world.
		return m_scene.GetMethod(method).Invoke(null, args);
	}
}

// Runs inside the display's world: builds the display scene and reports what it shows.
public static class DisplayScene
{
	// Parented first, so an inactive parent holds Awake until the fields are set.
	static T Make<T>(string name, Transform parent) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	static T Widget<T>(string name, Transform parent, int width = 100, int height = 100) where T : UIWidget
	{
		T w = Make<T>(name, parent);
		w.width = width;
		w.height = height;
		return w;
	}

	public static void Start(bool rotunda)
	{
		// The display is the game started on its own: first scene, boot to Login, then the display scene.
		EngineLoop.Reset();
		FirstScene.Build();
		// Waits both for Login and for timeScale to reach 1 before any display object is made.
		while (ScreenManager.Instance.CurrentScreenType != ScreenManager.ScreenType.Login || Time.timeScale < 1f)
		{
			EngineLoop.Frame();
		}
		GameObject root = new GameObject(rotunda ? "RotundaSharedScreenRoot" : "ClassroomSharedScreenRoot");
		// Inactive so no screen wakes before its fields are set.
		root.SetActive(false);

		GameObject video = new GameObject("VideoScreen");
		video.transform.parent = root.transform;
		video.AddComponent<RenderHeads.Media.AVProVideo.MediaPlayer>();
		// The VideoScreen plays through an AVProVideoPlayer on the same object as the MediaPlayer.
		video.AddComponent<VideoScreen>().m_videoPlayer = video.AddComponent<AVProVideoPlayer>();
		SlideScreen slides = Make<SlideScreen>("SlideScreen", root.transform);
		// A 1920 by 1080 background; the two slide textures keep the default 100 by 100.
		slides.m_background = Widget<UISprite>("Background", slides.gameObject.transform, 1920, 1080);
		slides.m_texture0 = Widget<UITexture>("Texture0", slides.gameObject.transform);
		slides.m_texture1 = Widget<UITexture>("Texture1", slides.gameObject.transform);
		CodeScreen code = Make<CodeScreen>("CodeScreen", root.transform);
		code.m_codeLabel = Widget<UILabel>("Code", code.gameObject.transform);

		if (!rotunda)
		{
			root.AddComponent<ClassroomSharedScreenRoot>();
		}
		else
		{
			// The tallies and the bar wake before the map that sets them.
			NumberTally population = Widget<UILabel>("Population", root.transform).gameObject.AddComponent<NumberTally>();
			NumberTally year = Widget<UILabel>("Year", root.transform).gameObject.AddComponent<NumberTally>();
			// Neither tally is money, and the year has no commas, matching Map strings such as
			// "7,700,000,000" for the population next to a plain year.
			year.m_isMoney = population.m_isMoney = false;
			year.m_noCommas = true;
			ProgressBar bar = Make<ProgressBar>("FoodBar", root.transform);
			// The fill is 200 wide here; Map reports its width, which the rotunda test expects at
			// 0 and then at 100 for half.
			bar.m_fillSprite = Widget<UISprite>("Fill", bar.gameObject.transform, 200, 20);
			RotundaSharedScreenWorldMap map = Make<RotundaSharedScreenWorldMap>("WorldMap", root.transform);
			map.m_locationTemplate = Location();
			map.m_locationTemplate.gameObject.transform.parent = map.gameObject.transform;
			map.m_populationNumberTally = population;
			map.m_dateNumberTally = year;
			map.m_globalFoodProductionProgressBar = bar;
			// The root gets its map last; activating the root then wakes everything at once.
			root.AddComponent<RotundaSharedScreenRoot>().m_worldMap = map;
		}
		root.SetActive(true);
		// The display has been up a while before anyone sends a video (players refuse plays 2 s apart).
		EngineLoop.Run(2f);
	}

	// A map marker with its barrel, awake before the map clones it.
	static RotundaSharedScreenWorldMapLocation Location()
	{
		GameObject go = new GameObject("Location");
		go.SetActive(false);
		// Kept inactive while its children and fields are made, then activated at the end so its
		// Awake runs with every field set.
		RotundaSharedScreenWorldMapLocation location = go.AddComponent<RotundaSharedScreenWorldMapLocation>();
		location.m_contentsPanel = Make<UIPanel>("Contents", go.transform);
		location.m_locationNameLabel = Widget<UILabel>("LocationName", go.transform);
		location.m_userNameLabel = Widget<UILabel>("UserName", location.m_contentsPanel.transform);
		location.m_flagSprite = Widget<UISprite>("Flag", go.transform);
		// Beside the contents panel, which the marker hides in its Awake (the barrel must wake).
		ResultsBarrelDiagram2D barrel = Make<ResultsBarrelDiagram2D>("Barrel", go.transform);
		// Each stave count gets its own configuration and stave objects, unlike the single shared
		// one in ResultsTests.
		barrel.m_3StaveBarrel = Staves(barrel.gameObject.transform, 3);
		barrel.m_5StaveBarrel = Staves(barrel.gameObject.transform, 5);
		barrel.m_7StaveBarrel = Staves(barrel.gameObject.transform, 7);
		barrel.m_9StaveBarrel = Staves(barrel.gameObject.transform, 9);
		location.m_barrelDiagram = barrel;
		go.SetActive(true);
		return location;
	}

	static ResultsBarrelDiagram2D.BarrelConfiguration Staves(Transform parent, int count)
	{
		ResultsBarrelDiagram2D.BarrelConfiguration c = new ResultsBarrelDiagram2D.BarrelConfiguration();
		// Each layout's root, staves, icons, background and bar are children of the barrel; the
		// stave sprites are 20 by 40 and all share one name.
		c.m_root = new GameObject("Barrel" + count);
		c.m_root.transform.parent = parent;
		c.m_staveSprite = new UISprite[count];
		c.m_iconSprite = new UISprite[count];
		c.m_staveLabel = new UILabel[0];
		for (int i = 0; i < count; i++)
		{
			c.m_staveSprite[i] = Widget<UISprite>("Stave", c.m_root.transform, 20, 40);
			c.m_iconSprite[i] = Widget<UISprite>("Icon", c.m_root.transform);
		}
		c.m_backgroundSprite = Widget<UISprite>("Background", c.m_root.transform);
		c.m_sustainabilityBar = new GameObject("Bar");
		c.m_sustainabilityBar.transform.parent = c.m_root.transform;
		Widget<UILabel>("SustainabilityVariable", c.m_sustainabilityBar.transform);
		return c;
	}

	public static void Frame()
	{
		EngineLoop.Frame();
	}

	public static void Stop()
	{
		EngineLoop.Reset();
	}

	// The screens at full size, e.g. "VideoScreen"; "" when none shows.
	public static string Shown()
	{
		// A screen counts as shown while its x scale is above 0.5, so a minimised screen at 0.3
		// does not; names are joined with commas in a fixed order.
		return string.Join(",", new string[] { "VideoScreen", "SlideScreen", "CodeScreen" }.Where(n => GameObject.Find(n).transform.localScale.x > 0.5f));
	}

	public static float Scale(string screen)
	{
		// The x scale alone, which the test compares with 0.3 and 1 after minimise and maximise.
		return GameObject.Find(screen).transform.localScale.x;
	}

	public static string Code()
	{
		return UnityEngine.Object.FindObjectOfType<CodeScreen>().m_codeLabel.text;
	}

	public static string Video()
	{
		VideoPlayer player = UnityEngine.Object.FindObjectOfType<VideoScreen>().m_videoPlayer;
		// The state and the video time rounded to whole seconds, e.g. "Playing 30", so seeks
		// compare as exact strings.
		return player.CurrentState + " " + Mathf.Round(player.VideoTime);
	}

	public static int Slide()
	{
		// Zero-based index of the slide on screen.
		return UnityEngine.Object.FindObjectOfType<SlideScreen>().CurrentSlideIndex;
	}

	// What the map shows: "<phase> <population> <year> <bar width>", and per marker "<name>:<team>".
	public static string Map()
	{
		RotundaSharedScreenWorldMap map = UnityEngine.Object.FindObjectOfType<RotundaSharedScreenWorldMap>();
		string text = map.CurrentTimePhase + " " + map.m_populationNumberTally.GetComponent<UILabel>().text + " " + map.m_dateNumberTally.GetComponent<UILabel>().text + " " + map.m_globalFoodProductionProgressBar.m_fillSprite.width;
		// Markers are ordered by name, and "Location " is stripped from each; a team name appears
		// only while the marker's contents panel is active, otherwise the entry ends at the colon.
		foreach (RotundaSharedScreenWorldMapLocation l in UnityEngine.Object.FindObjectsOfType<RotundaSharedScreenWorldMapLocation>().OrderBy(l => l.name))
		{
			text += " " + l.name.Replace("Location ", "") + ":" + (l.m_contentsPanel.gameObject.activeSelf ? l.m_userNameLabel.text : "");
		}
		return text;
	}
}

public class SharedScreenTests : EngineTest
{
	DisplayWorld m_display;

	public override void Dispose()
	{
		// Stops the display only if a test started one; the media folders are deleted in every
		// case.
		if (m_display != null)
		{
			m_display.Call("Stop");
		}
		Directory.Delete("videos", true);
		Directory.Delete("slides", true);
		base.Dispose();
	}

	public SharedScreenTests()
	{
		// The media that the shipped rotunda.xml / classroom.xml name, beside the display.
		Directory.CreateDirectory("videos");
		// The video file is empty; the 90 beside it matches the test's slider middle of 45 s and
		// its chapter seeks to 30 and 0.
		File.WriteAllText("videos/introduction.mp4", "");
		File.WriteAllText("videos/introduction.mp4.duration", "90");
		Directory.CreateDirectory("slides/introduction");
		// Two slides, so the next button stops at index 1.
		File.WriteAllText("slides/introduction/02.png", "png");
		File.WriteAllText("slides/introduction/01.png", "png");
	}

	void StartDisplay(bool rotunda)
	{
		// Each test gets a fresh context, so no display state carries over from another test.
		m_display = new DisplayWorld();
		m_display.Call("Start", rotunda);
	}

	T Display<T>(string query, params object[] args)
	{
		return (T)m_display.Call(query, args);
	}

	// Steps both worlds until the condition holds (game seconds of this world).
	void Until(Func<bool> condition, float seconds = 15f)
	{
		// The deadline uses this world's realtimeSinceStartup; missing it fails the test with the
		// limit in the message.
		float end = Time.realtimeSinceStartup + seconds;
		while (!condition())
		{
			Assert.True(Time.realtimeSinceStartup < end, "condition not reached in " + seconds + " s");
			// Each pass steps this world and then the display by one frame, and the 1 ms sleep
			// gives the loopback TCP traffic time to move between them.
			EngineLoop.Frame();
			if (m_display != null)
			{
				m_display.Call("Frame");
			}
			Thread.Sleep(1);
		}
	}

	void Run(float seconds)
	{
		float end = Time.realtimeSinceStartup + seconds;
		// Runs both worlds for a span of real time; the extra second keeps Until from failing as
		// the end is reached.
		Until(() => Time.realtimeSinceStartup >= end, seconds + 1f);
	}

	class Remote
	{
		public TeacherRemoteRoot root;
		public TeacherRemoteChangeRoomWindow window;
		public TeacherRemotePlaybackPanel panel;
		public TeacherRemoteContainer container;
		public TeacherRemoteToolBar toolBar;

		public List<TeacherRemoteContainerButton> Rows
		{
			// Counts only clones, so the prefab row under the container is left out.
			get { return container.GetComponentsInChildren<TeacherRemoteContainerButton>().Where(b => b.gameObject.name.Contains("Clone")).ToList(); }
		}
	}

	static T Child<T>(string name, Transform parent) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	// The teacher remote scene: room picker, playback panel, menu container and tool bar.
	static Remote BuildRemote()
	{
		Remote r = new Remote();
		// Built inactive so the remote's Awake calls wait until every field below is set.
		GameObject root = Inactive("TeacherRemoteRoot");
		r.window = Child<TeacherRemoteChangeRoomWindow>("ChangeRoomWindow", root.transform);
		r.window.m_rotundaInterfaceRoot = Child<Transform>("RotundaInterface", r.window.gameObject.transform).gameObject;
		r.window.m_classroomInterfaceRoot = Child<Transform>("ClassroomInterface", r.window.gameObject.transform).gameObject;
		r.window.m_rotundaButton = Child<UIImageButton>("RotundaButton", r.window.m_rotundaInterfaceRoot.transform);
		r.window.m_classroomButton = Child<UIImageButton>("ClassroomButton", r.window.m_classroomInterfaceRoot.transform);
		r.window.m_chooseRoomLabel = Child<UILabel>("ChooseRoom", r.window.gameObject.transform);
		r.window.m_syncingLabel = Child<UILabel>("Syncing", r.window.gameObject.transform);
		r.window.m_connectingSpinnerSprite = Child<UISprite>("Spinner", r.window.gameObject.transform);

		r.panel = Child<TeacherRemotePlaybackPanel>("PlaybackPanel", root.transform);
		// Each public UIImageButton field of the playback panel gets its own child named after the
		// field, so the stop, maximize, next, previous and other buttons all exist.
		foreach (FieldInfo f in typeof(TeacherRemotePlaybackPanel).GetFields().Where(f => f.FieldType == typeof(UIImageButton)))
		{
			f.SetValue(r.panel, Child<UIImageButton>(f.Name, r.panel.gameObject.transform));
		}
		r.panel.m_playButtonSprite = Child<UISprite>("Play", r.panel.m_playPauseButton.transform);
		r.panel.m_pauseButtonSprite = Child<UISprite>("Pause", r.panel.m_playPauseButton.transform);
		r.panel.m_playbackSlider = Child<UISlider>("Slider", r.panel.gameObject.transform);
		r.panel.m_playbackSlider.backgroundWidget = Child<UISprite>("SliderBackground", r.panel.m_playbackSlider.transform);
		r.panel.m_playbackSlider.backgroundWidget.width = 900;
		// Hooks the slider's change event to the panel, so setting m_playbackSlider.value in the
		// tests seeks on the display.
		r.panel.m_playbackSlider.onChange.Add(new EventDelegate(r.panel, "PlaybackSliderValueChanged"));
		// The video test expects three active clones of this marker on the slider.
		r.panel.m_chapterMarkerTemplate = Child<UISprite>("ChapterMarker", r.panel.m_playbackSlider.transform);

		r.container = Child<TeacherRemoteContainer>("Container", root.transform);
		r.container.gameObject.AddComponent<BoxCollider>();
		r.container.m_scrollView = Child<UIScrollView>("ScrollView", r.container.gameObject.transform);
		r.container.m_scrollView.gameObject.AddComponent<UIPanel>();
		r.container.m_headerPanel = Child<Transform>("Header", r.container.gameObject.transform).gameObject;
		r.container.m_headerLabel = Child<UILabel>("HeaderLabel", r.container.m_headerPanel.transform);
		r.container.m_buttonPrefab = Child<TeacherRemoteContainerButton>("Row", r.container.gameObject.transform);
		r.container.m_buttonPrefab.m_label = Child<UILabel>("Label", r.container.m_buttonPrefab.gameObject.transform);
		r.container.m_buttonPrefab.m_checkmarkSprite = Child<UISprite>("Check", r.container.m_buttonPrefab.gameObject.transform);
		r.toolBar = Child<TeacherRemoteToolBar>("ToolBar", root.transform);
		r.toolBar.m_container = r.container;

		// The root component is added last, once the window, panel and container exist.
		r.root = root.AddComponent<TeacherRemoteRoot>();
		r.root.m_changeRoomWindow = r.window;
		r.root.m_playbackPanel = r.panel;
		r.root.m_container = r.container;
		root.SetActive(true);
		// One frame so the remote's first Start and Update have run before any button is pressed.
		EngineLoop.Frame();
		return r;
	}

	static bool Showing(Component c)
	{
		// activeSelf ignores parents, so a widget counts as showing even under a hidden ancestor.
		return c.gameObject.activeSelf;
	}

	[Fact]
	public void ClassroomDisplaySendsItsConfigurationToTheRemoteThatConnects()
	{
		StartDisplay(false);
		Remote r = BuildRemote();
		Assert.True(Showing(r.window.m_chooseRoomLabel));
		// SendMessage calls the handler by name, as a click would.
		r.window.SendMessage("ClassroomButtonPressed");
		Assert.True(Showing(r.window.m_syncingLabel));
		// Rows appear only after the display's configuration has arrived; it lists one video.
		Until(() => r.Rows.Count == 1);
		Assert.Equal("Classroom / Videos", r.container.m_headerLabel.text);
		Assert.Equal("Introduction", r.Rows[0].m_label.text);
		// Grey means the video has not yet been played to its end.
		Assert.Equal("icon_check_grey", r.Rows[0].m_checkmarkSprite.spriteName);
	}

	Remote ConnectRemote(bool rotunda)
	{
		Remote r = BuildRemote();
		r.window.SendMessage(rotunda ? "RotundaButtonPressed" : "ClassroomButtonPressed");
		// Returns only after the remote holds its first menu from the display.
		Until(() => r.Rows.Count == 1);
		return r;
	}

	[Fact]
	public void RemoteDrivesVideoCodeAndSlidesOnTheDisplay()
	{
		StartDisplay(false);
		Remote r = ConnectRemote(false);
		TeacherRemotePlaybackPanel p = r.panel;

		// Pressing the row starts the video; while it plays, the slider, pause sprite, stop and
		// maximize buttons show.
		r.Rows[0].ButtonPressed(r.Rows[0].gameObject);
		Until(() => Display<string>("Shown") == "VideoScreen" && Showing(p.m_playbackSlider));
		Assert.True(Showing(p.m_pauseButtonSprite) && Showing(p.m_stopButton) && Showing(p.m_maximizeButton));
		Assert.Equal(3, p.m_playbackSlider.GetComponentsInChildren<UISprite>().Count(m => m.gameObject.activeSelf && m.name.Contains("Clone")));

		p.PauseResumeButtonPressed();
		// Paused: the play sprite shows and the slider stays hidden until playback resumes.
		Until(() => Display<string>("Video").StartsWith("Paused") && Showing(p.m_playButtonSprite));
		Assert.False(Showing(p.m_playbackSlider));
		p.PauseResumeButtonPressed();
		Until(() => Display<string>("Video").StartsWith("Playing") && Showing(p.m_playbackSlider));

		// Next chapter from the start is 30 s; from 30 s the previous is 0 (30 is within the 1 s margin).
		p.SeekNextButtonPressed();
		Until(() => Display<string>("Video") == "Playing 30");
		p.SeekPreviousButtonPressed();
		Until(() => Display<string>("Video") == "Playing 0");
		// Half of the 90 s video is 45 s.
		p.m_playbackSlider.value = 0.5f;
		Until(() => Display<string>("Video") == "Playing 45");

		p.MinimizeButtonPressed();
		// At 0.3 the video falls below the 0.5 threshold of Shown.
		Until(() => Display<float>("Scale", "VideoScreen") == 0.3f);
		p.MaximizeButtonPressed();
		Until(() => Display<float>("Scale", "VideoScreen") == 1f);
		p.StopButtonPressed();
		// Stop hides every screen and the stop button.
		Until(() => Display<string>("Shown") == "" && !Showing(p.m_stopButton));

		// Played to the end: the display hides it and the row gets its checkmark.
		r.Rows[0].ButtonPressed(r.Rows[0].gameObject);
		Until(() => Showing(p.m_playbackSlider));
		// 0.99 of 90 s seeks to just before the end, so the video runs out within the wait.
		p.m_playbackSlider.value = 0.99f;
		Until(() => r.Rows[0].m_checkmarkSprite.spriteName == "icon_check_green");
		Until(() => Display<string>("Shown") == "");

		// The tool bar handlers take a GameObject, and null is passed here.
		r.toolBar.CodeButtonPressed(null);
		Until(() => r.Rows.Count == 1);
		Assert.Equal("Classroom / Codes", r.container.m_headerLabel.text);
		r.Rows[0].ButtonPressed(r.Rows[0].gameObject);
		Until(() => Display<string>("Shown") == "CodeScreen" && Showing(p.m_stopButton));
		string code = Display<string>("Code");
		// The code is generated, so only its validity for a classroom is checked, in lower case.
		Assert.True(CodeGenerator.IsValidCode(Global.RoomType.Classroom, code.ToLower()), code);

		r.toolBar.SlidesButtonPressed(null);
		Until(() => r.Rows.Count == 1);
		r.Rows[0].ButtonPressed(r.Rows[0].gameObject);
		Until(() => Display<string>("Shown") == "SlideScreen" && Showing(p.m_nextButton));
		Assert.Equal(0, Display<int>("Slide"));
		Assert.False(Showing(p.m_previousButton));
		p.NextButtonPressed();
		// On the last slide Next hides and Previous shows.
		Until(() => Showing(p.m_previousButton) && !Showing(p.m_nextButton));
		Assert.Equal(1, Display<int>("Slide"));
		p.NextButtonPressed();
		// A further Next is pressed while hidden; a second later the index is still 1.
		Run(1f);
		Assert.Equal(1, Display<int>("Slide"));
		p.PreviousButtonPressed();
		Until(() => Display<int>("Slide") == 0);

		// Reset clears the finished videos on the display and the checkmarks on the remote.
		r.toolBar.VideoButtonPressed(null);
		Until(() => r.Rows.Count == 1);
		Assert.Equal("icon_check_green", r.Rows[0].m_checkmarkSprite.spriteName);
		p.ResetButtonPressed();
		// Reset greys the checkmark on the remote at once, with no frame in between.
		Assert.Equal("icon_check_grey", r.Rows[0].m_checkmarkSprite.spriteName);
		Run(0.5f);
		// Switching to Codes and back loads the video rows again; they stay grey, so the display
		// has cleared its finished list too.
		r.toolBar.CodeButtonPressed(null);
		r.toolBar.VideoButtonPressed(null);
		Until(() => r.Rows.Count == 1);
		Assert.Equal("icon_check_grey", r.Rows[0].m_checkmarkSprite.spriteName);
	}

	[Fact]
	public void RemoteTimesOutAfterTenSecondsWithoutADisplay()
	{
		// No display is started, so nothing answers the remote.
		Remote r = BuildRemote();
		r.window.SendMessage("RotundaButtonPressed");
		// Still syncing at 9.5 s; by 10.5 s the window is back to the room choice.
		Run(9.5f);
		Assert.True(Showing(r.window.m_syncingLabel));
		Run(1f);
		Assert.True(Showing(r.window.m_chooseRoomLabel) && Showing(r.window.m_rotundaButton));
		Assert.False(Showing(r.window.m_syncingLabel) || Showing(r.window.m_connectingSpinnerSprite));
		Assert.False(NetworkManager.Instance.IsConnectedToServer);
		Assert.False(Showing(r.container));
	}

	/// <summary>
	/// One finished stage as stored under m_stageData: twelve current and twelve maximum resource
	/// values and three active stave indices.
	/// </summary>
	const string KenyaStage = "{\"m_isStageComplete\":true,\"m_location\":1,\"m_stage\":0,\"m_sustainabilityScore\":500,\"m_timePhase\":1,"
		+ "\"m_currentResources\":[50,50,50,50,10000,50,50,50,50,50,50,50],\"m_maxResources\":[100,100,100,100,20000,100,100,100,100,100,100,100],\"m_activeStaves\":[0,4,8]}";

	static NetworkManager.TimePhaseData PhaseOnDevice()
	{
		// The device's copy of the server's Start-phase data, which the display sends back.
		return NetworkManager.Instance.GetServerDataOnClient().GetTimePhaseData(Global.RotundaFeedTheWorldTimePhase.Start);
	}

	[Fact]
	public void RotundaDisplayShowsTheTeamsBestBarrelAndSendsTheTimePhase()
	{
		StartDisplay(true);
		// Before any game connects: the tutorial phase, the starting population, the current year,
		// an empty bar and three empty markers.
		Assert.Equal("Tutorial 7,700,000,000 " + DateTime.Now.Year + " 0 Canada: India: Kenya:", Display<string>("Map"));
		// A student game with a finished Kenya stage of the Start phase in its save connects.
		File.WriteAllText(SavePath, "{\"m_userData\":{\"m_isLoggedIn\":true,\"m_firstName\":\"ada\"},\"m_offlineClientDataOnServer\":{\"m_name\":\"Ada\",\"m_stageData\":{\"Kenya_0\":" + KenyaStage + "}}}");
		NetworkManager.Instance.ConnectAs(NetworkManager.ConnectionType.RotundaGameClient);
		Until(() => Display<string>("Map").EndsWith("Kenya:Ada") && PhaseOnDevice().m_foodProductionProgress > 0f);
		// Eight more seconds move the display on to the Start phase and the next year.
		Run(8f);
		// 10000 food of the 20000 one team needs in the Start phase: half the 200-wide bar.
		Assert.Equal("Start 7,700,000,000 " + (DateTime.Now.Year + 1) + " 100 Canada: India: Kenya:Ada", Display<string>("Map"));
		Assert.Equal(0.5f, PhaseOnDevice().m_foodProductionProgress);
	}

	[Fact]
	public void StudentGameSendsItsNameAndStageToTheWorldMap()
	{
		StartDisplay(true);
		NetworkManager.Instance.ConnectAs(NetworkManager.ConnectionType.RotundaGameClient);
		Until(() => NetworkManager.Instance.IsConnectedToServer);
		// Passed to ClientToServer_SetStageData as the stage's resources.
		WorldResources resources = Add<WorldResources>("WorldResources");
		resources.SetValue(WorldResources.ResourceType.Social_FoodProduction, 5000f);
		StageAsset stage = new StageAsset();
		stage.m_timePhase = Global.RotundaFeedTheWorldTimePhase.Middle;
		// As the game sends them while playing and at the end of a stage.
		NetworkManager.Instance.ClientToServer_SetPlayerName("Grace");
		NetworkManager.Instance.ClientToServer_SetStageData(Global.RotundaLocation.India, 1, resources, stage, 300, new List<WorldResources.ResourceType> { WorldResources.ResourceType.Social_FoodProduction }, true);
		// A Middle-phase stage brings a larger population and a later year on the map, with the
		// name under India.
		Until(() => Display<string>("Map").StartsWith("Middle 8,500,000,000 2030") && Display<string>("Map").EndsWith("India:Grace Kenya:"));
	}

	[Fact]
	public void WalkthroughPlayerPlaysPausesAndStopsALocalFileAndTheFullScreenMovieReports()
	{
		// Inactive until the renderer is set, so the player's Awake sees it.
		GameObject go = Inactive("Video");
		go.AddComponent<AudioSource>();
		StreamedVideoPlayer player = go.AddComponent<StreamedVideoPlayer>();
		player.m_rendererTarget = go.AddComponent<MeshRenderer>();
		go.SetActive(true);
		// 2.5 s passes first, beyond the 2 s gap between plays noted in DisplayScene.Start, so the
		// first play is accepted and the second, right after it, refused.
		Run(2.5f);
		Assert.True(player.PlayVideoFromURL("videos/introduction.mp4"));
		Assert.False(player.PlayVideoFromURL("videos/introduction.mp4"));
		Until(() => player.IsPlaying);
		player.PauseOrResume();
		Assert.True(player.IsPaused);
		player.PauseOrResume();
		Assert.True(player.IsPlaying);
		player.StopPlayback();
		Assert.Equal(VideoPlayer.State.Stopped, player.CurrentState);

		bool? played = null;
		// The callback is expected to report false for this file; the wait ends as soon as it is
		// called with either value.
		VideoManager.PlayFullScreenMovie("videos/introduction.mp4", p => played = p);
		Until(() => played != null);
		Assert.False(played.Value);
	}
}
