/*
 * Runs the questionnaire and then the career sections, sliding each panel in from 768 units above
 * and out 768 units below. m_playerAnswers holds one flag per AnswerType (1 selected, 0 not) and
 * is passed by reference to each question's StartQuestion. Questions report changes through
 * SetPlayerAnswer and SetCreativeColor, which update the flags and pass the array to the scene. A
 * selection also fades all child panels for 1.5 s while continue buttons are hidden. Career
 * recommendations sum each career's row of m_careerScores over the selected answers and sort the
 * totals in descending order.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;


public class WhosWhoQuestionnaireWindow : Window
{
	// constants
	public enum AnswerType
	{
		None = -1,
		
		// separate question (work inside or outside question)
		WorkInside,
		WorkOutside,
		WorkOnTeam,
		WorkIndependently,

		// subjects
		SubjectMath,
		SubjectScience,
		SubjectLanguage,
		SubjectHomeEc,
		SubjectComputers,
		SubjectSocial,
		SubjectGym,
		SubjectShop,
		SubjectArt,
		
		// tools
		ToolComputer,
		ToolPowerTool,
		
		// working with
		WorkWithFarmer,
		WorkWithPublic,
		
		// tasks
		TaskManaging,
		TaskSelling,
		TaskCreative,
		TaskAnalyzing,
		TaskFixing,
		TaskAnimals,
		TaskSpeaking,
		
		TotalAnswers
	}
	
	/// <summary>
	/// Indexed by AnswerType value, so it has one slot per value below TotalAnswers.
	/// </summary>
	private int[] m_playerAnswers = new int[(int)AnswerType.TotalAnswers];
	
	public WhosWhoQuestion[] m_questions;
	
	private int m_currentQuestion = -1;
	
	private WhosWhoCareerBase[] m_careerSections;
	public WhosWhoCareerBase[] m_rotundaCareerSections;
	public WhosWhoCareerBase[] m_externalCareerSections;
	private int m_currentCareerSection = -1;
	
	public WhosWhoRoot.CareerType m_selectedCareer;
	public string m_selectedCareerEssay;
	
	public UISprite m_q2WorkInsideSprite;
	public UISprite m_q2WorkOutsideSprite;
	
	// Career score matrix [career = rows, answer = columns]
	public static int[,] m_careerScores = new int[,]
	{
		{2, 3, 3, 0, 0, 0, 2, 0, 2, 0, 0, 4, 0, 3, 3, 5, 0, 3, 5, 2, 3, 3, 0, 0},
		{4, 1, 0, 3, 0, 2, 3, 0, 2, 2, 0, 0, 2, 2, 0, 1, 4, 0, 0, 3, 0, 0, 0, 4},
		{1, 4, 3, 2, 3, 4, 1, 0, 0, 1, 0, 0, 0, 2, 0, 4, 1, 0, 0, 1, 5, 4, 0, 1},
		{0, 5, 2, 3, 0, 2, 0, 0, 1, 0, 1, 3, 0, 1, 4, 5, 0, 0, 1, 0, 0, 4, 1, 0},
		{4, 1, 3, 0, 4, 0, 3, 0, 3, 0, 0, 0, 0, 3, 0, 4, 1, 0, 3, 0, 5, 0, 0, 2},
		{4, 1, 3, 0, 2, 0, 0, 5, 0, 0, 0, 0, 3, 0, 2, 1, 4, 0, 4, 4, 0, 0, 0, 0},
		{4, 1, 0, 4, 0, 3, 2, 5, 0, 0, 0, 0, 1, 2, 0, 1, 4, 0, 0, 2, 0, 0, 0, 3},
		{1, 4, 3, 2, 3, 3, 0, 0, 5, 0, 0, 1, 0, 5, 0, 5, 0, 0, 0, 0, 5, 3, 0, 0},
		{4, 1, 3, 2, 0, 0, 1, 0, 3, 0, 0, 0, 5, 4, 0, 0, 5, 0, 2, 5, 0, 0, 0, 0},
		{2, 3, 3, 1, 2, 3, 1, 0, 2, 3, 0, 0, 0, 2, 2, 2, 3, 0, 0, 1, 4, 3, 1, 2},
		{3, 2, 3, 2, 4, 3, 2, 0, 3, 1, 0, 3, 0, 2, 2, 4, 1, 0, 0, 3, 3, 1, 1, 1},
		{1, 4, 0, 4, 2, 2, 0, 0, 0, 0, 0, 5, 0, 0, 5, 3, 2, 0, 0, 0, 0, 4, 0, 0},
		{4, 1, 0, 2, 2, 3, 2, 0, 0, 0, 0, 0, 0, 0, 2, 1, 4, 0, 0, 1, 0, 4, 2, 0},
		{2, 3, 0, 4, 0, 1, 0, 0, 3, 0, 0, 0, 4, 3, 2, 1, 4, 0, 4, 5, 2, 0, 1, 2},
		{4, 1, 4, 0, 0, 1, 4, 0, 0, 1, 0, 0, 0, 3, 0, 0, 5, 1, 0, 0, 0, 0, 0, 4},
		{3, 2, 3, 2, 3, 4, 2, 0, 2, 0, 1, 2, 0, 0, 3, 2, 3, 0, 0, 1, 3, 4, 5, 0}
	};
	
	private bool m_isFadingOutForDuration; // to stop various things while animation for the duration is playing
	
	public override void Awake()
	{
		base.Awake();

		// Only the external sections are shown in sequence. Rotunda sections are only deactivated
		// here.
		m_careerSections = m_externalCareerSections;

		m_useDefaultTransitions = false;
		
		// WorkIndependently starts selected before any question is answered.
		m_playerAnswers[(int)AnswerType.WorkIndependently] = 1;
		
		foreach(WhosWhoQuestion question in m_questions)
		{
			// Each question receives its back-reference before it can report answers.
			question.m_questionWindow = this;
			NGUITools.SetActive(question.gameObject, false);
		}
		
		foreach(WhosWhoCareerBase careerSection in m_rotundaCareerSections)
		{
			NGUITools.SetActive(careerSection.gameObject, false);
		}
		
		foreach(WhosWhoCareerBase careerSection in m_externalCareerSections)
		{
			NGUITools.SetActive(careerSection.gameObject, false);
		}
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	public override void Start()
	{
		base.Start();
		
	}
	
	public override void ShowWindow(bool modal)
	{
		base.ShowWindow(modal);

		// Resetting to -1 makes ShowNextQuestion hide nothing and start at index 0.
		m_currentQuestion = -1;
		
		ShowNextQuestion();
	}
	
	public override void HideWindow()
	{
		base.HideWindow();
		
		HideWindowFinished();
	}
	
	public void ShowNextQuestion()
	{
		// Once the index has passed the last question, further calls do nothing.
		if (m_currentQuestion >= m_questions.Length)
		{
			return;
		}
		
		if (m_currentQuestion >= 0 && m_currentQuestion < m_questions.Length)
		{
			WhosWhoQuestion question = m_questions[m_currentQuestion];
			
			// Slides the current question down out of view. HideQuestionFinished then deactivates
			// it.
			HOTween.To(question.transform, 0.5f, new TweenParms().Prop("localPosition", 
			              new Vector3(question.DefaultLocalPosition.x, question.DefaultLocalPosition.y - 768, m_zDepth))
							.UpdateType(UpdateType.LateUpdate).OnComplete(HideQuestionFinished, question.gameObject).Ease(EaseType.EaseInOutFlash));
		}
		
		// handle skipping of the follow-up question paths
		if (m_currentQuestion < 5)
		{
			++m_currentQuestion;
		}
		else if (m_currentQuestion == 5)
		{
			if (m_playerAnswers[(int)AnswerType.TaskCreative] != 0)
			{
				++m_currentQuestion;
			}
			else
			{
				m_currentQuestion += 2;
			}
		}
		else
		{
			++m_currentQuestion;
		}
		
		if (m_currentQuestion >= 0 && m_currentQuestion < m_questions.Length)
		{
			// Indices 0 to 5 map to steps 6 to 11. Every later question also uses step 11.
			WhosWhoRoot.Instance.SetToStep(Mathf.Min(m_currentQuestion, 5) + 6);
			
			WhosWhoQuestion question = m_questions[m_currentQuestion];
			NGUITools.SetActive(question.gameObject, true);
			
			// The question reads the live array, so earlier answers show as already selected.
			question.StartQuestion(m_playerAnswers);
			
			question.transform.localPosition = new Vector3(question.DefaultLocalPosition.x, question.DefaultLocalPosition.y + 768, 0);
			HOTween.To(question.transform, 0.5f, new TweenParms().Prop("localPosition", 
				new Vector3(question.DefaultLocalPosition.x, question.DefaultLocalPosition.y, 0)).UpdateType(UpdateType.LateUpdate).Ease(EaseType.EaseInOutFlash));
		}
		else
		{
			// Past the last question, the career sections begin.
			ShowNextCareerSection();
		}
	}
	
	public void ShowNextCareerSection()
	{
		if (m_currentCareerSection >= m_careerSections.Length)
		{
			return;
		}

		// The counter starts at -1, so the first call only shows section 0.
		if (m_currentCareerSection >= 0 && m_currentCareerSection < m_careerSections.Length)
		{
			WhosWhoCareerBase careerSection = m_careerSections[m_currentCareerSection];
			HOTween.To(careerSection.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(careerSection.DefaultLocalPosition.x, careerSection.DefaultLocalPosition.y - 768, m_zDepth)).UpdateType(UpdateType.LateUpdate).OnComplete(HideQuestionFinished, careerSection.gameObject).Ease(EaseType.EaseInOutFlash));
		}
		
		++m_currentCareerSection;
		
		if (m_currentCareerSection >= 0 && m_currentCareerSection < m_careerSections.Length)
		{
			WhosWhoCareerBase careerSection = m_careerSections[m_currentCareerSection];
			NGUITools.SetActive(careerSection.gameObject, true);
			
			careerSection.StartCareerScreen();
			
			careerSection.transform.localPosition = new Vector3(careerSection.DefaultLocalPosition.x, careerSection.DefaultLocalPosition.y + 768, 0);
			HOTween.To(careerSection.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(careerSection.DefaultLocalPosition.x, careerSection.DefaultLocalPosition.y, 0)).UpdateType(UpdateType.LateUpdate).Ease(EaseType.EaseInOutFlash));
			
			// With 8 questions, for example, section 0 is step 13, which is the step after the
			// last question step.
			WhosWhoRoot.Instance.SetToStep(m_currentCareerSection + 6 + m_questions.Length - 1);
		}
	}
	
	public void SetPlayerAnswer(WhosWhoQuestion question, AnswerType answer, bool selected)
	{
		// None has no slot in the array, so it is ignored.
		if (answer == AnswerType.None)
		{
			return;
		}
		
		m_playerAnswers[(int)answer] = selected ? 1 : 0;
		
		// Only a selection starts the fade and plays the sound. A deselection does neither.
		if (selected)
		{
			FadeOutForDuration(question, 1.5f);

			AudioManager.Instance.Play(WhosWhoRoot.Instance.m_objectAppearAudioClip);
		}

		// hook for function which determines if inside or outside is selected,
		// sets indoors or outdoors terms in question 3
		if (m_playerAnswers[(int)AnswerType.WorkInside] != 0)
		{
			NGUITools.SetActive(m_q2WorkInsideSprite.gameObject, true);
			NGUITools.SetActive(m_q2WorkOutsideSprite.gameObject, false);
			
			WhosWhoRoot.Instance.CurrentInsideOutside = WhosWhoRoot.InsideOutsideType.Inside;
		}
		else
		{
			NGUITools.SetActive(m_q2WorkInsideSprite.gameObject, false);
			NGUITools.SetActive(m_q2WorkOutsideSprite.gameObject, true);
			
			WhosWhoRoot.Instance.CurrentInsideOutside = WhosWhoRoot.InsideOutsideType.Outside;
		}
		
		// The scene receives the whole array after every change.
		WhosWhoRoot.Instance.m_scene.AnswersChanged(m_playerAnswers);
	}
	
	public void SetCreativeColor(Color creativeColor)
	{
		// Pure white (r, g and b all 1) means no colour. Alpha is ignored. Unlike SetPlayerAnswer,
		// this starts no fade.
		bool selected = (creativeColor.r != 1 || creativeColor.g != 1 || creativeColor.b != 1);
		
		m_playerAnswers[(int)AnswerType.TaskCreative] = selected ? 1 : 0;
		
		WhosWhoRoot.Instance.m_scene.SetCreativeColor(creativeColor, m_playerAnswers);
	}
	
	public void QuestionChoiceClicked(GameObject go)
	{
	}
	
	public void NextButtonClicked(GameObject go)
	{
		ShowNextQuestion();
	}
	
	public void HideQuestionFinished(TweenEvent e)
	{
		// The first parameter is the GameObject passed to OnComplete. Both questions and career
		// sections use this callback.
		GameObject question = (GameObject)e.parms[0];
		question.SetActive(false);
	}
	
	public List<WhosWhoRoot.CareerType> GetCareerRecommendations(int maxRecommendations)
	{
		List<KeyValuePair<int, WhosWhoRoot.CareerType>> recommendations = new List<KeyValuePair<int, WhosWhoRoot.CareerType>>();
		
		// Loops over 16 careers, matching the 16 rows of m_careerScores.
		for (int i = 0; i < 16; ++i)
		{
			WhosWhoRoot.CareerType careerType = (WhosWhoRoot.CareerType)i;
			int recommendationScore = GetCareerRecommendationScore((WhosWhoRoot.CareerType)i);
			
			recommendations.Add(new KeyValuePair<int, WhosWhoRoot.CareerType>(recommendationScore, careerType));
		}
		
		// List.Sort is not stable, so careers with equal scores may come back in any order.
		recommendations.Sort(CareerScoreComparison);
		
		List<WhosWhoRoot.CareerType> careerRecommendations = new List<WhosWhoRoot.CareerType>();
		
		foreach (KeyValuePair<int, WhosWhoRoot.CareerType> careerRecommendation in recommendations)
		{
			careerRecommendations.Add(careerRecommendation.Value);

			// The first career is added before the check, so a maxRecommendations of 0 or less
			// still returns one career.
			if (careerRecommendations.Count >= maxRecommendations)
			{
				break;
			}
		}
		
		return careerRecommendations;
	}
	
	private int GetCareerRecommendationScore(WhosWhoRoot.CareerType careerType)
	{
		int recommendationScore = 0;
		
		for (int i = 0; i < (int)AnswerType.TotalAnswers; ++i)
		{
			// Selected answers add their column for this career. For example, with only WorkInside
			// and WorkOutside selected, career 0 scores 2 + 3 = 5.
			if (m_playerAnswers[i] > 0)
			{
				recommendationScore += m_careerScores[(int)careerType, i];
			}
		}
		
		return recommendationScore;
	}
	
	private void FadeOutForDuration(WhosWhoQuestion question, float durationInSeconds)
	{
		// Continue buttons hide while this flag is set. FadeOutForDurationFinished clears it.
		m_isFadingOutForDuration = true;
		
		UIPanel[] uiPanels = gameObject.GetComponentsInChildren<UIPanel>();
	
		foreach (UIPanel panel in uiPanels)
		{
			Sequence sequence = new Sequence();
			
			// Existing tweens on the panel are stopped, so a second selection restarts the fade.
			HOTween.Kill(panel);
			
			sequence.Append(HOTween.To(panel, 0.25f, new TweenParms().Prop("alpha", 0.0f)));
			// Each panel fades out over 0.25 s, stays at zero for the duration after a 0.25 s
			// delay, then fades back in over 0.25 s. The callback runs at the end of the hold,
			// once per panel.
			sequence.Append(HOTween.To(panel, durationInSeconds, new TweenParms().Prop("alpha", 0.0f).Delay(0.25f).OnComplete(FadeOutForDurationFinished, question)));
			sequence.Append(HOTween.To(panel, 0.25f, new TweenParms().Prop("alpha", 1.0f)));
			sequence.Play();
		}
	}
	
	private void FadeOutForDurationFinished(TweenEvent e)
	{
		WhosWhoQuestion question = (WhosWhoQuestion)e.parms[0];
		
		// The flag is cleared before the refresh, so the continue button can reappear and the
		// title can match the new count.
		m_isFadingOutForDuration = false;
		
		question.RefreshContinueButton();
		question.RefreshTitleLabel();
	}
	
	// properties
	public bool IsFadingOutForDuration
	{
		get
		{
			return m_isFadingOutForDuration;
		}
	}
	
	public int[] PlayerAnswers
	{
		get
		{
			return m_playerAnswers;
		}
	}
	
	private static int CareerScoreComparison(KeyValuePair<int, WhosWhoRoot.CareerType> kvp1, KeyValuePair<int, WhosWhoRoot.CareerType> kvp2)
	{
		// Descending order, so a score of 7 sorts before a score of 5.
		return kvp2.Key.CompareTo(kvp1.Key); // swapped for descending compare
	}
}
