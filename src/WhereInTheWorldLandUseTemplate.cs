using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// The pie chart, small chart and stats templates are scene objects that serve only as sources to
/// clone. After cloning they stay hidden so ShowQuestion can read their scale and position when it
/// resets the clones.
/// </summary>
public class WhereInTheWorldLandUseTemplate : WhereInTheWorldQuestionTemplate
{
    /// <summary>
    /// Template set for the ice, water and land chart type, used when the question's m_pieChartType
    /// is LandIceWater.
    /// </summary>
    public PieChart m_iceWaterLandPieChartTemplate;
    public PieChart m_iceWaterLandPieChartSmallTemplate;
    public PieChartStats m_iceWaterLandPieChartStatsTemplate;

    /// <summary>
    /// Template set used for every other chart type value, through the else branch in ShowQuestion.
    /// </summary>
    public PieChart m_naturalUrbanAgriculturePieChartTemplate;
    public PieChart m_naturalUrbanAgriculturePieChartSmallTemplate;
    public PieChartStats m_naturalUrbanAgriculturePieChartStatsTemplate;

    /// <summary>
    /// Awake only hides these slider panels; no other code here shows them or reads them.
    /// </summary>
    public UIPanel m_landSliderPanel;
    public UIPanel m_iceSliderPanel;
    public UIPanel m_waterSliderPanel;
    public UIPanel m_naturalSliderPanel;
    public UIPanel m_urbanSliderPanel;
    public UIPanel m_agriSliderPanel;

    /// <summary>
    /// Button that moves the question from Guess to Compare through GuessButtonPressed. The null
    /// checks in Awake, ShowQuestion and Update let it be left unassigned there.
    /// </summary>
    public UIImageButton m_guessButton;

    /// <summary>
    /// Clones made in Awake for the ice, water and land set. They are parented to this object, so
    /// they move with the panel's slide-in and slide-out tweens.
    /// </summary>
    private PieChart m_iceWaterLandYourPieChart;
    private PieChart m_iceWaterLandYourPieChartSmall;
    private PieChartStats m_iceWaterLandYourPieChartStats;
    private PieChart m_iceWaterLandActualPieChartSmall;
    private PieChartStats m_iceWaterLandActualPieChartStats;

    private PieChart m_naturalUrbanAgricultureYourPieChart;
    private PieChart m_naturalUrbanAgricultureYourPieChartSmall;
    private PieChartStats m_naturalUrbanAgricultureYourPieChartStats;
    private PieChart m_naturalUrbanAgricultureActualPieChartSmall;
    private PieChartStats m_naturalUrbanAgricultureActualPieChartStats;

    /// <summary>
    /// Aliases to one of the two clone sets, chosen per question in ShowQuestion. Everything after
    /// ShowQuestion works only through these, so the guess and compare code is shared by both chart
    /// types.
    /// </summary>
    private PieChart m_yourPieChart;
    private PieChart m_yourPieChartSmall;
    private PieChartStats m_yourPieChartStats;
    private PieChart m_actualPieChartSmall;
    private PieChartStats m_actualPieChartStats;

    /// <summary>
    /// States in the order a question moves through them. Update moves Adjust to Guess,
    /// GuessButtonPressed moves to Compare, and PieChartSplitFinished moves to Finished.
    /// </summary>
    public enum State
    {
        Adjust,
        Guess,
        Compare,
        Finished
    }
    private State m_state;

    /// <summary>
    /// True from ShowQuestion until HideQuestion or ShowOurAnswerOnly. While it is set, Update
    /// controls the shared submit button.
    /// </summary>
    private bool m_answeringQuestion;

    private WhereInTheWorldQuestionLandUse m_landUseQuestion;

    public WhereInTheWorldLandUseTemplate()
        : base()
    {
    }

    /// <summary>
    /// Calls base.Awake first, then builds the clones. The clones have to exist before
    /// ShowQuestion, which resets and aliases them without creating anything.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        m_state = State.Adjust;

        // hide entry sliders
        NGUITools.SetActive(m_landSliderPanel.gameObject, false);
        NGUITools.SetActive(m_iceSliderPanel.gameObject, false);
        NGUITools.SetActive(m_waterSliderPanel.gameObject, false);
        NGUITools.SetActive(m_naturalSliderPanel.gameObject, false);
        NGUITools.SetActive(m_urbanSliderPanel.gameObject, false);
        NGUITools.SetActive(m_agriSliderPanel.gameObject, false);

