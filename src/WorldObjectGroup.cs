/*
 * Runs a field made of several child plots as one unit, taking it from empty land through seeding,
 * growing, harvesting and clearing back to empty. Update advances one State each frame and, in
 * parallel, a soil-nutrient warning state, while also draining or restoring water. It then
 * refreshes the pulsing ground warning and the pop-up status icon. PlantCrop and HarvestCrop fill
 * m_objectsRemaining with every child, and the matching state then hands one child per timer
 * interval to its Crop. The group moves on once no child crop is still growing or harvesting. The
 * water level, m_cropInfo, m_state and the timers are shared by all of these paths.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class WorldObjectGroup : WorldObject
{
	/// <summary>
	/// Lifecycle of the whole field: Idle only ever leads to GrowingCrops (via PlantCrop),
	/// GrowingCrops to FinishedGrowingCrops, FinishedGrowingCrops to HarvestingCrops (via
	/// HarvestCrop), then RemovingCrops and back to Idle. Nothing in this class sets AwaitingSale.
	/// </summary>
	public enum State
	{
		Idle,
		GrowingCrops,
		FinishedGrowingCrops,
		AwaitingSale,
		HarvestingCrops,
		RemovingCrops,
	}

	/// <summary>
	/// Second track, independent of State: TimeToApplyNutrients opens a 10 second window,
	/// FailedToApplyNutrientsOnTime records a missed window, and TimeForReplenishment is set after
	/// clearing a field planted with no nutrient practice.
	/// </summary>
	public enum SoilNutrientsState
	{
		NotRequired,
		TimeToApplyNutrients,
		FailedToApplyNutrientsOnTime,
		TimeForReplenishment,
	}

	/// <summary>
	/// Children carrying a WorldObject component, sorted by GameObject name in Awake; that order is
	/// the order of seeding, harvesting and water damage.
	/// </summary>
	List<WorldObject> m_worldObjects = new List<WorldObject>();
	State m_state = State.Idle;
	string m_growingCropsStageName = string.Empty;
	/// <summary>
	/// Countdown to the next child being seeded or harvested; it is reloaded by adding
	/// m_timerInterval so that overshoot from a long frame carries into the next step.
	/// </summary>
	float m_timer = 0.0f;
	/// <summary>
	/// Counts down in 0.5 second steps while water is out of range; each expiry charges a water
	/// penalty and damages one child.
	/// </summary>
	float m_damageCropsTimer = 0.5f;
	const float WATER_DAMAGE_RATE = 1.0f;
	const float WATER_DAMAGE_INTERVAL = 0.5f;
	/// <summary>
	/// Counts down in 2 second steps while water is in range; each expiry grants WATER_BONUS_RATE
	/// to the world water quantity.
	/// </summary>
	float m_bonusCropsTimer = 2.0f;
	const float WATER_BONUS_RATE = 5.0f;
	const float WATER_BONUS_INTERVAL = 2.0f;
	/// <summary>
	/// Seconds between children in the current pass: m_timeBetweenGrowing while planting,
	/// m_timeBetweenHarvesting while harvesting.
	/// </summary>
	float m_timerInterval = 0.0f;
	/// <summary>
	/// Elapsed time since the last PlantCrop or HarvestCrop, compared against m_totalTime to time
	/// the random event and to compute stage progress.
	/// </summary>
	float m_currentTime = 0.0f;
	/// <summary>
	/// Expected length of the whole growing pass, set when the first child is seeded: interval
	/// times child count plus that child's stage time.
	/// </summary>
	float m_totalTime = 0.0f;
	Crop.CropInfo m_cropInfo = null;
	public UISprite m_statusIcon = null;
	UISprite m_warningIndicator = null;
	public float m_startWater = 50.0f;
	public float m_maxWater = 100.0f;
	public Vector2 m_warningIndicatorSize = Vector2.one;
	public float m_warningIndicatorPixelScale = 0.06f;
	/// <summary>
	/// Queue of children still waiting to be seeded or harvested; index 0 is always taken next.
	/// </summary>
	List<WorldObject> m_objectsRemaining = new List<WorldObject>();
	SoilNutrientsState m_soilNutrientsState = SoilNutrientsState.NotRequired;
	float m_soilNutrientsWastedTime = 0.0f;

	// soil nutrients
	float m_soilNutrientsRequiredWarningTimer = 0.0f;
	/// <summary>
	/// Kept alongside the warning timer so GetSoilNutrientsProgress can report the fraction of the
	/// window left.
	/// </summary>
	float m_soilNutrientsRequiredWarningDuration = 0.0f;
	float m_soilNutrientsRequiredTimer = 0.0f;
	float m_soilNutrientsRequiredInterval = 0.0f;
	/// <summary>
	/// Number of nutrient prompts still to come in this planting; it is at most 1, and only for
	/// Best practice on crops with a second application.
	/// </summary>
	int m_soilNutrientsRequiredCount = 0;
	/// <summary>
	/// Lets UpdateStateGrowingCrops compute m_totalTime and schedule nutrients only once per
	/// planting, on the first child seeded.
	/// </summary>
	bool m_plantedFirstCrop = false;

	public UIPanel m_perGroupWorldInterface = null;
	public bool m_diseasedCrop = false;
	public float m_eventDamage = 0.0f;
	bool m_largeStatusIconEnabled = true;
	public Crop.CropType[] m_cropAvailableAtThisLocation = null;
	public bool isSeeding { get { return m_isSeeding; } }

	Crop.SoilNutrientsPractice m_soilNutrientsPractice = Crop.SoilNutrientsPractice.None;
	/// <summary>
	/// Child that the next water-damage tick will hit. It only moves forward, so once it passes the
	/// last child no child is damaged until PlantCrop resets it to 0.
	/// </summary>
	int m_lastCropDamagedIndex = 0;

	InGameCropMenu m_cropMenu = null;

	UISprite m_statusIconSprite = null;
	StatusIconType m_statusIconType = StatusIconType.None;
	Global.VisibilityState m_statusIconVisibilityState = Global.VisibilityState.Hidden;
	float m_localTimeScale = 1.0f;

	/// <summary>
	/// Stays true once set; only UpdateStateGrowingCrops writes it, and this class never resets it.
	/// </summary>
	bool m_hasTriggeredRandomEvent = false;

    /// <summary>
    /// Static so the shared throttle spans every group: when many fields seed on the same frame,
    /// the plant sound plays at most once per 0.1 real seconds.
    /// </summary>
    static float m_lastPlantAudioClipTimeStamp = 0;
    static float m_lastHarvestAudioClipTimeStamp = 0;

    /// <summary>
    /// True from PlantCrop until a timer tick finds the seeding queue empty.
    /// </summary>
    bool m_isSeeding = false;

	/// <summary>
	/// Which large icon floats above the field. UpdateStatusIcon picks one per frame in the order
	/// Harvest, Nutrients, Water, Plant.
	/// </summary>
	public enum StatusIconType
	{
		None,
		Harvest,
		Water,
		Nutrients,
		Plant
	}

	/// <summary>
	/// Gathers the child plots and clones four shared UI prototypes (ground warning, notification
	/// pointer, crop menu, status icon), so that each group owns its own instance of each.
	/// </summary>
	public override void Awake()
    {
		base.Awake();
        m_selectable = gameObject.GetComponent<Selectable>();
		m_state = State.Idle;
		m_worldObjectResources = gameObject.GetComponent<WorldObjectResources>();
		if (m_worldObjectResources == null)
		{
			m_worldObjectResources = gameObject.AddComponent<WorldObjectResources>();
		}

		m_worldObjects.Clear();
		// GetComponentsInChildren includes this object's own Transform, which the check below
		// skips so the group never lists itself as a child.
		foreach (Transform t in gameObject.GetComponentsInChildren<Transform>().OrderBy(t => t.name))
		{
			if (t == transform)
			{
				continue;
			}

			WorldObject worldObject = t.gameObject.GetComponent<WorldObject>();
			if (worldObject != null)
			{
				m_worldObjects.Add(worldObject);
			}
		}

		// Setup warning indicator
		GameObject obj = (GameObject)Object.Instantiate(InGameWorld.Instance.m_groundWarningIndicator.gameObject);
		if (obj != null)
		{
			obj.transform.parent = InGameWorld.Instance.m_groundWarningIndicator.transform.parent;
			obj.transform.position = transform.position;
			m_warningIndicator = obj.GetComponent<UISprite>();
			m_warningIndicator.pixelToWorldScale = m_warningIndicatorPixelScale;
			m_warningIndicator.width = (int)m_warningIndicatorSize.x;
			m_warningIndicator.height = (int)m_warningIndicatorSize.y;
			m_warningIndicator.gameObject.SetActive(false);
		}

		// Setup notification pointer
		obj = (GameObject)Object.Instantiate(InGameRoot.Instance.m_notificationPointer.gameObject);
		if (obj != null)
		{
			obj.transform.parent = InGameRoot.Instance.m_notificationPointer.transform.parent;
			obj.transform.position = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			InGameNotificationPointer notificationPointer = obj.GetComponent<InGameNotificationPointer>();
			notificationPointer.TargetWorldObject = this;
			notificationPointer.gameObject.SetActive(true);
		}

        // Setup crop menu
        obj = (GameObject)Object.Instantiate(InGameRoot.Instance.m_cropMenu.gameObject);
        if (obj != null)
        {
            obj.transform.parent = InGameRoot.Instance.m_cropMenu.transform.parent;
            obj.transform.position = Vector3.zero;
            m_cropMenu = obj.GetComponent<InGameCropMenu>();
            var t = m_cropMenu.gameObject.transform;
            var s = new Vector3(0.75f, 0.75f, 1.0f);
            m_cropMenu.DefaultLocalScale = s;
            t.localScale = s;
            m_cropMenu.Show(this);
        }

        // Setup status icon sprite
		obj = (GameObject)Object.Instantiate(InGameWorld.Instance.m_worldObjectGroupStatusIconPrefab.gameObject);
		if (obj != null)
		{
            obj.transform.parent = this.transform;
			m_statusIconSprite = obj.GetComponent<UISprite>();
			m_statusIconSprite.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
			m_statusIconSprite.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			m_statusIconSprite.gameObject.SetActive(false);
			m_statusIconVisibilityState = Global.VisibilityState.Hidden;
		}

		// Setup per group world interface
		if (m_perGroupWorldInterface != null)
		{
			// The per-group arrows start invisible; ShowFourRArrows fades them in and out.
			m_perGroupWorldInterface.alpha = 0.0f;
		}
	}

	public override void Start()
    {
		base.Start();
		// Start runs after every Awake, so the resources component added there already exists.
		// Later plantings and clearings reset water to 50 instead of m_startWater.
		m_worldObjectResources.SetValue(WorldObjectResources.ResourceType.Water, m_startWater);
	}

	public override void OnDestroy()
    {
		base.OnDestroy();
	}
	
	public void Update()
    {
		// Harvesting and removal ignore the world time scale, so they run at real speed scaled
		// only by the local factor; every other state follows InGameWorld.TimeScale.
		m_currentTime += Time.deltaTime * (m_state == State.HarvestingCrops || m_state == State.RemovingCrops ? 1.0f : InGameWorld.TimeScale) * m_localTimeScale;

        switch (m_state)
        {
		case State.GrowingCrops:
			UpdateStateGrowingCrops();
			break;

		case State.FinishedGrowingCrops:
			UpdateStateFinishedGrowingCrops();
			break;

		case State.AwaitingSale:
			break;

		case State.HarvestingCrops:
			UpdateStateHarvestingCrops();
			break;

		case State.RemovingCrops:
			UpdateStateRemovingCrops();
			break;
		}

		switch (m_soilNutrientsState)
		{
		case SoilNutrientsState.NotRequired:
			break;

		case SoilNutrientsState.TimeToApplyNutrients:
			// The player has 10 scaled seconds (set in UpdateStateGrowingCrops) to respond. On
			// expiry, a soil-health penalty effect is shown and every child turns one good crop
			// bad.
			m_soilNutrientsRequiredWarningTimer -= Time.deltaTime * InGameWorld.TimeScale * m_localTimeScale;
			if (m_soilNutrientsRequiredWarningTimer <= 0.0f)
			{
				m_soilNutrientsRequiredWarningTimer = 0.0f;
				m_soilNutrientsState = SoilNutrientsState.FailedToApplyNutrientsOnTime;

				// Damage the crops
				StageAsset stageAsset = InGameRoot.Instance.m_stageAsset;
				InGameRoot.Instance.m_resourceEffectManager.StartEffectFromWorldPosition(
					transform.position,
					WorldResources.ResourceType.Environment_SoilHealth,
					stageAsset.m_soilHealthMissedWarning);
				TurnGoodGrowingCropsBad(1);
			}
			break;

		case SoilNutrientsState.FailedToApplyNutrientsOnTime:
			break;

		case SoilNutrientsState.TimeForReplenishment:
			break;
		}

		if (m_worldObjectType == WorldObject.WorldObjectType.Crop || m_worldObjectType == WorldObject.WorldObjectType.EmptyLandPlot)
		{
			float wateringAmount = m_worldObjectResources.GetValue(WorldObjectResources.ResourceType.Water);
			// Water above the midpoint of 50 drains back toward it at the stage's flood return
			// rate, so over-watering wears off on its own. This drain does not use
			// m_localTimeScale, and it does not clamp at 50.
			if (wateringAmount > 50.0f)
			{
				// Return back to normal
				StageAsset stageAsset = InGameRoot.Instance.m_stageAsset;
				wateringAmount -= stageAsset.m_waterFloodedReturnToNormalRate * (Time.deltaTime * InGameWorld.TimeScale);
				m_worldObjectResources.SetValue(WorldObjectResources.ResourceType.Water, wateringAmount);
			}
		}

		UpdateWarningIndicator();
		UpdateStatusIcon();
    }

	/// <summary>
	/// Per-frame work while planting and growing: consume water, seed the next queued child, detect
	/// completion, schedule the nutrient prompt, apply water bonus or damage, and try the random
	/// event.
	/// </summary>
	void UpdateStateGrowingCrops()
	{
		StageAsset stageAsset = InGameRoot.Instance.m_stageAsset;

		float wateringAmount = m_worldObjectResources.GetValue(WorldObjectResources.ResourceType.Water);
        // Example: with a modified use of 2 per second and both scales at 1, water falls from 50
        // to 40 after 5 seconds. It is then clamped to the range 0 to m_maxWater.
        float cost = InGameWorld.Instance.ModifyWaterCropConsumptionRate(m_cropInfo.m_waterUsePerSecond, this);
		wateringAmount -= cost * (Time.deltaTime * InGameWorld.TimeScale * m_localTimeScale);
		if (wateringAmount < 0.0f)
		{
			wateringAmount = 0.0f;
		}
		if (wateringAmount > m_maxWater)
		{
			wateringAmount = m_maxWater;
		}
		m_worldObjectResources.SetValue(WorldObjectResources.ResourceType.Water, wateringAmount);

		m_timer -= Time.deltaTime * InGameWorld.TimeScale * m_localTimeScale;
		// Because PlantCrop sets m_timer to 0, the first child is seeded on the very first frame.
		// For instance, with a 0.5 second interval and 4 children, seeding happens at 0, 0.5, 1.0
		// and 1.5 seconds.
		if (m_timer <= 0.0f)
		{
			m_timer += m_timerInterval;

			if (m_objectsRemaining.Count > 0)
            {
				WorldObject worldObject = m_objectsRemaining[0];
				m_objectsRemaining.RemoveAt(0);

				worldObject.ChangeToStage(m_growingCropsStageName);
				worldObject.SetCropInfo(m_cropInfo);
				worldObject.Crop.StartGrowing(m_soilNutrientsPractice);

                if (Mathf.Abs(Time.realtimeSinceStartup - m_lastPlantAudioClipTimeStamp) > 0.1f)
                {
                    m_lastPlantAudioClipTimeStamp = Time.realtimeSinceStartup;
                    AudioManager.Instance.Play(InGameWorld.Instance.m_plantCropAudioClip, null, false, 1.0f, 1.0f);
                }

				InGameRoot.Instance.m_resourceEffectManager.StartEffectFromWorldPosition(
					worldObject.transform.position,
					WorldResources.ResourceType.Economic_Jobs,
					stageAsset.m_jobsOnCropSeeding);

				if (!m_plantedFirstCrop)
				{
					m_plantedFirstCrop = true;
					// Example: an interval of 1, 4 children and a stage time of 20 give a
					// m_totalTime of 24, and a Best-practice nutrient prompt 12 seconds after the
					// first seeding.
					m_totalTime = m_timerInterval * m_worldObjects.Count + worldObject.GetStageTotalTime();

					m_soilNutrientsRequiredTimer = 0.0f;
					m_soilNutrientsRequiredCount = 0;
					if (stageAsset.m_nutrientsEnabled && m_soilNutrientsPractice == Crop.SoilNutrientsPractice.Best && m_cropInfo.m_doSecondNutrientsApplication)
					{
						float stageTime = m_timerInterval * m_worldObjects.Count + worldObject.GetStageTotalTime();
						// Half the total growing time, which matches GetSoilNitrogenProgress
						// reaching 0 at 50 percent stage progress.
						m_soilNutrientsRequiredTimer = stageTime / 2.0f;
						m_soilNutrientsRequiredCount = 1;
						m_soilNutrientsRequiredInterval = 0.0f;
					}
				}
			}
			else
			{
				m_isSeeding = false;
			}
		}

		// Completion needs both an empty queue and no child crop still growing. Children without a
		// Crop do not hold it back.
		if (m_objectsRemaining.Count <= 0)
		{
			bool completed = true;
			foreach (WorldObject worldObject in m_worldObjects)
			{
				if (worldObject.Crop != null && worldObject.Crop.IsGrowing)
				{
					completed = false;
					break;
				}
			}

			if (completed)
			{
				foreach (WorldObject worldObject in m_worldObjects)
				{
					List<WorldObjectAction.ActionInfo> actions = worldObject.GetGroupFinishedActions();
					if (actions.Count > 0)
					{
						WorldObjectAction.PerformActions(worldObject, actions.ToArray());
					}
				}
				
				// Any pending or failed nutrient state is cleared so that the harvest-ready field
				// shows no nutrient warning.
				m_soilNutrientsState = SoilNutrientsState.NotRequired;

				AudioManager.Instance.Play(InGameWorld.Instance.m_harvestReadyAudioClip, null, false, 1.0f, 1.0f);
				m_state = State.FinishedGrowingCrops;
			}
		}

		if (m_soilNutrientsRequiredCount > 0)
		{
			m_soilNutrientsRequiredTimer -= Time.deltaTime * InGameWorld.TimeScale * m_localTimeScale;
			if (m_soilNutrientsRequiredTimer <= 0.0f)
			{
				// With m_soilNutrientsRequiredInterval at 0 and the count at 1, this fires once
				// per planting.
				m_soilNutrientsRequiredTimer = m_soilNutrientsRequiredInterval;
				m_soilNutrientsRequiredCount--;
				m_soilNutrientsState = SoilNutrientsState.TimeToApplyNutrients;
				m_soilNutrientsRequiredWarningTimer = m_soilNutrientsRequiredWarningDuration = 10.0f;

                if (!StorageManager.Instance.GetTutorialData().GetSeenTutorial(InGameTutorialManager.TutorialType.Tutorial08_Nitrogen.ToString()) && InGameRoot.Instance.m_tutorialManager.OkToStartTutorial())
                {
                    InGameRoot.Instance.m_tutorialManager.StartTutorial(InGameTutorialManager.TutorialType.Tutorial08_Nitrogen, gameObject);
                }
			}
		}

		WorldObject.WarningLevel waterWarningLevel = GetWaterWarningLevel();
		// Water within range resets the damage countdown to 0.5, and water out of range resets the
		// bonus countdown to 2, so each countdown always starts fresh when the warning level
		// changes.
		if (waterWarningLevel == WorldObject.WarningLevel.None)
		{
			m_damageCropsTimer = 0.5f;

			// No damage, do bonus to crops
			m_bonusCropsTimer -= Time.deltaTime * InGameWorld.TimeScale * m_localTimeScale;
			if (m_bonusCropsTimer <= 0.0f)
			{
				m_bonusCropsTimer = 2.0f;
				if (InGameRoot.Instance.m_stageAsset.m_waterEnabled)
				{
					InGameRoot.Instance.m_resourceEffectManager.StartEffectFromWorldPosition(
						transform.position,
						WorldResources.ResourceType.Environment_WaterQuantity,
						WATER_BONUS_RATE);
				}
			}
		}
		else
		{
			m_bonusCropsTimer = 2.0f;
			m_damageCropsTimer -= Time.deltaTime * InGameWorld.TimeScale * m_localTimeScale;
			if (m_damageCropsTimer <= 0.0f)
			{
				m_damageCropsTimer = 0.5f;
				if (InGameRoot.Instance.m_stageAsset.m_waterEnabled && m_state == State.GrowingCrops)
				{
					// A High warning charges the full stage penalty rate and a Medium warning
					// charges half. The value is negative, so the effect lowers world water
					// quantity.
					float amountToCost = -InGameRoot.Instance.m_stageAsset.m_waterPenaltyRate * WATER_DAMAGE_RATE * (waterWarningLevel == WorldObject.WarningLevel.High ? 1.0f : 0.5f);	
					InGameRoot.Instance.m_resourceEffectManager.StartEffectFromWorldPosition(
						transform.position,
						WorldResources.ResourceType.Environment_WaterQuantity,
						amountToCost);
				}

				if (m_worldObjects.Count >= 0 && m_lastCropDamagedIndex < m_worldObjects.Count && m_lastCropDamagedIndex >= 0)
				{
					// Only one child is hit per tick: two good crops turn bad at High and one at
					// Medium.
					int numberToTurn = waterWarningLevel == WorldObject.WarningLevel.High ? 2 : 1;
					m_worldObjects[m_lastCropDamagedIndex].TurnGoodGrowingCropsBad(numberToTurn);
				}

				m_lastCropDamagedIndex++;
			}
		}

		// Once m_currentTime reaches half of m_totalTime and no tutorial focus is active, the
		// event is requested. It is retried every frame until TriggerRandomEvent returns true, but
		// it is held back while a Best-practice nutrient prompt is pending or missed.
		if (!m_hasTriggeredRandomEvent && m_currentTime >= (m_totalTime * 0.5f) && InGameTutorialManager.FocusNode == null)
		{
			if (m_soilNutrientsPractice != Crop.SoilNutrientsPractice.Best || m_soilNutrientsState == SoilNutrientsState.NotRequired)
			{
				m_hasTriggeredRandomEvent = InGameRoot.Instance.TriggerRandomEvent(this);
			}
		}
	}

	void UpdateStateFinishedGrowingCrops()
	{
	}

	/// <summary>
	/// Harvests one queued child per m_timeBetweenHarvesting, counted in unscaled world time, then
	/// starts plant removal on every child once no crop is still harvesting.
	/// </summary>
	void UpdateStateHarvestingCrops()
	{
		m_timer -= Time.deltaTime * m_localTimeScale;
		if (m_timer <= 0.0f)
		{
			m_timer += m_timerInterval;

			if (m_objectsRemaining.Count > 0)
			{
				WorldObject worldObject = m_objectsRemaining[0];
				m_objectsRemaining.RemoveAt(0);

                // Shares the static 0.1 second throttle with every other group, as the plant sound
                // does.
                if (Mathf.Abs(Time.realtimeSinceStartup - m_lastHarvestAudioClipTimeStamp) > 0.1f)
                {
                    m_lastHarvestAudioClipTimeStamp = Time.realtimeSinceStartup;
                    AudioManager.Instance.Play(InGameWorld.Instance.m_harvestCropAudioClip, null, false, 1.0f, 1.0f);
                }

				worldObject.HarvestCrop();
			}
		}

		if (m_objectsRemaining.Count <= 0)
		{
			bool completed = true;
			foreach (WorldObject worldObject in m_worldObjects)
			{
				if (worldObject.Crop != null && worldObject.Crop.IsHarvesting)
				{
					completed = false;
					break;
				}
			}

			if (completed)
			{
				foreach (WorldObject worldObject in m_worldObjects)
				{
					List<WorldObjectAction.ActionInfo> actions = worldObject.GetGroupFinishedActions();
					if (actions.Count > 0)
					{
						WorldObjectAction.PerformActions(worldObject, actions.ToArray());
					}
				}

				foreach (WorldObject worldObject in m_worldObjects)
				{
					if (worldObject.Crop != null)
					{
						worldObject.Crop.StartRemovingPlants();
					}
				}

				m_state = State.RemovingCrops;
			}
		}
	}

	/// <summary>
	/// Waits for every child crop to finish removal, then returns the group to an empty plot with
	/// water reset to 50.
	/// </summary>
	void UpdateStateRemovingCrops()
	{
		bool completed = true;
		foreach (WorldObject worldObject in m_worldObjects)
		{
			if (worldObject.Crop != null && !worldObject.Crop.IsFinishedRemovingPlants)
			{
				completed = false;
				break;
			}
		}

		if (completed)
		{
			foreach (WorldObject worldObject in m_worldObjects)
			{
				List<WorldObjectAction.ActionInfo> actions = worldObject.GetGroupFinishedActions();
				if (actions.Count > 0)
				{
					WorldObjectAction.PerformActions(worldObject, actions.ToArray());
				}
			}

			m_worldObjectType = WorldObjectType.EmptyLandPlot;
			m_worldObjectResources.SetValue(WorldObjectResources.ResourceType.Water, 50.0f);
			m_state = State.Idle;

			// Fields farmed with no nutrient practice must be replenished before the next
			// planting; SelectCropToPlant opens the replenishing window while this state holds.
			if (m_soilNutrientsPractice == Crop.SoilNutrientsPractice.None && InGameRoot.Instance.m_stageAsset.m_nutrientsEnabled)
			{
				m_soilNutrientsState = SoilNutrientsState.TimeForReplenishment;
			}
		}
	}

	/// <summary>
	/// Shows the ground indicator in yellow for Medium and red for High. While the indicator is
	/// active, it raises the shared warning-sound flag every frame.
	/// </summary>
	void UpdateWarningIndicator()
	{
		bool showWarning = false;
		Color col = m_warningIndicator.color;
		switch (GetWarningLevel())
		{
		case WarningLevel.Medium:
			showWarning = true;
			col = new Color(1.0f, 1.0f, 0.0f, 0.5f);
			break;
		
		case WarningLevel.High:
			showWarning = true;
			col = new Color(1.0f, 0.0f, 0.0f, 0.5f);
			break;
		}

		if (showWarning)
		{
			// Alpha pulses between 0.1 and 0.6. For example, a pulse phase of 0.5 gives sin(pi/2)
			// = 1 and an alpha of 0.6, while phase 0 gives 0.1.
			col.a = 0.1f + Mathf.Abs(Mathf.Sin(InGameWorld.Instance.WarningPulsePhase * Mathf.PI * 2.0f * 0.5f) * 0.5f);
			m_warningIndicator.color = col;
		}

		if (showWarning != m_warningIndicator.gameObject.activeSelf)
		{
			m_warningIndicator.gameObject.SetActive(showWarning);
		}

		if (m_warningIndicator.gameObject.activeSelf)
		{
			InGameWorld.m_playWarningSound = true;
		}
	}

	/// <summary>
	/// Chooses the wanted icon, then drives a four-step visibility machine: Hidden, Showing (pop-in
	/// tween), Shown, Hiding (shrink tween). A different icon can only appear after the current one
	/// has fully hidden.
	/// </summary>
	void UpdateStatusIcon()
	{
		StatusIconType newStatusIconType = StatusIconType.None;

		if (m_largeStatusIconEnabled)
		{
			if (IsReadyToHarvestCrop())
			{
				newStatusIconType = StatusIconType.Harvest;
			}
			else if (GetNutrientsWarningLevel() != WarningLevel.None)
			{
				newStatusIconType = StatusIconType.Nutrients;
			}
			else if (GetWaterWarningLevel() != WarningLevel.None)
			{
				float waterGaugeValue = GetWaterGaugeValue();
				// Only low water gets the large water icon. Over-watering, with a gauge above 0.5,
				// still warns through the ground indicator but shows no icon.
				if (waterGaugeValue < 0.5f)
				{
					newStatusIconType = StatusIconType.Water;

					if (!StorageManager.Instance.GetTutorialData().GetSeenTutorial(InGameTutorialManager.TutorialType.Tutorial02_CropNeedsWater.ToString()) && InGameRoot.Instance.m_tutorialManager.OkToStartTutorial())
					{
						InGameRoot.Instance.m_tutorialManager.StartTutorial(InGameTutorialManager.TutorialType.Tutorial02_CropNeedsWater, gameObject);
					}
				}
			}
			else if (IsReadyToPlantCrop())
			{
				newStatusIconType = StatusIconType.Plant;
			}
		}
		// Tutorial for over watered, when we aren't showing big icons
		else if (GetWaterWarningLevel() != WarningLevel.None)
		{
			float waterGaugeValue = GetWaterGaugeValue();
			if (waterGaugeValue > 0.5f)
			{
				if (!StorageManager.Instance.GetTutorialData().GetSeenTutorial(InGameTutorialManager.TutorialType.Tutorial03_OverWatering.ToString()) && InGameRoot.Instance.m_tutorialManager.OkToStartTutorial())
				{
					InGameRoot.Instance.m_tutorialManager.StartTutorial(InGameTutorialManager.TutorialType.Tutorial03_OverWatering, gameObject);
				}
			}
		}

		switch (m_statusIconVisibilityState)
		{
		case Global.VisibilityState.Hidden:
			if (newStatusIconType != StatusIconType.None)
			{
				m_statusIconType = newStatusIconType;
				m_statusIconVisibilityState = Global.VisibilityState.Showing;
				m_statusIconSprite.gameObject.SetActive(true);
				m_statusIconSprite.depth = 50;

				switch (m_statusIconType)
				{
				case StatusIconType.Harvest:
					m_statusIconSprite.spriteName = "icon_need_harvest";
					m_statusIconSprite.transform.localPosition = new Vector3(0.0f, 1.0f, 0.0f);
					break;

				case StatusIconType.Nutrients:
					m_statusIconSprite.spriteName = "icon_need_nutrients";
					m_statusIconSprite.transform.localPosition = new Vector3(0.0f, 1.0f, 0.0f);
					break;

				case StatusIconType.Water:
					m_statusIconSprite.spriteName = "icon_need_water";
					m_statusIconSprite.transform.localPosition = new Vector3(0.0f, 1.0f, 0.0f);
					break;

				case StatusIconType.Plant:
					m_statusIconSprite.spriteName = "icon_need_plant";
					m_statusIconSprite.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
					break;
				}

				// The icon grows to 1.2 over 0.4 seconds, then the delayed second tween settles it
				// to 1.0 over 0.2 seconds; Showing lasts until both finish.
				TweenParms scaleParms1 = new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f, 1.0f)).Ease(EaseType.EaseOutCubic);
				TweenParms scaleParms2 = new TweenParms().Prop("localScale", new Vector3(1.0f, 1.0f, 1.0f)).Ease(EaseType.EaseInOutQuad).Delay(0.4f);

				HOTween.To(m_statusIconSprite.transform, 0.4f, scaleParms1);
				HOTween.To(m_statusIconSprite.transform, 0.2f, scaleParms2);
			}
			break;

		case Global.VisibilityState.Showing:
			if (!HOTween.IsTweening(m_statusIconSprite.transform))
			{
				m_statusIconVisibilityState = Global.VisibilityState.Shown;
			}
			break;

		case Global.VisibilityState.Shown:
			// Also fires when the wanted icon becomes None, so resolved problems shrink the icon
			// away.
			if (newStatusIconType != m_statusIconType)
			{
				m_statusIconVisibilityState = Global.VisibilityState.Hiding;
				HOTween.To(m_statusIconSprite.transform, 0.4f, new TweenParms().Prop("localScale", new Vector3(0.01f, 0.01f, 1.0f)).Ease(EaseType.EaseOutCubic));
			}
			break;

		case Global.VisibilityState.Hiding:
			if (!HOTween.IsTweening(m_statusIconSprite.transform))
			{
				m_statusIconSprite.gameObject.SetActive(false);
				m_statusIconVisibilityState = Global.VisibilityState.Hidden;
			}
			break;
		}
	}

	public override int GetNumberOfObjectInGroup()
	{
		return m_worldObjects.Count;
	}

	public override bool IsReadyToPlantCrop()
    {
		if (m_worldObjectType != WorldObjectType.EmptyLandPlot)
			return false;

		if (m_state != State.Idle)
			return false;

		return true;
    }

	public override bool IsReadyToHarvestCrop()
	{
		if (m_worldObjectType != WorldObjectType.Crop)
			return false;

		// AwaitingSale also counts as ready, but HarvestCrop itself only accepts
		// FinishedGrowingCrops.
		if (m_state != State.FinishedGrowingCrops && m_state != State.AwaitingSale)
			return false;

		return true;
	}

	public override bool IsWateringAvailable()
	{
		if (m_worldObjectType != WorldObjectType.Crop)
			return false;

		// Watering is blocked while a nutrient prompt is open.
		if (IsSoilNutrientsRequired())
			return false;

		if (m_state != State.GrowingCrops)
			return false;

		return true;
	}

	public override bool IsGrowingCrop()
	{
		if (m_worldObjectType != WorldObjectType.Crop)
			return false;
		
		if (m_state != State.GrowingCrops)
			return false;
		
		return true;
	}

	public override bool IsSoilNutrientsRequired()
	{
		return m_soilNutrientsState == SoilNutrientsState.TimeToApplyNutrients;
	}

	public override bool IsSoilNitrogenVisible()
	{
		// True only during Best-practice growth of a crop with a second application, and only
		// before the nutrient prompt opens.
		return
			m_soilNutrientsState == SoilNutrientsState.NotRequired &&
			m_soilNutrientsPractice == Crop.SoilNutrientsPractice.Best &&
			m_state == State.GrowingCrops &&
			m_cropInfo.m_doSecondNutrientsApplication;
	}

	public override bool IsCropAvailableAtThisLocation(Crop.CropType cropType)
	{
		// A null or empty list allows every crop type, and that early return also skips the
		// disease check below.
		if (m_cropAvailableAtThisLocation == null)
			return true;

		if (m_cropAvailableAtThisLocation.Length <= 0)
			return true;

		// A diseased field refuses the crop type it last grew.
		if (m_diseasedCrop && m_cropInfo != null && m_cropInfo.m_cropType == cropType)
			return false;

		foreach (Crop.CropType t in m_cropAvailableAtThisLocation)
		{
			if (t == cropType)
			{
				return true;
			}
		}

		return false;
	}

	public override void SelectCropToPlant()
	{
		// When CheckForCropRotation returns true, the normal selection flow stops here.
		if (InGameRoot.Instance.CheckForCropRotation(this))
		{
			return;
		}

		if (m_soilNutrientsState == SoilNutrientsState.TimeForReplenishment)
		{
			InGameRoot.Instance.m_cropSelectWindow.ShowWindow(true, this, InGameCropSelectWindow.ReplenishmentState.ReplenishingPhase);
		}
		else
		{
			base.SelectCropToPlant();
		}

    }

    // Force shows the crop selection dialog in case we need to overlay this dialog over the replenishment dialog screen
    // which in normal circumstances would only change to the dialog to show if you tap the growing plant (Since we are in the middle of replenishing)
    public void ForceSelectCropToPlant()
    {
        if (m_soilNutrientsState == SoilNutrientsState.TimeForReplenishment)
        {
            InGameRoot.Instance.m_cropSelectWindow.ShowWindow(true, this, InGameCropSelectWindow.ReplenishmentState.ReplenishingPhase);
        }
        else
        {
            base.SelectCropToPlant();
        }
    }

	public override float GetSoilNutrientsProgress()
	{
		// Fraction of the 10 second nutrient window still left, from 1 when the prompt opens down
		// to 0 at the deadline.
		return Mathf.Clamp01(m_soilNutrientsRequiredWarningTimer / m_soilNutrientsRequiredWarningDuration);
	}

	public override float GetSoilNitrogenProgress()
	{
		float stageProgress = 0.0f;
		if (m_state == State.GrowingCrops)
		{
			stageProgress = GetStageProgress();
		}
		// Falls at twice the stage rate: stage progress 0.25 gives 0.5, and it reaches 0 at the
		// halfway point, when the Best-practice prompt is due.
		return 1.0f - Mathf.Clamp01(stageProgress * 2.0f);
	}

	public override void SetNutrientsWastedTime(float nutrientsWasted)
	{
		m_soilNutrientsWastedTime = nutrientsWasted;
	}

	public override void SetNutrientsReplaced()
	{
		m_soilNutrientsState = SoilNutrientsState.NotRequired;
	}

	/// <summary>
	/// Ignored unless Idle. It queues every child for seeding, stores the per-child refund, and
	/// resets water to 50, the timers and the damage index.
	/// </summary>
	public override void PlantCrop(Crop.CropInfo cropInfo, Crop.SoilNutrientsPractice soilNutrientsPractice, float costToRefundPerObject)
	{
		if (m_state != State.Idle)
			return;
		m_soilNutrientsPractice = soilNutrientsPractice;
		m_plantedFirstCrop = false;
		m_worldObjectType = WorldObjectType.Crop;
		m_cropInfo = cropInfo;
		m_state = State.GrowingCrops;
		m_objectsRemaining.Clear();
		foreach (WorldObject worldObject in m_worldObjects)
		{
			worldObject.CostToRefund = costToRefundPerObject;
			m_objectsRemaining.Add(worldObject);
		}

		m_isSeeding = true;

		m_growingCropsStageName = cropInfo.m_name;
		// Zero makes the first child seed on the next growing frame.
		m_timer = 0.0f;
		m_timerInterval = m_cropInfo.m_timeBetweenGrowing;
		m_currentTime = 0.0f;

		m_soilNutrientsRequiredCount = 0;
		
		// Gives a 2 second grace (four 0.5 second damage intervals) before out-of-range water
		// first hurts the crops.
		m_damageCropsTimer = WATER_DAMAGE_INTERVAL * 4.0f;
		m_lastCropDamagedIndex = 0;

		m_worldObjectResources.SetValue(WorldObjectResources.ResourceType.Water, 50.0f);

		m_diseasedCrop = false;
		m_eventDamage = 0.0f;
	}

	/// <summary>
	/// Starts the harvest pass; it is ignored unless growing has finished. When market access is
	/// enabled, each child crop is also marked for market sale at this point.
	/// </summary>
	public override void HarvestCrop()
	{
		if (m_state != State.FinishedGrowingCrops)
			return;
		m_state = State.HarvestingCrops;
		m_objectsRemaining.Clear();
		foreach (WorldObject worldObject in m_worldObjects)
		{
			m_objectsRemaining.Add(worldObject);

			if (InGameRoot.Instance.m_stageAsset.m_marketAccessEnabled && worldObject.Crop != null)
			{
				worldObject.Crop.HarvestCropsForMarket();
			}
		}
		m_timer = 0.0f;
		m_timerInterval = m_cropInfo.m_timeBetweenHarvesting;
		m_currentTime = 0.0f;
	}

	public override float GetStageProgress()
	{
		// Uses the first child's stage time, so the method expects at least one child. It returns
		// 0 when the summed time is zero.
		float worldObjectGrowTime = m_timerInterval * m_worldObjects.Count;
		float stageTotalTime = m_worldObjects[0].GetStageTotalTime();
		float accumulatedTime = worldObjectGrowTime + stageTotalTime;

		float progress = 0.0f;
		if (accumulatedTime != 0.0f)
		{
			progress = Mathf.Clamp01(m_currentTime / accumulatedTime);
		}
		return progress;
	}

	public override float GetWaterGaugeValue()
	{
		float waterResource = m_worldObjectResources.GetValue(WorldObjectResources.ResourceType.Water);
		// Example: water 30 with a max of 100 gives a gauge of 0.3.
		return Mathf.Clamp01(waterResource / m_maxWater);
	}

	public override string GetHeaderString()
	{
		if (m_worldObjectType == WorldObjectType.EmptyLandPlot)
		{
			return "Plant Crop";
		}
		else if (m_worldObjectType == WorldObjectType.Crop && m_cropInfo != null)
		{
			if (IsReadyToHarvestCrop())
			{
				return ("Harvest " + Crop.CropName(m_cropInfo.m_cropType));
			}
			else
			{
				return Crop.CropName(m_cropInfo.m_cropType);
			}
		}
		return string.Empty;
	}

	public override Color GetHeaderColor()
	{
		if (m_worldObjectType == WorldObjectType.EmptyLandPlot)
		{
			return new Color(0.5f, 0.5f, 0.5f, 1.0f);
		}
		else if (m_worldObjectType == WorldObjectType.Crop && m_cropInfo != null)
		{
			return m_cropInfo.m_headerBackgroundColor;
		}

		return Color.red;
	}

	public override WorldObject.WarningLevel GetWarningLevel()
	{
		WorldObject.WarningLevel waterWarningLevel = GetWaterWarningLevel();
		WorldObject.WarningLevel nutrientWarningLevel = GetNutrientsWarningLevel();
		// Compares the underlying enum values and returns the larger of the two levels.
		return waterWarningLevel > nutrientWarningLevel ? waterWarningLevel : nutrientWarningLevel;
	}

	public override WorldObject.WarningLevel GetWaterWarningLevel()
	{
		if (m_worldObjectType == WorldObjectType.EmptyLandPlot || m_worldObjectType == WorldObjectType.Crop)
		{
			if (IsReadyToHarvestCrop() || m_state == State.HarvestingCrops)
			{
				return WarningLevel.None;
			}

			// Maps the gauge onto -90 to 90 with 0 at half full. A gauge of 0.5 gives 0 (None),
			// 0.25 gives 45 (Medium), and 0.1 gives 72 (High). None therefore covers roughly 0.39
			// to 0.61 of the gauge, and High starts beyond about 0.17 or 0.83.
			float adjustedWatering = 90.0f - 180.0f * GetWaterGaugeValue();
			if (Mathf.Abs(adjustedWatering) > 60.0f)
			{
				return WarningLevel.High;
			}
			else if (Mathf.Abs(adjustedWatering) > 20.0f)
			{
				return WarningLevel.Medium;
			}
			return WarningLevel.None;
		}
		return WarningLevel.None;
	}

	public override WorldObject.WarningLevel GetNutrientsWarningLevel()
	{
		if (m_worldObjectType == WorldObjectType.EmptyLandPlot || m_worldObjectType == WorldObjectType.Crop)
		{
			// m_isWarningNutrients chooses between two modes: a Medium warning while a nutrient
			// prompt is open, or a level taken from the wasted-time value.
			if (m_isWarningNutrients)
			{
				if (IsReadyToHarvestCrop() || m_state == State.HarvestingCrops)
				{
					return WarningLevel.None;
				}

				if (m_soilNutrientsState == SoilNutrientsState.TimeToApplyNutrients)
				{
					return WarningLevel.Medium;
				}
			}
			else
			{
				// A wasted time of 1 or more, in either sign, is Medium, and 2 or more is High.
				if (Mathf.Abs(m_soilNutrientsWastedTime) >= 2.0f)
				{
					return WarningLevel.High;
				}
				else if (Mathf.Abs(m_soilNutrientsWastedTime) >= 1.0f)
				{
					return WarningLevel.Medium;
				}
				return WarningLevel.None;
			}
		}

		return WarningLevel.None;
	}

	public override void ShowCrops(bool value)
	{
		// Nothing is done when the value is unchanged, so children are not toggled every call.
		if (m_showingCrops == value)
		{
			return;
		}

		m_showingCrops = value;
		foreach (WorldObject worldObject in m_worldObjects)
		{
			worldObject.ShowCrops(value);
		}
	}

	public override Crop.CropInfo GetCropInfo()
	{
		return m_cropInfo;
	}

	public override void TurnGoodGrowingCropsBad(int numToTurn, bool growingOverride = false)
	{
		// Each child is asked to turn the given number of crops, so the total affected scales with
		// the child count.
		foreach (WorldObject worldObject in m_worldObjects)
		{
			worldObject.TurnGoodGrowingCropsBad(numToTurn, growingOverride);
		}
	}

	public void DamageCropsWithRandomEvent(RandomEvent.RandomEventInfo randomEvent)
	{
		if (randomEvent != null && m_worldObjects != null && m_worldObjects.Count > 0)
		{
			int totalcrops = 9;
			// The number of crops turned is a percentage of a fixed 9, rounded. For example, a 30
			// percent event gives RoundToInt(2.7) = 3 per child, forced through the growing
			// override.
			TurnGoodGrowingCropsBad(Mathf.RoundToInt((float)totalcrops * (randomEvent.m_damagePercentage / 100.0f)), true);

			// Crop disease ends growth at once, just as normal completion does, and sets
			// m_currentTime to m_totalTime so progress reads as complete.
			if (randomEvent.m_eventType == RandomEvent.EventType.CropDisease)
			{
				// Wrap up
				foreach (WorldObject worldObject in m_worldObjects)
				{
					List<WorldObjectAction.ActionInfo> actions = worldObject.GetGroupFinishedActions();
					if (actions.Count > 0)
					{
						WorldObjectAction.PerformActions(worldObject, actions.ToArray());
					}
				}
				
				m_soilNutrientsState = SoilNutrientsState.NotRequired;

				AudioManager.Instance.Play(InGameWorld.Instance.m_harvestReadyAudioClip, null, false, 1.0f, 1.0f);
				m_state = State.FinishedGrowingCrops;
				m_currentTime = m_totalTime;
			}
		}
	}

	public override void SetLargeStatusIconEnabled(bool value)
	{
		m_largeStatusIconEnabled = value;
	}

	public State WorldObjectGroupState { get { return m_state; } }

	public override WorldObject GetNearestChildObjectTo(Vector3 position)
	{
		float minDistance = float.MaxValue;
		WorldObject closestWorldObject = null;
		foreach (WorldObject obj in m_worldObjects)
		{
			// Returns null when the group has no children; on a tie, the child listed first wins.
			float dist = Vector3.Distance(position, obj.transform.position);
			if (dist < minDistance)
			{
				minDistance = dist;
				closestWorldObject = obj;
			}
		}
		return closestWorldObject;
	}

	public override void ShowFourRArrows(bool value)
	{
		// Fades the per-group interface's alpha to 1 or 0 over half a second; Awake started it at
		// 0.
		float t = value ? 1.0f : 0.0f;
		if (m_perGroupWorldInterface != null)
		{
			HOTween.To(m_perGroupWorldInterface, 0.5f, "alpha", t);
		}
	}

	public override void Serialize()
	{
		base.Serialize();
	}

	public override void Deserialize()
	{
		base.Deserialize();
	}

	/// <summary>
	/// Charges the nutrient practice for the whole field, tells the group to plant, and shows the
	/// instant soil-health effect of that practice.
	/// </summary>
	public static void PlantCropField(Crop.CropInfo cropInfo, Crop.SoilNutrientsPractice soilNutrientsPractice, WorldObject worldObject, bool replenished = false)
	{
		float soilNutrientsCost = 0.0f;
		if (soilNutrientsPractice == Crop.SoilNutrientsPractice.Standard)
		{
			soilNutrientsCost = cropInfo.m_costOfStandardPractice;
		}
		else if (soilNutrientsPractice == Crop.SoilNutrientsPractice.Best)
		{
			soilNutrientsCost = cropInfo.m_costOfBestPractice;
		}

		// Example: if ModifyNutrientsCost returns 3 and the group has 4 children, the cost is 12,
		// doubled to 24 when replenished. It is taken from profit as a negative change.
		float cost = InGameWorld.Instance.ModifyNutrientsCost(soilNutrientsCost) * worldObject.GetNumberOfObjectInGroup();

		cost = replenished ? cost * 2.0f : cost;

		InGameWorld.Instance.m_worldResources.Modify(WorldResources.ResourceType.Economic_Profit, -cost);
		// The per-child refund is the modified seed cost plus the modified nutrient cost,
		// truncated to a whole number by the int cast.
		worldObject.PlantCrop(cropInfo, soilNutrientsPractice, (int) (InGameWorld.Instance.ModifyCropSeedCost(cropInfo.m_cost, worldObject) + InGameWorld.Instance.ModifyNutrientsCost(soilNutrientsCost)));

		StageAsset stageAsset = InGameRoot.Instance.m_stageAsset;
		float amountInstant = 0.0f;
		switch (soilNutrientsPractice)
		{
		case Crop.SoilNutrientsPractice.None:
			amountInstant = stageAsset.m_soilHealthOnPlantNone;
			break;

		case Crop.SoilNutrientsPractice.Standard:
			amountInstant = stageAsset.m_soilHealthOnPlantStandard;
			break;
		
		case Crop.SoilNutrientsPractice.Best:
			amountInstant = stageAsset.m_soilHealthOnPlantBest;
			break;
		}

		// Practices whose stage value is 0 show no soil-health effect.
		if (amountInstant != 0.0f)
		{
			InGameRoot.Instance.m_resourceEffectManager.StartEffectFromWorldPosition(
				worldObject.transform.position,
				WorldResources.ResourceType.Environment_SoilHealth,
				amountInstant);
		}
	}

	public override void RefundMoneySpent()
	{
		foreach (WorldObject worldObject in m_worldObjects)
		{
			worldObject.RefundMoneySpent();
		}
	}

	/// <summary>
	/// Tapping the field runs the crop-menu action matching the visible icon, and only if that
	/// action is still valid. Taps are ignored during an active tutorial or when a tutorial focuses
	/// on another object.
	/// </summary>
	public override void TouchPressed()
	{
		if (InGameRoot.Instance.m_tutorialManager.IsTutorialActive)
		{
			return;
		}

		if (InGameTutorialManager.FocusNode != null)
		{
			if (gameObject != InGameTutorialManager.FocusNode)
			{
				return;
			}
		}

		if (m_statusIconVisibilityState == Global.VisibilityState.Showing || m_statusIconVisibilityState == Global.VisibilityState.Shown )
		{
			if (m_statusIconType != StatusIconType.None)
			{
				if (m_statusIconType == StatusIconType.Harvest && IsReadyToHarvestCrop())
				{
					m_cropMenu.HarvestCropClicked(null);
				}
				else if (m_statusIconType == StatusIconType.Nutrients && GetNutrientsWarningLevel() != WarningLevel.None)
				{
					m_cropMenu.NutrientsClicked(null);
				}
				else if (m_statusIconType == StatusIconType.Water && GetWaterWarningLevel() != WarningLevel.None)
				{
					m_cropMenu.WaterCropClicked(null);
				}
				else if (m_statusIconType == StatusIconType.Plant && IsReadyToPlantCrop())
				{
					m_cropMenu.PlantCropClicked(null);
				}
			}
		}
	}

	public InGameCropMenu CropMenu
	{
		get	{ return m_cropMenu; }
	}

	public State CurrentState { get { return m_state; } }

	public override Crop.SoilNutrientsPractice SoilNutrientsPractice { get { return m_soilNutrientsPractice; } }

	/// <summary>
	/// Multiplies every group timer, including the unscaled harvest countdown; a value of 0 freezes
	/// the field's progress.
	/// </summary>
	public float LocalTimeScale
	{
		get { return m_localTimeScale; } set { m_localTimeScale = value; }
	}
}
