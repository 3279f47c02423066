/*
 * Applies a resource change and plays a floating effect for it at a world position. Nothing
 * happens for a zero amount or for an inactive barrel stave. Otherwise, the amount is optionally
 * added to the world resources, and a pooled prefab chosen by resource type and sign is spawned
 * and started.
 */
using UnityEngine;

public class ResourceEffectManager : Base 
{
	public GameObject[] m_productResourceEffectPrefabs;
	public Quaternion m_effectOrientation = Quaternion.Euler(-90.0f, 0.0f, 0.0f);

	public override void Awake()
	{
		base.Awake();
	}
	
	public void StartEffectFromWorldPosition(Vector3 from, WorldResources.ResourceType resourceType, float resourceAmount, bool modifyResources = true)
	{
		if (resourceAmount == 0.0f)
			return;

		// This check comes before the resource change, so an inactive stave also leaves the
		// resources unchanged.
		if (!InGameRoot.Instance.m_barrelDiagram2D.IsStaveActive(resourceType))
			return;
		
		if (modifyResources)
		{
			InGameWorld.Instance.m_worldResources.Modify(resourceType, resourceAmount);
		}
		
		int type = (int)resourceType;
		
		// Prefabs for negative amounts sit 12 entries after the positive ones, so resource type 3
		// with a loss uses index 15.
		if (resourceAmount < 0.0f)
		{
			type += 12;
		}
		
		GameObject prefab = m_productResourceEffectPrefabs[type];
		
		GameObject spawn = InGameWorld.Instance.CreatePooledPrefab(prefab, transform);
		
		if (spawn != null)
		{
			Effect effectSpawn = spawn.GetComponent<Effect>();
			
			if (effectSpawn != null)
			{
				effectSpawn.transform.position = from + new Vector3(0.0f, 1.5f, 0.0f);
				effectSpawn.transform.rotation = m_effectOrientation;
				
				effectSpawn.StartEffects();
				effectSpawn.SetReturnToPool(prefab);
			}
		}
	}
}
