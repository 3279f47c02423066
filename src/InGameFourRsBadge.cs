/*
 * Badge page shared by the Unearned and Earned states. Setup always shows Continue, and on Earned
 * a coroutine swaps in the earned sprite and animates it.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class InGameFourRsBadge : MonoBehaviour {

    public UISprite m_badge;

    public AudioClip m_earnedAudioClip;

    void Start() {

    }

    public void SetupGame(InGameCropFourRsWindow.State state) {

        InGameRoot.Instance.m_cropFourRsWindow.m_continueButton.gameObject.SetActive(true);

        if (state == InGameCropFourRsWindow.State.Earned) {
            StartCoroutine(AnimateEarnedBadge());
        }
    }

    /// <summary>
    /// After 0.5 seconds the badge starts invisible at eight times its captured scale, then shrinks
    /// back and fades in over 0.25 seconds. The earned sound plays 0.15 seconds in.
    /// </summary>
    private IEnumerator AnimateEarnedBadge() {
        yield return new WaitForSeconds(0.5f);
        m_badge.spriteName = "4r_badge_earned";
        var targetScale = m_badge.transform.localScale;
        m_badge.alpha = 0f;
        m_badge.transform.localScale = targetScale * 8f;
        HOTween.To(m_badge.transform, 0.25f, new TweenParms().Prop("localScale", targetScale));
        HOTween.To(m_badge, 0.25f, new TweenParms().Prop("alpha", 1f));
        AudioManager.Instance.PlayAfterDelay(m_earnedAudioClip, 0.15f, null, false, 1f, 1f);
    }
}
