/*
 * Runs a timed quiz. It gathers the question components under this object and drives a state
 * machine. Each round picks a question by a repeating type rotation, shows it in the template that
 * matches its runtime type, and grades it through that template, which updates the score and
 * streak multiplier. Play loops until no question is left or the clock reaches zero. ChangeState
 * is re-entrant: several Start* handlers call it again, so one call can pass from ChooseQuestion
 * to AskQuestion, or from AnswerQuestion to ShowQuestionResult. The return to ChooseQuestion comes
 * from Update watching the banner, or from a tween's completion callback. Questions move between
 * the unasked list, the skipped list and a per-question wrong-answer count.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class WhereInTheWorldQuestionnaire : Base
{
	/// <summary>
	/// Each value except None and Num has a Start* handler run by ChangeState when it is entered.
	/// None is only the value before Start, and Num is never entered.
	/// </summary>
	public enum State
	{
		None				= -1,
		
		ChooseQuestion		= 0,
		AskQuestion,		
		AnswerQuestion,		
		ShowQuestionResult,	
		SkipQuestion,
		TimesUp,			
		EndResults,			
		
		Num,
	}
	/// <summary>
	/// Starts at None so that the first ChangeState(ChooseQuestion) in Start is not ignored as a
	/// repeat of the current state.
	/// </summary>
	private State m_state = State.None;
	
	/// <summary>
	/// Filled in Awake, and a question is removed once AskQuestion shows it, so each question is
	/// drawn from here at most once.
	/// </summary>
	private List<WhereInTheWorldQuestion> m_unaskedQuestions = new List<WhereInTheWorldQuestion>();
	private List<WhereInTheWorldQuestion> m_askedQuestions = new List<WhereInTheWorldQuestion>();
	/// <summary>
	/// Questions the player left with the skip button. The chooser avoids them until nothing else
	/// is left, and AskQuestion drops a question from here when it is asked again.
	/// </summary>
	private List<WhereInTheWorldQuestion> m_skippedQuestions = new List<WhereInTheWorldQuestion>();
	/// <summary>
	/// Wrong-answer count per question. An entry goes away when the question is answered correctly,
	/// or when it reaches MAX_QUESTION_TRIES, after which that question cannot be chosen again.
	/// </summary>
	private Dictionary<WhereInTheWorldQuestion,int> m_incorrectlyAnsweredQuestions = new Dictionary<WhereInTheWorldQuestion,int>();

	private WhereInTheWorldQuestion.GroupType m_lastAskedQuestionGroupType = WhereInTheWorldQuestion.GroupType.None;
	
	public WhereInTheWorldMultipleChoiceTemplate m_multipleChoiceTemplate = null;
	public WhereInTheWorldFillBlankTemplate m_fillBlankTemplate = null;
	public WhereInTheWorldMatchingTemplate m_matchingTemplate = null;
	public WhereInTheWorldOpenEndedTemplate m_openEndedTemplate = null;
	public WhereInTheWorldLandUseTemplate m_landUseTemplate = null;
	public WhereInTheWorldResultsWindow m_resultsWindow = null;
	public WhereInTheWorldBanner m_banner = null;
	
	public UILabel m_questionScoreLabel = null;
	public UILabel m_streakMultiplierLabel0 = null;
	public UILabel m_streakMultiplierLabel1 = null;
	public UILabel m_questionLabel = null;
	public UISprite m_questionNumberSprite = null;
	public UILabel m_questionNumberLabel = null;
	public UIImageButton m_submitButton = null;
	public UIImageButton m_hintButton = null;
	public UIImageButton m_noAudioSkipButton = null;
	public UIImageButton m_skipButton = null;
	public UIPanel m_questionPanel = null;
	public NumberTally m_scoreTally = null;
	public WhereInTheWorldClock m_clock = null;
	public ParticleSystem[] m_resultsParticleSystems = null;
	
	private WhereInTheWorldQuestion m_currentQuestion = null;
	/// <summary>
	/// Set in StartStateAskQuestion from the question's runtime type. It answers IsCorrect and
	/// ShowResultsBanner for the current round.
	/// </summary>
	public WhereInTheWorldQuestionTemplate m_currentQuestionTemplate = null;
	
	
	public AudioClip m_questionAppearAudioClip = null;
	public AudioClip m_correctAnswerChimeAudioClip = null;
	public AudioClip m_incorrectAnswerBuzzAudioClip = null;
	public AudioClip m_pickupItemAudioClip = null;
	public AudioClip m_dropItemAudioClip = null;
	public AudioClip m_resultsCheerAudioClip = null;
	
	private const int SCORE_PER_QUESTION = 100;
	/// <summary>
	/// Third wrong answer drops the question and costs a flat SCORE_PER_QUESTION.
	/// </summary>
	private const int MAX_QUESTION_TRIES = 3;
	private int m_currentScore = 0;
	
	/// <summary>
	/// ChooseNextQuestion steps through these in order and wraps after LandUse. The rotation is MC,
	/// FB, Matching, MC, FB, MC, OpenEnded, LandUse, then again.
	/// </summary>
	public enum QuestionRolloutState
	{
		None = -1,
		
		MultipleChoice1 = 0,
		FillBlank1,
		Matching1,
		MultipleChoice2,
		FillBlank2,
		MultipleChoice3,
		OpenEnded,
		LandUse,
		
		Num,
	}

	private QuestionRolloutState m_questionRolloutState = QuestionRolloutState.None;
	/// <summary>
	/// The CurrentChoice setter shows the submit button when this is set to zero or more.
	/// </summary>
	private int m_currentChoice = -1;
	
	// score streaks
	private Vector3 m_streakMultiplierLabelDefaultScale = Vector3.one;
	private Vector3 m_streakMultiplierLabelDefaultPosition = Vector3.zero;
	/// <summary>
	/// Begins at 1, rises by 1 with each correct answer and falls back to 1 on any wrong one.
	/// QuestionScore multiplies by it.
	/// </summary>
	private int m_currentScoreStreakMultiplier = 1;
	private int m_maxScoreStreakMultiplier = 1;
	
	/// <summary>
	/// Question text and typed answer of each open-ended question answered correctly, in answer
	/// order.
	/// </summary>
	private List<KeyValuePair<string,string>> m_answeredOpenEndedQuestions = new List<KeyValuePair<string,string>>();
	
	public override void Awake()
	{
		base.Awake();
		
		m_state = State.None;
		
		// All UI starts hidden. Only the question panel, the chosen template and the results
		// window are shown later.
		NGUITools.SetActive(m_questionPanel.gameObject,false);
		NGUITools.SetActive(m_multipleChoiceTemplate.gameObject,false);
		NGUITools.SetActive(m_fillBlankTemplate.gameObject,false);
		NGUITools.SetActive(m_matchingTemplate.gameObject,false);
		NGUITools.SetActive(m_openEndedTemplate.gameObject,false);
		NGUITools.SetActive(m_landUseTemplate.gameObject,false);
		NGUITools.SetActive(m_resultsWindow.gameObject,false);
		
		// Questions with m_requiresRotunda are skipped, so they never enter any of the lists.
		WhereInTheWorldQuestion[] questions = gameObject.GetComponentsInChildren<WhereInTheWorldQuestion>();
		m_unaskedQuestions.Clear();
		m_askedQuestions.Clear();
		m_incorrectlyAnsweredQuestions.Clear();
		m_skippedQuestions.Clear();
		foreach (WhereInTheWorldQuestion question in questions)
		{
			// rotunda asks questions itself, not this particular questionnaire
			if (question.m_requiresRotunda)
			{
				continue;
			}
			
			m_unaskedQuestions.Add(question);
		}
		
		// Taken once here so the streak animations can return the labels to their layout values
		// after scaling or moving them.
		m_streakMultiplierLabelDefaultScale = m_streakMultiplierLabel0.transform.localScale;
		m_streakMultiplierLabelDefaultPosition = m_streakMultiplierLabel0.transform.localPosition;
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	public override void Start()
	{
		base.Start();
		
		m_currentScore = 0;
		m_currentScoreStreakMultiplier = 1;
		m_maxScoreStreakMultiplier = 1;
		// Resets the displayed score to 0. The streak label shows "X1" and the fading copy label
		// is hidden.
		m_scoreTally.SetValue(m_currentScore,true);
		m_streakMultiplierLabel0.text = "X" + m_currentScoreStreakMultiplier;
		m_streakMultiplierLabel0.alpha = 1.0f;
		m_streakMultiplierLabel1.alpha = 0.0f;
		
		// ChooseNextQuestion increments before use, so starting at None (-1) makes the first pick
		// MultipleChoice1 (0).
		m_questionRolloutState = QuestionRolloutState.None;
		
		foreach (ParticleSystem particleSystem in m_resultsParticleSystems)
		{
			// Clears any leftover particles and stops emission until StartStateEndResults turns it
			// back on.
			particleSystem.Clear();
			particleSystem.EnableEmission(false);
		}
		
		ChangeState(State.ChooseQuestion);
	}

	public void Update()
	{
		// The clock is checked only in play states. TimesUp and EndResults are final, so nothing
		// is done in them.
		switch (m_state)
		{
		case State.ChooseQuestion:
		case State.AskQuestion:
		case State.AnswerQuestion:
		case State.ShowQuestionResult:
		case State.SkipQuestion:
			
			if (m_clock.TimeRemainingInSeconds <= 0.0f)
			{
				ChangeState(State.TimesUp);
			}
			else if (m_state == State.ShowQuestionResult)
			{
				// The results banner's end is found by checking every frame rather than by a
				// callback.
				if (m_banner.IsFinished)
				{
					ChangeState(State.ChooseQuestion);
				}
			}
			
			break;
			
		case State.TimesUp:
		case State.EndResults:
			break;
		}
	}
	
	
	public void ChangeState(State newState)
	{
		// Setting the current state again does nothing, so its entry handler cannot run twice in a
		// row.
		if (m_state == newState)
		{
			return;
		}
		
		m_state = newState;
		
		switch(m_state)
		{
		case State.ChooseQuestion:		StartStateChooseQuestion();					break;
		case State.AskQuestion:			StartStateAskQuestion();					break;
		case State.AnswerQuestion:		StartStateAnswerQuestion();					break;
		case State.ShowQuestionResult:	StartStateShowQuestionResult();				break;
		case State.TimesUp:				StartStateTimesUp();						break;
		case State.EndResults:			StartStateEndResults();						break;
		case State.SkipQuestion:		StartStateSkipQuestion();					break;
		}
	}
	
	private void StartStateChooseQuestion()
	{
		// The previous round must have cleared m_currentQuestion first; ShowQuestionResult and
		// SkipQuestion do this.
		if (m_currentQuestion != null)
		{
			Debug.LogError("Logic Error: StartStateChooseQuestion");
			return;
		}
		
		
		WhereInTheWorldQuestion chosenQuestion = ChooseNextQuestion();
		if (chosenQuestion == null)
		{
			// A null pick means every list is used up, which ends the game without the clock
			// running out.
			ChangeState(State.EndResults);
		}
		else
		{
			AskQuestion(chosenQuestion);
		}
	}
	
	private void StartStateAskQuestion()
	{
		// The hint button shows only when the question has a hint. The skip button is raised to
		// y=45 in that case so the two do not overlap, and sits at 0 otherwise.
		bool newShowHint = false;
		if (m_currentQuestion != null)
		{
			newShowHint = m_currentQuestion.m_hasHint;
		}
		
		NGUITools.SetActive(m_hintButton.gameObject,newShowHint);
		
		// The no-audio skip button appears only when the question carries an audio clip.
		if (m_currentQuestion != null && m_currentQuestion.m_audioClip != null)
		{
			NGUITools.SetActive(m_noAudioSkipButton.gameObject,true);
		}
		else
		{
			NGUITools.SetActive(m_noAudioSkipButton.gameObject,false);
		}
		
		NGUITools.SetActive(m_skipButton.gameObject,true);
		
		if (m_hintButton.gameObject.activeSelf)
		{
			m_skipButton.transform.localPosition = new Vector3(0.0f,45.0f,0.0f);
		}
		else
		{
			m_skipButton.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);
		}
		
		NGUITools.SetActive(m_questionPanel.gameObject,true);
		// Fades the panel in over 1s while it rises from 50 units below DefaultLocalPosition over
		// 2s.
		m_questionPanel.alpha = 0.0f;
		HOTween.To(m_questionPanel,1.0f,new TweenParms().Prop("alpha",1.0f));
		
		m_questionPanel.transform.localPosition = DefaultLocalPosition + new Vector3(0.0f,-50.0f,0.0f);
		HOTween.To(m_questionPanel.transform,2.0f,new TweenParms().Prop("localPosition",DefaultLocalPosition));

		// Shows the points for a correct answer at the current streak; at X3 this reads "300pts".
		m_questionScoreLabel.text = QuestionScore + "pts";
		m_questionLabel.text = m_currentQuestion.m_questionString;
		// The postfix is added after a blank line only when it is non-empty.
		if (m_currentQuestion.m_questionStringPostfix != null && m_currentQuestion.m_questionStringPostfix.Length > 0)
		{
			m_questionLabel.text += "\n\n" + m_currentQuestion.m_questionStringPostfix;
		}
		
		if (m_questionNumberSprite != null)
		{
			switch (m_currentQuestion.m_questionCategory)
			{
			case WhereInTheWorldQuestion.QuestionCategory.Geography:
			// Unknown categories fall back to the geography marker.
			default:
				m_questionNumberSprite.spriteName = "question_marker_bg_geography";
				break;
			case WhereInTheWorldQuestion.QuestionCategory.Agriculture:
				m_questionNumberSprite.spriteName = "question_marker_bg_agriculture";
				break;
			case WhereInTheWorldQuestion.QuestionCategory.Lifestyle:
				m_questionNumberSprite.spriteName = "question_marker_bg_lifestyle";
				break;
			}
		}
		
		if (m_questionNumberLabel != null)
		{
			m_questionNumberLabel.text = m_currentQuestion.m_questionNumber.ToString();
		}

		m_currentQuestionTemplate = null;
		
		// The template is chosen by the question's runtime subclass. The template then lays the
		// question out, and later grades it.
		if (m_currentQuestion is WhereInTheWorldQuestionMultipleChoice)
		{
			m_currentQuestionTemplate = m_multipleChoiceTemplate;
		}
		else if (m_currentQuestion is WhereInTheWorldQuestionFillBlank)
		{
			m_currentQuestionTemplate = m_fillBlankTemplate;
		}
		else if (m_currentQuestion is WhereInTheWorldQuestionMatching)
		{
			m_currentQuestionTemplate = m_matchingTemplate;
		}
		else if (m_currentQuestion is WhereInTheWorldQuestionOpenEnded)
		{
			m_currentQuestionTemplate = m_openEndedTemplate;
		}
		else if (m_currentQuestion is WhereInTheWorldQuestionLandUse)
		{
			m_currentQuestionTemplate = m_landUseTemplate;
		}
		
		m_currentQuestionTemplate.ShowQuestion(m_currentQuestion);
		
		AudioManager.Instance.Play(m_questionAppearAudioClip);
	}
	
	private void StartStateAnswerQuestion()
	{
		// All answer and skip buttons are hidden so no second input arrives while the result is
		// shown.
		NGUITools.SetActive(m_hintButton.gameObject,false);
		NGUITools.SetActive(m_noAudioSkipButton.gameObject,false);
		NGUITools.SetActive(m_skipButton.gameObject,false);
		NGUITools.SetActive(m_submitButton.gameObject,false);
		
		m_currentQuestionTemplate.ShowOurAnswerOnly();
		
		// Moves straight on within this call, so AnswerQuestion lasts less than a frame.
		ChangeState(State.ShowQuestionResult);
	}
	
	private void StartStateShowQuestionResult()
	{
		if (m_currentQuestionTemplate.IsCorrect)
		{
			// The points use the multiplier from before the increment. At X2 a correct answer adds
			// 200, and the next question is worth 300.
			m_currentScore += QuestionScore;
			m_currentScoreStreakMultiplier++;
			if (m_currentScoreStreakMultiplier > m_maxScoreStreakMultiplier)
			{
				m_maxScoreStreakMultiplier = m_currentScoreStreakMultiplier;
			}
			m_scoreTally.SetValue(m_currentScore,false);
			m_streakMultiplierLabel0.text = "X" + m_currentScoreStreakMultiplier;
			// A correct answer clears any earlier wrong-answer count for this question.
			m_incorrectlyAnsweredQuestions.Remove(m_currentQuestion);
			
			AudioManager.Instance.Play(m_correctAnswerChimeAudioClip);
			
			// Two tweens pulse the label to 1.5 times its size over 0.25s, then back to its
			// default over the next 0.25s, through the delay.
			HOTween.To(m_streakMultiplierLabel0.transform,0.25f,
				new TweenParms()
					.Prop("localScale",m_streakMultiplierLabelDefaultScale * 1.50f)
					);
			
			HOTween.To(m_streakMultiplierLabel0.transform,0.25f,
				new TweenParms()
					.Prop("localScale",m_streakMultiplierLabelDefaultScale)
					.Delay(0.25f)
					);
			
			// Only correct open-ended answers are recorded, with the raw text from the template's
			// input field.
			if (m_currentQuestionTemplate is WhereInTheWorldOpenEndedTemplate && m_currentQuestion != null)
			{
				WhereInTheWorldQuestionOpenEnded question = (WhereInTheWorldQuestionOpenEnded)m_currentQuestion;
				WhereInTheWorldOpenEndedTemplate template = (WhereInTheWorldOpenEndedTemplate)m_currentQuestionTemplate;
				AddOpenEndedQuestionAndAnswer(question.m_questionString,template.m_input.value);
			}
			
			AnalyticsManager.LogEventWithParameter("where_in_the_world_correct_answer","question_number",m_currentQuestion.m_questionNumber.ToString());
		}
		else
		{
			// show the previous score streak
			m_streakMultiplierLabel1.text = m_streakMultiplierLabel0.text;
			
			// move the multipler up and off screen, fading out
			m_streakMultiplierLabel1.transform.localPosition = m_streakMultiplierLabelDefaultPosition;
			m_streakMultiplierLabel1.alpha = 1.0f;
			HOTween.To(m_streakMultiplierLabel1.transform,0.5f,
				new TweenParms()
					.Prop("localPosition",m_streakMultiplierLabelDefaultPosition + new Vector3(0.0f,-50.0f,0.0f))
					);
			HOTween.To(m_streakMultiplierLabel1,0.5f,
				new TweenParms()
					.Prop("alpha",0.0f)
					);
			
			// pop the new multipler label in after the old one leaves
			m_streakMultiplierLabel0.transform.localScale = new Vector3(0.001f,0.001f,1.0f);
			HOTween.To(m_streakMultiplierLabel0.transform,0.5f,
				new TweenParms()
					.Prop("localScale",m_streakMultiplierLabelDefaultScale)
					.Delay(0.5f)
					);
			
			// reset the score streak starting over
			m_currentScoreStreakMultiplier = 1;
			m_streakMultiplierLabel0.text = "X" + m_currentScoreStreakMultiplier;
			
			// The count starts at 0 on the first miss and is then incremented, so it reads 1 after
			// one wrong answer.
			if (!m_incorrectlyAnsweredQuestions.ContainsKey(m_currentQuestion))
			{
				m_incorrectlyAnsweredQuestions.Add(m_currentQuestion,0);
			}
			m_incorrectlyAnsweredQuestions[m_currentQuestion]++;
			
			// On the third miss, with MAX_QUESTION_TRIES of 3, the question leaves the count
			// table. It is already out of the unasked and skipped lists, so the chooser cannot
			// return it. The 100-point penalty does not scale with the multiplier and is clamped
			// at 0, so a score of 50 becomes 0.
			if (m_incorrectlyAnsweredQuestions[m_currentQuestion] >= MAX_QUESTION_TRIES)
			{
				// remove the question altogether
				m_incorrectlyAnsweredQuestions.Remove(m_currentQuestion);
				
				// minus score
				m_currentScore -= SCORE_PER_QUESTION;
				if (m_currentScore < 0)
				{
					m_currentScore = 0;
				}
				m_scoreTally.SetValue(m_currentScore,false);
			}
			
			AudioManager.Instance.Play(m_incorrectAnswerBuzzAudioClip);
			
			AnalyticsManager.LogEventWithParameter("where_in_the_world_incorrect_answer","question_number",m_currentQuestion.m_questionNumber.ToString());
		}

		if (m_currentQuestionTemplate.ShowResultsBanner)
		{
			HOTween.To(m_questionPanel,1.0f,
				new TweenParms()
					.Prop("alpha",0.0f)
					);
			
			HOTween.To(m_questionPanel.transform,1.0f,
				new TweenParms()
					.Prop("localPosition",DefaultLocalPosition + new Vector3(0.0f,-50.0f,0.0f))
					);
			
			m_currentQuestionTemplate.HideQuestion();
			
			WhereInTheWorldBanner.BannerType bannerType = WhereInTheWorldBanner.BannerType.Correct;
			// Open-ended and land-use answers always get the neutral OK banner, whatever IsCorrect
			// returned.
			if (m_currentQuestionTemplate is WhereInTheWorldOpenEndedTemplate || m_currentQuestionTemplate is WhereInTheWorldLandUseTemplate)
			{
				bannerType = WhereInTheWorldBanner.BannerType.OK;
			}
			else
			{
				bannerType = m_currentQuestionTemplate.IsCorrect ? WhereInTheWorldBanner.BannerType.Correct : WhereInTheWorldBanner.BannerType.Incorrect;
			}
			
			// only allow retries for incorrect questions with retry
			bool isChallengeAndRetryQuestion = (bannerType == WhereInTheWorldBanner.BannerType.Correct || (bannerType == WhereInTheWorldBanner.BannerType.Incorrect && !m_incorrectlyAnsweredQuestions.ContainsKey(m_currentQuestion)));
			
			WhereInTheWorldRoot.Instance.m_banner.ShowBanner(bannerType,m_currentQuestion,isChallengeAndRetryQuestion);

		}
		else
		{
			// Without a banner, the end of the 1s fade returns to ChooseQuestion through
			// StartStateHideQuestionFinished.
			HOTween.To(m_questionPanel,1.0f,
				new TweenParms()
					.Prop("alpha",0.0f)
					.OnComplete(StartStateHideQuestionFinished)
				);
			
			HOTween.To(m_questionPanel.transform,1.0f,
				new TweenParms()
					.Prop("localPosition",DefaultLocalPosition + new Vector3(0.0f,-50.0f,0.0f))
				);
			
			m_currentQuestionTemplate.HideQuestion();
		}
		
		// we only allow one question at a time
		m_currentQuestion = null;
	}
	private void StartStateHideQuestionFinished(TweenEvent e)
	{
		ChangeState(State.ChooseQuestion);
	}
	
	/// <summary>
	/// The question stays out of the unasked list. After the no-audio skip it is also not in the
	/// skipped list, so it comes back only if it still has a wrong-answer count.
	/// </summary>
	private void StartStateSkipQuestion()
	{
		NGUITools.SetActive(m_hintButton.gameObject,false);
		NGUITools.SetActive(m_noAudioSkipButton.gameObject,false);
		NGUITools.SetActive(m_skipButton.gameObject,false);
		NGUITools.SetActive(m_submitButton.gameObject,false);
		
		if (m_questionPanel != null)
		{
			// The 1s fade completes into StartStateHideQuestionFinished, which starts the next
			// round.
			HOTween.To(m_questionPanel,1.0f,
				new TweenParms()
					.Prop("alpha",0.0f)
					.OnComplete(StartStateHideQuestionFinished)
				);
			
			HOTween.To(m_questionPanel.transform,1.0f,
				new TweenParms()
					.Prop("localPosition",DefaultLocalPosition + new Vector3(0.0f,-50.0f,0.0f))
					);
		}
		
		if (m_currentQuestionTemplate != null)
		{
			m_currentQuestionTemplate.HideQuestion();
		}
		
		if (m_currentQuestion != null)
		{
			AnalyticsManager.LogEventWithParameter("where_in_the_world_skip_question","question_number",m_currentQuestion.m_questionNumber.ToString());
			m_currentQuestion = null;
		}
	}
	
	// the entire game is over
	private void StartStateTimesUp()
	{
		NGUITools.SetActive(m_submitButton.gameObject,false);
		
		// The panel fades and slides out, and the template is hidden and cleared. Then the TimesUp
		// banner shows and the state moves on to EndResults within the same call.
		HOTween.To(m_questionPanel,1.0f,
			new TweenParms()
				.Prop("alpha",0.0f)
			);
		
		HOTween.To(m_questionPanel.transform,1.0f,
			new TweenParms()
				.Prop("localPosition",DefaultLocalPosition + new Vector3(0.0f,-50.0f,0.0f))
			);
		
		if (m_currentQuestionTemplate != null)
		{
			m_currentQuestionTemplate.HideQuestion();
			m_currentQuestionTemplate = null;
		}
		
		WhereInTheWorldRoot.Instance.m_banner.ShowBanner(WhereInTheWorldBanner.BannerType.TimesUp,null,false);

		ChangeState(State.EndResults);
	}
	
	// all questions asked or timer ran out
	private void StartStateEndResults()
	{
		// stop the clock so we know how much time they finished with
		m_clock.Stop();
		
		// play effect
		foreach (ParticleSystem particleSystem in m_resultsParticleSystems)
		{
			particleSystem.EnableEmission(true);
		}
		
		AudioManager.Instance.Play(m_resultsCheerAudioClip);
		
		// bring up results window
		m_resultsWindow.Show(m_currentScore,m_maxScoreStreakMultiplier);
	}

	
	private void AskQuestion(WhereInTheWorldQuestion question)
	{
		NGUITools.SetActive(m_submitButton.gameObject,false);

		m_currentQuestion = question;
		// Stores the question's group type; nothing in this class reads it.
		m_lastAskedQuestionGroupType = m_currentQuestion.m_groupType;
		
		// The asked list keeps each question once even when it is asked again.
		if (!m_askedQuestions.Contains(m_currentQuestion))
		{
			m_askedQuestions.Add(m_currentQuestion);
		}
		
		// Removing from both lists makes a skipped or newly drawn question live only in
		// m_currentQuestion and, if missed before, the count table.
		m_unaskedQuestions.Remove(m_currentQuestion);
		m_skippedQuestions.Remove(m_currentQuestion);
		
		ChangeState(State.AskQuestion);
	}
	
	
	private void SubmitButtonPressed(GameObject go)
	{
		ChangeState(State.AnswerQuestion);
	}
	
	private WhereInTheWorldQuestion ChooseNextQuestion()
	{
		// After LandUse (7) the increment gives Num (8), which wraps back to MultipleChoice1.
		m_questionRolloutState++;
		if (m_questionRolloutState >= QuestionRolloutState.Num)
		{
			m_questionRolloutState = QuestionRolloutState.MultipleChoice1;
		}
		
		WhereInTheWorldQuestion.QuestionType questionType = WhereInTheWorldQuestion.QuestionType.None;
		
		switch (m_questionRolloutState)
		{
		case QuestionRolloutState.MultipleChoice1:		questionType = WhereInTheWorldQuestion.QuestionType.MultipleChoice;		break;
		case QuestionRolloutState.FillBlank1:			questionType = WhereInTheWorldQuestion.QuestionType.FillBlank;			break;
		case QuestionRolloutState.Matching1:			questionType = WhereInTheWorldQuestion.QuestionType.Matching;			break;
		case QuestionRolloutState.MultipleChoice2:		questionType = WhereInTheWorldQuestion.QuestionType.MultipleChoice;		break;
		case QuestionRolloutState.FillBlank2:			questionType = WhereInTheWorldQuestion.QuestionType.FillBlank;			break;
		case QuestionRolloutState.MultipleChoice3:		questionType = WhereInTheWorldQuestion.QuestionType.MultipleChoice;		break;
		case QuestionRolloutState.OpenEnded:			questionType = WhereInTheWorldQuestion.QuestionType.OpenEnded;			break;
		case QuestionRolloutState.LandUse:				questionType = WhereInTheWorldQuestion.QuestionType.LandUse;			break;
		}
		
		return ChooseNextQuestionWithType(questionType);
	}
	
	private WhereInTheWorldQuestion ChooseNextQuestionWithType(WhereInTheWorldQuestion.QuestionType questionType)
	{
		// Tried in order: a missed, unskipped question of the requested type, taken in dictionary
		// order, not at random. Next come a random unasked one of that type, then a random unasked
		// multiple choice. The same three checks run again, then any unasked question. After that
		// comes any missed question that was not skipped, and finally a skipped one. Null is
		// returned only when all of these are empty.
		List<WhereInTheWorldQuestion> questions = new List<WhereInTheWorldQuestion>();
		
		// first try to find a matching incorrect type of question that is not skipped
		foreach (WhereInTheWorldQuestion question in m_incorrectlyAnsweredQuestions.Keys)
		{
			if (question.GetQuestionType == questionType && !m_skippedQuestions.Contains(question))
			{
				return question;
			}
		}
		
		// then try to find a matching unasked type of question
		questions.Clear();
		foreach (WhereInTheWorldQuestion question in m_unaskedQuestions)
		{
			if (question.GetQuestionType == questionType)
			{
				questions.Add(question);
			}
		}
		if (questions.Count > 0)
		{
			// Random.Range with int bounds excludes the upper bound, so the index is always in
			// range.
			return questions[Random.Range(0,questions.Count)];
		}
		
		// new experiement: die back to multiple choice
		
		// then try to find an unasked multipler choice question
		questions.Clear();
		foreach (WhereInTheWorldQuestion question in m_unaskedQuestions)
		{
			if (question.GetQuestionType == WhereInTheWorldQuestion.QuestionType.MultipleChoice)
			{
				questions.Add(question);
			}
		}
		if (questions.Count > 0)
		{
			return questions[Random.Range(0,questions.Count)];
		}
		
		// now die back to an unresolved incorrect
		foreach (WhereInTheWorldQuestion question in m_incorrectlyAnsweredQuestions.Keys)
		{
			if (question.GetQuestionType == questionType && !m_skippedQuestions.Contains(question))
			{
				return question;
			}
		}
		
		questions.Clear();
		foreach (WhereInTheWorldQuestion question in m_unaskedQuestions)
		{
			if (question.GetQuestionType == questionType)
			{
				questions.Add(question);
			}
		}
		if (questions.Count > 0)
		{
			return questions[Random.Range(0,questions.Count)];
		}
		
		// then try to find an unasked multipler choice question
		questions.Clear();
		foreach (WhereInTheWorldQuestion question in m_unaskedQuestions)
		{
			if (question.GetQuestionType == WhereInTheWorldQuestion.QuestionType.MultipleChoice)
			{
				questions.Add(question);
			}
		}
		if (questions.Count > 0)
		{
			return questions[Random.Range(0,questions.Count)];
		}

		// or find any unasnwered question
		questions.Clear();
		foreach (WhereInTheWorldQuestion question in m_unaskedQuestions)
		{
			questions.Add(question);
		}
		if (questions.Count > 0)
		{
			return questions[Random.Range(0,questions.Count)];
		}	
		
		// otherwise last resort options...
		
		questions.Clear();
		
		// then an error'd question that wasn't skipped
		if (m_incorrectlyAnsweredQuestions.Count > 0)
		{
			// Copies the keys into a new list and keeps the missed questions whose type differs
			// from the requested one, since those were not tried above.
			List<WhereInTheWorldQuestion> errorQuestions = new List<WhereInTheWorldQuestion>(m_incorrectlyAnsweredQuestions.Keys);
			foreach (WhereInTheWorldQuestion question in errorQuestions)
			{
				// but skip them if we can
				if (!m_skippedQuestions.Contains(question))
				{
					questions.Add(question);
				}
			}
		}
		if (questions.Count > 0)
		{
			return questions[Random.Range(0,questions.Count)];
		}
		
		// or then the skipped questions, which have to be asked eventually
		if (m_skippedQuestions.Count > 0)
		{
			// Skipped questions come last. A game that still has them cannot end except by the
			// clock.
			return m_skippedQuestions[Random.Range(0,m_skippedQuestions.Count)];
		}
		
		return null;
	}
	
	public void AddOpenEndedQuestionAndAnswer(string question, string answer)
	{
		// chop off the warnings
		string questionCopy = question;
		// Drops everything from the first "Note:" on, then trailing whitespace. "Why farm here?
		// Note: be brief" is stored as "Why farm here?".
		int noteIndex = questionCopy.IndexOf("Note:");
		if (noteIndex != -1)
		{
			questionCopy = questionCopy.Substring(0,noteIndex);
		}
		
		// chop off any extra whitespace
		questionCopy = questionCopy.TrimEnd();
		
		KeyValuePair<string,string> questionAnswerPair = new KeyValuePair<string,string>(questionCopy,answer);
		// Entries are appended without a duplicate check, so each correct answer adds a pair.
		m_answeredOpenEndedQuestions.Add(questionAnswerPair);
	}
	
	public List<KeyValuePair<string,string>> AnsweredOpenEndedQuestions
	{
		// Returns the live list, so changes made by callers reach the stored answers.
		get { return m_answeredOpenEndedQuestions; }
	}
	
	public int CurrentChoice
	{
		get { return m_currentChoice; }
		set
		{
			m_currentChoice = value;
			// A negative value does not hide the submit button. It is hidden only by AskQuestion
			// and the AnswerQuestion, SkipQuestion and TimesUp handlers.
			if (m_currentChoice >= 0)
			{
				NGUITools.SetActive(m_submitButton.gameObject,true);
			}
		}
	}
	public int QuestionScore
	{
		// For example, 100 points at X1 and 400 points at X4.
		get { return SCORE_PER_QUESTION * m_currentScoreStreakMultiplier; }
	}
	
	// hints, no audio skip, and skip
	
	public void HintButtonPressed(GameObject go)
	{
		// Does nothing between questions, when m_currentQuestion is null.
		if (m_currentQuestion != null)
		{
			WhereInTheWorldRoot.Instance.m_helpWindow.ShowWindow(m_currentQuestion);
		}
	}
	
	public void NoAudioSkipButtonPressed(GameObject go)
	{
		if (m_currentQuestion != null)
		{
			ChangeState(State.SkipQuestion);
		}
	}
	
	public void SkipButtonPressed(GameObject go)
	{
		if (m_currentQuestion != null)
		{
			// The question is added to the skipped list only once, which keeps the random pick
			// over that list even.
			if (!m_skippedQuestions.Contains(m_currentQuestion))
			{
				m_skippedQuestions.Add(m_currentQuestion);
			}
			ChangeState(State.SkipQuestion);
		}
	}
}
