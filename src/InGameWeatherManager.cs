/*
 * Runs a stage's water supply and its single rainstorm. Each frame Update mirrors the water level
 * to the top bar and keeps the rain emitter at a fixed offset from the camera. Once water first
 * hits zero it starts a storm countdown. When the countdown ends and no crop group is busy, rain
 * refills the water, and the whole loop stops for good after that one rainfall. Setup must run
 * first: it loads the stage's limits and rate, fills the water and hides the rain.
 */
using UnityEngine;

public class InGameWeatherManager : Base
{
    public const float WATER_PERCENT_PER_STORM = 1f;
    public const float STORM_DELAY = 15f;
    public const float TIME_REMAINING_WATER_INVESTMENTS = 90f;
    public const float RAIN_DELAY = 2f;

    [SerializeField]
    private ParticleSystem m_rainParticleSystem;
    [SerializeField]
    private ParticleSystem m_rainSplashParticleSystem;
    
    [SerializeField]
    private Transform m_worldCamera;

    private float m_waterAmount;
    private float m_waterRefillRate;
    private float m_waterLimit;
    private float m_stormFrequency;
    private float m_timeTillStorm;
    private float m_stormDuration;
    private bool m_raining;
    private int m_maxWaterUnits;
    private bool m_hasRunOut;

    private bool m_hasRained;

    /// <summary>
    /// Value between 0 and water limit.
    /// </summary>
    public float WaterAmount
    {
        get
        {
            return m_waterAmount;
        }
        set
        {
            // Clamps to 0 through the current limit, including any investment increase, then
            // pushes the clamped value to the top bar when the root exists.
            m_waterAmount = Mathf.Clamp(value, 0, WaterLimit);

            if (InGameRoot.Instance != null) InGameRoot.Instance.m_topInterfaceBar.SetWaterUnits(m_waterAmount);
        }
    }

    // Returns the percentage of water already filled.
    public float WaterPercentage
    {
        get
        {
            // Reports 1 (full) when the limit is zero, which avoids a division by zero.
            return WaterLimit > 0 ? m_waterAmount / WaterLimit : 1;
        }
    }

    public float WaterLimit
    {
        get
        {
            // The stage's base limit plus the investment bonus, so buying capacity raises the cap
            // without altering the stored base.
            return m_waterLimit + InGameWorld.m_investmentWaterQuantityMaxIncrease;
        }
    }

    private Light m_envLight;
    private float m_originalLightIntensity;
    
