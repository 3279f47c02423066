/*
 * Holds one question's settings and records the chosen choices as indices into m_choices.
 * AddAnswer keeps at most m_maxAnswers entries by evicting the oldest, then enables or dims each
 * choice button. AnswersString joins the chosen choices' texts with ", ", and QuestionPanel looks
 * up the panel on this object once and caches it.
 */
using UnityEngine;
using System.Collections.Generic;

// Class which encapsulates the values of an individual whosWho question.
public class WhosWhoQuestionInfo : Base
{
	public QuestionType m_questionType = QuestionType.None;
	public string m_questionString;
	
	public int m_maxAnswers = 1;
	public int m_minAnswers = 1;
	
	public Choice[] m_choices;
	
	public UIImageButton m_nextButton;
	
	[HideInInspector]
	private List<int> m_answers = new List<int>();
	
	public bool m_allowDuplicates; // allow a single choice to be selected multiple times
	
	// question types
	public enum QuestionType
	{
		None = -1,
		PreferToWork,
		PreferToWear,
		ColorYourOutfit,
		PreferToWorkWith,
		FavouriteSubjects,
		PreferedTool,
		HelpTheMost,
		FavouriteTasks,
		CoolestJob,
		Num
	}
	
	public enum PreferToLiveAnswer
	{
		City,
		Country
	}
	
	public enum PreferToWorkAnswer
	{
		Inside,
		Outside
	}
	
	public enum PreferToWearAnswer
	{
		SuiteAndTie,
		JeansAndTShirt
	}
	
	public enum PreferToWorkWithAnswer
	{
		Team,
		Independent,
		Mix
	}

	[System.Serializable]
	public class Choice
	{
		public string m_choiceString;
		public UIImageButton m_button;
	}
	
	public List<int> Answers
	{
		get
		{
			return m_answers;
		}
	}
	
	[HideInInspector]
	public string AnswersString
	{
		get
		{
			string answersString = string.Empty;
			
			foreach(int answer in m_answers)
			{
				if (answersString.Length > 0)
				{
					answersString += ", ";
				}
				
				answersString += m_choices[answer].m_choiceString;
			}
			
			return answersString;
		}
	}

	public void AddAnswer(int newAnswer)
	{
		// Without duplicates, re-adding a chosen index does nothing.
		if (!m_allowDuplicates && m_answers.Contains(newAnswer))
		{
			return;
		}
		
		// When the list is full, the oldest answer is dropped. For example, with max 2, answers
		// [0,1] plus 2 become [1,2].
		if (m_answers.Count >= m_maxAnswers)
		{
			m_answers.RemoveAt(0);
		}
		
		m_answers.Add(newAnswer);
		
		for (int i = 0; i < m_choices.Length; ++i)
		{
			bool choiceEnabled = false;
			
			if (!m_allowDuplicates)
			{
				// Without duplicates, every chosen choice is disabled. With duplicates, only the
				// one just added is disabled, so the same choice cannot be picked twice in a row.
				choiceEnabled = !m_answers.Contains(i);
			}
			else
			{
				choiceEnabled = i != newAnswer;
			}

			// enable/disable answer button
			m_choices[i].m_button.GetComponent<Collider>().enabled = choiceEnabled;
			m_choices[i].m_button.target.alpha = choiceEnabled ? 1.0f : 0.1f;
		}
	}
	
	private UIPanel m_questionPanel;
	public UIPanel QuestionPanel
	{
		get
		{
			if (m_questionPanel == null)
			{
				m_questionPanel = gameObject.GetComponent<UIPanel>();
			}
			return (m_questionPanel);
		}
	}
}
