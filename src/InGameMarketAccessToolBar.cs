/// <summary>
/// Drives the market-access flow on game time scaled by InGameWorld.TimeScale. While the stage
/// enables market access, Update waits START_DELAY_IN_SECONDS and then counts down a refresh timer.
/// In state None, each expiry restarts the timer from the stage's cycle interval, advances to the
/// next market cycle, sets up the market window and slides the button in, or shakes it if already
/// shown. End switches to SellingEnd when crops are harvested; the next expiry destroys the
/// harvested crops, continues the window and leaves the state Finished. Each frame the remaining
/// time goes to the button, the window and all silos.
/// </summary>
public class InGameMarketAccessToolBar : Base
{
    // ******************************
    // Constants

    public const float START_DELAY_IN_SECONDS = 5.0f;

    // ******************************
    // Enums

    public enum State
    {
        None,
        SellingEnd,
        Finished
    };

    // ******************************
    // Members

    [UnityEngine.SerializeField]
    private float m_buttonHeight = 70.0f;

    [UnityEngine.SerializeField]
    private InGameMarketAccessToolBarButton m_marketAccessButton;

    [UnityEngine.SerializeField]
    private UIImageButton m_toolBarButton;

    /// <summary>
    /// Countdown that End gives before unsold harvested crops are destroyed.
    /// </summary>
    public const float SELLING_END_IN_SECONDS = 30;

    /// <summary>
    /// Starts at 0, so the first cycle is shown as soon as the start delay ends.
    /// </summary>
    private float m_refreshTimer;

    /// <summary>
    /// Starts at 0 and is incremented before use, so the first cycle shown is index 1, or 0 when
    /// there is only one; with three cycles the order is 1, 2, 0, 1, and so on.
    /// </summary>
    private int m_currentCycle;

    private State m_state;

    /// <summary>
    /// Overwritten from the stage asset at the start of every Update, so a value set through the
    /// property lasts only until then.
    /// </summary>
    private bool m_marketAccessEnabled = true;

    // ******************************
    // Controlling starting of market access

    private float m_startDelayTimer = START_DELAY_IN_SECONDS;

    /// <summary>
    /// Cleared only when CheckTutorialStatus starts the market tutorial.
    /// </summary>
    private bool m_waitingForTutorials = true;

    /// <summary>
    /// Filled lazily by FindMarketSilos.
    /// </summary>
    private InGameMarketAccessSilo[] m_marketSilos;

    // ******************************
    // Access methods

    public float RefreshTimer
    {
        get { return m_refreshTimer; }
        set { m_refreshTimer = value; }
    }

    public bool MarketAccessEnabled
    {
        get { return m_marketAccessEnabled; }
        set { m_marketAccessEnabled = value; }
    }

    // ******************************
    // Unity methods

