using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on a crop-stage prefab that a plot tile spawns. It grows for the crop's time, keeps its
/// plants good or bad, pays food, jobs and profit when harvested (or queues for the market), and
/// shrinks away when the plot is cleared.
/// </summary>
public class Crop : Base
{
	public enum CropType
	{
		Maize,
		Beans,
		SugarCane,
		Rice,
		Canola,
	}

	public enum SoilNutrientsPractice
	{
		None,
		Standard,
		Best,
	}

	public enum State
	{
		Idle,
		Growing,
		Grown,
		Harvesting,
		Harvested,
		RemovingPlants,
		Removed,
	}

	[Serializable]
	public class Plant
	{
		public bool m_isBad;
	}

	[Serializable]
	public class CropInfo
	{
		public string m_name;
		public CropType m_cropType;
		public int m_cost;
		public int m_costOfStandardPractice;
		public int m_costOfBestPractice;

		// Growth seconds of one tile, and what one tile pays at harvest with every plant good.
		public float m_growingDuration = 30.0f;
		public float m_foodYield = 1.0f;
		public float m_profit = 100.0f;

		public float m_timeBetweenGrowing = 0.5f;
		public float m_timeBetweenHarvesting = 0.25f;
		public float m_waterUsePerSecond = 1.0f;

		public bool m_doSecondNutrientsApplication;
		public NutrientsGrid.Nutrients m_firstNutrientsApplication = NutrientsGrid.Nutrients.Generic;
		public NutrientsGrid.Nutrients m_secondNutrientsApplication = NutrientsGrid.Nutrients.N;
		public float m_nutrientGenericMin;
		public float m_nutrientGenericMax = 1.0f;
		public float m_nutrientNMin;
		public float m_nutrientNMax = 1.0f;
		public float m_nutrientPKMin;
		public float m_nutrientPKMax = 1.0f;
		public float m_nutrientNPKMin;
		public float m_nutrientNPKMax = 1.0f;

		public Color m_headerBackgroundColor = Color.white;
		public Color m_labelColor = Color.white;

		// Ratings shown as icons in the crop-select window.
		public int m_cropYieldUnits;
		public int m_cropValueUnits;
		public int m_growTimeUnits;
		public int m_waterUseUnits;
		public int m_soilImpactUnits;

		public int m_purchaseMenuSortOrder;
	}

	public const int kNumPlants = 9;
	const float kHarvestDuration = 0.5f;
	const float kRemoveDuration = 0.5f;

	// Shown one at a time as the crop grows; may be left empty.
	public GameObject[] m_growthStages;

	// Plain data that the market reads after the crop's object is gone.
	public float m_bestProfit = 0.0f;
	public float m_producedProfit = 0.0f;

	State m_state = State.Idle;
	float m_timer = 0.0f;
	float m_growingDuration = 0.0f;
	CropInfo m_cropInfo = null;
	Plant[] m_plants = null;
	int m_currentGrowthStage = -1;
	bool m_harvestedForMarket = false;
	WorldObject m_worldObject = null;

	public static string CropName(CropType cropType)
	{
		switch (cropType)
		{
		case CropType.SugarCane:
			return "Sugar Cane";
		default:
			return cropType.ToString();
		}
	}

	public static string IconName(CropType cropType)
	{
		return "icon_crop_" + cropType.ToString().ToLower();
	}

	public void SetCropInfo(CropInfo cropInfo)
	{
		m_cropInfo = cropInfo;
		m_growingDuration = cropInfo.m_growingDuration;
	}

	public void StartGrowing(SoilNutrientsPractice soilNutrientsPractice)
	{
		// The practice's costs and soil effects are settled by the group; growth is the same.
		m_state = State.Growing;
		m_timer = 0.0f;
		m_harvestedForMarket = false;
		m_bestProfit = 0.0f;
		m_producedProfit = 0.0f;
		m_plants = new Plant[kNumPlants];
		for (int i = 0; i < kNumPlants; ++i)
		{
			m_plants[i] = new Plant();
		}
		m_currentGrowthStage = -1;
		UpdateGrowthStage();
	}