    public override void Awake()
    {
        base.Awake();

        if (m_worldCamera != null)
        {
            // Stores the rain emitter's offset from the camera at startup; Update adds it back
            // each frame so the rain follows the view.
            m_cachedRainOffset = m_rainParticleSystem.transform.position - m_worldCamera.position;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (InGameRoot.Instance != null && InGameRoot.Instance.m_topInterfaceBar != null)  InGameRoot.Instance.m_topInterfaceBar.SetWaterUnits(m_waterAmount);
        // After the single rainfall, everything below is skipped: timers stop and water no longer
        // refills.
        if (m_hasRained) return;

        if (m_worldCamera != null)
        {
            m_rainParticleSystem.transform.position = m_worldCamera.position + m_cachedRainOffset;
        }

        if (InGameRoot.Instance.m_stageAsset.m_waterEnabled)
        {
            // Updating Water Storm Calculations
            var deltaTime = Time.deltaTime * InGameWorld.TimeScale;
            m_timeTillStorm -= deltaTime;
            m_stormDuration = Mathf.Max(m_stormDuration - deltaTime, 0);

            if (!m_hasRunOut)
            {
                // Only the first drop to zero or below triggers the modal and the countdown,
                // because nothing shown sets m_hasRunOut back to false.
                m_hasRunOut = m_waterAmount <= 0;
                m_hasRained = false;
                if (m_hasRunOut)
                {
                    InGameRoot.Instance.m_rainWindow.ShowOutOfWaterModal();
                    m_waterPainFelt = true;
                    m_timeTillStorm = InGameWeatherManager.STORM_DELAY;
                } 
            }
        }

        if (m_timeTillStorm <= 0 && m_hasRunOut)
        {
            if (AllowToRain())
            {
                // The duration is the time to refill a whole limit at the base rate. For example,
                // a limit of 100 at rate 5 gives 20 seconds.
                m_stormDuration = WaterLimit * InGameWeatherManager.WATER_PERCENT_PER_STORM / m_waterRefillRate;
                m_timeTillStorm = m_stormFrequency;
                MakeItRain();
            }
            else
            {
                // A crop group is busy, so the check is retried after two scaled seconds instead
                // of waiting a full storm interval.
                m_timeTillStorm = 2;
            }
        }

        if (m_stormDuration > 0)
        {
            // We are raining
            if (m_raining)
            {
                // Scales the rate by total limit over base limit so an increased cap still fills
                // in the same time. With base 100, a bonus of 50 and rate 5, it refills 7.5 per
                // second and reaches 150 in 20 seconds.
                var refillAmount = m_waterRefillRate * (Time.deltaTime * InGameWorld.TimeScale) * (WaterLimit / m_waterLimit);
                WaterAmount = Mathf.Min(m_waterAmount + refillAmount, WaterLimit);

                // Once we reach 100% water, we immediately stop.
                if (m_waterAmount >= WaterLimit)
                {
                    m_hasRained = true;
                    StopTheRain();
                }
            }
        }
        else if (m_raining)
        {
            m_hasRained = true; //only allow one rain fall per stage
            StopTheRain();
        }
    }

    /// <summary>
    /// Setups up the weather system.
    /// </summary>
    /// <param name="stageAsset">Stage asset.</param>
    public void Setup(StageAsset stageAsset)
    {
        m_waterLimit = stageAsset.m_waterRefillMax;
        m_waterRefillRate = stageAsset.m_waterRefillRate;
        WaterAmount = WaterLimit;
        m_stormFrequency = stageAsset.m_waterEventDelay;
        m_timeTillStorm = 0;
        m_maxWaterUnits = stageAsset.m_maxWaterUnits;
        StopTheRain();
    }

    /// <summary>
    /// Makes it rain.
    /// </summary>
    public void MakeItRain()
    {
        m_raining = true;
        m_rainParticleSystem.gameObject.SetActive(true);
        m_rainSplashParticleSystem.gameObject.SetActive(true);
        InGameRoot.Instance.m_rainWindow.ShowRainingModal();

        // Finds and caches the first Light in the scene once, then dims it to a quarter while
        // raining. StopTheRain restores the saved intensity.
        if (m_envLight == null) m_envLight = FindObjectOfType<Light>();

        if (m_envLight != null)
        {
            m_originalLightIntensity = m_envLight.intensity;
            m_envLight.intensity *= 0.25f;
        }
    }

    /// <summary>
    /// Stops the rain.
    /// </summary>
    public void StopTheRain()
    {
        m_raining = false;
        m_rainParticleSystem.gameObject.SetActive(false);
        m_rainSplashParticleSystem.gameObject.SetActive(false);

        // Before the first rain no light is cached, so Setup's call leaves lighting untouched.
        if (m_envLight != null) m_envLight.intensity = m_originalLightIntensity;
    }

    /// <summary>
    /// Returns false while any world object group is seeding, harvesting, removing crops or
    /// awaiting sale. With no groups present, it returns true.
    /// </summary>
    public bool AllowToRain()
    {
        var objGroup = FindObjectsOfType<WorldObjectGroup>();
        if (objGroup != null && objGroup.Length > 0)
        {
            for (int i = 0; i < objGroup.Length; i++)
            {
                var obj = objGroup[i];
                if (obj != null)
                {
                    if (obj.isSeeding || obj.CurrentState == WorldObjectGroup.State.HarvestingCrops || obj.CurrentState == WorldObjectGroup.State.RemovingCrops || obj.CurrentState == WorldObjectGroup.State.AwaitingSale)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    private bool m_waterPainFelt;
    public bool HasFeltWaterPain { get { return m_waterPainFelt; } set { m_waterPainFelt = value; } }

    private Vector3 m_cachedRainOffset;
}
