/*
 * A free-text question page that shows its submit button only while the input is acceptable. In
 * one mode any non-empty text is accepted. In the other, the text must reach
 * m_numRequiredCharacters, and a live counter tells the player how far they have got. Submitting
 * marks the page completed and then moves the questionnaire forward.
 */
using UnityEngine;

public class LandUseQuestionnaireOpenEndedQuestionPage : LandUseQuestionnairePage
{
    /// <summary>
    /// Read only when m_acceptAnyNonEmptyString is false.
    /// </summary>
    public int m_numRequiredCharacters = 200;
    public bool m_acceptAnyNonEmptyString = true;
    public UIImageButton m_submitButton;
    public UIInput m_input;
    public UILabel m_charactersRemainingLabel;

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
	
    public override void CreatePage()
    {
        base.CreatePage();
    }

    public override void ShowPage()
    {
        base.ShowPage();
        // Submit starts hidden on every show, and Update reveals it once the input passes.
        NGUITools.SetActive(m_submitButton.gameObject, false);
        LandUseRoot.Instance.m_interface.m_bottomToolBar.Mode = LandUseBottomToolBar.ModeType.Hidden;
    }

    public void Update()
    {
        if (m_acceptAnyNonEmptyString)
        {
            bool acceptedInput = !string.IsNullOrEmpty(m_input.value);
            m_charactersRemainingLabel.color = acceptedInput ? Color.green : Color.red;
            m_charactersRemainingLabel.text = "Input required";
            // SetActive is called only when the visibility actually changes, not every frame.
            if (m_submitButton.gameObject.activeSelf != acceptedInput)
            {
                NGUITools.SetActive(m_submitButton.gameObject, acceptedInput);
            }
            // The "Input required" label is visible only while the input is empty.
            if (m_charactersRemainingLabel.gameObject.activeSelf == acceptedInput)
            {
                NGUITools.SetActive(m_charactersRemainingLabel.gameObject, !acceptedInput);
            }
        }
        else
        {
            // With 200 required and 150 typed, charLeft is 50, the label reads "150/200" in red
            // and submit stays hidden. With 230 typed, charLeft clamps to 0, the label turns green
            // and submit appears.
            int charLeft = m_numRequiredCharacters - m_input.value.Length;
            if (charLeft < 0)
            {
                charLeft = 0;
            }

            m_charactersRemainingLabel.text = "Minimum characters: " + m_input.value.Length + "/" + m_numRequiredCharacters;
            bool acceptInput = (charLeft <= 0);
            m_charactersRemainingLabel.color = acceptInput ? Color.green : Color.red;
            if (m_submitButton.gameObject.activeSelf != acceptInput)
            {
                NGUITools.SetActive(m_submitButton.gameObject, acceptInput);
            }
        }
    }

    public void SubmitButtonPressed(GameObject go)
    {
        // Completion is reported before moving forward.
        LandUseRoot.Instance.m_questionnaire.PageCompleted(this);
        LandUseRoot.Instance.m_questionnaire.ForwardButtonPressed(go);
    }
}
