/*
 * Holds one stage's tuning data as a Unity asset. It covers timeline years and duration, resource
 * limits, crops, random events, soil, job, water and camera settings, and which game systems are
 * enabled. Gameplay code reads most of these public fields directly. The two timeline durations
 * are private serialized fields exposed through properties, which double them while the saved user
 * data has the extended timer flag set. Barrel resource limits are looked up by resource type with
 * a default of 100, either through the static helper, which accepts a null asset, or through the
 * instance wrapper.
 */
using UnityEngine;

public class StageAsset : ScriptableObject
{
    public float timeLineDurationInMinutes
    {
        get
        {
            // Example: a stored 3 minutes reads as 6 while the extended timer is on; the stored
            // field itself never changes.
            return (ExtendedTimerOn()) ? m_timeLineDurationInMinutes * 2f : m_timeLineDurationInMinutes;
        }
    }

    /// <summary>
    /// Same doubling as the minutes property, e.g. the default 60 seconds reads as 120 with the
    /// extended timer on.
    /// </summary>
    public float timeLineDurationInSeconds
    {
        get
        {
            return (ExtendedTimerOn()) ? m_timeLineDurationInSeconds * 2f : m_timeLineDurationInSeconds;
        }
    }

    /// <summary>
    /// Scans the pairs in array order and returns the first whose type matches. A null asset, a
    /// null array or no match all give 100. Being static lets callers pass an asset that may be
    /// null.
    /// </summary>
    public static float GetMaxResourceValueForBarrel(StageAsset stageAsset, WorldResources.ResourceType resourceType)
    {
        float maxResourceValue = 100f;

        if (stageAsset != null && stageAsset.m_maxBarrelResources != null)
        {
            foreach (WorldResources.TypeValuePair pair in stageAsset.m_maxBarrelResources)
            {
                if (pair.m_type == resourceType)
                {
                    maxResourceValue = pair.m_value;
                    break;
                }

            }
        }

        return maxResourceValue;
    }

    public float GetMaxResourceValueForBarrel(WorldResources.ResourceType resourceType)
    {
        return StageAsset.GetMaxResourceValueForBarrel(this, resourceType);
    }

    /// <summary>
    /// Reads the flag from the saved user data on every call, so toggling it changes both durations
    /// at once. Going through StorageManager.Instance may create a StorageManager object if none
    /// exists yet.
    /// </summary>
    private bool ExtendedTimerOn()
    {
        if (StorageManager.Instance != null)
        {
            StorageManager.UserData userData = StorageManager.Instance.GetUserData();

            if (userData != null)
                return userData.m_extendedTimer;
        }

        return false;
    }
    
    public Global.RotundaFeedTheWorldTimePhase m_timePhase;

    public int m_timeLineStartYear = 2013;
    public int m_timeLineEndYear = 2020;
    [SerializeField]
    private float m_timeLineDurationInMinutes = 0f;
    [SerializeField]
    private float m_timeLineDurationInSeconds = 60f;

    // Public.
    public int m_moneyPerUnit = 2500;

    public WorldResources.TypeValuePair[] m_startingResources;
    public WorldResources.TypeValuePair[] m_maxBarrelResources;
    public WorldResources.TypeValuePair[] m_standAloneResources;

    public Crop.CropInfo[] m_availableCrops;

    public RandomEvent.EventType[] m_randomEvents;

    public int m_maxFarmFoodUnits = 50;
    public int m_maxWorldFoodUnits = 50;
    public int m_maxWaterUnits = 100;

    public float m_soilHealthOnPlantNone;
    public float m_soilHealthOnPlantStandard;
    public float m_soilHealthOnPlantBest;
    public float m_soilHealthMissedWarning;
    public float m_soilHealth4RFail;
    public float m_soilHealth4RSuccess;
    public float m_soilHealthOverApplyingNutrients;

    public float m_jobsOnCropSeeding;
    public float m_jobsOnCropHarvesting;
    public float m_jobsOnWatering;
    public float m_jobsOnApplyNutrients;
    public float m_jobsDecreaseRate;
    public float m_jobsMinimum;

    public float m_waterRefillMax = 60f;
    public float m_waterRefillRate = 1f;
    public float m_waterEventDelay = 45;
    public float m_waterUseRate = 1f;
    public float m_waterPenaltyRate = 1f;
    public float m_waterFloodedReturnToNormalRate = 0.5f;

    public float m_replaceNutrientsRate = 100f;

    public Vector3 m_cameraBoundsPosition = new Vector3(0, 0, 0);
    public Vector3 m_cameraBoundsSize = new Vector3(100, 20, 100);

    public float m_cameraMinZoomDistance = 80f;
    public float m_cameraMaxZoomDistance = 120f;
    public float m_cameraMinZoomAngle = 20f;
    public float m_cameraMaxZoomAngle = 14f;

    public Market.MarketInfo m_marketInfo;

    public InGameStageIntroductionWindow.PageInfo[] m_introductionPages;

    public bool m_waterEnabled = true;
    public bool m_nutrientsEnabled = true;
    public bool m_worldFoodEnabled = true;
    public bool m_marketAccessEnabled = true;

    public float m_nutrientsPaintRadiusScale = 1f;
}
