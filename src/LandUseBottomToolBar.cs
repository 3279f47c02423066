/*
 * Bottom toolbar that slides between three positions relative to DefaultLocalPosition: at the
 * default position for sliders, shifted by m_textOffset for text, and shifted by m_hiddenOffset
 * when hidden. Setting Mode activates the object, cancels any running tween on the transform and
 * starts a 0.5 second move. Only the move to hidden deactivates the object when it finishes.
 */
using UnityEngine;
using Holoville.HOTween;

public class LandUseBottomToolBar : Base
{
    public Vector3 m_hiddenOffset = Vector3.zero;
    public Vector3 m_textOffset = Vector3.zero;
    public UILabel m_textLabel = null;
    public enum ModeType
    {
        Hidden = 0,
        Text,
        Sliders,
    }
    public ModeType m_mode = ModeType.Hidden;
    #region Public Methods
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
        m_mode = ModeType.Hidden;
        // Start puts the bar straight at the hidden position with no tween, which matches the
        // Hidden mode it starts in.
        transform.localPosition = DefaultLocalPosition + m_hiddenOffset;
    }

    public string Text
    {
        set
        {
            m_textLabel.text = value;
        }
    }

    public ModeType Mode
    {
        set
        {
            m_mode = value;
            // The object is activated before every move, so a bar switched off by an earlier hide
            // can slide back into view.
            NGUITools.SetActive(gameObject, true);
            // Killing the running tween keeps an unfinished hide from completing and deactivating
            // the bar after a new mode has been set.
            HOTween.Kill(transform);
            switch (m_mode)
            {
                case ModeType.Hidden:
                    HOTween.To(transform, 0.5f, new TweenParms().Prop("localPosition", DefaultLocalPosition + m_hiddenOffset).OnComplete(HideFinished));
                    break;
                case ModeType.Text:
                    HOTween.To(transform, 0.5f, new TweenParms().Prop("localPosition", DefaultLocalPosition + m_textOffset));
                    break;
                case ModeType.Sliders:
                    HOTween.To(transform, 0.5f, new TweenParms().Prop("localPosition", DefaultLocalPosition));
                    break;
            }
        }
    }

    public void HideFinished(Holoville.HOTween.TweenEvent e)
    {
        NGUITools.SetActive(gameObject, false);
    }
    #endregion
}
