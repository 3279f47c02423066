/*
 * Runs the essay step for the chosen career. StartCareerScreen shows the selected career's name
 * and sprite. Update checks the input every frame to decide whether the submit button is active.
 * Submit stores the essay text on the questionnaire and then asks it for the next career section.
 */
using UnityEngine;

public class WhosWhoCareerEssay : WhosWhoCareerBase
{
    public WhosWhoVariableCareerLabel[] m_careerLabels;
    public UIInput m_essayInput;
    public UILabel m_charactersRemainingLabel;
    public int m_numRequiredCharacters = 50;
    public bool m_acceptAnyNonEmptyString = true;
    public UIImageButton m_submitButton;
    public UILabel m_careerLabel;
    public UISprite m_careerSprite;

    public override void StartCareerScreen()
    {
        for(int i = 0; i < m_careerLabels.Length; i++)
        {
            m_careerLabels[i].UpdateWithCareerString(WhosWhoRoot.CareerTypeToName(WhosWhoRoot.Instance.m_questionnaireWindow.m_selectedCareer));
        }

        m_careerLabel.text = WhosWhoRoot.CareerTypeToName(WhosWhoRoot.Instance.m_questionnaireWindow.m_selectedCareer);
        m_careerSprite.spriteName = WhosWhoRoot.CareerTypeToSprite(WhosWhoRoot.Instance.m_questionnaireWindow.m_selectedCareer);
    }

    public void SubmitButtonPressed(GameObject go)
    {
        //Handle essay
        WhosWhoRoot.Instance.m_questionnaireWindow.m_selectedCareerEssay = m_essayInput.value;
        // The essay is stored first, so the next section can read it.
        WhosWhoRoot.Instance.m_questionnaireWindow.ShowNextCareerSection();
    }

    public void Update()
    {
        // In this mode any non-empty text counts. The "Input required" label is shown only while
        // the input is empty.
        if(m_acceptAnyNonEmptyString)
        {
            bool submitButtonActive = !string.IsNullOrEmpty(m_essayInput.value);

            m_charactersRemainingLabel.color = submitButtonActive ? Color.green : Color.red;
            m_charactersRemainingLabel.text = "Input required";

            // SetActive is called only when the state actually changes, not on every frame.
            if(m_submitButton.gameObject.activeSelf != submitButtonActive)
            {
                NGUITools.SetActive(m_submitButton.gameObject, submitButtonActive);
            }
            // The label is toggled only when its state matches submitButtonActive, which keeps it
            // visible exactly while the input is empty.
            if(m_charactersRemainingLabel.gameObject.activeSelf == submitButtonActive)
            {
                NGUITools.SetActive(m_charactersRemainingLabel.gameObject, !submitButtonActive);
            }
        }
        else
        {
            // For example, with 50 required and 20 typed, the label reads "Minimum characters:
            // 20/50" in red and submit stays hidden. With 60 typed, the remainder clamps to 0, the
            // label turns green and submit appears.
            int numCharsRemaining = m_numRequiredCharacters - m_essayInput.value.Length;
            if(numCharsRemaining < 0)
            {
                numCharsRemaining = 0;
            }
            m_charactersRemainingLabel.text = "Minimum characters: " + m_essayInput.value.Length + "/" + m_numRequiredCharacters;

            bool submitButtonActive = (numCharsRemaining <= 0);

            m_charactersRemainingLabel.color = submitButtonActive ? Color.green : Color.red;
            
            if(m_submitButton.gameObject.activeSelf != submitButtonActive)
            {
                NGUITools.SetActive(m_submitButton.gameObject, submitButtonActive);
            }
        }
    }
    
    public void CareerMoreInfoButtonPressed(GameObject go)
    {
        WhosWhoRoot.Instance.m_careerProfileWindow.ShowWindow(WhosWhoRoot.Instance.m_questionnaireWindow.m_selectedCareer);
    }
}
