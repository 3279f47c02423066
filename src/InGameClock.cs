/*
 * Counts down a stage's time limit and ends the stage when it runs out. Setup takes the limit from
 * a StageAsset as minutes times 60 plus seconds. While the state is Active, Update adds
 * world-scaled frame time to the elapsed counter, drives the progress bar with the fraction of
 * time left, and loops a tick sound in the last ten seconds. When time is up and no modal or
 * market window is open, the clock either hands over to an end-of-stage sale (Selling) or goes to
 * Finished. Selling returns to Active once the sale window closes, so a later frame runs the
 * time-up check again.
 */
using UnityEngine;

public class InGameClock : Base
{
    public enum State
    {
        None,
        Active,
        Selling,
        Finished,
    }

    public ProgressBar m_timeProgressBar;
    public AudioClip m_tickAudioClip;
    /// <summary>
    /// Seconds left at or below which the looping tick sound starts.
    /// </summary>
    private const float TICK_TIME_REMAINING = 10f;

    private float m_totalTimeInSeconds;
    private float m_currentTimeInSeconds;
    private State m_state;

    private AudioSource m_tickAudioSource;

    #region Public Interface

    /// <summary>
    /// Finds the scene's InGameClock the first time this is read and caches it in m_instance; it
    /// stays null if no such object exists.
    /// </summary>
    public static InGameClock Instance
    {
        get
        {
            if(m_instance == null)
            {
                m_instance = (InGameClock)FindObjectOfType(typeof(InGameClock));
            }
            return m_instance;
        }
    }

    // Seconds left in the stage; setting it moves the clock accordingly
    public float TimeRemainingInSeconds
    {
        get
        {
            // Elapsed can reach the limit, so the result is clamped at zero rather than going
            // negative.
            float timeRemainingInSeconds = m_totalTimeInSeconds - m_currentTimeInSeconds;
            if(timeRemainingInSeconds < 0)
            {
                timeRemainingInSeconds = 0;
            }
            return timeRemainingInSeconds;
        }
        set
        {
            // Converts remaining time to elapsed time, e.g. a total of 120 and a value of 30 gives
            // 90 elapsed. A negative value would push elapsed past the total, so it is capped
            // there.
            m_currentTimeInSeconds = m_totalTimeInSeconds - value;
            if(m_currentTimeInSeconds > m_totalTimeInSeconds)
            {
                m_currentTimeInSeconds = m_totalTimeInSeconds;
            }
        }
    }

    #endregion Public Interface

    #region Base

    static InGameClock m_instance = null;

    #region Common

    public override void Awake() // Unity function
    {
        base.Awake();
        m_state = State.Active;
        CommonMenuRoot.TimeScale = 1.0f;
    }

    public override void OnDestroy() // Unity function
    {
        base.OnDestroy();

        // Stops the tick loop by destroying the object that carries its AudioSource, so the sound
        // does not outlive the clock.
        if(m_tickAudioSource != null)
        {
            Destroy(m_tickAudioSource.gameObject);
            m_tickAudioSource = null;
        }
    }

    public void Setup(StageAsset stageAsset)
    {
        // A missing asset leaves the previous limit and the bar unchanged.
        if(!stageAsset)
        {
            return;
        }
        // E.g. 2 minutes and 30 seconds gives 150 seconds.
        m_totalTimeInSeconds = stageAsset.timeLineDurationInMinutes * 60f + stageAsset.timeLineDurationInSeconds;
        float timeRemainingInSeconds = m_totalTimeInSeconds - m_currentTimeInSeconds;
        if(timeRemainingInSeconds < 0)
        {
            timeRemainingInSeconds = 0;
        }
        // Refreshes the bar from the new limit with the same remaining-fraction formula Update
        // uses, e.g. 150 total and 30 elapsed gives 0.8.
        m_timeProgressBar.SetValue(Mathf.Clamp01(timeRemainingInSeconds / m_totalTimeInSeconds), true);
    }

    public void Update() // Unity function
    {
        switch(m_state)
        {
            case State.Active :
                // Counts world time, so the clock stops while the world is paused (intro pages, menus).
                m_currentTimeInSeconds += Time.deltaTime * InGameWorld.TimeScale;
                // Elapsed is capped at the limit. While a modal or market window is open the end
                // check is skipped, and it is retried on each later frame whose added time exceeds
                // the limit again.
                if(m_currentTimeInSeconds > m_totalTimeInSeconds)
                {
                    m_currentTimeInSeconds = m_totalTimeInSeconds;
                    if(CommonMenuWindow.ModalWindowsActive==false && InGameRoot.Instance.m_marketAccessWindow.gameObject.activeSelf==false)
                    {
                        // With market access and harvested crops, the stage waits in Selling while
                        // the leftover harvest is sold; otherwise it finishes at once, closes
                        // windows and shows the times-up banner.
                        if(InGameRoot.Instance.m_stageAsset.m_marketAccessEnabled && InGameRoot.Instance.HasHarvestedCrops())
                        {
                            m_state = State.Selling;
                            InGameRoot.Instance.m_marketAccessWindow.SellRemainingHarvestedCrops();
                            InGameRoot.Instance.m_marketAccessToolBar.End();
                        }
                        else
                        {
                            m_state = State.Finished;
                            InGameRoot.Instance.ForceCloseAllWindowsForEndOfStage();
                            InGameRoot.Instance.m_timesUpBanner.ShowWindow(true);
                        }
                    }
                }
                float timeRemainingInSeconds = m_totalTimeInSeconds - m_currentTimeInSeconds;
                if(timeRemainingInSeconds < 0)
                {
                    timeRemainingInSeconds = 0;
                }
                m_timeProgressBar.SetValue(Mathf.Clamp01(timeRemainingInSeconds / m_totalTimeInSeconds), false);

                if(timeRemainingInSeconds > 0)
                {
                    // Starts the looping tick on the first frame with more than zero and at most
                    // 10 seconds left; the null check keeps it from creating a new source every
                    // frame.
                    if(timeRemainingInSeconds <= TICK_TIME_REMAINING)
                    {
                        if(m_tickAudioSource == null)
                        {
                            m_tickAudioSource = AudioManager.Instance.Play(m_tickAudioClip, transform, true, 1f, 1f);
                        }
                    }
                }
                else if(m_tickAudioSource!=null)
                {
                    Destroy(m_tickAudioSource.gameObject);
                    m_tickAudioSource = null;
                }
                break;
            case State.Selling :
                // Re-activate the clock once the end of stage sale window has closed
                if(InGameRoot.Instance.m_stageAsset.m_marketAccessEnabled && InGameRoot.Instance.m_marketAccessWindow.isEndWindowOpened == false)
                {
                    m_state = State.Active;
                }
                break;
            // Nothing in this class leaves Finished.
            case State.Finished :
                break;
        }
    }

    #endregion Common

    #endregion Base
}
