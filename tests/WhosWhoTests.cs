/*
 * Tests the Who's Who activity end to end by driving its real components inside a hand-built
 * scene. BuildScene boots to Login, switches to the WhosWho screen, then wires an inactive
 * WhosWhoRoot hierarchy field by field through small factory helpers before activating it. The
 * tests simulate play with Press, which clicks and then advances one engine frame, and use
 * RunUntil to wait out fades and scrolls. ChooseAvatar and AnswerAll replay earlier steps so later
 * tests can start at the career sections. The fields keep the wired objects so assertions can
 * reach them, and save results are checked by reading SavePath as text.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using A = WhosWhoQuestionnaireWindow.AnswerType;
using C = WhosWhoRoot.CareerType;

// The Who's Who activity, run through WhosWhoRoot and its windows as the "WhosWho" scene holds
// them: five avatar windows, the questionnaire with its questions and career sections, the scene
// pictures and the profile window.
public class WhosWhoTests : EngineTest
{
	/// <summary>
	/// Set by BuildScene; every test except the pass code theory reads these wired objects after
	/// the scene is activated.
	/// </summary>
	WhosWhoRoot m_root;
	WhosWhoQuestionnaireWindow m_qw;
	WhosWhoCareerPassCode m_passCode;
	WhosWhoCareerBestMatch m_bestMatch;
	WhosWhoCareerBrowse m_browse;
	WhosWhoCareerChoose m_choose;
	WhosWhoCareerEssay m_essay;
	WhosWhoCareerFinal m_final;
	/// <summary>
	/// Kept because its answer filter is ToolPowerTool, so a test can wait for it to fade in after
	/// the power tool answer.
	/// </summary>
	UISprite m_tractor;

	/// <summary>
	/// Creates a named GameObject under parent. The names matter because later lookups such as
	/// Press(parent, "Continue") and SpriteOf find children by name.
	/// </summary>
	static GameObject Node(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>
	/// Creates a node and returns the single component added to it, so callers can set fields in
	/// one expression.
	/// </summary>
	static T Node<T>(GameObject parent, string name) where T : Component { return Node(parent, name).AddComponent<T>(); }

	static UISprite Sprite(GameObject parent, string name, string sprite)
	{
		UISprite s = Node<UISprite>(parent, name);
		s.spriteName = sprite;
		return s;
	}

	// A button whose message of type M sends function to target.
	static UIImageButton Button<M>(GameObject parent, string name, GameObject target, string function) where M : UIButtonMessage
	{
		// The Background child becomes the button's target, and the idle sprite is set so tests
		// can compare normalSprite against "toggle_button_selected" once a toggle is picked.
		UIImageButton b = Node<UIImageButton>(parent, name);
		b.target = Node<UISprite>(b.gameObject, "Background");
		b.normalSprite = "toggle_button_idle";
		// The collider gives the click something to hit.
		b.gameObject.AddComponent<BoxCollider>();
		M m = b.gameObject.AddComponent<M>();
		m.target = target;
		m.functionName = function;
		return b;
	}

	static UIImageButton Button(GameObject parent, string name, GameObject target, string function) { return Button<UIButtonMessage>(parent, name, target, function); }

	// Cells under one group, each with a "ToggleButton" and a sprite child named part.
	static GameObject[] Cells(GameObject parent, string group, string part, GameObject target, params string[] sprites)
	{
		// With two sprites the result is group0 and group1 under one group node. Tests reach that
		// group node through transform.parent to check whether the whole gender set is shown.
		GameObject g = Node(parent, group);
		GameObject[] cells = new GameObject[sprites.Length];
		for (int i = 0; i < sprites.Length; i++)
		{
			cells[i] = Node(g, group + i);
			Button(cells[i], "ToggleButton", target, "ToggleButtonPressed");
			Sprite(cells[i], part, sprites[i]);
		}
		return cells;
	}

	/// <summary>
	/// Gets a cell's toggle button by its fixed child name, matching what Cells creates.
	/// </summary>
	static UIImageButton Toggle(GameObject cell) { return cell.transform.Find("ToggleButton").GetComponent<UIImageButton>(); }

	/// <summary>
	/// Returns a one-element array because the career sections take label arrays. The template's
	/// [career] token is what the tests later expect to be replaced with a career name, as in "You
	/// could be: Geospatial Data Provider".
	/// </summary>
	static WhosWhoVariableCareerLabel[] CareerLabel(GameObject parent)
	{
		WhosWhoVariableCareerLabel l = Node<UILabel>(parent, "CareerLabel").gameObject.AddComponent<WhosWhoVariableCareerLabel>();
		l.m_templateString = "You could be: [career]";
		return new[] { l };
	}

	static T Win<T>(GameObject root, string name) where T : Window
	{
		// Every window gets a UIPanel on the same object before its Window component is added.
		GameObject go = Node(root, name);
		go.AddComponent<UIPanel>();
		return go.AddComponent<T>();
	}

	WhosWhoQuestion Question(string name, int min, int max, params A[] answers)
	{
		// Builds a questionnaire question under the window. min and max are passed straight into
		// m_minAnswers and m_maxAnswers; the tests show max 2 on Q2 rejecting a third pick.
		WhosWhoQuestion q = Node<WhosWhoQuestion>(m_qw.gameObject, name);
		q.m_minAnswers = min;
		q.m_maxAnswers = max;
		// A single zero offset, so the question never scrolls.
		q.m_scrollOffsets = new[] { 0f };
		q.m_continueButton = Button(q.gameObject, "Continue", m_qw.gameObject, "NextButtonClicked");
		q.m_cells = new GameObject[answers.Length];
		for (int i = 0; i < answers.Length; i++)
		{
			// Each cell is named after its answer, and its toggle carries that answer in
			// WhosWhoAnswerButtonMessage. That answer is what the PlayerAnswers entries in the
			// tests are indexed by.
			q.m_cells[i] = Node(q.gameObject, answers[i].ToString());
			Button<WhosWhoAnswerButtonMessage>(q.m_cells[i], "ToggleButton", null, null).GetComponent<WhosWhoAnswerButtonMessage>().m_answer = answers[i];
		}
		return q;
	}

	// Boots to Login, changes to Who's Who as Landing does, and lays out and wakes the scene.
	void BuildScene()
	{
		FirstScene.Build();
		RunUntil(() => ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.Login);
		ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.WhosWho);
		RunUntil(() => ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.WhosWho);

		// The root stays inactive while fields are assigned, so the components' Unity start-up
		// calls run only after root.SetActive(true), once everything they read is set.
		GameObject root = Inactive("WhosWhoRoot");
		m_root = root.AddComponent<WhosWhoRoot>();
		m_root.m_userName = Node<UILabel>(root, "UserName");
		m_root.m_stepLabel = Node<UILabel>(root, "Step");
		m_root.m_logo = Node<UISprite>(root, "Logo");
		m_root.m_revealParticleSystem = Node(root, "Reveal");
		m_root.m_objectAppearAudioClip = new AudioClip { name = "Appear" };
		m_root.m_incorrectAudioClip = new AudioClip { name = "Incorrect" };
		// Sixteen entries with numbered text, so an assertion such as "Person 7" shows which entry
		// the profile window used.
		m_root.m_careerProfileInfo = new WhosWhoRoot.CareerProfileInfo[16];
		for (int i = 0; i < 16; i++)
			m_root.m_careerProfileInfo[i] = new WhosWhoRoot.CareerProfileInfo { m_personName = "Person " + i, m_education = "School " + i,
				m_jobDescription = "Job " + i, m_uniquePartOfTheJob = "Unique " + i, m_helpFeedTheWorldBy = "Help " + i };

		WhosWhoAvatar avatar = m_root.m_avatar = Node<WhosWhoAvatar>(root, "Avatar");
		// Two avatars: index 0 is Female and index 1 is Male. Their Body, Head, Clothing and Hair
		// paths are the ones SpriteOf reads in the tests.
		avatar.m_photoTextures = new UITexture[0];
		avatar.m_avatars = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject a = avatar.m_avatars[i] = Node(avatar.gameObject, i == 0 ? "Female" : "Male");
			GameObject body = Node(a, "BodyPanel");
			Node<UISprite>(body, "Body");
			Node<UISprite>(body, "Head");
			Node<UISprite>(Node(a, "ClothingPanel"), "Clothing");
			Node<UISprite>(Node(a, "HairPanel"), "Hair");
		}

		WhosWhoScene scene = m_root.m_scene = Node<WhosWhoScene>(root, "Scene");
		scene.m_creativeTruckSprite = Node<UISprite>(scene.gameObject, "Truck");
		m_tractor = Node<UISprite>(scene.gameObject, "Tractor");
		m_tractor.gameObject.AddComponent<WhosWhoAnswerSprite>().m_answerFilters = new[] { A.ToolPowerTool };
		// The desk is filtered to the computer answer and the male gender. With a female avatar
		// and the power tool answer, the test expects it to stay hidden.
		WhosWhoAnswerSprite desk = Node<UISprite>(scene.gameObject, "Desk").gameObject.AddComponent<WhosWhoAnswerSprite>();
		desk.m_answerFilters = new[] { A.ToolComputer };
		desk.m_genderType = WhosWhoRoot.GenderType.Male;

		WhosWhoChooseGenderWindow gender = m_root.m_chooseGenderWindow = Win<WhosWhoChooseGenderWindow>(root, "Gender");
		gender.m_continueButton = Button(gender.gameObject, "Continue", gender.gameObject, "ContinueButtonPressed");
		// Index 0 is Female. ChooseAvatar and the first test press this one.
		gender.m_ToggleButtonArray = new[] { Button(gender.gameObject, "Female", gender.gameObject, "ToggleButtonPressed"),
			Button(gender.gameObject, "Male", gender.gameObject, "ToggleButtonPressed") };

		WhosWhoChooseSkinColourWindow skin = m_root.m_chooseSkinColourWindow = Win<WhosWhoChooseSkinColourWindow>(root, "Skin");
		skin.m_continueButton = Button(skin.gameObject, "Continue", skin.gameObject, "ContinueButtonPressed");
		skin.m_leftButton = Button(skin.gameObject, "Left", skin.gameObject, "PreviousButtonPressed");
		skin.m_rightButton = Button(skin.gameObject, "Right", skin.gameObject, "NextButtonPressed");
		skin.m_scrollRoot = Node(skin.gameObject, "Scroll");
		// Two offsets. The test expects the scroll to open at -300, the second offset, and reach 0
		// after pressing Left, which then hides.
		skin.m_scrollOffsets = new[] { 0f, -300f };
		// Each cell's toggle sends ToggleButtonPressed to the skin window. Picking Body_F2 is
		// expected to set both the body and the matching head sprite.
		skin.m_femaleCells = Cells(skin.m_scrollRoot, "FemaleSkin", "BodyFemale", skin.gameObject, "Body_F1", "Body_F2");
		skin.m_maleCells = Cells(skin.m_scrollRoot, "MaleSkin", "BodyMale", skin.gameObject, "Body_M1", "Body_M2");
		skin.m_femaleToggleButtons = System.Array.ConvertAll(skin.m_femaleCells, Toggle);
		skin.m_maleToggleButtons = System.Array.ConvertAll(skin.m_maleCells, Toggle);

		WhosWhoChooseHairStyleWindow hair = m_root.m_chooseHairStyleWindow = Win<WhosWhoChooseHairStyleWindow>(root, "Hair");
		hair.m_continueButton = Button(hair.gameObject, "Continue", hair.gameObject, "ContinueButtonPressed");
		hair.m_leftButton = Button(hair.gameObject, "Left", hair.gameObject, "PreviousButtonPressed");
		hair.m_rightButton = Button(hair.gameObject, "Right", hair.gameObject, "NextButtonPressed");
		hair.m_scrollRoot = Node(hair.gameObject, "Scroll");
		hair.m_scrollOffsets = new[] { 0f, -300f };
		// Hair, style and color cells get a null target for their toggle messages.
		hair.m_femaleCells = Cells(hair.m_scrollRoot, "FemaleHair", "Hair", null, "Hair_1_brown", "Hair_2_black");
		hair.m_maleCells = Cells(hair.m_scrollRoot, "MaleHair", "Hair", null, "Men_hair1_brown", "Men_hair2_black");
		// The hair roots are the group nodes that Cells created, taken back from the first cell's
		// parent.
		hair.m_femaleHairRoot = hair.m_femaleCells[0].transform.parent.gameObject;
		hair.m_maleHairRoot = hair.m_maleCells[0].transform.parent.gameObject;

		WhosWhoChooseClothesStyleWindow style = m_root.m_chooseClothesStyleWindow = Win<WhosWhoChooseClothesStyleWindow>(root, "Style");
		style.m_continueButton = Button(style.gameObject, "Continue", style.gameObject, "ContinueButtonPressed");
		style.m_femaleCells = Cells(style.gameObject, "FemaleStyle", "Clothing", null, "Jeans_F", "Dress_F");
		style.m_maleCells = Cells(style.gameObject, "MaleStyle", "Clothing", null, "Jeans_M", "Dress_M");

		WhosWhoChooseClothesColorWindow color = m_root.m_chooseClothesColorWindow = Win<WhosWhoChooseClothesColorWindow>(root, "Color");
		color.m_continueButton = Button(color.gameObject, "Continue", color.gameObject, "ContinueButtonPressed");
		color.m_leftButton = Button(color.gameObject, "Left", color.gameObject, "PreviousButtonPressed");
		color.m_rightButton = Button(color.gameObject, "Right", color.gameObject, "NextButtonPressed");
		color.m_scrollRoot = Node(color.gameObject, "Scroll");
		color.m_scrollOffsets = new[] { 0f };
		// Female and male clothing roots each hold a jeans group and a dress group. After a dress
		// is picked the test expects the female jeans group to be hidden.
		color.m_femaleClothingRoot = Node(color.m_scrollRoot, "Female");
		color.m_maleClothingRoot = Node(color.m_scrollRoot, "Male");
		color.m_femaleJeanCells = Cells(color.m_femaleClothingRoot, "FemaleJeans", "Clothing", null, "Jeans_F_red", "Jeans_F_blue");
		color.m_femaleDressCells = Cells(color.m_femaleClothingRoot, "FemaleDress", "Clothing", null, "Dress_F_red", "Dress_F_blue");
		color.m_maleJeanCells = Cells(color.m_maleClothingRoot, "MaleJeans", "Clothing", null, "Jeans_M_red", "Jeans_M_blue");
		color.m_maleDressCells = Cells(color.m_maleClothingRoot, "MaleDress", "Clothing", null, "Dress_M_red", "Dress_M_blue");

		WhosWhoCareerProfileWindow profile = m_root.m_careerProfileWindow = Win<WhosWhoCareerProfileWindow>(root, "Profile");
		profile.m_headerLabel = Node<UILabel>(profile.gameObject, "Header");
		profile.m_bodyLabel = Node<UILabel>(profile.gameObject, "Body");
		profile.m_photoSprite = Node<UISprite>(profile.gameObject, "Photo");

		m_qw = m_root.m_questionnaireWindow = Win<WhosWhoQuestionnaireWindow>(root, "Questionnaire");
		m_qw.m_q2WorkInsideSprite = Node<UISprite>(m_qw.gameObject, "Inside");
		m_qw.m_q2WorkOutsideSprite = Node<UISprite>(m_qw.gameObject, "Outside");
		// Q6 starts with no answers; its cells are then replaced by colour buttons whose
		// WhosWhoColorButtonMessage points at a Tint sprite.
		WhosWhoQuestion creative = Question("Q6", 1, 1);
		creative.m_cells = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			creative.m_cells[i] = Node(creative.gameObject, "Colour" + i);
			Button<WhosWhoColorButtonMessage>(creative.m_cells[i], "ToggleButton", null, null).GetComponent<WhosWhoColorButtonMessage>().m_tintedSprite
				= Node<UISprite>(creative.m_cells[i], "Tint");
		}
		// Only the first tint is red, so the test can wait until the avatar's hair colour equals
		// Color.red after picking it.
		creative.m_cells[0].transform.Find("Tint").GetComponent<UISprite>().color = Color.red;
		// Seven questions, numbered 0 to 6. Q2 allows one or two picks. Q6 is the creative
		// follow-up, which the tests show appearing only after TaskCreative is chosen in Q5.
		m_qw.m_questions = new[] { Question("Q0", 1, 1, A.WorkInside, A.WorkOutside), Question("Q1", 1, 1, A.WorkOnTeam, A.WorkIndependently),
			Question("Q2", 1, 2, A.SubjectMath, A.SubjectScience, A.SubjectArt), Question("Q3", 1, 1, A.ToolComputer, A.ToolPowerTool),
			Question("Q4", 1, 1, A.WorkWithFarmer, A.WorkWithPublic), Question("Q5", 1, 0, A.TaskFixing, A.TaskCreative, A.TaskAnimals), creative };
		m_qw.m_questions[2].m_titleLabel = Node<UILabel>(m_qw.m_questions[2].gameObject, "Title");
		// One title string per stage of Q2; the test expects "Done" once two subjects are picked.
		m_qw.m_questions[2].m_titleStrings = new[] { "Pick up to two", "Pick one more", "Done" };

		GameObject qw = m_qw.gameObject;
		// Every career section sits under the questionnaire object, and their Continue buttons
		// send ShowNextCareerSection to it. Sections therefore advance in the order of
		// m_externalCareerSections.
		m_passCode = Node<WhosWhoCareerPassCode>(qw, "PassCode");
		m_passCode.m_codeInput = Node<UIInput>(m_passCode.gameObject, "Code");
		m_passCode.m_continueButton = Button(m_passCode.gameObject, "Continue", qw, "ShowNextCareerSection");

		m_bestMatch = Node<WhosWhoCareerBestMatch>(qw, "BestMatch");
		m_bestMatch.m_careerLabels = CareerLabel(m_bestMatch.gameObject);
		m_bestMatch.m_careerSprite = Node<UISprite>(m_bestMatch.gameObject, "Career");
		Button(m_bestMatch.gameObject, "MoreInfo", m_bestMatch.gameObject, "CareerMoreInfoButtonPressed");
		// This Continue is not kept in a field; tests press it by name through Press(parent,
		// "Continue").
		Button(m_bestMatch.gameObject, "Continue", qw, "ShowNextCareerSection");

		m_choose = Node<WhosWhoCareerChoose>(qw, "Choose");
		// Two labels and sprites, for the best match and the browsed option. Each CareerLabel call
		// adds another child named CareerLabel.
		m_choose.m_careerLabels = new[] { CareerLabel(m_choose.gameObject)[0], CareerLabel(m_choose.gameObject)[0] };
		m_choose.m_careerSprites = new[] { Node<UISprite>(m_choose.gameObject, "Best"), Node<UISprite>(m_choose.gameObject, "Option") };
		m_choose.m_toggleButtons = new[] { Button(m_choose.gameObject, "ToggleBest", m_choose.gameObject, "ToggleButtonPressed"),
			Button(m_choose.gameObject, "ToggleOption", m_choose.gameObject, "ToggleButtonPressed") };
		m_choose.m_continueButton = Button(m_choose.gameObject, "Continue", qw, "ShowNextCareerSection");

		m_browse = Node<WhosWhoCareerBrowse>(qw, "Browse");
		// Browse is linked to Choose. The test expects the career last opened in Browse to appear
		// as Choose's second option.
		m_browse.m_chooseCareerSection = m_choose;
		m_browse.m_leftButton = Button(m_browse.gameObject, "Left", m_browse.gameObject, "PreviousButtonPressed");
		m_browse.m_rightButton = Button(m_browse.gameObject, "Right", m_browse.gameObject, "NextButtonPressed");
		m_browse.m_scrollRoot = Node(m_browse.gameObject, "Scroll");
		// Sixteen cells, one per career in the full ranking. Each See More button sends
		// CareerMoreInfoButtonPressed to Browse.
		m_browse.m_careerCells = new WhosWhoCareerBrowse.CareerCell[16];
		for (int i = 0; i < 16; i++)
		{
			GameObject cell = Node(m_browse.m_scrollRoot, "Cell" + i);
			m_browse.m_careerCells[i] = new WhosWhoCareerBrowse.CareerCell { m_sprite = Node<UISprite>(cell, "Sprite"), m_label = Node<UILabel>(cell, "Label"),
				m_seeMoreButton = Button(cell, "SeeMore", m_browse.gameObject, "CareerMoreInfoButtonPressed") };
		}
		Button(m_browse.gameObject, "Continue", qw, "ShowNextCareerSection");

		m_essay = Node<WhosWhoCareerEssay>(qw, "Essay");
		m_essay.m_careerLabels = CareerLabel(m_essay.gameObject);
		m_essay.m_essayInput = Node<UIInput>(m_essay.gameObject, "Input");
		m_essay.m_charactersRemainingLabel = Node<UILabel>(m_essay.gameObject, "Remaining");
		m_essay.m_submitButton = Button(m_essay.gameObject, "Submit", m_essay.gameObject, "SubmitButtonPressed");
		m_essay.m_careerLabel = Node<UILabel>(m_essay.gameObject, "Career");
		m_essay.m_careerSprite = Node<UISprite>(m_essay.gameObject, "Sprite");

		m_final = Node<WhosWhoCareerFinal>(qw, "Final");
		m_final.m_careerLabels = CareerLabel(m_final.gameObject);
		m_final.m_careerSprite = Node<UISprite>(m_final.gameObject, "Sprite");
		m_final.m_questionnaire = m_qw;
		m_final.m_logo = Node<UISprite>(m_final.gameObject, "Logo");
		// The inside and outside portraits; the test expects only the one matching the WorkInside
		// answer to show its label.
		m_final.m_insidePortrait = Portrait(m_final.gameObject, "Inside");
		m_final.m_outsidePortrait = Portrait(m_final.gameObject, "Outside");
		Button(m_final.gameObject, "Continue", m_final.gameObject, "ContinueButtonPressed");

		WhosWhoCareerEnd end = Node<WhosWhoCareerEnd>(qw, "End");
		Button(end.gameObject, "Continue", end.gameObject, "ContinueButtonPressed");

		// No rotunda sections are wired, so the pass code test flow runs through the external
		// list, in this order: pass code, best match, browse, choose, essay, final, end.
		m_qw.m_rotundaCareerSections = new WhosWhoCareerBase[0];
		m_qw.m_externalCareerSections = new WhosWhoCareerBase[] { m_passCode, m_bestMatch, m_browse, m_choose, m_essay, m_final, end };

		root.SetActive(true);
		// One frame after activation lets the components start, so the first test can read the
		// user name and "Step 1" right away.
		EngineLoop.Frame();
	}

	static WhosWhoCareerFinal.Portrait Portrait(GameObject parent, string name)
	{
		// Builds the frame, picture and label sprites for one of the final section's portraits,
		// with names prefixed by the portrait name.
		return new WhosWhoCareerFinal.Portrait { m_frameSprite = Node<UISprite>(parent, name + "Frame"),
			m_pictureSprite = Node<UISprite>(parent, name + "Picture"), m_careerLabel = Node<UILabel>(parent, name + "Label") };
	}

	static void Press(Component button)
	{
		// The frame after the click lets the handler's changes land before the next assertion.
		Click(button);
		EngineLoop.Frame();
	}

	/// <summary>
	/// Finds a direct child by name, such as "Continue" or "MoreInfo". Transform is a Component, so
	/// it can be pressed like a button.
	/// </summary>
	static void Press(GameObject parent, string child) { Press(parent.transform.Find(child)); }

	// One avatar step: pick a toggle, then Continue, and let the next window start.
	static void Step(Window w, Component toggle)
	{
		Press(toggle);
		Press(w.gameObject, "Continue");
	}

	void ChooseAvatar()
	{
		// Picks the first female option at every step and red jeans. Every later step in the
		// questionnaire tests starts from this avatar.
		Step(m_root.m_chooseGenderWindow, m_root.m_chooseGenderWindow.m_ToggleButtonArray[0]);
		Step(m_root.m_chooseSkinColourWindow, Toggle(m_root.m_chooseSkinColourWindow.m_femaleCells[0]));
		Step(m_root.m_chooseHairStyleWindow, Toggle(m_root.m_chooseHairStyleWindow.m_femaleCells[0]));
		Step(m_root.m_chooseClothesStyleWindow, Toggle(m_root.m_chooseClothesStyleWindow.m_femaleCells[0]));
		Step(m_root.m_chooseClothesColorWindow, Toggle(m_root.m_chooseClothesColorWindow.m_femaleJeanCells[0]));
	}

	void Answer(int question, int cell)
	{
		// Presses the toggle of one answer cell. A second press on a chosen cell is expected to
		// clear it.
		Press(Toggle(m_qw.m_questions[question].m_cells[cell]));
	}

	// Waits for the answer fade, then presses the question's Continue.
	void Next(int question)
	{
		GameObject next = m_qw.m_questions[question].m_continueButton.gameObject;
		// RunUntil keeps advancing frames until the Continue button is shown.
		RunUntil(() => next.activeInHierarchy);
		Press(next.GetComponent<UIImageButton>());
	}

	// Answers questions 0 to 5 with their first cell, which skips the creative question 6.
	void AnswerAll()
	{
		// Cell 0 of Q5 is TaskFixing, not TaskCreative, so the flow goes straight from Q5 to the
		// pass code section.
		for (int q = 0; q < 6; q++)
		{
			Answer(q, 0);
			Next(q);
		}
	}

	void TypeCode(string code)
	{
		// Sets the input text directly, then runs a frame so the pass code section can react and
		// show or hide Continue.
		m_passCode.m_codeInput.value = code;
		EngineLoop.Frame();
	}

	/// <summary>
	/// Sums one career's row of m_careerScores over the given answers. It is used to check the
	/// ranking order, not to produce it.
	/// </summary>
	static int Score(C career, params A[] answers)
	{
		int score = 0;
		foreach (A a in answers)
			score += WhosWhoQuestionnaireWindow.m_careerScores[(int)career, (int)a];
		return score;
	}

	static string SpriteOf(GameObject avatar, string path) { return avatar.transform.Find(path).GetComponent<UISprite>().spriteName; }

	[Fact]
	public void AvatarStepsChangeTheAvatarAndContinueMovesOn()
	{
		// The save gives a lower-case first name; the test expects it capitalised and the last
		// name reduced to its initial in the user name label.
		File.WriteAllText(SavePath, "{\"m_userData\":{\"m_firstName\":\"ada\",\"m_lastName\":\"Lovelace\"}}");
		BuildScene();
		Assert.Equal("Ada L", m_root.m_userName.text);
		Assert.Equal("Step 1", m_root.m_stepLabel.text);
		// Continue stays hidden until a gender is picked.
		Assert.False(m_root.m_chooseGenderWindow.m_continueButton.gameObject.activeSelf);

		Press(m_root.m_chooseGenderWindow.m_ToggleButtonArray[0]);
		Assert.Equal(WhosWhoRoot.GenderType.Female, m_root.CurrentGender);
		Assert.True(m_root.m_avatar.m_avatars[0].activeInHierarchy);
		Assert.Equal("toggle_button_selected", m_root.m_chooseGenderWindow.m_ToggleButtonArray[0].normalSprite);
		Press(m_root.m_chooseGenderWindow.m_continueButton);
		Assert.Equal("Step 2", m_root.m_stepLabel.text);
		RunUntil(() => !m_root.m_chooseGenderWindow.gameObject.activeSelf);

		GameObject female = m_root.m_avatar.m_avatars[0];
		WhosWhoChooseSkinColourWindow skin = m_root.m_chooseSkinColourWindow;
		// With Female chosen, the male skin group is hidden.
		Assert.False(skin.m_maleCells[0].transform.parent.gameObject.activeSelf);
		Assert.Equal(-300f, skin.m_scrollRoot.transform.localPosition.x);
		Press(skin.m_leftButton);
		RunUntil(() => skin.m_scrollRoot.transform.localPosition.x == 0f);
		Assert.False(skin.m_leftButton.gameObject.activeSelf);
		// Choosing the second female skin also switches the head sprite to its matching number.
		Step(skin, Toggle(skin.m_femaleCells[1]));
		Assert.Equal("Body_F2", SpriteOf(female, "BodyPanel/Body"));
		Assert.Equal("Head_2", SpriteOf(female, "BodyPanel/Head"));

		Assert.Equal("Step 3", m_root.m_stepLabel.text);
		Step(m_root.m_chooseHairStyleWindow, Toggle(m_root.m_chooseHairStyleWindow.m_femaleCells[1]));
		Assert.Equal("Hair_2_black", SpriteOf(female, "HairPanel/Hair"));

		Assert.Equal("Step 4", m_root.m_stepLabel.text);
		// Clothing is hidden until a style is picked.
		Assert.False(female.transform.Find("ClothingPanel/Clothing").gameObject.activeSelf);
		Step(m_root.m_chooseClothesStyleWindow, Toggle(m_root.m_chooseClothesStyleWindow.m_femaleCells[1]));
		Assert.True(female.transform.Find("ClothingPanel/Clothing").gameObject.activeSelf);

		WhosWhoChooseClothesColorWindow color = m_root.m_chooseClothesColorWindow;
		Assert.Equal("Step 5", m_root.m_stepLabel.text);
		// Cell 1 of the style window is the dress, so the jeans group for the colour step is
		// hidden.
		Assert.False(color.m_femaleJeanCells[0].transform.parent.gameObject.activeSelf);
		Step(color, Toggle(color.m_femaleDressCells[1]));
		Assert.Equal("Dress_F_blue", SpriteOf(female, "ClothingPanel/Clothing"));
		Assert.Equal("Step 6", m_root.m_stepLabel.text);
		// After the fifth avatar step the label reads "Step 6" and the first question is shown.
		Assert.True(m_qw.m_questions[0].gameObject.activeSelf);
	}

	[Fact]
	public void QuestionsToggleRevealPicturesAndTheCreativeAnswerTintsTheHair()
	{
		BuildScene();
		ChooseAvatar();
		// Continue is hidden until the minimum number of answers is met.
		Assert.False(m_qw.m_questions[0].m_continueButton.gameObject.activeSelf);
		// Cell 1 is WorkOutside; only the outside picture shows.
		Answer(0, 1);
		Assert.True(m_qw.m_q2WorkOutsideSprite.gameObject.activeSelf);
		Assert.False(m_qw.m_q2WorkInsideSprite.gameObject.activeSelf);
		Next(0);
		Assert.Equal("Step 7", m_root.m_stepLabel.text);
		Answer(1, 0);
		Next(1);
		Answer(2, 0);
		Next(2);
		Answer(3, 1);
		// Cell 1 of Q3 is the power tool, which matches the tractor's filter, so the test waits
		// for it to be shown at full alpha.
		RunUntil(() => m_tractor.gameObject.activeSelf && m_tractor.alpha == 1f);
		Assert.False(m_root.m_scene.transform.Find("Desk").gameObject.activeSelf);
		Next(3);
		Answer(4, 0);
		Next(4);
		// Cell 1 of Q5 is TaskCreative, which opens Q6. The step label stays at 11 for that
		// follow-up.
		Answer(5, 1);
		Next(5);
		Assert.True(m_qw.m_questions[6].gameObject.activeSelf);
		Assert.Equal("Step 11", m_root.m_stepLabel.text);

		Answer(6, 0);
		UISprite hair = m_root.m_avatar.m_avatars[0].transform.Find("HairPanel/Hair").GetComponent<UISprite>();
		// Picking the red colour switches the hair to its grey variant, shows the creative truck,
		// and tints the hair red over the following frames.
		Assert.Equal("Hair_1_brown_grey", hair.spriteName);
		Assert.True(m_root.m_scene.m_creativeTruckSprite.gameObject.activeSelf);
		RunUntil(() => hair.color == Color.red);
		// Pressing the same colour again restores the plain hair sprite and clears TaskCreative.
		Answer(6, 0);
		Assert.Equal("Hair_1_brown", hair.spriteName);
		Assert.Equal(0, m_qw.PlayerAnswers[(int)A.TaskCreative]);
	}

	[Fact]
	public void ChosenAnswersRankTheSixteenCareersBestFirst()
	{
		BuildScene();
		ChooseAvatar();
		AnswerAll();
		Assert.False(m_qw.m_questions[6].gameObject.activeSelf);
		Assert.True(m_passCode.gameObject.activeSelf);

		A[] chosen = { A.WorkInside, A.WorkOnTeam, A.SubjectMath, A.ToolComputer, A.WorkWithFarmer, A.TaskFixing };
		// Asking for 20 of the 16 careers still returns each career once, as the set count shows.
		List<C> ranking = m_qw.GetCareerRecommendations(20);
		Assert.Equal(16, new HashSet<C>(ranking).Count);
		// The chosen answers are WorkInside, WorkOnTeam, SubjectMath, ToolComputer, WorkWithFarmer
		// and TaskFixing, the first cells picked by AnswerAll. The loop then checks that the
		// scores never rise down the list.
		Assert.Equal(new[] { C.GeospatialDataProvider, C.BankLoansOfficer }, ranking.GetRange(0, 2));
		for (int i = 1; i < 16; i++)
			Assert.True(Score(ranking[i - 1], chosen) >= Score(ranking[i], chosen));
	}

	[Fact]
	public void CareerSectionsRunInOrderAndSaveTheChoiceForTheReport()
	{
		BuildScene();
		ChooseAvatar();
		AnswerAll();
		Assert.Equal("Step 12", m_root.m_stepLabel.text);

		// A fresh classroom code is valid, so the pass code Continue appears.
		TypeCode(CodeGenerator.GetNextCode(Global.RoomType.Classroom));
		Press(m_passCode.m_continueButton);
		Assert.Equal("You could be: Geospatial Data Provider", m_bestMatch.m_careerLabels[0].GetComponent<UILabel>().text);
		Assert.Equal("Evan_GeospatialDataProvider", m_bestMatch.m_careerSprite.spriteName);
		Press(m_bestMatch.gameObject, "MoreInfo");
		WhosWhoCareerProfileWindow profile = m_root.m_careerProfileWindow;
		Assert.True(profile.gameObject.activeSelf);
		Assert.Equal("Geospatial Data Provider", profile.m_headerLabel.text);
		// The profile window shows entry 7 of m_careerProfileInfo for this career, and the body
		// mixes the text with NGUI colour tags.
		Assert.Contains("NAME:[-]\nPerson 7\n\n[000000]EDUCATION:[-]\nSchool 7\n\n[000000]JOB DESCRIPTION:[-]\nJob 7", profile.m_bodyLabel.text);

		Press(m_bestMatch.gameObject, "Continue");
		// The best match is not in the carousel's first slot, so cell 1 shows the second-ranked
		// career.
		Assert.Equal("Bank Loans Officer", m_browse.m_careerCells[1].m_label.text);
		Assert.True(m_browse.m_careerCells[1].m_seeMoreButton.GetComponent<Collider>().enabled);
		Press(m_browse.m_rightButton);
		// After one step right, cell 1's See More collider is disabled, while cell 2's still opens
		// the profile below.
		Assert.False(m_browse.m_careerCells[1].m_seeMoreButton.GetComponent<Collider>().enabled);
		string option = m_browse.m_careerCells[2].m_label.text;
		Press(m_browse.m_careerCells[2].m_seeMoreButton);
		Assert.Equal(option, profile.m_headerLabel.text);
		Press(m_browse.gameObject, "Continue");

		Assert.Equal("You could be: Geospatial Data Provider", m_choose.m_careerLabels[0].GetComponent<UILabel>().text);
		Assert.Equal("You could be: " + option, m_choose.m_careerLabels[1].GetComponent<UILabel>().text);
		// Continue stays hidden until one of the two careers is toggled.
		Assert.False(m_choose.m_continueButton.gameObject.activeSelf);
		// Toggle 1 picks the browsed option rather than the best match.
		Press(m_choose.m_toggleButtons[1]);
		Press(m_choose.m_continueButton);

		Assert.Equal(option, m_essay.m_careerLabel.text);
		// Submit is hidden until the essay input has text; the frame after setting the text lets
		// the section react.
		Assert.False(m_essay.m_submitButton.gameObject.activeSelf);
		m_essay.m_essayInput.value = "Maps that help farmers.";
		EngineLoop.Frame();
		Press(m_essay.m_submitButton);

		// WorkInside was answered, so only the inside portrait's label is shown, and it carries
		// the chosen career.
		Assert.True(m_final.m_insidePortrait.m_careerLabel.gameObject.activeSelf);
		Assert.False(m_final.m_outsidePortrait.m_careerLabel.gameObject.activeSelf);
		Assert.Equal(option, m_final.m_insidePortrait.m_careerLabel.text);
		Press(m_final.gameObject, "Continue");
		string save = File.ReadAllText(SavePath);
		// Right after Final, the report part of the save holds the choice and essay but is not yet
		// marked complete. Only after the return to Landing does it read complete.
		Assert.Contains("\"m_isComplete\":false", save.Substring(save.IndexOf("m_whosWhoReportData")));
		Assert.Contains("\"m_choseCareerName\":\"" + option + "\",\"m_choseCareerEssay\":\"Maps that help farmers.\"", save);
		RunUntil(() => ScreenManager.Instance.CurrentScreenType == ScreenManager.ScreenType.Landing);
		Assert.Contains("\"m_isComplete\":true", File.ReadAllText(SavePath).Substring(save.IndexOf("m_whosWhoReportData")));
		// The Who's Who root is gone once Landing is shown.
		Assert.Null(GameObject.Find("WhosWhoRoot"));
	}

	// Nothing in the code opens these four windows; a scene button would show them.
	[Fact]
	public void RecommendationAndDiscussionWindowsAskAboutTheTopCareers()
	{
		// No answers are given here, so the top three come from the unanswered ranking, the same
		// tied set that the tie test checks.
		BuildScene();
		GameObject root = m_root.gameObject;
		WhosWhoRecommendationWindow recommend = Win<WhosWhoRecommendationWindow>(root, "Recommend");
		recommend.m_recommendationButtons = new UIImageButton[3];
		for (int i = 0; i < 3; i++)
		{
			recommend.m_recommendationButtons[i] = Button(recommend.gameObject, "Career" + i, recommend.gameObject, "RecommendationButtonPressed");
			Node<UILabel>(recommend.m_recommendationButtons[i].gameObject, "Label");
		}
		WhosWhoRecommendationLikeWindow like = Win<WhosWhoRecommendationLikeWindow>(root, "Like");
		like.m_questionLabel = Node<UILabel>(like.gameObject, "Question");
		WhosWhoRecommendationDislikeWindow dislike = Win<WhosWhoRecommendationDislikeWindow>(root, "Dislike");
		dislike.m_questionLabel = Node<UILabel>(dislike.gameObject, "Question");
		dislike.m_input = Node<UIInput>(dislike.gameObject, "Input");
		Button(dislike.gameObject, "Continue", dislike.gameObject, "ContinueButtonPressed");
		WhosWhoClassroomDiscussionWindow discussion = Win<WhosWhoClassroomDiscussionWindow>(root, "Discussion");

		// Only three careers are requested, one per recommendation button.
		List<C> top = m_qw.GetCareerRecommendations(3);
		recommend.ShowWindow(true);
		Assert.Equal(WhosWhoRoot.CareerTypeToName(top[1]), recommend.m_recommendationButtons[1].transform.Find("Label").GetComponent<UILabel>().text);
		// Pressing button 1 makes top[1] the favourite and leaves the other two, in ranking order,
		// as rejected.
		Press(recommend.m_recommendationButtons[1]);
		Assert.Equal(top[1], m_root.FavouriteCareer);
		Assert.Equal(new[] { top[0], top[2] }, m_root.RejectedCareers);
		RunUntil(() => !recommend.gameObject.activeSelf);

		like.ShowWindow(false);
		// The like window names the favourite in parentheses.
		Assert.Contains("(" + WhosWhoRoot.CareerTypeToName(top[1]) + ")", like.m_questionLabel.text);
		dislike.ShowWindow(false);
		Assert.Contains(WhosWhoRoot.CareerTypeToName(top[0]), dislike.m_questionLabel.text);
		// The dislike window asks about each rejected career in turn, top[0] and then top[2], and
		// closes after the last Continue.
		Press(dislike.gameObject, "Continue");
		Assert.Contains(WhosWhoRoot.CareerTypeToName(top[2]), dislike.m_questionLabel.text);
		Press(dislike.gameObject, "Continue");
		RunUntil(() => !dislike.gameObject.activeSelf);
		discussion.ShowWindow(false);
		Assert.True(discussion.gameObject.activeSelf);
	}

	[Fact]
	public void AnswersStayWithinEachQuestionsMinimumAndMaximum()
	{
		BuildScene();
		ChooseAvatar();
		Answer(0, 0);
		Answer(0, 1);
		Assert.Equal(0, m_qw.PlayerAnswers[(int)A.WorkInside]);
		Assert.Equal(1, m_qw.PlayerAnswers[(int)A.WorkOutside]);
		Assert.Equal("toggle_button_idle", Toggle(m_qw.m_questions[0].m_cells[0]).normalSprite);
		Next(0);
		Answer(1, 0);
		Next(1);

		WhosWhoQuestion q = m_qw.m_questions[2];
		Answer(2, 0);
		Answer(2, 1);
		Answer(2, 2);
		Assert.NotNull(GameObject.Find("Audio: Incorrect"));
		Assert.Equal(0, m_qw.PlayerAnswers[(int)A.SubjectArt]);
		Assert.Equal("toggle_button_idle", Toggle(q.m_cells[2]).normalSprite);
		RunUntil(() => q.m_continueButton.gameObject.activeSelf);
		Assert.Equal("Done", q.m_titleLabel.text);
		Answer(2, 0);
		Answer(2, 1);
		Assert.False(q.m_continueButton.gameObject.activeSelf);
		Answer(2, 2);
		Assert.Equal(1, m_qw.PlayerAnswers[(int)A.SubjectArt]);
		Next(2);

		Answer(3, 0);
		Next(3);
		Answer(4, 0);
		Next(4);
		Answer(5, 0);
		Answer(5, 1);
		Answer(5, 2);
		Assert.Equal(1, m_qw.PlayerAnswers[(int)A.TaskFixing]);
		Assert.Equal(1, m_qw.PlayerAnswers[(int)A.TaskAnimals]);
	}

	// Ties keep one order, so the best match is the carousel's first career and never shows again.
	[Fact]
	public void TiedCareersRankTheSameForEverySection()
	{
		BuildScene();
		// With no answers every score is tied, and this checks that the first three results are
		// the same whether three or twenty are requested.
		List<C> top = m_qw.GetCareerRecommendations(3);
		Assert.Equal(top, m_qw.GetCareerRecommendations(20).GetRange(0, 3));
		Assert.Equal(new HashSet<C> { C.Dietician, C.Welder, C.Photographer }, new HashSet<C>(top));
	}

	[Theory]
	[InlineData("classroom", true)]
	[InlineData("universal", true)]
	[InlineData("rotunda", false)]
	[InlineData("broken", false)]
	[InlineData("", false)]
	public void PassCodeContinueShowsOnlyForAClassroomCode(string kind, bool valid)
	{
		// Builds a pass code section on its own, without BuildScene, and starts it directly before
		// typing a code.
		GameObject go = Inactive("PassCode");
		m_passCode = go.AddComponent<WhosWhoCareerPassCode>();
		m_passCode.m_codeInput = Node<UIInput>(go, "Code");
		m_passCode.m_continueButton = Node<UIImageButton>(go, "Continue");
		go.SetActive(true);
		m_passCode.StartCareerScreen();
		string classroom = CodeGenerator.GetNextCode(Global.RoomType.Classroom);
		// The "broken" code keeps the classroom code's first four characters and swaps its fifth
		// between A and B, so it differs from any valid code. Rotunda codes and the empty string
		// are rejected as well.
		Dictionary<string, string> codes = new Dictionary<string, string> { { "classroom", classroom }, { "universal", Global.UNIVERSAL_PASS_CODE },
			{ "rotunda", CodeGenerator.GetNextCode(Global.RoomType.Rotunda) }, { "broken", classroom.Substring(0, 4) + (classroom[4] == 'A' ? "B" : "A") }, { "", "" } };
		TypeCode(codes[kind]);
		// Continue shows only for the classroom and universal codes.
		Assert.Equal(valid, m_passCode.m_continueButton.gameObject.activeSelf);
	}
}
