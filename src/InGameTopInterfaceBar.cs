/*
 * Drives the in-game top bar. Awake shows the player's name, and Setup binds a stage asset that
 * configures the year, flag, clock and water gauge and records the gauge's default geometry.
 * Update then grows the water gauge when the water capacity rises, tracks the level marker and
 * drain particles, and pulls food progress from the server data. External callers push water and
 * money values through SetWaterUnits and SetMoney.
 */
using System;
using UnityEngine;

public class InGameTopInterfaceBar : Base
{
    public UILabel m_playerNameLabel;
    public UISprite m_flagSprite;

    public NumberTally m_moneyLabel;
    public ProgressBar m_globalFoodProductionProgressBar;
    public ProgressBar m_waterProgressBar;
    public UISprite m_waterProgressBarBackground;
    public InGameClock m_clock;
    public UILabel m_yearLabel;

    public UISprite m_waterLevelMarkerSprite;
    public Vector3 m_waterGaugeOffset;
    public ParticleSystem m_waterGaugeDrainParticleSystem;

    int m_maxWaterUnits;
    float m_defaultWaterBarHeight;
    float m_defaultWaterBackgroundHeight;
    Vector3 m_defaultWaterProgressBarFillPosition;

    /// <summary>
    /// Vector3.one is only the first comparison value, before any gauge position has been recorded.
    /// </summary>
    Vector3 m_lastWaterGaugePosition = Vector3.one;

    /// <summary>
    /// Starts at 0, so the first Update after Setup always applies the scaling branch, since the
    /// scale is 1 or more there.
    /// </summary>
    float m_previousWaterScale;

    StageAsset m_stageAsset;

    public override void Awake()
    {
        base.Awake();

        StorageManager.UserData userData = StorageManager.Instance.GetUserData();
        m_playerNameLabel.text = userData.DisplayName;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Update does nothing until this has bound a stage asset, so a missing asset leaves the bar
    /// idle.
    /// </summary>
    public void Setup(StageAsset stageAsset)
    {
        if (!stageAsset)
        {
            return;
        }

        m_stageAsset = stageAsset;

        m_yearLabel.text = Global.GetYearForTimePhase(m_stageAsset.m_timePhase).ToString();

        m_flagSprite.spriteName = "flag_" + Game.Instance.RotundaLocation.ToString().ToLower();

        m_maxWaterUnits = (int)stageAsset.m_waterRefillMax;

        if (m_stageAsset.m_waterEnabled == false)
        {
            m_waterProgressBar.gameObject.SetActive(false);
        }
        
        if (m_stageAsset.m_worldFoodEnabled == false)
        {
            m_globalFoodProductionProgressBar.transform.parent.gameObject.SetActive(false);
        }

        m_globalFoodProductionProgressBar.transform.parent.gameObject.SetActive(false);

        m_clock.Setup(stageAsset);

        // These are captured before any rescaling, so Update always scales from the original sizes
        // and never compounds them.
        m_defaultWaterBarHeight = m_waterProgressBar.BarLength;
        m_defaultWaterBackgroundHeight = m_waterProgressBarBackground.height;
        m_defaultWaterProgressBarFillPosition = m_waterProgressBar.m_fillSprite.transform.localPosition;
    }

    public void Update()
    {
        if (m_stageAsset == null)
            return;

        if (InGameWorld.Instance != null)
        {
            // The added capacity is taken as a ratio of the stage maximum. For example, a maximum
            // of 100 plus an increase of 50 gives a scale of 1.5.
            float scale = (m_stageAsset.m_waterRefillMax + InGameWorld.m_investmentWaterQuantityMaxIncrease) / m_stageAsset.m_waterRefillMax;

            if (m_previousWaterScale != scale)
            {
                m_previousWaterScale = scale;

                m_maxWaterUnits = (int)(m_stageAsset.m_waterRefillMax * scale);

                m_waterProgressBar.BarLength = m_defaultWaterBarHeight * scale;

                // The fill sprite is shifted down by the extra length (for example, a 200 bar at
                // scale 1.5 moves down by 100), so the bar grows downward rather than past its
                // top.
                m_waterProgressBar.m_fillSprite.transform.localPosition = m_defaultWaterProgressBarFillPosition - new Vector3(0, (m_defaultWaterBarHeight * scale - m_defaultWaterBarHeight), 0);

                float backgroundHeight = m_defaultWaterBackgroundHeight + ((m_defaultWaterBarHeight * scale) - m_defaultWaterBarHeight);
                m_waterProgressBarBackground.height = (int)backgroundHeight;
            }

            // The top edge of the fill sprite gives the current water level, and the marker
            // follows it.
            Vector3 nextGaugePosition = m_waterProgressBar.m_fillSprite.transform.localPosition + new Vector3(0, m_waterProgressBar.m_fillSprite.height, 0);
            m_waterLevelMarkerSprite.transform.localPosition = nextGaugePosition + m_waterGaugeOffset;

            // A level below last frame's level means water is draining, so particles emit just
            // above the surface. Any rise or steady level stops them.
            if (nextGaugePosition.y < m_lastWaterGaugePosition.y)
            {
                if(m_waterGaugeDrainParticleSystem.GetEmissionEnabled() == false)
                    m_waterGaugeDrainParticleSystem.EnableEmission(true);

                m_waterGaugeDrainParticleSystem.transform.localPosition = nextGaugePosition + new Vector3(0, 10, 0);
            }
            else
            {
                if (m_waterGaugeDrainParticleSystem.GetEmissionEnabled() == true)
                    m_waterGaugeDrainParticleSystem.EnableEmission(false);
            }

            m_lastWaterGaugePosition = nextGaugePosition;

            NetworkManager.ServerDataOnClient syncData = NetworkManager.Instance.GetServerDataOnClient();
            // Food progress comes from the server's data for this stage's time phase, not from
            // local state.
            NetworkManager.TimePhaseData timePhaseData = syncData.GetTimePhaseData(m_stageAsset.m_timePhase);
                        
            m_globalFoodProductionProgressBar.SetValue(timePhaseData.m_foodProductionProgress, false);
        }
    }

    public void SetWaterUnits(float units)
    {
        // Sets the bar to a fraction of the world's water limit. For example, 30 units of 120
        // fills it to 0.25.
        float val = units / InGameWorld.Instance.WaterLimit;

        m_waterProgressBar.SetValue(val, false);
    }

    public void SetMoney(int money)
    {
        m_moneyLabel.SetValue(money, false);
    }
}
