using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

/// <summary>
/// Template for free-text answers; any answer counts as correct, only the length gates the submit
/// button.
/// </summary>
public class WhereInTheWorldOpenEndedTemplate : WhereInTheWorldQuestionTemplate
{
	public UIInput m_input;
	public UIPanel m_answerPanel;
	
	public UILabel m_charactersRemainingLabel;
	
	private bool m_answeringQuestion;
	
	private int m_numRequiredCharacters;
	public bool m_acceptAnyNonEmptyString = true;
	
	public override void Awake()
	{
		base.Awake();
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
		
		WhereInTheWorldQuestionOpenEnded openEned = (WhereInTheWorldQuestionOpenEnded)question;
		NGUITools.SetActive(gameObject, true);
		
		// animate panel in
		m_answerPanel.alpha = 0f;
		HOTween.To(m_answerPanel, 2f, new TweenParms().Prop("alpha", 1f).Delay(2f));
		
		m_numRequiredCharacters = openEned.m_requiredCharacters;
		
		m_input.value = string.Empty;
		m_input.enabled = true;
		m_answeringQuestion = true;
		
		// animate the items container
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		panel.transform.localPosition = DefaultLocalPosition + new Vector3(0f, -50f, 0f);
		HOTween.Kill(panel.transform);
		HOTween.To(panel.transform, 2f, new TweenParms().Prop("localPosition", DefaultLocalPosition).Delay(2f));
		
		// Remaining-characters label is shown only when a minimum length is set.
		NGUITools.SetActive(m_charactersRemainingLabel.gameObject, m_numRequiredCharacters > 0);
	}
	
	public override void HideQuestion()
	{
		base.HideQuestion();
		
		m_answeringQuestion = false;
		m_input.enabled = false;
		
		// animate panel out
		HOTween.To(m_answerPanel, 1f, new TweenParms().Prop("alpha", 0f));
		
		// hide whole thing
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		HOTween.Kill(panel.transform);
		HOTween.To(panel.transform, 1f, new TweenParms().Prop("localPosition", panel.transform.localPosition + new Vector3(0f, -50f, 0f)).OnComplete(new TweenDelegate.TweenCallbackWParms(HideFinished)));
	}
	
	public void Update()
	{
		if (m_answeringQuestion)
		{
			// set the number remaining text as we type
			// if it's equal use a green color instead of red
			
			// see if we're supposed to accept any string value or we need a minimum number of characters
			if (m_acceptAnyNonEmptyString)
			{
				// display some string and return it if input is not empty
				bool isEmpty = !string.IsNullOrEmpty(m_input.value);
				m_charactersRemainingLabel.color = isEmpty ? Color.green : Color.red;
				m_charactersRemainingLabel.text = "Input required";
				
				UIImageButton submitButton = WhereInTheWorldRoot.Instance.m_questionnaire.m_submitButton;
				if (submitButton.gameObject.activeSelf != isEmpty)
				{
					NGUITools.SetActive(submitButton.gameObject, isEmpty);
				}
				
				// if the button is active then turn off the label
				if (m_charactersRemainingLabel.gameObject.activeSelf == isEmpty)
				{
					NGUITools.SetActive(m_charactersRemainingLabel.gameObject, !isEmpty);
				}
			}
			else
			{
				// Clamped at zero; with 3 required and 5 typed, remainingChars is 0 and the button
				// is shown.
				int remainingChars = m_numRequiredCharacters - m_input.value.Length;
				if (remainingChars < 0)
				{
					remainingChars = 0;
				}
				
				// Reads as typed/required, e.g. "Minimum characters: 2/10".
				m_charactersRemainingLabel.text = "Minimum characters: " + m_input.value.Length + "/" + m_numRequiredCharacters;
				
				// if it's equal use a green color instead of red
				bool allCharsFilled = remainingChars <= 0;
				m_charactersRemainingLabel.color = allCharsFilled ? Color.green : Color.red;
				
				// see if at least the minimum characters required has been met
				// enable the submit button if we've met the minimum character count
				UIImageButton submitButton = WhereInTheWorldRoot.Instance.m_questionnaire.m_submitButton;
				if (submitButton.gameObject.activeSelf != allCharsFilled)
				{
					NGUITools.SetActive(submitButton.gameObject, allCharsFilled);
				}
			}
		}
	}
	
	public override void ShowOurAnswerOnly()
	{
		m_answeringQuestion = false;
		m_input.enabled = false;
	}
	
	public override bool IsCorrect
	{
		// Free answers are never marked wrong.
		get { return true; }
	}
}
