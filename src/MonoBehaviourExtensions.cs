/*
 * Ties each running coroutine to a reference the caller holds. Starting stops whatever that
 * reference holds before running the new one, and stopping clears it.
 */
using UnityEngine;

public static class MonoBehaviourExtensions
{
	// Start a new single instance of a coroutine

	public static void StartSingleInstanceCoroutine(
		this MonoBehaviour monoBehaviour, 
		System.Collections.IEnumerator newCoroutine,
		ref System.Collections.IEnumerator enumerator)
	{
		if(enumerator != null) 
		{
			monoBehaviour.StopCoroutine(enumerator);
			enumerator = null; 
		}

		// On an inactive or disabled component nothing starts and the reference stays null.
		if(monoBehaviour.isActiveAndEnabled == true)
		{
			enumerator = newCoroutine; 

			if(enumerator != null)
			{
				monoBehaviour.StartCoroutine(enumerator);
			}
		}
	}

	public static void StopSingleInstanceCoroutine(
		this MonoBehaviour monoBehaviour, 
		ref System.Collections.IEnumerator enumerator)
	{
		if(enumerator != null) 
		{
			monoBehaviour.StopCoroutine(enumerator);
			enumerator = null; 
		} 
	}
}
