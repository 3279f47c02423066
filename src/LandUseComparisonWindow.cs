/*
 * Slide-in window comparing a guessed pie chart with the actual one, shown either at the bottom
 * left or in the center, each with its own positions and scale. Show copies the background chart
 * into the guess chart and the given values into the actual chart, then tweens the window onto the
 * screen. The guess and actual buttons then set the background chart from either copy with a 0.5
 * damping time. Hide tweens the window back off screen and deactivates it on completion;
 * m_isShowing makes the buttons ignore presses once hiding starts.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core.Easing;

public class LandUseComparisonWindow : Base
{
    public enum LocationType
    {
        BottomLeft = 0,
        Center,
    }
    public Vector3 m_bottomLeftOnScreenPosition;
    public Vector3 m_bottomLeftOffScreenPosition;
    public Vector3 m_bottomLeftScale;
    public Vector3 m_centerOnScreenPosition;
    public Vector3 m_centerOffScreenPosition;
    public Vector3 m_centerScale;
    public PieChart m_yourGuessPieChart = null;
    public PieChart m_actualPieChart = null;
    public UIImageButton m_continueButton = null;
    /// <summary>
    /// This is the chart passed to Show, and both button handlers write back into it, so Show must
    /// run before either button is used.
    /// </summary>
    private PieChart m_backgroundPieChart = null;
	private bool m_isShowing = false;
    private LocationType m_locationType = LocationType.BottomLeft;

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
    }

    public void Update()
    {

    }

    public void Show(LocationType locationType, PieChart backgroundPieChart, float[] actualPieChartValues, Color32[] pieSliceColors)
    {
        m_locationType = locationType;
        m_backgroundPieChart = backgroundPieChart;
        m_yourGuessPieChart.UseValuesFromSliders = false;
        // Sliders are switched off and damping is set to zero for both snapshot charts, while the
        // background chart gets 0.5 later in the button handlers.
        m_yourGuessPieChart.SmoothDampingTime = 0.0f;
        m_yourGuessPieChart.SetFromPieChart(backgroundPieChart, pieSliceColors);
        m_actualPieChart.UseValuesFromSliders = false;
        m_actualPieChart.SmoothDampingTime = 0.0f;
        m_actualPieChart.SetFromPieChartValues(actualPieChartValues, pieSliceColors);

        NGUITools.SetActive(gameObject, true);
        if (m_locationType == LocationType.BottomLeft)
        {
            // Snapping to the off-screen position first makes every show start from the same
            // place, even if a hide tween was still moving the window.
            transform.localPosition = m_bottomLeftOffScreenPosition;
            transform.localScale = m_bottomLeftScale;
            HOTween.Kill(transform);
            HOTween.To(transform, 0.5f, new TweenParms().Prop("localPosition", m_bottomLeftOnScreenPosition).Ease(EaseType.EaseOutBack));
        }
        else
        {
            transform.localPosition = m_centerOffScreenPosition;
            transform.localScale = m_centerScale;
            HOTween.Kill(transform);
            HOTween.To(transform, 0.5f, new TweenParms().Prop("localPosition", m_centerOnScreenPosition).Ease(EaseType.EaseOutBack));
        }
        // Set only after the tween starts; the buttons ignore presses before the first Show and
        // again after Hide.
        m_isShowing = true;
    }

    public void Hide()
    {
        m_isShowing = false;
        // Hide uses the location stored by the last Show, so the window leaves by the same path it
        // came in.
        if (m_locationType == LocationType.BottomLeft)
        {
            HOTween.Kill(transform);
            HOTween.To(transform, 0.5f, new TweenParms().Prop("localPosition", m_bottomLeftOffScreenPosition).Ease(EaseType.EaseOutBack).OnComplete(HideFinished));
        }
        else
        {
            HOTween.Kill(transform);
            HOTween.To(transform, 0.5f, new TweenParms().Prop("localPosition", m_centerOffScreenPosition).Ease(EaseType.EaseOutBack).OnComplete(HideFinished));
        }
    }

    private void YourGuessButtonPressed()
    {
        if (!m_isShowing)
        {
            return;
        }
        m_backgroundPieChart.UseValuesFromSliders = false;
        m_backgroundPieChart.SmoothDampingTime = 0.5f;
        m_backgroundPieChart.SetFromPieChart(m_yourGuessPieChart, null);
    }

    private void ActualButtonPressed()
    {
        if (!m_isShowing)
        {
            return;
        }
        m_backgroundPieChart.UseValuesFromSliders = false;
        m_backgroundPieChart.SmoothDampingTime = 0.5f;
        m_backgroundPieChart.SetFromPieChart(m_actualPieChart, null);

        // The continue button appears only after the actual chart has been viewed, fading in from
        // zero alpha the first time; later presses leave it as it is.
        if (!m_continueButton.gameObject.activeSelf)
        {
            NGUITools.SetActive(m_continueButton.gameObject, true);
            m_continueButton.target.alpha = 0.0f;
            HOTween.To(m_continueButton.target, 0.5f, new TweenParms().Prop("alpha", 1.0f));
        }
    }

    private void HideFinished(Holoville.HOTween.TweenEvent e)
    {
        NGUITools.SetActive(gameObject, false);
    }
    #endregion
}