        // create pie charts

        // 00
        m_iceWaterLandYourPieChart = ((GameObject)GameObject.Instantiate(m_iceWaterLandPieChartTemplate.gameObject)).GetComponent<PieChart>();
        m_iceWaterLandYourPieChart.transform.parent = transform;
        m_iceWaterLandYourPieChart.transform.localScale = m_iceWaterLandPieChartTemplate.transform.localScale;
        m_iceWaterLandYourPieChart.transform.localPosition = m_iceWaterLandPieChartTemplate.transform.localPosition;

        m_iceWaterLandYourPieChartSmall = ((GameObject)GameObject.Instantiate(m_iceWaterLandPieChartSmallTemplate.gameObject)).GetComponent<PieChart>();
        m_iceWaterLandYourPieChartSmall.transform.parent = transform;
        m_iceWaterLandYourPieChartSmall.transform.localScale = m_iceWaterLandPieChartSmallTemplate.transform.localScale;
        // Every small chart, guess or actual, starts at the large chart template's position rather
        // than its own. Both small copies therefore sit right on top of the large chart, which is
        // where the split in GuessButtonPressed begins.
        m_iceWaterLandYourPieChartSmall.transform.localPosition = m_iceWaterLandPieChartTemplate.transform.localPosition;

        m_iceWaterLandYourPieChartStats = ((GameObject)GameObject.Instantiate(m_iceWaterLandPieChartStatsTemplate.gameObject)).GetComponent<PieChartStats>();
        m_iceWaterLandYourPieChartStats.transform.parent = transform;
        m_iceWaterLandYourPieChartStats.transform.localScale = m_iceWaterLandPieChartStatsTemplate.transform.localScale;
        m_iceWaterLandYourPieChartStats.transform.localPosition = m_iceWaterLandPieChartStatsTemplate.transform.localPosition;

        m_iceWaterLandActualPieChartSmall = ((GameObject)GameObject.Instantiate(m_iceWaterLandPieChartSmallTemplate.gameObject)).GetComponent<PieChart>();
        m_iceWaterLandActualPieChartSmall.transform.parent = transform;
        m_iceWaterLandActualPieChartSmall.transform.localScale = m_iceWaterLandPieChartSmallTemplate.transform.localScale;
        m_iceWaterLandActualPieChartSmall.transform.localPosition = m_iceWaterLandPieChartTemplate.transform.localPosition;

        m_iceWaterLandActualPieChartStats = ((GameObject)GameObject.Instantiate(m_iceWaterLandPieChartStatsTemplate.gameObject)).GetComponent<PieChartStats>();
        m_iceWaterLandActualPieChartStats.transform.parent = transform;
        m_iceWaterLandActualPieChartStats.transform.localScale = m_iceWaterLandPieChartStatsTemplate.transform.localScale;
        m_iceWaterLandActualPieChartStats.transform.localPosition = m_iceWaterLandPieChartStatsTemplate.transform.localPosition;

        // 01
        m_naturalUrbanAgricultureYourPieChart = ((GameObject)GameObject.Instantiate(m_naturalUrbanAgriculturePieChartTemplate.gameObject)).GetComponent<PieChart>();
        m_naturalUrbanAgricultureYourPieChart.transform.parent = transform;
        m_naturalUrbanAgricultureYourPieChart.transform.localScale = m_naturalUrbanAgriculturePieChartTemplate.transform.localScale;
        m_naturalUrbanAgricultureYourPieChart.transform.localPosition = m_naturalUrbanAgriculturePieChartTemplate.transform.localPosition;

        m_naturalUrbanAgricultureYourPieChartSmall = ((GameObject)GameObject.Instantiate(m_naturalUrbanAgriculturePieChartSmallTemplate.gameObject)).GetComponent<PieChart>();
        m_naturalUrbanAgricultureYourPieChartSmall.transform.parent = transform;
        m_naturalUrbanAgricultureYourPieChartSmall.transform.localScale = m_naturalUrbanAgriculturePieChartSmallTemplate.transform.localScale;
        m_naturalUrbanAgricultureYourPieChartSmall.transform.localPosition = m_naturalUrbanAgriculturePieChartTemplate.transform.localPosition;

