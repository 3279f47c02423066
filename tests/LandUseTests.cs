/*
 * Runs the land-use questionnaire through the engine loop and checks what it shows. Scene builds
 * the root, interface and questionnaire by hand under an inactive root, and the page builders add
 * pages and templates to it. Begin then hands over the pages, activates the root and runs one
 * frame, so every builder call must come before it. Tests step frames with RunUntil and check
 * labels, visibility, carousel position, sounds and stored user data. The game tests go through
 * StartGame and Play, which steer the spinner with faked drags. The last test also changes screens
 * and reads the saved report file.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Mode = LandUseBottomToolBar.ModeType;
using Stake = LandUseBMPCard.StakeHolderType;

public class LandUseTests : EngineTest
{
	LandUseRoot m_root;
	LandUseInterface m_ui;
	LandUseQuestionnaire m_quiz;
	Transform m_templates;
	/// <summary>
	/// Natural, urban and agriculture slider panels, in that order: Pie binds its sliders to them
	/// by index, so slider 0 always drives the first slice.
	/// </summary>
	UIPanel[] m_sliderPanels = new UIPanel[3];

	// The LandUse scene part, inactive until Begin: root, interface (tallies, toolbar, slider
	// panels, info windows) and the questionnaire strip with its back/forward buttons.
	void Scene()
	{
		GameObject root = Inactive("LandUseRoot");
		m_root = root.AddComponent<LandUseRoot>();
		m_root.m_userName = Add<UILabel>("UserName", root.transform);
		m_ui = m_root.m_interface = Add<LandUseInterface>("Interface", root.transform);
		Transform ui = m_ui.gameObject.transform;
		m_ui.m_yearTally = Tally("Year", ui, false);
		m_ui.m_populationTally = Tally("Population", ui, true);
		// Year and population tallies are listed together as the interface's hideable counters.
		m_ui.m_year_population_ui_to_hide = new[] { m_ui.m_yearTally.gameObject, m_ui.m_populationTally.gameObject };
		m_ui.m_bottomToolBar = Add<LandUseBottomToolBar>("ToolBar", ui);
		m_ui.m_bottomToolBar.m_textLabel = Add<UILabel>("Text", m_ui.m_bottomToolBar.gameObject.transform);
		m_ui.m_bottomToolBar.m_hiddenOffset = new Vector3(0, -200, 0);
		m_ui.m_landSliderPanel = Add<UIPanel>("LandSlider", ui);
		m_ui.m_iceSliderPanel = Add<UIPanel>("IceSlider", ui);
		m_ui.m_waterSliderPanel = Add<UIPanel>("WaterSlider", ui);
		m_sliderPanels[0] = m_ui.m_naturalSliderPanel = Add<UIPanel>("NaturalSlider", ui);
		m_sliderPanels[1] = m_ui.m_urbanSliderPanel = Add<UIPanel>("UrbanSlider", ui);
		m_sliderPanels[2] = m_ui.m_agriSliderPanel = Add<UIPanel>("AgriSlider", ui);
		// Pie later fetches these with GetComponent<UISlider>, so each panel needs one before any
		// pie page is built.
		foreach (UIPanel p in m_sliderPanels)
			p.gameObject.AddComponent<UISlider>();
		m_ui.m_landInfoWindow = Info("LandInfo", ui);
		m_ui.m_iceInfoWindow = Info("IceInfo", ui);
		m_ui.m_waterInfoWindow = Info("WaterInfo", ui);
		m_ui.m_naturalInfoWindow = Info("NaturalInfo", ui);
		m_ui.m_urbanInfoWindow = Info("UrbanInfo", ui);
		m_ui.m_agricultureInfoWindow = Info("AgricultureInfo", ui);
		m_quiz = m_root.m_questionnaire = Add<LandUseQuestionnaire>("Questionnaire", root.transform);
		m_quiz.m_backButton = Button("Back", root.transform);
		m_quiz.m_forwardButton = Button("Forward", root.transform);
		// Page builders put their pie, stats and carousel templates here, under the root, and the
		// questionnaire gets this object as a one-element template array.
		m_templates = new GameObject("Templates").transform;
		m_templates.parent = root.transform;
		m_quiz.m_template = new[] { m_templates.gameObject };
		m_quiz.m_natualInput = Add<UIInput>("NaturalInput", root.transform);
		m_quiz.m_urbanInput = Add<UIInput>("UrbanInput", root.transform);
		m_quiz.m_agricultureInput = Add<UIInput>("AgricultureInput", root.transform);
	}

	/// <summary>
	/// Must run after Scene and after every page is built, because it assigns the page list and
	/// then activates the root; the single frame lets activation take effect before the test reads
	/// anything.
	/// </summary>
	void Begin(params LandUseQuestionnairePage[] pages)
	{
		m_quiz.m_pages = pages;
		m_root.gameObject.SetActive(true);
		EngineLoop.Frame();
	}

	/// <summary>
	/// Adds a page of type T under the questionnaire and links it to the root; the population is a
	/// plain digit string that the tally formats, e.g. "1600000000" is expected to show as
	/// "1,600,000,000".
	/// </summary>
	T Page<T>(int year, string population = "1000") where T : LandUseQuestionnairePage
	{
		T page = Add<T>("Page" + year, m_quiz.gameObject.transform);
		page.m_root = m_root;
		page.m_currentYear = year;
		page.m_currentPopulation = population;
		return page;
	}

	/// <summary>
	/// The noCommas flag is the inverse of the argument, so the year tally shows "1900" while the
	/// population tally groups its digits.
	/// </summary>
	static NumberTally Tally(string name, Transform parent, bool commas)
	{
		NumberTally tally = Add<UILabel>(name, parent).gameObject.AddComponent<NumberTally>();
		tally.m_isMoney = false;
		tally.m_noCommas = !commas;
		return tally;
	}

	/// <summary>
	/// The UIPanel gives the window an alpha, which InfoPopUpsOpenAndClose waits on to reach 1.
	/// </summary>
	static LandUseInfoWindow Info(string name, Transform parent)
	{
		LandUseInfoWindow window = Add<LandUseInfoWindow>(name, parent);
		window.gameObject.AddComponent<UIPanel>();
		return window;
	}

	static UIImageButton Button(string name, Transform parent)
	{
		UIImageButton button = Add<UIImageButton>(name, parent);
		button.target = button.gameObject.AddComponent<UISprite>();
		return button;
	}

	/// <summary>
	/// Every pie gets three slices with their own sprites; with sliders set it binds the three
	/// shared slider panels in order, otherwise its slider array is empty, as for small pies and
	/// the spinner.
	/// </summary>
	PieChart Pie(string name, Transform parent, bool sliders)
	{
		PieChart pie = Add<PieChart>(name, parent);
		pie.gameObject.AddComponent<UIPanel>();
		pie.m_slices = Enumerable.Range(0, 3).Select(i => new PieChart.Slice { m_sprite = Add<UISprite>("Slice" + i, pie.gameObject.transform) }).ToArray();
		pie.m_sliders = Enumerable.Range(0, sliders ? 3 : 0).Select(i => new PieChart.Slider { m_panel = m_sliderPanels[i], m_slider = m_sliderPanels[i].GetComponent<UISlider>() }).ToArray();
		return pie;
	}

	/// <summary>
	/// One title label and three percentage labels; Texts flattens them to title first, then the
	/// three percentages, e.g. "Actual", "25.0%", "4.0%", "71.0%".
	/// </summary>
	static PieChartStats Stats(string name, Transform parent)
	{
		PieChartStats stats = Add<PieChartStats>(name, parent);
		stats.gameObject.AddComponent<UIPanel>();
		stats.m_titleLabel = Add<UILabel>("Title", stats.gameObject.transform);
		stats.m_percentageLabel = Enumerable.Range(0, 3).Select(i => Add<UILabel>("Percent" + i, stats.gameObject.transform)).ToArray();
		return stats;
	}

	static string[] Texts(PieChartStats stats) { return new[] { stats.m_titleLabel.text }.Concat(stats.m_percentageLabel.Select(l => l.text)).ToArray(); }

	// A carousel window whose photo page is copied once per PageInfo.
	static LandUseTransitionWindow Carousel(string name, Transform parent)
	{
		LandUseTransitionWindow window = Add<LandUseTransitionWindow>(name, parent);
		Transform t = window.gameObject.transform;
		window.m_globalHeader = Add<UILabel>("GlobalHeader", t);
		window.m_globalBody = Add<UILabel>("GlobalBody", t);
		window.m_scrollView = Add<UIScrollView>("ScrollView", t);
		// Each copy of this page keeps Photo, Header and Label children by name; the first test
		// finds "Header" on the second copy.
		window.m_pageTemplate = new GameObject("Photo page");
		window.m_pageTemplate.transform.parent = window.m_scrollView.transform;
		Add<UISprite>("Photo", window.m_pageTemplate.transform);
		Add<UILabel>("Header", window.m_pageTemplate.transform);
		Add<UILabel>("Label", window.m_pageTemplate.transform);
		return window;
	}

	/// <summary>
	/// Each title becomes one PageInfo with the same string as title, text and sprite name, so copy
	/// i of the photo page should carry titles[i].
	/// </summary>
	LandUseQuestionnaireTransitionPage TransitionPage(int year, string population, Mode mode, string toolbarText, params string[] titles)
	{
		LandUseQuestionnaireTransitionPage page = Page<LandUseQuestionnaireTransitionPage>(year, population);
		page.m_windowTemplate = Carousel("Carousel", m_templates);
		page.m_pageInfo = titles.Select(t => new LandUseQuestionnaireTransitionPage.PageInfo { m_title = t, m_text = t, m_spriteName = t }).ToArray();
		page.m_bottomToolBarMode = mode;
		page.m_bottomToolBarText = toolbarText;
		return page;
	}

	/// <summary>
	/// The large pie has sliders for the guess, while the small template has none; the guess button
	/// sits on the page itself.
	/// </summary>
	LandUseQuestionnairePieChartPage PiePage(int year)
	{
		LandUseQuestionnairePieChartPage page = Page<LandUseQuestionnairePieChartPage>(year);
		page.m_pieChartTemplate = Pie("Pie", m_templates, true);
		page.m_pieChartSmallTemplate = Pie("SmallPie", m_templates, false);
		page.m_pieChartStatsTemplate = Stats("Stats", m_templates);
		page.m_guessButton = Button("Guess", page.gameObject.transform);
		return page;
	}

	/// <summary>
	/// Open-ended pages always use year 2000; required sets the minimum answer length and acceptAny
	/// allows any non-empty answer instead.
	/// </summary>
	LandUseQuestionnaireOpenEndedQuestionPage OpenPage(int required, bool acceptAny)
	{
		LandUseQuestionnaireOpenEndedQuestionPage page = Page<LandUseQuestionnaireOpenEndedQuestionPage>(2000);
		page.m_numRequiredCharacters = required;
		page.m_acceptAnyNonEmptyString = acceptAny;
		page.m_submitButton = Button("Submit", page.gameObject.transform);
		page.m_input = Add<UIInput>("Input", page.gameObject.transform);
		page.m_charactersRemainingLabel = Add<UILabel>("Remaining", page.gameObject.transform);
		return page;
	}

	/// <summary>
	/// Every game page is year 2050 and adds one card per stakeholder, in the order given.
	/// </summary>
	LandUseQuestionnaireBMPGamePage GamePage(params Stake[] cards)
	{
		LandUseQuestionnaireBMPGamePage page = Page<LandUseQuestionnaireBMPGamePage>(2050);
		Transform t = page.gameObject.transform;
		// The camera is created with no parent, so it sits outside the inactive root; SpinTo
		// converts the spinner position through it.
		Add<UICamera>("UICamera", null).gameObject.AddComponent<Camera>();
		page.m_preGameInfoWindow = Info("PreGame", t);
		page.m_postGameInfoWindow = Info("PostGame", t);
		page.m_pieChart = Pie("Spinner", t, false);
		// Collider and spin input let the spinner receive the drag messages that SpinTo sends.
		page.m_pieChart.gameObject.AddComponent<BoxCollider>();
		page.m_pieChart.gameObject.AddComponent<LandUseSpinInput>();
		page.m_bmpCenterPanel = Add<UIPanel>("Center", t);
		page.m_ScrollSpeedLabel = Add<UILabel>("Speed", t);
		page.m_GameDurationLabel = Add<UILabel>("Duration", t);
		page.m_BestTimeLabel = Add<UILabel>("BestTime", t);
		page.m_BestSpeedLabel = Add<UILabel>("BestSpeed", t);
		page.m_FinalGameTimeLabel = Add<UILabel>("FinalTime", t);
		page.m_FinalGameSpeedLabel = Add<UILabel>("FinalSpeed", t);
		// Sounds looks up played audio by these clip names, as "Audio: Correct" and "Audio:
		// Incorrect".
		page.m_correctAudioClip = new AudioClip { name = "Correct", length = 1000 };
		page.m_incorrectAudioClip = new AudioClip { name = "Incorrect", length = 1000 };
		foreach (Stake stake in cards)
		{
			LandUseBMPCard card = Add<LandUseBMPCard>("Card " + stake, t);
			card.gameObject.AddComponent<UISprite>();
			card.m_stakeholderType = stake;
		}
		return page;
	}

	// Starts a game of the given cards at 3x: the pre-game window is closed by the user.
	LandUseQuestionnaireBMPGamePage StartGame(params Stake[] cards)
	{
		Scene();
		LandUseQuestionnaireBMPGamePage game = GamePage(cards);
		Begin(game);
		Assert.True(Shown(game.m_preGameInfoWindow));
		// Called twice, after which the speed label is expected to read "Speed: 3x".
		game.FasterScrolling();
		game.FasterScrolling();
		game.m_preGameInfoWindow.CloseButtonPressed(null);
		// The extra frame after the window closes lets the game start before the caller plays.
		RunUntil(() => !Shown(game.m_preGameInfoWindow));
		EngineLoop.Frame();
		return game;
	}

	// Drags round the spinner from straight up, so that it ends at the given rotation.
	static void SpinTo(PieChart pie, float z)
	{
		// Screen position of the spinner centre; the touch points below circle it at a radius of
		// 100 pixels.
		Vector3 c = UICamera.mainCamera.WorldToScreenPoint(pie.transform.position);
		// Turn needed from the current rotation to z, in radians; e.g. from 0 to 120 it is -120
		// degrees.
		float a = (pie.transform.localEulerAngles.z - z) * Mathf.Deg2Rad;
		UICamera.currentTouch.pos = new Vector2(c.x, c.y + 100);
		pie.SendMessage("OnDragStart");
		// Measured clockwise from straight up: with a at -120 degrees, sin is about -0.87 and cos
		// is -0.5, so the touch moves to (c.x - 86.6, c.y - 50).
		UICamera.currentTouch.pos = new Vector2(c.x + 100 * Mathf.Sin(a), c.y + 100 * Mathf.Cos(a));
		// The delta is zero, so only the touch position differs between the two messages.
		pie.SendMessage("OnDrag", Vector2.zero);
	}

	/// <summary>
	/// Agriculture maps to 120, Urban to 240 and every other value, Natural included, to 0, the
	/// same pairs SpinnerAngleChoosesTheStakeholder checks.
	/// </summary>
	static float Angle(Stake stake) { return stake == Stake.Agriculture ? 120 : stake == Stake.Urban ? 240 : 0; }

	// Each frame the spinner points at the next unmatched card before the centre (or at `hold`
	// until a wrong card has gone by), until the post-game window shows.
	static void Play(LandUseQuestionnaireBMPGamePage game, Stake hold = Stake.None)
	{
		// Inactive cards are included so that cards not shown yet are still found once they
		// arrive.
		LandUseBMPCard[] cards = game.GetComponentsInChildren<LandUseBMPCard>(true);
		// At most 3000 frames; if the post-game window has not appeared by then, the assert below
		// fails.
		for (int frame = 0; frame < 3000 && !Shown(game.m_postGameInfoWindow); frame++)
		{
			// Candidates lie on the row y == 0 with x at most 15, and the one with the largest x
			// wins; cards at x -300, 10 and 40 give the card at 10.
			LandUseBMPCard next = cards.Where(c => c.transform.localPosition.y == 0 && c.transform.localPosition.x <= 15).OrderBy(c => -c.transform.localPosition.x).FirstOrDefault();
			if (next != null)
				SpinTo(game.m_pieChart, Angle(hold != Stake.None && Sounds("Incorrect") == 0 ? hold : next.m_stakeholderType));
			EngineLoop.Frame();
		}
		Assert.True(Shown(game.m_postGameInfoWindow));
	}

	static int Sounds(string clip)
	{
		Transform t = AudioManager.Instance.gameObject.transform;
		// Counts AudioManager children named "Audio: " plus the clip, one per sound that has been
		// played and still exists.
		return Enumerable.Range(0, t.childCount).Count(i => t.GetChild(i).name == "Audio: " + clip);
	}

	static bool Shown(Component c) { return c.gameObject.activeInHierarchy; }
	string Year { get { return m_ui.m_yearTally.GetComponent<UILabel>().text; } }
	string Population { get { return m_ui.m_populationTally.GetComponent<UILabel>().text; } }
	/// <summary>
	/// Page n sits at x = -1024 * n, so At(2) holds when x is within 0.5 of -2048.
	/// </summary>
	bool At(int page) { return Math.Abs(m_quiz.transform.localPosition.x + 1024 * page) < 0.5f; }
	void Forward() { m_quiz.ForwardButtonPressed(m_quiz.m_forwardButton.gameObject); }
	void Back() { m_quiz.BackButtonPressed(m_quiz.m_backButton.gameObject); }

	static void GoTo(ScreenManager.ScreenType screen)
	{
		ScreenManager.Instance.LoadAndChangeScreen(screen);
		RunUntil(() => ScreenManager.Instance.CurrentScreenType == screen);
	}

	[Fact]
	public void LessonPagesUnlockSlideAndSetTalliesAndToolbar()
	{
		Scene();
		// The intro has two photo pages, Land and Water; the second page hides the toolbar.
		LandUseQuestionnaireTransitionPage intro = TransitionPage(1900, "1600000000", Mode.Text, "Swipe to read", "Land", "Water");
		LandUseQuestionnaireTransitionPage next = TransitionPage(2000, "6100000000", Mode.Hidden, "", "Ice");
		Begin(intro, next);
		RunUntil(() => Year == "1900" && Population == "1,600,000,000");
		LandUseTransitionWindow carousel = intro.GetComponentInChildren<LandUseTransitionWindow>();
		Assert.Equal("Water", carousel.m_scrollView.transform.GetChild(1).Find("Header").GetComponent<UILabel>().text);
		Assert.True(Shown(m_ui.m_bottomToolBar));
		Assert.Equal("Swipe to read", m_ui.m_bottomToolBar.m_textLabel.text);
		Assert.False(Shown(m_quiz.m_forwardButton));
		Assert.False(Shown(m_quiz.m_backButton));

		// Before the photos are read, Forward must leave the questionnaire on page 0.
		Forward();
		EngineLoop.Frame();
		Assert.True(At(0));

		// Sliding the scroll view to x -450 is expected to count as reading the photos, after
		// which the forward button appears.
		carousel.m_scrollView.transform.localPosition = new Vector3(-450, 0, 0);
		RunUntil(() => Shown(m_quiz.m_forwardButton));
		Forward();
		// Moving on deactivates the intro and sets the year and population from the second page.
		RunUntil(() => At(1) && !intro.gameObject.activeSelf && Year == "2000" && Population == "6,100,000,000");
		Assert.True(Shown(m_quiz.m_backButton));
		RunUntil(() => !Shown(m_ui.m_bottomToolBar));

		// Going back restores the first page's year and its text toolbar.
		Back();
		RunUntil(() => At(0) && Year == "1900" && Shown(m_ui.m_bottomToolBar));
	}

	[Fact]
	public void PagesUnlockOnlyUpToTheOneAfterTheLastCompleted()
	{
		Scene();
		LandUseQuestionnairePage[] pages = { Page<LandUseQuestionnairePage>(1900), Page<LandUseQuestionnairePage>(2000), Page<LandUseQuestionnairePage>(2050) };
		Begin(pages);
		// Completing page 0 unlocks only page 1, so a second Forward from page 1 must leave it
		// there after a full second.
		m_quiz.PageCompleted(pages[0]);
		Assert.True(Shown(m_quiz.m_forwardButton));
		Forward();
		RunUntil(() => At(1));
		Assert.False(Shown(m_quiz.m_forwardButton));
		Forward();
		EngineLoop.Run(1);
		Assert.True(At(1));

		// Unlocking is kept when going back, and completing the last page unlocks no further.
		Back();
		RunUntil(() => At(0));
		Forward();
		RunUntil(() => At(1));
		// Completing the last page while on page 1 opens it, and on the last page the forward
		// button stays hidden.
		m_quiz.PageCompleted(pages[2]);
		Forward();
		RunUntil(() => At(2) && Year == "2050");
		Assert.False(Shown(m_quiz.m_forwardButton));
	}

	[Fact]
	public void PieGuessShowsYourGuessBesideTheActualChart()
	{
		Scene();
		LandUseQuestionnairePieChartPage page = PiePage(1900);
		Begin(page, Page<LandUseQuestionnairePage>(2000));
		Assert.True(Shown(m_sliderPanels[0]) && Shown(m_ui.m_bottomToolBar));
		EngineLoop.Frame();
		Assert.False(Shown(page.m_guessButton));

		// The expected guess matches 0.8, 0.5 and 0.5 taken as shares of their sum 1.8: 44.4%,
		// 27.8% and 27.8%.
		m_sliderPanels[0].GetComponent<UISlider>().value = 0.8f;
		RunUntil(() => Shown(page.m_guessButton));
		page.GuessButtonPressed(page.m_guessButton.gameObject);
		// After the guess the sliders hide and the forward button unlocks.
		RunUntil(() => Shown(m_quiz.m_forwardButton) && !Shown(m_sliderPanels[0]));

		PieChartStats[] stats = page.GetComponentsInChildren<PieChartStats>();
		Assert.Equal(new[] { "Your Guess", "44.4%", "27.8%", "27.8%" }, Texts(stats[0]));
		Assert.Equal(new[] { "Actual", "25.0%", "4.0%", "71.0%" }, Texts(stats[1]));
		// Skip(1) drops the large pie, leaving the small guess and actual pies; the guess is
		// expected 400 units to the left.
		PieChart[] small = page.GetComponentsInChildren<PieChart>().Skip(1).ToArray();
		Assert.Equal(-400f, small[0].transform.localPosition.x - small[1].transform.localPosition.x, 1);
		EngineLoop.Run(3);
		// After three seconds the actual pie's first slice is expected to be filled to its 25%
		// share.
		Assert.Equal(0.25f, small[1].m_slices[0].m_sprite.fillAmount, 2);
	}

	[Fact]
	public void OpenEndedSubmitAppearsOnceTheAnswerQualifiesAndMovesOn()
	{
		Scene();
		LandUseQuestionnaireOpenEndedQuestionPage page = OpenPage(10, false);
		Begin(page, Page<LandUseQuestionnairePage>(2050));
		EngineLoop.Frame();
		Assert.False(Shown(page.m_submitButton));

		// Fifteen characters, above the minimum of 10, so the submit button must appear.
		page.m_input.value = "Parks and trees";
		EngineLoop.Frame();
		Assert.True(Shown(page.m_submitButton));
		page.SubmitButtonPressed(page.m_submitButton.gameObject);
		RunUntil(() => At(1) && Year == "2050");
		Assert.True(Shown(m_quiz.m_backButton));
	}

	/// <summary>
	/// Nine characters fail and ten pass a minimum of 10; with acceptAny an empty answer fails and
	/// one character passes.
	/// </summary>
	[Theory]
	[InlineData(false, "123456789", false)]
	[InlineData(false, "1234567890", true)]
	[InlineData(true, "", false)]
	[InlineData(true, "a", true)]
	public void OpenEndedLengthRule(bool acceptAny, string answer, bool accepted)
	{
		Scene();
		LandUseQuestionnaireOpenEndedQuestionPage page = OpenPage(10, acceptAny);
		Begin(page);
		page.m_input.value = answer;
		EngineLoop.Frame();
		Assert.Equal(accepted, Shown(page.m_submitButton));
		// Green marks an accepted answer and red one that still falls short.
		Assert.Equal(accepted ? Color.green : Color.red, page.m_charactersRemainingLabel.color);
		// With acceptAny the label only shows while the answer is empty; otherwise it counts
		// characters, e.g. "Minimum characters: 9/10".
		if (acceptAny)
			Assert.Equal(!accepted, Shown(page.m_charactersRemainingLabel));
		else
			Assert.Equal("Minimum characters: " + answer.Length + "/10", page.m_charactersRemainingLabel.text);
	}

	[Fact]
	public void InfoPopUpsOpenAndClose()
	{
		Scene();
		Begin(Page<LandUseQuestionnairePage>(1900));
		LandUseInfoWindow[] windows = { m_ui.m_landInfoWindow, m_ui.m_iceInfoWindow, m_ui.m_waterInfoWindow, m_ui.m_naturalInfoWindow, m_ui.m_urbanInfoWindow, m_ui.m_agricultureInfoWindow };
		string[] categories = { "Land", "Ice", "Water", "Natural", "Urban", "Agriculture" };
		for (int i = 0; i < windows.Length; i++)
		{
			Assert.False(Shown(windows[i]));
			// The handler name is built from the category, e.g. "IceInfoButtonPressed".
			m_ui.SendMessage(categories[i] + "InfoButtonPressed", m_ui.gameObject);
			// Waits for the fade-in to reach full alpha; the window is expected to count as modal
			// while open and not after closing.
			RunUntil(() => windows[i].GetComponent<UIPanel>().alpha == 1f);
			Assert.True(Window.ModalWindowsActive);
			windows[i].CloseButtonPressed(null);
			RunUntil(() => !Shown(windows[i]));
			Assert.False(Window.ModalWindowsActive);
		}
	}

	[Fact]
	public void StakeholderIntroOpensTheThreeWindowsInOrderThenContinue()
	{
		Scene();
		LandUseQuestionnaireBMPTransitionPage page = Page<LandUseQuestionnaireBMPTransitionPage>(2050);
		Transform t = page.gameObject.transform;
		// All three stakeholders share one single-page PageInfo array.
		page.m_naturalPageInfo = page.m_urbanPageInfo = page.m_agriculturePageInfo = new[] { new LandUseQuestionnaireBMPTransitionPage.PageInfo { m_title = "Practices" } };
		LandUseTransitionWindow[] windows = new LandUseTransitionWindow[3];
		UIImageButton[] buttons = new UIImageButton[3];
		UISprite[] checks = new UISprite[3];
		for (int i = 0; i < 3; i++)
		{
			windows[i] = Carousel("Stakeholder" + i, t);
			windows[i].gameObject.AddComponent<Window>();
			buttons[i] = Button("Button" + i, t);
			checks[i] = Add<UISprite>("Check" + i, t);
		}
		page.m_naturalWindow = windows[0]; page.m_urbanWindow = windows[1]; page.m_agricultureWindow = windows[2];
		page.m_naturalButton = buttons[0]; page.m_urbanButton = buttons[1]; page.m_agricultureButton = buttons[2];
		page.m_naturalCheckmark = checks[0]; page.m_urbanCheckmark = checks[1]; page.m_agricultureCheckmark = checks[2];
		page.m_continueButton = Button("Continue", t);
		Begin(page, Page<LandUseQuestionnairePage>(2100));

		string[] presses = { "NaturalButtonPressed", "UrbanButtonPressed", "AgricultureButtonPressed" };
		for (int i = 0; i < 3; i++)
		{
			RunUntil(() => Shown(buttons[i]));
			// Only one stakeholder button is expected to show at a time, in order natural, urban,
			// agriculture.
			Assert.Single(buttons, b => Shown(b));
			page.SendMessage(presses[i], buttons[i].gameObject);
			RunUntil(() => windows[i].SeenAllPages);
			// The checkmark only appears, fully faded in, after the read window is closed.
			Assert.False(Shown(checks[i]));
			windows[i].CloseButtonPressed(null);
			RunUntil(() => Shown(checks[i]) && checks[i].alpha == 1f);
		}
		// After all three, only Continue moves on: the stakeholder buttons hide and the forward
		// button stays hidden.
		RunUntil(() => Shown(page.m_continueButton));
		Assert.DoesNotContain(buttons, b => Shown(b));
		Assert.False(Shown(m_quiz.m_forwardButton));
		page.ContinueButtonPressed(page.m_continueButton.gameObject);
		RunUntil(() => At(1) && Year == "2100");
	}

	[Fact]
	public void MatchingGameScoresCardsAndShowsTheResults()
	{
		LandUseQuestionnaireBMPGamePage game = StartGame(Stake.Natural, Stake.Urban);
		Assert.Equal("Speed: 3x", game.m_ScrollSpeedLabel.text);
		// Holding on Agriculture makes the first answer wrong; one Incorrect and two Correct
		// sounds are then expected.
		Play(game, Stake.Agriculture);

		Assert.Equal(1, Sounds("Incorrect"));
		Assert.Equal(2, Sounds("Correct"));
		Assert.Matches(@"^Time: 0:\d\d$", game.m_FinalGameTimeLabel.text);
		Assert.Equal("3.0x", game.m_FinalGameSpeedLabel.text);
		Assert.Matches(@"^Your best time is 0:\d\d$", game.m_BestTimeLabel.text);
		Assert.Equal("Your highest average speed is 3.0x", game.m_BestSpeedLabel.text);
		// The stored best speed becomes the 3x speed the game was started at.
		Assert.Equal(3f, StorageManager.Instance.GetUserData().m_landUseData.m_bestSpeed);
		// The cards are expected to be removed once the results show.
		RunUntil(() => game.GetComponentsInChildren<LandUseBMPCard>().Length == 0);
	}

	[Theory]
	[InlineData(120f, Stake.Agriculture)]
	[InlineData(240f, Stake.Urban)]
	[InlineData(0f, Stake.Natural)]
	public void SpinnerAngleChoosesTheStakeholder(float angle, Stake stake)
	{
		LandUseQuestionnaireBMPGamePage game = StartGame(stake);
		// With a single card, one drag to its angle should finish the game with a correct answer.
		SpinTo(game.m_pieChart, angle);
		RunUntil(() => Shown(game.m_postGameInfoWindow));
		Assert.Equal(1, Sounds("Correct"));
		Assert.Equal(0, Sounds("Incorrect"));
	}

	// A stored best is replaced only by a shorter time or a higher average speed.
	[Theory]
	[InlineData(600, 9f, false, "0:00", "9.0x")]
	[InlineData(1, 2f, true, "0:01", "3.0x")]
	public void BestTimeAndSpeedAreKept(double bestTime, float bestSpeed, bool slowRun, string time, string speed)
	{
		StorageManager.UserData user = StorageManager.Instance.GetUserData();
		user.m_landUseData.m_bestTime = bestTime;
		user.m_landUseData.m_bestSpeed = bestSpeed;
		LandUseQuestionnaireBMPGamePage game = StartGame(Stake.Urban);
		if (slowRun)
			Thread.Sleep(1100);
		Play(game);
		Assert.Equal("Your best time is " + time, game.m_BestTimeLabel.text);
		Assert.Equal("Your highest average speed is " + speed, game.m_BestSpeedLabel.text);
		// "0:" plus "0:01" parses as 0:0:01, i.e. 1 second, compared with the stored time floored
		// to whole seconds.
		Assert.Equal(TimeSpan.Parse("0:" + time).TotalSeconds, Math.Floor(user.m_landUseData.m_bestTime));
	}

	[Fact]
	public void FinishSavesTheReportAndGoesToLanding()
	{
		// Builds the full app and reaches the LandUse screen through the login screen before
		// adding the test scene.
		FirstScene.Build();
		RunUntil(() => ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.Login);
		GoTo(ScreenManager.ScreenType.LandUse);
		Scene();
		// Setting the questionnaire's own 1900 and 2000 fields lets the saved report include these
		// pages' guesses.
		LandUseQuestionnairePieChartPage pie1900 = m_quiz.m_1900NaturalUrbanAgriculturePieChartPage = PiePage(1900);
		LandUseQuestionnairePieChartPage pie2000 = m_quiz.m_2000NaturalUrbanAgriculturePieChartPage = PiePage(2000);
		LandUseQuestionnaireOpenEndedQuestionPage natural = OpenPage(1, true);
		// The questionnaire reads its natural answer from this page's input, so the submitted text
		// reaches the report.
		m_quiz.m_natualInput = natural.m_input;
		LandUseQuestionnaireBMPComparisonPage compare = Page<LandUseQuestionnaireBMPComparisonPage>(2050);
		Transform t = compare.gameObject.transform;
		compare.m_withPieChart = Pie("With", t, false);
		compare.m_withoutPieChart = Pie("Without", t, false);
		compare.m_withPieChartStats = Stats("WithStats", t);
		compare.m_withoutPieChartStats = Stats("WithoutStats", t);
		compare.m_messageLabels = new UILabel[2];
		for (int i = 0; i < 2; i++)
		{
			compare.m_messageLabels[i] = Add<UILabel>("Message" + i, t);
			// Each message label carries a Check sprite and a Continue button as children.
			Add<UISprite>("Check", compare.m_messageLabels[i].transform);
			Add<UIButton>("Continue", compare.m_messageLabels[i].transform);
		}
		Begin(pie1900, pie2000, natural, compare);

		UISlider[] sliders = m_sliderPanels.Select(p => p.GetComponent<UISlider>()).ToArray();
		sliders[0].value = 0.8f;
		RunUntil(() => Shown(pie1900.m_guessButton));
		pie1900.GuessButtonPressed(null);
		RunUntil(() => Shown(m_quiz.m_forwardButton));
		Forward();
		RunUntil(() => At(1));
		// With slider 2 at 1, the 2000 guess is expected to be 25, 25 and 50 percent, as the
		// report checks below.
		sliders[2].value = 1f;
		RunUntil(() => Shown(pie2000.m_guessButton));
		pie2000.GuessButtonPressed(null);
		RunUntil(() => Shown(m_quiz.m_forwardButton));
		Forward();
		RunUntil(() => At(2));
		natural.m_input.value = "Keep the wetlands";
		EngineLoop.Frame();
		natural.SubmitButtonPressed(null);
		RunUntil(() => At(3) && Shown(compare.m_messageLabels[0]));

		// The with and without charts are expected to carry fixed 2050 splits, titled by year.
		Assert.Equal(new[] { "2050", "83.0%", "0.1%", "17.0%" }, Texts(compare.m_withPieChartStats));
		Assert.Equal(new[] { "2050", "62.0%", "0.4%", "38.0%" }, Texts(compare.m_withoutPieChartStats));
		Assert.False(Shown(compare.m_messageLabels[1]));
		// Continue on the first message is expected to hide it and show the second.
		compare.ContinueButtonPressed(compare.m_messageLabels[0].gameObject);
		RunUntil(() => Shown(compare.m_messageLabels[1]) && !Shown(compare.m_messageLabels[0]));

		compare.FinishButtonPressed(null);
		RunUntil(() => ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.Landing);
		// The report is read back from the JSON save file under m_reportData.
		JToken report = JObject.Parse(File.ReadAllText(SavePath))["m_reportData"]["m_landUseReportData"];
		Assert.True((bool)report["m_isComplete"]);
		Assert.Equal("Keep the wetlands", (string)report["m_naturalAnswer"]);
		// Each list holds the three guessed shares followed by the three actual ones, rounded to
		// one decimal place before comparing.
		Assert.Equal(new[] { 44.4f, 27.8f, 27.8f, 25f, 4f, 71f }, report["m_1900NaturalUrbanAgricultureGuessAndActual"].Select(v => (float)Math.Round((float)v, 1)));
		Assert.Equal(new[] { 25f, 25f, 50f, 25f, 4f, 71f }, report["m_2000NaturalUrbanAgricultureGuessAndActual"].Select(v => (float)Math.Round((float)v, 1)));
	}
}
