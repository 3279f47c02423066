/*
 * Per-object resource store that maps each resource type to a Property, creating one on demand so
 * every lookup succeeds. Water is registered in Awake; any other type gets a new Property the
 * first time it is read, set or modified. CheckRequirements passes only when each listed amount is
 * at least its required value.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldObjectResources : Base
{
	public enum ResourceType
	{
		None = 0,
        Water = 1,
        Nutrients = 2
	}

	[System.Serializable]
	public class TypeValuePair
	{
		public ResourceType m_type = ResourceType.None;
		public float m_value = 0.0f;
	}

	private Property m_waterProperty = new Property();
	private Dictionary<ResourceType, Property> m_resources = new Dictionary<ResourceType, Property>();

	public override void Awake()
    {
        base.Awake();
		m_resources.Add(ResourceType.Water, m_waterProperty);
    }

    public override void Start()
    {
    }

	public Property GetProperty(ResourceType resourceType)
	{
		Property property = null;
		// A miss adds a new Property to the map, so even a plain GetValue call adds an entry.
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
			// Stops at the first shortfall; an empty requirements array counts as met.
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

	public void SetValue(ResourceType resourceType, float value)
	{
		Property property = GetProperty(resourceType);
		property.SetValue(value);
	}

    public void Modify(ResourceType resourceType, float amount)
    {
		Property property = GetProperty(resourceType);
        property.Modify(amount);
    }

	public static ResourceType GetTypeFromName(string name)
	{
		switch (name)
		{
		// Only the name "water" is matched; any other name, including "nutrients", gives None.
		case "water": return ResourceType.Water;
		}
		return ResourceType.None;
	}
}