        m_naturalUrbanAgricultureYourPieChartStats = ((GameObject)GameObject.Instantiate(m_naturalUrbanAgriculturePieChartStatsTemplate.gameObject)).GetComponent<PieChartStats>();
        m_naturalUrbanAgricultureYourPieChartStats.transform.parent = transform;
        m_naturalUrbanAgricultureYourPieChartStats.transform.localScale = m_naturalUrbanAgriculturePieChartStatsTemplate.transform.localScale;
        m_naturalUrbanAgricultureYourPieChartStats.transform.localPosition = m_naturalUrbanAgriculturePieChartStatsTemplate.transform.localPosition;

        m_naturalUrbanAgricultureActualPieChartSmall = ((GameObject)GameObject.Instantiate(m_naturalUrbanAgriculturePieChartSmallTemplate.gameObject)).GetComponent<PieChart>();
        m_naturalUrbanAgricultureActualPieChartSmall.transform.parent = transform;
        m_naturalUrbanAgricultureActualPieChartSmall.transform.localScale = m_naturalUrbanAgriculturePieChartSmallTemplate.transform.localScale;
        m_naturalUrbanAgricultureActualPieChartSmall.transform.localPosition = m_naturalUrbanAgriculturePieChartTemplate.transform.localPosition;

        m_naturalUrbanAgricultureActualPieChartStats = ((GameObject)GameObject.Instantiate(m_naturalUrbanAgriculturePieChartStatsTemplate.gameObject)).GetComponent<PieChartStats>();
        m_naturalUrbanAgricultureActualPieChartStats.transform.parent = transform;
        m_naturalUrbanAgricultureActualPieChartStats.transform.localScale = m_naturalUrbanAgriculturePieChartStatsTemplate.transform.localScale;
        m_naturalUrbanAgricultureActualPieChartStats.transform.localPosition = m_naturalUrbanAgriculturePieChartStatsTemplate.transform.localPosition;

        // hide original templates and new charts after they are created
        NGUITools.SetActive(m_iceWaterLandPieChartTemplate.gameObject, false);
        NGUITools.SetActive(m_iceWaterLandPieChartSmallTemplate.gameObject, false);
        NGUITools.SetActive(m_iceWaterLandPieChartStatsTemplate.gameObject, false);

        NGUITools.SetActive(m_naturalUrbanAgriculturePieChartTemplate.gameObject, false);
        NGUITools.SetActive(m_naturalUrbanAgriculturePieChartSmallTemplate.gameObject, false);
        NGUITools.SetActive(m_naturalUrbanAgriculturePieChartStatsTemplate.gameObject, false);

        NGUITools.SetActive(m_iceWaterLandYourPieChart.gameObject, false);
        NGUITools.SetActive(m_iceWaterLandYourPieChartSmall.gameObject, false);
        NGUITools.SetActive(m_iceWaterLandYourPieChartStats.gameObject, false);

        NGUITools.SetActive(m_iceWaterLandActualPieChartSmall.gameObject, false);
        NGUITools.SetActive(m_iceWaterLandActualPieChartStats.gameObject, false);

        NGUITools.SetActive(m_naturalUrbanAgricultureYourPieChart.gameObject, false);
        NGUITools.SetActive(m_naturalUrbanAgricultureYourPieChartSmall.gameObject, false);
        NGUITools.SetActive(m_naturalUrbanAgricultureYourPieChartStats.gameObject, false);

        NGUITools.SetActive(m_naturalUrbanAgricultureActualPieChartSmall.gameObject, false);
        NGUITools.SetActive(m_naturalUrbanAgricultureActualPieChartStats.gameObject, false);

