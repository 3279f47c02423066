/*
 * Shows a sprite only when the player's answers and the current gender and inside/outside setting
 * fit its filters. MatchesAnswers performs the check, and Show fades the sprite in or out to match
 * the result.
 */
using UnityEngine;
using Holoville.HOTween;

public class WhosWhoAnswerSprite : MonoBehaviour
{
    public WhosWhoQuestionnaireWindow.AnswerType[] m_answerFilters;
    public WhosWhoRoot.GenderType m_genderType = WhosWhoRoot.GenderType.None;
    public WhosWhoRoot.InsideOutsideType m_insideOutsideType = WhosWhoRoot.InsideOutsideType.None;
    public bool m_triggerRevealEffect = true;
    public Vector3 m_revealEffectOffset = Vector3.zero;

    private UISprite m_sprite;
    
    public void Awake()
    {

    }

    /// <summary>
    /// Every filter is treated as an index into the answers, and each one must be in range and
    /// nonzero. For example, with a filter of 2, the answers [1,0,0] fail because index 2 is 0, and
    /// [1,1] fail because index 2 is out of range. A gender or inside/outside type of None accepts
    /// any current value.
    /// </summary>
    public bool MatchesAnswers(int[] arrayOfAnswers)
    {
        foreach(WhosWhoQuestionnaireWindow.AnswerType answerType in m_answerFilters)
        {
            if((int)answerType >= arrayOfAnswers.Length)
            {
                return false;
            }

            if(arrayOfAnswers[(int)answerType] == 0)
            {
                return false;
            }
        }

        if(m_genderType != WhosWhoRoot.GenderType.None && m_genderType != WhosWhoRoot.Instance.CurrentGender)
        {
            return false;
        }

        if(m_insideOutsideType != WhosWhoRoot.InsideOutsideType.None && m_insideOutsideType != WhosWhoRoot.Instance.CurrentInsideOutside)
        {
            return false;
        }

        return true;
    }

    public void Show(bool value)
    {
        // The sprite is fetched on first use and its alpha is set to zero, so the first fade-in
        // starts from invisible.
        if(m_sprite == null)
        {
            m_sprite = gameObject.GetComponent<UISprite>();
            m_sprite.alpha = 0.0f;
        }

        // Any running tween on the sprite is stopped, so a fade-in and a fade-out never run
        // against each other.
        HOTween.Kill(m_sprite);

        if(value)
        {
            // The reveal effect fires only on a change from inactive to shown, not when an already
            // visible sprite is shown again.
            if(m_sprite.gameObject.activeSelf == false && m_triggerRevealEffect)
            {
                WhosWhoRoot.Instance.ShowRevealEffect(gameObject, m_revealEffectOffset);
            }

            NGUITools.SetActive(m_sprite.gameObject, true);
            HOTween.To(m_sprite, 0.5f, new TweenParms().Prop("alpha", 1.0f).Delay(0.5f));
        }
        else
        {
            // The object is deactivated only after the fade-out completes, through HideFinished.
            HOTween.To(m_sprite, 0.5f, new TweenParms().Prop("alpha", 0.0f).OnComplete(HideFinished));
        }
    }

    public void HideFinished(TweenEvent e)
    {
        NGUITools.SetActive(this.gameObject, false);
    }
}
