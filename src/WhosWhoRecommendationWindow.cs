/*
 * Window that slides in from above with up to three careers recommended by the questionnaire
 * window and writes each one's name on a button. When a button is pressed, it records that career
 * as WhosWhoRoot's favourite and the others as rejected, then slides out downwards. Default
 * transitions are turned off in Awake, and its own tweens run independent of the time scale.
 */
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class WhosWhoRecommendationWindow : Window
{
    private const int MAX_RECOMMENDATIONS = 3;

    public UIImageButton[] m_recommendationButtons;

    private List<WhosWhoRoot.CareerType> m_recommendedCareers;

    public override void Awake()
    {
        base.Awake();

        m_useDefaultTransitions = false;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void Start()
    {
        base.Start();
    }

    public override void ShowWindow(bool modal)
    {
        // The modal argument is ignored; the window always opens non-modal.
        base.ShowWindow(false);

        // It starts 768 units above its rest position and tweens down to it over 0.5 seconds.
        gameObject.transform.localPosition = new Vector3( m_defaultLocalPosition.x, m_defaultLocalPosition.y + 768, m_zDepth );

        HOTween.To( gameObject.transform,
                    0.5f,
                    new TweenParms().Prop( "localPosition", new Vector3( m_defaultLocalPosition.x, m_defaultLocalPosition.y, m_zDepth ) )
                    .UpdateType( UpdateType.TimeScaleIndependentUpdate )
                    .Ease( EaseType.EaseInOutCubic ) );

        // There must be no more recommendations than buttons, or the indexing below throws. With
        // fewer, the remaining buttons keep their earlier text.
        m_recommendedCareers = WhosWhoRoot.Instance.m_questionnaireWindow.GetCareerRecommendations(MAX_RECOMMENDATIONS);

        int buttonIndex = 0;
        foreach ( WhosWhoRoot.CareerType careerType in m_recommendedCareers )
        {
            UIImageButton button = m_recommendationButtons[buttonIndex];
            button.transform.FindChild("Label").gameObject.GetComponent<UILabel>().text = WhosWhoRoot.CareerTypeToName(careerType);

            ++buttonIndex;
        }
    }

    public override void HideWindow()
    {
        base.HideWindow();

        // It slides 768 units below its rest position, and HideWindowFinished runs when the tween
        // completes.
        HOTween.To( gameObject.transform,
                    0.5f,
                    new TweenParms().Prop( "localPosition", new Vector3( m_defaultLocalPosition.x, m_defaultLocalPosition.y - 768, m_zDepth ) )
                    .UpdateType( UpdateType.TimeScaleIndependentUpdate )
                    .OnComplete( HideWindowFinished )
                    .Ease( EaseType.EaseInOutCubic ) );
    }

    /// <summary>
    /// The pressed button's index picks the career, so button order must match recommendation
    /// order. Example: pressing button 1 of three makes career 1 the favourite and careers 0 and 2
    /// rejected. The rejected list is cleared first so earlier picks don't pile up. The loop covers
    /// every button, so there must be as many recommendations as buttons.
    /// </summary>
    private void RecommendationButtonPressed(GameObject go)
    {
        WhosWhoRoot.Instance.RejectedCareers.Clear();

        for (int index = 0; index < m_recommendationButtons.Length; ++index)
        {
            if (m_recommendationButtons[index].gameObject == go)
            {
                WhosWhoRoot.Instance.FavouriteCareer = m_recommendedCareers[index];
            }
            else
            {
                WhosWhoRoot.Instance.RejectedCareers.Add(m_recommendedCareers[index]);
            }
        }

        HideWindow();
    }
}