        if (m_guessButton != null)
        {
            NGUITools.SetActive(m_guessButton.gameObject, false);
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    // Use this for initialization
    public override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Makes the question ready for a fresh guess. It can run more than once on the same object, so
    /// it puts back everything GuessButtonPressed changed: the large chart's shrunken scale, the
    /// small charts moved 200 units sideways, and the visible stats.
    /// </summary>
    public override void ShowQuestion(WhereInTheWorldQuestion question)
    {
        base.ShowQuestion(question);

        m_state = State.Adjust;

        m_landUseQuestion = (WhereInTheWorldQuestionLandUse)question;

        NGUITools.SetActive(gameObject, true);

        UIPanel panel = gameObject.GetComponent<UIPanel>();
        // The panel starts 50 units below its resting place. After a 2 second delay it rises to
        // DefaultLocalPosition over 2 seconds. Killing earlier tweens on this transform first
        // stops a slide-out from HideQuestion that is still running from fighting the slide-in.
        panel.transform.localPosition = DefaultLocalPosition + new Vector3(0, -50, 0);
        HOTween.Kill(panel.transform);
        HOTween.To(panel.transform, 2,
            new TweenParms()
                .Prop("localPosition", DefaultLocalPosition)
                .Delay(2));

        m_answeringQuestion = true;

        // hide individual controls
        NGUITools.SetActive(m_iceWaterLandYourPieChart.gameObject, false);
        NGUITools.SetActive(m_iceWaterLandYourPieChartSmall.gameObject, false);
        NGUITools.SetActive(m_iceWaterLandYourPieChartStats.gameObject, false);

        NGUITools.SetActive(m_iceWaterLandActualPieChartSmall.gameObject, false);
        NGUITools.SetActive(m_iceWaterLandActualPieChartStats.gameObject, false);

        NGUITools.SetActive(m_naturalUrbanAgricultureYourPieChart.gameObject, false);
        NGUITools.SetActive(m_naturalUrbanAgricultureYourPieChartSmall.gameObject, false);
        NGUITools.SetActive(m_naturalUrbanAgricultureYourPieChartStats.gameObject, false);

        NGUITools.SetActive(m_naturalUrbanAgricultureActualPieChartSmall.gameObject, false);
        NGUITools.SetActive(m_naturalUrbanAgricultureActualPieChartStats.gameObject, false);

        // reset the transforms of our pie charts
        m_iceWaterLandYourPieChart.transform.localScale = m_iceWaterLandPieChartTemplate.transform.localScale;
        m_iceWaterLandYourPieChart.transform.localPosition = m_iceWaterLandPieChartTemplate.transform.localPosition;

        m_iceWaterLandYourPieChartSmall.transform.localScale = m_iceWaterLandPieChartSmallTemplate.transform.localScale;
        m_iceWaterLandYourPieChartSmall.transform.localPosition = m_iceWaterLandPieChartTemplate.transform.localPosition;

        m_iceWaterLandYourPieChartStats.transform.localScale = m_iceWaterLandPieChartStatsTemplate.transform.localScale;
        m_iceWaterLandYourPieChartStats.transform.localPosition = m_iceWaterLandPieChartStatsTemplate.transform.localPosition;

        m_iceWaterLandActualPieChartSmall.transform.localScale = m_iceWaterLandPieChartSmallTemplate.transform.localScale;
        m_iceWaterLandActualPieChartSmall.transform.localPosition = m_iceWaterLandPieChartTemplate.transform.localPosition;
        m_iceWaterLandActualPieChartStats.transform.localScale = m_iceWaterLandPieChartStatsTemplate.transform.localScale;
        m_iceWaterLandActualPieChartStats.transform.localPosition = m_iceWaterLandPieChartStatsTemplate.transform.localPosition;

        m_naturalUrbanAgricultureYourPieChart.transform.localScale = m_naturalUrbanAgriculturePieChartTemplate.transform.localScale;
        m_naturalUrbanAgricultureYourPieChart.transform.localPosition = m_naturalUrbanAgriculturePieChartTemplate.transform.localPosition;

        m_naturalUrbanAgricultureYourPieChartSmall.transform.localScale = m_naturalUrbanAgriculturePieChartSmallTemplate.transform.localScale;
        m_naturalUrbanAgricultureYourPieChartSmall.transform.localPosition = m_naturalUrbanAgriculturePieChartTemplate.transform.localPosition;

        m_naturalUrbanAgricultureYourPieChartStats.transform.localScale = m_naturalUrbanAgriculturePieChartStatsTemplate.transform.localScale;
        m_naturalUrbanAgricultureYourPieChartStats.transform.localPosition = m_naturalUrbanAgriculturePieChartStatsTemplate.transform.localPosition;

        m_naturalUrbanAgricultureActualPieChartSmall.transform.localScale = m_naturalUrbanAgriculturePieChartSmallTemplate.transform.localScale;
        m_naturalUrbanAgricultureActualPieChartSmall.transform.localPosition = m_naturalUrbanAgriculturePieChartTemplate.transform.localPosition;
        m_naturalUrbanAgricultureActualPieChartStats.transform.localScale = m_naturalUrbanAgriculturePieChartStatsTemplate.transform.localScale;
        m_naturalUrbanAgricultureActualPieChartStats.transform.localPosition = m_naturalUrbanAgriculturePieChartStatsTemplate.transform.localPosition;

        // hide original templates and new charts
        NGUITools.SetActive(m_iceWaterLandPieChartTemplate.gameObject, false);
        NGUITools.SetActive(m_iceWaterLandPieChartSmallTemplate.gameObject, false);
        NGUITools.SetActive(m_iceWaterLandPieChartStatsTemplate.gameObject, false);

        NGUITools.SetActive(m_naturalUrbanAgriculturePieChartTemplate.gameObject, false);
        NGUITools.SetActive(m_naturalUrbanAgriculturePieChartSmallTemplate.gameObject, false);
        NGUITools.SetActive(m_naturalUrbanAgriculturePieChartStatsTemplate.gameObject, false);

        NGUITools.SetActive(m_iceWaterLandYourPieChart.gameObject, false);
        NGUITools.SetActive(m_iceWaterLandYourPieChartSmall.gameObject, false);
        NGUITools.SetActive(m_iceWaterLandYourPieChartStats.gameObject, false);

        NGUITools.SetActive(m_iceWaterLandActualPieChartSmall.gameObject, false);
        NGUITools.SetActive(m_iceWaterLandActualPieChartStats.gameObject, false);

        NGUITools.SetActive(m_naturalUrbanAgricultureYourPieChart.gameObject, false);
        NGUITools.SetActive(m_naturalUrbanAgricultureYourPieChartSmall.gameObject, false);
        NGUITools.SetActive(m_naturalUrbanAgricultureYourPieChartStats.gameObject, false);

        NGUITools.SetActive(m_naturalUrbanAgricultureActualPieChartSmall.gameObject, false);
        NGUITools.SetActive(m_naturalUrbanAgricultureActualPieChartStats.gameObject, false);

        if (m_guessButton != null)
        {
            NGUITools.SetActive(m_guessButton.gameObject, false);
        }

        // Any chart type other than LandIceWater selects the natural, urban and agriculture set.
        if (m_landUseQuestion.m_pieChartType == WhereInTheWorldQuestionLandUse.PieChartType.LandIceWater)
        {
            m_yourPieChart = m_iceWaterLandYourPieChart;
            m_yourPieChartSmall = m_iceWaterLandYourPieChartSmall;
            m_yourPieChartStats = m_iceWaterLandYourPieChartStats;
            m_actualPieChartSmall = m_iceWaterLandActualPieChartSmall;
            m_actualPieChartStats = m_iceWaterLandActualPieChartStats;
        }
        else
        {
            m_yourPieChart = m_naturalUrbanAgricultureYourPieChart;
            m_yourPieChartSmall = m_naturalUrbanAgricultureYourPieChartSmall;
            m_yourPieChartStats = m_naturalUrbanAgricultureYourPieChartStats;
            m_actualPieChartSmall = m_naturalUrbanAgricultureActualPieChartSmall;
            m_actualPieChartStats = m_naturalUrbanAgricultureActualPieChartStats;
        }

        NGUITools.SetActive(m_yourPieChart.gameObject, false);
        NGUITools.SetActive(m_yourPieChartSmall.gameObject, false);
        NGUITools.SetActive(m_yourPieChartStats.gameObject, false);

        NGUITools.SetActive(m_actualPieChartSmall.gameObject, false);
        NGUITools.SetActive(m_actualPieChartStats.gameObject, false);

        // Only the large guess chart is shown, with its sliders. It reads its values from the
        // sliders with a short 0.05 damping time. The small copies made later have slider input
        // turned off.
        m_yourPieChart.Show(2.25f);
        m_yourPieChart.ShowSliders(3);

        m_yourPieChart.UseValuesFromSliders = true;
        m_yourPieChart.SmoothDampingTime = 0.05f;
    }

    /// <summary>
    /// Stops the submit-button handling in Update, hides both small charts at once, and fades both
    /// stats panels to alpha 0 over 0.5 seconds. Earlier tweens on the panel are killed, then it
    /// slides 50 units down from wherever it is over 1 second, and HideFinished runs when that
    /// tween ends.
    /// </summary>
    public override void HideQuestion()
    {
        base.HideQuestion();

        m_answeringQuestion = false;

        m_yourPieChartSmall.Hide(0);
        m_actualPieChartSmall.Hide(0);
        HOTween.To(m_yourPieChartStats.panel, 0.5f,
            new TweenParms()
                .Prop("alpha", 0f));
        HOTween.To(m_actualPieChartStats.panel, 0.5f,
            new TweenParms()
                .Prop("alpha", 0f));

        UIPanel panel = gameObject.GetComponent<UIPanel>();
        HOTween.Kill(panel.transform);
        HOTween.To(panel.transform, 1,
            new TweenParms()
                .Prop("localPosition", panel.transform.localPosition + new Vector3(0, -50, 0))
                .OnComplete(HideFinished));
    }

    /// <summary>
    /// Runs every frame. While a question is being answered, the submit button is shown only in
    /// Finished, and SetActive is called only when its state differs, so it isn't called every
    /// frame.
    /// </summary>
    public void Update()
    {
        if (m_answeringQuestion)
        {
            // activate submit button when done
            bool wantedSubmitButtonState = (m_state == State.Finished);

            UIImageButton submitButton = WhereInTheWorldRoot.Instance.m_questionnaire.m_submitButton;
            if (submitButton.gameObject.activeSelf != wantedSubmitButtonState)
            {
                NGUITools.SetActive(submitButton.gameObject, wantedSubmitButtonState);
            }
        }

        // The first slider change after the chart is shown moves Adjust to Guess. The guess button
        // is then faded in from alpha 0 to 1 over 0.5 seconds. This happens once per question,
        // because m_state leaves Adjust.
        if (m_state == State.Adjust &&
            m_yourPieChart.HasChangedSinceShown)
        {
            m_state = State.Guess;

            if (m_guessButton != null)
            {
                NGUITools.SetActive(m_guessButton.gameObject, true);
            }

            if (m_guessButton != null)
            {
                m_guessButton.target.alpha = 0;
                HOTween.To(m_guessButton.target, 0.5f,
                    new TweenParms()
                        .Prop("alpha", 1f));
            }
        }
    }

    /// <summary>
    /// Clears m_answeringQuestion, so Update stops showing or hiding the submit button; m_state and
    /// the charts are left as they are.
    /// </summary>
    public override void ShowOurAnswerOnly()
    {
        m_answeringQuestion = false;
    }

    /// <summary>
    /// Turns the large guess chart into two small charts side by side, guess on the left and actual
    /// on the right, each with a stats panel. The early return blocks a second run while the split
    /// is playing. When the split ends, PieChartSplitFinished switches the right-hand chart to the
    /// real values.
    /// </summary>
    public void GuessButtonPressed(GameObject go)
    {
        if (m_state == State.Compare)
        {
            return;
        }

        m_state = State.Compare;

        NGUITools.SetActive(m_guessButton.gameObject, false);

        NGUITools.SetActive(m_yourPieChartSmall.gameObject, true);
        m_yourPieChartSmall.panel.alpha = 0;
        NGUITools.SetActive(m_actualPieChartSmall.gameObject, true);
        m_actualPieChartSmall.panel.alpha = 0;

        // Both small charts take their values from the guess chart, with slider input off and no
        // damping, so they match it at once. The actual chart starts by showing the guess and only
        // later animates to the real values.
        m_yourPieChartSmall.UseValuesFromSliders = false;
        m_yourPieChartSmall.SmoothDampingTime = 0;
        m_yourPieChartSmall.SetFromPieChart(m_yourPieChart, null);
        m_actualPieChartSmall.UseValuesFromSliders = false;
        m_actualPieChartSmall.SmoothDampingTime = 0;
        m_actualPieChartSmall.SetFromPieChart(m_yourPieChart, null);

        // Timeline: the large chart shrinks to the small chart scale over 0.25 seconds. At 0.25
        // seconds the small charts fade in while the large one fades out, so the swap doesn't
        // show. At 0.6 seconds the small charts move apart.
        HOTween.To(m_yourPieChart.transform, 0.25f,
            new TweenParms()
                .Prop("localScale", m_yourPieChartSmall.transform.localScale));
        HOTween.To(m_yourPieChartSmall.panel, 0.5f,
            new TweenParms()
                .Prop("alpha", 1f)
                .Delay(0.25f));
        HOTween.To(m_actualPieChartSmall.panel, 0.5f,
            new TweenParms()
                .Prop("alpha", 1f)
                .Delay(0.25f));
        HOTween.To(m_yourPieChart.panel, 0.5f,
            new TweenParms()
                .Prop("alpha", 0f)
                .Delay(0.25f));

        // Split targets are measured from the large chart's current center. With a center of
        // (0,0,0), the guess chart ends at (-200,0,0) and the actual chart at (200,0,0).
        // EaseOutBack makes both overshoot a little before they settle.
        Vector3 charCenterPosition = m_yourPieChart.transform.localPosition;

        HOTween.To(m_yourPieChartSmall.transform, 0.5f,
            new TweenParms()
                .Prop("localPosition", charCenterPosition + new Vector3(-200.0f, 0, 0))
                .Delay(0.6f)
                .Ease(EaseType.EaseOutBack));

        // Only the actual chart's move has a completion callback, so PieChartSplitFinished fires
        // once, at about 1.1 seconds (0.6 delay plus 0.5 duration).
        HOTween.To(m_actualPieChartSmall.transform, 0.5f,
            new TweenParms()
                .Prop("localPosition", charCenterPosition + new Vector3(200.0f, 0, 0))
                .Delay(0.6f)
                .Ease(EaseType.EaseOutBack)
                .OnComplete(PieChartSplitFinished));

        NGUITools.SetActive(m_yourPieChartStats.gameObject, true);
        NGUITools.SetActive(m_actualPieChartStats.gameObject, true);

        m_yourPieChartStats.panel.alpha = 0;
        m_actualPieChartStats.panel.alpha = 0;

        // Both stats panels are placed 200 units either side of the ice, water and land stats
        // template position, whichever chart type the question uses. They fade in from 0.7
        // seconds, during the split.
        charCenterPosition = m_iceWaterLandPieChartStatsTemplate.transform.localPosition;

        m_yourPieChartStats.transform.localPosition = charCenterPosition + new Vector3(-200, 0, 0);
        m_actualPieChartStats.transform.localPosition = charCenterPosition + new Vector3(200, 0, 0);

        HOTween.To(m_yourPieChartStats.panel, 0.5f,
            new TweenParms()
                .Prop("alpha", 1f)
                .Delay(0.7f));
        HOTween.To(m_actualPieChartStats.panel, 0.5f,
            new TweenParms()
                .Prop("alpha", 1f)
                .Delay(0.7f));

        // One percentage per slider, in slider order. A chart with three sliders gives three
        // values, which are passed with the title "Your Guess". The actual stats use the
        // question's own title and values array.
        List<float> yourValues = new List<float>();
        for (int i = 0; i < m_yourPieChart.m_sliders.Length; ++i)
        {
            yourValues.Add(m_yourPieChart.Percentage(i));
        }

        m_yourPieChartStats.Setup("Your Guess", yourValues.ToArray());
        m_actualPieChartStats.Setup(m_landUseQuestion.m_actualOrProjectedTitle, m_landUseQuestion.m_actualPieChartValues);

        m_yourPieChart.HideSliders(0);
    }

    /// <summary>
    /// Tween callback for the end of the split. The Finished check makes it act once. It sets
    /// Finished, which Update uses to show the submit button. Then it sets the actual chart to the
    /// question's real values with a 0.5 second damping time, so the chart animates from the guess
    /// to the true split.
    /// </summary>
    public void PieChartSplitFinished(TweenEvent e)
    {
        if (m_state != State.Finished)
        {
            // move actual chart to correct values
            m_state = State.Finished;

            m_actualPieChartSmall.UseValuesFromSliders = false;
            m_actualPieChartSmall.SmoothDampingTime = 0.5f;
            m_actualPieChartSmall.SetFromPieChartValues(m_landUseQuestion.m_actualPieChartValues, null);
        }
    }

    /// <summary>
    /// Always returns true, whatever was guessed, so any answer on this question counts as correct.
    /// </summary>
    public override bool IsCorrect
    {
        get
        {
            return true;
        }
    }
}
