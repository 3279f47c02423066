/*
 * Store for the world's economic, social and environmental resources, each held as a Property
 * created on first use. Setup applies a stage's water range and raises resources to the stage's
 * starting and stand-alone values without lowering any. Every SetValue and Modify then goes
 * through ResourceChanged. When an InGameRoot exists, ResourceChanged sends profit to the money
 * display and refreshes the barrel diagram.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldResources : Base
{
	public enum ResourceType
	{
		None = -1,

		Economic_Profit = 0,
		Economic_Taxes,
		Economic_Jobs,
		Economic_MarketAccess,

		Social_FoodProduction,
		Social_Healthcare,
		Social_Education,
		Social_Infrastructure,

		Environment_SoilHealth,
		Environment_Habitats,
		Environment_WaterQuantity,
		Environment_EnergyEfficiency,

		/// <summary>
		/// Num counts the twelve real types and is not itself a resource; ResourceChanged does
		/// nothing for Num or None.
		/// </summary>
		Num
	}

	[System.Serializable]
	public class TypeValuePair
	{
		public ResourceType m_type = ResourceType.None;
		public float m_value = 0.0f;
	}

	public const string CURRENT_SERIALIZATION_ID = "current_world_resources";
	public const string PREVIOUS_SERIALIZATION_ID = "previous_world_resources";

	private Dictionary<ResourceType, Property> m_resources = new Dictionary<ResourceType, Property>();

	public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
    }

	public void Setup(StageAsset stageAsset)
	{
		// The water range is set from the stage's max water units, with a minimum of 0, before any
		// starting values are applied.
		GetProperty(ResourceType.Environment_WaterQuantity).SetMinMax(0, stageAsset.m_maxWaterUnits);

		if (stageAsset.m_startingResources != null)
		{
			foreach (TypeValuePair pair in stageAsset.m_startingResources)
			{
				float currentValue = GetValue(pair.m_type);
				// Values are only raised: a current 50 against a stage value of 30 stays 50, while
				// 10 becomes 30, and each raise notifies listeners through SetValue.
				if (currentValue < pair.m_value)
				{
					SetValue(pair.m_type, pair.m_value);
				}
			}
		}

		if (stageAsset.m_standAloneResources != null)
		{
			foreach (TypeValuePair pair in stageAsset.m_standAloneResources)
			{
				float currentValue = GetValue(pair.m_type);
				if (currentValue < pair.m_value)
				{
					SetValue(pair.m_type, pair.m_value);
				}
			}
		}
	}

	public Property GetProperty(ResourceType resourceType)
	{
		Property property = null;
		// A missing type gets a new Property added to the map, so reads of types never set,
		// including None, also add entries.
		if (m_resources.TryGetValue(resourceType, out property))
		{
			return property;
		}
		property = new Property();
		m_resources.Add(resourceType, property);
		return property;
	}

	public bool CheckRequirements(TypeValuePair[] requirements)
	{
		bool met = true;
		foreach (TypeValuePair requirement in requirements)
		{
			float amount = GetValue(requirement.m_type);
			// One shortfall fails the whole check, and an empty array passes.
			if (amount < requirement.m_value)
			{
				met = false;
				break;
			}
		}
		return met;
	}

	public float GetValue(ResourceType resourceType)
	{
		Property property = GetProperty(resourceType);
		return property.GetValue();
	}

    public void Modify(ResourceType resourceType, float amount)
    {
		Property property = GetProperty(resourceType);
        property.Modify(amount);
		ResourceChanged(resourceType);
    }

	public void SetValue(ResourceType resourceType, float value)
	{
		Property property = GetProperty(resourceType);
		property.SetValue(value);
		ResourceChanged(resourceType);
	}

	private void ResourceChanged(ResourceType resourceType)
	{
		Property resource = GetProperty(resourceType);
		switch (resourceType)
		{
			case ResourceType.Economic_Profit:
			case ResourceType.Economic_Taxes:
			case ResourceType.Economic_Jobs:
			case ResourceType.Economic_MarketAccess:
			case ResourceType.Social_FoodProduction:
			case ResourceType.Social_Healthcare:
			case ResourceType.Social_Education:
			case ResourceType.Social_Infrastructure:
			case ResourceType.Environment_SoilHealth:
			case ResourceType.Environment_Habitats:
			case ResourceType.Environment_WaterQuantity:
			case ResourceType.Environment_EnergyEfficiency:
			{
				// Profit is cast to int for the money display, so a value of 12.7 shows as 12.
				if ((resourceType == ResourceType.Economic_Profit) && (InGameRoot.Instance != null))
                {
					InGameRoot.Instance.m_topInterfaceBar.SetMoney((int)resource.GetValue());
                }
				if (InGameRoot.Instance != null)
				{
					// Every listed type refreshes the diagram, not just profit, and the diagram is
					// handed this whole store.
					InGameRoot.Instance.m_barrelDiagram2D.SetFromWorldResources(this);
				}
			}
			break;
		}
	}
}
