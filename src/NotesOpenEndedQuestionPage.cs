/*
 * Gates the submit button on a notes answer. Each frame, Update either requires any non-empty text
 * or a minimum character count, and toggles the button and a coloured hint label. Submitting marks
 * the notes report complete and not yet sent, stores the answer, saves, and returns to the landing
 * screen.
 */
using UnityEngine;

public class NotesOpenEndedQuestionPage : Base {
	public UIImageButton	m_submitButton;
	public UIInput			m_input;
	public UILabel			m_charactersRemainingLabel;

	public int				m_numRequiredCharacters = 50;

	public bool 			m_acceptAnyNonEmptyString = true;

	public override void Awake() 
	{
		base.Awake();
		NGUITools.SetActive(m_submitButton.gameObject, false);
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	public override void Start()
	{
		base.Start();
	}

	public void Update()
	{
		if (m_acceptAnyNonEmptyString)
		{
			bool show = !string.IsNullOrEmpty(m_input.value);
			m_charactersRemainingLabel.color = show ? Color.green : Color.red;
			m_charactersRemainingLabel.text = "Input required";
				
			// Activation changes only when the state differs, so SetActive is not called every
			// frame.
			if (m_submitButton.gameObject.activeSelf != show)
			{
				NGUITools.SetActive(m_submitButton.gameObject, show);
			}
			// The hint label is hidden as soon as text exists and shown again when the input is
			// emptied.
			if (m_charactersRemainingLabel.gameObject.activeSelf == show)
			{
				NGUITools.SetActive(m_charactersRemainingLabel.gameObject, !show);
			}
		}
		else
		{
			// Example: with 50 required and 20 typed, remaining is 30 and the label reads 20/50 in
			// red; remaining never drops below 0.
			int remaining = m_numRequiredCharacters - m_input.value.Length;
			
			if (remaining < 0)
			{
				remaining = 0;
			}
			
			m_charactersRemainingLabel.text = "Minimum characters: " + m_input.value.Length + "/" + m_numRequiredCharacters;
		
			bool show = (remaining <= 0);
			m_charactersRemainingLabel.color = show ? Color.green : Color.red;
			
			if (m_submitButton.gameObject.activeSelf != show)
			{
				NGUITools.SetActive(m_submitButton.gameObject, show);
			}
		}
	}

	public void SubmitButtonPressed(GameObject go)
	{
		StorageManager.ReportData reportData = StorageManager.Instance.GetReportData();
		reportData.m_notesReportData.m_isComplete = true;
		reportData.m_notesReportData.m_didSendReport = false;
		reportData.m_notesReportData.m_answer = m_input.value;
		
		StorageManager.Instance.Serialize();
		ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Landing);
	}

}
