/*
 * Runs the results screen for one location as a state machine. It first shows a large barrel that
 * moves from the previous world resources to the current ones, then optional ripple-effect pages,
 * then an optional surplus-contribution page, and finally saves the results and leaves the screen.
 * Awake loads both resource sets from StorageManager into two WorldResources components and enters
 * the first state. Each frame, Update counts down m_timer to advance the timed states, while
 * ContinueButtonPressed advances the states that wait for a button. ChangeState runs StopState for
 * the old state before StartState for the new one, and StartState can itself call ChangeState to
 * skip an empty page. m_currentWorldResources is the shared working copy: it is handed to the
 * ripple pages and contribution panels, changed by undo, and written back when the screen
 * finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class ResultsBarrelDiagramWindow : Window
{
    /// <summary>
    /// Indexed by StartState as 0 for the large barrel page, 1 for the ripple-effect page and 2 for
    /// the surplus-contribution page, so at least three entries are required. Awake deactivates
    /// them all.
    /// </summary>
    public GameObject[] m_pages;

    /// <summary>
    /// Used as ripple page 0 itself. BuildRippleEffectPages clones it once for each extra page and
    /// parents each clone under the same parent.
    /// </summary>
    public ResultsBarrelDiagramWindowRippleEffect m_rippleEffectPageTemplate;
    /// <summary>
    /// Serves as the first page marker. Extra markers are cloned from it and laid out in a centred
    /// row.
    /// </summary>
    public UISprite m_rippleEffectPageMarkerTemplate;

    public ResultsBarrelDiagram2D m_page01BarrelDiagram;
    public UIPanel m_page01LimitingFactorArrow;

    public ResultsBarrelDiagram2D m_commonBarrelDiagram;
    public UIButton m_continueButton;

    /// <summary>
    /// A fixed pool of panels. SetupSurplusContributions fills them from index 0 upwards, one for
    /// each contribution info whose stave is active, and hides the rest.
    /// </summary>
    public ResultsBarrelDiagramWindowSurplusContribution[] m_surplusContributions;
    public NumberTally m_page03TotalMoneyTally;
    public UIPanel m_page03LimitingFactorArrow;

    public UIPanel m_sustainabilityScoreDownPanel;
    public UIPanel m_sustainabilityScoreUpPanel;

    public UISprite m_headerFlagSprite;
    public UILabel m_headerLabel;

    public UIPanel m_commonBarrelLimitingFactorArrow;
    /// <summary>
    /// The alpha and position last requested for the common-barrel arrow. They are compared against
    /// new targets so that a tween is started only when the target actually changes, not on every
    /// frame.
    /// </summary>
    private float m_commonBarrelLimitingFactorArrowAlpha;
    private Vector3 m_commonBarrelLimitingFactorArrowPosition;

    public AudioClip m_sustainabilityScoreToneAudioClip;
    public AudioClip m_sustainabilityBallsAudioClip;

    /// <summary>
    /// The horizontal gap between ripple page markers. With 4 markers the first sits at
    /// -(30*4/2)+15 = -45, and the rest follow at -15, 15 and 45, which centres the row on zero.
    /// </summary>
    public const float PAGE_MARKER_SPACING = 30.0f;

    /// <summary>
    /// States run roughly in declaration order. Timed states advance in UpdateState, button states
    /// advance in ContinueButtonPressed, and StartState skips ahead when a page has nothing to
    /// show.
    /// </summary>
    private enum State
    {
        None = -1,

        LargeBarrel_ShowingPreviousBarrel = 0,
        LargeBarrel_CreatingThumbnail,
        LargeBarrel_TransitioningToCurrentBarrel,
        LargeBarrel_ShowingLimitingFactor,
        LargeBarrel_WaitingForContinueButton,

        RippleEffects_ShowingPage,

        SurplusContributions_ShowingPage,
        SurplusContributions_ApplyingContributions,

        Finished,

        Num
    }
    /// <summary>
    /// Starts at None so that the first ChangeState call from Awake never matches the current state
    /// and is not ignored by the equality guard.
    /// </summary>
    private State m_currentState = State.None;

    /// <summary>
    /// The resources from the last completed visit. They are shown first on the large barrel and in
    /// the thumbnail.
    /// </summary>
    private WorldResources m_previousWorldResources;
    /// <summary>
    /// The working resources. Ripple pages, contributions and undo act on this object, and Finished
    /// writes it to storage.
    /// </summary>
    private WorldResources m_currentWorldResources;

    /// <summary>
    /// The seconds left before a timed state advances. UpdateState never lets it drop below zero.
    /// </summary>
    private float m_timer;
    private Vector3 m_defaultCommonBarrelPosition;
    /// <summary>
    /// The page that is currently on screen. While it is null, ShowPage activates the next page
    /// without sliding it in.
    /// </summary>
    private GameObject m_currentPage;
    /// <summary>
    /// While this is null, ShowNextRippleEffectPage starts from page 0, because IndexOf(null)
    /// returns -1.
    /// </summary>
    private ResultsBarrelDiagramWindowRippleEffect m_currentRippleEffectPage;
    private List<ResultsBarrelDiagramWindowRippleEffect> m_rippleEffectPages = new List<ResultsBarrelDiagramWindowRippleEffect>();
    private List<UISprite> m_rippleEffectPageMarkers = new List<UISprite>();
    /// <summary>
    /// A cache for the page-three arrow, used in the same way as the common-barrel arrow fields.
    /// </summary>
    private float m_lastPage03LimitingFactorArrowAlpha;
    private Vector3 m_lastPage03LimitingFactorArrowPosition;

    /// <summary>
    /// -1 means no sample has been taken yet. The first UpdateSoundEffects call only records the
    /// progress values, so the first real delta is measured between two frames.
    /// </summary>
    private float m_lastPage01SustainabilityScore = -1.0f;
    private float m_lastCommonSustainabilityScore = -1.0f;

    /// <summary>
    /// A clone of the common barrel made in Awake. It shows the previous resources as a small
    /// corner thumbnail from stage 1 onwards.
    /// </summary>
    public ResultsBarrelDiagram2D m_previousThumbnailBarrelDiagram;

    /// <summary>
    /// Used as a last-in-first-out stack. UndoButtonPressed reverses the most recently added
    /// contribution first.
    /// </summary>
    private List<ResultsRoot.SurplusContributionInfo> m_surplusContributionUndoList = new List<ResultsRoot.SurplusContributionInfo>();
    public UIButton m_surplusContributionUndoButton;

    public override void Awake()
    {
        base.Awake();

        // Setup pages.
        m_currentPage = null;
        m_currentRippleEffectPage = null;

        // Disable score elements.
        m_sustainabilityScoreDownPanel.gameObject.SetActive(false);
        m_sustainabilityScoreUpPanel.gameObject.SetActive(false);

        // Create the previous sustainability thumbnail barrel diagram.
        m_previousThumbnailBarrelDiagram = Object.Instantiate(m_commonBarrelDiagram.gameObject).GetComponent<ResultsBarrelDiagram2D>();
        m_previousThumbnailBarrelDiagram.transform.parent = m_commonBarrelDiagram.transform.parent;
        m_previousThumbnailBarrelDiagram.transform.position = m_page01BarrelDiagram.transform.position + new Vector3(0.0f, 0.0f, -1.0f);
        m_previousThumbnailBarrelDiagram.transform.localScale = new Vector3(2.9f, 2.9f, 1.0f);
        m_previousThumbnailBarrelDiagram.name = "BarrelDiagram (Thumbnail)";
        m_previousThumbnailBarrelDiagram.gameObject.GetComponent<UIPanel>().alpha = 0.0f;
        m_previousThumbnailBarrelDiagram.gameObject.SetActive(false);

        // Both barrel labels start fully transparent. Only the thumbnail label is faded in later,
        // in CreatingThumbnail.
        UILabel thumbnailLabel = m_previousThumbnailBarrelDiagram.gameObject.transform.FindChild("Label").gameObject.GetComponent<UILabel>();
        thumbnailLabel.alpha = 0.0f;

        UILabel commonLabel = m_commonBarrelDiagram.gameObject.transform.FindChild("Label").gameObject.GetComponent<UILabel>();
        commonLabel.alpha = 0.0f;

        // The resting position is captured before any tween moves the barrel, because
        // ShowCommonBarrel slides it in from 1024 units to the right of this point.
        m_defaultCommonBarrelPosition = m_commonBarrelDiagram.transform.localPosition;

        // Prepare the barrel diagrams.
        m_commonBarrelDiagram.Setup(ResultsRoot.Instance.m_stageAsset);
        m_page01BarrelDiagram.Setup(ResultsRoot.Instance.m_stageAsset);
        m_previousThumbnailBarrelDiagram.Setup(ResultsRoot.Instance.m_stageAsset);

        // The cache is set to match the arrow's real alpha and position, so the first
        // contribution-page update only tweens when the target differs.
        m_lastPage03LimitingFactorArrowAlpha = 0.0f;
        m_lastPage03LimitingFactorArrowPosition = m_page03LimitingFactorArrow.transform.localPosition;
        m_page03LimitingFactorArrow.alpha = 0.0f;

        // Setup worlds for data display.
        m_previousWorldResources = gameObject.AddComponent<WorldResources>();
        m_currentWorldResources = gameObject.AddComponent<WorldResources>();

        // Retrieves the previous and current game data.
        StorageManager.LocationData locationData = StorageManager.Instance.GetLocationData(Game.Instance.RotundaLocation);
        if (locationData != null)
        {
            // The same twelve resource types are copied here, in the current block below and in
            // the Finished save. A new resource type needs a line in all three places.
            StorageManager.WorldResourcesData previousWorldResourcesData = locationData.GetWorldResourcesData("previous_world_resources", true);
            if (previousWorldResourcesData != null)
            {
                m_previousWorldResources.SetValue(WorldResources.ResourceType.Economic_Profit, previousWorldResourcesData.m_economicProfit);
                m_previousWorldResources.SetValue(WorldResources.ResourceType.Economic_Taxes, previousWorldResourcesData.m_economicTaxes);
                m_previousWorldResources.SetValue(WorldResources.ResourceType.Economic_Jobs, previousWorldResourcesData.m_economicJobs);
                m_previousWorldResources.SetValue(WorldResources.ResourceType.Economic_MarketAccess, previousWorldResourcesData.m_economicMarketAccess);

                m_previousWorldResources.SetValue(WorldResources.ResourceType.Social_FoodProduction, previousWorldResourcesData.m_socialFoodProduction);
                m_previousWorldResources.SetValue(WorldResources.ResourceType.Social_Healthcare, previousWorldResourcesData.m_socialHealthcare);
                m_previousWorldResources.SetValue(WorldResources.ResourceType.Social_Education, previousWorldResourcesData.m_socialEducation);
                m_previousWorldResources.SetValue(WorldResources.ResourceType.Social_Infrastructure, previousWorldResourcesData.m_socialInfrastructure);

                m_previousWorldResources.SetValue(WorldResources.ResourceType.Environment_SoilHealth, previousWorldResourcesData.m_environmentSoilHealth);
                m_previousWorldResources.SetValue(WorldResources.ResourceType.Environment_Habitats, previousWorldResourcesData.m_environmentHabitats);
                m_previousWorldResources.SetValue(WorldResources.ResourceType.Environment_WaterQuantity, previousWorldResourcesData.m_environmentWaterQuantity);
                m_previousWorldResources.SetValue(WorldResources.ResourceType.Environment_EnergyEfficiency, previousWorldResourcesData.m_environmentEnergyEfficiency);
            }

            StorageManager.WorldResourcesData currentWorldResourcesData = locationData.GetWorldResourcesData("current_world_resources", true);
            if (currentWorldResourcesData != null)
            {
                m_currentWorldResources.SetValue(WorldResources.ResourceType.Economic_Profit, currentWorldResourcesData.m_economicProfit);
                m_currentWorldResources.SetValue(WorldResources.ResourceType.Economic_Taxes, currentWorldResourcesData.m_economicTaxes);
                m_currentWorldResources.SetValue(WorldResources.ResourceType.Economic_Jobs, currentWorldResourcesData.m_economicJobs);
                m_currentWorldResources.SetValue(WorldResources.ResourceType.Economic_MarketAccess, currentWorldResourcesData.m_economicMarketAccess);

                m_currentWorldResources.SetValue(WorldResources.ResourceType.Social_FoodProduction, currentWorldResourcesData.m_socialFoodProduction);
                m_currentWorldResources.SetValue(WorldResources.ResourceType.Social_Healthcare, currentWorldResourcesData.m_socialHealthcare);
                m_currentWorldResources.SetValue(WorldResources.ResourceType.Social_Education, currentWorldResourcesData.m_socialEducation);
                m_currentWorldResources.SetValue(WorldResources.ResourceType.Social_Infrastructure, currentWorldResourcesData.m_socialInfrastructure);

                m_currentWorldResources.SetValue(WorldResources.ResourceType.Environment_SoilHealth, currentWorldResourcesData.m_environmentSoilHealth);
                m_currentWorldResources.SetValue(WorldResources.ResourceType.Environment_Habitats, currentWorldResourcesData.m_environmentHabitats);
                m_currentWorldResources.SetValue(WorldResources.ResourceType.Environment_WaterQuantity, currentWorldResourcesData.m_environmentWaterQuantity);
                m_currentWorldResources.SetValue(WorldResources.ResourceType.Environment_EnergyEfficiency, currentWorldResourcesData.m_environmentEnergyEfficiency);
            }
        }

        // Hide all pages.
        foreach (GameObject page in m_pages)
        {
            // Every page must start inactive, because ShowPage shows the first page simply by
            // activating it.
            page.SetActive(false);
        }

        // Hide modal buttons.
        m_surplusContributionUndoButton.gameObject.SetActive(false);

        // Hide the barrel diagram.
        m_commonBarrelDiagram.gameObject.SetActive(false);

        // Setup flag.
        m_headerLabel.text = Game.Instance.RotundaLocation.ToString() + " Results";
        // The sprite name is built from the lower-cased location name, so a location named Kenya
        // looks for the sprite "flag_kenya".
        m_headerFlagSprite.spriteName = "flag_" + Game.Instance.RotundaLocation.ToString().ToLower();

        // Create states.
        m_currentState = State.None;

        // Sounds.
        m_sustainabilityScoreToneAudioSource = AudioManager.Instance.Play(m_sustainabilityScoreToneAudioClip, null, true, 0.0f, 1.0f);
        m_sustainabilityScoreToneAudioSource.volume = 0.0f;

        m_sustainabilityBallsAudioSource = AudioManager.Instance.Play(m_sustainabilityBallsAudioClip, null, true, 0.0f, 1.0f);
        m_sustainabilityBallsAudioSource.volume = 0.0f;

        m_playingSustainabilityTone = false;

        // Entered last, because StartState relies on the pages, barrels and both resource sets set
        // up above.
        ChangeState(State.LargeBarrel_ShowingPreviousBarrel);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        // The audio sources sit on their own GameObjects, so those objects are destroyed here to
        // stop the loops along with the window.
        if (m_sustainabilityScoreToneAudioSource != null)
        {
            Destroy(m_sustainabilityScoreToneAudioSource.gameObject);
            m_sustainabilityScoreToneAudioSource = null;
        }

        if (m_sustainabilityBallsAudioSource != null)
        {
            Destroy(m_sustainabilityBallsAudioSource.gameObject);
            m_sustainabilityBallsAudioSource = null;
        }
    }

    public override void ShowWindow(bool modal)
    {
        base.ShowWindow(modal);
    }

    public void Update()
    {
        // Update the state.
        UpdateState();

        // Runs every frame with snap false, so the arrow tweens to follow the lowest stave as the
        // common barrel changes.
        UpdateCommonBarrelLimitingFactorArrow(false);

        // Update the sound effects.
        UpdateSoundEffects();
    }

    private void ChangeState(State newState)
    {
        // Re-entering the current state is ignored, so a state's StartState work never runs twice
        // in a row.
        if (m_currentState == newState)
            return;

        // StartState may call ChangeState again, for example RippleEffects to SurplusContributions
        // to Finished. The nested call then runs its own Stop/Start pair before this call returns.
        StopState(m_currentState);
        m_currentState = newState;
        StartState(m_currentState);
    }

    private void StartState(State state)
    {
        // Fetched once for whichever state is entering. It can be null, and only the ripple and
        // Finished branches use it.
        StorageManager.LocationData locationData = StorageManager.Instance.GetLocationData(Game.Instance.RotundaLocation);

        switch (state)
        {
            case State.LargeBarrel_ShowingPreviousBarrel:
                // This is the first ShowPage call, so m_currentPage is null and page 0 appears at
                // once without sliding.
                ShowPage(m_pages[0]);
                m_continueButton.gameObject.SetActive(false);
                m_page01LimitingFactorArrow.gameObject.SetActive(false);

                // Both barrels show the previous resources, called with true and 0.
                // TransitioningToCurrentBarrel later calls the page-one barrel with false and 1 to
                // move it to the current values.
                m_previousThumbnailBarrelDiagram.SetFromWorldResources(m_previousWorldResources, true, 0.0f);
                m_previousThumbnailBarrelDiagram.gameObject.SetActive(false);

                m_page01BarrelDiagram.SetFromWorldResources(m_previousWorldResources, true, 0.0f);
                // Holds the previous barrel on screen for one second.
                m_timer = 1.0f; // Wait.
                break;

            case State.LargeBarrel_CreatingThumbnail:
                // Stage 0 has no earlier round to compare with, so the thumbnail is skipped. A
                // zero timer then moves on at the next UpdateState.
                if (Game.Instance.RotundaStage != 0)
                {
                    m_previousThumbnailBarrelDiagram.gameObject.SetActive(true);
                    // Three parallel one-second tweens move the thumbnail to (-360, 230), shrink
                    // it from 2.9 to 1 and fade it in. The two-second timer leaves one more second
                    // after they end.
                    HOTween.To(m_previousThumbnailBarrelDiagram.transform, 1.0f, new TweenParms().Prop("localPosition", new Vector3(-360.0f, 230.0f, -1.0f)).Ease(EaseType.EaseOutQuad));
                    HOTween.To(m_previousThumbnailBarrelDiagram.transform, 1.0f, new TweenParms().Prop("localScale", new Vector3(1.0f, 1.0f, 1.0f)).Ease(EaseType.EaseOutQuad));
                    HOTween.To(m_previousThumbnailBarrelDiagram.gameObject.GetComponent<UIPanel>(), 1.0f, new TweenParms().Prop("alpha", 1.0f).Ease(EaseType.EaseOutQuad));

                    UILabel label = m_previousThumbnailBarrelDiagram.gameObject.transform.FindChild("Label").gameObject.GetComponent<UILabel>();
                    label.gameObject.SetActive(true);
                    HOTween.To(label, 1.0f, new TweenParms().Prop("alpha", 1.0f).Ease(EaseType.EaseOutQuad));

                    m_timer = 2.0f; // Wait.
                }
                else
                {
                    m_timer = 0.0f; // Wait.
                }
                break;

            case State.LargeBarrel_TransitioningToCurrentBarrel:
                m_timer = 2.0f; // Wait.
                // Switches the large barrel to the current resources, using the false and 1
                // arguments. The two-second timer covers this change.
                m_page01BarrelDiagram.SetFromWorldResources(m_currentWorldResources, false, 1.0f);
                break;

            case State.LargeBarrel_ShowingLimitingFactor:
            {
                // The stave may be null. In that case the arrow keeps its current position and
                // only fades in.
                ResultsBarrelDiagram2D.BarrelStave barrelStave = m_page01BarrelDiagram.GetFirstLowestBarrelStave();
                m_page01LimitingFactorArrow.gameObject.SetActive(true);
                m_page01LimitingFactorArrow.alpha = 0.0f;
                HOTween.To(m_page01LimitingFactorArrow, 1.0f, new TweenParms().Prop("alpha", 1.0f));
                if (barrelStave != null)
                {
                    // Set in world space so that the local position read on the next line is
                    // relative to the arrow's own parent.
                    m_page01LimitingFactorArrow.transform.position = barrelStave.m_staveSprite.transform.position;
                }
    
                // The arrow starts level with the stave and drops 20 units with an elastic ease.
                // For example, a local y of 100 gives a start of 100 and an end of 80, with z
                // fixed at -50 to draw it in front.
                Vector3 newPosition = m_page01LimitingFactorArrow.transform.localPosition;
                newPosition.y += -20.0f;
                newPosition.z = -50.0f;
    
                Vector3 startPosition = newPosition;
                startPosition.y += 20.0f;
    
                m_page01LimitingFactorArrow.transform.localPosition = startPosition;
                HOTween.To(m_page01LimitingFactorArrow.transform, 1.0f, new TweenParms().Prop("localPosition", newPosition).Ease(EaseType.EaseOutElastic));
                m_timer = 1.0f; // Wait.
                break;
            }

            case State.LargeBarrel_WaitingForContinueButton:
                m_continueButton.gameObject.SetActive(true);
    
                // Only from stage 1 onwards, when the thumbnail holds a real previous score. Equal
                // scores show neither the up panel nor the down panel.
                if (Game.Instance.RotundaStage != 0)
                {
                    if (m_page01BarrelDiagram.SustainabilityScore < m_previousThumbnailBarrelDiagram.SustainabilityScore)
                    {
                        m_sustainabilityScoreDownPanel.gameObject.SetActive(true);
                        m_sustainabilityScoreDownPanel.alpha = 0.0f;
                        HOTween.To(m_sustainabilityScoreDownPanel, 0.5f, new TweenParms().Prop("alpha", 1.0f));
                    }
                    else if (m_page01BarrelDiagram.SustainabilityScore > m_previousThumbnailBarrelDiagram.SustainabilityScore)
                    {
                        m_sustainabilityScoreUpPanel.gameObject.SetActive(true);
                        m_sustainabilityScoreUpPanel.alpha = 0.0f;
                        HOTween.To(m_sustainabilityScoreUpPanel, 0.5f, new TweenParms().Prop("alpha", 1.0f));
                    }
                }
                break;

            case State.RippleEffects_ShowingPage:
            {
                m_continueButton.gameObject.SetActive(false);

                // Builds a dictionary of investment types and how many ripple effects were applied.
                Dictionary<Investment.InvestmentType, int> investmentsWithRippleEffects = BuildInvestmentRippleEffects();
                // If investments are counted, locationData is not null, because
                // BuildInvestmentRippleEffects fetches the same location and returns an empty
                // dictionary when it finds none. The page is shown when either source is
                // non-empty.
                if (investmentsWithRippleEffects.Count > 0 || (locationData != null && locationData.m_marketContacts.Count > 0))
                {
                    // Tutorial.
                    if (!StorageManager.Instance.GetTutorialData().GetSeenTutorial("Results_Ripple_Effects"))
                    {
                        StorageManager.Instance.GetTutorialData().SetSeenTutorial("Results_Ripple_Effects", true);
                        ResultsRoot.Instance.m_rippleEffectsTutorial.SetActive(true);
                    }

                    ShowPage(m_pages[1]);
                    ShowCommonBarrel();

                    // The pages must be built before ShowNextRippleEffectPage, which starts at
                    // index 0 because m_currentRippleEffectPage is still null.
                    BuildRippleEffectPages(investmentsWithRippleEffects, locationData.m_marketContacts);
                    ShowNextRippleEffectPage();

                    // Cleared after the contacts are turned into pages, so the same contacts do
                    // not produce pages again. This is persisted by the Serialize calls in
                    // Finished.
                    locationData.m_marketContacts.Clear();
                }
                else
                {
                    // With nothing to show, this page is skipped entirely, with no slide and no
                    // button.
                    ChangeState(State.SurplusContributions_ShowingPage);
                }
                break;
            }

            case State.SurplusContributions_ShowingPage:
            {
                m_continueButton.gameObject.SetActive(false);
                // Returns false when no visible panel can be afforded. The page is then skipped
                // and the screen goes straight to Finished.
                if (SetupSurplusContributions())
                {
                    // Tutorial.
                    if (!StorageManager.Instance.GetTutorialData().GetSeenTutorial("Results_Surplus_Contributions"))
                    {
                        StorageManager.Instance.GetTutorialData().SetSeenTutorial("Results_Surplus_Contributions", true);
                        ResultsRoot.Instance.m_surplusContributionTutorial.SetActive(true);
                    }

                    // The tally starts at the current profit, truncated by the int cast, so 1234.7
                    // shows as 1234.
                    m_page03TotalMoneyTally.SetValue((int)m_currentWorldResources.GetValue(WorldResources.ResourceType.Economic_Profit), true);
                    // Hidden here. UpdateSurplusContributionsLimitingFactorArrow fades it in
                    // during ApplyingContributions if the lowest stave has a contribution.
                    m_page03LimitingFactorArrow.alpha = 0.0f;

                    ShowPage(m_pages[2]);
                    ShowCommonBarrel();

                    // A half-second wait while the page and barrel slide in, before contributions
                    // are accepted.
                    m_timer = 0.5f; // Wait.
                }
                else
                {
                    // Skip the contributions page.
                    ChangeState(State.Finished);
                }
                break;
            }

            case State.SurplusContributions_ApplyingContributions:
                // The continue button appears only after the slide-in wait, and pressing it leads
                // to Finished.
                m_continueButton.gameObject.SetActive(true);
                break;

            case State.Finished:
            {
                // If locationData is null, nothing below runs, so nothing is saved and no screen
                // change is requested.
                m_continueButton.gameObject.SetActive(false);

                // Saves the current world resources.
                if (locationData != null)
                {
                    // Each value is written to both the previous and current sets, so the next
                    // visit's previous barrel starts from this visit's result.
                    StorageManager.WorldResourcesData currentWorldResourcesData = locationData.GetWorldResourcesData("current_world_resources", true);
                    StorageManager.WorldResourcesData previousWorldResourcesData = locationData.GetWorldResourcesData("previous_world_resources", true);

                    previousWorldResourcesData.m_economicProfit = currentWorldResourcesData.m_economicProfit = m_currentWorldResources.GetValue(WorldResources.ResourceType.Economic_Profit);
                    previousWorldResourcesData.m_economicTaxes = currentWorldResourcesData.m_economicTaxes = m_currentWorldResources.GetValue(WorldResources.ResourceType.Economic_Taxes);
                    previousWorldResourcesData.m_economicJobs = currentWorldResourcesData.m_economicJobs = m_currentWorldResources.GetValue(WorldResources.ResourceType.Economic_Jobs);
                    previousWorldResourcesData.m_economicMarketAccess = currentWorldResourcesData.m_economicMarketAccess = m_currentWorldResources.GetValue(WorldResources.ResourceType.Economic_MarketAccess);

                    previousWorldResourcesData.m_socialFoodProduction = currentWorldResourcesData.m_socialFoodProduction = m_currentWorldResources.GetValue(WorldResources.ResourceType.Social_FoodProduction);
                    previousWorldResourcesData.m_socialHealthcare = currentWorldResourcesData.m_socialHealthcare = m_currentWorldResources.GetValue(WorldResources.ResourceType.Social_Healthcare);
                    previousWorldResourcesData.m_socialEducation = currentWorldResourcesData.m_socialEducation = m_currentWorldResources.GetValue(WorldResources.ResourceType.Social_Education);
                    previousWorldResourcesData.m_socialInfrastructure = currentWorldResourcesData.m_socialInfrastructure = m_currentWorldResources.GetValue(WorldResources.ResourceType.Social_Infrastructure);

                    previousWorldResourcesData.m_environmentSoilHealth = currentWorldResourcesData.m_environmentSoilHealth = m_currentWorldResources.GetValue(WorldResources.ResourceType.Environment_SoilHealth);
                    previousWorldResourcesData.m_environmentHabitats = currentWorldResourcesData.m_environmentHabitats = m_currentWorldResources.GetValue(WorldResources.ResourceType.Environment_Habitats);
                    previousWorldResourcesData.m_environmentWaterQuantity = currentWorldResourcesData.m_environmentWaterQuantity = m_currentWorldResources.GetValue(WorldResources.ResourceType.Environment_WaterQuantity);
                    previousWorldResourcesData.m_environmentEnergyEfficiency = currentWorldResourcesData.m_environmentEnergyEfficiency = m_currentWorldResources.GetValue(WorldResources.ResourceType.Environment_EnergyEfficiency);

                    // The resources are saved before the network calls and report updates below.
                    StorageManager.Instance.Serialize();

                    // For the UI only, update the world resources to feed of the barrel.
                    m_commonBarrelDiagram.SetFromWorldResources(m_currentWorldResources, true, 0.0f);

                    // Send the player's name.
                    StorageManager.UserData userData = StorageManager.Instance.GetUserData();
                    NetworkManager.Instance.ClientToServer_SetPlayerName(userData.DisplayName);

                    // Store resources per location per stage.
                    NetworkManager.Instance.ClientToServer_SetStageData(Game.Instance.RotundaLocation,
                                                                        Game.Instance.RotundaStage,
                                                                        m_currentWorldResources,
                                                                        ResultsRoot.Instance.m_stageAsset,
                                                                        m_commonBarrelDiagram.SustainabilityScore,
                                                                        m_commonBarrelDiagram.ActiveResourcesList,
                                                                        true);

                    // Storing report data for completed stages.
                    Global.RotundaLocation currentLocation = Game.Instance.RotundaLocation;
                    int currentStage = Game.Instance.RotundaStage;
                    StorageManager.ReportData reportData = StorageManager.Instance.GetReportData();

                    // Each location's report barrel is rebuilt from the active staves once its
                    // stage threshold is reached. Each value becomes a percentage of that stave's
                    // maximum: for example, 30 of a maximum of 120 gives 0.25, which becomes 25.
                    // Clamp01 caps values above the maximum at 100.
                    if (currentLocation == Global.RotundaLocation.Kenya && currentStage >= 3)
                    {
                        List<WorldResources.ResourceType> activeResources = m_commonBarrelDiagram.ActiveResourcesList;
                        reportData.m_sustainabilityReportData.m_kenyaBarrel.Clear();

                        foreach (WorldResources.ResourceType type in activeResources)
                        {
                            float value = m_currentWorldResources.GetValue(type);
                            float maxValue = StageAsset.GetMaxResourceValueForBarrel(ResultsRoot.Instance.m_stageAsset, type);
                            int percent = (int)(Mathf.Clamp01(value/maxValue)*100);
                            reportData.m_sustainabilityReportData.m_kenyaBarrel.Add(type, percent);
                        }

                        reportData.m_sustainabilityReportData.m_kenyaSustainabilityScore = m_commonBarrelDiagram.SustainabilityScore;
                    }
                    else if (currentLocation == Global.RotundaLocation.India && currentStage >= 2)
                    {
                        // Same as the Kenya branch, but the threshold is stage 2 and the results
                        // go into the India fields.
                        List<WorldResources.ResourceType> activeResources = m_commonBarrelDiagram.ActiveResourcesList;
                        reportData.m_sustainabilityReportData.m_indiaBarrel.Clear();
                        
                        foreach (WorldResources.ResourceType type in activeResources)
                        {
                            float value = m_currentWorldResources.GetValue(type);
                            float maxValue = StageAsset.GetMaxResourceValueForBarrel(ResultsRoot.Instance.m_stageAsset, type);
                            int percent = (int)(Mathf.Clamp01(value/maxValue)*100);
                            reportData.m_sustainabilityReportData.m_indiaBarrel.Add(type, percent);
                        }

                        reportData.m_sustainabilityReportData.m_indiaSustainabilityScore = m_commonBarrelDiagram.SustainabilityScore;
                    }
                    else if (currentLocation == Global.RotundaLocation.Canada && currentStage >= 2)
                    {
                        // Same again for Canada at stage 2. This matches the condition below that
                        // marks the report complete.
                        List<WorldResources.ResourceType> activeResources = m_commonBarrelDiagram.ActiveResourcesList;
                        reportData.m_sustainabilityReportData.m_canadaBarrel.Clear();
                        
                        foreach (WorldResources.ResourceType type in activeResources)
                        {
                            float value = m_currentWorldResources.GetValue(type);
                            float maxValue = StageAsset.GetMaxResourceValueForBarrel(ResultsRoot.Instance.m_stageAsset, type);
                            int percent = (int)(Mathf.Clamp01(value/maxValue)*100);
                            reportData.m_sustainabilityReportData.m_canadaBarrel.Add(type, percent);
                        }

                        reportData.m_sustainabilityReportData.m_canadaSustainabilityScore = m_commonBarrelDiagram.SustainabilityScore;
                    }
                    
                    // Saves the updated report data and the serialized location data together.
                    StorageManager.Instance.Serialize();

                    // Analytics.
                    string analyticBit = currentLocation.ToString().ToLower() + "_" + currentStage;
                    AnalyticsManager.LogEventWithParameter("results_completed_stage_" + analyticBit, "sustainability", m_commonBarrelDiagram.SustainabilityScore.ToString());

                    // At Canada stage 2 or later, the report is marked complete and not yet sent,
                    // saved, and the screen goes to Landing.
                    if (currentLocation == Global.RotundaLocation.Canada && currentStage >= 2)
                    {
                        reportData = StorageManager.Instance.GetReportData();
                        reportData.m_sustainabilityReportData.m_isComplete = true;
                        reportData.m_sustainabilityReportData.m_didSendReport = false;
                        StorageManager.Instance.Serialize();

                        // Go to Landing Screen.
                        ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Landing);
                    }
                    else
                    {
                        // Players logged in with a valid teacher code return to Landing after
                        // Kenya stage 0 and Canada stages 0 and 1. Everyone else goes through the
                        // Walkthrough screen with no walkthrough, then on to the World Map.
                        bool returnToLanding = false;

                        StorageManager.UserData userData2 = StorageManager.Instance.GetUserData();
                        if (userData2 != null && userData2.LoggedInWithValidTeacherCode)
                        {
                            if ((currentLocation == Global.RotundaLocation.Kenya && currentStage == 0) ||
                                (currentLocation == Global.RotundaLocation.Canada && currentStage == 0) ||
                                (currentLocation == Global.RotundaLocation.Canada && currentStage == 1))
                            {
                                // Return to the landing screen.
                                returnToLanding = true;
                            }
                        }

                        if (returnToLanding)
                        {
                            ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Landing);
                        }
                        else
                        {
                            // Go to the World Map.
                            WalkthroughRoot.m_nextWalkthroughType = WalkthroughRoot.WalkthroughType.None;
                            WalkthroughRoot.m_screenTypeAfterWalkthrough = ScreenManager.ScreenType.WorldMap;
                            ScreenManager.Instance.LoadAndChangeScreen(ScreenManager.ScreenType.Walkthrough);
                        }
                    }
                }

                break;
            }
        }
    }

    private void StopState(State state)
    {
        // Only these two states have cleanup. The surplus tutorial is switched on while entering
        // ShowingPage but is hidden only when ApplyingContributions ends.
        switch (state)
        {
        case State.RippleEffects_ShowingPage:
            ResultsRoot.Instance.m_rippleEffectsTutorial.SetActive(false);
            break;

        case State.SurplusContributions_ApplyingContributions:
            ResultsRoot.Instance.m_surplusContributionTutorial.SetActive(false);
            break;
        }
    }

    private void UpdateState()
    {
        // The timer is clamped at zero, so a state's wait counts from the value its StartState
        // assigned, whatever was left over before.
        m_timer -= Time.deltaTime;
        if (m_timer < 0.0f)
        {
            m_timer = 0.0f;
        }

        switch (m_currentState)
        {
            // Each timed state advances one step once its timer reaches zero. RippleEffects and
            // the button states never advance here.
            case State.LargeBarrel_ShowingPreviousBarrel:

                if (m_timer <= 0.0f)
                {
                    ChangeState(State.LargeBarrel_CreatingThumbnail);
                }
                break;

            case State.LargeBarrel_CreatingThumbnail:
                if (m_timer <= 0.0f)
                {
                    ChangeState(State.LargeBarrel_TransitioningToCurrentBarrel);
                }
                break;

            case State.LargeBarrel_TransitioningToCurrentBarrel:
                if (m_timer <= 0.0f)
                {
                    ChangeState(State.LargeBarrel_ShowingLimitingFactor);
                }
                break;

            case State.LargeBarrel_ShowingLimitingFactor:
                if (m_timer <= 0.0f)
                {
                    ChangeState(State.LargeBarrel_WaitingForContinueButton);
                }
                break;

            case State.SurplusContributions_ShowingPage:
                if (m_timer <= 0.0f)
                {
                    ChangeState(State.SurplusContributions_ApplyingContributions);
                }
                break;

            case State.SurplusContributions_ApplyingContributions:
                // Checked every frame because contributions and undo keep changing the common
                // barrel's lowest stave.
                UpdateSurplusContributionsLimitingFactorArrow();
                break;
        }
    }

    /// <summary>
    /// Only three states react to a press, and a press in any other state does nothing.
    /// </summary>
    private void ContinueButtonPressed()
    {
        switch (m_currentState)
        {
            case State.LargeBarrel_WaitingForContinueButton:
                ChangeState(State.RippleEffects_ShowingPage);
                break;

            case State.RippleEffects_ShowingPage:
                // Each press shows the next ripple page. A press on the last page moves on to the
                // contributions.
                ShowNextRippleEffectPage();
                break;

            case State.SurplusContributions_ApplyingContributions:
                ChangeState(State.Finished);
                break;
        }
    }

    private void ShowPage(GameObject nextPage)
    {
        // The first page simply appears. Later calls slide the old page 1024 units left while the
        // new page comes in from 1024 to the right, both over half a second. Pages are assumed to
        // rest at local zero.
        if (m_currentPage == null)
        {
            m_currentPage = nextPage;
            m_currentPage.SetActive(true);
        }
        else
        {
            // Tween the current page off screen.
            Vector3 currentPageStart = m_currentPage.transform.localPosition;
            Vector3 currentPageEnd = currentPageStart + new Vector3(-1024.0f, 0.0f, 0.0f);
            // The outgoing page is passed as the tween parameter, and PageScrollOffFinished
            // deactivates it once the tween ends.
            HOTween.To(m_currentPage.transform, 0.5f, new TweenParms().Prop("localPosition", currentPageEnd).OnComplete(PageScrollOffFinished, m_currentPage));

            // Tween the next page onscreen.
            m_currentPage = nextPage;
            m_currentPage.SetActive(true);
            currentPageStart = new Vector3(1024.0f, 0.0f, 0.0f);
            currentPageEnd = Vector3.zero;
            m_currentPage.transform.localPosition = currentPageStart;
            HOTween.To(m_currentPage.transform, 0.5f, new TweenParms().Prop("localPosition", currentPageEnd));
        }
    }

    private void ShowNextRippleEffectPage()
    {
        // Increments the current page.
        int index = m_rippleEffectPages.IndexOf(m_currentRippleEffectPage) + 1;

        // Checks to see if it is within valid bounds.
        if (index < m_rippleEffectPages.Count)
        {
            ShowRippleEffectPage(m_rippleEffectPages[index]);
        }
        else
        {
            ChangeState(State.SurplusContributions_ShowingPage);
        }
    }

    private void ShowRippleEffectPage(ResultsBarrelDiagramWindowRippleEffect nextRippleEffectPage)
    {
        // The first ripple page appears at once with the button enabled. Later pages hide the
        // button until their slide-in tween completes, which blocks presses in mid-slide.
        if (m_currentRippleEffectPage == null)
        {
            // Enable the page.
            m_currentRippleEffectPage = nextRippleEffectPage;
            m_currentRippleEffectPage.gameObject.SetActive(true);
            m_continueButton.gameObject.SetActive(true);
        }
        else
        {
            // Tween the current page off screen.
            Vector3 currentPageStart = m_currentRippleEffectPage.transform.localPosition;
            Vector3 currentPageEnd = currentPageStart + new Vector3(-1024.0f, 0.0f, 0.0f);
            HOTween.To(m_currentRippleEffectPage.transform, 0.5f, new TweenParms().Prop("localPosition", currentPageEnd).OnComplete(PageScrollOffFinished, m_currentRippleEffectPage.gameObject));

            // Enable the page.
            m_currentRippleEffectPage = nextRippleEffectPage;
            m_currentRippleEffectPage.gameObject.SetActive(true);

            currentPageStart = new Vector3(1024.0f, 0.0f, 0.0f);
            currentPageEnd = Vector3.zero;
            m_currentRippleEffectPage.transform.localPosition = currentPageStart;
            HOTween.To(m_currentRippleEffectPage.transform, 0.5f, new TweenParms().Prop("localPosition", currentPageEnd).OnComplete(RippleEffectsPageScrollOnFinished, m_currentRippleEffectPage));

            // Disable continue buttons until the page has rolled on.
            m_continueButton.gameObject.SetActive(false);
        }

        // Update the world resources.
        m_currentRippleEffectPage.ApplyRippleEffectsToWorldResources(m_currentWorldResources);

        // Update the markers.
        int markerIndex = m_rippleEffectPages.IndexOf(m_currentRippleEffectPage);
        for (int i = 0; i < m_rippleEffectPageMarkers.Count; ++i)
        {
            m_rippleEffectPageMarkers[i].spriteName = (i == markerIndex) ? "page_pip_01" : "page_pip_00";
        }
    }

    private void ShowCommonBarrel()
    {
        // Check to see if we've shown the common barrel.
        if (m_commonBarrelDiagram.gameObject.activeSelf)
        {
            return;
        }

        m_commonBarrelDiagram.gameObject.SetActive(true);

        Vector3 startPosition = m_defaultCommonBarrelPosition + new Vector3(1024.0f, 0.0f, 0.0f);
        Vector3 endPosition = m_defaultCommonBarrelPosition;
        m_commonBarrelDiagram.transform.localPosition = startPosition;
        HOTween.To(m_commonBarrelDiagram.transform, 0.5f, new TweenParms().Prop("localPosition", endPosition));

        m_commonBarrelDiagram.SetFromWorldResources(m_currentWorldResources, true, 0.0f);

        // Snap is true so that the arrow jumps straight to the stave, instead of tweening from its
        // cached position while the barrel slides in.
        UpdateCommonBarrelLimitingFactorArrow(true);
    }

    private Dictionary<Investment.InvestmentType, int> BuildInvestmentRippleEffects()
    {
        // Creates a collection of ripple effect data.
        Dictionary<Investment.InvestmentType, int> investmentsWithRippleEffect = new Dictionary<Investment.InvestmentType, int>();
        
        // Retrieve the location data under the global location.
        StorageManager.LocationData locationData = StorageManager.Instance.GetLocationData(Game.Instance.RotundaLocation);
        if (locationData != null)
        {
            // Finds investments that haven't had their ripple effects applied yet.
            List<StorageManager.InvestmentRippleEffectData> investmentRippleEffectDatas = locationData.GetAllInvestmentRippleEffectData();
            foreach (StorageManager.InvestmentRippleEffectData investmentRippleEffectData in investmentRippleEffectDatas)
            {
                if (!investmentRippleEffectData.m_haveRippleEffectsBeenApplied)
                {
                    WorldResources.TypeValuePair[] rippleEffects = ResultsRoot.Instance.GetRippleEffectsForInvestmentType(investmentRippleEffectData.m_investmentType);

                    // A record with any inactive target stays unapplied, so it can be counted on a
                    // later visit. An empty effect list counts as all targets being active.
                    bool isAllTargetsActive = true;
                    foreach (WorldResources.TypeValuePair rippleEffect in rippleEffects)
                    {
                        if (!m_commonBarrelDiagram.IsStaveActive(rippleEffect.m_type))
                        {
                            isAllTargetsActive = false;
                            break;
                        }
                    }

                    if (isAllTargetsActive)
                    {
                        // Marked applied here, while the pages are being built, which is why
                        // StartState does not need to mark anything itself.
                        investmentRippleEffectData.m_haveRippleEffectsBeenApplied = true;

                        if (!investmentsWithRippleEffect.ContainsKey(investmentRippleEffectData.m_investmentType))
                        {
                            investmentsWithRippleEffect[investmentRippleEffectData.m_investmentType] = 1;
                        }
                        else
                        {
                            investmentsWithRippleEffect[investmentRippleEffectData.m_investmentType]++;
                        }
                    }
                }
            }
        }

        return investmentsWithRippleEffect;
    }

    private void BuildRippleEffectPages(Dictionary<Investment.InvestmentType, int> investmentsWithRippleEffects, Dictionary<Market.MarketContactInfo,StorageManager.MarketContactInfoData> contactInfos)
    {
        if(contactInfos == null) {
            contactInfos = new Dictionary<Market.MarketContactInfo,StorageManager.MarketContactInfoData>();
        }

        m_rippleEffectPages.Clear();
        // The template is always page 0, and one clone is added for each further page. The total
        // equals the investment count plus the contact count, which StartState guarantees is at
        // least 1.
        m_rippleEffectPages.Add(m_rippleEffectPageTemplate);

        // Create enough pages in the paginator.
        for (int i = 1; i < investmentsWithRippleEffects.Count + contactInfos.Count; ++i)
        {
            // Duplicate the template game object.
            GameObject paginatorTemplateObject = Object.Instantiate(m_rippleEffectPageTemplate.gameObject);
            if (paginatorTemplateObject != null)
            {
                paginatorTemplateObject.transform.parent = m_rippleEffectPageTemplate.transform.parent;
                paginatorTemplateObject.transform.localScale = Vector3.one;
                paginatorTemplateObject.transform.localPosition = Vector3.zero;
                // The UIPanel component is removed from each clone, while the template keeps its
                // own.
                Destroy(paginatorTemplateObject.GetComponent<UIPanel>());

                ResultsBarrelDiagramWindowRippleEffect paginatorTemplate = paginatorTemplateObject.GetComponent<ResultsBarrelDiagramWindowRippleEffect>();
                m_rippleEffectPages.Add(paginatorTemplate);
            }
        }

        // Initialize all the pages.
        int index = 0;
        // Investment pages fill the first indices in dictionary order, and contact pages follow
        // consecutively after them.
        foreach (KeyValuePair<Investment.InvestmentType, int> investmentInfo in investmentsWithRippleEffects)
        {
            ResultsBarrelDiagramWindowRippleEffect paginatorItem = m_rippleEffectPages[index];
            paginatorItem.Setup(investmentInfo.Key, investmentInfo.Value, m_commonBarrelDiagram);
            paginatorItem.gameObject.SetActive(false);
            ++index;
        }
        foreach (KeyValuePair<Market.MarketContactInfo,StorageManager.MarketContactInfoData> contactInfo in contactInfos)
        {
            ResultsBarrelDiagramWindowRippleEffect paginatorItem = m_rippleEffectPages[index];

            paginatorItem.Setup(contactInfo.Key, contactInfo.Value, m_commonBarrelDiagram);
            paginatorItem.gameObject.SetActive(false);

            ++index;
        }

        // Create enough markers for all the pages.
        m_rippleEffectPageMarkers.Clear();
        // As with the pages, the template is marker 0 and clones supply the rest, so the markers
        // line up one-to-one with the pages.
        m_rippleEffectPageMarkers.Add(m_rippleEffectPageMarkerTemplate);

        for (int i = 1; i < investmentsWithRippleEffects.Count + contactInfos.Count; ++i)
        {
            // Duplicate the template game object.
            GameObject paginationMarkerObject = Object.Instantiate(m_rippleEffectPageMarkerTemplate.gameObject);
            if (paginationMarkerObject != null)
            {
                paginationMarkerObject.transform.parent = m_rippleEffectPageMarkerTemplate.transform.parent;
                paginationMarkerObject.transform.localPosition = Vector3.zero;

                UISprite markerSprite = paginationMarkerObject.GetComponent<UISprite>();
                markerSprite.MakePixelPerfect();

                m_rippleEffectPageMarkers.Add(markerSprite);
            }
        }

        // Align marker sprites to be center on the widow.
        Vector3 markerPosition = m_rippleEffectPageMarkerTemplate.transform.localPosition;

        // Set this one to the start.
        markerPosition.x = -(PAGE_MARKER_SPACING * m_rippleEffectPageMarkers.Count / 2.0f) + 15.0f;
        foreach (UISprite markerSprite in m_rippleEffectPageMarkers)
        {
            markerSprite.transform.localPosition = markerPosition;
            markerPosition.x += PAGE_MARKER_SPACING;
        }
    }

    private bool SetupSurplusContributions()
    {
        // Prepare the barrel diagram.
        m_commonBarrelDiagram.SetFromWorldResources(m_currentWorldResources, true, 0.0f);

        // Hide all surplus contributions until needed.
        foreach (ResultsBarrelDiagramWindowSurplusContribution surplusContribution in m_surplusContributions)
        {
            surplusContribution.gameObject.SetActive(false);
        }

        ResultsRoot.SurplusContributionInfo[] surplusContributionInfos = ResultsRoot.Instance.GetSurplusContributionInfo();
        int activeSurplusContributionsCount = 0;
        // Panels are assigned in the order of the infos, skipping any whose stave is inactive. For
        // example, three infos with two active staves fill panels 0 and 1 and leave the rest
        // hidden.
        foreach (ResultsRoot.SurplusContributionInfo info in surplusContributionInfos)
        {
            bool isAllTargetsActive = m_commonBarrelDiagram.IsStaveActive(info.m_resourceType);
            if (isAllTargetsActive)
            {
                m_surplusContributions[activeSurplusContributionsCount].gameObject.SetActive(true);
                m_surplusContributions[activeSurplusContributionsCount].Setup(info, m_commonBarrelDiagram, m_currentWorldResources, m_page03TotalMoneyTally, ResultsRoot.Instance.GetMinimumMoneyNeededToGrowCrops());
                activeSurplusContributionsCount++;
            }
        }

        // Returns true only if at least one visible panel reports that it can afford its
        // contribution.
        bool haveAnyContributions = false;
        for (int i = 0; i < activeSurplusContributionsCount; ++i)
        {
            if (m_surplusContributions[i].CanAffordToContribute)
            {
                haveAnyContributions = true;
                break;
            }
        }

        return haveAnyContributions;
    }

    private void UpdateSurplusContributionsLimitingFactorArrow()
    {
        // The arrow is shown only when the lowest stave's resource has a contribution info. It
        // then moves to the visible panel for that resource. Otherwise it fades out at its last
        // position.
        ResultsBarrelDiagram2D.BarrelStave barrelStave = m_commonBarrelDiagram.GetFirstLowestBarrelStave();
        float alpha = 0.0f;
        Vector3 localPosition = m_lastPage03LimitingFactorArrowPosition;
        if (barrelStave != null)
        {
            ResultsRoot.SurplusContributionInfo[] surplusContributionInfos = ResultsRoot.Instance.GetSurplusContributionInfo();
            bool hasSurplusContribution = false;
            foreach (ResultsRoot.SurplusContributionInfo info in surplusContributionInfos)
            {
                if (info.m_resourceType == barrelStave.m_staveInfo.m_resourceType)
                {
                    hasSurplusContribution = true;
                    break;
                }
            }

            if (hasSurplusContribution)
            {
                alpha = 1.0f;
                foreach (ResultsBarrelDiagramWindowSurplusContribution surplusContribution in m_surplusContributions)
                {
                    // Hidden panels are skipped, because they were never set up for this visit.
                    if (!surplusContribution.gameObject.activeSelf)
                        continue;

                    if (barrelStave.m_staveInfo.m_resourceType == surplusContribution.ResourceType)
                    {
                        localPosition = surplusContribution.transform.localPosition;
                        break;
                    }
                }
            }
        }

        // Tweens start only when the target changes, so an unchanged target does not restart the
        // same tween every frame.
        if (m_lastPage03LimitingFactorArrowAlpha != alpha)
        {
            m_lastPage03LimitingFactorArrowAlpha = alpha;
            HOTween.To(m_page03LimitingFactorArrow, 1.0f, new TweenParms().Prop("alpha", alpha));
        }

        if (m_lastPage03LimitingFactorArrowPosition != localPosition)
        {
            m_lastPage03LimitingFactorArrowPosition = localPosition;
            HOTween.To(m_page03LimitingFactorArrow.transform, 1.0f, new TweenParms().Prop("localPosition", localPosition));
        }
    }

    private void PageScrollOffFinished(TweenEvent e)
    {
        // The page comes from the parameter passed to OnComplete in ShowPage or
        // ShowRippleEffectPage.
        GameObject movingPage = (GameObject)e.parms[0];
        movingPage.SetActive(false);
    }

    private void RippleEffectsPageScrollOnFinished(TweenEvent e)
    {
        // Enables the button again once a ripple page finishes sliding in. ShowRippleEffectPage
        // disabled it when the slide began.
        m_continueButton.gameObject.SetActive(true);
    }

    public void AddSurplusContributionUndo(ResultsRoot.SurplusContributionInfo contributionInfo)
    {
        // Pushes the contribution onto the stack. The undo button is shown whenever the stack is
        // not empty.
        m_surplusContributionUndoList.Add(contributionInfo);
        m_surplusContributionUndoButton.gameObject.SetActive(m_surplusContributionUndoList.Count > 0);
    }

    public void UndoButtonPressed(GameObject go)
    {
        // Reverses the most recent contribution. The cost is refunded to profit, so 500 with a
        // cost of 200 becomes 700, and the resource value is subtracted from its stave. The barrel
        // animates over half a second and the tally updates to match.
        if (m_surplusContributionUndoList.Count > 0)
        {
            ResultsRoot.SurplusContributionInfo info = m_surplusContributionUndoList[m_surplusContributionUndoList.Count - 1];
            m_surplusContributionUndoList.RemoveAt(m_surplusContributionUndoList.Count - 1);

            float totalMoney = m_currentWorldResources.GetValue(WorldResources.ResourceType.Economic_Profit);
            totalMoney += (float)info.m_cost;
            m_currentWorldResources.SetValue(WorldResources.ResourceType.Economic_Profit, totalMoney);

            m_currentWorldResources.Modify(info.m_resourceType, -info.m_resourceValue);
            m_commonBarrelDiagram.SetFromWorldResources(m_currentWorldResources, false, 0.5f);
            m_page03TotalMoneyTally.SetValue((int)totalMoney, false);
        }

        // Runs even when the stack was already empty, so the button hides once the last undo is
        // used.
        m_surplusContributionUndoButton.gameObject.SetActive(m_surplusContributionUndoList.Count > 0);
    }

    private void UpdateCommonBarrelLimitingFactorArrow(bool snap)
    {
        // Called every frame from Update with snap false, and once from ShowCommonBarrel with snap
        // true. With no lowest stave, the arrow fades out and keeps its last position.
        ResultsBarrelDiagram2D.BarrelStave barrelStave = m_commonBarrelDiagram.GetFirstLowestBarrelStave();
        float alpha = 0.0f;
        Vector3 localPosition = m_commonBarrelLimitingFactorArrowPosition;

        if (barrelStave != null)
        {
            // The arrow sits at the stave's local position, 10 units nearer the camera on z.
            localPosition = barrelStave.m_staveSprite.transform.localPosition + new Vector3(0.0f, 0.0f, -10.0f);
            alpha = 1.0f;
        }

        if(m_commonBarrelLimitingFactorArrowAlpha != alpha) {
            m_commonBarrelLimitingFactorArrowAlpha = alpha;
            HOTween.To(m_commonBarrelLimitingFactorArrow, 1.0f, new TweenParms().Prop("alpha", alpha));
        }

        if(m_commonBarrelLimitingFactorArrowPosition != localPosition)
        {
            m_commonBarrelLimitingFactorArrowPosition = localPosition;

            if(snap)
            {
               m_commonBarrelLimitingFactorArrow.transform.localPosition = localPosition; 
            } else {
                HOTween.To(m_commonBarrelLimitingFactorArrow.transform, 1.0f, new TweenParms().Prop("localPosition", localPosition));
            }
        }
    }

    /// <summary>
    /// The tone's pitch is interpolated between these values by m_pitchScale. A progress of 0.5
    /// gives 0.7 + 0.5 × 0.5 = 0.95.
    /// </summary>
    public float m_startPitch = 0.7f;
    public float m_endPitch = 1.2f;

    private AudioSource m_sustainabilityScoreToneAudioSource;
    private AudioSource m_sustainabilityBallsAudioSource;
    private bool m_playingSustainabilityTone;
    private float m_pitchScale;

    private void UpdateSoundEffects()
    {
        // Updates the pitch to match the sustainability score progress.
        float sustainabilityPage01ScoreProgress = m_page01BarrelDiagram.SustainabilityProgress;
        float sustainabilityCommonScoreProgress = m_commonBarrelDiagram.SustainabilityProgress;
        // The first frame only stores the progress values, so no delta is measured against the -1
        // sentinel.
        if (m_lastPage01SustainabilityScore == -1.0f || m_lastCommonSustainabilityScore == -1.0f)
        {
            m_lastPage01SustainabilityScore = sustainabilityPage01ScoreProgress;
            m_lastCommonSustainabilityScore = sustainabilityCommonScoreProgress;
            return;
        }

        float sustainabilityPage01ScoreDelta = Mathf.Abs(m_lastPage01SustainabilityScore - sustainabilityPage01ScoreProgress);
        float sustainabilityCommonScoreDelta = Mathf.Abs(m_lastCommonSustainabilityScore - sustainabilityCommonScoreProgress);
        // Sound plays while either barrel's progress changes by more than 0.001 in a frame. The
        // barrel that moved more sets the pitch.
        if (sustainabilityPage01ScoreDelta > 0.001f || sustainabilityCommonScoreDelta > 0.001f)
        {
            if (sustainabilityPage01ScoreDelta > sustainabilityCommonScoreDelta)
            {
                m_pitchScale = sustainabilityPage01ScoreProgress;
            }
            else
            {
                m_pitchScale = sustainabilityCommonScoreProgress;
            }

            if (!m_playingSustainabilityTone)
            {
                m_playingSustainabilityTone = true;
                // Kill stops any earlier volume tween first, so a fade-out still running cannot
                // fight this fade-in. The tone rises to 0.25 and the balls sound to 1.
                HOTween.Kill(m_sustainabilityScoreToneAudioSource);
                HOTween.To(m_sustainabilityScoreToneAudioSource, 1.0f, new TweenParms().Prop("volume", 0.25f));
                HOTween.Kill(m_sustainabilityBallsAudioSource);
                HOTween.To(m_sustainabilityBallsAudioSource, 1.0f, new TweenParms().Prop("volume", 1.0f));
            }
        }
        else
        {
            // When both barrels are still, both sources fade to silence over a second but keep
            // looping, ready for the next change.
            if (m_playingSustainabilityTone)
            {
                    m_playingSustainabilityTone = false;
                    HOTween.Kill(m_sustainabilityScoreToneAudioSource);
                    HOTween.To(m_sustainabilityScoreToneAudioSource, 1.0f, new TweenParms().Prop("volume", 0.0f));
                    HOTween.Kill(m_sustainabilityBallsAudioSource);
                    HOTween.To(m_sustainabilityBallsAudioSource, 1.0f, new TweenParms().Prop("volume", 0.0f));
            }
        }
        
        if(m_sustainabilityScoreToneAudioSource != null)
        {
            // Set every frame, even while silent. m_pitchScale keeps its last value when nothing
            // is moving.
            m_sustainabilityScoreToneAudioSource.pitch = m_startPitch + ((m_endPitch - m_startPitch) * m_pitchScale);
        }

        // Update the last value.
        m_lastPage01SustainabilityScore = sustainabilityPage01ScoreProgress;
        m_lastCommonSustainabilityScore = sustainabilityCommonScoreProgress;
    }
}
