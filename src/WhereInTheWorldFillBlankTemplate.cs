/*
 * Runs a fill-in-the-blank question screen. ShowQuestion picks one of two pools of blank panels,
 * depending on whether the question has label strings, then resets and sizes those blanks. It
 * records the shown blanks in m_blanksList and fades and slides them in after a two-second delay.
 * While m_answeringQuestion is set, Update shows the shared submit button only when every shown
 * blank has text; HideQuestion or ShowOurAnswerOnly clears that flag. IsCorrect grades the inputs
 * against m_fillBlankQuestion, so ShowQuestion must have run first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Holoville.HOTween;

public class WhereInTheWorldFillBlankTemplate : WhereInTheWorldQuestionTemplate {

	/// <summary>
	/// Widgets for one blank slot; m_defaultPosition is captured in Awake and restored each time
	/// the blank is shown.
	/// </summary>
	[Serializable]
	public class Blank
	{
		public UIPanel m_panel;
		public UILabel m_label;
		public UIInput m_input;
		public UILabel m_postLabel;
		
		[HideInInspector]
		public Vector3 m_defaultPosition;
	};
	/// <summary>
	/// m_blanks serves questions with no label strings, m_blanksWithLabels serves questions that
	/// have them.
	/// </summary>
	public Blank[] m_blanks;
	public Blank[] m_blanksWithLabels;

	
	bool m_answeringQuestion = false;
	WhereInTheWorldQuestionFillBlank m_fillBlankQuestion;


	
	/// <summary>
	/// Blanks shown for the current question, in panel order; Update, HideQuestion and IsCorrect
	/// look only at these.
	/// </summary>
	List<Blank> m_blanksList = new List<Blank>();
	
	// Use this for initialization
	override public void Awake () {
		base.Awake();
		
		
		// Positions are recorded once here so ShowQuestion can put each panel back before fading
		// it in.
		foreach (Blank blank in m_blanks)
		{
			blank.m_defaultPosition = blank.m_panel.transform.localPosition;
		}
		foreach (Blank blankWithLabels in m_blanksWithLabels)
		{
			blankWithLabels.m_defaultPosition = blankWithLabels.m_panel.transform.localPosition;
		}
	}

	override public void OnDestroy () {
		base.OnDestroy();
	}

	override public void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	public void Update () {
		if (m_answeringQuestion == true)
		{
			bool submitButtonEnabled = true;
			
			// One zero-length input is enough to hide submit; whitespace-only text counts as
			// filled here, although IsCorrect trims it.
			foreach (Blank blankInput in m_blanksList)
			{
				if (blankInput.m_input.value.Length <= 0)
				{
					submitButtonEnabled = false;
					break;
				}
			}

			UIImageButton submitButton = WhereInTheWorldRoot.Instance.m_questionnaire.m_submitButton;
			// SetActive is called only when the state actually changes, not every frame.
			if (submitButton.gameObject.activeSelf != submitButtonEnabled)
				NGUITools.SetActive( submitButton.gameObject, submitButtonEnabled );
		}
	}
	
	
	override public void ShowQuestion(WhereInTheWorldQuestion question)
	{		
		base.ShowQuestion(question);
		
		// The cast throws if a question of another type is passed in.
		m_fillBlankQuestion = ((WhereInTheWorldQuestionFillBlank)question);
		NGUITools.SetActive (this.gameObject, true);
		
		m_blanksList.Clear();
		
		
		// An empty m_labelString selects the unlabelled pool; any label entries select the
		// labelled pool.
		if(m_fillBlankQuestion.m_labelString.Length <= 0)
		{
			foreach (Blank blankWithLabels in m_blanksWithLabels)
			{
				NGUITools.SetActive (blankWithLabels.m_panel.gameObject, false);
			}


			for (int i = 0; i < m_blanks.Length; ++i)
			{
				m_blanks[i].m_input.value = string.Empty;

				UIInputHintLabel hintLabel = m_blanks[i].m_input.gameObject.GetComponent<UIInputHintLabel>();
				// The hint length and character limit are set only when a hint length exists for
				// this index.
				if(hintLabel != null && question.m_hintLength != null && question.m_hintLength.Length > i)
				{
					hintLabel.HintLength = question.m_hintLength[i];
					m_blanks[i].m_input.characterLimit = m_fillBlankQuestion.m_characterLimit;
				}

				// Only the first m_answer.Length panels are shown; for example, 2 answers with 4
				// panels leaves panels 2 and 3 hidden.
				if (i < m_fillBlankQuestion.m_answer.Length)
				{
					NGUITools.SetActive (m_blanks[i].m_panel.gameObject, true);
					m_blanksList.Add (m_blanks[i]);
				}
				else
				{
					NGUITools.SetActive (m_blanks[i].m_panel.gameObject, false);
				}
			}
		}
		else
		{
			foreach (Blank blank in m_blanks)
			{
				NGUITools.SetActive (blank.m_panel.gameObject, false);
			}
			
			
			for (int i = 0; i < m_blanksWithLabels.Length; ++i)
			{
				m_blanksWithLabels[i].m_input.value = string.Empty;
				m_blanksWithLabels[i].m_postLabel.text = string.Empty;
				m_blanksWithLabels[i].m_input.defaultText = string.Empty;
				
				UIInputHintLabel hintLabel = m_blanksWithLabels[i].m_input.gameObject.GetComponent<UIInputHintLabel>();
				if(hintLabel != null && question.m_hintLength != null && question.m_hintLength.Length > i)
				{
					hintLabel.HintLength = question.m_hintLength[i];
					m_blanksWithLabels[i].m_input.characterLimit = m_fillBlankQuestion.m_characterLimit;
				}
				
				// Falls back to a width of 400 when m_answerWidth has no entry for this index.
				int answerWidth = 400;
				if (i < m_fillBlankQuestion.m_answerWidth.Length)
				{
					answerWidth = (int) m_fillBlankQuestion.m_answerWidth[i];
				}
				Transform background = m_blanksWithLabels[i].m_input.transform.FindChild("Background");
				if(background != null)
				{
					UISprite backroundSprite = background.gameObject.GetComponent<UISprite>();
					if(backroundSprite != null)
					{
						backroundSprite.width = answerWidth;

						if(m_blanksWithLabels[i].m_postLabel != null)
						{
							Vector3 localPosition = m_blanksWithLabels[i].m_label.transform.localPosition;
							// Places the post label 40 units past the label's x plus the
							// background width; a label at x=100 with width 400 puts it at x=540.
							localPosition.x += backroundSprite.width + 40;
							m_blanksWithLabels[i].m_postLabel.transform.localPosition = localPosition;
						}
					}
				}
				
				if (i < m_fillBlankQuestion.m_answer.Length)
				{
					// m_labelString is indexed for every shown blank, so it needs an entry for
					// each shown answer.
					m_blanksWithLabels[i].m_label.text =  m_fillBlankQuestion.m_labelString[i];
					
					if(i < m_fillBlankQuestion.m_postLabelString.Length)
						m_blanksWithLabels[i].m_postLabel.text = m_fillBlankQuestion.m_postLabelString[i];
					
					NGUITools.SetActive (m_blanksWithLabels[i].m_panel.gameObject, true);
					m_blanksList.Add (m_blanksWithLabels[i]);
				}
				else
				{
					NGUITools.SetActive (m_blanksWithLabels[i].m_panel.gameObject, false);
				}
			}
		}

		
		// Each shown panel starts transparent and fades to full alpha over two seconds, after a
		// two-second delay.
		foreach (Blank m_blank in m_blanksList)
		{
			m_blank.m_panel.transform.localPosition = m_blank.m_defaultPosition;
			
			m_blank.m_panel.alpha = 0;
			HOTween.To (m_blank.m_panel, 2, new TweenParms().Prop ("alpha", 1f).Delay(2));
		}
		
		
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		// The template starts 50 units below DefaultLocalPosition and slides up over the same
		// delayed two seconds; Kill first stops any earlier tween on the transform.
		panel.transform.localPosition = (Vector3) (DefaultLocalPosition + new Vector3(0, -50, 0));
		HOTween.Kill(panel.transform);
		HOTween.To (panel.transform, 2, new TweenParms().Prop ("localPosition", DefaultLocalPosition).Delay(2));
		
		m_answeringQuestion = true;
	}
	
	override public void HideQuestion()
	{
		base.HideQuestion ();


		
		foreach (Blank m_blank in m_blanksList)
		{
			HOTween.To (m_blank.m_panel, 1, new TweenParms().Prop ("alpha", 0f));
		}
		
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		HOTween.Kill(panel.transform);
		// Slides 50 units down from wherever it is now over one second, then calls HideFinished.
		HOTween.To (panel.transform, 1, new TweenParms().Prop ("localPosition", (Vector3) (panel.transform.localPosition + new Vector3(0, -50, 0))).OnComplete(HideFinished));

		m_answeringQuestion = false;
	}

	override public void ShowOurAnswerOnly()
	{
		// Stops Update from toggling the submit button, while the blanks stay on screen.
		m_answeringQuestion = false;
	}
	
	override public bool IsCorrect {
		get {
			// Without labels, order does not matter: each trimmed, lowercased input must match
			// some answer, and an answer already matched by an earlier input fails. With answers
			// {a} and {b}, inputs "b","a" pass but "a","a" fail.
			bool noLabels = m_fillBlankQuestion.m_labelString.Length <= 0;
			if(noLabels)
			{
				List<WhereInTheWorldQuestionFillBlank.Answer> validList = new List<WhereInTheWorldQuestionFillBlank.Answer>();
				foreach (Blank m_blank in m_blanksList)
				{
					string ourAnswerLower = m_blank.m_input.value.Trim().ToLower();
					
					bool foundMatch = false;
					foreach (var answer in m_fillBlankQuestion.m_answer)
					{
						bool answerFound = false;
						foreach (var validAnswer in answer.m_validAnswers)
						{
							if(ourAnswerLower == validAnswer.Trim().ToLower())
							{
								answerFound = true;
								break;
							}
						}
						
						if(answerFound == true)
						{
							foundMatch = answerFound;
							if(validList.Contains(answer))
							{
								return false;
							}
							validList.Add(answer);
						}
					}
					if(foundMatch == false)
					{
						return false;
					}
				}
			}
			else
			{
				// With labels, blank i must match one of answer i's valid strings, again trimmed
				// and lowercased.
				for (int i = 0; i < m_blanksList.Count; ++i)
				{
					string ourAnswerLower = m_blanksList[i].m_input.value.Trim().ToLower();
					bool answerFound = false;
					foreach (string validAnswer in m_fillBlankQuestion.m_answer[i].m_validAnswers)
					{
						string answerLower = validAnswer.Trim().ToLower();
						
						if(ourAnswerLower == answerLower)
						{
							answerFound = true;
						}
					}
					
					if(answerFound == false)
					{
						return false;
					}
				}
				
			}
			
			
			return true;
		}
	}
}
