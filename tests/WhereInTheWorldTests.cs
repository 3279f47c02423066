/*
 * Builds the quiz's object tree in code, component by component, then adds questions as children
 * of a Questions node and plays them by clicking buttons, setting inputs and faking drags,
 * checking labels and the save file. BuildScene must run first: it fills m_root, m_q and
 * m_questions, which every other helper reads. Begin activates the root and waits until a question
 * or the results window is up. Answer helpers then act on whichever template m_q reports as
 * current, and SubmitAndNext moves on. Time advances through EngineLoop frames and RunUntil.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The Where in the World quiz, run through its root and questionnaire as the "WhereInTheWorld"
// scene holds them: the root, questionnaire and templates share one banner, clock and results
// window, as the scene wires them.
public class WhereInTheWorldTests : EngineTest
{
	WhereInTheWorldRoot m_root;
	WhereInTheWorldQuestionnaire m_q;
	/// <summary>
	/// Parent of every question; its child count gives each new question its number.
	/// </summary>
	GameObject m_questions;

	/// <summary>
	/// Only the name is set; the clip carries no samples.
	/// </summary>
	static AudioClip Clip(string name) { return new AudioClip { name = name }; }

	static GameObject Node(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		// Parenting keeps each node under the root, so transform.Find, GetComponentsInChildren and
		// the root's active state all reach it.
		go.transform.parent = parent.transform;
		return go;
	}

	static T Node<T>(GameObject parent, string name) where T : Component { return Node(parent, name).AddComponent<T>(); }

	// An object with its own UIPanel, as every template and window has.
	static T Panel<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = Node(parent, name);
		go.AddComponent<UIPanel>();
		return go.AddComponent<T>();
	}

	/// <summary>
	/// The Background sprite is the image target the button needs; the UIButtonMessage sends the
	/// named function to the target object when the button is clicked.
	/// </summary>
	static UIImageButton Button(GameObject parent, string name, GameObject target, string function)
	{
		UIImageButton b = Node<UIImageButton>(parent, name);
		b.target = Node<UISprite>(b.gameObject, "Background");
		UIButtonMessage m = b.gameObject.AddComponent<UIButtonMessage>();
		m.target = target;
		m.functionName = function;
		return b;
	}

	static NumberTally Tally(GameObject parent, string name)
	{
		// The NumberTally sits on the label's object, because Score and the results test read the
		// UILabel from the same GameObject.
		NumberTally t = Node<UILabel>(parent, name).gameObject.AddComponent<NumberTally>();
		t.m_isMoney = false;
		return t;
	}

	static PieChart Chart(GameObject parent, string name)
	{
		PieChart c = Panel<PieChart>(parent, name);
		// Three slices, one per percentage label in Stats and per slider in Sliders.
		c.m_slices = new PieChart.Slice[3];
		for (int i = 0; i < 3; i++)
			c.m_slices[i] = new PieChart.Slice { m_sprite = Node<UISprite>(c.gameObject, "Slice" + i) };
		// Left empty here; the two full-size land-use charts get their sliders after the land use
		// template exists.
		c.m_sliders = new PieChart.Slider[0];
		return c;
	}

	// A slider panel per slice, outside the chart.
	static PieChart.Slider[] Sliders(GameObject parent, params string[] names)
	{
		PieChart.Slider[] sliders = new PieChart.Slider[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			UIPanel p = Node<UIPanel>(parent, names[i]);
			// The slider panels are children of the given parent rather than of the chart, which
			// is why the land use template can hand them out as its own slider panels.
			sliders[i] = new PieChart.Slider { m_panel = p, m_slider = p.gameObject.AddComponent<UISlider>() };
		}
		return sliders;
	}

	static PieChartStats Stats(GameObject parent, string name)
	{
		PieChartStats s = Panel<PieChartStats>(parent, name);
		s.m_titleLabel = Node<UILabel>(s.gameObject, "Title");
		// One percentage label per slice, indexed like the slices; the land-use test reads entries
		// 0 and 2.
		s.m_percentageLabel = new[] { Node<UILabel>(s.gameObject, "P0"), Node<UILabel>(s.gameObject, "P1"), Node<UILabel>(s.gameObject, "P2") };
		return s;
	}

	static WhereInTheWorldFillBlankTemplate.Blank[] Blanks(GameObject parent, string name)
	{
		// Two blanks, matching the two answers every FB question has.
		WhereInTheWorldFillBlankTemplate.Blank[] blanks = new WhereInTheWorldFillBlankTemplate.Blank[2];
		for (int i = 0; i < 2; i++)
		{
			UIPanel p = Node<UIPanel>(parent, name + i);
			blanks[i] = new WhereInTheWorldFillBlankTemplate.Blank { m_panel = p, m_label = Node<UILabel>(p.gameObject, "Label"),
				m_input = Node<UIInput>(p.gameObject, "Input"), m_postLabel = Node<UILabel>(p.gameObject, "PostLabel") };
		}
		return blanks;
	}

	static WhereInTheWorldMatchingTemplate.Choice[] Slots(GameObject parent, string name, WhereInTheWorldDropLocation.LocationType type)
	{
		// Two slots per side, matching the two drag items and the two entries of each Matching
		// question.
		WhereInTheWorldMatchingTemplate.Choice[] slots = new WhereInTheWorldMatchingTemplate.Choice[2];
		for (int i = 0; i < 2; i++)
		{
			UIPanel p = Node<UIPanel>(parent, name + i);
			WhereInTheWorldDropLocation l = Node<WhereInTheWorldDropLocation>(p.gameObject, "Location");
			// The collider is what Drag puts into UICamera.lastHit as the drop target.
			l.gameObject.AddComponent<BoxCollider>();
			l.m_locationType = type;
			slots[i] = new WhereInTheWorldMatchingTemplate.Choice { m_panel = p, m_label = Node<UILabel>(p.gameObject, "Label"), m_dragDropLocation = l };
		}
		return slots;
	}

	// Boots to Login, changes to the quiz screen as Landing does, and lays out the scene inactive;
	// the test adds questions, then Begin activates it.
	void BuildScene()
	{
		// The quiz screen is only changed to once Login is current, and the objects are built
		// after it becomes current.
		FirstScene.Build();
		RunUntil(() => ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.Login);
		ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.WhereInTheWorld);
		RunUntil(() => ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.WhereInTheWorld);

		// Children created under the inactive root stay inactive, so every field below is set
		// before Begin activates it.
		GameObject root = Inactive("WhereInTheWorldRoot");
		m_root = root.AddComponent<WhereInTheWorldRoot>();
		m_root.m_userName = Node<UILabel>(root, "UserName");

		m_root.m_clock = Node<WhereInTheWorldClock>(root, "Clock");
		m_root.m_clock.m_timeProgressBar = Node<ProgressBar>(m_root.m_clock.gameObject, "Bar");
		m_root.m_clock.m_timeProgressBar.m_fillSprite = Node<UISprite>(m_root.m_clock.m_timeProgressBar.gameObject, "Fill");
		// The tests read the bar's width, and the timed test expects 100 halfway through, so 200
		// is the full-time width.
		m_root.m_clock.m_timeProgressBar.m_fillSprite.width = 200;
		m_root.m_clock.m_tickAudioClip = Clip("Tick");

		WhereInTheWorldBanner banner = m_root.m_banner = Panel<WhereInTheWorldBanner>(root, "Banner");
		banner.m_label = Node<UILabel>(banner.gameObject, "Label");
		banner.m_backgroundSprite = Node<UISprite>(banner.gameObject, "Background");
		banner.m_infoWindowPanel = Node<UIPanel>(banner.gameObject, "InfoWindow");
		banner.m_infoWindowLabel = Node<UILabel>(banner.m_infoWindowPanel.gameObject, "Label");
		// Continue messages the banner itself, and SubmitAndNext presses it only when it is
		// active.
		banner.m_continueButton = Button(banner.gameObject, "Continue", banner.gameObject, "ContinueButtonPressed");
		banner.m_timesUpAudioClip = Clip("TimesUp");

		WhereInTheWorldResultsWindow results = m_root.m_resultsWindow = Panel<WhereInTheWorldResultsWindow>(root, "Results");
		results.m_maxScoreStreakLabel = Node<UILabel>(results.gameObject, "Streak");
		results.m_totalScoreTally = Tally(results.gameObject, "Score");
		results.m_tallyAudioClip = Clip("Tally");
		// Not stored in a field; the results test finds it by its name, "Continue".
		Button(results.gameObject, "Continue", results.gameObject, "ContinueButtonPressed");

		WhereInTheWorldHelpWindow help = m_root.m_helpWindow = Panel<WhereInTheWorldHelpWindow>(root, "Help");
		help.m_headerLabel = Node<UILabel>(help.gameObject, "Header");
		help.m_scrollView = Node<UIScrollView>(help.gameObject, "ScrollView");
		help.m_centerOnChild = Node<UICenterOnChild>(help.m_scrollView.gameObject, "Grid");
		help.m_uiTexture = Node<UITexture>(help.m_centerOnChild.gameObject, "Image");
		help.m_textureBoxCollider = help.m_uiTexture.gameObject.AddComponent<BoxCollider>();
		// The hint test finds it by its name, "Close".
		Button(help.gameObject, "Close", help.gameObject, "CloseButtonPressed");

		GameObject qGo = Node(root, "Questionnaire");
		m_q = m_root.m_questionnaire = qGo.AddComponent<WhereInTheWorldQuestionnaire>();
		m_q.m_banner = banner;
		m_q.m_clock = m_root.m_clock;
		m_q.m_resultsWindow = results;
		m_q.m_questionScoreLabel = Node<UILabel>(qGo, "QuestionScore");
		m_q.m_streakMultiplierLabel0 = Node<UILabel>(qGo, "Streak0");
		m_q.m_streakMultiplierLabel1 = Node<UILabel>(qGo, "Streak1");
		m_q.m_questionLabel = Node<UILabel>(qGo, "Question");
		m_q.m_questionPanel = Node<UIPanel>(qGo, "QuestionPanel");
		m_q.m_submitButton = Button(qGo, "Submit", qGo, "SubmitButtonPressed");
		m_q.m_hintButton = Button(qGo, "Hint", qGo, "HintButtonPressed");
		m_q.m_noAudioSkipButton = Button(qGo, "NoAudioSkip", qGo, "NoAudioSkipButtonPressed");
		m_q.m_skipButton = Button(qGo, "Skip", qGo, "SkipButtonPressed");
		m_q.m_scoreTally = Tally(qGo, "Score");
		// No particle systems, so the results have nothing to play.
		m_q.m_resultsParticleSystems = new ParticleSystem[0];
		m_q.m_questionAppearAudioClip = Clip("Appear");
		m_q.m_correctAnswerChimeAudioClip = Clip("Chime");
		m_q.m_incorrectAnswerBuzzAudioClip = Clip("Buzz");
		m_q.m_pickupItemAudioClip = Clip("Pickup");
		m_q.m_dropItemAudioClip = Clip("Drop");
		m_q.m_resultsCheerAudioClip = Clip("Cheer");

		WhereInTheWorldMultipleChoiceTemplate mc = m_q.m_multipleChoiceTemplate = Panel<WhereInTheWorldMultipleChoiceTemplate>(qGo, "MultipleChoice");
		// Three choices, filled in order from a question's m_choiceString, so choice 1 reads
		// "Chad".
		mc.m_choices = new WhereInTheWorldMultipleChoiceTemplate.Choice[3];
		for (int i = 0; i < 3; i++)
		{
			UIPanel p = Node<UIPanel>(mc.gameObject, "Choice" + i);
			// Every choice button sends ChoiceSelected to the template; Choose clicks a button by
			// index.
			mc.m_choices[i] = new WhereInTheWorldMultipleChoiceTemplate.Choice { m_panel = p, m_label = Node<UILabel>(p.gameObject, "Label"),
				m_button = Button(p.gameObject, "Button", mc.gameObject, "ChoiceSelected") };
		}

		WhereInTheWorldFillBlankTemplate fb = m_q.m_fillBlankTemplate = Panel<WhereInTheWorldFillBlankTemplate>(qGo, "FillBlank");
		fb.m_blanks = Blanks(fb.gameObject, "Blank");
		fb.m_blanksWithLabels = Blanks(fb.gameObject, "LabelledBlank");

		WhereInTheWorldMatchingTemplate match = m_q.m_matchingTemplate = Panel<WhereInTheWorldMatchingTemplate>(qGo, "Matching");
		match.m_fromChoices = Slots(match.gameObject, "From", WhereInTheWorldDropLocation.LocationType.From);
		match.m_toChoices = Slots(match.gameObject, "To", WhereInTheWorldDropLocation.LocationType.To);
		match.m_itemsContainer = Node<UIPanel>(match.gameObject, "Items");
		match.m_dragItems = new WhereInTheWorldMatchingTemplate.DragItems[2];
		for (int i = 0; i < 2; i++)
		{
			// Each item starts on the From slot with its index and carries the collider and sprite
			// the template uses; the test reads its sprite name through the item's Sprite
			// property.
			WhereInTheWorldDragDropItem item = Panel<WhereInTheWorldDragDropItem>(match.m_itemsContainer.gameObject, "Item" + i);
			item.gameObject.AddComponent<BoxCollider>();
			item.m_startLocation = match.m_fromChoices[i].m_dragDropLocation;
			item.m_sprite = Node<UISprite>(item.gameObject, "Sprite");
			// Only the panel is kept; Drag reaches the item's GameObject through it.
			match.m_dragItems[i] = new WhereInTheWorldMatchingTemplate.DragItems { m_panel = item.GetComponent<UIPanel>() };
		}

		WhereInTheWorldOpenEndedTemplate open = m_q.m_openEndedTemplate = Panel<WhereInTheWorldOpenEndedTemplate>(qGo, "OpenEnded");
		open.m_answerPanel = Node<UIPanel>(open.gameObject, "AnswerPanel");
		open.m_input = Node<UIInput>(open.m_answerPanel.gameObject, "Input");
		open.m_charactersRemainingLabel = Node<UILabel>(open.gameObject, "Remaining");

		// The chart templates wake before the land use template, which reads their transforms.
		PieChart iceWaterLand = Chart(qGo, "IceWaterLandChart");
		PieChart iceWaterLandSmall = Chart(qGo, "IceWaterLandChartSmall");
		PieChartStats iceWaterLandStats = Stats(qGo, "IceWaterLandStats");
		PieChart nua = Chart(qGo, "NUAChart");
		PieChart nuaSmall = Chart(qGo, "NUAChartSmall");
		PieChartStats nuaStats = Stats(qGo, "NUAStats");
		WhereInTheWorldLandUseTemplate lu = m_q.m_landUseTemplate = Panel<WhereInTheWorldLandUseTemplate>(qGo, "LandUse");
		// Slider 0 of each chart is land or natural, 1 ice or urban, 2 water or agriculture;
		// GuessLandUse moves only the land slider.
		iceWaterLand.m_sliders = Sliders(lu.gameObject, "LandSlider", "IceSlider", "WaterSlider");
		nua.m_sliders = Sliders(lu.gameObject, "NaturalSlider", "UrbanSlider", "AgriSlider");
		lu.m_landSliderPanel = iceWaterLand.m_sliders[0].m_panel;
		lu.m_iceSliderPanel = iceWaterLand.m_sliders[1].m_panel;
		lu.m_waterSliderPanel = iceWaterLand.m_sliders[2].m_panel;
		lu.m_naturalSliderPanel = nua.m_sliders[0].m_panel;
		lu.m_urbanSliderPanel = nua.m_sliders[1].m_panel;
		lu.m_agriSliderPanel = nua.m_sliders[2].m_panel;
		lu.m_iceWaterLandPieChartTemplate = iceWaterLand;
		lu.m_iceWaterLandPieChartSmallTemplate = iceWaterLandSmall;
		lu.m_iceWaterLandPieChartStatsTemplate = iceWaterLandStats;
		lu.m_naturalUrbanAgriculturePieChartTemplate = nua;
		lu.m_naturalUrbanAgriculturePieChartSmallTemplate = nuaSmall;
		lu.m_naturalUrbanAgriculturePieChartStatsTemplate = nuaStats;
		lu.m_guessButton = Button(lu.gameObject, "Guess", lu.gameObject, "GuessButtonPressed");

		// Created last, so questions added by the tests follow all the templates under the
		// questionnaire.
		m_questions = Node(qGo, "Questions");
	}

	T Question<T>(WhereInTheWorldQuestion.QuestionType type, string text) where T : WhereInTheWorldQuestion
	{
		// The node is added before the count is read, so the first question is number 1, the
		// second 2, and so on.
		T q = Node<T>(m_questions, text);
		q.m_questionType = type;
		q.m_questionString = text;
		// An empty info text and no correct answers are the defaults; MC and Matching replace the
		// answers.
		q.m_correctInfoText = "";
		q.m_correctAnswers = new int[0];
		q.m_questionNumber = m_questions.transform.childCount;
		return q;
	}

	// Choice 0 is right.
	WhereInTheWorldQuestionMultipleChoice MC(string text)
	{
		WhereInTheWorldQuestionMultipleChoice q = Question<WhereInTheWorldQuestionMultipleChoice>(WhereInTheWorldQuestion.QuestionType.MultipleChoice, text);
		q.m_choiceString = new[] { "Brazil", "Chad", "Peru" };
		// Index 0 is "Brazil", the right choice for every MC question.
		q.m_correctAnswers = new[] { 0 };
		return q;
	}

	// Two blanks: the Nile and the Amazon, in any order unless labelled.
	WhereInTheWorldQuestionFillBlank FB(string text, bool labelled = false)
	{
		WhereInTheWorldQuestionFillBlank q = Question<WhereInTheWorldQuestionFillBlank>(WhereInTheWorldQuestion.QuestionType.FillBlank, text);
		// The tests answer a labelled question in the template's labelled blanks, and an
		// unlabelled one in the plain blanks.
		q.m_labelString = labelled ? new[] { "Africa:", "America:" } : new string[0];
		q.m_postLabelString = new string[0];
		q.m_answerWidth = new float[0];
		q.m_answer = new[]
		{
			new WhereInTheWorldQuestionFillBlank.Answer { m_validAnswers = new[] { "Nile" } },
			new WhereInTheWorldQuestionFillBlank.Answer { m_validAnswers = new[] { "Amazon", "Amazon River" } },
		};
		return q;
	}

	// Slot 0 takes item 1 and slot 1 takes item 0.
	WhereInTheWorldQuestionMatching Matching(string text)
	{
		WhereInTheWorldQuestionMatching q = Question<WhereInTheWorldQuestionMatching>(WhereInTheWorldQuestion.QuestionType.Matching, text);
		q.m_leftLabelString = new[] { "Rice", "Wheat" };
		q.m_rightSpriteNames = new[] { "kansas", "china" };
		// Entry i gives the item slot i takes; slot 0's label is "Rice" and item 1's sprite is
		// "china", so Drag(1, 0) then Drag(0, 1) is right.
		q.m_correctAnswers = new[] { 1, 0 };
		return q;
	}

	WhereInTheWorldQuestionOpenEnded Open(string text)
	{
		return Question<WhereInTheWorldQuestionOpenEnded>(WhereInTheWorldQuestion.QuestionType.OpenEnded, text);
	}

	WhereInTheWorldQuestionLandUse LandUse(string text)
	{
		return Question<WhereInTheWorldQuestionLandUse>(WhereInTheWorldQuestion.QuestionType.LandUse, text);
	}

	void Begin()
	{
		// One frame after activation lets the components start before waiting for the first
		// question.
		m_root.gameObject.SetActive(true);
		EngineLoop.Frame();
		WaitForQuestionOrResults();
	}

	bool ResultsShown { get { return m_root.m_resultsWindow.gameObject.activeSelf; } }

	void WaitForQuestionOrResults()
	{
		// The skip button marks a question as ready; the results window marks the end of the quiz.
		RunUntil(() => m_q.m_skipButton.gameObject.activeSelf || ResultsShown);
	}

	/// <summary>
	/// Trailing U+0003 characters are stripped, so comparisons see the plain banner text.
	/// </summary>
	string Banner { get { return m_root.m_banner.m_label.text.TrimEnd('\u0003'); } }

	void Submit()
	{
		// The submit button only shows once an answer is complete, so this fails early if the
		// answer step did not register.
		Assert.True(m_q.m_submitButton.gameObject.activeSelf);
		Click(m_q.m_submitButton);
	}

	// Submits, notes the banner, and waits for the next question: the banner's Continue when it
	// shows the info window, else its timed close.
	string SubmitAndNext()
	{
		Submit();
		string banner = Banner;
		// Continue shows along with the info window; without it the banner closes on its own and
		// the wait below covers that.
		if (m_root.m_banner.m_continueButton.gameObject.activeSelf)
			Click(m_root.m_banner.m_continueButton);
		WaitForQuestionOrResults();
		return banner;
	}

	void Choose(int choice)
	{
		Click(m_q.m_multipleChoiceTemplate.m_choices[choice].m_button);
	}

	void Type(UIInput input, string text)
	{
		// The frame lets the template see the new value and update the submit button.
		input.value = text;
		EngineLoop.Frame();
	}

	void Drag(int item, int slot)
	{
		WhereInTheWorldMatchingTemplate t = m_q.m_matchingTemplate;
		GameObject go = t.m_dragItems[item].m_panel.gameObject;
		// Press and release are sent straight to the item, with lastHit pointing at the target
		// slot's collider in between, as a real drop would.
		go.SendMessage("OnPress", true);
		UICamera.lastHit = new RaycastHit { collider = t.m_toChoices[slot].m_dragDropLocation.GetComponent<Collider>() };
		go.SendMessage("OnPress", false);
		// Clearing lastHit keeps later clicks from seeing the slot as hit.
		UICamera.lastHit = new RaycastHit();
		EngineLoop.Frame();
	}

	// Moves the land slider, presses Guess and waits for the split charts.
	void GuessLandUse()
	{
		WhereInTheWorldLandUseTemplate t = m_q.m_landUseTemplate;
		t.m_landSliderPanel.GetComponent<UISlider>().value = 0.8f;
		// Guess only appears some time after the slider moves, so the test waits before clicking
		// it.
		RunUntil(() => t.m_guessButton.gameObject.activeSelf);
		Click(t.m_guessButton);
		RunUntil(() => m_q.m_submitButton.gameObject.activeSelf);
	}

	void AnswerRight()
	{
		WhereInTheWorldQuestionTemplate t = m_q.m_currentQuestionTemplate;
		if (t == m_q.m_multipleChoiceTemplate)
			Choose(0);
		else if (t == m_q.m_fillBlankTemplate)
		{
			// The first blank is set without its own frame; the frame from Type on the second
			// blank covers both.
			m_q.m_fillBlankTemplate.m_blanks[0].m_input.value = "Nile";
			Type(m_q.m_fillBlankTemplate.m_blanks[1].m_input, "Amazon");
		}
		else if (t == m_q.m_matchingTemplate)
		{
			Drag(1, 0);
			Drag(0, 1);
		}
		else if (t == m_q.m_openEndedTemplate)
			Type(m_q.m_openEndedTemplate.m_input, "Farms");
		else
			GuessLandUse();
	}

	// The score once its tally has counted.
	string Score()
	{
		// Read too early, the label shows a number still counting up.
		RunUntil(() => m_q.m_scoreTally.IsFinished);
		return m_q.m_scoreTally.GetComponent<UILabel>().text;
	}

	[Fact]
	public void TimedQuizTicksInTheLastTenSecondsAndEndsWithTimesUpAndResults()
	{
		BuildScene();
		MC("Where is Lima?");
		Begin();
		// 900 seconds to start; after 450 the fill is 100 of 200 wide, half the bar.
		Assert.InRange(m_root.m_clock.TimeRemainingInSeconds, 899.5f, 900f);
		EngineLoop.Run(450f);
		Assert.InRange(m_root.m_clock.TimeRemainingInSeconds, 449.5f, 450f);
		Assert.Equal(100, m_root.m_clock.m_timeProgressBar.m_fillSprite.width);
		Assert.Null(m_root.m_clock.gameObject.transform.Find("Audio: Tick"));

		// The looping tick is a child named "Audio: Tick", which appears once 10 seconds or less
		// remain.
		RunUntil(() => m_root.m_clock.gameObject.transform.Find("Audio: Tick") != null, 450f);
		Assert.True(m_root.m_clock.TimeRemainingInSeconds <= 10f && m_root.m_clock.TimeRemainingInSeconds > 9.9f);
		Assert.True(m_root.m_clock.gameObject.transform.Find("Audio: Tick").GetComponent<AudioSource>().loop);

		RunUntil(() => ResultsShown, 11f);
		Assert.Equal("Time's Up!", Banner);
		// No right answers were given, so the streak shown is X1.
		Assert.Equal("X1", m_root.m_resultsWindow.m_maxScoreStreakLabel.text);
		EngineLoop.Frame();
		// One more frame after the results is enough for the tick to be removed.
		Assert.Null(m_root.m_clock.gameObject.transform.Find("Audio: Tick"));
	}

	[Fact]
	public void QuestionsFollowTheTypeCycleUntilThePoolIsEmpty()
	{
		BuildScene();
		MC("Q1"); MC("Q2"); MC("Q3"); FB("Q4"); FB("Q5"); Matching("Q6"); Open("Q7"); LandUse("Q8");
		Begin();
		List<string> asked = new List<string>();
		while (!ResultsShown)
		{
			asked.Add(m_q.m_currentQuestionTemplate.name);
			AnswerRight();
			SubmitAndNext();
		}
		// The type cycle is MultipleChoice, FillBlank, Matching, MultipleChoice, FillBlank,
		// MultipleChoice, OpenEnded, LandUse, and it stops once all eight questions are used.
		Assert.Equal(new[] { "MultipleChoice", "FillBlank", "Matching", "MultipleChoice", "FillBlank", "MultipleChoice", "OpenEnded", "LandUse" }, asked);
	}

	[Fact]
	public void EachQuestionTypeIsAnsweredAsTheUserWould()
	{
		BuildScene();
		MC("Where is Lima?"); FB("Two rivers"); Matching("Match crops"); Open("Why farm? Note: one line"); LandUse("Canada's land");
		Begin();
		while (!ResultsShown)
		{
			WhereInTheWorldQuestionTemplate t = m_q.m_currentQuestionTemplate;
			Assert.False(m_q.m_submitButton.gameObject.activeSelf);
			if (t == m_q.m_multipleChoiceTemplate)
			{
				Assert.Equal("Chad", m_q.m_multipleChoiceTemplate.m_choices[1].m_label.text);
				Choose(0);
				Assert.Equal(0, m_q.CurrentChoice);
				Assert.Equal("Correct!", SubmitAndNext());
			}
			else if (t == m_q.m_fillBlankTemplate)
			{
				// "  AMAZON river " matches "Amazon River" once trimmed and compared ignoring
				// case, and goes in the first blank because unlabelled blanks take any order; with
				// the second blank still empty, submit stays hidden.
				m_q.m_fillBlankTemplate.m_blanks[0].m_input.value = "  AMAZON river ";
				EngineLoop.Frame();
				Assert.False(m_q.m_submitButton.gameObject.activeSelf);
				Type(m_q.m_fillBlankTemplate.m_blanks[1].m_input, "nile");
				Assert.Equal("Correct!", SubmitAndNext());
			}
			else if (t == m_q.m_matchingTemplate)
			{
				// Left labels become the To slot labels, and sprite names go to the drag items in
				// the same order.
				Assert.Equal("Wheat", m_q.m_matchingTemplate.m_toChoices[1].m_label.text);
				Assert.Equal("china", m_q.m_matchingTemplate.m_dragItems[1].m_panel.GetComponent<WhereInTheWorldDragDropItem>().Sprite.spriteName);
				Drag(1, 0);
				Assert.False(m_q.m_submitButton.gameObject.activeSelf);
				Drag(0, 1);
				Assert.Equal("Correct!", SubmitAndNext());
			}
			else if (t == m_q.m_openEndedTemplate)
			{
				Type(m_q.m_openEndedTemplate.m_input, "To feed people");
				// Open-ended and land-use answers are not graded; the banner reads "OK!".
				Assert.Equal("OK!", SubmitAndNext());
			}
			else
			{
				GuessLandUse();
				WhereInTheWorldLandUseTemplate lu = m_q.m_landUseTemplate;
				PieChartStats[] stats = lu.GetComponentsInChildren<PieChartStats>();
				// The two stats panels read "Your Guess" then "Actual".
				Assert.Equal(new[] { "Your Guess", "Actual" }, new[] { stats[0].m_titleLabel.text, stats[1].m_titleLabel.text });
				Assert.Equal("44.4%", stats[0].m_percentageLabel[0].text);
				Assert.Equal("71.0%", stats[1].m_percentageLabel[2].text);
				Assert.Equal("OK!", SubmitAndNext());
			}
		}
		// The answer is stored under the question text up to " Note:".
		KeyValuePair<string, string> answer = Assert.Single(m_q.AnsweredOpenEndedQuestions);
		Assert.Equal("Why farm?", answer.Key);
		Assert.Equal("To feed people", answer.Value);
	}

	[Fact]
	public void RightAnswersScoreByStreakAndTheThirdMissCostsAndRetires()
	{
		BuildScene();
		foreach (string text in new[] { "Q1", "Q2", "Q3" })
			MC(text).m_correctInfoText = "Lima is the capital of Peru.";
		Begin();
		Choose(0);
		Submit();
		Assert.Equal("Correct!", Banner);
		Assert.Equal("Lima is the capital of Peru.", m_root.m_banner.m_infoWindowLabel.text);
		Assert.True(m_root.m_banner.m_infoWindowPanel.gameObject.activeSelf);
		Click(m_root.m_banner.m_continueButton);
		WaitForQuestionOrResults();
		// After one right answer the next question is worth 200 points.
		Assert.Equal("200pts", m_q.m_questionScoreLabel.text);
		Choose(0);
		SubmitAndNext();
		Assert.Equal("X3", m_q.m_streakMultiplierLabel0.text);
		// Two right answers give 100 + 200 = 300, and the next multiplier reads X3.
		Assert.Equal("300", Score());

		string missed = m_q.m_questionLabel.text;
		Choose(1);
		// A miss resets the multiplier to X1 and asks the same question again.
		Assert.Equal("Incorrect!", SubmitAndNext());
		Assert.Equal("X1", m_q.m_streakMultiplierLabel0.text);
		Assert.Equal(missed, m_q.m_questionLabel.text);
		Choose(2);
		SubmitAndNext();
		Choose(1);
		Submit();
		// The third miss on one question shows the info window too, then retires the question; the
		// pool is empty, so results follow and the score drops from 300 to 200.
		Assert.Equal("Incorrect!", Banner);
		Assert.True(m_root.m_banner.m_infoWindowPanel.gameObject.activeSelf);
		Click(m_root.m_banner.m_continueButton);
		WaitForQuestionOrResults();
		Assert.True(ResultsShown);
		Assert.Equal("200", Score());
	}

	[Fact]
	public void HintOpensTheHelpWindowAndSkipSendsTheQuestionToTheBack()
	{
		BuildScene();
		MC("Q1").m_hasHint = true;
		MC("Q2").m_hasHint = true;
		Begin();
		Assert.True(m_q.m_hintButton.gameObject.activeSelf);
		Click(m_q.m_hintButton);
		EngineLoop.Frame();
		WhereInTheWorldHelpWindow help = m_root.m_helpWindow;
		Assert.True(help.gameObject.activeSelf);
		Assert.Equal("Hint", help.m_headerLabel.text);
		Assert.True(help.m_uiTexture.gameObject.activeSelf);
		// No hint texture is set on these questions, so the image shows with none.
		Assert.Null(help.m_uiTexture.mainTexture);
		Click(help.gameObject.transform.Find("Close").GetComponent<UIImageButton>());
		RunUntil(() => !help.gameObject.activeSelf);

		string skipped = m_q.m_questionLabel.text;
		// Skip moves to the other question; after a miss and a right answer on it, the skipped one
		// comes back.
		Click(m_q.m_skipButton);
		WaitForQuestionOrResults();
		string other = m_q.m_questionLabel.text;
		Assert.NotEqual(skipped, other);
		Choose(1);
		SubmitAndNext();
		Assert.Equal(other, m_q.m_questionLabel.text);
		Choose(0);
		SubmitAndNext();
		Assert.Equal(skipped, m_q.m_questionLabel.text);
	}

	[Fact]
	public void ResultsCountUpAndContinueSavesTheReportAndGoesToLanding()
	{
		BuildScene();
		MC("Where is Lima?");
		Open("Why farm? Note: one line");
		Begin();
		AnswerRight();
		SubmitAndNext();
		AnswerRight();
		SubmitAndNext();
		Assert.True(ResultsShown);
		UILabel total = m_root.m_resultsWindow.m_totalScoreTally.GetComponent<UILabel>();
		// The results tally is still counting when the window first shows.
		Assert.NotEqual("300 pts", total.text);
		RunUntil(() => m_root.m_resultsWindow.m_totalScoreTally.IsFinished);
		Assert.Equal("300 pts", total.text);
		// 100 for the multiple choice and 200 for the open-ended answer make 300, with a best
		// multiplier of X3.
		Assert.Equal("X3", m_root.m_resultsWindow.m_maxScoreStreakLabel.text);

		Click(m_root.m_resultsWindow.gameObject.transform.Find("Continue").GetComponent<UIImageButton>());
		// The save file is already written when the click returns.
		string save = File.ReadAllText(SavePath);
		Assert.Contains("\"m_finalScore\":300", save);
		Assert.Contains("\"m_maxScoreStreak\":3", save);
		Assert.Contains("\"Key\":\"Why farm?\",\"Value\":\"Farms\"", save);
		RunUntil(() => ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.Landing);
		// Leaving for Landing destroys the quiz root.
		Assert.Null(GameObject.Find("WhereInTheWorldRoot"));
	}

	[Fact]
	public void ThirdMissNeverTakesTheScoreBelowZero()
	{
		BuildScene();
		MC("Q1");
		Begin();
		// The single question is asked three times, missed each time, then retired; the score
		// stays at 0.
		for (int i = 0; i < 3; i++)
		{
			Choose(2);
			SubmitAndNext();
		}
		Assert.True(ResultsShown);
		Assert.Equal("0", Score());
	}

	/// <summary>
	/// Row two fails because "Nile" fills both blanks, row three because "Congo" is not valid, and
	/// row five because labelled blanks keep their order.
	/// </summary>
	[Theory]
	[InlineData(false, " AMAZON ", "nile", "Correct!")]
	[InlineData(false, "Nile", "nile", "Incorrect!")]
	[InlineData(false, "Nile", "Congo", "Incorrect!")]
	[InlineData(true, "Nile ", "amazon river", "Correct!")]
	[InlineData(true, "Amazon", "Nile", "Incorrect!")]
	public void FillBlankComparesTrimmedCaseInsensitiveAgainstTheValidAnswers(bool labelled, string first, string second, string banner)
	{
		BuildScene();
		FB("Two rivers", labelled);
		Begin();
		WhereInTheWorldFillBlankTemplate.Blank[] blanks = labelled ? m_q.m_fillBlankTemplate.m_blanksWithLabels : m_q.m_fillBlankTemplate.m_blanks;
		blanks[0].m_input.value = first;
		Type(blanks[1].m_input, second);
		Submit();
		Assert.Equal(banner, Banner);
	}

	[Fact]
	public void TypeCycleFallsBackToMissedThenMultipleChoiceThenAnyThenSkipped()
	{
		BuildScene();
		MC("A"); MC("B"); FB("F"); Matching("M");
		Begin();
		// The first multiple choice is A or B, whichever the cycle picked.
		string first = m_q.m_questionLabel.text;
		Choose(1);
		SubmitAndNext();
		Assert.Equal("F", m_q.m_questionLabel.text);
		AnswerRight();
		SubmitAndNext();
		Assert.Equal("M", m_q.m_questionLabel.text);
		Click(m_q.m_skipButton);
		WaitForQuestionOrResults();
		// MultipleChoice2: the missed one before the unasked one
		Assert.Equal(first, m_q.m_questionLabel.text);
		AnswerRight();
		SubmitAndNext();
		// FillBlank2: none left, so the unasked multiple choice
		string second = m_q.m_questionLabel.text;
		Assert.NotEqual(first, second);
		Choose(1);
		SubmitAndNext();
		Assert.Equal(second, m_q.m_questionLabel.text);
		Choose(1);
		SubmitAndNext();
		// OpenEnded: no question of the type, so the missed one before the skipped one
		Assert.Equal(second, m_q.m_questionLabel.text);
		AnswerRight();
		SubmitAndNext();
		Assert.Equal("M", m_q.m_questionLabel.text);
		AnswerRight();
		SubmitAndNext();
		Assert.True(ResultsShown);
	}
}
