/*
 * Offers a choice between the best recommendation, in slot 0, and m_userOptionCareer, which the
 * browse section sets while scrolling, in every other slot. The continue button stays hidden until
 * a toggle is pressed. Pressing a toggle records that choice as the questionnaire's selected
 * career.
 */
using UnityEngine;

public class WhosWhoCareerChoose : WhosWhoCareerBase
{
    public WhosWhoVariableCareerLabel[] m_careerLabels;
    public UISprite[] m_careerSprites;
    public UIImageButton[] m_toggleButtons;
    public UIImageButton m_continueButton;

    public WhosWhoRoot.CareerType m_userOptionCareer;

	WhosWhoRoot.CareerType m_bestCareer;

    public override void StartCareerScreen()
    {
        System.Collections.Generic.List<WhosWhoRoot.CareerType> careerRecommendations = WhosWhoRoot.Instance.m_questionnaireWindow.GetCareerRecommendations(kMaxCareerChoices);
		m_bestCareer = careerRecommendations[0];

		// The loop runs over the labels and indexes the sprites with the same i, so
		// m_careerSprites needs at least as many entries.
		for(int i = 0; i < m_careerLabels.Length; i++)
		{
			m_careerLabels[i].UpdateWithCareerString(WhosWhoRoot.CareerTypeToName(i == 0 ? m_bestCareer : m_userOptionCareer));
			m_careerSprites[i].spriteName = WhosWhoRoot.CareerTypeToSprite(i == 0 ? m_bestCareer : m_userOptionCareer);
		}

        NGUITools.SetActive(m_continueButton.gameObject, false);
    }

    public void ToggleButtonPressed(GameObject go)
    {
        for(int i = 0; i < m_toggleButtons.Length; i++)
        {
            UIImageButton toggleButton = m_toggleButtons[i];
            // The pressed toggle is disabled and shows the selected sprite, and every other toggle
            // is reset to idle and enabled.
            if(go == toggleButton.gameObject)
            {
                NGUITools.SetActive(m_continueButton.gameObject, true);

                // Toggle 0 picks the best match, and any other toggle picks the user's browsed
                // career.
                WhosWhoRoot.Instance.m_questionnaireWindow.m_selectedCareer = (i == 0 ? m_bestCareer : m_userOptionCareer);

                toggleButton.isEnabled = false;
                toggleButton.normalSprite = "toggle_button_selected";
            }
            else
            {
                toggleButton.normalSprite = "toggle_button_idle";
                toggleButton.isEnabled = true;
            }
        }
    }
}