	public void Update()
	{
		switch (m_state)
		{
		case State.Growing:
			// Scaled like the group's own clock, so the tutorial can freeze or speed one plot.
			m_timer += Time.deltaTime * InGameWorld.TimeScale * LocalTimeScale;
			if (m_timer >= GetStageTotalTime())
			{
				m_timer = GetStageTotalTime();
				m_state = State.Grown;
			}
			UpdateGrowthStage();
			break;

		case State.Harvesting:
			// Harvesting and clearing ignore the world scale, as the group's do.
			m_timer += Time.deltaTime * LocalTimeScale;
			if (m_timer >= kHarvestDuration)
			{
				m_state = State.Harvested;
			}
			break;

		case State.RemovingPlants:
			m_timer += Time.deltaTime * LocalTimeScale;
			transform.localScale = DefaultLocalScale * (1.0f - Mathf.Clamp01(m_timer / kRemoveDuration));
			if (m_timer >= kRemoveDuration)
			{
				m_state = State.Removed;
			}
			break;
		}
	}

	void UpdateGrowthStage()
	{
		if (m_growthStages == null || m_growthStages.Length == 0)
		{
			return;
		}

		int stage = Mathf.Min(m_growthStages.Length - 1, (int)(m_growthStages.Length * m_timer / GetStageTotalTime()));
		if (stage == m_currentGrowthStage)
		{
			return;
		}

		m_currentGrowthStage = stage;
		for (int i = 0; i < m_growthStages.Length; ++i)
		{
			if (m_growthStages[i] != null)
			{
				m_growthStages[i].SetActive(i == stage);
			}
		}
	}

	public float GetStageTotalTime()
	{
		return Mathf.Max(m_growingDuration, 0.01f);
	}

	public void TurnGoodGrowingCropsBad(int numToTurn, bool growingOverride)
	{
		// Only a growing crop is hurt, unless the caller (a random event) overrides that for a
		// crop that is still in the ground.
		if (m_state != State.Growing && !(growingOverride && m_state == State.Grown))
		{
			return;
		}

		for (int i = 0; i < m_plants.Length && numToTurn > 0; ++i)
		{
			if (!m_plants[i].m_isBad)
			{
				m_plants[i].m_isBad = true;
				numToTurn--;
			}
		}
	}

	// Share of the full harvest: the good plants. A random event's damage has already turned
	// plants bad, so Owner.EventDamage only records it.
	float Quality
	{
		get
		{
			float good = 0.0f;
			foreach (Plant plant in m_plants)
			{
				if (!plant.m_isBad)
				{
					good += 1.0f;
				}
			}
			return good / m_plants.Length;
		}
	}

	public void Harvest()
	{
		if (m_state != State.Growing && m_state != State.Grown)
		{
			return;
		}

		m_state = State.Harvesting;
		m_timer = 0.0f;

		WorldObject modifierObject = ModifierObject;
		float quality = Quality;
		ResourceEffectManager effects = InGameRoot.Instance.m_resourceEffectManager;
		effects.StartEffectFromWorldPosition(transform.position, WorldResources.ResourceType.Social_FoodProduction,
			InGameWorld.Instance.ModifyYield(m_cropInfo.m_foodYield * quality, modifierObject));
		effects.StartEffectFromWorldPosition(transform.position, WorldResources.ResourceType.Economic_Jobs,
			InGameRoot.Instance.m_stageAsset.m_jobsOnCropHarvesting);

		// A crop queued for the market is paid when it is sold.
		if (!m_harvestedForMarket)
		{
			effects.StartEffectFromWorldPosition(transform.position, WorldResources.ResourceType.Economic_Profit,
				InGameWorld.Instance.ModifyProfit(m_cropInfo.m_profit * quality, m_cropInfo.m_cropType, modifierObject));
		}

		Owner.CostToRefund = 0.0f;
	}

