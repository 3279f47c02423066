/*
 * Scales a screen between a near-zero collapsed size and its default pose using HOTween, with a
 * four-value state guarding the transitions. Show runs only from Hidden or Hiding, and Hide only
 * from Showing or Shown. Both kill the transform's running tweens before starting their own.
 * Maximize and Minimize act only while the state is Showing.
 */
using UnityEngine;
using Holoville.HOTween;

public class SharedScreenBaseScreen : Base 
{
    public enum SharedScreenState
    {
        Hidden, Showing, Shown, Hiding
    };

    private SharedScreenState m_sharedScreenState;

    public override void Awake()
    {
        base.Awake();

        // This runs after base.Awake has called CaptureDefaultPose, so the pose it records is
        // taken at the original scale, not the collapsed one.
        transform.localScale = new Vector3(0.0001f, 0.0001f, 0.0001f);
        m_sharedScreenState = SharedScreenState.Hidden;
    }

    public override void OnDestroy()
    {
        
    }

    public virtual void Show()
    {
        if (m_sharedScreenState != SharedScreenState.Hidden &&
            m_sharedScreenState != SharedScreenState.Hiding)
        {
            return;
        }

        m_sharedScreenState = SharedScreenState.Showing;
        // Killing first stops a Hide tween still in flight from fighting the new one.
        HOTween.Kill(transform);
        HOTween.To(transform, 0.5f, new TweenParms().Prop("localPosition", DefaultLocalPosition));
        // Both tweens last 0.5 s, and only the scale tween carries the completion callback.
        HOTween.To(transform, 0.5f, new TweenParms().Prop("localScale", DefaultLocalScale).OnComplete(ShowFinished));
    }

    private void ShowFinished()
    {
        m_sharedScreenState = SharedScreenState.Showing;
    }

    public virtual void Hide()
    {
        if (m_sharedScreenState != SharedScreenState.Showing &&
            m_sharedScreenState != SharedScreenState.Shown)
        {
            return;
        }

        m_sharedScreenState = SharedScreenState.Hiding;
        HOTween.Kill(transform);
        // Only the scale is tweened, so the screen collapses wherever it sits, for example at its
        // minimized position.
        HOTween.To(transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(0.0001f, 0.0001f, 0.0001f)).OnComplete(HideFinished));
    }

    void HideFinished()
    {
        m_sharedScreenState = SharedScreenState.Hidden;
    }

    public void Maximize()
    {
        if (m_sharedScreenState == SharedScreenState.Showing)
        {
            HOTween.Kill(transform);
            HOTween.To(transform, 0.5f, new TweenParms().Prop("localPosition", DefaultLocalPosition));
            HOTween.To(transform, 0.5f, new TweenParms().Prop("localScale", DefaultLocalScale));
        }
    }

    public void Minimize()
    {
        if (m_sharedScreenState == SharedScreenState.Showing)
        {
            HOTween.Kill(transform);
            // Moves the screen to (620, -330) and keeps its default z. The 0.3 scale leaves z at
            // 1.
            HOTween.To(transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(620f, -330f, DefaultLocalPosition.z)));
            HOTween.To(transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(0.3f, 0.3f, 1f)));
        }
    }

}
