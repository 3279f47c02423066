/*
 * Scene layer that shows answer sprites matching the questionnaire answers and tints the creative
 * truck and the avatar's hair with the chosen creative colour. Awake collects every
 * WhosWhoAnswerSprite child, including inactive ones, and hides them. AnswersChanged then lets
 * each sprite decide from the answer array whether it shows.
 */
using UnityEngine;
using Holoville.HOTween;

public class WhosWhoScene : Base
{
    public UISprite m_creativeTruckSprite;

    private WhosWhoAnswerSprite[] m_answerSprites;

    public override void Awake()
    {
        base.Awake();

        m_answerSprites = gameObject.GetComponentsInChildren<WhosWhoAnswerSprite>( true );
        foreach ( WhosWhoAnswerSprite answerSprite in m_answerSprites )
        {
            NGUITools.SetActive( answerSprite.gameObject, false );
        }
    }

    public void AnswersChanged( int[] answers )
    {
        foreach ( WhosWhoAnswerSprite answerSprite in m_answerSprites )
        {
            answerSprite.Show( answerSprite.MatchesAnswers( answers ) );
        }
    }

    public void SetCreativeColor( Color creativeColor, int[] answers )
    {
        // Pure white counts as no creative colour; any RGB channel other than 1 counts as
        // creative, and alpha is ignored.
        bool isCreative = ( creativeColor.r != 1 || creativeColor.g != 1 || creativeColor.b != 1);
        string sourceHairSprite = WhosWhoRoot.Instance.m_chooseHairStyleWindow.HairSpriteName();

        // The truck shows only for a creative colour when answers[1] is non-zero, so answers needs
        // at least two entries.
        NGUITools.SetActive( m_creativeTruckSprite.gameObject, isCreative && (answers[1] != 0) );
        if ( isCreative )
        {

            HOTween.To( m_creativeTruckSprite, 1.0f, new TweenParms().Prop( "color", creativeColor ) );

            // The hair sprite name is split on underscores and rebuilt with a _grey suffix, which
            // is then tinted by HairColor. "Men_A_B" becomes "Men_A_grey", while "X_A_B" becomes
            // "Hair_A_B_grey", which needs at least three parts.
            string[] spriteTypes = sourceHairSprite.Split( new[] { '_' } );
            if ( spriteTypes[0].StartsWith( "Men" ) )
            {
                WhosWhoRoot.Instance.m_avatar.HairSprite = spriteTypes[0] + "_" + spriteTypes[1] + "_grey";
            }
            else
            {
                WhosWhoRoot.Instance.m_avatar.HairSprite = "Hair_" + spriteTypes[1] + "_" + spriteTypes[2] + "_grey";
            }
            WhosWhoRoot.Instance.m_avatar.HairColor = creativeColor;
        }
        else
        {
            // Without a creative colour, the original sprite and a white tint are restored.
            WhosWhoRoot.Instance.m_avatar.HairSprite = sourceHairSprite;
            WhosWhoRoot.Instance.m_avatar.HairColor = Color.white;
        }
    }
}