	public void HarvestCropsForMarket()
	{
		if (m_harvestedForMarket || (m_state != State.Growing && m_state != State.Grown))
		{
			return;
		}

		m_harvestedForMarket = true;
		WorldObject modifierObject = ModifierObject;
		m_bestProfit = InGameWorld.Instance.ModifyProfit(m_cropInfo.m_profit, m_cropInfo.m_cropType, modifierObject);
		m_producedProfit = InGameWorld.Instance.ModifyProfit(m_cropInfo.m_profit * Quality, m_cropInfo.m_cropType, modifierObject);
		InGameRoot.Instance.HarvestCrop(this, m_cropInfo.m_cropType);
	}

	public void StartRemovingPlants()
	{
		m_state = State.RemovingPlants;
		m_timer = 0.0f;
	}

	public List<WorldObjectAction.ActionInfo> GetGroupFinishedActions()
	{
		List<WorldObjectAction.ActionInfo> actions = new List<WorldObjectAction.ActionInfo>();

		// Once the plants are gone the tile goes back to its root (bare soil) stage.
		if (m_state == State.Removed)
		{
			WorldObjectAction.ActionInfo action = new WorldObjectAction.ActionInfo();
			action.m_actionType = WorldObjectAction.ActionType.ChangeToStage;
			action.m_param = "name=\"" + WorldObjectManager.Instance.m_objectStagesGroup.m_rootStage.m_name + "\"";
			actions.Add(action);
		}
		return actions;
	}

	public void ShowCrops(bool value)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
		{
			r.enabled = value;
		}
	}

	public void RefundMoneySpent()
	{
		// Planted but not harvested (nor sent to the market): the seed and nutrient money comes
		// back.
		if ((m_state != State.Growing && m_state != State.Grown) || m_harvestedForMarket)
		{
			return;
		}

		InGameWorld.Instance.m_worldResources.Modify(WorldResources.ResourceType.Economic_Profit, Owner.CostToRefund);
		Owner.CostToRefund = 0.0f;
	}

	public override void Serialize()
	{
		base.Serialize();

		StorageManager.LocationData locationData = StorageManager.Instance.GetLocationData(Game.Instance.RotundaLocation);
		if (locationData == null || m_state == State.Idle)
		{
			return;
		}

		StorageManager.CropData data = locationData.GetCropData(GetSerializationId(), true);
		data.m_state = m_state;
		data.m_timer = m_timer;
		data.m_growingDuration = m_growingDuration;
		data.m_cropInfo = m_cropInfo;
		data.m_plants = m_plants;
		data.m_currentGrowthStage = m_currentGrowthStage;
	}

	public override void Deserialize()
	{
		base.Deserialize();

		// A crop already in play keeps its own state.
		StorageManager.LocationData locationData = StorageManager.Instance.GetLocationData(Game.Instance.RotundaLocation);
		if (locationData == null || m_state != State.Idle)
		{
			return;
		}

		StorageManager.CropData data = locationData.GetCropData(GetSerializationId(), false);
		if (data == null)
		{
			return;
		}

		m_state = data.m_state;
		m_timer = data.m_timer;
		m_growingDuration = data.m_growingDuration;
		m_cropInfo = data.m_cropInfo;
		m_plants = data.m_plants;
		m_currentGrowthStage = -1;
		UpdateGrowthStage();
	}

	// The tile this crop stage was spawned under.
	WorldObject Owner
	{
		get
		{
			if (m_worldObject == null)
			{
				m_worldObject = Global.FindInParents<WorldObject>(gameObject);
			}
			return m_worldObject;
		}
	}

	// Investments modify yield and profit per plot, so the group is asked when there is one.
	WorldObject ModifierObject
	{
		get
		{
			WorldObjectGroup group = Owner.WorldObjectGroup;
			return group != null ? group : Owner;
		}
	}

	float LocalTimeScale
	{
		get
		{
			WorldObjectGroup group = Owner != null ? Owner.WorldObjectGroup : null;
			return group != null ? group.LocalTimeScale : 1.0f;
		}
	}

	public bool IsGrowing { get { return m_state == State.Growing; } }
	public bool IsHarvesting { get { return m_state == State.Harvesting; } }
	public bool IsFinishedRemovingPlants { get { return m_state == State.Removed; } }
	public CropType GetCropType { get { return m_cropInfo.m_cropType; } }
	public float ProducedProfit { get { return m_producedProfit; } }
}
