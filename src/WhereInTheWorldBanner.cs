/*
 * Feedback banner window shown after an answer or a timeout. ShowBanner opens it, picks the text
 * and background by banner type, and can show an info panel with a continue button. Update hides
 * the banner by itself after WAIT_DURATION_IN_SECONDS unless that button is showing. In that case
 * only ContinueButtonPressed closes it, and it moves the questionnaire on to choosing a question.
 * IsFinished reports when either path has closed the banner.
 */
using UnityEngine;

public class WhereInTheWorldBanner : Window
{
	public enum BannerType
	{
		Correct,
		Incorrect,
		OK,
		TimesUp
	}

	public enum State
	{
		WaitingToFinish,
		Finished
	}

	public const float				WAIT_DURATION_IN_SECONDS = 3.0f;

	public UILabel					m_label;
	public UISprite					m_backgroundSprite;
	public UIPanel					m_infoWindowPanel;
	public UIImageButton			m_continueButton;
	public UILabel					m_infoWindowLabel;

	
	public AudioClip 				m_timesUpAudioClip;

	private State					m_state;
	private float					m_timeStamp;
	
	public override void Awake()
	{
		base.Awake();

		m_zDepth = -500.0f;
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	public void ShowBanner(BannerType bannerType, WhereInTheWorldQuestion question, bool showInfoWindow)
	{
		base.ShowWindow(false);

		m_state = State.WaitingToFinish;
		
		// Real time is used, so the wait is not affected by Time.timeScale.
		m_timeStamp = Time.realtimeSinceStartup;

		if (question != null)
		{
			// Empty info text forces the info panel and continue button off, so the banner falls
			// back to the timed close.
			if (question.m_correctInfoText.Length <= 0)
			{
				showInfoWindow = false;
			}
			
			m_infoWindowLabel.text = question.m_correctInfoText;
		}

		NGUITools.SetActive(m_infoWindowPanel.gameObject, showInfoWindow);
		NGUITools.SetActive(m_continueButton.gameObject, showInfoWindow);

		switch (bannerType)
		{
		case BannerType.Correct:
			m_label.text = "Correct!" + '\u0003';
			m_backgroundSprite.spriteName = "correct_banner";
			break;
			
		case BannerType.Incorrect:
			m_label.text = "Incorrect!" + '\u0003';
			m_backgroundSprite.spriteName = "time_up_banner";
			break;

		case BannerType.OK:
			m_label.text = "OK!" + '\u0003';
			m_backgroundSprite.spriteName = "correct_banner";
			break;
			
		case BannerType.TimesUp:
			m_label.text = "Time's Up!" + '\u0003';
			m_backgroundSprite.spriteName = "time_up_banner";
			AudioManager.Instance.Play(m_timesUpAudioClip);
			break;
		}
	}

	public void Update()
	{
		switch (m_state)
		{
		case State.WaitingToFinish:
		
			if (!m_continueButton.gameObject.activeSelf)
			{
				if (Mathf.Abs(Time.realtimeSinceStartup - m_timeStamp) > WAIT_DURATION_IN_SECONDS)
				{
					m_state = State.Finished;
					HideWindow();
				}
			}
			break;
		}
	}

	public void ContinueButtonPressed(GameObject go)
	{
		// The state check makes a second press, or a press after the banner has finished, do
		// nothing.
		if (m_state == State.WaitingToFinish)
		{
			NGUITools.SetActive(m_continueButton.gameObject, false);
			m_state = State.Finished;
			HideWindow();
			WhereInTheWorldRoot.Instance.m_questionnaire.ChangeState(WhereInTheWorldQuestionnaire.State.ChooseQuestion);
		}
	}

	public bool IsFinished
	{
		get { return (m_state == State.Finished); }
	}
}
