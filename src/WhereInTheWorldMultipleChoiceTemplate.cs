/*
 * Shows a multiple-choice question as a row of toggle-style buttons. ShowQuestion fills the labels
 * and resets every button to the idle sprite. ChoiceSelected marks the clicked button as pressed
 * and disabled, resets the others, and stores the chosen index in the questionnaire's
 * CurrentChoice. IsCorrect checks that index against the question's correct answers.
 * ShowOurAnswerOnly disables every button, and HideQuestion fades the choices and slides the panel
 * down before deactivating it.
 */
using UnityEngine;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class WhereInTheWorldMultipleChoiceTemplate : WhereInTheWorldQuestionTemplate
{
	[Serializable]
	public class Choice
	{
		public UIPanel m_panel;
		public UILabel m_label;
		public UIImageButton m_button;
		
		[HideInInspector]
		public Vector3 m_defaultPosition;
	}
	public Choice[] m_choices;
	
	// these images are specific to this template
	private const string m_pressedSprite = "4r_toggle_button_correct";
	private const string m_normalSprite = "4r_toggle_button_idle";
	
	private WhereInTheWorldQuestionMultipleChoice m_multipleChoiceQuestion;
	
	public override void Awake()
	{
		base.Awake();
		
		// save off the initial default locations
		foreach (Choice c in m_choices)
		{
			c.m_defaultPosition = c.m_panel.transform.localPosition;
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
	
	public override void ShowQuestion(WhereInTheWorldQuestion question)
	{
		base.ShowQuestion(question);
		
		// The cast throws InvalidCastException if any other question type is passed in.
		m_multipleChoiceQuestion = (WhereInTheWorldQuestionMultipleChoice)question;
		NGUITools.SetActive(gameObject, true);
		
		foreach (Choice c in m_choices)
		{
			c.m_panel.transform.localPosition = c.m_defaultPosition;
			
			c.m_panel.alpha = 0f;
			HOTween.To(c.m_panel, 2f, new TweenParms().Prop("alpha", 1f).Delay(2f));
		}
		
		// animate the items container
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		panel.transform.localPosition = DefaultLocalPosition + new Vector3(0f, -50f, 0f);
		HOTween.Kill(panel.transform);
		HOTween.To(panel.transform, 2f, new TweenParms().Prop("localPosition", DefaultLocalPosition).Delay(2f));
		
		for (int i = 0; i < m_choices.Length; ++i)
		{
			Choice c = m_choices[i];
			// m_choiceString needs at least as many entries as m_choices.
			c.m_label.text = m_multipleChoiceQuestion.m_choiceString[i];
			
			// All sprite fields and the target sprite are pointed at the idle image, so a pressed
			// look from the previous question does not carry over. Setting isEnabled makes every
			// choice clickable again.
			c.m_button.disabledSprite = c.m_button.normalSprite;
			c.m_button.isEnabled = true;
			c.m_button.normalSprite = m_normalSprite;
			c.m_button.disabledSprite = m_normalSprite;
			c.m_button.target.spriteName = m_normalSprite;
		}
	}
	
	public override void HideQuestion()
	{
		base.HideQuestion();
		
		// hide the buttons and panel, then animate the whole thing off the screen
		
		foreach (Choice c in m_choices)
		{
			HOTween.To(c.m_panel, 1f, new TweenParms().Prop("alpha", 0f));
		}
		
		// hide whole thing
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		HOTween.Kill(panel.transform);
		HOTween.To(panel.transform, 1f, new TweenParms().Prop("localPosition", panel.transform.localPosition + new Vector3(0f, -50f, 0f)).OnComplete(new TweenDelegate.TweenCallbackWParms(HideFinished)));
	}
	
	public override void ShowOurAnswerOnly()
	{
		for (int i = 0; i < m_choices.Length; ++i)
		{
			Choice c = m_choices[i];
			c.m_button.isEnabled = false;
		}
	}
	
	private void ChoiceSelected(GameObject go)
	{
		// Stays -1 if go is none of the buttons, which resets CurrentChoice to -1.
		int chosenIndex = -1;
		for (int i = 0; i < m_choices.Length; ++i)
		{
			Choice c = m_choices[i];
			bool pressed = go == c.m_button.gameObject;
			if (pressed)
			{
				c.m_button.disabledSprite = c.m_button.pressedSprite;
				// Disabling the chosen button while its disabled sprite is the pressed image keeps
				// it shown as selected and stops it from being clicked again.
				c.m_button.isEnabled = false;
				c.m_button.normalSprite = m_pressedSprite;
				c.m_button.disabledSprite = m_pressedSprite;
				c.m_button.target.spriteName = m_pressedSprite;
				
				chosenIndex = i;
			}
			else
			{
				c.m_button.disabledSprite = c.m_button.normalSprite;
				c.m_button.isEnabled = true;
				c.m_button.normalSprite = m_normalSprite;
				c.m_button.disabledSprite = m_normalSprite;
				c.m_button.target.spriteName = m_normalSprite;
			}
		}
		
		WhereInTheWorldRoot.Instance.m_questionnaire.CurrentChoice = chosenIndex;
		
		AudioManager.Instance.PlayDefaultButtonClick();
	}
	
	public override bool IsCorrect
	{
		get
		{
			// The answer is correct when the stored index appears anywhere in m_correctAnswers.
			// With {1, 3}, choosing 3 passes, and -1 (nothing chosen) fails unless it is listed.
			int chosenIndex = WhereInTheWorldRoot.Instance.m_questionnaire.CurrentChoice;
			
			bool correct = false;
			foreach (int i in m_multipleChoiceQuestion.m_correctAnswers)
			{
				if (chosenIndex == i)
				{
					correct = true;
					break;
				}
			}
			return correct;
		}
	}
}
