/*
 * Runs one questionnaire question. StartQuestion points each cell's "ToggleButton" at
 * AnswerButtonSelected on this object, restores selections from the window's shared answer array
 * and snaps to the first scroll page. Each button's selected state is kept in its sprite name, and
 * m_selectedAnswers counts the selected buttons. Toggles are reported through m_questionWindow,
 * which the questionnaire window assigns in its Awake, so that field must be set before any button
 * is clicked. The continue button and the title both depend on the selected count.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;


// Individual script for a whosWho question and its answer buttons.
public class WhosWhoQuestion : Base
{
	public UIImageButton m_leftButton;
	public UIImageButton m_rightButton;
	
	public GameObject m_scrollRoot;
	
	public GameObject[] m_cells;
	
	public UILabel m_titleLabel;
	public string[] m_titleStrings;
	
	public UIImageButton m_continueButton;
	
	public int m_minAnswers;
	public int m_maxAnswers; // 0 is unlimited, 1 is a single answer, anything greater is the max number of answer buttons
	
	public WhosWhoQuestionnaireWindow m_questionWindow;
	/// <summary>
	/// Local x positions of m_scrollRoot, one per scroll page. m_scrollIndex picks the current
	/// entry.
	/// </summary>
	public float[] m_scrollOffsets;
	
	private int m_scrollIndex;
	private int m_selectedAnswers;
	private List<UIImageButton> m_answerButtons = new List<UIImageButton>();
	
	public void StartQuestion()
	{
		// An all-zero array starts every answer unselected.
		StartQuestion(new int[(int)WhosWhoQuestionnaireWindow.AnswerType.TotalAnswers]);
	}
	public void StartQuestion(int[] startingAnswers)
	{
		// The array needs one slot per AnswerType value below TotalAnswers. An array of any other
		// length leaves the question as it was.
		if (startingAnswers.Length != (int)WhosWhoQuestionnaireWindow.AnswerType.TotalAnswers)
		{
			return;
		}
		
		// reset selected answers since this is possible if a question is answered before this one
		m_selectedAnswers = 0;
		
		m_answerButtons.Clear();
		
		for (int i = 0; i < m_cells.Length; ++i)
		{
			GameObject cell = m_cells[i];
			// Each cell must have a child named "ToggleButton" with a UIImageButton on it.
			UIImageButton answerButton = (UIImageButton)(cell.transform.Find("ToggleButton").gameObject.GetComponent(typeof(UIImageButton)));

			WhosWhoAnswerButtonMessage buttonMessage = (WhosWhoAnswerButtonMessage)(answerButton.gameObject.GetComponent(typeof(WhosWhoAnswerButtonMessage)));			

			// An answer message takes priority. The colour message is wired only when the button
			// has no answer message.
			if (buttonMessage != null)
			{
				buttonMessage.target = gameObject;
				buttonMessage.functionName = "AnswerButtonSelected";
			}
			else
			{
				WhosWhoColorButtonMessage colorButtonMessage = answerButton.gameObject.GetComponent<WhosWhoColorButtonMessage>();
				
				if (colorButtonMessage != null)
				{
					colorButtonMessage.target = gameObject;
					colorButtonMessage.functionName = "AnswerButtonSelected";
				}
			}

			m_answerButtons.Add(answerButton);
			
			answerButton.isEnabled = true;
		}
		
		foreach (UIImageButton answerButton in m_answerButtons)
		{
			WhosWhoAnswerButtonMessage answerButtonMessage = (WhosWhoAnswerButtonMessage)(answerButton.gameObject.GetComponent<WhosWhoAnswerButtonMessage>());
			
			// None is excluded because its value is -1, which cannot index startingAnswers.
			if (answerButtonMessage != null && answerButtonMessage.m_answer != WhosWhoQuestionnaireWindow.AnswerType.None)
			{
				// already been selected (this happens for revisited questions)
				if (startingAnswers[(int)answerButtonMessage.m_answer] != 0)
				{
					answerButton.normalSprite = "toggle_button_selected";
					++m_selectedAnswers;
				}
				else
				{
					answerButton.normalSprite = "toggle_button_idle";
				}
			}
			else if (answerButton.normalSprite == "toggle_button_selected" && answerButton.gameObject.GetComponent<WhosWhoColorButtonMessage>() != null)
			{
				// a colour button keeps its selected sprite on revisit, so it still counts
				++m_selectedAnswers;
			}
			
			// Hover and displayed sprites copy the normal sprite, so hovering never shows a
			// different state.
			answerButton.hoverSprite = answerButton.normalSprite;
			answerButton.target.spriteName = answerButton.normalSprite;
		}
		
		RefreshContinueButton();
		RefreshTitleLabel();
		
		ScrollToIndex(0, true);
	}
	
	public void AnswerButtonSelected(GameObject go)
	{
		UIImageButton button = (UIImageButton)(go.GetComponent(typeof(UIImageButton)));
		WhosWhoAnswerButtonMessage message = (WhosWhoAnswerButtonMessage)(button.gameObject.GetComponent(typeof(WhosWhoAnswerButtonMessage)));
		WhosWhoColorButtonMessage colorMessage = button.gameObject.GetComponent<WhosWhoColorButtonMessage>();
		
		
		// An idle sprite means the button is currently unselected, so the click selects it.
		if (button.normalSprite == "toggle_button_idle")
		{
			// A single-answer question always accepts a new pick, because the other buttons are
			// cleared below. For example, with m_maxAnswers 3 and three selected, the click is
			// refused and the incorrect sound plays.
			if (m_maxAnswers == 0 || m_maxAnswers == 1 || m_selectedAnswers < m_maxAnswers)
			{
				// The count is clamped at the maximum. With m_maxAnswers 1 and one already
				// selected, the count stays 1 instead of rising to 2. With 0 (unlimited) it always
				// increments.
				m_selectedAnswers = m_selectedAnswers < m_maxAnswers || m_maxAnswers == 0 ?
					m_selectedAnswers + 1 : m_maxAnswers;
				
				button.normalSprite = "toggle_button_selected";
				
				if (message != null)
				{
					m_questionWindow.SetPlayerAnswer(this, message.m_answer, true);
				}
				
				if (colorMessage != null)
				{
					m_questionWindow.SetCreativeColor(colorMessage.TintColor());
				}
			}
			else
			{
				AudioManager.Instance.Play(WhosWhoRoot.Instance.m_incorrectAudioClip);
			}
		}
		else
		{
			// Any non-idle sprite counts as selected, so this click deselects.
			--m_selectedAnswers;
			
			button.normalSprite = "toggle_button_idle";
			
			if (message != null)
			{
				m_questionWindow.SetPlayerAnswer(this, message.m_answer, false);
			}
			
			if (colorMessage != null)
			{
				// White means no colour. The window clears TaskCreative when it receives white.
				m_questionWindow.SetCreativeColor(Color.white);
			}
		}

		
		button.hoverSprite = button.normalSprite;
		button.target.spriteName = button.normalSprite;
		

		// enact single choice behaviour on all other buttons
		if (m_maxAnswers == 1)
		{
			foreach (UIImageButton answerButton in m_answerButtons)
			{
				if (answerButton != button)
				{
					message = (WhosWhoAnswerButtonMessage)(answerButton.gameObject.GetComponent(typeof(WhosWhoAnswerButtonMessage)));
					answerButton.normalSprite = "toggle_button_idle";
					answerButton.hoverSprite = answerButton.normalSprite;
					answerButton.target.spriteName = answerButton.normalSprite;
					
						if (message != null)
						{
							m_questionWindow.SetPlayerAnswer(this, message.m_answer, false);
						}
				}
			}
		}

		// The title label is not refreshed here. For a selection, the window refreshes it when its
		// fade finishes.
		RefreshContinueButton();
	}
	
	public void NextButtonPressed(GameObject go)
	{
		ScrollToIndex(m_scrollIndex + 1, false);
	}
	
	public void PreviousButtonPressed(GameObject go)
	{
		ScrollToIndex(m_scrollIndex - 1, false);
	}

	public void ScrollToIndex(int index, bool snap)
	{
		// Out-of-range indices are clamped. For example, with 3 offsets, index 5 becomes 2 and
		// index -1 becomes 0.
		m_scrollIndex = index;
		
		if (m_scrollIndex < 0)
		{
			m_scrollIndex = 0;
		}
		
		if (m_scrollIndex > m_scrollOffsets.Length - 1)
		{
			m_scrollIndex = m_scrollOffsets.Length - 1;
		}
		
		if (m_leftButton != null)
		{
			// The arrows hide at the ends, so the first page shows no left arrow and the last
			// shows no right arrow.
			NGUITools.SetActive(m_leftButton.gameObject, m_scrollIndex > 0);
		}

		if (m_rightButton != null)
		{
			NGUITools.SetActive(m_rightButton.gameObject, m_scrollIndex < m_scrollOffsets.Length - 1);
		}

		if (m_scrollRoot != null)
		{
			// Any running scroll tween is stopped first, so two tweens never fight over
			// localPosition.
			HOTween.Kill(m_scrollRoot);

			Vector3 newPosition = new Vector3(m_scrollOffsets[m_scrollIndex], 0, 0);

			// A snap sets the position at once, as StartQuestion does. Otherwise the root tweens
			// to the page over 0.5 s.
			if (snap)
			{
				m_scrollRoot.transform.localPosition = newPosition;
			}
			else
			{
				HOTween.To(m_scrollRoot.transform, 0.5f, new TweenParms().Prop("localPosition", newPosition));
			}
		}	
	}

	public void RefreshContinueButton()
	{
		// The continue button stays hidden while the window fades after a selection. The window
		// calls this method again when the fade ends.
		if (m_questionWindow.IsFadingOutForDuration)
		{
			NGUITools.SetActive(m_continueButton.gameObject, false);
		}
		else
		{
			// With m_minAnswers 0, the button shows even when nothing is selected.
			NGUITools.SetActive(m_continueButton.gameObject, m_selectedAnswers >= m_minAnswers);
		}
	}

	public void RefreshTitleLabel()
	{
		if (m_titleLabel == null)
		{
			return;
		}
		
		if (m_titleStrings != null && m_titleStrings.Length > 0)
		{
			// One title per selected count. With 2 strings and 2 selections, the label keeps its
			// previous text.
			if (m_selectedAnswers < m_titleStrings.Length)
			{
				m_titleLabel.text = m_titleStrings[m_selectedAnswers];
			}
		}
	}
}
