/*
 * Shows the top career recommendation in every label and in the sprite. The more-info button opens
 * the profile window for that same first recommendation.
 */
using UnityEngine;

public class WhosWhoCareerBestMatch : WhosWhoCareerBase
{
    public WhosWhoVariableCareerLabel[] m_careerLabels;
    public UISprite m_careerSprite;

    public override void StartCareerScreen()
    {
        System.Collections.Generic.List<WhosWhoRoot.CareerType> careerRecommendations = WhosWhoRoot.Instance.m_questionnaireWindow.GetCareerRecommendations(kMaxCareerChoices);
        // The first entry of the recommendation list is taken as the best match.
        string careerName = WhosWhoRoot.CareerTypeToName(careerRecommendations[0]);
        foreach(WhosWhoVariableCareerLabel careerLabel in m_careerLabels)
        {
            careerLabel.UpdateWithCareerString(careerName);
        }
        m_careerSprite.spriteName = WhosWhoRoot.CareerTypeToSprite(careerRecommendations[0]);
    }

    public void CareerMoreInfoButtonPressed(GameObject go)
    {
        // The recommendations are requested again on each press rather than kept from
        // StartCareerScreen.
        System.Collections.Generic.List<WhosWhoRoot.CareerType> careerRecommendations = WhosWhoRoot.Instance.m_questionnaireWindow.GetCareerRecommendations(kMaxCareerChoices);
        if(careerRecommendations.Count > 0)
        {
            WhosWhoRoot.Instance.m_careerProfileWindow.ShowWindow(careerRecommendations[0]);
        }
    }
}
