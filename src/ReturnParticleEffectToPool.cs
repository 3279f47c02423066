/*
 * Plays every particle system under its GameObject and releases the object to its pool once all of
 * them are empty. StartEffects clears any earlier pool link, so SetReturnToPool has to be called
 * after it. Update polls the particle counts and disables itself once done.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReturnParticleEffectToPool : Base
{
	Dictionary<GameObject, PoolingSystem<GameObject>> m_poolDictionary = null;
	GameObject m_poolPrefab = null;

	ParticleSystem[] m_particleSystems = null;
	float m_activeTime = 0.0f;

	public override void Awake() 
	{
		base.Awake();
	}
	
	/// <summary>
	/// This override is empty, so Base.Start does not run for this component.
	/// </summary>
	public override void Start()
	{
		
	}

	public override void OnDestroy()
	{
		m_particleSystems = null;
	}

	public void StartEffects()
	{
		// Earlier pool links are dropped here; without a later SetReturnToPool call, Update only
		// disables the component.
		m_poolDictionary = null;
		m_poolPrefab = null;

		m_particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>();
		
		foreach(ParticleSystem particleSystem in m_particleSystems)
		{
			particleSystem.Clear();
			
			particleSystem.EnableEmission(true);
			
			particleSystem.time = 0.0f;
			particleSystem.Simulate(0.0f, true, true);
			particleSystem.Play();
			
			particleSystem.startLifetime = particleSystem.startLifetime;
		}
		
		enabled = true;
		
		m_activeTime = 0.0f;
	}
	
	void Update()
	{
		bool returnToPool = true;
		
		m_activeTime += Time.deltaTime;
		
		foreach(ParticleSystem particleSystem in m_particleSystems)
		{
			if (particleSystem.particleCount > 0)
			{
				returnToPool = false;
				break;
			}
		}

		// The effect must also have been active for 0.5 seconds, so a zero particle count right
		// after starting does not end it.
		if (returnToPool && m_activeTime > 0.5f)
		{
			if (m_poolDictionary != null && m_poolPrefab != null)
			{
				PoolingSystem<GameObject> poolingSystem = null;
	
				if (m_poolDictionary.TryGetValue(m_poolPrefab, out poolingSystem))
				{
					poolingSystem.ReleaseElement(gameObject);	
				}
				
				// The links are cleared so the object is released only once.
				m_poolDictionary = null;
				m_poolPrefab = null;
			}
			
			enabled = false;
		}
	}

	public void SetReturnToPool(Dictionary<GameObject, PoolingSystem<GameObject>> poolDictionary, GameObject poolPrefab)
	{
		m_poolDictionary = poolDictionary;
		m_poolPrefab = poolPrefab;
	}
}