    public override void Awake()
    {
        base.Awake();

        // Hidden until the first ShowButton slides it in.
        m_marketAccessButton.gameObject.SetActive(false);

        CheckTutorialStatus();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void Update()
    {
        // Recomputed each frame, so the stage asset's flag always decides.
        m_marketAccessEnabled = (InGameRoot.Instance.m_stageAsset != null) && (InGameRoot.Instance.m_stageAsset.m_marketAccessEnabled);

        if (m_marketAccessEnabled)
        {
            // Scaling by the game's time scale makes pausing or speeding up the world affect these
            // countdowns too.
            float dt = UnityEngine.Time.deltaTime * InGameWorld.TimeScale;

            // Market silo region

            m_startDelayTimer -= dt;

            if (m_startDelayTimer <= 0.0f)
            {
                // Clamped at 0 so the timer display switches to the refresh timer.
                m_startDelayTimer = 0.0f;

                if (m_waitingForTutorials)
                {
                    CheckTutorialStatus();
                }

                // The refresh timer only counts down once the start delay has ended.
                m_refreshTimer -= dt;
            }
            else
            {
                // early out since we don't need to consider anything below
                return;
            }

            if (m_refreshTimer <= 0.0f)
            {
                // Finished has no case, so nothing more happens, while the refresh timer keeps
                // decreasing each frame.
                switch (m_state)
                {
                    case State.None:
                        {
                            m_refreshTimer = InGameRoot.Instance.m_stageAsset.m_marketInfo.m_cycleInterval;
                            ShowButton();
                            break;
                        }
                    case State.SellingEnd:
                        {
                            InGameRoot.Instance.DestroyHarvestedCrops();
                            InGameRoot.Instance.m_marketAccessWindow.ContinueButtonClicked();
                            m_state = State.Finished;
                            break;
                        }
                }
            }

            // The delay is normally 0 here. If CheckTutorialStatus has just started the tutorial,
            // it has reset the delay to 5 s, and that restarted delay is shown instead.
            UpdateButtonTimer(m_startDelayTimer > 0.0f ? m_startDelayTimer : m_refreshTimer);
        }
        else
        {
            // if we are still showing, then we should trigger a hide button command before checking tutorial status
            if(true == m_toolBarButton.gameObject.activeInHierarchy)
            {
                // While market access is off, a still-active toolbar button is slid away before
                // any tutorial check is made.
                HideButton();
            }
            else if(m_waitingForTutorials)
            {
                CheckTutorialStatus();
            }
        }
    }

    /// <summary>
    /// Searches the scene for silos only while the cached array is null; a found array, even an
    /// empty one, is kept.
    /// </summary>
    private void FindMarketSilos()
    {
        if ((null == m_marketSilos) || (m_marketSilos.Length < 0))
        {
            m_marketSilos = UnityEngine.Object.FindObjectsOfType<InGameMarketAccessSilo>();
        }
    }

    /// <summary>
    /// Starts the market tutorial only when the stage enables market access, crops are harvested,
    /// the tutorial is unseen and the tutorial manager allows it. If the tutorial was already seen,
    /// the waiting flag is left unchanged.
    /// </summary>
    private void CheckTutorialStatus()
    {
        // Show the first tutorial when crops are ready to sell
        if((null != InGameRoot.Instance.m_stageAsset) && (InGameRoot.Instance.m_stageAsset.m_marketAccessEnabled) && (InGameRoot.Instance.HasHarvestedCrops()))
        {
            if(false == StorageManager.Instance.GetTutorialData().GetSeenTutorial(InGameTutorialManager.TutorialType.Tutorial12_MarketAccess.ToString()))
            {
                // make sure we start when everything else has cleared
                if(InGameRoot.Instance.m_tutorialManager.OkToStartTutorial())
                {
                    InGameRoot.Instance.m_tutorialManager.StartTutorial(InGameTutorialManager.TutorialType.Tutorial12_MarketAccess, null);

                    // Restarting the delay holds the market countdown off for 5 s after the
                    // tutorial begins.
                    m_startDelayTimer = START_DELAY_IN_SECONDS;
                    m_waitingForTutorials = false;
                }
                else
                {
                    m_waitingForTutorials = true;
                }
            }
        }
        else if(null == InGameRoot.Instance.m_stageAsset)
        {
            m_waitingForTutorials = true;
        }
    }

    private void ShowButton()
    {
        // With no cycles nothing is shown, though Update has already restarted the refresh timer.
        if (InGameRoot.Instance.m_stageAsset.m_marketInfo.m_cycles.Length > 0)
        {
            m_currentCycle = (m_currentCycle + 1) % InGameRoot.Instance.m_stageAsset.m_marketInfo.m_cycles.Length;

            Market.MarketCycle marketCycle = InGameRoot.Instance.m_stageAsset.m_marketInfo.m_cycles[m_currentCycle];

            // The window is set up before the button because the button's Setup reads the window's
            // CropReturn table.
            InGameRoot.Instance.m_marketAccessWindow.Setup(marketCycle, true);

            // On first showing, the button is placed m_buttonHeight below its rest height and
            // tweened to y 0 over 0.5 s; with the default height of 70 it rises from -70 to 0.
            if (false == m_marketAccessButton.gameObject.activeSelf)
            {
                UnityEngine.Vector3 startPosition = m_marketAccessButton.transform.localPosition;
                UnityEngine.Vector3 localPosition = startPosition;

                startPosition.y = -m_buttonHeight;
                localPosition.y = 0;

                m_marketAccessButton.gameObject.SetActive(true);
                m_marketAccessButton.transform.localPosition = startPosition;

                Holoville.HOTween.HOTween.To(m_marketAccessButton.transform, 0.5f, new Holoville.HOTween.TweenParms().Prop("localPosition", localPosition));

                m_marketAccessButton.Setup(marketCycle);

                // Silos are looked up once the button first appears.
                FindMarketSilos();
            }
            else
            {
                m_marketAccessButton.ShakeButtonOnRefresh(marketCycle);
            }
        }
    }

    private void UpdateButtonTimer(float seconds)
    {
        m_marketAccessButton.UpdateTimerText(seconds);

        InGameRoot.Instance.m_marketAccessWindow.UpdateTimerText(seconds);

        if (null == m_marketSilos)
        {
            FindMarketSilos();
        }

        if(null == m_marketSilos)
        {
            return;
        }

        // Each silo refreshes its checkmarks on every frame that this runs.
        foreach (InGameMarketAccessSilo marketSilo in m_marketSilos)
        {
            marketSilo.RefreshMarket();
        }
    }

    private void HideButton()
    {
        UnityEngine.Vector3 localPosition = m_marketAccessButton.transform.localPosition;

        localPosition.y = -m_buttonHeight;

        // Slides the button down to -m_buttonHeight over 0.5 s, then deactivates it through
        // HideButtonFinished.
        Holoville.HOTween.HOTween.To(m_marketAccessButton.transform, 0.5f, new Holoville.HOTween.TweenParms().Prop("localPosition", localPosition).OnComplete(m_marketAccessButton.HideButtonFinished));
    }

    /// <summary>
    /// Without harvested crops, End changes nothing and the state stays as it was.
    /// </summary>
    public void End()
    {
        if(InGameRoot.Instance.HasHarvestedCrops())
        {
            m_state = State.SellingEnd;
            // Gives 30 s of scaled game time before the harvested crops are destroyed.
            m_refreshTimer = SELLING_END_IN_SECONDS;
        }
    }

    public UIImageButton ToolBarButton
    {
        get
        {
            return m_toolBarButton;
        }
    }
}
